/*
 * Handles app and user sign-in for the web API. An app first calls Login, which stores its account
 * and password in partition-suffixed cookies; IsLogin reads them back on later requests and gates
 * most other web methods. The CreateSession methods check staff or student credentials, put a
 * short-lived session entry in HttpRuntime.Cache under a per-id key, and return a random key and
 * an autologin URL. The shared static ErrorUsers map counts failed attempts per login name across
 * all requests and locks a name out after repeated failures. GetMsg returns an encoded batch of an
 * app user's pending messages and removes them from the store.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using static VELLEREN.swq;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// GetLoginKey 的摘要说明
/// </summary>
/// 
namespace VELLEREN.webapi
{
    /// <summary>
    /// One instance serves each request, so per-request state lives in cookies and the cache, while
    /// failed-attempt tracking lives in the static ErrorUsers map.
    /// </summary>
    public class GetLoginKey : System.Web.Services.WebService
    {
        /// <summary>
        /// Shared by every request and every CreateSession variant, so each read or write is done
        /// inside lock (ErrorUsers). Keys are the login name, or the numeric id as a string when
        /// one was given.
        /// </summary>
        public static Dictionary<string, LoginErrorInfo> ErrorUsers = new Dictionary<string, LoginErrorInfo>();
        /// <summary>
        /// A new failure entry starts at errorMaxCount - 1, and each later failure lowers it by
        /// one, so the fifth failure in a row brings Errors to 0 and the next call is refused.
        /// </summary>
        private int errorMaxCount = 5;
        /// <summary>
        /// An entry older than this, counted from its last failure, is dropped on the next attempt,
        /// which lifts the lockout and resets the count.
        /// </summary>
        private int errorLockMinutes = 30;

        /// <summary>
        /// Thin web-exposed wrapper; returns whatever login returns.
        /// </summary>
        [WebMethod(Description = "APP登录验证。")]
        public int Login(string UserName, string Password, decimal Version)
        {
            return login(UserName, Password, Version);
        }
        /// <summary>
        /// Returns 1 and sets both cookies only when the name and password equal swq.smsAccount and
        /// swq.smsPassword; any other pair returns -202 and sets nothing.
        /// </summary>
        public int login(string UserName, string Password, decimal Version)
        {
            if (swq.smsAccount == UserName && swq.smsPassword == Password)
            {
                // The cookie names carry swq.Partition, so sign-ins under different partitions
                // stay apart; values are URL-encoded here and decoded in GetAppID and
                // GetAppPassword.
                HttpContext.Current.Response.Cookies["mtapp_ID" + swq.Partition].Value = Server.UrlEncode(UserName);
                HttpContext.Current.Response.Cookies["mtapp_Password" + swq.Partition].Value = Server.UrlEncode(Password);
                return 1;
            }
            else
            {
                return -202;
            }
        }
        /// <summary>
        /// Reads the two cookies from the request, not the response, so a Login in one call counts
        /// from the next request that sends the cookies back.
        /// </summary>
        [WebMethod(Description = "判断APP是否已登录。")]
        public bool IsLogin()
        {
            string appid = GetAppID();
            string apppwd = GetAppPassword();
            // A missing or empty cookie fails at once, before any comparison with the configured
            // account.
            if (!string.IsNullOrEmpty(appid) && !string.IsNullOrEmpty(apppwd))
            {
                if (swq.smsAccount == appid && swq.smsPassword == apppwd)
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns null when the request has no such cookie; otherwise the URL-decoded value.
        /// </summary>
        [WebMethod(Description = "返回已登录的appID号。")]
        public string GetAppID()
        {
            if (HttpContext.Current.Request.Cookies["mtapp_ID" + swq.Partition] != null)
            {
                string appid = Server.UrlDecode(HttpContext.Current.Request.Cookies["mtapp_ID" + swq.Partition].Value);
                return appid;
            }
            else
                return null;
        }
        /// <summary>
        /// Same pattern as GetAppID, using the password cookie.
        /// </summary>
        [WebMethod(Description = "返回已登录的appPassword号。")]
        public string GetAppPassword()
        {
            if (HttpContext.Current.Request.Cookies["mtapp_Password" + swq.Partition] != null)
            {
                string apppwd = Server.UrlDecode(HttpContext.Current.Request.Cookies["mtapp_Password" + swq.Partition].Value);
                return apppwd;
            }
            else
                return null;
        }
        /// <summary>
        /// Returns null both when the app has not signed in and when the credentials don't match,
        /// so callers can't tell the two apart.
        /// </summary>
        [WebMethod(Description = "输入工号与密码，验证通过后返回登录名，失败返回null，需要APP登录。")]
        public string ExistUser(int UserID, string Password)
        {
            if (IsLogin())
            {
                // The password is passed through swq.Tools.Md5 before the lookup, unlike the
                // student checks, which pass it unchanged.
                string username = db.Users.ExistUser(UserID, swq.Tools.Md5(Password));
                return username;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns 0 when the app has not signed in, the same value a caller may see for an unknown
        /// name.
        /// </summary>
        [WebMethod(Description = "根据登录名返回员工工号，需要APP登录。")]
        public int GetUserID(string UserName)
        {
            if (IsLogin())
            {
                int username = db.Users.GetUserID(UserName);
                return username;
            }
            else
                return 0;
        }

        /// <summary>
        /// The student password goes to ExistStudent unchanged.
        /// </summary>
        [WebMethod(Description = "输入学号与密码，验证通过后返回true，失败返回false，需要APP登录。")]
        public bool ExistStudent(int StudentID, string Password)
        {
            if (IsLogin())
            {
                return db.Student.ExistStudent(StudentID, Password);
            }
            else
                return false;
        }
        /// <summary>
        /// Needs a prior app Login; the cached entry expires 60 seconds after creation.
        /// </summary>
        [WebMethod(Description = "创建学员登录会话密钥，失败返回null，有效时间1分钟，需要APP登录。")]
        public string CreateSession_S(int StudentID, string Password)
        {
            if (IsLogin())
            {
                if (db.Student.ExistStudent(StudentID, Password))
                {
                    // The cached list keeps a fixed order: key, login value, password, client IP,
                    // id.
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(StudentID.ToString());
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    // The student id fills both the name slot and the id slot, so the list lines
                    // up with the staff layout.
                    userinfo.Add(StudentID.ToString());
                    // Cache.Insert replaces any earlier entry for the same student and partition,
                    // so only the newest key for an id stays valid.
                    HttpRuntime.Cache.Insert("caSession_s" + StudentID + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    return key;
                }
                else
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Same flow as CreateSession_S, but checks staff credentials against the Md5 of the
        /// password and caches under the caSession_u prefix.
        /// </summary>
        [WebMethod(Description = "创建员工登录会话密钥，失败返回null，有效时间1分钟，需要APP登录。")]
        public string CreateSession_U(int UserID, string Password)
        {
            if (IsLogin())
            {
                string username = db.Users.ExistUser(UserID, swq.Tools.Md5(Password));
                if (!string.IsNullOrEmpty(username))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    // Stores the name returned by the lookup in the name slot.
                    userinfo.Add(username);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(UserID.ToString());
                    HttpRuntime.Cache.Insert("caSession_u" + UserID + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    return key;
                }
                else
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Takes a login name instead of a numeric id and resolves it with GetUserID before the
        /// password check.
        /// </summary>
        [WebMethod(Description = "创建员工登录会话密钥，失败返回null，有效时间1分钟，需要APP登录。")]
        public string CreateSession_U2(string UserName, string Password)
        {
            if (IsLogin())
            {
                int UserID = db.Users.GetUserID(UserName);
                string username = db.Users.ExistUser(UserID, swq.Tools.Md5(Password));
                if (!string.IsNullOrEmpty(username))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    // Stores the caller's UserName rather than the name the lookup returned.
                    userinfo.Add(UserName);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(UserID.ToString());
                    HttpRuntime.Cache.Insert("caSession_u" + UserID + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    return key;
                }
                else
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Needs no app Login. Returns a string array whose first item is OK or NO. OK layout: URL,
        /// key, user type (3 staff, 1 student), id, name, display name, photo, swq.Version. NO
        /// layout: max attempts, lock minutes, attempts left, minutes left, then a trailing 0.
        /// </summary>
        [WebMethod(Description = "创建学员或员工登录会话密钥，失败返回null，有效时间1分钟，不用APP登录。")]
        public string[] CreateSession(int UID, string UserName, string Password)
        {
            // A positive UID replaces UserName, so the lockout key and the later student fallback
            // both use the id text.
            if (UID > 0)
            {
                UserName = UID.ToString();
            }
            // The lock covers only this if statement; it is released before the credential checks
            // and taken again on failure.
            lock (ErrorUsers)
            if (ErrorUsers.ContainsKey(UserName))
            {
                LoginErrorInfo lei = ErrorUsers[UserName];
                // Example: with a last failure at 10:00 and a 30-minute lock, a call at 10:31 sees
                // Time older than 10:01 and removes the entry, so counting starts over.
                if (lei.Time < cDateTime.Now.AddMinutes(-errorLockMinutes))
                {
                    ErrorUsers.Remove(UserName);
                }
                else
                {
                    // Still inside the window with no attempts left, the call is refused without
                    // checking the password.
                    if (ErrorUsers[UserName].Errors <= 0)
                    {
                        List<string> usernofo = new List<string>();
                        usernofo.Add("NO");
                        usernofo.Add(errorMaxCount.ToString());
                        usernofo.Add(errorLockMinutes.ToString());
                        usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                        // TimeSpan.Minutes truncates, so a failure at 10:00 checked at 10:12:40
                        // reports 17 minutes left.
                        usernofo.Add((ErrorUsers[UserName].Time.AddMinutes(errorLockMinutes) - cDateTime.Now).Minutes.ToString());
                        usernofo.Add("0"); //new OA
                        return usernofo.ToArray();
                    }
                }
            }
            // Stays empty unless the password carries a separator; it is cached as the seventh
            // item.
            string encryptSession = "";
            // Example: "abc$$$$$xyz" becomes Password "abc" and encryptSession "xyz"; any text
            // after a second separator is dropped.
            if (Password.Contains("$$$$$")) //新OA
            {
                string[] pwdinfo = System.Text.RegularExpressions.Regex.Split(Password, "\\$\\$\\$\\$\\$");
                Password = pwdinfo[0];
                encryptSession = pwdinfo[1];
            }

            // Without a positive UID the name is resolved to an id; with one, the id is looked up
            // in Users and passed through GetInt, so an id not in the table should not give a
            // positive userid.
            int userid = UID;
            if (!(UID > 0))
            {
                userid = db.Users.GetUserID(UserName);
            }
            else
            {
                userid = swq.Tools.GetInt(db.GetValue("Users", "UserID", "UserID", userid));
            }
            // A non-positive userid sends the attempt down the student branch, treating UserName
            // as a student number.
            if (userid > 0)
            {
                // autoExistUser gets the password as sent, not hashed here.
                string username = db.Users.autoExistUser(userid, Password);
                if (!string.IsNullOrEmpty(username))
                {
                    string key = NewSessionKey();
                    // Staff entries add a school id slot (always 0 here) and the encryptSession
                    // slot after the five common items.
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(UserName);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(userid.ToString());
                    userinfo.Add("0"); //schoolid
                    userinfo.Add(encryptSession); //新OA
                    // Keyed by the resolved userid, so the key in the returned URL and the cached
                    // key point to the same entry for 60 seconds.
                    HttpRuntime.Cache.Insert("caSession_u" + userid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    // The relative autologin URL carries the id and the new key as query
                    // parameters.
                    userinfo2.Add(string.Format("autologin.aspx?uid={0}&key={1}", userid, key));
                    userinfo2.Add(key);
                    userinfo2.Add("3");
                    userinfo2.Add(userid.ToString());
                    userinfo2.Add(UserName);
                    // Only Rows[0] is read, so the lookup must return at least one row for a
                    // verified user.
                    DataTable dtUser = db.Users.GetUserBasicInfo(userid, true); //加校区
                    userinfo2.Add(dtUser.Rows[0]["TrueName"].ToString());
                    // A DBNull photo gives an empty string; otherwise the bytes become a JPEG data
                    // URI.
                    if (!Convert.IsDBNull(dtUser.Rows[0]["Photo"]))
                    {
                        string photo = "data:image/jpeg;base64," + Convert.ToBase64String((Byte[])dtUser.Rows[0]["Photo"]);
                        userinfo2.Add(photo);
                    }
                    else
                    {
                        userinfo2.Add("");
                    }
                    userinfo2.Add(swq.Version.ToString());
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers) {
                    // Failure path: a first miss creates the entry with errorMaxCount - 1 attempts
                    // left; a later miss lowers the count and moves Time to now, so the lock
                    // window restarts from the latest failure.
                    if (!ErrorUsers.ContainsKey(UserName))
                    {
                        ErrorUsers.Add(UserName, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UserName].Errors -= 1;
                        ErrorUsers[UserName].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                    // Minutes left is always 0 here because the lock only takes effect on the next
                    // call.
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
            else
            {
                // UserName may be a numeric UID turned to text at the start, or whatever the
                // caller sent.
                int sid = swq.Tools.GetInt(UserName);
                if (db.Student.ExistStudent(sid, Password))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(UserName);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(sid.ToString());
                    // Student entries hold only the five common items, with no school or
                    // encryptSession slots.
                    HttpRuntime.Cache.Insert("caSession_s" + sid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    // A 32-character password adds md5=32 to the URL; other lengths leave it off.
                    if (Password.Length == 32)
                    {
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}&md5=32", sid, key));
                    }
                    else
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}", sid, key));
                    userinfo2.Add(key);
                    // Students get user type 1; the staff branch returns 3 in this slot.
                    userinfo2.Add("1"); //new OA
                    userinfo2.Add(sid.ToString());
                    userinfo2.Add(UserName);
                    DataTable dtUser = db.Student.GetStudentBasicInfo(sid, true);
                    userinfo2.Add(dtUser.Rows[0]["StudentName"].ToString());
                    if (!Convert.IsDBNull(dtUser.Rows[0]["Photo"]))
                    {
                        string photo = "data:image/jpeg;base64," + Convert.ToBase64String((Byte[])dtUser.Rows[0]["Photo"]);
                        userinfo2.Add(photo);
                    }
                    else
                    {
                        userinfo2.Add("");
                    }
                    userinfo2.Add(swq.Version.ToString());
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers)
                {
                    if (!ErrorUsers.ContainsKey(UserName))
                    {
                        ErrorUsers.Add(UserName, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UserName].Errors -= 1;
                        ErrorUsers[UserName].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
        }
        /// <summary>
        /// Unlike CreateSession this one needs a prior app Login and returns null without one. The
        /// stored password comes from the database by id and mobile, and the caller's Password text
        /// is used only for the separator split.
        /// </summary>
        [WebMethod(Description = "创建学员或员工登录会话密钥，失败返回null，有效时间1分钟，不用APP登录。")]
        public string[] CreateSession_QYWX(int UID, int UserType, string Password,string mobile)
        {
            if (!IsLogin())
                return null;
            // The id text is the lockout key for every path in this method.
            string UIDstr = UID.ToString();
            lock (ErrorUsers)
            if (ErrorUsers.ContainsKey(UID.ToString()))
            {
                LoginErrorInfo lei = ErrorUsers[UIDstr];
                if (lei.Time < cDateTime.Now.AddMinutes(-errorLockMinutes))
                {
                    ErrorUsers.Remove(UIDstr);
                }
                else
                {
                    if (ErrorUsers[UIDstr].Errors <= 0)
                    {
                        List<string> usernofo = new List<string>();
                        usernofo.Add("NO");
                        usernofo.Add(errorMaxCount.ToString());
                        usernofo.Add(errorLockMinutes.ToString());
                        usernofo.Add(ErrorUsers[UIDstr].Errors.ToString());
                        usernofo.Add((ErrorUsers[UIDstr].Time.AddMinutes(errorLockMinutes) - cDateTime.Now).Minutes.ToString());
                        usernofo.Add("0"); //new OA
                        return usernofo.ToArray();
                    }
                }
            }
            
            string encryptSession = "";
            // The password part of the split is overwritten by the database value on both branches
            // below, so only encryptSession survives from the caller's text.
            if (Password.Contains("$$$$$")) //新OA
            {
                string[] pwdinfo = System.Text.RegularExpressions.Regex.Split(Password, "\\$\\$\\$\\$\\$");
                Password = pwdinfo[0];
                encryptSession = pwdinfo[1];
            }
            // UserType 3 means staff, as in the user-type slot of the reply; any other value is
            // handled as a student.
            if (UserType == 3)
            {
                int userid = UID;
                // When swq.RsDebug is set, the password is fetched by id alone without the mobile
                // number.
                if (swq.RsDebug)
                {
                    Password = VELLEREN.db.Users.GetPassword(userid);
                }
                else
                {
                    Password = VELLEREN.db.Users.GetPassword(userid,mobile);
                }
                string username = "";
                // With no stored password, the name is fetched by id and no password check is
                // made; otherwise autoExistUser checks the stored password.
                if(string.IsNullOrEmpty(Password))
                {
                    username = VELLEREN.db.Users.GetUserName(userid);;
                }else{
                    username = db.Users.autoExistUser(userid, Password);
                }
                if (!string.IsNullOrEmpty(username))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    // The id text fills the name slot, in both the cache entry and the reply.
                    userinfo.Add(UIDstr);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(userid.ToString());
                    userinfo.Add("0"); //schoolid
                    userinfo.Add(encryptSession); //新OA
                    HttpRuntime.Cache.Insert("caSession_u" + userid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    userinfo2.Add(string.Format("autologin.aspx?uid={0}&key={1}", userid, key));
                    userinfo2.Add(key);
                    userinfo2.Add("3");
                    userinfo2.Add(userid.ToString());
                    userinfo2.Add(UIDstr);
                    // The OK reply has only the first six items: no display name, photo or
                    // version.
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers) {
                    if (!ErrorUsers.ContainsKey(UIDstr))
                    {
                        ErrorUsers.Add(UIDstr, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UIDstr].Errors -= 1;
                        ErrorUsers[UIDstr].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UIDstr].Errors.ToString());
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
            else
            {
                // The student id is the UID parsed back from its string form.
                int sid = swq.Tools.GetInt(UIDstr);
                if (swq.RsDebug)
                    Password = VELLEREN.db.Student.GetPassword(sid);
                else
                    Password = VELLEREN.db.Student.GetPassword(sid,mobile); //考虑固定密码为密码
                // A missing student password returns null at once, without a NO array and without
                // touching the failure count.
                if (Password == null)
                    return null;
                if (db.Student.ExistStudent(sid, Password))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(UIDstr);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(sid.ToString());
                    // Cached under caSession_s with the five common items, expiring after 60
                    // seconds.
                    HttpRuntime.Cache.Insert("caSession_s" + sid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    if (Password.Length == 32)
                    {
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}&md5=32", sid, key));
                    }
                    else
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}", sid, key));
                    userinfo2.Add(key);
                    userinfo2.Add("1"); //new OA
                    userinfo2.Add(sid.ToString());
                    userinfo2.Add(UIDstr);
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers) {
                    if (!ErrorUsers.ContainsKey(UIDstr))
                    {
                        ErrorUsers.Add(UIDstr, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UIDstr].Errors -= 1;
                        ErrorUsers[UIDstr].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UIDstr].Errors.ToString());
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
        }
        /// <summary>
        /// Same flow and lockout as CreateSession, but the caller's SchoolID goes into the cache
        /// entry and the reply instead of display name, photo and version.
        /// </summary>
        [WebMethod(Description = "创建学员或员工登录会话密钥，失败返回null，有效时间1分钟，不用APP登录。")]
        public string[] CreateSession_App(int UID, string UserName, string Password,int SchoolID)
        {
            if (UID > 0)
            {
                UserName = UID.ToString();
            }
            // Lockout check identical to CreateSession; the key is UserName after a positive UID
            // has replaced it.
            lock (ErrorUsers)
            if (ErrorUsers.ContainsKey(UserName))
            {
                LoginErrorInfo lei = ErrorUsers[UserName];
                if (lei.Time < cDateTime.Now.AddMinutes(-errorLockMinutes))
                {
                    ErrorUsers.Remove(UserName);
                }
                else
                {
                    if (ErrorUsers[UserName].Errors <= 0)
                    {
                        List<string> usernofo = new List<string>();
                        usernofo.Add("NO");
                        usernofo.Add(errorMaxCount.ToString());
                        usernofo.Add(errorLockMinutes.ToString());
                        usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                        usernofo.Add((ErrorUsers[UserName].Time.AddMinutes(errorLockMinutes) - cDateTime.Now).Minutes.ToString());
                        usernofo.Add("0"); //new OA
                        return usernofo.ToArray();
                    }
                }
            }
            string encryptSession = "";
            if (Password.Contains("$$$$$")) //新OA
            {
                string[] pwdinfo = System.Text.RegularExpressions.Regex.Split(Password, "\\$\\$\\$\\$\\$");
                Password = pwdinfo[0];
                encryptSession = pwdinfo[1];
            }

            int userid = UID;
            if (!(UID > 0))
            {
                userid = db.Users.GetUserID(UserName);
            }
            else
            {
                userid = swq.Tools.GetInt(db.GetValue("Users", "UserID", "UserID", userid));
            }
            if (userid > 0)
            {
                string username = db.Users.autoExistUser(userid, Password);
                if (!string.IsNullOrEmpty(username))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(UserName);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(userid.ToString());
                    // The caller's SchoolID takes the slot that CreateSession fills with 0.
                    userinfo.Add(SchoolID.ToString()); //校区编号
                    userinfo.Add(encryptSession); //新OA
                    HttpRuntime.Cache.Insert("caSession_u" + userid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    userinfo2.Add(string.Format("autologin.aspx?uid={0}&key={1}", userid, key));
                    userinfo2.Add(key);
                    userinfo2.Add("3");
                    userinfo2.Add(userid.ToString());
                    userinfo2.Add(UserName);
                    // The OK reply ends with SchoolID as its seventh item.
                    userinfo2.Add(SchoolID.ToString());
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers)
                {
                    if (!ErrorUsers.ContainsKey(UserName))
                    {
                        ErrorUsers.Add(UserName, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UserName].Errors -= 1;
                        ErrorUsers[UserName].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
            else
            {
                int sid = swq.Tools.GetInt(UserName);
                if (db.Student.ExistStudent(sid, Password))
                {
                    string key = NewSessionKey();
                    List<string> userinfo = new List<string>();
                    userinfo.Add(key);
                    userinfo.Add(UserName);
                    userinfo.Add(Password);
                    userinfo.Add(HttpContext.Current.Request.UserHostAddress);
                    userinfo.Add(sid.ToString());
                    // Student entries here also carry SchoolID as a sixth item, unlike the student
                    // entries in CreateSession.
                    userinfo.Add(SchoolID.ToString());
                    HttpRuntime.Cache.Insert("caSession_s" + sid + swq.Partition, userinfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    List<string> userinfo2 = new List<string>();
                    userinfo2.Add("OK");
                    if (Password.Length == 32)
                    {
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}&md5=32", sid, key));
                    }
                    else
                        userinfo2.Add(string.Format("autologin.aspx?sid={0}&key={1}", sid, key));
                    userinfo2.Add(key);
                    userinfo2.Add("1"); //new OA
                    userinfo2.Add(sid.ToString());
                    userinfo2.Add(UserName);
                    userinfo2.Add(SchoolID.ToString());
                    return userinfo2.ToArray();
                }
                else lock (ErrorUsers)
                {
                    if (!ErrorUsers.ContainsKey(UserName))
                    {
                        ErrorUsers.Add(UserName, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now));
                    }
                    else
                    {
                        ErrorUsers[UserName].Errors -= 1;
                        ErrorUsers[UserName].Time = cDateTime.Now;
                    }
                    List<string> usernofo = new List<string>();
                    usernofo.Add("NO");
                    usernofo.Add(errorMaxCount.ToString());
                    usernofo.Add(errorLockMinutes.ToString());
                    usernofo.Add(ErrorUsers[UserName].Errors.ToString());
                    usernofo.Add("0");
                    usernofo.Add("0"); //new oa
                    return usernofo.ToArray();
                }
            }
        }
        /// <summary>
        /// Fills four bytes from the cryptographic RNG and returns them as a non-negative decimal
        /// string.
        /// </summary>
        private static string NewSessionKey()
        {
            byte[] buffer = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            // Masking with int.MaxValue clears the sign bit, so the result is 0 to 2147483647;
            // example: bytes that read as -1 become 2147483647.
            return (BitConverter.ToInt32(buffer, 0) & int.MaxValue).ToString();
        }

        /// <summary>
        /// Checks the credentials directly instead of using IsLogin. Failures return a text reply
        /// that starts with NO:, and success returns getmsg's result.
        /// </summary>
        [WebMethod(Description = "获取APP消息。")]
        public string GetMsg(int UID, string Password, int UserType)
        {
            if (UserType == 3)
            {
                // Staff (UserType 3) passwords are Md5-hashed before the check, and any other
                // UserType is checked as a student with the raw password.
                string username = db.Users.ExistUser(UID, swq.Tools.Md5(Password));
                if (!string.IsNullOrEmpty(username))
                {
                    return getmsg(UID, UserType);
                }
                else
                {
                    return "NO:不存在的用户。";
                }
            }
            else
            {
                if (db.Student.ExistStudent(UID, Password))
                {
                    return getmsg(UID, UserType);
                }
                else
                {
                    return "NO:不存在的学员。";
                }
            }
        }

        /// <summary>
        /// Reads rows only when the cache flag for this user and type is set; otherwise returns
        /// "NO" without touching the store. Reply format: "OK:" plus records joined by "$".
        /// </summary>
        private string getmsg(int userid, int usertype)
        {
            StringBuilder strInfo = new StringBuilder();
            // The flag is checked first, so a user with nothing flagged costs no database read.
            bool bln = swq.Cache.ExistAppUser(userid, usertype);
            if (bln)
            {
                DataTable dt = db.LocalMsg.GetAppSendings(50, userid, usertype);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row is deleted from the store before it is encoded, so a message is
                        // only ever returned once.
                        db.LocalMsg.DeleteAppSending((int)dr["AppMsgID"]);
                        // Sender name, content and time (yyyy-MM-dd HH:mm:ss) are each encoded as
                        // UTF-8 Base64 and joined with "$".
                        string str = swq.Tools.EncodeBase64("utf-8", dr["FriendName"].ToString()) + "$" + swq.Tools.EncodeBase64("utf-8", dr["Content"].ToString()) + "$" + swq.Tools.EncodeBase64("utf-8", ((DateTime)dr["DateAndTime"]).ToString("yyyy-MM-dd HH:mm:ss"));
                        // The joined record is encoded a second time, so the outer "$" separators
                        // split only whole records.
                        str = swq.Tools.EncodeBase64("utf-8", str);
                        strInfo.Append(str + "$");
                    }
                    // Both branches clear the flag, so the next call returns "NO" until something
                    // sets it again.
                    swq.Cache.DelAppUser(userid, usertype);
                }
                else
                {
                    swq.Cache.DelAppUser(userid, usertype);
                }
                string strResult = strInfo.ToString();
                // Removes the "$" left after the last record; with no rows the reply is just
                // "OK:".
                if (strResult.EndsWith("$"))
                    strResult = strResult.Substring(0, strResult.Length -1);
                return "OK:" + strResult;
            }
            else
            {
                // "NO" here means nothing is flagged, unlike the "NO:" text that GetMsg returns
                // for bad credentials.
                return "NO";
            }
        }
        
    }
}
