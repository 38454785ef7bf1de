/*
 * Serves fingerprint terminals as a SignIn built with the finger flag, so both inherited login
 * methods also require swq.SupportZF. Data methods check IsLogin and pass GetSchoolID or the given
 * IDs to the db lookups. A client can call ExistNewDate with the date it last synced and, on true,
 * pull newer rows through GetFinger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;
using static VELLEREN.swq;

using System.Web.Services;

using System.ComponentModel;
using System.Xml.Serialization;
using VELLEREN.Kernel;
namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class FingerSignIn : SignIn
    {
        /// <summary>
        /// Passing true selects the SignIn constructor that starts only the SMS and WX senders, not
        /// EventClock or AsyncDataClock.
        /// </summary>
        public FingerSignIn():base(true)
        {
            
        }

        [XmlInclude(typeof(SingnInReturn))]
        [WebMethod(Description = "返回最近N个学员指纹信息。")]
        public DataTable GetStudentFinger()
        {
            if (!IsLogin()) return null;
            return db.Student.GetStudentFinger(GetSchoolID());
        }

        [WebMethod(Description = "返回学员基本信息。")]
        public DataTable GetStudentBasicInfo(int StudentID,bool face)
        {
            if (!IsLogin()) return null;
            return db.Student.GetStudentBasicInfo(StudentID, face);
        }

        [WebMethod(Description = "返回员工指纹信息。")]
        public DataTable GetUserFinger()
        {
            if (!IsLogin()) return null;
            return db.Users.GetUserFinger(GetSchoolID());
        }

        [WebMethod(Description = "返回员工基本信息。")]
        public DataTable GetUserBasicInfo(int UserID, bool face)
        {
            if (!IsLogin()) return null;
            return db.Users.GetUserBasicInfo(UserID, face);
        }

        [WebMethod(Description = "判断是否存在新的指纹。")]
        public Boolean ExistNewDate(DateTime date)
        {
            // A caller that is not logged in always gets false; otherwise the answer is true only
            // when the cached date is strictly later than the client's, so equal dates mean
            // nothing new.
            if (!IsLogin()) return false;
            if (GetLastFingerDate() > date)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the data methods, this needs no login and reads swq.Cache rather than calling db.
        /// </summary>
        [WebMethod(Description = "返回最后登记指纹的日期。")]
        public DateTime GetLastFingerDate()
        {
            return swq.Cache.LastFingerDate;
        }

        [WebMethod(Description = "清除最后登记指纹日期的缓存。")]
        public void ClearLastFingerDate()
        {
            // The key joins the fixed prefix with swq.Partition, so only the current partition's
            // entry is dropped.
            HttpRuntime.Cache.Remove("caLastFingerDate" + swq.Partition);
        }

        [WebMethod(Description = "根据日期返回指纹信息。")]
        public DataTable GetFinger(DateTime LastFingerDate)
        {
            if (!IsLogin()) return null;
            return db.Finger.GetFinger(LastFingerDate);
        }

        [WebMethod(Description = "返回软件dll文件版本。")]
        public String FileVersion()
        {
            return swq.FileVersion;
        }
    }
}
