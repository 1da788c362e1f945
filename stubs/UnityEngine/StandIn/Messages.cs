// Stand-in for Unity's message dispatch (Unity engine): finds Awake, Update, Invoke targets, SendMessage receivers, ... by name through reflection, at any access level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Parameterless = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The parameterless method of that name on the type or a base class, or null.
		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Parameterless.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Parameterless[type] = byName;
			}
			MethodInfo method;
			if (byName.TryGetValue(name, out method))
				return method;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				method = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
				if (method != null)
					break;
			}
			byName[name] = method;
			return method;
		}

		internal static bool Has(Type type, string name)
		{
			return Find(type, name) != null;
		}

		// Calls a parameterless message; an IEnumerator it returns runs as a coroutine (e.g. "IEnumerator Start()").
		internal static void Call(Component target, string name)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null)
				return;
			object result = Invoke(method, target, null);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null && !behaviour.m_Destroyed)
				behaviour.StartCoroutine(routine);
		}

		internal static void Call(Object target, string name)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method != null)
				Invoke(method, target, null);
		}

		// SendMessage: a method of that name taking the value (or nothing). True if one was found.
		internal static bool Send(Component target, string name, object value)
		{
			MethodInfo method = FindWithArgument(target.GetType(), name, value);
			if (method == null)
				return false;
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			object result = Invoke(method, target, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && target is MonoBehaviour)
				((MonoBehaviour)target).StartCoroutine(routine);
			return true;
		}

		static MethodInfo FindWithArgument(Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo parameterless = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
						return m;
					if (ps.Length == 0)
						parameterless = m;
				}
				if (parameterless != null)
					return parameterless;
			}
			return null;
		}

		// Unity logs an exception thrown by a script and goes on with the frame.
		static object Invoke(MethodInfo method, object target, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
