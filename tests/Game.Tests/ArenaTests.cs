using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ire;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The arena from a new character in the camp: the arena servers are this machine's loopback Photon stand-in.
	[Collection("Engine")]
	public class ArenaTests : CampJob
	{
		// Standard error once a match starts: nothing the game's scripts raise or log lands there.
		readonly TextWriter stderr = Console.Error;
		readonly StringWriter errors = new StringWriter();

		public override void Dispose()
		{
			Console.SetError(stderr);
			Environment.SetEnvironmentVariable("IRE_ARENA_SERVERS", null);
			base.Dispose();
		}

		// The server list's row, then the lobby it connects to.
		void Lobby()
		{
			Do("click close");	// the day's attendance board
			Do("click close");	// the day's Lete gift board
			Do("call CampMgr.ViewArenaServerList");
			Do("click select");
			Do("wait 1");
		}

		[Fact]
		public void TheServerListShowsTheArenaServerAndItsPingAndItsRowOpensTheArena()
		{
			Do("click close");
			Do("click close");
			Do("call CampMgr.ViewArenaServerList");
			var texts = Commands.VisibleTexts();
			Assert.Contains("labelName: Arena", texts);
			Assert.Contains(texts, t => t.StartsWith("labelPing: Ping : ") && t.EndsWith("ms"));

			Do("click select");
			Assert.Equal("http://127.0.0.1", ArenaNetworkMgr.Instance.GetServerUrl());
			Assert.Contains("btFriendship: Friendship [tap]", Commands.VisibleTexts());
		}

		[Fact]
		public void TheLobbyShowsTheAccountsArenaCoinsAndAFailedConnectionItsError()
		{
			Lobby();
			Assert.True(PhotonNetwork.insideLobby);
			Assert.Contains("labelArenaCoins: 100 / 100", Commands.VisibleTexts());
			Assert.Contains(Commands.VisibleTexts(), t => t.StartsWith("labelArenaCoinsTime: Coins renew in "));

			// an arena server on another machine can't be reached from here
			Environment.SetEnvironmentVariable("IRE_ARENA_SERVERS", "http://192.0.2.1");
			Scenes.Start(url, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			Do("wait 3");
			Do("call CampMgr.ViewArenaServerList");
			Do("click select");
			var texts = Commands.VisibleTexts();
			Assert.Contains("labelStatus: CODE : 1023", texts);
			Assert.Contains("labelDescription: The arena can't be played now. Try again later.", texts);
		}

		[Fact]
		public void QuickMatchFindsNoRoomAndCreatesOneWithThePlayerSeated()
		{
			Lobby();
			Do("click btFriendship");
			var texts = Commands.VisibleTexts();
			Assert.Contains("labelTitle: Friendship match", texts);
			Assert.Contains("labelLevelAndName: [color #FFEB04]Lv 1[/color] Hero", texts);
			Assert.Contains("btReady: Start", texts);	// alone: not tappable
			Assert.Equal(0, PhotonNetwork.room.CustomProperties["C1"]);
		}

		[Fact]
		public void APrivateDeathmatchRoomShowsItsSeatsAndLeavingReturnsToTheLobby()
		{
			Lobby();
			Do("click btCreate");
			Do("click checkDeathmatch");
			Do("click checkPrivate");
			Do("click btOK");
			var texts = Commands.VisibleTexts();
			Assert.Contains("labelTitle: Deathmatch", texts);
			Assert.Contains("checkPrivate (dfCheckbox on) [tap]", texts);
			Assert.Equal(5, texts.Count(t => t.StartsWith("buttonMove")));
			Assert.False(PhotonNetwork.room.IsVisible);
			Assert.Equal(6, PhotonNetwork.room.MaxPlayers);

			Do("click close");
			Assert.Null(PhotonNetwork.room);
			Assert.Contains("btCreate: Create [tap]", Commands.VisibleTexts());
		}

		[Fact]
		public void AnInvitationShowsInTheChatAndItsJoinGoesForThatRoom()
		{
			Lobby();
			Do("click btFriendship");
			string room = PhotonNetwork.room.Name;
			Do("click btInvite");
			Assert.Contains("lastMessage: [Lv 1] Hero invites you to a friendship match.", Commands.VisibleTexts());
			Assert.Contains("btInvite: Invite", Commands.VisibleTexts());	// no second one for a while

			// a next start (the room closed with its one player gone) still has it in the chat; its join goes for that room
			Scenes.Start(url, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			Do("wait 3");
			Assert.Contains(Commands.VisibleTexts(), t => t.Contains("[Lv 1] Hero invites you to a friendship match."));
			Do("call ChatUI.JoinInvite");
			Do("wait 1");
			Assert.Equal(string.Empty, ArenaNetworkMgr.Instance.GetInvitedRoomName());
			// no such room: as written, the failed join makes a room of the player's own
			Assert.NotEqual(room, PhotonNetwork.room.Name);
			Assert.Contains("labelTitle: Friendship match", Commands.VisibleTexts());
		}

		[Fact]
		public void ARoomChatLineReachesThePlayerWithItsPreviewAndBlockedWordsHidden()
		{
			Lobby();
			Do("click btFriendship");
			Do("type textboxChat \"hello shit\"");
			Do("click send");
			Assert.Contains("labelPreviewChat: Hero: hello ****", Commands.VisibleTexts());
			Do("wait 3");
			Assert.DoesNotContain("labelPreviewChat: Hero: hello ****", Commands.VisibleTexts());
			Do("click chat");
			Assert.Contains(Commands.VisibleTexts(), t => t.EndsWith(": Hero: hello ****"));
		}
	
		// A quick match's room, then its countdown's end (it needs even teams: a second player, which never arrives here):
		// the match level loads with the mode's match manager.
		T Match<T>(string mode) where T : NetMatchMgr
		{
			Lobby();
			Do("click " + mode);
			Console.SetError(errors);
			var room = UnityEngine.Object.FindObjectOfType<HUDState_ArenaRoom>();
			typeof(HUDState_ArenaRoom).GetMethod("OnNextScene", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(room, new object[] { null });
			Do("wait 3");
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// What the master sends the player once all have loaded and spawned: its seat (blue 1), then the start.
		static void Start(NetMatchMgr match)
		{
			match.RPC_SpawnLocalPlayer(0, TeamType.Blue);
			match.RPC_StartQuest(PhotonNetwork.time);
		}

		[Fact]
		public void AMatchAloneWaitsForTheOtherPlayerAndLeavesAfterItsMinute()
		{
			Match<FriendShipMatchMgr>("btFriendship");
			Assert.Equal("250000", SceneManager.GetActiveScene().name);
			Assert.Contains("== popup PVPWAIT: Waiting for the other players... 60", screen.ToString());

			Do("wait 60");
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			Assert.True(PhotonNetwork.inRoom);
			Assert.Equal(string.Empty, errors.ToString());
		}
	
		[Fact]
		public void AFriendshipMatchWonInTwoRoundsEndsWithTheArenaCoinsTheServerGave()
		{
			var match = Match<FriendShipMatchMgr>("btFriendship");
			Start(match);
			Do("wait 10");
			// each round the opponent falls (its figure, not here, tells the manager of its death; then its client sends the
			// word of it): the round's result shows, and its count starts the next round
			match.OnPlayerDie(null, null);
			match.photonView.RPC("RPC_OnEndPlayerDie", PhotonTargets.All, (PhotonPlayer)null);
			Do("wait 25");
			Assert.Contains("== popup PVPROUNDEND: Hero | 1 | 0", screen.ToString());
			Assert.Equal(2, match.CurRound);
			match.OnPlayerDie(null, null);
			match.photonView.RPC("RPC_OnEndPlayerDie", PhotonTargets.All, (PhotonPlayer)null);
			Do("wait 6");
			Assert.Contains("== popup PVPEND: Victory | 10 arena coins | Hero | 2 | 0 | Round 1 | Round 2 | Victory | Victory", screen.ToString());
			Assert.Equal(string.Empty, errors.ToString());
		}

		[Fact]
		public void AnOpponentsSpawnMessageGivesItsSeatTheOpponentsEquipment()
		{
			var match = Match<FriendShipMatchMgr>("btFriendship");
			Start(match);
			// what the other client sends once its figure is spawned: its view, seat, name, level, equipment and buffs
			var equipped = new List<BMNet.InventoryData> { new BMNet.InventoryData { item_index = 10001 }, new BMNet.InventoryData { item_index = 20003 } };
			match.RPC_SpawnNetPlayer(PhotonNetwork.player.ID * 1000 + 2, 0, TeamType.Red, "Rival", 7, Util.ObjectToByteArray(equipped),
				Util.ObjectToByteArray(new List<BMNet.CharacterBuff>()), 0, "");
			Assert.Equal(20003, match.redTeamSpawners[0].GetHelmet());
		}

		[Fact]
		public void ADeathmatchWonOnPointsEndsWithTheArenaCoinsTheServerGave()
		{
			var match = Match<DeathMatchMgr>("btDeathMatch");
			Start(match);
			Do("wait 10");
			// the opponent's client tells of the player's first kill (2 points); the match's five minutes end
			match.photonView.RPC("RPC_SendMatchEvent", PhotonTargets.AllViaServer, PhotonNetwork.player, MatchEvent.FirstKill);
			Do("wait 300");
			Assert.Contains("== popup DEATHMATCHEND: Hero | 0 | 0 | 0 | 2 | Victory | 10 arena coins | 2 | 0", screen.ToString());
			Assert.Equal(string.Empty, errors.ToString());
		}
	
		[Fact]
		public void MatchesGiveArenaCoinsUpToTheDaysLimit()
		{
			object answer = null;
			for (int i = 0; i < 6; i++)
			{
				answer = null;
				WebController.Instance.RequestArenaEnd(true, BMNet.MatchType.Arena_Death_Large, new List<Achievement>(), res => answer = res);
				Do("wait 1");
			}
			// five wins of 20 coins reach the day's 100: the sixth gives none
			Assert.Equal(0, ((BMNet.Res_ArenaEnd)answer).get_item.get_item_count);
			Assert.Equal(100, ((BMNet.Res_ArenaEnd)answer).get_item.item_count);
			Lobby();
			Assert.Contains("labelArenaCoins: 0 / 100", Commands.VisibleTexts());
		}
	}
}
