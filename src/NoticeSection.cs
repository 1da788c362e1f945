/*
 * Opens the notice page in an external browser instead of showing a panel, choosing the page by
 * the saved game language: KR opens the Korean page and every other language the default page.
 * Hiding does nothing.
 */
namespace Ire
{
    public class NoticeSection : Section
    {
        public override void ViewSection()
        {
            string lang = string.Empty;
            SaveDataMgr.LoadApplicationData( "?tag=LANGUAGE", out lang );
            // Enum.Parse throws when the saved value is not a GameLanguage name, for example an
            // empty string.
            GameLanguage language = ( GameLanguage )System.Enum.Parse( typeof( GameLanguage ), lang );

            switch ( language )
            {
                case GameLanguage.KR:
                    UnityEngine.Application.OpenURL( "http://www.studio.example/main/Notice_kr" );
                    break;

                default:
                    UnityEngine.Application.OpenURL( "http://www.studio.example/main/Notice" );
                    break;
            }
        }

        public override void HideSection()
        {
        }
    }
}
