// Stand-in for Daikon Forge's dfComponentMemberInfo (GUI plug-in): names a member (event, method, property or field) of a component, as bindings and tweens are wired to.
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class dfComponentMemberInfo
{
	public Component Component;
	public string MemberName;

	const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// Sets the named property or field of the component.
	public void SetValue(object value)
	{
		if (Component == null || string.IsNullOrEmpty(MemberName))
			return;
		Type type = Component.GetType();
		PropertyInfo property = type.GetProperty(MemberName, Flags);
		if (property != null)
		{
			property.SetValue(Component, value);
			return;
		}
		FieldInfo field = type.GetField(MemberName, Flags);
		if (field != null)
			field.SetValue(Component, value);
	}
}
