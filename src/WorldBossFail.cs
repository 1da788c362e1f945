/*
 * Shows the world boss failure popup with a countdown. SetPopupContents reads the duration from
 * popupData, and StartPopup starts CheckTime, which cancels the popup when time runs out. OnOK
 * retries the quest through WebController, but only for salvation or world boss quests and only
 * when the inventory has room.
 */
using BMNet;
using System.Collections;
using UnityEngine;

namespace Ire
{
    public class WorldBossFail : Popup
    {
        float remainTime;
        public dfLabel timer;
        public dfLabel fail;
        public dfTweenGroup failTween;
        
        private string format = string.Empty;

        protected override void FadeIn()
        {
            if(PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            failTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }

        protected override void SetPopupContents()
        {
            remainTime = popupData.duration;
            format = Util.LocalizedContentsString("EndGameTimer");
            timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
            fail.IsVisible = false;
        }

        /// <summary>
        /// Decrements before updating. With duration 5, the label shows 5 from SetPopupContents,
        /// then 4 at once, then 3, 2 and 1 a second apart, and it cancels after four waits.
        /// </summary>
        IEnumerator CheckTime()
        {
            while(true)
            {
                remainTime--;
                
                if(remainTime > 0)
                {
                    timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                }
                else
                {
                    timer.Text = Util.LocalizedNameString("EndGameTimer");
                    OnCancel();
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        public void StartFade()
        {
            base.FadeIn();
        }

        protected override void StartPopup()
        {
            StartCoroutine(CheckTime());
            panel.IsInteractive = true;
            Fade = null;
        }

        public override void OnOK()
        {
            // For any other quest type, OK does nothing.
            if(GameMgr.game_data.QuestType == QuestType.Salvations || GameMgr.game_data.QuestType == QuestType.WorldBoss)
            {
                if(Player.Instance.InvenMgr.IsMax)
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
                }
                else
                {
                    // The quest level is narrowed to a byte, and the reply arrives in
                    // OnRetryQuest.
                    WebController.Instance.CreateQuest(GameMgr.game_data.Index, (byte)GameMgr.game_data.QuestLevel, new System.Action<object>(this.OnRetryQuest<object>));
                }
            }
        }

        void OnRetryQuest<T>(T data)
        {
            // Stored with 'as', so a reply of another type leaves GameMgr.response null, and
            // base.OnOK closes the popup either way.
            GameMgr.response = data as Res_CreateWorldboss;
            base.OnOK();
        }
    }
}
