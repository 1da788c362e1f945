using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using BMNet;
using BehaviorDesigner.Runtime.Tasks;

namespace Ire.Host
{
	/// <summary>
	/// What the game modes' screens and levels hold beyond the normal quest's: the camp's mode screens' buttons and slots;
	/// a level's manager and HUD, chosen by the create answer the camp received (GameMgr.response), and the monsters and
	/// bosses of that answer its key groups stand for (their UID and the spawner that spawns them); the result popups' parts.
	/// </summary>
	public static class Modes
	{
		/// <summary>The camp's mode screens: the dungeon guide's buttons that open the dungeon for gem or a key, each with
		/// its price label, and its rewards' labels; the other guides' rewards and time limit; the world boss screen's start
		/// button; the despair screen's floor slot.</summary>
		public static void Build(string scene)
		{
			// After the despair screen is built, the Camp check below returns, because the scene
			// name differs.
			if (scene == "DespairUI")
			{
				DespairUIMgr despair = UnityEngine.Object.FindObjectOfType<DespairUIMgr>();
				DespairFloor(despair);
				DespairRanking(despair);
			}
			if (scene != "Camp")
				return;
			CampMgr camp = UnityEngine.Object.FindObjectOfType<CampMgr>();
			DungeonGuide guide = camp.dungeon.dungeonGuide;
			Prefabs.Child<dfLabel>(guide.gemButton.gameObject, "price");
			Prefabs.Child<dfLabel>(guide.itemButton.gameObject, "price");
			// The price labels exist before the Click bindings that use them.
			Prefabs.Bind(guide.gemButton, "Click", guide, "CreateDungeonByGem");
			Prefabs.Bind(guide.itemButton, "Click", guide, "CreateDungeonByItem");
			Prefabs.Child<dfLabel>(guide.dungeonInfo.gameObject, "Exp");
			Prefabs.Child<dfLabel>(guide.dungeonInfo.gameObject, "Gold");
			// the altar's, the crack's and the world boss's guides: what a win pays and the time limit
			foreach (dfPanel info in new[] { camp.altar.guide.questInfo, camp.crack.questInfo, camp.worldBoss.questInfo })
				foreach (string part in new[] { "Exp", "Gold", "LimitTime" })
					Prefabs.Child<dfLabel>(info, part);
			Prefabs.Bind(camp.worldBoss.start, "Click", camp.worldBoss, "CreateWorldboss");
			Prefabs.Bind(Prefabs.Child<dfButton>(camp.worldBoss.panel, "levelDown"), "Click", camp.worldBoss, "LevelDown");
			Crack(camp.crack);
			foreach (dfPanel corrupt in new[] { camp.salvation.corrupt1, camp.salvation.corrupt2, camp.salvation.corrupt3 })
				Corrupt(corrupt.gameObject);
			Prefabs.Bind(Prefabs.Child<dfButton>(camp.salvation.panel, "rank"), "Click", camp.salvation, "ViewRank");
			BloodMemory(camp.bloodMemory);
		}

		// The blood memory screen: the season's boss, its start button, the buttons to the season's ranking and rewards; the
		// ranking's and the rewards' panels (hidden), each reward with its icon and name.
		static void BloodMemory(BloodMemory memory)
		{
			Parent(memory.panel, memory.title, memory.bossStory, memory.boss, memory.time, memory.price, memory.bossProfile, memory.player,
				memory.playerProfile, memory.start, memory.ranks);
			Parent(memory.rankPanel, memory.rankList, memory.rankTitle, memory.nextSeason, memory.rankRefresh);
			Parent(memory.reward, memory.rewardTitle, memory.winnerReward, memory.clearReward, memory.rank1Reward, memory.rank2Reward, memory.rank3Reward);
			// Both panels stay hidden until the ranking or rewards button opens them.
			memory.rankPanel.IsVisible = memory.reward.IsVisible = false;
			Prefabs.Bind(memory.start, "Click", memory, "CreateBloodMemory");
			Prefabs.Bind(Prefabs.Child<dfButton>(memory.panel, "rank"), "Click", memory, "ViewRankList");
			Prefabs.Bind(Prefabs.Child<dfButton>(memory.panel, "rewards"), "Click", memory, "OpenReward");
			foreach (dfPanel reward in new[] { memory.winnerReward, memory.clearReward, memory.rank1Reward, memory.rank2Reward, memory.rank3Reward })
			{
				Prefabs.Child<dfSprite>(reward, "Icon");
				Prefabs.Child<dfLabel>(reward, "ItemName");
			}
		}

