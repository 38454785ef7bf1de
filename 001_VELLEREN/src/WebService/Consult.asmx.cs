/*
 * Web service for an external client. Login checks the user's credentials and API permission, then
 * stores the identity in three cookies whose names end with swq.Partition. Every other method
 * calls IsLogin, which checks those cookies, before it returns cached base data or writes
 * potential students. Data methods return null and insert methods return false when the caller is
 * not logged in. The insert methods throw when no recorder name can be found.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Linq;
using System.Web.Services;
using System.Web.Script.Services;
using System.Data;


namespace VELLEREN.WebService
{
    /// <summary>
    /// 咨询接口
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Consult : System.Web.Services.WebService
    {
        [WebMethod(Description = "登录验证，密码需要使用MD5加密16位。")]
        public int Login(string UserName, string Password, int SchoolID, decimal Version)
        {
            return login(UserName, Password, SchoolID, Version);
        }

        /// <summary>
        /// Result codes: a positive UserID means success. Without the API permission the result is
        /// -200 when Version &gt; 0, and -1 otherwise. Any non-positive result with Version &gt; 0
        /// is then replaced by -202. For example, a user without permission at Version 1 gets -200
        /// first and finally -202. At Version 0, a failed login returns whatever UserAPILogin gave,
        /// unless the permission check sets -1.
        /// </summary>
        public int login(string UserName, string Password, int SchoolID, decimal Version)
        {
            int UserID = db.Users.UserAPILogin(UserName, Password);
            bool purview = IsPurview(Purviews.其它_普通用户_允许API调用, UserID, SchoolID);
            if (!purview) 
            {
                if (Version > 0)
                {
                    UserID = -200;
                }
                else
                {
                    UserID = -1; 
                }
            }
            if (UserID > 0)
            {
                // The token is an encrypted forms ticket whose Name is UserName and whose UserData
                // is the UserID. It is non-persistent and expires after
                // FormsAuthentication.Timeout. IsLogin compares it with the two plain cookies.
                HttpContext.Current.Response.Cookies["api_UserID" + swq.Partition].Value = UserID.ToString();
                HttpContext.Current.Response.Cookies["api_UserName" + swq.Partition].Value = UserName;
                HttpContext.Current.Response.Cookies["api_Token" + swq.Partition].Value = FormsAuthentication.Encrypt(
                    new FormsAuthenticationTicket(1, UserName, DateTime.Now, DateTime.Now.Add(FormsAuthentication.Timeout), false, UserID.ToString()));
            }
            else
            {
                if (Version > 0)
                {
                    UserID = -202;
                }
            }
            return UserID;
        }

        [WebMethod(Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            HttpCookie nameCookie = HttpContext.Current.Request.Cookies["api_UserName" + swq.Partition];
            HttpCookie idCookie = HttpContext.Current.Request.Cookies["api_UserID" + swq.Partition];
            HttpCookie tokenCookie = HttpContext.Current.Request.Cookies["api_Token" + swq.Partition];
            // All three cookies are required. The check passes only when the decrypted ticket
            // matches both plain cookies, and a token that fails to decrypt returns false instead
            // of throwing.
            if (nameCookie != null && idCookie != null && tokenCookie != null)
            {
                try
                {
                    FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(tokenCookie.Value);
                    return ticket != null && ticket.Name == nameCookie.Value && ticket.UserData == idCookie.Value;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        [WebMethod(Description = "返回基础数据最后更新日期。")]
        public DateTime LastBaseDbDate()
        {
            return swq.Cache.LastBaseDbDate;
        }

        [WebMethod(Description = "返回校区信息。")]
        public DataTable GetSchool()
        {
            // This method and the three getters below it all return null when not logged in.
            // Otherwise they pass the cached table to swq.Cache.Fill with the filter LockState =
            // 1.
            return IsLogin() ? swq.Cache.Fill(swq.Cache.GetSchool(), "LockState = 1", "") : null;
        }

        [WebMethod(Description = "返回咨询课程。")]
        public DataTable GetPotCourse()
        {
            return IsLogin() ? swq.Cache.Fill(swq.Cache.GetPotCourse(), "LockState = 1", "") : null;
        }

        [WebMethod(Description = "返回媒体信息。")]
        public DataTable GetMedia()
        {
            return IsLogin() ? swq.Cache.Fill(swq.Cache.GetMedia(), "LockState = 1", "") : null;
        }

        [WebMethod(Description = "返回客户状态。")]
        public DataTable GetStatus()
        {
            return IsLogin() ? swq.Cache.Fill(swq.Cache.GetStatus(), "LockState = 1", "") : null;
        }

        [WebMethod(Description = "验证学员登录。")]
        public bool StuLogin(int StudentID, string Password)
        {
            // Returns false both when the caller is not logged in and when the student ID and
            // password do not match.
            if (!IsLogin()) return false;
            bool s = db.Student.ExistStudent(StudentID, Password);
            return s;
        }

        [WebMethod(Description = "写入潜在学员信息，录入者工号为1。")]
        public bool InsertPotentialTran(string PotentialName, int CourseID, string CourseName,
            int Sex, string Appellation, string Tel, string MobileTel, string QQ, string Email, string TimeRule,
            int MediaID, string MediaName, string Remark, int SchoolID, string SchoolName)
        {
            if (IsLogin())
            {
                // Records the entry under user 1.
                return InsertPotentialForUser(PotentialName, CourseID, CourseName,
                                Sex, Appellation, Tel, MobileTel, QQ, Email, TimeRule,
                                MediaID, MediaName, Remark, 1, SchoolID, SchoolName);
            }
            return false;
        }

        [WebMethod(Description = "写入潜在学员信息，可指定录入者。")]
        public bool InsertPotentialForUser(string PotentialName, int CourseID, string CourseName,
            int Sex, string Appellation, string Tel, string MobileTel, string QQ, string Email, string TimeRule,
            int MediaID, string MediaName, string Remark, int UserID, int SchoolID, string SchoolName)
        {
            // New potential students always start at status 1. Rows.Find needs a primary key on
            // the status table and returns null when status 1 is missing, so the indexer would
            // then throw. Tel, MobileTel, QQ and Email pass through swq.Tools.ToDBC before they
            // are stored. The arguments to InsertPotentialTran are positional, so the blank
            // placeholders must stay in place.
            if (IsLogin())
            {
                int StatusID = 1;
                string StatusName = (string)swq.Cache.GetStatus().Rows.Find(StatusID)["StatusName"];
                string CheckInName = db.Users.GetNormalTrueName(UserID);
                // The thrown exception carries Data["Send"] = false for whoever catches it.
                if (string.IsNullOrEmpty(CheckInName))
                {
                    Exception ex1 = new Exception("此帐号不存在或被禁用。");
                    ex1.Data.Add("Send", false);
                    throw ex1;
                }
                //写入潜在与跟踪信息
                return db.Potential.InsertPotentialTran(PotentialName, CourseID, CourseName,
                    StatusID, cDateTime.Now.ToString(), Sex, Appellation, "", DBNull.Value, 0, DBNull.Value, swq.Tools.ToDBC(Tel),
                    swq.Tools.ToDBC(MobileTel), "", "", "", swq.Tools.ToDBC(QQ), "",
                    swq.Tools.ToDBC(Email), "", "", "", "", "", "", "", "", "", "",
                    TimeRule, MediaID, MediaName, StatusID, StatusName,
                    Remark, DBNull.Value, "", UserID, CheckInName, SchoolID, SchoolName, 1);
            }
            return false;
        }

        [WebMethod(Description = "写入潜在学员信息，2013完整版。")]
        public bool InsertPotential2013(string PotentialName, int CourseID, string CourseName,
            int Sex, string Appellation, string Tel, string MobileTel, string QQ, string Email,
            string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, 
            string TimeRule, int MediaID, string MediaName, string Remark, int UserID, int SchoolID, string SchoolName)
        {
            // Works like InsertPotentialForUser, with two differences: Custom1 to Custom5 fill
            // five slots left blank there, and a UserID of 0 can trigger automatic allocation.
            if (IsLogin())
            {
                int StatusID = 1;
                string StatusName = (string)swq.Cache.GetStatus().Rows.Find(StatusID)["StatusName"];
                string CheckInName = db.Users.GetNormalTrueName(UserID);

                //启用了自动分配
                if (UserID == 0)
                {
                    // The candidate list is GetRoleUsers called with the short date from 15 days
                    // ago, then sorted by ServiceNum in ascending order. For example, with
                    // ServiceNum values 3, 1 and 5, the user with 1 is chosen and that DataRow's
                    // ServiceNum becomes 2. If no rows come back or AutoAllocation is off, UserID
                    // stays 0 and the name check below decides the outcome.
                    if (swq.AutoAllocation)
                    {
                        string endTime = (cDateTime.Now.AddDays(-15)).ToString("d");
                        DataTable dt = db.Users.GetRoleUsers(endTime, 2, 0);//读取本校区的顾问信息
                        DataRow[] drs = dt.Select("", "ServiceNum asc");
                        if (drs.Length > 0)
                        {
                            drs[0]["ServiceNum"] = (int)drs[0]["ServiceNum"] + 1;
                            UserID = (int)drs[0]["UserID"];
                            CheckInName = (string)drs[0]["TrueName"];//潜在学员跟进顾问姓名
                        }
                    }
                }

                if (string.IsNullOrEmpty(CheckInName))
                {
                    Exception ex1 = new Exception("此帐号不存在或被禁用。");
                    ex1.Data.Add("Send", false);
                    throw ex1;
                }
                //写入潜在与跟踪信息
                return db.Potential.InsertPotentialTran(PotentialName, CourseID, CourseName,
                    StatusID, cDateTime.Now.ToString(), Sex, Appellation, "", DBNull.Value, 0, DBNull.Value, swq.Tools.ToDBC(Tel),
                    swq.Tools.ToDBC(MobileTel), "", "", "", swq.Tools.ToDBC(QQ), "",
                    swq.Tools.ToDBC(Email), "", "", "", "", "", Custom1, Custom2, Custom3, Custom4, Custom5,
                    TimeRule, MediaID, MediaName, StatusID, StatusName,
                    Remark, DBNull.Value, "", UserID, CheckInName, SchoolID, SchoolName, 1);
            }
            return false;
        }

        /// <summary>
        /// Purview items are indexed from 1 by the enum value. For example, a value of 5 needs at
        /// least 5 items and reads Items[4], which grants the permission when non-zero. A missing
        /// cache entry or a value beyond the count returns false.
        /// </summary>
        private bool IsPurview(Purviews purviewName, int UserID, int SchoolID)
        {
            UserPurview up = PurviewData.GetPurviewCache(UserID, SchoolID);
            if (up != null)
            {
                if (up.Purview.Items.Count < (int)purviewName) return false;
                return up.Purview.Items[(int)purviewName - 1] != 0;
            }
            return false;
        }
    }
}
