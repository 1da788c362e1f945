using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// What a quest's level holds (levels are engine data, named for the quest's index): the mode's manager and its
	/// HUD with the virtual pad, the camera with its CameraMan, the player's spawner, and one key group (a mother and
	/// its spawner) per monster of the quest's create answer, ahead of the player along its path, with the UID and
	/// spawner type of the answer's data. Also the prefabs the level loads: the player's body per weapon type, the
	/// monsters, and the altar's quest entry.
	/// </summary>
	public static class Level
	{
		// How far apart the groups stand along the path, and how far a group notices the player.
		const float GroupSpacing = 6f;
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
			InGameData quest = GameMgr.game_data;
			if (quest == null)
				return;

			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraMan>();

			Ground();
			PlayerHUD hud = Hud(quest.QuestType);
			var spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
			spawner.start_animation = new string[0];

			var answer = GameMgr.response as Res_CreateQuest;
			if (answer != null)
			{
				int group = 0;
				foreach (SpawnMonsterData monster in answer.monster_data)
					Group(++group, monster.uid, monster.spawner_type);
			}

			var manager = new GameObject("GameMgr");
			GameMgr gm = (GameMgr)manager.AddComponent(Manager(quest.QuestType));
			gm.playerSpawner = spawner;
			gm.cutScenes = new WellFired.USSequencer[0];
			gm.playerMaterial = new GameMgr.SkinMaterial();
			gm.monsterMaterial = new GameMgr.SkinMaterial();
		}

		// The mode's manager for the quest's type.
		static Type Manager(QuestType type)
		{
			switch (type)
			{
			case QuestType.Tutorial_Beginning:
				return typeof(PrologueMgr);
			case QuestType.Tutorial_Action:
				return typeof(EndingMgr);
			case QuestType.Quest:
				return typeof(StoryQuestMgr);
			default:
				return typeof(NormalQuestMgr);
			}
		}

		// The level's floor, on the "ground" layer the game's ground contact looks for.
		static void Ground()
		{
			var ground = new GameObject("Ground");
			ground.layer = LayerMask.NameToLayer("ground");
			ground.tag = "Navigation";
			var box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(200f, 1f, 200f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
		}

		// A key group: a mother whose trigger the player walks into, and its monster spawner, which it tells to attack.
		static void Group(int number, string uid, SpawnerType type)
		{
			var go = new GameObject("Group" + number);
			go.transform.position = new Vector3(0f, 0f, GroupSpacing * (number - 1));
			var area = go.AddComponent<SphereCollider>();
			area.isTrigger = true;
			area.radius = DetectRadius;

			var child = new GameObject("Spawner" + number);
			child.transform.SetParent(go.transform, false);
			child.transform.localPosition = new Vector3(0f, 0f, 2f);
			Spawner spawner = child.AddComponent<MonsterSpawner>();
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
		}

		// The HUD: its panels, and the virtual pad a person plays with (move, attack, guard, evade, potion), each
		// control's script bound to the pad's binding.
		static PlayerHUD Hud(QuestType type)
		{
			var root = new GameObject("HUD");
			root.SetActive(false);
			PlayerHUD hud = type == QuestType.Tutorial_Beginning ? root.AddComponent<PrologueHUD>() : root.AddComponent<QuestHUD>();
			hud.hud = Panel(root, "hud").gameObject;
			hud.mobile = Panel(root, "mobile").gameObject;
			var binding = hud.mobile.AddComponent<VirtualPadBinding>();
			Pad<VirtualAttack>(hud.mobile, "Attack1", binding).command = Command.Attack1;
			Pad<VirtualAttack>(hud.mobile, "Attack2", binding).command = Command.Attack2;
			Pad<VirtualAttack>(hud.mobile, "Evade", binding).command = Command.Evade;
			Pad<VirtualGuard>(hud.mobile, "Guard", binding);
			Pad<VirtualItem>(hud.mobile, "Portion", binding);

			// the damage number's slide
			hud.damage = Child<dfLabel>(hud.hud, "damage");
			hud.tween = hud.damage.gameObject.AddComponent<dfTweenGroup>();
			hud.tween.Tweens.Add(hud.damage.gameObject.AddComponent<dfTweenVector3>());

			hud.menu = Panel(root, "menu");
			hud.menu.IsVisible = false;
			Child<dfLabel>(hud.menu.gameObject, "Title");
			Child<dfLabel>(hud.menu.gameObject, "Label");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Resume"), "Click", hud, "CloseMenu");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Retry"), "Click", hud, "RetryGame");
			Prefabs.Bind(Child<dfButton>(hud.menu.gameObject, "Exit"), "Click", hud, "ExitGame");
			Prefabs.Bind(Child<dfButton>(hud.hud, "Pause"), "Click", hud, "OpenMenu");
			root.SetActive(true);
			return hud;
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
			else if (path.StartsWith("Monster/") && path.IndexOf('/', "Monster/".Length) < 0)
				MonsterBody(template);
		}

		// The player's body for a weapon type: its controller and parts, the animation of that weapon, and the weapon's
		// dummy a step ahead, whose reach the weapon's actions hit.
		static void PlayerBody(GameObject template, string weaponType)
		{
			template.tag = "Player";
			template.layer = LayerMask.NameToLayer("player");
			Body(template, PlayerAnimation(weaponType));
			template.AddComponent<Stamina>();
			template.AddComponent<PlayerController>();
			Reach(template, "Weapon_R", 1.2f);
		}

		static Type PlayerAnimation(string weaponType)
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

		// A monster: its controller on a navigation agent, its animation, and its hand's reach.
		static void MonsterBody(GameObject template)
		{
			template.tag = "Monster";
			Body(template, typeof(GuardMonsterAnimation));
			template.AddComponent<NavMeshAgent>();
			template.AddComponent<MonsterController>();
			Reach(template, "Hand_R", 1f);
		}

		// A character's collider and numbers (HP, Status with its abnormal states), and its animated model.
		static void Body(GameObject template, Type animation)
		{
			var capsule = template.AddComponent<CharacterController>();
			capsule.height = 2f;
			capsule.radius = 0.5f;
			template.AddComponent<HP>();
			Status status = template.AddComponent<Status>();
			AbnormalType[] types = { AbnormalType.Stun, AbnormalType.Weak, AbnormalType.Poison, AbnormalType.Explosion };
			for (int i = 0; i < types.Length && i < status.abnormalStatus.Length; i++)
				status.abnormalStatus[i] = new Status.AbnormalStatus() { Type = types[i], maxValue = 1000f };
			var model = new GameObject("Model");
			model.transform.SetParent(template.transform, false);
			model.AddComponent<Animator>();
			model.AddComponent(animation);
		}

		static void Reach(GameObject template, string name, float radius)
		{
			var dummy = new GameObject(name);
			dummy.transform.SetParent(template.transform, false);
			dummy.transform.localPosition = new Vector3(0f, 1f, radius);
			dummy.AddComponent<SphereCollider>().radius = radius;
			dummy.AddComponent<Dummy>();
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

		static dfPanel Panel(GameObject parent, string name)
		{
			return Child<dfPanel>(parent, name);
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}
	}
}
