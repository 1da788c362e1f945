/*
 * Shows a world boss entry as a timed task. GetTask fetches the boss row for bossIndex from
 * CampMgr's tasksMgr. Init chooses the running, complete or closed state depending on whether the
 * row exists and still has remaining seconds, and each state toggles the timer, button, icon,
 * fiveState and condition controls. RunningTask refreshes the timer text every second and calls
 * EndTask once no time remains.
 */
using UnityEngine;
using System.Collections;

using com.ootii.Messages;

namespace Ire
{
    public class WorldBossTaskViewer : TaskViewer {
        
        #region Member Variable
        public dfControl button;
        public dfControl icon;
        public dfControl fiveState;
        
        public dfLabel timer;
            
        public int bossIndex;

        protected BMNet.WorldBossDataRow task;

        #endregion
          
        #region Get Set
        public BMNet.WorldBossDataRow Task
        {
            get { return task; }
        }

        #endregion

        #region Override Funtion
        public override int RemainSec() {
            return task.remain_sec;
        }
        
        public override int TotalSec() {
            // Fixed at 86400 seconds, which is 24 hours.
            return 86400;
        }
        
        public override int ShieldSec()
        {
            return 0;
        }
        
        protected override void GetTask() {
            task = CampMgr.Instance.tasksMgr.GetBoss(bossIndex);
        }

        public override void Init() {
            base.Init();
            
            if(task != null) {
                // A row with zero or fewer remaining seconds counts as complete; a missing row
                // closes the entry.
                if( RemainSec() > 0) {
                    OnRunning(); 
                }
                else {
                    OnComplete();
                }
            }
            else {
                OnClose();
            }
        }
        #endregion
 
        #region State Event
        protected override void OnRunning() {
            base.OnRunning();
            
            timer.IsVisible = true;
            button.IsEnabled = true;
            icon.IsVisible = true;
            fiveState.IsVisible = false;
            condition.IsVisible = true;
        }

        /// <summary>
        /// Matches OnRunning except that the timer is hidden, and it does not call the base method.
        /// </summary>
        protected override void OnComplete() {
            timer.IsVisible = false;
            button.IsEnabled = true;
            icon.IsVisible = true;
            fiveState.IsVisible = false;
            condition.IsVisible = true;
        }
       
        /// <summary>
        /// Only the closed state disables the button and shows fiveState in place of the icon and
        /// condition.
        /// </summary>
        protected override void OnClose() {
            base.OnClose();
            
            timer.IsVisible = false;
            button.IsEnabled = false;
            icon.IsVisible = false;
            fiveState.IsVisible = true;
            condition.IsVisible = false;
        }
        #endregion
        
        #region IEnumerator
        protected override IEnumerator RunningTask() {
            // This loop never changes remain_sec itself; it ends only when RemainSec returns zero
            // or less.
            while(RemainSec() > 0) {
                timer.Text = Util.ConvertSimpleTimeString(RemainSec());
                yield return new WaitForSeconds(1);
            }

            EndTask();
        }
        #endregion
       
        #region Etc Function
        public override void ViewSection() {
            CampMgr.Instance.ViewWorldBoss(this);
        }

        protected override void PlayRunningParticle() {
            // The null check makes repeated calls reuse one particle instead of spawning
            // duplicates.
            if( particle == null ) {
                particle = Util.PlayParticle("Particle/UI/UI_Bonus_Worldboss_01"
                                               , this.transform);
            }
        }
        #endregion
    }
}
