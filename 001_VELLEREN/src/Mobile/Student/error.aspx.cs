/*
 * Builds the error message for the student pages from one of three sources: a missing-file path,
 * explicit text or a numeric code in the query string, or the last recorded exception. For an
 * exception it decides whether the bug report button stays visible and signs the student out on
 * code 401. It also stores a report in the cache and writes a log entry before showing the encoded
 * message. The whole load sits inside a catch that discards any failure and leaves whatever was
 * already set on the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace VELLEREN.Mobile.Student

{
    public class Error : staticStudentInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label labMessage;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSendBUG;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // aspxerrorpath is the value ASP.NET adds when it redirects to a custom error
                // page; the path is HTML-encoded before display.
                if (!string.IsNullOrEmpty(Request.QueryString["aspxerrorpath"]))
                {
                    this.labMessage.Text = "找不到文件：" + Server.HtmlEncode(Request.QueryString["aspxerrorpath"]);
                }
                // Explicit text or a code hides the bug report button and replaces any
                // missing-file message set above.
                if (!string.IsNullOrEmpty(Request.QueryString["text"]) ||
                    !string.IsNullOrEmpty(Request.QueryString["code"]))
                {
                    this.btnSendBUG.Visible = false;
                    // QueryString lookups ignore case, so "text" and "Text" read the same value.
                    // The text is encoded first, and then only the [li] and [/li] markers are
                    // turned back into list tags.
                    if(!string.IsNullOrEmpty(Request.QueryString["text"]))
                        this.labMessage.Text = Server.HtmlEncode(Request.QueryString["Text"].ToString()).Replace("[li]", "<li>").Replace("[/li]", "</li>");
                    else this.labMessage.Text = GetMsg(swq.Tools.GetInt(Request.QueryString["code"]));
                }
                else
                {
                    // Without a query message, the error returned by swq.LastError is shown; if
                    // that is null, nothing is written.
                    Exception ex = swq.LastError;
                    if (ex != null)
                    {
                        if (!StuInfo.Login)
                        {
                            this.btnSendBUG.Visible = false;
                        }
                        // An exception can hide the bug report button through a Send flag of false
                        // in its Data.
                        if (ex.Data.Contains("Send"))
                        {
                            bool send = (bool)ex.Data["Send"];
                            if (!send)
                            {
                                this.btnSendBUG.Visible = false;
                            }
                        }
                        if (ex.Data.Contains("Code"))
                        {
                            int code = (int)ex.Data["Code"];
                            // Code 401 in the exception's Data signs the student out.
                            if (code == 401)
                            {
                                StuInfo.Quit();
                            }
                        }
                        string StrMsg = null;
                        // The inner exception's message is used when there is one, otherwise the
                        // outer one.
                        if (ex.InnerException != null)
                        {
                            StrMsg = ex.InnerException.Message;
                        }
                        else
                        {
                            StrMsg = ex.Message;
                        }

                        // An inner FormatException whose message mentions DateTime is replaced by
                        // a date-format message and hides the button; any other format message is
                        // shown as it is.
                        if (ex.InnerException is FormatException)
                        {
                            string text = ((FormatException)ex.InnerException).Message;
                            if (text.Contains("DateTime"))
                            {
                                this.btnSendBUG.Visible = false;
                                StrMsg = "日期格式错误，请输入正确的格式！";
                            }
                            else
                            {
                                StrMsg = text;
                            }
                        }
                        // The cache key includes swq.Partition, so each partition keeps its own
                        // latest report of the referring page and the full exception text.
                        Cache["caBug" + swq.Partition] = "出错页面：" + (Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()) + "。原因： " + ex.ToString();
                        if (StuInfo.Login)
                        {
                            // For a signed-in student the value SetLog returns is appended to the
                            // message. Otherwise the error is logged without student details and
                            // nothing is appended.
                            StrMsg += swq.Web.SetLog(StuInfo.StudentName, StuInfo.StudentID, Request.UserHostAddress, Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString(), ex);
                        }
                        else
                        {
                            swq.Web.SetLog(ex);
                        }
                        // Encoding happens last, so the appended log text is encoded as well.
                        this.labMessage.Text = Server.HtmlEncode(StrMsg);

                       
                    }
                }
            }
            catch { }
        }

        private string GetMsg(int code)
        {
            // The MacCode value is appended to the messages for codes 300, 301 and 304 to 306.
            string mac = Chl.MacCode.ToString();
            switch (code)
            {
                case 200:
                    return "API权限不足。";
                case 201:
                    return "版本不支持此功能。";
                case 202:
                    return "帐号或密码错误。";
                case 300:
                    return "班级人数超过了试用版限制。code:" + mac;
                case 301:
                    return "学员人数超过了试用版限制。code:" + mac;
                case 302:
                    return "在线人数过多！";
                case 303:
                    return "校区数超出授权范围！";
                case 304:
                    return "授权码已过期！code:" + mac;
                case 305:
                    return "授权码不正确！code:" + mac;
                case 306:
                    return "软件未授权！code:" + mac;
                case 307:
                    // Codes 307 to 312 decode stored base64 text as UTF-8 instead of using a fixed
                    // message.
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter001);
                case 308:
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter002);
                case 309:
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter007);
                case 310:
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter008);
                case 311:
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter009);
                case 312:
                    return swq.Tools.DecodeBase64("utf-8", db.Parameter010);
                case 400:
                    return "请勿重复提交！";
                case 401:
                    return "帐号已被他人登录！";
                case 402:
                    return "服务器日期不正确！";
            }
            // Any code not listed gives an empty message.
            return "";
        }
    }
}
