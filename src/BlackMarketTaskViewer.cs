/*
 * Shows the black-market entry as a task view that is put in its running state as soon as it is
 * initialised. GetTask does nothing, and TotalSec and ShieldSec report zero. OnComplete and
 * OnClose hide the market control before the base handling runs, and EndTask stops the sprite
 * animation.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class BlackMarketTaskViewer : TaskViewer
    {
        public dfControl market;
        public dfSpriteAnimation anim;
        protected ProcTimeInfo task;

        public ProcTimeInfo Task
        {
            get { return task; }
        }

        public override int RemainSec()
        {
            return task.remain_sec;
        }

        public override int TotalSec()
        {
            return 0;
        }

        public override int ShieldSec()
        {
            return 0;
        }

        public override void Init()
        {
            base.Init();

            // Called right after base.Init, because GetTask fetches nothing that could drive the
            // running state.
            OnRunning();
        }

        protected override void GetTask()
        {
            return;
        }

        protected override void OnRunning()
        {
            market.IsVisible = true;
            if (condition != null)
            {
                condition.IsVisible = false;
            }
            PlayRunningParticle();
            if (anim != null)
            {
                anim.Play();
            }
        }

        protected override void OnComplete()
        {
            market.IsVisible = false;
            base.OnComplete();
            if (anim != null)
            {
                anim.Play();
            }
        }

        protected override void OnClose()
        {
            market.IsVisible = false;
            base.OnClose();
        }

        protected override void EndTask()
        {
            base.EndTask();
            if (anim != null)
            {
                anim.Stop();
                // Reset follows Stop so that a later Play in OnRunning or OnComplete does not
                // continue from the frame where the animation stopped.
                anim.Reset();
            }
        }

        public override void Clear()
        {
            // Coroutines started on this component are stopped before the base cleanup runs.
            StopAllCoroutines();
            base.Clear();
        }

        protected override void PlayRunningParticle()
        {
            // A particle is created only when none exists, so repeated OnRunning calls reuse the
            // same instance.
            if (particle == null)
            {
                particle = Util.PlayParticle("Particle/UI/UI_Working_BlackMarket_01", transform);
            }
        }

        public override void ViewSection()
        {
            CampMgr.Instance.ViewBlackmarket();
        }
    }
}
