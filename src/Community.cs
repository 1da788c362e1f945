/*
 * Fades the camp in, flags the player as viewing the cafe and opens the cafe home page; hiding
 * does nothing.
 */
using UnityEngine;

namespace Ire
{
    public class Community : Section
    {
        public override void ViewSection()
        {
            CampMgr.Instance.FadeIn(null);

            Player.Instance.IsViewCafe = true;

            GameCore.ShowNaverCafeHome();
        }

        public override void HideSection()
        {
        }
    }
}
