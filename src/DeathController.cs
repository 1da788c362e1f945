/*
 * Trigger volume that kills whatever enters it. Each MoveController touching the box collider gets
 * a damage affect built from affectData, whose creator has attack power float.MaxValue, with Blast
 * destruction and no defence. A player killed this way is reported as a fall death.
 */
using UnityEngine;

namespace Ire
{
	[RequireComponent(typeof(BoxCollider))]
	public class DeathController : MoveController 
	{
		protected SDataAffect affectData = new SDataAffect();

		#region Init
		protected override void Init()
		{ 
			base.Init();
			
			if(null != cachedCollider)
			{
				// Making the required box collider a trigger lets OnTriggerEnter fire without the
				// box blocking movement.
				cachedCollider.isTrigger = true;
				cachedCollider.enabled = true;
			}
		}
		#endregion
		
		public override void Reset()
		{ 
			{
				SetAbility();
			}
			
			
			// Refilled on every Reset. CreateAffect passes this same object to each affect it
			// makes.
			if(null != affectData)
			{					
				affectData.Type = AffectType.Damage;
				affectData.DestructionType = DestructionType.Blast;
				affectData.AttackRate = 10000;
				affectData.ElementRate = 10000;
				affectData.AbnormalRate = 10000;
				affectData.DefenseRate = 10000;
				affectData.NormalAttackLevel = 1;
				affectData.GuardAttackLevel = 1;
				affectData.Defensible = false;
				affectData.NumDot = 1;
				affectData.EffectName = string.Empty;
				affectData.EffectDummyName = string.Empty;
			}
		}
		
		#region Ability Set
		protected override void SetAbility()
		{
			InitAbilityVariable();
			
			// Attack power is maximal, so every hit from this volume is meant to be lethal.
			ability.AttackPower = float.MaxValue;
		}		
		#endregion
		
		#region Update
		/// <summary>
		/// Empty, so the base per-frame logic never runs.
		/// </summary>
		protected override void Update()
		{ }
		#endregion
		
		#region Combat
		public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
		{ 
			if(null != player)
			{
				GameCore.Send_PlayerDie("Fall");
				// 낙하 처형
			}
		}
		#endregion
		
		#region Collider
		void OnTriggerEnter(Collider other)
		{ 
			MoveController target = other.GetComponent<MoveController>();
			if(null != target)
			{ 
				Affect retAffect = CreateAffect(target);
				if(null != retAffect)
				{
					target.AddAffect(retAffect);
				}
			}
		}
		#endregion
		
		#region Affect
		protected Affect	CreateAffect(MoveController target)
		{
			if(null != affectData)
			{
				Affect retAffect = new Affect_Damage();
				retAffect.Init(this, target, ActionType.Enclose, affectData, Vector3.zero, false);
				return retAffect;
			}
			return null;
		}
		#endregion
	}
}
