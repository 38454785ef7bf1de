/*
 * Runs sign-in for attendance terminals. A terminal logs in as a school, then posts card, student
 * or staff IDs and gets back a result code, with optional SMS. Login state lives only in cookies
 * holding the school number, an MD5 of the school's HardwarePwd and the school name, so later
 * calls pass only while that password is unchanged. StartSignIn sends staff IDs to the timecard
 * path and others to the student path through SignInSDK, and the one-to-one and cross-schedule
 * methods record the cases it reports. The constructors also create the SMSSend and WXSend objects
 * when those are enabled.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Xml.Serialization;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// SignIn 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SignIn : System.Web.Services.WebService
    {
        private bool IsFinger = false;
        /// <summary>
        /// Both constructors run on every request that creates this service. The Timer null check
        /// and the construction sit inside Application.Lock, so concurrent requests cannot
        /// interleave them. The new instances are not kept, so their constructors are called only
        /// for their effect.
        /// </summary>
        public SignIn(bool finger)
        {
            IsFinger = finger;
            Application.Lock();
            if ((swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2)))
            {
                if (SMSSend.Timer == null)
                {
                    SMSSend ss = new SMSSend();
                }
            }

            if (swq.WXMsg)
            {
                if (WXSend.Timer == null)
                {
                    WXSend ws = new WXSend();
                }
            }
            Application.UnLock();
        }

        public SignIn()
        {

            Application.Lock();
            if ((swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2)))
            {
                if (SMSSend.Timer == null)
                {
                    bool skip = Chl.State;
                    SMSSend ss = new SMSSend();
                }
            }

            if (swq.WXMsg)
            {
                if (WXSend.Timer == null)
                {
                    WXSend ws = new WXSend();
                }
            }
            Application.UnLock();
        }

        [XmlInclude(typeof(SingnInReturn))]
        [WebMethod(Description = "登录验证，密码需要使用MD5加密16位。")]
        public int Login(string UserName, string Password, decimal Version)
        {
            return login(UserName, Password, Version);
        }

        /// <summary>
        /// The user name is the school number, converted by swq.Tools.GetInt, and Password must
        /// equal the MD5 of that school's HardwarePwd. The method returns 1 on success and -202 for
        /// an unknown school or a mismatch.
        /// </summary>
        public int login(string UserName, string Password, decimal Version)
        {
            DataTable dt = db.School.GetSchool(swq.Tools.GetInt(UserName));
            if (dt.Rows.Count > 0)
            {
                string HardwarePwd = dt.Rows[0]["HardwarePwd"].ToString();
                if (swq.Tools.Md5(HardwarePwd) == Password)
                {
                    // The cookies keep the hash, not the raw password. IsLogin recomputes the hash
                    // from the current HardwarePwd, so changing that password ends every
                    // terminal's login.
                    HttpContext.Current.Response.Cookies["api_c_UserName" + swq.Partition].Value = Server.UrlEncode(UserName);
                    HttpContext.Current.Response.Cookies["api_c_Password" + swq.Partition].Value = swq.Tools.Md5(HardwarePwd);
                    HttpContext.Current.Response.Cookies["api_c_SchoolName" + swq.Partition].Value = Server.UrlEncode(dt.Rows[0]["SchoolName"].ToString());
                    return 1;
                }
            }
            return -202;
        }

        [WebMethod(Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            // Each call reads the school row again. Only the name and password cookies are
            // checked; the school name cookie is not part of the test.
            if (HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition] != null && HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition] != null)
            {
                DataTable dt = db.School.GetSchool(swq.Tools.GetInt(GetUserName()));
                if (dt.Rows.Count > 0 && swq.Tools.Md5(dt.Rows[0]["HardwarePwd"].ToString()) == HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition].Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the URL-decoded name, or null when the cookie is absent. Callers that convert
        /// the name to the school number rely on IsLogin having passed first.
        /// </summary>
        [WebMethod(Description = "返回用户名。")]
        public string GetUserName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition] != null)
            {
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_UserName" + swq.Partition].Value);
            }
            return null;
        }

        [WebMethod(Description = "返回校区名称。")]
        public string GetSchoolName()
        {
            if (HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition] != null)
            {
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition].Value);
            }
            return null;
        }

        [WebMethod(Description = "返回密码。")]
        public string GetPassword()
        {
            if (HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition] != null)
            {
                return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_Password" + swq.Partition].Value);
            }
            return null;
        }

        [WebMethod(Description = "根据卡号/学号/工号返回考勤状态。")]
        public SingnInReturn StartSignIn(string id, string dateAndTime, bool sms, int classType)
        {
            if (IsLogin() == false)
            {
                return null;
            }
            // An empty time means now. A time more than 30 minutes in the past turns SMS off: with
            // now at 10:00, 09:20 gives 40 minutes and no message, while 09:40 or any future time
            // keeps the caller's choice.
            DateTime datetime = string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime);
            if (datetime < cDateTime.Now)
            {
                double minutes = (cDateTime.Now - datetime).TotalMinutes;
                if (minutes > 30)
                {
                    sms = false;
                }
            }
            SingnInReturn returnValue = new SingnInReturn();
            // FilterId runs before Trim, and an ID that ends up empty yields -2 without reaching
            // the database.
            id = swq.Tools.FilterId(id);
            id = id.Trim();
            int tmpID = 0;
            if (IsLogin())
            {
                if (id == "")
                {
                    returnValue.ReturnNum = -2;
                }
                else if (db.Employee.ExistSignInID(id))
                {
                    // IDs registered for an employee take the timecard path, and all others go to
                    // the student path. IsEmp tells the client which of UserID or StudentID is
                    // filled.
                    returnValue.ReturnNum = userPost(id, ref tmpID, datetime.ToString());
                    returnValue.UserID = tmpID;
                    returnValue.IsEmp = true;
                    if (returnValue.UserID > 0)
                        returnValue.Name = db.GetValue("Users", "TrueName", "UserID", returnValue.UserID).ToString();
                }
                else
                {
                    SignInSDK.SignInReturn sReturn = stuPost(id, ref tmpID, datetime.ToString(), sms, classType);
                    returnValue.dtOneClass = sReturn.dtOneClass;
                    returnValue.ReturnNum = sReturn.ReturnNum;
                    returnValue.StudentID = sReturn.StudentID;
                    returnValue.IsEmp = false;
                    returnValue.AttendID = sReturn.AttendID;
                    returnValue.Cross = sReturn.Cross;
                    returnValue.CrossLD = sReturn.CrossLD;
                    // For cross-scheduled lessons, the LessonDegreeIDs listed in CrossLD are
                    // gathered in a StringID. They are used to fetch the first table of matching
                    // rows into dtCrossLD for this student.
                    if (sReturn.Cross)
                    {
                        StringID ids = new StringID();
                        foreach (SignInRows.Item item in returnValue.CrossLD)
                        {
                            ids.Items.Add(item.LessonDegreeID);
                        }
                        returnValue.dtCrossLD = db.Sign_db.GetUnnamedAndAttends(returnValue.StudentID, ids.Ids).Tables[0];
                    }
                    // The name is looked up only when a positive ID came back; otherwise Name
                    // stays empty.
                    if (returnValue.StudentID > 0)
                    {
                        returnValue.Name = db.GetValue("Student", "StudentName", "StudentID", returnValue.StudentID).ToString();
                    }
                }
            }
            else
            {
                returnValue.ReturnNum = -4;
            }

            return returnValue;
        }

        [WebMethod(Description = "处理一对一未排课学员考勤信息。")]
        public int InsertOneClassAttend(int StudentID, int StuClassID)
        {
            // Uses the server's current time with SMS on, so the 30-minute rule never suppresses
            // the message.
            return InsertOneClassAttend_CDate(StudentID, StuClassID, cDateTime.Now.ToString(), true);
        }

        [WebMethod(Description = "处理一对一未排课学员考勤信息，可自定义考勤时间。")]
        public int InsertOneClassAttend_CDate(int StudentID, int StuClassID, string dateAndTime, bool sms)
        {
            if (IsLogin() == false)
            {
                return 0;
            }
            // The same 30-minute SMS rule as in StartSignIn applies. The dateAndTime text as
            // received is what goes to SignInSDK.
            DateTime datetime = string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime);
            if (datetime < cDateTime.Now)
            {
                double minutes = (cDateTime.Now - datetime).TotalMinutes;
                if (minutes > 30)
                {
                    sms = false;
                }
            }

            int ID = SignInSDK.InsertOneClassAttend(StudentID, StuClassID, dateAndTime);
            // The SMS is sent only when the insert returned a positive ID and sms survived the
            // time rule.
            if (ID > 0)
            {
                if (sms)
                {
                    SignInSDK.SignInSMS(StudentID, ID);
                }
            }
            return ID;
        }

        [WebMethod(Description = "处理交叉排课学员考勤信息。")]
        public int InsertCrossLDAttend(int StudentID, int LessonDegreeID, string dateAndTime, bool sms)
        {
            if (IsLogin() == false)
            {
                return 0;
            }
            DateTime datetime = string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime);
            if (datetime < cDateTime.Now)
            {
                double minutes = (cDateTime.Now - datetime).TotalMinutes;
                if (minutes > 30)
                {
                    sms = false;
                }
            }

            int ID = SignInSDK.InsertCrossLDAttend(StudentID, LessonDegreeID, dateAndTime);
            if (ID > 0)
            {
                if (sms)
                {
                    SignInSDK.SignInSMS(StudentID, ID);
                }
            }
            return ID;
        }

        private SignInSDK.SignInReturn stuPost(string id, ref int stuid, string dateAndTime, bool sms)
        {
            return stuPost(id, ref stuid, dateAndTime, sms, -1);
        }

        /// <summary>
        /// The time arrives as DateTime.ToString() text and is parsed again under the same culture,
        /// so fractions of a second are already gone. Return code 1 sends a sign-in SMS, 4 sends a
        /// sign-out SMS, and other codes send nothing. Any exception is logged with the caller's
        /// name and IP and becomes -3, so the terminal gets a code rather than a SOAP fault.
        /// </summary>
        private SignInSDK.SignInReturn stuPost(string id, ref int stuid, string dateAndTime, bool sms, int ClassType)
        {
            DateTime dt = DateTime.Parse(dateAndTime);
            SignInSDK.SignInReturn returnValue = new SignInSDK.SignInReturn();
            try
            {
                returnValue = SignInSDK.InsertSignInTran(swq.Tools.GetInt(GetUserName()), id, ClassType, dt.ToString());
                int ReturnNum = returnValue.ReturnNum;
                stuid = returnValue.StudentID;
                if (sms)
                {
                    if (ReturnNum == 1)
                    {
                        SignInSDK.SignInSMS(returnValue);
                    }
                    else if (ReturnNum == 4)
                    {
                        SignInSDK.SignOutSMS(returnValue);
                    }
                }
            }
            catch (Exception ex)
            {
                swq.Web.SetLog(GetUserName(), swq.Tools.GetInt(GetUserName()), swq.Tools.GetCurrentIP(), HttpContext.Current.Request.Url.AbsolutePath, ex);
                returnValue.ReturnNum = -3;
            }
            return returnValue;
        }

        /// <summary>
        /// Picks the shift by comparing the punch time with the day's swq.MA and swq.AN marks. If
        /// those fell at 12:00 and 18:00, a 09:00 punch would be AM and a 14:00 punch PM. The Night
        /// case tests the current time against the AN mark, and a punch matching no case stays
        /// None. Any exception becomes -3.
        /// </summary>
        private int userPost(string id, ref int userid, string dateAndTime)
        {
            DateTime dt = DateTime.Parse(dateAndTime);
            try
            {
                Timecard timecard = Timecard.None;
                if (timecard == Timecard.None)
                {
                    if (dt < swq.Tools.AddTime(dt.Date, swq.MA))
                    {
                        timecard = Timecard.AM;
                    }
                }
                if (timecard == Timecard.None)
                {
                    if (dt >= swq.Tools.AddTime(dt.Date, swq.MA) && dt < swq.Tools.AddTime(dt.Date, swq.AN))
                    {
                        timecard = Timecard.PM;
                    }
                }
                if (timecard == Timecard.None)
                {
                    if (cDateTime.Now >= swq.Tools.AddTime(dt.Date, swq.AN))
                    {
                        timecard = Timecard.Night;
                    }
                }

                // The terminal's login name, as a number, goes to the timecard insert. The
                // employee's own ID comes back in returnValue.UserID.
                int UserID = swq.Tools.GetInt(GetUserName());
                db.Timecard.SingnInReturn returnValue = db.Timecard.InsertSignInTran(UserID, dt.ToString(), timecard, id);
                int ReturnNum = returnValue.ReturnNum;
                userid = returnValue.UserID;
                return ReturnNum;
            }
            catch
            {
                return -3;
            }
        }

        [WebMethod(Description = "根据学号返回学员像片。")]
        public byte[] GetStuPhoto(int StudentID)
        {
            if (IsLogin() == false)
            {
                return null;
            }
            return db.Student.GetPhoto(StudentID);
        }

        [WebMethod(Description = "根据工号返回员工像片。")]
        public byte[] GetUserPhoto(int UserID)
        {
            if (IsLogin() == false)
            {
                return null;
            }
            return db.Users.GetPhoto(UserID);
        }

        [WebMethod(Description = "返回学员信息。")]
        public DataTable GetStudent(int StudentID, int AttendID, bool photo)
        {
            if (IsLogin() == false)
            {
                return null;
            }
            else if (AttendID > 0)
            {
                // A positive AttendID selects the row tied to that attendance record; otherwise
                // the student is looked up by StudentID alone.
                return db.Attend.GetStudent(AttendID, photo);
            }
            return db.Attend.GetStudent2(StudentID, photo);
        }

        [WebMethod(Description = "返回员工信息。")]
        public DataTable GetUser(int UserID, bool photo)
        {
            if (IsLogin() == false)
            {
                return null;
            }
            return db.Users.GetUser(UserID, photo);
        }

        [WebMethod(Description = "返回默认报表编号。")]
        public int ReportID()
        {
            int ReportID = ReportClass.Attend_DefaultID();
            return ReportID;
        }

        [WebMethod(Description = "返回是否开启自动打印小票。")]
        public bool AutoPrintAttend()
        {
            // The Business version type always returns false; other types follow
            // swq.AutoPrintAttend.
            switch (swq.VersionType)
            {
                case VersionType.Business:
                    return false;
                default:
                    break;
            }
            return swq.AutoPrintAttend;
        }

        [WebMethod(Description = "返回版本号。")]
        public decimal GetVersion()
        {
            return swq.Version;
        }

        [WebMethod(Description = "返回服务器时间。")]
        public DateTime GetServerTime()
        {
            // Local time comes from cDateTime; GetServerTimeUtc gives a value independent of time
            // zone.
            return cDateTime.Now;
        }

        [WebMethod(Description = "返回服务器TimeUTC时间。")]
        public DateTime GetServerTimeUtc()
        {
            return DateTime.UtcNow;
        }

        [Serializable]
        public class SignInReturn
        {
            public int ReturnNum;
            public int StudentID;
            public int UserID;
            public int AttendID;
            public bool IsEmp = false;
            public DataTable dtOneClass = null;
            public string Name = "";
            public bool Cross = false;
            public SignInRows.ItemCollection CrossLD = null;
            public DataTable dtCrossLD = null;
        }

        /// <summary>
        /// StartSignIn returns this type. ReturnNum is -2 for an empty ID, -3 when the sign-in path
        /// threw, -4 when not logged in, and otherwise the code from the timecard or SignInSDK
        /// path. Employee results fill UserID, while student results fill StudentID, AttendID,
        /// dtOneClass and the cross-schedule fields.
        /// </summary>
        [Serializable]
        public class SingnInReturn
        {
            public int ReturnNum;
            public int StudentID;
            public int UserID;
            public int AttendID;
            public bool IsEmp = false;
            public DataTable dtOneClass = null;
            public string Name = "";
            public bool Cross = false;
            public SignInRows.ItemCollection CrossLD = null;
            public DataTable dtCrossLD = null;
        }
    }
}
