/*
 * Dungeon selection screen. ViewSection disables the close button and starts a coroutine that
 * loads dungeon system data from an asset bundle and then asks the server for the player's dungeon
 * list. When the reply arrives, Init fills the area-1 list and then either advances the tutorial,
 * opens the guide for a dungeon chosen in advance, or simply shows the panel. Opening a guide
 * hides the list panel and points the camp close button at CloseDungeonGuide. Clear releases
 * cached boss textures and resets the collection entry state.
 */
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class Dungeon : Section
    {
        public dfPanel dungeonArea;
        public dfPanel dungeonList;
        public DungeonGuide dungeonGuide;

        List<DungeonListData> dungeons;
        public List<DungeonListData> Dungeons
        {
            get { return this.dungeons; }
        }

        /// <summary>
        /// Cache of boss textures keyed by the dungeon's TitleImage, so each image is loaded once
        /// while the section is open; Clear unloads every entry.
        /// </summary>
        readonly Dictionary<string, UnityEngine.Texture2D> backTexture = new Dictionary<string, UnityEngine.Texture2D>();

        /// <summary>
        /// A nonzero value means the section was opened to jump to the dungeon with this index. It
        /// decides Init's branch, makes closing the guide close the whole section, and keeps
        /// DungeonMgr data alive in Clear.
        /// </summary>
        int initialForCollect;
        public int InitialForCollect
        {
            set { this.initialForCollect = value; }
        }

        SDataDungeon initialDungeon;
        public SDataDungeon InitialDungeon
        {
            get { return this.initialDungeon; }
            set { this.initialDungeon = value; }
        }

        /// <summary>
        /// Generic so it can be stored as a button click_binding; the data is cast back to
        /// SDataDungeon. dungeon_data is null when the server list has no entry for that index.
        /// </summary>
        void OnDungeonGuide<T>( T dungeon )
        {
            this.panel.IsVisible = false;

            this.initialDungeon = dungeon as SDataDungeon;
            DungeonListData dungeon_data = GetDungeonListData( this.initialDungeon.Index );
            this.dungeonGuide.Init( this.initialDungeon, dungeon_data );

            // From here the camp close button closes the guide and returns to the list, instead of
            // closing the section.
            CampMgr.Instance.SetCloseAction( this.CloseDungeonGuide );
        }

        public void CloseDungeonGuide()
        {
            this.initialDungeon = null;
            this.panel.IsVisible = true;

            this.dungeonGuide.Close();

            // A guide opened through the collection entry has no list to return to, so the whole
            // section closes.
            if ( this.initialForCollect != 0 )
                CampMgr.Instance.CloseSection();
        }

        protected override void Init()
        {
            CampMgr.Instance.EnableClose( true );

            base.Init();

            if ( root.activeSelf == false )
                root.SetActive( true );

            // Area 1 is always filled first, so the list is ready behind the guide even when a
            // guide opens right away.
            SelectArea( 1 );

            if ( CampMgr.Instance.IsTutorial == true )
            {
                CampMgr.Instance.NextTutorialOverlay();

                this.panel.IsVisible = true;
            }
            else if ( this.initialForCollect != 0 )
            {
                this.initialDungeon = SystemDataMgr.Instance.DungeonMgr.Find( this.initialForCollect );
                OnDungeonGuide( this.initialDungeon );
            }
            else if ( this.initialDungeon != null )
            {
                OnDungeonGuide( this.initialDungeon );
            }
            else
            {
                this.panel.IsVisible = true;
            }
        }


        public override void ViewSection()
        {
            // Close stays disabled until OnGetDungeonList has run Init, so the section cannot be
            // left halfway through loading.
            CampMgr.Instance.EnableClose( false );
            StartCoroutine( LoadDungeonData() );
        }

        void OnGetDungeon<T>( T data )
        {
            // A reply that arrives after the player moved to another section is ignored.
            if ( CampMgr.Instance.CurSection != this )
                return;

            StartCoroutine( LoadDungeonData() );
        }

        IEnumerator LoadDungeonData()
        {
            string data_key = "dungeon.telrenix";
            yield return ResourcesMgr.LoadAssetBundle( data_key );
            SystemData_Dungeon dungeon = ResourcesMgr.GetAssetBundle( data_key, "SystemData_Dungeon" ) as SystemData_Dungeon;
            // The manager is filled from the bundle before the bundle is unloaded, so the data
            // stays usable afterwards.
            SystemDataMgr.Instance.DungeonMgr.Initialize( dungeon.data );
            ResourcesMgr.UnloadAssetBundle( data_key );
            WebController.Instance.GetDungeonList( OnGetDungeonList<object> );
        }

        void OnGetDungeonList<T>( T data )
        {
            // Same guard as OnGetDungeon: a late server reply must not rebuild a section that is
            // no longer shown.
            if ( CampMgr.Instance.CurSection != this )
                return;

            Res_GetDungeonList response = data as Res_GetDungeonList;
            this.dungeons = response.dungeon_list;

            Init();

            CampMgr.Instance.EnableClose( true );
        }

        DungeonListData GetDungeonListData( int index )
        {
            // Linear search by dungeon_index; returns null when the server list has no matching
            // entry.
            for ( int i = 0, iend = Dungeons.Count; i < iend; ++i )
                if ( index == Dungeons[ i ].dungeon_index )
                    return Dungeons[ i ];

            return null;
        }


        void SelectArea( int area )
        {
            for ( int i = 0, iend = dungeonArea.Controls.Count; i < iend; ++i )
            {
                dfButton button = dungeonArea.Controls[ i ] as dfButton;

                // Buttons are ordered by area starting at 1: with area 1, button 0 turns white and
                // all others take their DisabledColor.
                if ( i == area - 1 )
                    button.NormalBackgroundColor = UnityEngine.Color.white;
                else
                    button.NormalBackgroundColor = button.DisabledColor;
            }

            List<SDataDungeon> dungeon_list = SystemDataMgr.Instance.DungeonMgr.GetDungeonList( area );

            // The list has three fixed slots; a slot with no dungeon is hidden. For example, two
            // dungeons in the area fill slots 0 and 1 and hide slot 2.
            for ( int i = 0; i < 3; ++i )
            {
                dfControl panel = this.dungeonList.Controls[ i ];

                if ( dungeon_list.Count > i )
                {
                    panel.IsVisible = true;

                    SDataDungeon dungeon = dungeon_list[ i ];
                    DungeonListData data = GetDungeonListData( dungeon.Index );

                    ButtonDataBinding binding = panel.GetComponent<ButtonDataBinding>();
                    // Clicking the slot passes this SDataDungeon to OnDungeonGuide.
                    binding.click_binding = this.OnDungeonGuide<object>;
                    binding.data = dungeon;

                    for ( int x = 0, xend = panel.Controls.Count; x < xend; ++x )
                    {
                        dfControl control = panel.Controls[ x ];

                        switch ( control.name )
                        {
                            case "Title":
                                {
                                    dfLabel label = control as dfLabel;
                                    label.Text = Util.LocalizedNameString( dungeon.Index.ToString() );
                                }
                                break;

                            case "Boss":
                                {
                                    dfTextureSprite texture = control as dfTextureSprite;

                                    UnityEngine.Texture2D tex = null;

                                    // 이미 로드한 텍스처이면 불러온다
                                    if ( !this.backTexture.TryGetValue( dungeon.TitleImage, out tex ) )
                                    {
                                        tex = ResourcesMgr.LoadResource( Util.AppendString( "UI/Dungeon/" , dungeon.TitleImage ) ) as UnityEngine.Texture2D;
                                        this.backTexture.Add( dungeon.TitleImage , tex );
                                    }

                                    texture.Texture = tex;
                                }

                                break;

                            case "Price":
                                {
                                    // With no server entry for the dungeon, the price label is
                                    // hidden.
                                    if ( data != null )
                                    {
                                        dfLabel label = control as dfLabel;
                                        label.IsVisible = true;

                                        // The price grows with attempts: OpenGem 10 and
                                        // dungeon_try_count 3 give 30, shown red when the player
                                        // has fewer than 30 gems.
                                        int cost = dungeon.OpenGem * data.dungeon_try_count;
                                        label.Text = Util.ConvertNumberForm( cost );

                                        if ( Player.Instance.Gem >= cost )
                                            label.Color = UnityEngine.Color.white;
                                        else
                                            label.Color = UnityEngine.Color.red;
                                    }
                                    else
                                        control.IsVisible = false;
                                }

                                break;
                        }
                    }
                }
                else
                    panel.IsVisible = false;
            }
        }

        public void SelectArea1()
        {
            SelectArea( 1 );
        }

        protected override void Clear()
        {
            SystemDataMgr.Instance.PackageMgr.Clear();
            this.dungeonGuide.Close();

            foreach ( var iter in this.backTexture )
                ResourcesMgr.UnLoadResource( Util.AppendString( "UI/Dungeon/", iter.Key ) );

            this.backTexture.Clear();

            // After a collection entry only the flag is reset and DungeonMgr keeps its data;
            // otherwise the dungeon system data is cleared.
            if ( this.initialForCollect != 0 )
                this.initialForCollect = 0;
            else
                SystemDataMgr.Instance.DungeonMgr.Clear();

            base.Clear();
        }
    }
}
