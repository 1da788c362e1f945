/*
 * Guild screen controller exposed as a single static instance. Awake wakes every tab and hides
 * both panels, and Start calls Enable, which picks the guild view or the list view from
 * Player.IsGuild. The guild view fetches guild info from the server, stores it, and initializes
 * the info, member and raid tabs once; the list view initializes the list and inception tabs once.
 * The View methods switch only to tabs allowed by whether a guild is held.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 길드 씬(캠프 위에 덧붙여 열린다)
	/// 길드가 없으면 길드 목록/창설 탭을, 있으면 길드 정보/멤버/레이드 탭을 보여준다.
	/// </summary>
	public class GuildGUI : MonoBehaviour
	{
		// 인스턴스
		private static GuildGUI m_Instance = null;
		/// <summary>
		/// Null until Awake runs, and null again after this object is destroyed.
		/// </summary>
		public static GuildGUI Instance { get { return m_Instance; } }

		public dfPanel panel;

		[Header("- No Guild")]
		public dfPanel listPanel;
		public GuildListTabControl listTab;
		public GuildInceptionTabControl inceptionTab;

		[Header("- Guild")]
		public dfPanel guildPanel;
		public GuildInfoTabControl infoTab;
		public GuildMemberTabControl memberTab;
		public GuildRaidTabControl raidTab;

		/// <summary>
		/// Set by the guild info response and cleared by Leave; the View methods use it to tell
		/// whether a guild is held.
		/// </summary>
		private Res_GuildInfo guild;
		private GuildTabControl cur_tab;
		private bool list_initialized;
		private bool guild_initialized;

		// 내 길드 정보
		public Res_GuildInfo Guild
		{
			get { return guild; }
		}

		void Awake()
		{
			m_Instance = this;

			listTab.Wake();
			inceptionTab.Wake();
			infoTab.Wake();
			memberTab.Wake();
			raidTab.Wake();

			listPanel.IsVisible = false;
			guildPanel.IsVisible = false;
		}

		void Start()
		{
			Enable();
		}

		void OnDestroy()
		{
			if (m_Instance == this)
				m_Instance = null;
		}

		/// <summary>
		/// 길드 화면을 보인다 (길드 섹션을 다시 열었을 때)
		/// </summary>
		public void Enable()
		{
			panel.IsVisible = true;

			// The camp's uiCamera is disabled while this screen is shown.
			if (CampMgr.Instance != null)
				CampMgr.Instance.uiCamera.enabled = false;

			if (Player.Instance.IsGuild)
				SetGuildInfo();
			else
				SetGuildList();
		}

		/// <summary>
		/// 내 길드 정보를 받아 길드 탭을 연다.
		/// </summary>
		public void SetGuildInfo()
		{
			// Closing stays blocked until the guild info response arrives.
			CampMgr.Instance.EnableClose(false);
			WebController.Instance.GetGuildInfo(OnGetGuildInfo);
		}

		private void OnGetGuildInfo<T>(T data)
		{
			CampMgr.Instance.EnableClose(true);

			guild = data as Res_GuildInfo;
			// The player's guild name is updated from the response.
			Player.Instance.Guild = guild.guild_name;

			// Clearing the selection first makes the later SelectTab(infoTab) unselect and
			// reselect the tab even when it was already current.
			SelectTab(null);
			listPanel.IsVisible = false;
			guildPanel.IsVisible = true;

			// Tab Init runs only the first time this view opens; later opens only reselect a tab.
			if (guild_initialized == false)
			{
				guild_initialized = true;
				infoTab.Init();
				memberTab.Init();
				raidTab.Init();
			}

			SelectTab(infoTab);
		}

		/// <summary>
		/// 길드를 떠났다.
		/// </summary>
		public void Leave()
		{
			SelectTab(null);

			// Leave clears the current tab and the guild data but does not change the panels.
			guild = null;
			Player.Instance.Guild = string.Empty;
		}

		/// <summary>
		/// 길드 목록 탭을 연다 (길드가 없을 때)
		/// </summary>
		public void SetGuildList()
		{
			SelectTab(null);
			guildPanel.IsVisible = false;
			listPanel.IsVisible = true;

			if (list_initialized == false)
			{
				list_initialized = true;
				listTab.Init();
				inceptionTab.Init();
			}

			SelectTab(listTab);
		}

		public void ViewList()
		{
			if (guild == null)
				SelectTab(listTab);
		}

		public void ViewInception()
		{
			if (guild == null)
				SelectTab(inceptionTab);
		}

		public void ViewInfo()
		{
			if (guild != null)
				SelectTab(infoTab);
		}

		public void ViewMembers()
		{
			if (guild != null)
				SelectTab(memberTab);
		}

		public void ViewRaid()
		{
			if (guild != null)
				SelectTab(raidTab);
		}

		private void SelectTab(GuildTabControl tab)
		{
			// Reselecting the current tab does nothing.
			if (cur_tab == tab)
				return;

			if (cur_tab != null)
			{
				cur_tab.Unselect();
				// Each tab is hidden through the dfControl on its own object, so that object needs
				// one.
				cur_tab.GetComponent<dfControl>().IsVisible = false;
			}

			cur_tab = tab;

			if (cur_tab != null)
			{
				cur_tab.GetComponent<dfControl>().IsVisible = true;
				cur_tab.Select();
			}
		}
	}
}
