using System.Linq;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The story from the altar: the prologue's tutorial steps, and the ending it opens. The steps are timed as a
	// person plays them (person.Run: no settling second after each tap).
	[Collection("Engine")]
	public class StoryTests : CampJob
	{
		// Plays the prologue as each step asks: walk, attack, lock on (and change, and let go), walk on, use the skill,
		// guard Drako's blow, drink a potion, evade, then beat Kerr. Each step pauses the game (and lets go of the stick)
		// while its words show.
		void PlayPrologue()
		{
			Do("call CampMgr.ViewAltar");
			// Run, not Do: each step's timing counts from the tap.
			person.Run("click Start 2");
			person.Wait(11f);
			Assert.Contains("Move (dfButton) [tap]", Commands.VisibleTexts());
			// The attack button shows only once its step comes.
			Assert.DoesNotContain("Attack1 (dfButton) [tap]", Commands.VisibleTexts());

			// The stick stays held until the next step lets go of it.
			person.Run("stick Move 0 1");
			person.Wait(2f);
			Assert.Contains("speech: Tap Attack to strike.", Commands.VisibleTexts());
			person.Wait(4f);
			person.Run("click Attack1");
			Walk(4f);
			person.Wait(5f);
			person.Run("click Targeting");
			person.Wait(5f);
			person.Run("click Targeting");
			person.Wait(1f);
			person.Run("click Targeting");
			person.Wait(5f);
			person.Run("click Targeting");
			Walk(8f);
			person.Wait(5f);
			person.Run("click Skill1");
			person.Wait(1f);
			person.Run("click Skill1");
			Walk(8f);
			person.Wait(6f);
			person.Run("click Guard");
			person.Wait(16f);
			person.Run("click Portion");
			person.Wait(8f);
			person.Run("click Evade");
			person.Wait(2f);
			// Up to 40 attacks, a second apart, for Kerr to fall.
			Assert.Contains("popup PROLOGUEEND: The prologue is over.", AttackUntil("popup PROLOGUEEND", 40));
			person.Wait(8f);
		}

		void Walk(float seconds)
		{
			person.Run("stick Move 0 1");
			person.Wait(seconds);
			person.Run("stick Move 0 0");
		}

		// Attacks until the popup opens anew; the screen printed since.
		string AttackUntil(string popup, int times)
		{
			// Only the screen printed from here is searched. The ending test starts after the
			// prologue's own PROLOGUEEND has already been printed.
			int from = screen.ToString().Length;
			// Stops after the given number of taps even without the popup, and the caller's assert
			// then fails.
			for (int i = 0; i < times && !screen.ToString().Substring(from).Contains(popup); i++)
			{
				person.Run("click Attack1");
				person.Wait(1f);
			}
			return screen.ToString().Substring(from);
		}

		[Fact]
		public void ThePrologueTeachesWalkingAndAttackingAndEndsWithKerr()
		{
			PlayPrologue();

			// Single: Hero's is the only account on this server.
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(20100, 1));
			Do("call CampMgr.ViewAltar");
			// Clearing the prologue opens the third start button.
			Assert.Contains("Start #3 (dfButton) [tap]", Commands.VisibleTexts());
		}

		[Fact]
		public void TheEndingWarpsToKerrAfterDrakosBlow()
		{
			PlayPrologue();
			Do("call CampMgr.ViewAltar");
			person.Run("click Start 3");
			person.Wait(8f);
			Walk(3f);
			person.Wait(16f);
			Assert.Contains("popup PROLOGUEEND", AttackUntil("popup PROLOGUEEND", 30));
			person.Wait(8f);
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(20101, 1));
		}
	}
}
