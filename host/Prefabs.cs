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
			else if (path.StartsWith("Player/") && name == "Dummy")
				Dummy(template, path.Split('/')[1]);
			Mail.Prefab(path, template);
			BarracksScene.Prefab(path, template);
			ShopScreens.Prefab(path, template);
			Sections.Prefab(path, template);
			Social.Prefab(path, template);
			ExpeditionScene.Prefab(path, template);
			Level.Prefab(path, template);
			Modes.Prefab(path, template);
			Story.Prefab(path, template);
			Arena.Prefab(path, template);
		}

		// The folders of the game's pictures (textures); everything else a path names is a prefab.
		static readonly string[] PictureFolders = { "UI/Section/", "UI/Monster/", "UI/NPC/", "UI/Plunder/", "UI/Dungeon/",
			"UI/HUD/PlunderIcon/", "Item/Textures/", "Monster/Textures/" };

		public static Type AssetType(string path)
		{
			return PictureFolders.Any(folder => path.StartsWith(folder)) ? typeof(Texture2D) : null;
		}

		// A weapon type's lobby figure (DummySpawner loads "Player/<ItemType>/Dummy"): the body with its animator, the
		// weapon type's animation, the dummy's controller, the right-hand weapon bone and the figure's point light.
		static void Dummy(GameObject template, string itemType)
		{
			template.AddComponent<Animator>();
			new GameObject("Weapon_R").transform.SetParent(template.transform, false);
			Child<Light>(template, "Light");
			template.AddComponent(PlayerAnimation((BMNet.ItemType)Enum.Parse(typeof(BMNet.ItemType), itemType)));
			template.AddComponent<HP>();
			template.AddComponent<DummyController>();
		}

		// The animation a weapon type's figure plays (BladePlayerAnimation for blades, ...).
		static Type PlayerAnimation(BMNet.ItemType type)
		{
			BMNet.ItemType weapon;
			return typeof(PlayerAnimation).Assembly.GetTypes().FirstOrDefault(t => typeof(PlayerAnimation).IsAssignableFrom(t) && !t.IsAbstract
				&& Enum.TryParse(t.Name.Substring(0, t.Name.Length - "PlayerAnimation".Length), true, out weapon) && weapon == type) ?? typeof(DummyAnimation);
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
			var popup = template.AddComponent(name == "PROLOGUEENDPopup" ? typeof(ProloguePopup) : PopupScript(name));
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

		// A tap on the control calls the method.
		internal static void Bind(dfControl control, Component target, string method)
		{
			Bind(control, "Click", target, method);
		}

		// The popup's own script: the class named as the prefab (e.g. PREMIUMSHOPPopup is PremiumShopPopup,
		// QUESTSUCCESSPopup is QuestSuccess; the guild raid's success and fail popups are both GuildRaidEnd), else the
		// plain Popup.
		static Type PopupScript(string name)
		{
			string bare = name.Substring(0, name.Length - "Popup".Length);
			var popups = typeof(Popup).Assembly.GetTypes().Where(t => typeof(Popup).IsAssignableFrom(t) && !t.IsAbstract);
			return popups.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
				?? popups.FirstOrDefault(t => string.Equals(t.Name, bare, StringComparison.OrdinalIgnoreCase))
				?? (bare.StartsWith("GUILDRAID") ? typeof(GuildRaidEnd) : typeof(Popup));
		}

		// A new child object of that name carrying a component of that type, as the prefab or scene holds it.
		internal static T Child<T>(GameObject parent, string name) where T : Component
		{
			return (T)Child(parent, name, typeof(T));
		}

		internal static T Child<T>(Component parent, string name) where T : Component
		{
			return Child<T>(parent.gameObject, name);
		}

		internal static Component Child(GameObject parent, string name, Type type)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent(type);
		}
	}
}