		// A salvation target's slot: name, head item, win points, message, its start button with its bone price, and its
		// won and lost marks.
		static void Corrupt(GameObject slot)
		{
			Prefabs.Child<dfLabel>(slot, "Name");
			Prefabs.Child<dfSprite>(slot, "Profile");
			Prefabs.Child<dfLabel>(slot, "Reward");
			Prefabs.Child<dfLabel>(slot, "Message");
			dfButton start = Prefabs.Child<dfButton>(slot, "Start");
			start.gameObject.AddComponent<ButtonDataBinding>();
			Prefabs.Child<dfLabel>(start.gameObject, "price");
			Prefabs.Child<dfSprite>(slot, "Success");
			Prefabs.Child<dfSprite>(slot, "Fail");
		}

		// Puts the controls in that panel (they show with it).
		static void Parent(dfControl panel, params dfControl[] controls)
		{
			foreach (dfControl control in controls)
				control.transform.SetParent(panel.transform, false);
		}

		// The time crack screen: a tab per difficulty listing its cracks, and the friends to summon with the start button.
		static void Crack(CrackSection crack)
		{
			// The strip goes before its controller, and both go immediately, so the tabs built
			// next never sit beside the old ones in the same frame.
			UnityEngine.Object.DestroyImmediate(crack.controller.strip.gameObject);
			UnityEngine.Object.DestroyImmediate(crack.controller.gameObject);
			crack.controller = BarracksScene.Tabs(crack.panel, "difficulty", 2, (page, i) =>
			{
				// Difficulty is 1-based: tab 0 is Normal (1) and tab 1 is Hard (2).
				page.gameObject.AddComponent<CrackTabControl>().difficulty = i + 1;
				return i == 0 ? "Normal" : "Hard";
			});
			// the placeholders the new strip and its controller got for the fields set just after them would be tabs too
			foreach (Transform stray in crack.controller.strip.transform.Cast<Transform>().Where(t => t.name == "TabPages" || t.name == "strip").ToArray())
				UnityEngine.Object.DestroyImmediate(stray.gameObject);
			foreach (dfControl control in new dfControl[] { crack.friends_list, crack.summon_count })
				control.transform.SetParent(crack.friends.transform, false);
			// the crack's guide: its boss, quest, drops and preset, and its button that opens, joins or summons friends
			foreach (dfControl control in new dfControl[] { crack.crackJoin, crack.profile, crack.quest_name, crack.quest_description,
				crack.questInfo, crack.battleInfo, crack.items, crack.subQuests, crack.presetName })
				control.transform.SetParent(crack.crackInfo.transform, false);
			Prefabs.Bind(crack.crackJoin, "Click", crack, "EnterCrack");
			Prefabs.Bind(Prefabs.Child<dfButton>(crack.friends.gameObject, "Start"), "Click", crack, "CreateCrack");
		}

		// A crack slot's parts (its list's prefab): boss name and picture; its buttons, each with its binding and the
		// label of its price.
		static void CrackSlot(GameObject template, params string[] parts)
		{
			template.AddComponent<dfPanel>();
			Prefabs.Child<dfLabel>(template, "Boss");
			Prefabs.Child<dfTextureSprite>(template, "Profile");
			Prefabs.Child<dfLabel>(template, "Terms");
			Prefabs.Child<dfButton>(template, "Guide").gameObject.AddComponent<ButtonDataBinding>();
			foreach (string part in parts)
			{
				// A part ending in "Button", or named "Summon" or "Start", becomes a button. Every
				// other part becomes a label. For example, ShareCrackList gets Summoner, OpenTime
				// and RemainPosition as labels, JoinButton as a button with a price, and
				// RemoveButton as a button without one.
				if (!part.EndsWith("Button") && part != "Summon" && part != "Start")
				{
					Prefabs.Child<dfLabel>(template, part);
					continue;
				}
				dfButton button = Prefabs.Child<dfButton>(template, part);
				button.gameObject.AddComponent<ButtonDataBinding>();
				// RemoveButton and Start carry no price label.
				if (part != "RemoveButton" && part != "Start")
					Prefabs.Child<dfLabel>(button.gameObject, "price");
			}
		}

