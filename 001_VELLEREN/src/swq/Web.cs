/*
 * Helpers for web pages: selecting list items with a fallback for values no longer listed, wiring
 * the dictionary popup to text boxes, redirects built around the geturl return-address parameter,
 * and hiding grid command buttons by CommandName. They also cover browser detection, a few display
 * texts, starting the background clocks and appending exception text to daily log files.
 * PathAndQuery produces the encoded current address that pages pass on as geturl; Goto() later
 * returns to it, and GotoUrl carries it to the next page.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 页面帮助：列表定位、跳转、表格按钮、异常日志
        /// </summary>
        public static partial class Web
        {
            #region 列表定位
            /// <summary>
            /// Normalises values so database fields match ListItem values: null or DBNull becomes
            /// "", true becomes "1", and " 12 " becomes "12".
            /// </summary>
            static string ToValue(object value)
            {
                if (value == null || value is DBNull) return "";
                if (value is bool) return (bool)value ? "1" : "0";
                return value.ToString().Trim();
            }

            /// <summary>
            /// 选中值等于 value 的项；没有此项（如查询串未给出）时保留原来的选择
            /// </summary>
            public static void Selected(ListControl list, object value)
            {
                string v = ToValue(value);
                ListItem item = list.Items.FindByValue(v);
                // ClearSelection runs only after the item is found. It is needed because a
                // DropDownList throws when more than one item is selected, and a ListBox would
                // otherwise keep the old selection.
                if (item == null) return;
                list.ClearSelection();
                item.Selected = true;
            }

            /// <summary>
            /// 选中值等于 value 的项；列表中已没有此值（如已删除或锁定的历史记录）时加入此值再选中
            /// </summary>
            public static void Selected(ListControl list, object value, HistoryKeys key)
            {
                // The text of any added item comes from HistoryName, so a value no longer in the
                // list shows its name rather than its bare number.
                Selected(list, value, HistoryName(key, value), true);
            }

            /// <summary>
            /// 历史记录的名称：按键从其表中取名称（如 CourseID → Course.CourseName），取不到时为值本身
            /// </summary>
            private static object HistoryName(HistoryKeys key, object value)
            {
                // Derives the lookup from the key name: CourseID gives key column CourseID, table
                // Course and column CourseName. Math.Max keeps Substring from failing for names
                // shorter than two characters.
                string id = key.ToString(), table = id.Substring(0, Math.Max(0, id.Length - 2)), name = table + "Name";
                switch (key)
                {
                    case HistoryKeys.UserID:
                        table = "Users";
                        name = "TrueName";
                        break;
                    // The table stays PotCourse (from PotCourseID), but the key and name columns
                    // become CourseID and CourseName.
                    case HistoryKeys.PotCourseID:
                        id = "CourseID";
                        name = "CourseName";
                        break;
                    case HistoryKeys.PayMethodName:
                    case HistoryKeys.Add:
                    case HistoryKeys.StuCourseID:
                    case HistoryKeys.UseScope:
                        // These keys have no name lookup, so the value itself is used as the text.
                        return value;
                }
                // An empty value skips the database query.
                if (ToValue(value) == "") return value;
                string text = Convert.ToString(db.GetValue(table, name, id, value));
                // Convert.ToString turns null into "", so a missing row falls back to the value.
                return text == "" ? value : text;
            }

            /// <summary>
            /// 选中值等于 value 的项；没有此项且 add 为 true 时加入以 text 为文字的项再选中
            /// </summary>
            public static void Selected(ListControl list, object value, object text, bool add)
            {
                string v = ToValue(value);
                Selected(list, v);
                // Adds an item only if the earlier Selected found nothing, add is true and the
                // value is non-empty, so a blank item is never added.
                if (list.Items.FindByValue(v) == null && add && v != "")
                {
                    ListItem item = new ListItem(ToValue(text), v);
                    list.Items.Add(item);
                    list.ClearSelection();
                    item.Selected = true;
                }
            }
            #endregion

            #region 字典
            /// <summary>
            /// 文本框取得焦点时打开某类字典（页面上的 UserCol/Dictionary 控件的 OpenDictionarys），选中的词填入文本框
            /// </summary>
            public static void setDictionary(TextBox tbx, int DictionaryType)
            {
                // The page must provide the OpenDictionarys and CloseDictionarys script functions;
                // the type is written into the script as a number.
                tbx.Attributes["onfocus"] = "OpenDictionarys(this," + DictionaryType + ")";
                tbx.Attributes["onblur"] = "CloseDictionarys()";
            }

            /// <summary>
            /// 同上，以字典类别的名称给出
            /// </summary>
            public static void setDictionary(TextBox tbx, DictionaryItems DictionaryType)
            {
                setDictionary(tbx, (int)DictionaryType);
            }
            #endregion

            #region 跳转
            /// <summary>
            /// 当前地址（路径与查询字符串，已编码），用作返回地址参数 geturl
            /// </summary>
            public static string PathAndQuery()
            {
                // Encoded so the whole address fits into one parameter value: "/a.aspx?x=1&y=2"
                // becomes "%2fa.aspx%3fx%3d1%26y%3d2".
                return HttpUtility.UrlEncode(HttpContext.Current.Request.Url.PathAndQuery);
            }

            /// <summary>
            /// 当前页面的返回地址参数 geturl（已编码）
            /// </summary>
            public static string topPathAndQuery()
            {
                // QueryString values are already decoded by ASP.NET, so they are encoded again to
                // pass them on; a missing geturl gives "".
                return HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["geturl"] ?? "");
            }

            /// <summary>
            /// 返回：转到 geturl 参数指定的地址，没有时重新载入当前页
            /// </summary>
            public static void Goto()
            {
                HttpRequest request = HttpContext.Current.Request;
                string url = request.QueryString["geturl"];
                // Without geturl, the page redirects to its own address, which reloads it.
                Goto(string.IsNullOrEmpty(url) ? request.Url.PathAndQuery : url);
            }

            /// <summary>
            /// 转到地址（相对地址以当前页面所在目录为准，如手机登录页的 student/index.aspx 即 Mobile/student/index.aspx）
            /// </summary>
            public static void Goto(string url)
            {
                // Rewrites only relative addresses that contain a slash and ".aspx" after the
                // first character. From "/Mobile/login.aspx", "student/index.aspx" becomes
                // "/Mobile/student/index.aspx"; "index.aspx" without a slash is passed through
                // unchanged.
                if (!url.StartsWith("/") && !url.StartsWith(".") && !url.StartsWith("http", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("~") && url.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase) > 0 && url.Contains("/"))
                {
                    url = VirtualPathUtility.Combine(HttpContext.Current.Request.Path, url);
                }
                // Redirect with its default endResponse ends the request by throwing
                // ThreadAbortException, so code after a Goto call does not run.
                HttpContext.Current.Response.Redirect(url);
            }

            /// <summary>
            /// 转到地址参数 name（如 GetUrl2、topUrl：选班方式页之前的页面）所指的地址，没有时转到 url，都没有时同 Goto()
            /// </summary>
            public static void Goto(string name, string url)
            {
                string u = HttpContext.Current.Request.QueryString[name];
                if (string.IsNullOrEmpty(u)) u = url;
                // Empty values fall through in order: the named parameter, then url, then geturl
                // or a reload.
                if (string.IsNullOrEmpty(u)) Goto(); else Goto(u);
            }

            /// <summary>
            /// 转到地址，并带上当前页面的返回地址参数；地址为空时重新打开当前页面
            /// </summary>
            public static void GotoUrl(string url)
            {
                // An empty url reloads the page with its raw address, and the method returns
                // without adding geturl.
                if (string.IsNullOrEmpty(url)) { HttpContext.Current.Response.Redirect(HttpContext.Current.Request.RawUrl); return; }
                string back = HttpContext.Current.Request.QueryString["geturl"];
                if (!string.IsNullOrEmpty(back))
                {
                    // Uses & when the target already has a query string, so "b.aspx?id=1" becomes
                    // "b.aspx?id=1&geturl=...".
                    url += (url.Contains("?") ? "&" : "?") + "geturl=" + HttpUtility.UrlEncode(back);
                }
                HttpContext.Current.Response.Redirect(url);
            }
            #endregion

            #region 表格按钮
            /// <summary>
            /// Recurses into child controls because buttons in template fields sit inside nested
            /// containers; matching buttons are hidden rather than removed, so the control tree
            /// keeps its shape.
            /// </summary>
            static void HideCommand(Control container, string commandName)
            {
                foreach (Control c in container.Controls)
                {
                    IButtonControl b = c as IButtonControl;
                    if (b != null && string.Equals(b.CommandName, commandName, StringComparison.OrdinalIgnoreCase))
                    {
                        c.Visible = false;
                    }
                    if (c.HasControls()) HideCommand(c, commandName);
                }
            }

            /// <summary>
            /// 隐藏行中的删除按钮（CommandName 为 Delete）
            /// </summary>
            public static void VisualDelButtons(Control row)
            {
                HideCommand(row, "Delete");
            }

            /// <summary>
            /// 隐藏行中的编辑按钮（CommandName 为 Edit）
            /// </summary>
            public static void VisualEditButtons(Control row)
            {
                HideCommand(row, "Edit");
            }

            /// <summary>
            /// 隐藏行中的查看按钮（CommandName 为 Select）
            /// </summary>
            public static void VisualShowButtons(Control row)
            {
                HideCommand(row, "Select");
            }

            /// <summary>
            /// 按权限显示行中的编辑与删除按钮：没有权限的隐藏
            /// </summary>
            public static void VisualButtons(Control row, bool edit, bool del)
            {
                // Only hides; passing true leaves buttons as they are and never shows a button
                // hidden earlier.
                if (!del) VisualDelButtons(row);
                if (!edit) VisualEditButtons(row);
            }

            /// <summary>
            /// 行是否处于编辑状态
            /// </summary>
            public static bool IsEdit(GridViewRow row)
            {
                // RowState is a flag set that can combine Edit with Alternate, so equality would
                // miss edited alternate rows.
                return (row.RowState & DataControlRowState.Edit) == DataControlRowState.Edit;
            }

            /// <summary>
            /// 按表头文字显示或隐藏表格列
            /// </summary>
            public static void ColumnVisible(GridView grid, string headerText, bool visible)
            {
                foreach (DataControlField field in grid.Columns)
                {
                    // Matching is exact and case-sensitive, and every column with that header
                    // changes.
                    if (field.HeaderText == headerText) field.Visible = visible;
                }
            }
            #endregion

            #region 其它
            /// <summary>
            /// 当前浏览器类型
            /// </summary>
            public static BrowserType CurrentBrowser()
            {
                string agent = (HttpContext.Current.Request.UserAgent ?? "").ToLower();
                // The more specific tokens are checked before the IE test, so an agent containing
                // both is classified by the specific token.
                if (agent.Contains("360se")) return BrowserType.se360;
                if (agent.Contains("metasr")) return BrowserType.SouGou;
                if (agent.Contains("msie") || agent.Contains("trident")) return BrowserType.IE;
                return BrowserType.Other;
            }

            /// <summary>
            /// 当前浏览器内核类型（IE 内核或其它）
            /// </summary>
            public static BrowserType CurrentBrowserKernel()
            {
                string agent = (HttpContext.Current.Request.UserAgent ?? "").ToLower();
                return (agent.Contains("msie") || agent.Contains("trident")) ? BrowserType.IE : BrowserType.Other;
            }

            /// <summary>
            /// 图片数据转为 data: 地址
            /// </summary>
            public static string GetBase64Photo(byte[] photo)
            {
                if (photo == null || photo.Length == 0) return "";
                // The data is always labelled JPEG regardless of its actual format.
                return "data:image/jpeg;base64," + Convert.ToBase64String(photo);
            }

            /// <summary>
            /// 课时包适用范围的文字
            /// </summary>
            public static string UseScopeText(int useScope)
            {
                switch (useScope)
                {
                    case 0:
                        return "本班课程";
                    case 1:
                        return "指定课程";
                    case 2:
                        return "指定单价";
                    case 3:
                        return "全部课程";
                    default:
                        // Values outside 0 to 3 give an empty string.
                        return "";
                }
            }

            /// <summary>
            /// 学员姓名后的状态标记：新学员、课时不足（按课时计的选班 QType 1）、已过期；纯文本，桌面页的列表框也照样显示
            /// </summary>
            public static string StuNameState(bool isNew, int qType, decimal lessons, decimal progress, object expiryDate)
            {
                StringBuilder sb = new StringBuilder();
                if (isNew) sb.Append("(新)");
                // Only applies when qType is 1. Example: lessons 10 and progress 10 leave 0, which
                // counts as insufficient.
                if (qType == 1 && lessons - progress <= 0) sb.Append("(课时不足)");
                // A non-DateTime expiry such as DBNull or null adds no mark.
                if (expiryDate is DateTime && (DateTime)expiryDate < cDateTime.Now) sb.Append("(已过期)");
                return sb.ToString();
            }

            /// <summary>
            /// 当前请求是否来自本站页面（Referer 的主机与当前主机相同）
            /// </summary>
            public static bool WithinRequest()
            {
                HttpRequest request = HttpContext.Current.Request;
                // A request without a Referer gives false; only host names are compared, not
                // scheme or port.
                return request.UrlReferrer != null && string.Equals(request.UrlReferrer.Host, request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// 本页只能从 page 页面（如 studentlist.aspx）进入：来源页面不是它时抛出异常
            /// </summary>
            public static void CallFromPage(string page)
            {
                Uri referrer = HttpContext.Current.Request.UrlReferrer;
                // Compares only the referrer's file name: "/admin/studentlist.aspx?id=3" gives
                // "studentlist.aspx", which matches page "studentlist.aspx" in any directory.
                if (referrer == null || !WithinRequest() || !string.Equals(System.IO.Path.GetFileName(referrer.AbsolutePath), page, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("请从 " + page + " 页面进入本页。");
                }
            }
            #endregion

            #region 微信时钟
            /// <summary>
            /// 启动微信发送时钟（未启动时），间隔为 seconds 秒
            /// </summary>
            public static void StartWXClock(int seconds)
            {
                if (WXSend.Timer == null)
                {
                    // After construction, WXSend.Timer is used directly on the next line.
                    new WXSend();
                }
                // Seconds below 1 are clamped, so 0 gives an interval of 1000 ms; an already
                // running clock only gets its interval changed.
                WXSend.Timer.Interval = Math.Max(1, seconds) * 1000;
            }

            /// <summary>
            /// 启动按设置开启而尚未运行的各时钟：短信发送、微信发送、提醒、异步数据
            /// </summary>
            public static void Clock()
            {
                // Each clock starts only while its Timer is null, so repeated calls do not create
                // duplicates. Its settings flags decide whether it starts, except for
                // AsyncDataClock, which always starts.
                if (SMSState && (smsSendMode == 1 || smsSendMode == 2) && SMSSend.Timer == null) new SMSSend();
                if (wx > 0 && WXSend.Timer == null) new WXSend();
                if (eventClock && EventClock.Timer == null) new EventClock();
                if (AsyncDataClock.Timer == null) new AsyncDataClock();
            }
            #endregion

            #region 异常日志
            /// <summary>
            /// 写入异常日志（站点 Log 目录下按日期命名的 .log 文件，异常日志页面列出）
            /// </summary>
            public static void SetLog(string message)
            {
                // Only IO and permission failures are swallowed, so a failed log write never
                // disturbs the caller; other exceptions still propagate.
                try
                {
                    string dir = System.IO.Path.Combine(SystemPhysicalPath, "Log");
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                    // One file per day, named by date, for example Log/2020-01-31.log.
                    string file = System.IO.Path.Combine(dir, cDateTime.Now.ToString("yyyy-MM-dd") + ".log");
                    // The lock makes concurrent requests in this process append one whole entry at
                    // a time instead of interleaving or failing on the shared file.
                    lock (typeof(Web))
                    {
                        File.AppendAllText(file, cDateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n" + message + "\r\n\r\n", Encoding.UTF8);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            /// <summary>
            /// 写入异常日志
            /// </summary>
            public static void SetLog(Exception exception)
            {
                if (exception == null) return;
                string url = "";
                if (HttpContext.Current != null)
                {
                    // Reading Request can throw HttpException where no request is available, for
                    // example during application start; the URL is then omitted.
                    try
                    {
                        url = HttpContext.Current.Request.Url.ToString() + "\r\n";
                    }
                    catch (HttpException)
                    {
                    }
                }
                SetLog(url + exception.ToString());
            }

            /// <summary>
            /// 写入异常日志；错误页把返回的文字接在提示之后，日志的内容只在日志中
            /// </summary>
            public static string SetLog(string userName, int userID, string ip, string url, Exception exception)
            {
                // Records user name with ID, IP, address and the full exception text on separate
                // lines.
                string text = string.Format("用户：{0}({1})\r\nIP：{2}\r\n地址：{3}\r\n{4}", userName, userID, ip, url, exception);
                SetLog(text);
                // Always returns an empty string, so the error page appends nothing and the
                // details stay only in the log file.
                return "";
            }
            #endregion
        }
    }
}
