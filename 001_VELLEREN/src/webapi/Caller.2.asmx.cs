/*
 * Serves a phone-call lookup web service. A caller logs in with a numeric school id and the MD5 of
 * that school's hardware password, and the login is kept in three cookies whose names end with
 * swq.Partition. IsLogin re-reads the school row on each call and compares the cookie hash again,
 * so the data methods return null until a matching cookie pair is sent. GetCallerInfo splits a
 * landline number into area code and local part, then searches students before potential students,
 * both with and without a hyphen.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using static VELLEREN.swq;
using static VELLEREN.db;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// 来电弹屏操作。
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Caller : System.Web.Services.WebService
    {

        #region 外部接口
        [WebMethod(Description = "登录验证，密码需要使用MD5加密16位。")]//登录
        public int Login(string UserName, string Password, decimal Version)
        {
            // The web method only forwards to login, which does the lookup and sets the cookies.
            return login(UserName, Password, Version);
        }
        public int login(string UserName, string Password, decimal Version)
        {
            // UserName is the school id, turned into an int by swq.Tools.GetInt; when no school
            // row matches, control falls through to -202.
            DataTable dtSchool = School.GetSchool(swq.Tools.GetInt(UserName));
            if (dtSchool.Rows.Count > 0)
            {
                string HardwarePwd = dtSchool.Rows[0]["HardwarePwd"].ToString();
                // The client sends the MD5 of the hardware password, so the stored value is hashed
                // here and compared as strings; the hash text must match swq.Tools.Md5's output
                // exactly, including letter case.
                if (swq.Tools.Md5(HardwarePwd) == Password)
                {
                    // User name and school name are URL-encoded here and decoded again by
                    // GetUserName and GetSchoolName. The password cookie holds the hash, which
                    // IsLogin recomputes and compares on each call.
                    HttpContext.Current.Response.Cookies["api_c_UserName" + swq.Partition].Value = Server.UrlEncode(UserName);
                    HttpContext.Current.Response.Cookies["api_c_Password" + swq.Partition].Value = swq.Tools.Md5(HardwarePwd);
                    HttpContext.Current.Response.Cookies["api_c_SchoolName" + swq.Partition].Value = Server.UrlEncode(dtSchool.Rows[0]["SchoolName"].ToString());
                    return 1;
                }
            }
            // The same code covers both an unknown school id and a wrong hash.
            return -202;
        }
        #endregion

        #region 判断已登录
        [WebMethod(Description = "判断是否已登录。")]//判断已登录
        public bool IsLogin()
        {
            HttpCookie cUserName = HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition];
            HttpCookie cPassword = HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition];
            if (cUserName != null && cPassword != null)
            {
                // The school row is loaded again on every check, so changing the hardware password
                // makes existing cookies fail at once.
                DataTable dtSchool = School.GetSchool(swq.Tools.GetInt(Server.UrlDecode(cUserName.Value)));
                if (dtSchool.Rows.Count > 0 && swq.Tools.Md5(dtSchool.Rows[0]["HardwarePwd"].ToString()) == cPassword.Value)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 返回用户名
        [WebMethod(Description = "返回用户名。")]//返回用户名
        public string GetUserName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition] != null)
            {
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition].Value);
            }
            return null;
        }
        #endregion

        #region 返回校区名称
        [WebMethod(Description = "返回校区名称。")]//返回校区名称
        public string GetSchoolName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition] != null)
            {
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition].Value);
            }
            return null;
        }
        #endregion

        #region 返回密码
        [WebMethod(Description = "返回密码。")]//返回密码
        public string GetPassword()
        {
            if (HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition] != null)
            {
                // This returns the stored MD5 hash from the cookie, not the plain hardware
                // password.
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition].Value);
            }
            return null;
        }
        #endregion

        #region 根据手机号码返回学生或潜在学员信息
        [WebMethod(Description = "根据手机号返回相关信息。")]//根据手机号返回相关信息
        public DataSet GetCallerInfo(string TelNumber)
        {
            if (IsLogin() == false)
                return null;
            // Only numbers starting with 0 are treated as landlines with an area code; any other
            // number, or one of three characters or fewer, is searched as given through
            // GetTelInfo.
            if (TelNumber.StartsWith("0"))
            {
                if (TelNumber.Length > 3)
                {
                    string q = "";
                    string k = "";
                    // Three-character prefixes found in the pipe-delimited list split after three
                    // characters, all others after four. For example, 0101234567 gives q=010 and
                    // k=1234567.
                    if ("|010|020|021|022|023|024|025|027|028|029|".Contains(TelNumber.Substring(0, 3)))
                    {
                        q = TelNumber.Substring(0, 3);
                        k = TelNumber.Substring(3);
                    }
                    else
                    {
                        q = TelNumber.Substring(0, 4);
                        k = TelNumber.Substring(4);
                    }
                    // A local part that is not 7 or 8 digits long falls back to the raw-number
                    // search; a 4-character number with a 4-character prefix leaves k empty and
                    // ends up there too.
                    if (k.Length == 7 || k.Length == 8)
                    {
                        // The four lookups stop at the first non-empty result: student by raw
                        // number, student as q-k (010-1234567), potential student by raw number,
                        // then potential student as q-k.
                        DataSet dsStunet = Student.GetCallerStudent(TelNumber);
                        if (dsStunet.Tables[0].Rows.Count == 0)//查询学员外网表
                        {
                            dsStunet = Student.GetCallerStudent(q + "-" + k);
                        }
                        if (dsStunet.Tables[0].Rows.Count == 0)
                        {
                            dsStunet = Potential.GetCallerPotential(TelNumber);
                        }
                        if (dsStunet.Tables[0].Rows.Count == 0)
                        {
                            dsStunet = Potential.GetCallerPotential(q + "-" + k);
                        }
                        // The last queried set is returned even when it is empty, so the caller
                        // gets an empty table rather than null.
                        return dsStunet;
                    }
                    else
                    {
                        return GetTelInfo(TelNumber);
                    }

                }
                else
                {
                    return GetTelInfo(TelNumber);
                }
            }
            else
            {
                return GetTelInfo(TelNumber);
            }

        }
        private DataSet GetTelInfo(string TelNumber)
        {
            // Students take priority over potential students, and the student set is kept only
            // when it has rows.
            DataSet dsStunet = Student.GetCallerStudent(TelNumber);
            if (dsStunet.Tables[0].Rows.Count == 0)
            {
                dsStunet = Potential.GetCallerPotential(TelNumber);
            }
            return dsStunet;
        }
        #endregion
        #region 返回学员信息
        [WebMethod(Description = "根据学号返回学员信息。")]//返回学员信息
        public DataTable GetStudentInfo(int StudentID)
        {
            if (IsLogin() == false)
                return null;
            return Student.GetStudent(StudentID);
        }
        #endregion


    }
}
