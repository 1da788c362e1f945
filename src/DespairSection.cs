/*
 * Shows a UI that lives in its own scene, "DespairUI", loaded on top of the current one. Viewing
 * loads that scene additively once, then a coroutine waits frame by frame until it is loaded
 * before borrowing the panel from the DespairUIMgr singleton and running the base view logic.
 * Hiding reuses the same panel, tells the manager the section is disabled, and unloads the scene
 * only when the manager is in Main or ViewLists or the game has started.
 */
using UnityEngine.SceneManagement;

namespace Ire
{
    public class DespairSection : Section
    {
        const string sceneName = "DespairUI";

        /// <summary>
        /// Tracks whether this section has loaded the scene, so repeated views do not load it twice
        /// and hide unloads only what was loaded.
        /// </summary>
        bool bLoadScene;

        public override void ViewSection()
        {
            if (bLoadScene == false)
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
                bLoadScene = true;
            }

            // Runs on every view, even when the scene was already loaded, because root and panel
            // are reassigned from the manager each time.
            StartCoroutine(WaitLoaded());
        }

        System.Collections.IEnumerator WaitLoaded()
        {
            while(SceneManager.GetSceneByName(sceneName).isLoaded == false)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            // Root and panel must be set before base.ViewSection, since the base view logic works
            // on them.
            Singleton<DespairUIMgr>.Instance.section = this;
            root = Singleton<DespairUIMgr>.Instance.panel.gameObject;
            panel = Singleton<DespairUIMgr>.Instance.panel;
            base.ViewSection();


            // The camp close button is rerouted only when the manager supplies an escape action;
            // otherwise the current close action stays.
            if (Singleton<DespairUIMgr>.Instance.actEscape != null)
            {
                CampMgr.Instance.Escape = Singleton<DespairUIMgr>.Instance.actEscape;
                CampMgr.Instance.SetCloseAction(Singleton<DespairUIMgr>.Instance.actEscape);
                CampMgr.Instance.close.IsVisible = Singleton<DespairUIMgr>.Instance.bCampCloseVisable;
            }

            Singleton<DespairUIMgr>.Instance.OnSectionEnable();
        }

        public override void HideSection()
        {
            root = Singleton<DespairUIMgr>.Instance.panel.gameObject;
            panel = Singleton<DespairUIMgr>.Instance.panel;
            base.HideSection();

            Singleton<DespairUIMgr>.Instance.OnSectionDisable();

            // In any other view state with the game not started, the scene stays loaded and
            // bLoadScene stays true, so the next view skips loading.
            if (Singleton<DespairUIMgr>.Instance.GetStateView() == DespairUIMgr.StateDespairViews.Main ||
                Singleton<DespairUIMgr>.Instance.GetStateView() == DespairUIMgr.StateDespairViews.ViewLists ||
                Singleton<DespairUIMgr>.Instance.bGameStart == true)
            {
                if (bLoadScene == true)
                {
                    SceneManager.UnloadScene(sceneName);
                    bLoadScene = false;
                }
            }
        }
    }
}
