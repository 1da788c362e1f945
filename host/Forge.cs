using System;
using UnityEngine;
using static Ire.Host.BarracksScene;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// The forge screens of the barracks, as the camp scene and its prefab files hold them: the forge menu over a
	/// selected item (upgrade, enchant, compose, polish, transcend), each screen a hidden panel with its script, parts
	/// and buttons, the reward screens they open, and the list prefabs they load.
	/// </summary>
	public static class ForgeScene
	{
		// An item's picture (item screens and reward screens look its parts up by these names).
		static readonly string[] Item = { "Name:L", "Count:L", "Icon:SB", "IconBack:S", "Background:S", "Grade:L", "Step:L" };
		// A material slot of the compose and polish screens.
		static readonly string[] Material = { "Icon:SB", "Name:L", "Count:L", "Grade:L", "Step:L", "Button:BB", "Background:S", "Cancel:BB", "NeedMaterial:L" };
		static readonly string[] WeaponValues = { "AttackValue", "ElementValue", "AbnormalValue", "CriticalValue", "ForceValue" };
		static readonly string[] ArmorValues = { "DefenseValue", "FireResistValue", "WindResistValue", "ElectronicResistValue", "DarknessResistValue", "StabilityValue" };
		// The shard tabs of the enchant screen, one per shard type.
		static readonly BMNet.ItemType[] Shards =
		{
			BMNet.ItemType.TYPE_SHARD_FIRE, BMNet.ItemType.TYPE_SHARD_LIGHT, BMNet.ItemType.TYPE_SHARD_FROST, BMNet.ItemType.TYPE_SHARD_SHADOW
		};

		/// <summary>Builds the forge menu and screens under the barracks section (while the camp scene is built).</summary>
		public static void Build(Ire.Barracks barracks)
		{
			barracks.upgrade_selector = Hidden(barracks.root, "upgrade_selector");
			GameObject selector = barracks.upgrade_selector.gameObject;
			barracks.weyland = Child<dfTextureSprite>(selector, "weyland");
			barracks.hammer = Child<dfTextureSprite>(selector, "hammer");
			barracks.upgradeItem = Picture(selector, "upgradeItem", Item);
			barracks.upgradeButton = Button(selector, "upgradeButton", barracks, "UpgradeItem");
			barracks.enchantButton = Button(selector, "enchantButton", barracks, "EnchantItem");
			barracks.composeButton = Button(selector, "composeButton", barracks, "ComposeItem");
			Child<dfLabel>(barracks.composeButton.gameObject, "disabled");
			barracks.polishingButton = Button(selector, "polishingButton", barracks, "BonusResetItem");
			barracks.transcendenceButton = Button(selector, "transcendenceButton", barracks, "TranscendenceItem");

			barracks.upgrade_panel = Hidden(barracks.root, "upgrade_panel");
			barracks.upgrade = Upgrade(barracks.upgrade_panel);
			barracks.upgrade.reward_confirm = Reward<UpgradeRewardConfirm>(barracks.root, "upgrade_reward");

			barracks.enchant_panel = Hidden(barracks.root, "enchant_panel");
			barracks.enchant = Enchant(barracks.enchant_panel);

			barracks.compose_panel = Hidden(barracks.root, "compose_panel");
			barracks.compose = Compose(barracks, barracks.compose_panel);
			barracks.compose.reward_confirm = Reward<ComposeRewardConfirm>(barracks.root, "compose_reward");

			barracks.bonusreset_panel = Hidden(barracks.root, "bonusreset_panel");
			barracks.bonusreset = BonusReset(barracks.bonusreset_panel);
			barracks.bonusreset.reward_confirm = Reward<UpgradeRewardConfirm>(barracks.root, "bonusreset_reward");

			barracks.upgradeskill_panel = Hidden(barracks.root, "upgradeskill_panel");
			barracks.upgradeskill = UpgradeSkill(barracks.upgradeskill_panel);
			barracks.upgradeskill.reward_confirm = Reward<UpgradePassiveRewardConfirm>(barracks.root, "upgradeskill_reward");

			barracks.transcendence_panel = Hidden(barracks.root, "transcendence_panel");
			barracks.transcendence = Transcendence(barracks.transcendence_panel);
			barracks.transcendence.reward_confirm = Reward<TranscendenceRewardConfirm>(barracks.root, "transcendence_reward");
		}

		// Upgrade with stones: the stones list (a tap adds one), the item before and after, and the upgrade button.
		static UpgradeConfirm Upgrade(dfPanel panel)
		{
			var upgrade = panel.gameObject.AddComponent<UpgradeConfirm>();
			upgrade.weapon = Values(panel, "weapon", WeaponValues, out upgrade.before_weapon, out upgrade.after_weapon);
			upgrade.armor = Values(panel, "armor", ArmorValues, out upgrade.before_armor, out upgrade.after_armor);
			Fill(upgrade, panel);
			Bind(Child<dfButton>(panel.gameObject, "upgrade"), upgrade, "StartUpgrade");
			Bind(Child<dfButton>(panel.gameObject, "auto"), upgrade, "AutoSelect");
			return upgrade;
		}

		// Enchant: the item's shard slots, its skill points and the shard tabs (a tap on a shard puts it in).
		static EnchantConfirm Enchant(dfPanel panel)
		{
			var enchant = panel.gameObject.AddComponent<EnchantConfirm>();
			Fill(enchant, panel);
			Tabs(panel, "shardTabs", Shards.Length, (page, i) =>
			{
				page.gameObject.AddComponent<EnchantShardTabControl>().shardType = Shards[i];
				return Shards[i].ToString();
			});
			return enchant;
		}

		// Compose: the item, the recipe's materials, the result, the price with the compose button, or the lock with
		// the recipe's unlock button.
		static ComposeConfirm Compose(Ire.Barracks barracks, dfPanel panel)
		{
			var compose = panel.gameObject.AddComponent<ComposeConfirm>();
			compose.main = Picture(panel.gameObject, "main", Item);
			compose.reward = Picture(panel.gameObject, "reward", Item);
			compose.materials = Materials(panel, 4);
			compose.weapon = Values(panel, "weapon", WeaponValues, out compose.before_weapon, out compose.after_weapon);
			compose.armor = Values(panel, "armor", ArmorValues, out compose.before_armor, out compose.after_armor);
			Fill(compose, panel);
			Bind(compose.buy, compose, "ComposeItem");
			Bind(compose.locker, barracks, "UnlockRecipe");
			return compose;
		}

		// Polish: the item, the recipe's two materials (a material's button buys what is missing), the bonus before and
		// after, and the polish button.
		static BonusResetConfirm BonusReset(dfPanel panel)
		{
			var reset = panel.gameObject.AddComponent<BonusResetConfirm>();
			reset.main = Picture(panel.gameObject, "main", Item);
			reset.materials = Materials(panel, 2);
			reset.weapon = Values(panel, "weapon", WeaponValues, out reset.before_weapon, out reset.after_weapon);
			Fill(reset, panel);
			Bind(Child<dfButton>(panel.gameObject, "polish"), reset, "BonusResetItem");
			return reset;
		}

		// Bonus passive upgrade: the skill, its value before and after, its material, and the buy and upgrade buttons.
		static UpgradeBonusSkillConfirm UpgradeSkill(dfPanel panel)
		{
			var skill = panel.gameObject.AddComponent<UpgradeBonusSkillConfirm>();
			skill.materialControl = Picture(panel.gameObject, "materialControl", Material);
			skill.skill = Picture(panel.gameObject, "skill", Item);
			skill.buy = Child<dfButton>(panel.gameObject, "buy");
			skill.upgrade = Child<dfButton>(panel.gameObject, "upgrade");
			Fill(skill, panel);
			Bind(skill.buy, skill, "BuyMaterial");
			Bind(skill.upgrade, skill, "UpgradeBonusSkill");
			return skill;
		}

		// Transcend: the items of the category to give (a tap picks one), the item before and after, the transcend button.
		static TranscendenceConfirm Transcendence(dfPanel panel)
		{
			var transcendence = panel.gameObject.AddComponent<TranscendenceConfirm>();
			transcendence.weapon = Values(panel, "weapon", WeaponValues, out transcendence.before_weapon, out transcendence.after_weapon);
			transcendence.armor = Values(panel, "armor", ArmorValues, out transcendence.before_armor, out transcendence.after_armor);
			Fill(transcendence, panel);
			Bind(Child<dfButton>(panel.gameObject, "transcend"), transcendence, "StartUpgrade");
			return transcendence;
		}

		// A reward screen (hidden until its Init): the title, the item's picture with its tween, its numbers or skills,
		// and the button that closes it.
		static T Reward<T>(GameObject root, string name) where T : Component
		{
			var panel = Hidden(root, name);
			var item = Picture(panel.gameObject, "item", Item);
			item.gameObject.AddComponent<dfTweenGroup>();
			var reward = panel.gameObject.AddComponent<T>();
			typeof(T).GetField("item").SetValue(reward, item);
			Fill(reward, panel);
			Bind(Child<dfButton>(panel.gameObject, "confirm"), reward, "Close");
			return reward;
		}

		// The script's controls under the panel (see Parts), its lists sized as a screen's lists are.
		static void Fill(Component script, dfPanel panel)
		{
			Parts(script, panel);
			foreach (var list in panel.GetComponentsInChildren<dfScrollPanel>())
				list.Size = new Vector2(600, 1000);
		}

		// A panel of a screen with the labels of an item's numbers before and after.
		static dfPanel Values(dfPanel parent, string name, string[] values, out dfLabel[] before, out dfLabel[] after)
		{
			var panel = Child<dfPanel>(parent.gameObject, name);
			var beforePanel = Child<dfPanel>(panel.gameObject, "before");
			var afterPanel = Child<dfPanel>(panel.gameObject, "after");
			before = Array.ConvertAll(values, value => Child<dfLabel>(beforePanel.gameObject, value));
			after = Array.ConvertAll(values, value => Child<dfLabel>(afterPanel.gameObject, value));
			return panel;
		}

		static dfControl[] Materials(dfPanel panel, int count)
		{
			var materials = new dfControl[count];
			for (int i = 0; i < count; i++)
				materials[i] = Picture(panel.gameObject, "material", Material);
			return materials;
		}

		// A control with named parts, as a list row (see Row).
		static dfPanel Picture(GameObject parent, string name, string[] parts)
		{
			var picture = new GameObject(name);
			picture.transform.SetParent(parent.transform, false);
			Row<dfPanel>(picture, false, parts);
			return picture.GetComponent<dfPanel>();
		}

		static dfButton Button(GameObject parent, string name, Component target, string method)
		{
			var button = Child<dfButton>(parent, name);
			button.Text = name;
			Bind(button, target, method);
			return button;
		}

		/// <summary>The list prefabs of the forge screens: each row's parts and whether tapping it does something.</summary>
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/Camp/UpgradeItem":
				Row<dfPanel>(template, true, "ItemName:L", "Icon:S", "IconBack:S", "Grade:L", "Step:L", "OwnCount:L");
				break;
			case "UI/Camp/UpgradeSkillPoint":
			case "UI/Camp/EnchantSkillPoint":
				Row<dfPanel>(template, false, "Icon:S");
				break;
			case "UI/Camp/RewardAbility":
				Row<dfPanel>(template, false, "Ability:L", "Value:L", "Sprite:S");
				break;
			case "UI/Camp/RewardSkillPoint":
			case "UI/Camp/RewardShardSkillPoint":
				Row<dfPanel>(template, false, "Icon:S", "Description:L", "Bonus:S", "Lock:S", "Grade:L");
				break;
			case "UI/Camp/EnchantSlot":
				Row<dfPanel>(template, false, "Preserve:BB", "SlotName:L", "Step:L", "SlotBack:S", "SlotIcon:SB", "Lock:BB");
				break;
			case "UI/Camp/EnchantItem":
				Row<dfPanel>(template, true, "Name:L", "Icon:S", "Background:S", "Grade:L", "SkillPoint:L", "Count:L", "Price:L");
				break;
			case "UI/Camp/TranscendenceList":
			case "UI/Camp/ComposeList":
				Row<dfPanel>(template, true, "Name:L", "Icon:S", "Background:S", "Grade:L", "Step:L", "Count:L", "Use:S", "Equip:S");
				break;
			}
		}
	}
}
