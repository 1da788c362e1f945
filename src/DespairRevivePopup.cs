/*
 * Shows a paid-revive offer after the player dies in a despair run. It hides the HUD, lists the
 * items passed to SetData, shows the revives left and a gem price that grows with the death count,
 * and runs a countdown label. GemRevive checks the gem balance against the price that
 * SetPopupContents stored, locks the panel and sends a consumable request. That request's
 * callback, OnRevive, restores recovery, revives the player, shows the HUD again and closes
 * through OnOK. Cancelling shows the HUD again and closes through PopupMgr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;


namespace Ire
{
    public class DespairRevivePopup : Popup
    {
        #region ------------------------ Unity Member ------------------------
        public dfLabel contents;
        public dfLabel gem_price;
        public dfLabel timer;

        public dfPanel itemList;
        #endregion

        #region ------------------------ view member ------------------------
        private float remainTime;
        /// <summary>
        /// Set in SetPopupContents and read by GemRevive, so SetPopupContents must run before any
        /// confirmation.
        /// </summary>
        private int gem_value;

        #endregion

        #region ------------------------ override method ------------------------
        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }
            base.FadeIn();
        }


        /// <summary>
        /// data must be a List&lt;ItemData&gt;, because the as cast gives null for anything else
        /// and the Count read then throws. One RewardItem prefab instance is added per entry, in
        /// list order. Its children are filled by name, and children with other names keep the
        /// prefab's state.
        /// </summary>
        public override void SetData<T>(T data)
        {
            GameObject itemPrefab = (GameObject)ResourcesMgr.LoadResource("UI/HUD/RewardItem");
            List<ItemData> items = data as List<ItemData>;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                ItemData item = items[i];

                dfControl dfItem = itemList.AddPrefab(itemPrefab);
                dfItem.AllowSignalEvents = false;

                SDataItem sItem = SystemDataMgr.Instance.ItemMgr.Find(item.item_index, false);
                Color32 itemColor = Util.GetItemGradeColor(sItem.Grade);

                int itemControlCount = dfItem.Controls.Count;
                for (int j = 0; j < itemControlCount; j++)
                {
                    dfControl control = dfItem.Controls[j];
                    switch (control.name)
                    {
                        case "Name":
                            dfLabel itemName = control as dfLabel;
                            itemName.Text = Util.LocalizedNameString(sItem.Localize);
                            itemName.Color = itemColor;
                            break;
                        case "Count":
                            // The stack count shows only for stackable items: MaxCount 99 with
                            // item_count 5 gives "x5", while MaxCount 1 hides the label.
                            if (sItem.MaxCount > 1)
                            {
                                dfLabel count_text = control as dfLabel;
                                count_text.Text = Util.AppendString('x', item.item_count);
                            }
                            else
                            {
                                control.IsVisible = false;
                            }
                            break;
                        case "Icon":
                            dfSprite icon = control as dfSprite;
                            icon.SpriteName = sItem.IconName;
                            break;
                        case "IconBack":
                            dfSprite goods_frame = control as dfSprite;
                            goods_frame.SpriteName = Util.GetItemRarityFrame(sItem.Rarity);
                            break;
                        case "Grade":
                            dfLabel itemGrade = control as dfLabel;
                            itemGrade.Text = Util.GetItemGradeString(sItem.Grade);
                            itemGrade.Color = itemColor;
                            break;
                        case "Step":
                            // Only weapons and amulets show a step. The label is made visible
                            // explicitly, so the prefab's default visibility does not matter.
                            if (sItem.Category == ItemCategory.Weapon || sItem.Category == ItemCategory.Amulet)
                            {
                                control.IsVisible = true;

                                dfLabel itemStep = control as dfLabel;
                                itemStep.Text = Util.GetItemGradeStep(sItem.Step);
                            }
                            else
                            {
                                control.IsVisible = false;
                            }
                            break;
                    }
                }
            }
            itemPrefab = null;
        }


        /// <summary>
        /// popup panel 내용 셋팅
        /// </summary>
        protected override void SetPopupContents()
        {
            GameMgr gm = Util.GetGameManager();

            // The revives-left number needs both an initialized core and game data; for example,
            // ReviveLimit 3 and ReviveCount 1 format as 2. In both other cases the literal string
            // 9999999 is formatted into the localized text.
            if (GameCore.IsInitialized)
            {
                if (GameMgr.game_data != null)
                {
                    contents.Text = string.Format(Util.LocalizedContentsString(popupData.Type.ToString()), GameMgr.game_data.ReviveLimit - gm.Recorder.ReviveCount);
                }
                else
                {
                    contents.Text = string.Format(Util.LocalizedContentsString(popupData.Type.ToString()), "9999999");                    
                }
            }
            else
            {
                contents.Text = string.Format(Util.LocalizedContentsString(popupData.Type.ToString()), "9999999");
            }

            remainTime = popupData.duration;
            timer.Text = Mathf.RoundToInt(remainTime).ToString();

            SDataItem sGem = SystemDataMgr.Instance.ItemMgr.Find(95001);
            // The price grows linearly with deaths: a BuyPrice of 10 and DeathCount 2 give 120
            // gems. DeathCount 0 gives a price of 0, which any balance covers.
            gem_value = sGem.BuyPrice * gm.Recorder.DeathCount * 6;
            gem_price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), gem_value);

            if (Player.Instance.Gem < gem_value)
            {
                gem_price.Color = Color.red;
            }
            else
            {
                gem_price.Color = new Color32(255, 194, 29, 255);
            }
        }

        /// <summary>
        /// 키 입력 이벤트 처리
        /// </summary>
        protected override void KeyUpdate()
        {
            // Pressing joystick button 0 or 2 confirms, and releasing button 1 cancels. If both
            // happen in one frame, the else makes revive win.
            if (Input.GetKeyDown(KeyCode.JoystickButton2) || Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                GemRevive();
            }
            else if (Input.GetKeyUp(KeyCode.JoystickButton1))
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Counts down once per second. With duration 10 the label becomes 9 at once, then goes 8
        /// to 1 a second apart. The step that reaches 0 leaves the loop and does nothing else, so
        /// the label keeps showing 1.
        /// </summary>
        private IEnumerator CheckTime()
        {
            do
            {
                remainTime -= 1;

                if (remainTime > 0)
                {
                    timer.Text = Mathf.RoundToInt(remainTime).ToString();
                    yield return new WaitForSeconds(1);

                    continue;
                }
                break;
            }
            while (true);
        }
        protected override void StartPopup()
        {
            StartCoroutine(CheckTime());
            
            base.StartPopup();
        }
        public void GemRevive()
        {
            // The interactive flag also works as a lock. It is cleared when a request is sent and
            // set again only in OnRevive, so repeated presses cannot send a second request.
            if (panel.IsInteractive)
            {
                if (Player.Instance.Gem >= gem_value)
                {
                    WebController.Instance.UseConsumableForDespair(ItemType.RetryTicket, TradeType.Consume, OnRevive);
                    // Cancels any scheduled Invoke of FadeOut, so the popup cannot fade away while
                    // the request is pending.
                    CancelInvoke("FadeOut");
                    panel.IsInteractive = false;
                }
                else
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                }
            }
        }
        /// <summary>
        /// Callback for the consumable request; its payload is ignored. The panel is unlocked
        /// before OnOK closes the popup.
        /// </summary>
        private void OnRevive<T>(T data)
        {
            GameMgr gm = Util.GetGameManager();
            gm.Recovery = GameMgr.game_data.RecoveryPotion;
            panel.IsInteractive = true;
            gm.OnRevive();
            PlayerHUD.Instance.VisibleHUD();
            OnOK();
        }
        #endregion

        public override void CancelPopup()
        {
            PlayerHUD.Instance.VisibleHUD();
            PopupMgr.ClosePopup(this);
        }
    }
}
