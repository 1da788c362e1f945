using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BehaviorDesigner.Runtime.Tasks;
using BMNet;
using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What a quest's level holds (levels are engine data, named for the quest's index): the normal quest's manager
	/// and its HUD with the virtual pad, the camera with its CameraMan, the player's spawner, and one key group (a
	/// mother and its monster spawner) per monster of the quest's create answer, side by side just ahead of the
	/// player, with the UID of the answer's data. Also the prefabs the level loads: the player's body per weapon
	/// type, the monsters, their gauges and drops, the result popups' parts, and the altar's quest entry.
	/// </summary>
	public static class Level
	{
		// How far apart the groups stand side by side ahead of the player, and how far a group notices the player.
		const float GroupSpacing = 1f;
		const float DetectRadius = 5f;

		/// <summary>The levels' scene names: the quests of data/ (SystemData_Quest of the default bundle).</summary>
		public static IEnumerable<string> Names(string dataFolder)
		{
			string path = Path.Combine(dataFolder ?? "data", "defaultdata.telrenix.json");
			if (!File.Exists(path))
				return new string[0];
			JsonArray rows = JsonNode.Parse(File.ReadAllText(path))["SystemData_Quest"]?["data"] as JsonArray;
			return rows == null ? new string[0] : rows.Select(row => ((int)row["Index"]).ToString()).Distinct().ToArray();
		}

		/// <summary>Builds the level of the quest being played (GameMgr.game_data, GameMgr.response).</summary>
		public static void Build(string scene)
		{
			if (GameMgr.game_data == null)
				return;

			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraMan>();

			Ground();
			Hud();
			new GameObject("ChatUI").AddComponent<ChatUI>();
			var spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
			spawner.start_animation = new string[0];

			int group = 0, tombs = 0;
			var mothers = new List<Mother>();
			foreach (KeyValuePair<string, Type> monster in Modes.Monsters(GameMgr.response))
			{
				if (monster.Value == typeof(DespairCompanionSpawner) || monster.Value == typeof(QuestCompanionSpawner))
					Modes.Tomb(++tombs, monster.Key, monster.Value);
				else
					mothers.Add(Group(++group, monster.Key, monster.Value));
			}
			Modes.Defenders(mothers);
			var answer = GameMgr.response as Res_CreateQuest;
			if (answer != null || GameMgr.response is Res_CreateDespair)
				Story.PickerButton();
			if (answer != null)
				Story.Boxes(answer);

			var manager = new GameObject("GameMgr");
			GameMgr gm = Story.Manager(manager) ?? (GameMgr)manager.AddComponent(Modes.Manager(GameMgr.response));
			gm.playerSpawner = spawner;
			gm.cutScenes = new WellFired.USSequencer[0];
			gm.playerMaterial = new GameMgr.SkinMaterial();
			gm.monsterMaterial = new GameMgr.SkinMaterial();
		}

		// The level's floor, on the "ground" layer the game's ground contact looks for.
		internal static void Ground()
		{
			var ground = new GameObject("Ground");
			ground.layer = LayerMask.NameToLayer("ground");
			ground.tag = "Navigation";
			var box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(200f, 1f, 200f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
		}

		// A key group: a mother whose trigger the player walks into, and its monster spawner, which it tells to attack.
		static Mother Group(int number, string uid, Type spawnerType)
		{
			var go = new GameObject("Group" + number);
			go.transform.position = new Vector3(GroupSpacing * (number % 2 == 0 ? number / 2 : -(number / 2)), 0f, 0f);
			var area = go.AddComponent<SphereCollider>();
			area.isTrigger = true;
			area.radius = DetectRadius;

			var child = new GameObject("Spawner" + number);
			child.transform.SetParent(go.transform, false);
			child.transform.localPosition = new Vector3(0f, 0f, 1.8f);
			child.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			Spawner spawner = (Spawner)child.AddComponent(spawnerType);
			spawner.UID = uid;

			var mother = go.AddComponent<Mother>();
			mother.is_key = true;
			mother.respawn_count = 0;
			mother.attack_distance = DetectRadius;
			var attack = new ComponentBinding { component = spawner, method = "OnAttack" };
			mother.InAttackDistance = new[] { attack };
			mother.InDetectedDistance = new ComponentBinding[0];
			mother.OutDetectDistance = new ComponentBinding[0];
			mother.OnHelpFriend = new ComponentBinding[0];
			mother.OnDieFriend = new ComponentBinding[0];
			mother.Respawn = new ComponentBinding[0];
			mother.DestroySpawner = new ComponentBinding[0];
			mother.DestroyMother = new ComponentBinding[0];
			mother.OnHelpNearFriend = new MonoBehaviour[0];
			return mother;
		}

		// The HUD: its panels, and the virtual pad a person plays with (attacks, evade, guard, potion, lock-on, skill with
		// its cooldown), each control's script bound to the pad's binding.
		static void Hud()
		{
			var root = new GameObject("HUD");
			root.SetActive(false);
			PlayerHUD hud = (PlayerHUD)root.AddComponent(Modes.Hud(GameMgr.response));
			hud.hud = Panel(root, "hud").gameObject;
			hud.mobile = Panel(root, "mobile").gameObject;
			var binding = hud.mobile.AddComponent<VirtualPadBinding>();
			Pad<JoystickController>(hud.mobile, "Move", binding);
			Pad<VirtualAttack>(hud.mobile, "Attack1", binding).command = Command.Attack1;
			Pad<VirtualAttack>(hud.mobile, "Attack2", binding).command = Command.Attack2;
			Pad<VirtualAttack>(hud.mobile, "Evade", binding).command = Command.Evade;
			Pad<VirtualGuard>(hud.mobile, "Guard", binding).command = Command.Guard;
			Child<dfLabel>(Pad<VirtualItem>(hud.mobile, "Portion", binding).gameObject, "count");
			Pad<VirtualTargeting>(hud.mobile, "Targeting", binding);
			var skill = Pad<VirtualSkill>(hud.mobile, "Skill1", binding).gameObject.AddComponent<Cooltime>();
			skill.command = Command.Skill1;
			skill.cover = Child<dfSprite>(skill.gameObject, "cooltime");

			// the toasts the game scene's code shows, one under another
			hud.toasts = Panel(root, "toasts");
			hud.toast = hud.toasts.gameObject.AddComponent<ToastController>();
			hud.toast.panel = hud.toasts;

			// the damage number's slide
			hud.damage = Child<dfLabel>(hud.hud, "damage");
			hud.tween = hud.damage.gameObject.AddComponent<dfTweenGroup>();
			hud.tween.Tweens.Add(hud.damage.gameObject.AddComponent<dfTweenVector3>());

			// the panels that show an achievement done, with its text
			hud.achievementPanel = Panel(root, "achievementPanel");
			hud.dailyAchievementPanel = Panel(root, "dailyAchievementPanel");
			hud.subAchievementPanel = Panel(root, "subAchievementPanel");
			foreach (dfPanel panel in new[] { hud.achievementPanel, hud.dailyAchievementPanel, hud.subAchievementPanel })
			{
				panel.IsVisible = false;
				Child<dfLabel>(panel.gameObject, "Label");
			}

			hud.menu = Panel(root, "menu");
			hud.menu.IsVisible = false;
			Child<dfLabel>(hud.menu.gameObject, "Title");
			Child<dfLabel>(hud.menu.gameObject, "Label");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Resume"), "Click", hud, "CloseMenu");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Retry"), "Click", hud, "RetryGame");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Exit"), "Click", hud, "ExitGame");
			Prefabs.Bind(Child<dfButton>(hud.hud, "Pause"), "Click", hud, "OpenMenu");
			hud.auto_play = Child<dfButton>(hud.hud, "auto_play");
			Prefabs.Bind(hud.auto_play, "Click", hud, "OnAutoPlay");
			Modes.Hud(hud);
			root.SetActive(true);
		}

		/// <summary>Once the level is loaded: the potion button's count label shows the potions left.</summary>
		public static void Wire()
		{
			PlayerHUD hud = UnityEngine.Object.FindObjectOfType<PlayerHUD>();
			VirtualItem potion = UnityEngine.Object.FindObjectOfType<VirtualItem>();
			if (hud != null && potion != null && Util.GetGameManager() != null)
				hud.SetPortionLabel(potion.transform.Find("count").GetComponent<dfLabel>());
		}

		static T Pad<T>(GameObject parent, string name, VirtualPadBinding binding) where T : VirtualInput
		{
			var control = Child<dfButton>(parent, name);
			Child<dfSprite>(control.gameObject, "Joystick");
			T input = control.gameObject.AddComponent<T>();
			input.binding = binding;
			return input;
		}

		/// <summary>Fills the prefabs a level loads: the player's body, the monsters, and the altar's quest entry.</summary>
		public static void Prefab(string path, GameObject template)
		{
			if (path == "UI/Camp/QuestInformation")
				QuestEntry(template);
			else if (path.StartsWith("Player/") && path.EndsWith("/Player"))
				PlayerBody(template, path.Split('/')[1]);
			else if (path.StartsWith("Player/") && path.EndsWith("/Comrade"))
				Modes.ComradeBody(template, path.Split('/')[1]);
			else if (path == "Monster/" + Modes.SealStone)
				Modes.SealStoneBody(template);
			else if (path == "UI/HUD/MonsterHP")
				Gauge(template);
			else if (path == "UI/QUESTSUCCESSPopup")
				SuccessParts(template.GetComponent<QuestSuccess>());
			else if (path == "UI/QUESTFAILPopup")
				FailParts(template.GetComponent<QuestFail>());
			else if (path == "UI/REVIVEPopup")
				ReviveParts(template.GetComponent<RevivePopup>());
			else if (path == "UI/HUD/RewardItem")
				RewardItem(template);
			else if (path == "UI/HUD/ToastText")
				Child<dfLabel>(template, "toast");
			else if (path == "UI/HUD/ComboList")
				template.AddComponent<dfLabel>();
			else if (path == "Entity/DropItem")
				template.AddComponent<DropItem>();
			else if (path.StartsWith("Monster/") && path.IndexOf('/', "Monster/".Length) < 0)
				MonsterBody(template, path.Substring("Monster/".Length));
		}

		// The player's body for a weapon type: its controller and parts, the animation of that weapon, and the weapon's
		// dummy a step ahead, whose reach the weapon's actions hit.
		static void PlayerBody(GameObject template, string weaponType)
		{
			template.tag = "Player";
			template.layer = LayerMask.NameToLayer("player");
			GameObject model = Body(template, PlayerAnimation(weaponType));
			template.AddComponent<Stamina>();
			template.AddComponent<PhotonView>();	// a match gives it the player's view id (RPC_SpawnLocalPlayer)
			Animate(model, template.AddComponent<PlayerController>(), "Player", weaponType);
			Reach(model, "Weapon_R", 1.2f);
		}

		internal static Type PlayerAnimation(string weaponType)
		{
			ItemType type;
			Enum.TryParse(weaponType, out type);
			switch (type)
			{
			case ItemType.DUAL:
				return typeof(DualPlayerAnimation);
			case ItemType.GAUNTLET:
				return typeof(GauntletPlayerAnimation);
			case ItemType.HAMMER:
				return typeof(HammerPlayerAnimation);
			case ItemType.LANCE:
				return typeof(LancePlayerAnimation);
			default:
				return typeof(BladePlayerAnimation);
			}
		}

		// A monster: its controller on a navigation agent, its body's decay after death, its animation and behaviour,
		// and its hand's reach.
		static void MonsterBody(GameObject template, string resource)
		{
			template.tag = "Monster";
			GameObject model = Body(template, typeof(GuardMonsterAnimation));
			template.AddComponent<NavMeshAgent>();
			template.AddComponent<Decay>();
			Animate(model, (MonsterController)template.AddComponent(Story.Controller(resource)), "Monster", resource);
			template.AddComponent<BM_BehaviorTree>().RootTask = Fight();
			Reach(model, "Hand_R", 1f);
		}

		// A monster's behaviour: it looks for its target (its patrol's start), and attacks it while it is within reach.
		static BehaviorDesigner.Runtime.Tasks.Task Fight()
		{
			var fight = new BM_Sequence();
			fight.AddChild(new BM_Patrol(), 0);
			var inReach = new BM_If { Needs = NeedsNumeric.TARGET_DISTANCE, Compare = NeedsCompare.LESS_OR_EQUAL, value = 3f };
			inReach.AddChild(new BM_PlayState { ani_state = "Skill1" }, 0);
			fight.AddChild(inReach, 1);
			fight.AddChild(new BM_Wait { waitTimeMS = 800f }, 2);
			return fight;
		}

		// The animator controller of a body (data/animators.json: per player weapon type or monster resource, the states
		// each command plays and the action events they raise), its event emitter, and the event data its character loads.
		internal static void Animate(GameObject model, MoveController character, string kind, string name)
		{
			JsonObject animators = JsonNode.Parse(File.ReadAllText(Path.Combine(UnityEngine.StandIn.Engine.DataFolder, "animators.json")))[kind].AsObject();
			JsonNode data = animators[name];
			ItemType type;
			if (data == null && Enum.TryParse(name, out type))
				data = animators.FirstOrDefault(pair => Enum.TryParse(pair.Key, out ItemType other) && other == type).Value;
			if (data == null)
				return;

			var controller = new RuntimeAnimatorController { name = kind + "/" + name, defaultState = (string)data["default"] };
			foreach (JsonNode state in data["oneShots"].AsArray())
				controller.oneShots.Add((string)state);
			foreach (JsonNode transition in data["transitions"].AsArray())
			{
				controller.transitions.Add(new RuntimeAnimatorController.Transition
				{
					from = transition["from"].AsArray().Select(state => (string)state).ToArray(),
					parameter = (string)transition["parameter"],
					value = (int)Enum.Parse(typeof(Command), (string)transition["value"]),
					to = (string)transition["to"],
					after = (float?)transition["after"] ?? 0f,
				});
			}
			model.GetComponent<Animator>().runtimeAnimatorController = controller;
			model.AddComponent<MecanimEventEmitter>().animatorController = controller;

			var events = model.AddComponent<MecanimEventData>();
			events.data = data["events"].AsArray().GroupBy(e => (string)e["state"]).Select(state => new MecanimEventDataEntry
			{
				animatorController = controller,
				layer = 0,
				stateNameHash = Animator.StringToHash(state.Key),
				events = state.Select(e => new MecanimEvent { functionName = (string)e["function"], normalizedTime = (float)e["time"], stringParam = (string)e["parameter"] ?? string.Empty }).ToArray(),
			}).ToArray();
			character.mecanimEventData = events;
		}

		// A character's collider and numbers (HP, Status with its abnormal states), and its animated model.
		internal static GameObject Body(GameObject template, Type animation)
		{
			Numbers(template);
			var model = new GameObject("Model");
			model.transform.SetParent(template.transform, false);
			model.AddComponent<Animator>();
			model.AddComponent(animation);
			return model;
		}

		// A character's collider and numbers: HP, and Status with its abnormal states.
		internal static void Numbers(GameObject template)
		{
			var capsule = template.AddComponent<CharacterController>();
			capsule.height = 2f;
			capsule.radius = 0.5f;
			template.AddComponent<HP>();
			Status status = template.AddComponent<Status>();
			AbnormalType[] types = { AbnormalType.Stun, AbnormalType.Weak, AbnormalType.Poison, AbnormalType.Explosion };
			for (int i = 0; i < types.Length && i < status.abnormalStatus.Length; i++)
				status.abnormalStatus[i] = new Status.AbnormalStatus() { Type = types[i], maxValue = 1000f };
		}

		internal static void Reach(GameObject template, string name, float radius)
		{
			var dummy = new GameObject(name);
			dummy.transform.SetParent(template.transform, false);
			dummy.transform.localPosition = new Vector3(0f, 1f, radius);
			dummy.AddComponent<SphereCollider>().radius = radius;
			dummy.AddComponent<Dummy>();
		}

		// A monster's HP gauge over its head: its bar, name and the damage it took.
		static void Gauge(GameObject template)
		{
			template.AddComponent<dfPanel>();
			template.AddComponent<MonsterGauge>();	// its parts: the blanks its fields get, named after them
		}

		// The quest success popup's parts: the three sub quests, the list of reward items, its retry (the popup's OK)
		// and next buttons, and its tweens' ends: the clear title's starts the popup, the rewards' shows the items.
		static void SuccessParts(QuestSuccess popup)
		{
			popup.sub = Panel(popup.gameObject, "sub");
			for (int i = 1; i <= 3; i++)
				Child<dfLabel>(popup.sub.gameObject, "SubQuest" + i);
			popup.items = Panel(popup.gameObject, "items");
			popup.itemList = Panel(popup.gameObject, "itemList");
			Prefabs.Bind(popup.retry, "Click", popup, "OnOK");
			Prefabs.Bind(popup.next, "Click", popup, "NextQuest");
			Prefabs.Bind(popup.clearTween, "TweenCompleted", popup, "StartFade");
			Prefabs.Bind(popup.rewardTween, "TweenCompleted", popup, "StartReward");
		}

		// The quest fail popup's retry button (the popup's OK), and its title tween's end that starts the popup.
		static void FailParts(QuestFail popup)
		{
			Prefabs.Bind(popup.retry, "Click", popup, "OnOK");
			Prefabs.Bind(popup.failTween, "TweenCompleted", popup, "StartFade");
		}

		// The revive popup's buttons: revive for gold (free with a revival potion) or for gem.
		static void ReviveParts(RevivePopup popup)
		{
			Prefabs.Bind(popup.gold_button, "Click", popup, "GoldRevive");
			Prefabs.Bind(Child<dfButton>(popup.gameObject, "gem_button"), "Click", popup, "GemRevive");
		}

		// A reward item of the success popup: its name, count, icon and frame, and the tween it plays as it shows.
		static void RewardItem(GameObject template)
		{
			template.AddComponent<dfPanel>();
			template.AddComponent<dfTweenGroup>();
			Child<dfLabel>(template, "Name");
			Child<dfLabel>(template, "Count");
			Child<dfSprite>(template, "Icon");
			Child<dfSprite>(template, "IconBack");
		}

		// The altar's quest entry: its title, picture, rank, first-clear reward and terms, and the buttons that start
		// the quest and show its guide.
		static void QuestEntry(GameObject template)
		{
			var panel = template.AddComponent<dfPanel>();
			var information = template.AddComponent<QuestInformation>();
			information.control = panel;
			Child<dfLabel>(template, "Title");
			Child<dfTextureSprite>(template, "Sprite");
			Child<dfTextureSprite>(template, "Boss");
			Child<dfSprite>(template, "Rank");
			Child<dfPanel>(template, "FirstClear");
			Child<dfLabel>(template, "Terms");
			Prefabs.Bind(Child<dfButton>(template, "Start"), "Click", information, "CreateQuest");
			Prefabs.Bind(Child<dfButton>(template, "Guide"), "Click", information, "OnQuestGuide");
		}

		internal static dfPanel Panel(GameObject parent, string name)
		{
			return Child<dfPanel>(parent, name);
		}
	}
}
