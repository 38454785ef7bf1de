/*
 * Builds the error page from three sources, checked in order: a missing-file path in
 * aspxerrorpath, a custom text or numeric code from the query string, and the exception held in
 * swq.LastError. Each source sets labMessage and picks a themed icon. The custom branch returns
 * early, so exception handling is skipped. For exceptions, a report is stored in Cache under
 * "caBug" plus the partition, and SendBug later reads and removes it. GetMsg turns numeric codes
 * into messages and reveals btnReg for license codes. Clicking btnReg redirects to License.aspx.
 */
using System; 
using System.Linq; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using System.Web.UI.HtmlControls;

namespace VELLEREN
{
    public partial class Error : errorUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            imgIco.Attributes.Add("style", "margin:20px");
            try
            {
                #region 文件找不到
                // There is no return here, so a custom text or code, or a stored exception, can
                // later replace this message.
                if (!string.IsNullOrEmpty(Request.QueryString.Get("aspxerrorpath")))
                {
                    labMessage.Text = "找不到文件：" + Server.HtmlEncode(Request.QueryString.Get("aspxerrorpath"));
                }
                #endregion
                #region 自定义错误
                // The bug-report controls are hidden in this branch. When both are present, text
                // is used rather than code.
                if (!string.IsNullOrEmpty(Request.QueryString.Get("text")) || !string.IsNullOrEmpty(Request.QueryString.Get("code")))
                {
                    btnSendBUG.Visible = false;
                    labSendBUG.Visible = false;
                    // The text is HTML-encoded first. Only the [li] and [/li] markers are then
                    // turned back into list tags, so those are the only markup that reaches the
                    // page.
                    if (!string.IsNullOrEmpty(Request.QueryString.Get("text")))
                        labMessage.Text = Server.HtmlEncode(Request.QueryString.Get("Text").ToString()).Replace("[li]", "<li>").Replace("[/li]", "</li>");
                    else
                        labMessage.Text = GetMsg(swq.Tools.GetInt(Request.QueryString.Get("code")));

                    // Types 1 to 4 select the error, warning, tips and reminder icons. Any other
                    // number falls back to error, and a missing type shows reminder.
                    if (!string.IsNullOrEmpty(Request.QueryString.Get("type")))
                    {
                        switch (swq.Tools.GetInt(Request.QueryString.Get("type")))
                        {
                            case 1: imgIco.ImageUrl = accTheme("error/error.gif"); break;
                            case 2: imgIco.ImageUrl = accTheme("error/warning.gif"); break;
                            case 3: imgIco.ImageUrl = accTheme("error/tips.gif"); break;
                            case 4: imgIco.ImageUrl = accTheme("error/reminder.gif"); break;
                            default: imgIco.ImageUrl = accTheme("error/error.gif"); break;
                        }
                    }
                    else
                    {
                        imgIco.ImageUrl = accTheme("error/reminder.gif");
                    }
                    // Returns so the exception path below cannot replace the custom message or
                    // icon.
                    return;
                }
                #endregion
                // This is the default icon for the exception path. A Type entry in ex.Data may
                // replace it.
                imgIco.ImageUrl = accTheme("error/error.gif");
                // When no exception is stored, the page shows only the icon and any missing-file
                // message.
                Exception ex = swq.LastError;
                if (ex != null)
                {
                    if (!UserInfo.Login)
                    {
                        btnSendBUG.Visible = false;
                        labSendBUG.Visible = false;
                    }
                    #region 未知错误
                    // Send, Type and Code are optional entries in ex.Data. Their casts expect
                    // bool, ExceptionType and int. A value of another type throws into the empty
                    // catch, leaving the page only partly filled. Send set to false hides the
                    // report controls.
                    if (ex.Data.Contains("Send"))
                    {
                        bool s = (bool)ex.Data["Send"];
                        if (!s)
                        {
                            btnSendBUG.Visible = false;
                            labSendBUG.Visible = false;
                        }
                    }

                    if (ex.Data.Contains("Type"))
                    {
                        switch ((ExceptionType)ex.Data["Type"])
                        {
                            case ExceptionType.Error: imgIco.ImageUrl = accTheme("error/error.gif"); break;
                            case ExceptionType.Warning: imgIco.ImageUrl = accTheme("error/warning.gif"); break;
                            case ExceptionType.Tips: imgIco.ImageUrl = accTheme("error/tips.gif"); break;
                            case ExceptionType.Reminder: imgIco.ImageUrl = accTheme("error/reminder.gif"); break;
                            default: imgIco.ImageUrl = accTheme("error/error.gif"); break;
                        }
                    }

                    // Code 401 logs the current user out.
                    if (ex.Data.Contains("Code"))
                    {
                        int code = (int)ex.Data["Code"];
                        if (code == 401)
                        {
                            UserInfo.Quit();
                        }
                    }

                    // The inner exception's message is used before the outer one.
                    string message = null;
                    if (ex.InnerException != null)
                    {
                        message = ex.InnerException.Message;
                    }
                    else
                    {
                        message = ex.Message;
                    }
                    // A FormatException that mentions DateTime is replaced by a fixed date-format
                    // prompt, and the report controls are hidden. Other FormatExceptions show
                    // their own message.
                    if (ex.InnerException is System.FormatException)
                    {
                        string m = ((System.FormatException)ex.InnerException).Message;
                        if (m.Contains("DateTime"))
                        {
                            btnSendBUG.Visible = false;
                            labSendBUG.Visible = false;
                            message = "日期格式错误，请输入正确的格式！";
                        }
                        else
                        {
                            message = m;
                        }
                    }
                    // Stored for every visitor, logged in or not, although SendBug only attaches
                    // it for logged-in users. The referrer is empty when the request has none.
                    Cache["caBug" + swq.Partition] = "出错页面：" + (Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()) + "。原因： " + ex.ToString();

                    // Whatever SetLog returns is appended to the displayed message.
                    if (UserInfo.Login)
                    {
                        message += swq.Web.SetLog(UserInfo.TrueName, UserInfo.UserID, Request.UserHostAddress, (Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()), ex);
                    }

                    // Encoded so the exception text appears literally rather than as markup.
                    labMessage.Text = Server.HtmlEncode(message);
                    #endregion
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps a code to its message. For codes 300 to 307 it also makes btnReg visible as a side
        /// effect, so it must run before rendering. c is Chl.MacCode, appended to several license
        /// messages. Codes 307 to 312 decode Base64 text from db parameters. Unlisted codes return
        /// an empty string.
        /// </summary>
        private string GetMsg(int code)
        {
            string c = Chl.MacCode.ToString();
            switch (code)
            {
                case 200: return "API权限不足。";
                case 201: return "版本不支持此功能。";
                case 202: return "帐号或密码错误。";
                case 300: btnReg.Visible = true; return "班级人数超过了试用版限制。code:" + c;
                case 301: btnReg.Visible = true; return "学员人数超过了试用版限制。code:" + c;
                case 302: btnReg.Visible = true; return "在线人数过多！";
                case 303: btnReg.Visible = true; return "校区数超出授权范围！";
                case 304: btnReg.Visible = true; return "授权码已过期！code:" + c;
                case 305: btnReg.Visible = true; return "授权码不正确！code:" + c;
                case 306: btnReg.Visible = true; return "软件未授权！code:" + c;
                case 307: btnReg.Visible = true; return swq.Tools.DecodeBase64("utf-8", db.Parameter001);
                case 308: return swq.Tools.DecodeBase64("utf-8", db.Parameter002);
                case 309: return swq.Tools.DecodeBase64("utf-8", db.Parameter007);
                case 310: return swq.Tools.DecodeBase64("utf-8", db.Parameter008);
                case 311: return swq.Tools.DecodeBase64("utf-8", db.Parameter009);
                case 312: return swq.Tools.DecodeBase64("utf-8", db.Parameter010);
                case 400: return "请勿重复提交！";
                case 401: return "帐号已被他人登录！";
                case 402: return "服务器日期不正确！";
            }
            return "";
        }


        /// <summary>
        /// The empty override means the base class's load-complete handling does not run on this
        /// page.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
        protected void btnReg_Click(object sender, EventArgs e)
        {
            // Adds user=true to the license page URL only when the user is logged in.
            Response.Redirect("License.aspx" + (UserInfo.Login ? "?user=true" : ""));
        }
    }
}
