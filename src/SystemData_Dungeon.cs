using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Dungeon : SystemData_Base
	{
		[SerializeField]
		public SDataDungeon[] data = null;
	}

	// 던전
	[Serializable]
	public class SDataDungeon
	{
		[SerializeField]
		public int Index;
		// 지역 (탭, 1부터)
		[SerializeField]
		public int Area;
		[SerializeField]
		public string TitleImage;
		[SerializeField]
		public int OpenGem;
		[SerializeField]
		public int[] QuestIndex;
	}
}
