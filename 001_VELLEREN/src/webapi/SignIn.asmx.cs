/*
 * Handles attendance swipes from terminals. Login can additionally require swq.SupportZF, and then
 * StartSignIn or StartSignInFace routes an ID either to the staff time-card path or to the student
 * path. Student swipes go through SignInClass.InsertSignInTran and may come back with one-to-one
 * or cross-scheduled lesson data, which the InsertOneClassAttend and InsertCrossLDAttend families
 * then settle. Every variant turns an optional time string into a moment and switches
 * notifications off for swipes back-dated more than 30 minutes. Creating the service also starts
 * the shared background senders and clocks once per application.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;
using static VELLEREN.swq;

using System.Web.Services;

using System.ComponentModel;
using System.Xml.Serialization;
using VELLEREN.Kernel;
using SignItem = VELLEREN.SignInRows.Item;
using SignItemCollection = VELLEREN.SignInRows.ItemCollection;
namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SignIn : WebServiceSchoolBase
    {

        /// <summary>
        /// FingerSignIn uses this constructor; it records the finger flag and starts only the SMS
        /// and WX senders.
        /// </summary>
        public SignIn(bool finger)
        {
            IsFinger = finger;
            // The null test on each static Timer and the construction that follows both run under
            // Application.Lock, so two concurrent requests cannot pass the test at the same
            // moment; UnLock at the end releases it for the next instance.
            Application.Lock();
            // The SMS sender starts only when swq.SMSState is on and smsSendMode is 1 or 2; any
            // other mode starts nothing here.
            if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2))
            {
                if (SMSSend.Timer == null)
                {
                    new SMSSend();
                }
            }
            if (swq.wx > 0)
            {
                if (WXSend.Timer == null)
                {
                    new WXSend();
                }
            }
            Application.UnLock();
        }

        /// <summary>
        /// The plain SignIn service uses this constructor. Besides the SMS and WX senders, it
        /// starts EventClock when swq.eventClock is set and always makes sure an AsyncDataClock
        /// exists.
        /// </summary>
        public SignIn()
        {
            Application.Lock();
            if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2))
            {
                if (SMSSend.Timer == null)
                {
                    new SMSSend();
                }
            }
            if (swq.wx > 0)
            {
                if (WXSend.Timer == null)
                {
                    new WXSend();
                }
            }
            if (swq.eventClock)
            {
                if (EventClock.Timer == null)
                {
                    new EventClock();
                }
            }
            if (AsyncDataClock.Timer == null)
            {
                new AsyncDataClock();
            }
            Application.UnLock();
        }

        /// <summary>
        /// Only the boolean constructor sets this flag, and it decides whether login also needs
        /// swq.SupportZF.
        /// </summary>
        private Boolean IsFinger = false;

        [XmlInclude(typeof(SingnInReturn))]
        [WebMethod(EnableSession = true, Description = "登录验证，密码需要使用MD5加密16位。")]
        public int SchoolLogin(int SchoolID, String Password, String Params, Decimal Version)
        {
            // For the finger variant without swq.SupportZF, -1000 is returned and the base login
            // is never attempted; the plain service goes straight to the base.
            if (IsFinger)
            {
                if (!swq.SupportZF)
                {
                    return -1000;
                }
            }

            return base.SchoolLogin(SchoolID, Password, Params, Version);
        }

        [WebMethod(EnableSession = true, Description = "登录验证，密码需要使用MD5加密16位，兼容3.0客户端。")]
        public int Login(String UserName, String Password, Decimal Version)
        {
            if (IsFinger)
            {
                if (!swq.SupportZF)
                {
                    return -1000;
                }
            }

            return base.Login(UserName, Password, Version);
        }

        /// <summary>
        /// Returns null without a login. Otherwise ReturnNum is -2 for an ID that is empty after
        /// filtering and trimming, the time-card code for an ID known to db.Employee, or the
        /// student's SignInState cast to int.
        /// </summary>
        [WebMethod(Description = "根据卡号/学号/工号返回考勤状态。")]
        public SingnInReturn StartSignIn(String id, String dateAndTime, Boolean sms, int classType)
        {
            if (!IsLogin())
            {
                return null;
            }
            DateTime currentTime;
            // An empty string means now; any other text goes through DateTime.Parse, which throws
            // on text it cannot read.
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            // Swipes back-dated more than 30 minutes are still recorded but lose the notification;
            // e.g. at 10:00 a swipe stamped 09:20 is 40 minutes old, so sms becomes false, while
            // 09:45 keeps it. Future times are never affected.
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }

            SingnInReturn Result = new SingnInReturn();
            // The filtered and trimmed ID is what decides both the empty check and the employee
            // check below.
            id = swq.Tools.FilterId(id);
            id = id.Trim();
            int StudentID = 0;

            if (IsLogin())
            {
                if (id == "")
                {
                    Result.ReturnNum = -2;
                }
                else
                {
                    // Staff IDs win: an ID that ExistSignInID knows is always handled as a time
                    // card, and the student path is not tried.
                    if (db.Employee.ExistSignInID(id))
                    {
                        //刷考勤机
                        Result.ReturnNum = userPost(id,ref StudentID,currentTime.ToString());
                        // userPost writes the user's ID into the local StudentID through ref, and
                        // that value is copied to UserID; the name lookup runs only for a positive
                        // ID.
                        Result.UserID = StudentID;
                        Result.IsEmp = true;
                        if (Result.UserID > 0) Result.Name = db.GetValue("Users", "TrueName", "UserID", Result.UserID).ToString();
                    }
                    else
                    {
                        // No photo is passed here; StartSignInFace is the variant that forwards
                        // one to the notification.
                        SignInClass.SignInResult sResult = stuPost(id,ref StudentID,currentTime.ToString(),sms,classType,null);
                        Result.dtOneClass = sResult.dtOneClass;
                        Result.ReturnNum = (int)sResult.Result;
                        Result.StudentID = sResult.StudentID;
                        Result.IsEmp = false;

                        Result.AttendID = sResult.AttendID;
                        Result.Cross = sResult.Cross;
                        Result.CrossLD = sResult.CrossLD;
                        // For a cross-scheduled result, the LessonTimeID of every CrossLD item is
                        // collected into a StringID, and the first table GetUnnamedAndAttends
                        // returns for those Ids becomes dtCrossLD.
                        if (sResult.Cross)
                        {
                            StringID ids = new StringID();
                            foreach (SignItem si in Result.CrossLD)
                            {
                                ids.Items.Add(si.LessonTimeID);
                            }
                            Result.dtCrossLD = SignInClass.GetUnnamedAndAttends(Result.StudentID, ids.Ids).Tables[0];
                        }
                        // A non-positive StudentID leaves Name as its empty default.
                        if (Result.StudentID > 0)
                        {
                            Result.Name = db.GetValue("Student", "StudentName", "StudentID", Result.StudentID).ToString();
                        }
                    }
                }
            }
            else
            {
                Result.ReturnNum = -4; ;
            }
            return Result;
        }

        /// <summary>
        /// Same flow as StartSignIn, except that photo goes through stuPost to the sign-in or
        /// sign-out notification; the staff path ignores it.
        /// </summary>
        [WebMethod(Description = "人脸识别专用：根据卡号/学号/工号返回考勤状态。")]
        public SingnInReturn StartSignInFace(String id, String dateAndTime, Boolean sms, int classType, Byte[] photo)
        {
            if (!IsLogin())
            {
                return null;
            }
            DateTime currentTime;
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }

            SingnInReturn Result = new SingnInReturn();
            id = swq.Tools.FilterId(id);
            id = id.Trim();
            int StudentID = 0;

            if (IsLogin())
            {
                if (id == "")
                {
                    Result.ReturnNum = -2;
                }
                else
                {
                    if (db.Employee.ExistSignInID(id))
                    {
                        //刷考勤机
                        Result.ReturnNum = userPost(id, ref StudentID, currentTime.ToString());
                        Result.UserID = StudentID;
                        Result.IsEmp = true;
                        if (Result.UserID > 0) Result.Name = db.GetValue("Users", "TrueName", "UserID", Result.UserID).ToString();
                    }
                    else
                    {
                        SignInClass.SignInResult sResult = stuPost(id, ref StudentID, currentTime.ToString(), sms, classType, photo);
                        Result.dtOneClass = sResult.dtOneClass;
                        Result.ReturnNum = (int)sResult.Result;
                        Result.StudentID = sResult.StudentID;
                        Result.IsEmp = false;

                        Result.AttendID = sResult.AttendID;
                        Result.Cross = sResult.Cross;
                        Result.CrossLD = sResult.CrossLD;
                        if (sResult.Cross)
                        {
                            StringID ids = new StringID();
                            foreach (SignItem si in Result.CrossLD)
                            {
                                ids.Items.Add(si.LessonTimeID);
                            }
                            Result.dtCrossLD = SignInClass.GetUnnamedAndAttends(Result.StudentID, ids.Ids).Tables[0];
                        }
                        if (Result.StudentID > 0)
                        {
                            Result.Name = db.GetValue("Student", "StudentName", "StudentID", Result.StudentID).ToString();
                        }
                    }
                }
            }
            else
            {
                Result.ReturnNum = -4; ;
            }
            return Result;
        }

        /// <summary>
        /// Uses the server's current time and always asks for a notification; the _CDate variant
        /// takes both values from the caller.
        /// </summary>
        [WebMethod(Description = "处理一对一未排课学员考勤信息。")]
        public int InsertOneClassAttend(int StudentID, int StuClassID)
        {
            return InsertOneClassAttend_CDate(StudentID, StuClassID, cDateTime.Now.ToString(), true);
        }

        [WebMethod(Description = "人脸识别专用：处理一对一未排课学员考勤信息。")]
        public int InsertOneClassAttendFace(int StudentID, int StuClassID, Byte[] photo)
        {
            return InsertOneClassAttend_CDateFace(StudentID, StuClassID, cDateTime.Now.ToString(), true, photo);
        }

        /// <summary>
        /// Returns 0 without a login, otherwise the result of SignInClass.InsertOneClassAttend. A
        /// positive result is handed to Event_SignIn, in the slot where stuPost passes AttendID,
        /// when sms survives the 30-minute back-dating rule.
        /// </summary>
        [WebMethod(Description = "处理一对一未排课学员考勤信息，可自定义考勤时间。")]
        public int InsertOneClassAttend_CDate(int StudentID, int StuClassID, string dateAndTime, bool sms)
        {
            if (!IsLogin())
            {
                return 0;
            }
            DateTime currentTime;
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }
            int result = SignInClass.InsertOneClassAttend(StudentID, StuClassID, dateAndTime);
            if (result > 0)
            {
                if (sms)
                {
                    swq.SystemMsg.Event_SignIn(StudentID, result, "刷卡", null, GetSchoolID(), 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Identical to InsertOneClassAttend_CDate, except that photo is forwarded to Event_SignIn.
        /// </summary>
        [WebMethod(Description = "人脸识别专用：处理一对一未排课学员考勤信息，可自定义考勤时间。")]
        public int InsertOneClassAttend_CDateFace(int StudentID, int StuClassID, string dateAndTime, bool sms,byte[] photo)
        {
            if (!IsLogin())
            {
                return 0;
            }
            DateTime currentTime;
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }
            int result = SignInClass.InsertOneClassAttend(StudentID, StuClassID, dateAndTime);
            if (result > 0)
            {
                if (sms)
                {
                    swq.SystemMsg.Event_SignIn(StudentID, result, "刷卡", photo, GetSchoolID(), 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Takes a LessonTimeID of the kind StartSignIn collects from CrossLD. Returns 0 without a
        /// login, otherwise the result of SignInClass.InsertCrossLDAttend, and notifies only for a
        /// positive result while sms is still on.
        /// </summary>
        [WebMethod(Description = "处理交叉排课学员考勤信息。")]
        public int InsertCrossLDAttend(int StudentID, int LessonTimeID, string dateAndTime, bool sms)
        {
            if (!IsLogin())
            {
                return 0;
            }
            DateTime currentTime;
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }
            int result = SignInClass.InsertCrossLDAttend(StudentID, LessonTimeID, dateAndTime);
            if (result > 0)
            {
                if (sms)//补签时通知关闭
                {
                    swq.SystemMsg.Event_SignIn(StudentID, result, "刷卡", null, GetSchoolID(), 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Same as InsertCrossLDAttend, with photo forwarded to the notification.
        /// </summary>
        [WebMethod(Description = "人脸识别专用：处理交叉排课学员考勤信息。")]
        public int InsertCrossLDAttendFace(int StudentID, int LessonTimeID, string dateAndTime, bool sms, byte[] photo)
        {
            if (!IsLogin())
            {
                return 0;
            }
            DateTime currentTime;
            if (String.IsNullOrEmpty(dateAndTime))
            {
                currentTime = cDateTime.Now;
            }
            else
            {
                currentTime = DateTime.Parse(dateAndTime);
            }
            if (currentTime < cDateTime.Now)//补签
            {
                if ((cDateTime.Now - currentTime).TotalMinutes > 30)//超过30分钟
                {
                    sms = false;//短信发送控制
                }
            }
            int result = SignInClass.InsertCrossLDAttend(StudentID, LessonTimeID, dateAndTime);
            if (result > 0)
            {
                if (sms)//补签时通知关闭
                {
                    swq.SystemMsg.Event_SignIn(StudentID, result, "刷卡", photo, GetSchoolID(), 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Convenience overload that passes ClassType -1 and no photo.
        /// </summary>
        private SignInClass.SignInResult stuPost(string id, ref int stuid, string dateAndTime,bool sms)
        {
            return stuPost(id,ref stuid,dateAndTime,sms,-1,null);
        }

        /// <summary>
        /// Writes one student swipe and sends at most one notification: sign-in for SignInState.OK,
        /// sign-out for OutOK, and nothing for any other state or when sms is false.
        /// </summary>
        private SignInClass.SignInResult stuPost(string id,ref int stuid, string dateAndTime, bool sms, int ClassType,byte[] photo)
        {
            // Callers pass currentTime.ToString(), which is parsed back here; sub-second parts are
            // lost on the way.
            DateTime currentTime = DateTime.Parse(dateAndTime);
            //刷卡机
            SignInClass.SignInResult sResult = new SignInClass.SignInResult();
            try
            {
                sResult = SignInClass.InsertSignInTran(GetSchoolID(), 0, id, ClassType, currentTime.ToString());
                SignInState state = sResult.Result;
                // stuid is set only after the insert returns, so if the insert throws, the
                // caller's StudentID keeps its starting value of 0.
                stuid = sResult.StudentID;
                if (sms)
                {
                    if (state == SignInState.OK)
                    {
                        swq.SystemMsg.Event_SignIn(stuid, sResult.AttendID, "刷卡", photo, GetSchoolID(), 0);
                    }
                    else if (state == SignInState.OutOK)
                    {
                        swq.SystemMsg.Event_SignOut(stuid, sResult.AttendID, null, photo, GetSchoolID(), 0);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the school, client IP and request path, and the
                // call still returns with Result set to Error3. If a notification throws after a
                // successful insert, the returned object keeps that insert's StudentID and
                // AttendID but reports Error3.
                swq.Web.SetLog(GetSchoolName(), GetSchoolID(), swq.Tools.GetCurrentIP(), HttpContext.Current.Request.Url.AbsolutePath, e);
                sResult.Result = SignInState.Error3;
            }
            return sResult;
        }

        //教师刷卡
        private int userPost(string id,ref int userid, string dateAndTime)
        {
            // Sorts a staff swipe into a time-card slot, records it through
            // db.Timecard.InsertSignInTran and returns its ReturnNum, with the user ID passed back
            // through ref. Any exception yields -3 and leaves userid unchanged.
            DateTime currentTime = DateTime.Parse(dateAndTime);
            try
            {
                //自动判断时间卡
                Timecard timeLabel = Timecard.None;
                int hour = currentTime.Hour;
                int minute = currentTime.Minute;
                decimal m = hour + minute / 60m;

                // timeLabel starts as None, so this first test always runs; each later test runs
                // only while no slot has been chosen.
                if (timeLabel == Timecard.None)
                {
                    // The cut-offs are swq.MA and swq.AN added to the swipe's date. Before the
                    // first cut-off is AM, from the first up to the second is PM, and from the
                    // second on is Night; a swipe exactly at a cut-off falls into the later slot.
                    if (currentTime < swq.Tools.AddTime(currentTime.Date, swq.MA))
                    {
                        timeLabel = Timecard.AM;
                    }
                }
                if (timeLabel == Timecard.None)
                {
                    if (currentTime >= swq.Tools.AddTime(currentTime.Date, swq.MA)
                        && currentTime < swq.Tools.AddTime(currentTime.Date, swq.AN))
                    {
                        timeLabel = Timecard.PM;
                    }
                }
                if (timeLabel == Timecard.None)
                {
                    if (currentTime >= swq.Tools.AddTime(currentTime.Date, swq.AN))
                    {
                        timeLabel = Timecard.Night;
                    }
                }

                int SchoolID = GetSchoolID();

                db.Timecard.SingnInReturn sr = db.Timecard.InsertSignInTran(SchoolID, currentTime.ToString(), timeLabel, id);
                int r = sr.ReturnNum;
                userid = sr.UserID;
                return r;
            }
            catch
            {
                return -3;
            }
        }

        /// <summary>
        /// Returns null without a login; otherwise returns the stored photo bytes for the ID.
        /// </summary>
        [WebMethod(Description = "根据学号返回学员像片。")]
        public byte[] GetStuPhoto(int StudentID)
        {
            if (!IsLogin())
            {
                return null;
            }
            return db.Student.GetPhoto(StudentID);
        }

        [WebMethod(Description = "根据工号返回员工像片。")]
        public byte[] GetUserPhoto(int UserID)
        {
            if (!IsLogin())
            {
                return null;
            }
            return db.Users.GetPhoto(UserID);
        }

        [WebMethod(Description = "返回学员信息。")]
        public DataTable GetStudent(int StudentID,int AttendID,bool photo)
        {
            if (!IsLogin())
            {
                return null;
            }
            // A positive AttendID selects the lookup keyed by that attendance record; zero or a
            // negative value falls back to the lookup by StudentID.
            if (AttendID > 0)
            {
                return db.Attend.GetStudent(AttendID,photo);
            }
            else
            {
                return db.Attend.GetStudent2(StudentID, photo);
            }
        }

        [WebMethod(Description = "返回员工信息。")]
        public DataTable GetUser(int UserID, bool photo)
        {
            if (!IsLogin())
            {
                return null;
            }
            return db.Users.GetUser(UserID,photo);
        }

        /// <summary>
        /// No login check: the default report ID comes straight from ReportClass.Attend_DefaultID.
        /// </summary>
        [WebMethod(Description = "返回默认报表编号。")]
        public int ReportID()
        {
            int r = ReportClass.Attend_DefaultID();
            return r;
        }

        [WebMethod(Description = "返回是否开启自动打印小票。")]
        public bool AutoPrintAttend()
        {
            // The Business version type always answers false, whatever swq.AutoPrintAttend says;
            // every other type returns that setting.
            switch (swq.VersionType)
            {
                case VersionType.Business:
                    return false;
            }
            return swq.AutoPrintAttend;
        }

        /// <summary>
        /// Local server time from cDateTime.Now, the clock the methods here use for now;
        /// GetServerTimeUtc returns DateTime.UtcNow instead.
        /// </summary>
        [WebMethod(Description = "返回服务器时间。")]
        public DateTime GetServerTime()
        {
            return cDateTime.Now;
        }

        [WebMethod(Description = "返回服务器TimeUTC时间。")]
        public DateTime GetServerTimeUtc()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Has field for field the same shape as SingnInReturn, which is the type StartSignIn and
        /// StartSignInFace return.
        /// </summary>
        [Serializable]
        public class SignInReturn
        {
            public int ReturnNum;
            public int StudentID;
            public int UserID;
            public int AttendID;
            public Boolean IsEmp = false;
            public DataTable dtOneClass = null;
            public String Name = "";
            public bool Cross = false;
            public SignItemCollection CrossLD = null;
            public DataTable dtCrossLD = null;
        }

        /// <summary>
        /// Result of StartSignIn and StartSignInFace; it is serialised to the terminal, so its
        /// public fields form the wire contract.
        /// </summary>
        [Serializable]
        public class SingnInReturn
        {
            /// <summary>
            /// ReturnNum holds -2 for an empty ID, the time-card code for staff, or the cast
            /// SignInState for students. UserID is filled only for staff and StudentID only for
            /// students, with IsEmp telling which.
            /// </summary>
            public int ReturnNum;
            public int StudentID;
            public int UserID;
            public int AttendID;
            public Boolean IsEmp = false;
            public DataTable dtOneClass = null;
            public String Name = "";
            /// <summary>
            /// Cross and CrossLD are copied from the student result; dtCrossLD is filled only when
            /// Cross is true.
            /// </summary>
            public bool Cross = false;
            public SignItemCollection CrossLD = null;
            public DataTable dtCrossLD = null;
        }
    }
}
