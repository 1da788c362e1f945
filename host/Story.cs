using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using BMNet;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// The story's levels, beside what host/Level.cs builds for every quest: the prologue's manager (quest type
	/// Tutorial_Beginning) or the ending's (scene "Ending"), the tutorial's triggers a walk apart ahead of the player,
	/// Drako's group past them and Kerr's far past a warp point, the HUD's conversation panel and the pad's lock-on and
	/// skill buttons. Bosses are the monsters a quest names as its Boss. Also the player's own behaviour for auto-play,
	/// and every quest's treasure boxes with the HUD's picker button.
	/// Also the altar's prologue and story entries, and the boss gauge.
	/// </summary>
	public static class Story
	{
		// How far ahead of the player the tutorial's trigger stands, and the groups.
		const float TriggerAhead = 5f;
		const float TriggerSpacing = 4f;
		const float DrakoPastTrigger = 2.2f;	// Drako (his spawner 1.8 ahead of his group) stands 4 past the last trigger
		const float DrakoReach = 6f;			// and throws his blows from that far
		const float AttackReach = 3f;			// how near a foe the player's own behaviour attacks
		const float BoxBehind = 3.5f;			// the treasure boxes stand behind the player,
		const float BoxAside = 4f;				// one after another to the left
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

			// The tutorial's triggers a walk apart (the prologue's five steps that end by walking on, the ending's one),
			// Drako's group just past the last, Kerr's (the last group) far past him, where Drako's blow warps the player.
			int triggers = gm is PrologueMgr ? 5 : 1;
			for (int i = 0; i < triggers; i++)
			{
				var trigger = new GameObject("TutorialTrigger" + (i + 1));
				trigger.transform.position = new Vector3(0f, 0f, TriggerAhead + i * TriggerSpacing);
				trigger.AddComponent<BoxCollider>().size = new Vector3(20f, 4f, 1f);
				trigger.AddComponent<ManualTrigger>().InTrigger = new ComponentBinding[0];
			}
			float drakoAhead = TriggerAhead + (triggers - 1) * TriggerSpacing + DrakoPastTrigger;
			foreach (Mother mother in Object.FindObjectsOfType<Mother>())
				mother.transform.position += new Vector3(0f, 0f, drakoAhead);
			GameObject drako = GameObject.Find("Group1"), kerr = GameObject.Find("Group2");
			var warp = new GameObject("WarpPoint");
			gm.warpPoint = warp.transform;
			if (drako != null && kerr != null)
			{
				var prologue = gm as PrologueMgr;
				if (prologue != null)
					prologue.drakoKeyMother = drako.GetComponent<Mother>();
				else
					((EndingMgr)gm).drakoKeyMother = drako.GetComponent<Mother>();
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

		/// <summary>The HUD's picker button ("picker", shown while the player stands by a picker: a treasure box, a friend's
		/// tombstone), whose tap opens it, with its bone price and the bone count it shows for what costs bone.</summary>
		public static void PickerButton()
		{
			PlayerHUD hud = Object.FindObjectOfType<PlayerHUD>();
			dfPanel bone = Prefabs.Child<dfPanel>(hud.hud, "bone");
			dfLabel count = Prefabs.Child<dfLabel>(bone.gameObject, "bone_count");
			if (hud is QuestHUD)
			{
				((QuestHUD)hud).bone = bone;
				((QuestHUD)hud).bone_count = count;
			}
			else if (hud is DespairHUD)
			{
				((DespairHUD)hud).bone = bone;
				((DespairHUD)hud).bone_count = count;
			}
			var button = Prefabs.Child<dfButton>(hud.hud, "picker");
			Prefabs.Child<dfLabel>(button.gameObject, "bone");
			Prefabs.Bind(button, "Click", hud, "OnTriggerHit");
			hud.SetPickerButton(button);
		}

		/// <summary>The answer's treasure boxes, a few steps behind the player one after another to the left, each under the
		/// picker whose button opens it.</summary>
		public static void Boxes(Res_CreateQuest answer)
		{
			int number = 0;
			foreach (SpawnItemBoxData data in answer.item_data)
			{
				var go = new GameObject("Box" + ++number);
				go.transform.position = new Vector3(-BoxAside * (number - 1), 0f, -BoxBehind);
				go.AddComponent<SphereCollider>().radius = 1.5f;
				Picker picker = go.AddComponent<Picker>();
				picker.InTrigger = new ComponentBinding[0];
				picker.StayTrigger = new ComponentBinding[0];
				picker.OutTrigger = new ComponentBinding[0];

				var box = new GameObject("Chest");
				box.AddComponent<Animation>();
				box.SetActive(false);
				box.transform.SetParent(go.transform, false);
				var spawner = Prefabs.Child<ItemSpawner>(go, "ItemSpawner");
				spawner.UID = data.uid;
				spawner.box = box;
				picker.HitTrigger = new[] { new ComponentBinding { component = spawner, method = "OnPicked" } };
			}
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
			else if (path == "Monster/Drako_EliteBoss_001")
				template.GetComponent<BM_BehaviorTree>().RootTask = Throw();
			else if (path.StartsWith("Player/") && path.EndsWith("/Player"))
				AutoPlay(template);
			else if (path == "UI/HUD/SkillIcon")
				Prefabs.Child<dfLabel>(template.AddComponent<dfSprite>().gameObject, "grade");
		}

		// The player's own behaviour for auto-play (its navigation agent and tree, off until auto-play turns them on): it
		// looks for the nearest foe, and attacks it while it is within reach.
		static void AutoPlay(GameObject template)
		{
			template.AddComponent<NavMeshAgent>();
			var fight = new BM_Sequence();
			fight.AddChild(new BM_Patrol(), 0);
			var inReach = new BM_If { Needs = NeedsNumeric.TARGET_DISTANCE, Compare = NeedsCompare.LESS_OR_EQUAL, value = AttackReach };
			inReach.AddChild(new BM_SetCommand { command = Command.Attack1 }, 0);
			fight.AddChild(inReach, 1);
			fight.AddChild(new BM_Wait { waitTimeMS = 300f }, 2);
			template.AddComponent<BM_BehaviorTree>().RootTask = fight;
		}

		// Drako's behaviour: he looks for his target, and throws his blows at it from afar.
		static Task Throw()
		{
			var fight = new BM_Sequence();
			fight.AddChild(new BM_Patrol(), 0);
			var inReach = new BM_If { Needs = NeedsNumeric.TARGET_DISTANCE, Compare = NeedsCompare.LESS_OR_EQUAL, value = DrakoReach };
			inReach.AddChild(new BM_PlayState { ani_state = "Skill1" }, 0);
			fight.AddChild(inReach, 1);
			fight.AddChild(new BM_Wait { waitTimeMS = 1500f }, 2);
			return fight;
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
