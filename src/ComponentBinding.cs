using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 이벤트가 일어났을 때 호출할 컴포넌트와 그 public 메서드 이름.
	/// </summary>
	[System.Serializable]
	public class ComponentBinding
	{
		public MonoBehaviour component;
		public string method;
	}
}
