using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 플레이어의 업적 하나 (한 인덱스, 단계별 목표)
	/// 서버가 준 단계(grade)와 누적 수(count)에, 진행 중인 전투에서 올린 수를 더해 본다.
	/// </summary>
	public class Achievement
	{
		private int index;
		private int grade;
		private int count;
		private int quest_count;	// 아직 서버에 보내지 않은 이번 전투의 수

		private List<SDataAchievement> datas;	// 단계별 데이터 (1단계부터)

		public Achievement(MyAchievementData data)
		{
			index = data.index;
			datas = SystemDataMgr.Instance.AchievementMgr.Find(index);
			Set(data);
		}

		public void Set(MyAchievementData data)
		{
			grade = Mathf.Max(1, data.grade);
			count = data.count;
			quest_count = 0;
		}

		public int Index
		{
			get { return index; }
		}

		public int Grade
		{
			get { return grade; }
		}

		// 지금 단계의 데이터 (모든 단계를 끝냈으면 마지막 단계)
		public SDataAchievement AchievementData
		{
			get
			{
				if (datas.Count == 0)
					return null;
				return datas[Mathf.Clamp(grade, 1, datas.Count) - 1];
			}
		}

		public AchievementType AchievementType
		{
			get { return AchievementData.Type; }
		}

		public AchievementSubject AchievementSubject
		{
			get { return AchievementData.Subject; }
		}

		// 지금 단계의 목표 수
		public int SubjectCount
		{
			get { return AchievementData.SubjectCount; }
		}

		public int GetCurCount()
		{
			return count + quest_count;
		}

		// 목표 수를 넘지 않게 자른 수
		public int GetTrimmedCount()
		{
			return Mathf.Min(GetCurCount(), SubjectCount);
		}

		public bool IsInProgress()
		{
			return GetState() != AchievementState.AS_REWARD_GOT;
		}

		public bool IsComplete()
		{
			return GetState() != 0;
		}

		/// <summary>
		/// 0: 진행 중, AS_NOT_GET_REWARD: 목표 달성(보상 대기), AS_REWARD_GOT: 모든 단계 보상을 받음
		/// </summary>
		public AchievementState GetState()
		{
			if (datas.Count == 0 || grade > datas.Count)
				return AchievementState.AS_REWARD_GOT;
			if (GetCurCount() >= SubjectCount)
				return AchievementState.AS_NOT_GET_REWARD;
			return (AchievementState)0;
		}

		// 보상을 받으면 다음 단계로
		public void NextGrade()
		{
			if (grade <= datas.Count)
				++grade;
		}

		public void AddCount(int add)
		{
			count += add;
		}

		public void SetCount(int value)
		{
			count = value;
		}

		public void AddQuestCount(int add)
		{
			quest_count += add;
		}

		public bool HasQuestCount()
		{
			return quest_count > 0;
		}

		// 이번 전투의 수를 확정한다.
		public void CommitQuestCount()
		{
			count += quest_count;
			quest_count = 0;
		}

		public void ClearQuestCount()
		{
			quest_count = 0;
		}
	}
}
