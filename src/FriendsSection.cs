/*
 * Friends screen. Init advances the tutorial if one is running and fades in without calling the
 * base Init. ResetSummon asks for confirmation in a popup that shows the gem price of item 96007.
 * Confirming sends the reset request, and the reply refills the list of the tab last passed to
 * SelectTab.
 */
using BMNet;

namespace Ire
{
    public class FriendsSection : Section
    {
        OtherCharacterData friend;
        public OtherCharacterData Friend
        {
            set { friend = value; }
        }

        FriendsTabControl tab;
        public dfSprite request_alram;

        /// <summary>
        /// Skips base.Init and fades in directly, with OnEndFadeIn as the callback.
        /// </summary>
        protected override void Init()
        {
            if ( CampMgr.Instance.IsTutorial == true )
            {
                CampMgr.Instance.NextTutorialOverlay();
            }

            CampMgr.Instance.FadeIn( OnEndFadeIn );
        }

        /// <summary>
        /// Empty override, so the base Clear logic does not run for this section.
        /// </summary>
        protected override void Clear()
        {
        }

        public void SelectTab( FriendsTabControl cur_tab )
        {
            // The tab stored here receives the reset reply, so a tab must be selected before a
            // reset completes.
            this.tab = cur_tab;
        }

        public void SetAlram( bool alarm )
        {
            this.request_alram.IsVisible = alarm;
        }

        public void ViewFirendInfo()
        {
            // Shows the character last given through the Friend setter.
            UserInformation.Instance.Init( friend, null );
        }


        // 소환제한 초기화
        public void ResetSummon()
        {
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( 96007, false );
            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find( "INITIALIZESUMMONPOPUP" );

            // Popup text order: title, body, then the gem icon followed by the formatted price.
            string[] messages = new string[ 3 ];
            messages[ 0 ] = localize.Name;
            messages[ 1 ] = localize.Contents;
            messages[ 2 ] = Util.AppendString( Util.SpriteMarkup( "Icon_Gem" ), Util.ConvertNumberForm( item.BuyPrice ) );

            Popup popup = PopupMgr.AddPopup( PopupType.TWO, OnConfirmResetSummon );
            popup.SetData( messages );
        }

        void OnConfirmResetSummon( bool is_ok )
        {
            // Cancel does nothing; only OK sends the reset request.
            if ( is_ok == false )
                return;

            WebController.Instance.ResetSummonLimit( OnResetSummon<object> );
        }

        void OnResetSummon<T>( T data )
        {
            Res_FriendSummonReset response = data as Res_FriendSummonReset;
            tab.SetList ( response.friends_data );
        }
    }
}
