using UnityEngine;
using static Ire.Host.BarracksScene;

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

		/// <summary>The list prefabs of the friends and profile screens.</summary>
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
