/*
 * Lets the player buy one of four time shields for the current expedition task with gems. Init
 * shows the title and the four gem prices, read from item rows by id. Each ShieldN method stores
 * the chosen item and opens a two-button popup describing it. If the popup is confirmed, the
 * stored item is sent to the server with the task, and the response closes the section and plays a
 * particle effect on the viewer.
 */
using BMNet;

namespace Ire
{
    public class ExpeditionShieldConfirm : UnityEngine.MonoBehaviour
    {
        public dfPanel panel;

        public dfLabel title;
        public dfLabel price1;
        public dfLabel price2;
        public dfLabel price3;
        public dfLabel price4;

        private ExpeditionTaskViewer viewer;
        /// <summary>
        /// Item chosen by the last ShieldN call. OnConfirmShield reads it when the popup answers,
        /// so it must be set before confirmation.
        /// </summary>
        private SDataItem shield;

        public void Init(ExpeditionTaskViewer viewer)
        {
            panel.IsVisible = true;

            this.viewer = viewer;
            // Builds the same "<index>_1" name key used elsewhere and formats it with the task's
            // level.
            title.Text = string.Format(Util.LocalizedNameString(Util.AppendString(viewer.Task.expedition_index, '_', 1)), viewer.Task.expedition_level);

            // The four prices come from the same item ids that Shield1 to Shield4 look up, so the
            // labels match what each button buys.
            price1.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), SystemDataMgr.Instance.ItemMgr.Find(96020, false).BuyPrice);
            price2.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), SystemDataMgr.Instance.ItemMgr.Find(96021, false).BuyPrice);
            price3.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), SystemDataMgr.Instance.ItemMgr.Find(96022, false).BuyPrice);
            price4.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), SystemDataMgr.Instance.ItemMgr.Find(96023, false).BuyPrice);
        }

        /// <summary>
        /// The popup gets three strings: the title, the body, and the name line with the gem price.
        /// Each is formatted with the expedition's localized name. Shield2 to Shield4 differ only
        /// in the item id and the localize key.
        /// </summary>
        public void Shield1()
        {
            shield = SystemDataMgr.Instance.ItemMgr.Find(96020, false);

            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("SHIELD1POPUP");
            string expedition = string.Format(Util.LocalizedNameString(Util.AppendString(viewer.Task.expedition_index, "_1")), viewer.Task.expedition_level);

            string[] content = new string[3];
            content[0] = string.Format(localize.Name, expedition);
            content[1] = string.Format(localize.Contents, expedition);
            content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(shield.BuyPrice));

            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmShield);
            popup.SetData(content);
        }

        public void Shield2()
        {
            shield = SystemDataMgr.Instance.ItemMgr.Find(96021, false);

            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("SHIELD2POPUP");
            string expedition = string.Format(Util.LocalizedNameString(Util.AppendString(viewer.Task.expedition_index, "_1")), viewer.Task.expedition_level);

            string[] content = new string[3];
            content[0] = string.Format(localize.Name, expedition);
            content[1] = string.Format(localize.Contents, expedition);
            content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(shield.BuyPrice));

            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmShield);
            popup.SetData(content);
        }

        public void Shield3()
        {
            shield = SystemDataMgr.Instance.ItemMgr.Find(96022, false);

            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("SHIELD3POPUP");
            string expedition = string.Format(Util.LocalizedNameString(Util.AppendString(viewer.Task.expedition_index, "_1")), viewer.Task.expedition_level);

            string[] content = new string[3];
            content[0] = string.Format(localize.Name, expedition);
            content[1] = string.Format(localize.Contents, expedition);
            content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(shield.BuyPrice));

            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmShield);
            popup.SetData(content);
        }

        public void Shield4()
        {
            shield = SystemDataMgr.Instance.ItemMgr.Find(96023, false);

            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("SHIELD4POPUP");
            string expedition = string.Format(Util.LocalizedNameString(Util.AppendString(viewer.Task.expedition_index, "_1")), viewer.Task.expedition_level);

            string[] content = new string[3];
            content[0] = string.Format(localize.Name, expedition);
            content[1] = string.Format(localize.Contents, expedition);
            content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(shield.BuyPrice));

            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmShield);
            popup.SetData(content);
        }

        /// <summary>
        /// A cancel does nothing, and the stored shield stays as it is until the next ShieldN call.
        /// </summary>
        private void OnConfirmShield(bool is_ok)
        {
            if (is_ok)
            {
                WebController.Instance.UseExpeditionShield(viewer.Task, shield.Index, OnShield<object>);
            }
        }

        /// <summary>
        /// The response payload is not read. The section is closed, its close action is cleared,
        /// and the shield particle plays on the viewer's transform.
        /// </summary>
        private void OnShield<T>(T data)
        {
            CampMgr.Instance.CloseSection();
            CampMgr.Instance.SetCloseAction(null);

            Util.PlayParticle("Particle/UI/UI_UseShield_01", viewer.transform);
        }

        /// <summary>
        /// Exit closes through the camp manager, while Close only hides this panel.
        /// </summary>
        public void Exit()
        {
            CampMgr.Instance.Close();
        }

        public void Close()
        {
            panel.IsVisible = false;
        }
    }
}