		// Each mode's create answer, and the manager and HUD of its level.
		static readonly Dictionary<Type, Type[]> kinds = new Dictionary<Type, Type[]>
		{
			{ typeof(Res_CreateQuest), new[] { typeof(NormalQuestMgr), typeof(QuestHUD) } },
			{ typeof(Res_CreateDungeon), new[] { typeof(DungeonMgr), typeof(DungeonHUD) } },
			{ typeof(Res_CreateCrack), new[] { typeof(TimeCrackMgr), typeof(CrackHUD) } },
			{ typeof(Res_CreateWorldboss), new[] { typeof(WorldBossMgr), typeof(WorldBossHUD) } },
			{ typeof(Res_CreateDespair), new[] { typeof(DespairMgr), typeof(DespairHUD) } },
			{ typeof(Res_PlunderCreate), new[] { typeof(PlunderMgr), typeof(PlunderHUD) } },
			{ typeof(Res_GuildRaidBossCreate), new[] { typeof(GuildRaidMgr), typeof(GuildRaidHUD) } },
			{ typeof(Res_CreateSalvation), new[] { typeof(SalvationMgr), typeof(SalvationHUD) } },
			{ typeof(Res_CreateBloodmemory), new[] { typeof(BloodMemoryMgr), typeof(BloodMemoryHUD) } },
		};

		// A floor of the despair list: its step and name, its cleared and locked marks, and its guide and start buttons.
		static void DespairFloor(DespairUIMgr despair)
		{
			// the slot the list copies, kept under a hidden holder as a prefab is kept out of the scene
			var prefabs = new GameObject("DespairPrefabs");
			// The holder is inactive before the floor is added under it, so the template never
			// shows or runs in the scene.
			prefabs.SetActive(false);
			var floor = new GameObject("DespairFloor");
			floor.transform.SetParent(prefabs.transform, false);
			floor.AddComponent<dfPanel>();
			Prefabs.Child<dfLabel>(floor, "Step");
			Prefabs.Child<dfLabel>(floor, "Name");
			Prefabs.Child<dfSprite>(floor, "Clear");
			Prefabs.Child<dfSprite>(floor, "Lock");
			Prefabs.Child<dfButton>(floor, "Guide").gameObject.AddComponent<ButtonDataBinding>();
			Prefabs.Child<dfButton>(floor, "Start").gameObject.AddComponent<ButtonDataBinding>();
			despair.resDespairList = floor;
		}

		// The despair screen's ranking (its rows, a tab per league, the buttons to it and back) and its reset of the tries: the
		// button that asks, the asking panel (hidden) and its button that pays.
		static void DespairRanking(DespairUIMgr despair)
		{
			dfTabstrip leagues = Prefabs.Child<dfTabstrip>(despair.panelDespairRank, "leagues");
			// The enum's first name is skipped. Each remaining name is both the tab child's name
			// and its text.
			despair.arBindLeagueTab = Enum.GetNames(typeof(SalvationLeagueType)).Skip(1).Select(league =>
			{
				dfButton tab = Prefabs.Child<dfButton>(leagues, league);
				tab.Text = league;
				return tab.gameObject.AddComponent<ButtonDataBinding>();
			}).ToArray();
			var rank = new GameObject("DespairRank");
			// The rank row sits beside the floor template, so DespairFloor must run first, as
			// Build calls it.
			rank.transform.SetParent(despair.resDespairList.transform.parent, false);
			BarracksScene.Row<dfPanel>(rank, false, "Rank:L", "RankIcon:S", "Name:L", "Record:L", "Point:L", "Info:BB");
			despair.resRankList = rank;
			Parent(despair.panelDespairRank, despair.scrollRankList);
			Prefabs.Bind(Prefabs.Child<dfButton>(despair.panelDespairLists, "rank"), "Click", despair, "ShowRank");
			Prefabs.Bind(Prefabs.Child<dfButton>(despair.panelDespairRank, "back"), "Click", despair, "OnClickRankBack");
			Parent(despair.panelDespairLists, despair.btInitialize);
			Prefabs.Bind(despair.btInitialize, "Click", despair, "OnClickOpenPopupInit");
			Parent(despair.panelInitialize, despair.btPopupInit);
			Prefabs.Bind(despair.btPopupInit, "Click", despair, "OnClickInitialize");
			despair.panelInitialize.IsVisible = false;
		}

