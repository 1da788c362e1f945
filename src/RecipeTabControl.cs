/*
 * Fills the recipe detail tab from one SDataRecipe. SetInformation looks up the result item in the
 * system item table, then writes its icon, name, owned count, gold price, required level and one
 * row per material slot into the inspector-assigned controls. Checks against Player.Instance turn
 * the price and level labels red when they are not met, and each material row compares the
 * player's stock with the required amount. The selection overrides only forward to TabControl, so
 * the labels change only when SetInformation is called.
 */
namespace Ire
{
    using System.Collections.Generic;
    using BMNet;
    using InvenItem = BMNet.InventoryData;
    using UnityEngine;

    public class RecipeTabControl : TabControl
    {
        #region [Inspector]
        [SerializeField]
        public dfSprite target_icon;
        [SerializeField]
        public dfLabel target_name;
        [SerializeField]
        public dfLabel target_own;
        [SerializeField]
        public dfControl[] materials;
        [SerializeField]
        public dfLabel price;
        [SerializeField]
        public dfLabel level;
        [SerializeField]
        public dfLabel quest;
        [SerializeField]
        public dfLabel achievement;
        #endregion

        ///////////////////////////////////////////////////////////////////
        // mono
        ///////////////////////////////////////////////////////////////////        
        public RecipeTabControl()
        {
        }

        public override void Wake()
        {
            base.Wake();
        }

        public override void Select()
        {
            base.Select();
        }

        public override void Unselect()
        {
        }

        ///////////////////////////////////////////////////////////////////
        // public method
        ///////////////////////////////////////////////////////////////////
        public void SetInformation(SDataRecipe recipe)
        {
            // The result icon comes from the item record even when the result category is not
            // ITEM.
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(recipe.ResultIndex, false);
            target_icon.SpriteName = item.IconName;
            if (recipe.ResultType == CampRecipeCategory.ITEM)
            {
                target_name.Text = Util.LocalizedNameString(item.Localize);
                target_name.Color = Util.GetItemGradeColor(item.Index);
            }
            else
            {
                // Non-item results use the recipe's own index as the localization key and are
                // drawn in plain white instead of a grade color.
                target_name.Text = Util.LocalizedNameString(recipe.Index.ToString());
                target_name.Color = Color.white;
            }

            // The owned count depends on the item category; categories not listed here leave
            // target_own with whatever text it already had.
            switch (item.Category)
            {
                case ItemCategory.Equipment:
                    string localized_format_equip = Util.LocalizedContentsString("COUNT");
                    // Equipment counts owned items in the same group, then narrows them to the
                    // same subgroup rather than the exact item index.
                    List<InvenItem> _itemList = Player.Instance.InvenMgr.GetOwnItemsByGroup(new string[] { item.Group });
                    target_own.Text = string.Format(localized_format_equip,
                        Player.Instance.InvenMgr.GetOwnItemsBySubGroup(_itemList, new string[] { item.SubGroup }).Count);
                    break;

                case ItemCategory.Suit:
                    string localized_format_suit = Util.LocalizedContentsString("COUNT");
                    // Suits filter by item type as well as group before narrowing to the subgroup.
                    List<InvenItem> _itemList2 = Player.Instance.InvenMgr.GetOwnItemsByGroup(item.Type, new string[] { item.Group });
                    target_own.Text = string.Format(localized_format_suit,
                        Player.Instance.InvenMgr.GetOwnItemsBySubGroup(_itemList2, new string[] { item.SubGroup }).Count);
                    break;

                case ItemCategory.Play:
                    target_own.Text = "-";
                    break;

                case ItemCategory.Farm:
                    target_own.Text = "-";
                    break;

                case ItemCategory.Product:
                    string localized_format_product = Util.LocalizedContentsString("COUNT");
                    // Products count only copies of this exact item index.
                    target_own.Text = string.Format(localized_format_product,
                        Player.Instance.InvenMgr.GetOwnItemCount(item.Index));
                    break;
            }
            price.Text = Util.ConvertNumberForm(recipe.Price);
            // Gold-colored when the player can afford the recipe; for example, a price of 1000
            // with 999 gold turns red.
            if (recipe.Price <= Player.Instance.Gold)
            {
                price.Color = new Color32(255, 194, 29, 255);
            }
            else
            {
                price.Color = Color.red;
            }
            level.Text = recipe.MakeNeedLevel.ToString();
            // An equal level passes, so a recipe needing level 10 stays white at level 10.
            if (recipe.MakeNeedLevel <= Player.Instance.Level)
            {
                level.Color = Color.white;
            }
            else
            {
                level.Color = Color.red;
            }
            // The loop walks the UI slots, so recipe.Materials must have at least materials.Length
            // entries or the indexing throws.
            for (int i = 0; i < materials.Length; i++ )
            {
                // A material index of 0 marks an empty slot, which is hidden instead of drawn.
                if (recipe.Materials[i].Index != 0)
                {
                    materials[i].IsVisible = true;
                    dfSprite _material_icon = materials[i].GetComponentInChildren<dfSprite>();
                    SDataRecipe.Material _material = recipe.Materials[i];
                    SDataItem _sub_item = SystemDataMgr.Instance.ItemMgr.Find(_material.Index, false);
                    _material_icon.SpriteName = _sub_item.IconName;
                    _material_icon.Tooltip = Util.LocalizedTooltipString(_sub_item.Localize);

                    foreach (dfLabel _material_sub_control in materials[i].GetComponentsInChildren<dfLabel>())
                    {
                        var _control_name = _material_sub_control.name;

                        // Child labels are matched by GameObject name; labels with other names are
                        // left untouched.
                        switch (_control_name)
                        {
                            case "Name":
                                _material_sub_control.Text = Util.LocalizedNameString(_material.Index.ToString());
                                break;

                            case "Count":
                                int ownitemcount = Player.Instance.InvenMgr.GetOwnItemCount(_material.Index);
                                // Shows owned over required, such as "3 / 5", and stays red while
                                // the player holds fewer than needed.
                                _material_sub_control.Text = Util.AppendString(ownitemcount, " / ", _material.Value);
                                if (ownitemcount < _material.Value)
                                {
                                    _material_sub_control.Color = Color.red;
                                }
                                else
                                {
                                    _material_sub_control.Color = Color.white;
                                }
                                break;
                        }
                    }
                }
                else
                {
                    materials[i].IsVisible = false;
                }
            }
        }
    }
}
