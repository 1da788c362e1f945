/*
 * Drives one on-screen popup through a fixed cycle. SetPopup caches the popup's panel and timing
 * data, Active(true) starts a fade-in after an optional delay, and StartPopup makes the popup
 * interactive. OK or Cancel then fades it out, closes it through PopupMgr and reports the choice
 * to the receiver callback. The Fade delegate holds the fade step that runs each frame; while it
 * is set, Update runs only that step, and keys are read only when no fade runs and the panel is
 * interactive. Subclasses change the cycle by overriding the virtual hooks.
 */
using UnityEngine;

namespace Ire
{
    public class Popup : MonoBehaviour
    {
        /// <summary>
        /// The popup's own dfPanel, set in SetPopup; its IsInteractive flag gates key input and
        /// OK/Cancel handling.
        /// </summary>
        protected dfPanel panel;  // panel.
        /// <summary>
        /// Control whose opacity is animated; when left unset, SetPopup falls back to panel.
        /// </summary>
        public dfPanel fade = null;    // fade panel.

        protected SDataPopup popupData = null;

        /// <summary>
        /// Per-frame fade step, either OnFadeIn or OnFadeOut; null means no fade is running.
        /// </summary>
        protected System.Action Fade = null;
        /// <summary>
        /// Callback invoked by EndPopup with receive, after the popup has been handed to
        /// PopupMgr.ClosePopup.
        /// </summary>
        protected System.Action<bool> receiver = null;

        /// <summary>
        /// Result handed to receiver: OnOK sets true and OnCancel sets false.
        /// </summary>
        protected bool receive = false;

        /// <summary>
        /// Opacity change per second of fading; see SetPopup.
        /// </summary>
        private float deltaOpacity = 1f;

        /// <summary>
        /// Event bindings under this popup, collected in Start and unbound by OnOK and OnCancel
        /// before the fade-out starts.
        /// </summary>
        private dfEventBinding[] bindings = null; // control event binding.

        public SDataPopup PopupData { get { return popupData; } }
        /// <summary>
        /// Throws if read before SetPopup has stored popupData.
        /// </summary>
        public PopupType PopupType { get { return popupData.Type; } }
        public dfControl Control { get { return panel; } }

        void Start()
        {
            bindings = GetComponentsInChildren<dfEventBinding>();
        }

        /// <summary>
        /// Input is switched off first, so a second OnOK or OnCancel sees IsInteractive false and
        /// does nothing. StartPopup also schedules this method by name through Invoke, so renaming
        /// it breaks the timed close.
        /// </summary>
        protected void FadeOut()
        {
            panel.IsInteractive = false;
            fade.Opacity = 1f;

            elapsed = 0f;
            Fade = OnFadeOut;
        }

        /// <summary>
        /// Starts the opening fade from zero opacity. Active calls it directly, or by name through
        /// Invoke after popupData.delay.
        /// </summary>
        protected virtual void FadeIn()
        {
            panel.IsInteractive = false;
            fade.Opacity = 0f;

            elapsed = 0f;
            Fade = OnFadeIn;
        }

