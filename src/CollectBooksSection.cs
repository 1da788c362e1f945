/*
 * Shows and hides a section whose root and panel belong to the CollectBooksMgr singleton,
 * reassigning both before each base call. When shown, the close button appears only in the main
 * view, where pending alarms are also processed. Closing goes to CampMgr.CloseCollectBooks, and
 * escape goes to the manager's actEscape.
 */
using UnityEngine;

namespace Ire
{
    public class CollectBooksSection : Section
    {
        public override void ViewSection()
        {
            root = Singleton<CollectBooksMgr>.Instance.panel.gameObject;
            panel = Singleton<CollectBooksMgr>.Instance.panel;

            base.ViewSection();

            if (Singleton<CollectBooksMgr>.Instance.GetStateView() == CollectBooksMgr.StateCollectBooksView.ViewMain)
            {
                Singleton<CollectBooksMgr>.Instance.AllProcessingAlarm();
                CampMgr.Instance.close.IsVisible = true;
            }
            else
            {
                CampMgr.Instance.close.IsVisible = false;
            }

            CampMgr.Instance.SetCloseAction(CampMgr.Instance.CloseCollectBooks);
            CampMgr.Instance.Escape = Singleton<CollectBooksMgr>.Instance.actEscape;
        }

        public override void HideSection()
        {
            root = Singleton<CollectBooksMgr>.Instance.panel.gameObject;
            panel = Singleton<CollectBooksMgr>.Instance.panel;

            base.HideSection();
        }
    }
}
