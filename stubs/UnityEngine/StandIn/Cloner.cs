// Stand-in for Unity's Object.Instantiate (Unity engine): copies a GameObject hierarchy with its components, remapping references inside it to the copies.
//
// Scripts (MonoBehaviours) get their serialized fields copied, as Unity does; their other fields keep what their constructor gave.
// The engine's own components (colliders, animators, ...) get all their fields copied except delegates.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).gameObject;
			if (source == null)
				return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyHierarchy(source, map, pairs);
			root.m_ActiveSelf = false;
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map);

			root.name = source.name + "(Clone)";
			if (position.HasValue)
				root.transform.position = position.Value;
			if (rotation.HasValue)
				root.transform.rotation = rotation.Value;
			root.m_ActiveSelf = source.m_ActiveSelf;

			// The copy comes alive as a whole: Awake/OnEnable once every component holds its data.
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Component copy = pair.Value;
				copy.m_PlaceholdersFilled = true;
				Engine.Track(copy);
				if (Engine.s_BuildingScene != null)
				{
					copy.m_Pending = true;
					Engine.s_Pending.Add(copy);
				}
			}
			List<Transform> transforms = new List<Transform>();
			CollectTransforms(root.transform, transforms);
			foreach (Transform t in transforms)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.m_Components.ToArray())
					Lifecycle.Activate(c);
			}
			return map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_PlaceholderDepth = source.m_PlaceholderDepth;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;

			foreach (Component c in source.m_Components)
			{
				if (c is Transform)
					continue;
				Component c2 = copy.AttachCopy(c.GetType());
				if (c is Behaviour)
					((Behaviour)c2).SetEnabledSilently(((Behaviour)c).enabled);
				map[c] = c2;
				pairs.Add(new KeyValuePair<Component, Component>(c, c2));
			}
			// Children are attached while the copy is inactive, so nothing runs before all data is in.
			bool active = copy.m_ActiveSelf;
			copy.m_ActiveSelf = false;
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map, pairs);
				childCopy.transform.SetParent(copy.transform, false);
			}
			copy.m_ActiveSelf = active;
			return copy;
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			bool engineComponent = !(source is MonoBehaviour) && source.GetType().Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in Serialization.InstanceFields(source.GetType()))
			{
				if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
					continue;
				if (!engineComponent && !Serialization.IsSerialized(f))
					continue;
				f.SetValue(copy, Serialization.Copy(f.GetValue(source), map, 0));
			}
		}

		// A ScriptableObject or other asset: a new object with the same fields.
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (FieldInfo f in Serialization.InstanceFields(original.GetType()))
			{
				if (!f.IsStatic && !f.IsLiteral)
					f.SetValue(copy, Serialization.Copy(f.GetValue(original), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0));
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void CollectTransforms(Transform t, List<Transform> list)
		{
			list.Add(t);
			foreach (Transform child in t.m_Children)
				CollectTransforms(child, list);
		}
	}
}
