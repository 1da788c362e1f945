/*
 * Runs a confirmation panel that resets an item's bonus stats. SetBonusResetConfirm must be called
 * first. It stores the target inventory entry, its item data and its reset recipe in fields that
 * the later methods read. It closes the panel at once when there is no recipe or every stat that
 * applies is already at its maximum. Otherwise it fills the price, the before and after ability
 * labels and the material slots. BonusResetItem checks gold and materials and opens a popup;
 * OnBonusReset checks the materials again and sends the request, and OnBonusResetItem shows the
 * result. Buy buttons on material slots go through BuyMaterial, OnConfirmBuyMaterial and
 * OnBuyMaterial, which redraws the slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
public class BonusResetConfirm : MonoBehaviour
{
    public dfControl main;
    public dfControl[] materials;
    public dfLabel price;
    public dfPanel weapon;
    public dfLabel[] before_weapon;
    public dfLabel[] after_weapon;

    /// <summary>
    /// Shows the server's reset result and calls OnCloseReward when it is dismissed.
    /// </summary>
    public UpgradeRewardConfirm reward_confirm;

    /// <summary>
    /// These fields are set by SetBonusResetConfirm and read by every later method. Clear nulls all
    /// of them except target_data.
    /// </summary>
    private InventoryData target;
	private SDataItem target_data;
    private SDataRecipe recipe;
    private SDataRecipe.Material[] mains;
    /// <summary>
    /// This is the material picked by the last buy button. OnConfirmBuyMaterial reads it after the
    /// popup answers, so it must keep its value between the two calls.
    /// </summary>
    private SDataItem cur_material;

    public void SetBonusResetConfirm(InventoryData target)
    {
        this.target = target;
        target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);

        // A BonusReset of zero or less means the item has no reset recipe, so the panel closes
        // before anything is drawn.
        if (target_data.BonusReset <= 0)
        {
			(CampMgr.Instance.CurSection as Barracks).CloseBonusResetItem();
            return;
        }
        
        // Checks attack, then element, then abnormal; the panel closes only if each of these is at
        // its maximum. When the item has no element or abnormal type, that check keeps the
        // previous cur and max, so the earlier result carries through. Example: base attack 100
        // with bonus 5 and a max bonus of 5 gives 105 >= 105, so element is checked next.
        Ability ori = AbilityCalculator.GetItemAbility(target_data);
		float cur = ori.AttackPower + target.bonusattack;
		float max = ori.AttackPower + target_data.Lookup.BonusAttackPower;

        if (cur >= max)
        {
			if (target_data.Ability.ElementType != ElementType.None)
            {
				cur = ori.ElementPower + target.bonuselement;
				max = ori.ElementPower + target_data.Lookup.BonusElementPower;
			}

			if (cur >= max)
            {
				if (target_data.Ability.AbnormalType != AbnormalType.None)
                {
					cur = ori.AbnormalPower + target.bonusabnormal;
					max = ori.AbnormalPower + target_data.Lookup.BonusAbnormalPower;
				}

				if (cur >= max)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("CAN_NOT_BONUS_RESET"));
					(CampMgr.Instance.CurSection as Barracks).CloseBonusResetItem();
					return;
				}
			}
		}
		
		this.recipe = SystemDataMgr.Instance.RecipeMgr.Find(target_data.BonusReset);
        // Draws the target's own icon, name, grade and step into the main slot.
        this.SetItemData(main, target_data, target);
        this.mains = recipe.Materials;
       
	    SetPrice();
        SetBeforeData();
        SetAfterData();
        RefreshList();
		
		// Called only after every value derived from ori has been read.
		AbilityCalculator.RefundAbilityVariable(ori);
	}
	
	/// <summary>
	/// Walks the direct children of control and fills each one by its name. A child with an
	/// unmatched name is hidden, while Background keeps its current visibility. Clicking the icon
	/// opens item information for inven.
	/// </summary>
	public void SetItemData(dfControl control, SDataItem data, InventoryData inven)
	{
		Color32 grade_color = Util.GetItemGradeColor(data.Grade);

		for (int i = 0, max = control.Controls.Count; i < max; ++i)
		{
			var obj = control.Controls[i];

			switch (obj.name)
			{
			case "Icon":
				obj.IsVisible = true;
				dfSprite sprite = obj as dfSprite;
				sprite.SpriteName = data.IconName;
				ButtonDataBinding bind2 = sprite.GetComponent<ButtonDataBinding>();
				bind2.data = inven;
				bind2.click_binding = ViewInfo;
				break;
			case "Name":
				obj.IsVisible = true;
				dfLabel name = obj as dfLabel;
				name.Text = Util.LocalizedNameString(data.Localize);
				name.Color = grade_color;
				break;
			case "Grade":
				obj.IsVisible = true;
				dfLabel grade = obj as dfLabel;
				grade.Text = Util.GetItemGradeString(data.Grade, inven.transcendence_level);
				grade.Color = grade_color;
				break;
			case "Step":
				if (data.Category == ItemCategory.Equipment || data.Category == ItemCategory.Element)
				{
					obj.IsVisible = true;
					dfLabel step = obj as dfLabel;
					step.Text = Util.GetItemGradeStep(data.Step);
				}
				else
				{
					obj.IsVisible = false;
				}
				break;

			case "Background":
				dfSprite bg = obj as dfSprite;
				bg.SpriteName = Util.GetItemRarityFrame(data.Rarity);
				break;

			default:
				obj.IsVisible = false;
				break;
			}
		}
	}

	/// <summary>
	/// Fills one material slot. A null item hides the slot. A null inven means none are owned, so
	/// the count shows 0 in red and the icon binds the item data instead of an inventory entry.
	/// RefreshList caps use_amount at need_amount, so a shortfall is exactly need_amount &gt;
	/// use_amount.
	/// </summary>
	private void SetMaterialData(dfControl control, SDataItem item, InventoryData inven, int need_amount, int use_amount)
	{
		if (item == null)
		{
			control.IsVisible = false;
			return;
		}

		control.IsVisible = true;

		if (inven == null)
		{
			Color32 grade_color = Util.GetItemGradeColor(item.Grade);

			for (int i = 0, max = control.Controls.Count; i < max; ++i)
			{
				var obj = control.Controls[i];

				switch (obj.name)
				{
				case "Icon":
					obj.IsVisible = true;
					dfSprite sprite = obj as dfSprite;
					sprite.SpriteName = item.IconName;
					ButtonDataBinding bind2 = sprite.GetComponent<ButtonDataBinding>();
					bind2.data = item;
					bind2.click_binding = ViewInfo;
					break;

				case "Count":
					if (item.MaxCount > 1)
					{
						dfLabel cnt = obj as dfLabel;
						obj.IsVisible = true;
						// Without an inventory entry the owned count is always shown as 0.
						cnt.Text = Util.AppendString(0, "/", need_amount);
						cnt.Color = Color.red;
					}
					else
					{
						obj.IsVisible = false;
					}
					break;

				case "Grade":
					obj.IsVisible = true;
					dfLabel grade = obj as dfLabel;
					grade.Text = Util.GetItemGradeString(item.Grade, 0);
					grade.Color = grade_color;
					break;
				case "Step":
					if (item.Category == ItemCategory.Equipment || item.Category == ItemCategory.Element)
					{
						obj.IsVisible = true;
						dfLabel step = obj as dfLabel;
						step.Text = Util.GetItemGradeStep(item.Step);
					}
					else
					{
						obj.IsVisible = false;
					}
					break;

				case "Button":
					if (item.Category == ItemCategory.Consumable || item.Category == ItemCategory.Material)
					{
						// The buy button appears only for consumables or materials that can be
						// bought and are short. It is priced for the missing amount only.
						if (need_amount > use_amount && item.BuyType != BmBuyItemTypes.None)
						{
							obj.IsVisible = true;
							dfButton buy = obj as dfButton;
							buy.Text = Util.AppendString(
								Util.SpriteMarkup("Icon_Gem"),
								' ',
								Util.ConvertNumberForm(item.BuyPrice * (need_amount - use_amount)));
							ButtonDataBinding bd = obj.GetComponent<ButtonDataBinding>();
							bd.data = item;
							bd.click_binding = BuyMaterial;
						}
						else
						{
							obj.IsVisible = false;
						}
					}
					else
					{
						obj.IsVisible = false;
					}
					break;

				case "Background":
					dfSprite bg = obj as dfSprite;
					bg.SpriteName = Util.GetItemRarityFrame(item.Rarity);
					break;

				default:
					obj.IsVisible = false;
					break;
				}
			}
		}
		else
		{
			Color32 grade_color = Util.GetItemGradeColor(item.Grade);

			for (int i = 0, max = control.Controls.Count; i < max; ++i)
			{
				var obj = control.Controls[i];

				switch (obj.name)
				{
				case "Icon":
					obj.IsVisible = true;
					dfSprite sprite = obj as dfSprite;
					sprite.SpriteName = item.IconName;
					ButtonDataBinding bind2 = sprite.GetComponent<ButtonDataBinding>();
					bind2.data = inven;
					bind2.click_binding = ViewInfo;
					break;

				case "Count":
					if (item.MaxCount > 1)
					{
						dfLabel cnt = obj as dfLabel;
						obj.IsVisible = true;
						// This shows the real owned count, which can be above need_amount even
						// though use_amount is capped.
						cnt.Text = Util.AppendString(inven.item_count, "/", need_amount);
						// Red marks a shortfall. Example: need 3 and own 1 gives use 1, so the
						// count is red; own 5 gives use 3, so it is white.
						if (need_amount > use_amount)
						{
							cnt.Color = Color.red;
						}
						else
						{
							cnt.Color = Color.white;
						}
					}
					else
					{
						obj.IsVisible = false;
					}
					break;

				case "Grade":
					obj.IsVisible = true;
					dfLabel grade = obj as dfLabel;
					if (inven != null)
					{
						grade.Text = Util.GetItemGradeString(item.Grade, inven.transcendence_level);
					}
					else
					{
						grade.Text = Util.GetItemGradeString(item.Grade, 0);
					}

					grade.Color = grade_color;
					break;
				case "Step":
					if (item.Category == ItemCategory.Equipment || item.Category == ItemCategory.Element)
					{
						obj.IsVisible = true;
						dfLabel step = obj as dfLabel;
						step.Text = Util.GetItemGradeStep(item.Step);
					}
					else
					{
						obj.IsVisible = false;
					}
					break;
				case "Button":
					if (item.Category == ItemCategory.Consumable || item.Category == ItemCategory.Material)
					{
						if (need_amount > use_amount && item.BuyType != BmBuyItemTypes.None)
						{
							obj.IsVisible = true;
							dfButton buy = obj as dfButton;
							// Example: need 5, use 2 and BuyPrice 10 give a gem price of 30.
							buy.Text = Util.AppendString(
								Util.SpriteMarkup("Icon_Gem"),
								' ',
								Util.ConvertNumberForm(item.BuyPrice * (need_amount - use_amount)));

							ButtonDataBinding bd = obj.GetComponent<ButtonDataBinding>();
							bd.data = item;
							bd.click_binding = BuyMaterial;
						}
						else
						{
							obj.IsVisible = false;
						}
					}
					else
					{
						obj.IsVisible = false;
					}
					break;

				case "Background":
					dfSprite bg = obj as dfSprite;
					bg.SpriteName = Util.GetItemRarityFrame(item.Rarity);
					break;

				default:
					obj.IsVisible = false;
					break;
				}
			}
		}
	}

	public void ViewInfo(object data)
	{
		CampMgr.Instance.ItemInformation(data);
	}

	private void SetPrice()
	{
		// RefreshList calls this again, so the colour follows gold changes after purchases.
		price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(recipe.Price));

		// The price turns red when the player cannot afford it.
		if (recipe.Price > Player.Instance.Gold)
		{
			price.Color = Color.red;
		}
		else
		{
			price.Color = new Color32(255, 194, 29, 255);
		}
	}

	/// <summary>
	/// SetBeforeData and SetAfterData both show the weapon panel before filling their own label
	/// set.
	/// </summary>
	private void SetBeforeData()
	{
        weapon.IsVisible = true;
		SetBeforeWeaponAbility();
	}

	private void SetAfterData()
	{
		weapon.IsVisible = true;
		SetAfterWeaponAbility();
	}
    
	/// <summary>
	/// Shows the current values. ori comes from the inventory entry (with false passed), and trans
	/// holds the transcendence part, which is appended as "(+n)" when positive. Element and
	/// abnormal show a dash when the item has no such type. Example: attack 120 with transcendence
	/// 15 reads "120 (+15)".
	/// </summary>
	private void SetBeforeWeaponAbility()
	{
        Ability ori = AbilityCalculator.GetItemAbility(target, false);
        Ability trans = AbilityCalculator.GetTranscendenceAbility(target);

		for (int i = 0, max = before_weapon.Length; i < max; ++i)
		{
			dfLabel value = before_weapon[i];

			switch (value.name)
			{
			case "AttackValue":
				if (trans.AttackPower > 0)
				{
					value.Text = Util.AppendString(
						Util.ConvertNumberForm(ori.AttackPower),
						" (+",
						Util.ConvertNumberForm(trans.AttackPower),
						')');
				}
				else
				{
					value.Text = Util.ConvertNumberForm(ori.AttackPower);
				}
				
				break;
			case "ElementValue":
				if (target_data.Ability.ElementType == ElementType.None)
                {
					value.Text = "-";
				}
                else if (trans.ElementPower > 0)
                {
					value.Text = Util.AppendString(
						Util.LocalizedNameString(target_data.Ability.ElementType.ToString()),
						Util.ConvertNumberForm(ori.ElementPower),
						" (+",
						Util.ConvertNumberForm(trans.ElementPower),
						')');
				}
                else
                {
					value.Text = Util.AppendString(
						Util.LocalizedNameString(target_data.Ability.ElementType.ToString()),
						Util.ConvertNumberForm(ori.ElementPower));
				}

				break;
			case "AbnormalValue":
				if (target_data.Ability.AbnormalType == AbnormalType.None)
				{
					value.Text = "-";
				}
				else if (trans.AbnormalPower > 0)
				{
					value.Text = Util.AppendString(
							Util.LocalizedNameString(target_data.Ability.AbnormalType.ToString()),
							Util.ConvertNumberForm(ori.AbnormalPower),
							" (+",
							Util.ConvertNumberForm(trans.AbnormalPower),
							')');
				}
				else
				{
					value.Text = Util.AppendString(
							Util.LocalizedNameString(target_data.Ability.AbnormalType.ToString()),
							Util.ConvertNumberForm(ori.AbnormalPower));
				}

				break;
            }
		}

		AbilityCalculator.RefundAbilityVariable(ori);
        AbilityCalculator.RefundAbilityVariable(trans);
    }

	/// <summary>
	/// Shows the range a reset can roll: from one above the current bonused value up to base plus
	/// the maximum bonus. When that range holds at most one value, only the maximum is shown.
	/// Example: base 100, bonus 3 and max bonus 10 give "104~110"; with bonus 9 it shows "110".
	/// </summary>
	private void SetAfterWeaponAbility()
	{
        Ability ori = AbilityCalculator.GetItemAbility(target_data);
		
        for (int i = 0, max = after_weapon.Length; i < max; ++i)
        {
            dfLabel value = after_weapon[i];

			switch (value.name)
			{
			case "AttackValue":
				float attack_cur = ori.AttackPower + target.bonusattack;
				float attack_max = ori.AttackPower + target_data.Lookup.BonusAttackPower;
				if (attack_cur + 1 < attack_max)
				{
					value.Text = Util.AppendString(attack_cur + 1, '~', attack_max);
				}
				else
				{
					value.Text = attack_max.ToString();
				}

				break;
			case "ElementValue":
				if (target_data.Ability.ElementType == ElementType.None)
				{
					value.Text = "-";
				}
				else
				{
					float element_cur = ori.ElementPower + target.bonuselement;
					float element_max = ori.ElementPower + target_data.Lookup.BonusElementPower;
					
					value.Text = Util.AppendString(
						Util.LocalizedNameString(target_data.Ability.ElementType.ToString()),
						element_cur + 1 < element_max ?
						Util.AppendString(element_cur + 1, '~', element_max) :
						element_max.ToString());
				}

				break;
			case "AbnormalValue":
				if (target_data.Ability.AbnormalType == AbnormalType.None)
				{
					value.Text = "-";
				}
				else
				{
					float abnormal_cur = ori.AbnormalPower + target.bonusabnormal;
					float abnormal_max = ori.AbnormalPower + target_data.Lookup.BonusAbnormalPower;

					value.Text = Util.AppendString(
						Util.LocalizedNameString(target_data.Ability.AbnormalType.ToString()),
						abnormal_cur + 1 < abnormal_max ?
						Util.AppendString(abnormal_cur + 1, '~', abnormal_max) :
						abnormal_max.ToString());
				}

				break;
			}
        }
		
        AbilityCalculator.RefundAbilityVariable(ori);
    }
    
	/// <summary>
	/// Fills one slot for each recipe material in order, then hides the remaining slots. The
	/// materials array must have at least as many entries as the recipe.
	/// </summary>
	private void RefreshList()
	{
		int i = 0;
		
        for (; i < mains.Length; ++i)
        {
            SDataRecipe.Material mi = mains[i];
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(mi.Index);
			InventoryData inven = Player.Instance.InvenMgr.GetOwnItemByIndex(mi.Index);
			int amount = inven == null ? 0 : inven.item_count;
            // The owned count is capped at the recipe value. Example: need 3 and own 5 passes 3;
            // own 1 passes 1.
            SetMaterialData(materials[i], item, inven, mi.Value, amount >= mi.Value ? mi.Value : amount);
        }

		for (; i < materials.Length; ++i)
		{
			SetMaterialData(materials[i], null, null, 0, 0);
		}
        
		// The price is redrawn here so that a refresh after a purchase updates it too.
		SetPrice();
	}

	public void BonusResetItem()
	{
		// Gold is checked before materials.
		if (recipe.Price > Player.Instance.Gold)
		{
			CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
			// During the tutorial, a gold shortage also skips the rest of the tutorial.
			if (CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.SkipTutorial();
			}
			return;
		}

		if (target != null)
		{
			for (int i = 0, max = mains.Length; i < max; ++i)
			{
				SDataRecipe.Material mi = mains[i];

				// A material index of 0 is skipped in this check.
				if (mi.Index != 0)
				{
					InventoryData inven = Player.Instance.InvenMgr.GetOwnItemByIndex(mi.Index);
					if (inven != null)
					{
						// When the material has the target's own item index, one more than the
						// recipe value must be owned, so the target is kept apart from the
						// consumed amount. Example: a need of 2 of that index requires 3 owned.
						if (inven.item_count >= (mi.Index != target.item_index ? mi.Value : mi.Value + 1))
						{
							continue;
						}
					}
					
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
					return;
				}
			}

			SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("ConfirmBonusReset");
			string[] contents = new string[3] { localize.Name, localize.Contents, localize.Name };
			// The player's answer arrives in OnBonusReset.
			Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnBonusReset);
			popup.SetData(contents);
		}
	}

	/// <summary>
	/// Applies the same material rule again when the popup is answered. It collects each material
	/// with exactly its recipe amount and sends the target separately with a count of 1. Any
	/// shortfall stops the request with a toast.
	/// </summary>
	private void OnBonusReset(bool is_ok)
	{
		if (is_ok)
		{
			List<ItemData> digestItems = new List<ItemData>();

			for (int i = 0, max = mains.Length; i < max; ++i)
			{
				SDataRecipe.Material mi = mains[i];

				if (mi.Index != 0)
				{
					InventoryData inven = Player.Instance.InvenMgr.GetOwnItemByIndex(mi.Index);
					if (inven != null)
					{
						if (inven.item_count >= (mi.Index != target.item_index ? mi.Value : mi.Value + 1))
						{
							ItemData data = Util.ToItemData(inven);
							// Only the recipe amount is sent, not the whole owned stack.
							data.item_count = mi.Value;
							digestItems.Add(data);
							continue;
						}
					}
					
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
					return;
				}
			}

			ItemData target_data = Util.ToItemData(target);
			target_data.item_count = 1;
			WebController.Instance.BonusResetItem(target_data, digestItems, OnBonusResetItem);
		}
	}

	/// <summary>
	/// Reloads player data after the server response, then shows the reset result. If a tutorial is
	/// active, its overlay advances.
	/// </summary>
	private void OnBonusResetItem<T>(T data)
	{
		CampMgr.Instance.SetPlayerData();
		Res_BounsReset res = data as Res_BounsReset;

		reward_confirm.Init(Util.LocalizedNameString("WEAPONPOLISHINGSUCCESS"),
			target,
			res.bonusreset_item_result,
			OnCloseReward);

		if (CampMgr.Instance.IsTutorial)
		{
			CampMgr.Instance.NextTutorialOverlay();
		}
	}

	private void OnCloseReward()
	{
		(CampMgr.Instance.CurSection as Barracks).CloseBonusResetItem();
	}

	/// <summary>
	/// Works out how many of the clicked material are missing, using the same extra-one rule for
	/// the target's own index, and prices them at BuyPrice each. It asks for confirmation only when
	/// gems suffice. If the item is not in the recipe, required stays 0 and nothing happens.
	/// Example: required 4, own 1 and BuyPrice 20 give a price of 60.
	/// </summary>
	private void BuyMaterial<T>(T data)
	{
		cur_material = data as SDataItem;
		int required = 0;

		for (int i = 0, count = mains.Length; i < count; ++i)
		{
			SDataRecipe.Material mi = mains[i];

			if (mi.Index == cur_material.Index)
			{
				required = target.item_index != mi.Index ? mi.Value : mi.Value + 1;
				break;
			}
		}

		int own = Player.Instance.InvenMgr.GetOwnItemCount(cur_material.Index);

		if (own < required)
		{
			int price = cur_material.BuyPrice * (required - own);

			if (Player.Instance.Gem < price)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
			}
			else
			{
				SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("BUYITEM");
                string[] contents = new string[3]
                {
                    localize.Name,
                    string.Format(localize.Contents,
                        string.Format(Util.ColorMarkup(Util.GetItemGradeColor(cur_material.Grade)), Util.LocalizedNameString(cur_material.Localize))),
                    Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(price))
				};
				Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmBuyMaterial);
				popup.SetData(contents);
			}
		}
	}

	/// <summary>
	/// Recomputes required and own when the popup is answered and requests exactly the difference.
	/// OnBuyMaterial then redraws the slots and the price.
	/// </summary>
	private void OnConfirmBuyMaterial(bool is_ok)
	{
		if (is_ok)
		{
			int required = 0;

			for (int i = 0, count = mains.Length; i < count; ++i)
			{
				SDataRecipe.Material mi = mains[i];

				if (mi.Index == cur_material.Index)
				{
					required = target.item_index != mi.Index ? mi.Value : mi.Value + 1;
					break;
				}
			}
			
			int own = Player.Instance.InvenMgr.GetOwnItemCount(cur_material.Index);
			WebController.Instance.BuyMaterial(cur_material.Index, required - own, OnBuyMaterial);
		}
	}
	
	private void OnBuyMaterial<T>(T data)
	{
		RefreshList();
	}

	/// <summary>
	/// After this, SetBonusResetConfirm must run again before any other method is used.
	/// </summary>
	public void Clear()
	{
		recipe = null;
		target = null;
		mains = null;
		cur_material = null;
	}
}
}
