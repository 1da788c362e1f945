/*
 * Shows a monster's HP as a 0 to 1 fraction on a progress bar that follows the monster, plus a
 * damage label that appears for one second after each hit. InitGauge stores the monster, sets the
 * level and name title and attaches the follower, then Refresh fills the bar and hides the label.
 * UpdateGauge later moves the bar and calls ShowDamage. ShowDamage and HideDamage share the label
 * through Unity's Invoke timer.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 몬스터 머리 위의 HP 게이지. 맞을 때마다 남은 HP 와 받은 데미지를 보여준다.
	/// </summary>
	public class MonsterGauge : MonoBehaviour
	{
		public dfProgressBar hp;
		public dfLabel title;
		public dfLabel damage;
		public dfFollowObject follow;

		protected MonsterController monster;

		public virtual void InitGauge(MonsterController monster)
		{
			this.monster = monster;

			if (title != null)
			{
				title.Text = Util.AppendString("Lv", monster.Level, ' ', Util.LocalizedNameString(monster.MonsterIndex.ToString()));
			}

			Follow(monster);
			Refresh();
		}

		// 몬스터를 따라다니게 합니다.
		protected void Follow(MonsterController target)
		{
			if (follow == null)
				return;

			// Attaches to the Center transform when the monster has one, else to its root object;
			// the offset lifts the gauge one unit up.
			follow.attach = (target.Center != null) ? target.Center.gameObject : target.gameObject;
			follow.offset = Vector3.up;
			follow.enabled = true;
		}

		protected void Refresh()
		{
			if (hp != null && monster != null && monster.HP != null)
			{
				hp.MinValue = 0f;
				hp.MaxValue = 1f;
				hp.Value = Mathf.Clamp01(monster.HP.NormalizedHP);
			}

			if (damage != null)
			{
				damage.IsVisible = false;
			}
		}

		public void UpdateGauge(Affect_Damage affect, Ability ability)
		{
			if (hp != null && monster != null)
			{
				hp.Value = Mathf.Clamp01(monster.HP.NormalizedHP);
			}

			ShowDamage(affect, ability);
		}

		// 받은 데미지를 잠시 보여줍니다.
		protected void ShowDamage(Affect_Damage affect, Ability ability)
		{
			if (damage == null || affect == null)
				return;

			// Cancels any pending hide, so after a quick second hit the label stays visible a full
			// second from the latest hit rather than the first.
			CancelInvoke("HideDamage");

			damage.IsVisible = true;
			// Floors the physical damage, so 12.9 is shown as 12.
			damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();

			// Poison and explosion effects get their abnormal colour; other damage is coloured by
			// the creator's element, or None when there is no creator.
			ElementType element = (affect.Creator != null) ? affect.Creator.ElementType : ElementType.None;

			if (affect is Affect_Poison)
			{
				Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
			}
			else if (affect is Affect_Explosion)
			{
				Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
			}
			else
			{
				Util.SetElementDamageColor(damage, element);
			}

			Util.SetDamageSize(damage, element, ability);

			if (affect.IsCritical())
			{
				// Runs after SetDamageSize and multiplies the TextScale it finds by 1.3 for
				// critical hits.
				damage.TextScale *= 1.3f;
			}

			Invoke("HideDamage", 1f);
		}

		void HideDamage()
		{
			if (damage != null)
			{
				damage.IsVisible = false;
			}
		}

		public void SetGaugeColor(Color32 color)
		{
			if (hp != null)
			{
				hp.ProgressColor = color;
			}
		}
	}
}
