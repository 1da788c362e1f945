using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 씬에 하나만 있는 MonoBehaviour. 없으면 찾아서, 그래도 없으면 만들어서 돌려준다.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_Instance = null;

		public static T Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = FindObjectOfType(typeof(T)) as T;

					if (m_Instance == null)
					{
						GameObject go = new GameObject(typeof(T).ToString());
						m_Instance = go.AddComponent<T>();
					}
				}

				return m_Instance;
			}
		}
	}
}
