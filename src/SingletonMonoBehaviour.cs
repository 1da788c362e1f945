using UnityEngine;

namespace Ire
{
	/// <summary>
	/// Singleton 의 다른 이름 (아레나 코드가 이 이름으로 부른다).
	/// </summary>
	public class SingletonMonoBehaviour<T> : Singleton<T> where T : MonoBehaviour
	{
	}
}