		/// <summary>The levels of the modes not played as a quest: the guild raids' (SystemData_GuildRaid of the default
		/// bundle), by raid index.</summary>
		public static IEnumerable<string> Names(string dataFolder)
		{
			// A null folder means "data". A missing file or a missing table gives an empty list.
			string path = System.IO.Path.Combine(dataFolder ?? "data", "defaultdata.telrenix.json");
			if (!System.IO.File.Exists(path))
				return new string[0];
			var rows = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(path))["SystemData_GuildRaid"]?["data"] as System.Text.Json.Nodes.JsonArray;
			// RaidIndex values are read as int and returned as strings, with repeats dropped, in
			// order of first appearance.
			return rows == null ? new string[0] : rows.Select(row => ((int)row["RaidIndex"]).ToString()).Distinct().ToArray();
		}

		/// <summary>The manager of the mode whose create answer that is.</summary>
		public static Type Manager(object answer)
		{
			return Kind(answer)[0];
		}

		/// <summary>The HUD of the mode whose create answer that is.</summary>
		public static Type Hud(object answer)
		{
			return Kind(answer)[1];
		}

		static Type[] Kind(object answer)
		{
			Type[] kind;
			// A null or unmapped answer falls back to the normal quest's manager and HUD.
			return answer != null && kinds.TryGetValue(answer.GetType(), out kind) ? kind : kinds[typeof(Res_CreateQuest)];
		}

		/// <summary>The monsters, bosses and friends' tombstones of the create answer in the stage being played: UID and spawner.</summary>
		public static List<KeyValuePair<string, Type>> Monsters(object answer)
		{
			var monsters = new List<SpawnMonsterData>();
			var bosses = new List<SpawnBossData>();
			// the friends to call from their tombstones, and the spawner that calls them
			var friends = new List<SpawnComradeData>();
			Type friend = null;
			if (answer is Res_CreateQuest)
			{
				monsters = ((Res_CreateQuest)answer).monster_data;
				// A null comrade_data keeps the empty list, so the Concat below never sees null.
				friends = ((Res_CreateQuest)answer).comrade_data ?? friends;
				friend = typeof(QuestCompanionSpawner);
			}
			else if (answer is Res_CreateDungeon)
			{
				var dungeon = (Res_CreateDungeon)answer;
				// The stage being played is counted from the end by what is still queued. With 3
				// stages and 2 queued, that is index 0. With none queued, it is index 2.
				DungeonInfoData stage = dungeon.dungeonData[dungeon.dungeonData.Count - DungeonMgr.dungeon_queue.Count - 1];
				monsters = stage.monster_data;
				bosses = stage.boss_data;
			}
			else if (answer is Res_CreateCrack)
				bosses = ((Res_CreateCrack)answer).boss_data;
			else if (answer is Res_CreateWorldboss)
				bosses = ((Res_CreateWorldboss)answer).boss_data;
			else if (answer is Res_CreateDespair)
			{
				monsters = ((Res_CreateDespair)answer).monster_data;
				friends = ((Res_CreateDespair)answer).comrade_data ?? friends;
				friend = typeof(DespairCompanionSpawner);
			}
			else if (answer is Res_GuildRaidBossCreate)
				bosses = ((Res_GuildRaidBossCreate)answer).boss_data;
			else if (answer is Res_CreateBloodmemory)
				bosses = ((Res_CreateBloodmemory)answer).boss_data;
			else if (answer is Res_PlunderCreate)
			{
				// the building's seal stone, then its defenders (copies of the other player) and the summoned friends
				var plunder = (Res_PlunderCreate)answer;
				// The plunder list is seal stone objects first, then comrades. A comrade whose
				// spawner_type is Corrupt gets CorruptSpawner.
				return plunder.object_data.Select(o => new KeyValuePair<string, Type>(o.uid, typeof(PlunderSpawner)))
					.Concat(plunder.comrade_data.Select(c => new KeyValuePair<string, Type>(c.uid,
						c.spawner_type == SpawnerType.Corrupt ? typeof(CorruptSpawner) : typeof(PlunderCompanionSpawner)))).ToList();
			}
			else if (answer is Res_CreateSalvation)	// the corrupt: a copy of the player hunted
				return new List<KeyValuePair<string, Type>> { new KeyValuePair<string, Type>(((Res_CreateSalvation)answer).corrupt_data.uid, typeof(CorruptSpawner)) };
			// Order is monsters, then bosses, then friends. The friend type stays null only where
			// the friends list is empty.
			return monsters.Select(m => new KeyValuePair<string, Type>(m.uid, typeof(MonsterSpawner)))
				.Concat(bosses.Select(b => new KeyValuePair<string, Type>(b.uid, typeof(BossSpawner))))
				.Concat(friends.Select(c => new KeyValuePair<string, Type>(c.uid, friend))).ToList();
		}

