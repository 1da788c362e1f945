// Stand-in for UnityEngine.Object (Unity engine): names, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType(s) and Unity's "destroyed equals null" comparison.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Objects compare equal to null once marked destroyed, Destroy defers to the engine's
	/// end-of-frame queue while DestroyImmediate acts at once, and the Find methods walk only the
	/// active GameObjects of loaded scenes and their live components, in creation order, where
	/// Unity promises no order.
	/// </summary>
	public class Object
	{
		static int s_NextInstanceID = 1;

		string m_Name = "";
		readonly int m_InstanceID = s_NextInstanceID++;
		internal bool m_Destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		// Unity: an object that was destroyed compares equal to null.
		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, null);
		}

		// Unity destroys at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
				return;
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindLive(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindLive(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}

		// Objects of the type on active GameObjects of the loaded scenes, in creation order.
		static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in Engine.AllObjects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
				{
					yield return go;
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						yield return c;
				}
			}
		}
	}
}
