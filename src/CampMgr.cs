/*
 * Runs the camp scene as a singleton. Awake hooks the buttons and hides the overlays. Start chains
 * three web requests (camp, then world, then quest list), with closing blocked until the last one
 * returns; then it starts the next tutorial and opens any queued login sections. Sections open one
 * at a time through ViewSection and close through CloseSection, which then opens the next queued
 * section. close_action and escape let a section or overlay take over the close button and back
 * key. Update ticks the world tasks, shows queued toasts one at a time and times out the tooltip,
 * while coroutines animate currency counts, fades and the free-shop wait.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 캠프 씬 관리자
	/// 캠프의 섹션(화면)을 열고 닫고, 재화 표시, 토스트, 튜토리얼 오버레이, 월드맵 작업 정보를 관리한다.
	/// </summary>
	public class CampMgr : MonoBehaviour
	{
		// 인스턴스
		private static CampMgr m_Instance = null;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still points to this object, so it
		/// is null outside the camp scene.
		/// </summary>
		public static CampMgr Instance { get { return m_Instance; } }

		// 다른 씬(전투 등)에서 쌓아 둔 토스트. 캠프에 들어오면 차례로 보여준다.
		public static Queue<string> toasts = new Queue<string>();

		const string collectBooksScene = "CollectBooksUI";
		const float fadeTime = 0.3f;
		const float toastTime = 2f;
		const float tooltipTime = 3f;
		/// <summary>
		/// Seconds a currency label takes to roll from the old value to the new one.
		/// </summary>
		const float countTime = 1f;

		#region Variable
		[Header("- Camera")]
		public Camera uiCamera;
		public DummySpawner lobbySpawner;		// 로비에 서 있는 플레이어
		public DummySpawner previewSpawner;		// 아이템 미리보기
		public Camera previewCam;
		public MeshRenderer previewBack;
		public Color playerAmbient = Color.white;

		[Header("- Player Info")]
		public dfLabel nickname;
		public dfLabel level;
		public dfLabel gold;
		public dfLabel gem;
		public dfLabel bone;
		public dfLabel mileage;

		[Header("- Menu")]
		public dfPanel menu;
		public dfButton closeMenu;
		public dfButton close;
		public dfButton btShop;
		public dfTextureSprite section_back;
		public dfPanel fade;
		public dfLabel toast;
		public dfLabel tooltip;
		public dfSprite postAlram;
		public dfSprite friendAlram;
		public dfSprite plunderAlram;
		public dfSprite freeShopAlram;
		public dfPanel arenaServerList;
		public ItemInformation item_information;

		[Header("- Episode")]
		public dfPanel episode;
		public dfLabel episodeText;

		[Header("- Tutorial")]
		public dfControl tutorialOverlay;
		public dfLabel tutorialParagraph;

		[Header("- World")]
		public dfPanel lobby;
		public dfPanel world;
		public MineTaskViewer mineTask;
		public CatacombTaskViewer catacombTask;
		public RefineryTaskViewer refineryTask;
		public TempleTaskViewer templeTask;
		public GateOfEcoTaskViewer gateOfEcoTask;
		public CrackTaskViewer crackTask;
		public WorldBossTaskViewer worldBossTask;
		public DespairTaskViewer despairTask;
		public BlackMarketTaskViewer blackMarketTask;
		public SalvationTaskViewer salvationTask;
		public BloodMemoryTaskViewer bloodMemoryTask;

		[Header("- Sections")]
		public Barracks barracks;
		public Shop shop;
		public PostBox postBox;
		public Option option;
		public FriendsSection friends;
		public GuildSection guild;
		public AchievementSection achievement;
		public CollectBooksSection collectBooks;
		public Community community;
		public NoticeSection notice;
		public GuideSection guide;
		public LoginEvent loginEvent;
		public LeteGiftSection leteGift;
		public Altar altar;
		public Dungeon dungeon;
		public PlunderSection plunder;
		public MineSection mine;
		public CatacombSection catacomb;
		public RefinerySection refinery;
		public TempleSection temple;
		public GateOfEcoSection gateOfEco;
		public CrackSection crack;
		public WorldBossSection worldBoss;
		public DespairSection despair;
		public BlackMarketSection blackMarket;
		public Salvation salvation;
		public BloodMemory bloodMemory;
		public Section arena;

		// 월드맵 작업 정보 (탐험, 월드보스, 블러드 메모리)
		public ExpeditionMgr tasksMgr = new ExpeditionMgr();

		private Section cur_section;
		private Queue<Section> reserved = new Queue<Section>();	// 닫히면 이어서 열 섹션 (출석, 레테의 선물)

		private System.Action close_action;
		private System.Action escape;
		/// <summary>
		/// OnClickClose and OnEscape both check this flag; EnableClose sets it and the close
		/// button's enabled state together.
		/// </summary>
		private bool enable_close = true;

		private System.Action fade_receiver;
		private IEnumerator fade_routine;

		private float toast_remain;
		private float tooltip_remain;

		/// <summary>
		/// Maps each label to its running count coroutine. A new count can then stop the old one,
		/// and SetPlayerData skips labels that are mid-count.
		/// </summary>
		private Dictionary<dfLabel, IEnumerator> counting = new Dictionary<dfLabel, IEnumerator>();
		/// <summary>
		/// Index 0 is the mine, 1 the catacomb and 2 the refinery, as set in SetPlunderState.
		/// </summary>
		private bool[] plunder_state = new bool[3];
		private IEnumerator free_shop;

		// 튜토리얼
		private TutorialSet tutorial;
		/// <summary>
		/// Together with paragraph, this forms the localization key used in PlayTutorialParagraph.
		/// </summary>
		private int tutorial_index;
		private int paragraph;
		private dfControl tutorial_target;

		#endregion

		#region Property
		public Section CurSection
		{
			get { return cur_section; }
		}

		// 닫기 버튼이 할 일 (null 이면 섹션을 닫는다)
		public System.Action Close_Action
		{
			get { return close_action; }
		}

		// 뒤로 가기(하드웨어 백 키)가 할 일
		public System.Action Escape
		{
			get { return escape; }
			set { escape = value; }
		}

		public bool IsTutorial
		{
			get { return tutorial != null; }
		}

		public int Tutorial_Index
		{
			get { return tutorial_index; }
		}
		#endregion

		#region MonoBehaviour
		void Awake()
		{
			m_Instance = this;

			// The handlers are attached once here and never detached; the controls are part of
			// this scene.
			close.Click += OnClickCloseButton;
			closeMenu.Click += OnClickCloseMenu;
			tooltip.Click += OnClickTooltip;
			tutorialParagraph.Click += OnClickParagraph;
			episode.Click += OnClickEpisode;

			menu.IsVisible = false;
			closeMenu.IsVisible = false;
			close.IsVisible = false;
			section_back.IsVisible = false;
			fade.IsVisible = false;
			toast.IsVisible = false;
			tooltip.IsVisible = false;
			postAlram.IsVisible = false;
			friendAlram.IsVisible = false;
			plunderAlram.IsVisible = false;
			freeShopAlram.IsVisible = false;
			arenaServerList.IsVisible = false;
			episode.IsVisible = false;
			tutorialOverlay.IsVisible = false;
			tutorialParagraph.IsVisible = false;
			world.IsVisible = false;
			lobby.IsVisible = true;
		}

		void Start()
		{
			PopupMgr.Reset();

			SetPlayerData();

			// 캠프 데이터 -> 월드 데이터 -> 퀘스트 목록 순으로 받는다.
			EnableClose(false);
			WebController.Instance.GetCampData(OnGetCampData);

			// The lobby character is spawned at once, without waiting for the web chain.
			Spawn();
		}

		void OnDestroy()
		{
			if (m_Instance == this)
				m_Instance = null;
		}

		void Update()
		{
			tasksMgr.Update(Time.deltaTime);

			UpdateToast();

			if (tooltip_remain > 0f)
			{
				tooltip_remain -= Time.deltaTime;
				if (tooltip_remain <= 0f)
					tooltip.IsVisible = false;
			}

			// The back key is ignored while any popup is open.
			if (Input.GetKeyUp(KeyCode.Escape) && PopupMgr.curPopup == null)
			{
				OnEscape();
			}
		}
		#endregion

		#region Camp Data
		/// <summary>
		/// The response argument is not read; each callback only advances the chain.
		/// </summary>
		private void OnGetCampData<T>(T data)
		{
			SetFreeShop();

			WebController.Instance.GetWorldData(OnGetWorldData);
		}

		private void OnGetWorldData<T>(T data)
		{
			InitTasks();

			WebController.Instance.GetQuestList(OnGetQuestList);
		}

		private void OnGetQuestList<T>(T data)
		{
			EnableClose(true);
			SetPlayerData();

			// The tutorial starts before the reserved sections open.
			StartTutorial();

			// 오늘 처음 접속했다면 출석, 레테의 선물을 보여준다.
			if (Player.Instance.FirstLogin)
			{
				// Attendance is queued before the lete gift, so it opens first; the lete gift
				// opens when it closes, through CloseSection and ViewReservedSection.
				if (Player.Instance.IsAttendance)
					reserved.Enqueue(loginEvent);
				if (Player.Instance.Letegift > 0 && Player.Instance.IsLeteGift)
					reserved.Enqueue(leteGift);
			}
			// Opens the first queued section only if none is open.
			ViewReservedSection();
		}

		// 월드맵의 작업들을 새 정보로 다시 보여준다.
		private void InitTasks()
		{
			// FindObjectsOfType returns only active objects, so inactive viewers are not cleared
			// or reinitialized.
			TaskViewer[] viewers = FindObjectsOfType<TaskViewer>();
			for (int i = 0; i < viewers.Length; ++i)
			{
				viewers[i].Clear();
				viewers[i].Init();
			}
		}
		#endregion

		#region Player Data
		/// <summary>
		/// 플레이어 이름, 레벨, 재화를 표시한다 (재화가 올라가는 중인 라벨은 그대로 둔다)
		/// </summary>
		public void SetPlayerData()
		{
			Player player = Player.Instance;

			nickname.Text = player.Name;
			level.Text = player.Level.ToString();
			mileage.Text = Util.ConvertNumberForm(player.Mileage);

			// A label in the middle of a count animation is skipped so its animation is not
			// overwritten; CountValue writes the final value itself.
			if (counting.ContainsKey(gold) == false)
				gold.Text = Util.ConvertNumberForm(player.Gold);
			if (counting.ContainsKey(gem) == false)
				gem.Text = Util.ConvertNumberForm(player.Gem);
			if (counting.ContainsKey(bone) == false)
				bone.Text = Util.ConvertNumberForm(player.Bone);
		}

		public void IncreaseGold(int old_value, int new_value)
		{
			StartCount(gold, old_value, new_value);
		}

		public void IncreaseGem(int old_value, int new_value)
		{
			StartCount(gem, old_value, new_value);
		}

		public void IncreaseBone(int old_value, int new_value)
		{
			StartCount(bone, old_value, new_value);
		}

		private void StartCount(dfLabel label, int old_value, int new_value)
		{
			IEnumerator routine;
			// Starting a new count on the same label stops the old one first. The new count starts
			// from the old_value passed in, not from the number currently shown.
			if (counting.TryGetValue(label, out routine))
			{
				StopCoroutine(routine);
				counting.Remove(label);
			}

			routine = CountValue(label, old_value, new_value);
			counting.Add(label, routine);
			StartCoroutine(routine);
		}

		// 이전 값에서 새 값까지 숫자를 올려 보여준다.
		private IEnumerator CountValue(dfLabel label, int old_value, int new_value)
		{
			float elapsed = 0f;
			while (elapsed < countTime)
			{
				// Example: old 100 and new 200, with elapsed 0.5 of the 1-second countTime, shows
				// 150; the cast truncates toward zero.
				label.Text = Util.ConvertNumberForm((int)Mathf.Lerp(old_value, new_value, elapsed / countTime));
				yield return null;
				elapsed += Time.deltaTime;
			}

			// The exact final value is written, and the entry is removed so SetPlayerData updates
			// this label again.
			label.Text = Util.ConvertNumberForm(new_value);
			counting.Remove(label);
		}

		public void PlayGoldParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Gold_01", gold.transform);
		}

		public void PlayGemParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Gem_01", gem.transform);
		}

		public void PlayBoneParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Bone_01", bone.transform);
		}

		public void PlayTempleParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Buff_Temple_01", templeTask.transform);
		}

		public void PlayEcoParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Buff_Eco_01", gateOfEcoTask.transform);
		}

		public void PlayCollectParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Get_Collect_01", transform);
		}
		#endregion

		#region Alram
		public void PostAlram(bool visible)
		{
			postAlram.IsVisible = visible;
		}

		public void FriendAlram(bool visible)
		{
			friendAlram.IsVisible = visible;
		}

		/// <summary>
		/// 약탈할 수 있는 건물 표시 (광산, 묘지, 제련소)
		/// </summary>
		public void SetPlunderState(ExpeditionType type, bool state)
		{
			switch (type)
			{
				case ExpeditionType.MINE:
					plunder_state[0] = state;
					break;
				case ExpeditionType.CATACOMB:
					plunder_state[1] = state;
					break;
				case ExpeditionType.REFINERY:
					plunder_state[2] = state;
					break;
			}

			// The alert stays visible while any of the three buildings can be plundered.
			plunderAlram.IsVisible = plunder_state[0] || plunder_state[1] || plunder_state[2];
		}

		/// <summary>
		/// 상점 무료 상품을 받을 수 있을 때까지 기다렸다가 알려준다.
		/// </summary>
		public void SetFreeShop()
		{
			if (free_shop != null)
				StopCoroutine(free_shop);

			free_shop = CheckFreeShop();
			StartCoroutine(free_shop);
		}

		private IEnumerator CheckFreeShop()
		{
			freeShopAlram.IsVisible = false;

			// Counts Player.FreeShop down by one each second. For example, 3 shows the alert after
			// about three seconds, and 0 or less shows it at once.
			while (Player.Instance.FreeShop > 0)
			{
				yield return new WaitForSeconds(1f);
				Player.Instance.FreeShop -= 1;
			}

			freeShopAlram.IsVisible = true;
			free_shop = null;
		}
		#endregion

		#region Toast / Tooltip
		public void AddToast(string message)
		{
			toasts.Enqueue(message);
		}

		private void UpdateToast()
		{
			// When the countdown runs out, the label hides and the next queued message, if there
			// is one, is shown in the same frame.
			if (toast_remain > 0f)
			{
				toast_remain -= Time.deltaTime;
				if (toast_remain > 0f)
					return;

				toast.IsVisible = false;
			}

			if (toasts.Count > 0)
			{
				toast.Text = toasts.Dequeue();
				toast.IsVisible = true;
				toast.BringToFront();
				toast_remain = toastTime;
			}
		}

		// 툴팁 버튼(Tooltip)을 누르면 그 컨트롤의 툴팁을 보여준다.
		public void ViewTooltip(object data)
		{
			dfControl control = data as dfControl;
			if (control == null || string.IsNullOrEmpty(control.Tooltip))
				return;

			tooltip.Text = control.Tooltip;
			tooltip.IsVisible = true;
			tooltip.BringToFront();
			tooltip_remain = tooltipTime;
		}

		private void OnClickTooltip(dfControl control, dfMouseEventArgs args)
		{
			tooltip.IsVisible = false;
			tooltip_remain = 0f;
		}
		#endregion

		#region Fade
		/// <summary>
		/// 검은 화면에서 밝아진 후 receiver 를 부른다.
		/// </summary>
		public void FadeIn(System.Action receiver = null)
		{
			// 진행 중이던 페이드의 수신자는 놓치지 않고 불러준다.
			if (fade_routine != null)
			{
				// Both the field and the receiver are cleared before prev runs, so prev sees no
				// fade in progress.
				StopCoroutine(fade_routine);
				fade_routine = null;

				System.Action prev = fade_receiver;
				fade_receiver = null;
				if (prev != null)
					prev();
			}

			fade_receiver = receiver;
			fade_routine = FadeInRoutine();
			StartCoroutine(fade_routine);
		}

		private IEnumerator FadeInRoutine()
		{
			fade.IsVisible = true;
			fade.IsInteractive = true;
			// The fade starts fully opaque and clears over fadeTime. For example, at 0.15 of the
			// 0.3 seconds the opacity is 0.5.
			fade.Opacity = 1f;
			fade.BringToFront();

			float elapsed = 0f;
			while (elapsed < fadeTime)
			{
				yield return null;
				elapsed += Time.deltaTime;
				fade.Opacity = Mathf.Clamp01(1f - (elapsed / fadeTime));
			}

			fade.Opacity = 0f;
			fade.IsInteractive = false;
			fade.IsVisible = false;
			// The handle is cleared before the receiver runs, so a receiver that calls FadeIn
			// starts a fresh fade.
			fade_routine = null;

			System.Action receiver = fade_receiver;
			fade_receiver = null;
			if (receiver != null)
				receiver();
		}

		/// <summary>
		/// duration 동안 화면을 color 로 opacity 까지 덮은 후 receive 를 부른다.
		/// </summary>
		public IEnumerator FadeOut(float duration, float opacity, Color color, System.Action receive)
		{
			// This is an iterator, so it does nothing unless a caller runs it with StartCoroutine.
			// At the end the panel stays visible and keeps blocking input until something else
			// hides it, such as the end of FadeIn.
			opacity = Mathf.Min(opacity, 1f);

			fade.Color = color;
			fade.IsVisible = true;
			fade.IsInteractive = true;
			fade.Opacity = 0f;
			fade.BringToFront();

			float elapsed = 0f;
			while (elapsed < duration)
			{
				yield return null;
				elapsed += Time.deltaTime;
				// Example: duration 1 and opacity 0.6 give 0.3 at 0.5 seconds.
				fade.Opacity = Mathf.Min(elapsed / duration, 1f) * opacity;
			}
			fade.Opacity = opacity;

			if (receive != null)
				receive();
		}
		#endregion

		#region Close / Escape
		public void SetCloseAction(System.Action action)
		{
			close_action = action;
		}

		/// <summary>
		/// 서버 요청 중에는 닫기 버튼과 뒤로 가기를 막는다.
		/// </summary>
		public void EnableClose(bool enable = true)
		{
			enable_close = enable;
			close.IsEnabled = enable;
		}

		/// <summary>
		/// 닫기 버튼: 지정된 동작이 있으면 그것을, 없으면 섹션을 닫는다.
		/// </summary>
		public void OnClickClose()
		{
			if (enable_close == false)
				return;

			// A set close_action fully replaces the default section close.
			if (close_action != null)
				close_action();
			else
				Close();
		}

		private void OnClickCloseButton(dfControl control, dfMouseEventArgs args)
		{
			OnClickClose();
		}

		private void OnEscape()
		{
			if (enable_close == false)
				return;

			// Only one handler runs per key press, in this order: escape hook, then episode, then
			// menu, then section.
			if (escape != null)
			{
				escape();
			}
			else if (episode.IsVisible)
			{
				CloseEpisode();
			}
			else if (menu.IsVisible)
			{
				CloseMenu();
			}
			else if (cur_section != null)
			{
				OnClickClose();
			}
		}

		public void OpenMenu()
		{
			menu.IsVisible = true;
			closeMenu.IsVisible = true;
		}

		public void CloseMenu()
		{
			menu.IsVisible = false;
			closeMenu.IsVisible = false;
		}

		private void OnClickCloseMenu(dfControl control, dfMouseEventArgs args)
		{
			CloseMenu();
		}
		#endregion

		#region Section
		// 섹션을 연다: 배경을 깔고 닫기 버튼을 보이고 섹션에 맡긴다.
		private void ViewSection(Section section)
		{
			if (section == null)
				return;

			// Switching sections hides the current one without the CloseSection cleanup, so the
			// reserved queue is not checked here.
			if (cur_section != null)
				ClearSection();

			CloseItemInformation();
			CloseArenaServerList();

			cur_section = section;
			// Hooks from the previous section are reset before section.ViewSection runs, so the
			// new section can install its own.
			close_action = null;
			escape = null;
			close.IsVisible = true;

			section_back.Texture = ResourcesMgr.LoadResource(section.GetBackground()) as Texture;
			section_back.IsVisible = true;

			section.ViewSection();
		}

		/// <summary>
		/// 열린 섹션을 정리한다 (화면 전환 없이, 전투로 가기 전 등)
		/// </summary>
		public void ClearSection()
		{
			Section section = cur_section;
			// cur_section is nulled before HideSection, so a Close reached from inside HideSection
			// finds nothing open and returns.
			cur_section = null;

			close_action = null;
			escape = null;

			if (section != null)
				section.HideSection();
		}

		/// <summary>
		/// 열린 섹션을 닫고 캠프로 돌아온다.
		/// </summary>
		public void CloseSection()
		{
			ClearSection();

			CloseItemInformation();

			section_back.Texture = null;
			section_back.IsVisible = false;
			close.IsVisible = false;
			// Closing is turned back on in case the section left it disabled.
			EnableClose(true);

			SetPlayerData();

			// This comes last, so the next queued section opens only after this one has fully
			// closed.
			ViewReservedSection();
		}

		public void Close()
		{
			if (cur_section == null)
				return;

			CloseSection();
		}

		private void ViewReservedSection()
		{
			if (cur_section == null && reserved.Count > 0)
			{
				ViewSection(reserved.Dequeue());
			}
		}

		public void ViewBarracks()
		{
			ViewSection(barracks);
		}

		public void ViewShop()
		{
			ViewShop(0);
		}

		/// <summary>
		/// 상점을 연다 (index 상품의 탭으로)
		/// </summary>
		public void ViewShop(int index)
		{
			// Set before ViewSection so the shop has the value when it opens.
			shop.InitialForCollect = index;
			ViewSection(shop);
		}

		public void ViewEventShop()
		{
			shop.InitialForCollect = 0;
			shop.controller.StartTab = 0;
			ViewSection(shop);
		}

		public void ViewPostBox()
		{
			ViewSection(postBox);
		}

		public void ViewOption()
		{
			ViewSection(option);
		}

		public void ViewFriends()
		{
			ViewSection(friends);
		}

		public void ViewGuild()
		{
			ViewSection(guild);
		}

		public void ViewAchievement()
		{
			ViewSection(achievement);
		}

		public void ViewGuide()
		{
			ViewSection(guide);
		}

		public void ViewLoginEvent()
		{
			ViewSection(loginEvent);
		}

		public void ViewLeteGift()
		{
			ViewSection(leteGift);
		}

		public void ViewAltar()
		{
			ViewSection(altar);
		}

		public void ViewDungeon()
		{
			ViewSection(dungeon);
		}

		public void ViewPlunder()
		{
			ViewSection(plunder);
		}

		public void ViewMine()
		{
			ViewSection(mine);
		}

		public void ViewCatacomb()
		{
			ViewSection(catacomb);
		}

		public void ViewRefinery()
		{
			ViewSection(refinery);
		}

		public void ViewTemple()
		{
			ViewSection(temple);
		}

		public void ViewGateOfEco()
		{
			ViewSection(gateOfEco);
		}

		public void ViewCrack()
		{
			ViewSection(crack);
		}

		public void ViewWorldBoss(WorldBossTaskViewer viewer)
		{
			worldBoss.Init(viewer);
			ViewSection(worldBoss);
		}

		public void ViewDespair()
		{
			ViewSection(despair);
		}

		public void ViewBlackmarket()
		{
			ViewSection(blackMarket);
		}

		public void ViewSalvation()
		{
			ViewSection(salvation);
		}

		public void ViewBloodMemory()
		{
			ViewSection(bloodMemory);
		}

		// 커뮤니티(카페)와 공지는 밖의 화면으로 나간다.
		public void ViewCommunity()
		{
			// These call the section directly instead of going through ViewSection, so
			// cur_section, the background and the close button stay as they are.
			community.ViewSection();
		}

		public void ViewNotice()
		{
			notice.ViewSection();
		}

		// 도감은 따로 된 씬을 덧붙여 연다.
		public void ViewCollectBooks()
		{
			StartCoroutine(LoadCollectBooks());
		}

		private IEnumerator LoadCollectBooks()
		{
			EnableClose(false);

			// The scene is loaded additively only if it is not already loaded, then polled each
			// frame until it is, with closing blocked meanwhile.
			if (SceneManager.GetSceneByName(collectBooksScene).isLoaded == false)
			{
				SceneManager.LoadScene(collectBooksScene, LoadSceneMode.Additive);
			}

			while (SceneManager.GetSceneByName(collectBooksScene).isLoaded == false)
			{
				yield return null;
			}

			EnableClose(true);
			ViewSection(collectBooks);
		}

		public void CloseCollectBooks()
		{
			CloseSection();

			if (SceneManager.GetSceneByName(collectBooksScene).isLoaded)
			{
				// The scene is unloaded after CloseSection has hidden its section.
				SceneManager.UnloadScene(collectBooksScene);
			}
		}
		#endregion

		#region Arena
		// 아레나 서버 목록: 닫기 버튼과 뒤로 가기로 닫는다.
		public void ViewArenaServerList()
		{
			arenaServerList.IsVisible = true;
			arenaServerList.BringToFront();
			// Both the back key and the close button now close the list. ViewSection resets both
			// hooks and also calls CloseArenaServerList.
			escape = CloseArenaServerList;
			close_action = CloseArenaServerList;
			close.IsVisible = true;
		}

		public void CloseArenaServerList()
		{
			if (arenaServerList.IsVisible == false)
				return;

			arenaServerList.IsVisible = false;
			// Delegate equality compares target and method, so only hooks that still point at this
			// method are cleared; a handler set since then is kept.
			if (escape == (System.Action)CloseArenaServerList)
				escape = null;
			if (close_action == (System.Action)CloseArenaServerList)
				close_action = null;
			// The close button is hidden only when no section still needs it.
			if (cur_section == null)
				close.IsVisible = false;
		}

		public void ClickArena()
		{
			ViewSection(arena);
		}

		public void CloseArena()
		{
			CloseSection();
		}
		#endregion

		#region Item Information
		public void ItemInformation<T>(T data)
		{
			item_information.Open(data);
		}

		public void ItemInformation(SDataItem item, InventoryData inven)
		{
			item_information.OpenForCompose(item, inven);
		}

		public void CloseItemInformation()
		{
			if (item_information.panel != null && item_information.panel.IsVisible)
			{
				item_information.Close();
			}
		}
		#endregion

		#region Episode
		/// <summary>
		/// 에피소드(이벤트 흐름)를 보여준다.
		/// </summary>
		public void SetEpisode(SDataEventFlow flow)
		{
			episodeText.Text = Util.LocalizedContentsString(flow.Index.ToString());
			episode.IsVisible = true;
			episode.BringToFront();
		}

		public void CloseEpisode()
		{
			episode.IsVisible = false;
		}

		private void OnClickEpisode(dfControl control, dfMouseEventArgs args)
		{
			CloseEpisode();
		}
		#endregion

		#region Lobby / World
		/// <summary>
		/// 로비에 플레이어를 지금 장비로 세운다.
		/// </summary>
		public void Spawn()
		{
			// Any existing character is despawned first, so the respawn uses the current
			// equipment.
			if (lobbySpawner.IsSpawned)
				lobbySpawner.Despawn();

			lobbySpawner.visible_cape = GameCore.VisibleCape;
			lobbySpawner.SetItems(Player.Instance.InvenMgr.GetEquippedItemsData());

			GameObject player = lobbySpawner.Spawn();
			if (player != null)
				SetPlayerMaterial(player);
		}

		public void Despawn()
		{
			lobbySpawner.Despawn();
		}

		/// <summary>
		/// 캠프의 조명에 맞게 캐릭터의 재질을 바꾼다.
		/// </summary>
		public void SetPlayerMaterial(GameObject player)
		{
			Renderer[] renderers = player.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; ++i)
			{
				Renderer renderer = renderers[i];
				// renderer.materials returns per-renderer material instances, so the ambient color
				// change does not touch the shared materials.
				renderer.useLightProbes = false;

				Material[] materials = renderer.materials;
				for (int j = 0; j < materials.Length; ++j)
				{
					if (materials[j] != null && materials[j].HasProperty("_AmbientColor"))
						materials[j].SetColor("_AmbientColor", playerAmbient);
				}
			}
		}

		/// <summary>
		/// 월드맵으로 나가고 작업 정보를 다시 받는다.
		/// </summary>
		public void GoToWorld()
		{
			CloseMenu();
			lobby.IsVisible = false;
			world.IsVisible = true;

			// Closing stays blocked until the world data returns in OnRefreshWorldData.
			EnableClose(false);
			WebController.Instance.GetWorldData(OnRefreshWorldData);
		}

		private void OnRefreshWorldData<T>(T data)
		{
			EnableClose(true);
			InitTasks();
		}

		public void GoToLobby()
		{
			world.IsVisible = false;
			lobby.IsVisible = true;
		}

		/// <summary>
		/// 전투 씬으로 간다 (GameMgr.QuestData 와 response 가 준비되어 있어야 한다)
		/// </summary>
		public void GoToGame()
		{
			EnableClose(false);
			// The scene is loaded with the Index of GameMgr.game_data passed as a string.
			SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Game, GameMgr.game_data.Index.ToString());
		}

		/// <summary>
		/// 바뀐 설정(언어, 그래픽, 닉네임 등)으로 다시 시작한다.
		/// </summary>
		public void Restart()
		{
			ClearSection();
			SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Update);
		}
		#endregion

		#region Tutorial
		// 씬에 놓인 튜토리얼 중 아직 끝내지 않은 다음 것을 시작한다.
		private void StartTutorial()
		{
			// Picks the smallest index above the saved one; for example, saved 2 with sets 1, 3
			// and 5 picks 3.
			int last = 0;
			SaveDataMgr.LoadUserData<int>("?tag=TUTORIAL", out last);

			TutorialSet next = null;
			TutorialSet[] sets = FindObjectsOfType<TutorialSet>();
			for (int i = 0; i < sets.Length; ++i)
			{
				if (sets[i].index > last && (next == null || sets[i].index < next.index))
					next = sets[i];
			}

			if (next == null)
				return;

			tutorial = next;
			tutorial_index = next.index;
			paragraph = 0;
			tutorial.Init();

			GameCore.Send_StartTutorial(tutorial_index);

			NextTutorialOverlay();
		}

		private void EndTutorial()
		{
			// Saving the index makes StartTutorial skip this set and every lower one next time.
			SaveDataMgr.WriteUserData<int>("?tag=TUTORIAL", tutorial_index);
			SaveDataMgr.SaveUserData();

			HideTutorialOverlay();
			tutorialParagraph.IsVisible = false;

			tutorial = null;
			tutorial_index = 0;
			paragraph = 0;
		}

		/// <summary>
		/// 튜토리얼의 다음 단계 컨트롤을 가리킨다 (없으면 튜토리얼 끝)
		/// </summary>
		public void NextTutorialOverlay()
		{
			if (tutorial == null)
				return;

			// Next returning null means the set has no more steps.
			dfControl next = tutorial.Next();
			if (next == null)
			{
				EndTutorial();
				return;
			}

			PlayTutorialOverlay(next);
		}

		/// <summary>
		/// 오버레이로 control 을 가리킨다. 누르면 오버레이가 걷힌다.
		/// </summary>
		public void PlayTutorialOverlay(dfControl control)
		{
			if (tutorial == null || control == null)
				return;

			// This detaches the click handler from the previous target first, so each target holds
			// at most one handler from here.
			HideTutorialOverlay();

			tutorial_target = control;
			tutorial_target.Click += OnClickTutorialTarget;

			FixTutorialOverlayPos(control);
			tutorialOverlay.IsVisible = true;
			tutorialOverlay.BringToFront();
		}

		// 마지막에 가리킨 컨트롤을 다시 가리킨다.
		public void RepeatTutorialOverlay()
		{
			// Re-pointing the same control detaches its handler and attaches it again, so it is
			// not added twice.
			if (tutorial_target != null)
				PlayTutorialOverlay(tutorial_target);
		}

		/// <summary>
		/// 오버레이를 control 의 위치, 크기로 옮긴다.
		/// </summary>
		public void FixTutorialOverlayPos(dfControl control)
		{
			Vector3 position = Vector3.zero;
			// Adds up the relative positions along the parent chain. For example, a child at
			// (10,20) inside a panel at (100,50) gives (110,70).
			for (dfControl c = control; c != null; c = c.Parent)
			{
				position += c.RelativePosition;
			}

			tutorialOverlay.RelativePosition = position;
			tutorialOverlay.Size = control.Size;
		}

		/// <summary>
		/// 튜토리얼 설명을 한 단락 보여준다. 누르면 다음 단계로 간다.
		/// </summary>
		public void PlayTutorialParagraph()
		{
			if (tutorial == null)
				return;

			++paragraph;

			HideTutorialOverlay();
			// paragraph is raised before use, so the first key is like "3_1" for tutorial 3.
			tutorialParagraph.Text = Util.LocalizedContentsString(Util.AppendString(tutorial_index, "_", paragraph));
			tutorialParagraph.IsVisible = true;
			tutorialParagraph.BringToFront();
		}

		/// <summary>
		/// 튜토리얼을 더 진행할 수 없을 때 (재료 부족, 서버 오류) 그만둔다.
		/// </summary>
		public void SkipTutorial()
		{
			if (tutorial == null)
				return;

			EndTutorial();
		}

		private void HideTutorialOverlay()
		{
			if (tutorial_target != null)
			{
				// tutorial_target is kept after hiding, so RepeatTutorialOverlay can point at it
				// again.
				tutorial_target.Click -= OnClickTutorialTarget;
			}
			tutorialOverlay.IsVisible = false;
		}

		private void OnClickTutorialTarget(dfControl control, dfMouseEventArgs args)
		{
			// Clicking the target only removes the overlay; moving to the next step is left to
			// other calls.
			HideTutorialOverlay();
		}

		private void OnClickParagraph(dfControl control, dfMouseEventArgs args)
		{
			tutorialParagraph.IsVisible = false;
			// Clicking the paragraph hides it and advances to the next step, or ends the tutorial
			// when there are no steps left.
			NextTutorialOverlay();
		}
		#endregion
	}
}