		// How far apart the tombstones stand, one after another to the right of the player (the treasure boxes stand behind).
		const float TombAside = 3.5f;

		/// <summary>A friend's tombstone: a picker the player stands by (the HUD shows the call's bone price) and whose tap
		/// calls the friend, whose copy then fights beside the player; the stone breaks.</summary>
		public static void Tomb(int number, string uid, Type spawnerType)
		{
			var go = new GameObject("Tomb" + number);
			// Tombs stand on the x axis, 3.5 apart: number 0 at the origin and number 2 at x = 7.
			go.transform.position = new Vector3(TombAside * number, 0f, 0f);
			go.AddComponent<SphereCollider>().radius = 1.5f;
			Picker picker = go.AddComponent<Picker>();
			var spawner = (Spawner)Prefabs.Child(go, "Spawner", spawnerType);
			spawner.UID = uid;
			picker.InTrigger = new[] { new ComponentBinding { component = spawner, method = "VisiblePickerBone" } };
			// The Stay and Out triggers are empty arrays rather than null.
			picker.StayTrigger = new ComponentBinding[0];
			picker.OutTrigger = new ComponentBinding[0];
			picker.HitTrigger = new[] { new ComponentBinding { component = spawner, method = "OnPicked" } };
			var stone = new GameObject("TombStone");
			stone.transform.SetParent(spawner.transform, false);
			Level.Numbers(stone);
			stone.AddComponent<PickerSpawnedController>();
		}

		/// <summary>The plunder HUD's seal stone shields, one mark each.</summary>
		public static void Hud(PlayerHUD hud)
		{
			var plunder = hud as PlunderHUD;
			if (plunder == null)
				return;
			plunder.shield = Level.Panel(hud.hud, "shield");
			// The marks are named shield1 to shield3.
			for (int i = 1; i <= 3; i++)
				Prefabs.Child<dfSprite>(plunder.shield.gameObject, "shield" + i);
		}

		/// <summary>The seal stone's resource (its monster row's): the plunder's stone its defenders shield.</summary>
		public const string SealStone = "SealStone";

		/// <summary>
		/// A plunder's groups: the seal stone's is the key one, standing beyond the defenders; each defender's group is not
		/// (the defenders fight on their own), and each defender that falls breaks one of the stone's shields; nor is a summoned
		/// friend's, whose copy fights beside the player.
		/// </summary>
		// How far beyond the defenders the stone stands (its group still sees the player from the start).
		const float StoneDistance = 4f;

		public static void Defenders(List<Mother> groups)
		{
			// The stone is the first group holding a PlunderSpawner. Without one, the groups are
			// left as they are.
			PlunderSpawner stone = groups.Select(g => g.GetComponentInChildren<PlunderSpawner>()).FirstOrDefault(s => s != null);
			if (stone == null)
				return;
			Mother stoneGroup = stone.GetComponentInParent<Mother>();
			// The stone's group is placed 4 units along z, beyond the defenders.
			stoneGroup.transform.position = new Vector3(0f, 0f, StoneDistance);
			// The stone's OnSpawn runs first. Each defender group's InAttack is appended after it
			// in group order.
			var attack = new List<ComponentBinding> { new ComponentBinding { component = stone, method = "OnSpawn" } };
			foreach (Mother group in groups.Where(g => g != stoneGroup))
			{
				group.is_key = false;
				if (group.GetComponentInChildren<PlunderCompanionSpawner>() != null)
				{
					// The friend's group is left out of the attack list and keeps no distance
					// trigger.
					group.InAttackDistance = new ComponentBinding[0];	// a summoned friend, who fights beside the player from the start
					continue;
				}
				group.DestroySpawner = new[] { new ComponentBinding { component = stone, method = "OnDieDefender" } };
				attack.Add(new ComponentBinding { component = group, method = "InAttack" });
			}
			// the stone's group, on seeing the player, shows the stone and sends the defenders' groups at the player
			stoneGroup.InAttackDistance = attack.ToArray();
		}

