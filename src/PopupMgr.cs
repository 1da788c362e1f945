/*
 * Keeps one active popup at a time, with later requests waiting in a first-in, first-out queue,
 * all held in static state. AddPopup builds a popup from its type's data and either shows it or
 * hides and queues it. ClosePopup destroys a popup; when that popup was the current one, it
 * promotes the oldest queued popup and resets the shared panel's interactivity through Attach.
 * StartWaitForLoading and CancelWaitForLoading count nested wait requests, so one wait popup
 * covers them all.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BMNet;

namespace Ire
{
    public class PopupMgr
    {
        /// <summary>
        /// Popup currently shown; null when none.
        /// </summary>
        public static Popup curPopup = null;
        
        /// <summary>
        /// Popups that are created but inactive; index 0 is shown next.
        /// </summary>
        private static List<Popup> popupsQueue = new List<Popup>();

        /// <summary>
        /// The scene's PopupPanel, found lazily by CreatePopup or by Reset; every popup is added to
        /// it as a child.
        /// </summary>
        private static dfPanel panel = null;

        /// <summary>
        /// Count of outstanding wait requests; as a byte it ranges from 0 to 255.
        /// </summary>
        private static byte wait = 0;

        /// <summary>
        /// Returns null when the scene has no PopupPanel, and nothing is then shown or queued.
        /// </summary>
        public static Popup AddPopup(PopupType type, System.Action<bool> receiver = null)
        {
            SDataPopup popupData = SystemDataMgr.Instance.PopupMgr.Find(type);

            Popup popup = CreatePopup(popupData, receiver);

            if (popup != null)
            {
                if (curPopup != null)
                {
                    popup.Active(false);
                    popupsQueue.Add(popup);
                }
                else
                {
                    curPopup = popup;

                    popup.Active(true);
                    Attach();
                }
            }

            return popup;
        }

        private static Popup CreatePopup(SDataPopup popupData, System.Action<bool> receiver)
        {
            if (panel == null)
            {
                // Found by the GameObject name PopupPanel; without it no popup can be created.
                GameObject uiRoot = GameObject.Find("PopupPanel");

                if (uiRoot != null)
                {
                    panel = uiRoot.GetComponent<dfPanel>();
                    panel.IsInteractive = false;
                }
                else // haven't PopupPanel.
                    return null;
            }

            // The prefab is loaded from a resource path built from UI/, the popup type and Popup,
            // so each type needs a matching prefab.
            GameObject popupPrefab = ResourcesMgr.LoadResource(Util.AppendString("UI/", popupData.Type, "Popup")) as GameObject;
            dfControl control = panel.AddPrefab(popupPrefab);

            control.AllowSignalEvents = false;
            control.RelativePosition = Vector3.zero;

            Popup popup = control.GetComponent<Popup>();
            // SetPopup runs here, before AddPopup calls Active, which keeps the order Popup
            // requires.
            popup.SetPopup(popupData, receiver);

            popupPrefab = null;
            return popup;
        }

        /// <summary>
        /// Turns panel input off when there is no current popup or when the current one is
        /// PROLOGUE, PROLOGUEEND, INFO or WAITFORSERVERINGAME, and on for any other type.
        /// </summary>
        private static void Attach()
        {
            if (panel == null)
                return;

            if (curPopup != null)
            {
                switch (curPopup.PopupType)
                {
                    case PopupType.PROLOGUE:
                    case PopupType.PROLOGUEEND:
                    case PopupType.INFO:
                    case PopupType.WAITFORSERVERINGAME:
                        panel.IsInteractive = false;
                        break;
                    default:
                        panel.IsInteractive = true;
                        break;
                }
            }
            else
            {
                panel.IsInteractive = false;
            }
        }

        /// <summary>
        /// Forgets every popup without destroying any and zeroes the wait counter. It then re-finds
        /// PopupPanel and makes it non-interactive.
        /// </summary>
        public static void Reset()
        {
            panel = null;
            curPopup = null;
            popupsQueue.Clear();

            wait = 0;

            GameObject uiRoot = GameObject.Find("PopupPanel");
            if (uiRoot != null)
            {
                panel = uiRoot.GetComponent<dfPanel>();
                panel.IsInteractive = false;
            }
        }

        public static void OnOK(Popup popup)
        {
            ClosePopup(popup);
        }

        public static void OnCancel(Popup popup)
        {
            ClosePopup(popup);
        }

        public static void CancelPopup(PopupType type)
        {
            // INFO, ONE, CLOSE, PROLOGUE and PROLOGUEEND cannot be cancelled here.
            if (type == PopupType.INFO || type == PopupType.ONE
                || type == PopupType.CLOSE || type == PopupType.PROLOGUE
                || type == PopupType.PROLOGUEEND)
                return;

            // A current popup of that type is closed immediately through Popup.CancelPopup, so its
            // receiver is not called.
            if (curPopup != null && curPopup.PopupType == type)
            {
                curPopup.CancelPopup();
            }
            else if (popupsQueue.Count > 0)
            {
                // Otherwise only the most recently queued popup of that type leaves the queue;
                // scanning backwards finds it first.
                for (int i = popupsQueue.Count - 1; i >= 0; i--)
                {
                    Popup popup = popupsQueue[i];
                    if (popup.PopupType == type)
                    {
                        popupsQueue.Remove(popup);
                        break;
                    }
                }
            }
        }

        public static void ClosePopup(Popup popup)
        {
            // Unity destroys the object at the end of the frame, so EndPopup can still call its
            // receiver after this returns.
            GameObject.Destroy(popup.gameObject);

            // Only closing the current popup advances to the next one.
            if (curPopup == popup)
            {
                curPopup = null;

                if (popupsQueue.Count > 0)
                {
                    // The oldest queued popup is promoted and fades in, following its own delay.
                    curPopup = popupsQueue.First<Popup>();
                    popupsQueue.Remove(curPopup);
                    curPopup.Active(true);
                }


                Attach();
            }
        }

        /// <summary>
        /// Counts requests so that only the first one shows a wait popup: the in-game variant in
        /// Scene_Game and WAITFORSERVER elsewhere. Later requests only raise the count. For
        /// example, two starts and one cancel leave the popup up, and the second cancel removes it.
        /// </summary>
        public static void StartWaitForLoading()
        {
            if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
            {
                if (wait == 0)
                {
                    Popup popup = AddPopup(PopupType.WAITFORSERVERINGAME, null);
                    
                    // The popup's title and text come from the WAITFORSERVER localization entry.
                    SDataLocalize localData = SystemDataMgr.Instance.LocalizeMgr.Find("WAITFORSERVER");
                    popup.SetData(localData.Name, localData.Contents);
                   
                }
                wait++;
            }
            else
            {
                if (wait == 0)
                {
                    Popup popup = AddPopup(PopupType.WAITFORSERVER, null);

                    SDataLocalize localData = SystemDataMgr.Instance.LocalizeMgr.Find("WAITFORSERVER");
                    popup.SetData(localData.Name, localData.Contents);

                }
                wait++;
            }
        }

        /// <summary>
        /// Once the count is 0, further calls are ignored. The scene at cancel time picks which
        /// popup type is cancelled, and CancelPopup closes it without a receiver call.
        /// </summary>
        public static void CancelWaitForLoading()
        {
            if (wait == 0)
                return;

            if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
            {
                wait--;

                if (wait == 0)
                {
                    CancelPopup(PopupType.WAITFORSERVERINGAME);
                }
            }
            else
            {
                if (SceneMgr.Instance.CurScene.scene != SCENE_ID.Scene_Game)
                {
                    wait--;
                    if (wait == 0)
                    {
                        CancelPopup(PopupType.WAITFORSERVER);
                    }
                }
            }
        }

        public static void CancelRevive()
        {
            CancelPopup(PopupType.REVIVE);
        }

        /// <summary>
        /// The queue is emptied first, so ClosePopup has nothing to promote.
        /// </summary>
        public static void Clear()
        {
            popupsQueue.Clear();

            if (curPopup != null)
            {
                ClosePopup(curPopup);
            }

            curPopup = null;
        }
    }
}
