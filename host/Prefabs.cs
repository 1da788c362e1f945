using System;
using System.Linq;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// What the game's prefabs hold, for those a job needs: the host fills the blank template the engine
	/// makes for a prefab the project does not ship, as Unity would load it from the prefab file.
	/// </summary>
	public static class Prefabs
	{
		public static void Build(string path, GameObject template)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (path.StartsWith("UI/") && name.EndsWith("Popup"))
				Popup(template, name);
			Mail.Prefab(path, template);
			BarracksScene.Prefab(path, template);
			Level.Prefab(path, template);
			Modes.Prefab(path, template);
		}

		// A popup (PopupMgr loads "UI/<PopupType>Popup"): a panel carrying the popup's script, with its
		// title, text and OK/Cancel buttons named as Popup.SetData looks them up.
		static void Popup(GameObject template, string name)
		{
			template.AddComponent<dfPanel>();
			Child<dfLabel>(template, "Name");
			Child<dfLabel>(template, "Contents");
			var ok = Child<dfButton>(template, "OK");
			var cancel = Child<dfButton>(template, "Cancel");
			var popup = template.AddComponent(PopupScript(name));
			Bind(ok, "Click", popup, "OnOK");
			Bind(cancel, "Click", popup, "OnCancel");
		}

		// A binding of the prefab: the source's event calls the target's method.
		internal static void Bind(Component source, string sourceEvent, Component target, string method)
		{
			var binding = source.gameObject.AddComponent<dfEventBinding>();
			binding.DataSource = new dfComponentMemberInfo { Component = source, MemberName = sourceEvent };
			binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = method };
			binding.Bind();
		}

		// The popup's own script: the class named as the prefab (e.g. PREMIUMSHOPPopup is PremiumShopPopup,
		// QUESTSUCCESSPopup is QuestSuccess), else the plain Popup.
		static Type PopupScript(string name)
		{
			string bare = name.Substring(0, name.Length - "Popup".Length);
			var popups = typeof(Popup).Assembly.GetTypes().Where(t => typeof(Popup).IsAssignableFrom(t) && !t.IsAbstract);
			return popups.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
				?? popups.FirstOrDefault(t => string.Equals(t.Name, bare, StringComparison.OrdinalIgnoreCase))
				?? typeof(Popup);
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}
	}
}
