// Stand-in for UnityEngine.GameObject (Unity engine): components, active state with OnEnable/OnDisable, tag, layer, Find and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		// A template (prefab or Resources asset) is not in any scene: nothing on it runs until it is instantiated.
		internal bool m_IsTemplate;
		// How many placeholder levels deep this object is (0 for objects the game or host made).
		internal int m_PlaceholderDepth;
		internal string m_Scene;
		Transform m_Transform;

		/// <summary>
		/// Any string can be stored as the tag here, unlike Unity, where setting a tag that is not
		/// defined throws.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which logs an error for a layer outside
		/// 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_Scene = Engine.SceneForNewObjects;
			m_Transform = new Transform();
			Attach(m_Transform);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
					return false;
				Transform parent = m_Transform.parent;
				if (parent == null)
					return !m_IsTemplate;
				return parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			Lifecycle.HierarchyActiveChanged(this, wasActive);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		void Attach(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return m_Transform;
			AddRequiredComponents(componentType);
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			Lifecycle.Created(component);
			return component;
		}

		// [RequireComponent] adds the required components first, as Unity does.
		void AddRequiredComponents(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type t = req.m_Type;
				if (t != null && !t.IsAbstract && GetComponent(t) == null)
					AddComponent(t);
			}
		}

		// Used by Instantiate: a copy of a component, attached without running any message yet.
		internal Component AttachCopy(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			return component;
		}

		internal void DetachComponent(Component component)
		{
			m_Components.Remove(component);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T)
					found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), false, found, true);
			return found.Count > 0 ? (T)(object)found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found, false);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		// Depth first, this object first; inactive objects are skipped unless asked for.
		void CollectInChildren(Type type, bool includeInactive, List<Component> found, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					found.Add(c);
					if (firstOnly)
						return;
				}
			}
			for (int i = 0; i < m_Transform.childCount; i++)
			{
				m_Transform.GetChild(i).gameObject.CollectInChildren(type, includeInactive, found, firstOnly);
				if (firstOnly && found.Count > 0)
					return;
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_Destroyed && Messages.Send(c, methodName, value))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.AllObjects)
				{
					if (go.name == name && go.activeInHierarchy)
						return go;
				}
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = path.Substring(0, slash);
			string rest = path.Substring(slash + 1);
			foreach (GameObject go in Engine.AllObjects)
			{
				if (go.name != first || !go.activeInHierarchy || (fromRoot && go.transform.parent != null))
					continue;
				Transform found = go.transform.Find(rest);
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects)
			{
				if (go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			}
			return found.ToArray();
		}
	}
}
