/*
 * Count picker for selling part of a stacked item. Init takes the wrapper and a callback, sets the
 * count to 0 and the maximum to the entry's item_count, and registers Close as the escape handler.
 * The buttons step the count within 0..max, by one on click or by ten on long press. Complete
 * passes the count to the callback and then hides the panel, clearing the escape handler.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class SellItemCountsConfirm : MonoBehaviour
    {
        private dfControl control;

        private int curCounts;
        private int maxCounts;

        public dfLabel labelCounts;
        public ButtonDataBinding btDownBinding;
        public ButtonDataBinding btUpBinding;

        private System.Action<object, int> actionToggle;

        private SellConfirm.SellInventoryData inven;

        void Start()
        {
            control = GetComponent<dfControl>();

            // Short presses step by one, long presses by ten.
            btDownBinding.click_binding = DownCounts;
            btDownBinding.long_binding = DownTabCounts;
            btUpBinding.click_binding = UpCounts;
            btUpBinding.long_binding = UpTabCounts;
        }

        void SetLabelCounts(int cur, int max)
        {
            labelCounts.Text = Ire.Util.AppendString(cur, " / ", max);
        }

        void DownCounts<T>(T data)
        {
            if (curCounts > 0)
                curCounts = curCounts - 1;

            SetLabelCounts(curCounts, maxCounts);
        }

        void DownTabCounts<T>(T data)
        {
            // e.g. 7 minus 10 clamps to 0.
            curCounts = curCounts - 10;

            if (curCounts < 0)
                curCounts = 0;

            SetLabelCounts(curCounts, maxCounts);
        }

        void UpCounts<T>(T data)
        {
            if (curCounts < maxCounts)
                curCounts = curCounts + 1;

            SetLabelCounts(curCounts, maxCounts);
        }

        void UpTabCounts<T>(T data)
        {
            curCounts = curCounts + 10;

            if (curCounts > maxCounts)
                curCounts = maxCounts;

            SetLabelCounts(curCounts, maxCounts);
        }

        public void Init(object data, System.Action<object, int> toggle)
        {
            CampMgr.Instance.Escape = Close;

            inven = data as SellConfirm.SellInventoryData;

            actionToggle = toggle;

            if (inven != null)
            {
                curCounts = 0;
                maxCounts = inven.InvenData.item_count;

                SetLabelCounts(curCounts, maxCounts);
            }
        }

        public void Complete()
        {
            // Called with the current count even when it is 0, which SellConfirm.ToggleCount
            // treats as removing an already selected entry.
            actionToggle(inven, curCounts);

            Close();
        }

        public void Close()
        {
            CampMgr.Instance.Escape = null;

            if (control != null)
                control.IsVisible = false;
        }

        /// <summary>
        /// Sets the count to the entry's full item_count.
        /// </summary>
        public void MaxCounts()
        {
            curCounts = maxCounts;

            SetLabelCounts(curCounts, maxCounts);
        }
    }
}
