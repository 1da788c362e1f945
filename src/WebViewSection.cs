/*
 * Shows a web page in a UniWebView. Init recreates the view, attaches its handlers and loads url
 * with a language suffix, and the page appears only after a successful load. Clear hides the view,
 * detaches the handlers and destroys its object. ViewSection and HideSection route to Init and
 * Clear.
 */
using UnityEngine;

namespace Ire
{
    public class WebViewSection : Section
    {
        private UniWebView webView;

        /// <summary>
        /// Base address set by subclasses; Init appends a language path to it.
        /// </summary>
        protected string url = string.Empty;

        protected override void Init()
        {
            // Removes any previous view component before creating a new one, so repeated Init
            // calls start from a single fresh view.
            if (this.webView != null) {
                Object.DestroyImmediate(this.webView);
            }

            GameObject o = new GameObject("WebView", typeof(UniWebView));
            this.webView = o.GetComponent<UniWebView>();
            webView.OnReceivedMessage += OnReceivedMessage;
            webView.OnLoadComplete += OnLoadComplete;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            webView.InsetsForScreenOreitation += InsetsForScreenOreitation;

            // Defaults to "/EN" unless the saved language is Korean or Japanese; for example,
            // saved Japanese loads url followed by "/JP".
            string path = "/EN";
            if (SaveDataMgr.LoadApplicationData(SaveDataMgr.USER_LOCALIZE, out byte lang))
            {
                switch ((SystemLanguage)lang)
                {
                    case SystemLanguage.Korean:
                        path = "/KR";
                        break;
                    case SystemLanguage.Japanese:
                        path = "/JP";
                        break;
                }
            }
            webView.url = Util.AppendString(url, path);
            webView.Load();
        }

        protected override void Clear()
        {
            if (this.webView != null)
            {
                this.webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
                webView.OnReceivedMessage -= OnReceivedMessage;
                webView.OnLoadComplete -= OnLoadComplete;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
                Object.Destroy(this.webView.gameObject);
                this.webView = null;
            }
            base.Clear();
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            // The page can close the section by sending a message whose path is "close".
            if (string.Equals(message.path, "close"))
            {
                CampMgr.Instance.Close();
            }
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            // A failed load leaves the view hidden.
            if (success)
            {
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            }
        }

        private bool OnWebViewShouldClose(UniWebView webview)
        {
            if(webview != null){
				CampMgr.Instance.Close ();
				return true;
			}
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Zero insets on every edge for any orientation, so the view fills the screen.
        /// </summary>
        private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
        {
            return new UniWebViewEdgeInsets(0, 0, 0, 0);
        }

		public override void ViewSection ()
		{
			this.Init ();		
		}

		public override void HideSection ()
		{
			Clear ();
		}
    }
}
