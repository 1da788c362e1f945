using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 마더가 공격 상태가 될 때마다 다시 생성하는(개수 제한 없는) 스포너의 기본 클래스.
	/// 스폰된 대상이 끝나면 바로 회수해서 다음 생성에 다시 쓴다.
	/// </summary>
	public abstract class UnlimitedSpawner : Spawner
	{
		public override void OnSpawnedEnd()
		{
			SetState(State.None);

			if (spawned != null)
			{
				Despawn();
			}
		}
	}
}
