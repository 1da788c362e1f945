/*
 * Blocking wait popup: StartPopup stops the fade and disables panel input.
 */
namespace Ire
{
    public class WaitForServerInGame : Popup
    {
        protected override void StartPopup()
        {
            Fade = null;
            panel.IsInteractive = false;
        }
    }
}
