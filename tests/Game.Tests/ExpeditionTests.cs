using System;
using System.IO;
using System.Linq;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The camp's buildings on the world map: collect, upgrade, time shield, the temple's and the gate of eco's buffs.
	[Collection("Engine")]
	public class ExpeditionTests : CampJob
	{
		/// <summary>
		/// These are building indexes and buff types as the server's accounts keep them.
		/// </summary>
		const int Mine = 1, Refinery = 3, Temple = 4, GateOfEco = 5, TempleBuff = 225, EcoBuff = 101;

		public ExpeditionTests()
		{
			Do("click close");	// the day's attendance board
			Do("click close");	// the day's Lete gift board
			Do("call CampMgr.GoToWorld");	// the buildings' first runs start
		}

		// A second device, its own player: the plunderer.
		readonly string raiderFolder = Path.Combine(Path.GetTempPath(), "ire-job-" + Guid.NewGuid().ToString("N"));

		public override void Dispose()
		{
			// The clock is static, so it is set back to real time for the next tests.
			GameServer.Account.Clock = () => DateTime.Now;
			// The raider's folder is outside folder, so base.Dispose would not remove it.
			if (Directory.Exists(raiderFolder))
				Directory.Delete(raiderFolder, true);
			base.Dispose();
		}

		GameServer.Account Hero
		{
			get { return server.Handlers.Accounts.Single(a => a.CharacterName == "Hero"); }
		}

		GameServer.Account Raider
		{
			get { return server.Handlers.Accounts.Single(a => a.CharacterName == "Raider"); }
		}

		// Starts a device again on the camp's world map (the second one makes its player, Raider, the first time).
		void StartDevice(string dataFolder)
		{
			// This is worked out before CreateDirectory, since after that the folder always
			// exists.
			bool first = !Directory.Exists(raiderFolder) && dataFolder == raiderFolder;
			Directory.CreateDirectory(dataFolder);
			Scenes.Start(url, dataFolder);
			person.Wait(3f);
			if (first)
			{
				Do("call CreateCharacterGUI.SetName Raider");
				Do("call CreateCharacterGUI.SelectWeapon 1");
				Do("call CreateCharacterGUI.Create");
				Do("wait 3");
				Do("click close");	// the day's attendance board
				Do("click close");	// the day's Lete gift board
			}
			else
			{
				Do("call UpdateGUI.TabToContinue");
				Do("wait 3");
			}
			Do("call CampMgr.GoToWorld");
		}

		// Raider finds Hero's catacomb half way through its run and starts plundering it.
		void PlunderHerosCatacomb()
		{
			// Thirty minutes is half of the catacomb's one-hour run.
			Pass(TimeSpan.FromMinutes(30));
			StartDevice(raiderFolder);
			Do("call CampMgr.ViewPlunder");
			Do("click Search 2");
			Do("click Start");
			Do("click Plunder");
		}

		// The fight is won: the answer the game scene's plunder gets (Req_PlunderSuccess).
		void WinTheFight(GameServer.Account player)
		{
			// The answer goes straight to the server's handlers as the fight's session, with empty
			// quest and achievement lists.
			var request = new BMNet.Req_PlunderSuccess { quest = new bool[0], achieve_update_datas = new System.Collections.Generic.List<BMNet.AchievementUpdateData>() };
			server.Handlers.Answer(new GameServer.Session("fight") { Account = player }, BMNet.PurePacket.Create(request));
		}

		// The server's clock goes on by that long, and the world map is looked at again.
		void Pass(TimeSpan time)
		{
			// The clock is replaced, not added to: every Pass counts from the real now, not from
			// the last Pass.
			GameServer.Account.Clock = () => DateTime.Now + time;
			Do("call CampMgr.GoToWorld");
		}

		[Fact]
		public void AFinishedMinePaysItsGoldAndRunsAgainShowingItsTime()
		{
			Pass(TimeSpan.FromHours(1));
			Do("call MineTaskViewer.ViewSection");
			Do("wait 2");
			// The finished run pays 100, and the screen's 1,100 is the start gold of 1,000 plus
			// 100.
			Assert.Equal(GameServer.Account.StartGold + 100, Hero.Gold);
			Assert.Contains("gold: 1,100", Commands.VisibleTexts());

			Do("call MineTaskViewer.ViewSection");
			Assert.Contains("title: Mine Lv.1", Commands.VisibleTexts());
			// A new hour-long run has just started, so its time reads 00:59.
			Assert.Contains(Commands.VisibleTexts(), t => t.StartsWith("time: 00:59:"));
			Assert.Equal(GameServer.Account.StartGold + 100, Hero.Gold);
		}

		[Fact]
		public void AnUpgradePaysTheLevelsGoldAndShowsLevelUpThenGoldFallsShort()
		{
			Do("call CampMgr.ViewMine");
			Do("click gold 2");
			Assert.Contains("== popup LEVELUP: 2", screen.ToString());
			Assert.Equal(2, Hero.Building(Mine).expedition_level);
			// Level 2 costs all 1,000 of the start gold, so the catacomb's upgrade below cannot be
			// paid.
			Assert.Equal(0, Hero.Gold);

			Do("click OK");
			Assert.Contains("title: Mine Lv.2", Commands.VisibleTexts());
			Do("call CampMgr.Close");
			Do("call CampMgr.ViewCatacomb");
			Do("click gold 2");
			Assert.Contains("toast: You do not have enough gold.", Commands.VisibleTexts());
		}

		[Fact]
		public void AShieldBoughtWithGemGuardsTheBuildingForItsHours()
		{
			Do("call CampMgr.ViewMine");
			Do("click shield");
			Do("click Shield1");
			Assert.Contains("== popup TWO: 8-hour shield | Shield Mine Lv.1 from plunder for 8 hours?", screen.ToString());
			Do("click OK");
			Assert.Equal(GameServer.Account.StartGem - 10, Hero.Gem);
			// The range allows up to a minute between buying the shield and this check.
			Assert.InRange(Hero.RunExpeditions(DateTime.Now).Single(b => b.expedition_index == Mine).shield_remain_sec, 8 * 3600 - 60, 8 * 3600);
		}

		[Fact]
		public void TheTemplesAdShowsNoAdAndAWatchedAdGivesTheTemplesBlessing()
		{
			Do("call TempleTaskViewer.ViewAds");
			Assert.Contains("toast: No ad is ready now. Try again later.", Commands.VisibleTexts());
			Assert.Empty(Hero.Buffs);

			// This call stands in for the callback a watched ad makes.
			Do("call TempleTaskViewer.OnViewAds true");	// what a watched ad calls
			Assert.Contains(Player.Instance.Buff, b => b.type == TempleBuff && b.remain_sec > 0);
			Assert.Contains(Hero.Buffs, b => b.type == TempleBuff);
		}

		[Fact]
		public void TheGateOfEcosBuffIsBoughtWithGemBeforeItsTimeIsUp()
		{
			Do("call GateOfEcoTaskViewer.GetReward");
			Assert.Contains("== popup TWO: Eco blessing | Take the blessing of the gate of eco now?", screen.ToString());
			Do("click OK");
			Assert.Equal(GameServer.Account.StartGem - 10, Hero.Gem);
			Assert.Contains(Hero.Buffs, b => b.type == EcoBuff);
			Assert.Equal(1, Player.Instance.BuyEco);
		}
	
		[Fact]
		public void APlunderSearchFindsAnotherPlayersBuildingOnceItHasMadeSomething()
		{
			StartDevice(raiderFolder);
			Do("call CampMgr.ViewPlunder");
			Do("click Search 2");
			Assert.DoesNotContain("Name: Hero", Commands.VisibleTexts());	// nothing made yet: none found
			// A search costs 50 bone, even when it finds nothing.
			Assert.Equal(GameServer.Account.StartBone - 50, Raider.Bone);

			// Thirty minutes into the run, the catacomb has made 50 of its 100.
			GameServer.Account.Clock = () => DateTime.Now.AddMinutes(30);
			Do("click Research");
			Assert.Contains("Name: Hero", Commands.VisibleTexts());
			Assert.Contains("Reward: [sprite \"Icon_CATACOMB\"] 50 / 100", Commands.VisibleTexts());
		}

		[Fact]
		public void AWonPlunderGivesTheAttackerTheHeldRunsOutputAndTheOwnerItsBuildingBack()
		{
			PlunderHerosCatacomb();
			Assert.NotEqual("Camp", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);	// on its way to the fight
			Assert.Equal(1, Hero.Building(2).expedition_status);
			WinTheFight(Raider);

			GameServer.Account.Clock = () => DateTime.Now.AddHours(1);	// the run's end: the owner may collect first
			StartDevice(folder);
			Assert.Contains("invader: Raider", Commands.VisibleTexts());
			Do("call CatacombTaskViewer.GetReward");
			Assert.Contains("toast: The invader has left: what remained is yours again.", Commands.VisibleTexts());
			Assert.DoesNotContain("invader: Raider", Commands.VisibleTexts());
			// The second collect takes the run back after the invader left; all of its output was
			// the invader's.
			Do("call CatacombTaskViewer.GetReward");	// the run, all of it the invader's: its next run starts
			Do("wait 1");
			Assert.Equal(GameServer.Account.StartBone, Hero.Bone);
			Assert.Equal(0, Hero.Building(2).expedition_status);

			StartDevice(raiderFolder);
			Do("call CampMgr.ViewPlunder");
			Assert.Contains("Name: Hero", Commands.VisibleTexts());
			Assert.Contains("Reward: [sprite \"Icon_CATACOMB\"] 100", Commands.VisibleTexts());
			Do("click Get");
			// Raider is 50 down for the search and then 100 up, shown on the line, for +50 in all.
			Assert.Equal(GameServer.Account.StartBone + 50, Raider.Bone);	// the search's 50, then what the line showed
		}

		[Fact]
		public void ARefineryRunAnInvaderTookWhollyIsCollectedWithoutAnError()
		{
			// Marking the one item as taken leaves the owner's collect with nothing to receive.
			Hero.Taken[Refinery] = 1;	// all of the level's one item
			Pass(TimeSpan.FromHours(1));
			TextWriter stderr = Console.Error;
			StringWriter errors = new StringWriter();
			// Errors are caught so that any logged error fails the test; the real stream is put
			// back in finally.
			Console.SetError(errors);
			try
			{
				Do("call RefineryTaskViewer.GetReward");
				Do("wait 2");
			}
			finally
			{
				Console.SetError(stderr);
			}
			Assert.Equal("", errors.ToString());
			Assert.Equal(0, Hero.Building(Refinery).expedition_status);
			Assert.DoesNotContain(Hero.Inventory, i => i.item_index == 96101);
		}

		[Fact]
		public void APlunderFightLeftWithoutAResultIsLostOnceItsTimeIsPast()
		{
			PlunderHerosCatacomb();	// the game quits during the fight: nothing is sent
			StartDevice(folder);
			Do("call CatacombTaskViewer.ViewSection");
			Assert.Contains("toast: Someone is plundering this building.", Commands.VisibleTexts());

			// Thirty-six minutes from now is about six after the fight began at minute thirty,
			// past its five.
			Pass(TimeSpan.FromMinutes(36));	// the fight's 5 minutes are past
			Do("call CatacombTaskViewer.ViewSection");
			Assert.Contains("title: Catacomb Lv.1", Commands.VisibleTexts());
			Assert.Equal(0, Raider.Fighting);
			// This tops up the 50 the first search spent, so the next search can be paid.
			Raider.Bone += 50;
			StartDevice(raiderFolder);
			Do("call CampMgr.ViewPlunder");
			Do("click Search 2");
			Assert.Contains("Name: Hero", Commands.VisibleTexts());
		}

		[Fact]
		public void ThePlunderersTauntShowsToThePlunderedOwnerWhoCanRetake()
		{
			StartDevice(raiderFolder);
			Do("call CampMgr.ViewPlunder");
			Do("click Message");
			Do("click Taunt2");
			Do("click SetMessage");
			Assert.Contains("msg: Guard your gold better next time.", Commands.VisibleTexts());
			Do("click close");
			PlunderHerosCatacomb();
			WinTheFight(Raider);

			StartDevice(folder);
			Do("call CatacombTaskViewer.ViewSection");
			Assert.Contains("plunderName: Raider", Commands.VisibleTexts());
			Assert.Contains("plunderMessage: Guard your gold better next time.", Commands.VisibleTexts());
			Do("click reclaim");
			Assert.Equal(2, Hero.Fighting);
			Assert.True(Hero.Retaking);
		}
	}
}
