/*
 * Holds one shared set of table managers, created on first access to Instance. Every manager
 * object exists from construction, but only the default-data group is filled here.
 * InitializeDefaultData reads each SystemData_* asset by name from the default data bundle and
 * hands its rows to the matching manager. The localize, shop and content-specific managers are not
 * loaded by this class. Initialize is the guarded entry point that loads only when the item table
 * is still empty.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 시스템 데이터(기획 테이블) 관리자
	/// 에셋번들에서 읽은 SystemData_* 에셋을 테이블별 관리자에 넣어둔다.
	/// </summary>
	public class SystemDataMgr
	{
		// 인스턴스
		private static SystemDataMgr m_Instance = null;
		/// <summary>
		/// Created lazily on the first read, and the same object is returned on every later read.
		/// </summary>
		public static SystemDataMgr Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new SystemDataMgr();
				return m_Instance;
			}
		}

		// 기본 데이터 번들
		private const string DEFAULT_DATA = "defaultdata.telrenix";

		// 기본 데이터 + 로컬라이즈 + 상점 데이터까지 로드되었는지
		public bool IsInitialized = false;

		#region 기본 데이터 (defaultdata)
		/// <summary>
		/// Filled by InitializeDefaultData from the default data bundle.
		/// </summary>
		public ItemDataMgr ItemMgr = new ItemDataMgr();
		public PlayerDataMgr PlayerMgr = new PlayerDataMgr();
		public PlayerSkillDataMgr PlayerSkillMgr = new PlayerSkillDataMgr();
		/// <summary>
		/// Player and monster actions share the ActionDataMgr type but are separate instances, each
		/// filled from its own asset.
		/// </summary>
		public ActionDataMgr PlayerActionMgr = new ActionDataMgr();
		public AffectDataMgr PlayerAffectMgr = new AffectDataMgr();
		public MonsterDataMgr MonsterMgr = new MonsterDataMgr();
		public ActionDataMgr MonsterActionMgr = new ActionDataMgr();
		public AffectDataMgr MonsterAffectMgr = new AffectDataMgr();
		public NPCDataMgr NPCMgr = new NPCDataMgr();
		public ComboAttackDataMgr ComboAttackMgr = new ComboAttackDataMgr();
		public QuestDataMgr QuestMgr = new QuestDataMgr();
		public EventFlowDataMgr EventFlowMgr = new EventFlowDataMgr();
		public AchievementDataMgr AchievementMgr = new AchievementDataMgr();
		public PopupDataMgr PopupMgr = new PopupDataMgr();
		public GuildLevelDataMgr GuildLevelMgr = new GuildLevelDataMgr();
		public GuildMemberLimitDataMgr GuildMemberLimitMgr = new GuildMemberLimitDataMgr();
		public GuildRankDataMgr GuildRankMgr = new GuildRankDataMgr();
		public GuildRaidDataMgr GuildRaidMgr = new GuildRaidDataMgr();
		public GuildRaidRewardDataMgr GuildRaidRewardMgr = new GuildRaidRewardDataMgr();
		public ExpeditionDataMgr ExpeditionMgr = new ExpeditionDataMgr();
		public WorldBossDataMgr WorldBossMgr = new WorldBossDataMgr();
		#endregion

		#region 로컬라이즈, 상점 (각 번들)
		/// <summary>
		/// Not loaded by InitializeDefaultData.
		/// </summary>
		public LocalizeDataMgr LocalizeMgr = new LocalizeDataMgr();
		public PremiumDataMgr PremiumMgr = new PremiumDataMgr();
		public PackageDataMgr PackageMgr = new PackageDataMgr();
		#endregion

		#region 컨텐츠별 데이터 (컨텐츠에 들어갈 때 번들에서 로드, 나올 때 Clear)
		/// <summary>
		/// Not loaded by InitializeDefaultData; each of these starts empty until it is filled
		/// elsewhere.
		/// </summary>
		public AttendanceDataMgr AttendanceMgr = new AttendanceDataMgr();
		public InvenSlotDataMgr InvenSlotMgr = new InvenSlotDataMgr();
		public PresetSlotDataMgr PresetSlotMgr = new PresetSlotDataMgr();
		public RecipeDataMgr RecipeMgr = new RecipeDataMgr();
		public UpgradeBonusPassiveDataMgr UpgradeBonusPassiveMgr = new UpgradeBonusPassiveDataMgr();
		public TranscendenceDataMgr TranscendenceMgr = new TranscendenceDataMgr();
		public ArenaDataMgr ArenaMgr = new ArenaDataMgr();
		public BloodMemoryDataMgr BmMgr = new BloodMemoryDataMgr();
		public CollectionDataMgr CollectionMgr = new CollectionDataMgr();
		public CrackDataMgr CrackMgr = new CrackDataMgr();
		public CorruptHuntDataMgr CorruptHuntMgr = new CorruptHuntDataMgr();
		public DespairDataMgr DespairMgr = new DespairDataMgr();
		public DespairRankDataMgr DespairRankMgr = new DespairRankDataMgr();
		public DungeonDataMgr DungeonMgr = new DungeonDataMgr();
		#endregion

		/// <summary>
		/// 툴(프리뷰 씬)에서 쓰는 초기화: 시스템 데이터 프리팹이 있고
		/// 기본 데이터 번들이 로드되어 있으면 기본 데이터를 읽는다.
		/// </summary>
		public bool Initialize(GameObject system_data_prefab)
		{
			// A null prefab returns false before any loading is attempted.
			if (system_data_prefab == null)
				return false;

			// An empty item table is the signal that defaults were not loaded yet, so repeat calls
			// do not reload.
			if (ItemMgr.dataList.Count == 0)
				InitializeDefaultData();

			// Success is judged only by the item table having rows, even though other tables may
			// have failed to load.
			return ItemMgr.dataList.Count > 0;
		}

		/// <summary>
		/// 로드된 기본 데이터 번들(defaultdata)의 테이블로 초기화
		/// </summary>
		public void InitializeDefaultData()
		{
			// Each table follows the same pattern: when the asset is missing, its manager is left
			// untouched and loading continues with the next one.
			var item = Load<SystemData_Item>("SystemData_Item");
			if (item != null) ItemMgr.Initialize(item.data);

			var player = Load<SystemData_Player>("SystemData_Player");
			if (player != null) PlayerMgr.Initialize(player.data);

			var skill = Load<SystemData_Skill>("SystemData_PlayerSkill");
			var buff = Load<SystemData_Skill>("SystemData_Buff");
			// Unlike the other tables, this call always runs, receiving null for a skill or buff
			// asset that is missing, even when both are.
			PlayerSkillMgr.Initialize(skill != null ? skill.data : null, buff != null ? buff.data : null);

			var player_action = Load<SystemData_Action>("SystemData_PlayerAction");
			if (player_action != null) PlayerActionMgr.Initialize(player_action.data);

			var player_affect = Load<SystemData_Affect>("SystemData_PlayerAffect");
			if (player_affect != null) PlayerAffectMgr.Initialize(player_affect.data);

			var monster = Load<SystemData_Monster>("SystemData_Monster");
			if (monster != null) MonsterMgr.Initialize(monster.data);

			var monster_action = Load<SystemData_Action>("SystemData_MonsterAction");
			if (monster_action != null) MonsterActionMgr.Initialize(monster_action.data);

			var monster_affect = Load<SystemData_Affect>("SystemData_MonsterAffect");
			if (monster_affect != null) MonsterAffectMgr.Initialize(monster_affect.data);

			var npc = Load<SystemData_NPC>("SystemData_NPC");
			if (npc != null) NPCMgr.Initialize(npc.data);

			var combo = Load<SystemData_ComboAttack>("SystemData_ComboAttack");
			if (combo != null) ComboAttackMgr.Initialize(combo.data);

			var quest = Load<SystemData_Quest>("SystemData_Quest");
			if (quest != null) QuestMgr.Initialize(quest.data);

			var flow = Load<SystemData_EventFlow>("SystemData_EventFlow");
			if (flow != null) EventFlowMgr.Initialize(flow.data);

			var achievement = Load<SystemData_Achievement>("SystemData_Achievement");
			if (achievement != null) AchievementMgr.Initialize(achievement.data);

			var popup = Load<SystemData_Popup>("SystemData_Popup");
			if (popup != null) PopupMgr.Initialize(popup.data);

			var guild_level = Load<SystemData_GuildLevel>("SystemData_GuildLevel");
			if (guild_level != null) GuildLevelMgr.Initialize(guild_level.data);

			var guild_member = Load<SystemData_GuildMemberLimit>("SystemData_GuildMemberLimit");
			if (guild_member != null) GuildMemberLimitMgr.Initialize(guild_member.data);

			var guild_rank = Load<SystemData_GuildRank>("SystemData_GuildRank");
			if (guild_rank != null) GuildRankMgr.Initialize(guild_rank.data);

			var guild_raid = Load<SystemData_GuildRaid>("SystemData_GuildRaid");
			if (guild_raid != null) GuildRaidMgr.Initialize(guild_raid.data);

			var guild_raid_reward = Load<SystemData_GuildRaidReward>("SystemData_GuildRaidReward");
			if (guild_raid_reward != null) GuildRaidRewardMgr.Initialize(guild_raid_reward.data);

			var expedition = Load<SystemData_Expedition>("SystemData_Expedition");
			// Expedition and world boss use InitializeDefault rather than Initialize.
			if (expedition != null) ExpeditionMgr.InitializeDefault(expedition.data);

			var worldboss = Load<SystemData_WorldBoss>("SystemData_WorldBoss");
			if (worldboss != null) WorldBossMgr.InitializeDefault(worldboss.data);
		}

		private T Load<T>(string asset_name) where T : SystemData_Base
		{
			// The as cast yields null when the returned object is not a T, which the callers treat
			// the same as a missing asset.
			return ResourcesMgr.GetAssetBundle(DEFAULT_DATA, asset_name) as T;
		}
	}
}
