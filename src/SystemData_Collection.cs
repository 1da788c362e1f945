using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Collection : SystemData_Base
	{
		[SerializeField]
		public SDataCollection[] data = null;
	}

	// 모험 행적 (한 인덱스에 등급별 행)
	[Serializable]
	public class SDataCollection
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public ItemCategory Category;
		[SerializeField]
		public int Grade;
		[SerializeField]
		public int InfoGrade;
		[SerializeField]
		public string[] CollectItemGroup;
	}
}
