using System.Linq;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The story from the altar: the prologue's tutorial steps, and the ending it opens.
	[Collection("Engine")]
	public class StoryTests : CampJob
	{
		[Fact]
		public void ThePrologueTeachesWalkingAndAttackingAndEndsWithKerr()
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
			for (int i = 0; i < 12 && !screen.ToString().Contains("popup PROLOGUEEND"); i++)
			{
				Do("click Attack1");
				person.Wait(1f);
			}

			Assert.Contains("popup PROLOGUEEND: The prologue is over.", screen.ToString());
			person.Wait(8f);
			Assert.True(server.Handlers.Accounts.Single().ClearedQuest(20100, 1));
			Do("call CampMgr.ViewAltar");
			Assert.Contains("Start #3 (dfButton) [tap]", Commands.VisibleTexts());
		}
	}
}
