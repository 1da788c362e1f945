using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 시스템 데이터 테이블 에셋의 공통 부모 (에셋번들에 들어있는 ScriptableObject)
	/// </summary>
	[System.Serializable]
	public class SystemData_Base : ScriptableObject
	{
	}
}
