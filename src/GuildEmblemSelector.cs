/*
 * Shows a panel of emblem controls and reports the chosen emblem number to the callback passed to
 * View, removing its click handlers once a choice is made.
 */
using System;
using UnityEngine;

namespace Ire {
    public class GuildEmblemSelector : MonoBehaviour {
        public dfPanel panel;

        public dfScrollPanel emblems;

        private Action<int> receiver;

        public void View(Action<int> receiver) {
            panel.IsVisible = true;

            this.receiver = receiver;
            for(int i = 0, count = emblems.Controls.Count; i < count; ++i) {
                emblems.Controls[i].Click += Click;
            }
        }

        private void Click(dfControl control, dfMouseEventArgs args) {
            // The emblem number is ZOrder plus one, so the control at ZOrder 0 reports emblem 1.
            Select(control.ZOrder + 1);
        }

        private void Select(int emblem) {
            Hide();
            receiver(emblem);
        }

        private void Hide() {
            for(int i = 0, count = emblems.Controls.Count; i < count; ++i) {
                emblems.Controls[i].Click -= Click;
            }
            panel.IsVisible = false;
        }
    }
}
