/*
 * Each test switches the one engine between two devices by restarting the scenes: Hero's data
 * folder from CampJob, and a fresh temporary folder for Nova that Dispose deletes. Both devices
 * talk to the same server, whose account objects the tests read and edit directly to set up states
 * (summon dates, guild members, coin, posts, raids) and to check results. Nova and Hero each
 * restart on their folder and must end in the Camp scene, so every UI step after one of them acts
 * as that player. Account reads server state whichever device is active. Server edits made while a
 * device is running show only after the next restart or a screen reload, so the tests edit first
 * and then call Hero or reopen the tab.
 */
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
		/// <summary>
		/// The GUID makes the folder unique to each test instance, so no run finds another's Nova.
		/// </summary>
		readonly string second = Path.Combine(Path.GetTempPath(), "ire-job-" + Guid.NewGuid().ToString("N"));

		public override void Dispose()
		{
			// The folder is removed after the base teardown, and only if some Nova call created
			// it.
			base.Dispose();
			if (Directory.Exists(second))
				Directory.Delete(second, true);
		}

		// The second device: its first start creates Nova, a later one comes back to the camp.
		void Nova()
		{
			// Existence is checked before CreateDirectory: a folder left by an earlier call means
			// Nova already exists and the start needs only a tap; on the first call the character
			// is created.
			bool created = Directory.Exists(second);
			Directory.CreateDirectory(second);
			Scenes.Start(url, second);
			person.Wait(3f);
			if (created)
				Do("call UpdateGUI.TabToContinue");
			else
			{
				// person.Call takes the method and its arguments separately, unlike Do's single
				// command string.
				person.Call("CreateCharacterGUI.SetName", "Nova");
				person.Call("CreateCharacterGUI.SelectWeapon", "1");
				person.Call("CreateCharacterGUI.Create");
			}
			person.Wait(5f);
			// Either branch has to reach the Camp scene, or the test fails here.
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		// Back to Hero's device.
		void Hero()
		{
			// Hero's folder holds an existing character, so a tap after the restart is enough to
			// reach the camp.
			Scenes.Start(url, folder);
			person.Wait(3f);
			Do("call UpdateGUI.TabToContinue");
			person.Wait(5f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		GameServer.Account Account(string name)
		{
			// Single throws unless exactly one account has that name.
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
			// Callers continue as Hero, with Nova's request pending on the server.
			Hero();
		}

		[Fact]
		public void FindAndAsk()
		{
			Nova();
			Do("call CampMgr.ViewFriends");
			Assert.Contains("Name: [color #E5BD80]Hero[/color]", Commands.VisibleTexts());	// recommended
			Assert.Contains(Commands.VisibleTexts(), t => t.StartsWith("Time: ") && t.EndsWith(" s ago"));	// logged in just now

			Do("type nickname Nobody");
			Do("click search");
			Assert.Contains("toast: No player goes by that name.", Commands.VisibleTexts());
			Do("type nickname Hero");
			Do("click search");
			Do("click Request");
			// The request is stored on Hero's server account with Nova's character sn as its
			// sender.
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
			// Acceptance puts each player on the other's friend list, as the two checks show.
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
			// With the summon date an hour ahead, Hero cannot summon Nova until the reset.
			DateTime summoned = DateTime.Now.AddHours(1);	// Nova was summoned: not again for an hour
			Account("Hero").Friends[0].SummonDate = summoned;

			Do("click resetSummon");
			Do("click OK");
			// The reset cost 30 gem, 100 to 70, and moved the date earlier.
			Assert.Contains("gem: 70", Commands.VisibleTexts());
			Assert.Contains("Name: [color #E5BD80]Nova[/color]", Commands.VisibleTexts());	// the friends, summonable again
			Assert.True(Account("Hero").Friends[0].SummonDate < summoned);
		}
	
		// Hero founds the guild Brave from the guild screen.
		void CreateBrave()
		{
			Do("call CampMgr.ViewGuild");
			Do("click tabCreate");
			Do("type guildName Brave");
			Do("click create");
		}

		// Nova is in Hero's guild, as a member (as the master's acceptance leaves it).
		void NovaJoinsBrave()
		{
			GameServer.Guild guild = Account("Hero").Guild;
			GameServer.Account nova = Account("Nova");
			// The server state is edited directly; the delegation checks below show grade 0 for
			// the master and 2 for an ordinary member.
			guild.Members.Add(new GameServer.GuildMember { CharacterSn = nova.CharacterSn });
			nova.GuildSn = guild.GuildSn;
			nova.GuildGrade = 2;
		}

		[Fact]
		public void GuildCreateBrowseSearchJoin()
		{
			CreateBrave();
			// Founding cost 50 gem, 100 to 50, and the guild starts at 1 of 10 members with a
			// guild chat channel.
			Assert.Contains("gem: 50", Commands.VisibleTexts());
			Assert.Contains("guildMembers: Members 1 / 10", Commands.VisibleTexts());
			Assert.NotNull(Ire.ChatMgr.GetChatChannel(Ire.ChatMgr.ChannelType.Guild));

			Nova();
			Do("call CampMgr.ViewGuild");
			Assert.Contains("Name: Brave (Master: Hero)", Commands.VisibleTexts());
			// The partial name "Bra" is enough to find Brave.
			Do("type text Bra");
			Do("click search");
			Do("click Members");
			Assert.Contains("Nickname: Lv 1 Hero", Commands.VisibleTexts());
			Do("click closeMembers");
			Do("click Join");
			Assert.Contains("toast: Your request to join has been sent.", Commands.VisibleTexts());
			Do("click Join");
			// Waiting lets the first toast expire, so the text read is the second one.
			person.Wait(1f);	// the first toast's time is up
			Assert.Contains("toast: You have already asked to join this guild.", Commands.VisibleTexts());

			Hero();
			Do("call CampMgr.ViewGuild");
			Do("click acceptButton");
			Assert.Contains("Nickname: Nova", Commands.VisibleTexts());
			Do("click Accept");
			Do("click close");
			Assert.Contains("guildMembers: Members 2 / 10", Commands.VisibleTexts());
			Assert.Equal(Account("Hero").GuildSn, Account("Nova").GuildSn);
		}

		[Fact]
		public void AFullGuildRefusesToTakeARequest()
		{
			CreateBrave();
			// With the limit at 1 and Hero its only member, the guild is full, and no join request
			// is stored.
			Account("Hero").Guild.LimitCount = 1;
			Nova();
			Do("call CampMgr.ViewGuild");
			Do("click Join");
			Assert.Contains("toast: The guild is full.", Commands.VisibleTexts());
			Assert.Empty(Account("Hero").Guild.Joins);
		}

		[Fact]
		public void GuildInfo()
		{
			// The experience is set before Hero restarts, so the camp reads level 30.
			Account("Hero").Exp = 38200;	// level 30, which donations need
			Hero();
			CreateBrave();
			Do("type keyboard \"Raid at nine\"");
			Do("click noticeModify");
			Do("click introduceButton");
			Do("type keyboard \"We fight well\"");
			Do("click enter");
			Do("click change");
			Do("click guildAttendance");
			Assert.Contains("guildPoint: (10)", Commands.VisibleTexts());

			Do("click donateButton");
			// Dragging the slider to 1 donates all 1,000 gold, which takes the guild points from
			// 10 to 15 and gold to 0.
			Do("drag goldAmountSlider 1");
			Do("click donateGold");
			Do("click close");
			Assert.Contains("guildPoint: (15)", Commands.VisibleTexts());
			Assert.Contains("gold: 0", Commands.VisibleTexts());
			Account("Hero").Guild.Coin = 100;	// the coin the next member limit step costs
			// The restart makes the client read the coin; the extension then spends all 100,
			// taking the limit from 10 to 15.
			Hero();
			Do("call CampMgr.ViewGuild");
			Do("click extendButton");
			Do("click OK");
			var texts = Commands.VisibleTexts();
			Assert.Contains("guildMembers: Members 1 / 15", texts);
			Assert.Contains("guildNotice: Raid at nine", texts);
			Assert.Equal("We fight well", Account("Hero").Guild.Introduce);
			Assert.Equal(0, Account("Hero").Guild.Coin);
		}

		[Fact]
		public void GuildRewards()
		{
			CreateBrave();
			// A rank-reward post of 20 gem: with 50 left after founding, receiving it shows 70,
			// and the rank reward later adds 50 for 120.
			Account("Hero").Guild.Posts.Add(new GameServer.GuildPost { PostSn = 1, PostType = 4, RewardType = 3, RewardCount = 20 });
			Hero();
			Do("call CampMgr.ViewGuild");
			Assert.Contains("Title: Guild rank reward", Commands.VisibleTexts());
			Do("click Button");
			Do("wait 2");
			Assert.Contains("gem: 70", Commands.VisibleTexts());
			Do("click closePosts");

			Do("click levelRewardButton");
			Do("click Receive");
			// The level reward puts item 97001 into Hero's inventory.
			Assert.Contains(Account("Hero").Inventory, i => i.item_index == 97001);
			Do("click reward");	// the reward screen, shown

			Do("click close");
			Do("click rankButton");
			Assert.Contains("Guild: Brave", Commands.VisibleTexts());
			Do("click close");
			Do("click rankRewardButton");
			Do("click Receive");
			Do("wait 2");
			Assert.Contains("gem: 120", Commands.VisibleTexts());
		}

		[Fact]
		public void GuildMembers()
		{
			CreateBrave();
			Nova();
			NovaJoinsBrave();
			Hero();
			Do("call CampMgr.ViewGuild");
			Do("click tabMembers");
			Assert.Contains("Class #2: Member", Commands.VisibleTexts());
			Do("click Demotion");
			Do("click OK");
			Assert.Contains("Class #2: Vice master", Commands.VisibleTexts());
			Do("click Delegate");
			Do("click OK");
			// After the grade change and the delegation, Nova is master (0) and Hero an ordinary
			// member (2).
			Assert.Equal(0, Account("Nova").GuildGrade);
			Assert.Equal(2, Account("Hero").GuildGrade);

			Do("click tabInfo");
			Do("click leaveButton");
			Do("click OK");
			Assert.Contains("Name: Brave (Master: Nova)", Commands.VisibleTexts());
			// Leaving after the delegation clears Hero's guild sn, and the listing names Nova as
			// master.
			Assert.Equal(0, Account("Hero").GuildSn);

			Nova();
			Do("call CampMgr.ViewGuild");
			Do("click leaveButton");
			Do("click OK");
			// When the last member leaves, no account keeps a guild.
			Assert.DoesNotContain(server.Handlers.Accounts, a => a.Guild != null);
		}
	
		[Fact]
		public void GuildRaidScreen()
		{
			CreateBrave();
			Nova();
			NovaJoinsBrave();
			// 200 coin; summoning the raid boss takes 50, leaving the 150 checked below.
			Account("Hero").Guild.Coin = 200;
			Hero();
			Do("call CampMgr.ViewGuild");
			Do("click tabRaid");
			Assert.Contains("summonName: Ogre chief", Commands.VisibleTexts());
			Do("click summonButton");
			Assert.Contains("progressHPLabel: 100,000 / 100,000", Commands.VisibleTexts());
			Assert.Equal(150, Account("Hero").Guild.Coin);
			Do("click progressButton");
			Assert.Contains("Name: Nova", Commands.VisibleTexts());
			Do("click close");

			GameServer.Guild guild = Account("Hero").Guild;
			// Damage equal to the boss's 100,000 health marks the raid cleared once the tab
			// reloads.
			guild.Raid.Damage = 100000;	// the members' raids beat the boss
			guild.Members[0].RaidAttack = 600;
			Do("click tabInfo");
			Do("click tabRaid");
			Assert.Contains("resultTitle: Raid cleared", Commands.VisibleTexts());
			Do("click resultRanking");
			Assert.Contains("Contribution: 600 (0)", Commands.VisibleTexts());
			Do("click close");
			Do("click resultButton");
			// The cleared raid's result reward gives 2 of item 96101.
			Assert.Contains(Account("Hero").Inventory, i => i.item_index == 96101 && i.item_count == 2);
			Do("click reward");

			// A summon two days back has run out, so the result button closes the raid and the
			// summon screen returns.
			guild.Raid.Summoned = DateTime.Now.AddDays(-2);	// its time is over: it can be closed
			Do("click tabInfo");
			Do("click tabRaid");
			Do("click resultButton");
			Assert.Contains("summonName: Ogre chief", Commands.VisibleTexts());
			Assert.Null(Account("Hero").Guild.Raid);
		}
	}
}
