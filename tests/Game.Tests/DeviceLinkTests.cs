using System.IO;
using System.Linq;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// Moving an account to another device (DeviceLink in the settings section).
	[Collection("Engine")]
	public class DeviceLinkTests : CampJob
	{
		[Fact]
		public void WithoutGooglePlayTheLinkButtonsStayOnTheFirstStep()
		{
			Do("call CampMgr.ViewOption");
			// Without Google Play neither button leaves the first step: no code field and no link
			// button appear.
			Do("click Export");
			Do("click Import");
			var texts = Commands.VisibleTexts();
			Assert.Contains("Export (dfButton) [tap]", texts);
			Assert.DoesNotContain("code_input (dfTextbox)", texts);
			Assert.DoesNotContain("LinkDiff (dfButton) [tap]", texts);
		}
	}

	// Device A signed in to Google Play from its first start: its export's code links device B (signed in as
	// another player) to A's character.
	[Collection("Engine")]
	public class DeviceLinkSignedInTests : CampJob
	{
		/// <summary>
		/// Device A is signed in as "g-hero" from its first start.
		/// </summary>
		public DeviceLinkSignedInTests() : base("1", "g-hero")
		{
		}

		[Fact]
		public void TheExportsCodeLinksDeviceBWhoseNextStartPlaysHero()
		{
			Do("call CampMgr.ViewOption");
			Do("click Export");
			Do("click LinkDiff");
			// The code is the text after the "code_output: " prefix.
			string code = Commands.VisibleTexts().Single(t => t.StartsWith("code_output: ")).Substring("code_output: ".Length);

			// device B, signed in as its own player, makes Nova
			GooglePlayConnection.Player = "g-nova";
			string second = SecondDevice("Nova");
			Do("call CampMgr.ViewOption");
			Do("click Import");
			Do("type code_input " + code);
			Do("click Link");

			// The restart uses the same state file; the link makes B's next start play Hero.
			Scenes.Start(url, second, null, server.StateFile);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			Assert.Contains("nickname: Hero", Commands.VisibleTexts());

			// a third player is recommended Hero once, and Nova, kept, with her own number
			GooglePlayConnection.Player = "g-cara";
			SecondDevice("Cara");
			Do("call CampMgr.ViewFriends");
			var recommended = Commands.VisibleTexts();
			// Hero shows exactly once even though two devices link to it.
			Assert.Single(recommended, "Name: [color #E5BD80]Hero[/color]");
			Assert.Contains("Name #2: [color #E5BD80]Nova[/color]", recommended);
			// There are three different character numbers: Hero, Nova and Cara. Linking B did not
			// remove Nova.
			Assert.Equal(3, server.Handlers.Accounts.Select(a => a.CharacterSn).Distinct().Count());
		}
	}
}
