// Plain stand-in for the browser engine's ChromiumWebBrowser (CefSharp.Wpf, not served). It has only what the
// client's WebBrowserHelper uses: the page address given to the constructor, and FrameLoadEnd with the address of
// each page the browser has gone to. On Windows it hosts WPF's own WebBrowser, so the page really shows.
using System;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    /// <summary>
    /// 浏览器控件（替身，内部用 WPF 的 WebBrowser 显示页面）
    /// </summary>
    public class ChromiumWebBrowser : ContentControl
    {
        /// <summary>
        /// 每进入一个页面后触发，Url 为该页面的地址
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        /// <summary>
        /// 创建浏览器并打开 address
        /// </summary>
        public ChromiumWebBrowser(string address)
        {
            WebBrowser browser = new WebBrowser();
            browser.Navigated += (s, e) => FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(e.Uri.AbsoluteUri));
            Content = browser;
            browser.Navigate(new Uri(address));
        }
    }

    /// <summary>
    /// 页面进入完成的参数
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url)
        {
            Url = url;
        }

        /// <summary>
        /// 页面地址
        /// </summary>
        public string Url { get; private set; }
    }
}
