using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Ire.Host
{
	/// <summary>
	/// What the scenes hold for the arena: in the camp, the arena server list (one row per arena server the
	/// game knows) and the arena section (the HUD states connecting, lobby, create room and room, with the
	/// connector that receives the network's callbacks), as the scene wires them; the match levels; and the
	/// arena servers' addresses, a setting like the game server's.
	/// </summary>
	public static class Arena
	{
		/// <summary>
		/// The arena servers (comma-separated addresses or region codes) that follow the game server in
		/// WebController.SetServer: --arena-servers LIST or IRE_ARENA_SERVERS; by default this machine.
		/// </summary>
		public static string Servers
		{
			get
			{
				string[] args = Environment.GetCommandLineArgs();
				int i = Array.IndexOf(args, "--arena-servers");
				if (i >= 0 && i + 1 < args.Length)
					return args[i + 1];
				return Environment.GetEnvironmentVariable("IRE_ARENA_SERVERS") ?? "http://127.0.0.1";
			}
		}

		// Seconds the room's invite button waits between two invitations, and the start countdown.
		const float InviteDelay = 30f;
		const float ReadyCount = 5f;

		// The match levels the room loads by their quest's index: friendship (1 against 1) and deathmatch ones.
		static readonly string[] FriendshipLevels = { "250000", "250001" };
		static readonly string[] DeathmatchLevels = { "250003", "250004" };

		/// <summary>Whether the scene is a match level, which holds the arena's objects alone (not a quest's level).</summary>
		public static bool MatchLevel(string scene)
		{
			return FriendshipLevels.Contains(scene) || DeathmatchLevels.Contains(scene);
		}

		public static void Build(string scene)
		{
			if (scene == "Init")
			{
				// the levels are scenes of the build
				Engine.SceneNames = Engine.SceneNames.Concat(FriendshipLevels).Concat(DeathmatchLevels).ToArray();
			}
			else if (scene == "Camp")
			{
				CampMgr camp = CampMgr.Instance;
				ServerList(camp.arenaServerList);
				Section(camp.arena);
			}
			else if (FriendshipLevels.Contains(scene))
				Match<FriendShipMatchMgr, PvPHUD>(1, Points);
			else if (DeathmatchLevels.Contains(scene))
				Match<DeathMatchMgr, DeathmatchHUD>(3, States);
		}

		// A match level: the camera (a plain one), the floor, the mode's HUD with its chat, the round's title, the damage number
		// and the achievement panels, the mode's own HUD parts, the teams' spawners and the mode's match manager (whose own
		// placeholder is the local player's spawner).
		static void Match<TMgr, THud>(int seats, Action<THud> parts) where TMgr : NetMatchMgr where THud : PlayerHUD
		{
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			Level.Ground();
			new GameObject("ChatUI").AddComponent<ChatUI>();	// the chat the HUD holds
			THud hud = new GameObject("PlayerHUD").AddComponent<THud>();
			Prefabs.Child<dfLabel>(hud.titlePanel.gameObject, "Title");	// the round's title
			// the damage number's slide, and the achievement panels' texts
			hud.damage = Prefabs.Child<dfLabel>(hud.hud, "damage");
			hud.tween = hud.damage.gameObject.AddComponent<dfTweenGroup>();
			hud.tween.Tweens.Add(hud.damage.gameObject.AddComponent<dfTweenVector3>());
			foreach (dfPanel panel in new[] { hud.achievementPanel, hud.dailyAchievementPanel, hud.subAchievementPanel })
				Prefabs.Child<dfLabel>(panel.gameObject, "Label");
			parts(hud);
			var blue = new NetPlayerSpawner[seats];
			var red = new NetPlayerSpawner[seats];
			for (int i = 0; i < seats; i++)
			{
				blue[i] = new GameObject("BlueSpawner" + (i + 1)).AddComponent<NetPlayerSpawner>();
				red[i] = new GameObject("RedSpawner" + (i + 1)).AddComponent<NetPlayerSpawner>();
			}
			var manager = new GameObject("GameMgr").AddComponent<TMgr>();
			manager.blueTeamSpawners = blue;
			manager.redTeamSpawners = red;
		}

		// The friendship HUD's round points: two a side.
		static void Points(PvPHUD hud)
		{
			hud.myPoint = new[] { Prefabs.Child<dfSprite>(hud.hud, "myPoint1"), Prefabs.Child<dfSprite>(hud.hud, "myPoint2") };
			hud.enemyPoint = new[] { Prefabs.Child<dfSprite>(hud.hud, "enemyPoint1"), Prefabs.Child<dfSprite>(hud.hud, "enemyPoint2") };
		}

		// The deathmatch HUD's player states, three blue then three red: each the player's helmet icon and the dead mark.
		static void States(DeathmatchHUD hud)
		{
			hud.timer.gameObject.AddComponent<dfTweenVector3>();	// the last seconds' pulse
			hud.states = new dfSprite[6];
			for (int i = 0; i < hud.states.Length; i++)
			{
				hud.states[i] = Prefabs.Child<dfSprite>(hud.hud, "state" + (i + 1));
				Prefabs.Child<dfSprite>(hud.states[i], "icon");
				Prefabs.Child<dfSprite>(hud.states[i], "dead");
			}
		}

		/// <summary>
		/// The match's popups: the friendship round's end, whose title tween's end starts its count to the next round, and the
		/// deathmatch end with its parts.
		/// </summary>
		public static void Prefab(string path, GameObject template)
		{
			PvPRoundEnd roundEnd = template.GetComponent<PvPRoundEnd>();
			if (path == "UI/PVPROUNDENDPopup")
				Prefabs.Bind(roundEnd.clearTween, "TweenCompleted", roundEnd, "StartTime");
			else if (path == "UI/DEATHMATCHENDPopup")
				EndParts(template.GetComponent<DeathmatchEnd>());
		}

		// The deathmatch end popup: its tweens' ends that go on to the score and the best players; the best players' (most
		// points, most assists, fewest deaths) names and numbers, and the list of all players: its title row, then three rows of
		// the player's team and three of the other one.
		static void EndParts(DeathmatchEnd popup)
		{
			Prefabs.Bind(popup.clearTween, "TweenCompleted", popup, "EndClearTween");
			Prefabs.Bind(popup.scoreTween, "TweenCompleted", popup, "EndScoreTween");
			foreach (dfPanel best in new[] { popup.mvp, popup.bp1, popup.bp2 })
			{
				Prefabs.Child<dfLabel>(best, "Name");
				Prefabs.Child<dfLabel>(best, "Point");
			}
			var list = Prefabs.Child<dfPanel>(popup.allPlay, "list");
			Prefabs.Child<dfPanel>(list, "title");
			for (int i = 1; i <= 6; i++)
			{
				var row = Prefabs.Child<dfPanel>(list, "row" + i);
				foreach (string column in new[] { "Nickname", "Kill", "Death", "Assist", "Point" })
					Prefabs.Child<dfLabel>(row, column);
			}
		}

		// The list panel's script, and its row prefab: name, ping and the button that goes to the arena.
		static void ServerList(dfPanel list)
		{
			var control = list.gameObject.AddComponent<ArenaServerListControll>();
			var row = Resources.Load("UI/Camp/ArenaServer") as GameObject;
			if (row.GetComponent<ArenaServerState>() == null)
			{
				var panel = row.AddComponent<dfPanel>();
				var state = row.AddComponent<ArenaServerState>();
				UnityEngine.Object.DestroyImmediate(state.panel.gameObject);
				state.panel = panel;
				state.buttonSelect.name = "select";
				state.buttonSelect.Text = "Select";
				Prefabs.Bind(state.buttonSelect, "Click", state, "GotoArena");
			}
			control.goArenaServerPanel = row;
		}

		// The arena section: the HUD states under its root, all reaching the one connector.
		static void Section(Section arena)
		{
			var connector = Prefabs.Child<ArenaConnector>(arena.root, "ArenaConnector");
			var hud = Prefabs.Child<HudMng>(arena.root, "HudMng");

			var connecting = State<HUDState_ArenaConnecting>(hud, connector);
			connecting.labelConnect.Text = "Connecting";

			var lobby = State<HUDState_ArenaLobby>(hud, connector);
			Text(lobby.m_btFriendship, "Friendship");
			Text(lobby.m_btDeathMatch, "Deathmatch");
			Text(lobby.m_btRank, "Rank");
			Text(lobby.m_btCreate, "Create");

			var create = State<HUDState_PopupCreateRoom>(hud, connector);
			Text(create.m_btOK, "OK");
			Text(create.m_btCancel, "Cancel");

			Room(State<HUDState_ArenaRoom>(hud, connector));
		}

		// A HUD state on its own object: its controls under its panel (hidden until the state shows it),
		// named as the person sees them (the field's name without "m_"), its connector the section's one.
		static T State<T>(HudMng hud, ArenaConnector connector) where T : HUDState
		{
			T state = Prefabs.Child<T>(hud.gameObject, typeof(T).Name);
			FieldInfo field = typeof(T).GetField("m_netConnector");
			UnityEngine.Object.DestroyImmediate(((Component)field.GetValue(state)).gameObject);
			field.SetValue(state, connector);
			Under(state, state.m_panel);
			state.m_panel.IsVisible = false;
			hud.m_listHudStates.Add(state);
			return state;
		}

		// The room: seats of both teams, the heads' panels, the ready/start and invite buttons, the kick dialog and the room chat.
		static void Room(HUDState_ArenaRoom room)
		{
			GameObject panel = room.m_panel.gameObject;
			room.m_timeInviteDelay = InviteDelay;
			room.m_timeReadyCount = ReadyCount;
			room.m_sndCountor = new[] { "Count", "CountEnd" };
			room.m_btReady = Button(panel, "btReady");
			room.m_btInvite = Button(panel, "btInvite");
			room.m_btInvite.button.Text = "Invite";
			room.m_btCompulsoryLeaving = Button(room.m_panelCompulsoryLeaving.gameObject, "btCompulsoryLeaving");
			room.m_btCompulsoryLeaving.button.Text = "Kick";
			room.m_btCompulsoryCancel = Button(room.m_panelCompulsoryLeaving.gameObject, "btCompulsoryCancel");
			room.m_btCompulsoryCancel.button.Text = "Cancel";
			room.m_panelCompulsoryLeaving.IsVisible = false;
			room.m_labelReadyCount.IsVisible = false;
			for (int i = 0; i < 3; i++)
			{
				room.m_listBlueSlots.Add(Slot(panel, "blue" + (i + 1)));
				room.m_listRedSlots.Add(Slot(panel, "red" + (i + 1)));
				room.m_listBlueHead.Add(Head(room.m_panelBlueHead.gameObject, "blueHead" + (i + 1)));
				room.m_listRedHead.Add(Head(room.m_panelRedHead.gameObject, "redHead" + (i + 1)));
			}
			Chat(room.m_chatViewer);
		}

		// A seat: its empty panel with the move button, its filled panel with the player's guild, level and name, marks and ping,
		// and the kick and information buttons.
		static ArenaPlayerSlot Slot(GameObject parent, string name)
		{
			var slot = Prefabs.Child<dfPanel>(parent, name).gameObject.AddComponent<ArenaPlayerSlot>();
			Into(slot.panelEmpty, slot.buttonMove);
			Text(slot.buttonMove, "Move");
			Into(slot.panelFilled, slot.spriteGuildFlag, slot.labelGuildName, slot.labelLevelAndName, slot.spriteCreator,
				slot.spriteReady, slot.labelPing, slot.sprPing);
			slot.buttonCompulsoryLeaving = Button(slot.panelFilled.gameObject, "kick");
			slot.buttonCompulsoryLeaving.button.Text = "Kick";
			slot.buttonInfo = Button(slot.panelFilled.gameObject, "info");
			slot.buttonInfo.button.Text = "Info";
			slot.panelEmpty.IsVisible = false;
			slot.panelFilled.IsVisible = false;
			return slot;
		}

		// A head sprite of the optimized room view, with the name label under it.
		static dfSprite Head(GameObject parent, string name)
		{
			var head = Prefabs.Child<dfSprite>(parent, name);
			Prefabs.Child<dfLabel>(head.gameObject, "name");
			head.IsVisible = false;
			return head;
		}

		// The room chat: its panel (the list of lines) opened by the chat button; the text box with its send key (the keyboard's
		// Enter) and the preview label below it.
		static void Chat(ArenaRoomChatViewer chat)
		{
			Into(chat.panelChat, chat.scrollListChat);
			chat.panelChat.IsVisible = false;
			chat.labelPreviewChat.IsVisible = false;
			Prefabs.Bind(Prefabs.Child<dfButton>(chat.gameObject, "chat"), "Click", chat, "ToggleChatting");
			var send = Prefabs.Child<dfButton>(chat.gameObject, "send");
			send.Text = "Send";
			Prefabs.Bind(send, "Click", chat.textboxChat, "OnSubmit");
		}

		// A button with its data binding, as HUDState.StHUDButton holds them.
		static HUDState.StHUDButton Button(GameObject parent, string name)
		{
			var button = Prefabs.Child<dfButton>(parent, name);
			return new HUDState.StHUDButton { button = button, bind = button.gameObject.AddComponent<ButtonDataBinding>() };
		}

		static void Text(ButtonDataBinding binding, string text)
		{
			binding.GetComponent<dfButton>().Text = text;
		}

		// Moves the component's other placeholders under the panel, named without "m_".
		static void Under(Component owner, dfControl panel)
		{
			foreach (Transform child in owner.transform.Cast<Transform>().ToArray())
			{
				if (child.name.StartsWith("m_"))
					child.name = child.name.Substring(2);
				if (child != panel.transform)
					child.SetParent(panel.transform, false);
			}
		}

		static void Into(dfControl panel, params Component[] controls)
		{
			foreach (Component control in controls)
				control.transform.SetParent(panel.transform, false);
		}
	}
}
