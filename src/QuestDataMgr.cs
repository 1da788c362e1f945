using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 퀘스트 테이블 (SystemData_Quest): 인덱스와 난이도(QuestLevel)로 찾는다
	/// </summary>
	public class QuestDataMgr
	{
		private List<SDataQuest> dataList = new List<SDataQuest>();

		public void Initialize(SDataQuest[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		/// <summary>
		/// 인덱스, 난이도로 조회
		/// </summary>
		public SDataQuest Find(int index, int level = 1)
		{
			for (int i = 0, count = dataList.Count; i < count; i++)
			{
				SDataQuest quest = dataList[i];
				if (quest.Index == index && quest.QuestLevel == level)
					return quest;
			}
			return null;
		}

		public List<SDataQuest> GetAllQuest()
		{
			return dataList;
		}

		/// <summary>
		/// 해당 타입, 난이도의 퀘스트 목록
		/// </summary>
		public List<SDataQuest> GetQuestsList(QuestType type, int level)
		{
			return dataList.FindAll(x => x.QuestType == type && x.QuestLevel == level);
		}
	}
}
