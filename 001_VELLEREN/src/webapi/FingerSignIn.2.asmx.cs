/*
 * Adds fingerprint sync methods for sign-in terminals on top of SignIn and reuses its cookie
 * login, so a client calls Login first. Fingerprint lists are scoped by the logged-in user name,
 * parsed as the school number. A client polls ExistNewDate with the last date it holds, and
 * fetches with GetFinger when that returns true.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Web.Caching;
using System.Xml.Serialization;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// FingerSignIn 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class FingerSignIn : SignIn
    {
        public FingerSignIn():base(true)
        {
        }

        [XmlInclude(typeof(VELLEREN.WebAPI.SignIn.SingnInReturn))]
        [WebMethod(Description = "返回最近N个学员指纹信息。")]
        public DataTable GetStudentFinger()
        {
            if (IsLogin() == false)
                return null;

            // The login name serves as the school number here. Int32.Parse throws FormatException
            // if the cookie value is not an integer.
            return db.Student.GetStudentFinger(Int32.Parse(GetUserName()));
        }

        [WebMethod(Description = "返回学员基本信息。")]
        public DataTable GetStudentBasicInfo(int StudentID, bool face)
        {
            if (IsLogin() == false)
                return null;

            return db.Student.GetStudentBasicInfo(StudentID, face);
        }

        [WebMethod(Description = "返回员工指纹信息。")]
        public DataTable GetUserFinger()
        {
            if (IsLogin() == false)
                return null;

            return db.Users.GetUserFinger(Int32.Parse(GetUserName()));
        }

        [WebMethod(Description = "返回员工基本信息。")]
        public DataTable GetUserBasicInfo(int UserID, bool face)
        {
            if (IsLogin() == false)
                return null;

            return db.Users.GetUserBasicInfo(UserID, face);
        }

        [WebMethod(Description = "判断是否存在新的指纹。")]
        public bool ExistNewDate(DateTime date)
        {
            if (IsLogin() == false)
                return false;

            // The comparison is strictly greater, so passing exactly the cached date returns
            // false. A client that stores the date it last received hears of changes only when a
            // later date is cached.
            if (GetLastFingerDate() > date)
            {
                return true;
            }
            return false;
        }

        [WebMethod(Description = "返回最后登记指纹的日期。")]
        public DateTime GetLastFingerDate()
        {
            return swq.Cache.LastFingerDate;
        }

        [WebMethod(Description = "清除最后登记指纹日期的缓存。")]
        public void ClearLastFingerDate()
        {
            // The key carries the same partition suffix as the login cookies, so each partition
            // removes only its own entry.
            HttpRuntime.Cache.Remove("caLastFingerDate" + swq.Partition);
        }

        [WebMethod(Description = "根据日期返回指纹信息。")]
        public DataTable GetFinger(DateTime LastFingerDate)
        {
            if (IsLogin() == false)
                return null;

            return db.Finger.GetFinger(LastFingerDate);
        }

        [WebMethod(Description = "返回软件dll文件版本。")]
        public string FileVersion()
        {
            return swq.FileVersion;
        }
    }
}