        public virtual void SetData<T>(T data)
        {
            // data is used as a localization key. Labels named Name and Contents receive the
            // entry's name and contents, and other children are left alone.
            SDataLocalize locData = SystemDataMgr.Instance.LocalizeMgr.Find(data as string);

            dfLabel[] labels = GetComponentsInChildren<dfLabel>();
            for (int i = 0, n = labels.Length; i < n; i++)
            {
                dfLabel label = labels[i];
                switch (label.name)
                {
                    case "Name":
                        label.Text = locData.Name;
                        break;
                    case "Contents":
                        label.Text = locData.Contents;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills children by name from positional strings: 0 is Name, 1 is Contents, 2 is the OK
        /// button text and 3 is the Cancel button text. Fewer than two strings changes nothing. For
        /// example, (title, body, yes) sets both labels and the OK text and leaves Cancel as
        /// authored.
        /// </summary>
        public virtual void SetData(params string[] data)
        {
            if (data.Length < 2)
                return;

            dfControl[] controls = GetComponentsInChildren<dfControl>();
            for (int i = 0, n = controls.Length; i < n; i++)
            {
                dfControl control = controls[i];
                switch (control.name)
                {
                    case "Name":
                        dfLabel name = control as dfLabel;
                        name.Text = data[0];
                        break;
                    case "Contents":
                        dfLabel contents = control as dfLabel;
                        contents.Text = data[1];
                        break;
                    case "OK":
                        if (data.Length > 2)
                        {
                            dfButton OK = control as dfButton;
                            OK.Text = data[2];
                        }
                        break;
                    case "Cancel":
                        if (data.Length > 3)
                        {
                            dfButton Cancel = control as dfButton;
                            Cancel.Text = data[3];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Hook called at the end of SetPopup, after panel, fade and timing are set, so subclasses
        /// can prepare their controls.
        /// </summary>
        protected virtual void SetPopupContents()
        {

        }

        public void SetPopup(SDataPopup _popupData, System.Action<bool> _receiver)
        {
            popupData = _popupData;
            receiver = _receiver;

            // SetPopup must run before Active or any fade, because every later step uses panel,
            // fade and popupData.
            panel = GetComponent<dfPanel>();
            if (fade == null)
                fade = panel;

            // deltaOpacity is the reciprocal of popupData.fade. When fade is zero or negative it
            // stays 1, so either fade then takes one second.
            if (popupData.fade > 0)
                deltaOpacity = 1 / popupData.fade;
            else
                deltaOpacity = 1f;

            // The popup starts invisible and non-interactive until FadeIn brings it up.
            fade.Opacity = 0;
            panel.IsInteractive = false;

            SetPopupContents();
        }

        protected virtual void KeyUpdate()
        {
            // Gamepad button 0 acts as OK, and button 1 or Escape acts as Cancel.
            if (Input.GetKeyUp(KeyCode.JoystickButton0))
            {
                OnOK();
            }
            else if (Input.GetKeyUp(KeyCode.JoystickButton1) || Input.GetKeyUp(KeyCode.Escape))
            {
                OnCancel();
            }
        }

        protected virtual void Update()
        {
            if (Fade != null)
            {
                Fade();
            }
            else
            {
                if (panel != null && panel.IsInteractive)
                {
                    KeyUpdate();
                }
            }
        }

        /// <summary>
        /// Fade progress shared by both directions; FadeIn and FadeOut reset it to 0 before each
        /// fade.
        /// </summary>
        private float elapsed = 0f;
        private void OnFadeIn()
        {
            // Opacity rises by deltaOpacity per second, and once it reaches 1 the popup becomes
            // live.
            elapsed += Time.deltaTime * deltaOpacity;
            fade.Opacity = elapsed;

            if (fade.Opacity >= 1f)
            {
                StartPopup();
            }
        }

        private void OnFadeOut()
        {
            elapsed += Time.deltaTime * deltaOpacity;
            // Opacity falls from 1 at the same rate, and at 0 or below the popup is closed.
            fade.Opacity = 1f - elapsed;

            if (fade.Opacity <= 0f)
            {
                EndPopup();
            }
        }

        protected virtual void StartPopup()
        {
            // During a tutorial, every child control named OK gets a tutorial overlay.
            if(CampMgr.Instance != null && CampMgr.Instance.IsTutorial)
            {
                dfControl[] controls = GetComponentsInChildren<dfControl>();
                for(int i = 0, n = controls.Length; i < n; i++)
                {
                    if(controls[i].name.Equals("OK"))
                        CampMgr.Instance.PlayTutorialOverlay(controls[i]);
                }
            }
            // Clearing Fade before enabling input lets Update route keys to KeyUpdate from the
            // next frame.
            Fade = null;
            panel.IsInteractive = true;

            // A positive duration fades the popup out after that many seconds and reports the
            // current receive value.
            if (popupData.duration > 0f)
            {
                Invoke("FadeOut", popupData.duration);
            }
        }

        private void EndPopup()
        {
            // enabled is cleared so Update stops. The receiver runs after ClosePopup, so by then
            // the next queued popup may already be active.
            Fade = null;
            enabled = false;
            PopupMgr.ClosePopup(this);

            if(receiver != null)
            {
                receiver(receive);
            }
        }

        public virtual void OnOK()
        {
            // INFO popups ignore OK entirely.
            if (popupData.Type == PopupType.INFO)
                return;

            // Outside the interactive phase, while fading or before the fade-in ends, OK is
            // ignored.
            if (panel.IsInteractive)
            {
                for (int i = 0, n = bindings.Length; i < n; i++)                
                {
                    dfEventBinding item = bindings[i];
                    item.Unbind();
                }

                receive = true;
                FadeOut();
            }
        }

        public virtual void OnCancel()
        {
            // INFO and ONE popups ignore Cancel.
            if(popupData.Type == PopupType.INFO || popupData.Type == PopupType.ONE)
            {
                return;
            }

            if (panel.IsInteractive)
            {
                for (int i = 0, n = bindings.Length; i < n; i++)                
                {
                    dfEventBinding item = bindings[i];
                    item.Unbind();
                }

                receive = false;
                FadeOut();
            }
        }

        /// <summary>
        /// Closes at once, without fading and without calling receiver.
        /// </summary>
        public virtual void CancelPopup()
        {
            PopupMgr.ClosePopup(this);
        }

        /// <summary>
        /// Shows or hides the popup but always leaves it non-interactive until a fade-in completes.
        /// Hiding also cancels any pending Invoke on this component, such as a delayed FadeIn or a
        /// timed FadeOut.
        /// </summary>
        public void Active(bool isActive)
        {
            panel.IsEnabled = isActive;
            panel.IsVisible = isActive;
            panel.IsInteractive = false;

            if (isActive)
            {
                if (popupData.delay > 0)
                {
                    Invoke("FadeIn", popupData.delay);
                }
                else
                {
                    FadeIn();
                }
            }
            else
            {
                CancelInvoke();
            }
        }
    }
}
