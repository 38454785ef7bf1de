/*
 * Provides the shared web methods for school-level clients: version, error-code list and login
 * state. schoollogin checks the MD5 of a school's hardware password and stores the school ID, the
 * hashed password and the URL-encoded name in cookies. Later calls to IsSchoolLogin reload the
 * school by its ID cookie and compare the hash again. All cookie names carry the partition suffix,
 * so each partition keeps its own login. Login and IsLogin are aliases that route to the same
 * logic for 3.0 clients.
 */
namespace VELLEREN.webapi
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Collections.Generic;
    using System.Web.Services;
    using System.ComponentModel;

    public class WebServiceSchoolBase : System.Web.Services.WebService
    {
        [WebMethod(Description="返回软件版本号。")]
        public decimal GetVersion()
        {
            return swq.Version;
        }

        [WebMethod(Description="返回错误列表。")]
        public List<string> GetErrorList()
        {
            // Each code is added once; adding a duplicate key would throw ArgumentException and
            // fail the whole call.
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
                // Each entry is flattened to "code=message", for example "-1002=用户名或密码错误。" (wrong
                // user name or password), so clients can split on the first '='.
                dt2.Add(k + "=" + dt[k] ); 
            }
            return dt2;
        }

        [WebMethod(Description="判断是否已登录。")]
        public bool IsSchoolLogin()
        {
            bool isLogin = false;
            if (HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition] != null
                && HttpContext.Current.Request.Cookies["api_c_SchoolPassword" + swq.Partition] != null)
            {
                DataTable dt = db.School.GetSchool(swq.Tools.GetInt(HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition].Value));
                // Login holds only while the school exists and the MD5 of its current hardware
                // password equals the decoded cookie, so changing that password ends existing
                // sessions.
                isLogin = dt.Rows.Count > 0 && swq.Tools.Md5(dt.Rows[0]["HardwarePwd"].ToString()) == GetSchoolPassword();
            }
            return isLogin;
        }

        [WebMethod(Description="返回用户名。")]
        public int GetSchoolID()
        {
            if (HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition] != null)
                return int.Parse(HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition].Value);
            return 0;
        }

        [WebMethod(Description="返回校区名称。")]
        public string GetSchoolName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition] != null)
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition].Value);
            return null;
        }

        [WebMethod(Description="返回密码。")]
        public string GetSchoolPassword()
        {
            if (HttpContext.Current.Request.Cookies["api_c_SchoolPassword" + swq.Partition] != null)
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_SchoolPassword" + swq.Partition].Value);
            return null;
        }

        [WebMethod(Description="校区登录验证，密码需要使用MD5加密16位。")]
        public int SchoolLogin(int SchoolID, string Password, string Params, decimal Version)
        {
            return schoollogin(SchoolID, Password, Version);
        }

        public int schoollogin(int SchoolID, string Password, decimal Version)
        {
            DataTable dt = db.School.GetSchool(SchoolID);
            if (dt.Rows.Count > 0)
            {
                string hardw = dt.Rows[0]["HardwarePwd"].ToString();
                // The client must send the MD5 of the hardware password, not the plain value, for
                // the comparison to succeed.
                if (swq.Tools.Md5(hardw ) == Password) //如果硬件授权码相同，则合法。
                {
                    HttpContext.Current.Response.Cookies["api_c_SchoolID" + swq.Partition].Value = SchoolID.ToString();
                    HttpContext.Current.Response.Cookies["api_c_SchoolPassword" + swq.Partition].Value = swq.Tools.Md5(hardw);
                    HttpContext.Current.Response.Cookies["api_c_SchoolName" + swq.Partition].Value = Server.UrlEncode(dt.Rows[0]["SchoolName"].ToString());
                    return 1;
                }
                else
                {
                    // A wrong password and an unknown school both return -1002, so a caller cannot
                    // tell which one failed.
                    return -1002;
                }
            }
            else
            {
                return -1002;
            }
        }

        [WebMethod(Description="判断是否已登录。兼容3.0客户端。")]
        public bool IsLogin()
        {
            return IsSchoolLogin();
        }

        [WebMethod(Description="校区登录验证，密码需要使用MD5加密16位，兼容3.0客户端。")]
        public int Login(string UserName, string Password, decimal Version)
        {
            // Treats the 3.0 client's user name as the school ID; a non-numeric name throws
            // FormatException instead of returning -1002.
            return schoollogin(int.Parse(UserName), Password,Version);
        }

        [WebMethod(Description="兼容2.0客户端，只起信息反馈作用。")]
        public int LoginStart(string UserName, string Password, decimal Version)
        {
            // Always returns -10000, a code that GetErrorList does not include.
            return -10000;
        }

    }
}
