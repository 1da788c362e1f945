/*
 * Drives the guild creation form. Wake fills the name and introduction with localized placeholder
 * text and keeps those texts as undo values. Init shows the current emblem and hooks name
 * submission. Name and introduction edits are checked, and a toast warns on bad input.
 * InceptionGuild repeats the checks and, if they pass, sends the create request. The reply then
 * updates the player's guild and emblem, the chat channel and the camp display.
 */
using UnityEngine;
using System;

namespace Ire
{
    public class GuildInceptionTabControl : GuildTabControl
    {
        public dfSprite guildEmblem;
        public dfTextbox guildName;
        public dfLabel guildIntroduce;

        public GuildEmblemSelector emblemSelector;

        /// <summary>
        /// Starts at 1 and changes only through the emblem selector callback.
        /// </summary>
        private int emblem = 1;

        /// <summary>
        /// Holds the placeholder text. A name equal to it is rejected, so the placeholder cannot be
        /// submitted as a guild name. Unselect empties both undo values.
        /// </summary>
        private string nameUndo = string.Empty;
        private string introduceUndo = string.Empty;

        public GuildInceptionTabControl() : base()
        {
        }

        public override void Wake()
        {
            guildName.Text = nameUndo = Util.LocalizedContentsString("GUILDNAME");
            guildIntroduce.Text = introduceUndo = Util.LocalizedContentsString("GUILDINTRO");
        }

        public override void Init()
        {
            guildEmblem.SpriteName = Util.GetGuildEmblem(emblem);
            guildName.TextSubmitted += OnSubmittedName;
            base.Init();
        }

        public void ChangeEmblem()
        {
            // The selector reports the chosen emblem number to OnChangeEmblem, which stores it and
            // updates the sprite.
            emblemSelector.View(OnChangeEmblem);
        }

        private void OnChangeEmblem(int emblem)
        {
            this.emblem = emblem;
            guildEmblem.SpriteName = Util.GetGuildEmblem(emblem);
        }

        public override void Unselect()
        {
            nameUndo = string.Empty;
            introduceUndo = string.Empty;
        }

        private void OnSubmittedName(dfControl control, string text)
        {
            // An empty name restores the placeholder and stops here.
            if(text.Length == 0)
            {
                guildName.Text = nameUndo;
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONG_GUILD_NAME"));
                return;
            }
            // A name must be 2 to 16 characters long, differ from the placeholder and pass the
            // block check. For example, "A" raises the warning. The submitted text is written back
            // to the box whether or not the warning is shown.
            if(text.Length < 2 || text.Length > 16 ||
                text.Equals(nameUndo) || Util.IsBlockText(true, text))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONG_GUILD_NAME"));
            }
            guildName.Text = text;
        }

        private void OnSubmittedIntroduce(string text)
        {
            if(text.Length < 0)
            {
                guildIntroduce.Text = introduceUndo;
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONGGUILDINTRO"));
                return;
            }
            // The introduction may be at most 100 characters long and must pass the block check.
            if(text.Length > 100 || Util.IsBlockText(false, text))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONGGUILDINTRO"));
            }
            guildIntroduce.Text = text;
        }

        public void EnterIntroduce()
        {
            // Opens text input starting from an empty string; the entered text goes to
            // OnSubmittedIntroduce.
            StartCoroutine(Util.GetInputString(string.Empty, true, OnSubmittedIntroduce));
        }

        public void InceptionGuild()
        {
            // These are the same name rules as on submission, but here a failure stops the
            // request. For example, a 17-character name is refused.
            if(string.IsNullOrEmpty(guildName.Text) || guildName.Text.Length < 2 || guildName.Text.Length > 16
                || guildName.Text.Equals(nameUndo) || Util.IsBlockText(true, guildName.Text))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONG_GUILD_NAME"));
                return;
            }
            // An empty introduction is allowed; only length and the block check matter.
            if(guildIntroduce.Text.Length > 100 || Util.IsBlockText(false, guildIntroduce.Text))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONGGUILDINTRO"));
                return;
            }
            WebController.Instance.InceptionGuild(guildName.Text, guildIntroduce.Text, emblem, OnInceptionGuild<object>);
        }

        /// <summary>
        /// This runs when the server replies, and it reads the name and emblem as they stand at
        /// that moment.
        /// </summary>
        private void OnInceptionGuild<T>(T packet)
        {
            ChatMgr.EnterGroupChannel(ChatMgr.ChannelType.Guild, false);
            Player.Instance.Guild = guildName.Text;
            Player.Instance.Emblem = emblem;
            GuildGUI gui = UnityEngine.Object.FindObjectOfType<GuildGUI>();
            gui.SetGuildInfo();
            CampMgr.Instance.SetPlayerData();
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("SUCCESSCREATEGUILD"));

            Util.PlayParticle("Particle/UI/UI_Guild_Inception_01", null);
        }
    }
}
