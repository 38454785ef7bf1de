/*
 * Completes a WeChat web OAuth sign-in and links the WeChat user to a staff or student account.
 * Page_Load exchanges the Code query value for an access token and openid, fetches the user's
 * profile and keeps it in ViewState. The action query value then decides what happens next: pay
 * and voucher copy the profile into cookies and redirect, bind leaves the form on screen, and the
 * default case looks up a stored binding and logs that account straight in. Without a binding,
 * btnPost_Click stores one from typed credentials and calls Login, which checks them and, for
 * staff, passes on to UserCookie. The first GET must fill ViewState before any postback can bind.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.IO;

namespace VELLEREN.WeiXin
{
    public class oauth_response : m.staticUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label labMsg;
        protected TextBox tbxUserName;
        protected TextBox tbxPassword;
        protected Button btnPost;

        /// <summary>
        /// 手机验证码的发送次数（键为 acode，即 openid 的哈希值），weixin/sendvsms 读写
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, int> opens = new System.Collections.Generic.Dictionary<int, int>();

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["Code"]))
                { 
                    string url;
                    string data;
                    // The code is single-use, so this step runs only on the first GET; postbacks
                    // skip it and rely on the profile already saved in ViewState.
                    url = string.Format("https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", swq.wx_appid, swq.wx_secret, Request.QueryString["Code"]);
                    data = weixinAPI.GetData(url, "mt_weixin");
                    authorizationCode auCode = GetAuthorizationCode(data);
                    url = string.Format("https://api.weixin.qq.com/sns/userinfo?access_token={0}&openid={1}&lang=zh_CN", auCode.access_token, auCode.openid);
                    data = weixinAPI.GetData(url, "mt_weixin");
                    u userInfo = GetUserInfo(data);
                    // btnPost_Click reads this entry back on postback, and storing it in ViewState
                    // is only possible because u is marked Serializable.
                    this.ViewState["UserInfo"] = userInfo;

                    switch (Request.QueryString["action"] ?? "")
                    {
                        case "pay":
                            // Each cookie name gets swq.Partition appended, so partitions running
                            // side by side keep separate values; free-text fields are URL-encoded
                            // and sex is stored as received.
                            Response.Cookies["openid_" + swq.Partition].Value = Server.UrlEncode(userInfo.openid);
                            Response.Cookies["unionid_" + swq.Partition].Value = Server.UrlEncode(userInfo.unionid);
                            Response.Cookies["sex_" + swq.Partition].Value = userInfo.sex;
                            Response.Cookies["nickname_" + swq.Partition].Value = Server.UrlEncode(userInfo.nickname);
                            Response.Cookies["headimgurl_" + swq.Partition].Value = Server.UrlEncode(userInfo.headimgurl);
                            Response.Cookies["province_" + swq.Partition].Value = Server.UrlEncode(userInfo.province);
                            Response.Cookies["city_" + swq.Partition].Value = Server.UrlEncode(userInfo.city);
                            Response.Cookies["country_" + swq.Partition].Value = Server.UrlEncode(userInfo.country);
                            string payurl = Request.QueryString["payurl"];
                            Uri payTarget;
                            // Uri.TryCreate resolves payurl against the current request URL, so a
                            // relative value such as pay.aspx?id=5 lands on this host and passes,
                            // while an absolute URL on another host fails the comparison, and the
                            // page then renders without redirecting.
                            if (!string.IsNullOrEmpty(payurl) && Uri.TryCreate(Request.Url, payurl, out payTarget) && string.Equals(payTarget.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                                Response.Redirect(payurl);
                            break;
                        case "voucher":
                            // A null unionid is passed as an empty string; if several rows match,
                            // only the first is used.
                            System.Data.DataTable wxData = db.WeiXin.GetWXUsers(userInfo.openid, userInfo.unionid??"");
                            if (wxData.Rows.Count > 0)
                            {
                                Response.Cookies["cid_" + swq.Partition].Value = wxData.Rows[0]["CID"].ToString();
                                Response.Cookies["usertype_" + swq.Partition].Value = wxData.Rows[0]["UserType"].ToString();
                                //红包优惠券
                                if ((int)wxData.Rows[0]["UserType"] == 1)
                                {
                                    // Only accounts of type 1 get their vouchers tied to this
                                    // openid and unionid.
                                    db.Voucher.UpdateVoucher((int)wxData.Rows[0]["CID"], userInfo.openid ?? "", userInfo.unionid ?? "");
                                };
                            }
                            else { 
                                //关注的用户-------
                                if (Request.Cookies["cid_"+swq.Partition]!=null)
                                {
                                    // Setting a past expiry on a response cookie makes the browser
                                    // delete the cid cookie left by an earlier login, so an
                                    // unbound follower cannot keep acting as that account.
                                    Response.Cookies["cid_" + swq.Partition].Expires = cDateTime.Now.AddYears(-1);
                                }
                                Response.Cookies["usertype_" + swq.Partition].Value = ((int)MTenum.MT用户类型.关注用户).ToString();
                            }
                            Response.Cookies["openid_" + swq.Partition].Value = Server.UrlEncode(userInfo.openid);
                            Response.Cookies["unionid_" + swq.Partition].Value = Server.UrlEncode(userInfo.unionid);
                            Response.Cookies["sex_" + swq.Partition].Value = userInfo.sex;
                            Response.Cookies["nickname_" + swq.Partition].Value = Server.UrlEncode(userInfo.nickname);
                            Response.Cookies["headimgurl_" + swq.Partition].Value = Server.UrlEncode(userInfo.headimgurl);
                            Response.Cookies["province_" + swq.Partition].Value = Server.UrlEncode(userInfo.province);
                            Response.Cookies["city_" + swq.Partition].Value = Server.UrlEncode(userInfo.city);
                            Response.Cookies["country_" + swq.Partition].Value = Server.UrlEncode(userInfo.country);
                            // The unionid is passed as the recommend value, and Response.Redirect
                            // ends the response, so the break below is not reached.
                            Response.Redirect("voucher.aspx?recommend=" + userInfo.unionid);
                            break;
                        case "bind":
                            //扫码绑定：已绑定的微信号也留在本页再绑定帐号，不自动登录
                            break;
                        default:
                            // The default case logs in automatically only when a binding row
                            // exists; with no row, the page renders its form so btnPost_Click can
                            // create the binding.
                            wxData = db.WeiXin.GetWXUsers(userInfo.openid ?? "", userInfo.unionid ?? "");
                            if (wxData.Rows.Count > 0)
                            {
                                    Response.Cookies["cid_" + swq.Partition].Value = wxData.Rows[0]["CID"].ToString();
                                Response.Cookies["openid_" + swq.Partition].Value = Server.UrlEncode(userInfo.openid);
                                Response.Cookies["unionid_" + swq.Partition].Value = Server.UrlEncode(userInfo.unionid);
                                Response.Cookies["sex_" + swq.Partition].Value = userInfo.sex;
                                Response.Cookies["nickname_" + swq.Partition].Value = Server.UrlEncode(userInfo.nickname);
                                Response.Cookies["headimgurl_" + swq.Partition].Value = Server.UrlEncode(userInfo.headimgurl);
                                Response.Cookies["province_" + swq.Partition].Value = Server.UrlEncode(userInfo.province);
                                Response.Cookies["city_" + swq.Partition].Value = Server.UrlEncode(userInfo.city);
                                Response.Cookies["country_" + swq.Partition].Value = Server.UrlEncode(userInfo.country);
                                Response.Cookies["usertype_" + swq.Partition].Value = wxData.Rows[0]["UserType"].ToString();

                                if ((int)wxData.Rows[0]["UserType"] == 1)
                                {
                                    db.Voucher.UpdateVoucher((int)wxData.Rows[0]["CID"], userInfo.openid, (userInfo.unionid ?? ""));
                                    // The password kept in the binding row is the plain text typed
                                    // in btnPost_Click, so it can be replayed through ExistStudent
                                    // and Login for students.
                                    if (db.Student.ExistStudent((int)wxData.Rows[0]["CID"], wxData.Rows[0]["password"].ToString()))
                                        Login(wxData.Rows[0]["CID"].ToString(), wxData.Rows[0]["password"].ToString(), 1);
                                    else
                                    {
                                    }
                                }
                                if ((int)wxData.Rows[0]["UserType"] == 3)
                                {
                                    // For staff, the stored plain password is MD5-hashed to match
                                    // the Users table, and ExistUser returns the user name that
                                    // Login then needs, or an empty value when nothing matches.
                                    string name = db.Users.ExistUser((int)wxData.Rows[0]["CID"], swq.Tools.Md5(wxData.Rows[0]["password"].ToString()));
                                    swq.Web.SetLog("userName:" + name);
                                    if (!string.IsNullOrEmpty(name))
                                        Login(name, wxData.Rows[0]["password"].ToString(), 3);
                                    else
                                    { 
                                    }
                                }
                                
                            }
                            break;
                    }
                }
                else {
                    // Reached when there is no Code query value, for example when the page is
                    // opened directly rather than through the OAuth callback.
                    Response.Write("未验证。"); 
                }
            }
        }
        public authorizationCode GetAuthorizationCode(string content)
        {
            authorizationCode akey = new authorizationCode();
            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
            StringWriter sw = new StringWriter();
            serializer.Serialize(new Newtonsoft.Json.JsonTextWriter(sw), akey);

            StringReader sr = new StringReader(content);
            // Deserialization maps JSON keys onto the properties by name, so fields missing from
            // the response stay null; text that is not JSON makes the reader throw.
            authorizationCode authorizationCode = (authorizationCode)serializer.Deserialize(new Newtonsoft.Json.JsonTextReader(sr), typeof(authorizationCode));

            return authorizationCode;
        }
        public u GetUserInfo(string content)
        {
            u akey = new u();
            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
            StringWriter sw = new StringWriter();
            serializer.Serialize(new Newtonsoft.Json.JsonTextWriter(sw), akey);

            StringReader sr = new StringReader(content);
            // Same mapping for the userinfo response; the openid, nickname and other values become
            // the cookie and binding data used above.
            u userInfo = (u)serializer.Deserialize(new Newtonsoft.Json.JsonTextReader(sr), typeof(u));

            return userInfo;
        }
        public static string GetData(string url, string agent)
        {
            string result = "";
            try
            {
                System.Net.CookieContainer cookie = new System.Net.CookieContainer();

                // A fresh CookieContainer is created on each call, so no cookies carry over from
                // one request to the next.
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)WebRequest.Create(url);
                if (!string.IsNullOrEmpty(agent))
                    req.UserAgent = agent;
                req.Timeout = 60000;
                req.CookieContainer = cookie;
                System.Net.HttpWebResponse res = (System.Net.HttpWebResponse)req.GetResponse();
                // GetResponse throws for error statuses such as 404 or 500, so those reach the
                // catch; any other non-OK status that gets here leaves the result empty.
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                    result = reader.ReadToEnd();
                    reader.Close();
                }
                res.Close();
            }
            catch (Exception ex)
            {
                // On failure the caller receives the exception message in place of the response
                // body.
                return ex.Message;
            }
            return result;
        }
        public class authorizationCode
        {
            public string access_token { get; set; }
            /// <summary>
            /// The JSON property names must match the token response keys exactly; expires_in is
            /// read as a string rather than a number.
            /// </summary>
            public string expires_in { get; set; }
            public string refresh_token { get; set; }
            public string openid { get; set; }
            public string scope { get; set; }
        }
        [Serializable]
        public class u
        {
            public string openid { get; set; }
            public string nickname { get; set; }
            public string sex { get; set; }
            public string province { get; set; }
            public string city { get; set; }
            public string country { get; set; }
            public string headimgurl { get; set; }
            public string unionid { get; set; }
        }
        /// <summary>
        /// UserType 3 takes the staff path and 1 the student path, matching the MT用户类型 values
        /// passed by btnPost_Click; any other value does nothing.
        /// </summary>
        protected void Login(string UserName, string password, int UserType)
        {
            //------------------------手机登录-教工
            if (UserType == 3)
            {
                Message mes = new Message(true);
                int LoginError = 0;
                if (UserName.Trim() == "")
                {
                    // Errors accumulate in mes instead of returning early, so an empty user name
                    // still goes on to the database lookup below.
                    mes.Add("请输入用户名！");
                }
                if (password.Trim() == "")
                {
                    mes.Add("请输入密码！");
                }

                System.Data.DataTable dtu = db.Users.GetUser(UserName);
                if (dtu.Rows.Count == 0)
                {
                    mes.Add("用户名或密码错误！");
                }
                else
                {
                    // The Users table holds the MD5 of the password, so the plain input is hashed
                    // before the comparison.
                    if (dtu.Rows[0]["Password"].ToString() != swq.Tools.Md5(password))
                    {
                        mes.Add("用户名或密码错误！");
                    }
                    // Each later check runs only while mes.Validate still holds, so a wrong
                    // password is reported without also testing the lock states.
                    if (mes.Validate)
                    {
                        if (System.Convert.ToInt32(dtu.Rows[0]["LockState"]) == 0)
                        {
                            mes.Add("帐号已锁定！");
                        }
                    }
                    if (mes.Validate)
                    {
                        if (System.Convert.ToInt32(dtu.Rows[0]["School_LockState"]) == 0)
                        {
                            // A locked school blocks users whose UserID is above 1; for UserID 0
                            // or 1 the school is reactivated instead and the caSchool cache entry
                            // dropped, so the next read sees it unlocked.
                            if ((int)dtu.Rows[0]["UserID"] > 1)
                            {
                                mes.Add("校区已锁定！");
                            }
                            else {
                                db.School.Activation((int)dtu.Rows[0]["SchoolID"]);
                                swq.Cache.RemoveCache("caSchool");
                            }

                        }
                    }
                }
                // The user cookie is issued only when CallValidate reports no errors.
                if (mes.CallValidate())
                {
                    UserCookie(dtu);
                }

            }
            //------------------------手机登录-学生
            if (UserType == 1)
            {
                Message mes = new Message(true);
                if (UserName.Trim() == "")
                {
                    mes.Add("请输入用户名！");
                }
                if (password.Trim() == "")
                {
                    mes.Add("请输入密码！");
                }
                // The user name is treated as a numeric StudentID here, and the same conversion is
                // used for the cookie.
                bool resultStu = db.Student.ExistStudent(swq.Tools.GetInt(UserName), password.Trim());
                if (!resultStu)
                {
                    mes.Add("用户名或密码错误！");
                }

                if (mes.CallValidate())
                {
                    Response.Cookies["StudentID" + swq.Partition].Value = swq.Tools.GetInt(UserName.Trim()).ToString();
                    // The cookie holds Md5_32 of the MD5 hash, the same double-hashed form
                    // UserCookie stores for staff passwords.
                    Response.Cookies["StuPassword" + swq.Partition].Value = swq.Tools.Md5_32(swq.Tools.Md5(password.Trim()));
                    // int.Parse needs the trimmed user name to be plain digits, otherwise it
                    // throws even after the checks above have passed.
                    Response.Cookies["StudentName" + swq.Partition].Value = HttpContext.Current.Server.UrlEncode(db.GetValue("Student", "StudentName", "StudentID", int.Parse(UserName.Trim())).ToString());
                    swq.Web.Goto("../Mobile/Student/index.aspx");
                }
            }
        }
        private void UserCookie(System.Data.DataTable dtUser)
        {
            swq.UserInfo userInfo = new swq.UserInfo();
            userInfo.UserID = (int)dtUser.Rows[0]["UserID"];
            userInfo.UserName = dtUser.Rows[0]["UserName"].ToString();
            userInfo.TrueName = dtUser.Rows[0]["TrueName"].ToString();
            userInfo.UserFace = dtUser.Rows[0]["UserFace"].ToString();
            userInfo.SchoolID = (int)dtUser.Rows[0]["SchoolID"];//这只是临时赋单位SchoolID--------
            userInfo.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
            // The Password column already holds an MD5 hash, so hashing it again with Md5_32 gives
            // the double-hashed value.
            userInfo.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
            userInfo.SessionID = this.Session.SessionID;

            db.Users.UpdateUserLoginTran(cDateTime.Now.ToString(),
            Request.UserHostAddress, (int)dtUser.Rows[0]["UserID"]);

            // When the page has no header, the online entry records 登录中 as its page title.
            db.Online.InsertOnlineTran(Session.SessionID, (int)dtUser.Rows[0]["UserID"],
            dtUser.Rows[0]["UserName"].ToString(), dtUser.Rows[0]["UserFace"].ToString() ?? "",
            this.Header == null ? "登录中" : this.Header.Title, Request.UserHostAddress,
            cDateTime.Now.ToString(), false);

            swq.Web.InsertSysLog(userInfo, UserEvent.Login);

            //选择校区－－－－－－－－－－－－－－－－－－
            int UserID = (int)dtUser.Rows[0]["UserID"];
            int cSchoolID = -1;

            // 0 stays as the school whenever the user's purview lists no readable schools at all.
            userInfo.SchoolID = 0;

            HttpCookie ckSchoolID = Request.Cookies["DefaultSchoolID"+swq.Partition];

            if (ckSchoolID != null)
            {
                cSchoolID = swq.Tools.GetInt(ckSchoolID.Value);
            }

            // A DefaultSchoolID cookie is honoured only for a school that exists and is unlocked;
            // otherwise -1 marks that there is no preference.
            if (!NormalSchool(cSchoolID))
            {
                cSchoolID = -1;
            }

            UserPurview purviews = PurviewData.GetPurviewCache(UserID, 0);
            // Example: the cookie holds 7, school 7 is unlocked, and ReadSchools is [3,5]; 7 is
            // not in the list, so it becomes -1, the list has no 0, and the school becomes 3. If
            // the list contained 0, the school would be 0 instead.
            if (purviews.ReadSchools.Items.Count > 0)
            {
                if (!purviews.ReadSchools.Items.Contains(cSchoolID))
                {
                    cSchoolID = -1;
                }
                if (cSchoolID > -1)
                {
                    userInfo.SchoolID = cSchoolID;
                }
                else
                {
                    bool hasAll = purviews.ReadSchools.Items.Contains(0);
                    if (hasAll) userInfo.SchoolID = 0;
                    else
                    {
                        userInfo.SchoolID = purviews.ReadSchools.Items[0];
                    }
                }
            }
            // The cached purview read above is dropped so that the next request rebuilds it.
            swq.Cache.RemoveUserPurviewCache((int)dtUser.Rows[0]["UserID"]);
            swq.Web.Goto("../mobile/frame/index.aspx");
        }
        //判断 DefaultSchoolID 是否正常
        private bool NormalSchool(int sid)
        {
            // Rows.Find searches by the cached table's primary key, so that table must define one;
            // an id such as -1 finds no row and returns false.
            System.Data.DataRow row = swq.Cache.GetSchool().Rows.Find(sid);
            if (row != null)
            {
                if ((int)row["LockState"] == 1)
                    return true;
            }
            return false;
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            // A positive result means a staff login; the user name is not trimmed here, although
            // Login trims it.
            int userId = db.Users.UserAPILogin(tbxUserName.Text.ToString(), swq.Tools.Md5(tbxPassword.Text.ToString().Trim()));
            if (userId>0)
            {
                u u = (u)ViewState["UserInfo"];
                System.Data.DataTable dtUser = db.Users.GetUser(userId);
                // The trimmed plain password is stored with the binding, and later automatic
                // logins replay it; int.Parse requires the profile's sex value to be numeric.
                db.WeiXin.InsertWXUsersTran(u.openid, u.unionid??"", u.nickname, userId, dtUser.Rows[0]["TrueName"].ToString() ,
                    tbxPassword.Text.ToString().Trim(), cDateTime.Now.ToString(),int.Parse(u.sex), u.headimgurl, u.province, u.city, u.country, (int)MTenum.MT用户类型.教工);

                Login(tbxUserName.Text.ToString().Trim(), tbxPassword.Text.ToString().Trim(), (int)MTenum.MT用户类型.教工);
            }
            else {
                // Staff credentials are tried first, and only when they fail are the same inputs
                // checked as a student ID and password.
                if (db.Student.ExistStudent(swq.Tools.GetInt(tbxUserName.Text.ToString()), tbxPassword.Text.ToString().Trim()))
                {
                    u u = (u)ViewState["UserInfo"];
                    System.Data.DataTable dtUser = db.Student.GetStudent(swq.Tools.GetInt(tbxUserName.Text.ToString()));
                    db.WeiXin.InsertWXUsersTran(u.openid, u.unionid??"", u.nickname, swq.Tools.GetInt(tbxUserName.Text.ToString()), dtUser.Rows[0]["StudentName"].ToString(),
                        tbxPassword.Text.ToString().Trim(), cDateTime.Now.ToString(), int.Parse(u.sex), u.headimgurl, u.province, u.city, u.country, (int)MTenum.MT用户类型.学生);
                    // Vouchers are linked to the WeChat identity only for student bindings made
                    // here.
                    db.Voucher.UpdateVoucher(swq.Tools.GetInt(tbxUserName.Text.ToString()), u.openid??"", u.unionid ?? "");

                    Login(tbxUserName.Text.ToString().Trim(), tbxPassword.Text.ToString().Trim(), (int)MTenum.MT用户类型.学生);
                }
                else {
                    // If neither staff nor student credentials match, no binding is written.
                    labMsg.Text = "绑定失败。";
                }
            }
            
        }
    }
}
