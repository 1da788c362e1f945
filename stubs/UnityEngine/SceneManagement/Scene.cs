// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a scene by name and build index.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;
		readonly int m_BuildIndex;

		internal Scene(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}

		public string name
		{
			get { return m_Name; }
		}

		public int buildIndex
		{
			get { return m_Name == null ? -1 : m_BuildIndex; }
		}

		public bool isLoaded
		{
			get
			{
				foreach (Scene s in Engine.LoadedScenes)
				{
					// Matched by name; Unity compares scene handles.
					if (s.m_Name == m_Name && m_Name != null)
						return true;
				}
				return false;
			}
		}
	}
}
