// Stand-in for Unity's Invoke/InvokeRepeating timer list (Unity engine): calls the named method when scaled game time reaches it.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Invokes
	{
		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeatRate;
			public bool cancelled;
		}

		static readonly List<Invocation> s_Invocations = new List<Invocation>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeatRate)
		{
			if (Messages.Find(owner.GetType(), method) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			Invocation invocation = new Invocation();
			invocation.owner = owner;
			invocation.method = method;
			invocation.due = Engine.s_Time + time;
			invocation.repeatRate = repeatRate;
			s_Invocations.Add(invocation);
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in s_Invocations)
			{
				if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method))
					i.cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in s_Invocations)
			{
				if (!i.cancelled && ReferenceEquals(i.owner, owner) && (method == null || i.method == method))
					return true;
			}
			return false;
		}

		// Once a frame after Update.
		internal static void Run()
		{
			foreach (Invocation i in s_Invocations.ToArray())
			{
				if (i.cancelled || i.due > Engine.s_Time)
					continue;
				if (i.owner.m_Destroyed)
				{
					i.cancelled = true;
					continue;
				}
				if (i.repeatRate > 0f)
					i.due += i.repeatRate;
				else
					i.cancelled = true;
				Messages.Call(i.owner, i.method);
			}
			s_Invocations.RemoveAll(i => i.cancelled);
		}

		internal static void Clear()
		{
			s_Invocations.Clear();
		}
	}
}
