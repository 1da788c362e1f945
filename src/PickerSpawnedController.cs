using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 피커(줍기 버튼)로 쓰는 오브젝트 (동료 비석, 버프 룬스톤 등).
	/// 스포너가 사용하면 KillMySelf 로 부서지고, 피커를 더 이상 쓸 수 없게 한 뒤 사라진다.
	/// </summary>
	public class PickerSpawnedController : MoveController
	{
		protected Picker picker;

		protected override void Init()
		{
			base.Init();

			picker = GetComponentInParent<Picker>();
		}

		public override void Reset()
		{
			gameObject.SetActive(true);

			base.Reset();

			if (hp != null)
			{
				hp.Reset();
			}
		}

		// 공격으로는 부서지지 않습니다.
		public override bool IsTargetable()
		{
			return false;
		}

		public override void OnDie(Affect_Damage affect)
		{
			gameObject.layer = LayerMask.NameToLayer("dead");

			if (picker != null)
			{
				picker.UnUsable();
			}

			if (blastEffectPrefab != null)
			{
				CreateParticle(blastEffectPrefab, "Center", false);
			}

			ClearAllAffects();

			StartDecay();
		}

		// 스포너는 소환된 동료의 것이므로 알리지 않고 숨기기만 합니다.
		protected override void OnEnd()
		{
			gameObject.SetActive(false);
		}
	}
}