		/// <summary>The body of a copy of another player (a defender or a summoned friend) for a weapon type: the player's
		/// body with a comrade's controller, and its own behaviour: it looks for the nearest foe and attacks it in reach.</summary>
		public static void ComradeBody(GameObject template, string weaponType)
		{
			template.tag = "Monster";
			GameObject model = Level.Body(template, Level.PlayerAnimation(weaponType));
			template.AddComponent<Stamina>();
			template.AddComponent<NavMeshAgent>();
			template.AddComponent<Decay>();
			Level.Animate(model, template.AddComponent<ComradeController>(), "Player", weaponType);
			Level.Reach(model, "Weapon_R", 1.2f);
			var fight = new BM_Sequence();
			fight.AddChild(new BM_Patrol(), 0);
			// The comrade attacks only when the target is within 3. The sequence then waits 800 ms
			// before patrolling again.
			var inReach = new BM_If { Needs = NeedsNumeric.TARGET_DISTANCE, Compare = NeedsCompare.LESS_OR_EQUAL, value = 3f };
			inReach.AddChild(new BM_SetCommand { command = Command.Attack1 }, 0);
			fight.AddChild(inReach, 1);
			fight.AddChild(new BM_Wait { waitTimeMS = 800f }, 2);
			template.AddComponent<BM_BehaviorTree>().RootTask = fight;
		}

		/// <summary>The seal stone: its shielded controller, its numbers, and the mesh it shatters into.</summary>
		public static void SealStoneBody(GameObject template)
		{
			template.tag = "Monster";
			Level.Numbers(template);
			template.AddComponent<Decay>();
			var model = new GameObject("Model");
			model.transform.SetParent(template.transform, false);
			// An empty mesh is a placeholder for the model to fill.
			model.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			template.AddComponent<PlunderController>();
		}

