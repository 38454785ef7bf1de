/*
 * Handles a posted login form for one of two account kinds, chosen by the LoginType field.
 * Page_Load reads the form fields, runs the certificate check for type 1, then calls Login. Login
 * collects every validation failure into one Message and proceeds only if CallValidate passes.
 * Type 1 goes through UserCookie, which records the login, picks a starting school and redirects.
 * Type 2 writes student cookies and redirects.
 */
namespace VELLEREN
{
    using System;

    public class PostLogin : staticUserInfo
    {
        /// <summary>
        /// 1 selects the users-table login, 2 the student login; any other value makes Login do
        /// nothing.
        /// </summary>
        private int LoginType = 0;
        private string UserName = "";
        private string Password = "";
        private string ValidateCode = "";
        /// <summary>
        /// Defaults to false when the form omits SaveCookie or sends it empty.
        /// </summary>
        private bool SaveCookie = false;
        private swq.Cert cert = null;
        /// <summary>
        /// Set only by CallCert, which runs only for LoginType 1, so it stays false on student
        /// logins.
        /// </summary>
        private bool availableCert = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.LoginType = swq.Tools.GetInt(base.Request.Form["LoginType"]);
            this.UserName = base.Request.Form["UserName"];
            this.Password = base.Request.Form["Password"];
            this.ValidateCode = base.Request.Form["ValidateCode"];
            if (!string.IsNullOrEmpty(base.Request.Form["SaveCookie"]))
            {
                if (base.Request.Form["SaveCookie"] == "0")
                {
                    this.SaveCookie = false;
                }
                else if (base.Request.Form["SaveCookie"] == "1")
                {
                    this.SaveCookie = true;
                }
                else
                {
                    // Neither "0" nor "1": bool.Parse accepts only "true"/"false" in any letter
                    // case and throws on anything else.
                    this.SaveCookie = bool.Parse(base.Request.Form["SaveCookie"]);
                }
            }
            if (this.LoginType == 1)
            {
                // Runs before Login because CallCert may end the response; the login checks then
                // never run.
                CallCert();
            }
            this.Login();
        }

        /// <summary>
        /// Runs only after every check in Login has passed, and reads only the first row of dtUser.
        /// </summary>
        private void UserCookie(System.Data.DataTable dtUser)
        {
            swq.UserInfo userInfo = new swq.UserInfo();
            userInfo.UserID = (int)dtUser.Rows[0]["UserID"];
            userInfo.UserName = dtUser.Rows[0]["UserName"].ToString();
            userInfo.TrueName = dtUser.Rows[0]["TrueName"].ToString();
            userInfo.UserFace = dtUser.Rows[0]["UserFace"].ToString();
            userInfo.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
            userInfo.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
            // Stores an Md5_32 digest of the already hashed stored password, not the typed
            // password.
            userInfo.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
            userInfo.SessionID = Session.SessionID;
            if (this.SaveCookie)
            {
                // Without SaveCookie no Expires is set here.
                userInfo.Expires = cDateTime.Now.AddYears(1);
            }
            if (this.availableCert)
            {
                // A failed certificate permission check calls Quit and shows a message, so no
                // login or online record is written.
                if (!this.cert.IsRead(userInfo))
                {
                    userInfo.Quit();
                    Message.Show("证书权限不足。");
                    return;
                }
            }
            db.Users.UpdateUserLoginTran(cDateTime.Now.ToString(), Request.UserHostAddress, (int)dtUser.Rows[0]["UserID"]);
            db.Online.InsertOnlineTran(Session.SessionID, (int)dtUser.Rows[0]["UserID"], dtUser.Rows[0]["UserName"].ToString(), dtUser.Rows[0]["UserFace"].ToString() ?? "", "外部登录", Request.UserHostAddress, cDateTime.Now.ToString(), false);
            swq.Web.InsertSysLog(userInfo, UserEvent.Login);
            int uid = (int)dtUser.Rows[0]["UserID"];
            int sid = (-1);
            userInfo.SchoolID = 0;
            // The cookie name carries the Partition suffix, so each partition remembers its own
            // default school.
            System.Web.HttpCookie cookie = base.Request.Cookies[("DefaultSchoolID" + swq.Partition.ToString())];
            if (cookie != null)
            {
                sid = swq.Tools.GetInt(cookie.Value);
            }
            // Keeps the remembered school only if it exists in the cached school table with
            // LockState 1; a missing cookie gives -1, which Find is not expected to match.
            if (!NormalSchool(sid))
            {
                sid = (-1);
            }
            UserPurview item = PurviewData.GetPurviewCache(uid, 0);
            // An empty ReadSchools list leaves SchoolID at 0. Otherwise the remembered school must
            // be in the list; if not, 0 is used when the list contains 0, else the first entry.
            // Example: cookie 5, list {3, 7} gives sid -1 and SchoolID 3.
            if (item.ReadSchools.Items.Count > 0)
            {
                if (!item.ReadSchools.Items.Contains(sid))
                {
                    sid = (-1);
                }
                if (sid > (-1))
                {
                    userInfo.SchoolID = sid;
                }
                else
                {
                    bool isAll = item.ReadSchools.Items.Contains(0);
                    if (isAll) userInfo.SchoolID = 0; else {
                        userInfo.SchoolID = item.ReadSchools.Items[0];
                    }
                }
            }
            // Clears this user's cached purview, which GetPurviewCache filled above, before
            // leaving the page.
            swq.Cache.RemoveUserPurviewCache((int)dtUser.Rows[0]["UserID"]);
            if (swq.SoftRunPlatform == SoftRunPlatform.Micro)
            {
                swq.Web.Goto("Mobile/frame/index.aspx");
            }
            else
            {
                swq.Web.Goto("frame/index.aspx");
            }
        }

