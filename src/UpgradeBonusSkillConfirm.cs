/*
 * Drives a popup for raising one bonus passive skill on an inventory item by one point.
 * SetUpgradeBonusSkillConfirm finds the upgrade recipe for the skill's current point and fills in
 * the before and after values, the skill icon and name, the single material row and the gem
 * prices. The upgrade and buy buttons lead to UpgradeBonusSkill and BuyMaterial, which check gems
 * and materials, then open a two-button popup whose confirmation sends a web request. A purchase
 * response re-runs RefreshList. An upgrade response opens reward_confirm, and closing it re-reads
 * the item and sets the popup up again at the new point. The fields target, recipe, skill_data and
 * main are shared state that SetUpgradeBonusSkillConfirm must fill before any button handler runs.
 */
using BMNet;
using System.Collections.Generic;
using UnityEngine;
namespace Ire
{
    /*==================================================
	| CLASS	   | UpgradeBonusSkillConfirm
	==================================================
	| 관련정보  | 부여 패시브 스킬 업그레이드 확인 팝업
	==================================================*/    
    public class UpgradeBonusSkillConfirm : MonoBehaviour
    {
        /// <summary>
        /// Container whose children named "Icon", "Name" and "Background" are filled by
        /// SetMaterialData; any other child is hidden when a material item exists.
        /// </summary>
        public dfControl materialControl;
        /// <summary>
        /// Buy and upgrade buttons; after SetMaterialData runs, exactly one of the two is visible.
        /// </summary>
        public dfControl buy;
        public dfControl upgrade;
        public dfLabel buyPrice;
        public dfLabel upgradePrice;
        /// <summary>
        /// Container whose "Icon" and "Name" children show the skill being upgraded.
        /// </summary>
        public dfControl skill;
        public dfLabel before;
        public dfLabel after;
        /// <summary>
        /// Result popup opened after a successful upgrade; its close callback is OnCloseReward.
        /// </summary>
        public UpgradePassiveRewardConfirm reward_confirm;

        /// <summary>
        /// Item that owns the skill; it is sent with the upgrade request, and its inven_sn is used
        /// to find the item again after the upgrade.
        /// </summary>
        InventoryData target;
        SDataSkill skill_data;
        /// <summary>
        /// Recipe keyed by the skill's current point; it supplies the gem cost, the SkillPoint
        /// shown in the confirm text and the materials.
        /// </summary>
        SDataBonusPassiveUpgrade recipe;
        /// <summary>
        /// Only the first material entry of the recipe is ever read; an Index of 0 is treated as
        /// needing no material in the upgrade paths.
        /// </summary>
        SDataBonusPassiveUpgrade.Material main;

