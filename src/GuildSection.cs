/*
 * Guild screen held in the scene with build index 6. The first view loads it additively, and later
 * views re-enable GuildGUI. Hiding unloads the scene, turns the camp UI camera back on and
 * refreshes player data.
 */
using UnityEngine.SceneManagement;

namespace Ire
{
    public class GuildSection : Section
    {
        /// <summary>
        /// Set when the guild scene is loaded; cleared on hide because the scene is unloaded there.
        /// </summary>
        bool loaded;

        public override void ViewSection()
        {
            if ( loaded == true )
            {
                GuildGUI.Instance.Enable();
            }
            else
            {
                SceneManager.LoadScene( 6, LoadSceneMode.Additive );
                loaded = true;
            }
        }

        public override void HideSection()
        {
            CampMgr.Instance.uiCamera.enabled = true;
            SceneManager.UnloadScene( 6 );
            loaded = false;
            
            CampMgr.Instance.SetPlayerData();
        }
    }
}
