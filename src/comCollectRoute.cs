/*
 * Builds one block of acquisition routes for a collection-book item. Each AddRoute adds a prefab
 * row to the scroll list with its text, and a row with a route type carries a Route record through
 * its ButtonDataBinding. A click on such a row closes the collection books through CampMgr, then
 * opens the matching place: a section, the altar, the dungeon or the shop, chosen by the route
 * type and its values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 도감 아이템 정보의 획득 경로 한 묶음 (퀘스트, 균열, 상점 ...)
	/// 경로를 누르면 도감을 닫고 그 곳으로 간다.
	/// </summary>
	public class comCollectRoute : MonoBehaviour
	{
		public enum RouteType
		{
			None = 0,
			Quest,
			Crack,
			Bloodmemory,
			Worldboss,
			Bloodpack,
			Dungeon,
			Shop,
		}

		// 경로 한 줄
		class Route
		{
			public RouteType type;
			public int[] values;
		}

		public dfPanel panel;
		public dfLabel labelTitle;
		public dfScrollPanel listRoutes;
		public GameObject resRoute;		// 경로 한 줄 프리팹

		private List<dfControl> routes = new List<dfControl>();

		/// <summary>
		/// 경로를 한 줄 더한다. values: 퀘스트(인덱스, 난이도), 그 밖엔 인덱스
		/// </summary>
		public void AddRoute(string text, RouteType type, params int[] values)
		{
			dfControl control = listRoutes.AddPrefab(resRoute);
			// Each new row's ZOrder is its position, so rows stay in the order they were added.
			control.ZOrder = routes.Count;
			routes.Add(control);

			dfLabel label = control as dfLabel;
			if (label == null)
				label = control.GetComponentInChildren<dfLabel>();
			if (label != null)
				label.Text = text;

			// A None route makes a plain text row with no click action.
			if (type == RouteType.None)
				return;

			ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
			if (binding != null)
			{
				Route route = new Route();
				route.type = type;
				route.values = values;

				binding.data = route;
				binding.click_binding = OnClickRoute;
			}
		}

		private void OnClickRoute(object data)
		{
			Route route = data as Route;
			if (route == null || CampMgr.Instance == null)
				return;

			CampMgr.Instance.CloseCollectBooks();

			switch (route.type)
			{
				case RouteType.Quest:
					CampMgr.Instance.ViewAltar();
					break;
				case RouteType.Crack:
					CampMgr.Instance.crackTask.ViewSection();
					break;
				case RouteType.Bloodmemory:
					CampMgr.Instance.bloodMemoryTask.ViewSection();
					break;
				case RouteType.Worldboss:
					// For a world boss route, the first value is the boss index; the first viewer
					// with that bossIndex is opened, and nothing opens if none matches.
					WorldBossTaskViewer[] viewers = FindObjectsOfType<WorldBossTaskViewer>();
					for (int i = 0; i < viewers.Length; ++i)
					{
						if (viewers[i].bossIndex == route.values[0])
						{
							viewers[i].ViewSection();
							break;
						}
					}
					break;
				case RouteType.Bloodpack:
					CampMgr.Instance.salvationTask.ViewSection();
					break;
				case RouteType.Dungeon:
					CampMgr.Instance.ViewDungeon();
					break;
				case RouteType.Shop:
					CampMgr.Instance.ViewShop(route.values[0]);
					break;
			}
		}
	}
}
