/*
 * Keeps the logged-in employee, student and WeChat user in cookies, with the suffix Partition
 * appended to every cookie name. Reads go through ReadCookie, which prefers a cookie already added
 * to the response during this request over the one the browser sent, so a value set earlier in the
 * same request is seen at once. Writes go through WriteCookie, which creates one response cookie
 * per name on first touch, seeded with the request value, and reuses it afterwards, so several
 * setters in one request share it. Users.UserNet classifies the caller's IP address, and Path
 * builds file addresses and physical paths.
 */
using System;
using System.Web;

namespace VELLEREN
{
    public static partial class swq
    {
        #region Cookie
        /// <summary>
        /// 本次响应中已写入的 Cookie，没有时返回 null（不新建）
        /// </summary>
        static HttpCookie ResponseCookie(string name)
        {
            HttpResponse response = HttpContext.Current.Response;
            // Scans AllKeys instead of calling Response.Cookies.Get directly, because ASP.NET's
            // Get and indexer on the response collection create and add an empty cookie when the
            // name is missing, which would send a blank Set-Cookie for a plain read.
            foreach (string key in response.Cookies.AllKeys)
            {
                if (key == name) return response.Cookies.Get(name);
            }
            return null;
        }

        /// <summary>
        /// 读取 Cookie：本次响应已写入的优先，否则取请求中的
        /// </summary>
        static HttpCookie ReadCookie(string name)
        {
            // Example: if UserName was set earlier in this request, the response cookie holds the
            // new value and wins; otherwise the browser's cookie is used; null when neither
            // exists.
            return ResponseCookie(name) ?? HttpContext.Current.Request.Cookies.Get(name);
        }

