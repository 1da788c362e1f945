/*
 * Each test plays the new character in the camp, where the first login shows the day's attendance
 * board and Lete gift board. It then checks what the mailbox, attendance, achievements and
 * collection books give. One test moves the server's shared static clock a day ahead, so Dispose
 * sets it back for the tests that follow.
 */
using System;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The mailbox, attendance and Lete gift, achievements and collection books, from a new character in the camp.
	[Collection("Engine")]
	public class MailTests : CampJob
	{
		public override void Dispose()
		{
			GameServer.Account.Clock = () => DateTime.Now;
			base.Dispose();
		}

		[Fact]
		public void TheFirstDaysMailsAreReceivedOneThenAllIntoTheGold()
		{
			Do("click close");	// the day's attendance board
			Do("click close");	// the day's Lete gift board
			Do("call CampMgr.ViewPostBox");
			Assert.Contains("Name: Attendance reward (day 1)", Commands.VisibleTexts());
			Assert.Contains("Name #2: Lete gift (day 1)", Commands.VisibleTexts());

			// The first mail alone adds 500 gold, taking 1,000 to 1,500; all_receive then takes
			// the rest, reaching 2,500, and hides the mail alert.
			Do("click Receive");
			Do("wait 2");
			Assert.Contains("gold: 1,500", Commands.VisibleTexts());
			Assert.Contains("Count #2: x500", Commands.VisibleTexts());	// the reward screen's gold
			Do("click all_receive");
			Do("wait 2");
			var texts = Commands.VisibleTexts();
			Assert.Contains("gold: 2,500", texts);
			Assert.DoesNotContain("Receive: Receive [tap]", texts);
			Assert.False(CampMgr.Instance.postAlram.IsVisible);
		}

		[Fact]
		public void TheFirstLoginOfTheNextDayMarksItsAttendanceAndLeteGiftDay()
		{
			// The clock is moved before Scenes.Start, so this login counts as the next day's
			// first.
			GameServer.Account.Clock = () => DateTime.Now.AddDays(1);
			Scenes.Start(url, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			Do("wait 3");
			Assert.Contains("Mark #2: Attended", Commands.VisibleTexts());
			Assert.DoesNotContain("Mark #3: Attended", Commands.VisibleTexts());

			Do("click close");
			Assert.Contains("Mark #2: Received", Commands.VisibleTexts());
		}

		[Fact]
		public void GoodsFromTheMailCompleteAnAchievementWhoseRewardIsTaken()
		{
			Do("call CampMgr.ViewPostBox");
			Do("click all_receive");
			Do("wait 2");
			Do("call CampMgr.ViewAchievement");
			// The mail's goods complete the first achievement; Button takes its reward, and the
			// next one, Collector 2, already counts 2 of 5.
			Assert.Contains("Progress: 1 / 1", Commands.VisibleTexts());

			Do("click Button");
			Do("wait 2");
			var texts = Commands.VisibleTexts();
			Assert.Contains("gem: 110", texts);
			Assert.Contains("Name: Collector 2", texts);
			Assert.Contains("Progress: 2 / 5", texts);	// the reward is goods too
		}

		[Fact]
		public void ACollectedBooksRewardIsTakenAndItsNextGradeShowsItsRoutes()
		{
			Do("click close");
			Do("click close");
			Do("call CampMgr.ViewCollectBooks");
			Do("wait 2");
			Assert.Contains("labelMainWeaponCount: 0 / 2", Commands.VisibleTexts());

			Do("click Weapons");
			// Taking the weapon book's reward raises its grade to C, and its count reads 1 of 2
			// once back on the main page.
			Do("click Get");
			Do("wait 1");
			Assert.Contains("Grade: C", Commands.VisibleTexts());
			Do("click Item");
			Assert.Contains("labelTitle #2: Shop", Commands.VisibleTexts());

			Do("click Back");
			Do("click Back");
			Assert.Contains("labelMainWeaponCount: 1 / 2", Commands.VisibleTexts());
			Do("click close");
			Assert.DoesNotContain("Weapons: Weapons [tap]", Commands.VisibleTexts());
		}
	}
}
