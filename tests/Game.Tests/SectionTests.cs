using System;
using System.Collections.Generic;
using System.IO;
using Ire;
using Xunit;

namespace Game.Tests
{
	// Every camp section opens through CampMgr and closes again with the camp's close button, and nothing raises.
	[Collection("Engine")]
	public class SectionTests : CampJob
	{
		readonly TextWriter stderr = Console.Error;
		readonly StringWriter errors = new StringWriter();

		public SectionTests()
		{
			Console.SetError(errors);
		}

		public override void Dispose()
		{
			Console.SetError(stderr);
			base.Dispose();
		}

		[Fact]
		public void EverySectionOpensAndClosesWithTheCloseButton()
		{
			Assert.DoesNotContain("Exception", errors.ToString());
			var sections = new (string view, Func<CampMgr, Section> section)[]
			{
				("ViewBarracks", c => c.barracks), ("ViewShop", c => c.shop), ("ViewEventShop", c => c.shop),
				("ViewPostBox", c => c.postBox), ("ViewOption", c => c.option), ("ViewFriends", c => c.friends),
				("ViewGuild", c => c.guild), ("ViewAchievement", c => c.achievement), ("ViewGuide", c => c.guide),
				("ViewLoginEvent", c => c.loginEvent), ("ViewLeteGift", c => c.leteGift), ("ViewAltar", c => c.altar),
				("ViewDungeon", c => c.dungeon), ("ViewPlunder", c => c.plunder), ("ViewMine", c => c.mine),
				("ViewCatacomb", c => c.catacomb), ("ViewRefinery", c => c.refinery), ("ViewTemple", c => c.temple),
				("ViewGateOfEco", c => c.gateOfEco), ("ViewCrack", c => c.crack),
				("ViewDespair", c => c.despair), ("ViewBlackmarket", c => c.blackMarket), ("ViewSalvation", c => c.salvation),
				("ViewBloodMemory", c => c.bloodMemory), ("ViewCollectBooks", c => c.collectBooks), ("ViewWorldBoss worldBossTask", c => c.worldBoss),
			};
			var failures = new List<string>();
			foreach (var (view, section) in sections)
			{
				try
				{
					Do("call CampMgr." + view);
					Section shown = section(CampMgr.Instance);
					if (CampMgr.Instance.CurSection != shown || !shown.root.activeInHierarchy || !shown.panel.IsVisible)
						failures.Add(view + ": not shown " + CampMgr.Instance.CurSection + " " + shown.root.activeInHierarchy + shown.panel.IsVisible);
					Do("click close");
					if (CampMgr.Instance.CurSection != null || shown.root.activeSelf)
						failures.Add(view + ": not closed " + CampMgr.Instance.CurSection + " " + shown.root.activeSelf + " " + CampMgr.Instance.Close_Action?.Method);
				}
				catch (Exception e)
				{
					failures.Add(view + ": " + (e.InnerException ?? e));
				}
				if (errors.ToString().Contains("Exception"))
				{
					failures.Add(view + ": " + errors);
					errors.GetStringBuilder().Clear();
				}
			}
			Assert.True(failures.Count == 0, string.Join("\n", failures));
		}
	}
}