        /// <summary>
        /// 取得可写的 Cookie：没有时以请求中的值新建并加入响应
        /// </summary>
        static HttpCookie WriteCookie(string name)
        {
            HttpCookie cookie = ResponseCookie(name);
            if (cookie == null)
            {
                // Copying the request value carries over every subkey the browser sent, so setting
                // one UserInfo field keeps the others instead of replacing the whole cookie with
                // just the new key.
                cookie = new HttpCookie(name);
                cookie.HttpOnly = true;
                HttpCookie old = HttpContext.Current.Request.Cookies.Get(name);
                if (old != null) cookie.Value = old.Value;
                // Added only once per request; later calls find it through ResponseCookie, so a
                // name never gets two Set-Cookie entries.
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
            return cookie;
        }

        /// <summary>
        /// 使 Cookie 过期
        /// </summary>
        static void ExpireCookie(string name)
        {
            HttpCookie cookie = WriteCookie(name);
            cookie.Value = "";
            // The past expiry makes the browser drop the cookie, and the empty value means
            // ReadCookie in the rest of this request already sees nothing, since the response
            // cookie wins.
            cookie.Expires = cDateTime.Now.AddDays(-1);
        }
        #endregion

        /// <summary>
        /// 登录的员工，保存在 Cookie "UserInfo" + Partition 中；每设置一项即写入响应
        /// </summary>
        public partial class UserInfo
        {
            string CookieName
            {
                // Each distinct Partition value gets its own cookie, so employee data stored under
                // one value is not seen under another.
                get { return "UserInfo" + Partition; }
            }

            string Get(string key)
            {
                HttpCookie cookie = ReadCookie(CookieName);
                // A missing cookie or missing subkey yields "" rather than null, so callers can
                // use the string directly.
                if (cookie == null || cookie.Values[key] == null) return "";
                return HttpUtility.UrlDecode(cookie.Values[key]);
            }

            void Set(string key, object value)
            {
                // Subkey values are URL-encoded so that & and = inside a value cannot break the
                // key=value&key=value layout of a multi-value cookie; null is stored as "", and
                // Get decodes to match.
                WriteCookie(CookieName).Values[key] = HttpUtility.UrlEncode(value == null ? "" : value.ToString());
            }

            /// <summary>员工编号</summary>
            public int UserID
            {
                get { return Tools.GetInt(Get("UserID")); }
                set { Set("UserID", value); }
            }

            /// <summary>用户名</summary>
            public string UserName
            {
                get { return Get("UserName"); }
                set { Set("UserName", value); }
            }

            /// <summary>姓名</summary>
            public string TrueName
            {
                get { return Get("TrueName"); }
                set { Set("TrueName", value); }
            }

            /// <summary>头像</summary>
            public string UserFace
            {
                get { return Get("UserFace"); }
                set { Set("UserFace", value); }
            }

            /// <summary>当前校区编号，0 为所有校区</summary>
            public int SchoolID
            {
                get { return Tools.GetInt(Get("SchoolID")); }
                set { Set("SchoolID", value); }
            }

            /// <summary>校区名称</summary>
            public string SchoolName
            {
                get { return Get("SchoolName"); }
                set { Set("SchoolName", value); }
            }

            /// <summary>密码校验值：用户表中密码的 32 位 MD5</summary>
            public string Password
            {
                get { return Get("Password"); }
                set { Set("Password", value); }
            }

            /// <summary>登录时的会话编号</summary>
            public string SessionID
            {
                get { return Get("SessionID"); }
                set { Set("SessionID", value); }
            }

            /// <summary>Cookie 过期时间（保存登录状态时设置）</summary>
            public DateTime Expires
            {
                // Going through WriteCookie means reading Expires also adds the cookie to the
                // response. Browsers do not send expiry times back, so this reflects only what was
                // set during this request.
                get { return WriteCookie(CookieName).Expires; }
                // Left unset, the cookie is a session cookie that the browser drops when it
                // closes.
                set { WriteCookie(CookieName).Expires = value; }
            }

            /// <summary>
            /// 退出登录：清除 Cookie
            /// </summary>
            public void Quit()
            {
                // All subkeys live in one cookie, so expiring it removes every employee field at
                // once.
                ExpireCookie(CookieName);
            }
        }

        /// <summary>
        /// 登录的学员，保存在 Cookie StudentID、StuPassword、StudentName（加 Partition）中
        /// </summary>
        public class StuInfo
        {
            /// <summary>
            /// Unlike UserInfo, each student field is its own single-value cookie named field +
            /// Partition; a missing cookie gives "".
            /// </summary>
            static string Get(string name)
            {
                HttpCookie cookie = ReadCookie(name + Partition);
                return cookie == null ? "" : cookie.Value;
            }

            /// <summary>学号</summary>
            public int StudentID
            {
                get { return Tools.GetInt(Get("StudentID")); }
                // Stored as plain digits without encoding; the getter parses it back with
                // Tools.GetInt.
                set { WriteCookie("StudentID" + Partition).Value = value.ToString(); }
            }

            /// <summary>密码校验值</summary>
            public string Password
            {
                get { return Get("StuPassword"); }
                set { WriteCookie("StuPassword" + Partition).Value = value; }
            }

            /// <summary>学员姓名</summary>
            public string StudentName
            {
                get { return HttpUtility.UrlDecode(Get("StudentName")); }
                // Encoded so that non-ASCII names survive the cookie header; the getter decodes
                // the same way.
                set { WriteCookie("StudentName" + Partition).Value = HttpUtility.UrlEncode(value); }
            }

            /// <summary>Cookie 过期时间（保存登录状态时设置）</summary>
            public DateTime Expires
            {
                // The getter reports only the StudentID cookie, while the setter gives all three
                // cookies the same expiry so they persist and expire together.
                get { return WriteCookie("StudentID" + Partition).Expires; }
                set
                {
                    WriteCookie("StudentID" + Partition).Expires = value;
                    WriteCookie("StuPassword" + Partition).Expires = value;
                    WriteCookie("StudentName" + Partition).Expires = value;
                }
            }
        }

        /// <summary>
        /// 微信用户（微信授权后写入的 openid_、nickname_ 等 Cookie）
        /// </summary>
        public class wxUserInfo
        {
            /// <summary>
            /// Quit expires exactly these names, so a new cookie field read by a getter must also
            /// be listed here or it survives logout.
            /// </summary>
            static readonly string[] names = { "openid_", "unionid_", "nickname_", "headimgurl_", "sex_", "city_", "province_", "country_", "usertype_", "cid_" };

            static string Get(string name)
            {
                HttpCookie cookie = ReadCookie(name + Partition);
                // The ?? guards a cookie whose Value is null before decoding.
                return cookie == null ? "" : HttpUtility.UrlDecode(cookie.Value ?? "");
            }

            /// <summary>OpenID</summary>
            public string Openid { get { return Get("openid_"); } }
            /// <summary>UnionID</summary>
            public string Unionid { get { return Get("unionid_"); } }
            /// <summary>昵称</summary>
            public string Nickname { get { return Get("nickname_"); } }
            /// <summary>头像地址</summary>
            public string Headimgurl { get { return Get("headimgurl_"); } }
            /// <summary>性别</summary>
            public string Sex { get { return Get("sex_"); } }
            /// <summary>城市</summary>
            public string City { get { return Get("city_"); } }
            /// <summary>省份</summary>
            public string Province { get { return Get("province_"); } }
            /// <summary>国家</summary>
            public string Country { get { return Get("country_"); } }
            /// <summary>绑定用户类型（UserType）</summary>
            public int UserType { get { return Tools.GetInt(Get("usertype_")); } }
            /// <summary>绑定的员工或学员编号</summary>
            public int CID { get { return Tools.GetInt(Get("cid_")); } }

            /// <summary>是否已取得微信用户</summary>
            public bool Login
            {
                // Only the openid_ cookie is checked; the other fields may still be empty when
                // this is true.
                get { return !string.IsNullOrEmpty(Openid); }
            }

            /// <summary>
            /// 清除微信用户 Cookie
            /// </summary>
            public void Quit()
            {
                foreach (string name in names)
                {
                    ExpireCookie(name + Partition);
                }
            }
        }

        /// <summary>
        /// 用户相关
        /// </summary>
        public static partial class Users
        {
            /// <summary>
            /// 当前访问者所在网络：本机与私有地址为局域网，其它为互联网
            /// </summary>
            public static UserNet UserNet
            {
                get
                {
                    string ip = Tools.GetCurrentIP() ?? "";
                    // Matches IPv6 loopback ::1 and the 127.x, 10.x and 192.168.x prefixes; a null
                    // address becomes "" and falls through to Internet.
                    if (ip == "::1" || ip.StartsWith("127.") || ip.StartsWith("10.") || ip.StartsWith("192.168.")) return UserNet.Lan;
                    if (ip.StartsWith("172."))
                    {
                        string[] parts = ip.Split('.');
                        int second = parts.Length > 1 ? Tools.GetInt(parts[1]) : 0;
                        if (second >= 16 && second <= 31) return UserNet.Lan;
                    }
                    return UserNet.Internet;
                }
            }
        }

        /// <summary>
        /// 站点路径
        /// </summary>
        public static class Path
        {
            /// <summary>
            /// 图片等文件的地址：完整网址原样返回，否则接在虚拟目录之后
            /// </summary>
            public static string autoPath(string virtualPath, string path)
            {
                if (string.IsNullOrEmpty(path)) return "";
                if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return path;
                // Example: autoPath("/app/", "~/upload/a.jpg") trims to "/app" and "upload/a.jpg"
                // and returns "/app/upload/a.jpg"; a null virtualPath becomes "/" and yields
                // "/upload/a.jpg".
                return (virtualPath ?? "/").TrimEnd('/') + "/" + path.TrimStart('~').TrimStart('/');
            }

            /// <summary>
            /// 站点内相对路径对应的物理路径
            /// </summary>
            public static string SystemMapPath(string path)
            {
                // Leading ~, / and \ are stripped because Path.Combine discards the first argument
                // when the second is rooted; "~/Log/a.txt" becomes "Log/a.txt" under
                // SystemPhysicalPath.
                return System.IO.Path.Combine(SystemPhysicalPath, (path ?? "").TrimStart('~').TrimStart('/', '\\'));
            }
        }
    }
}
