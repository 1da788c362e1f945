/*
 * Serializable table asset holding SDataCrack rows in data, which stays null until deserialized.
 */
using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Crack : SystemData_Base
	{
		[SerializeField]
		public SDataCrack[] data = null;
	}

	// 시공의 틈
	[Serializable]
	public class SDataCrack
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public int Difficulty;
		[SerializeField]
		public int QuestIndex;
		// 선행 퀘스트
		[SerializeField]
		public int QuestLevel;
		[SerializeField]
		public int OfferingIndex;
		[SerializeField]
		public int OfferingAmount;
		/// <summary>
		/// SummonGem and JoinBone are separate integer costs kept per row.
		/// </summary>
		[SerializeField]
		public int SummonGem;
		[SerializeField]
		public int JoinBone;
	}
}
