// Stand-in for Unity's component lifecycle (Unity engine): Awake/OnEnable when a component comes alive on an active object, OnDisable on deactivation, OnDestroy on destruction.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class Lifecycle
	{
		// A component was just added with AddComponent.
		internal static void Created(Component c)
		{
			Engine.Track(c);
			if (Engine.s_BuildingScene != null)
			{
				c.m_Pending = true;
				Engine.s_Pending.Add(c);
				return;
			}
			Placeholders.Fill(c);
			if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
				Activate(c);
		}

		internal static bool IsEnabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		// Awake (once) and OnEnable (if enabled), for a component whose object is active.
		internal static void Activate(Component c)
		{
			if (c.m_Pending || c.m_Destroyed)
				return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Messages.Call(c, "Awake");
			}
			if (!c.m_Destroyed && !c.m_EnableSent && IsEnabled(c) && c.gameObject.activeInHierarchy)
			{
				c.m_EnableSent = true;
				Messages.Call(c, "OnEnable");
			}
		}

		internal static void Deactivate(Component c)
		{
			if (!c.m_EnableSent)
				return;
			c.m_EnableSent = false;
			Messages.Call(c, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || b.m_GameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		// SetActive or SetParent changed whether (part of) this hierarchy is active.
		internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
		{
			bool active = go.activeInHierarchy;
			if (active == wasActive)
				return;
			List<GameObject> changed = new List<GameObject>();
			CollectSelfActive(go, changed);
			foreach (GameObject o in changed)
			{
				foreach (Component c in o.m_Components.ToArray())
				{
					if (active)
					{
						Activate(c);
					}
					else
					{
						Deactivate(c);
						// Unity stops the coroutines of a deactivated object.
						if (c is MonoBehaviour)
							Coroutines.StopAll((MonoBehaviour)c);
					}
				}
			}
		}

		// The object and the descendants that follow its active state (those active themselves).
		static void CollectSelfActive(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf)
					CollectSelfActive(child.gameObject, list);
			}
		}

		// Destroys an object now: OnDisable, then OnDestroy, then it compares equal to null.
		internal static void Destroy(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectAll(go, all);
				foreach (GameObject o in all)
				{
					foreach (Component c in o.m_Components.ToArray())
						Deactivate(c);
				}
				foreach (GameObject o in all)
				{
					foreach (Component c in o.m_Components.ToArray())
						Finish(c);
					o.m_Destroyed = true;
				}
				Transform parent = go.transform.parent;
				if (parent != null)
					parent.m_Children.Remove(go.transform);
			}
			else if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				Deactivate(component);
				Finish(component);
				component.gameObject.DetachComponent(component);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void Finish(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c.m_Awoken)
				Messages.Call(c, "OnDestroy");
			c.m_Destroyed = true;
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour != null)
			{
				Coroutines.StopAll(behaviour);
				Invokes.Cancel(behaviour, null);
			}
		}

		static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray())
				CollectAll(child.gameObject, list);
		}
	}
}
