/*
 * Provides SOAP methods for face sign-in clients. They return face data, basic details and ID
 * lists for students and staff, plus face logs newer than a given date. Most methods first call
 * IsLogin from the SignIn base and return null or false when it fails. School-scoped queries use
 * GetSchoolID. The last face registration date comes from swq.Cache; ClearLastFaceDate drops that
 * cache entry, and clients can poll ExistNewDate before fetching logs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;


namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    
    [System.ComponentModel.ToolboxItem(false)]
    public class FaceSignIn: SignIn
    {

        /// <summary>
        /// Passes true to the SignIn base constructor.
        /// </summary>
        public FaceSignIn() :base(true)
        {

        }

     

        [XmlInclude(typeof(SignIn.SingnInReturn))]
        [WebMethod(Description = "返回最近N个学员人脸信息。")]
        public DataTable GetStudentFace()
        {
            if (!IsLogin()) return null;

          
            return db.Student.GetStudentFace(GetSchoolID());
        }

        [WebMethod(Description = "返回学员基本信息。")]
        public DataTable GetStudentBasicInfo(int StudentID,bool face)
        {
            if (!IsLogin()) return null;

          
            return db.Student.GetStudentBasicInfo(StudentID,face);

        }


        [WebMethod(Description = "返回员工人脸信息。")]
        public DataTable GetUserFace()
        {
            if (!IsLogin()) return null;

          
            return db.Users.GetUserFace(GetSchoolID());

        }

        [WebMethod(Description = "返回员工基本信息。")]
        public DataTable GetUserBasicInfo(int UserID, bool face)
        {
            if (!IsLogin()) return null;

          
            return db.Users.GetUserBasicInfo(UserID,face);
        }

        [WebMethod(Description = "判断是否存在新的人脸。")]
        public bool ExistNewDate(DateTime date)
        {
            if (!IsLogin()) return false;

           
            // The comparison is strict, so a client date equal to the cached last face date
            // returns false.
            if (GetLastFaceDate() > date)
            {
                return true;
            }

            return false;
        }

        [WebMethod(Description = "返回最后登记人脸的日期。")]
        public DateTime GetLastFaceDate()
        {

            return swq.Cache.LastFaceDate;
        }

        [WebMethod(Description = "清除最后登记人脸日期的缓存。")]
        public void ClearLastFaceDate()
        {

            // The key joins "caLastFaceDate" with swq.Partition, so only this partition's cached
            // date is removed.
            HttpRuntime.Cache.Remove("caLastFaceDate" + swq.Partition);

        }



        [WebMethod(Description = "根据日期返回人脸信息。")]
        public DataTable GetFaceLog(DateTime LastFaceDate)
        {
            if (!IsLogin()) return null;

          
            return db.FaceLog.GetFaceLog(LastFaceDate);
        }

        [WebMethod(Description = "返回学号集合。")]
        public DataTable GetStudentIDS()
        {
            if (!IsLogin()) return null;

          
            return db.Student.GetStudentIDS(GetSchoolID());
        }

        [WebMethod(Description = "返回工号集合。")]
        public DataTable GetUserIDS()
        {
            if (!IsLogin()) return null;

          
            return db.Users.GetUserIDS(GetSchoolID());
        }

        [WebMethod(Description = "根据日期返回日志，无人脸数据。")]
        public DataTable GetNewFaceLog(DateTime LastFaceDate)
        {
            if (!IsLogin()) return null;

          
            // Like GetFaceLog, it takes the client's last known date. Per its description, it
            // returns log rows without the face data.
            return db.FaceLog.GetNewFaceLog(LastFaceDate);
        }

        [WebMethod(Description = "返回软件dll文件版本。")]
        public string FileVersion()
        {
            return swq.FileVersion;
        }

    }
}
