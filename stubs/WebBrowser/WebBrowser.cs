// 替身：Mono 的 WebBrowser 没有 Document（为 null），而 008 把全部输出以 HTML 写进 Document。
// 此替身以源码编入 008，取代 System.Windows.Forms 的 WebBrowser、HtmlDocument、HtmlElement 中
// 008 用到的成员：写入的 HTML 按浏览器的方式化为文字（<br> 换行、去掉标记、解码实体），显示在只读文本框中。
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace System.Windows.Forms
{
    /// <summary>
    /// 显示 HTML 文字的只读文本框
    /// </summary>
    public class WebBrowser : TextBox
    {
        private HtmlDocument _Document;
        private Uri _Url;

        public WebBrowser()
        {
            Multiline = true;
            ReadOnly = true;
            BackColor = System.Drawing.SystemColors.Window;
            ScrollBars = ScrollBars.Vertical;
            _Document = new HtmlDocument(this);
        }

        /// <summary>
        /// 当前文档
        /// </summary>
        public HtmlDocument Document
        {
            get { return _Document; }
        }

        /// <summary>
        /// 是否显示滚动条
        /// </summary>
        public bool ScrollBarsEnabled
        {
            get { return ScrollBars != ScrollBars.None; }
            set { ScrollBars = value ? ScrollBars.Vertical : ScrollBars.None; }
        }

        /// <summary>
        /// 地址（只保存，不导航）
        /// </summary>
        public Uri Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        /// <summary>
        /// 显示 HTML 的文字；从其他线程调用时交给界面线程
        /// </summary>
        internal void ShowHtml(string html)
        {
            string text = HtmlToText(html);
            if (InvokeRequired && IsHandleCreated) BeginInvoke(new Action(delegate { Text = text; }));
            else Text = text;
        }

        /// <summary>
        /// HTML 化为文字：空白合并为一个空格，br 换行，去掉其余标记，解码实体
        /// </summary>
        public static string HtmlToText(string html)
        {
            if (html == null) return "";
            string text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>\s*", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }
    }

    /// <summary>
    /// WebBrowser 的文档
    /// </summary>
    public sealed class HtmlDocument
    {
        private WebBrowser _Browser;
        private HtmlElement _Body;

        internal HtmlDocument(WebBrowser browser)
        {
            _Browser = browser;
            _Body = new HtmlElement(this);
        }

        /// <summary>
        /// 文档的 body
        /// </summary>
        public HtmlElement Body
        {
            get { return _Body; }
        }

        /// <summary>
        /// 向文档追加 HTML
        /// </summary>
        public void Write(string text)
        {
            _Body.InnerHtml = _Body.InnerHtml + text;
        }

        internal void Show()
        {
            _Browser.ShowHtml(_Body.InnerHtml);
        }
    }

    /// <summary>
    /// 文档中的元素
    /// </summary>
    public sealed class HtmlElement
    {
        private HtmlDocument _Document;
        private string _InnerHtml = "";

        internal HtmlElement(HtmlDocument document)
        {
            _Document = document;
        }

        /// <summary>
        /// 元素内的 HTML；设置后立即显示
        /// </summary>
        public string InnerHtml
        {
            get { return _InnerHtml; }
            set
            {
                _InnerHtml = value ?? "";
                _Document.Show();
            }
        }
    }
}
