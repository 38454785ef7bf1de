/*
 * Records student attendance from a card swipe. The swiped value is matched to a StudentID, that
 * student's lesson rows around the swipe time are loaded into a SignInRows set, and a routine
 * picked by swq.StuSignMode decides whether to insert an attendance row, write a sign-out on an
 * existing one, or only report a status. Each routine opens its own OleDb connection and
 * transaction and passes the same command into GetSignInDb and Sign1v1, so the reads and writes
 * made through it share that transaction. The routines that load lessons commit only after Sign1v1
 * has run. The outcome travels back in a SignInReturn whose ReturnNum code (-1 unknown card, 1
 * signed in, 2 already in, 3 full, 4 signed out, 5 no lesson chosen, 6 several one-to-one classes,
 * 7 crossing lessons, 8 already out) is logged by InsertSignInTran. The remaining methods record
 * attendance for a single given lesson or one-to-one class, and queue sign-in and sign-out text
 * messages built from templates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Activation;
using System.Data.OleDb;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

namespace VELLEREN
{
    /// <summary>
    /// Static entry points with no instance state. The two static fields below are the only shared
    /// state, and each call that touches the database builds its own connection.
    /// </summary>
    public class SignInSDK
    {
        /// <summary>
        /// Captured once, when the type is first initialised, so a later change to
        /// db.ConnectionString is not seen by these methods.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as OleDbCommand.CommandTimeout, which ADO.NET reads as seconds, on every command
        /// this class creates.
        /// </summary>
        private static int tranTimeOut = db.TranTimeOut;
        /// <summary>
        /// 系统外部接口
        /// </summary>
        /// <param name="SchoolID">校区ID</param>
        /// <param name="ClassType">班级类型</param>
        /// <param name="DateAndTime">当前时间点</param>
        /// <param name="StudentID">学生ID</param>
        /// <returns></returns>
        public static SignInDb GetSignInDb(int SchoolID, int ClassType, string DateAndTime, int StudentID)
        {
            #region 连接数据库并打开
            // Self-contained variant: it opens a connection, wraps the load in its own transaction
            // and returns the result after commit. Any exception rolls back and is rethrown to the
            // caller.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                // A command on a connection with a pending local transaction must carry that
                // transaction, so Comm.Transaction is set before anything runs. Leaving it out
                // makes ADO.NET reject the command.
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                #endregion


                try
                {
                    // The overload taking a command does the actual load. The mode routines call
                    // it directly with their own command, so the load joins their transaction.
                    SignInDb sdb = GetSignInDb(Comm, SchoolID, ClassType, DateAndTime, StudentID);
                    Tran.Commit();
                    return sdb;
                }
                catch (Exception ex)
                {
                    Tran.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs on both the return path and the rethrow path.
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds a SignInDb for one student at one moment. DateAndTime goes through DateTime.Parse
        /// with the current culture, so an unparseable string throws FormatException before any
        /// query runs. With no lesson rows, sdb.LD stays the SignInRows made by SignInDb's field
        /// initializer rather than null, so callers can read sdb.LD.Items.Count directly.
        /// </summary>
        public static SignInDb GetSignInDb(OleDbCommand Comm, int SchoolID, int ClassType, string DateAndTime, int StudentID)
        {
            SignInDb sdb = new SignInDb();
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            // Rows come from GetUnnamedAndAttends for this school, student, class type and time;
            // the second argument is a null string.
            DataTable dsLD = db.Sign_db.GetUnnamedAndAttends(Comm, (string)null, SchoolID, StudentID, ClassType, DateAndTime);
            // Select() with no filter copies out every row of the table, so drs.Length is simply
            // the row count.
            DataRow[] drs = dsLD.Select();
            if (drs.Length != 0)
            {
                // The set keeps the swipe time. The items collected below are what the window
                // queries in the mode routines choose from.
                SignInRows sr = new SignInRows(dtDateAndTime); //将已上限制课次加载到签到对象中
                for (int i = 0; i < drs.Length; i++)
                {
                    SignInRows.Item si = new SignInRows.Item();
                    // A NULL AttendID means no attendance row exists yet for this lesson. It
                    // becomes 0, and the mode routines treat AttendID > 0 as the sign that one
                    // does.
                    si.AttendID = Convert.IsDBNull(drs[i]["AttendID"]) ? 0 : (int)drs[i]["AttendID"];
                    // These columns are unboxed with direct casts, so a NULL or non-int value in
                    // any of them throws InvalidCastException and rolls back the whole swipe in
                    // the caller.
                    si.LessonDegreeID = (int)drs[i]["LessonDegreeID"];
                    si.ClassID = (int)drs[i]["ClassID"];
                    si.StuClassID = (int)drs[i]["StuClassID"];
                    si.CourseProgress = (int)drs[i]["CourseProgress"];
                    si.StuClassLessons = (int)drs[i]["Lessons"];
                    // Attended is true whenever AtStateID holds any non-NULL value, including 0.
                    // The comparison works because Convert.DBNull is the single DBNull.Value
                    // instance.
                    si.Attended = drs[i]["AtStateID"] == Convert.DBNull ? false : true;
                    si.Lessons = (int)drs[i]["thisLessons"];
                    si.LessonType = (int)drs[i]["LessonType"];
                    si.StartDate = (DateTime)drs[i]["StartDate"];
                    si.EndDate = (DateTime)drs[i]["EndDate"];
                    // Any nonzero ClassType, not just 1, marks the lesson as one-to-one.
                    si.OneVOne = (int)drs[i]["ClassType"] == 0 ? false : true;
                    // Needs both a non-NULL and a nonzero AttendLD; NULL counts as false.
                    si.AttendLD = !Convert.IsDBNull(drs[i]["AttendLD"]) && (int)drs[i]["AttendLD"] != 0 ? true : false;
                    // SignOn, SignOut and ExpiryDate keep the raw column objects so that DBNull
                    // survives. Later checks test for a DateTime or compare with Convert.DBNull.
                    si.SignOn = drs[i]["SignOn"];
                    si.SignOut = drs[i]["SignOut"];
                    si.ExpiryDate = drs[i]["ExpiryDate"];
                    si.QuantifiedType = (int)drs[i]["QuantifiedType"];
                    // Each lesson row carries its own SetParameters text, parsed by
                    // Kernel.ClassSignInTimeSet into the UpStart, UpEndAndDownStart and DownEnd
                    // values copied onto the item. The mode routines separately pass the global
                    // swq values of the same names to the window queries.
                    Kernel.ClassSignInTimeSet cas = new Kernel.ClassSignInTimeSet(drs[i]["SetParameters"].ToString());
                    si.UpStart = cas.UpStart;
                    si.UpEndAndDownStart = cas.UpEndAndDownStart;
                    si.DownEnd = cas.DownEnd;
                    sr.Items.Add(si);
                }
                // LD is replaced only when at least one row came back.
                sdb.LD = sr;
            }

            // The one-to-one class table is loaded only when swq.AutoPPAttend is on. Otherwise
            // dtOneClass stays the empty DataTable from the initializer, and Sign1v1 checks the
            // same flag before reading it.
            if (swq.AutoPPAttend)
            {
                DataTable dtoc = db.Sign_db.GetOneClass(Comm, SchoolID, StudentID, DateAndTime);
                sdb.dtOneClass = dtoc;
            }
            return sdb;
        }

        /// <summary>
        /// 在巡检器中插入签到
        /// </summary>
        /// <param name="ClassType">上课类型：-1全部，0班级，1私教</param>
        /// <param name="SignInID">签到卡号</param>
        /// <returns></returns>
        public static SignInReturn InsertSignInTran(int ClassType, string SignInID)
        {
            // Shortcut for a swipe at the current time with SchoolID 0. The time is turned into a
            // string with the current culture and parsed back by DateTime.Parse inside the mode
            // routines, so the culture must be the same at both steps.
            return InsertSignInTran(0, SignInID, ClassType, cDateTime.Now.ToString());
        }
        /// <summary>
        /// 在巡检器中插入签到
        /// </summary>
        /// <param name="SchoolID">校区ID</param>
        /// <param name="SignInID">签到卡号</param>
        /// <param name="ClassType">上课类型：-1全部，0班级，1私教</param>
        /// <param name="DateAndTime">当前时间字符串</param>
        /// <returns></returns>
        public static SignInReturn InsertSignInTran(int SchoolID, string SignInID, int ClassType, string DateAndTime)
        {
            // Starts with ReturnNum 0 and StudentID 0. A StuSignMode outside 0 to 3 therefore
            // falls through the switch and logs a swipe with no student and code 0.
            SignInReturn sir = new SignInReturn();
            switch (swq.StuSignMode)
            {
                case 0:
                    sir = SignInA(SchoolID, SignInID, ClassType, DateAndTime);
                    break;
                case 1:
                    sir = SignInB(SchoolID, SignInID, ClassType, DateAndTime);
                    break;
                case 2:
                    sir = SignInC(SchoolID, SignInID, ClassType, DateAndTime);
                    break;
                case 3:
                    sir = SignInD(SchoolID, SignInID, ClassType, DateAndTime);
                    break;
            }
            // The log call sits outside the mode routine's transaction, which has already
            // committed by now. It also runs for an unknown card (code -1), but not when the
            // routine threw, because the exception skips it.
            db.Sign_db.InsertSignLogTran(DateAndTime, SignInID, sir.StudentID, 0, sir.ReturnNum, sir.AttendID); //插入刷卡记录  -呈现状态如：迟到、正常
            // Overwrites whatever RowPosition the routine chose. Results from this entry point
            // therefore pass the position checks in both SignInSMS(SignInReturn) and
            // SignOutSMS(SignInReturn).
            sir.RowPosition = SignInRowPosition.TopAndBottom;
            return sir;
        }

        /// <summary>
        /// Mode 0. Sign-out is tried first over the lessons from sr.End, and sign-in over the
        /// lessons from sr.Start only if no sign-out happened. Everything goes through one
        /// transaction that commits after Sign1v1.
        /// </summary>
        public static SignInReturn SignInA(int SchoolID, string SignInID, int ClassType, string DateAndTime) //热点上下课不限刷  签退强制刷
        {
            // Parsing up front makes a bad time string fail before the connection opens.
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            SignInReturn sir = new SignInReturn();
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // Matches either the stored card number or the student id rendered as text by
                    // swq.Data.CAST, so a swipe value of 1024 finds student 1024 even with no card
                    // assigned. If several rows match, ExecuteScalar returns the first row's
                    // StudentID.
                    Comm.CommandText = "Select StudentID From Student where SignInID = @SignInID or " + swq.Data.CAST("VarChar(50)", "StudentID") + " = @SignInID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                    int StudentID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    sir.StudentID = StudentID;
                    // A missing or non-positive id ends the swipe with code -1 and StudentID reset
                    // to 0. Only a SELECT has run, so returning without a commit loses nothing,
                    // and the finally block still closes the connection.
                    if (StudentID <= 0)
                    {
                        sir.ReturnNum = -1;
                        sir.StudentID = 0;
                        return sir;
                    }
                    SignInDb sdb = GetSignInDb(Comm, SchoolID, ClassType, DateAndTime, StudentID);
                    // With no lesson rows at all, ReturnNum keeps its default 0 rather than 5.
                    // Sign1v1 treats both codes as free to try a one-to-one class.
                    if (sdb.LD.Items.Count > 0)
                    {
                        // 5 remains when rows exist but neither scan below changes the code.
                        int Num = 5;
                        SignInRows sr = sdb.LD;
                        //当时间在tAN热位区内的时候
                        SignInRows.ItemCollection srics = sr.End(swq.UpEndAndDownStart, swq.DownEnd);
                        // Sign-out scan. The first item with an attendance row but no SignOut is
                        // signed out at the swipe time and ends the scan with 4. Items already
                        // signed out set 8, items with no attendance row set 9, and later items
                        // overwrite those codes. Without a sign-out, the code and sir.Item
                        // therefore reflect the last item scanned.
                        foreach (SignInRows.Item sri in srics)
                        {
                            sir.Item = sri;
                            if (sri.AttendID > 0)
                            {
                                sir.AttendID = sri.AttendID;
                                // SignOut holds the raw column object, so this compares against
                                // the DBNull instance. A DateTime here means the lesson was
                                // already signed out.
                                if (sri.SignOut == Convert.DBNull)
                                {
                                    db.Sign_db.UpdateAttend(Comm, DateAndTime, sri.AttendID); //签退
                                    Num = 4;
                                    break;
                                }
                                else
                                {
                                    Num = 8; //已经签到已经签退
                                }
                            }
                            else
                            {
                                Num = 9;
                            }
                        }
                        // Sign-in is attempted only when the first scan did not sign out. An 8 or
                        // 9 left by that scan can be overwritten here.
                        if (Num != 4)
                        {
                            //当时间在tMA开课区内的时候
                            SignInRows.ItemCollection srics2 = sr.Start(swq.UpStart, swq.UpEndAndDownStart);
                            // Sign-in scan. Full and already-attended items set 3 or 2 and the
                            // scan moves on. The first item that is neither stops it, either by
                            // inserting attendance (1) or by reporting crossing lessons (7).
                            // Example: items [full, attended, new] end with 1 on the new item;
                            // items [full, attended] end with 2 on the attended one.
                            foreach (SignInRows.Item sri in srics2)
                            {
                                // Full is checked before Attended, so a full lesson the student
                                // already attended reports 3.
                                if (sri.Full) //上课总次数已满
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 3;
                                }
                                else if (sri.Attended) //已经签到
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 2;
                                }
                                else
                                {
                                    // CrossItems(sri) returns the items of this start set that
                                    // cross sri. A count of 0 or 1 lets the insert go ahead; two
                                    // or more block it.
                                    SignInRows.ItemCollection srics3 = srics2.CrossItems(sri);
                                    if (srics3.Count <= 1)
                                    {
                                        Num = 1; //成功
                                        // InsertAttend writes with the swipe time, and its
                                        // returned id becomes the result's AttendID. The
                                        // RowPosition taken from the item is overwritten
                                        // afterwards when the call came through InsertSignInTran.
                                        int AttendID = db.Sign_db.InsertAttend(Comm, sri, DateAndTime); //添加考勤
                                        sir.AttendID = AttendID;
                                        sir.Item = sri;
                                        sir.RowPosition = sri.Position;
                                    }
                                    else //交叉情况
                                    {
                                        // No row is written for crossing lessons. CrossLD carries
                                        // the competing items back; InsertCrossLDAttend in this
                                        // class records attendance for a single LessonDegreeID.
                                        Num = 7;
                                        sir.Cross = true;
                                        sir.Item = sri;
                                        sir.CrossLD = srics3;
                                    }
                                    break;
                                }
                            }
                        }
                        sir.ReturnNum = Num;
                    }

                    // The non-short-circuit | evaluates both comparisons. ClassType -1 or 1 sends
                    // the swipe on to Sign1v1 inside the same transaction, and Sign1v1 can replace
                    // ReturnNum and AttendID.
                    if (ClassType == -1 | ClassType == 1) //私教插入
                    {
                        Sign1v1(sdb, sir, Comm, StudentID, DateAndTime);
                    }
                    // The commit comes after Sign1v1, so its one-to-one insert and the lesson
                    // insert or sign-out succeed or fail together.
                    Tran.Commit();
                    return sir;
                }
                catch (Exception ex)
                {
                    // Any failure rolls back the whole swipe, is logged through swq.Web.SetLog and
                    // is rethrown, so InsertSignInTran writes no swipe log for it.
                    Tran.Rollback();
                    swq.Web.SetLog(ex);
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Mode 1. Same order as SignInA, with one difference: when the sign-out scan meets a
        /// lesson with no attendance row, it creates attendance rows for the lessons returned by
        /// sr.FoundStart and signs out the one that triggered it. One swipe can thus record both
        /// ends of a lesson that had no attendance row yet.
        /// </summary>
        public static SignInReturn SignInB(int SchoolID, string SignInID, int ClassType, string DateAndTime)//热点下课刷两次
        {
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            SignInReturn sir = new SignInReturn();
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    Comm.CommandText = "Select StudentID From Student where SignInID = @SignInID or " + swq.Data.CAST("VarChar(50)", "StudentID") + " = @SignInID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                    int StudentID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    sir.StudentID = StudentID;
                    if (StudentID <= 0)
                    {
                        sir.ReturnNum = -1;
                        sir.StudentID = 0;
                        return sir;
                    }

                    SignInDb sdb = GetSignInDb(Comm, SchoolID, ClassType, DateAndTime, StudentID);

                    if (sdb.LD.Items.Count > 0)
                    {
                        int Num = 5;
                        SignInRows sr = sdb.LD;
                        // boo and _lesdgeid remember the first sign-out candidate that lacks
                        // attendance.
                        bool boo = false;
                        int _lesdgeid = 0;
                        //当时间在tAN热位区内的时候
                        SignInRows.ItemCollection srics = sr.End(swq.UpEndAndDownStart, swq.DownEnd);
                        // Unlike SignInA there is no code 9. The first item without attendance
                        // stops the scan at once and hands over to the backfill below.
                        foreach (SignInRows.Item sri in srics)
                        {
                            sir.Item = sri;
                            if (sri.AttendID > 0)
                            {
                                sir.AttendID = sri.AttendID;
                                if (sri.SignOut == Convert.DBNull)
                                {
                                    Num = 4; //签退
                                    db.Sign_db.UpdateAttend(Comm, DateAndTime, sri.AttendID);
                                    break;
                                }
                                else
                                {
                                    Num = 8; //已经签到已经签退
                                }
                            }
                            else
                            {
                                boo = true;
                                _lesdgeid = sri.LessonDegreeID;
                                break;
                            }
                        }
                        if (boo)
                        {
                            // Every item from FoundStart gets AtStateID 1 and an attendance row
                            // inserted with a null time. Only the one whose LessonDegreeID matches
                            // the remembered candidate is then signed out at the swipe time and
                            // reported with 4. If none matches, the rows are still inserted, Num
                            // keeps its earlier value and the sign-in scan still runs.
                            SignInRows.ItemCollection srics2 = sr.FoundStart(dtDateAndTime);
                            foreach (SignInRows.Item sri in srics2)
                            {
                                // AtStateID is set on the item object before InsertAttend receives
                                // it. Item is a reference type, as the assignment through a
                                // foreach variable shows.
                                sri.AtStateID = 1;
                                int attId = db.Sign_db.InsertAttend(Comm, sri, null);
                                if (sri.LessonDegreeID == _lesdgeid)
                                {
                                    Num = 4; //签退
                                    db.Sign_db.UpdateAttend(Comm, DateAndTime, attId);
                                    sir.Item = sri;
                                    sir.AttendID = attId;
                                }
                            }
                        }
                        // Same sign-in scan as in SignInA, reached when neither the sign-out scan
                        // nor the backfill produced 4.
                        if (Num != 4)
                        {
                            //当时间在tMA开课区内的时候
                            SignInRows.ItemCollection srics3 = sr.Start(swq.UpStart, swq.UpEndAndDownStart);
                            foreach (SignInRows.Item sri in srics3)
                            {
                                if (sri.Full) //上课总次数已满
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 3;
                                }
                                else if (sri.Attended) //已经签到
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 2;
                                }
                                else
                                {
                                    // Two or more crossing items block the insert and return 7,
                                    // with the set in CrossLD.
                                    SignInRows.ItemCollection srics4 = srics3.CrossItems(sri);
                                    if (srics4.Count <= 1)
                                    {
                                        Num = 1; //成功
                                        int AttendID = db.Sign_db.InsertAttend(Comm, sri, DateAndTime); //添加考勤
                                        sir.AttendID = AttendID;
                                        sir.Item = sri;
                                        sir.RowPosition = sri.Position;
                                    }
                                    else //交叉情况
                                    {
                                        Num = 7;
                                        sir.Cross = true;
                                        sir.Item = sri;
                                        sir.CrossLD = srics4;
                                    }
                                    break;
                                }
                            }
                        }
                        sir.ReturnNum = Num;
                    }
                    if (ClassType == -1 | ClassType == 1) //私教插入
                    {
                        Sign1v1(sdb, sir, Comm, StudentID, DateAndTime);
                    }
                    Tran.Commit();
                    return sir;
                }
                catch (Exception ex)
                {
                    Tran.Rollback();
                    swq.Web.SetLog(ex);
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Mode 2. One window from sr.Current spans sign-in through sign-out. Whether a swipe signs
        /// in or out depends on the item's state and on how long ago it was signed on.
        /// </summary>
        public static SignInReturn SignInC(int SchoolID, string SignInID, int ClassType, string DateAndTime) //上下课按开始下课时间
        {
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            SignInReturn sir = new SignInReturn();
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    Comm.CommandText = "Select StudentID From Student where SignInID = @SignInID or " + swq.Data.CAST("VarChar(50)", "StudentID") + " = @SignInID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                    int StudentID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    sir.StudentID = StudentID;
                    if (StudentID <= 0)
                    {
                        sir.ReturnNum = -1;
                        sir.StudentID = 0;
                        return sir;
                    }

                    SignInDb sdb = GetSignInDb(Comm, SchoolID, ClassType, DateAndTime, StudentID);

                    if (sdb.LD.Items.Count > 0)
                    {
                        int Num = 5;
                        SignInRows sr = sdb.LD;
                        // A single candidate set from the global UpStart and DownEnd settings,
                        // also used for the cross check below.
                        SignInRows.ItemCollection srics = sr.Current(swq.UpStart, swq.DownEnd);

                        foreach (SignInRows.Item sri in srics)
                        {
                            // A full lesson sets 3 and the scan continues to the next item.
                            if (sri.Full)
                            {
                                sir.AttendID = sri.AttendID;
                                sir.Item = sri;
                                Num = 3;
                            }
                            else
                            {
                                if (sri.Attended)
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    // The sign-on time falls back to the lesson's StartDate when
                                    // SignOn is not a DateTime.
                                    DateTime di = sri.StartDate;
                                    if (sri.SignOn is DateTime) di = (DateTime)sri.SignOn;
                                    // More than five minutes after sign-on counts as a sign-out
                                    // swipe; within five minutes it is treated as a repeat and
                                    // reports 2. Example: signed on at 09:00, a swipe at 09:03
                                    // gives 2 because 09:00 is not before 08:58, while a swipe at
                                    // 09:10 signs out because 09:00 is before 09:05.
                                    if (di < DateTime.Parse(DateAndTime).AddMinutes(-5))
                                    {
                                        // Already signed out: code 8, and the scan moves to the
                                        // next lesson, which may still be signed into or out of.
                                        if (sri.SignOut is DateTime)
                                        {
                                            Num = 8; continue;
                                        }
                                        else
                                        {
                                            db.Sign_db.UpdateAttend(Comm, DateAndTime, sri.AttendID); //签退
                                            Num = 4;
                                            break;
                                        }
                                    }
                                    // Reached only for a swipe within five minutes of sign-on. The
                                    // scan continues, and later items may overwrite the 2.
                                    Num = 2;
                                }
                                else
                                {
                                    // Crossing items are taken from the whole Current set,
                                    // including attended and full ones.
                                    SignInRows.ItemCollection srics2 = srics.CrossItems(sri);
                                    if (srics2.Count <= 1)
                                    {
                                        // A lesson whose EndDate has already passed is skipped
                                        // rather than signed into, so the scan can reach a later
                                        // lesson; with a swipe at 10:05, a lesson ending at 10:00
                                        // is skipped.
                                        if (sri.EndDate > dtDateAndTime)
                                        {
                                            Num = 1;
                                            int AttendID = db.Sign_db.InsertAttend(Comm, sri, DateAndTime); //添加考勤
                                            sir.AttendID = AttendID;
                                            sir.Item = sri;
                                            sir.RowPosition = sri.Position;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else //交叉情况
                                    {
                                        Num = 7;
                                        sir.Cross = true;
                                        sir.Item = sri;
                                        sir.CrossLD = srics2;
                                    }

                                    // Both the insert and the crossing case stop the scan.
                                    break;
                                }

                            }
                        }
                        sir.ReturnNum = Num;
                    }
                    if (ClassType == -1 | ClassType == 1) //私教插入
                    {
                        Sign1v1(sdb, sir, Comm, StudentID, DateAndTime);
                    }
                    Tran.Commit();
                    return sir;
                }
                catch (Exception ex)
                {
                    Tran.Rollback();
                    swq.Web.SetLog(ex);
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Mode 3. Checks the card against the Student table and then, without looking at any
        /// lesson, derives sign-in or sign-out from the count returned by TodaySignLog. No
        /// attendance row is written and Sign1v1 is not called.
        /// </summary>
        public static SignInReturn SignInD(int SchoolID, string SignInID, int ClassType, string DateAndTime)//不检测上课范围
        {
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            SignInReturn sir = new SignInReturn();
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    Comm.CommandText = "Select StudentID From Student where SignInID = @SignInID or " + swq.Data.CAST("VarChar(50)", "StudentID") + " = @SignInID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                    int StudentID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    sir.StudentID = StudentID;
                    if (StudentID <= 0)
                    {
                        sir.ReturnNum = -1;
                        sir.StudentID = 0;
                        return sir;
                    }
                    // Only a SELECT has run, so this commit writes nothing.
                    Tran.Commit();
                }
                catch (Exception ex)
                {
                    Tran.Rollback();
                    swq.Web.SetLog(ex);
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }

            // Called outside the using block, so it does not share the transaction. An even count
            // gives 1 and an odd count gives 4: a count of 0 gives 1 and a count of 3 gives 4. The
            // result's AttendID stays 0.
            int _num = db.Sign_db.TodaySignLog(dtDateAndTime, sir.StudentID);
            if (_num % 2 == 0)
                sir.ReturnNum = 1;
            else
                sir.ReturnNum = 4;
            return sir;
        }

        /// <summary>
        /// Alternative entry that combines the mode logic in one transaction and reads
        /// swq.StuSignMode itself. Mode 2 uses the Current window as SignInC does. Modes 0 and 1
        /// try sign-in first and sign-out only afterwards, and mode 1 adds SignInB's backfill. With
        /// mode 3 none of the blocks runs, so a swipe with lesson rows reports 5 before Sign1v1.
        /// This entry writes the swipe log itself and does not call swq.Web.SetLog.
        /// </summary>
        public static SignInReturn InsertSignInTran2(int SchoolID, string SignInID, int ClassType, string DateAndTime)//以时间段为中心进行考勤插入
        {
            DateTime dtDateAndTime = DateTime.Parse(DateAndTime);
            SignInReturn sir = new SignInReturn();
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    Comm.CommandText = "Select StudentID From Student where SignInID = @SignInID or " + swq.Data.CAST("VarChar(50)", "StudentID") + " = @SignInID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                    int StudentID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    sir.StudentID = StudentID;
                    if (StudentID <= 0)
                    {
                        sir.ReturnNum = -1;
                        sir.StudentID = 0;
                        return sir;
                    }

                    SignInDb sdb = GetSignInDb(Comm, SchoolID, ClassType, DateAndTime, StudentID);
                    if (sdb.LD.Items.Count > 0)
                    {
                        int Num = 5;
                        SignInRows sr = sdb.LD;

                        // Lessons are grouped by the time of day they start, with boundaries at
                        // the day's midnight plus swq.MA and swq.AN from swq.Tools.AddTime.
                        List<SignInRows.Item> AML = new List<SignInRows.Item>();//上午项集合
                        List<SignInRows.Item> PML = new List<SignInRows.Item>();
                        List<SignInRows.Item> NML = new List<SignInRows.Item>();

                        // Item is a reference type, so the lists hold the same objects as
                        // sr.Items.
                        foreach (SignInRows.Item si in sr.Items)
                        {
                            // The bounds are half-open: [00:00, MA), [MA, AN) and [AN, 24:00). If
                            // MA and AN came to 12:00 and 18:00, a lesson starting at 14:30 would
                            // go to PML, and one starting at exactly 12:00 would go to PML rather
                            // than AML.
                            if (si.StartDate >= si.StartDate.Date.AddHours(0) && si.StartDate < swq.Tools.AddTime(si.StartDate.Date, swq.MA))
                            {
                                AML.Add(si);
                            }
                            if (si.StartDate >= swq.Tools.AddTime(si.StartDate.Date, swq.MA) && si.StartDate < swq.Tools.AddTime(si.StartDate.Date, swq.AN))
                            {
                                PML.Add(si);
                            }
                            if (si.StartDate >= swq.Tools.AddTime(si.StartDate.Date, swq.AN) && si.StartDate < si.StartDate.Date.AddHours(24))
                            {
                                NML.Add(si);
                            }
                        }

                        // Each group goes to swq.Tools.AutoPositionSate separately. Anything it
                        // sets on the items is visible through sr, since the lists share the item
                        // objects.
                        swq.Tools.AutoPositionSate(AML);
                        swq.Tools.AutoPositionSate(PML);
                        swq.Tools.AutoPositionSate(NML);

                        if (swq.StuSignMode == 2)
                        {
                            //当时间在tMA开课区内的时候
                            SignInRows.ItemCollection srics = sr.Current(swq.UpStart, swq.DownEnd);
                            // Mode 2 scan over the Current set. It follows SignInC except in how
                            // it handles attended items.
                            foreach (SignInRows.Item sri in srics)
                            {
                                if (sri.Full) //上课总次数已满
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 3;
                                }
                                else
                                {
                                    // An attended item signed on more than five minutes ago
                                    // receives a sign-out update at the swipe time even when it
                                    // already has a SignOut, and the scan then goes on to later
                                    // items. Without an earlier SignOut, the update ends the scan
                                    // with 4. Within five minutes the item keeps 2 and is skipped.
                                    if (sri.Attended) //已经签到
                                    {
                                        sir.AttendID = sri.AttendID;
                                        sir.Item = sri;
                                        Num = 2;

                                        DateTime di = sri.StartDate;
                                        if (sri.SignOn is DateTime) di = (DateTime)sri.SignOn;
                                        if (di < DateTime.Parse(DateAndTime).AddMinutes(-5))
                                        {

                                            if (sri.SignOut is DateTime)
                                            {
                                                db.Sign_db.UpdateAttend(Comm, DateAndTime, sri.AttendID); //签退
                                                Num = 4;
                                                continue;
                                            }
                                            else
                                            {
                                                db.Sign_db.UpdateAttend(Comm, DateAndTime, sri.AttendID); //签退
                                                Num = 4;
                                                break;
                                            }
                                        }
                                        // Reaching this line means the five-minute check did not
                                        // fire, so Num is 2 and the attended item never reaches
                                        // the insert path.
                                        if (Num == 2) continue;
                                    }


                                    SignInRows.ItemCollection srics2 = srics.CrossItems(sri);
                                    if (srics2.Count <= 1)
                                    {
                                        // As in SignInC, a lesson that has already ended is
                                        // skipped so that a later one can be signed into.
                                        if (sri.EndDate > dtDateAndTime)
                                        {
                                            Num = 1;
                                            int AttendID = db.Sign_db.InsertAttend(Comm, sri, DateAndTime); //添加考勤
                                            sir.AttendID = AttendID;
                                            sir.Item = sri;
                                            sir.RowPosition = sri.Position;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else //交叉情况
                                    {
                                        Num = 7;
                                        sir.Cross = true;
                                        sir.Item = sri;
                                        sir.CrossLD = srics2;
                                    }
                                    break;
                                }
                            }
                        }
                        if (swq.StuSignMode == 0 || swq.StuSignMode == 1)
                        {
                            //当时间在tMA开课区内的时候
                            SignInRows.ItemCollection srics = sr.Start(swq.UpStart, swq.UpEndAndDownStart);
                            // Modes 0 and 1 try sign-in first here, with the same rules as the
                            // sign-in scan in SignInA.
                            foreach (SignInRows.Item sri in srics)
                            {
                                if (sri.Full) //上课总次数已满
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 3;
                                }
                                else if (sri.Attended) //已经签到
                                {
                                    sir.AttendID = sri.AttendID;
                                    sir.Item = sri;
                                    Num = 2;
                                }
                                else
                                {
                                    SignInRows.ItemCollection srics2 = srics.CrossItems(sri);
                                    if (srics2.Count <= 1)
                                    {
                                        Num = 1;
                                        int AttendID = db.Sign_db.InsertAttend(Comm, sri, DateAndTime); //添加考勤
                                        sir.AttendID = AttendID;
                                        sir.Item = sri;
                                        sir.RowPosition = sri.Position;
                                    }
                                    else //交叉情况
                                    {
                                        Num = 7;
                                        sir.Cross = true;
                                        sir.Item = sri;
                                        sir.CrossLD = srics2;
                                    }
                                    break;
                                }
                            }
                        }
                        if (swq.StuSignMode == 0 || swq.StuSignMode == 1)
                        {
                            bool boo2 = false;
                            int tID = 0;
                            // Sign-out is considered only when swq.SignOut is on and the sign-in
                            // scan produced neither 1 nor 2. Codes 3, 5 and 7 therefore still
                            // allow a sign-out swipe.
                            if (swq.SignOut)
                            {
                                //在上课范围内 不签退
                                if (Num != 1 && Num != 2)
                                {
                                    SignInRows.ItemCollection srics = sr.End(swq.UpEndAndDownStart, swq.DownEnd);
                                    if (srics.Count > 0)
                                    {
                                        // Only the first item of the End set is examined. If it
                                        // has an attendance row, it is signed out at the swipe
                                        // time without checking for an existing SignOut; otherwise
                                        // its LessonDegreeID is kept for the backfill.
                                        SignInRows.Item si = srics[0];
                                        if (si.AttendID > 0)
                                        {
                                            Num = 4; //签退
                                            db.Sign_db.UpdateAttend(Comm, DateAndTime, si.AttendID); //签退
                                            sir.AttendID = si.AttendID;
                                            sir.Item = si;
                                            sir.RowPosition = si.Position;
                                        }
                                        else
                                        {
                                            boo2 = true;
                                            tID = si.LessonDegreeID;
                                        }
                                    }
                                }
                            }
                            if (swq.StuSignMode == 1)
                            {
                                // Backfill as in SignInB: every FoundStart item gets AtStateID 1
                                // and an attendance row with a null time, and the one matching tID
                                // is signed out and reported with 4.
                                if (boo2)
                                {
                                    SignInRows.ItemCollection srics2 = sr.FoundStart(dtDateAndTime);
                                    foreach (SignInRows.Item sri in srics2)
                                    {
                                        sri.AtStateID = 1;
                                        int attId = db.Sign_db.InsertAttend(Comm, sri, null);
                                        if (sri.LessonDegreeID == tID)
                                        {
                                            Num = 4; //签退
                                            db.Sign_db.UpdateAttend(Comm, DateAndTime, attId);
                                            sir.Item = sri;
                                            sir.AttendID = attId;
                                            sir.RowPosition = sri.Position;
                                        }
                                    }
                                }
                            }
                        }

                        // ReturnNum is written only when lesson rows exist; otherwise it stays 0
                        // for Sign1v1.
                        sir.ReturnNum = Num;
                    }
                    // Mode 1 reports TopAndBottom whatever item position was chosen above.
                    if (swq.StuSignMode == 1)
                    {
                        sir.RowPosition = SignInRowPosition.TopAndBottom;
                    }

                    if (ClassType == -1 | ClassType == 1) //私教插入
                    {
                        Sign1v1(sdb, sir, Comm, StudentID, DateAndTime);
                    }
                    // An item's RowPosition reaches the caller only when swq.SignTimeSegment is on
                    // and the mode is not 1.
                    if (!swq.SignTimeSegment)
                        sir.RowPosition = SignInRowPosition.TopAndBottom;
                    Tran.Commit();
                    // The swipe log is written after the commit, outside the transaction. It uses
                    // the clock time from cDateTime.Now rather than DateAndTime, and the code as
                    // left by Sign1v1.
                    db.Sign_db.InsertSignLogTran(cDateTime.Now.ToString(), SignInID, sir.StudentID, 0, sir.ReturnNum, sir.AttendID);
                    return sir;
                }
                catch (Exception ex)
                {
                    // Rollback and rethrow, without the swq.Web.SetLog call the mode routines
                    // make.
                    Tran.Rollback();
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Decides whether a swipe that gave no usable lesson result should instead record
        /// attendance for a one-to-one class from sdb.dtOneClass. It runs inside the caller's
        /// transaction through Comm and may overwrite sir.ReturnNum, AttendID and dtOneClass.
        /// Nothing happens unless swq.AutoPPAttend is on, the same flag that made GetSignInDb load
        /// dtOneClass.
        /// </summary>
        public static void Sign1v1(SignInDb sdb, SignInReturn sir, OleDbCommand Comm, int StudentID, string DateAndTime)
        {
            if (swq.AutoPPAttend)
            {
                bool boo = false;
                // Codes 0 (no lesson rows), 3 (full) and 5 (nothing matched) qualify. Code 2
                // qualifies only when the already-attended item is itself one-to-one with AttendLD
                // set, and codes 4 and 8 only when the item's SignOut is a DateTime. Codes 1, 6, 7
                // and 9 do not qualify.
                switch (sir.ReturnNum)
                {
                    case 0:
                    case 3:
                    case 5:
                        boo = true;
                        break;
                    case 2:
                        if (sir.Item.OneVOne == true && sir.Item.AttendLD == true)
                        {
                            boo = true;
                        }
                        break;
                    case 4:
                    case 8:
                        // SignOut is the value loaded before this swipe. A lesson that SignInA
                        // just signed out still shows DBNull here and does not qualify, while a
                        // lesson that already had a sign-out does.
                        if (sir.Item.SignOut is DateTime)
                        {
                            boo = true;
                        }
                        break;
                }

                if (boo)
                {
                    DataTable dt = sdb.dtOneClass;
                    // With no one-to-one classes, the result is left untouched.
                    if (dt.Rows.Count > 0)
                    {
                        // Exactly one class: its StuClassID gets attendance labelled 刷卡 at the
                        // swipe time. A positive id replaces AttendID and sets ReturnNum to 1; an
                        // id of 0 or less leaves the earlier code.
                        if (dt.Rows.Count == 1)
                        {
                            //插入正常考勤
                            int AttendID = db.Sign_db.InsertOneClassAttend(Comm, StudentID, (int)dt.Rows[0]["StuClassID"], "刷卡", DateAndTime);

                            if (AttendID > 0)
                            {
                                //插入成功
                                sir.AttendID = AttendID;
                                sir.ReturnNum = 1;

                                switch (sir.ReturnNum)
                                {
                                    case 0:
                                    case 3:
                                    case 5:
                                        sir.RowPosition = SignInRowPosition.TopAndBottom;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Several classes: code 6, with the table returned in sir.dtOneClass.
                            // InsertOneClassAttend in this class takes a single StuClassID.
                            sir.ReturnNum = 6;
                            sir.dtOneClass = dt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-swipe data loaded by GetSignInDb. Both fields start non-null, so empty results need
        /// no null checks.
        /// </summary>
        public class SignInDb
        {
            /// <summary>
            /// Replaced by GetSignInDb only when lesson rows exist.
            /// </summary>
            public SignInRows LD = new SignInRows();
            /// <summary>
            /// Filled only when swq.AutoPPAttend is on; otherwise a table with no rows, so Sign1v1
            /// sees a count of 0.
            /// </summary>
            public DataTable dtOneClass = new DataTable();
        }


        /// <summary>
        /// Result of one swipe, built up by the mode routines and Sign1v1 and read by the SMS
        /// helpers.
        /// </summary>
        public class SignInReturn
        {
            public int StudentID;
            /// <summary>
            /// Stays 0 when the student has no lesson rows or the mode switch matches nothing.
            /// </summary>
            public int ReturnNum = 0;
            /// <summary>
            /// Cross and CrossLD are set together, for code 7 only.
            /// </summary>
            public bool Cross = false;
            /// <summary>
            /// Set only for code 6, holding the candidate one-to-one classes.
            /// </summary>
            public DataTable dtOneClass = null;
            public SignInRows.ItemCollection CrossLD = null;
            /// <summary>
            /// 0 when no attendance row was touched, as for code -1, for code 5 without Sign1v1 and
            /// in SignInD.
            /// </summary>
            public int AttendID = 0;
            /// <summary>
            /// Decides which SMS helper sends: Top for SignInSMS, Bottom for SignOutSMS,
            /// TopAndBottom for both.
            /// </summary>
            public SignInRowPosition RowPosition = SignInRowPosition.TopAndBottom;
            /// <summary>
            /// The last lesson examined or acted on. Sign1v1 reads its OneVOne, AttendLD and
            /// SignOut for codes 2, 4 and 8.
            /// </summary>
            public SignInRows.Item Item = null;
        }
        /// <summary>
        /// 在上下课前插入一条指定上课时间并指定状态的签到信息
        /// </summary>
        /// <param name="StudentID">学生ID</param>
        /// <param name="LessonDegreeID">排课表ID</param>
        /// <param name="dateAndTime">考勤时间</param>
        /// <returns></returns>
        public static int InsertCrossLDAttend(int StudentID, int LessonDegreeID, string dateAndTime)
        {
            // Records sign-in for one given LessonDegreeID. A null or empty time means now, from
            // cDateTime.Now. No transaction is opened here: the InsertAttendTran call and the log
            // call run separately.
            DateTime dtDateAndTime = string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime);
            int attendID = 0;

            SignInRows.Item si = null;
            // Only the first row of the first table is used.
            DataSet dsLD = db.Sign_db.GetUnnamedAndAttends(StudentID, LessonDegreeID.ToString());
            DataTable dsTab = dsLD.Tables[0];
            if (dsTab != null && dsTab.Rows.Count > 0)
            {
                DataRow dr = dsTab.Rows[0];
                // The item is built like the rows in GetSignInDb, but ExpiryDate, QuantifiedType
                // and the time-set fields are left unset.
                SignInRows sr = new SignInRows(dtDateAndTime); //将已上限制课次加载到签到对象中
                si = new SignInRows.Item();
                si.AttendID = Convert.IsDBNull(dr["AttendID"]) ? 0 : (int)dr["AttendID"];
                si.LessonDegreeID = (int)dr["LessonDegreeID"];
                si.ClassID = (int)dr["ClassID"];
                si.StuClassID = (int)dr["StuClassID"];
                si.CourseProgress = (int)dr["CourseProgress"];
                si.StuClassLessons = (int)dr["Lessons"];
                si.Attended = dr["AtStateID"] == Convert.DBNull ? false : true;
                si.Lessons = (int)dr["thisLessons"];
                si.LessonType = (int)dr["LessonType"];
                si.StartDate = (DateTime)dr["StartDate"];
                si.EndDate = (DateTime)dr["EndDate"];
                si.OneVOne = (int)dr["ClassType"] == 0 ? false : true;
                si.AttendLD = !Convert.IsDBNull(dr["AttendLD"]) && (int)dr["AttendLD"] != 0 ? true : false;
                si.SignOn = dr["SignOn"];
                si.SignOut = dr["SignOut"];
                sr.Items.Add(si);
            }

            // Attendance is inserted only if the lesson row exists and has no AtStateID yet; a
            // missing or already-attended lesson returns 0.
            if (si != null && si.Attended == false)
            {
                // The parsed time is formatted back to a string with the current culture before
                // being handed on.
                attendID = db.Sign_db.InsertAttendTran(si, dtDateAndTime.ToString());
            }

            // A log entry with an empty card value and code 1 is written even when nothing was
            // inserted and attendID is 0.
            db.Sign_db.InsertSignLogTran(cDateTime.Now.ToString(), "", StudentID, 0, 1, attendID); //插入刷卡记录  -呈现状态如：迟到、正常
            return attendID;
        }

        public static int InsertOneClassAttend(int StudentID, int StuClassID, string dateAndTime)
        {
            // Records attendance for one one-to-one class by StuClassID; a null or empty time
            // means now, as a string from cDateTime.Now.
            string _daTime = string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now.ToString() : dateAndTime;
            int attId = db.Sign_db.InsertOneClassAttend(StudentID, StuClassID, _daTime);

            // Logged with code 1 and an empty card value, whatever attId came back.
            db.Sign_db.InsertSignLogTran(cDateTime.Now.ToString(), "", StudentID, 0, 1, attId);
            return attId;
        }

        public static void SignInSMS(SignInReturn sir)
        {
            // Only the Top and TopAndBottom positions send the sign-in message. Results that came
            // through InsertSignInTran carry TopAndBottom.
            if (sir.RowPosition == SignInRowPosition.Top || sir.RowPosition == SignInRowPosition.TopAndBottom)
            {
                SignInSMS(sir.StudentID, sir.AttendID);
            }
        }

        /// <summary>
        /// 签到短信
        /// </summary>
        /// <param name="StudentID"></param>
        public static void SignInSMS(int StudentID, int AttendID)
        {
            //签到
            if (swq.SMSState)
            {
                // A message is queued only when swq.SMSState is on and
                // db.Sending.delDelayEventSMS(StudentID) returns 0; any other return value skips
                // it.
                if (db.Sending.delDelayEventSMS(StudentID) == 0)
                {
                    // This cast is outside the try, so a NULL or non-int SignInSMS column throws
                    // to the caller. Only a value of 1 continues.
                    int SignInSMS = (int)db.GetValue("Student", "SignInSMS", "StudentID", StudentID);
                    if (SignInSMS == 1)
                    {
                        try
                        {
                            var dataTable = swq.Cache.GetSendEvent();
                            // Rows.Find needs a primary key on the cached table and returns null
                            // for a missing key. Either failure, like a missing column, ends in
                            // the empty catch, and the message is dropped without error.
                            DataRow row = dataTable.Rows.Find(1);

                            string content = (string)row["Content"];
                            int lockState = (int)row["LockState"];
                            int signInDelayMinute = (int)row["DelayMinute"];
                            // LockState 1 enables the template. The delay is DelayMinute times 60
                            // seconds, so 2 becomes 120.
                            if (lockState == 1)
                            {
                                content = filterContent(content, AttendID);
                                db.Sending.SendMsgSeconds(StudentID, content, signInDelayMinute * 60);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        public static void SignOutSMS(SignInReturn sir)
        {
            if (sir.RowPosition == SignInRowPosition.Bottom || sir.RowPosition == SignInRowPosition.TopAndBottom)
            {
                SignOutSMS(sir.StudentID, sir.AttendID);
            }
        }
        public static void SignOutSMS(int StudentID, int AttendID)
        {
            //签退
            if (swq.SMSState)
            {
                // Same gate as the sign-in message, reading the same Student.SignInSMS flag, but
                // without the delDelayEventSMS check.
                int SignInSMS = (int)db.GetValue("Student", "SignInSMS", "StudentID", StudentID);
                if (SignInSMS == 1)
                {
                    try
                    {
                        var dataTable = swq.Cache.GetSendEvent();
                        // Template row 2 holds the sign-out text; a bracketed 签退 tag is put in
                        // front of it before sending.
                        DataRow row = dataTable.Rows.Find(2);

                        int lockState = (int)row["LockState"];
                        if (lockState == 1)
                        {
                            string content = (string)row["Content"];
                            content = filterContent(content, AttendID);
                            int signOutDelayMinute = (int)row["DelayMinute"];
                            // A DelayMinute of 0 becomes a 30-second delay rather than none; 3
                            // becomes 180 seconds.
                            db.Sending.SendMsgSeconds(StudentID, "[签退]" + content, signOutDelayMinute == 0 ? 30 : signOutDelayMinute * 60);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Tells whether a one-to-one row is still usable. With a DateTime ExpiryDate only the date
        /// counts, so a row expired before now fails even with lessons left. Without one, the row
        /// fails once CourseProgress reaches Lessons, for example 10 of 10.
        /// </summary>
        private static bool Pass1v1(DataRow dr)
        {
            object expiryDate = dr["ExpiryDate"];
            int quantifiedType = (int)dr["QuantifiedType"];
            int courseProgress = (int)dr["CourseProgress"];
            int lessons = (int)dr["Lessons"];

            bool pass = true;
            if (expiryDate is DateTime)
            {
                // Compared to the exact instant from cDateTime.Now, not to the day.
                if ((DateTime)expiryDate < cDateTime.Now)
                {
                    pass = false;
                }
            }
            else
            {
                if (courseProgress >= lessons)
                {
                    pass = false;
                }
            }
            return pass;
        }




        /// <summary>
        /// 转换短信模板关键字为用户内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="attendID"></param>
        /// <returns></returns>
        public static string filterContent(string content, int attendID)
        {
            // Fills template placeholders from the class and attendance data for attendID. An
            // empty result makes Rows[0] throw, which the SMS helpers' empty catch absorbs.
            DataTable dt = db.Sign_db.GetStuClass(attendID);
            DataRow dr = dt.Rows[0];
            foreach (DataColumn dc in dt.Columns)
            {
                // Each pattern allows spaces inside the braces, so { 讲师 } matches as well as {讲师},
                // and IgnoreCase has no effect on these characters.
                content = Regex.Replace(content, @"{ *班级名称 *}", dr["ClassName"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *班号 *}", dr["ClassID"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *选班号 *}", dr["StuClassID"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *考勤状态 *}", Rs.Items.GetAtState(dr["AtStateID"]), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *有效课时 *}", dr["Attend_Lessons"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *讲师 *}", dr["TeacherName"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *上课教室 *}", dr["ClassroomName"].ToString(), RegexOptions.IgnoreCase);
                // Start and end times appear as 24-hour HH:mm, for example 14:05.
                content = Regex.Replace(content, @"{ *上课时间 *}", ((DateTime)dr["StartDate"]).ToString("HH:mm"), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *下课时间 *}", ((DateTime)dr["EndDate"]).ToString("HH:mm"), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *消耗学费 *}", dr["Price"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *到期时间 *}", dr["ExpiryDate"].ToString(), RegexOptions.IgnoreCase);
                // Remaining lessons are Lessons minus CourseProgress, for example 20 - 7 = 13.
                content = Regex.Replace(content, @"{ *剩余课时 *}", ((int)dr["Lessons"] - (int)dr["CourseProgress"]).ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *已购课时 *}", dr["Lessons"].ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"{ *已上课时 *}", dr["CourseProgress"].ToString(), RegexOptions.IgnoreCase);
                // The reminder text depends on QuantifiedType and is built by end.
                content = Regex.Replace(content, @"{ *课时提醒 *}", end((int)dr["QuantifiedType"], (int)dr["Lessons"] - (int)dr["CourseProgress"], dr["ExpiryDate"]), RegexOptions.IgnoreCase);
            }
            return content;
        }

        /// <summary>
        /// Builds the reminder text: QuantifiedType 0 gives remaining lessons plus the expiry when
        /// set, 1 gives remaining lessons only, and 2 gives the expiry only when set. Any other
        /// type, or type 2 without a date, gives an empty string.
        /// </summary>
        private static string end(int type, int num, object enddate)
        {
            string result = "";
            // Only a boxed DateTime counts; DBNull or any other object means no expiry.
            bool hasEndDate = enddate is DateTime ? true : false;
            switch (type)
            {
                case 0:
                    // yy-M-d gives a two-digit year and an unpadded month and day.
                    result = "剩余课时" + num + (hasEndDate ? "，有效时间" + ((DateTime)enddate).ToString("yy-M-d") : "");
                    break;
                case 1:
                    // With num 13 this yields 剩余课时13.
                    result = "剩余课时" + num;
                    break;
                case 2:
                    if (hasEndDate)
                    {
                        result = "到期时间" + ((DateTime)enddate).ToString("yy-M-d");
                    }
                    break;
            }
            return result;
        }
    }
}
