// Stand-in for Daikon Forge's dfEventBinding (GUI plug-in): binds an event of a source component (e.g. a button's Click) to a method of a target component, as a scene wires them; while bound, raising the event calls the method.
using System;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public class dfEventBinding : MonoBehaviour
{
	// The component and the name of its event.
	public dfComponentMemberInfo DataSource;
	// The component and the name of the method to call. Read each time the event is raised, so a
	// script may point it elsewhere while bound.
	public dfComponentMemberInfo DataTarget;

	const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	EventInfo boundEvent;
	Component boundSource;
	Delegate handler;

	void OnEnable()
	{
		Bind();
	}

	// In case the binding was wired after it was enabled.
	void Start()
	{
		Bind();
	}

	void OnDisable()
	{
		Unbind();
	}

	public void Bind()
	{
		if (handler != null || DataSource == null || DataSource.Component == null || string.IsNullOrEmpty(DataSource.MemberName))
			return;
		boundSource = DataSource.Component;
		boundEvent = boundSource.GetType().GetEvent(DataSource.MemberName, Flags);
		if (boundEvent == null)
			return;
		handler = CreateHandler(boundEvent.EventHandlerType);
		boundEvent.GetAddMethod(true).Invoke(boundSource, new object[] { handler });
	}

	public void Unbind()
	{
		if (handler == null)
			return;
		boundEvent.GetRemoveMethod(true).Invoke(boundSource, new object[] { handler });
		handler = null;
		boundEvent = null;
		boundSource = null;
	}

	// A delegate of the event's type that passes the event's arguments on to CallTarget.
	Delegate CreateHandler(Type handlerType)
	{
		ParameterInfo[] parameters = handlerType.GetMethod("Invoke").GetParameters();
		ParameterExpression[] arguments = new ParameterExpression[parameters.Length];
		Expression[] boxed = new Expression[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			arguments[i] = Expression.Parameter(parameters[i].ParameterType, parameters[i].Name);
			boxed[i] = Expression.Convert(arguments[i], typeof(object));
		}
		Expression call = Expression.Call(Expression.Constant(this), typeof(dfEventBinding).GetMethod("CallTarget", BindingFlags.NonPublic | BindingFlags.Instance),
			Expression.NewArrayInit(typeof(object), boxed));
		return Expression.Lambda(handlerType, call, arguments).Compile();
	}

	// Calls the target method with the event's arguments, or with none if it takes none.
	void CallTarget(object[] args)
	{
		if (DataTarget == null || DataTarget.Component == null || string.IsNullOrEmpty(DataTarget.MemberName))
			return;
		foreach (MethodInfo method in DataTarget.Component.GetType().GetMethods(Flags))
		{
			if (method.Name != DataTarget.MemberName)
				continue;
			int count = method.GetParameters().Length;
			if (count == 0)
			{
				method.Invoke(DataTarget.Component, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
			if (count == args.Length)
			{
				method.Invoke(DataTarget.Component, BindingFlags.DoNotWrapExceptions, null, args, null);
				return;
			}
		}
	}
}
