using System.Linq;
using UnityEngine;
using static Ire.Host.BarracksScene;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene holds for the friends section and the player profile, what the guild scene holds
	/// (GuildGUI and its tabs), and the list prefabs these screens load.
	/// </summary>
	public static class Social
	{
		// The profile's numbers (UserInformation reads the labels' names).
		static readonly string[] ProfileValues =
		{
			"Name", "LevelValue", "ExpValue", "HPValue", "STValue", "AttackValue", "ElementValue", "AbnormalValue", "CriticalValue",
			"ForceValue", "DefenseValue", "StabilityValue", "FireResistValue", "WindResistValue", "ElectronicResistValue", "DarknessResistValue"
		};

		/// <summary>Builds the friends and guild sections and the profile under the camp manager (while the camp scene is built).</summary>
		public static void Build(CampMgr camp)
		{
			camp.friends = Friends(camp);
			camp.guild = Section<GuildSection>(camp, "guild");
			Profile(camp);
		}

		static T Section<T>(CampMgr camp, string name) where T : Section
		{
			var section = Child<T>(camp.gameObject, name);
			section.root = new GameObject("root");
			section.root.transform.SetParent(section.transform, false);
			section.panel = Child<dfPanel>(section.root, "panel");
			return section;
		}

		// The friends section: a tab strip (recommend and search, requests), the search box and button, and the
		// summon limit reset button.
		static FriendsSection Friends(CampMgr camp)
		{
			var friends = Section<FriendsSection>(camp, "friends");
			var nickname = Child<dfTextbox>(friends.panel.gameObject, "nickname");
			var search = Child<dfButton>(friends.panel.gameObject, "search");
			search.Text = "Search";
			friends.request_alram = Child<dfSprite>(friends.panel.gameObject, "request_alram");
			Tabs(friends.panel, "tabs", 2, (page, i) =>
			{
				if (i == 0)
				{
					var recommend = page.gameObject.AddComponent<RecommendFriendsTabControl>();
					recommend.friends = friends;
					recommend.nickname = nickname;
					recommend.search = search;
					Bind(search, recommend, "FindFriend");
					return "Recommend";
				}
				page.gameObject.AddComponent<RequestFriendsTabControl>().friends = friends;
				return "Requests";
			});
			var reset = Child<dfButton>(friends.panel.gameObject, "resetSummon");
			reset.Text = "Reset summons";
			Bind(reset, friends, "ResetSummon");
			return friends;
		}

		// Another player's profile, hidden until a screen opens it: name, numbers (shown by a button), worn items
		// and skills, and a friend request button.
		static void Profile(CampMgr camp)
		{
			var info = Child<UserInformation>(camp.gameObject, "user_information");
			info.panel = Child<dfPanel>(info.gameObject, "panel");
			info.tip = Child<dfLabel>(info.panel.gameObject, "tip");
			info.ability = Child<dfPanel>(info.panel.gameObject, "ability");
			foreach (string value in ProfileValues)
				Child<dfLabel>(info.ability.gameObject, value);
			info.item_list = Child<dfScrollPanel>(info.panel.gameObject, "item_list");
			info.skill_list = Child<dfScrollPanel>(info.panel.gameObject, "skill_list");
			var toggle = Child<dfButton>(info.panel.gameObject, "numbers");
			toggle.Text = "Numbers";
			Bind(toggle, info, "ToggleInfo");
			var request = Child<dfButton>(info.panel.gameObject, "request");
			request.Text = "Request";
			Bind(request, info, "RequestFriend");
			info.panel.IsVisible = false;
		}

		/// <summary>
		/// Builds the guild scene's GuildGUI (while the scene is built): the no-guild panel (list and creation tabs) and the
		/// guild panel (information, members, raid tabs), the buttons that switch them, and each tab's parts and screens.
		/// </summary>
		public static void Guild()
		{
			var gui = new GameObject("GuildGUI").AddComponent<GuildGUI>();
			gui.panel = gui.gameObject.AddComponent<dfPanel>();
			gui.listPanel = Child<dfPanel>(gui.gameObject, "listPanel");
			gui.guildPanel = Child<dfPanel>(gui.gameObject, "guildPanel");
			gui.listTab = List(Pane<GuildListTabControl>(gui.listPanel, "listTab"), gui.panel);
			gui.inceptionTab = Inception(Pane<GuildInceptionTabControl>(gui.listPanel, "inceptionTab"), gui.panel);
			gui.infoTab = Info(Pane<GuildInfoTabControl>(gui.guildPanel, "infoTab"), gui.panel);
			gui.memberTab = Pane<GuildMemberTabControl>(gui.guildPanel, "memberTab");
			Child<dfScrollPanel>(gui.memberTab.gameObject, "members").Height = 400;
			gui.raidTab = Raid(Pane<GuildRaidTabControl>(gui.guildPanel, "raidTab"), gui.infoTab.reward_confirm);
			Button(gui.listPanel, "tabList", gui, "ViewList");
			Button(gui.listPanel, "tabCreate", gui, "ViewInception");
			Button(gui.guildPanel, "tabInfo", gui, "ViewInfo");
			Button(gui.guildPanel, "tabMembers", gui, "ViewMembers");
			Button(gui.guildPanel, "tabRaid", gui, "ViewRaid");
		}

		// A tab of the guild screen: its script on a panel, hidden until GuildGUI selects it.
		static T Pane<T>(dfPanel parent, string name) where T : GuildTabControl
		{
			var pane = Child<dfPanel>(parent.gameObject, name);
			pane.IsVisible = false;
			return pane.gameObject.AddComponent<T>();
		}

		// A button that calls the method, showing its name.
		static dfButton Button(dfControl parent, string name, Component target, string method)
		{
			var button = Child<dfButton>(parent.gameObject, name);
			button.Text = name;
			Bind(button, target, method);
			return button;
		}

		// A screen over the guild's tabs: its script, its controls (named after its fields) on its hidden panel.
		static T Screen<T>(dfPanel parent, string name) where T : Component
		{
			var panel = Hidden(parent.gameObject, name);
			var screen = panel.gameObject.AddComponent<T>();
			Parts(screen, panel);
			return screen;
		}

		// The guild list: the search box and button, the list, and the screen of another guild's members.
		static GuildListTabControl List(GuildListTabControl tab, dfPanel gui)
		{
			Child<dfScrollPanel>(tab.gameObject, "guilds").Height = 400;
			tab.text = Child<dfTextbox>(tab.gameObject, "text");
			tab.button = Button(tab.GetComponent<dfPanel>(), "search", tab, "SearchGuildList");
			tab.memberConfirm = Screen<GuildMemberConfirm>(gui, "guildMembers");
			Button(tab.memberConfirm.panel, "closeMembers", tab.memberConfirm, "Colose");
			return tab;
		}

		// The guild creation: emblem, name box, introduction (typed on the keyboard), the emblem picker and the create button.
		static GuildInceptionTabControl Inception(GuildInceptionTabControl tab, dfPanel gui)
		{
			Parts(tab, tab.GetComponent<dfPanel>());
			tab.emblemSelector = Screen<GuildEmblemSelector>(gui, "emblemSelector");
			for (int i = 1; i <= Emblems; i++)
				Child<dfSprite>(tab.emblemSelector.emblems.gameObject, "emblem" + i);
			Button(tab.GetComponent<dfPanel>(), "emblem", tab, "ChangeEmblem");
			Button(tab.GetComponent<dfPanel>(), "introduce", tab, "EnterIntroduce");
			Button(tab.GetComponent<dfPanel>(), "create", tab, "InceptionGuild");
			return tab;
		}

		// The emblems a guild can take.
		const int Emblems = 3;

		// The guild information: its labels and buttons, and the screens it opens (donation, join requests, ranks,
		// rank rewards, level rewards, settlement posts, the reward confirm).
		static GuildInfoTabControl Info(GuildInfoTabControl tab, dfPanel gui)
		{
			var pane = tab.GetComponent<dfPanel>();
			tab.noticeModify = Button(pane, "noticeModify", tab, "ChangeNotice");
			Parts(tab, pane);
			foreach (var button in new[] { tab.guildAttendance, tab.extendButton, tab.acceptButton, tab.introduceButton, tab.leaveButton })
				button.Text = button.name;
			Bind(tab.guildAttendance, tab, "Attendance");
			Bind(tab.extendButton, tab, "ExtendMemberLimit");
			Bind(tab.acceptButton, tab, "AcceptJoin");
			Bind(tab.introduceButton, tab, "ChangeIntroduce");
			Bind(tab.leaveButton, tab, "Leave");
			Button(pane, "donateButton", tab, "Donate");
			Button(pane, "levelRewardButton", tab, "LevelReward");
			Button(pane, "rankButton", tab, "Rank");
			Button(pane, "rankRewardButton", tab, "RankReward");

			tab.reward_confirm = Reward(gui);
			tab.donate = Screen<DonateGuildCoin>(gui, "donate");
			foreach (var slider in new[] { tab.donate.goldAmountSlider, tab.donate.boneAmountSlider, tab.donate.gemAmountSlider })
				slider.MaxValue = 100;
			Button(tab.donate.panel, "donateGold", tab.donate, "DonateByGold");
			Button(tab.donate.panel, "donateBone", tab.donate, "DonateByBone");
			Button(tab.donate.panel, "donateGem", tab.donate, "DonateByGem");
			tab.accept = Screen<AcceptGuildMember>(gui, "joinRequests");
			tab.rankConfirm = Screen<GuildRankConfirm>(gui, "ranks");
			tab.rankRewardConfirm = Screen<GuildRankRewardConfirm>(gui, "rankRewards");
			tab.levelRewardConfirm = Screen<GuildLevelRewardConfirm>(gui, "levelRewards");
			tab.levelRewardConfirm.rewardConfirm = tab.reward_confirm;
			tab.calculateConfirm = Screen<GuildCalculateRewardConfirm>(gui, "posts");
			Button(tab.calculateConfirm.panel, "closePosts", tab.calculateConfirm, "Close");
			foreach (var list in gui.GetComponentsInChildren<dfScrollPanel>(true))
				list.Height = 400;
			return tab;
		}

		// The raid tab's views (summon, progress, result, members to take, contribution), each control under the view
		// its field name starts with, and their buttons.
		static GuildRaidTabControl Raid(GuildRaidTabControl tab, RewardConfirm reward)
		{
			var pane = tab.GetComponent<dfPanel>();
			string[] views = { "summon", "progress", "result", "member", "contribution" };
			var panels = new System.Collections.Generic.Dictionary<string, dfPanel>();
			foreach (string view in views)
			{
				panels[view] = Child<dfPanel>(pane.gameObject, view);
				typeof(GuildRaidTabControl).GetField(view).SetValue(tab, panels[view]);
			}
			foreach (var field in typeof(GuildRaidTabControl).GetFields())
			{
				if (typeof(dfControl).IsAssignableFrom(field.FieldType) && field.GetValue(tab) == null)
				{
					string view = views.Where(v => field.Name.StartsWith(v)).OrderByDescending(v => v.Length).First();
					field.SetValue(tab, Child(panels[view].gameObject, field.Name, field.FieldType));
				}
			}
			Child<dfLabel>(tab.summonButton.gameObject, "price");
			tab.progressDifficultyButton = new dfButton[3];
			for (int i = 0; i < 3; i++)
				tab.progressDifficultyButton[i] = Button(tab.progress, "difficulty" + (i + 1), tab, "OnDifficulty" + (i + 1));
			tab.contributionGroup = new dfControl[6];
			for (int i = 0; i < 6; i++)
			{
				tab.contributionGroup[i] = Child<dfPanel>(tab.contributionList.gameObject, "group" + (i + 1));
				Child<dfLabel>(tab.contributionGroup[i].gameObject, "Group");
				Child<dfLabel>(tab.contributionGroup[i].gameObject, "Reward");
			}
			tab.resultRewardConfirm = reward;
			tab.summonButton.Text = "summon";
			Bind(tab.summonButton, tab, "SummonRaidBoss");
			tab.progressButton.Text = "members";
			Bind(tab.progressButton, tab, "SetSummonList");
			tab.memberButton.Text = "enter";
			Bind(tab.memberButton, tab, "CreateGuildRaid");
			Bind(tab.resultButton, tab, "CloseRaidBoss");
			Button(tab.summon, "raidPrev", tab, "PrevGuildRaid");
			Button(tab.summon, "raidNext", tab, "NextGuildRaid");
			Button(tab.progress, "raidRanking", tab, "GetRaidRankList");
			Button(tab.result, "resultRanking", tab, "GetRaidRankList");
			foreach (var list in new[] { tab.summonReward, tab.progressReward, tab.memberList, tab.contributionList })
				list.Height = 400;
			return tab;
		}

		// A reward confirm, hidden until it shows rewards: its list and message, and a tap on it closes it.
		static RewardConfirm Reward(dfPanel gui)
		{
			var confirm = Child<RewardConfirm>(gui.gameObject, "reward_confirm");
			confirm.panel = Hidden(confirm.gameObject, "reward");
			confirm.list = Child<dfPanel>(confirm.panel.gameObject, "list");
			confirm.message = Child<dfLabel>(confirm.panel.gameObject, "message");
			confirm.message.Text = "Tap to close";
			confirm.binding = confirm.gameObject.AddComponent<dfEventBinding>();
			confirm.binding.DataSource = new dfComponentMemberInfo { Component = confirm.panel, MemberName = "Click" };
			confirm.binding.DataTarget = new dfComponentMemberInfo { Component = confirm, MemberName = "Close" };
			return confirm;
		}

		/// <summary>The list prefabs of the friends, profile and guild screens, and the guild introduction popup's buttons.</summary>
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/Camp/RequestFriendsList":
				Row<dfPanel>(template, false, "Name:L", "Level:L", "Time:L", "Online:S", "Info:BB", "Accept:BB", "Decline:BB");
				Texts(template, "Info", "Accept", "Decline");
				break;
			case "UI/Camp/RecommendFriendsList":
				Row<dfPanel>(template, false, "Name:L", "Level:L", "Time:L", "Online:S", "Info:BB", "Request:BB");
				Texts(template, "Info", "Request");
				break;
			case "UI/Camp/FriendItem":
				Row<dfPanel>(template, true, "Icon:S", "Element:S", "Abnormal:S", "Background:S", "Name:L", "Grade:L", "Step:L");
				break;
			case "UI/Camp/FriendSkill":
				Row<dfPanel>(template, false, "Sprite:S", "Name:L");
				break;
			case "UI/Guild/GuildList":
				Row<dfPanel>(template, false, "Emblem:S", "Name:L", "Condition:L", "Member:L", "Join:BB", "Members:BB");
				Texts(template, "Join", "Members");
				break;
			case "UI/Guild/GuildMemberList":
				Row<dfPanel>(template, false, "Nickname:L", "Class:L", "Contribution:L", "Date:L", "Delegate:BB", "Demotion:BB", "Expel:BB", "Info:BB");
				Texts(template, "Delegate", "Expel", "Info");
				break;
			case "UI/Guild/GuildMemberList2":
				Row<dfPanel>(template, false, "Nickname:L", "Class:L", "Contribution:L", "Date:L", "Info:BB");
				Texts(template, "Info");
				break;
			case "UI/Guild/GuildJoinRequestList":
				Row<dfPanel>(template, false, "Nickname:L", "Level:L", "Date:L", "Info:BB", "Accept:BB", "Delete:BB");
				Texts(template, "Info", "Accept", "Delete");
				break;
			case "UI/Guild/GuildRankList":
				Row<dfPanel>(template, false, "Icon:S", "Rank:L", "Emblem:S", "Guild:L", "Nickname:L", "Fame:L", "Level:L", "Member:L", "Reward:L");
				break;
			case "UI/Guild/GuildRankRewardList":
				Row<dfPanel>(template, false, "Icon:S", "Rank:L", "Nickname:L", "Fame:L", "GemReward:L", "Receive:BB");
				Texts(template, "Receive");
				break;
			case "UI/Guild/GuildLevelRewardList":
				Row<dfPanel>(template, false, "Level:L", "Icon:S", "Item:L", "Fame:L", "Coin:L", "Receive:BB");
				Texts(template, "Receive");
				break;
			case "UI/Guild/CalculateRewardList":
				Row<dfPanel>(template, false, "Icon:S", "Name:L", "Title:L", "Count:L", "Button:BB");
				Texts(template, "Button");
				break;
			case "UI/Camp/DropItem":
				// Also used by other screens' drop lists: built once.
				if (template.GetComponent<dfControl>() == null)
					Row<dfPanel>(template, true, "Icon:S", "IconBack:S", "Name:L", "Grade:L", "Step:L");
				break;
			case "UI/Camp/SummonRaidMemberList":
				Row<dfPanel>(template, false, "Name:L", "Level:L", "Limit:L", "Online:S", "Summon:BB", "Info:BB");
				Texts(template, "Info");
				break;
			case "UI/Guild/GuildRaidRankList":
				Row<dfPanel>(template, false, "Rank:L", "Name:L", "Contribution:L", "Info:BB");
				Texts(template, "Info");
				break;
			case "UI/GUILDINTRODUCEPopup":
				var introduce = template.GetComponent<GuildIntroducePopup>();
				Button(template.GetComponent<dfPanel>(), "enter", introduce, "EnterIntroduce");
				Button(template.GetComponent<dfPanel>(), "change", introduce, "ChangeIntroduce");
				break;
			}
		}

		// The buttons of a row show their names.
		static void Texts(GameObject template, params string[] buttons)
		{
			foreach (string name in buttons)
				template.transform.Find(name).GetComponent<dfButton>().Text = name;
		}
	}
}
