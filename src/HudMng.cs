/*
 * Switches between the HUDState components listed in the inspector, with one current state that
 * receives per-frame updates. Start maps each state's name to its list index. SetState uses that
 * map to disable the current state, then initialize and enable the new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public class HudMng : MonoBehaviour {
        public bool m_useUICamera = true;
        public Camera m_tempCamera;
        public Camera m_uiCamera;
        public dfGUIManager m_panelRoot;
        public List<HUDState> m_listHudStates = new List<HUDState>();

        [HideInInspector]
        public Dictionary<string, int> m_dicKeyState = new Dictionary<string,int>();

        private int curState;

	    void Awake ()
        {
            // When more than one scene is loaded, the temporary camera is turned off, and the UI
            // camera is also turned off unless m_useUICamera is set.
            if (UnityEngine.SceneManagement.SceneManager.sceneCount > 1)
            {
                if (m_tempCamera != null)
                    m_tempCamera.gameObject.SetActive(false);
                if (!m_useUICamera && m_uiCamera != null)
                    m_uiCamera.gameObject.SetActive(false);
            }

            Time.timeScale = 1.0f;
	    }
	
	    void Start ()
        {
            for (int i = 0; i < m_listHudStates.Count; i++)
            {
                // Add throws if two listed states share a StateName.
                m_dicKeyState.Add(m_listHudStates[i].StateName, i);
            }

            // curState starts at 0, so the first listed state is the one entered at start.
            if (m_listHudStates.Count > 0)
            {
                m_listHudStates[curState].Initialize(this, curState);
                m_listHudStates[curState].StateEnalbe();
            }
	    }
	
	    void Update ()
        {
            if (m_listHudStates.Count > 0)
            {
                m_listHudStates[curState].UpdateProcessing();
            }
	    }
	
	    void OnDestroy()
        {
            for (int i = 0; i < m_listHudStates.Count; i++)
            {
                m_listHudStates[i].Destroy();
            }
        }

        public void SetState(string strState)
        {
            int nState;
            // An unknown name or the already-current name is ignored, so no state is disabled or
            // reinitialized.
            if (m_dicKeyState.TryGetValue(strState, out nState))
            {
                if (curState == nState)
                {
                    return;
                }

                if (curState >= 0)
                {
                    m_listHudStates[curState].StateDisable();
                }

                curState = nState;
                m_listHudStates[curState].Initialize(this, curState);
                m_listHudStates[curState].StateEnalbe();
            }
        }

        public HUDState GetCurrentState()
        {
            return m_listHudStates[curState];
        }
	}
}
