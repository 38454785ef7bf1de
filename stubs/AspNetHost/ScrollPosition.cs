/*
 * Every request whose handler is a Page gets a PreRenderComplete handler that calls Register. The
 * script is therefore emitted once per rendered page, after the page's own code has set
 * MaintainScrollPositionOnPostBack.
 */
using System;
using System.Web;
using System.Web.UI;

namespace VELLEREN.Host
{
    /// <summary>
    /// ASP.NET 主机的替身部分：页面保持滚动位置（MaintainScrollPositionOnPostBack，VELLEREN.Web.UI.Page 给每个页面打开）时，
    /// .NET 把表单的 onsubmit 换成 WebForm_SaveScrollPositionOnSubmit，它返回原 onsubmit（验证控件的 WebForm_OnSubmit）的结果，
    /// 验证不通过时不提交（如 Search/PostSearch 未填主题、Mobile/SMS/SendToUser 未选类别）；Mono 换成的函数不返回这个结果，
    /// 没有 ScriptManager 的页面验证不通过也照样提交，而页面代码不查 IsValid，就照样保存、发送。
    /// 本模块在页面呈现前以 Mono 的同一键先登记 .NET 那样返回结果的脚本（同键的登记以先者为准），在 Web.config 的 httpModules 中登记。
    /// </summary>
    public class ScrollPositionModule : IHttpModule
    {
        #region IHttpModule
        /// <summary>
        /// 页面执行前挂上其 PreRenderComplete
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.PreRequestHandlerExecute += (sender, e) =>
            {
                Page page = ((HttpApplication)sender).Context.Handler as Page;
                if (page != null) page.PreRenderComplete += (s, a) => Register((Page)s);
            };
        }

        public void Dispose()
        {
        }
        #endregion

        #region 登记脚本
        /// <summary>
        /// 登记保持滚动位置的脚本（异步回发不呈现页面，不登记）
        /// </summary>
        public static void Register(Page page)
        {
            ScriptManager sm = ScriptManager.GetCurrent(page);
            if (!page.MaintainScrollPositionOnPostBack || (sm != null && sm.IsInAsyncPostBack)) return;
            string script = "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n"
                + "theForm.oldSubmit = theForm.submit;\r\n"
                + "theForm.submit = function () { window.WebForm_SaveScrollPositionSubmit(); }\r\n"
                + "theForm.oldOnSubmit = theForm.onsubmit;\r\n"
                + "theForm.onsubmit = function () { return window.WebForm_SaveScrollPositionOnSubmit(); }\r\n"
                + (page.IsPostBack ? "theForm.oldOnLoad = window.onload;\r\nwindow.onload = function () { window.WebForm_RestoreScrollPosition (); };\r\n" : "")
                + "//]]>\r\n</script>\r\n";
            page.ClientScript.RegisterStartupScript(typeof(Page), "MaintainScrollPositionOnPostBackStartup", script);
        }
        #endregion
    }
}
