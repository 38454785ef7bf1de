/*
 * Handles mobile sign-in for two kinds of account, chosen by hfdLoginType. A value of 1 checks a
 * Users row against a password hash; any other value checks a student number and password. Both
 * paths count failed tries per user name through ErrorManger.Login and refuse a name that is timed
 * out. For staff, CallCert first sets cert and availableCert, which UserCookie reads later.
 * UserCookie then records the login, picks a school and redirects to frame/index.aspx. Students
 * are sent to Student/index.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using VELLEREN;
using VELLEREN.UserCol;
using VELLEREN.Kernel;
using static VELLEREN.Kernel.ErrorManger;
using Newtonsoft.Json;

namespace VELLEREN.Mobile
{
    /// <summary>
    /// 登录
    /// </summary>
    public partial class Login : m.staticUserInfo
    {
        /// <summary>
        /// Both fields are filled only by CallCert, so CallCert must run before UserCookie on the
        /// same request. Otherwise availableCert stays false and the certificate check is skipped.
        /// </summary>
        swq.Cert cert = null;
        private bool availableCert = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The current path and query are passed as geturl, and the link shows only when
            // swq.NetReg is on.
            hlkReg.NavigateUrl = string.Format("reg.aspx?geturl={0}", swq.Web.PathAndQuery());
            hlkReg.Visible = swq.NetReg;
            if (!IsPostBack)
            {
                // On first load, stale online entries are cleared and data expressions are bound
                // before a user who is already logged in is sent to frame/index.aspx.
                swq.Web.ClearOverdueOnline();
                this.DataBind();

                // A target query value, such as target=_top, becomes the form's target window.
                if (!string.IsNullOrEmpty(Request.QueryString["target"])) Form.Target = Request.QueryString["target"];
                if (UserInfo != null && UserInfo.Login) swq.Web.GotoUrl("frame/index.aspx");
                ViewState["Copyright"] = swq.Copyright;
                // With showtype=2 only a line break is stored. Otherwise the count is wrapped in
                // an online_num label, for example 在线:12人.
                ViewState["Online"] = (Request.QueryString["showtype"] == "2" ? "<br />" : " " + string.Format("在线:{0}人", "<label class='online_num'>" + db.Online.GetOnlines().ToString() + "</label>") + "<br />");
                // The += appends to the PoweredBy entry; on a fresh first load that entry is null,
                // which concatenates as empty.
                ViewState["PoweredBy"] += "Powered By:<A href=\"http://www.softvendor.example\" target=\"_blank\">" + swq.SoftName + " v" + swq.Version + " " + swq.VersionName + " </A>";
            }
            // This runs on postbacks too, so the validation-code row always follows the current
            // swq.ValidateNum setting.
            if (swq.ValidateNum) validateNum.Visible = true;
            else
                validateNum.Visible = false;
        }

        #region UserLogin
        /// <summary>
        /// Builds the user object from row 0 of dtUser; the caller only gets here once a row
        /// exists. The stored password field is hashed again with Md5_32. After the certificate
        /// check, it updates the last login time and address, inserts the online entry for this
        /// session, logs UserEvent.Login, chooses a school and redirects.
        /// </summary>
        private void UserCookie(DataTable dtUser)
        {
            #region 用户对象保存到用户Cookie
            swq.UserInfo ui = new swq.UserInfo();
            ui.UserID = (int)dtUser.Rows[0]["UserID"];
            ui.UserName = dtUser.Rows[0]["UserName"].ToString();
            ui.TrueName = dtUser.Rows[0]["TrueName"].ToString();
            ui.UserFace = dtUser.Rows[0]["UserFace"].ToString();
            ui.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
            ui.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
            ui.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
            ui.SessionID = Session.SessionID;

            // The certificate refusal returns before any login time, online entry or system log is
            // written.
            if (availableCert)
            {
                if (!cert.IsRead(ui))
                {
                    ui.Quit();
                    Message.Show("证书权限不足。证书管理页面【cert.aspx】。", true);
                    return;
                }
            }

            db.Users.UpdateUserLoginTran(cDateTime.Now.ToString(),
                            Request.UserHostAddress, (int)dtUser.Rows[0]["UserID"]);

            db.Online.InsertOnlineTran(Session.SessionID,
                           (int)dtUser.Rows[0]["UserID"], dtUser.Rows[0]["UserName"].ToString(), dtUser.Rows[0]["UserFace"].ToString() ?? "", Header.Title,
                           Request.UserHostAddress, cDateTime.Now.ToString(), false);

            swq.Web.InsertSysLog(ui, UserEvent.Login);

            #region 选择默认校区
            // For example, if the cookie holds 3, school 3 has LockState 1 and ReadSchools
            // contains 3, then SchoolID becomes 3. Otherwise SchoolID is 0 when 0 is readable, or
            // else the first readable entry.
            int userid = (int)dtUser.Rows[0]["UserID"];

            int DefaultSchool = -1;
            // SchoolID starts at 0. If the user has no readable schools it stays 0, and only a
            // message is shown.
            ui.SchoolID = 0;

            HttpCookie cookie = Request.Cookies["DefaultSchoolID" + swq.Partition];
            if (cookie != null) DefaultSchool = swq.Tools.GetInt(cookie.Value);
            if (!NormalSchool(DefaultSchool)) DefaultSchool = -1;

            UserPurview upv = PurviewData.GetPurviewCache(userid);
            if (upv != null && upv.ReadSchools.Items.Count > 0)
            {
                if (!upv.ReadSchools.Items.Contains(DefaultSchool)) DefaultSchool = -1;
                if (DefaultSchool > -1) ui.SchoolID = DefaultSchool;
                else
                {
                    if (upv.ReadSchools.Items.Contains(0)) ui.SchoolID = 0;
                    else
                        ui.SchoolID = upv.ReadSchools.Items[0];
                }
            }
            else
                Message.Show("用户没有任何权限。");
            #endregion
            // The purview cache entry is removed only after the school has been chosen from it.
            swq.Cache.RemoveUserPurviewCache((int)dtUser.Rows[0]["UserID"]);
            swq.Web.Goto("frame/index.aspx");
            #endregion
        }

        /// <summary>
        /// Returns true only when sid is found in the cached school table and its LockState is 1. A
        /// value of -1 from a missing cookie gives false. Rows.Find requires that table to have a
        /// primary key.
        /// </summary>
        private bool NormalSchool(int sid)
        {
            DataRow dr = swq.Cache.GetSchool().Rows.Find(sid);
            if (dr != null)
            {
                if ((int)dr["LockState"] == 1)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // A user name of nine characters that is numeric once trimmed forces the student path,
            // whatever hfdLoginType holds. The length is measured before trimming.
            if (tbxUserName.Text.Length == 9 && swq.Tools.IsNumber(tbxUserName.Text.Trim()))
            {
                hfdLoginType.Value = "0";
            }
            if (hfdLoginType.Value == "1")
            {

                // When a certificate is required but absent, CallCert ends the response, so no
                // check below runs.
                CallCert();

                // message.Validate stays true until an error is added, and each later step is
                // gated on it. CallValidate decides whether UserCookie is reached.
                Message message = new Message(true);
                int userid = 0;

                if (tbxUserName.Text.Trim() == "") message.Add("请输入用户名！");

                if (tbxPassword.Text.Trim() == "") message.Add("请输入密码！");

                if (swq.ValidateNum && !ValidateCode1.Validate()) message.Add("验证码错误！");

                // A locked name gets the remaining-minutes message. That error then makes
                // message.Validate false, so the password is never compared.
                if (!VELLEREN.Kernel.ErrorManger.Login.LoginTesting(tbxUserName.Text.Trim()))
                {
                    LoginErrorInfo errorInfo = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                    message.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", errorInfo.Remaining()));
                }

                DataTable dtuser = VELLEREN.db.Users.GetUser(tbxUserName.Text.Trim());

                if (message.Validate)
                {
                    // An unknown name counts as a failed try and gets the same text as a wrong
                    // password. For example, if Errors is 2 after AddError, the message reads
                    // "您还有2次尝试机会"; at 0 the lock message is shown instead.
                    if (dtuser.Rows.Count == 0)
                    {
                        VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                        LoginErrorInfo errorInfo = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                        if (errorInfo.Errors > 0) message.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", errorInfo.Errors));
                        else
                            message.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", errorInfo.Remaining()));
                    }
                    else
                    {
                        // The stored Password is compared with swq.Tools.Md5 of the trimmed input.
                        if (dtuser.Rows[0]["Password"].ToString() != swq.Tools.Md5(tbxPassword.Text.Trim()))
                        {
                            VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                            LoginErrorInfo errorInfo = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                            if (errorInfo.Errors > 0) message.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", errorInfo.Errors));
                            else
                                message.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", errorInfo.Remaining()));
                        }

                        // A user LockState of 0 blocks the login, but only when the password has
                        // already matched.
                        if (message.Validate)
                            if (Convert.ToInt32(dtuser.Rows[0]["LockState"]) == 0) message.Add("帐号已锁定！");

                        //解锁校区
                        if (message.Validate)
                            if (Convert.ToInt32(dtuser.Rows[0]["School_LockState"]) == 0)
                            {
                                // A locked school blocks users with UserID above 1. A UserID of 1
                                // or less reactivates the school instead and drops the caSchool
                                // cache, so NormalSchool later reads fresh data.
                                if ((int)dtuser.Rows[0]["UserID"] > 1)
                                {
                                    message.Add("校区已锁定！");
                                }
                                else
                                {
                                    db.School.Activation((int)dtuser.Rows[0]["SchoolID"]);
                                    swq.Cache.RemoveCache("caSchool");
                                }
                            }

                        userid = Convert.ToInt32(dtuser.Rows[0]["UserID"]);
                    }
                }

                // UserCookie runs only when no error was added, which guarantees dtuser has a row.
                if (message.CallValidate())
                {
                    UserCookie(dtuser);
                }
            }
            else
            {
                //学员登录
                Message message = new Message(true);

                #region
                if (tbxUserName.Text.Trim() == "") message.Add("请输入用户名！");

                if (tbxPassword.Text.Trim() == "") message.Add("请输入密码！");

                if (swq.ValidateNum && !ValidateCode1.Validate()) message.Add("验证码错误！");

                // Student sign-in is refused outright unless swq.StuLogin is on.
                if (!swq.StuLogin) message.Add("学员登录功能未开启！");

                if (!VELLEREN.Kernel.ErrorManger.Login.LoginTesting(tbxUserName.Text.Trim()))
                {
                    LoginErrorInfo errorInfo = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                    message.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", errorInfo.Remaining()));
                }

                if (message.Validate)
                {
                    // The user name is turned into a student ID by GetInt. The trimmed plain
                    // password is passed to ExistStudent unhashed.
                    bool Student = db.Student.ExistStudent(swq.Tools.GetInt(tbxUserName.Text.Trim()), tbxPassword.Text.Trim());
                    if (!Student)
                    {
                        VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                        LoginErrorInfo errorInfo = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                        if (errorInfo.Errors > 0) message.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", errorInfo.Errors));
                        else
                            message.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", errorInfo.Remaining()));
                    }
                }
                #endregion

                if (message.CallValidate())
                {
                    // The stored password is Md5_32 applied to Md5 of the input. The name is then
                    // read from the Student table and the login is logged before redirecting.
                    int UserID = swq.Tools.GetInt(tbxUserName.Text.Trim());
                    string PassWord = tbxPassword.Text.Trim();
                    swq.StuInfo ui = new swq.StuInfo();
                    ui.StudentID = UserID;
                    ui.Password = swq.Tools.Md5_32(swq.Tools.Md5(PassWord));

                    ui.StudentName = VELLEREN.db.GetValue("Student", "StudentName", "StudentID", UserID.ToString()).ToString();
                    db.Student.LoginLog(UserID);

                    FaceManager.delFace(UserID.ToString());

                    swq.Web.Goto("Student/index.aspx");

                }
            }
        }
        /// <summary>
        /// The override has no body, so the base class's LoadComplete handling does not run on this
        /// page.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets Session["PC"] to true before redirecting to login.aspx under the system virtual
        /// path.
        /// </summary>
        protected void lbnPC_Click(object sender, EventArgs e)
        {

            Session["PC"] = true;
            Response.Redirect(swq.SystemVirtualPath + "login.aspx");
        }





        #region 凭证
        /// <summary>
        /// A certificate is required only when CertEnabled is on. Internet users need one when
        /// CertNet is 2 or 3, and LAN users when it is 1 or 3; so a CertNet of 3 covers both. If a
        /// certificate is required and ExistCert is false, an install link is written and
        /// Response.End stops the request.
        /// </summary>
        private void CallCert()
        {
            #region 用户证书
            if (swq.CertEnabled)
            {
                cert = new swq.Cert();

                if (swq.Users.UserNet == UserNet.Internet)
                {
                    if (swq.CertNet == 2 || swq.CertNet == 3) availableCert = true;
                }

                if (swq.Users.UserNet == UserNet.Lan)
                {
                    if (swq.CertNet == 1 || swq.CertNet == 3) availableCert = true;
                }
            }

            if (availableCert)
            {
                if (!cert.ExistCert)
                {

                    Response.Write("请使用凭证访问，<a href=\"../Cert.aspx\">安装凭证</a>。");
                    Response.End();
                }
            }
            #endregion
        }
        #endregion


    }
}
