/*
 * Computes a character's combined ability stats from equipped inventory items, then turns those
 * totals into final values such as HP, attack power or resistances. Each item gives its base table
 * ability, its bonus rolls and its transcendence bonus. Skill points from the item table, engraved
 * skills and sockets are summed per skill type in one dictionary. That dictionary becomes one
 * skill ability, added after all items. Ability objects come from a static pool and go back to it;
 * the Get methods return pooled instances that the caller owns until it refunds them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

// 아이템, 스킬, 초월, 각인 능력치까지 고려한 캐릭터 능력치 계산.
namespace Ire {


	public class AbilityCalculator
	{


		/// <summary>
		/// Reusable Ability instances; refunded objects are cleared before they return here, so a
		/// dequeued one starts empty.
		/// </summary>
		static Queue<Ability> ability_pool = new Queue<Ability>();

		/// <summary>
		/// Hands out a pooled instance when one is queued and otherwise allocates; either way the
		/// caller should return it through RefundAbilityVariable once its values are consumed.
		/// </summary>
		public static Ability GetAbilityVariable()
		{
			if (ability_pool.Count > 0)
				return ability_pool.Dequeue();
			return new Ability();
		}

		public static void RefundAbilityVariable(Ability ability)
		{
			// A null refund is ignored, which lets callers refund the null result of
			// GetSkillAbility without checking.
			if (ability== null)
				return;
			ability.Clear();
			// The Contains check stops the same instance from being queued twice and then handed
			// to two callers at once.
			if (ability_pool.Contains(ability)== false)
				ability_pool.Enqueue(ability);
		}

		/// <summary>
		/// The returned total is pooled and belongs to the caller. Each per-item ability is
		/// refunded as soon as its values are added.
		/// </summary>
		public static Ability GetAbility(List<InventoryData> items)
		{
			var ability = GetAbilityVariable();

			// 스킬 포인트 누적..
			Dictionary<SkillType, int> skills_point = new Dictionary<SkillType, int>();

			var item_count = items.Count;
			for (int i = 0; i < item_count; i++)
			{
				var item = items[i];
				var item_ability = GetItemAbility(item);
				ability.Add(item_ability);
				AbilityCalculator.RefundAbilityVariable(item_ability);
				// Every item writes into the same skills_point dictionary, so points for one skill
				// type add up across items but are capped at that skill's MaxValue.
				GetSkillPoint(item, ref skills_point);
			}

			// Skill abilities are built once from the summed points after all items, not per item,
			// so the caps apply to the combined total.
			var skill_ability = GetSkillsAbility(skills_point);
			ability.Add(skill_ability);
			AbilityCalculator.RefundAbilityVariable(skill_ability);

			return ability;
		}

		/// <summary>
		/// Table-only version: only the item's base ability, with no bonus rolls, transcendence or
		/// skill points; it stays empty when the item has no Ability entry.
		/// </summary>
		public static Ability GetItemAbility(SDataItem item)
		{
			var ability = GetAbilityVariable();

			if (item.Ability != null)
				ability.Init(item.Ability.Ability);

			return ability;
		}

		// 아이템 하나에 대한 능력치.
		public static Ability GetItemAbility(InventoryData item,bool include_tc=true)
		{
			var ability = GetAbilityVariable();

			var item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index, false);

			if (item_data.Ability != null)
				ability.Init(item_data.Ability.Ability);

			// Per-instance bonus rolls are added on top of the table values, even when the item
			// has no table ability.
			ability.AttackPower += item.bonusattack;
			ability.ElementPower += item.bonuselement;
			ability.AbnormalPower += item.bonusabnormal;

			// Passing false leaves out transcendence, so callers can show the base-plus-bonus
			// value apart from the transcendence part.
			if (include_tc)
			{
				var tc_ability = AbilityCalculator.GetTranscendenceAbility(item);

				ability.Add(tc_ability);
				AbilityCalculator.RefundAbilityVariable(tc_ability);
			}
			
			return ability;
		}
		
		// 아이템 초월 능력치.
		public static Ability GetTranscendenceAbility(InventoryData item)
		{
			var ability = GetAbilityVariable();

			var item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index, false);

			// Items with no table ability get an empty pooled Ability rather than null, so callers
			// can always Add and refund it.
			if (item_data.Ability == null)
				return ability;

			// Each per-level coefficient is multiplied by the level and rounded down per stat; for
			// example a coefficient of 2.5 at level 3 gives 7.5 and adds 7.
			ability.Force += Mathf.FloorToInt(item_data.Ability.TcForce * item.transcendence_level);
			ability.AttackPower += Mathf.FloorToInt(item_data.Ability.TcAttackPower * item.transcendence_level);
			ability.ElementPower += Mathf.FloorToInt(item_data.Ability.TcElementPower * item.transcendence_level);
			ability.AbnormalPower += Mathf.FloorToInt(item_data.Ability.TcAbnormalPower * item.transcendence_level);
			ability.CriticalRate += Mathf.FloorToInt(item_data.Ability.TcCriticalRate * item.transcendence_level);
			ability.Stability += Mathf.FloorToInt(item_data.Ability.TcStability * item.transcendence_level);
			ability.DefensePower += Mathf.FloorToInt(item_data.Ability.TcDefensePower * item.transcendence_level);
			ability.FireResist += Mathf.FloorToInt(item_data.Ability.TcFireResist * item.transcendence_level);
			ability.WindResist += Mathf.FloorToInt(item_data.Ability.TcWindResist * item.transcendence_level);
			ability.ElectronicResist += Mathf.FloorToInt(item_data.Ability.TcElectronicResist * item.transcendence_level);
			ability.DarknessResist += Mathf.FloorToInt(item_data.Ability.TcDarknessResist * item.transcendence_level);

			return ability;
		}

		// 스킬 타입과 레벨을 이용한 Ability 값.
		public static Ability GetSkillAbility(SDataSkill skill, int point)
		{
			// Returns null when the skill is null or the points are below MinValue. Otherwise the
			// skill's Ability is added once per point, with points capped at MaxValue; with
			// MaxValue 5 and 7 points it is added 5 times.
			if(skill != null && point >= skill.MinValue)
			{
				var ability = GetAbilityVariable();
				var skill_value = skill.Ability;

				point = Mathf.Min(point,skill.MaxValue);
				for (int i = 0; i < point; i++)
				{
					ability.Add(skill_value);
				}
				return ability;
			}
			return null;
		}

		// 스킬에 대한 누적 Ability
		static Ability GetSkillsAbility(Dictionary<SkillType, int> skills_point)
		{
			Ability ability = GetAbilityVariable();
			var skills_point_e = skills_point.GetEnumerator();
			while(skills_point_e.MoveNext())
			{
				var type = skills_point_e.Current.Key;
				var point = skills_point_e.Current.Value;

				// Skill types with no table entry are skipped, so their points add nothing.
				var skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
				if(skill != null)
				{
					var skill_ability = GetSkillAbility(skill, point);
					if(skill_ability != null)
					{
						ability.Add(skill_ability);
					}
					// The refund also runs when GetSkillAbility returned null;
					// RefundAbilityVariable ignores that case.
					AbilityCalculator.RefundAbilityVariable(skill_ability);
				}
				
			}
			return ability;
		}


		// 아이템에 있는 어빌리티 정보로 스킬 포인트값 계산.
		public static void GetSkillPoint(SDataItem item, ref Dictionary<SkillType, int> skills_point)
		{
			// Reads exactly three skill-point slots from the item lookup; slots with type None or
			// a value of zero or less add nothing.
			for (int i = 0; i < 3; i++)
			{
				var skill_point = item.Lookup.SkillPoints[i];
				if (skill_point.Type == SkillType.None || skill_point.Value <= 0)
					continue;

				var skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_point.Type);

				int val = 0;
				skills_point.TryGetValue(skill_point.Type, out val);

				val += skill_point.Value;
				// The running total is capped at the skill's MaxValue on each addition; with 4
				// points already stored, 3 more and a max of 5, the stored value becomes 5.
				val = Mathf.Min(val, skill_data.MaxValue);

				skills_point[skill_point.Type] = val;
			}
		}

		// 아이템을 착용 했을때 나오는 스킬 및 소켓에서 나오는 스킬값 처리.
		public static void GetSkillPoint(InventoryData item, ref Dictionary<SkillType, int> skills_point)
		{
			var item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index, false);

			// Table skill points are applied first, then engraved skills, then sockets, all into
			// the same dictionary with the same cap.
			GetSkillPoint(item_data, ref skills_point);

			// 각인 스킬.
			var items_skill_count = item.items_skill.Count;
			for (int i = 0; i < items_skill_count; i++)
			{
				var skill = item.items_skill[i];
				var skill_index = (SkillType)skill.skill_index;
				var skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_index);

				// Engraved entries of type None are skipped, but the skill lookup above already
				// ran for them.
				if (skill_index == SkillType.None)
					continue;

				int val = 0;
				skills_point.TryGetValue(skill_index, out val);

				val += skill.skill_point;
				val = Mathf.Min(val, skill_data.MaxValue);

				skills_point[skill_index] = val;
			}

			var socket_count = item.items_socket.Count;
			for (int i = 0; i < socket_count; i++)
			{
				var socket = item.items_socket[i];
				var socket_index = socket.socket_index;
				// A socket index of 0 is an empty socket and is skipped.
				if (socket_index == 0)
					continue;

				var item_data2 = SystemDataMgr.Instance.ItemMgr.Find(socket_index, false);

				// Only the first skill-point slot of the socketed item counts toward the total.
				SDataItemLookup.SkillPoint skill_point = item_data2.Lookup.SkillPoints[0];
				var skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_point.Type);

				int val = 0;
				skills_point.TryGetValue(skill_point.Type, out val);

				val += skill_point.Value;
				val = Mathf.Min(val, skill_data.MaxValue);

				skills_point[skill_point.Type] = val;

			}


		}

		public static float GetMaxHP(SDataPlayer player, Ability ability)
		{
			// Skill values are in units of 0.01%; a base Max_HP of 1000 with an HP skill value of
			// 500 gives 1000 × 1.05 = 1050.
			return player.Max_HP * (1f + ability.GetSkillValue(SkillType.HP) * 0.0001f);
		}

		public static float GetMaxST(SDataPlayer player, Ability ability)
		{
			return player.Max_ST * (1f + ability.GetSkillValue(SkillType.ST) * 0.0001f);
		}

		public static float GetAttackPower(Ability ability)
		{
			return ability.AttackPower * (1f + ability.GetSkillValue(SkillType.AttackPower) * 0.0001f);
		}

		public static float GetElementPower(ElementType element, Ability ability)
		{
			float ret = 0;
			// Each element scales the same ElementPower by its own skill type; an element not
			// listed here returns 0.
			switch (element)
			{
				case ElementType.Fire:
					ret = ability.ElementPower * (1f + ability.GetSkillValue(SkillType.FireElementPower) * 0.0001f);
					break;

				case ElementType.Wind:
					ret = ability.ElementPower * (1f + ability.GetSkillValue(SkillType.WindElementPower) * 0.0001f);
					break;

				case ElementType.Electronic:
					ret = ability.ElementPower * (1f + ability.GetSkillValue(SkillType.ElectronicElementPower) * 0.0001f);
					break;

				case ElementType.Darkness:
					ret = ability.ElementPower * (1f + ability.GetSkillValue(SkillType.DarknessElementPower) * 0.0001f);
					break;
			}

			return ret;
		}

		public static float GetAbnormalPower(AbnormalType abnormal, Ability ability)
		{
			float ret = 0;
			switch (abnormal)
			{
				case AbnormalType.Stun:
					ret = ability.AbnormalPower * (1f + ability.GetSkillValue(SkillType.StunAbnormalPower) * 0.0001f);
					break;

				case AbnormalType.Weak:
					ret = ability.AbnormalPower * (1f + ability.GetSkillValue(SkillType.WeakAbnormalPower) * 0.0001f);
					break;

				case AbnormalType.Poison:
					ret = ability.AbnormalPower * (1f + ability.GetSkillValue(SkillType.PoisonAbnormalPower) * 0.0001f);
					break;

				case AbnormalType.Explosion:
					ret = ability.AbnormalPower * (1f + ability.GetSkillValue(SkillType.ExplosionAbnormalPower) * 0.0001f);
					break;
			}

			return ret;
		}

		public static int GetCriticalRate(Ability ability)
		{
			// Critical rate takes the skill value as a flat addition, truncated to int, not as a
			// percentage multiplier.
			return ability.CriticalRate + (int)ability.GetSkillValue(SkillType.CriticalRate);
		}

		public static float GetForce(SDataPlayer player, Ability ability)
		{
			// The player's base Force is added to the item Force before the skill multiplier, so
			// the multiplier scales both.
			return (player.Force + ability.Force) * (1f + ability.GetSkillValue(SkillType.ForceRate) * 0.0001f);
		}

		public static float GetStability(SDataPlayer player, Ability ability)
		{
			return (player.Stability + ability.Stability) * (1f + ability.GetSkillValue(SkillType.StabilityRate) * 0.0001f);
		}

		public static float GetDefensePower(Ability ability)
		{
			return ability.DefensePower * (1f + ability.GetSkillValue(SkillType.DP) * 0.0001f);
		}

		public static float GetResist(ElementType type, Ability ability)
		{
			float ret = 0;
			switch (type)
			{
				case ElementType.Fire:
					ret = ability.FireResist * (1f + ability.GetSkillValue(SkillType.FireResist) * 0.0001f);
					break;

				case ElementType.Wind:
					ret = ability.WindResist * (1f + ability.GetSkillValue(SkillType.WindResist) * 0.0001f);
					break;

				case ElementType.Electronic:
					ret = ability.ElectronicResist * (1f + ability.GetSkillValue(SkillType.ElectronicResist) * 0.0001f);
					break;

				case ElementType.Darkness:
					ret = ability.DarknessResist * (1f + ability.GetSkillValue(SkillType.DarknessResist) * 0.0001f);
					break;
			}

			return ret;
		}

		public static float GetAbnormalImmune(AbnormalType abnormal, Ability ability)
		{
			float ret = 0;
			switch (abnormal)
			{
				case AbnormalType.Stun:
					// Immunity comes only from skills and is returned as a fraction; a skill value
					// of 2500 gives 0.25. Unlisted abnormal types return 0.
					ret = ability.GetSkillValue(SkillType.StunAbnormalResist) * 0.0001f;
					break;

				case AbnormalType.Weak:
					ret = ability.GetSkillValue(SkillType.WeakAbnormalResist) * 0.0001f;
					break;

				case AbnormalType.Poison:
					ret = ability.GetSkillValue(SkillType.PoisonAbnormalResist) * 0.0001f;
					break;

				case AbnormalType.Explosion:
					ret = ability.GetSkillValue(SkillType.ExplosionAbnormalResist) * 0.0001f;
					break;
			}

			return ret;
		}

		public static float GetRecoveryHP(Ability ability)
		{
			// Returned as a fraction of the skill value, in the same 0.0001 units as the other
			// rates.
			return ability.GetSkillValue(SkillType.RecoveryHP) * 0.0001f;
		}

		public static float GetBerserker(Ability ability)
		{
			return ability.GetSkillValue(SkillType.Berserker) * 0.0001f;
		}

	}

}
