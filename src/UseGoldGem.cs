/*
 * Offers a choice of paying with gold or gems. The first joystick button confirms, and the second
 * button or Escape closes with no receiver.
 */
using UnityEngine;

namespace Ire
{
    public class UseGoldGem : Popup
    {
        public dfButton gem;
        public dfButton gold;

        /// <summary>
        /// Needs four strings: [0] Name, [1] Contents, [2] the gold button and [3] the gem button.
        /// </summary>
        public override void SetData(params string[] data)
        {
            dfLabel[] labels = GetComponentsInChildren<dfLabel>();
            int count = labels.Length;
            for(int i = 0; i < count; i++)
            {
                dfLabel label = labels[i];
                string name = label.name;
                switch(name)
                {
                    case "Name":
                        label.Text = data[0];
                        break;
                    case "Contents":
                        label.Text = data[1];
                        break;
                }
            }
            gold.Text = data[2];
            gem.Text = data[3];
        }

        protected override void SetPopupContents()
        {
        }

        public void Close()
        {
            // The receiver is cleared first, so OnCancel runs with no receiver set.
            receiver = null;
            OnCancel();
        }

        protected override void KeyUpdate()
        {
            if(Input.GetKeyUp(KeyCode.JoystickButton0))
            {
                OnOK();
            }
            else if(Input.GetKeyUp(KeyCode.JoystickButton1) || Input.GetKeyUp(KeyCode.Escape))
            {
                Close();
            }
        }
    }
}
