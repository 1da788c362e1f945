/*
 * Login gift calendar. ViewSection disables the close button, loads attendance data from an asset
 * bundle, and then runs the base view logic. Init fills one slot per entry of days from the gift
 * for day i + 1: icon, day label, reward text, and a mark for days already received. OnEndFadeIn
 * attaches particles to the current day and to day 7, then re-enables the close button. Clear
 * destroys those particles.
 */
using UnityEngine;
namespace Ire
{
    public class LeteGiftSection : Section
    {
        /// <summary>
        /// Slot 0 holds the current-day particle and slot 1 the final-day particle; Clear destroys
        /// both.
        /// </summary>
        public GameObject[] particles = new GameObject[ 2 ];
        public dfControl[] days;
        
        protected override void Init()
        {
            // Clears the first-login flag once the gift screen is built.
            Player.Instance.FirstLogin = false;

            for ( int i = 0, iend = this.days.Length; i < iend; ++i )
            {
                // Slots are 0-based and gift days 1-based, so slot 0 shows the day-1 gift.
                SDataAttendance attendance = SystemDataMgr.Instance.AttendanceMgr.FindLeteGift( i + 1 );
                dfControl control = this.days[ i ];

                for ( int j = 0, jend = control.Controls.Count; j < jend; ++j )
                {
                    dfControl sub_control = control.Controls[ j ];

                    switch ( sub_control.name )
                    {
                        case "Icon":
                            {
                                dfSprite sprite = sub_control as dfSprite;

                                // Item rewards show the item's icon and open item information on
                                // click; any other reward turns the slot non-interactive and uses
                                // the sprite named "Icon_" plus the reward type.
                                if ( attendance.RewardType == BMNet.RewardType.items )
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( attendance.RewardIndex, false );
                                    sprite.SpriteName = item.IconName;

                                    ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                                    binding.data = item;
                                    binding.click_binding = ViewInfo<object>;
                                }
                                else
                                {
                                    control.IsInteractive = false;
                                    sprite.SpriteName = Util.AppendString( "Icon_", attendance.RewardType );
                                }
                            }
                            break;

                        case "Name":
                            {
                                dfLabel label = sub_control as dfLabel;
                                label.Text = Util.AppendString( "Day", attendance.Day );
                            }
                            break;

                        case "Reward":
                            {
                                dfLabel label = sub_control as dfLabel;

                                // Item rewards read as the grade-coloured item name and a
                                // localized count; other rewards read as the amount followed by
                                // the localized upper-case type name.
                                if ( attendance.RewardType == BMNet.RewardType.items )
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( attendance.RewardIndex, false );
                                    label.Text = Util.AppendString
                                    (
                                        string.Format( Util.ColorMarkup( Util.GetItemGradeColor( item.Grade ) ), Util.LocalizedNameString( item.Localize ) ),
                                        ' ',
                                        string.Format( Util.LocalizedContentsString( "COUNT" ), attendance.RewardAmount )
                                    );
                                }
                                else
                                    label.Text = Util.AppendString( attendance.RewardAmount, " ", Util.LocalizedNameString( attendance.RewardType.ToString().ToUpper() ) );
                            }
                            break;

                        case "Mark":
                            // Marks the days already received: with Letegift 3, slots 0, 1 and 2
                            // are marked.
                            sub_control.IsVisible = ( Player.Instance.Letegift > i );
                            break;
                    }
                }
            }

            base.Init();
        }

        protected override void OnEndFadeIn()
        {
            for ( int i = 0, iend = this.days.Length; i < iend; ++i )
            {
                SDataAttendance attendance = SystemDataMgr.Instance.AttendanceMgr.FindLeteGift( i + 1 );
                dfControl control = this.days[ i ];

                // The current day is the slot whose Day equals the player's Letegift count.
                if ( attendance.Day == Player.Instance.Letegift )
                {
                    particles[ 0 ] = Util.PlayParticle( "Particle/UI/UI_LeteGift_01", control.transform );
                }

                // Day 7 always gets the final-gift particle, even when it is also the current day.
                if ( attendance.Day == 7 )
                {
                    particles[ 1 ] = Util.PlayParticle( "Particle/UI/UI_LeteGift_Final_01", control.transform );
                }
            }

            CampMgr.Instance.EnableClose( true );
        }

        public override void ViewSection()
        {
            // Close stays disabled until OnEndFadeIn re-enables it, after the particles start.
            CampMgr.Instance.EnableClose( false );
            StartCoroutine( LoadLoginData() );
        }

        System.Collections.IEnumerator LoadLoginData()
        {
            string data_key = "attendance.telrenix";

            yield return ResourcesMgr.LoadAssetBundle( data_key );

            SystemData_AttendanceEvent attendance = ResourcesMgr.GetAssetBundle( data_key, "SystemData_AttendanceEvent" ) as SystemData_AttendanceEvent;
            SystemDataMgr.Instance.AttendanceMgr.Initialize( attendance.data );

            // The bundle is unloaded only after its data has been copied into AttendanceMgr.
            ResourcesMgr.UnloadAssetBundle( data_key );

            base.ViewSection();
        }

        public void ViewInfo<T>( T data )
        {
            CampMgr.Instance.ItemInformation( data );
        }

        protected override void Clear()
        {
            // Either slot can be empty, for example when no day matched the current count.
            if ( particles[ 0 ] != null )
                Object.Destroy( particles[ 0 ] );

            if ( particles[ 1 ] != null )
                Object.Destroy( particles[ 1 ] );

            base.Clear();
        }
    }
}
