/*
 * Acts as the base for friends-list tabs. Select tells the FriendsSection that this tab is chosen
 * and then runs the base selection. SetList empties the panel for derived tabs to refill.
 * ViewFriend requests a friend's character data by serial number, and OnViewFriend stores the
 * reply on the section and opens its info view.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class FriendsTabControl : TabControl
    {
        /// <summary>
        /// Must be assigned before Select, and before any ViewFriend reply arrives.
        /// </summary>
        public FriendsSection friends = null;

        public FriendsTabControl() : base()
        {
        }

        public override void Select()
        {
            friends.SelectTab(this);
            base.Select();
        }

        protected virtual void OnSetList(object data)
        {
        }

        public virtual void SetList(List<FriendsData> friends)
        {
            // Removes every child of the panel, so an override that calls this starts from an
            // empty list.
            Util.AllRemoveChildControl(panel);
        }

        protected void ViewFriend<T>(T data)
        {
            FriendsData friends_info = data as FriendsData;
            // The request is asynchronous; its reply goes to OnViewFriend.
            WebController.Instance.GetFriendsInfo(friends_info.character_sn, OnViewFriend<object>);
        }

        private void OnViewFriend<T>(T data)
        {
            // The reply is expected to be a Res_GetOtherCharacterData; any other object casts to
            // null.
            BMNet.Res_GetOtherCharacterData info_data = data as BMNet.Res_GetOtherCharacterData;
            friends.Friend = info_data.character_data;
            friends.ViewFirendInfo();
        }
    }
}
