/*
 * Serves login-protected lookups of schools, courses, course types, classes and lesson schedules
 * as ASMX web methods. Login checks the account and requires a purview flag for the given school.
 * On success it writes the user ID, the user name and an encrypted forms ticket as cookies whose
 * names end with swq.Partition. Every data method first calls IsLogin and returns null instead of
 * data when that fails, so a client must log in first and send the cookies back.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Security;
using System.Data;

namespace VELLEREN.WebService
{
    /// <summary>
    /// Class 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [System.ComponentModel.ToolboxItem(false)]
    public class Class : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true, Description = "登录验证，密码需要使用MD5加密16位。")]
        public int Login(string UserName, string Password, int SchoolID, decimal Version)
        {
            return login(UserName, Password, SchoolID, Version);
        }

        [WebMethod(Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            // 两个接口登录时写下同样的 Cookie 与票据，检查相同
            return new Consult().IsLogin();
        }

        [WebMethod(Description = "返回校区信息。")]
        public DataTable GetSchool()
        {
            // The same guard opens every data method below. A null DataTable, not a SOAP fault,
            // tells the caller it has no valid login.
            if (IsLogin() == false)
                return null;
            return swq.Cache.Fill(swq.Cache.GetSchool(), "LockState = 1", "");
        }

        [WebMethod(Description = "返回课程信息。")]
        public DataTable GetCourse()
        {
            if (IsLogin() == false)
                return null;
            return swq.Cache.Fill(swq.Cache.GetCourse(), "LockState = 1", "");
        }

        [WebMethod(Description = "返回课程分类。")]
        public DataTable GetCourseType()
        {
            if (IsLogin() == false)
                return null;
            return swq.Cache.Fill(swq.Cache.GetCourseType(), "");
        }

        /// <summary>
        /// ASMX cannot publish two web methods under one message name, so each GetClass overload
        /// gets its own MessageName, and SOAP clients call GetClass1 or GetClass2.
        /// </summary>
        [WebMethod(EnableSession = true, MessageName = "GetClass1", Description = "根据班号返回班级信息。")]
        public DataTable GetClass(int ClassID)
        {
            if (IsLogin() == false)
                return null;
            return db.Class.GetClass(ClassID);
        }

        /// <summary>
        /// record is passed by ref, so the paging state the query sets travels back to the caller
        /// in the response.
        /// </summary>
        [WebMethod(EnableSession = true, MessageName = "GetClass2", Description = "根据参数返回多个班级信息，支持分页显示。")]
        public DataTable GetClass(ref VirtualRecord record, int SchoolID, int TeacherID, int ClassID, string ClassName, int CourseTypeID, int CourseID, int ClassType, string StartDate, string EndDate, int StateID)
        {
            if (IsLogin() == false)
                return null;
            return db.Class.GetClass(ref record, SchoolID, TeacherID, ClassID, ClassName, CourseTypeID, CourseID, ClassType, StartDate, EndDate, StateID, 0);
        }

        [WebMethod(EnableSession = true, MessageName = "GetLessonDegree1", Description = "根据排课编号返回排课信息。")]
        public DataTable GetLessonDegree(int LessonDegreeID)
        {
            if (IsLogin() == false)
                return null;
            return db.LessonDegree.GetLessonDegree(LessonDegreeID);
        }

        [WebMethod(EnableSession = true, MessageName = "GetLessonDegree2", Description = "根据参数返回排课信息，支持分页显示。")]
        public DataTable GetLessonDegree(ref VirtualRecord record, int ClassID)
        {
            if (IsLogin() == false)
                return null;
            return db.LessonDegree.GetLessonDegree(ref record, ClassID);
        }

        /// <summary>
        /// A positive value is the user ID and logs the caller in. With Version &gt; 0, every
        /// non-positive outcome ends as -202, including the -200 set when the purview check fails.
        /// With Version 0, a missing purview gives -1, and other failures keep UserAPILogin's own
        /// value.
        /// </summary>
        private int login(string UserName, string Password, int SchoolID, decimal Version)
        {
            int ReturnNum = db.Users.UserAPILogin(UserName, Password);

            bool Purview = IsPurview(Purviews.其它_普通用户_允许API调用, ReturnNum, SchoolID);

            if (Purview == false)
            {
                if (Version > 0)
                {
                    ReturnNum = -200;
                }
                else
                {
                    ReturnNum = -1;
                }
            }
            if (ReturnNum > 0)
            {
                HttpContext.Current.Response.Cookies["api_UserID" + swq.Partition].Value = ReturnNum.ToString();
                HttpContext.Current.Response.Cookies["api_UserName" + swq.Partition].Value = UserName;
                // The ticket's user data holds the user ID. The ticket is not persistent and
                // expires FormsAuthentication.Timeout after now.
                HttpContext.Current.Response.Cookies["api_Token" + swq.Partition].Value = FormsAuthentication.Encrypt(
                    new FormsAuthenticationTicket(1, UserName, DateTime.Now, DateTime.Now.Add(FormsAuthentication.Timeout), false, ReturnNum.ToString()));
            }
            else
            {
                if (Version > 0)
                {
                    ReturnNum = -202;
                }
            }

            return ReturnNum;
        }

        /// <summary>
        /// The enum value is a 1-based index into the purview item list. A value of 5 needs at
        /// least 5 items and reads Items[4], where nonzero means granted. No cached purview, or a
        /// shorter list, means denied.
        /// </summary>
        private bool IsPurview(Purviews purviewName, int UserID, int SchoolID)
        {
            UserPurview psc = PurviewData.GetPurviewCache(UserID, SchoolID);
            if (psc != null)
            {
                if (psc.Purview.Items.Count >= (int)purviewName)
                {
                    return psc.Purview.Items[(int)purviewName - 1] != 0;
                }
            }
            return false;
        }
    }
}
