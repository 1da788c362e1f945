/*
 * Press-and-hold counter for one upgrade stone. A press starts a repeating Select, first after 0.5
 * s and then every 0.1 s. A release cancels it and runs one more Select, so a tap changes the
 * count once and a hold keeps changing it. The use flag picks which callback runs, and the count
 * that callback returns is shown against the owned amount. SetSelect must be called before any
 * press, because Select and SetCount read the stone and both callbacks.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class UpgradeStoneSelect : MonoBehaviour
    {
        public dfLabel count;

        private InventoryData stone = null;
        private System.Func<InventoryData, int> use_stone;
        private System.Func<InventoryData, int> unuse_stone;
        private int use_count = 0;

        public bool use = true;

        void Awake()
        {
            dfControl control = GetComponent<dfControl>();
            control.MouseDown += OnMouseDown;
            control.MouseUp += OnMouseUp;
        }

        void OnMouseUp(dfControl sender, dfMouseEventArgs args)
        {
            // Clearing finger lets the next press start a new repeat.
            finger = -1;
            OnEnd();
        }

        protected int finger = -1;
        void OnMouseDown(dfControl sender, dfMouseEventArgs args)
        {
            if (args is dfTouchEventArgs)
            {
                dfTouchEventArgs touch = args as dfTouchEventArgs;
                // Only the first touching finger starts the repeat; other touches during a hold
                // are ignored.
                if (finger == -1)
                {
                    finger = touch.Touch.fingerId;
                    OnStart();
                }
            }
            else
            {
                // Mouse input has no finger id, so 0 just marks the button as held.
                finger = 0;
                OnStart();
            }
        }

        void OnStart()
        {
            // Holding for one second gives about six timed calls (0.5, 0.6 … 1.0 s) plus the final
            // one on release.
            InvokeRepeating("Select", 0.5f, 0.1f);
        }

        void OnEnd()
        {
            CancelInvoke();
            // This final call makes a tap released before 0.5 s still count once.
            Select();
        }

        void Select()
        {
            if (use == true)
            {
                // The count comes back from the callback rather than being incremented here, so
                // the owner decides the limits.
                use_count = use_stone(stone);
            }
            else
            {
                use_count = unuse_stone(stone);
            }

            SetCount();
        }

        public void SetSelect(InventoryData item, System.Func<InventoryData, int> use, System.Func<InventoryData, int> unuse)
        {
            stone = item;
            use_stone = use;
            unuse_stone = unuse;
            use_count = 0;

            SetCount();
        }

        private void SetCount()
        {
            int amount = Player.Instance.InvenMgr.GetOwnItemCount(stone.item_index);

            count.Text = Util.AppendString(use_count, " / ", amount);
        }

        public void AutoSelect(System.Collections.Generic.Dictionary<InventoryData, int> stones)
        {
            // When the stone is not in the dictionary, TryGetValue sets use_count to 0.
            stones.TryGetValue(stone, out use_count);
            SetCount();
        }
    }
}
