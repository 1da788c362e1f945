/*
 * Each test drives the shop or the black market with camp commands, then checks the labels that
 * Commands.VisibleTexts reports and the player's inventory counts. Prices are checked through the
 * balance labels against the starting amounts. For a step that should be refused, the test clicks
 * with person.Run, waits half a second and reads the toast rather than the result screen. The
 * real-money test pays a store purchase through the test hook of AndroidInAppPurchaseManager
 * before it buys.
 */
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The shop and black-market jobs, from a new character's camp (1,000 gold, 100 gem, 100 bone).
	[Collection("Engine")]
	public class ShopTests : CampJob
	{
		[Fact]
		public void BuyingAPackageWithGemPaysItAndListsWhatCame()
		{
			Do("call CampMgr.ViewShop");
			Do("click Info 5");
			Assert.Contains("title: Starter package", Commands.VisibleTexts());
			Do("click buy");
			Do("wait 1");

			var shown = Commands.VisibleTexts();
			Assert.Contains("product_name: Starter package", shown);
			Assert.Contains("Name: Bone", shown);
			Assert.Contains("Name #2: Nickname ticket", shown);
			// Gem falls from 100 to 70, so the package cost 30 gem; bone rises from 100 to 150, so
			// it carried 50 bone.
			Assert.Contains("gem: 70", shown);
			Assert.Contains("bone: 150", shown);
			// The nickname ticket listed above is counted here by its item index, the same index
			// the black-market trade checks.
			Assert.Equal(1, Player.Instance.InvenMgr.GetOwnItemCount(97450));
		}

		[Fact]
		public void AProductBoughtUpToItsLimitIsRefused()
		{
			Do("call CampMgr.ViewShop");
			Do("click Info 4");
			Do("click buy");
			// The first purchase is confirmed with OK; after it, product 4's info line reads Sold
			// out.
			Do("click OK");
			Assert.Contains("ItemInfo #4: Sold out", Commands.VisibleTexts());

			Do("click Info 4");
			person.Run("click buy");
			person.Wait(0.5f);
			Assert.Contains("toast: This product cannot be bought any more.", Commands.VisibleTexts());
			// Bone at 70 from 100: the first purchase took 30, and the refused second one took
			// nothing.
			Assert.Equal(70, Player.Instance.Bone);
		}

		[Fact]
		public void NotEnoughMileageShowsTheShortageAndSendsNothing()
		{
			Do("call CampMgr.ViewShop");
			Do("click EXTINCTION");
			Do("click Info 2");
			Assert.Contains("title: Field trousers", Commands.VisibleTexts());
			// The screen log's length is noted so that the check below reads only the text the buy
			// click added.
			int before = screen.ToString().Length;
			person.Run("click buy");
			person.Wait(0.5f);
			Assert.Contains("toast: You do not have enough mileage.", Commands.VisibleTexts());
			// Without WAITFORSERVER after that point, the shortage was caught before any request
			// to the server.
			Assert.DoesNotContain("WAITFORSERVER", screen.ToString().Substring(before));
		}

		[Fact]
		public void RealMoneyIsGrantedOnlyWhenTheStorePaysAndThePurchaseIsConsumed()
		{
			Do("call CampMgr.ViewShop");
			Do("click Info 3");
			Do("click buy");
			// With no paid store purchase, buying shows the guest account popup, and OK leaves gem
			// unchanged at 100.
			Assert.Contains("== popup TWO: Guest account", screen.ToString());
			Do("call Popup.OnOK");
			Do("wait 1");
			Assert.Contains("gem: 100", Commands.VisibleTexts());

			// The next purchase of this product id is marked paid, so the gem pack below raises
			// gem from 100 to 200 and mileage to 100.
			AndroidInAppPurchaseManager.PayNextPurchaseForTest("com.mivafen.ire.1101");
			Do("click Info 3");
			Do("click buy");
			Do("call Popup.OnOK");
			Do("wait 1");
			var shown = Commands.VisibleTexts();
			Assert.Contains("title: Gem pack", shown);
			Assert.Contains("gem: 200", shown);
			Assert.Contains("mileage: 100", shown);
			// The store client holds no purchases afterwards, so the paid one was consumed once
			// its gem was granted.
			Assert.Empty(AndroidInAppPurchaseManager.Client.Inventory.Purchases);

			// "Receive" finds nothing paid and not yet consumed: its button stays hidden.
			Do("click OK");
			Do("call CampMgr.ViewShop");
			Assert.Contains("Name: Gold pack", Commands.VisibleTexts());
			Assert.DoesNotContain(Commands.VisibleTexts(), line => line.StartsWith("paymentButton"));
		}

		[Fact]
		public void TheEventShopOpensOnItsFirstTabAndSellsThere()
		{
			Do("call CampMgr.ViewShop");
			Do("click EXTINCTION");
			Do("call CampMgr.ViewEventShop");
			Assert.Contains("Name #2: Scout rifle", Commands.VisibleTexts());
			Do("click Info 2");
			Do("click buy");

			var shown = Commands.VisibleTexts();
			Assert.Contains("title: Scout rifle", shown);
			// Gold from 1,000 to 500: the scout rifle cost 500.
			Assert.Contains("gold: 500", shown);
			Assert.Equal(1, Player.Instance.InvenMgr.GetOwnItemCount(10011));
		}

		[Fact]
		public void TheBlackMarketTradesAWareThatThenShowsSoldAndItsRefreshWantsGem()
		{
			Do("call BlackMarketTaskViewer.ViewSection");
			Assert.Contains("RewardName #2: Nickname ticket", Commands.VisibleTexts());
			Do("click Button 2");
			Do("call Popup.OnOK");

			var shown = Commands.VisibleTexts();
			// Gem from 100 to 40: the trade cost 60, and the ware then leaves its slot in the
			// list.
			Assert.Contains("gem: 40", shown);
			Assert.Contains("Name: Nickname ticket", shown);
			Assert.DoesNotContain("RewardName #2: Nickname ticket", shown);
			Assert.Equal(1, Player.Instance.InvenMgr.GetOwnItemCount(97450));

			Do("click OK");
			person.Run("click refresh");
			person.Wait(0.5f);
			// With 40 gem left, the refresh, which costs 50 as the last test shows, is refused.
			Assert.Contains("toast: You do not have enough gems.", Commands.VisibleTexts());
		}

		[Fact]
		public void RefreshingTheBlackMarketFor50GemDrawsTheNextWares()
		{
			Do("call CampMgr.ViewBlackmarket");
			Do("click refresh");
			Do("call Popup.OnOK");

			var shown = Commands.VisibleTexts();
			// 100 − 50 = 50 gem after the refresh.
			Assert.Contains("gem: 50", shown);
			Assert.Contains("RewardName: Field trousers", shown);
			Assert.Contains("RewardName #2: Training pistols", shown);
		}
	}
}
