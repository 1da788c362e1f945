using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The other game modes: each created from its camp screen, played in the game scene to its result.
	[Collection("Engine")]
	public class ModesTests : CampJob
	{
		GameServer.Account Account
		{
			get { return server.Handlers.Accounts.Single(); }
		}

		public override void Dispose()
		{
			// Clock is static, so it is set back for the later tests.
			GameServer.Account.Clock = () => DateTime.Now;
			base.Dispose();
		}

		// A second device's player, Raider, on the camp (Hero's buildings made something meanwhile: its plunder targets).
		GameServer.Account Raider()
		{
			Do("call CampMgr.GoToWorld");	// Hero's buildings' first runs start
			// The static clock moves 30 minutes for every account, which lets Hero's buildings
			// produce before Raider looks.
			GameServer.Account.Clock = () => DateTime.Now + TimeSpan.FromMinutes(30);
			// Raider's own folder keeps its device data apart from Hero's.
			Scenes.Start(url, Path.Combine(folder, "raider"));
			person.Wait(3f);
			Do("call CreateCharacterGUI.SetName Raider");
			Do("call CreateCharacterGUI.SelectWeapon 1");
			Do("call CreateCharacterGUI.Create");
			Do("wait 3");
			Do("click close");	// the day's attendance board
			Do("click close");	// the day's Lete gift board
			return server.Handlers.Accounts.Single(a => a.CharacterName == "Raider");
		}

		// Raider much stronger than Hero: at level 50 with the Reaper SMG (the camp read again, as after a restart), and
		// Hero's friend.
		GameServer.Account Veteran()
		{
			GameServer.Account raider = RaiderFriendOfHero();
			// 113200 exp is level 50. item_state 1 marks the equipped weapon, and Single fails
			// unless exactly one is equipped.
			raider.Exp = 113200;
			raider.Inventory.Single(i => i.item_state == 1).item_index = 10031;
			// The changes are made on the server only, so the camp must read them again.
			Do("call CampMgr.Restart");
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			return raider;
		}

		// Raider plunders Hero's catacomb, with Hero summoned as a friend: the fight's level is loaded.
		GameServer.Account Plunder()
		{
			GameServer.Account raider = Veteran();
			Do("call CampMgr.GoToWorld");
			Do("call CampMgr.ViewPlunder");
			Do("click Search 2");
			Do("click Start");
			Do("click Plunder");
			person.Wait(4f);
			return raider;
		}

		// Attacks until the mode's success or fail popup shows (or the time runs out).
		void Fight(int seconds)
		{
			// seconds * 2 taps half a second apart, so about seconds long. It stops early only on
			// a popup whose text holds SUCCESS.
			for (int i = 0; i < seconds * 2 && !screen.ToString().Contains("SUCCESS"); i++)
			{
				person.Run("click Attack1");
				person.Wait(0.5f);
			}
		}

		// Loads a mode's bundle as its camp screen does, then hands its rows over.
		void Load<T>(string bundle, System.Action<T> then) where T : UnityEngine.Object
		{
			// The one-second wait is what lets the coroutine load the bundle and call then before
			// the test goes on.
			CampMgr.Instance.StartCoroutine(LoadBundle(bundle, typeof(T).Name, then));
			person.Wait(1f);
		}

		// The row a tap on the mode's list chooses (the lists' slots are the camp screens' own).
		static void Choose(object screen, string field, object row)
		{
			// GetField gives null for a wrong name, and SetValue then throws. The value must be of
			// the field's exact type.
			screen.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, row);
		}

		static IEnumerator LoadBundle<T>(string bundle, string asset, System.Action<T> then) where T : UnityEngine.Object
		{
			yield return ResourcesMgr.LoadAssetBundle(bundle);
			// as gives null if the asset is not a T.
			then(ResourcesMgr.GetAssetBundle(bundle, asset) as T);
		}

		[Fact]
		public void ADungeonOpenedForGemAtLevelFiftyIsPlayedStageByStageToItsSuccess()
		{
			Account.Exp = 113200;	// level 50: the dungeon's fifth grade
			Do("call CampMgr.Restart");
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			Do("call CampMgr.ViewDungeon");
			Do("click Dungeon1");
			Do("click gemButton");
			Do("click OK");
			person.Wait(4f);
			// 10 of the 100 gem pay for the dungeon.
			Assert.Equal(90, Account.Gem);
			Fight(40);
			Assert.Contains("popup DUNGEONSUCCESS", screen.ToString());
			// 100 and 150 at 40% less are 60 and 90, so 1,000 + 150 = 1,150.
			Assert.Equal(1150, Account.Gold);	// the two stages' 100 and 150, 40% less at 9 levels past their RecommendLevel
		}

		[Fact]
		public void ATimeCrackOpenedForGemFromItsListIsWonForItsRewards()
		{
			Do("call CampMgr.ViewCrack");
			person.Wait(1f);
			Do("click Summon");
			Do("click OK");
			person.Wait(1f);
			Assert.Equal(90, Account.Gem);
			Assert.Contains(Commands.VisibleTexts(), t => t.StartsWith("OpenTime: Closes in 00:59"));
			Do("click Start");	// the friends to summon
			person.Wait(1f);
			// The second Start begins the fight.
			Do("click Start");
			person.Wait(4f);
			Fight(40);
			Assert.Contains("popup CRACKSUCCESS", screen.ToString());
			Assert.Equal(1300, Account.Gold);
			// The crack is removed from the account once it is won.
			Assert.Empty(Account.Cracks);
		}

		[Fact]
		public void AWorldBossFoughtForBoneAndLeftFails()
		{
			Load<SystemData_WorldBoss>("worldboss.10birds", rows => SystemDataMgr.Instance.WorldBossMgr.Initialize(rows.data));
			WorldBossSection section = CampMgr.Instance.worldBoss;
			Choose(section, "boss", SystemDataMgr.Instance.WorldBossMgr.Find(600001, 1));
			Choose(section, "quest", SystemDataMgr.Instance.QuestMgr.Find(600001, 1));
			// The cast to byte is needed because a boxed int cannot be set into a byte field.
			Choose(section, "boss_grade", (byte)1);
			Do("call WorldBossSection.CreateWorldboss");
			person.Wait(4f);
			// 10 of the account's 100 bone pay for the fight.
			Assert.Equal(90, Account.Bone);
			Do("click Pause");
			Do("click Exit");
			person.Wait(3f);
			Assert.Contains("popup WORLDBOSSFAIL", screen.ToString());
			Assert.Equal(0, Account.PlayingQuest);
		}

		[Fact]
		public void ADespairFloorClearedWinsItsRewards()
		{
			Load<SystemData_Despair>("despair.telrenix", rows => SystemDataMgr.Instance.DespairMgr.Initialize(rows.data));
			DespairUIMgr floors = Singleton<DespairUIMgr>.Instance;
			// One try left is enough for CreateStage.
			floors.curTicketCount = 1;
			floors.CreateStage(0, SystemDataMgr.Instance.DespairMgr.dataList[1][0]);
			person.Wait(4f);
			Fight(40);
			Assert.Contains("popup DESPAIRSUCCESS", screen.ToString());
			Assert.Equal(1100, Account.Gold);

			// back in the camp: the try used, the league's ranking, the tries bought back for gem
			person.Wait(12f);
			Do("click Cancel");
			person.Wait(5f);
			Do("call CampMgr.ViewDespair");
			person.Wait(2f);
			// The one try used is out of three.
			Assert.Contains("labelTicket: [sprite \"Icon_DespairTryCount\"] 2 / 3", Commands.VisibleTexts());
			Do("click rank");
			Assert.Contains("Record: Floor 1", Commands.VisibleTexts());
			Do("click back");
			Do("click btInitialize");
			Do("click btPopupInit");
			// Buying the tries back costs 10 gem and fills them to 3 / 3.
			Assert.Equal(90, Account.Gem);
			Assert.Contains("labelTicket: [sprite \"Icon_DespairTryCount\"] 3 / 3", Commands.VisibleTexts());
		}

		// Raider (see Raider), with Hero (and any other player made before) for friends: a tombstone of Hero's copy stands in
		// Raider's levels.
		GameServer.Account RaiderFriendOfHero()
		{
			GameServer.Account raider = Raider();
			// Every other account at this moment is added, so players made later are not friends.
			raider.Friends.AddRange(server.Handlers.Accounts.Where(a => a != raider).Select(a => new GameServer.Friend { CharacterSn = a.CharacterSn }));
			return raider;
		}

		[Fact]
		public void AFriendCalledFromItsTombstoneForBoneJoinsTheDespairFight()
		{
			GameServer.Account raider = RaiderFriendOfHero();
			Do("call CampMgr.ViewDespair");
			person.Wait(2f);
			Do("click Start");
			person.Wait(3f);
			Do("stick Move 1 0");	// to the tombstone
			Do("stick Move 0 0");
			Assert.Contains("bone #2: [sprite \"Icon_Bone\"]3", Commands.VisibleTexts());
			Do("click picker");
			Assert.Contains("label: Hero joins the fight.", Commands.VisibleTexts());
			// 100 bone less the 3 shown on the tombstone.
			Assert.Equal(97, raider.Bone);
		}

		[Fact]
		public void AFriendCalledFromItsTombstoneForBoneJoinsTheAltarQuest()
		{
			GameServer.Account raider = RaiderFriendOfHero();
			Do("call CampMgr.ViewAltar");
			Do("click Start");
			person.Wait(3f);
			Do("stick Move 1 0");
			Do("stick Move 0 0");
			Do("click picker");
			Assert.Contains("label: Hero joins the fight.", Commands.VisibleTexts());
			Assert.Equal(97, raider.Bone);
		}

		[Fact]
		public void AWorldBossGradeRisesWithItsClearsAndGoesDownFreeOnceADayThenForGem()
		{
			// Two clears, so the win below raises the grade to 2.
			Account.WorldBossClears[600001] = 2;	// a clear short of the next grade
			Do("call CampMgr.GoToWorld");
			Do("call WorldBossTaskViewer.ViewSection");
			Do("click start");
			person.Wait(4f);
			Fight(80);
			Assert.Contains("popup WORLDBOSSSUCCESS", screen.ToString());
			Assert.Equal(2, Account.WorldBossGrades[600001]);
			Assert.Equal(111, Account.Gem);	// the grade's level-up gem and the boss's gem drop
			person.Wait(12f);
			Do("click Cancel");
			person.Wait(5f);
			Do("call CampMgr.GoToWorld");
			Do("call WorldBossTaskViewer.ViewSection");
			Assert.Contains("quest_name: World boss: Hard", Commands.VisibleTexts());
			Do("click levelDown");
			Assert.Equal(1, Account.WorldBossGrades[600001]);
			// The day's first level down is free.
			Assert.Equal(111, Account.Gem);

			// The grade is put back on the server, so the second level down is tried on the same
			// day.
			Account.WorldBossGrades[600001] = 2;
			Do("click close");
			Do("call WorldBossTaskViewer.ViewSection");
			Do("click levelDown");
			Do("click OK");
			Assert.Equal(1, Account.WorldBossGrades[600001]);
			// The second level down asks for OK and costs 10 gem.
			Assert.Equal(101, Account.Gem);
		}

		[Fact]
		public void APlunderFightLeftFails()
		{
			GameServer.Account raider = Plunder();
			Do("click Pause");
			Do("click Exit");
			person.Wait(3f);
			Assert.Contains("popup PLUNDERFAIL", screen.ToString());
			// Leaving clears the fight on the server.
			Assert.Equal(0, raider.Fighting);

			Do("click OK");	// back to the camp: its buildings and their plunder prices as at the start
			person.Wait(3f);
			Do("call CampMgr.GoToWorld");
			Do("call CampMgr.ViewPlunder");
			Assert.Contains("mine_price: [sprite \"Icon_Gold\"]50 ", Commands.VisibleTexts());
			Do("click Search");
			Assert.Contains("Name: Hero", Commands.VisibleTexts());
		}

		[Fact]
		public void APlunderWonByPlayOnceItsDefendersFallAndItsSealStoneBreaks()
		{
			GameServer.Account raider = Plunder();
			Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ComradeController>().Length);	// three defenders, the friend
			Assert.Contains("label: Hero's corrupt copy stands against you.", Commands.VisibleTexts());
			Assert.Contains("hp #3 (dfProgressBar 1)", Commands.VisibleTexts());	// a defender's gauge
			// The summoned friend's date lies ahead, so it cannot be summoned again yet.
			Assert.True(raider.Friends.Single().SummonDate > DateTime.Now);
			Fight(30);	// the defenders fall, each breaking a shield of the seal stone
			// Only Blue team comrades remain.
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ComradeController>(), c => c.TeamType != TeamType.Blue);
			Do("stick Move 0 1");	// up to the seal stone
			person.Wait(2f);
			Do("stick Move 0 0");
			Fight(60);
			Assert.Contains("popup PLUNDERSUCCESS", screen.ToString());
			// Keys.Single fails unless Raider holds exactly one plunder target.
			Assert.True(raider.PlunderEnds.ContainsKey(raider.PlunderTargets.Keys.Single()));

			person.Wait(3f);
			Assert.Contains("item: Bonex" + raider.Bone, Commands.VisibleTexts());	// counted up to what the player holds
			Do("click OK");	// once the loot is counted up: back to the camp
			person.Wait(3f);
			Assert.Equal("Camp", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

			// the held run ends: Get pays what the building's line shows, the catacomb's whole output
			GameServer.Account.Clock = () => DateTime.Now.AddHours(2);
			Do("call CampMgr.GoToWorld");
			Do("call CampMgr.ViewPlunder");
			Assert.Contains("Reward: [sprite \"Icon_CATACOMB\"] 100", Commands.VisibleTexts());
			int bone = raider.Bone;
			Do("click Get");
			Assert.Equal(bone + 100, raider.Bone);
		}

		[Fact]
		public void APlunderWithTwoFriendsSummonedSeesItsThreeDefendersFall()
		{
			Do("call CampMgr.GoToWorld");	// Hero's buildings' first runs start
			// Ally must exist before Plunder, because RaiderFriendOfHero makes friends only of the
			// accounts there at that call.
			SecondDevice("Ally");	// a third player: Raider's second friend
			Plunder();
			// Five is three defenders plus the two friends.
			Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<ComradeController>().Length);	// three defenders, the two friends
			Fight(30);
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ComradeController>(), c => c.TeamType != TeamType.Blue);
		}

		[Fact]
		public void ASalvationHuntWonByPlayOnceTheCopyOfTheOtherPlayerFalls()
		{
			GameServer.Account raider = Veteran();
			Do("call CampMgr.ViewSalvation");
			person.Wait(2f);
			Assert.Contains("Name: Hero", Commands.VisibleTexts());
			Do("click Start");
			person.Wait(4f);
			Assert.Equal("Hero", UnityEngine.Object.FindObjectOfType<ComradeController>().Comrade_Name);
			Fight(60);
			person.Wait(4f);
			Assert.Contains("popup SALVATIONSUCCESS: Hero | +100", screen.ToString());
			// The price is read from the scene's SalvationMgr.
			Assert.Equal(5, UnityEngine.Object.FindObjectOfType<SalvationMgr>().price);	// the next hunt's, at rank 1
			Assert.True(raider.Hunted[server.Handlers.Accounts.Single(a => a.CharacterName == "Hero").CharacterSn]);

			// OK retries the hunt just won: refused (Hero is hunted this season), back to the camp; the salvation screen's own
			// record, and the league's ranking, put the hunter first with its hunt won
			person.Wait(6f);
			Do("click OK");
			person.Wait(4f);
			Do("call CampMgr.ViewSalvation");
			Assert.Contains("record: 1 won, 0 lost", Commands.VisibleTexts());
			Do("click rank");
			// The four lines from "Rank: 1" on, compared in order.
			Assert.Equal(new[] { "Rank: 1", "Name #2: [color #E5BD80]Raider[/color]", "Record: 1 won, 0 lost", "Point: Faith 1" },
				Commands.VisibleTexts().SkipWhile(t => t != "Rank: 1").Take(4));
		}

		// Hero at level 50, where the blood memory opens (the camp read again, as after a restart).
		void LevelFifty()
		{
			Account.Exp = 113200;
			Do("call CampMgr.Restart");
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			Do("call CampMgr.ViewBloodMemory");
			person.Wait(2f);
		}

		[Fact]
		public void ABloodMemoryBossFelledSetsTheSeasonsRecordAndRank()
		{
			LevelFifty();
			Do("click start");
			person.Wait(5f);
			Fight(40);
			person.Wait(2f);
			Assert.Contains("popup BLOODMEMORYSUCCESS: Rank 1", screen.ToString());
			// Values.Single fails unless exactly one blood memory record exists.
			Assert.Equal(1, Account.BloodMemory.Values.Single().try_count_new_record);
			Do("click button");
			person.Wait(4f);
			Do("call CampMgr.ViewBloodMemory");
			Do("click rank");
			Assert.Contains("Name: [color #E5BD80]Hero[/color]", Commands.VisibleTexts());
		}

		[Fact]
		public void ABloodMemoryOpensAtLevelFiftyAndEachTryPastTheFirstCostsMoreBone()
		{
			Do("call CampMgr.ViewBloodMemory");
			Do("click start");
			Assert.Contains("toast: The blood memory opens at level 50.", Commands.VisibleTexts());
			Do("click close");
			LevelFifty();
			// The first try is free.
			Assert.Contains("price: [sprite \"Icon_Bone\"] 0", Commands.VisibleTexts());
			Do("click start");
			person.Wait(5f);
			Do("click Pause");
			Do("click Exit");
			person.Wait(4f);
			Assert.Contains("== popup BLOODMEMORYFAIL", screen.ToString());
			Do("click OK");
			person.Wait(4f);
			Do("call CampMgr.ViewBloodMemory");
			Assert.Contains("price: [sprite \"Icon_Bone\"] 5", Commands.VisibleTexts());
			Do("click start");
			person.Wait(2f);
			// The second try costs 5 of the 100 bone.
			Assert.Equal(95, Account.Bone);
		}

		[Fact]
		public void AGuildRaidBossBeatenAddsItsDamageToTheRaid()
		{
			Do("call CampMgr.ViewGuild");
			Do("click tabCreate");
			Do("type guildName Brave");
			Do("click create");
			// The coin is set on the server before the screen is opened again, so the summon can
			// be paid for.
			Account.Guild.Coin = 200;	// the members' gifts
			Do("click close");
			Do("call CampMgr.ViewGuild");
			Do("click tabRaid");
			Do("click summonButton");
			Do("click progressButton");
			Do("click memberButton");
			person.Wait(4f);
			Fight(40);
			Assert.Contains("popup GUILDRAIDSUCCESS", screen.ToString());
			Assert.True(Account.Guild.Raid.Damage >= 400);	// the boss's health, and the last blow's overkill
			Assert.Contains("total: " + Account.Guild.Raid.Damage.ToString("N0"), Commands.VisibleTexts());
			// The one member's raid attack equals the raid's whole damage.
			Assert.Equal(Account.Guild.Raid.Damage, Account.Guild.Members[0].RaidAttack);
		}
	}
}
