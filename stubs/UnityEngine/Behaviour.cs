// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled and disabled, with OnEnable/OnDisable.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_EnabledSelf = true;

		public bool enabled
		{
			get { return m_EnabledSelf; }
			set
			{
				if (m_EnabledSelf == value)
					return;
				m_EnabledSelf = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_EnabledSelf && !m_Destroyed && gameObject.activeInHierarchy; }
		}

		// Used by Instantiate: copies the flag without sending messages (the copy is not live yet).
		internal void SetEnabledSilently(bool value)
		{
			m_EnabledSelf = value;
		}
	}
}
