using System.Linq;
using BMNet;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// The story's levels, beside what host/Level.cs builds for every quest: the prologue's manager (quest type
	/// Tutorial_Beginning) or the ending's (scene "Ending"), the tutorial's trigger a walk ahead of the player, the key
	/// groups moved further ahead (the ending's Kerr past a warp point), and the HUD's conversation panel. Bosses are the monsters a quest names as its Boss.
	/// Also the altar's prologue and story entries, and the boss gauge.
	/// </summary>
	public static class Story
	{
		// How far ahead of the player the tutorial's trigger stands, and the groups.
		const float TriggerAhead = 5f;
		const float GroupsAhead = 14f;
		const float KerrAhead = 26f;

		/// <summary>Adds the story manager the quest being played needs (null for the other quests).</summary>
		public static GameMgr Manager(GameObject go)
		{
			InGameData quest = GameMgr.game_data;
			StoryQuestMgr gm;
			if (quest.QuestType == QuestType.Tutorial_Beginning)
				gm = go.AddComponent<PrologueMgr>();
			else if (quest.Scene == "Ending")
				gm = go.AddComponent<EndingMgr>();
			else
				return null;

			foreach (Mother mother in Object.FindObjectsOfType<Mother>())
				mother.transform.position += new Vector3(0f, 0f, GroupsAhead);
			var trigger = new GameObject("TutorialTrigger");
			trigger.transform.position = new Vector3(0f, 0f, TriggerAhead);
			trigger.AddComponent<BoxCollider>().size = new Vector3(20f, 4f, 1f);
			trigger.AddComponent<ManualTrigger>().InTrigger = new ComponentBinding[0];
			var warp = new GameObject("WarpPoint");
			warp.transform.position = new Vector3(0f, 0f, GroupsAhead - 3f);
			gm.warpPoint = warp.transform;

			// The ending: Drako's group first, Kerr's (the last) far past him, where Drako's blow warps the player, just before him.
			var ending = gm as EndingMgr;
			GameObject drako = GameObject.Find("Group1"), kerr = GameObject.Find("Group2");
			if (ending != null && drako != null && kerr != null)
			{
				ending.drakoKeyMother = drako.GetComponent<Mother>();
				kerr.transform.position += new Vector3(0f, 0f, KerrAhead);
				warp.transform.position = kerr.GetComponentInChildren<Spawner>().transform.position - new Vector3(0f, 0f, 1.5f);
			}

			PlayerHUD hud = Object.FindObjectOfType<PlayerHUD>();
			hud.conversation = Prefabs.Child<ConversationControl>(hud.hud, "conversation");
			hud.conversation.panel = Prefabs.Child<dfPanel>(hud.conversation.gameObject, "panel");
			hud.conversation.panel.IsVisible = false;
			hud.conversation.speech = Prefabs.Child<dfLabel>(hud.conversation.panel.gameObject, "speech");
			return gm;
		}

		/// <summary>The controller of a monster's body: a boss's for the monsters quests name as their Boss.</summary>
		public static System.Type Controller(string resource)
		{
			SystemDataMgr data = SystemDataMgr.Instance;
			bool boss = data.QuestMgr.GetAllQuest().Any(quest => quest.Boss != 0 && data.MonsterMgr.Find(quest.Boss)?.Resource == resource);
			return boss ? typeof(BossController) : typeof(MonsterController);
		}

		public static void Prefab(string path, GameObject template)
		{
			if (path == "UI/Camp/PrologueInformation")
				PrologueEntry(template);
			else if (path == "UI/Camp/StoryInformation")
				StoryEntry(template);
			else if (path == "UI/HUD/BossHP")
				BossGauge(template);
		}

		// The altar's prologue entry: its title and the button that starts it.
		static void PrologueEntry(GameObject template)
		{
			template.AddComponent<dfPanel>();
			var information = template.AddComponent<PrologueInformation>();
			information.label = Prefabs.Child<dfLabel>(template, "Title");
			Prefabs.Bind(Prefabs.Child<dfButton>(template, "Start"), "Click", information, "CreateQuest");
		}

		// The altar's story entry: its title, picture, rank, first-clear reward and terms, and its start button.
		static void StoryEntry(GameObject template)
		{
			var panel = template.AddComponent<dfPanel>();
			var information = template.AddComponent<StoryInformation>();
			information.control = panel;
			Prefabs.Child<dfLabel>(template, "Title");
			Prefabs.Child<dfTextureSprite>(template, "Sprite");
			Prefabs.Child<dfSprite>(template, "Rank");
			Prefabs.Child<dfPanel>(template, "FirstClear");
			Prefabs.Child<dfLabel>(template, "Terms");
			Prefabs.Bind(Prefabs.Child<dfButton>(template, "Start"), "Click", information, "CreateQuest");
		}

		// A boss's HP gauge in the HUD's boss list: its bar, name and the damage it took.
		static void BossGauge(GameObject template)
		{
			template.AddComponent<dfPanel>();
			var gauge = template.AddComponent<BossGauge>();
			gauge.hp = Prefabs.Child<dfProgressBar>(template, "hp");
			gauge.title = Prefabs.Child<dfLabel>(template, "title");
			gauge.damage = Prefabs.Child<dfLabel>(template, "damage");
		}
	}
}
