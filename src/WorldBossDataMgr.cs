using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 월드보스 테이블 (SystemData_WorldBoss): 인덱스와 보스 등급으로 찾는다
	/// </summary>
	public class WorldBossDataMgr
	{
		private List<SDataWorldBoss> dataList = new List<SDataWorldBoss>();
		// 기본 데이터의 테이블: 월드보스 레벨이 읽은 테이블을 지우면(Clear) 캠프는 이것으로 돌아간다
		private SDataWorldBoss[] defaults;

		public void Initialize(SDataWorldBoss[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		public void InitializeDefault(SDataWorldBoss[] data)
		{
			defaults = data;
			Initialize(data);
		}

		/// <summary>
		/// 인덱스, 등급으로 조회
		/// </summary>
		/// <param name="nearest">그 등급이 없으면 그 아래 가장 높은 등급을 준다 (최고 등급을 넘을 때)</param>
		public SDataWorldBoss Find(int index, int grade, bool nearest = false)
		{
			SDataWorldBoss found = null;
			for (int i = 0, count = dataList.Count; i < count; i++)
			{
				SDataWorldBoss boss = dataList[i];
				if (boss.Index != index)
					continue;

				if (boss.BossGrade == grade)
					return boss;

				if (nearest && boss.BossGrade < grade && (found == null || found.BossGrade < boss.BossGrade))
					found = boss;
			}
			return found;
		}

		public void Clear()
		{
			Initialize(defaults);
		}
	}
}
