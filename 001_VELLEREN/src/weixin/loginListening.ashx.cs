/*
 * Completes a login that was authorized elsewhere. The key from the query string is hashed into
 * the same cache key that loginv.Login writes, and a found entry is removed so it can be used only
 * once. Its user type and ID then drive Login. Login's numeric result is written as the whole
 * response body: 1 for staff, 2 for a student, and a negative number for each refusal. For staff,
 * UserCookie records the login and picks a school, with NormalSchool vetting the school taken from
 * a cookie.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;
using System.Data; 

namespace VELLEREN.weixin
{

    /// <summary>
    /// Needs session state because UserCookie reads Session.SessionID for the online record.
    /// </summary>
    public class loginListening : IHttpHandler, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                string key = context.Request.QueryString["key"];

                // Must match the key built in loginv.Login exactly (prefix, Md5 of the raw key,
                // partition suffix); any difference means the entry is never found and the reply
                // stays -6.
                string cacheKey = "caLoginV_" + swq.Tools.Md5(key) + swq.Partition;

                Object cacheItems = HttpRuntime.Cache[cacheKey];

                // A missing entry, or one past the 60 second absolute expiry set by loginv, fails
                // this test and yields -6, so a request made before authorization just gets -6.
                if (cacheItems is List<string>)
                {
                    List<string> l = (List<string>)cacheItems;

                    // The list is written as [user type, ID, empty string]; only the first two
                    // items are read, and int.Parse throws into the catch (-7) if either is not
                    // numeric.
                    int UserType = int.Parse(l[0]);
                    int cid = int.Parse(l[1]);

                    // Removed before Login runs, so one authorization is consumed even when Login
                    // then refuses or throws.
                    HttpRuntime.Cache.Remove(cacheKey);

                    context.Response.Write(Login(context, cid, UserType));
                }
                else
                {
                    context.Response.Write("-6");
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example indexing Rows[0] of an empty staff table in Login, is
                // logged and reported as -7.
                swq.Web.SetLog(ex.Message);
                context.Response.Write("-7");
            }
        }



        /// <summary>
        /// Result codes: -2 staff LockState 0; -3 school LockState 0 for a UserID above 1; 1 staff
        /// logged in; -4 student login switched off; 2 student found; -5 student not found or any
        /// other user type.
        /// </summary>
        protected int Login(HttpContext context,int cid,int UserType)
        {
            if (UserType == (int)swq.UserType.员工)
            {
                DataTable dt = db.Users.GetUser(cid);
                if (Convert.ToInt32(dt.Rows[0]["LockState"]) == 0)
                    return -2;
                else
                {
                    // With School_LockState 0, only UserID 0 or 1 gets through. It activates the
                    // school and drops the cached "caSchool" table so later reads see the change;
                    // every other staff member gets -3.
                    if (Convert.ToInt32(dt.Rows[0]["School_LockState"]) == 0)
                    {
                        if ((int)dt.Rows[0]["UserID"] > 1)
                        {
                            return -3;
                        }
                        else
                        {
                            db.School.Activation((int)dt.Rows[0]["SchoolID"]);
                            swq.Cache.RemoveCache("caSchool");
                        }
                    }
                    
                    return UserCookie(context, dt);
                }
            }
            else if (UserType == (int)swq.UserType.学员)
            {
                if (!swq.StuLogin)
                    return -4;

                DataTable dtStudent = db.Student.GetStudent(cid);

                if (dtStudent != null && dtStudent.Rows.Count > 0)
                {
                    int sid = cid;

                    // The stored password is hashed twice, Md5 then Md5_32, before it goes into
                    // the StuInfo object.
                    string p = dtStudent.Rows[0]["Password"].ToString();

                    swq.StuInfo s = new swq.StuInfo();
                    s.StudentID = sid;
                    s.Password = swq.Tools.Md5_32(swq.Tools.Md5(p));
                    s.StudentName = db.GetValue("Student", "StudentName", "StudentID", sid.ToString()).ToString();
 
                    db.Student.LoginLog(sid);

                    VELLEREN.Kernel.FaceManager.delFace(sid.ToString());

                    return 2;
                }
            }

            return -5;
        }
        
        /// <summary>
        /// Writes the staff login side effects (login time and address, online record with the
        /// session ID, system log) and then chooses uInfo.SchoolID. It always returns 1 unless one
        /// of these calls throws.
        /// </summary>
        private int UserCookie(HttpContext context,DataTable dtUser)
        {
            swq.UserInfo uInfo = new swq.UserInfo();
            uInfo.UserID = (int)dtUser.Rows[0]["UserID"];
            uInfo.UserName = dtUser.Rows[0]["UserName"].ToString();
            uInfo.TrueName = dtUser.Rows[0]["TrueName"].ToString();
            uInfo.UserFace = dtUser.Rows[0]["UserFace"].ToString();
            uInfo.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
            uInfo.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
            uInfo.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
            uInfo.SessionID = context.Session.SessionID;


            db.Users.UpdateUserLoginTran(cDateTime.Now.ToString(), context.Request.UserHostAddress, (int)dtUser.Rows[0]["UserID"]);
            db.Online.InsertOnlineTran(context.Session.SessionID, (int)dtUser.Rows[0]["UserID"], dtUser.Rows[0]["UserName"].ToString(), dtUser.Rows[0]["UserFace"].ToString() ?? "", "登录中", context.Request.UserHostAddress, cDateTime.Now.ToString(), false);
            // The system log receives uInfo while SchoolID still holds the school from the user
            // row; it is reset to 0 right after this.
            swq.Web.InsertSysLog(uInfo, UserEvent.Login);



            int uid = (int)dtUser.Rows[0]["UserID"];
            int scid = -1;
            uInfo.SchoolID = 0;

            // The preferred school comes from a per-partition cookie. A missing cookie leaves -1,
            // and a value that is not a school with LockState 1 is reset to -1 just below.
            HttpCookie ck = context.Request.Cookies["DefaultSchoolID" + swq.Partition];
            if (ck != null)
            {
                scid = swq.Tools.GetInt(ck.Value);
            }

            if (!NormalSchool(scid)) { scid = -1; }


            UserPurview up = PurviewData.GetPurviewCache(uid);
            // No purview, or an empty ReadSchools list (super administrator per the inline note),
            // leaves SchoolID at 0. Example: cookie 5, school 5 with LockState 1 and ReadSchools
            // {3,5} gives 5. Cookie 7 becomes -1, and since 0 is not in the list SchoolID becomes
            // 3, the first entry.
            if (up != null && up.ReadSchools.Items.Count > 0) //为0就是超级管理员
            {
                //只能登陆他拥有权限的区域
                if (!up.ReadSchools.Items.Contains(scid))
                {
                    scid = -1;
                }

                if (scid > -1)
                {
                    uInfo.SchoolID = scid;
                }
                else
                {
                    bool isZX = up.ReadSchools.Items.Contains(0);
                    //默认分校
                    if (isZX)
                        uInfo.SchoolID = 0;
                    else
                    {
                        uInfo.SchoolID = up.ReadSchools.Items[0];
                    }
                }
            }

            // Clears the purview cache entry for this user that GetPurviewCache read above.
            swq.Cache.RemoveUserPurviewCache((int)dtUser.Rows[0]["UserID"]);
            
            return 1;

        }


        /// <summary>
        /// Looks the ID up by primary key in the cached school table, so that table needs a primary
        /// key on the school ID. Returns true only when the row exists and its LockState is 1.
        /// </summary>
        private bool NormalSchool(int sid)
        {
            DataRow dr = swq.Cache.GetSchool().Rows.Find(sid);
            if (dr != null)
            {
                if ((int)dr["LockState"] == 1)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Returns false only when certification is enabled, the user's network matches CertNet
        /// (Internet with 网络认证 or 分区管理, Lan with 本地认证 or 分区管理), and cert.ExistCert is false; every
        /// other case returns true.
        /// </summary>
        private bool CallCert()
        {
            bool isToCert = false;


            swq.Cert cert = new swq.Cert();
            if (swq.CertEnabled)
            {
                if (swq.Users.UserNet == UserNet.Internet)
                {
                    if (swq.CertNet == (int)CertNet.网络认证 || swq.CertNet == (int)CertNet.分区管理)
                    {
                        isToCert = true;
                    }
                }
                else if (swq.Users.UserNet == UserNet.Lan)
                {
                    if (swq.CertNet == (int)CertNet.本地认证 || swq.CertNet == (int)CertNet.分区管理)
                    {
                        isToCert = true;
                    }
                }
            }

            if (isToCert)
            {
                if (!cert.ExistCert)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get 
            {
                return false;
            }
        }
    }
}
