/*
 * Emits client-side JavaScript into whichever ASP.NET Page is handling the current request. Every
 * helper goes through AddJs or AddStartupJs, which find the page from HttpContext, do nothing
 * outside a page request, and register each key only once, so repeated calls emit a script a
 * single time. Helpers that return onclick or link text first register the function that text
 * calls. Every string placed inside a script literal goes through Quote. Several device and picker
 * helpers register minimal functions or nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 在当前页面注册客户端脚本
        /// </summary>
        public static class JScript
        {
            static Page CurrentPage
            {
                // This is null when there is no HTTP context or the handler is not a Page, and the
                // registration helpers then return without doing anything.
                get { return HttpContext.Current == null ? null : HttpContext.Current.Handler as Page; }
            }

            static string Quote(string s)
            {
                // JavaScriptStringEncode escapes quotes, backslashes and control characters but
                // adds no surrounding quotes, so callers put the result inside single quotes
                // themselves; null becomes an empty string.
                return HttpUtility.JavaScriptStringEncode(s ?? "");
            }

            #region 注册
            /// <summary>
            /// 注册脚本块（同一个键只注册一次，键为空时以内容为键）
            /// </summary>
            public static void AddJs(string key, string script)
            {
                Page page = CurrentPage;
                if (page == null) return;
                // With no key, the script text's hash prefixed with "__mt_" becomes the key, so
                // identical unnamed scripts are registered only once.
                if (string.IsNullOrEmpty(key)) key = "__mt_" + Tools.GetHashCode(script ?? "");
                if (!page.ClientScript.IsClientScriptBlockRegistered(typeof(Page), key))
                {
                    // Keys are scoped to typeof(Page), and the final true makes ASP.NET wrap the
                    // text in script tags.
                    page.ClientScript.RegisterClientScriptBlock(typeof(Page), key, script ?? "", true);
                }
            }

            /// <summary>
            /// 注册在页面载入完成后执行的脚本
            /// </summary>
            public static void AddStartupJs(string key, string script)
            {
                Page page = CurrentPage;
                if (page == null) return;
                if (string.IsNullOrEmpty(key)) key = "__mt_" + Tools.GetHashCode(script ?? "");
                // Startup scripts are written at the end of the form, after the page's elements,
                // which is why AddressInit and Show can reach those elements.
                if (!page.ClientScript.IsStartupScriptRegistered(typeof(Page), key))
                {
                    page.ClientScript.RegisterStartupScript(typeof(Page), key, script ?? "", true);
                }
            }

            /// <summary>
            /// 提示信息后转到指定地址
            /// </summary>
            public static void Show(string message, string url)
            {
                // The key is fixed, so only the first Show in a request takes effect; message and
                // url are escaped before they go into the quoted literals.
                AddStartupJs("__mt_show", string.Format("alert('{0}');location.href='{1}';", Quote(message), Quote(url)));
            }
            #endregion

            #region 基本函数
            /// <summary>
            /// 页面公用函数：__mt_location(地址)；mt_prompt(提示, 图标类型)：Message 的脚本方式（MessageMode.Script）所调用，如手机页一样以 alert 提示；
            /// delete_confirm(按钮, 提示)：Rs.Messages.确定删除、确定执行等按钮的确认，取消时返回 false；
            /// onClickLink、onClickOpenLink(链接, 地址)：打开地址，在框架页（frame/UserLoginInfo，有 openmenu）中载入其主框架（页面以 parent.parent.onClickLink 调用），否则转到该地址
            /// </summary>
            public static void RegFunction()
            {
                // All five functions go in as one block. onClickLink checks for window.openmenu
                // when clicked, so the same markup works both inside and outside the framed
                // layout.
                AddJs("__mt_function", "function __mt_location(url){ location.href = url; } function mt_prompt(msg, type){ alert(msg); } function delete_confirm(o, msg){ return confirm(msg); }"
                    + " function onClickLink(a, url){ if (window.openmenu) openmenu(null, url); else location.href = url; } function onClickOpenLink(a, url){ onClickLink(a, url); }");
            }

            /// <summary>
            /// 页面公用函数与站点虚拟目录
            /// </summary>
            public static void RegBaseFunction()
            {
                RegFunction();
                RegPath();
            }

            /// <summary>
            /// 站点虚拟目录：__mt_path
            /// </summary>
            public static void RegPath()
            {
                AddJs("__mt_path", string.Format("var __mt_path = '{0}';", Quote(SystemVirtualPath)));
            }

            /// <summary>
            /// 服务器当前时间：__mt_now
            /// </summary>
            public static void CurTime()
            {
                // This is milliseconds since the Unix epoch in UTC, the number form the JavaScript
                // Date constructor takes, so the browser shows the server's moment in its own time
                // zone.
                AddJs("__mt_curtime", string.Format("var __mt_now = new Date({0});", (long)(cDateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds));
            }

            /// <summary>
            /// 弹出窗口函数：openwindow(地址, 窗口名, 宽, 高, 滚动条)
            /// </summary>
            public static void regWin()
            {
                // The window is centred from the screen size: on a screen 1920 wide with w of 800,
                // left is 560. name defaults to _blank and scrollbars to yes.
                AddJs("__mt_regWin", "function openwindow(url,name,w,h,s){ var l=(screen.width-w)/2, t=(screen.height-h)/2; return window.open(url,name||'_blank','width='+w+',height='+h+',left='+l+',top='+t+',resizable=yes,scrollbars='+(s||'yes')); }");
            }

            /// <summary>
            /// 弹出窗口函数（地址以 Base64 传递）：__mt_openWin64(地址, 宽, 高)
            /// </summary>
            public static void regWin64()
            {
                regWin();
                // __mt_openWin64 calls openwindow, which is why regWin runs first.
                AddJs("__mt_regWin64", "function __mt_openWin64(url,w,h){ return openwindow(url,'_blank',w,h); }");
            }

            /// <summary>
            /// 打开窗口的脚本，用于 onclick
            /// </summary>
            public static string OpenWin(string url, int width, int height, bool center)
            {
                regWin();
                // The trailing return false stops the default navigation or postback of the link
                // or button once the window has opened.
                return string.Format("openwindow('{0}','_blank',{1},{2});return false;", Quote(url), width, height);
            }

            /// <summary>
            /// 打开窗口的链接地址，用于 NavigateUrl
            /// </summary>
            public static string OpenWin64(string url, int width, int height, bool center)
            {
                regWin64();
                // Both functions are registered before the link text is returned, so a page that
                // only uses this link still gets them.
                return string.Format("javascript:__mt_openWin64('{0}',{1},{2});", Quote(url), width, height);
            }

            /// <summary>
            /// 提醒消息检查函数
            /// </summary>
            public static void regRemindJS()
            {
                RegPath();
            }

            /// <summary>
            /// 异步请求函数：__mt_ajax(地址, 回调)
            /// </summary>
            public static void AJAX33()
            {
                // Only a GET that ends with status 200 reaches the callback; other statuses and
                // network failures call nothing.
                AddJs("__mt_ajax", "function __mt_ajax(url,fn){ var x=new XMLHttpRequest(); x.onreadystatechange=function(){ if(x.readyState==4&&x.status==200&&fn) fn(x.responseText); }; x.open('GET',url,true); x.send(null); }");
            }

            /// <summary>
            /// 旧版浏览器兼容（不再需要）
            /// </summary>
            public static void RegIE6()
            {
            }
            #endregion

            #region 输入
            /// <summary>
            /// 日期输入：日历控件库不在站点中，日期框作为普通输入框使用
            /// </summary>
            public static void wpCalendar()
            {
                // showCalendar exists so that markup calling it runs without error, and returning
                // true leaves the input's default behaviour alone.
                AddJs("__mt_calendar", "function showCalendar(o){ return true; }");
            }

            /// <summary>
            /// 日期输入（同 wpCalendar）
            /// </summary>
            public static void swCalendar()
            {
                wpCalendar();
            }

            /// <summary>
            /// 省市区选择的默认选值：选择控件库不在站点中，省、市、区下拉框（ddlProvince、ddlCity、ddlArea）只列出并选中所给的值，保存时随表单提交
            /// </summary>
            public static void AddressInit(string province, string city, string area)
            {
                // Doubled braces are string.Format escapes for literal JavaScript braces. v holds
                // pairs of element id and value; each non-empty value is added as a new option
                // that is both default-selected and selected, and missing elements are skipped.
                AddStartupJs("__mt_addressInit", string.Format("(function(){{var v=['ddlProvince','{0}','ddlCity','{1}','ddlArea','{2}'];for(var i=0;i<v.length;i+=2){{var s=document.getElementById(v[i]);if(s&&v[i+1])s.options.add(new Option(v[i+1],v[i+1],true,true));}}}})();",
                    Quote(province), Quote(city), Quote(area)));
            }

            /// <summary>
            /// 输入框字数提示（显示在输入框后）
            /// </summary>
            public static void CheckLen(TextBox textBox)
            {
                CheckLen(textBox, textBox.ClientID + "_len");
            }

            /// <summary>
            /// 输入框字数提示，显示在指定编号的元素中
            /// </summary>
            public static void CheckLen(TextBox textBox, string tipID)
            {
                // The tip span is created beside the textbox, under the given id, the first time a
                // key is released, and is reused after that; the count is the raw length of the
                // value.
                AddJs("__mt_checklen", "function __mt_checkLen(o,id){ var e=document.getElementById(id); if(!e){ e=document.createElement('span'); e.id=id; o.parentNode.insertBefore(e,o.nextSibling); } e.innerHTML='已输入'+o.value.length+'字'; }");
                // Assigning onkeyup replaces any onkeyup already in the control's Attributes.
                textBox.Attributes["onkeyup"] = string.Format("__mt_checkLen(this,'{0}')", Quote(tipID));
            }

            /// <summary>
            /// 输入框字数提示（有最大长度时显示剩余字数）
            /// </summary>
            public static void StringLenTips(TextBox textBox)
            {
                CheckLen(textBox);
            }

            /// <summary>
            /// 照片按比例显示：autoImage(图片)
            /// </summary>
            public static void autoImage(string width, string height)
            {
                // The image keeps its proportions by setting only one side: one wider in
                // proportion than the w×h box gets width w, otherwise height h, so a 400×200 image
                // in a 100×100 box gets width 100.
                AddJs("__mt_autoImage", string.Format("function autoImage(img){{ var w={0}, h={1}; if(img.width/img.height > w/h){{ img.width=w; }} else {{ img.height=h; }} }}", Tools.GetInt(width), Tools.GetInt(height)));
            }

            /// <summary>
            /// 摄像头拍照插件（设备插件不随站点提供）
            /// </summary>
            public static void RegisteredAvicap()
            {
            }

            /// <summary>
            /// 指纹仪插件（设备插件不随站点提供）
            /// </summary>
            public static void RegisteredFinger()
            {
            }

            /// <summary>
            /// 注册打开本地打印客户端的脚本：VerifyPlugins()（客户端经 cytania:// 或 velleren:// 协议打开，网页中无从检查，总为真）
            /// 与 __mt_Link(地址)（转到该协议地址）；Report/Photograph 以它们把报表交给打印客户端
            /// </summary>
            public static void VerifyPlugins()
            {
                // VerifyPlugins always returns true, and __mt_Link sets the window's location to
                // the given address.
                AddJs("__mt_VerifyPlugins", "function VerifyPlugins(){ return true; } function __mt_Link(url){ window.location.href = url; }");
            }
            #endregion

            #region 打印
            /// <summary>
            /// 签到后询问是否打印：__mt_printConfirm(考勤号)
            /// </summary>
            public static void Print_Confirm(int reportID)
            {
                // reportID and the site path are fixed in the function when it is registered, and
                // only the id is appended at call time; because the key is fixed, a second call in
                // the same request keeps the first reportID.
                AddJs("__mt_printConfirm", string.Format("function __mt_printConfirm(id){{ if(confirm('是否打印？')) window.open('{0}Report/GetPreview.aspx?ReportID={1}&KeyID='+id); }}", Quote(SystemVirtualPath), reportID));
            }

            /// <summary>
            /// 签到后自动打印：AutoPrint(考勤号)
            /// </summary>
            public static void Print_Auto(int reportID)
            {
                AddJs("__mt_printAuto", string.Format("function AutoPrint(id){{ window.open('{0}Report/GetPreview.aspx?ReportID={1}&KeyID='+id); }}", Quote(SystemVirtualPath), reportID));
            }

            /// <summary>
            /// 录入单据后询问是否打印
            /// </summary>
            public static void InputBillAfterAskPrint(int reportID, long billID)
            {
                // This runs as a startup script, so the prompt appears once the page has loaded;
                // reportID and billID go into the URL as they are.
                AddStartupJs("__mt_billprint", string.Format("if(confirm('是否打印单据？')) window.open('{0}Report/GetPreview.aspx?ReportID={1}&KeyID={2}');", Quote(SystemVirtualPath), reportID, billID));
            }
            #endregion
        }
    }
}
