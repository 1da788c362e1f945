/*
 * Configures a shootable cannon: it sets fire and reload delays, schedules Ready 1.5 seconds after
 * a reload and ResetFire 3 seconds after a shot, maps each state to a cannon animation clip, and
 * scales the actions it creates to nine times their size.
 */
using UnityEngine;

namespace Ire {
    public class CannonController : ShootableController {

        protected override void Init() {
            base.Init();
            fireDelay = 1.5f;
            reloadDelay = 120f;
        }

        protected override void Reload() {
            base.Reload();
            Invoke("Ready", 1.5f);
        }

        protected override void Fire() {
            base.Fire();
            // Played after base.Fire so it overrides any clip started there, such as the idle clip
            // mapped to Fire.
            ani.Play("Cannon_shot");
            Invoke("ResetFire", 3f);
        }

        protected override void SetState(State state) {
            base.SetState(state);
            if (ani != null) {
                // Switches on curState as left by base.SetState; a state without a case keeps the
                // current clip.
                switch (curState) {
                    case State.Ready:
                        ani.Play("Cannon_Loaded");
                        break;
                    case State.Aim:
                        ani.Play("Cannon_move");
                        break;
                    case State.Fire:
                        ani.Play("Cannon_idle");
                        break;
                    case State.ResetFire:
                        ani.Play("Cannon_move");
                        break;
                    case State.Idle:
                        ani.Play("Cannon_idle");
                        break;
                    case State.Reload:
                        ani.Play("Cannon_loading");
                        break;
                }
            }
        }

        public override ActionBase CreateAction(SDataAction action_data) {
            ActionBase action = base.CreateAction(action_data);
            if (action != null) {
                // Each created action is scaled uniformly by nine; a null from the base is passed
                // on.
                action.CachedTransform.localScale = new Vector3(9, 9, 9);
                return action;
            }
            return null;
        }
    }
}
