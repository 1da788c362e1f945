/*
 * BarracksJob sets up each barracks test. Barracks writes items onto the server account, Restart
 * starts the client again on the same data folder so it loads them, and then the barracks opens.
 * InventoryTests builds on this and checks both what the screen shows and what the server's
 * inventory holds after each tap.
 */
using System;
using System.Linq;
using BMNet;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// A barracks job: Hero's account is given items on the server, the game starts again to load them,
	// and a person works the barracks (CampMgr.ViewBarracks) by taps.
	public abstract class BarracksJob : CampJob
	{
		protected GameServer.Account Account
		{
			get { return server.Handlers.Accounts.Single(); }
		}

		// The account gets the items (index, count), then the game starts again and opens the barracks.
		protected void Barracks(params int[] items)
		{
			for (int i = 0; i < items.Length; i += 2)
				Account.AddItem(items[i], 0, items[i + 1]);
			Restart();
			Do("call CampMgr.ViewBarracks");
		}

		protected void Restart()
		{
			// This starts on the same folder, waits three seconds for the load, taps continue, and
			// waits three more before the camp takes commands.
			Scenes.Start(url, folder);
			person.Wait(3f);
			person.Call("UpdateGUI.TabToContinue");
			person.Wait(3f);
		}

		protected bool Shows(string text)
		{
			// Unlike Assert.Contains on the list, which needs a whole line to match, this is true
			// for any line that holds the text.
			return Commands.VisibleTexts().Any(line => line.Contains(text));
		}
	}

	// The barracks jobs.
	[Collection("Engine")]
	public class InventoryTests : BarracksJob
	{

		[Fact]
		public void EquippingAWeaponRaisesAttackAndIsKept()
		{
			Barracks(10011, 1);
			Assert.Contains("AttackPower: 30", Commands.VisibleTexts());
			Do("click InventoryItem(Clone) 2");
			Do("click equip_button");
			Assert.Contains("AttackPower: 45", Commands.VisibleTexts());
			// The server stores item_state 1 for the equipped weapon; the restart below shows that
			// the raised attack is loaded back from it.
			Assert.Equal(1, Account.Inventory.Single(x => x.item_index == 10011).item_state);

			Restart();
			Do("call CampMgr.ViewBarracks");
			Assert.Contains("AttackPower: 45", Commands.VisibleTexts());
		}

		[Fact]
		public void OpeningABoxGivesTheGearOfItsGroupHeldFewest()
		{
			Barracks(96400, 2, 20001, 1);
			Do("click Supplies");
			Do("click InventoryItem(Clone)");
			Do("click appraise_button");
			Assert.Contains("Name: Field trousers", Commands.VisibleTexts());	// the field jacket is held already
			// Only one of the two boxes is opened, so a count of one remains.
			Assert.Equal(1, Account.Inventory.Single(x => x.item_index == 96400).item_count);
			Assert.Single(Account.Inventory, x => x.item_index == 20002);
		}

		[Fact]
		public void ALockedItemCannotBeSold()
		{
			Barracks(20001, 1);
			Do("click Armor");
			Do("click InventoryItem(Clone)");
			Do("click lock_button");
			Assert.True(Account.Inventory.Single(x => x.item_index == 20001).is_lock);
			Assert.True(Shows("The item is locked."));
			Do("click InventoryItem(Clone)");
			// Once the item is locked, the test expects the sell tap to throw an Exception.
			Assert.Throws<Exception>(() => Do("click sell_button"));
		}

		[Fact]
		public void SellingTwoItemsPaysTheirSellPrices()
		{
			Barracks(20001, 1, 20002, 1);
			Do("click Armor");
			Do("click InventoryItem(Clone)");
			Do("click sell_button");
			// The first item is picked already, and the list's second entry adds the other, so
			// both are sold in one go.
			Do("click SellList(Clone) 2");
			Do("click sell");
			Do("call Popup.OnOK");
			person.Wait(3f);
			Assert.Contains("gold: 1,100", Commands.VisibleTexts());
			Assert.DoesNotContain(Account.Inventory, x => x.item_index == 20001 || x.item_index == 20002);
		}

		[Fact]
		public void DisassemblingGivesTheMaterialsOfItsData()
		{
			Barracks(20001, 1);
			Do("click Armor");
			Do("click InventoryItem(Clone)");
			Do("click disassemble_button");
			Do("click Icon 2");	// the reward's information
			Assert.True(Shows("name_label: [color #FFFFFF]Scrap metal"));
			Do("click disassemble");
			Do("call Popup.OnOK");
			person.Wait(2f);
			Assert.True(Shows(": Scrap metal"));
			Assert.Contains("gold: 990", Commands.VisibleTexts());
			Assert.Equal(2, Account.Inventory.Single(x => x.item_index == 96101).item_count);
		}

		[Fact]
		public void AnItemPutInAPresetIsKept()
		{
			Barracks(10011, 1);
			Do("click ItemSet");
			Do("click InventoryItem(Clone) 2");
			Do("click set_button");

			Restart();
			Assert.Equal(10011, Player.Instance.InvenMgr.GetPreset(0).GetItem(EquipSlot.Weapons).item_index);
		}

		[Fact]
		public void ExpandingTheInventoryPaysTheStepsPriceOrShowsTheShortage()
		{
			Do("call CampMgr.ViewBarracks");
			// There is no Barracks call here and so no restart; the gold step fails and the gem
			// step opens a slot.
			Do("click add_slot");
			Do("click gold 2");
			Assert.True(Shows("You do not have enough gold."));
			Do("click add_slot");
			Do("click gem 2");
			Assert.Contains("limit_inven: 1 / 60", Commands.VisibleTexts());
			Assert.Contains("gem: 50", Commands.VisibleTexts());
		}

		[Fact]
		public void UsingExpItemsLevelsUp()
		{
			Barracks(97001, 2);
			Do("click Supplies");
			Do("click InventoryItem(Clone)");
			Do("click use_button");
			Do("click UseButton");
			// Two taps put in both exp items, giving 120 exp and level 2.
			Do("click UseButton");
			Do("click use");
			Assert.Contains("== popup LEVELUP", screen.ToString());
			Assert.Contains(Commands.VisibleTexts(), line => line.StartsWith("level") && line.EndsWith(": 2"));
			Assert.Equal(120, Account.Exp);
		}
	}
}
