/*
 * Declares serializable table data: a SystemData_Base subclass holding an array of
 * SDataTranscendence entries, each made of six integer fields.
 */
using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Transcendence : SystemData_Base
	{
		[SerializeField]
		public SDataTranscendence[] data= null;
	}

	// (내부)
	[Serializable]
	public class SDataTranscendence
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public int Level;
		[SerializeField]
		public int LimitItemGrade;
		[SerializeField]
		public int Exp;
		[SerializeField]
		public int Gem;
		[SerializeField]
		public int SumExp;
	};
}
