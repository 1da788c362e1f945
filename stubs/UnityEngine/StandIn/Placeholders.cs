// Stand-in for the references a Unity scene wires (Unity engine): a MonoBehaviour's serialized fields left null get blank placeholders when it is created.
//
// For each public or [SerializeField] field of a new MonoBehaviour that is null:
// - a Component type (Transform, a GUI control, a game script...): a new child GameObject named after the field, carrying a
//   component of that type (abstract types and the bare Component/Behaviour/MonoBehaviour stay null);
// - GameObject: a new empty child GameObject named after the field;
// - string: ""; array or List<T>: empty; a [Serializable] class: a new one with the same blanks inside (as Unity's serializer does);
// - asset types (Texture, AudioClip, ...) stay null.
// Placeholders carry components whose own fields get placeholders too, so this would never end: objects (children) are only made
// for components up to MaxDepth placeholder levels down; deeper, Component and GameObject fields stay null.
using System;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		internal const int MaxDepth = 4;

		internal static void Fill(Component c)
		{
			if (c.m_PlaceholdersFilled)
				return;
			c.m_PlaceholdersFilled = true;
			if (!(c is MonoBehaviour))
				return;
			bool makeObjects = c.gameObject.m_PlaceholderDepth < MaxDepth;
			foreach (FieldInfo f in Serialization.InstanceFields(c.GetType()))
			{
				if (!Serialization.IsSerialized(f) || f.GetValue(c) != null)
					continue;
				Type t = f.FieldType;
				object value;
				if (typeof(Component).IsAssignableFrom(t))
				{
					if (!makeObjects || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
						continue;
					GameObject child = MakeChild(c, f.Name);
					if (Engine.PlaceholderBuilder != null && t != typeof(Transform))
						Engine.PlaceholderBuilder(t, child);
					value = t == typeof(Transform) ? child.transform : child.AddComponent(t);
				}
				else if (t == typeof(GameObject))
				{
					if (!makeObjects)
						continue;
					value = MakeChild(c, f.Name);
				}
				else
				{
					value = Serialization.Blank(t, 0);
				}
				if (value != null)
					f.SetValue(c, value);
			}
		}

		static GameObject MakeChild(Component owner, string name)
		{
			GameObject child = new GameObject(name);
			child.m_PlaceholderDepth = owner.gameObject.m_PlaceholderDepth + 1;
			child.transform.SetParent(owner.transform, false);
			return child;
		}
	}
}
