/*
 * Exposes print-job web methods for a print client. The client logs in with a school id and the
 * MD5 of the school's hardware password, and the login is stored in cookies suffixed with
 * swq.Partition. IsLogin revalidates those cookies against the school row before GetFiles runs,
 * and GetFiles hands out pending print records once, deleting them and clearing their cache flag.
 * GetReport builds a UserInfo from a user row, overrides its school, and asks PrintXML for the
 * report content.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using static VELLEREN.swq;
using static VELLEREN.db;
using System.Data.SqlClient;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// 打印报表操作。
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Print : System.Web.Services.WebService
    {
        #region 外部接口
        [WebMethod(Description = "登录验证，密码需要使用MD5加密16位。")]//登录
        public int Login(string UserName, string Password, decimal Version)
        {
            return login(UserName, Password, Version);
        }
        #endregion
        public int login(string UserName, string Password, decimal Version)
        {
            // int.Parse throws a FormatException for a non-numeric or empty user name, so such
            // input raises an error instead of returning -202.
            DataTable dtSchool = School.GetSchool(int.Parse(UserName));
            if (dtSchool.Rows.Count > 0)
            {
                string HardwarePwd = dtSchool.Rows[0]["HardwarePwd"].ToString();
                if (swq.Tools.Md5(HardwarePwd) == Password)
                {
                    // Values are written here without URL encoding; IsLogin in this class reads
                    // the user name cookie directly with int.TryParse.
                    HttpContext.Current.Response.Cookies["api_c_UserName" + swq.Partition].Value = UserName;
                    HttpContext.Current.Response.Cookies["api_c_Password" + swq.Partition].Value = swq.Tools.Md5(HardwarePwd);
                    HttpContext.Current.Response.Cookies["api_c_SchoolName" + swq.Partition].Value = dtSchool.Rows[0]["SchoolName"].ToString();
                    return 1;
                }
            }
            return -202;
        }
        #region 判断已登录
        [WebMethod(Description = "判断是否已登录。")]//判断已登录
        public bool IsLogin()
        {
            HttpCookie cUserName = HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition];
            HttpCookie cPassword = HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition];
            if (cUserName != null && cPassword != null)
            {
                int schoolId;
                // A non-numeric cookie value fails TryParse and counts as not logged in.
                if (int.TryParse(cUserName.Value, out schoolId))
                {
                    DataTable dtSchool = School.GetSchool(schoolId);
                    if (dtSchool.Rows.Count > 0 && swq.Tools.Md5(dtSchool.Rows[0]["HardwarePwd"].ToString()) == cPassword.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        [WebMethod(Description = "返回图片基路径。")]
        public string GetBaseAddress()
        {
            // The two settings are joined exactly as they are, so any separator between them must
            // already be part of one of the values.
            string BaseImage = swq.URLAuthority + swq.SystemVirtualPath;
            return BaseImage;
        }

        [WebMethod(Description = "返回软件版本。")]
        public decimal GetVersion()
        {
            return 0;
        }


        [WebMethod(Description = "根据校区、文档类型返回打印报表。类型为0返回所有报表")]//下载待打印记录
        public DataTable GetFiles(int schoolid, int doctype)
        {
            if (IsLogin() == false)
                return null;
            // The cache flag gates the database read: with no flag for this school and document
            // type, null is returned and no pending rows are queried.
            bool key = swq.Cache.ExistPrintFiles(schoolid, doctype);
            if (key)
            {
                DataTable dt = db.Print.GetPrinting(schoolid, doctype);
                // Each returned row is deleted from the pending records so it is delivered only
                // once; the DataTable already holds the rows in memory, so they are still returned
                // after deletion.
                foreach (DataRow dr in dt.Rows)
                {
                    int pid = (int)dr["PrintID"];
                    db.Print.DeletePrinting(pid);
                }
                // The flag is cleared only after the deletes, so later calls return null until new
                // print files set it again.
                swq.Cache.DelPrintFiles(schoolid, doctype);
                return dt;
            }
            return null;

        }

        [WebMethod(Description = "获取打印报表。")]//获取打印报表
        private string GetReport(int ReportID, string KeyID, int UserID, string Password32, int SchoolID, string SchoolName)
        {
            // UserCookie reads Rows[0], so an id and Password32 pair with no matching user throws
            // instead of returning a report.
            DataTable dtUser = Users.GetUser32Pwd(UserID, Password32);
            UserInfo User = UserCookie(dtUser);
            // The school id and name passed in replace the ones read from the user row before the
            // report is built.
            User.SchoolID = SchoolID;
            User.SchoolName = SchoolName;
            string Report = PrintXML.GetReportContent(ReportID, KeyID, User);
            return Report;
        }
        #region
        private UserInfo UserCookie(DataTable dtUser)
        {
            UserInfo User = new UserInfo();
            User.UserID = (int)dtUser.Rows[0]["UserID"];
            User.UserName = dtUser.Rows[0]["UserName"].ToString();
            User.TrueName = dtUser.Rows[0]["TrueName"].ToString();
            User.UserFace = dtUser.Rows[0]["UserFace"].ToString();
            User.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
            User.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
            // Password holds the Md5_32 of the stored password value, not the stored value itself.
            User.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
            // SessionID is taken from the current web service session.
            User.SessionID = Session.SessionID;
            
            return User;
        }
        #endregion
    }
}
