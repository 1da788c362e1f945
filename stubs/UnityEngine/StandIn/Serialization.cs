// Stand-in for Unity's serialization rules (Unity engine): which fields a scene or prefab stores (public or [SerializeField], of a type Unity serializes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class Serialization
	{
		internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The engine's own base classes hold bookkeeping, never serialized data.
		internal static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(object);
		}

		// The instance fields of the type and its bases, down to (not including) the engine's base classes.
		internal static IEnumerable<FieldInfo> InstanceFields(Type type)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
					yield return f;
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				return false;
			return IsSerializableType(f.FieldType);
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (IsList(t))
				return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray || t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// A [Serializable] class as Unity gives it when the data has none: strings empty, arrays and lists empty, nested classes made.
		internal static object NewSerializable(Type t, int depth)
		{
			object o;
			try
			{
				o = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				o = RuntimeHelpers.GetUninitializedObject(t);
			}
			FillBlanks(o, depth);
			return o;
		}

		// Sets the null serialized plain-data fields of an object to Unity's blanks (Unity stops at depth 7).
		internal static void FillBlanks(object o, int depth)
		{
			foreach (FieldInfo f in InstanceFields(o.GetType()))
			{
				if (!IsSerialized(f) || f.GetValue(o) != null)
					continue;
				object blank = Blank(f.FieldType, depth);
				if (blank != null)
					f.SetValue(o, blank);
			}
		}

		// Unity's value for a serialized field that has no data, or null for references to objects.
		internal static object Blank(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t))
				return Activator.CreateInstance(t);
			if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7)
				return NewSerializable(t, depth + 1);
			return null;
		}

		// A copy of a field's value for Instantiate: references to objects inside the copied hierarchy go to their copies.
		internal static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object copy;
				return map.TryGetValue(obj, out copy) ? copy : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || typeof(Delegate).IsAssignableFrom(t))
				return value;
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			if (!t.IsValueType && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericType && depth < 7)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				foreach (FieldInfo f in InstanceFields(t))
				{
					if (!f.IsStatic)
						f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}
}