        /// <summary>
        ///    检查校区是否是已开放，已锁定的，不允许登录。
        /// </summary>
        private bool NormalSchool(int sid)
        {
            // Looks the id up by primary key in the cached school table.
            System.Data.DataRow drSchool = swq.Cache.GetSchool().Rows.Find(sid);
            if (drSchool != null)
            {
                // Only LockState 1 counts as open; a missing row or any other value returns false.
                if ((int)drSchool["LockState"] == 1)
                {
                    return true;
                }
            }
            return false;
        }

        private void Login()
        {
            if (this.LoginType == 1)
            {
                // 用户登录验证
                Message msg = new Message();
                int uid = 0;
                // Read before the check and removed right after it, so each stored code can be
                // compared once, pass or fail.
                object valNo = Session["ValationNo" + swq.Partition];
                if (UserName == "") {
                    msg.Add("请输入用户名！");
                }
                if (Password == "") {
                    msg.Add("请输入密码！");
                }
                if (swq.ValidateNum) {
                    if (valNo == null || ValidateCode != valNo.ToString()) msg.Add("验证码错误！");
                    Session.Remove("ValationNo" + swq.Partition);
                }
                // The lookup runs even when the user name is empty; the empty-name message is
                // already queued.
                System.Data.DataTable dt = db.Users.GetUser(UserName);
                if (dt.Rows.Count == 0) {
                    msg.Add("用户名或密码错误！");
                } else {
                    // Compares the stored value with the Md5 of the typed password.
                    if (dt.Rows[0]["Password"].ToString() != swq.Tools.Md5(Password)) {
                        msg.Add("用户名或密码错误！");
                    }
                    // Each later check runs only while no earlier message has been added, so at
                    // most one reason is reported past the password check.
                    if (msg.Validate) {
                        if (System.Convert.ToInt32(dt.Rows[0]["LockState"]) == 0) {
                            msg.Add("帐号已锁定！");
                        }
                    }
                    if (msg.Validate) {
                        if (System.Convert.ToInt32(dt.Rows[0]["School_LockState"]) == 0) {
                            // Users with UserID 1 or lower are not blocked by a locked school;
                            // their school is activated and the "caSchool" cache is cleared so the
                            // next read sees the change.
                            if ((int)dt.Rows[0]["UserID"] > 1) {
                                msg.Add("校区已锁定！");
                            } else {
                                db.School.Activation((int)dt.Rows[0]["SchoolID"]);
                                swq.Cache.RemoveCache("caSchool");
                            }
                        }
                    }
                    // Assigned whenever a row exists, even if checks failed, but used only for the
                    // API-account test below.
                    uid = System.Convert.ToInt32(dt.Rows[0]["UserID"]);
                    if (msg.Validate) {
                        if (uid > 1) {
                            // APIUsers is a comma list; spaces are stripped so "a, b" matches "b".
                            // Names listed there cannot log in here unless their UserID is 1 or
                            // lower.
                            if (swq.APIUsers.Trim().Length > 0) {
                                StringArr list = new StringArr(swq.APIUsers.Replace(" ", "")) {
                                    SplitChar = ','
                                };
                                if (list.Items.Contains(UserName.Trim())) {
                                    msg.Add("API帐户禁止以WEB方式登录！");
                                }
                            }
                        }
                    }
                }
                if (msg.CallValidate())
                {
                    // 用户Cookie记录
                    UserCookie(dt);
                }
            }
            else if (this.LoginType == 2)
            {
                Message msg = new Message();
                object valNo = Session["ValationNo" + swq.Partition];
                if (UserName == "") {
                    msg.Add("请输入用户名！");
                }
                if (Password == "") {
                    msg.Add("请输入密码！");
                }
                if (swq.ValidateNum) {
                    if (valNo == null || ValidateCode != valNo.ToString()) msg.Add("验证码错误！");
                    Session.Remove("ValationNo" + swq.Partition);
                }
                if (!swq.StuLogin) {
                    msg.Add("学员登录功能未开启！");
                }
                // The user name is taken as the numeric student id.
                bool exist = db.Student.ExistStudent(swq.Tools.GetInt(UserName), Password);
                if (!exist) {
                    msg.Add("用户名或密码错误！");
                }
                if (msg.CallValidate())
                {
                    base.Response.Cookies["StudentID" + swq.Partition.ToString()].Value = swq.Tools.GetInt(UserName).ToString();
                    // The cookie holds Md5_32 applied to the Md5 of the password, not the password
                    // itself.
                    base.Response.Cookies["StuPassword" + swq.Partition.ToString()].Value = swq.Tools.Md5_32(swq.Tools.Md5(Password));
                    base.Response.Cookies["StudentName" + swq.Partition.ToString()].Value = System.Web.HttpContext.Current.Server.UrlEncode(db.GetValue("Student", "StudentName", "StudentID", int.Parse(UserName)).ToString());
                    // Without SaveCookie these three cookies carry no Expires and are session
                    // cookies; with it they last one year.
                    if (this.SaveCookie)
                    {
                        base.Response.Cookies["StudentID" + swq.Partition.ToString()].Expires = cDateTime.Now.AddYears(1);
                        base.Response.Cookies["StuPassword" + swq.Partition.ToString()].Expires = cDateTime.Now.AddYears(1);
                        base.Response.Cookies["StudentName" + swq.Partition.ToString()].Expires = cDateTime.Now.AddYears(1);
                    }
                    if (swq.SoftRunPlatform == SoftRunPlatform.Micro)
                    {
                        swq.Web.Goto("Mobile/Student/index.aspx");
                    }
                    else
                    {
                        swq.Web.Goto("Student/index.aspx");
                    }
                }
            }
        }


        /// <summary>
        /// Empty override: nothing runs at load-complete on this page, replacing the base
        /// implementation.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        private void CallCert()
        {
            if (swq.CertEnabled)
            {
                this.cert = new swq.Cert();
                // CertNet 2 requires a certificate on Internet users, 1 on LAN users, and 3 on
                // both; CertEnabled false skips all of this.
                if (swq.Users.UserNet == UserNet.Internet && (swq.CertNet == 2 || swq.CertNet == 3))
                {
                    this.availableCert = true;
                }
                if (swq.Users.UserNet == UserNet.Lan && (swq.CertNet == 1 || swq.CertNet == 3))
                {
                    this.availableCert = true;
                }
            }
            if (this.availableCert)
            {
                if (!this.cert.ExistCert)
                {
                    base.Response.Write("请使用凭证访问，<a href=\"Cert.aspx\">安装凭证</a>。");
                    // Response.End stops processing of the request, so Login is never reached
                    // without an installed certificate.
                    base.Response.End();
                }
            }
        }

    }

}
