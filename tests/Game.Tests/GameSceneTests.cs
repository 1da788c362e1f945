/*
 * xUnit tests in the shared "Engine" collection that play the game through CampJob's helpers and
 * check the results. Do sends one command (call, click or stick), person.Wait lets time pass, and
 * the checks read the visible texts, the screen and the server's one account. Most tests open the
 * altar, start its quest and play it to a success, fail or revive popup, then check what the
 * account holds. The pistol test plays the same quest with a job built from the argument "2".
 */
using System.Linq;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The game scene: a quest started from the altar and played by the HUD's pad to its result.
	[Collection("Engine")]
	public class GameSceneTests : CampJob
	{
		/// <summary>
		/// Single throws unless the server holds exactly one account, so every check here assumes a
		/// single player.
		/// </summary>
		GameServer.Account Account
		{
			get { return server.Handlers.Accounts.Single(); }
		}

		// Starts the altar's first quest and waits for its start.
		void StartQuest()
		{
			Do("call CampMgr.ViewAltar");
			Do("click Start");
			// The wait of four seconds gives the quest time to load before the tests click its
			// HUD.
			person.Wait(4f);
		}

		[Fact]
		public void AttackingTheGoblinsWinsTheQuest()
		{
			StartQuest();
			Assert.Contains("scene_name: Goblin Camp", Commands.VisibleTexts());
			// Seven attacks, half a second apart, then ten seconds for the goblins to fall and the
			// result popup to appear.
			for (int i = 0; i < 7; i++)
			{
				Do("click Attack1");
				person.Wait(0.5f);
			}
			person.Wait(10f);

			Assert.Contains("popup QUESTSUCCESS", screen.ToString());
			Assert.Contains("gold: +200 (+0)", Commands.VisibleTexts());
			// A win of +200 that ends at 1200 means the account held 1000 gold before the quest.
			Assert.Equal(1200, Account.Gold);
			Assert.True(Account.ClearedQuest(21001, 1));
			Do("click Cancel");
			person.Wait(3f);
			// The camp's gold label shows the new total only after the popup is closed and three
			// more seconds pass.
			Assert.Contains("gold: 1,200", Commands.VisibleTexts());
		}

		[Fact]
		public void LeavingFromThePauseMenuFailsTheQuest()
		{
			StartQuest();
			Do("click Pause");
			Do("click Exit");
			person.Wait(3f);

			Assert.Contains("popup QUESTFAIL", screen.ToString());
			// PlayingQuest is back to 0 once the quest is left.
			Assert.Equal(0, Account.PlayingQuest);
			Assert.False(Account.ClearedQuest(21001, 1));
		}

		[Fact]
		public void RunningOutOfTimeFailsTheQuest()
		{
			StartQuest();
			// The player walks for four seconds and stops. The 300-second wait then matches the
			// five-minute LimitTime the guide shows, so the timer reaches 00:00.
			Do("stick Move 0 -1");
			person.Wait(4f);
			Do("stick Move 0 0");
			person.Wait(300f);
			Assert.Contains("timer: 00:00", Commands.VisibleTexts());
			Assert.Contains("popup REVIVE", screen.ToString());

			// No revive is chosen, and eleven more seconds turn the REVIVE popup into a fail.
			person.Wait(11f);
			Assert.Contains("popup QUESTFAIL", screen.ToString());
			Assert.False(Account.ClearedQuest(21001, 1));
		}

		[Fact]
		public void AutoPlayWithTheEcoBlessingWinsTheQuest()
		{
			Do("call GateOfEcoTaskViewer.GetReward");
			Do("click OK");
			StartQuest();
			// The eco reward is claimed before the quest, and after that no input is sent, yet the
			// quest is still won within twenty seconds.
			person.Wait(20f);

			Assert.Contains("popup QUESTSUCCESS", screen.ToString());
			Assert.True(Account.ClearedQuest(21001, 1));
		}

		[Fact]
		public void TheTreasureBoxBehindThePlayerOpensByThePickerButton()
		{
			StartQuest();
			Do("stick Move 0 -1");
			Do("stick Move 0 0");
			Do("click picker");
			person.Wait(2f);
			Do("stick Move 0 1");
			Do("stick Move 0 0");
			// At most twenty attacks, and the loop stops as soon as the success popup is up.
			for (int i = 0; i < 20 && !screen.ToString().Contains("popup QUESTSUCCESS"); i++)
				Do("click Attack1");
			person.Wait(2f);

			Assert.Contains("popup QUESTSUCCESS", screen.ToString());
			Assert.Contains("Scrap metal | x1 | Scrap metal | x1", screen.ToString());
			// Both drops show in the popup, and none are left in PlayingDrops afterwards.
			Assert.Empty(Account.PlayingDrops);
		}

		[Fact]
		public void TheAltarsGuideShowsWhatAWinPaysAtTheCharactersLevel()
		{
			Account.Exp = 4900;	// level 12: 60% less than at Goblin Camp's RecommendLevel 1
			// The camp is restarted and its continue step passed, so the guide is opened only
			// after the changed Exp.
			Do("call CampMgr.Restart");
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			Do("call CampMgr.ViewAltar");
			Do("click Guide");

			Assert.Contains("Exp: 19", Commands.VisibleTexts());
			Assert.Contains("Gold: 79", Commands.VisibleTexts());
			Assert.Contains("LimitTime: 00:05:00", Commands.VisibleTexts());
		}

		[Fact]
		public void AGoblinSeizedFromBehindIsHurtByTheBackAttackAndTheQuestIsWonOnceItIsLetGo()
		{
			StartQuest();
			// First throws if no goblin reports IsBackAttackable.
			MonsterController goblin = UnityEngine.Object.FindObjectsOfType<MonsterController>().First(m => m.IsBackAttackable);
			PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
			// The player stands one unit behind the goblin and faces the same way.
			player.CachedTransform.position = goblin.CachedTransform.position - goblin.CachedTransform.forward;
			player.CachedTransform.forward = goblin.CachedTransform.forward;
			float health = goblin.HP.health;
			Do("click Attack1");	// the seize, its blow and its end
			// One click is enough: the goblin has lost health, and BackAttackTo is empty again.
			Assert.True(goblin.HP.health < health);
			Assert.Null(player.BackAttackTo);
			// let go, the goblins fight on and fall
			for (int i = 0; i < 20 && Commands.VisibleTexts().Contains("Attack1 (dfButton) [tap]"); i++)
				Do("click Attack1");
			person.Wait(10f);
			Assert.Contains("popup QUESTSUCCESS", screen.ToString());
		}

		[Fact]
		public void AGoblinCloseBehindIsABackAttacksTarget()
		{
			StartQuest();
			MonsterController goblin = UnityEngine.Object.FindObjectsOfType<MonsterController>().First(m => m.IsBackAttackable);
			PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
			// At 0.7 units behind, the lookup must still pick this goblin.
			player.CachedTransform.position = goblin.CachedTransform.position - goblin.CachedTransform.forward * 0.7f;
			player.CachedTransform.forward = goblin.CachedTransform.forward;
			Assert.Same(goblin, player.FindBackAttackTarget());
		}

		[Fact]
		public void GoblinsOfTheFairyTribeAttackThePlayer()
		{
			StartQuest();
			foreach (MonsterController goblin in UnityEngine.Object.FindObjectsOfType<MonsterController>())
				goblin.gameObject.layer = UnityEngine.LayerMask.NameToLayer("fairy");	// as SetAbility places Tribe.Fairy
			PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
			float health = player.HP.health;
			person.Wait(15f);
			Assert.True(player.HP.health < health);
		}

		[Fact]
		public void TheSkillButtonStartsItsCooldown()
		{
			StartQuest();
			Assert.Contains("Targeting (dfButton) [tap]", Commands.VisibleTexts());
			Do("click Skill1");

			// Right after the skill, the cooldown sprite's line starts at 0.9, and CheckCooltime
			// reports the skill not ready.
			Assert.Contains(Commands.VisibleTexts(), line => line.StartsWith("cooltime (dfSprite 0.9"));
			Assert.False(PlayerHUD.Instance.CheckCooltime(Command.Skill1));
		}

		[Fact]
		public void TheGoblinsKillThePlayerWhoRevivesWithAPotion()
		{
			// too little gem for the revive's gem price
			Account.Gem = 5;
			// The scene is started again after the gem change, and it waits through its continue
			// step before the quest.
			Scenes.Start(url, folder);
			person.Wait(3f);
			person.Call("UpdateGUI.TabToContinue");
			person.Wait(3f);
			StartQuest();
			// Up to 90 seconds of polling, one second each, for the goblins to kill the player.
			for (int i = 0; i < 90 && !screen.ToString().Contains("popup REVIVE"); i++)
				person.Wait(1f);
			person.Wait(1f);
			Assert.Contains("gold_price: [sprite \"Icon_Gold\"]Free", Commands.VisibleTexts());
			Do("click gem_button");
			Assert.Contains("toast: You do not have enough gems.", Commands.VisibleTexts());

			Do("click gold_button");
			person.Wait(2f);
			// The gold revive uses the potion, leaving 0 potions and 1 revival, and the attack
			// button returns.
			Assert.Equal(0, Account.PlayingRevivePotions);
			Assert.Equal(1, Account.PlayingRevivals);
			Assert.Contains("Attack1 (dfButton) [tap]", Commands.VisibleTexts());
		}
	}

	// A quest won with a ranged weapon: the pistols' shots, projectiles that fly at what they face.
	[Collection("Engine")]
	public class PistolsTests : CampJob
	{
		/// <summary>
		/// The test passes "2" to CampJob's constructor.
		/// </summary>
		public PistolsTests() : base("2")
		{
		}

		[Fact]
		public void ShootingTheGoblinsWinsTheQuest()
		{
			Do("call CampMgr.ViewAltar");
			Do("click Start");
			person.Wait(4f);
			// Up to forty shots, each half a second apart, and the loop stops once the Attack1
			// button is gone from the HUD.
			for (int i = 0; i < 40 && Commands.VisibleTexts().Contains("Attack1 (dfButton) [tap]"); i++)
			{
				Do("click Attack1");
				person.Wait(0.5f);
			}
			person.Wait(10f);

			Assert.Contains("popup QUESTSUCCESS", screen.ToString());
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(21001, 1));
		}
	}
}
