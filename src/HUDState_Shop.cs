/*
 * Shop screen state for HudMng, registered under the name Shop. Its setup, teardown, event linking
 * and handlers all have empty bodies, so entering or leaving it only runs the one-time initialize
 * guard.
 */
using BMNet;
using UnityEngine;

namespace Ire
{
	public class HUDState_Shop : HUDState
	{
		private void Awake()
        {
            m_stateName = "Shop";
        }

        /// <summary>
        /// The flag makes every switch into this state after the first skip HUD_Initialize.
        /// </summary>
        public override void Initialize(HudMng hudMng, int state)
        {
            if (m_bInitialize)
            {
                return;
            }
            m_bInitialize = true;
            m_hudMng = hudMng;
            m_state = state;
            HUD_Initialize();
        }
		
		public override void ActionEscape()
        {

        }

        /// <summary>
        /// No panel visibility is changed here, unlike the popup state.
        /// </summary>
        public override void StateEnalbe()
        {
            LinkEventControls();
        }

        public override void StateDisable()
        {

            UnLinkEventControls();
        }

        public override void UpdateProcessing()
        {

        }

        public override void Destroy()
        {
            HUD_Destroy();
        }

        private void HUD_Initialize()
        {


        }

        private void HUD_Destroy()
        {


        }

        private void LinkEventControls()
        {
        }

        private void UnLinkEventControls()
        {


        }

        private void OnActionNone(object args)
        {

        }

        private void OnNextScene(object args)
        {

        }
	}
}
