/*
 * Runs the Despair section's screen as a small state machine. Awake loads the section's system
 * data from asset bundles. Outside test mode it then requests the player's Despair status from the
 * server; when the camp manager is absent it runs as a standalone test and loads default and
 * localization data instead. Start registers one init and one update delegate per view and waits
 * for bInitialize before opening the list view. SetState swaps between the list, guide, rank,
 * league and ranker-info views, rebinding the camp escape and close actions on each switch.
 * Background textures are cached per key and released on unload or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire {
	public class DespairUIMgr : Singleton<DespairUIMgr> {
		public dfPanel panel;
		/// <summary>
		/// Main shares value 0 with None, so Main counts as "no view". Each later member's value
		/// minus one indexes listViewInit and listViewUpdate, so ViewLists (1) maps to slot 0.
		/// </summary>
		public enum StateDespairViews {
			None = 0,
			Main = None,
			ViewLists,
			ViewGuide,
			ViewRank,
			ViewLeague,
			ViewRankerInfo,
			MAX
		};

		public DespairSection section;

		#region Variable
		//
		// Prefab pool 
		//
		[Header("- Link Resources")]
		public GameObject resDespairList;
		public GameObject resRankList;
		//
		// Panel view
		//
		[Header("- Panel Views")]
		public dfPanel panelDespairLists;
		public dfPanel panelDespairGuide;
		public dfPanel panelDespairRank;
		public dfPanel panelDesapirLeague;
		public dfPanel panelItemInfomation;
		public dfPanel panelInitialize;
		[Header("- List View Controls")]
		public dfSprite spriteLeague;
		public dfLabel labelSeasonTime;
		public dfLabel labelPlayerName;
		public dfLabel labelSoul;
		public dfLabel labelTicket;
		public controlDespairListScroll scrollDespairLists;
		public ItemInformation itemInfo;
		public dfButton btInitialize;
		public dfButton btPopupInit;

		[Header("- Guide View Controls")]
		public DespairGuide infoGuide;

		[Header("- Rank View Controls")]
		public dfControl[] rank_group;
		public dfScrollPanel scrollRankList;
		public ButtonDataBinding[] arBindLeagueTab;

		private delegate void StateView();
		/// <summary>
		/// Filled in Start in enum order. Inserting a view in the enum without adding its delegates
		/// at the same position shifts every later state onto the wrong handler.
		/// </summary>
		private List<StateView> listViewUpdate = new List<StateView>();
		private List<StateView> listViewInit = new List<StateView>();
		[HideInInspector]
		public System.Action actEscape;
		[HideInInspector]
		public bool bCampCloseVisable;
		[HideInInspector]
		public bool bGameStart;

		/// <summary>
		/// True when no camp manager exists. Server requests, camp close buttons and player data
		/// are skipped in that case.
		/// </summary>
		private bool bTest;

		//
		// 디스페어 스탯 등록
		//
		List<SDataDespair> listDespair = new List<SDataDespair>();
		/// <summary>
		/// League number starting at 1. It is used as a 1-based index into each floor array of the
		/// Despair data.
		/// </summary>
		int leagueLevel = 1;

		[Space(10f)]
		[Range(0, 50)]
		[SerializeField]
		int curDespairLevel;
		[HideInInspector]
		public int curTicketCount;
		bool bInitialize = false;

		/// <summary>
		/// Server values from the last list response. try_count is the number of attempts already
		/// used; remind_sec is the season time left, counted down every frame in Update.
		/// </summary>
		int soul_point, try_count;
		float remind_sec;
		int my_rank;

		/// <summary>
		/// Starts as None, so the first SetState to any real view always runs that view's init.
		/// </summary>
		StateDespairViews stateView;

		#endregion	// Variable

		void Awake() {
			StartCoroutine(Init());
		}

		IEnumerator Init() {
			string data_key = string.Empty;
			// CampMgr.Instance is null when this scene is opened on its own, which switches every
			// later branch into test behaviour.
			bTest = (CampMgr.Instance == null);

			// The resource manager must be initialized before any bundle is loaded.
			yield return StartCoroutine(ResourcesMgr.Initialize());

			// Preloading resource...
			data_key = "despair.telrenix";
			// Each bundle's data is copied into its manager, and then the bundle is unloaded
			// before the next bundle is loaded.
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			SystemData_Despair despair = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Despair") as SystemData_Despair;
			SystemDataMgr.Instance.DespairMgr.Initialize(despair.data);
			SystemData_DespairRank despairRank = ResourcesMgr.GetAssetBundle(data_key, "SystemData_DespairRank") as SystemData_DespairRank;
			SystemDataMgr.Instance.DespairRankMgr.Initialize(despairRank.data);
			ResourcesMgr.UnloadAssetBundle(data_key);

			data_key = "package.telrenix";
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			SystemData_Package package = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Package") as SystemData_Package;
			SystemDataMgr.Instance.PackageMgr.Initialize(package.data);
			ResourcesMgr.UnloadAssetBundle(data_key);

			//
			// 테스트용 디스페어를 실행했을경우
			//
			if (bTest) {
				yield return ResourcesMgr.LoadAssetBundle("defaultdata.telrenix");
				SystemDataMgr.Instance.InitializeDefaultData();
				ResourcesMgr.UnloadAssetBundle("defaultdata.telrenix");

				var value = string.Empty;
				var language = GameLanguage.KR;
				SaveDataMgr.LoadApplicationData("?tag=LANGUAGE", out value);

				// With the KR default the key becomes "localize.kr" and the asset name
				// "SystemData_Localize_KR".
				var local_key = Util.AppendString("localize.", language.ToString().ToLower());
				yield return ResourcesMgr.LoadAssetBundle(local_key);
				SystemData_Localize data = ResourcesMgr.GetAssetBundle(local_key, Util.AppendString("SystemData_Localize_", language.ToString())) as SystemData_Localize;
				SystemDataMgr.Instance.LocalizeMgr.Initialize(data.data);
				ResourcesMgr.UnloadAssetBundle(local_key);

				// Toggling the panel off and on re-runs its enable handling now that localized
				// data is loaded.
				panel.gameObject.SetActive(false);
				panel.gameObject.SetActive(true);
				bInitialize = true;
			} else {
				if (CampMgr.Instance.IsTutorial) {
					CampMgr.Instance.PlayTutorialParagraph();
				}

				// The camp UI camera stays off while this section is open. OnDestroy turns it back
				// on.
				CampMgr.Instance.uiCamera.enabled = false;
				WebController.Instance.RequestGetDespairList(OnResponeGetDespairList);
			}
		}

		/// <summary>
		/// Stores the server status, rebuilds listDespair for the current league, and opens the
		/// list view. It is also the reload path after a reset.
		/// </summary>
		void OnResponeGetDespairList(object data) {
			Res_GetDespairList res = data as Res_GetDespairList;
			if (res != null) {
				curDespairLevel = res.floor_status;
				soul_point = res.soul_point;
				try_count = res.try_count;
				leagueLevel = res.league_type;
				remind_sec = res.remaind_sec;
				my_rank = res.my_rank;

				// A league of 0 or less is raised to 1 so that the index below never goes
				// negative. For example, league_type 0 reads quest[0].
				if (leagueLevel <= 0) {
					leagueLevel = 1;
				}
			}

			listDespair.Clear();

			foreach (SDataDespair[] quest in SystemDataMgr.Instance.DespairMgr.dataList.Values) {
				// Each entry of dataList is one floor's array of per-league variants. The list
				// keeps only the variant for this league, one entry per floor.
				listDespair.Add(quest[leagueLevel - 1]);
			}

			// Releases the wait loop in Start. Start's own SetState(ViewLists) then returns early
			// because the state already matches.
			bInitialize = true;
			SetState(StateDespairViews.ViewLists);
		}

		IEnumerator Start() {
			listViewInit.Add(InitStateViewLists);
			listViewInit.Add(InitStateViewGuide);
			listViewInit.Add(InitStateViewRank);
			listViewInit.Add(InitStateViewLeague);
			listViewInit.Add(InitStateViewRankerInfo);

			listViewUpdate.Add(UpdateStateViewLists);
			listViewUpdate.Add(UpdateStateViewGuide);
			listViewUpdate.Add(UpdateStateViewRank);
			listViewUpdate.Add(UpdateStateViewLeague);
			listViewUpdate.Add(UpdateStateViewRankerInfo);

			// Tab i carries league number i + 1, so the first tab shows league 1.
			for (int i = 0; i < arBindLeagueTab.Length; i++) {
				arBindLeagueTab[i].data = i + 1;
				arBindLeagueTab[i].click_binding += ShowLeagueRank;
			}

			// Polls once per frame until Init (test mode) or the server response has prepared the
			// data.
			while (!bInitialize) {
				yield return new WaitForEndOfFrame();
			}

			// 테스트인 경우엔 리스트에 없지만.. 하드코딩.. -_ 
			if (bTest) {
				// In test mode no server response fills the list, so every floor uses its first
				// league variant.
				foreach (SDataDespair[] quest in SystemDataMgr.Instance.DespairMgr.dataList.Values) {
					listDespair.Add(quest[0]);
				}
			}

			SetState(StateDespairViews.ViewLists);
			yield return null;
		}

		// Update is called once per frame
		void Update() {
			// The delegate index is the enum value minus one; for example, ViewRank (3) calls slot
			// 2.
			if (stateView != StateDespairViews.None) {
				listViewUpdate[(int)stateView - 1]();
			}

			//
			// 시간 감소시키기..
			//
			remind_sec -= Time.deltaTime;
			// Clamped so the timer never shows negative time once the season ends.
			if (remind_sec < 0f) {
				remind_sec = 0f;
			}

			// Util.sb is a shared StringBuilder. It is emptied right after each use so the next
			// caller does not append to stale text.
			labelSeasonTime.Text = Util.sb.Append(string.Format(Util.LocalizedContentsString("SEASONTIMER"), Util.ConvertDetailCutTimeString(remind_sec))).ToString();
			Util.sb.Remove(0, Util.sb.Length);
		}

		Dictionary<string, Texture2D> dicBackTexture = new Dictionary<string, Texture2D>();
		Dictionary<string, Texture2D> dicBackTexBoss = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Releases every cached background and drops the dictionary. Any GetBackTexture call after
		/// this would find no cache.
		/// </summary>
		void DestroyBackTexture() {
			foreach (string key in dicBackTexture.Keys) {
				ResourcesMgr.UnLoadResource(key);
			}
			dicBackTexture.Clear();
			dicBackTexture = null;
		}

		void DestroyBackTexBoss() {
			foreach (string key in dicBackTexBoss.Keys) {
				ResourcesMgr.UnLoadResource(key);
			}
			dicBackTexBoss.Clear();
			dicBackTexBoss = null;
		}

		/// <summary>
		/// Undoes Init: clears the textures, the floor list, the list controls and the three data
		/// managers loaded from bundles. Outside test mode it re-enables the camp UI camera.
		/// </summary>
		void OnDestroy() {
			DestroyBackTexture();
			DestroyBackTexBoss();

			bInitialize = false;

			// remove all despair lists information.
			listDespair.Clear();
			listDespair = null;
			// remove all despair lists controls.
			scrollDespairLists.Clear();

			SystemDataMgr.Instance.DespairMgr.Clear();
			SystemDataMgr.Instance.DespairRankMgr.Clear();
			SystemDataMgr.Instance.PackageMgr.Clear();

			if (!bTest && CampMgr.Instance != null && CampMgr.Instance.uiCamera != null) {
				CampMgr.Instance.uiCamera.enabled = true;
			}
		}

		/// <summary>
		/// The scroll control is woken and given its row prefab before the rows are built. The
		/// current floor is passed along to the row builder.
		/// </summary>
		void CreateDespairLists(List<SDataDespair> listData, int level) {
			scrollDespairLists.Wake();
			scrollDespairLists.SetPrefab(resDespairList);
			scrollDespairLists.SetDespairLists(listData, level);
			scrollDespairLists.Select();
		}

		///////////////////////////////////////////////////////////////
		public void SetState(StateDespairViews state) {
			if (stateView == state) {
				return;
			}

			stateView = state;
			if (state == StateDespairViews.None) {
				return;
			}

			listViewInit[(int)stateView - 1]();
		}

		public StateDespairViews GetStateView() {
			return stateView;
		}

		/// <summary>
		/// Fills the list view's header from the server values: league icon, name, soul points with
		/// rank, tickets, reset cost and season time.
		/// </summary>
		void SetStateViewListInfo() {
			spriteLeague.SpriteName = Util.LeagueIcon((SalvationLeagueType)leagueLevel);
			labelPlayerName.Text = !bTest? Player.Instance.Name : string.Empty;

			var txt_rank = Util.sb.Append(string.Format(Util.LocalizedContentsString("RANK"), my_rank)).ToString();
			Util.sb.Remove(0, Util.sb.Length);
			labelSoul.Text = Util.sb.Append("[sprite \"Icon_Despair_Soul_01\"] " + soul_point).Append("(" + txt_rank + ")").ToString();
			Util.sb.Remove(0, Util.sb.Length);

			int try_value = 0;
			int reset_value = 0;

			// At floor 0 the first floor's limits are shown; otherwise the entry for the floor
			// just before the current one. For example, curDespairLevel 3 reads listDespair[2].
			if (curDespairLevel == 0) {
				try_value = listDespair[curDespairLevel].TryCount;
				reset_value = listDespair[curDespairLevel].ResetGem;
			} else {
				try_value = listDespair[curDespairLevel - 1].TryCount;
				reset_value = listDespair[curDespairLevel - 1].ResetGem;
			}

			// Remaining tickets equal the floor's allowed tries minus those used. With TryCount 5
			// and try_count 2 the label reads "3 / 5".
			curTicketCount = try_value - try_count;
			labelTicket.Text = Util.sb.Append("[sprite \"Icon_DespairTryCount\"] ").Append(curTicketCount).Append(" / ").Append(try_value).ToString();
			Util.sb.Remove(0, Util.sb.Length);

			// The same reset cost appears both on the reset button and in the confirm popup button
			// below.
			btInitialize.Text =  Util.sb.Append("[color #e5bd80]" + Util.LocalizedNameString("DESPAIRRESET") + "[/color]")
								.Append("\n[sprite \"Icon_Gem\"]" + reset_value).ToString();
			Util.sb.Remove(0, Util.sb.Length);

			btPopupInit.Text = Util.sb.Append("[sprite \"Icon_Gem\"]").Append(reset_value).ToString();
			Util.sb.Remove(0, Util.sb.Length);

			labelSeasonTime.Text = Util.sb.Append(string.Format(Util.LocalizedContentsString("SEASONTIMER"), Util.ConvertDetailCutTimeString(remind_sec))).ToString();
			Util.sb.Remove(0, Util.sb.Length);
		}

		//
		// 디스페어 리스트 유아이 컨트롤
		//
		#region State View Lists.
		void InitStateViewLists() {
			panelDespairLists.IsVisible = true;
			panelDespairGuide.IsVisible = false;
			panelDespairRank.IsVisible = false;
			panelDesapirLeague.IsVisible = false;

			if (!bTest) {
				actEscape = CampMgr.Instance.Escape = CampMgr.Instance.CloseSection;
				CampMgr.Instance.SetCloseAction(actEscape);
				bCampCloseVisable = CampMgr.Instance.close.IsVisible = true;
			}

			// Reset is offered only after at least one try has been used.
			btInitialize.IsEnabled = (0 != try_count);

			// set modify data via server.
			SetStateViewListInfo();

			// The floor list is rebuilt on every entry to this view, so it always reflects the
			// latest server data.
			CreateDespairLists(listDespair, curDespairLevel);
		}

		void UpdateStateViewLists() {
		}
		#endregion

		//
		// 디스페어 가이드 유아이 컨트롤
		//
		#region State View Guide.
		void InitStateViewGuide() {
			panelDespairLists.IsVisible = false;
			panelDespairGuide.IsVisible = true;
			panelDespairRank.IsVisible = false;
			panelDesapirLeague.IsVisible = false;

			// The sub-views hide the camp close button and route escape back to the list view
			// through their own back handlers.
			if (!bTest) {
				// setup guide close event.
				actEscape = CampMgr.Instance.Escape = OnClickGuideBack;
				CampMgr.Instance.SetCloseAction(actEscape);
				bCampCloseVisable = CampMgr.Instance.close.IsVisible = false;
			}
		}

		void UpdateStateViewGuide() {
		}
		#endregion

		//
		// 디스페어 랭킹 유아이 컨트롤
		//
		#region State View Rank.
		void InitStateViewRank() {
			panelDespairLists.IsVisible = false;
			panelDespairGuide.IsVisible = false;
			panelDespairRank.IsVisible = true;
			panelDesapirLeague.IsVisible = false;

			if (!bTest) {
				// setup rank close event.
				actEscape = CampMgr.Instance.Escape = OnClickRankBack;
				CampMgr.Instance.SetCloseAction(actEscape);
				bCampCloseVisable = CampMgr.Instance.close.IsVisible = false;
			}

			// nShowLeagueRank must already be 1 or more. ShowRank sets it through ShowLeagueRank
			// before switching to this state.
			arBindLeagueTab[nShowLeagueRank -1].GetComponent<dfButton>().Focus();
		}

		void UpdateStateViewRank() {
		}
		#endregion

		//
		// 디스페어 리그 보상 유아이 컨트롤
		//
		#region State View League.
		void InitStateViewLeague() {
			panelDespairLists.IsVisible = false;
			panelDespairGuide.IsVisible = false;
			panelDespairRank.IsVisible = false;
			panelDesapirLeague.IsVisible = true;
			if (!bTest) {
				// setup league close event.
				actEscape = CampMgr.Instance.Escape = OnClickLeagueBack;
				CampMgr.Instance.SetCloseAction(actEscape);
				bCampCloseVisable = CampMgr.Instance.close.IsVisible = false;
			}
		}

		void UpdateStateViewLeague() {
		}
		#endregion

		//
		// 디스페어 유저 정보 유아이 컨트롤
		//
		#region State View RankerInfo.
		void InitStateViewRankerInfo() {
			// All four panels are hidden; the ranker's details are shown by UserInformation
			// instead.
			panelDespairLists.IsVisible = false;
			panelDespairGuide.IsVisible = false;
			panelDespairRank.IsVisible = false;
			panelDesapirLeague.IsVisible = false;
		}

		void UpdateStateViewRankerInfo() {
		}
		#endregion

		/// <summary>
		/// Loads the player's own league first, so the rank view opens on that league's tab.
		/// </summary>
		public void ShowRank() {
			ShowLeagueRank(leagueLevel);
			SetState(StateDespairViews.ViewRank);
		}

		int nShowLeagueRank;
		/// <summary>
		/// Tab click handler; obj is the tab's league number. Clicking the already shown league
		/// does nothing. Otherwise the reward texts are refilled and the league's ranking is
		/// requested.
		/// </summary>
		void ShowLeagueRank(object obj) {
			var data = (int)obj;
			if (nShowLeagueRank == data) {
				return;
			}

			nShowLeagueRank = data;
			InitRankViewReward();

			if (bTest) {
				return;
			}
			WebController.Instance.RequestDespairRankList(data, OnResponeRankList);
		}

		void OnResponeRankList(object data) {
			var res = data as Res_DespairRankList;
			// Rows are sorted by ascending rank before they are built, because the group headers
			// are placed as rows are appended.
			res.rank_list.Sort((x, y) => x.rank_no.CompareTo(y.rank_no));
			SetRankList(res.rank_list);
		}
		public void ShowLeague() {
			SetState(StateDespairViews.ViewLeague);
		}
		public void ShowGuide(int step, bool bActive, SDataDespair data) {
			SetState(StateDespairViews.ViewGuide);
			infoGuide.Init(step, bActive, data);
		}
		public void OnClickInitialize() {
			if (bTest) {
				return;
			}
			// send web request.
			WebController.Instance.RequestResetDespair(OnResponeReset);
		}

		/// <summary>
		/// On success the state is reset to None and the list is fetched again, so
		/// InitStateViewLists runs once more with fresh data. The popup is closed whether or not
		/// the reset succeeded.
		/// </summary>
		void OnResponeReset(object data) {
			Res_ResetDespair res = data as Res_ResetDespair;
			if (res != null) {
				SetState(StateDespairViews.None);

				WebController.Instance.RequestGetDespairList(OnResponeGetDespairList);
			}

			OnClickClosePopupInit();
		}

		/// <summary>
		/// While the popup is open, escape closes the popup instead of the current view.
		/// </summary>
		public void OnClickOpenPopupInit() {
			panelInitialize.IsVisible = true;
			if (!bTest) {
				CampMgr.Instance.Escape = OnClickClosePopupInit;
			}
		}

		public void OnClickClosePopupInit() {
			panelInitialize.IsVisible = false;
			if (!bTest) {
				CampMgr.Instance.Escape = actEscape;
			}
		}

		public void OnClickGuideBack() {
			infoGuide.Clear();
			SetState(StateDespairViews.ViewLists);
		}

		public void OnClickLeagueBack() {
			SetState(StateDespairViews.ViewLists);
		}


		/// <summary>
		/// The rank group headers are children of the scroll panel, so they are moved to its parent
		/// before the panel's children are removed, then put back.
		/// </summary>
		public void OnClickRankBack() {
			// 그룹핑을 재생성.. Clear 하면서 컨트롤 지워지니 그전에 빼줬다가 그룹핑 재생성
			// ************
			for (int j = 0; j < rank_group.Length; j++) {
				scrollRankList.Parent.AddControl(rank_group[j]);
			}
			Util.AllRemoveChildControl(scrollRankList);
			for (int j = 0; j < rank_group.Length; j++) {
				scrollRankList.AddControl(rank_group[j]);
			}
			// ***********
			nShowLeagueRank = 0;
			// nShowLeagueRank was zeroed just above, so the next ShowRank requests its league
			// again even if it is the same one.
			SetState(StateDespairViews.ViewLists);
		}

		public void ViewItemInfo<T>(T data) {
			itemInfo.Open<T>(data);
			if (!bTest) {
				CampMgr.Instance.Escape = CloseItemInfo;
			}
		}

		public void CloseItemInfo() {
			itemInfo.Close();
			if (!bTest) {
				CampMgr.Instance.Escape = actEscape;
			}
		}

		public void ViewBarracks() {
			if (bTest) {
				return;
			}

			CampMgr.Instance.ViewBarracks();
		}

		#region Create/Play stage and start the camp tutorial.
		public void CreateStage(int step, SDataDespair data) {
			infoGuide.Init(step, true, data);

			infoGuide.CreateQuest();
		}

		#endregion


		#region 랭킹 리스틑
		/// <summary>
		/// Calls BringToFront on each header from index group to the last, reordering them after
		/// the rows appended so far.
		/// </summary>
		void SetRankGroup(int group) {
			for (int i = group; i < rank_group.Length; i++) {
				rank_group[i].BringToFront();
			}
		}

		/// <summary>
		/// Rebuilds the ranking rows. The old rows are cleared only when the panel holds more than
		/// the headers; the panel stays hidden while it is being filled.
		/// </summary>
		void SetRankList(List<DespairRankData> list) {
			scrollRankList.Parent.IsVisible = false;
			// 스크롤 페널 클리어 시 같이 날아가서 그룹을 임시로 빼놓는다
			if (scrollRankList.Controls.Count > rank_group.Length) {
				for (int i = 0; i < rank_group.Length; i++) {
					scrollRankList.Parent.AddControl(rank_group[i]);
				}
				Util.AllRemoveChildControl(scrollRankList);
				for (int i = 0; i < rank_group.Length; i++) {
					scrollRankList.AddControl(rank_group[i]);
				}
			}

			int list_count = list.Count;

			for (int i = 0; i < list_count; i++) {
				DespairRankData data = list[i];

				dfControl con = scrollRankList.AddPrefab(resRankList);
				con.AllowSignalEvents = false;

				// Picks the header cut-off from the rank. For example, rank 5 falls under 10 and
				// fronts rank_group[3] onward. Ranks above 100 move no header.
				if (data.rank_no <= 1) {
					SetRankGroup(1);
				}
				else if (data.rank_no <= 3) {
					SetRankGroup(2);
				}
				else if (data.rank_no <= 10) {
					SetRankGroup(3);
				}
				else if (data.rank_no <= 20) {
					SetRankGroup(4);
				}
				else if (data.rank_no <= 50) {
					SetRankGroup(5);
				}
				else if (data.rank_no <= 100) {
					SetRankGroup(6);
				}

				for (int j = 0; j < con.Controls.Count; j++) {
					dfControl control = con.Controls[j];
					switch (control.name) {
					case "Name":
						dfLabel text = control as dfLabel;
						// With a guild, the label shows the guild emblem and name on a first line
						// and the character name below; otherwise only the character name.
						text.Text = !string.IsNullOrEmpty(data.guild_name) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(data.guild_emblem)), "[color #658CFF][", data.guild_name,"][/color] ",
							"\n[color #E5BD80]", data.character_name, "[/color]")
							: Util.AppendString("[color #E5BD80]",data.character_name, "[/color]");
						break;

					case "RankIcon":
						dfSprite rankIcon = control as dfSprite;

						// Only ranks 1 to 3 get their own icons; every other rank gets the shared
						// outside icon.
						switch (data.rank_no) {
						case 1:
							rankIcon.SpriteName = "Icon_BloodPact_FirstGroup";
							break;
						case 2:
							rankIcon.SpriteName = "Icon_BloodPact_SecondGroup";
							break;
						case 3:
							rankIcon.SpriteName = "Icon_BloodPact_ThirdGroup";
							break;
						default:
							rankIcon.SpriteName = "Icon_BloodPact_OutsideGroup";
							break;
						}
						break;

					case "Rank":
						dfLabel rank = control as dfLabel;
						// Ranks beyond 100 show "-" instead of a number.
						rank.Text = data.rank_no <= 100 ? data.rank_no.ToString() : "-";
						break;

					case "Record":
						dfLabel record = control as dfLabel;
						record.Text = Util.sb.Append(string.Format(Util.LocalizedNameString("STEPSUCCESS"), data.last_floor)).ToString();
						Util.sb.Remove(0, Util.sb.Length);
						break;

					case "Point":
						dfLabel point = control as dfLabel;
						point.ProcessMarkup = true;
						point.Text = Util.AppendString(Util.SpriteMarkup("Icon_Despair_Soul_01"), data.soul_point);
						break;

					// The Info button carries this row's rank data, which ViewRankerInfo receives
					// when it is clicked.
					case "Info":

						ButtonDataBinding btnRankViewBind = control.GetComponent<ButtonDataBinding>();
						btnRankViewBind.data = data;
						btnRankViewBind.click_binding = ViewRankerInfo;
						break;

					default:
						break;
					}
				}
			}

			scrollRankList.Parent.IsVisible = true;
			ResetRankListTab();
		}

		/// <summary>
		/// Requests the ranked character's details by character_sn and keeps the league tab
		/// selection in step.
		/// </summary>
		void ViewRankerInfo<T>(T data) {
			var derData = data as BMNet.DespairRankData;
			ResetRankListTab();
			WebController.Instance.GetFriendsInfo(derData.character_sn, OnViewRankerInfo);
		}

		/// <summary>
		/// The camp close button is rebound to CloseRankerInfo, which returns to the rank view.
		/// </summary>
		void OnViewRankerInfo<T>(T data) {
			var view_info = data as Res_GetOtherCharacterData;
			SetState(StateDespairViews.ViewRankerInfo);
			UserInformation.Instance.Init(view_info.character_data);
			CampMgr.Instance.close.IsVisible = true;			
			CampMgr.Instance.SetCloseAction(CloseRankerInfo);
		}

		/// <summary>
		/// ViewRank differs from the current state here, so InitStateViewRank runs again and
		/// restores the rank view's escape action.
		/// </summary>
		void CloseRankerInfo() {
			UserInformation.Instance.Close();
			SetState(StateDespairViews.ViewRank);
		}
		#endregion

		#region With deal with league information.
		/// <summary>
		/// Looks up the reward spec of the displayed league and fills the "Reward" label inside
		/// each of the first six rank groups.
		/// </summary>
		void InitRankViewReward() {
			var spec = SystemDataMgr.Instance.DespairRankMgr.Find((SalvationLeagueType)nShowLeagueRank);
			for (int i = 0; i < rank_group.Length; i++) {
				var group = rank_group[i];
				for (int j = 0; j < group.Controls.Count; j++) {
					var con = group.Controls[j];
					if (string.Equals(con.name, "Reward")) {
						var reward = con as dfLabel;
						switch (i) {
						case 0:
							// When the Peronia reward is above zero, three values are passed to
							// the format string; otherwise only the base and guild fame rewards
							// are passed.
							if (spec.PeroniaRewardGroup1 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP1"), spec.RewardGroup1, spec.PeroniaRewardGroup1, spec.GuildFameRewardGroup1);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP1"), spec.RewardGroup1, spec.GuildFameRewardGroup1);
						break;
						case 1:
							if (spec.PeroniaRewardGroup2 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP2"), spec.RewardGroup2, spec.PeroniaRewardGroup2, spec.GuildFameRewardGroup2);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP2"), spec.RewardGroup2, spec.GuildFameRewardGroup2);
						break;
						case 2:
							if (spec.PeroniaRewardGroup3 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP3"), spec.RewardGroup3, spec.PeroniaRewardGroup3, spec.GuildFameRewardGroup3);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP3"), spec.RewardGroup3, spec.GuildFameRewardGroup3);
						break;
						case 3:
							if (spec.PeroniaRewardGroup4 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP4"), spec.RewardGroup4, spec.PeroniaRewardGroup4, spec.GuildFameRewardGroup4);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP4"), spec.RewardGroup4, spec.GuildFameRewardGroup4);
						break;
						case 4:
							if (spec.PeroniaRewardGroup5 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP5"), spec.RewardGroup5, spec.PeroniaRewardGroup5, spec.GuildFameRewardGroup5);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP5"), spec.RewardGroup5, spec.GuildFameRewardGroup5);
						break;
						case 5:
							if (spec.PeroniaRewardGroup6 > 0)
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP6"), spec.RewardGroup6, spec.PeroniaRewardGroup6, spec.GuildFameRewardGroup6);
							else
								reward.Text = string.Format(Util.LocalizedContentsString("DESPAIRREWARDGROUP6"), spec.RewardGroup6, spec.GuildFameRewardGroup6);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The tabstrip is the parent of the tab buttons. Its selected index is the displayed
		/// league minus one.
		/// </summary>
		void ResetRankListTab() {
			var tabData = arBindLeagueTab[0].transform.parent.GetComponent<dfTabstrip>();
			if (tabData != null) {
				tabData.SelectedIndex = nShowLeagueRank - 1;
			}
		}
		#endregion


		#region Section enable/disable callback 처리
		/// <summary>
		/// On re-enable in either rank view, the tab selection is restored to the league being
		/// shown.
		/// </summary>
		public void OnSectionEnable() {
			// rank.
			switch (stateView) {
			default:
				break;
			case StateDespairViews.ViewRank:
			case StateDespairViews.ViewRankerInfo:
				ResetRankListTab();
				break;
			}
		}

		/// <summary>
		/// Leaving the section while a ranker's details are open closes them and falls back to the
		/// rank view.
		/// </summary>
		public void OnSectionDisable() {
			switch (stateView) {
			default:
				break;
			case StateDespairViews.ViewRankerInfo:
				CloseRankerInfo();
				break;
			}
		}
		#endregion

		#region Dealing with resource assetbundle process.
		/// <summary>
		/// Only scenes whose name contains "Despair_01" get a background, and that texture is
		/// loaded once and cached. Other scenes return null.
		/// </summary>
		public Texture2D GetBackTexture(SDataDespair quest) {
			if (quest == null) {
				return null;
			}
			Texture2D tex = null;
			// Only this one scene key has a background; all matching quests share the same cached
			// texture.
			if (quest.Scene.Contains("Despair_01")) {
				var backkey = "UI/Quest/Despair_01";
				if (!dicBackTexture.TryGetValue(backkey, out tex)) {
					tex = ResourcesMgr.LoadResource(backkey) as Texture2D;
					if (tex != null) {
						dicBackTexture.Add(backkey, tex);
					}
				}

			}
			return tex;
		}

		/// <summary>
		/// Boss backgrounds are keyed by the boss monster's icon under UI/Quest/. A Boss of 0 means
		/// no boss and returns null.
		/// </summary>
		public Texture2D GetBackTexBoss(SDataDespair quest) {
			if (quest == null) {
				return null;
			}
			Texture2D tex = null;
			if (quest.Boss != 0) {
				var data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Boss);

				var backkey = Util.AppendString("UI/Quest/", data.Icon);
				if (!dicBackTexBoss.TryGetValue(backkey, out tex)) {
					tex = ResourcesMgr.LoadResource(backkey) as Texture2D;
					if (tex != null) {
						dicBackTexBoss.Add(backkey, tex);
					}
				}

			}
			return tex;
		}

		/// <summary>
		/// Unloads only keys this cache holds, so a key it does not know leaves the resource
		/// manager untouched.
		/// </summary>
		public void UnloadBackTexture(string key) {
			if (dicBackTexture.ContainsKey(key)) {
				dicBackTexture.Remove(key);
				ResourcesMgr.UnLoadResource(key);
			}
		}

		public void UnloadBackTexBoss(string key) {
			if (dicBackTexBoss.ContainsKey(key)) {
				dicBackTexBoss.Remove(key);
				ResourcesMgr.UnLoadResource(key);
			}
		}
		#endregion
	}
}
