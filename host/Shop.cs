using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene holds for the shop and the black market, and the prefabs their lists are made of:
	/// the shop's tab strip with one product list per category, the reward screens with their close buttons,
	/// the black market's refresh button, and the product, ware and reward slots.
	/// </summary>
	public static class ShopScreens
	{
		// The shop's tabs, in the order of the categories (the tab of a category is its number).
		static readonly PremiumShopCategory[] Tabs = { PremiumShopCategory.RECOMMENDED, PremiumShopCategory.EXTINCTION,
			PremiumShopCategory.RACE, PremiumShopCategory.WASTELAND, PremiumShopCategory.ACT, PremiumShopCategory.TEMPLE };

		/// <summary>Builds the shop and black-market sections of the camp scene (while the scene is built).</summary>
		public static void Build()
		{
			CampMgr camp = GameObject.Find("CampMgr").GetComponent<CampMgr>();
			camp.shop = BuildShop(camp.transform);
			camp.blackMarket = BuildBlackMarket(camp.transform);
		}

		static Shop BuildShop(Transform camp)
		{
			GameObject go = new GameObject("shop");
			go.transform.SetParent(camp, false);
			Shop shop = go.AddComponent<Shop>();
			shop.root = new GameObject("root");
			shop.root.transform.SetParent(go.transform, false);
			shop.panel = Child<dfPanel>(shop.root, "panel");

			// The tab strip: a tab per category, and the tab pages, each a product list with its ShopTabControl.
			dfTabstrip strip = Child<dfTabstrip>(shop.panel.gameObject, "tabs");
			strip.TabPages = Child<dfPanel>(shop.panel.gameObject, "pages");
			for (int i = 0; i < Tabs.Length; i++)
			{
				Child<dfButton>(strip.gameObject, Tabs[i].ToString()).Text = Tabs[i].ToString();
				dfScrollPanel page = Child<dfScrollPanel>(strip.TabPages.gameObject, "list");
				page.gameObject.AddComponent<ShopTabControl>().category = Tabs[i];
				page.IsVisible = i == 0;
			}
			shop.controller = strip.gameObject.AddComponent<TabController>();
			shop.controller.strip = strip;

			// The reward screens: hidden until a purchase brings items, closed with their OK.
			shop.reward = Child<ShopReward>(shop.root, "reward");
			shop.reward.panel = Child<dfPanel>(shop.reward.gameObject, "panel");
			shop.reward.panel.IsVisible = false;
			shop.reward.product_name = Child<dfLabel>(shop.reward.panel.gameObject, "product_name");
			shop.reward.item_list = Child<dfPanel>(shop.reward.panel.gameObject, "item_list");
			shop.reward.coverflow = shop.reward.item_list.gameObject.AddComponent<Coverflow>();
			Bind(Child<dfButton>(shop.reward.panel.gameObject, "OK"), shop, "CloseReward");

			shop.detailReward = Child<DetailRewardConfirm>(shop.root, "detailReward");
			shop.detailReward.panel = Child<dfPanel>(shop.detailReward.gameObject, "panel");
			shop.detailReward.panel.IsVisible = false;
			shop.detailReward.title = Child<dfLabel>(shop.detailReward.panel.gameObject, "title");
			shop.detailReward.item = Child<dfPanel>(shop.detailReward.panel.gameObject, "item");
			ItemSlot(shop.detailReward.item.gameObject);
			shop.detailReward.ability = Child<dfScrollPanel>(shop.detailReward.panel.gameObject, "ability");
			shop.detailReward.skill = Child<dfScrollPanel>(shop.detailReward.panel.gameObject, "skill");
			Bind(Child<dfButton>(shop.detailReward.panel.gameObject, "OK"), shop.detailReward, "Close");
			return shop;
		}

		static BlackMarketSection BuildBlackMarket(Transform camp)
		{
			GameObject go = new GameObject("blackMarket");
			go.transform.SetParent(camp, false);
			BlackMarketSection market = go.AddComponent<BlackMarketSection>();
			market.root = new GameObject("root");
			market.root.transform.SetParent(go.transform, false);
			market.panel = Child<dfPanel>(market.root, "panel");
			market.list = Child<dfScrollPanel>(market.panel.gameObject, "list");
			market.timer = Child<dfLabel>(market.panel.gameObject, "timer");
			market.coin = Child<dfLabel>(market.panel.gameObject, "coin");
			Bind(Child<dfButton>(market.panel.gameObject, "refresh"), market, "RefreshList");

			RewardConfirm reward = Child<RewardConfirm>(market.root, "reward_confirm");
			reward.panel = Child<dfPanel>(reward.gameObject, "panel");
			reward.panel.IsVisible = false;
			reward.list = Child<dfPanel>(reward.panel.gameObject, "list");
			reward.coverflow = reward.list.gameObject.AddComponent<Coverflow>();
			reward.message = Child<dfLabel>(reward.panel.gameObject, "message");
			Bind(Child<dfButton>(reward.panel.gameObject, "OK"), reward, "Close");
			market.reward_confirm = reward;
			return market;
		}

		/// <summary>Fills the shop's and the black market's prefabs (after Prefabs has made a popup's).</summary>
		public static void Prefab(string path, GameObject template)
		{
			switch (path)
			{
			case "UI/PREMIUMSHOPPopup":
				// The product's popup: its buy button confirms, Cancel closes.
				PremiumShopPopup popup = template.GetComponent<PremiumShopPopup>();
				Bind(popup.buy, popup, "OnOK");
				Bind(template.transform.Find("Cancel").GetComponent<dfButton>(), popup, "OnCancel");
				break;
			case "UI/Camp/PremiumItem":
			case "UI/Camp/PremiumItemRecommend":
				// A product of a shop list.
				template.AddComponent<dfPanel>();
				Child<dfLabel>(template, "Name");
				Child<dfLabel>(template, "ItemInfo");
				Child<dfLabel>(template, "Price");
				Child<dfSprite>(template, "Icon").gameObject.AddComponent<ButtonDataBinding>();
				Child<dfLabel>(Child<dfSprite>(template, "Ribbon").gameObject, "Text");
				Child<dfButton>(template, "Info").gameObject.AddComponent<ButtonDataBinding>();
				Child<dfLabel>(template, "Mileage");
				Child<dfLabel>(template, "Limit");
				Child<dfSprite>(template, "Sprite");
				break;
			case "UI/Camp/PremiumRewardItem":
				// An item of the shop's reward screen.
				template.AddComponent<dfPanel>();
				ItemSlot(template);
				template.AddComponent<ButtonDataBinding>();
				break;
			case "UI/Camp/BlackMarketList":
				// A ware of the black market: what it gives, and the trade button with its price.
				template.AddComponent<dfPanel>();
				Child<dfLabel>(template, "RewardName");
				dfPanel reward = Child<dfPanel>(template, "Reward");
				Child<dfSprite>(reward.gameObject, "Icon").gameObject.AddComponent<ButtonDataBinding>();
				Child<dfSprite>(reward.gameObject, "Background");
				Child<dfSprite>(reward.gameObject, "GradeFrame");
				Child<dfLabel>(reward.gameObject, "Grade");
				Child<dfLabel>(reward.gameObject, "Step");
				Child<dfLabel>(reward.gameObject, "Count");
				dfButton trade = Child<dfButton>(template, "Button");
				Child<dfLabel>(trade.gameObject, "Price");
				trade.gameObject.AddComponent<ButtonDataBinding>();
				break;
			case "UI/Camp/PaymentProductList":
				// A paid store purchase not yet received.
				template.AddComponent<dfPanel>();
				Child<dfSprite>(template, "Icon");
				Child<dfLabel>(template, "ItemName");
				Child<dfLabel>(template, "Time");
				Child<dfButton>(template, "Receive").gameObject.AddComponent<ButtonDataBinding>();
				break;
			}
		}

		// An item's slot: its appearing tween (the reward screens "Play" it), its icon first (they put their effect
		// on the first child), then its texts.
		static void ItemSlot(GameObject go)
		{
			go.AddComponent<dfTweenGroup>();
			Child<dfSprite>(go, "Icon");
			Child<dfSprite>(go, "IconBack");
			Child<dfLabel>(go, "Name");
			Child<dfLabel>(go, "Count");
			Child<dfLabel>(go, "Grade");
			Child<dfLabel>(go, "Step");
		}
	}
}
