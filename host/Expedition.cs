using System;
using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene wires for the expedition buildings: the upgrade confirm's gold and gem buttons, its time
	/// shield button, the four shields of the shield confirm, the retake button, and the temple's ad button; and the
	/// plunder section's building panels, friend list, taunt list and the target and friend slots, as the scene and
	/// prefabs hold them.
	/// </summary>
	public static class ExpeditionScene
	{
		public static void Build(CampMgr camp)
		{
			foreach (ExpeditionSection section in UnityEngine.Object.FindObjectsOfType<ExpeditionSection>())
			{
				Hold(section.expedition, section.expedition.panel);
				Hold(section.plunder, section.plunder.panel);
				Hold(section.shieldConfirm, section.shieldConfirm.panel);
				ExpeditionConfirm confirm = section.expedition;
				Wire(confirm.gold_binding, confirm.gold, confirm, "UpgradeExpeditionByGold");
				Wire(confirm.gem_binding, confirm.gem, confirm, "UpgradeExpeditionByGem");
				Bind(confirm.shield, confirm, "SelectShield");
				Bind(section.plunder.reclaim, section.plunder, "Reclaim");

				ExpeditionShieldConfirm shields = section.shieldConfirm;
				for (int i = 1; i <= 4; i++)
					Bind(Child<dfButton>(shields.panel.gameObject, "Shield" + i), shields, "Shield" + i);
			}
			Bind(camp.templeTask.templeAd, camp.templeTask, "ViewAds");
			Mail.RewardConfirm(camp.refineryTask.reward_confirm);
			Plunder(camp.plunder);
		}

		// The taunts a player can pick (PLUNDERMESSAGE0..).
		const int Taunts = 3;

		// The plunder section: per building kind its panel (the plunder under way, or the search), the friends to
		// summon with the start button, the taunt list with its button.
		static void Plunder(PlunderSection section)
		{
			Under(section.panel, section.mine, section.catacomb, section.refinery, section.mine_price, section.catacomb_price,
				section.refinery_price, section.msg, section.presetName);
			Under(section.targets, section.target_list, section.research_price);
			Under(section.friends, section.friends_list, section.summon_count);
			Under(section.message, section.msg_list);
			Building(section.mine, section, "SearchMine");
			Building(section.catacomb, section, "SearchCatacomb");
			Building(section.refinery, section, "SearchRefinery");
			Bind(Child<dfButton>(section.targets.gameObject, "Research"), section, "Research");
			Bind(Child<dfButton>(section.friends.gameObject, "Plunder"), section, "CreatePlunder");
			Bind(Child<dfButton>(section.panel.gameObject, "Message"), section, "ViewMessage");
			for (int i = 0; i < Taunts; i++)
			{
				dfCheckbox taunt = Child<dfCheckbox>(section.msg_list.gameObject, "Taunt" + (i + 1));
				taunt.Label = Child<dfLabel>(taunt.gameObject, "Label");
				taunt.GroupContainer = section.msg_list;
			}
			Bind(Child<dfButton>(section.message.gameObject, "SetMessage"), section, "SetMessage");
			Mail.RewardConfirm(section.reward_confirm);
		}

		// A confirm's controls stand in its panel.
		static void Hold(MonoBehaviour confirm, dfPanel panel)
		{
			foreach (System.Reflection.FieldInfo field in confirm.GetType().GetFields())
			{
				dfControl control = typeof(dfControl).IsAssignableFrom(field.FieldType) ? (dfControl)field.GetValue(confirm) : null;
				if (control != null && control != panel)
					control.transform.SetParent(panel.transform, false);
			}
		}

		// Controls the scene holds in a panel.
		static void Under(dfControl panel, params dfControl[] controls)
		{
			foreach (dfControl control in controls)
				control.transform.SetParent(panel.transform, false);
		}

		static void Building(dfPanel panel, PlunderSection section, string search)
		{
			foreach (string label in new[] { "Name", "Reward", "Time" })
				Child<dfLabel>(panel.gameObject, label);
			Child<dfProgressBar>(panel.gameObject, "Progress Bar");
			Child<dfButton>(panel.gameObject, "Get").gameObject.AddComponent<ButtonDataBinding>();
			Bind(Child<dfButton>(panel.gameObject, "Search"), section, search);
		}

		// The slots the plunder section lists (their prefabs under "UI/Camp/"): a target and a friend to summon.
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/Camp/PlunderTarget":
				template.AddComponent<dfPanel>();
				foreach (string label in new[] { "Name", "Level", "Expedition", "Reward" })
					Child<dfLabel>(template, label);
				Child<dfSprite>(template, "Online");
				Child<dfButton>(template, "Start").gameObject.AddComponent<ButtonDataBinding>();
				break;
			case "UI/Camp/SummonFriendsList":
				template.AddComponent<dfPanel>();
				foreach (string label in new[] { "Name", "Level", "Time" })
					Child<dfLabel>(template, label);
				Child<dfSprite>(template, "Online");
				Child<dfButton>(template, "Summon").gameObject.AddComponent<ButtonDataBinding>();
				Child<dfButton>(template, "Info").gameObject.AddComponent<ButtonDataBinding>();
				break;
			}
		}

		// A binding of the scene: the control's Click calls the target's method.
		static void Wire(dfEventBinding binding, dfControl source, Component target, string method)
		{
			binding.DataSource = new dfComponentMemberInfo { Component = source, MemberName = "Click" };
			binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = method };
			binding.Bind();
		}
	}
}
