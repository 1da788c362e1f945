using System;
using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene holds for the barracks (inventory) section, and the list prefabs its screens
	/// load: the item tabs (one scroll list per category) and the information tabs (character numbers,
	/// preview, skills, item sets), as the scene and prefab files wire them.
	/// </summary>
	public static class BarracksScene
	{
		// The item tabs in the order Barracks.SetStartTab counts them.
		static readonly BMNet.ItemCategory[] ItemTabs =
		{
			BMNet.ItemCategory.Weapon, BMNet.ItemCategory.Armor, BMNet.ItemCategory.Supplies, BMNet.ItemCategory.Box, BMNet.ItemCategory.Skin
		};

		static readonly string[] ItemTabNames = { "Weapon", "Armor", "Supplies", "Box", "Skin" };

		// The character panel's numbers (PlayerCharacterInfoTabControl reads the label's name).
		static readonly string[] Values = { "HP", "ST", "AttackPower", "DefensePower", "CriticalRate", "Force", "Stability", "RecoveryHP" };

		/// <summary>Builds the barracks section under the camp manager (while the camp scene is built).</summary>
		public static void Build(CampMgr camp)
		{
			var section = new GameObject("barracks");
			section.transform.SetParent(camp.transform, false);
			var barracks = section.AddComponent<Ire.Barracks>();
			camp.barracks = barracks;

			barracks.root = new GameObject("root");
			barracks.root.transform.SetParent(section.transform, false);
			barracks.panel = Child<dfPanel>(barracks.root, "panel");

			barracks.tabController = Tabs(barracks.panel, "tabs", ItemTabs.Length, (page, i) =>
			{
				page.gameObject.AddComponent<InventoryTabControl>().itemCategory = ItemTabs[i];
				return ItemTabNames[i];
			});

			barracks.infoTabController = Tabs(barracks.panel, "infoTabs", 4, (page, i) =>
			{
				switch (i)
				{
				case 0:
					var info = page.gameObject.AddComponent<InventoryCharacterInfoTabControl>();
					info.values = Array.ConvertAll(Values, name => Child<dfLabel>(page.gameObject, name));
					return "Character";
				case 1:
					page.gameObject.AddComponent<InventoryPreviewTabControl>();
					return "Preview";
				case 2:
					page.gameObject.AddComponent<CharacterInfoSkillTabControl>();
					return "Skills";
				default:
					var set = page.gameObject.AddComponent<ItemSetTabControl>();
					set.presetName = Child<dfLabel>(page.gameObject, "presetName");
					set.slots = Child<dfPanel>(page.gameObject, "slots");
					Bind(Child<dfButton>(page.gameObject, "previous_preset"), set, "PreviousPreset");
					Bind(Child<dfButton>(page.gameObject, "next_preset"), set, "NextPreset");
					foreach (EquipSlot slot in Enum.GetValues(typeof(EquipSlot)))
					{
						if (slot != EquipSlot.None)
							Child<dfSprite>(set.slots.gameObject, slot.ToString());
					}
					return "ItemSet";
				}
			});

			Screens(barracks);
		}

		// The screens over the lists: the item information with its buttons, the sell, disassemble and EXP
		// screens (each a hidden panel with its parts and its button), and the button that adds inventory slots.
		static void Screens(Ire.Barracks barracks)
		{
			var info = Child<InventoryItemInformation>(barracks.root, "item_info");
			info.panel = Child<dfPanel>(info.gameObject, "panel");
			Parts(info, info.panel);
			Bind(info.lock_button, barracks, "ChangeLockState");
			Bind(info.equip_button, barracks, "EquipItem");
			Bind(info.upgrade_button, barracks, "UpgradeSelect");
			Bind(info.disassemble_button, barracks, "DisAssembleItem");
			Bind(info.sell_button, barracks, "SellItem");
			Bind(info.set_button, barracks, "ChangePreset");
			Bind(info.appraise_button, barracks, "OpenBox");
			Bind(info.use_button, barracks, "ItemUse");
			Bind(info.reforge_button, barracks, "ReforgingItem");
			barracks.item_info = info;
			// the box opened: what came, in its item cell, and the button that closes it
			AppraiseRewardConfirm appraise = barracks.appraise_confirm = Child<AppraiseRewardConfirm>(barracks.gameObject, "appraise_confirm");
			appraise.panel = Child<dfPanel>(appraise.gameObject, "panel");
			appraise.title = Child<dfLabel>(appraise.panel, "title");
			appraise.item = Child<dfPanel>(appraise.panel, "item");
			foreach (string label in new[] { "Name", "Count", "Grade" })
				Child<dfLabel>(appraise.item, label);
			Child<dfSprite>(appraise.item, "Icon");
			Child<dfSprite>(appraise.item, "IconBack");
			Bind(Child<dfButton>(appraise.panel, "ok"), appraise, "Close");
			appraise.panel.IsVisible = false;

			barracks.sell_panel = Hidden(barracks.root, "sell_panel");
			barracks.sell = Screen<SellConfirm>(barracks.sell_panel, "sell", "SellItem");
			barracks.disassemble_panel = Hidden(barracks.root, "disassemble_panel");
			barracks.disassemble = Screen<DisassembleConfirm>(barracks.disassemble_panel, "disassemble", "DisAssembleItem");
			var getexp = Hidden(barracks.root, "getexp_panel");
			barracks.getexp = Screen<GetEXPConfirm>(getexp, "use", "Use");

			Bind(Child<dfButton>(barracks.panel.gameObject, "add_slot"), barracks, "AddSlot");
			ForgeScene.Build(barracks);
		}

		// A screen's script on its panel, its parts under the panel and its button bound to the method.
		internal static T Screen<T>(dfPanel panel, string button, string method) where T : Component
		{
			var screen = panel.gameObject.AddComponent<T>();
			Parts(screen, panel);
			Bind(Child<dfButton>(panel.gameObject, button), screen, method);
			return screen;
		}

		internal static dfPanel Hidden(GameObject parent, string name)
		{
			var panel = Child<dfPanel>(parent, name);
			panel.IsVisible = false;
			return panel;
		}

		// The script's control fields not wired yet: controls of that type, named after the field, under the panel.
		internal static void Parts(Component script, dfControl panel)
		{
			foreach (var field in script.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			{
				if (!typeof(dfControl).IsAssignableFrom(field.FieldType) || field.GetValue(script) != null)
					continue;
				if (field.Name == "panel" && field.FieldType.IsInstanceOfType(panel))
					field.SetValue(script, panel);
				else
					field.SetValue(script, Child(panel.gameObject, field.Name, field.FieldType));
			}
		}

		// A tab strip (carrying its TabController) with its tabs, and the tab pages beside it: scroll lists
		// whose tab script the page function adds, returning the tab's name.
		internal static TabController Tabs(dfPanel parent, string name, int count, Func<dfScrollPanel, int, string> page)
		{
			var strip = Child<dfTabstrip>(parent.gameObject, name);
			var pages = Child<dfPanel>(parent.gameObject, name + "Pages");
			strip.TabPages = pages;
			for (int i = 0; i < count; i++)
			{
				var list = Child<dfScrollPanel>(pages.gameObject, "page");
				list.Size = new Vector2(600, 1000);
				list.IsVisible = i == 0;
				var tab = Child<dfButton>(strip.gameObject, page(list, i));
				tab.Text = tab.name;
			}
			var tabs = strip.gameObject.AddComponent<TabController>();
			tabs.strip = strip;
			return tabs;
		}

		// The list prefabs of the barracks screens: the control each list row is, its named parts and
		// the binding a tap on it runs; and the gold and gem buttons of the popup that asks how to pay.
		public static void Prefab(string path, GameObject template)
		{
			ForgeScene.Prefab(path, template);
			switch (path)
			{
			case "UI/USEGOLDGEMPopup":
				var pay = template.GetComponent<UseGoldGem>();
				Bind(pay.gold, pay, "OnOK");
				Bind(pay.gem, pay, "OnCancel");
				break;
			case "UI/Camp/InventoryItem":
				Row<dfPanel>(template, true, "Name:L", "Icon:S", "IconBack:S", "Grade:L", "Count:L", "Lock:S", "Equip:S");
				break;
			case "UI/Camp/SellList":
			case "UI/Camp/DisassembleList":
				Row<dfPanel>(template, true, "Name:L", "Icon:S", "Background:S", "Skill:P3", "Count:L", "Grade:L", "Step:L", "Equip:S");
				break;
			case "UI/Camp/DisaasembleRewardList":
				Row<dfSprite>(template, false, "Icon:SB", "Grade:L", "Step:L", "Count:L");
				break;
			case "UI/Camp/RewardItem":
				Row<dfPanel>(template, false, "Name:L", "Count:L", "Icon:S", "IconBack:S", "Grade:L", "Step:L");
				template.AddComponent<dfTweenGroup>();
				break;
			case "UI/Camp/GetExpItem":
				Row<dfPanel>(template, false, "IconBack:S", "Icon:S", "ItemName:L", "Grade:L", "OwnCount:L", "UseButton:BB");
				break;
			case "UI/Camp/Ability":
				Row<dfPanel>(template, false, "Ability:L", "Value:L", "Sprite:S");
				break;
			case "UI/Camp/SkillPoint":
			case "UI/Camp/InventorySkillPoint":
			case "UI/Camp/ShardSkillPoint":
				Row<dfPanel>(template, false, "Icon:S", "Description:L", "Bonus:S", "Upgrade:BB", "Lock:S", "Grade:L");
				break;
			}
		}

		// A row: its root control (with a ButtonDataBinding when tapping it does something) and its parts,
		// "Name:kind" where kind is L (label), S (sprite), P (panel) or B (button), then B for a binding or the number of
		// sprites the part holds.
		internal static void Row<T>(GameObject template, bool binding, params string[] parts) where T : dfControl
		{
			template.AddComponent<T>().Size = new Vector2(100, 100);
			if (binding)
				template.AddComponent<ButtonDataBinding>();
			foreach (string part in parts)
			{
				string[] words = part.Split(':');
				GameObject child = new GameObject(words[0]);
				child.transform.SetParent(template.transform, false);
				switch (words[1][0])
				{
				case 'L': child.AddComponent<dfLabel>(); break;
				case 'S': child.AddComponent<dfSprite>(); break;
				case 'P': child.AddComponent<dfPanel>(); break;
				default: child.AddComponent<dfButton>(); break;
				}
				if (words[1].EndsWith("B") && words[1].Length > 1)
					child.AddComponent<ButtonDataBinding>();
				else if (words[1].Length > 1)
				{
					for (int i = 0; i < words[1][1] - '0'; i++)
						new GameObject(words[0] + i).AddComponent<dfSprite>().transform.SetParent(child.transform, false);
				}
			}
		}
	}
}
