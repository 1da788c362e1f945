using System;
using System.IO;
using System.Linq;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// Friends and guild, with two players: Hero's device (the camp job's) and a second device, Nova's, with its own
	// data folder against the same server.
	[Collection("Engine")]
	public class SocialTests : CampJob
	{
		readonly string second = Path.Combine(Path.GetTempPath(), "ire-job-" + Guid.NewGuid().ToString("N"));

		public override void Dispose()
		{
			base.Dispose();
			if (Directory.Exists(second))
				Directory.Delete(second, true);
		}

		// The second device: its first start creates Nova, a later one comes back to the camp.
		void Nova()
		{
			bool created = Directory.Exists(second);
			Directory.CreateDirectory(second);
			Scenes.Start(url, second);
			person.Wait(3f);
			if (created)
				Do("call UpdateGUI.TabToContinue");
			else
			{
				person.Call("CreateCharacterGUI.SetName", "Nova");
				person.Call("CreateCharacterGUI.SelectWeapon", "1");
				person.Call("CreateCharacterGUI.Create");
			}
			person.Wait(5f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		// Back to Hero's device.
		void Hero()
		{
			Scenes.Start(url, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			person.Wait(5f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		GameServer.Account Account(string name)
		{
			return server.Handlers.Accounts.Single(a => a.CharacterName == name);
		}

		// Nova asks Hero to be friends (from the search), then Hero's device is back.
		void NovaAsksHero()
		{
			Nova();
			Do("call CampMgr.ViewFriends");
			Do("type nickname Hero");
			Do("click search");
			Do("click Request");
			Hero();
		}

		[Fact]
		public void FindAndAsk()
		{
			Nova();
			Do("call CampMgr.ViewFriends");
			Assert.Contains("Name: [color #E5BD80]Hero[/color]", Commands.VisibleTexts());	// recommended

			Do("type nickname Nobody");
			Do("click search");
			Assert.Contains("toast: No player goes by that name.", Commands.VisibleTexts());
			Do("type nickname Hero");
			Do("click search");
			Do("click Request");
			Assert.Contains(Account("Hero").FriendRequests, r => r.FromSn == Account("Nova").CharacterSn);
			Assert.DoesNotContain("Request: Request [tap]", Commands.VisibleTexts());	// no longer recommended
		}

		[Fact]
		public void AnswerRequests()
		{
			NovaAsksHero();
			Do("call CampMgr.ViewFriends");
			Do("click Requests");
			Assert.Contains("Name: [color #E5BD80]Nova[/color]", Commands.VisibleTexts());

			Do("click Accept");
			Assert.DoesNotContain("Accept: Accept [tap]", Commands.VisibleTexts());
			Assert.Contains(Account("Hero").Friends, f => f.CharacterSn == Account("Nova").CharacterSn);
			Assert.Contains(Account("Nova").Friends, f => f.CharacterSn == Account("Hero").CharacterSn);
		}

		[Fact]
		public void Profile()
		{
			Nova();
			Hero();
			Do("call CampMgr.ViewFriends");
			Do("click Info");
			Do("click numbers");
			var texts = Commands.VisibleTexts();
			Assert.Contains("tip: [color #FFC21D][Nova][/color]", texts);
			Assert.Contains("LevelValue: 1", texts);
			Assert.Contains("Name #3: Training SMG", texts);
		}

		[Fact]
		public void SummonLimitReset()
		{
			NovaAsksHero();
			Do("call CampMgr.ViewFriends");
			Do("click Requests");
			Do("click Accept");
			DateTime summoned = DateTime.Now.AddHours(1);	// Nova was summoned: not again for an hour
			Account("Hero").Friends[0].SummonDate = summoned;

			Do("click resetSummon");
			Do("click OK");
			Assert.Contains("gem: 70", Commands.VisibleTexts());
			Assert.Contains("Name: [color #E5BD80]Nova[/color]", Commands.VisibleTexts());	// the friends, summonable again
			Assert.True(Account("Hero").Friends[0].SummonDate < summoned);
		}
	}
}
