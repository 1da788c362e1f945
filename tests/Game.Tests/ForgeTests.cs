/*
 * Each forge test first gives Hero's account its items on the server, through Barracks or through
 * Account.AddItem beforehand, and the restart inside Barracks then loads them. Forge opens the
 * second listed item's forge menu and one of its screens, and the test taps through that screen.
 * Results are checked twice: on the client through the visible texts, and on the server account
 * through Held, gold and gem.
 */
using System.Linq;
using BMNet;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The forge jobs: an item picked in the barracks, its forge menu (upgrade_button) and the forge screens.
	[Collection("Engine")]
	public class ForgeTests : BarracksJob
	{
		// Picks the Hunter SMG (the second weapon) and taps the forge menu's button.
		void Forge(string button)
		{
			Do("click InventoryItem(Clone) 2");
			Do("click upgrade_button");
			Do("click " + button);
		}

		/// <summary>
		/// Single throws when the account holds no item of that index, or more than one, so
		/// Held(10021) after a transcendence works only because the material copy was spent.
		/// </summary>
		InventoryData Held(int index)
		{
			return Account.Inventory.Single(x => x.item_index == index);
		}

		[Fact]
		public void UpgradingWithStonesStepsTheItemUp()
		{
			Barracks(10021, 1, 96201, 2);
			Forge("upgradeButton");
			Do("click UpgradeItem(Clone)");
			Do("click UpgradeItem(Clone)");
			// Both stones were put in and all of them are spent; afterwards the item is found at
			// index 10022, not 10021.
			Do("click upgrade");
			Assert.True(Shows("Upgrade complete"));
			Assert.Equal(0, Held(10022).item_exp); // its last step keeps no EXP
			Assert.Equal(980, Account.Gold);
			Assert.DoesNotContain(Account.Inventory, x => x.item_index == 96201);
		}

		[Fact]
		public void StonesTakenBackBelowTheNextStepUpgradeAndTheScreenShowsWhatIsLeft()
		{
			Barracks(10021, 1, 96201, 3);
			Forge("upgradeButton");
			Do("click UpgradeItem(Clone)");
			Do("click UpgradeItem(Clone)");
			// AllRemove takes back both stones put in, so only the one added after it is spent,
			// and the item stays at 10021 with 60 EXP.
			Do("call UpgradeConfirm.AllRemove");
			Do("click UpgradeItem(Clone)");
			Do("click upgrade");
			Assert.True(Shows("OwnCount: 0 / 2"));	// the screen shows what is left
			Assert.Equal(60, Held(10021).item_exp);
		}

		[Fact]
		public void AShardGoesIntoASlotOpenedWithGemAndComesBackOut()
		{
			Barracks(10021, 1, 30001, 1);
			Forge("enchantButton");
			Do("click Lock");
			Do("click OK");
			Do("click EnchantItem(Clone)");
			Do("click OK");
			Assert.Contains("SlotName: Fire shard", Commands.VisibleTexts());
			Assert.Equal(30001, Held(10021).items_socket.Single().socket_index);
			Assert.Equal(950, Account.Gold);

			Do("click Preserve");
			Do("click OK");
			Assert.Equal(0, Held(10021).items_socket.Single().socket_index);
			Assert.Equal(1, Held(30001).item_count);
			// Two gem charges, 10 and 4, are checked together: one for opening the slot and one
			// for taking the shard back out.
			Assert.Equal(GameServer.Account.StartGem - 10 - 4, Account.Gem);
		}

		[Fact]
		public void AmberOpensTheFourthSlotAndWithoutItTheShopOpens()
		{
			var item = Account.AddItem(10021, 0, 1);
			// The item is given its first three slots directly, so the next Lock opens the fourth
			// one, the slot paid with amber.
			for (int n = 1; n <= 3; n++)
				item.items_socket.Add(new SocketData { socket_arr = n });
			Barracks(97203, 10);
			Forge("enchantButton");
			Do("click Lock");
			Do("click OK");
			Assert.Equal(4, item.items_socket.Count);
			// All ten amber are used up, so the second Lock finds too little, and its OK goes to
			// the shop.
			Assert.DoesNotContain(Account.Inventory, x => x.item_index == 97203);

			Do("click Lock");
			Assert.Contains("You need 30 more amber", screen.ToString());
			Do("click OK");
			Assert.IsType<Shop>(CampMgr.Instance.CurSection);
			Assert.True(Shows("Amber pack")); // its product (128700), on its tab
		}

		[Fact]
		public void ComposingWithAnUnlockedRecipeGivesItsItem()
		{
			Barracks(10022, 1, 96101, 2, 96102, 2);
			Forge("composeButton");
			Do("click locker");
			Do("click OK");
			Assert.Contains(3002, Account.UnlockedRecipes);
			Do("click buy");
			Do("click OK");
			Assert.True(Shows("Compose complete"));
			// Every index above 10011 passes the filter, so the 10022 and both materials must all
			// be gone, leaving only the composed 10031.
			Assert.Equal(new[] { 10031 }, Account.Inventory.Where(x => x.item_index > 10011).Select(x => x.item_index));
			Assert.Equal(800, Account.Gold);
			Assert.Equal(70, Account.Gem);
		}

		[Fact]
		public void ReforgingDrawsBonusSkillsForGem()
		{
			Barracks(10021, 1);
			Do("click InventoryItem(Clone) 2");
			Do("click reforge_button");
			Do("click OK");
			Assert.Contains("Description: HP +50", Commands.VisibleTexts());
			Assert.Equal((int)SkillType.HP, Held(10021).items_skill.Single().skill_index);
			Assert.Equal(60, Account.Gem);
		}

		[Fact]
		public void PolishingBuysTheMissingMaterialAndRaisesTheBonus()
		{
			Barracks(10021, 1, 96101, 1);
			Forge("polishingButton");
			Do("click Button");
			Do("click OK");
			Do("click polish");
			Do("click OK");
			Assert.Contains("Value: 101 (+1)", Commands.VisibleTexts());
			Assert.Equal(1f, Held(10021).bonusattack);
			Assert.Equal(900, Account.Gold);
			Assert.Equal(95, Account.Gem);
		}

		[Fact]
		public void UpgradingABonusSkillRaisesItsPoint()
		{
			// The item is added before Barracks is called, so the restart inside Barracks loads it
			// with its HP skill already at point 1.
			Account.AddItem(10021, 0, 1).items_skill.Add(new SkillData { skill_index = (int)SkillType.HP, skill_point = 1 });
			Barracks(96102, 1);
			Do("click InventoryItem(Clone) 2");
			Do("click Upgrade");
			Do("click upgrade");
			Do("click OK");
			Assert.True(Shows("Skill upgraded"));
			Assert.Equal(2, Held(10021).items_skill.Single().skill_point);
			Assert.Equal(90, Account.Gem);
		}

		[Fact]
		public void TranscendingWithAnotherItemRaisesItsLevel()
		{
			Barracks(10021, 1, 10021, 1);
			Forge("transcendenceButton");
			// This list entry is the second 10021, taken as the material; afterwards Held finds a
			// single copy.
			Do("click TranscendenceList(Clone)");
			Do("click transcend");
			Do("click OK");
			Assert.True(Shows("Transcendence complete"));
			Assert.Equal(1, Held(10021).transcendence_level);
			Assert.Equal(900, Account.Gold);
		}

		[Fact]
		public void TranscendingToTheLastLevelInOneStepShowsItsCompletion()
		{
			// The item already stands at level 1, and two more copies serve as materials; picking
			// both entries brings it to the last level in one step.
			Account.AddItem(10021, 0, 1).transcendence_level = 1;
			Barracks(10021, 1, 10021, 1);
			Forge("transcendenceButton");
			Do("click TranscendenceList(Clone)");
			Do("click TranscendenceList(Clone) 2");
			Do("click transcend");
			Do("click OK");
			Assert.True(Shows("Transcendence complete"));
		}
	}
}
