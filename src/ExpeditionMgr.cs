using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 월드맵의 작업(탐험 건물, 월드 보스, 블러드 메모리, 블러디 데이) 정보
	/// Req_Worldzone 응답으로 초기화되고, 남은 시간은 매 초 줄어든다.
	/// </summary>
	public class ExpeditionMgr
	{
		// 블러드 메모리 시즌 상태
		public enum State
		{
			None = 0,
			Rank,		// 시즌 진행 중 (랭킹 집계 중)
			End,		// 시즌 종료 (랭킹 확정)
			Pass,		// 열린 시즌 없음
		}

		// 블러드 메모리 작업
		public class BloodMemoryTask
		{
			public int bm_index;
			public int status;
			public int remain_sec;
		}

		private List<ExpeditionInfo> expeditions = new List<ExpeditionInfo>();
		private List<WorldBossDataRow> bosses = new List<WorldBossDataRow>();
		private BloodMemoryTask bloodMemory = new BloodMemoryTask();
		private int bloodyday_sec;

		private float elapsed;

		public BloodMemoryTask BloodMemory
		{
			get { return bloodMemory; }
		}

		// 구원(타락자 사냥)의 블러디 데이 남은 시간
		public int BloodyDaySec
		{
			get { return bloodyday_sec; }
		}

		public void Init(Res_Worldzone res)
		{
			expeditions.Clear();
			if (res.expedition_list != null)
				expeditions.AddRange(res.expedition_list);

			bosses.Clear();
			if (res.worldboss_list != null)
				bosses.AddRange(res.worldboss_list);

			bloodMemory.bm_index = res.bm_index;
			bloodMemory.status = res.bm_status;
			bloodMemory.remain_sec = res.bm_remain_sec;

			bloodyday_sec = res.bloodyday_remain_sec;

			elapsed = 0f;
		}

		/// <summary>
		/// 건물 종류의 탐험 정보 (없으면 null)
		/// </summary>
		public ExpeditionInfo GetExpedition(ExpeditionType type)
		{
			for (int i = 0, count = expeditions.Count; i < count; ++i)
			{
				ExpeditionInfo info = expeditions[i];
				SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(info.expedition_index, info.expedition_level);
				if (data != null && data.Type == type)
					return info;
			}
			return null;
		}

		/// <summary>
		/// 응답으로 바뀐 탐험 정보로 갱신한다 (작업 뷰어가 들고 있는 정보도 함께 바뀌도록 값만 옮긴다)
		/// </summary>
		public void SetExpedition(ExpeditionInfo info)
		{
			if (info == null)
				return;

			for (int i = 0, count = expeditions.Count; i < count; ++i)
			{
				ExpeditionInfo current = expeditions[i];
				if (current.expedition_index == info.expedition_index)
				{
					current.expedition_level = info.expedition_level;
					current.expedition_status = info.expedition_status;
					current.plunder_name = info.plunder_name;
					current.remain_sec = info.remain_sec;
					current.total_sec = info.total_sec;
					current.shield_remain_sec = info.shield_remain_sec;
					return;
				}
			}
			expeditions.Add(info);
		}

		public WorldBossDataRow GetBoss(int index)
		{
			for (int i = 0, count = bosses.Count; i < count; ++i)
			{
				if (bosses[i].index == index)
					return bosses[i];
			}
			return null;
		}

		/// <summary>
		/// 흐른 시간만큼 남은 시간들을 줄인다 (초 단위)
		/// </summary>
		public void Update(float delta_time)
		{
			elapsed += delta_time;
			while (elapsed >= 1f)
			{
				elapsed -= 1f;

				for (int i = 0, count = expeditions.Count; i < count; ++i)
				{
					ExpeditionInfo info = expeditions[i];
					if (info.remain_sec > 0)
						info.remain_sec--;
					if (info.shield_remain_sec > 0)
						info.shield_remain_sec--;
				}

				for (int i = 0, count = bosses.Count; i < count; ++i)
				{
					if (bosses[i].remain_sec > 0)
						bosses[i].remain_sec--;
				}

				if (bloodMemory.remain_sec > 0)
					bloodMemory.remain_sec--;

				if (bloodyday_sec > 0)
					bloodyday_sec--;
			}
		}
	}
}
