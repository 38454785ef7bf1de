/*
 * Provides the shared web methods for user-level clients: version, error list, login and identity.
 * userlogin asks the database to check the credentials. On success it writes the user ID and name
 * cookies plus an encrypted forms-authentication ticket whose Name is the ID and whose UserData is
 * the name. Every identity read goes through ticketMatches, which decrypts the ticket and requires
 * it to agree with both cookies. Changing the ID or name cookie alone therefore reads as logged
 * out.
 */
namespace VELLEREN.webapi
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Collections.Generic;
    using System.Web.Services;
    using System.ComponentModel;

    public class WebServiceUserBase : System.Web.Services.WebService
    {
        [WebMethod(Description="返回软件版本号。")]
        public decimal GetVersion()
        {
            return swq.Version;
        }

        [WebMethod(Description="返回错误列表。")]
        public List<string> GetErrorList()
        {
            Dictionary<int, string> dt = new Dictionary<int, string>();
            dt.Add(-1014, "您购买的功能已过期。");
            dt.Add(-1003, "输入的参数不正确。");
            dt.Add(-1004, "客户端工具需要更新。");
            dt.Add(-1008, "服务器内部错误。");
            dt.Add(-1006, "服务器无响应。");
            dt.Add(-1011, "未设置星河的APPKey信息。");
            dt.Add(-1005, "权限不足。");
            dt.Add(-1002, "用户名或密码错误。");
            dt.Add(1, "登录成功。");
            dt.Add(-1007, "网络超时。");
            dt.Add(-1000, "不支持这项功能。");
            dt.Add(-1010, "软件不合法。");
            dt.Add(-1013, "软件版本太旧。");
            dt.Add(-1009, "非法客户端。");
            dt.Add(-1012, "星河APPkey信息不正确。");
            List<string> dt2 = new List<string>();
            foreach (int k in dt.Keys)
            {
                dt2.Add(k + "=" + dt[k] ); 
            }
            return dt2;
        }

        [WebMethod(Description="判断是否已登录。")]
        public bool IsUserLogin()
        {
            bool isLogin = false;
            if (HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition] != null
                && HttpContext.Current.Request.Cookies["api_c_UserID" + swq.Partition] != null
                && ticketMatches())
            {
                isLogin = true;
            }
            return isLogin;
        }

        [WebMethod(Description="返回用户工号。")]
        public int GetUserID()
        {
            // Returns 0 both when nobody is logged in and when the ticket does not match the
            // cookies.
            if (HttpContext.Current.Request.Cookies["api_c_UserID" + swq.Partition] != null && ticketMatches())
                return int.Parse(HttpContext.Current.Request.Cookies["api_c_UserID" + swq.Partition].Value);
            return 0;
        }

        [WebMethod(Description="返回用户名。")]
        public string GetUserName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition] != null && ticketMatches())
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition].Value);
            return null;
        }

        /// <summary>
        /// Returns true only when all three cookies are present, the ticket decrypts, and its Name
        /// and UserData equal the raw ID and name cookie values. For example, a ticket issued for
        /// ID "7" and name "li" fails once the ID cookie is changed to "8".
        /// </summary>
        private bool ticketMatches()
        {
            HttpCookie t = HttpContext.Current.Request.Cookies["api_c_Ticket" + swq.Partition];
            HttpCookie id = HttpContext.Current.Request.Cookies["api_c_UserID" + swq.Partition];
            HttpCookie name = HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition];
            if (t == null || id == null || name == null || string.IsNullOrEmpty(t.Value))
                return false;
            try
            {
                FormsAuthenticationTicket tk = FormsAuthentication.Decrypt(t.Value);
                return tk != null && tk.Name == id.Value && tk.UserData == name.Value;
            }
            catch (Exception)
            {
                return false;
            }
        }


        [WebMethod(Description="用户登录验证，密码需要使用MD5加密16位，登录成功后返回工号。")]
        public int UserLogin(string UserName, string Password, int SchoolID, string Params, decimal Version)
        {
            return userlogin(UserName, Password, SchoolID, Params, Version);
        }

        /// <summary>
        /// 指定用户名密码登录。
        /// </summary>
        public int userlogin(string UserName, string Password, int SchoolID, string Params, decimal Version)
        {
            // A positive result is taken as the user's ID; any value of 0 or below is reported to
            // the client as -1002.
            int UserID = db.Users.UserAPILogin(UserName, Password);
            if (UserID > 0)
            {
                HttpContext.Current.Response.Cookies["api_c_UserID" + swq.Partition].Value = UserID.ToString();
                HttpContext.Current.Response.Cookies["api_c_UserName" + swq.Partition].Value = UserName;
                HttpContext.Current.Response.Cookies["api_c_Ticket" + swq.Partition].Value = FormsAuthentication.Encrypt(
                    new FormsAuthenticationTicket(1, UserID.ToString(), DateTime.Now, DateTime.Now.Add(FormsAuthentication.Timeout), false, UserName));
                // Only the ticket cookie is made HttpOnly; the ID and name cookies stay readable
                // by client script.
                HttpContext.Current.Response.Cookies["api_c_Ticket" + swq.Partition].HttpOnly = true;
            }
            else
            {
                return -1002;
            }
            return UserID;
        }

        [WebMethod(Description="判断是否已登录。兼容3.0客户端。")]
        public bool IsLogin()
        {
            return IsUserLogin();
        }

        [WebMethod(Description="用户登录验证，密码需要使用MD5加密16位，登录成功后返回工号，兼容3.0客户端。")]
        public int Login(string UserName, string Password, decimal Version)
        {
            // 3.0 clients send no school or parameters, so 0 and an empty string are passed in
            // their place.
            return userlogin(UserName, Password, 0, "", Version);
        }

        [WebMethod(Description="兼容2.0客户端，只起信息反馈作用。")]
        public int LoginStart(string UserName, string Password, decimal Version)
        {
            // Always returns -10000, a code that GetErrorList does not include.
            return -10000;
        }

    }
}