        public void SetUpgradeBonusSkillConfirm(InventoryData target, SkillData skill)
        {
            this.target = target;
            // If no recipe exists for this point, the popup is closed through the current camp
            // section and the method returns. In that case every field except target keeps its
            // previous value.
            this.recipe = SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Find(skill.skill_point);
            if (this.recipe == null)
            {
                Barracks barracks = CampMgr.Instance.CurSection as Barracks;
                barracks.CloseUpgradeBonusSkill();

                return;
            }
            this.skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill((SkillType)skill.skill_index);
            this.recipe = SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Find(skill.skill_point);
            // The recipe is looked up a second time with the same key, so main comes from the same
            // entry found by the first lookup.
            this.main = this.recipe.Materials[0];

            // RefreshList calls SetPrice again at the end of this method, so both calls produce
            // the same text.
            this.SetPrice();

            // Ability values at the current point and at the next point are computed, read into
            // the labels, and then handed back through RefundAbilityVariable, so neither object is
            // used after that.
            Ability befor = AbilityCalculator.GetSkillAbility(this.skill_data, skill.skill_point);
            Ability after = AbilityCalculator.GetSkillAbility(this.skill_data, skill.skill_point + 1);

            // The critical damage bonus is passed to ReviseFloatError with 3 rather than 2, so it
            // keeps one more digit than every other skill type.
            if (this.skill_data.Type == SkillType.BONUS_CRI_DMG_INC)
            {
                this.before.Text = Util.AppendString(Util.ReviseFloatError(befor.GetSkillValue(this.skill_data.Type), 3), '%');
                this.after.Text = Util.AppendString(Util.ReviseFloatError(after.GetSkillValue(this.skill_data.Type), 3), '%');
            }
            else
            {
                this.before.Text = Util.AppendString(Util.ReviseFloatError(befor.GetSkillValue(this.skill_data.Type), 2), '%');
                this.after.Text = Util.AppendString(Util.ReviseFloatError(after.GetSkillValue(this.skill_data.Type), 2), '%');
            }
            AbilityCalculator.RefundAbilityVariable(befor);
            AbilityCalculator.RefundAbilityVariable(after);
            this.RefreshList();

            // Children are matched by their GameObject name, so renaming "Icon" or "Name" in the
            // scene would leave that child unset.
            int skill_count = this.skill.Controls.Count;
            for (int index = 0; index < skill_count; index++)
            {
                dfControl control = this.skill.Controls[index];
                switch (control.name)
                {
                    case "Icon":
                        {
                            dfSprite sprite = control as dfSprite;
                            sprite.SpriteName = this.skill_data.IconName;
                        }
                        break;
                    case "Name":
                        {
                            dfLabel label = control as dfLabel;
                            // The name shows the current point. For example, skill_point 4 gives
                            // "<localized name> +4".
                            label.Text = Util.AppendString(Util.LocalizedNameString(this.skill_data.Type.ToString()), " +", skill.skill_point);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Fills one material row and switches the buy and upgrade buttons. use_amount is the owned
        /// count capped at need_amount. For example, with need 5 and 3 owned, the label reads
        /// "(3/5)" in red and the buy button appears.
        /// </summary>
        void SetMaterialData(dfControl control, SDataItem item, InventoryData inven, int need_amount, int use_amount)
        {
            //인자로 받은 컨트롤 제어
            if (item == null)
            {
                int child_count = control.Controls.Count;
                for (int index = 0; index < child_count; index++)
                {
                    dfControl child = control.Controls[index];

                    child.IsVisible = false;
                }
            }
            else
            {
                int child_count = control.Controls.Count;
                for (int index = 0; index < child_count; index++)
                {
                    dfControl child = control.Controls[index];
                    switch (child.name)
                    {
                        case "Icon":
                            {
                                child.IsVisible = true;
                                dfSprite sprite = child as dfSprite;
                                sprite.SpriteName = item.IconName;
                                ButtonDataBinding data_binding = sprite.GetComponent<ButtonDataBinding>();
                                // Clicking the icon opens ViewInfo with the owned inventory record
                                // when the player has one; otherwise it passes the static item
                                // definition.
                                if (inven != null)
                                {
                                    data_binding.data = inven;
                                }
                                else
                                {
                                    data_binding.data = item;
                                }
                                data_binding.click_binding = this.ViewInfo;
                            }
                            break;
                        case "Name":
                            {
                                child.IsVisible = true;
                                dfLabel label = child as dfLabel;
                                if (inven != null)
                                {
                                    // An owned count at or above the need shows the count in
                                    // white; a smaller count is wrapped in red markup.
                                    if (inven.item_count >= need_amount)
                                    {
                                        label.Text = Util.AppendString(string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)), "[color #FFFFFF]", " (", use_amount, '/', need_amount, ")[/color]");
                                    }
                                    else
                                    {
                                        label.Text = Util.AppendString(string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)), "[color #FFFFFF]", " ([/color][color #FF0000]", use_amount, '/', need_amount, "[/color][color #FFFFFF])[/color]");
                                    }
                                }
                                else
                                {
                                    // With no inventory record the count is always shown as 0,
                                    // whatever use_amount was passed.
                                    label.Text = Util.AppendString(string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)), "[color #FFFFFF]", " ([/color][color #FF0000]", 0, '/', need_amount, "[/color][color #FFFFFF])[/color]");
                                }
                            }
                            break;
                        case "Background":
                            {
                                dfSprite sprite = child as dfSprite;
                                sprite.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                            }
                            break;
                        // Any child not named "Icon", "Name" or "Background" is hidden while an
                        // item is shown.
                        default:
                            child.IsVisible = false;
                            break;
                    }
                }
            }
            // A null item means there is no material to show, so the upgrade button is offered
            // directly.
            if (item == null || (inven != null && inven.item_count >= need_amount))
            {
                //재료를 가지고 있으면 구매버튼 숨기기
                this.buy.IsVisible = false;
                this.upgrade.IsVisible = true;
            }
            else
            {
                //재료가 부족하면 구매버튼 보이기
                this.buy.IsVisible = true;
                this.upgrade.IsVisible = false;
                // The player pays only for the missing units. With BuyPrice 100, need 5 and use 3,
                // the price is 100 × 2 = 200.
                int price = item.BuyPrice * (need_amount - use_amount);
                this.buyPrice.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), ' ', Util.ConvertNumberForm(price));
                // The price turns red when it exceeds the player's gems; otherwise it gets the
                // default price color.
                if (price > Player.Instance.Gem)
                {
                    this.buyPrice.Color = Color.red;
                }
                else
                {
                    this.buyPrice.Color = new Color32(255, 194, 29, 255);
                }
            }
        }
        /// <summary>
        /// Receives whatever SetMaterialData bound to the icon, which is either an InventoryData or
        /// an SDataItem.
        /// </summary>
        public void ViewInfo(object data)
        {
            CampMgr.Instance.ItemInformation(data);
        }
        /// <summary>
        /// Shows the recipe's gem cost, in red when the player has fewer gems than it costs.
        /// </summary>
        void SetPrice()
        {
            this.upgradePrice.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(this.recipe.Gem));
            if (this.recipe.Gem > Player.Instance.Gem)
            {
                this.upgradePrice.Color = Color.red;
            }
            else
            {
                this.upgradePrice.Color = new Color32(255, 194, 29, 255);
            }
        }
        /// <summary>
        /// Reads the owned count of the main material and caps it at the required amount for
        /// display. For example, with Amount 5 and 7 owned, use_amount is 5.
        /// </summary>
        void RefreshList()
        {
            //정보 등록
            SDataItem m_item = SystemDataMgr.Instance.ItemMgr.Find(this.main.Index, false);
            InventoryData m_data = Player.Instance.InvenMgr.GetOwnItemByIndex(this.main.Index);
            int m_have = m_data == null ? 0 : m_data.item_count;


            this.SetMaterialData(this.materialControl, m_item, m_data, this.main.Amount, (m_have >= this.main.Amount) ? this.main.Amount : m_have);

            this.SetPrice();
        }

        /// <summary>
        /// Checks gems first, then materials, and only then opens the confirm popup. If target is
        /// null, nothing happens.
        /// </summary>
        public void UpgradeBonusSkill()
        {
            if (this.recipe.Gem > Player.Instance.Gem)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                return;
            }
            if (this.target != null)
            {
                InventoryData data = null;
                // With a material index of 0, the material check is skipped entirely.
                if (this.main.Index != 0)
                {
                    data = Player.Instance.InvenMgr.GetOwnItemByIndex(this.main.Index);

                    if (data == null || data.item_count < this.main.Amount)
                    {
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                        return;
                    }
                }
                SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("CONFIRMBONUSPASSIVEUPGRADE");
                string[] contents = new string[3];
                contents[0] = local.Name;
                // The text shows the skill name with "+SkillPoint" and "+SkillPoint+1" taken from
                // the recipe, for example "+4" and "+5".
                contents[1] = string.Format(local.Contents, Util.LocalizedNameString(this.skill_data.Type.ToString()), Util.AppendString('+', this.recipe.SkillPoint), Util.AppendString('+', this.recipe.SkillPoint + 1));
                contents[2] = Util.AppendString(local.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(this.recipe.Gem));
                Popup popup = PopupMgr.AddPopup(PopupType.TWO, this.OnUpgradeSkill);
                popup.SetData(contents);
            }
        }
        /// <summary>
        /// Reads the inventory again when the player confirms instead of reusing the check made
        /// before the popup opened. A shortage at this point stops the request with a toast.
        /// </summary>
        void OnUpgradeSkill(bool is_ok)
        {
            if (is_ok)
            {
                List<ItemData> have_materials = new List<ItemData>();

                if (this.main.Index != 0)
                {
                    InventoryData data = Player.Instance.InvenMgr.GetOwnItemByIndex(this.main.Index);

                    if (data != null && data.item_count >= this.main.Amount)
                    {
                        ItemData item_data = Util.ToItemData(data);
                        // Only the required amount is sent, not the whole owned stack.
                        item_data.item_count = this.main.Amount;
                        have_materials.Add(item_data);
                    }
                    else
                    {
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                        return;
                    }
                }
                // The list stays empty when the recipe has no material index; the skill is
                // identified to the server by its type cast to int.
                WebController.Instance.UpgradeBonusSkill(this.target, have_materials, (int)this.skill_data.Type, this.OnUpgradeBonusSkill<object>);
            }
        }
        /// <summary>
        /// Refreshes player data first, then reads item_result from the response cast to
        /// Res_BonusPassiveUpgrade and shows the reward popup.
        /// </summary>
        void OnUpgradeBonusSkill<T>(T data)
        {
            CampMgr.Instance.SetPlayerData();
            Res_BonusPassiveUpgrade result = data as Res_BonusPassiveUpgrade;

            this.reward_confirm.Init(Util.LocalizedNameString("BONUSPASSIVEUPGRADESUCCESS"), this.target, result.item_result, this.OnCloseReward);
        }
        /// <summary>
        /// Finds the upgraded item again by inven_sn, picks the skill with the same type, and
        /// re-runs setup so the popup shows the next point. If no recipe exists at that point,
        /// setup closes the popup instead.
        /// </summary>
        void OnCloseReward()
        {
            InventoryData data = Player.Instance.InvenMgr.FindEquipmentItem(this.target.inven_sn);
            SkillData skill = null;
            for (int index = 0; index < data.items_skill.Count; ++index)
            {
                SkillData item_skill = data.items_skill[index];
                if ((int)this.skill_data.Type == item_skill.skill_index)
                {
                    skill = item_skill;
                    break;
                }
            }
            this.SetUpgradeBonusSkillConfirm(data, skill);
        }

        /// <summary>
        /// Offers to buy only the missing units, and only when the owned count is below the
        /// required amount. It stops with a toast if the player lacks gems.
        /// </summary>
        public void BuyMaterial()
        {
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(this.main.Index, false);
            int need_amount = this.main.Amount;
            int use_amount = Player.Instance.InvenMgr.GetOwnItemCount(item.Index);

            if (use_amount < need_amount)
            {
                int gem = item.BuyPrice * (need_amount - use_amount);
                if (Player.Instance.Gem < gem)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                    return;
                }
                SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("BUYITEM");
                string[] contents = new string[3];
                contents[0] = local.Name;
                contents[1] = string.Format(local.Contents, string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)));
                contents[2] = Util.AppendString(local.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(gem));
                Popup popup = PopupMgr.AddPopup(PopupType.TWO, this.OnConfirmBuyMaterial);
                popup.SetData(contents);
            }
        }

        /// <summary>
        /// Recomputes the missing amount when the player confirms, so the request uses the
        /// inventory as it stands at that moment.
        /// </summary>
        void OnConfirmBuyMaterial(bool is_ok)
        {
            if (is_ok)
            {
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(this.main.Index, false);
                int need_amount = this.main.Amount;
                int use_amount = Player.Instance.InvenMgr.GetOwnItemCount(item.Index);

                WebController.Instance.BuyMaterial(item.Index, need_amount - use_amount, this.OnBuyMaterial<object>);
            }
        }
        /// <summary>
        /// Ignores the response data and rebuilds the material row, buttons and price from the
        /// current inventory.
        /// </summary>
        void OnBuyMaterial<T>(T data)
        {
            this.RefreshList();
        }

        /// <summary>
        /// Resets recipe, target and main; skill_data keeps its last value until the next setup.
        /// </summary>
        public void Clear()
        {
            this.recipe = null;
            this.target = null;
            this.main = null;
        }
    }
}
