/*
 * Shows the items received from a premium shop purchase as a reward panel that animates each item
 * into view. Set builds one entry per inventory item under item_list, fills its named child
 * controls from the item data, hides it, resets the coverflow and starts ViewReward. ViewReward
 * then reveals the entries one at a time and turns interaction back on only at the end. The
 * binding field is unbound in Set and bound again only when ViewReward finishes. Clear stops that
 * coroutine, hides the panel and empties the list.
 */
using UnityEngine;

namespace Ire
{
    public class ShopReward : MonoBehaviour
    {
        public dfPanel panel;
        public dfLabel product_name;
        public dfPanel item_list;
        public Coverflow coverflow;
        public dfEventBinding binding;

        public void Set(SDataPremiumShop premium, System.Collections.Generic.List<BMNet.InventoryData> items)
        {
            // When the panel is already showing, entries from an earlier Set are still in
            // item_list, so they are removed before the new ones are added.
            if (panel.IsVisible)
                Util.AllRemoveChildControl(item_list);

            // The panel's event binding stays unbound through the whole reveal, and ViewReward
            // binds it again only after every entry has been shown.
            binding.Unbind();

            var prefab = ResourcesMgr.LoadResource("UI/Camp/PremiumRewardItem") as GameObject;

            panel.IsVisible = true;
            product_name.Text = Util.LocalizedNameString(premium.Index.ToString());

            int count = items.Count;

            for (int i = 0; i < count; i++)
            {
                var reward = items[i];
                // Each reward's item_index is resolved to its item data, which supplies the name,
                // icon, rarity frame, grade and step. The grade colour is shared by the Name and
                // Grade labels.
                var data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);
                var color = Util.GetItemGradeColor(data.Grade);

                var item_prefab = item_list.AddPrefab(prefab);
                item_prefab.AllowSignalEvents = false;

                // Entries start hidden, and ViewReward makes them visible one by one.
                item_prefab.IsVisible = false;

                var controls = item_prefab.Controls.Count;

                for (int j = 0; j < controls; j++)
                {
                    var control = item_prefab.Controls[j];

                    switch (control.name)
                    {
                        case "Name":
                            var name = control as dfLabel;
                            name.Text = Util.LocalizedNameString(data.Localize);
                            name.Color = color;
                            break;
                        case "Count":
                            // The count label is shown only for items whose MaxCount is above 1.
                            // Single-count items hide it.
                            if (data.MaxCount > 1)
                            {
                                var count_lab = control as dfLabel;
                                count_lab.Text = string.Format(Util.LocalizedContentsString("COUNT"), reward.get_item_count);
                            }
                            else
                                control.IsVisible = false;
                            break;
                        case "Icon":
                            var icon = control as dfSprite;
                            icon.SpriteName = data.IconName;
                            break;
                        case "IconBack":
                            var icon_back = control as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(data.Rarity);
                            break;
                        case "Grade":
                            var grade = control as dfLabel;
                            grade.Text = Util.GetItemGradeString(data.Grade);
                            grade.Color = color;
                            break;
                        case "Step":
                            // Step text applies only to weapons and armor, and the label is hidden
                            // for every other category.
                            if (data.Category == BMNet.ItemCategory.WEAPON || data.Category == BMNet.ItemCategory.ARMOR)
                            {
                                control.IsVisible = true;
                                var step = control as dfLabel;
                                step.Text = Util.GetItemGradeStep(data.Step);
                            }
                            else
                                control.IsVisible = false;
                            break;
                    }
                }

                // This local is the entry's ButtonDataBinding and hides the binding field.
                // Clicking the entry passes the item data to SelectItem.
                var binding = item_prefab.GetComponent<ButtonDataBinding>();
                binding.click_binding = SelectItem;
                binding.data = data;
            }

            prefab = null;

            coverflow.Reset();

            StartReward();
        }

        void StartReward()
        {
            StartCoroutine(ViewReward());
        }

        /// <summary>
        /// Waits 0.3 seconds, then reveals the entries in order at 0.2 second intervals. For each
        /// one it recentres the coverflow, sends Play and spawns a particle. With five rewards,
        /// interaction returns after about 0.3 + 5 × 0.2 = 1.3 seconds.
        /// </summary>
        System.Collections.IEnumerator ViewReward()
        {
            item_list.IsInteractive = false;
            item_list.AllowSignalEvents = false;

            yield return new WaitForSeconds(0.3f);

            var count = item_list.Controls.Count;

            for (int i = 0; i < count; ++i)
            {
                var control = item_list.Controls[i];

                control.IsInteractive = false;
                control.AllowSignalEvents = false;

                control.IsVisible = true;

                coverflow.ForceRecenter(i);

                control.SendMessage("Play");

                // Each entry prefab needs at least one child control, because the particle is
                // attached to Controls[0].
                Util.PlayParticle("Particle/UI/UI_PremiumItem_01", control.Controls[0].transform);

                yield return new WaitForSeconds(0.2f);
            }
            // Entries become interactive only after the whole sequence, so none can be clicked
            // during the reveal.
            for(int i = 0; i < count; ++i)
            {
                var control = item_list.Controls[i];
                control.IsInteractive = true;
            }

            dfGUIManager.RefreshAll(true);

            item_list.IsInteractive = true;
            item_list.AllowSignalEvents = true;

            binding.Bind();
        }

        void SelectItem<T>(T data) { CampMgr.Instance.ItemInformation(data); }

        public void Close() { Clear(); }

        public void AddBuy()
        {
            // The current camp section must be a Shop for this call to work.
            var shop = CampMgr.Instance.CurSection as Shop;
            shop.AddBuyItem();
        }

        public void Clear()
        {
            // The reveal coroutine is stopped first so it cannot resume after the panel is hidden
            // and its entries are removed.
            StopAllCoroutines();
            panel.IsVisible = false;
            Util.AllRemoveChildControl(item_list);
        }
    }
}
