/*
 * For a logged-in user, the page picks a target from the "action" query value and gets a login key
 * from the getloginkey service using the shared SMS account. It then emits a script variable,
 * to_mt_url, that points at the portal's autologin page. The user-info payload is a pipe-separated
 * list of Name=Base64(value) pairs, and the whole list is Base64-encoded again. "wx" and "cz"
 * require group 1 or a specific permission and do nothing otherwise. "px" and "gd" have no
 * permission check, and any other or missing action falls to hy, which shows a message when its
 * check fails.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

namespace VELLEREN.frame
{
    public class ToMTService : staticUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Anonymous or logged-out requests receive neither a script nor a message.
            if (UserInfo != null && UserInfo.Login == true)
            {
               
                // A missing action becomes an empty string, so it reaches hy just as any unknown
                // value does.
                switch (this.Request.QueryString["action"] ?? "")
                {
                    case "px":
                        px();
                        break;
                    case "gd":
                        gd();
                        break;
                    case "cz":
                        cz();
                        break;
                    case "wx":
                        wx();
                        break;
                    default:
                        hy();
                        break;
                }
            }
            
        }

        /// <summary>
        /// Sends only VersionType in the payload and also sets the page title. Without group 1 or
        /// the WeChat setting permission, nothing is emitted.
        /// </summary>
        private void wx()
        {
            if (UserInfo.UserGroupContains(1) || this.IsPurview(Purviews.媒体_媒体管理员_微信基础设置))
            {
                VELLEREN.getloginkey_mtservice.getloginkey getloginkey = new VELLEREN.getloginkey_mtservice.getloginkey();
                // CreateSession receives swq.smsAccount twice plus swq.smsPassword. A null or
                // empty key is reported to the user as a wrong username or password.
                string key = getloginkey.CreateSession(swq.smsAccount, swq.smsAccount, swq.smsPassword);
                if (!string.IsNullOrEmpty(key))
                {
                    StringBuilder sb = new StringBuilder();
                    // Each field is its name, "=", and the Base64 of its value; for example, a
                    // Trial version gives "VersionType=VHJpYWw=|".
                    sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                    string userInfoBase64 = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                    // The lowercased theme name goes into style, and the doubly encoded payload
                    // goes into userInfo. The key and account name fill the two placeholders.
                    string url = string.Format("http://portal.example/autologin.aspx?key={0}&keyname={1}&action=wx&style=" + swq.ThemeName.ToLower() + "&userInfo=" + userInfoBase64, key, swq.smsAccount);
                    // The URL is written into a single-quoted script literal under the fixed key
                    // "__mt_js_tomtservice". Only one branch runs per request, so only one such
                    // script is added.
                    swq.JScript.AddJs("__mt_js_tomtservice", "var to_mt_url = '" + url + "';");
                    this.Title = "微校园用户";
                }
                else
                    Message.Show("用户名或密码不正确。");
            }
        }

        /// <summary>
        /// Requires group 1 or the student top-up permission and sends the full payload; without
        /// permission, nothing is emitted.
        /// </summary>
        private void cz()
        {
            if (UserInfo.UserGroupContains(1) || this.IsPurview(Purviews.财务_财务_学员充值管理))
            {
                VELLEREN.getloginkey_mtservice.getloginkey getloginkey = new VELLEREN.getloginkey_mtservice.getloginkey();
                string key = getloginkey.CreateSession(swq.smsAccount, swq.smsAccount, swq.smsPassword);
                if (!string.IsNullOrEmpty(key))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                    sb.AppendFormat("FileVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.FileVersion.ToString()));
                    sb.AppendFormat("MacCode={0}|", swq.Tools.EncodeBase64("utf-8", Chl.MacCode.ToString()));
                    sb.AppendFormat("RegType={0}|", swq.Tools.EncodeBase64("utf-8", swq.RegType.ToString()));
                    sb.AppendFormat("SoftName={0}|", swq.Tools.EncodeBase64("utf-8", swq.SoftName));
                    sb.AppendFormat("Url={0}|", swq.Tools.EncodeBase64("utf-8", Page.Request.Url.ToString().Replace("/frame/ToMTService.aspx?action=cz", "")));
                    sb.AppendFormat("UserID={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.UserID.ToString()));
                    sb.AppendFormat("TrueName={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.TrueName));
                    sb.AppendFormat("GroupNames={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.GroupNames));
                    // Mobile comes last and has no trailing pipe, so the pipes separate the fields
                    // rather than ending each one.
                    sb.AppendFormat("Mobile={0}", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.mobile));
                    // The whole pipe-joined list is Base64-encoded once more, so each value ends
                    // up encoded twice.
                    string userInfoBase64 = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                    string url = string.Format("http://portal.example/autologin.aspx?key={0}&keyname={1}&action=cz&style=" + swq.ThemeName.ToLower() + "&userInfo=" + userInfoBase64, key, swq.smsAccount);
                    swq.JScript.AddJs("__mt_js_tomtservice", "var to_mt_url = '" + url + "';");
                }
                else
                    Message.Show("用户名或密码不正确。");
            }
        }

        /// <summary>
        /// Builds the same full payload as cz, but without any permission check.
        /// </summary>
        private void px()
        {
            VELLEREN.getloginkey_mtservice.getloginkey getloginkey = new VELLEREN.getloginkey_mtservice.getloginkey();
            string key = getloginkey.CreateSession(swq.smsAccount, swq.smsAccount, swq.smsPassword);
            if (!string.IsNullOrEmpty(key))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                sb.AppendFormat("FileVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.FileVersion.ToString()));
                sb.AppendFormat("MacCode={0}|", swq.Tools.EncodeBase64("utf-8", Chl.MacCode.ToString()));
                sb.AppendFormat("RegType={0}|", swq.Tools.EncodeBase64("utf-8", swq.RegType.ToString()));
                sb.AppendFormat("SoftName={0}|", swq.Tools.EncodeBase64("utf-8", swq.SoftName));
                sb.AppendFormat("Url={0}|", swq.Tools.EncodeBase64("utf-8", Page.Request.Url.ToString().Replace("/frame/ToMTService.aspx?action=px", "")));
                sb.AppendFormat("UserID={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.UserID.ToString()));
                sb.AppendFormat("TrueName={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.TrueName));
                sb.AppendFormat("GroupNames={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.GroupNames));
                sb.AppendFormat("Mobile={0}", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.mobile));
                string userInfoBase64 = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                string url = string.Format("http://portal.example/autologin.aspx?key={0}&keyname={1}&action=px&style=" + swq.ThemeName.ToLower() + "&userInfo=" + userInfoBase64, key, swq.smsAccount);
                swq.JScript.AddJs("__mt_js_tomtservice", "var to_mt_url = '" + url + "';");
            }
            else
                Message.Show("用户名或密码不正确。");
        }

        /// <summary>
        /// Identical to px apart from the action name, including the absence of a permission check.
        /// </summary>
        private void gd()
        {
            VELLEREN.getloginkey_mtservice.getloginkey getloginkey = new VELLEREN.getloginkey_mtservice.getloginkey();
            string key = getloginkey.CreateSession(swq.smsAccount, swq.smsAccount, swq.smsPassword);
            if (!string.IsNullOrEmpty(key))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                sb.AppendFormat("FileVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.FileVersion.ToString()));
                sb.AppendFormat("MacCode={0}|", swq.Tools.EncodeBase64("utf-8", Chl.MacCode.ToString()));
                sb.AppendFormat("RegType={0}|", swq.Tools.EncodeBase64("utf-8", swq.RegType.ToString()));
                sb.AppendFormat("SoftName={0}|", swq.Tools.EncodeBase64("utf-8", swq.SoftName));
                sb.AppendFormat("Url={0}|", swq.Tools.EncodeBase64("utf-8", Page.Request.Url.ToString().Replace("/frame/ToMTService.aspx?action=gd", "")));
                sb.AppendFormat("UserID={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.UserID.ToString()));
                sb.AppendFormat("TrueName={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.TrueName));
                sb.AppendFormat("GroupNames={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.GroupNames));
                sb.AppendFormat("Mobile={0}", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.mobile));
                string userInfoBase64 = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                string url = string.Format("http://portal.example/autologin.aspx?key={0}&keyname={1}&action=gd&style=" + swq.ThemeName.ToLower() + "&userInfo=" + userInfoBase64, key, swq.smsAccount);
                swq.JScript.AddJs("__mt_js_tomtservice", "var to_mt_url = '" + url + "';");
            }
            else
                Message.Show("用户名或密码不正确。");
        }

        /// <summary>
        /// Uses the same permission check as cz. The URL it builds has neither an action nor a
        /// style parameter.
        /// </summary>
        private void hy()
        {
            if (UserInfo.UserGroupContains(1) || this.IsPurview(Purviews.财务_财务_学员充值管理))
            {
                VELLEREN.getloginkey_mtservice.getloginkey getloginkey = new VELLEREN.getloginkey_mtservice.getloginkey();
                string key = getloginkey.CreateSession(swq.smsAccount, swq.smsAccount, swq.smsPassword);
                if (!string.IsNullOrEmpty(key))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                    sb.AppendFormat("FileVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.FileVersion.ToString()));
                    sb.AppendFormat("MacCode={0}|", swq.Tools.EncodeBase64("utf-8", Chl.MacCode.ToString()));
                    sb.AppendFormat("RegType={0}|", swq.Tools.EncodeBase64("utf-8", swq.RegType.ToString()));
                    sb.AppendFormat("SoftName={0}|", swq.Tools.EncodeBase64("utf-8", swq.SoftName));
                    sb.AppendFormat("Url={0}|", swq.Tools.EncodeBase64("utf-8", Page.Request.Url.ToString().Replace("/frame/ToMTService.aspx", "")));
                    sb.AppendFormat("UserID={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.UserID.ToString()));
                    sb.AppendFormat("TrueName={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.TrueName));
                    sb.AppendFormat("GroupNames={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.GroupNames));
                    sb.AppendFormat("Mobile={0}", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.mobile));
                    string userInfoBase64 = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                    string url = string.Format("http://portal.example/autologin.aspx?key={0}&keyname={1}&userInfo=" + userInfoBase64, key, swq.smsAccount);
                    swq.JScript.AddJs("__mt_js_tomtservice", "var to_mt_url = '" + url + "';");
                }
                else
                    Message.Show("用户名或密码不正确。");
            }
            else
            {
                // Unlike wx and cz, a failed permission check here tells the user that only
                // administrator-group or finance staff may access the page.
                Message.Show("只有管理员组成员或财务人员才能访问。");
            }
        }
    }
}
