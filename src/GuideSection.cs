/*
 * Web view section that records the first guide as seen in saved user data, then opens the guide
 * list page.
 */
namespace Ire
{
    public class GuideSection : WebViewSection
    {
        protected override void Init()
        {
            SaveDataMgr.WriteUserData( "?tag=FIRSTGUIDE", false );
            SaveDataMgr.SaveUserData();

            url = "http://notice.ire.example/Guide/GuideList";

            base.Init();
        }
    }
}
