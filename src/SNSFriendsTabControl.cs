/*
 * A friends tab with no behavior of its own; selecting it only runs the inherited
 * FriendsTabControl selection.
 */
namespace Ire
{
    public class SNSFriendsTabControl : FriendsTabControl
    {
        #region [public]
        public SNSFriendsTabControl()
        {
        }
        #endregion

        #region [protected]
        public override void Select()
        {
            base.Select();
        }
        #endregion
    }
}
