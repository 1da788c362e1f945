using System.Linq;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The story from the altar: the prologue's tutorial steps, and the ending it opens.
	[Collection("Engine")]
	public class StoryTests : CampJob
	{
		// Plays the prologue as it asks: walk to the light, attack, then beat Kerr.
		void PlayPrologue()
		{
			Do("call CampMgr.ViewAltar");
			Do("click Start 2");
			person.Wait(10f);
			Assert.Contains("Move (dfButton) [tap]", Commands.VisibleTexts());
			Assert.DoesNotContain("Attack1 (dfButton) [tap]", Commands.VisibleTexts());

			Do("stick Move 0 1");
			person.Wait(1f);
			Assert.Contains("speech: Tap Attack to strike.", Commands.VisibleTexts());
			person.Wait(6f);
			Do("click Attack1");
			Do("stick Move 0 1");
			person.Wait(2f);
			Do("stick Move 0 0");
			AttackUntil("popup PROLOGUEEND", 12);
			person.Wait(8f);
		}

		int Occurrences(string text)
		{
			return screen.ToString().Split(text).Length - 1;
		}

		void AttackUntil(string popup, int times)
		{
			for (int i = 0; i < times && !screen.ToString().Contains(popup); i++)
			{
				Do("click Attack1");
				person.Wait(1f);
			}
		}

		[Fact]
		public void ThePrologueTeachesWalkingAndAttackingAndEndsWithKerr()
		{
			PlayPrologue();

			Assert.Contains("popup PROLOGUEEND: The prologue is over.", screen.ToString());
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(20100, 1));
			Do("call CampMgr.ViewAltar");
			Assert.Contains("Start #3 (dfButton) [tap]", Commands.VisibleTexts());
		}

		[Fact]
		public void TheEndingWarpsToKerrAfterDrakosBlow()
		{
			PlayPrologue();
			Do("call CampMgr.ViewAltar");
			Do("click Start 3");
			person.Wait(8f);
			Do("stick Move 0 1");
			person.Wait(3f);
			Do("stick Move 0 0");
			person.Wait(6f);
			Do("stick Move 0 1");
			person.Wait(3f);
			Do("stick Move 0 0");
			person.Wait(10f);
			int ends = Occurrences("popup PROLOGUEEND");
			for (int i = 0; i < 14 && Occurrences("popup PROLOGUEEND") == ends; i++)
			{
				Do("click Attack1");
				person.Wait(1f);
			}

			Assert.Equal(2, Occurrences("popup PROLOGUEEND"));
			person.Wait(8f);
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(20101, 1));
		}
	}
}