		/// <summary>
		/// The modes' result popups ("UI/DUNGEONSUCCESSPopup", "UI/CRACKFAILPopup", ...), whose parts share their names: the
		/// sub quests' labels, the reward lists, the retry button (the popup's OK), and the ends of the title tween, which
		/// starts the popup, and of the rewards' tween, which shows the items; and the dungeon's and despair's revive popups.
		/// </summary>
		public static void Prefab(string path, GameObject template)
		{
			// The crack list's slots: a crack to open, a friend's shared crack, one's own open crack.
			if (path == "UI/Camp/StandbyCrackList")
				CrackSlot(template, "Summon");
			else if (path == "UI/Camp/ShareCrackList")
				CrackSlot(template, "Summoner", "OpenTime", "RemainPosition", "JoinButton", "RemoveButton");
			else if (path == "UI/Camp/InTheRiftCrackList")
				CrackSlot(template, "OpenTime", "Start");
			// The rank lists' rows: the blood memory's (its season's top and the whole ranking), the salvation league's, and the
			// blood memory HUD's rankers.
			if (path == "UI/Camp/BloodMemoryRankList" || path == "UI/Camp/BloodMemoryRankList2")
				BarracksScene.Row<dfPanel>(template, false, "Rank:L", "RankIcon:S", "Icon:S", "Name:L", "Time:L", "TryCount:L", "AchieveTime:L", "Info:BB");
			else if (path == "UI/Camp/SalvationRankList")
				BarracksScene.Row<dfPanel>(template, false, "Rank:L", "RankIcon:S", "Name:L", "Record:L", "Point:L", "Info:BB");
			else if (path == "UI/HUD/RankerList")
				BarracksScene.Row<dfPanel>(template, false, "Rank:L", "ClearTime:L", "Name:L");
			// The plunder HUD's gauges: the seal stone's (in the boss list) and a copy's.
			if (path == "UI/HUD/PlunderHP" || path == "UI/HUD/ComradeHP")
			{
				template.AddComponent<dfPanel>();
				template.AddComponent(path == "UI/HUD/PlunderHP" ? typeof(PlunderGauge) : typeof(ComradeGauge));	// its parts: its fields' blanks
			}
			// The dungeon's and despair's revive popups: their button that revives for gem.
			if (path == "UI/DUNGEONREVIVEPopup" || path == "UI/DESPAIRREVIVEPopup")
				Prefabs.Bind(Prefabs.Child<dfButton>(template, "gem_button"), "Click", template.GetComponent<Popup>(), "GemRevive");
			// Only "UI/...SUCCESSPopup" or "UI/...FAILPopup" paths go on from here, and quest
			// popups ("UI/QUEST...") do not.
			if (!path.StartsWith("UI/") || !(path.EndsWith("SUCCESSPopup") || path.EndsWith("FAILPopup")) || path.StartsWith("UI/QUEST"))
				return;
			Popup popup = template.GetComponent<Popup>();
			// the salvation's: the targets' slots as the camp's list shows them, each with its (still) tweens
			if (path.StartsWith("UI/SALVATION"))
				foreach (string slot in new[] { "corrupt1", "corrupt2", "corrupt3" })
				{
					GameObject corrupt = ((Component)Get(popup, slot)).gameObject;
					Corrupt(corrupt);
					TweenBinding tweens = corrupt.AddComponent<TweenBinding>();
					// Empty inits and starts mean the slots' tweens play nothing.
					tweens.inits = tweens.starts = new dfTweenPlayableBase[0];
				}
			// the rewards shown (then a win's level up, shown and hidden) go on to the targets, whose end lets the buttons be
			// tapped
			if (path.StartsWith("UI/SALVATION"))
			{
				Component rewards = (Component)Get(popup, "rewardTween");
				// Both bindings go on the same event in this order: LevelUp (success) or EndTween
				// (fail) first, then EndReward.
				Prefabs.Bind(rewards, "TweenCompleted", popup, path.EndsWith("SUCCESSPopup") ? "LevelUp" : "EndTween");
				Prefabs.Bind(rewards, "TweenCompleted", popup, "EndReward");
				if (Has(popup, "levelTween"))
					Prefabs.Bind((Component)Get(popup, "levelTween"), "TweenCompleted", popup, "EndReward");
				Prefabs.Bind((Component)Get(popup, "listTween"), "TweenCompleted", popup, "EndViewList");
			}
			if (Has(popup, "sub"))
			{
				dfPanel sub = Level.Panel(template, "sub");
				Set(popup, "sub", sub);
				for (int i = 1; i <= 3; i++)
					Prefabs.Child<dfLabel>(sub.gameObject, "SubQuest" + i);
			}
			foreach (string list in new[] { "items", "itemList" })
			{
				if (Has(popup, list))
					Set(popup, list, Level.Panel(template, list));
			}
			if (Has(popup, "retry"))
				Prefabs.Bind((Component)Get(popup, "retry"), "Click", popup, "OnOK");
			// the blood memory's: its title's tween ends the fail popup's start, its rewards' tween shows the button that ends
			// the success popup
			if (path.StartsWith("UI/BLOODMEMORY"))
			{
				// The binding uses rewardTween when the popup has it, otherwise clearTween.
				Prefabs.Bind((Component)Get(popup, Has(popup, "rewardTween") ? "rewardTween" : "clearTween"), "TweenCompleted", popup, "EndTween");
				if (Has(popup, "button"))
					Prefabs.Bind((Component)Get(popup, "button"), "Click", popup, "OnOK");
			}
			foreach (string tween in new[] { "clearTween", "failTween" })
			{
				// StartFade is bound only when the popup type declares it.
				if (Has(popup, tween) && popup.GetType().GetMethod("StartFade") != null)
					Prefabs.Bind((Component)Get(popup, tween), "TweenCompleted", popup, "StartFade");
			}
			// the rewards' tween goes on to their count (the plunder's IncreaseReward, whose end lets the buttons be tapped)
			foreach (string count in new[] { "StartReward", "IncreaseReward" })
			{
				// If both StartReward and IncreaseReward exist, both are bound, StartReward first.
				if (Has(popup, "rewardTween") && popup.GetType().GetMethod(count) != null)
					Prefabs.Bind((Component)Get(popup, "rewardTween"), "TweenCompleted", popup, count);
			}
		}

		/// <summary>
		/// Has, Get and Set see public instance fields only.
		/// </summary>
		static bool Has(Popup popup, string field)
		{
			return popup.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance) != null;
		}

		/// <summary>
		/// GetField returns null for a missing field, so Get and Set throw NullReferenceException.
		/// Check with Has where a field may be absent.
		/// </summary>
		static object Get(Popup popup, string field)
		{
			return popup.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance).GetValue(popup);
		}

		static void Set(Popup popup, string field, object value)
		{
			popup.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance).SetValue(popup, value);
		}
	}
}
