/*
 * Builds the embedded Chromium browser for the WeChat QR sign-in page and watches its frame loads.
 * Once the page reaches the redirect address, the full URL is passed to the callback given to the
 * constructor.
 */
using CefSharp.Wpf;
using System;
using System.Configuration;
using System.Web;

namespace MIVOVEX.Client.Helper
{
    /// <summary>
    /// 微信扫码页面的浏览器
    /// </summary>
    public class WebBrowserHelper
    {
        /// <summary>
        /// Stored by the constructor and called from the FrameLoadEnd handler with the full
        /// redirect URL.
        /// </summary>
        private Action<string> onRedirectUrl = null;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="onRedirectUrl">扫码后跳转到回调地址时，收到跳转的完整地址（带 code、state）</param>
        public WebBrowserHelper(Action<string> onRedirectUrl)
        {
            this.onRedirectUrl = onRedirectUrl;
        }

        /// <summary>
        /// 创建打开微信二维码页面（appSettings WeChatQrUrl）的浏览器，回调地址为同目录下的 callback
        /// </summary>
        public ChromiumWebBrowser CreateWebBrowser()
        {
            string qrUrl = ConfigurationManager.AppSettings["WeChatQrUrl"];
            // Resolved relative to qrUrl, which replaces the last path segment; a qrUrl ending in
            // /wx/qr gives a redirect ending in /wx/callback.
            string redirectUri = new Uri(new Uri(qrUrl), "callback").AbsoluteUri;
            // A fresh 32-hex-digit random state is sent with each browser; this class does not
            // keep it.
            string state = Guid.NewGuid().ToString("N");
            var browser = new ChromiumWebBrowser(qrUrl + "?redirect_uri=" + HttpUtility.UrlEncode(redirectUri) + "&state=" + state);
            browser.FrameLoadEnd += (s, e) =>
            {
                // A case-insensitive prefix match, so the code and state query string after the
                // redirect address still matches. The callback can fire for each frame that
                // finishes loading there.
                if (e.Url.StartsWith(redirectUri, StringComparison.OrdinalIgnoreCase))
                {
                    onRedirectUrl(e.Url);
                }
            };
            return browser;
        }
    }
}
