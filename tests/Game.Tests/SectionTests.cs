/*
 * Standard error is redirected into a StringWriter by a field initializer, so it is already
 * captured when the CampJob base constructor starts the camp. The single test walks a table of
 * CampMgr view methods, each paired with a visibility check. It opens each section with a "call"
 * command, closes it with the close button and requires that no section is current afterwards.
 * Dispose puts the saved stream back before the base teardown, and the test ends by searching the
 * captured text for "Exception".
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// Every camp section opens through CampMgr and closes again with the camp's close button, and nothing raises.
	[Collection("Engine")]
	public class SectionTests : CampJob
	{
		// Standard error from before the camp starts (field initializers run before CampJob's constructor).
		readonly TextWriter stderr = Console.Error;
		/// <summary>
		/// Capture runs as a field initializer after stderr above has been read, so stderr keeps
		/// the stream that was set before; swapping these two fields would save the capturing
		/// writer instead.
		/// </summary>
		readonly StringWriter errors = Capture();

		static StringWriter Capture()
		{
			var writer = new StringWriter();
			Console.SetError(writer);
			return writer;
		}

		public override void Dispose()
		{
			// Restoring before base.Dispose sends any error output from the base teardown to the
			// real stream rather than to the writer.
			Console.SetError(stderr);
			base.Dispose();
		}

		static bool Shows(Section section)
		{
			// A section counts as shown only when it is the camp's current one, its root is active
			// in the hierarchy and its panel is visible; closing has to make at least one of these
			// false.
			return CampMgr.Instance.CurSection == section && section.root.activeInHierarchy && section.panel.IsVisible;
		}

		[Fact]
		public void EverySectionOpensAndClosesWithTheCloseButton()
		{
			// The first login's attendance and Lete's gift open by themselves.
			while (CampMgr.Instance.CurSection != null)
				Do("click close");

			CampMgr camp = CampMgr.Instance;
			// Each entry's first part is appended to "CampMgr." and may carry an argument, as the
			// world boss entry does; the guild, guide and arena server list entries use their own
			// checks in place of Shows.
			var sections = new List<(string view, Func<bool> shows)>
			{
				("ViewBarracks", () => Shows(camp.barracks)), ("ViewShop", () => Shows(camp.shop)),
				("ViewEventShop", () => Shows(camp.shop)), ("ViewPostBox", () => Shows(camp.postBox)),
				("ViewOption", () => Shows(camp.option)), ("ViewFriends", () => Shows(camp.friends)),
				("ViewGuild", () => GuildGUI.Instance != null && GuildGUI.Instance.panel.IsVisible),
				("ViewAchievement", () => Shows(camp.achievement)), ("ViewGuide", () => camp.CurSection == camp.guide),
				("ViewLoginEvent", () => Shows(camp.loginEvent)), ("ViewLeteGift", () => Shows(camp.leteGift)),
				("ViewAltar", () => Shows(camp.altar)), ("ViewDungeon", () => Shows(camp.dungeon)),
				("ViewPlunder", () => Shows(camp.plunder)), ("ViewMine", () => Shows(camp.mine)),
				("ViewCatacomb", () => Shows(camp.catacomb)), ("ViewRefinery", () => Shows(camp.refinery)),
				("ViewTemple", () => Shows(camp.temple)), ("ViewGateOfEco", () => Shows(camp.gateOfEco)),
				("ViewCrack", () => Shows(camp.crack)), ("ViewWorldBoss worldBossTask", () => Shows(camp.worldBoss)),
				("ViewDespair", () => Shows(camp.despair)), ("ViewBlackmarket", () => Shows(camp.blackMarket)),
				("ViewSalvation", () => Shows(camp.salvation)), ("ViewBloodMemory", () => Shows(camp.bloodMemory)),
				("ViewCollectBooks", () => Shows(camp.collectBooks)),
				("ViewArenaServerList", () => camp.arenaServerList.IsVisible),
			};
			foreach (var (view, shows) in sections)
			{
				Do("call CampMgr." + view);
				Assert.True(shows(), view + " shows");
				Do("click close");
				Assert.False(shows(), view + " closed");
				// Every close must leave no current section, so each view starts from the bare
				// camp.
				Assert.Null(camp.CurSection);
			}

			// This is a plain substring search over everything written to standard error during
			// the test.
			Assert.DoesNotContain("Exception", errors.ToString());
		}
	}
}
