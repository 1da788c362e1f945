/*
 * Attendance reward board. ViewSection disables the close button, loads attendance data from an
 * asset bundle, and then runs the base view logic. Init fills each child of the scroll panel from
 * the attendance entry for day i + 1: icon, reward text with any mileage, and a mark for days
 * already received. It then fades in directly without calling the base Init. OnEndFadeIn plays a
 * particle on today's slot and re-enables the close button.
 */
namespace Ire
{
    public class LoginEvent : Section
    {
        public dfScrollPanel attendance;

        protected override void Init()
        {
            // Clears the first-login flag once the board is built.
            Player.Instance.FirstLogin = false;

            for ( int i = 0, iend = this.attendance.Controls.Count; i < iend; ++i )
            {
                // The number of slots comes from the scroll panel's children, and slot i reads
                // attendance day i + 1.
                SDataAttendance sd = SystemDataMgr.Instance.AttendanceMgr.FindAttendance( i + 1 );
                dfControl control = this.attendance.Controls[ i ];

                for ( int j = 0, jend = control.Controls.Count; j < jend; ++j )
                {
                    dfControl sub_control = control.Controls[ j ];

                    switch ( sub_control.name )
                    {
                        case "Icon":
                            {
                                dfSprite sprite = sub_control as dfSprite;

                                // Item rewards use the item icon and open item information on
                                // click; other rewards disable the slot and use the "Icon_" sprite
                                // for the type.
                                if ( sd.RewardType == BMNet.RewardType.items )
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( sd.RewardIndex, false );
                                    sprite.SpriteName = item.IconName;

                                    ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                                    binding.data = item;
                                    binding.click_binding = ViewInfo<object>;
                                }
                                else
                                {
                                    control.IsInteractive = false;
                                    sprite.SpriteName = Util.AppendString( "Icon_", sd.RewardType );
                                }
                            }
                            break;

                        case "Name":
                            {
                                dfLabel label = sub_control as dfLabel;

                                if ( sd.RewardType == BMNet.RewardType.items )
                                {
                                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( sd.RewardIndex, false );
                                    label.Text = Util.AppendString
                                    (
                                        string.Format( Util.ColorMarkup( Util.GetItemGradeColor( item.Grade ) ), Util.LocalizedNameString( item.Localize ) ),
                                        ' ',
                                        string.Format( Util.LocalizedContentsString( "COUNT" ), sd.RewardAmount )
                                    );
                                }
                                else
                                    label.Text = Util.AppendString ( sd.RewardAmount, " ", Util.LocalizedNameString( sd.RewardType.ToString().ToUpper() ) );

                                // Mileage goes on a second line: with Mileage 5, the label gains a
                                // newline, the mileage icon and 5.
                                if ( sd.Mileage > 0 )
                                    label.Text = Util.AppendString( label.Text, '\n', Util.SpriteMarkup( "Icon_Mileage" ), sd.Mileage );
                            }
                            break;

                        case "Mark":
                            // With Attendance 4, slots 0 to 3 are marked as received.
                            sub_control.IsVisible = ( Player.Instance.Attendance > i );
                            break;
                    }
                }
            }

            // Fades in directly, with OnEndFadeIn as the callback, instead of calling base.Init.
            CampMgr.Instance.FadeIn( OnEndFadeIn );
        }

        public override void ViewSection()
        {
            // Close is re-enabled only at the end of OnEndFadeIn.
            CampMgr.Instance.EnableClose( false );
            StartCoroutine( LoadLoginData() );
        }

        protected override void OnEndFadeIn()
        {
            for ( int i = 0, iend = this.attendance.Controls.Count; i < iend; ++i )
            {
                SDataAttendance sd = SystemDataMgr.Instance.AttendanceMgr.FindAttendance( i + 1 );
                dfControl control = this.attendance.Controls[ i ];

                // Only the slot whose Day equals the player's attendance count gets the particle.
                if ( sd.Day == Player.Instance.Attendance )
                {
                    // The particle is not kept, so Clear has nothing here to destroy.
                    Util.PlayParticle( "Particle/UI/UI_Attendance_01", control.transform );
                }
            }

            CampMgr.Instance.EnableClose( true );
        }

        System.Collections.IEnumerator LoadLoginData()
        {
            string data_key = "attendance.telrenix";

            yield return ResourcesMgr.LoadAssetBundle( data_key );

            SystemData_AttendanceEvent attendance = ResourcesMgr.GetAssetBundle( data_key , "SystemData_AttendanceEvent" ) as SystemData_AttendanceEvent;
            SystemDataMgr.Instance.AttendanceMgr.Initialize( attendance.data );

            // The bundle is unloaded after AttendanceMgr has taken its data, and before the base
            // view runs.
            ResourcesMgr.UnloadAssetBundle( data_key );

            base.ViewSection();
        }

        public void ViewInfo<T>( T data )
        {
            CampMgr.Instance.ItemInformation( data );
        }
    }
}
