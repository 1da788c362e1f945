using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 잡몹.
	/// 플레이어 or 동료 with FairyController
	/// </summary>
	public class FairyController : MonsterController
	{
		SDataAffect hpRecover = null;

		#region Ability Set
		protected override void SetAbility()
		{
			base.SetAbility();
		
			
			// HPRecover data is fetched after base setup so it is ready when OnDie applies it.
			hpRecover = GetAffect(AffectType.HPRecover.ToString());
			if(null != hpRecover)
			{
				hpRecover.Init(this);
			}
		}
		#endregion

		public override void OnDie(Affect_Damage affect)
		{
			base.OnDie(affect);

			// hp를 회복시킨다.
			if(null != hpRecover)
			{
				Affect_HPRecover affect2 = new Affect_HPRecover();
				// On death the killer is healed at rate 4000.
				hpRecover.AttackRate = 4000;
				affect2.Init(this, affect.Creator, ActionType.Enclose, hpRecover, Vector3.zero, false);
				affect2.Apply();
			}
		}

		/// <summary>
		/// 현재 캐릭터에게 날아가면 안 되는 총알들에 대한 레이어 마스크를 반환한다.
		/// </summary>
		/// <returns>The hostile layers.</returns>
		public override int GetHostileLayers()
		{
			// The mask is fixed regardless of the fairy's own layer, and "fairy" is never
			// included.
			int layers = 0;
			
			{
				int playerMask = 1 << LayerMask.NameToLayer("player");
				int fallenMask = 1 << LayerMask.NameToLayer("fallen");
				int nightmareMask = 1 << LayerMask.NameToLayer("nightmare");
				int giantMask = 1 << LayerMask.NameToLayer("giant");
				
				layers = playerMask | fallenMask | nightmareMask | giantMask;
			}
			

			return layers;
		}
	}
}
