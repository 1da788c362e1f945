/*
 * Drives a collection-book screen. It loads the collection and crack tables and gets the player's
 * collection progress from the server, or builds sample progress when no CampMgr exists. It then
 * shows a main summary, per-category collection lists, item details with acquisition routes, and a
 * buff table. Start fills the per-state init and update handler lists and waits for the collection
 * response, and all of this must finish before SetState is first called. SetState runs the init
 * handler of a newly entered state once, and Update runs that state's update handler every frame.
 * The public Open, Back, Step and Click methods move between states and build or tear down list
 * items, route panels and the equipment preview.
 */
using BMNet;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ire
{
    //=====================================
    // CollectBooksMgr
    // 
    // c:2013-07-28
    public class CollectBooksMgr : Singleton<CollectBooksMgr>
    {
        /// <summary>
        /// Screen views. The values between None and MAX map, in declaration order, to the handlers
        /// added to listViewInit and listViewUpdate at index value minus one, so ViewMain (1) uses
        /// index 0.
        /// </summary>
        public enum StateCollectBooksView
        {
            None = 0,
            ViewMain,
            ViewCollectList,
            ViewItemInfo,
            ViewBuffDesciption,
            MAX
        }

        /// <summary>
        /// Tutorial steps. A value is used directly as the index into listTutorialRoute, whose slot
        /// 0 holds the empty TutorialRouteNone, so CollectTutorial_1 (1) runs TutorialRoute_1.
        /// </summary>
        public enum StateTutorialCollect
        {
            None = 0,
            CollectTutorial_1,
            CollectTutorial_2,
            CollectTutorial_3,
            MAX
        }
        delegate void StateView();
        delegate void StateTutorialRoute();

        /// <summary>
        /// Collection points per buff level. With 137 points the level is 137 / 50 = 2, and the
        /// next threshold is 50 * 3 = 150.
        /// </summary>
        private const int nBuffAmountCount = 50;

        /// <summary>
        /// Prefabs instantiated at run time: resCollectList is handed to controlCollectLists for
        /// list rows, and resCollectRoute is cloned once per acquisition-route panel in
        /// CreateCollectRoutes.
        /// </summary>
        [Header("- Link Resources")]
        public GameObject resCollectList; // save prefabs.
        public GameObject resCollectRoute; // save prefabs.
        public GameObject resAbility; // save prefabs.
        public GameObject resSkillPoint; // save prefabs.
        public GameObject resShardSkillPoint; // save prefabs.

        [Header("- Scroll Lists")]
        public dfScrollPanel scrollCollectLists; // scroll
        /// <summary>
        /// Receives the sorted collection list, and the row prefab, in CreateCollectLists.
        /// </summary>
        public controlCollectListScroll controlCollectLists;
        /// <summary>
        /// Parent transform of every route panel created by CreateCollectRoutes.
        /// </summary>
        public dfScrollPanel scrollRouteItems; // scroll
        public dfScrollPanel scrollItemAbility;
        public dfScrollPanel scrollSkillPoints;

        /// <summary>
        /// Each state's init handler sets the visibility of all five view panels itself, so no
        /// state depends on what the previous one left shown.
        /// </summary>
        [Header("- Panel Views")]
        public dfPanel panel; // panel. the parents panel.
        public dfPanel panelMain;
        public dfPanel panelCollect;
        public dfPanel panelCollectList;
        public dfPanel panelItemInfo;
        public dfPanel panelBuffDescription;

        [Header("-Main View Controls")]
        public dfLabel labelMainWeaponCount;
        public dfLabel labelMainArmorCount;
        public dfLabel labelMainAccessoryCount;
        public dfLabel labelMainAmountCount;
        public dfLabel labelMainBuffLevel;
        public dfProgressBar progressAmount;
        /// <summary>
        /// Shown by ProcessingAlarm when some collection in that category can be completed; only
        /// InitStateViewMain hides them again.
        /// </summary>
        public dfSprite spriteMainAlarmWeapon;
        public dfSprite spriteMainAlarmArmor;
        public dfSprite spriteMainAlarmAccessory;
        
        [Header("-Collect List View Controls")]
        public dfLabel labelCollectTitle;
        /// <summary>
        /// Shows the item indexes in listPreviewEquipped; InitPreviewSetting wires it to the
        /// CampMgr preview objects.
        /// </summary>
        public ItemPreview controlPreview;

        [Header("-Item Info View Controls")]
        public ItemInformation itemInfo;
        
        [Header("-Buff Description View Controls")]
        public dfPanel[] arBuffLists;

        [HideInInspector]
        public bool bTest = false;

        /// <summary>
        /// Current view; None until Start's final SetState, and while None, Update does nothing.
        /// </summary>
        private StateCollectBooksView stateView = StateCollectBooksView.None;
        /// <summary>
        /// Indexed by (int)stateView - 1; filled in Start in the same order as
        /// StateCollectBooksView.
        /// </summary>
        private List<StateView> listViewUpdate = new List<StateView>();
        private List<StateView> listViewInit = new List<StateView>();
        /// <summary>
        /// Route panels created for the current item, kept so DestroyCollectRoutes can remove them.
        /// </summary>
        private List<comCollectRoute> listRoute = new List<comCollectRoute>();

        [HideInInspector]
        public Action actEscape;

        /// <summary>
        /// Every collection row of the category; its Count is the denominator shown on the main
        /// view.
        /// </summary>
        private List<SDataCollection> listDataWeapon;
        [HideInInspector]
        public Dictionary<int, SDataCollection[]> dicDataWeapon;
        [HideInInspector]
        public Dictionary<int, SDataCollection> dicCollectWeapon;

        private List<SDataCollection> listDataArmor;
        [HideInInspector]
        public Dictionary<int, SDataCollection[]> dicDataArmor;
        [HideInInspector]
        public Dictionary<int, SDataCollection> dicCollectArmor;

        private List<SDataCollection> listDataAccessory;
        [HideInInspector]
        public Dictionary<int, SDataCollection[]> dicDataAccessory;
        [HideInInspector]
        public Dictionary<int, SDataCollection> dicCollectAccessory;
        
        /// <summary>
        /// Server collection progress, read by the sort and alarm code through the singleton
        /// instance.
        /// </summary>
        public Res_CollectionList responeCollection
        {
            get { return resCollectionData; }
        }
        private Res_CollectionList resCollectionData;
        /// <summary>
        /// Set once the progress data exists, either by the test branch of Start or by
        /// OnCollectionList; Start polls it before building any view.
        /// </summary>
        private bool bCallCollectionList = false;

        /// <summary>
        /// Item shown in the item-info view; the grade step methods replace it.
        /// </summary>
        private SDataItem curSelectedItem = null;
        /// <summary>
        /// Sorted items of curSelectedItem's group, built lazily by InitItemInfoGrouping and
        /// dropped by BackCollectList.
        /// </summary>
        private List<SDataItem> listCurSelectedGroupItems = null;

        /// <summary>
        /// Holds references to the non-empty per-type lists below, in display order; rebuilt by
        /// each CreateCollectRoutes call.
        /// </summary>
        List<List<int[]>> listQuestRoutes = new List<List<int[]>>();
        /// <summary>
        /// Each int[] holds quest index, quest level and (int)QuestType.
        /// </summary>
        List<int[]> listQuest = new List<int[]>();
        List<int[]> listDungeon = new List<int[]>();
        List<int[]> listTimeSpaceCrack = new List<int[]>();
        List<int[]> listBloodMemory = new List<int[]>();
        List<int[]> listWorldBoss = new List<int[]>();
        List<int[]> listSalvation = new List<int[]>();

        /// <summary>
        /// Scratch buckets for SortCollectionList, cleared at its end: _listComplete holds rows the
        /// server already reports as reached, _listReward holds rows whose item groups are all
        /// owned, and _dicCount holds the other rows keyed by how many groups are owned.
        /// </summary>
        List<SDataCollection> _listReward = new List<SDataCollection>();
        List<SDataCollection> _listComplete = new List<SDataCollection>();
        Dictionary<int, SDataCollection[]> _dicCount = new Dictionary<int, SDataCollection[]>();
        /// <summary>
        /// Item indexes the preview shows; it starts from the player's equipped items and EquipItem
        /// changes it.
        /// </summary>
        List<int> listPreviewEquipped = new List<int>();

        /// <summary>
        /// Computed in InitStateViewMain and read by ClickBuffIcon.
        /// </summary>
        int nBuffLevel = 0;

        /// <summary>
        /// Colour applied through Util.ColorMarkup to quest, crack and dungeon route text.
        /// </summary>
        UnityEngine.Color32 colorBlue = new UnityEngine.Color32(0, 174, 211, 255);

        StateTutorialCollect stateTutorial = StateTutorialCollect.None;
        /// <summary>
        /// Indexed directly by (int)stateTutorial; filled in Start.
        /// </summary>
        List<StateTutorialRoute> listTutorialRoute = new List<StateTutorialRoute>();

        private IEnumerator Start()
        {
            // Reused as the bundle name for each table load below.
            string data_key = string.Empty;

            // With no CampMgr the screen runs standalone: it builds sample data here instead of
            // requesting it.
            bTest = CampMgr.Instance == null;

            // Initialize
            yield return StartCoroutine(ResourcesMgr.Initialize());

            // if test
            if (bTest == true)
            {
                // Sample progress with one grade-1 row per category, so the views below have
                // something to show.
                resCollectionData = new Res_CollectionList();
                resCollectionData.weapon_data = new List<CollectionData>();
                resCollectionData.armor_data = new List<CollectionData>();
                resCollectionData.accessory_data = new List<CollectionData>();

                CollectionData _weapon = new CollectionData();
                _weapon.collect_grade = 1;
                _weapon.collect_index = 710000;
                _weapon.collect_type = 0;
                resCollectionData.weapon_data.Add(_weapon);

                CollectionData _armor = new CollectionData();
                _armor.collect_grade = 1;
                _armor.collect_index = 700000;
                _armor.collect_type = 1;
                resCollectionData.armor_data.Add(_armor);

                CollectionData _accessory = new CollectionData();
                _accessory.collect_grade = 1;
                _accessory.collect_index = 720010;
                _accessory.collect_type = 2;
                resCollectionData.accessory_data.Add(_accessory);

                // default data에서 정의되는 라벨을 load한다.
                yield return ResourcesMgr.LoadAssetBundle("defaultdata.telrenix");

                // Each bundle is loaded, its table is copied into the matching SystemDataMgr
                // manager, and the bundle is unloaded straight after.
                SystemDataMgr.Instance.InitializeDefaultData();

                // unload
                ResourcesMgr.UnloadAssetBundle("defaultdata.telrenix");

                // 로컬 데이터를 받아야 쓸수 있다.
                string local = string.Empty;
                GameLanguage language = GameLanguage.KR;
                // The language read here is not used; localization is always loaded for the fixed
                // KR value.
                SaveDataMgr.LoadApplicationData("?tag=LANGUAGE", out local);
                string local_key = Util.AppendString("localize.", language.ToString().ToLower());
                yield return ResourcesMgr.LoadAssetBundle(local_key);

                SystemData_Localize data = ResourcesMgr.GetAssetBundle(local_key, Util.AppendString("SystemData_Localize_", language.ToString())) as SystemData_Localize;
                SystemDataMgr.Instance.LocalizeMgr.Initialize(data.data);
                ResourcesMgr.UnloadAssetBundle(local_key);

                // 프리미엄 샵 데이터.
                data_key = "premiumshop.telrenix";
                yield return ResourcesMgr.LoadAssetBundle(data_key);

                SystemData_PremiumShop premium_shop = ResourcesMgr.GetAssetBundle(data_key, "SystemData_PremiumShop") as SystemData_PremiumShop;
                SystemDataMgr.Instance.PremiumMgr.Initialize(premium_shop.data);

                // 해당 됐으면 unload
                ResourcesMgr.UnloadAssetBundle(data_key);

                // 패키지 데이터
                data_key = "package.telrenix";
                yield return ResourcesMgr.LoadAssetBundle(data_key);

                SystemData_Package package = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Package") as SystemData_Package;
                SystemDataMgr.Instance.PackageMgr.Initialize(package.data);

                // 해당 됐으면 unload
                ResourcesMgr.UnloadAssetBundle(data_key);

                // No server request is made in this branch, so the wait loop further down must be
                // released here.
                bCallCollectionList = true;
            }
            else
            {
                // request CollectionList
                WebController.Instance.RequestCollectionList(OnCollectionList);

                // Re-enabled in OnDestroy.
                CampMgr.Instance.uiCamera.enabled = false;
            }
            
            // 소드 파라다이스에 있는 균열정보만 담는다.
            data_key = "crack.telrenix";
            // Crack and collection tables are loaded in both modes; GetCrackType and the
            // InitCollect methods depend on them.
            yield return ResourcesMgr.LoadAssetBundle(data_key);

            SystemData_Crack crack = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Crack") as SystemData_Crack;
            SystemDataMgr.Instance.CrackMgr.Initialize(crack.data);

            // 해당 됐으면 unload
            ResourcesMgr.UnloadAssetBundle(data_key);

            // 컬렉션 정보만 담는다.
            string bundle_name = "collectionbooks.telrenix";
            yield return ResourcesMgr.LoadAssetBundle(bundle_name);

            SystemData_Collection collection = ResourcesMgr.GetAssetBundle(bundle_name, "SystemData_Collection") as SystemData_Collection;
            SystemDataMgr.Instance.CollectionMgr.Initialize(collection.data);

            // 해당 됐으면 unload
            ResourcesMgr.UnloadAssetBundle(bundle_name);

            // Wait Load Collection Data
            int waitCallCount = 0;

            // Polls every 0.2 seconds until progress data exists, because the InitCollect methods
            // read resCollectionData's lists.
            while (bCallCollectionList == false)
            {
                waitCallCount++;

                yield return new WaitForSeconds(0.2f);
            }

            // 초기화를 순서대로 파싱한다.
            listViewInit.Add(InitStateViewMain);
            // The order of both handler lists must match StateCollectBooksView, since SetState and
            // Update index them by enum value minus one.
            listViewInit.Add(InitStateViewCollectList);
            listViewInit.Add(InitStateViewItemInfo);
            listViewInit.Add(InitStateBuffDescription);

            // 업데이트도 순서태로 파싱한다.
            listViewUpdate.Add(UpdateStateViewMain);
            listViewUpdate.Add(UpdateStateViewCollectList);
            listViewUpdate.Add(UpdateStateViewItemInfo);
            listViewUpdate.Add(UpdateStateBuffDescription);

            // 튜터리얼 함수 초기화
            listTutorialRoute.Add(TutorialRouteNone);
            // Slot 0 is a placeholder so that each tutorial enum value indexes its own route.
            listTutorialRoute.Add(TutorialRoute_1);
            listTutorialRoute.Add(TutorialRoute_2);
            listTutorialRoute.Add(TutorialRoute_3);

            // These must run after the wait loop and before SetState, because InitStateViewMain
            // reads the lists and dictionaries they build.
            InitCollectWeapon();
            InitCollectArmor();
            InitCollectAccessory();

            // The first SetState call; it runs InitStateViewMain, because stateView is still None
            // here.
            SetState(StateCollectBooksView.ViewMain);
        }

        public void InitPreviewSetting()
        {
            // In standalone mode there are no CampMgr preview objects to wire.
            if (bTest == true)
            {
                return;
            }

            controlPreview.spawner = CampMgr.Instance.previewSpawner;
            controlPreview.previewCamera = CampMgr.Instance.previewCam;
            controlPreview.previewBack = CampMgr.Instance.previewBack;

            // 처음에는 캐릭터의 정보를 받아서 그대로 갖고있는다.
            listPreviewEquipped.Clear();

            List<SDataItem> listData = Player.Instance.InvenMgr.GetEquippedItemsData();
            for (int i = 0; i < listData.Count; i++)
            {
                listPreviewEquipped.Add(listData[i].Index);
            }

            // UnView before View, so the preview shows only the freshly collected equipment.
            controlPreview.UnView();
            controlPreview.View(listPreviewEquipped.ToArray());
        }

        private void ClearPreview()
        {
            // Drops preview state when leaving the collection list view for the main view.
            if (bTest == true)
                return;

            controlPreview.UnView();
            listPreviewEquipped.Clear();
        }

        // list : 보유리스트
        // dictionary : 이미 보유중인 것 + 그 이상 가능한 보유를 분리해서 어떤 형태의 그리드가 있는지 확인
        // data : 서버에서 가져온 보유중인 수량
        private void ResetCollectDictionary(List<CollectionData> respone, Dictionary<int, SDataCollection> dicCollection, Dictionary<int, SDataCollection[]> dicData)
        {
            // Advances each collection's shown row to the server grade. For a row whose key is in
            // dicCollection, the grade selects the element of that collection's grade array. With
            // an array of 3 rows, grade 1 picks element 1, grade 3 equals the length and picks the
            // last element 2, and grade 4 or a negative grade leaves the entry unchanged. Server
            // rows whose index is not a known key are skipped.
            for (int i = 0; i < respone.Count; i++)
            {
                CollectionData info = respone[i];

                SDataCollection current;
                if (dicCollection.TryGetValue(info.collect_index, out current) == true)
                {
                    SDataCollection[] listResult;
                    if (dicData.TryGetValue(current.Index, out listResult) == true)
                    {
                        // Grades inside the array select that row directly.
                        if (info.collect_grade < listResult.Length && info.collect_grade >= 0)
                        {
                            dicCollection[current.Index] = listResult[info.collect_grade];
                        }
                        else if( info.collect_grade == listResult.Length )
                        {
                            // 풀 레벨
                            dicCollection[current.Index] = listResult[info.collect_grade - 1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the weapon row list and grade arrays from the table, seeds dicCollectWeapon with
        /// element 0 of each array, then applies the server grades.
        /// </summary>
        private void InitCollectWeapon()
        {
            listDataWeapon = SystemDataMgr.Instance.CollectionMgr.FindByCategory(BMNet.ItemCategory.Weapon);
            dicDataWeapon = SystemDataMgr.Instance.CollectionMgr.FindByCategoryDictionary(BMNet.ItemCategory.Weapon);
            dicCollectWeapon = new Dictionary<int, SDataCollection>();
            // Each array's first element is taken as the starting row, so every array is expected
            // to hold at least one row.
            var it = dicDataWeapon.Values.GetEnumerator();
            while (it.MoveNext())
            {
                dicCollectWeapon.Add(it.Current[0].Index, it.Current[0]);
            }

            ResetCollectDictionary(resCollectionData.weapon_data, dicCollectWeapon, dicDataWeapon);
        }

        /// <summary>
        /// Same steps as InitCollectWeapon, for armor.
        /// </summary>
        private void InitCollectArmor()
        {
            listDataArmor = SystemDataMgr.Instance.CollectionMgr.FindByCategory(BMNet.ItemCategory.Armor);
            dicDataArmor = SystemDataMgr.Instance.CollectionMgr.FindByCategoryDictionary(BMNet.ItemCategory.Armor);
            dicCollectArmor = new Dictionary<int, SDataCollection>();
            var it = dicDataArmor.Values.GetEnumerator();
            while (it.MoveNext())
            {
                dicCollectArmor.Add(it.Current[0].Index, it.Current[0]);
            }

            ResetCollectDictionary(resCollectionData.armor_data, dicCollectArmor, dicDataArmor);
        }

        /// <summary>
        /// Same steps as InitCollectWeapon, for accessories.
        /// </summary>
        private void InitCollectAccessory()
        {
            listDataAccessory = SystemDataMgr.Instance.CollectionMgr.FindByCategory(BMNet.ItemCategory.Accessory);
            dicDataAccessory = SystemDataMgr.Instance.CollectionMgr.FindByCategoryDictionary(BMNet.ItemCategory.Accessory);
            dicCollectAccessory = new Dictionary<int, SDataCollection>();
            var it = dicDataAccessory.Values.GetEnumerator();
            while (it.MoveNext())
            {
                dicCollectAccessory.Add(it.Current[0].Index, it.Current[0]);
            }

            ResetCollectDictionary(resCollectionData.accessory_data, dicCollectAccessory, dicDataAccessory);
        }

        //=====================================
        // OnDestroy
        private void OnDestroy()
        {
            // Drops the crack and collection tables loaded in Start.
            SystemDataMgr.Instance.CrackMgr.Clear();
            SystemDataMgr.Instance.CollectionMgr.Clear();

            // Undoes the camera disabling in Start; CampMgr may already be gone during teardown,
            // hence the null checks.
            if( bTest == false && CampMgr.Instance != null && CampMgr.Instance.uiCamera != null )
                CampMgr.Instance.uiCamera.enabled = true;
        }

        //=====================================
        // Update
        // c:2013-07-28
        private void Update()
        {
            // None is skipped because it would map to index -1.
            if (stateView != StateCollectBooksView.None)
            {
                listViewUpdate[(int)stateView - 1].Invoke();
            }
        }

        private int GetAmountCount( List<CollectionData> list )
        {
            // Sums the server grades, so a collection at grade 3 counts three points; an empty
            // list gives 0.
            int count = 0;

            for( int i = 0; i < list.Count; i++ )
            {
                count += list[i].collect_grade;
            }

            return count;
        }

        //=====================================
        // InitState-Main
        //
        private void InitStateViewMain()
        {
            // Shows only the main panel.
            panelMain.IsVisible = true;
            panelCollect.IsVisible = false;
            panelCollectList.IsVisible = false;
            panelItemInfo.IsVisible = false;
            panelBuffDescription.IsVisible = false;

            // ProcessingAlarm only ever turns an alarm on, so all alarms are hidden first and then
            // re-evaluated on each return to the main view.
            spriteMainAlarmWeapon.IsVisible = false;
            spriteMainAlarmArmor.IsVisible = false;
            spriteMainAlarmAccessory.IsVisible = false;

            AllProcessingAlarm();

            if (bTest == false)
            {
                // 튜터리얼에 있는 경우 튜터리얼 정보
                if (CampMgr.Instance.IsTutorial == true)
                {
                    // During the tutorial, each entry to the main or collection list view advances
                    // one tutorial step.
                    NextStateTutorial();
                }

                // On the main view, escape and close shut the whole collection book, and the close
                // button is shown only here.
                actEscape = CampMgr.Instance.CloseCollectBooks;
                CampMgr.Instance.Escape = actEscape;
                CampMgr.Instance.SetCloseAction(actEscape);
                CampMgr.Instance.close.IsVisible = true;
            }

            // The label shows summed grades over the number of table rows, for example "4 / 30".
            int count_weapon = GetAmountCount(resCollectionData.weapon_data);
            labelMainWeaponCount.Text = Util.sb.AppendFormat("{0} / {1}", count_weapon, listDataWeapon.Count).ToString();
            // Util.sb is a shared StringBuilder and must be emptied after each use, or the next
            // AppendFormat would append to the old text.
            Util.sb.Remove(0, Util.sb.Length);
            
            int count_armor = GetAmountCount(resCollectionData.armor_data);
            labelMainArmorCount.Text = Util.sb.AppendFormat("{0} / {1}", count_armor, listDataArmor.Count).ToString();
            Util.sb.Remove(0, Util.sb.Length);
            
            int count_accessory = GetAmountCount(resCollectionData.accessory_data);
            labelMainAccessoryCount.Text = Util.sb.AppendFormat("{0} / {1}", count_accessory, listDataAccessory.Count).ToString();
            Util.sb.Remove(0, Util.sb.Length);

            // Example: 30 + 60 + 47 = 137 points gives nBuffLevel 2 and nMaxCount 150, and the
            // buff label shows threshold 150 with level 3.
            int nTotalCount = count_weapon + count_armor + count_accessory;
            nBuffLevel = nTotalCount / nBuffAmountCount;
            int nMaxCount = nBuffAmountCount * (nBuffLevel + 1);
            labelMainAmountCount.Text = Util.sb.AppendFormat("{0} / {1}", nTotalCount, nMaxCount).ToString();
            Util.sb.Remove(0, Util.sb.Length);
            
            labelMainBuffLevel.Text = Util.sb.AppendFormat(Util.LocalizedContentsString("COLLECTIONBOOKBUFF"), nMaxCount, nBuffLevel + 1).ToString();
            Util.sb.Remove(0, Util.sb.Length);
            
            // The bar covers only the current level band, 100 to 150 in the example above, so it
            // fills again from empty at each level.
            progressAmount.MinValue = nBuffAmountCount * nBuffLevel;
            progressAmount.MaxValue = nMaxCount;
            progressAmount.Value = nTotalCount;
        }

        //=====================================
        // UpdateState-Main
        //
        private void UpdateStateViewMain()
        {

        }

        //=====================================
        // InitState-CollectList
        //
        private void InitStateViewCollectList()
        {
            // The collect panel frames both the list and the item-info views; here its list part
            // is shown.
            panelMain.IsVisible = false;
            panelCollect.IsVisible = true;
            panelCollectList.IsVisible = true;
            panelItemInfo.IsVisible = false;
            panelBuffDescription.IsVisible = false;

            if (bTest == false)
            {
                // 튜터리얼에 있는 경우 튜터리얼 정보
                if (CampMgr.Instance.IsTutorial == true)
                {
                    NextStateTutorial();
                }

                // Escape and close return to the main view, and the close button is hidden while
                // inside a list.
                actEscape = OpenMain;
                CampMgr.Instance.Escape = actEscape;
                CampMgr.Instance.SetCloseAction(actEscape);
                CampMgr.Instance.close.IsVisible = false;

                // Rebuilt on every entry, including returning from item info through
                // BackCollectList.
                InitPreviewSetting();
            }
        }

        //=====================================
        // UpdateState-CollectList
        //
        private void UpdateStateViewCollectList()
        {
        }

        //=====================================
        // InitState-ItemInfo
        //
        private void InitStateViewItemInfo()
        {
            // Item info shares panelCollect with the list view but hides the list.
            panelMain.IsVisible = false;
            panelCollect.IsVisible = true;
            panelCollectList.IsVisible = false;
            panelItemInfo.IsVisible = true;
            panelBuffDescription.IsVisible = false;

            if (bTest == false)
            {
                // Escape goes back to the list and clears the item-info state.
                actEscape = BackCollectList;
                CampMgr.Instance.Escape = actEscape;
                CampMgr.Instance.SetCloseAction(actEscape);
                CampMgr.Instance.close.IsVisible = false;
            }
        }

        //=====================================
        // UpdateState-ItemInfo
        //
        private void UpdateStateViewItemInfo()
        {
        }

        //=====================================
        // InitState-BuffList
        //
        private void InitStateBuffDescription()
        {
            // The buff table is shown alone.
            panelMain.IsVisible = false;
            panelCollect.IsVisible = false;
            panelCollectList.IsVisible = false;
            panelItemInfo.IsVisible = false;
            panelBuffDescription.IsVisible = true;

            if (bTest == false)
            {
                // Escape returns to the main view; OpenMain skips list teardown when coming from
                // this view.
                actEscape = OpenMain;
                CampMgr.Instance.Escape = actEscape;
                CampMgr.Instance.SetCloseAction(actEscape);
                CampMgr.Instance.close.IsVisible = false;
            }
        }

        //=====================================
        // UpdateState-BuffList
        //
        private void UpdateStateBuffDescription()
        {
        }

        // Alarm
        public void AllProcessingAlarm()
        {
            // Each category's current rows are checked separately, and each has its own alarm
            // sprite.
            ProcessingAlarm(GlobalParser.ToList<int, SDataCollection>(dicCollectWeapon), spriteMainAlarmWeapon);
            ProcessingAlarm(GlobalParser.ToList<int, SDataCollection>(dicCollectArmor), spriteMainAlarmArmor);
            ProcessingAlarm(GlobalParser.ToList<int, SDataCollection>(dicCollectAccessory), spriteMainAlarmAccessory);
        }

        private void ProcessingAlarm( List<SDataCollection> listData, dfSprite sprAlarm )
        {
            // For each row, a row already reached on the server is removed and not checked.
            // Otherwise it counts the item groups where the player owns an item of at least the
            // group's InfoGrade item grade. When every group counts, the alarm is shown and the
            // scan stops at that first completable row.
            for (int i = 0; i < listData.Count; i++)
            {
                bool isReward = false;

                SDataCollection indexData = listData[i];
                // Read through the singleton instance; when it is null, no row is treated as
                // already rewarded.
                Res_CollectionList info = CollectBooksMgr.Instance.responeCollection;
                if ( info != null )
                {
                    switch (indexData.Category)
                    {
                        case BMNet.ItemCategory.Weapon:
                            for (int j = 0; j < info.weapon_data.Count; j++)
                            {
                                if (info.weapon_data[j].collect_index == indexData.Index &&
                                    info.weapon_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                        case BMNet.ItemCategory.Armor:
                            for (int j = 0; j < info.armor_data.Count; j++)
                            {
                                if (info.armor_data[j].collect_index == indexData.Index &&
                                    info.armor_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                        case BMNet.ItemCategory.Accessory:
                            for (int j = 0; j < info.accessory_data.Count; j++)
                            {
                                if (info.accessory_data[j].collect_index == indexData.Index &&
                                    info.accessory_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                    }
                }

                // i is stepped back so that the row shifted into slot i after RemoveAt is not
                // skipped.
                if (isReward == true)
                {
                    listData.RemoveAt(i);
                    i--;
                    continue;
                }

                // A group counts at most once, because of the break after the first matching owned
                // item.
                int nCompleteCount = 0;
                for (int j = 0; j < indexData.CollectItemGroup.Length; j++)
                {
                    List<SDataItem> listGroup = SystemDataMgr.Instance.ItemMgr.FindByGroup(indexData.CollectItemGroup[j]);
                    if (listGroup.Count != 0)
                    {
                        SDataItem findItem = null;
                        for (int k = 0; k < listGroup.Count; k++)
                        {
                            // The group member whose Grade equals InfoGrade sets the required
                            // grade; if none matches, the group does not count.
                            if (listGroup[k].Grade == indexData.InfoGrade)
                            {
                                findItem = listGroup[k];
                                break;
                            }
                        }

                        if (findItem != null)
                        {
                            if (CollectBooksMgr.Instance.bTest == false)
                            {
                                // Skipped in standalone mode, so the count stays 0 there, and only
                                // a row with an empty CollectItemGroup can trigger the alarm.
                                List<BMNet.InventoryData> itemList = Player.Instance.InvenMgr.GetOwnItemsByGroup(new string[] { findItem.Group });
                                for (int k = 0; k < itemList.Count; k++)
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(itemList[k].item_index, false);
                                    // Owning any item of that group at an equal or higher grade
                                    // satisfies the group.
                                    if (findItem.Grade <= item.Grade)
                                    {
                                        nCompleteCount++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Example: a row with 3 groups needs nCompleteCount 3; with 2 owned groups it
                // stays unalarmed.
                if (nCompleteCount == indexData.CollectItemGroup.Length)
                {
                    sprAlarm.IsVisible = true;
                    break;
                }
            }
        }

        public void SortCollectionList(List<SDataCollection> listData)
        {
            // Reorders listData in place into three bands. First come rows whose groups are all
            // owned; then partly owned rows by owned-group count from high to low; last come rows
            // the server already reports as reached. Example: A reached, B 2 of 2, C 1 of 3, D 0
            // of 2 gives B, C, D, A. Every row is removed during the first loop, so listData is
            // empty before it is refilled.
            int nCountMax = 0;
            for (int i = 0; i < listData.Count; i++)
            {
                bool isReward = false;

                SDataCollection indexData = listData[i];
                Res_CollectionList info = CollectBooksMgr.Instance.responeCollection;
                if (info != null)
                {
                    switch (indexData.Category)
                    {
                        case BMNet.ItemCategory.Weapon:
                            for (int j = 0; j < info.weapon_data.Count; j++)
                            {
                                if (info.weapon_data[j].collect_index == indexData.Index &&
                                    info.weapon_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                        case BMNet.ItemCategory.Armor:
                            for (int j = 0; j < info.armor_data.Count; j++)
                            {
                                if (info.armor_data[j].collect_index == indexData.Index &&
                                    info.armor_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                        case BMNet.ItemCategory.Accessory:
                            for (int j = 0; j < info.accessory_data.Count; j++)
                            {
                                if (info.accessory_data[j].collect_index == indexData.Index &&
                                    info.accessory_data[j].collect_grade >= indexData.Grade)
                                {
                                    isReward = true;
                                    break;
                                }
                            }
                            break;
                    }

                    // When there is no progress data, no row goes to the completed band.
                    if (isReward == true)
                    {
                        // Completed rows go last in the final order.
                        _listComplete.Add(indexData);

                        listData.RemoveAt(i);
                        i--;

                        continue;
                    }
                }

                // Counted the same way as in ProcessingAlarm, so the list order and the alarm
                // agree.
                int nCompleteCount = 0;
                for (int j = 0; j < indexData.CollectItemGroup.Length; j++)
                {
                    List<SDataItem> listGroup = SystemDataMgr.Instance.ItemMgr.FindByGroup(indexData.CollectItemGroup[j]);
                    if (listGroup.Count != 0)
                    {
                        SDataItem findItem = null;
                        for (int k = 0; k < listGroup.Count; k++)
                        {
                            if (listGroup[k].Grade == indexData.InfoGrade)
                            {
                                findItem = listGroup[k];
                                break;
                            }
                        }

                        if (findItem != null)
                        {
                            if (CollectBooksMgr.Instance.bTest == false)
                            {
                                List<BMNet.InventoryData> itemList = Player.Instance.InvenMgr.GetOwnItemsByGroup(new string[] { findItem.Group });
                                for (int k = 0; k < itemList.Count; k++)
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(itemList[k].item_index, false);
                                    if (findItem.Grade <= item.Grade)
                                    {
                                        nCompleteCount++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Tracks the highest partial count, which is where the descending refill starts.
                if (nCountMax < nCompleteCount)
                {
                    nCountMax = nCompleteCount;
                }

                // Rows whose groups are all owned go first in the final order.
                if (nCompleteCount == indexData.CollectItemGroup.Length)
                {
                    _listReward.Add(indexData);

                    listData.RemoveAt(i);
                    i--;
                }
                else
                {
                    SDataCollection[] arrCollect = null;
                    if (_dicCount.TryGetValue(nCompleteCount, out arrCollect) == true)
                    {
                        // The bucket array is grown by one on each insert, which keeps the
                        // original order within a count.
                        SDataCollection[] arrAdd = new SDataCollection[arrCollect.Length + 1];
                        arrCollect.CopyTo(arrAdd, 0);
                        arrAdd[arrAdd.Length - 1] = indexData;
                        _dicCount[nCompleteCount] = arrAdd;
                    }
                    else
                    {
                        arrCollect = new SDataCollection[1];
                        arrCollect[0] = indexData;
                        _dicCount.Add(nCompleteCount, arrCollect);
                    }

                    // Each remaining row is removed here as well, so that after the loop listData
                    // holds nothing.
                    listData.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < _listReward.Count; i++)
            {
                listData.Add(_listReward[i]);
            }

            // Counts from nCountMax down to 0; counts with no rows have no bucket and are skipped.
            for (int i = nCountMax; i >= 0; i--)
            {
                SDataCollection[] arrCollect = null;

                if (_dicCount.TryGetValue(i, out arrCollect) == true)
                {
                    for (int j = 0; j < arrCollect.Length; j++)
                    {
                        listData.Add(arrCollect[j]);
                    }
                }
            }

            for (int i = 0; i < _listComplete.Count; i++)
            {
                listData.Add(_listComplete[i]);
            }

            // The scratch buckets are shared fields, so they are emptied to leave them ready for
            // the next call.
            _listReward.Clear();
            _listComplete.Clear();
            _dicCount.Clear();
        }
        
        private void CreateCollectLists(List<SDataCollection> listData)
        {
            // Sorting happens before the list control receives the rows, so it gets them in
            // display order.
            SortCollectionList(listData);

            controlCollectLists.Wake();
            controlCollectLists.SetCollectLists(listData);
            controlCollectLists.SetPrefab(resCollectList);
            controlCollectLists.Select();
        }

        private void DestroyCollectLists()
        {
            // Removes the list rows; OpenMain calls it when leaving the list view.
            controlCollectLists.Clear();
        }
        
        //===================================
        // CreateCollectRoutes
        // 
        // param : SDataItem - 드랍테이블
        // c:2013-08-05
        private void CreateCollectRoutes(SDataItem item)
        {
            // Each list is reused between items, and listQuestRoutes holds references to them, so
            // all are emptied first.
            listQuestRoutes.Clear();
            listQuest.Clear();
            listDungeon.Clear();
            listTimeSpaceCrack.Clear();
            listBloodMemory.Clear();
            listWorldBoss.Clear();
            listSalvation.Clear();
            
            for (int i = 0; i < item.DropQuestIndex.Length; i++)
            {
                // Each entry is expected as "questIndex_level"; "1203_2" gives index 1203 and
                // level 2. A missing '_' or a non-numeric part makes the parse throw.
                string[] arrQuest = item.DropQuestIndex[i].Split('_');
                int nQuestIndex = Convert.ToInt32(arrQuest[0]);
                int nQuestLevel = Convert.ToInt32(arrQuest[1]);

                // Entries whose quest index is not in the quest table are dropped.
                SDataQuest[] info = SystemDataMgr.Instance.QuestMgr.GetAllQuest().FindAll(q => q.Index == nQuestIndex).ToArray();
                if( info.Length > 0 )
                {
                    int[] routeData = new int[3];
                    routeData[0] = nQuestIndex;
                    routeData[1] = nQuestLevel;
                    routeData[2] = (int)info[0].QuestType;

                    // Only seven quest types produce a route; the others are ignored.
                    switch (info[0].QuestType)
                    {
                        case QuestType.None: break;
                        case QuestType.Quest: listQuest.Add(routeData); break;
                        case QuestType.EventAttack: break;
                        case QuestType.ElementAttack: break;
                        case QuestType.WingArena: listTimeSpaceCrack.Add(routeData); break;
                        case QuestType.WingUpgrade: listBloodMemory.Add(routeData); break;
                        case QuestType.Survival: listWorldBoss.Add(routeData); break;
                        case QuestType.Shadow: break;
                        case QuestType.PVP: listSalvation.Add(routeData); break;
                        case QuestType.Expedition: break;
                        case QuestType.Arachos: listDungeon.Add(routeData); break;
                        case QuestType.Plunder: break;
                        case QuestType.MAX: break;
                    }
                }
            }
            
            // Fixed panel order: quest, world boss (Survival), crack (WingArena), dungeon
            // (Arachos), PVP, then WingUpgrade. Empty types get no panel.
            if (listQuest.Count > 0)
            {
                listQuestRoutes.Add(listQuest);
            }
            if (listWorldBoss.Count > 0)
            {
                listQuestRoutes.Add(listWorldBoss);
            }
            if (listTimeSpaceCrack.Count > 0)
            {
                listQuestRoutes.Add(listTimeSpaceCrack);
            }
            if (listDungeon.Count > 0)
            {
                listQuestRoutes.Add(listDungeon);
            }
            if (listSalvation.Count > 0)
            {
                listQuestRoutes.Add(listSalvation);
            }
            if (listBloodMemory.Count > 0)
            {
                listQuestRoutes.Add(listBloodMemory);
            }
            
            // A compose panel appears above grade 5 when the grade is 1 modulo 5 or the item is an
            // accessory. Grade 6 weapon: 6 % 5 == 1 gives 1. Grade 7 weapon gives 0.
            int nTempGradeReduce = (item.Grade > 5 && (item.Grade % 5 == 1 || item.Category == BMNet.ItemCategory.Accessory)) ? 1 : 0;
            // An upgrade panel appears for non-accessories whose grade is not 1 modulo 5. A grade
            // 7 weapon gives 1, and grade 1 or grade 6 weapons give 0.
            int nTempGradeAdd = (item.Grade % 5 != 1 && item.Category != BMNet.ItemCategory.Accessory) ? 1 : 0;
            // A shop panel appears only if the item lists shop entries.
            int nTempShop = (item.ShopBuyIndex.Length > 0) ? 1 : 0;
            // One panel per index: quest-type panels first, then compose, upgrade and shop, each
            // present only when its flag is 1. The else-if bounds below pick each panel's kind
            // from the running totals.
            for (int i = 0; i < (listQuestRoutes.Count + nTempGradeReduce + nTempGradeAdd + nTempShop); i++)
            {
                GameObject obj = UnityEngine.GameObject.Instantiate(resCollectRoute) as GameObject;
                if (obj != null)
                {
                    comCollectRoute com = obj.GetComponent<comCollectRoute>();
                    if (com != null)
                    {
                        com.transform.parent = scrollRouteItems.transform;
                        // The ZOrder follows creation order, so the panels stack in the order
                        // above.
                        com.panel.ZOrder = i;
                        
                        if (i < listQuestRoutes.Count)
                        {
                            SwitchQuestRoute(com, listQuestRoutes[i]);
                        }
                        else if (i < (listQuestRoutes.Count + nTempGradeReduce))
                        {
                            com.labelTitle.Text = Util.LocalizedNameString("COMPOSE");
                            com.AddRoute(Util.LocalizedNameString("PREVIOUSGRADECOMPOSE"), comCollectRoute.RouteType.None);
                        }
                        else if (i < (listQuestRoutes.Count + nTempGradeReduce + nTempGradeAdd))
                        {
                            com.labelTitle.Text = Util.LocalizedNameString("UPGRADEGUIDE");
                            com.AddRoute(Util.LocalizedNameString("PREVIOUSLEVELUPGRADE"), comCollectRoute.RouteType.None);
                        }
                        else if (i < (listQuestRoutes.Count + nTempGradeReduce + nTempGradeAdd + nTempShop))
                        {
                            // One shop route per shop index, labelled with that index's localized
                            // name.
                            com.labelTitle.Text = Util.LocalizedNameString("SHOP");
                            for (int j = 0; j < item.ShopBuyIndex.Length; j++)
                            {
                                string nameText = Util.LocalizedNameString(item.ShopBuyIndex[j].ToString());
                                com.AddRoute(nameText, comCollectRoute.RouteType.Shop, item.ShopBuyIndex[j]);
                            }
                        }

                        // Tracked so that DestroyCollectRoutes can remove the panel.
                        listRoute.Add(com);
                    }
                }
            }
        }

        private void DestroyCollectRoutes()
        {
            // DestroyImmediate removes the panels at once rather than at frame end. The grade step
            // methods call CreateCollectRoutes right after this, and only the new panels should
            // then sit under scrollRouteItems.
            for (int i = 0; i < listRoute.Count; i++)
            {
                UnityEngine.GameObject.DestroyImmediate(listRoute[i].gameObject);
            }

            listRoute.Clear();
        }

        // 루트에 대한 정보 갱신 함수 
        private void SwitchQuestRoute(comCollectRoute com, List<int[]> list)
        {
            // The title is set by the first recognised entry. Each list passed in holds one quest
            // type, so it names that type.
            com.labelTitle.Text = string.Empty;

            for (int i = 0; i < list.Count; i++)
            {
                BMNet.QuestType tempType = (BMNet.QuestType)list[i][2];

                switch (tempType)
                {
                    case BMNet.QuestType.None:
                        break;
                    case BMNet.QuestType.Quest:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("QUEST");

                            // Quest text is "[level name] quest name", built from localization
                            // keys made of QUESTLEVEL plus the level number and of the quest
                            // index.
                            string text = Util.sb.AppendFormat("[{0}] {1}", Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", list[i][1])), Util.LocalizedNameString(list[i][0].ToString())).ToString();
                            Util.sb.Remove(0, Util.sb.Length);
                            // The colour markup is used as the format string, with the route text
                            // as its argument, to tint it with colorBlue.
                            text = Util.sb.AppendFormat(Util.ColorMarkup(colorBlue), text).ToString();
                            Util.sb.Remove(0, Util.sb.Length);
                            
                            com.AddRoute(text, comCollectRoute.RouteType.Quest, list[i][0], list[i][1]);
                        }
                        break;
                    case BMNet.QuestType.EventAttack:
                        break;
                    case BMNet.QuestType.ElementAttack:
                        break;
                    case BMNet.QuestType.WingArena:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("CRACK");

                            // Crack text is prefixed with the crack's difficulty label from
                            // GetCrackType.
                            string text = Util.sb.AppendFormat("[{0}] {1}", GetCrackType(list[i][0]), Util.LocalizedNameString(list[i][0].ToString())).ToString();
                            Util.sb.Remove(0, Util.sb.Length);
                            text = Util.sb.AppendFormat(Util.ColorMarkup(colorBlue), text).ToString();
                            Util.sb.Remove(0, Util.sb.Length);

                            com.AddRoute(text, comCollectRoute.RouteType.Crack, list[i][0]);
                        }
                        break;
                    case BMNet.QuestType.WingUpgrade:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("BLOODMEMORY");

                            // Blood-memory, world-boss and PVP routes show just the localized
                            // name, without colour.
                            string text = Util.LocalizedNameString(list[i][0].ToString());

                            com.AddRoute(text, comCollectRoute.RouteType.Bloodmemory, list[i][0]);
                        }
                        break;
                    case BMNet.QuestType.Survival:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("WORLDBOSS");

                            string text = Util.LocalizedNameString(list[i][0].ToString());

                            com.AddRoute(text, comCollectRoute.RouteType.Worldboss, list[i][0]);
                        }
                        break;
                    case BMNet.QuestType.Shadow:
                        break;
                    case BMNet.QuestType.PVP:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("BLOODPACT");

                            string text = Util.LocalizedNameString(list[i][0].ToString());

                            com.AddRoute(text, comCollectRoute.RouteType.Bloodpack, list[i][0]);
                        }
                        break;
                    case BMNet.QuestType.Expedition:
                        break;
                    case BMNet.QuestType.Arachos:
                        {
                            if (string.IsNullOrEmpty(com.labelTitle.Text))
                                com.labelTitle.Text = Util.LocalizedNameString("DUNGEON");

                            string text = Util.LocalizedNameString(list[i][0].ToString());
                            text = Util.sb.AppendFormat(Util.ColorMarkup(colorBlue), text).ToString();
                            Util.sb.Remove(0, Util.sb.Length);

                            com.AddRoute(text, comCollectRoute.RouteType.Dungeon, list[i][0]);
                        }
                        break;
                    case BMNet.QuestType.Plunder:
                        break;
                    case BMNet.QuestType.MAX:
                        break;
                }
            }
        }

        private string GetCrackType(int index)
        {
            string text = string.Empty;

            // Difficulty 1, 2 and 3 map to easy, normal and hard labels; any other value gives an
            // empty string.
            SDataCrack info = SystemDataMgr.Instance.CrackMgr.Find(index);
            switch (info.Difficulty)
            {
                case 1:
                    text = Util.LocalizedNameString("RIFTEASY");
                    break;
                case 2:
                    text = Util.LocalizedNameString("RIFTNORMAL");
                    break;
                case 3:
                    text = Util.LocalizedNameString("RIFTHARD");
                    break;
            }

            return text;
        }

        private void OnCollectionList(object obj)
        {

            // Anything that is not a Res_CollectionList, including null, is replaced by an empty
            // response.
            Res_CollectionList info = obj as Res_CollectionList;
            if (info != null)
            {
                resCollectionData = info;
            }
            else
            {
                resCollectionData = new Res_CollectionList();
            }

            // Releases the wait loop in Start.
            bCallCollectionList = true;
        }

        public void SetState(StateCollectBooksView state)
        {
            // Entering None or the current state again does nothing, so the init handler runs only
            // on a real change.
            if (state == StateCollectBooksView.None) return;
            if (stateView == state) return;

            stateView = state;
            // Example: ViewItemInfo (3) runs listViewInit[2], InitStateViewItemInfo.
            listViewInit[(int)stateView - 1].Invoke();
        }

        public StateCollectBooksView GetStateView()
        {
            return stateView;
        }

        public void OpenWeaponBooks()
        {
            // The title is set before the state change, and the list is built after the view's
            // init has shown the panels and reset the preview.
            labelCollectTitle.Text = Util.LocalizedNameString("WEAPONCOLLECTIONBOOK");

            SetState(StateCollectBooksView.ViewCollectList);
            CreateCollectLists(GlobalParser.ToList<int, SDataCollection>(dicCollectWeapon));
        }

        public void OpenArmorBooks()
        {
            // Same steps as OpenWeaponBooks, for armor.
            labelCollectTitle.Text = Util.LocalizedNameString("ARMORCOLLECTIONBOOK");

            SetState(StateCollectBooksView.ViewCollectList);
            CreateCollectLists(GlobalParser.ToList<int, SDataCollection>(dicCollectArmor));
        }

        public void OpenAccessoryBooks()
        {
            // Same steps as OpenWeaponBooks, for accessories.
            labelCollectTitle.Text = Util.LocalizedNameString("ACCESSORYCOLLECTIONBOOK");

            SetState(StateCollectBooksView.ViewCollectList);
            CreateCollectLists(GlobalParser.ToList<int, SDataCollection>(dicCollectAccessory));
        }

        public void OpenMain()
        {
            // The buff view has no list rows or preview to tear down; from the list view, both are
            // removed before the main view is shown.
            if (stateView != StateCollectBooksView.ViewBuffDesciption)
            {
                DestroyCollectLists();
                ClearPreview();
            }

            SetState(StateCollectBooksView.ViewMain);
        }

        public void OpenItemInfo<T>(T data)
        {
            // Input that is not an SDataItem opens nothing, but the view still switches to item
            // info.
            curSelectedItem = data as SDataItem;
            if (curSelectedItem != null)
            {
                // The item details and its route panels are built before the state change.
                itemInfo.Open<SDataItem>(curSelectedItem);
                CreateCollectRoutes(curSelectedItem);
            }

            SetState(StateCollectBooksView.ViewItemInfo);
        }

        public void EquipItem<T>(T data)
        {
            // The new item takes the first preview slot holding a weapon when both are weapons, or
            // else the first slot whose item has the same Type; when no slot matches, it is
            // appended. The preview is then redrawn.
            SDataItem info = data as SDataItem;
            if (info != null)
            {
                bool isEquip = false;
                for (int i = 0; i < listPreviewEquipped.Count; i++)
                {
                    SDataItem equippedItem = SystemDataMgr.Instance.ItemMgr.Find(listPreviewEquipped[i], false);

                    if (equippedItem.Category == BMNet.ItemCategory.Weapon && info.Category == BMNet.ItemCategory.Weapon)
                    {
                        listPreviewEquipped[i] = info.Index;
                        isEquip = true;

                        break;
                    }

                    if (equippedItem.Type == info.Type)
                    {
                        listPreviewEquipped[i] = info.Index;
                        isEquip = true;

                        break;
                    }
                }

                // No slot matched, so the item is added next to the existing equipment.
                if (isEquip == false)
                {
                    listPreviewEquipped.Add(info.Index);
                }

                // UnView before View, so the preview redraws with the changed list.
                controlPreview.UnView();
                controlPreview.View(listPreviewEquipped.ToArray());
            }
        }

        public void BackCollectList()
        {
            // The grade list is dropped so that the next item's group is rebuilt by
            // InitItemInfoGrouping.
            if (listCurSelectedGroupItems != null)
            {
                listCurSelectedGroupItems.Clear();
                listCurSelectedGroupItems = null;
            }

            if (curSelectedItem != null)
            {
                curSelectedItem = null;
            }

            // Details and route panels are cleared before returning. Entering the list state then
            // re-runs its init, which resets the preview and may advance the tutorial.
            itemInfo.Clear();
            DestroyCollectRoutes();

            SetState(StateCollectBooksView.ViewCollectList);
        }

        private void InitItemInfoGrouping()
        {
            // Built once per opened item and kept while its grades are stepped through.
            if (listCurSelectedGroupItems != null) return;

            listCurSelectedGroupItems = SystemDataMgr.Instance.ItemMgr.FindByGroup(curSelectedItem.Group);
            // Sorted by Grade ascending, then by Index, so neighbouring entries are the adjacent
            // grades.
            listCurSelectedGroupItems.Sort((SDataItem a, SDataItem b) =>
            {
                if (a.Grade < b.Grade) return -1;
                if (a.Grade > b.Grade) return 1;
                if (a.Index < b.Index) return -1;
                if (a.Index > b.Index) return 1;

                return 0;
            });
        }

        public void StepBackItemInfoGrade()
        {
            InitItemInfoGrouping();

            // Moves to the previous entry in the sorted group. At the first entry the index
            // becomes -1 and nothing changes. If the current item is absent, FindIndex gives -1,
            // which becomes -2, and nothing changes.
            int nCurIndex = listCurSelectedGroupItems.FindIndex((SDataItem e) => { return e.Index == curSelectedItem.Index; });
            nCurIndex--;
            if (nCurIndex < 0)
            {
                return;
            }

            // The old details and routes are removed before the new item's are built.
            itemInfo.Clear();
            DestroyCollectRoutes();

            curSelectedItem = listCurSelectedGroupItems[nCurIndex];
            itemInfo.Open<SDataItem>(curSelectedItem);
            CreateCollectRoutes(curSelectedItem);
        }

        public void StepForwardItemInfoGrade()
        {
            InitItemInfoGrouping();

            // Moves to the next entry. At the last entry nothing changes. If the current item is
            // absent, -1 becomes 0 and the first entry is shown.
            int nCurIndex = listCurSelectedGroupItems.FindIndex((SDataItem e) => { return e.Index == curSelectedItem.Index; });
            nCurIndex++;
            if (nCurIndex >= listCurSelectedGroupItems.Count)
            {
                return;
            }

            itemInfo.Clear();
            DestroyCollectRoutes();

            curSelectedItem = listCurSelectedGroupItems[nCurIndex];
            itemInfo.Open<SDataItem>(curSelectedItem);
            CreateCollectRoutes(curSelectedItem);
        }

        public void ClickBuffIcon()
        {
            // Every panel is reset to white, then the current level's panel is made green. Level
            // 0, or a level above the panel count, highlights nothing.
            SetState(StateCollectBooksView.ViewBuffDesciption);

            for (int i = 0; i < arBuffLists.Length; i++)
            {
                arBuffLists[i].BackgroundColor = UnityEngine.Color.white;
            }

            // Example: nBuffLevel 2 highlights arBuffLists[1].
            if (nBuffLevel != 0 && nBuffLevel <= arBuffLists.Length)
            {
                arBuffLists[nBuffLevel - 1].BackgroundColor = UnityEngine.Color.green;
            }
        }

        private void NextStateTutorial()
        {
            if (bTest == true)
                return;

            // Advances exactly one step from the current tutorial state; the first call moves from
            // None to CollectTutorial_1.
            int nNextState = (int)stateTutorial + 1;
            SetStateTutorial((StateTutorialCollect)nNextState);
        }
        private void SetStateTutorial(StateTutorialCollect state)
        {
            // Setting None or the current step again does nothing, so a route runs only once per
            // change.
            if (state == StateTutorialCollect.None)
            {
                return;
            }

            if (stateTutorial == state)
            {
                return;
            }

            stateTutorial = state;

            // The enum value is the list index; slot 0 is never reached because None returns
            // early.
            listTutorialRoute[(int)stateTutorial].Invoke();
        }

        private void TutorialRouteNone()
        {
        }
        
        /// <summary>
        /// First step: a tutorial overlay is placed on the parent control of the armor count label.
        /// </summary>
        private void TutorialRoute_1()
        {
            // 상단 오버레이 표시
            CampMgr.Instance.PlayTutorialOverlay(labelMainArmorCount.Parent);
        }

        private void TutorialRoute_2()
        {
            // Second step, run at the next main or list view entry during the tutorial.
            CampMgr.Instance.PlayTutorialParagraph();
        }
        
        private void TutorialRoute_3()
        {
            // Third step: the CampMgr tutorial overlay advances.
            CampMgr.Instance.NextTutorialOverlay();
        }
    }
}
