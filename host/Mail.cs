using System.Linq;
using BMNet;
using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the camp's mailbox, attendance, Lete gift, achievement and collection book screens hold in their scenes and
	/// prefabs: slots, tabs and the buttons bound to the screens' methods.
	/// </summary>
	public static class Mail
	{
		// Days shown by the attendance and Lete gift boards.
		const int Days = 7;

		// The scenes' part, once a scene is loaded (its scripts awake, the placeholders of their fields made).
		public static void Build(string scene)
		{
			switch (scene)
			{
			case "Camp":
				CampMgr camp = CampMgr.Instance;
				PostBox(camp.postBox);
				LoginEvent(camp.loginEvent);
				LeteGift(camp.leteGift);
				Achievements(camp.achievement);
				break;
			case "CollectBooksUI":
				CollectBooks(Object.FindObjectOfType<CollectBooksMgr>());
				break;
			}
		}

		// The prefabs' part: the slot prefabs these screens add to their lists.
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/Camp/PostList":
			case "UI/Camp/PostForCorrupt":
				template.AddComponent<dfPanel>().Height = SlotHeight;
				Child<dfSprite>(template, "Icon");
				Child<dfLabel>(template, "Name");
				Child<dfLabel>(template, "ItemName");
				Child<dfLabel>(template, "Count");
				Child<dfLabel>(template, "Time");
				Button(template, "Receive", "Receive");
				break;
			case "UI/Camp/AchievementList":
			case "UI/Camp/EventAchievementList":
				template.AddComponent<dfPanel>().Height = SlotHeight;
				Child<dfLabel>(template, "Name");
				Child<dfLabel>(template, "Contents");
				Child<dfProgressBar>(template, "Progress Bar");
				Child<dfLabel>(template, "Progress");
				Child<dfLabel>(template, "Reward");
				Button(template, "Button", string.Empty);
				Complete(template);
				break;
			case "UI/Camp/CollectList":
				template.AddComponent<dfPanel>().Height = SlotHeight;
				Child<dfLabel>(template, "Name");
				Child<dfLabel>(template, "Grade");
				dfPanel items = Child<dfPanel>(template, "Items");
				for (int i = 0; i < 3; i++)
					Button<dfSprite>(items.gameObject, "Item");
				Button(template, "Get", "Get");
				Complete(template);
				break;
			case "UI/Camp/CollectRoute":
				comCollectRoute route = template.AddComponent<comCollectRoute>();
				Object.Destroy(route.resRoute);
				route.resRoute = Resources.Load("UI/Camp/CollectRouteLine") as GameObject;
				break;
			case "UI/Camp/CollectRouteLine":
				template.AddComponent<dfLabel>();
				template.AddComponent<ButtonDataBinding>();
				break;
			}
		}

		// The mark of a slot done, hidden until the screen shows it.
		static void Complete(GameObject slot)
		{
			dfLabel complete = Child<dfLabel>(slot, "Complete");
			complete.Text = "Complete";
			complete.IsVisible = false;
		}

		// A list slot's height and a list's: a list shows a few slots at a time.
		const float SlotHeight = 100f;
		const float ListHeight = 400f;

		// The mailbox: its list, the "receive all" button bound to ReceivePostAll, and its reward confirm.
		static void PostBox(PostBox box)
		{
			box.post_list.Height = ListHeight;
			box.all_receive.Text = "Receive all";
			box.all_receive.Click += (control, args) => box.ReceivePostAll();
			RewardConfirm(box.reward_confirm);
		}

		// A reward confirm: hidden until it shows rewards, its list and message on its panel, and a tap on the panel closes it.
		internal static void RewardConfirm(RewardConfirm confirm)
		{
			confirm.list.transform.SetParent(confirm.panel.transform, false);
			confirm.message.transform.SetParent(confirm.panel.transform, false);
			confirm.message.Text = "Tap to close";
			confirm.binding.DataSource = new dfComponentMemberInfo { Component = confirm.panel, MemberName = "Click" };
			confirm.binding.DataTarget = new dfComponentMemberInfo { Component = confirm, MemberName = "Close" };
			confirm.panel.IsVisible = false;
		}

		// The attendance board: a slot per day (reward icon, name and the mark of a day attended).
		static void LoginEvent(LoginEvent board)
		{
			for (int day = 1; day <= Days; day++)
			{
				dfPanel slot = DaySlot(board.attendance.gameObject, day);
				Child<dfLabel>(slot.gameObject, "Mark").Text = "Attended";
			}
		}

		// The Lete gift board: a slot per day (icon, day, reward and the mark of a day reached).
		static void LeteGift(LeteGiftSection board)
		{
			board.days = new dfControl[Days];
			for (int day = 1; day <= Days; day++)
			{
				dfPanel slot = DaySlot(board.panel.gameObject, day);
				Child<dfLabel>(slot.gameObject, "Reward");
				Child<dfLabel>(slot.gameObject, "Mark").Text = "Received";
				board.days[day - 1] = slot;
			}
		}

		static dfPanel DaySlot(GameObject parent, int day)
		{
			dfPanel slot = Button<dfPanel>(parent, "Day" + day);
			Child<dfSprite>(slot.gameObject, "Icon");
			Child<dfLabel>(slot.gameObject, "Name");
			return slot;
		}

		// The achievement screen: a tab strip (series, daily, event) whose pages are the tab controls' lists.
		static void Achievements(AchievementSection section)
		{
			RewardConfirm(section.reward_confirm);

			GameObject tabs = new GameObject("tabs");
			tabs.transform.SetParent(section.panel.transform, false);
			tabs.AddComponent<dfPanel>();
			TabController controller = tabs.AddComponent<TabController>();
			dfTabstrip strip = controller.strip;
			dfControl pages = strip.TabPages ?? Child<dfPanel>(strip.gameObject, "TabPages");
			strip.TabPages = pages;

			AchievementTab<AchievementTabControl>(strip, pages, "Series", AchievementType.AT_SERIES);
			AchievementTab<AchievementTabControl>(strip, pages, "Daily", AchievementType.DAILY);
			AchievementTab<EventAchievementTabControl>(strip, pages, "Event", AchievementType.EVENT);
		}

		static void AchievementTab<T>(dfTabstrip strip, dfControl pages, string name, AchievementType category) where T : AchievementTabControl
		{
			Child<dfButton>(strip.gameObject, name).Text = name;
			GameObject page = new GameObject(name + "List");
			page.transform.SetParent(pages.transform, false);
			dfScrollPanel list = page.AddComponent<dfScrollPanel>();
			list.Height = ListHeight;
			list.IsVisible = pages.Controls.Count == 1;
			// The lists keep their slots between tabs (use_step): a tab's slots are its tab control's to reuse.
			T tab = page.AddComponent<T>();
			tab.category = category;
			tab.use_step = true;
		}

		// The collection books: the views under the books' panel, the main view's book buttons, the lists' back buttons,
		// the book list's tab control on its scroll panel, and the slot prefabs.
		static void CollectBooks(CollectBooksMgr books)
		{
			Under(books.panel, books.panelMain, books.panelCollect, books.panelItemInfo, books.panelBuffDescription);
			Under(books.panelMain, books.labelMainWeaponCount, books.labelMainArmorCount, books.labelMainAccessoryCount, books.labelMainAmountCount,
				books.labelMainBuffLevel, books.progressAmount, books.spriteMainAlarmWeapon, books.spriteMainAlarmArmor, books.spriteMainAlarmAccessory);
			Under(books.panelCollect, books.labelCollectTitle, books.panelCollectList);
			Under(books.panelCollectList, books.scrollCollectLists);
			Under(books.panelItemInfo, books.scrollRouteItems, books.scrollItemAbility, books.scrollSkillPoints);
			books.controlPreview.transform.SetParent(books.panelCollect.transform, false);
			books.itemInfo.transform.SetParent(books.panelItemInfo.transform, false);

			Bound(books.panelMain, "Weapons", books.OpenWeaponBooks);
			Bound(books.panelMain, "Armors", books.OpenArmorBooks);
			Bound(books.panelMain, "Accessories", books.OpenAccessoryBooks);
			Bound(books.panelCollectList, "Back", books.OpenMain);
			Bound(books.panelItemInfo, "Back", books.BackCollectList);

			Object.Destroy(books.controlCollectLists.gameObject);
			books.scrollCollectLists.Height = ListHeight;
			books.controlCollectLists = books.scrollCollectLists.gameObject.AddComponent<controlCollectListScroll>();
			books.scrollRouteItems.Height = ListHeight;

			Object.Destroy(books.resCollectList);
			books.resCollectList = Resources.Load("UI/Camp/CollectList") as GameObject;
			Object.Destroy(books.resCollectRoute);
			books.resCollectRoute = Resources.Load("UI/Camp/CollectRoute") as GameObject;
		}

		static void Under(dfControl parent, params dfControl[] children)
		{
			foreach (dfControl child in children)
				child.transform.SetParent(parent.transform, false);
		}

		// A button of the scene bound to a method of the screen.
		static void Bound(dfControl parent, string name, System.Action action)
		{
			dfButton button = Child<dfButton>(parent.gameObject, name);
			button.Text = name;
			button.Click += (control, args) => action();
		}

		// A button whose ButtonDataBinding the screen binds to its data.
		static dfButton Button(GameObject parent, string name, string text)
		{
			dfButton button = Button<dfButton>(parent, name);
			button.Text = text;
			return button;
		}

		static T Button<T>(GameObject parent, string name) where T : dfControl
		{
			T control = Child<T>(parent, name);
			control.gameObject.AddComponent<ButtonDataBinding>();
			return control;
		}
	}
}
