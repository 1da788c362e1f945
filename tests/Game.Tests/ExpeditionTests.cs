using System;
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
		const int Mine = 1, Temple = 4, GateOfEco = 5, TempleBuff = 225, EcoBuff = 101;

		public ExpeditionTests()
		{
			Do("click close");	// the day's attendance board
			Do("click close");	// the day's Lete gift board
			Do("call CampMgr.GoToWorld");	// the buildings' first runs start
		}

		public override void Dispose()
		{
			GameServer.Account.Clock = () => DateTime.Now;
			base.Dispose();
		}

		GameServer.Account Hero
		{
			get { return server.Handlers.Accounts.Single(); }
		}

		// The server's clock goes on by that long, and the world map is looked at again.
		void Pass(TimeSpan time)
		{
			GameServer.Account.Clock = () => DateTime.Now + time;
			Do("call CampMgr.GoToWorld");
		}

		[Fact]
		public void AFinishedMinePaysItsGoldAndRunsAgainShowingItsTime()
		{
			Pass(TimeSpan.FromHours(1));
			Do("call MineTaskViewer.ViewSection");
			Do("wait 2");
			Assert.Equal(GameServer.Account.StartGold + 100, Hero.Gold);
			Assert.Contains("gold: 1,100", Commands.VisibleTexts());

			Do("call MineTaskViewer.ViewSection");
			Assert.Contains("title: Mine Lv.1", Commands.VisibleTexts());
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
			Assert.InRange(Hero.RunExpeditions(DateTime.Now).Single(b => b.expedition_index == Mine).shield_remain_sec, 8 * 3600 - 60, 8 * 3600);
		}

		[Fact]
		public void TheTemplesAdShowsNoAdAndAWatchedAdGivesTheTemplesBlessing()
		{
			Do("call TempleTaskViewer.ViewAds");
			Assert.Contains("toast: No ad is ready now. Try again later.", Commands.VisibleTexts());
			Assert.Empty(Hero.Buffs);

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
	}
}
