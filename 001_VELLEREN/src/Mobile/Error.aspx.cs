/*
 * Renders the mobile error page from one of three sources: a missing-file path in aspxerrorpath,
 * an explicit text or numeric code in the query string, or the last exception kept in
 * swq.LastError. For an exception it reads flags from exception.Data to hide the bug-report button
 * or sign the user out, and picks the message to show. It also caches a full report under "caBug"
 * plus swq.Partition for SendBug.aspx and logs it for signed-in users. Everything runs inside a
 * catch-all, so a failure here leaves the label as far as it got.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Security;
using System.Web.SessionState;
using VELLEREN;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile{
	public partial class Error : m.errorUserInfo
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
            try
            {
                if (!string.IsNullOrEmpty(Request.QueryString["aspxerrorpath"]))
                {
                    // The path is HTML-encoded; a text, code or exception message set below
                    // replaces it.
                    labMessage.Text = "找不到文件：" + Server.HtmlEncode(Request.QueryString["aspxerrorpath"]);
                }

                // text wins over code. Request.QueryString keys are case-insensitive, so "Text"
                // reads the same value. Encoding runs before the [li] markers are swapped, so
                // those list tags are the only markup that survives.
                if (!string.IsNullOrEmpty(Request.QueryString["text"]) || !string.IsNullOrEmpty(Request.QueryString["code"]))//不是异常产生的错误信息
                {
                    btnSendBUG.Visible = false;
                    if (!string.IsNullOrEmpty(Request.QueryString["text"]))
                        labMessage.Text = Server.HtmlEncode(Request.QueryString["Text"].ToString()).Replace("[li]", "<li>").Replace("[/li]", "</li>");
                    else
                        labMessage.Text = GetMsg(swq.Tools.GetInt(Request.QueryString["code"]));
                }
                else
                {
                    Exception exception = swq.LastError;
                    if (exception != null)
                    {
                        // The bug-report button is hidden for anonymous visitors and for
                        // exceptions flagged Data["Send"]=false, such as the disabled-account
                        // error raised by Consult.aspx.
                        if (!UserInfo.Login)
                        {
                            btnSendBUG.Visible = false;
                        }

                        if (exception.Data.Contains("Send"))
                        {
                            // A Send value that is not a bool, or a Code that is not an int, makes
                            // the cast throw; the outer catch swallows it and the label stays
                            // unset.
                            bool send = (bool)exception.Data["Send"];
                            if (!send)
                            {
                                btnSendBUG.Visible = false;
                            }
                        }
                        if (exception.Data.Contains("Code"))
                        {
                            int code = (int)exception.Data["Code"];
                            // Code 401 signs the current user out; GetMsg words the same code as
                            // the account being logged in by someone else.
                            if (code == 401)
                            {
                                UserInfo.Quit();
                            }
                        }

                        // The inner exception's message is used whenever there is one, else the
                        // outer message.
                        string ex = null;
                        if (exception.InnerException != null)
                        {
                            ex = exception.InnerException.Message;
                        }
                        else
                        {
                            ex = exception.Message;
                        }

                        // A FormatException whose text mentions DateTime becomes a fixed
                        // date-format hint and hides the button; any other FormatException shows
                        // its own message.
                        if (exception.InnerException is FormatException)
                        {
                            string err = ((FormatException)exception.InnerException).Message;
                            if (err.Contains("DateTime"))
                            {
                                btnSendBUG.Visible = false;
                                ex = "日期格式错误，请输入正确的格式！";
                            }
                            else
                            {
                                ex = err;
                            }
                        }

                        // The report is stored for every exception, signed in or not; SendBug.aspx
                        // reads this key and removes it after a successful send.
                        Cache["caBug" + swq.Partition] = "出错页面：" + (Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()) +
                            "。原因： " + exception.ToString();

                        if (UserInfo.Login)
                        {
                            // Whatever SetLog returns is appended to the displayed text.
                            ex += swq.Web.SetLog(UserInfo.TrueName, UserInfo.UserID, Request.UserHostAddress, (Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()), exception);
                        }

                        labMessage.Text = Server.HtmlEncode(ex);
                    }
                }
            }
            catch { }
		}

        /// <summary>
        /// Maps license, permission and state codes to fixed text. Codes 300 to 306 append the
        /// MacCode value, 307 to 312 return db parameters decoded as UTF-8 Base64, and an unknown
        /// code yields an empty string.
        /// </summary>
        private string GetMsg(int code)
        {
            string mac = Chl.MacCode.ToString();
            switch (code)
            {
                case 200: return "API权限不足。";
                case 201: return "版本不支持此功能。";
                case 202: return "帐号或密码错误。";

                case 300: return "班级人数超过了试用版限制。code:" + mac;
                case 301: return "学员人数超过了试用版限制。code:" + mac;
                case 302: return "在线人数过多！";
                case 303: return "校区数超出授权范围！";
                case 304: return "授权码已过期！code:" + mac;
                case 305: return "授权码不正确！code:" + mac;
                case 306: return "软件未授权！code:" + mac;

                case 307: return swq.Tools.DecodeBase64("utf-8", db.Parameter001);
                case 308: return swq.Tools.DecodeBase64("utf-8", db.Parameter002);
                case 309: return swq.Tools.DecodeBase64("utf-8", db.Parameter007);
                case 310: return swq.Tools.DecodeBase64("utf-8", db.Parameter008);
                case 311: return swq.Tools.DecodeBase64("utf-8", db.Parameter009);
                case 312: return swq.Tools.DecodeBase64("utf-8", db.Parameter010);

                case 400: return "请勿重复提交！";
                case 401: return "帐号已被他人登录！";
                case 402: return "服务器日期不正确！";
                default: return "";
            }
        }

        /// <summary>
        /// This empty override means the base page_LoadComplete logic does not run for this page.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
	}
}
