/*
 * Fills each label in the inherited values array with one player stat, chosen by the label's
 * object name, for the currently equipped items. SetValues builds an Ability from the item list,
 * and a second one from the comparison list when given, then colours each label by the difference.
 * Both Ability objects are handed back to AbilityCalculator at the end. Select and SetInformation
 * show plain values with no comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 플레이어 능력치 탭: values 라벨(이름이 능력치)에 지금 장비의 능력치를 보여준다.
	/// </summary>
	public class PlayerCharacterInfoTabControl : CharacterInfoTabControl
	{
		public override void Select()
		{
			SetInformation();
		}

		public override void SetInformation()
		{
			SetValues(Player.Instance.InvenMgr.GetEquippedItems(), null);
		}

		/// <summary>
		/// items 로 입었을 때의 능력치. compare 가 있으면 그것과의 차이를 색으로 보인다.
		/// </summary>
		protected void SetValues(List<InventoryData> items, List<InventoryData> compare)
		{
			SDataPlayer player = Player.Instance.GetPlayerData();

			Ability ability = AbilityCalculator.GetAbility(items);
			Ability before = compare != null ? AbilityCalculator.GetAbility(compare) : null;

			for (int i = 0; i < values.Length; ++i)
			{
				dfLabel label = values[i];
				float value = GetValue(label.name, player, ability);
				// The cast truncates, so 12.7 is formatted as 12.
				label.Text = Util.ConvertNumberForm((int)value);

				if (before != null)
				{
					float old_value = GetValue(label.name, player, before);
					// Green when the items raise the stat above the comparison list, red when they
					// lower it, white when it is equal.
					if (value > old_value)
						label.Color = Color.green;
					else if (value < old_value)
						label.Color = Color.red;
					else
						label.Color = Color.white;
				}
				else
				{
					label.Color = Color.white;
				}
			}

			// Refunded only after the loop, because GetValue reads the Ability for every label.
			AbilityCalculator.RefundAbilityVariable(ability);
			if (before != null)
				AbilityCalculator.RefundAbilityVariable(before);
		}

		private float GetValue(string name, SDataPlayer player, Ability ability)
		{
			switch (name)
			{
				// Only HP, ST, Force and Stability also take the level row from the player data.
				case "HP":				return AbilityCalculator.GetMaxHP(player, ability);
				case "ST":				return AbilityCalculator.GetMaxST(player, ability);
				case "AttackPower":		return AbilityCalculator.GetAttackPower(ability);
				case "DefensePower":	return AbilityCalculator.GetDefensePower(ability);
				case "CriticalRate":	return AbilityCalculator.GetCriticalRate(ability);
				case "Force":			return AbilityCalculator.GetForce(player, ability);
				case "Stability":		return AbilityCalculator.GetStability(player, ability);
				case "RecoveryHP":		return AbilityCalculator.GetRecoveryHP(ability);
			}
			// A label with an unrecognised name shows 0, and with a comparison list it stays white
			// because both sides are 0.
			return 0f;
		}
	}
}
