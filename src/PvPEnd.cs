/*
 * End-of-match screen for a friendship PvP match, showing win or loss, the coin reward, both
 * players' names and scores, and per-round results. SetPopupContents hides the score and timer
 * labels, and SetData reads the match state from the game manager. StartPopup reveals the labels
 * and starts a countdown coroutine that calls OnOK at zero. Keyboard and gamepad input are
 * ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class PvPEnd : Popup
    {
        public dfLabel result;
        public dfLabel coint;

        public dfLabel myName;
        public dfLabel myScore;
        public dfLabel enemyName;
        public dfLabel enemyScore;

        public dfLabel round1;
        public dfLabel round2;
        public dfLabel round3;

        public dfLabel score1;
        public dfLabel score2;
        public dfLabel score3;

        public dfLabel timer;

        /// <summary>
        /// Countdown seconds, reset from popupData.duration in SetPopupContents.
        /// </summary>
        private float sec = 10f;

        protected override void SetPopupContents()
        {
            // If duration is 0 or less, the countdown loop never runs and OnOK is called as soon
            // as the popup starts.
            sec = popupData.duration;

            myName.IsVisible = false;
            myScore.IsVisible = false;
            enemyName.IsVisible = false;
            enemyScore.IsVisible = false;
            score1.IsVisible = false;
            score2.IsVisible = false;
            score3.IsVisible = false;
            timer.IsVisible = false;
        }

        /// <summary>
        /// The game manager must be a FriendShipMatchMgr; scores and round results both come from
        /// it.
        /// </summary>
        private void SetData()
        {
            FriendShipMatchMgr match = Util.GetGameManager() as FriendShipMatchMgr;
            int my_score = match.GetMyScore();
            // A tie counts as a loss.
            if (my_score > match.GetOtherScore())
            {
                result.Text = Util.LocalizedNameString("MATCHWIN");
                result.Color = Color.white;
            }
            else
            {
                result.Text = Util.LocalizedNameString("MATCHLOSE");
                result.Color = Color.gray;
            }

            Dictionary<int, MoveController> dic = match.GetRoundResult();
            // When my score reaches MaxRound, every name, score and round label is blanked, and
            // only the result and coin text remain.
            if (my_score >= match.MaxRound)
            {
                myName.Text = string.Empty;
                myScore.Text = string.Empty;
                enemyName.Text = string.Empty;
                enemyScore.Text = string.Empty;

                round3.Text = string.Empty;
                score3.Text = string.Empty;
                round2.Text = string.Empty;
                score2.Text = string.Empty;
                round1.Text = string.Empty;
                score1.Text = string.Empty;
            }
            else
            {
                myName.Text = Player.Instance.Name;
                myScore.Text = my_score.ToString();
                enemyName.Text = match.GetOtherName();
                enemyScore.Text = match.GetOtherScore().ToString();

                // Rounds are read as keys 1 to Count of the round-result dictionary, with each
                // value compared to the local player. With Count 2, for example, rounds 1 and 2
                // show win or lose and round 3 stays blank.
                if (dic.Count == 3)
                {
                    round3.Text = string.Format(Util.LocalizedNameString("ROUNDCOUNT"), 3);
                    if (dic[3] == match.LocalPlayer)
                    {
                        score3.Text = Util.LocalizedNameString("MATCHWIN");
                        score3.Color = Color.white;
                    }
                    else
                    {
                        score3.Text = Util.LocalizedNameString("MATCHLOSE");
                        score3.Color = Color.gray;
                    }
                }
                else
                {
                    round3.Text = string.Empty;
                    score3.Text = string.Empty;
                }

                if (dic.Count >= 2)
                {
                    round2.Text = string.Format(Util.LocalizedNameString("ROUNDCOUNT"), 2);
                    if (dic[2] == match.LocalPlayer)
                    {
                        score2.Text = Util.LocalizedNameString("MATCHWIN");
                        score2.Color = Color.white;
                    }
                    else
                    {
                        score2.Text = Util.LocalizedNameString("MATCHLOSE");
                        score2.Color = Color.gray;
                    }
                }
                else
                {
                    round2.Text = string.Empty;
                    score2.Text = string.Empty;
                }

                if (dic.Count >= 1)
                {
                    round1.Text = string.Format(Util.LocalizedNameString("ROUNDCOUNT"), 1);
                    if (dic[1] == match.LocalPlayer)
                    {
                        score1.Text = Util.LocalizedNameString("MATCHWIN");
                        score1.Color = Color.white;
                    }
                    else
                    {
                        score1.Text = Util.LocalizedNameString("MATCHLOSE");
                        score1.Color = Color.gray;
                    }
                }
                else
                {
                    round1.Text = string.Empty;
                    score1.Text = string.Empty;
                }
            }
        }

        public override void SetData<T>(T data)
        {
            // data must be a Res_ArenaEnd; its item count fills the localized coin-reward text
            // before the shared fill runs.
            BMNet.Res_ArenaEnd result = data as BMNet.Res_ArenaEnd;

            coint.Text = string.Format(Util.LocalizedContentsString("ARENACOINREWARD"), result.get_item.get_item_count);

            SetData();
        }

        /// <summary>
        /// The string arguments are ignored, and only the match state is shown.
        /// </summary>
        public override void SetData(params string[] data)
        {
            SetData();          
        }

        protected override void StartPopup()
        {
            // Fade is cleared here because this override runs from OnFadeIn; base.StartPopup
            // clears it again and enables input.
            Fade = null;

            myName.IsVisible = true;
            myScore.IsVisible = true;
            enemyName.IsVisible = true;
            enemyScore.IsVisible = true;
            score1.IsVisible = true;
            score2.IsVisible = true;
            score3.IsVisible = true;
            timer.IsVisible = true;

            // The countdown starts before base.StartPopup, which also schedules a FadeOut when
            // duration is positive.
            StartCoroutine(CheckTime());

            base.StartPopup();
        }

        IEnumerator CheckTime()
        {
            string format = Util.LocalizedContentsString("EndGameTimer");
            // With duration 10, the timer shows 10, 9 … 1 one second apart and calls OnOK about
            // ten seconds after the start.
            while (sec > 0)
            {
                timer.Text = string.Format(format, sec);
                yield return new WaitForSeconds(1f);

                sec--;
            }

            // OnOK fades out with receive true only while the panel is still interactive.
            OnOK();
        }

        protected override void KeyUpdate()
        {
        }

        /// <summary>
        /// Only fades are advanced here; together with the empty KeyUpdate, keys are never read.
        /// </summary>
        protected override void Update()
        {
            if (Fade != null)
            {
                Fade();
            }
        }
    }
}
