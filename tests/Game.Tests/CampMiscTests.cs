/*
 * Runs three camp jobs on the character that CampJob makes: the settings screen with a language
 * change and restart, a nickname change with a ticket item, and the notice, guide and community
 * pages. For the nickname job the test stops the game server, edits its state file and starts a
 * second server on that file. The second server is kept in next so that Dispose can stop it before
 * the base class stops the first server and deletes the folder. StartAgain restarts the device on
 * a given server and taps through to the camp.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Ire;
using Ire.Host;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	// The camp's own jobs: settings, the nickname change, and the notice, guide and community pages.
	[Collection("Engine")]
	public class CampMiscTests : CampJob
	{
		/// <summary>
		/// This is null unless a test starts a second server, which is why Dispose checks it.
		/// </summary>
		GameServer.Server next;

		public override void Dispose()
		{
			if (next != null)
				next.Stop();
			base.Dispose();
		}

		// The device starts again with the server the accounts were kept for, and taps through to the camp.
		void StartAgain(string serverUrl)
		{
			// The same data folder is used as the first start, so the device is the one whose
			// account the server holds.
			Scenes.Start(serverUrl, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			person.Wait(3f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void SettingsAreKeptAndKoreanRestartsTheCampInKorean()
		{
			Do("call CampMgr.ViewOption");
			Do("drag bgm 0.3");
			Do("click useVibrate");
			Do("click allPush");
			Do("click close");
			Do("call CampMgr.ViewOption");
			Assert.Contains("allPush (dfCheckbox off) [tap]", Commands.VisibleTexts());
			// Choosing Korean asks for a restart, and OK returns to the Update scene. The start
			// that follows shows the Korean wait popup and the settings that were kept.
			Do("click KR");
			Assert.Contains("== popup TWO: Settings | The change applies after a restart. Restart now?", screen.ToString());
			Do("call Popup.OnOK");
			Assert.Equal("Update", SceneManager.GetActiveScene().name);

			StartAgain(url);
			Assert.Contains("== popup WAITFORSERVER: 잠시 기다려 주세요 | 서버와 통신하는 중입니다...", screen.ToString());
			Do("call CampMgr.ViewOption");
			var option = Commands.VisibleTexts();
			Assert.Contains("bgm (dfSlider 0.3)", option);
			Assert.Contains("useVibrate (dfCheckbox off) [tap]", option);
			Assert.Contains("allPush (dfCheckbox off) [tap]", option);
			Assert.Contains("nightPush (dfCheckbox off) [tap]", option);
		}

		[Fact]
		public void ANicknameTicketRenamesTheCharacterToANameNoOneHolds()
		{
			// The device's account gets a nickname ticket, and another character holds the name "Taken".
			server.Stop();
			// The state file maps device keys to accounts. Its first entry is taken as this
			// device's account, and a clone of it under a new key, number and name becomes the
			// account that holds "Taken".
			JsonObject accounts = JsonNode.Parse(File.ReadAllText(server.StateFile)).AsObject();
			JsonObject hero = accounts.First().Value.AsObject();
			JsonObject other = hero.DeepClone().AsObject();
			other["DeviceKey"] = "device:other";
			other["CharacterSn"] = 99;
			other["CharacterName"] = "Taken";
			accounts.Add("device:other", other);
			// The ticket, item 97450, is added at serial 2, and LastInvenSn is raised to that
			// serial; FindItem(97450, 2) below looks it up by the same pair.
			hero["LastInvenSn"] = 2;
			hero["Inventory"].AsArray().Add(new JsonObject { ["inven_sn"] = 2, ["item_index"] = 97450, ["item_type"] = 52, ["item_count"] = 1, ["items_skill"] = new JsonArray(), ["items_socket"] = new JsonArray() });
			File.WriteAllText(server.StateFile, accounts.ToJsonString());
			next = new GameServer.Server { StateFile = server.StateFile };
			string nextUrl = next.Start(0);
			StartAgain(nextUrl);

			// The ticket picked in the barracks (what its slot's SelectItem keeps, without the item panel), then its use button.
			Do("call CampMgr.ViewBarracks");
			// curItem is private, so reflection sets it on the current section, which is the
			// Barracks opened just before.
			typeof(Barracks).GetField("curItem", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(CampMgr.Instance.CurSection, Player.Instance.InvenMgr.FindItem(97450, 2));
			Do("call Barracks.ItemUse");
			Assert.Contains("== popup CHANGENICKNAME", screen.ToString());
			Do("type field Taken");
			Do("call ChangeNicknamePopup.OnOK");
			// The other account holds "Taken", so it is refused; the field is typed again and
			// "Nova" goes through.
			Assert.Contains("toast: This nickname is already in use.", Commands.VisibleTexts());
			Do("type field Nova");
			Do("call ChangeNicknamePopup.OnOK");
			Assert.Contains("== popup ONE: Change nickname | Your nickname has been changed.", screen.ToString());
			Do("call Popup.OnOK");

			StartAgain(nextUrl);
			Assert.Contains("nickname: Nova", Commands.VisibleTexts());
			// After another start the ticket is gone, so using it was recorded by the server.
			Assert.Null(Player.Instance.InvenMgr.FindItem(97450, 2));
		}

		[Fact]
		public void NoticeGuideAndCommunityOpenTheirPagesAndTheCampStays()
		{
			var pages = new List<string>();
			// The handler is kept in a variable so that the same delegate can be removed in
			// finally, which leaves no listener on the shared Engine for later tests.
			System.Action<string> opened = pages.Add;
			Engine.PageOpened += opened;
			try
			{
				Do("call CampMgr.ViewNotice");
				Do("call CampMgr.ViewGuide");
				Assert.IsType<GuideSection>(CampMgr.Instance.CurSection);
				Do("click close");
				Assert.IsNotType<GuideSection>(CampMgr.Instance.CurSection);
				Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
				Do("call CampMgr.ViewCommunity");
			}
			finally
			{
				Engine.PageOpened -= opened;
			}
			// Each page is recorded by how it opens: the notice in a browser, the guide in a web
			// view, and the community as the cafe home.
			Assert.Equal(new[] { "browser http://www.studio.example/main/Notice", "web view http://notice.ire.example/Guide/GuideList/EN", "cafe en home" }, pages);
			Assert.Contains("nickname: Hero", Commands.VisibleTexts());
		}
	}
}
