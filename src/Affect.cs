using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 캐릭터에게 걸리는 효과의 기본 클래스.
	/// SDataAffect 의 HoldTime 동안 유지되며, 그 사이 NumDot 번 Act() 가 실행된다.
	/// MoveController.AddAffect 에서 처음 Apply() 되고, 끝나지 않았으면 매 프레임 Apply() 된다.
	/// </summary>
	public class Affect
	{
		protected MoveController creator;
		protected MoveController target;
		protected ActionType actionType = ActionType.None;
		protected SDataAffect affectData;
		protected Vector3 attackDir = Vector3.zero;
		protected bool isRemote;

		int objectType = (int)ObjectPoolType.None;

		float elapsedTime;	// 걸린 뒤 지난 시간
		int actCount;		// 실행된 도트 수

		public MoveController Creator
		{
			get { return creator; }
		}

		public string Name
		{
			get { return (affectData != null) ? affectData.Name : string.Empty; }
		}

		public Vector3 AttackDir
		{
			get { return attackDir; }
		}

		public Affect()
		{
		}

		public virtual void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			this.creator = creator;
			this.target = target;
			actionType = action_type;
			affectData = affect_data;
			attackDir = attack_dir;
			isRemote = is_remote;

			elapsedTime = 0f;
			actCount = 0;
		}

		// 효과 실행 (도트마다 한 번)
		protected virtual void Act()
		{
		}

		// 효과 종료
		public virtual void Stop()
		{
		}

		/// <summary>
		/// 시간을 진행시키고, 도트 시간이 된 만큼 Act() 를 실행한다.
		/// </summary>
		/// <returns>true 이면 효과가 끝났음.</returns>
		public bool Apply()
		{
			if (target == null)
				return true;

			if (affectData == null)
			{
				if (actCount == 0)
				{
					++actCount;
					Act();
				}
				return true;
			}

			int num_dot = Mathf.Max(1, affectData.NumDot);
			float hold_time = Mathf.Max(0f, affectData.HoldTime);
			float interval = hold_time / num_dot;

			// 첫 도트는 걸리자마자, 나머지는 HoldTime 에 고르게 나눠서.
			while (actCount < num_dot && elapsedTime >= interval * actCount)
			{
				++actCount;
				Act();
			}

			if (actCount >= num_dot && elapsedTime >= hold_time)
				return true;

			elapsedTime += Time.deltaTime;

			return false;
		}

		public int GetObjectType()
		{
			return objectType;
		}

		public void SetObjectType(int type)
		{
			objectType = type;
		}

		public AffectType GetAffectType()
		{
			return (affectData != null) ? affectData.Type : AffectType.None;
		}

		public ActionType GetActionType()
		{
			return actionType;
		}
	}
}
