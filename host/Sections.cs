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
		// The world boss the camp's world map shows (SystemData_WorldBoss).
		const int WorldBoss = 600001;

		public static void Build(string scene)
		{
			if (scene != "Camp")
				return;
			CampMgr camp = UnityEngine.Object.FindObjectOfType<CampMgr>();
			Dungeon(camp.dungeon);
			// The buildings, bosses and events stand on the world map, shown when the camp goes to the world.
			foreach (TaskViewer viewer in UnityEngine.Object.FindObjectsOfType<TaskViewer>())
				viewer.transform.SetParent(camp.world.transform, false);
			// The world map's world boss stands for the scene's boss.
			camp.worldBossTask.bossIndex = WorldBoss;
			ExpeditionScene.Build(camp);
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

		// The slots the sections instantiate (their prefabs under "UI/Camp/").
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/Camp/DropItem":
				// An item a quest drops: icon, rarity frame, name, grade and step; a tap shows the item.
				template.AddComponent<dfPanel>();
				template.AddComponent<ButtonDataBinding>();
				Control<dfSprite>(template, "Icon");
				Control<dfSprite>(template, "IconBack");
				Control<dfLabel>(template, "Name");
				Control<dfLabel>(template, "Grade");
				Control<dfLabel>(template, "Step");
				break;
			}
		}

		// A named control under a panel.
		static T Control<T>(dfControl parent, string name) where T : dfControl
		{
			return Control<T>(parent.gameObject, name);
		}

		static T Control<T>(GameObject parent, string name) where T : dfControl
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
