/*
 * Popup state where the player picks an arena room mode and visibility, then asks the connector to
 * create the room. Two checkbox pairs, friendship/deathmatch and private/public, are kept opposite
 * to each other. Their handlers write the player count, room type and public flag into fields that
 * the OK button passes to CreateRoom. Handlers are attached on enable and detached on disable, and
 * both OK and Cancel return the HUD to the ArenaLobby state.
 */
using UnityEngine;

namespace Ire
{
    public class HUDState_PopupCreateRoom : HUDState
    {
        public ArenaConnector m_netConnector;
        [Header("Controls")]
        public dfCheckbox m_checkFriendship;
        public dfCheckbox m_checkDeathmatch;
        public dfCheckbox m_checkPrivate;
        public dfCheckbox m_checkPublic;
        public ButtonDataBinding m_btCancel;
        public ButtonDataBinding m_btOK;

        /// <summary>
        /// Starts at 2 with the Friendship type; the handlers set 2 for Friendship and 6 for
        /// Deathmatch.
        /// </summary>
        private byte m_maxPlayer;
        private ArenaNetworkMgr.RoomType m_roomType;
        private bool m_bPublic;

        private void Awake()
        {
            m_stateName = "ArenaCreateRoom";
        }

        /// <summary>
        /// HudMng calls this on every switch to this state, but the flag lets HUD_Initialize run
        /// only once. Reopening the popup therefore keeps the last chosen options instead of
        /// resetting to the defaults.
        /// </summary>
        public override void Initialize(HudMng hudMng, int state)
        {
            if (m_bInitialize)
            {
                return;
            }
            m_bInitialize = true;
            m_hudMng = hudMng;
            m_state = state;
            HUD_Initialize();
        }

        public override void ActionEscape()
        {
            // Routes the shared camp close button to ExitPopup and makes it visible; nothing
            // happens when no CampMgr instance exists.
            if (null != CampMgr.Instance)
            {
                CampMgr.Instance.SetCloseAction(ExitPopup);
                CampMgr.Instance.close.IsVisible = true;
            }
        }

        /// <summary>
        /// Linking here and unlinking in StateDisable keeps each handler attached once while the
        /// popup is open.
        /// </summary>
        public override void StateEnalbe()
        {
            m_panel.IsVisible = true;
            LinkEventControls();
        }

        public override void StateDisable()
        {
            m_panel.IsVisible = false;
            UnLinkEventControls();
        }

        public override void UpdateProcessing()
        {

        }

        public override void Destroy()
        {
            HUD_Destroy();
        }

        private void HUD_Initialize()
        {
            m_checkFriendship.IsChecked = true;
            m_checkDeathmatch.IsChecked = false;
            m_checkPrivate.IsChecked = false;
            m_checkPublic.IsChecked = true;
            m_maxPlayer = 2;
            m_roomType = ArenaNetworkMgr.RoomType.Friendship;
            m_bPublic = true;
        }

        private void HUD_Destroy()
        {

        }

        private void LinkEventControls()
        {
            m_checkFriendship.CheckChanged += new PropertyChangedEventHandler<bool>(OnCheckFriendship);
            m_checkDeathmatch.CheckChanged += new PropertyChangedEventHandler<bool>(OnCheckDeathmatch);
            m_checkPrivate.CheckChanged += new PropertyChangedEventHandler<bool>(OnCheckPrivate);
            m_checkPublic.CheckChanged += new PropertyChangedEventHandler<bool>(OnCheckPublic);

            m_btOK.click_binding += OnClickOk;
            m_btCancel.click_binding += OnClickCancel;
        }

        private void UnLinkEventControls()
        {
            // Removing a new delegate built from the same method detaches the one added in
            // LinkEventControls, because delegates with equal target and method compare equal.
            m_checkFriendship.CheckChanged -= new PropertyChangedEventHandler<bool>(OnCheckFriendship);
            m_checkDeathmatch.CheckChanged -= new PropertyChangedEventHandler<bool>(OnCheckDeathmatch);
            m_checkPrivate.CheckChanged -= new PropertyChangedEventHandler<bool>(OnCheckPrivate);
            m_checkPublic.CheckChanged -= new PropertyChangedEventHandler<bool>(OnCheckPublic);

            m_btOK.click_binding -= OnClickOk;
            m_btCancel.click_binding -= OnClickCancel;
        }

        private void OnCheckFriendship(dfControl control, bool bChecked)
        {
            // Forces the other box of the pair to the opposite value. Fields are written only in
            // the checked branch, so an uncheck leaves the previous mode in place until some box
            // reports checked.
            m_checkDeathmatch.IsChecked = !bChecked;

            if (bChecked)
            {
                m_maxPlayer = 2;
                m_roomType = ArenaNetworkMgr.RoomType.Friendship;
            }
        }

        private void OnCheckDeathmatch(dfControl control, bool bChecked)
        {
            m_checkFriendship.IsChecked = !bChecked;

            if (bChecked)
            {
                m_maxPlayer = 6;
                m_roomType = ArenaNetworkMgr.RoomType.Deathmatch;
            }
        }

        private void OnCheckPrivate(dfControl control, bool bChecked)
        {
            m_checkPublic.IsChecked = !bChecked;

            if (bChecked)
            {
                m_bPublic = false;
            }
        }

        private void OnCheckPublic(dfControl control, bool bChecked)
        {
            m_checkPrivate.IsChecked = !bChecked;

            if (bChecked)
            {
                m_bPublic = true;
            }
        }

        private void OnClickOk(object args)
        {
            // Example: with Deathmatch and Private checked, this sends Deathmatch, 6 players and
            // public false, then returns straight to the lobby without waiting for a result.
            m_netConnector.CreateRoom(m_roomType, m_maxPlayer, m_bPublic);
            m_hudMng.SetState("ArenaLobby");
        }

        private void OnClickCancel(object args)
        {
            ExitPopup();
        }

        private void ExitPopup()
        {
            m_hudMng.SetState("ArenaLobby");
        }
    }
}
