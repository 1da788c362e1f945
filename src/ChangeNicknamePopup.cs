/*
 * Popup for changing the player's nickname. It fills its Name and Contents labels from the
 * CHANGENICKNAMEPOPUP localization entry. It checks the typed text on OK and sends it to the
 * server, and it closes through base.OnOK only when the server reply arrives.
 */
using UnityEngine;
using System;

namespace Ire
{
    public class ChangeNicknamePopup : Popup
    {
        public dfTextbox field;

        protected override void SetPopupContents()
        {
            var data = SystemDataMgr.Instance.LocalizeMgr.Find("CHANGENICKNAMEPOPUP");

            // Labels are matched by object name; labels with other names keep their text.
            dfLabel[] texts = GetComponentsInChildren<dfLabel>();
            for (int i = 0, cnt = texts.Length; i < cnt; i++)
            {
                dfLabel label = texts[i];
                switch (label.name)
                {
                    case "Name":
                        label.Text = data.Name;
                        break;
                    case "Contents":
                        label.Text = data.Contents;
                        break;
                }
            }

            field.Text = Util.LocalizedContentsString("PLEASEINPUTNEWNICKNAME");
        }

        /// <summary>
        /// Replaces the base Update with one that only runs the Fade delegate while it is set.
        /// </summary>
        protected override void Update()
        {
            if(Fade != null)
            {
                Fade();
            }
        }

        public override void OnOK()
        {
            // Every space is stripped and written back into the field, so "ab cd" is both shown
            // and sent as "abcd".
            field.Text = field.Text.Replace(" ", string.Empty);
            string nickname = field.Text;

            if (string.IsNullOrEmpty(nickname))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTUSENICKNAME"));
                return;
            }

            // The accepted length is 2 to 20 characters after stripping: "a" is refused, "ab"
            // passes. Block-listed text is refused too.
            if (nickname.Length < 2 || nickname.Length > 20 || Util.IsBlockText(true, nickname))
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTUSENICKNAME"));
                return;
            }

            // The popup stays open until the server calls OnChangeNickname back.
            WebController.Instance.ChangeNickname(nickname, OnChangeNickname);
        }

        private void OnChangeNickname<T>(T data)
        {
            base.OnOK();
        }
    }
}
