using System;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// What the camp's sections hold beyond the engine's placeholders: the named controls a section looks up among its
	/// panels' children and the slots it fills, as the camp scene holds them.
	/// </summary>
	public static class Sections
	{
		public static void Build(string scene)
		{
			if (scene != "Camp")
				return;
			CampMgr camp = UnityEngine.Object.FindObjectOfType<CampMgr>();
			Dungeon(camp.dungeon);
		}

		// The dungeon map: an area tab per area, three dungeon slots (title, boss picture, opening price) a tap opens.
		static void Dungeon(Dungeon dungeon)
		{
			Control<dfButton>(dungeon.dungeonArea, "Area1");
			Control<dfButton>(dungeon.dungeonArea, "Area2");
			for (int i = 1; i <= 3; i++)
			{
				dfPanel slot = Slot<dfPanel>(dungeon.dungeonList, "Dungeon" + i);
				Control<dfLabel>(slot, "Title");
				Control<dfTextureSprite>(slot, "Boss");
				Control<dfLabel>(slot, "Price");
			}
		}

		// A named control under a panel.
		static T Control<T>(dfControl parent, string name) where T : dfControl
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}

		// A slot a tap on which hands its data to the section (its ButtonDataBinding).
		static T Slot<T>(dfControl parent, string name) where T : dfControl
		{
			T slot = Control<T>(parent, name);
			slot.gameObject.AddComponent<ButtonDataBinding>();
			return slot;
		}
	}
}
