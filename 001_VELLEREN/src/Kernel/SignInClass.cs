/*
 * Handles student self sign-in and sign-out against scheduled lessons, writing attendance rows
 * with their progress and payment bookkeeping through OleDb. A sign-in ID is resolved to a
 * student, that student's lessons are loaded with any existing Attend data merged in, and each row
 * becomes a SignItem inside a SelfSignInManager. One of four mode methods, chosen by
 * swq.StuSignMode, walks those items to decide between signing out, signing in, reporting a
 * conflict or reporting a status, and fills a SignInResult. When swq.AutoPPAttend is on, a
 * ClassType 1 class can also get a lesson created and attended on the spot. Writes run inside a
 * transaction opened by the calling entry method, with one OleDbCommand passed down to helpers
 * that reset its text and parameters before each use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;

using static VELLEREN.swq;
using SignItem = VELLEREN.SignInRows.Item;
using SignItemCollection = VELLEREN.SignInRows.ItemCollection;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// Every member is static; the nested SignInResult and PeriodOfTime types carry results out of
    /// it.
    /// </summary>
    public class SignInClass
    {
        #region Static member

        /// <summary>
        /// Read once when the type is first used; every connection opened here uses it.
        /// </summary>
        static string connectionString = VELLEREN.db.ConnectionString;
        /// <summary>
        /// Set as CommandTimeout on every command that runs inside a transaction here. The reads
        /// without a transaction (GetUnnamedAndAttends by SignInID, TodaySignLog, delSignLog) keep
        /// the provider default.
        /// </summary>
        static int tranTimeOut = VELLEREN.db.TranTimeOut;

        #region GetSignInManager
        /// <summary>
        /// Transactional wrapper around the command-based overload below, for callers that already
        /// know the student ID. The school ID reaches the constraint helper only when positive; the
        /// student ID always does. The transaction is committed even though the overload only
        /// reads. Any failure, including a DateAndTime that DateTime.Parse rejects, rolls back and
        /// rethrows.
        /// </summary>
        public static SelfSignInManager GetSignInManager(int SchoolID, int TeacherID, int ClassType, string DateAndTime, int StudentID)
        {
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    // ExistForeignKey is built on the same command, so anything it runs shares
                    // this transaction; a SchoolID of zero or less leaves its SchoolID untouched.
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    if (SchoolID > 0)
                        ct.SchoolID = SchoolID;
                    ct.StudentID = StudentID;
                    SelfSignInManager ret = GetSignInManager(myCommand, SchoolID, TeacherID, ClassType, DateAndTime, StudentID);
                    myTransaction.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    // Rollback before rethrow, so nothing done on this command survives a failure.
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// Builds the SelfSignInManager for one student at DateAndTime. The rows come from
        /// GetUnnamedAndAttends already filtered, ordered by lesson StartDate and merged with this
        /// student's Attend data, so items are added in start order. DateAndTime must parse with
        /// DateTime.Parse, and it is also passed on as text to the queries.
        /// </summary>
        public static SelfSignInManager GetSignInManager(OleDbCommand Comm, int SchoolID, int TeacherID, int ClassType, string DateAndTime, int StudentID)
        {
            DateTime dt = DateTime.Parse(DateAndTime);
            SelfSignInManager ssim = new SelfSignInManager(dt);
            // SignInID is null, so the student is matched by StudentID alone; SchoolID, TeacherID
            // and ClassType filter only when above their neutral values of 0, 0 and -1.
            DataTable dtLessonTimes = GetUnnamedAndAttends(Comm, null, SchoolID, TeacherID, StudentID, ClassType, DateAndTime);
            DataRow[] drs = dtLessonTimes.Select();
            if (drs.Length > 0)
            {
                for (int i = 0; i < drs.Length; i++)
                {
                    SignItem item = new SignItem();
                    // AttendID, AtStateID, SignOn, SignOut and Attend_StuCourseID are columns
                    // added by GetUnnamedAndAttends. For a lesson with no Attend row they hold 0
                    // or DBNull, so these casts also succeed for unattended lessons.
                    item.AttendID = (int)drs[i]["AttendID"];
                    item.Attend_StuCourseID = (int)drs[i]["Attend_StuCourseID"];
                    item.LessonTimeID = (int)drs[i]["LessonTimeID"];
                    item.ClassID = (int)drs[i]["ClassID"];
                    item.StuCourseID = (int)drs[i]["StuCourseID"];
                    item.StuType = (int)drs[i]["StuType"];
                    item.CourseID = (int)drs[i]["CourseID"];
                    item.StudentID = (int)drs[i]["StudentID"];
                    item.StudentName = (string)drs[i]["StudentName"];
                    item.SchoolID = (int)drs[i]["SchoolID"];
                    item.SchoolName = (string)drs[i]["SchoolName"];
                    item.StuClassID = (int)drs[i]["StuClassID"];
                    // Two lesson counts are kept apart: Lessons is what this one lesson is worth
                    // (the thisLessons alias of LessonTime.Lessons). StuClassLessons,
                    // StuClassRemainder and CourseProgress describe the whole enrolment. Example:
                    // an enrolment with Lessons 20 and CourseProgress 18 has Remainder 2, computed
                    // in SQL.
                    item.Lessons = (decimal)drs[i]["thisLessons"];
                    item.CourseProgress = (decimal)drs[i]["CourseProgress"];
                    item.LessonType = (int)drs[i]["LessonType"];
                    item.StuClassLessons = (decimal)drs[i]["Lessons"];
                    item.StuClassRemainder = (decimal)drs[i]["Remainder"];
                    item.StuClassUnitPrice = (decimal)drs[i]["UnitPrice"];
                    // Attended comes from the merged AtStateID, which is 0 for lessons without an
                    // Attend row; Data.GetBoolean turns it into the flag, with false as its second
                    // argument.
                    item.Attended = Data.GetBoolean(drs[i]["AtStateID"], false);
                    item.StartDate = (DateTime)drs[i]["StartDate"];
                    item.EndDate = (DateTime)drs[i]["EndDate"];
                    // Any ClassType other than 0 marks the item OneVOne.
                    item.OneVOne = (int)drs[i]["ClassType"] == 0 ? false : true;
                    item.CreateType = swq.Tools.GetInt(drs[i]["CreateType"]);
                    // SignOn, SignOut and ExpiryDate stay as raw objects so DBNull survives; the
                    // sign-in methods compare them with DBNull.Value or test them with 'is
                    // DateTime'.
                    item.SignOn = drs[i]["SignOn"];
                    item.SignOut = drs[i]["SignOut"];
                    item.ExpiryDate = drs[i]["ExpiryDate"];
                    item.QType = (int)drs[i]["QType"];
                    // Sign timing comes from the class's SetParameters text, read together with
                    // its ClassType.
                    item.SetSignTime(drs[i]["SetParameters"].ToString(), (int)drs[i]["ClassType"]);
                    ssim.Items.Add(item);
                }
            }
            // dtOneClass is loaded only under swq.AutoPPAttend. Sign1v1 returns early when that
            // flag is off, so it never reads the table when it was not loaded.
            if (swq.AutoPPAttend)
            {
                DataTable dtClass = GetOneClass(Comm, SchoolID, StudentID, DateAndTime);
                ssim.dtOneClass = dtClass;
            }

            return ssim;
        }
        #endregion

        #region InsertSignInTran
        /// <summary>
        /// Shortest overload: no school or teacher filter (both 0) and the current time from
        /// cDateTime.Now as text. In the five-argument call, SignInID comes before ClassType,
        /// unlike this signature.
        /// </summary>
        public static SignInResult InsertSignInTran(int ClassType, string SignInID)
        {
            return InsertSignInTran(0, 0, SignInID, ClassType, cDateTime.Now.ToString());
        }
        /// <summary>
        /// Same as above, but with the school and teacher filters supplied by the caller.
        /// </summary>
        public static SignInResult InsertSignInTran(int SchoolID, int TeacherID, int ClassType, string SignInID)
        {
            return InsertSignInTran(SchoolID, TeacherID, SignInID, ClassType, cDateTime.Now.ToString());
        }
        /// <summary>
        /// Dispatches on swq.StuSignMode: 0 runs SignInA, 1 SignInB, 2 SignInC and 4 SignInE. Any
        /// other mode value skips every branch. It then returns a fresh SignInResult whose Result
        /// is No and StudentID 0, with nothing read or written.
        /// </summary>
        public static SignInResult InsertSignInTran(int SchoolID, int TeacherID, string SignInID, int ClassType, string DateAndTime)
        {
            SignInResult ret = new SignInResult();
            switch (swq.StuSignMode)
            {
                case 0:
                    {
                        ret = SignInA(SchoolID, TeacherID, SignInID, ClassType, DateAndTime);
                    }
                    break;
                case 1:
                    {
                        ret = SignInB(SchoolID, TeacherID, SignInID, ClassType, DateAndTime);
                    }
                    break;
                case 2:
                    {
                        ret = SignInC(SchoolID, TeacherID, SignInID, ClassType, DateAndTime);
                    }
                    break;
                case 4:
                    {
                        ret = SignInE(SchoolID, TeacherID, SignInID, ClassType, DateAndTime);
                    }
                    break;
            }
            return ret;
        }
        #endregion

        #region SignInA
        /// <summary>
        /// Mode 0. Resolves the student and loads the manager, then works in two passes. First, the
        /// items from ssim.End() are checked for a pending sign-out. Only if no sign-out happened
        /// are the items from ssim.Start() checked for a sign-in. All writes share one transaction
        /// committed at the end, so a failure anywhere undoes both attendance and progress changes.
        /// An unknown SignInID gives Result No. A known student with no items keeps the preset
        /// NoLesson unless Sign1v1 changes it.
        /// </summary>
        private static SignInResult SignInA(int SchoolID, int TeacherID, string SignInID, int ClassType, string DateAndTime)
        {
            // DateAndTime is parsed before any connection opens, so an unparseable value throws
            // here without touching the database.
            DateTime dt = DateTime.Parse(DateAndTime);
            SignInResult ret = new SignInResult();

            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    if (SchoolID > 0)
                        ct.SchoolID = SchoolID;

                    // ConvertStudentID accepts either the student's SignInID or the StudentID
                    // written as text. The early return below leaves the try without Commit, and
                    // nothing has been written at that point.
                    int studentId = ConvertStudentID(myCommand, SignInID);
                    if (studentId <= 0)
                    {
                        ret.Result = SignInState.No;
                        ret.StudentID = 0;
                        return ret;
                    }
                    else
                    {
                        // NoLesson is the default answer for a known student. It is replaced only
                        // when the manager has items or when Sign1v1 acts.
                        ret.Result = SignInState.NoLesson;
                        ret.StudentID = studentId;
                    }

                    SelfSignInManager ssim = GetSignInManager(myCommand, SchoolID, TeacherID, ClassType, DateAndTime, studentId);

                    if (ssim.Items.Count > 0)
                    {
                        // Invalid survives only if both passes find nothing to act on, for example
                        // when ssim.End() and ssim.Start() both return empty collections.
                        SignInState state = SignInState.Invalid;
                        //1.处理签退
                        //1.1先找
                        SignItemCollection caCurrent = ssim.End();
                        // Sign-out pass. The first item that has an Attend row but no SignOut gets
                        // SignOut set to DateAndTime, which ends the search as OutOK. Items
                        // already signed out give Repeat and items without an Attend row give
                        // NoOut, and the loop keeps going, so the last such item decides the state
                        // and ret.Item. Example: a signed-out item followed by one with AttendID
                        // 57 and no SignOut ends as OutOK on 57.
                        foreach (SignItem ci in caCurrent)
                        {
                            ret.Item = ci;
                            if (ci.AttendID > 0)
                            {
                                ret.AttendID = ci.AttendID;
                                if (ci.SignOut == DBNull.Value)
                                {
                                    UpdateAttend(myCommand, DateAndTime, ci.AttendID);
                                    state = SignInState.OutOK;
                                    break;
                                }
                                else
                                {
                                    state = SignInState.Repeat;
                                }
                            }
                            else
                            {
                                state = SignInState.NoOut;
                            }
                        }
                        //2.处理签到
                        if (state != SignInState.OutOK)
                        {
                            //2.2现在状态
                            SignItemCollection caCurrentStart = ssim.Start();
                            // Sign-in pass, reached only without a sign-out, so one swipe never
                            // does both. Full items report LessonEnd and already attended items
                            // report SignIned, and the walk continues past them. The first item
                            // that is neither decides the outcome and stops the loop. If every
                            // item is full or attended, the last one visited sets the state.
                            foreach (SignItem ci in caCurrentStart)
                            {
                                if (ci.Full)
                                {
                                    ret.AttendID = ci.AttendID;
                                    ret.Item = ci;
                                    state = SignInState.LessonEnd;
                                }
                                else if (ci.Attended)
                                {
                                    ret.AttendID = ci.AttendID;
                                    ret.Item = ci;
                                    state = SignInState.SignIned;
                                }
                                else
                                {
                                    // CrossItems gives the items of this Start collection that
                                    // clash with ci. A count of 0 or 1 lets the sign-in go ahead.
                                    // A larger count stops with Conflict and hands the clashing
                                    // set back in CrossLD.
                                    SignItemCollection crossItems = caCurrentStart.CrossItems(ci);
                                    if (crossItems.Count <= 1)
                                    {
                                        if (!ci.Attended)
                                        {

                                            // InsertAttend returns the new AttendID, or 0 when the
                                            // payment check fails and nothing was written; that 0
                                            // becomes NoPay below. The row is stored with the
                                            // fixed remark string.
                                            int idCC = InsertAttend(myCommand, ci, DateAndTime, "自助");
                                            if (idCC > 0)
                                            {
                                                ret.AttendID = idCC;
                                                state = SignInState.OK;
                                            }
                                            else
                                            {
                                                ret.AttendID = idCC;
                                                state = SignInState.NoPay;
                                            }
                                            ret.Item = ci;
                                        }
                                    }
                                    else
                                    {
                                        state = SignInState.Conflict;
                                        ret.Cross = true;
                                        ret.Item = ci;
                                        ret.CrossLD = crossItems;
                                    }
                                    break;
                                }
                            }
                        }
                        ret.Result = state;
                    }
                    //Dao 1v1 AutoAttend.
                    if (ClassType == -1 || ClassType == 1)
                    {
                        // Runs even when the manager had no items, so a student with nothing
                        // scheduled can still be given an automatic 1v1 attendance. ClassType -1
                        // (any) and 1 qualify; other class types skip it.
                        Sign1v1(ssim, ret, myCommand, studentId, DateAndTime);
                    }

                    // The commit covers every UpdateAttend and InsertAttend above, plus anything
                    // Sign1v1 wrote on the same command.
                    myTransaction.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    // The failure is logged through swq.Web.SetLog after the rollback and before
                    // it is rethrown.
                    swq.Web.SetLog(e);
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }

        }
        #endregion

        #region SignInB
        /// <summary>
        /// Mode 1. Uses the same two passes as SignInA, with one extra step. When the sign-out pass
        /// meets an ending item that has no Attend row, it stops and records attendance for the
        /// items FoundMiddleItems returns. Only then does it decide whether a sign-in is still
        /// needed. Everything runs in one transaction committed at the end.
        /// </summary>
        private static SignInResult SignInB(int SchoolID, int TeacherID, string SignInID, int ClassType, string DateAndTime)
        {
            DateTime dt = DateTime.Parse(DateAndTime);
            SignInResult ret = new SignInResult();

            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    if (SchoolID > 0)
                        ct.SchoolID = SchoolID;

                    int studentId = ConvertStudentID(myCommand, SignInID);
                    if (studentId <= 0)
                    {
                        ret.Result = SignInState.No;
                        ret.StudentID = 0;
                        return ret;
                    }
                    else
                    {
                        ret.Result = SignInState.NoLesson;
                        ret.StudentID = studentId;
                    }

                    SelfSignInManager ssim = GetSignInManager(myCommand, SchoolID, TeacherID, ClassType, DateAndTime, studentId);

                    if (ssim.Items.Count > 0)
                    {
                        SignInState state = SignInState.Invalid;
                        // Set when an ending item has no Attend row. SignInA reports NoOut in that
                        // case; here it triggers the catch-up step below instead.
                        bool isNoIn = false;
                        //1.处理签退
                        //1.1先找
                        SignItemCollection caCurrent = ssim.End();
                        // Identical to SignInA's sign-out pass, except that the first item without
                        // an Attend row breaks out and sets isNoIn instead of recording NoOut.
                        foreach (SignItem ci in caCurrent)
                        {
                            ret.Item = ci;
                            if (ci.AttendID > 0)
                            {
                                ret.AttendID = ci.AttendID;
                                if (ci.SignOut == DBNull.Value)
                                {
                                    state = SignInState.OutOK;
                                    UpdateAttend(myCommand, DateAndTime, ci.AttendID);
                                    break;
                                }
                                else
                                {
                                    state = SignInState.Repeat;
                                }
                            }
                            else
                            {
                                isNoIn = true;
                                break;
                            }
                        }
                        //1.2多节补课签到退出。
                        if (isNoIn)
                        {
                            // Entered when an ending item has no attend row at all. Every
                            // unattended item between is signed in, and the last one is signed out
                            // on its AttendID when its attend was written.
                            SignItem lastItem = ssim.FoundLastNotOnOutItem();
                            // Items already attended are not inserted again, but they still reach
                            // the sign-out check using the AttendID they were loaded with.
                            SignItemCollection middleItems = ssim.FoundMiddleItems();
                            foreach (SignItem item in middleItems)
                            {
                                if (!item.Attended)
                                {
                                    state = SignInState.OK;
                                    item.AtStateID = 1;
                                    // DateAndTime is passed as null, so the new row's SignOn is
                                    // DBNull, because InsertAttend writes DBNull for an empty or
                                    // null SignOn. AtStateID is forced to 1 on the item first
                                    // because InsertAttend reads it from there.
                                    int idCC = InsertAttend(myCommand, item, null, "自助");
                                    item.AttendID = idCC;
                                    ret.AttendID = idCC;
                                    ret.Item = item;
                                    // A later item in this loop can overwrite NoPay with OK or
                                    // OutOK, so the final state reflects the last item processed.
                                    if (idCC == 0)
                                        state = SignInState.NoPay;
                                }
                                // Example: middle items with LessonTimeIDs 301, 302 and 303, and
                                // lastItem 303. Items 301 and 302 are inserted, and 303 is
                                // inserted and then signed out, leaving OutOK so the sign-in pass
                                // is skipped. If 303's insert returned 0, its sign-out is skipped
                                // and the state stays NoPay.
                                if (lastItem != null)
                                    if (item.LessonTimeID == lastItem.LessonTimeID && item.AttendID > 0)
                                    {
                                        state = SignInState.OutOK;
                                        UpdateAttend(myCommand, DateAndTime, item.AttendID);
                                        ret.Item = item;
                                        ret.AttendID = item.AttendID;
                                    }
                            }
                        }
                        //2.处理签到
                        if (state != SignInState.OutOK)
                        {
                            // Sign-in pass, unchanged from SignInA. It also runs after the
                            // catch-up step whenever that step ended in anything but OutOK.
                            SignItemCollection caCurrentStart = ssim.Start();
                            foreach (SignItem ci in caCurrentStart)
                            {
                                if (ci.Full)
                                {
                                    ret.AttendID = ci.AttendID;
                                    ret.Item = ci;
                                    state = SignInState.LessonEnd;
                                }
                                else if (ci.Attended)
                                {
                                    ret.AttendID = ci.AttendID;
                                    ret.Item = ci;
                                    state = SignInState.SignIned;
                                }
                                else
                                {
                                    SignItemCollection crossItems = caCurrentStart.CrossItems(ci);
                                    if (crossItems.Count <= 1)
                                    {
                                        if (!ci.Attended)
                                        {

                                            int idCC = InsertAttend(myCommand, ci, DateAndTime, "自助");
                                            if (idCC > 0)
                                            {
                                                ret.AttendID = idCC;
                                                state = SignInState.OK;
                                            }
                                            else
                                            {
                                                ret.AttendID = idCC;
                                                state = SignInState.NoPay;
                                            }
                                            ret.Item = ci;
                                        }
                                    }
                                    else
                                    {
                                        state = SignInState.Conflict;
                                        ret.Cross = true;
                                        ret.Item = ci;
                                        ret.CrossLD = crossItems;
                                    }
                                    break;
                                }
                            }
                        }

                        ret.Result = state;
                    }
                    //Dao 1v1 AutoAttend.
                    if (ClassType == -1 || ClassType == 1)
                    {
                        // Same 1v1 fallback as in SignInA, on the same transaction.
                        Sign1v1(ssim, ret, myCommand, studentId, DateAndTime);
                    }

                    myTransaction.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    swq.Web.SetLog(e);
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }

        }
        #endregion

        #region SignInC
        /// <summary>
        /// Mode 2. Works on a single collection, ssim.Current(), and decides each item with a
        /// five-minute window around SignOn rather than separate start and end passes. An attended
        /// item whose sign-on is more than five minutes old is signed out, and one signed on within
        /// the last five minutes reports SignIned. An unattended item is signed into if it is not
        /// full, has no clash and has not yet ended.
        /// </summary>
        private static SignInResult SignInC(int SchoolID,int TeacherID, string SignInID, int ClassType, string DateAndTime)
        {
            DateTime dt = DateTime.Parse(DateAndTime);
            SignInResult ret = new SignInResult();

            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {

                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    if (SchoolID > 0)
                        ct.SchoolID = SchoolID;
                    int studentId = ConvertStudentID(myCommand, SignInID);
                    if (studentId <= 0)
                    {
                        ret.Result = SignInState.No;
                        ret.StudentID = 0;
                        return ret;
                    }
                    else
                    {
                        ret.Result = SignInState.NoLesson;
                        ret.StudentID = studentId;
                    }
                    SelfSignInManager ssim = GetSignInManager(myCommand, SchoolID, TeacherID, ClassType, DateAndTime, studentId);

                    if (ssim.Items.Count > 0)
                    {
                        SignInState state = SignInState.Invalid;

                        SignItemCollection caCurrent = ssim.Current();
                        foreach (SignItem ci in caCurrent)
                        {
                            if (ci.Attended)
                            {
                                ret.AttendID = ci.AttendID;
                                ret.Item = ci;
                                DateTime SignOn = ci.StartDate;
                                if (ci.SignOn is DateTime)
                                {
                                    SignOn = (DateTime)ci.SignOn;
                                }
                                // Five-minute rule. Example with DateAndTime 10:00: a SignOn of
                                // 09:50 is before 09:55, so this swipe signs out. A SignOn of
                                // 09:57 is not, so the item reports SignIned and the loop moves
                                // on. Without a recorded SignOn, the lesson's StartDate is used.
                                if (SignOn < DateTime.Parse(DateAndTime).AddMinutes(-5))
                                {
                                    // An earlier SignOut older than five minutes is overwritten
                                    // with the new time (OutOK). One within the last five minutes
                                    // counts as Repeat, and the next item is tried. An item with
                                    // no SignOut falls through to the sign-out just below.
                                    if (ci.SignOut is DateTime)
                                    {
                                        if ((DateTime)ci.SignOut < DateTime.Parse(DateAndTime).AddMinutes(-5))
                                        {
                                            UpdateAttend(myCommand, DateAndTime, ci.AttendID);
                                            state = SignInState.OutOK;
                                            break;
                                        }
                                        else
                                        {
                                            state = SignInState.Repeat;
                                            continue;
                                        }
                                    }
                                    UpdateAttend(myCommand, DateAndTime, ci.AttendID);
                                    state = SignInState.OutOK;
                                    break;
                                }
                                else
                                {
                                    state = SignInState.SignIned;
                                }
                            }
                            else
                            {
                                // An unattended item that is not full goes through the clash check
                                // and the end-time check below. A full one goes to the else branch
                                // and reports LessonEnd.
                                if (!ci.Full)
                                {
                                    SignItemCollection caItems = caCurrent.CrossItems(ci);
                                    if (caItems.Count <= 1)
                                    {
                                        // Lessons whose EndDate is not after now are skipped with
                                        // continue, so a missed lesson earlier in the collection
                                        // does not block a later one. Example: at 10:00, an item
                                        // ending 09:30 is passed over and an item ending 11:00 is
                                        // signed into.
                                        if (ci.EndDate > dt)
                                        {
                                            if (!ci.Attended)
                                            {
                                                int idCC = InsertAttend(myCommand, ci, DateAndTime, "自助");
                                                if (idCC > 0)
                                                {
                                                    ret.AttendID = idCC;
                                                    state = SignInState.OK;
                                                }
                                                else
                                                {
                                                    ret.AttendID = idCC;
                                                    state = SignInState.NoPay;
                                                }
                                                ret.Item = ci;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        state = SignInState.Conflict;
                                        ret.Cross = true;
                                        ret.Item = ci;
                                        ret.CrossLD = caItems;
                                    }
                                    // Reached after an insert or a Conflict, and either one ends
                                    // the walk.
                                    break;
                                }
                                else
                                {
                                    if (ci.Full)
                                    {
                                        ret.AttendID = ci.AttendID;
                                        ret.Item = ci;
                                        state = SignInState.LessonEnd;
                                    }
                                    else if (ci.Attended)
                                    {
                                        ret.AttendID = ci.AttendID;
                                        ret.Item = ci;
                                        state = SignInState.SignIned;
                                    }
                                }
                            }
                        }
                        ret.Result = state;
                    }

                    //Dao 1v1 AutoAttend.
                    if (ClassType == -1 || ClassType == 1)
                    {
                        Sign1v1(ssim, ret, myCommand, studentId, DateAndTime);
                    }

                    myTransaction.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    swq.Web.SetLog(e);
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
        }
        #endregion

        #region SignInE
        /// <summary>
        /// Mode 4. Works by part of the day rather than by lesson: every unattended item in the
        /// current morning, afternoon or evening window is signed into in one go. A swipe counts as
        /// a sign-out only when nothing was inserted. Even then it applies only to the last
        /// attended item in the window, once five minutes have passed since its SignOn. Unlike the
        /// other modes it never calls Sign1v1, and it returns after the using block rather than
        /// inside it.
        /// </summary>
        private static SignInResult SignInE(int SchoolID, int TeacherID, string SignInID, int ClassType, string DateAndTime)
        {
            DateTime dt = DateTime.Parse(DateAndTime);
            SignInResult ret = new SignInResult();

            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;

                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    if (SchoolID > 0)
                        ct.SchoolID = SchoolID;

                    int studentId = ConvertStudentID(myCommand, SignInID);
                    if (studentId <= 0)
                    {
                        ret.Result = SignInState.No;
                        ret.StudentID = 0;
                        return ret;
                    }
                    else
                    {
                        ret.Result = SignInState.NoLesson;
                        ret.StudentID = studentId;
                    }

                    SelfSignInManager ssim = GetSignInManager(myCommand, SchoolID, TeacherID, ClassType, DateAndTime, studentId);
                    if (ssim.Items.Count > 0)
                    {
                        SignItem OutItem = null;
                        // GetCPTime picks the window that contains DateAndTime, and
                        // ssim.PeriodOfTime supplies the items it selects for that window.
                        PeriodOfTime cpTime = GetCPTime(DateAndTime);
                        SignItemCollection nowItems = ssim.PeriodOfTime(cpTime.StartDate, cpTime.EndDate);
                        foreach (SignItem item in nowItems)
                        {
                            // Each insert carries DateAndTime as SignOn. Attended is set on the
                            // in-memory item whatever InsertAttend returned, so an unpaid item
                            // (AttendID 0) also counts as handled for the rest of this call.
                            if (!item.Attended)
                            {
                                int idCC = InsertAttend(myCommand, item, DateAndTime, "自助");
                                item.AttendID = idCC;
                                item.Attended = true;
                                if (idCC > 0)
                                {
                                    ret.AttendID = idCC;
                                    ret.Result = SignInState.OK;
                                }
                                else
                                {
                                    ret.AttendID = idCC;
                                    ret.Result = SignInState.NoPay;
                                }
                                ret.Item = item;
                                // Keeps the first inserted item. The per-item results written
                                // above are overwritten from it just below.
                                if (OutItem == null)
                                    OutItem = item;
                            }
                        }

                        // When anything was inserted, the reply describes the earliest inserted
                        // item, since nowItems keeps start order; AttendID 0 there means it was
                        // unpaid and nothing was written.
                        if (OutItem != null)
                        {
                            ret.AttendID = OutItem.AttendID;
                            ret.Item = OutItem;
                            ret.Result = OutItem.AttendID > 0 ? SignInState.OK : SignInState.NoPay;
                        }
                        else
                        {
                            // No inserts happened, so every item in the window was already
                            // attended or none fell in it. The last attended item is the candidate
                            // for sign-out.
                            SignItemCollection sic = nowItems.GetAttended();
                            if (sic.Count > 0)
                            {
                                SignItem AttItem = sic[sic.Count - 1];
                                // A sign-out needs all three: now is after the lesson start, a
                                // SignOn is recorded, and now is more than five minutes past it.
                                // Example: SignOn 14:02 with a swipe at 14:05 fails the third test
                                // and falls to the status report below. At 14:10 it signs out, or
                                // reports Repeat if SignOut is already set.
                                if (dt > AttItem.StartDate && AttItem.SignOn != DBNull.Value && dt > ((DateTime)AttItem.SignOn).AddMinutes(5))
                                {
                                    if (AttItem.SignOut == DBNull.Value)
                                    {
                                        UpdateAttend(myCommand, DateAndTime, AttItem.AttendID);
                                        ret.AttendID = AttItem.AttendID;
                                        ret.Item = AttItem;
                                        ret.Result = SignInState.OutOK;
                                    }
                                    else
                                    {
                                        ret.AttendID = AttItem.AttendID;
                                        ret.Item = AttItem;
                                        ret.Result = SignInState.Repeat;
                                    }
                                }
                                else
                                {
                                    // Status report from the last item in the window. The Attended
                                    // test runs second, so for an item that is both full and
                                    // attended the result is SignIned. An item that is neither
                                    // keeps the preset NoLesson.
                                    SignItem lastItem = nowItems.GetLastItem();
                                    if (lastItem != null)
                                    {
                                        if (lastItem.Full)
                                        {
                                            ret.AttendID = lastItem.AttendID;
                                            ret.Item = lastItem;
                                            ret.Result = SignInState.LessonEnd;
                                        }
                                        if (lastItem.Attended)
                                        {
                                            ret.AttendID = lastItem.AttendID;
                                            ret.Item = lastItem;
                                            ret.Result = SignInState.SignIned;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Nothing attended in the window either, so only the last item's
                                // full or attended state can change the preset NoLesson; an empty
                                // window keeps it.
                                SignItem lastItem = nowItems.GetLastItem();
                                if (lastItem != null)
                                {
                                    if (lastItem.Full)
                                    {
                                        ret.AttendID = lastItem.AttendID;
                                        ret.Item = lastItem;
                                        ret.Result = SignInState.LessonEnd;
                                    }
                                    if (lastItem.Attended)
                                    {
                                        ret.AttendID = lastItem.AttendID;
                                        ret.Item = lastItem;
                                        ret.Result = SignInState.SignIned;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No items at all for this student: NoLesson, with StudentID already
                        // filled in.
                        ret.Result = SignInState.NoLesson;
                    }

                    myTransaction.Commit();
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    swq.Web.SetLog(e);
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
            return ret;

        }
        #endregion

        #endregion

        #region Get Itmes
        /// <summary>
        /// Reads a student's lessons and attendance by sign-in ID, without a transaction or the
        /// constraint helper. An unknown ID gives a DataSet holding one empty table, so callers can
        /// always read Tables[0]. Otherwise it returns the DataSet GetUnnamedAndAttends filled: tb1
        /// with the merged attendance columns, plus tb2 whenever any lessons were found.
        /// </summary>
        public static DataSet GetUnnamedAndAttends(string SignInID,int ClassType, string  DateAndTime)
        {
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                try
                {
                    int studentId = ConvertStudentID(myCommand, SignInID);
                    DataTable dt;
                    if (studentId <= 0)
                    {
                        DataSet dst = new DataSet();
                        dst.Tables.Add(new DataTable());
                        return dst;
                    }

                    // Passes an empty SignInID and zero school and teacher, so only StudentID,
                    // ClassType and the date conditions filter.
                    dt = GetUnnamedAndAttends(myCommand, "", 0, 0, studentId, ClassType, DateAndTime);

                    return dt.DataSet;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Core lesson query. Builds an optional WHERE clause over the derived table mtb and runs
        /// it into tb1. It then runs a second query for this student's Attend rows on those lessons
        /// into tb2 and merges the Attend columns onto each tb1 row. The command's earlier
        /// parameters are cleared first. Each condition appends its text through Data.And and adds
        /// its own parameter.
        /// </summary>
        private static DataTable GetUnnamedAndAttends(OleDbCommand Comm, string SignInID, int SchoolID, int TeacherID, int StudentID, int ClassType, string DateAndTime)
        {
            Comm.Parameters.Clear();
            string Att = null;
            if (!string.IsNullOrEmpty(SignInID))
            {
                Att += Data.And(Att) + "StudentID in (Select StudentID From Student where SignInID = @SignInID)";
                Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
            }
            if (TeacherID > 0)
            {
                Att += Data.And(Att) + "(TeacherID = @TeacherID or AssistantID = @TeacherID)";
                Comm.Parameters.Add("@TeacherID", OleDbType.Integer).Value = TeacherID;
            }
            if (SchoolID > 0)
            {
                Att += Data.And(Att) + "SchoolID = @SchoolID";
                Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
            }
            if (StudentID > 0)
            {
                Att += Data.And(Att) + "StudentID = @StudentID";
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            }
            // ClassType -1 means any class type; 0 and above filter on that exact value.
            if (ClassType > -1)
            {
                Att += Data.And(Att) + "ClassType = @ClassType";
                Comm.Parameters.Add("@ClassType", OleDbType.Integer).Value = ClassType;
            }
            // A date turns on two filters together. One is the StartDate comparison built by
            // Data.CompareDateValue. The other requires an enrolment that still has lessons
            // (Lessons above 0, CourseProgress not past Lessons) with QType 1. Without a date,
            // neither applies.
            if (!string.IsNullOrEmpty(DateAndTime))
            {
                Att += Data.And(Att) + Data.CompareDateValue("StartDate", "@DateAndTime");
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Att += Data.And(Att) + "(CourseProgress <= Lessons and Lessons > 0 and QType = 1)";
            }

            // The inner select joins each lesson with its classroom, its class and every enrolment
            // in that class. It keeps only enrolments in state 1 or 2 that began before the lesson
            // starts, and computes Remainder. Filtering happens on the outer select, so the
            // conditions above need no table prefixes.
            string Sql = "Select * from\r\n";
            Sql += @"                        (Select 
                        StuClass.StuClassID,
                        StuClass.ScStateID,
                        StuClass.CourseProgress,
                        StuClass.Lessons,
                        StuClass.ClassID,
                        StuClass.ClassName,
                        StuClass.StudentID,
                        StuClass.StudentName,
                        StuClass.SchoolID,
                        StuClass.SchoolName,
                        StuClass.DateAndTime,
                        StuClass.ExpiryDate,
                        StuClass.QType,
                        StuClass.StuType,
                        StuClass.StuCourseID,
                        StuClass.LessonClip,
                        StuClass.UnitPrice,
                        (StuClass.Lessons-StuClass.CourseProgress) as Remainder,
                        LessonTime.LessonTimeID,
                        LessonTime.LeStateID,
                        LessonTime.Subject,
                        LessonTime.StartDate,
                        LessonTime.EndDate,
                        LessonTime.LessonType,
                        LessonTime.ClassroomID,
                        LessonTime.Lessons as thisLessons,
                        LessonTime.TeacherID,
                        LessonTime.AssistantID,
                        LessonTime.AssistantName,
                        LessonTime.CreateType,
                        LessonTime.TeacherName,
                        Classroom.ClassroomName,
                        Class.ClassType,
                        Class.SetParameters,
                        Class.CourseID
                        from LessonTime,StuClass,Classroom,Class
                        where 
                        LessonTime.ClassroomID = Classroom.ClassroomID
                        and LessonTime.ClassID = StuClass.ClassID
                        and LessonTime.ClassID = Class.ClassID
                        and StuClass.ScStateID in (1,2)
                        and StuClass.DateAndTime < LessonTime.StartDate) as mtb ";
            // Ordering by StartDate is what gives the SelfSignInManager its items in start order.
            Sql += (string.IsNullOrEmpty(Att) ? "" : " where " + Att) + " order by StartDate asc";

            Comm.CommandText = Sql;
            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
            myAdapter.SelectCommand = Comm;
            DataSet Ds = new DataSet();

            myAdapter.Fill(Ds, "tb1");
            // Distinct LessonTimeIDs from tb1 feed the IN list of the second query through si.Ids;
            // a lesson shared by several enrolment rows appears once.
            StringID si = new StringID();
            DataTable dt = Ds.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                int k = (int)dr["LessonTimeID"];
                if (!si.Items.Contains(k)) si.Items.Add(k);
            }
            // With no lessons found, the second query is skipped, Ds keeps one table and dt2 stays
            // null.
            if (si.Items.Count > 0)
            {
                // Attend rows are tied to lessons by LessonTimeID and to this student through
                // StuClass; StudentID is written into the SQL text rather than bound as a
                // parameter.
                Sql = @"Select 
                        StuClass.StuClassID,
                        LessonTime.LessonTimeID,
                        Attend.Lessons as CurrentLessons,
                        Attend.Price,
                        Attend.AttendID,
                        Attend.AtStateID,
                        Attend.MakeUp,
                        Attend.SignOn,
                        Attend.SignOut,
                        Attend.Remark,
                        Attend.StuCourseID

                        from LessonTime,Attend,StuClass
                        where 
                        LessonTime.LessonTimeID = Attend.LessonTimeID
                        and LessonTime.ClassID = StuClass.ClassID 
                        and Attend.StuClassID = StuClass.StuClassID 
                        and LessonTime.LessonTimeID in (" + si.Ids + ") and StuClass.StudentID = " + StudentID;
                Comm.CommandText = Sql;
                myAdapter = new OleDbDataAdapter();
                myAdapter.SelectCommand = Comm;
                myAdapter.Fill(Ds, "tb2");
            }

            DataTable dt2 = null;
            if (Ds.Tables.Count == 2)
                dt2 = Ds.Tables[1];

            // Nine Attend columns are added to tb1 so each lesson row carries its attendance. They
            // are filled only when dt2 exists, which is whenever tb1 has rows.
            dt.Columns.Add("CurrentLessons", typeof(decimal));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("AttendID", typeof(int));
            dt.Columns.Add("AtStateID", typeof(int));
            dt.Columns.Add("MakeUp", typeof(int));
            dt.Columns.Add("SignOn", typeof(DateTime));
            dt.Columns.Add("SignOut", typeof(DateTime));
            dt.Columns.Add("Remark", typeof(string));
            dt.Columns.Add("Attend_StuCourseID", typeof(int));
            foreach (DataRow dr in dt.Rows)
            {
                int LessonTimeID = (int)dr["LessonTimeID"];
                int StuClassID = (int)dr["StuClassID"];
                if (dt2 != null)
                {
                    // Matching uses both keys because one lesson can appear once per enrolment,
                    // and only the first matching Attend row is copied. Example: lesson 301 with
                    // StuClassID 12 and Attend row 880 gets AttendID 880 and its SignOn and
                    // SignOut. Lesson 302 with no row gets AttendID 0, AtStateID 0 and DBNull
                    // times.
                    string filter = String.Format("LessonTimeID = {0} and StuClassID = {1}", LessonTimeID, StuClassID);
                    DataRow[] drs = dt2.Select(filter);
                    if (drs.Length > 0)
                    {
                        dr["CurrentLessons"] = drs[0]["CurrentLessons"];
                        dr["Price"] = drs[0]["Price"];
                        dr["AttendID"] = drs[0]["AttendID"];
                        dr["AtStateID"] = drs[0]["AtStateID"];
                        dr["MakeUp"] = drs[0]["MakeUp"];
                        dr["SignOn"] = drs[0]["SignOn"];
                        dr["SignOut"] = drs[0]["SignOut"];
                        dr["Remark"] = drs[0]["Remark"];
                        dr["Attend_StuCourseID"] = drs[0]["StuCourseID"];
                    }
                    else
                    {
                        dr["CurrentLessons"] = decimal.Zero;
                        dr["Price"] = decimal.Zero;
                        dr["AttendID"] = 0;
                        dr["AtStateID"] = 0;
                        dr["MakeUp"] = 0;
                        dr["SignOn"] = System.DBNull.Value;
                        dr["SignOut"] = System.DBNull.Value;
                        dr["Remark"] = "";
                        dr["Attend_StuCourseID"] = 0;
                    }
                }
            }
            return dt;

        }
        #endregion

        #region InsertAttend
        /// <summary>
        /// Inserts one attendance in its own transaction, after checking that no Attend row exists
        /// yet for the item's StuClassID and LessonTimeID. A duplicate goes to ErrorManger.Throw,
        /// and any exception rolls back and rethrows. Returns the new AttendID, or 0 when the
        /// payment check inside InsertAttend fails.
        /// </summary>
        public static int InsertAttendTran(SignItem item, string DateAndTime)
        {
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;

                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    ct.StuClassID = item.StuClassID;
                    ct.LessonTimeID = item.LessonTimeID;
                    ct.ClassID = item.ClassID;

                    myCommand.Parameters.Clear();
                    myCommand.Parameters.Add("@StuClassID", OleDbType.Integer).Value = item.StuClassID;
                    myCommand.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = item.LessonTimeID;

                    // Duplicate guard: at most one Attend row per enrolment and lesson through
                    // this path.
                    int count = pi.db.getInt(myCommand, "Select Count(*) from Attend where StuClassID=@StuClassID and LessonTimeID=@LessonTimeID");
                    if (count > 0)
                    {
                        ErrorManger.Throw("考勤信息已存在。");
                    }

                    int ret = InsertAttend(myCommand, item, DateAndTime, "自助");
                    myTransaction.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }

            }
        }

        /// <summary>
        /// Writes one attendance and all of its bookkeeping on the caller's command and
        /// transaction. The lesson is re-read from LessonTime, so ClassID, type, start, lesson
        /// count and state come from the database rather than the item.
        /// StuCourseManager.AttendLessonInfo decides payment. Unpaid returns 0 with nothing written
        /// here. Paid inserts the row, advances enrolment and lesson progress, and recounts
        /// consumed lessons on the courses involved, then returns the new AttendID.
        /// </summary>
        internal static int InsertAttend(OleDbCommand Comm, SignItem item, string DateAndTime, string Remark)
        {
            int MakeUp = 0;
            //如果是随机补课的、回放课。
            if (item.StuType == 2 || item.LessonType == 0)
            {
                MakeUp = 1;
            }

            // getValues receives true and the LessonTimeID parameter; the five values are read by
            // position, in select-list order.
            List<object> lesson = pi.db.getValues(Comm, "Select ClassID,LessonType,StartDate,Lessons,LeStateID from LessonTime where LessonTimeID = @LessonTimeID", true, pi.db.Param("@LessonTimeID", OleDbType.Integer, item.LessonTimeID));

            int ClassID = (int)lesson[0];
            int LessonType = (int)lesson[1];
            string StartDate = lesson[2].ToString();
            decimal Lessons = (decimal)lesson[3];
            int LeStateID = (int)lesson[4];


            int AttendID = 0;

            // Asked for item.Lessons with the item's StuClassID and AtStateID. The answer carries
            // UnitPrice, PaymentID and the StuCourseID actually charged, which can differ from
            // item.StuCourseID.
            StuCourseManager.AttendLessonAndPay x = StuCourseManager.AttendLessonInfo(Comm, item.StuClassID, item.AtStateID, item.Lessons, 1, "");

            if (x.Payed)
            {
                // 刷卡的时间记为签到时间（方式 B 连带签到的课传 null，不记）
                AttendID = InsertAttend(Comm, item.LessonTimeID, item.StuClassID, item.AtStateID, item.Lessons, x.UnitPrice, x.PaymentID, x.StuCourseID, MakeUp, DateAndTime, Remark);
                ProgressManager.StuClass_Add_Progress(Comm, item.StuClassID, item.AtStateID, item.LessonType, item.Lessons);
                ProgressManager.StuClass_Add_MakeUpProgress(Comm, item.StuClassID, item.AtStateID, MakeUp, item.Lessons);
                ProgressManager.Recount_LastAttendDate(Comm, item.StuClassID, DateTime.Parse(StartDate));
                ProgressManager.LessonTime_Add_Progress(Comm, item.LessonTimeID, item.AtStateID, 1);
                ProgressManager.LessonTime_Add_MakeUpProgress(Comm, item.LessonTimeID, item.MakeUp);
                // LeStateID is the value read before this attendance was written. The lesson state
                // recount and the class course progress (for LessonType 1, by the lesson's
                // Lessons) run only when it was 0 at that read.
                if (LeStateID == 0)
                {
                    ProgressManager.Recount_LessonTimeLeStateID(Comm, item.LessonTimeID);
                    if (LessonType == 1)
                    {
                        ProgressManager.Class_Add_CourseProgress(Comm, Lessons, ClassID);
                    }
                }
                // Card case: a StuCourseID with no PaymentID. Consumed lessons are recounted on
                // the item's course, and also on the charged course when that differs. Example:
                // item course 5 charged as 5 recounts 5 once; charged as 9, it recounts 5 and 9.
                if (x.StuCourseID > 0 && x.PaymentID == 0)
                {//卡。
                    if (x.StuCourseID == item.StuCourseID)
                    {
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, item.StuCourseID);
                    }
                    else
                    {
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, item.StuCourseID);
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, x.StuCourseID);
                    }
                }
            }
            else
            {
                return 0;
            }
            return AttendID;
        }

        /// <summary>
        /// Inserts the Attend row and returns its identity. Price is stored as UnitPrice times
        /// Lessons, so 80 per lesson for 1.5 lessons gives 120. A null or empty SignOn is stored as
        /// DBNull, and any other value is passed as text for the provider to convert. Parameters
        /// are added in the same order as the placeholders in the VALUES list.
        /// </summary>
        public static int InsertAttend(OleDbCommand Comm, int LessonTimeID, int StuClassID, int AtStateID, decimal Lessons, decimal UnitPrice, int PaymentID, int StuCourseID, int MakeUp, string SignOn, string Remark)
        {
            Comm.CommandText = "Insert into Attend(LessonTimeID,StuClassID,AtStateID,Lessons,Price,PaymentID,StuCourseID,MakeUp,SignOn,Remark)"
                             + "values(@LessonTimeID,@StuClassID,@AtStateID,@Lessons,@Price,@PaymentID,@StuCourseID,@MakeUp,@SignOn,@Remark)";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@Price", OleDbType.Currency).Value = UnitPrice * Lessons;
            Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
            Comm.Parameters.Add("@SignOn", OleDbType.DBTimeStamp).Value = string.IsNullOrEmpty(SignOn) ? DBNull.Value : (object)SignOn;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.ExecuteNonQuery();
            // The new AttendID is the identity generated by the insert, read on the same
            // transaction right after it. A null scalar falls back to 0 through Data.GetInt32.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            return Data.GetInt32(Comm.ExecuteScalar(), 0);
        }

        /// <summary>
        /// Signs a student into one given lesson. The lookup and the insert run in two separate
        /// transactions: GetUnnamedAndAttends, then InsertAttendTran. Only the first row found is
        /// used. It returns 0 when no row is found, when the lesson is already attended, or when
        /// payment fails.
        /// </summary>
        public static int InsertCrossLDAttend(int StudentID, int LessonTimeID, string dateAndTime)
        {
            // A null or empty dateAndTime means now from cDateTime.
            DateTime dt = (string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime));
            int AttendID = 0;
            SignItem item = null;
            DataSet dsResult = GetUnnamedAndAttends(StudentID, LessonTimeID.ToString());
            DataTable tb = dsResult.Tables[0];
            if (tb != null && tb.Rows.Count > 0)
            {
                DataRow dr = tb.Rows[0];
                SelfSignInManager ssim = new SelfSignInManager(dt);
                item = new SignItem();
                // This lookup leaves unmatched Attend columns as DBNull rather than 0, so AttendID
                // and Attended are derived from DBNull checks here.
                item.AttendID = Convert.IsDBNull(dr["AttendID"]) ? 0 : (int)dr["AttendID"];
                item.LessonTimeID = (int)dr["LessonTimeID"];
                item.ClassID = (int)dr["ClassID"];
                item.StuClassID = (int)dr["StuClassID"];
                item.CourseProgress = (decimal)dr["CourseProgress"];
                item.StuClassLessons = (decimal)dr["Lessons"];
                item.Attended = dr["AtStateID"] == System.DBNull.Value ? false : true;
                item.Lessons = (decimal)dr["thisLessons"];
                item.LessonType = (int)dr["LessonType"];
                item.StartDate = (DateTime)dr["StartDate"];
                item.EndDate = (DateTime)dr["EndDate"];
                item.OneVOne = (int)dr["ClassType"] == 0 ? false : true;
                item.CreateType = (int)dr["CreateType"];
                item.SignOn = dr["SignOn"];
                item.SignOut = dr["SignOut"];
                item.ExpiryDate = dr["ExpiryDate"];
                item.QType = (int)dr["QType"];
                item.StuType = (int)dr["StuType"];
                item.SetSignTime(dr["SetParameters"].ToString(), (int)dr["ClassType"]);
                ssim.Items.Add(item);
            }
            if (item != null && !item.Attended)
            {
                // The time is passed on as text via dt.ToString() and becomes the new row's
                // SignOn.
                AttendID = InsertAttendTran(item, dt.ToString());
            }
            return AttendID;
        }

        #endregion

        #region Video login3311
        /// <summary>
        /// Looks up a student's rows for an explicit list of lesson IDs inside a transaction.
        /// Returns null, without opening a connection, when swq.Tools.StrIntArray rejects
        /// LessonTimeID. Each parsed lesson ID is assigned to the constraint helper in turn,
        /// together with the student ID, before the query runs.
        /// </summary>
        public static DataSet GetUnnamedAndAttends(int StudentID, string LessonTimeID)
        {
            if (!swq.Tools.StrIntArray(LessonTimeID))
            {
                return null;
            }
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    ConstraintManager.ExistForeignKey ct = new ConstraintManager.ExistForeignKey(myCommand);
                    ct.StudentID = StudentID;
                    StringID si = new StringID(LessonTimeID);
                    foreach (int lid in si.Items)
                    {
                        ct.LessonTimeID = lid;
                    }

                    // Read-only, but still committed so the helper's work and the query share one
                    // transaction outcome.
                    DataTable dt = GetUnnamedAndAttends(myCommand, StudentID, LessonTimeID);
                    myTransaction.Commit();
                    return dt.DataSet;
                }
                catch (Exception e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Variant of the lesson query for explicit lesson IDs. Compared with the other overload,
        /// it has no enrolment state, progress, QType or date filter, selects fewer columns and
        /// merges only six Attend columns. Lessons without an Attend row keep DBNull in those
        /// columns instead of zeros.
        /// </summary>
        private static DataTable GetUnnamedAndAttends(OleDbCommand Comm, int StudentID, string LessonTimeID)
        {
            Comm.Parameters.Clear();
            string Att = null;
            if (StudentID > 0)
            {
                Att += Data.And(Att) + "StudentID = @StudentID";
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            }

            if (!string.IsNullOrEmpty(LessonTimeID))
            {
                if (swq.Tools.StrIntArray(LessonTimeID))
                {
                    // The ID list goes into the SQL text as given, and only when StrIntArray
                    // accepts it; otherwise no lesson filter is added.
                    Att += Data.And(Att) + "LessonTimeID in(" + LessonTimeID + ")";
                }
            }

            string Query = "Select * from\r\n";
            Query += @"                        (Select 
                        StuClass.StuClassID,
                        StuClass.ScStateID,
                        StuClass.CourseProgress,
                        StuClass.Lessons,
                        StuClass.ClassID,
                        StuClass.ClassName,
                        StuClass.StudentID,
                        StuClass.StudentName,
                        StuClass.SchoolID,
                        StuClass.DateAndTime,
                        StuClass.ExpiryDate,
                        StuClass.QType,
                        StuClass.StuType,
                        LessonTime.LessonTimeID,
                        LessonTime.LeStateID,
                        LessonTime.Subject,
                        LessonTime.StartDate,
                        LessonTime.EndDate,
                        LessonTime.LessonType,
                        LessonTime.ClassroomID,
                        LessonTime.Lessons as thisLessons,
                        LessonTime.TeacherID,
                        LessonTime.Remark as LessonRemark,
                        LessonTime.CreateType,
                        LessonTime.TeacherName,
                        Classroom.ClassroomName,
                        Class.ClassType,
                        Class.SetParameters

                        from LessonTime,StuClass,Classroom,Class
                        where 
                        LessonTime.ClassroomID = Classroom.ClassroomID
                        and LessonTime.ClassID = StuClass.ClassID
                        and LessonTime.ClassID = Class.ClassID
                        and StuClass.DateAndTime < LessonTime.StartDate) as mtb ";
            Query += (string.IsNullOrEmpty(Att) ? "" : " where " + Att) + " order by StartDate asc";

            Comm.CommandText = Query;
            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
            myAdapter.SelectCommand = Comm;
            DataSet Ds = new DataSet();

            myAdapter.Fill(Ds, "tb1");
            StringID si = new StringID();
            DataTable dt = Ds.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                int k = (int)dr["LessonTimeID"];
                if (!si.Items.Contains(k)) si.Items.Add(k);
            }
            if (si.Items.Count > 0)
            {
                Query = @"Select 
                        StuClass.StuClassID,
                        LessonTime.LessonTimeID,
                        Attend.Lessons as CurrentLessons,
                        Attend.AttendID,
                        Attend.AtStateID,
                        Attend.SignOn,
                        Attend.SignOut,
                        Attend.Remark

                        from LessonTime,Attend,StuClass
                        where 
                        LessonTime.LessonTimeID = Attend.LessonTimeID
                        and LessonTime.ClassID = StuClass.ClassID 
                        and Attend.StuClassID = StuClass.StuClassID 
                        and LessonTime.LessonTimeID in (" + si.Ids + ") and StuClass.StudentID = " + StudentID;
            }

            Comm.CommandText = Query;
            myAdapter = new OleDbDataAdapter();
            myAdapter.SelectCommand = Comm;
            myAdapter.Fill(Ds, "tb2");

            DataTable dt2 = null;
            if (Ds.Tables.Count == 2)
                dt2 = Ds.Tables[1];

            dt.Columns.Add("CurrentLessons", typeof(decimal));
            dt.Columns.Add("AttendID", typeof(int));
            dt.Columns.Add("AtStateID", typeof(int));
            dt.Columns.Add("SignOn", typeof(DateTime));
            dt.Columns.Add("SignOut", typeof(DateTime));
            dt.Columns.Add("Remark", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                int LtID = (int)dr["LessonTimeID"];
                int StuClassID = (int)dr["StuClassID"];
                if (dt2 != null)
                {
                    DataRow[] drs = dt2.Select(String.Format("LessonTimeID = {0} and StuClassID = {1}", LtID, StuClassID));
                    if (drs.Length > 0)
                    {
                        dr["CurrentLessons"] = drs[0]["CurrentLessons"];
                        dr["AttendID"] = drs[0]["AttendID"];
                        dr["AtStateID"] = drs[0]["AtStateID"];
                        dr["SignOn"] = drs[0]["SignOn"];
                        dr["SignOut"] = drs[0]["SignOut"];
                        dr["Remark"] = drs[0]["Remark"];
                    }
                }
            }

            return dt;

        }
        #endregion

        #region Auto 137 To 1v1 Attend

        /// <summary>
        /// Decides whether a swipe should fall back to an automatic 1v1 attendance, and performs
        /// it; nothing happens unless swq.AutoPPAttend is on. It applies when the sign-in found
        /// nothing to do (NoLesson, LessonEnd, Invalid), or on SignIned for a OneVOne item with
        /// CreateType 1. It also applies on OutOK or Repeat when the item as loaded already had a
        /// SignOut time. It writes on the caller's command and so shares the caller's transaction.
        /// </summary>
        public static void Sign1v1(SelfSignInManager sim, SignInResult sir, OleDbCommand Comm, int StudentID,string DateAndTime)
        {
            if (!swq.AutoPPAttend) return;
            bool OneClass = false;
            switch (sir.Result)
            {
                case SignInState.NoLesson:
                case SignInState.LessonEnd:
                case SignInState.Invalid:
                    OneClass = true;
                    break;
                case SignInState.SignIned:
                    if (sir.Item.OneVOne && sir.Item.CreateType == 1)
                    {
                        OneClass = true;
                    }
                    break;
                case SignInState.OutOK:
                case SignInState.Repeat:
                    if (sir.Item.SignOut is DateTime)
                    {
                        OneClass = true;
                    }
                    break;
            }

            if (OneClass)
            {
                // dtOneClass is the GetOneClass result loaded with the manager. Exactly one
                // eligible class gets an attendance straight away. Several are handed back in
                // sir.dtOneClass with NoArrange1V1, and none leaves sir unchanged. Example: one
                // row with StuClassID 45 and an insert returning 910 turns the result into OK with
                // AttendID 910.
                DataTable dt = sim.dtOneClass;
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows.Count == 1)
                    {

                        // Remark is the fixed card-swipe string, unlike the self-service remark
                        // used by InsertAttend callers above.
                        int idC = InsertOneClassAttend(Comm, StudentID, (int)dt.Rows[0]["StuClassID"], "刷卡", DateAndTime);
                        if (idC > 0)
                        {
                            sir.AttendID = idC;
                            sir.Result = SignInState.OK;
                        }
                        else
                        {
                            sir.AttendID = idC;
                            sir.Result = SignInState.NoPay;
                        }
                    }
                    else
                    {
                        sir.Result = SignInState.NoArrange1V1;
                        sir.dtOneClass = dt;
                    }
                }
            }
        }

        /// <summary>
        /// Public entry for the 1v1 auto-attendance on a given enrolment, run in its own
        /// transaction. Returns 0 when swq.AutoPPAttend is off. A null or empty time means now, and
        /// the time is normalised through DateTime.Parse and ToString before use. Only
        /// OleDbException is caught for the explicit rollback.
        /// </summary>
        public static int InsertOneClassAttend(int StudentID, int StuClassID, string dateAndTime)
        {
            if (!swq.AutoPPAttend) return 0;
            dateAndTime = (string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now.ToString() : dateAndTime);
            DateTime dt = DateTime.Parse(dateAndTime);
            int AttendID = 0;


            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;

                try
                {
                    AttendID = InsertOneClassAttend(myCommand, StudentID, StuClassID, "刷卡", dt.ToString());
                    myTransaction.Commit();
                }
                catch (OleDbException e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }

            }
            return AttendID;
        }

        /// <summary>
        /// Creates a LessonTime for a 1v1 class and attends it. Class data is read only for an
        /// enrolment in state 1 of a ClassType 1 class that still has lessons left, with values
        /// taken by position. The lesson is placed after the student's latest auto-created lesson
        /// ending later today, or starts now, and lasts LessonMinute. Payment is then checked and,
        /// if paid, the attendance and progress are written much as in InsertAttend.
        /// </summary>
        private static int InsertOneClassAttend(OleDbCommand Comm, int StudentID, int StuClassID, string Remark, string DateTimeNow)
        {
            if (!swq.AutoPPAttend) return 0;
            int AttendID = 0;

            List<object> objRet2s = pi.db.getValues(Comm, "Select Class.ClassID,StuClass.CourseProgress,Class.ClassType,Class.TeacherID,Class.TeacherName,Class.ClassroomID,Class.LessonMinute,Class.SetParameters,StuCourseID,StuClass.StuType \r\n                                                from Class, StuClass\r\n                                                where Class.ClassID = StuClass.ClassID\r\n                                                and(Class.Lessons - Class.CourseProgress) > 0\r\n                                                and StuClass.ScStateID = 1\r\n                                                and Class.ClassType = 1\r\n                                                and StuClass.StudentID = " + StudentID + " and StuClass.StuClassID = " + StuClassID);

            int ClassID = (int)objRet2s[0];
            decimal CourseProgress = (decimal)objRet2s[1];
            int ClassType = (int)objRet2s[2];
            int TeacherID = (int)objRet2s[3];
            string TeacherName = Data.GetString(objRet2s[4], "");
            int ClassroomID = (int)objRet2s[5];
            int LessonMinute = (int)objRet2s[6];
            string SetParameters = objRet2s[7].ToString();
            int StuCourseID = (int)objRet2s[8];
            int StuType = (int)objRet2s[9];
            if (ClassType == 1)
            {
                string Subject = "";
                int LessonType = 1;
                decimal Lessons = 1;
                string StartDate = "";
                string EndDate = "";
                int CreateType = 1;
                int AtStateID = 1;
                DateTime dt = DateTime.Parse(DateTimeNow);
                SignInTimeSet signts = new SignInTimeSet(SetParameters, ClassType);
                // AutoAttendLessons from the class's sign-time settings sets how much the new
                // lesson counts; zero or negative becomes 1.
                Lessons = (decimal)signts.AutoAttendLessons;
                if (Lessons <= decimal.Zero)
                    Lessons = decimal.One;
                // Finds the latest EndDate among this student's CreateType 1 lessons that end at
                // or after now and before the next midnight.
                Comm.CommandText = "Select Max(LessonTime.EndDate) \r\n                                                from StuClass,Class,LessonTime \r\n                                                where Class.ClassID = StuClass.ClassID \r\n                                                and  LessonTime.ClassID = Class.ClassID\r\n                                                and StuClass.StudentID = @StudentID\r\n                                                and LessonTime.EndDate >= @cdate  \r\n                                                and LessonTime.EndDate < @edate\r\n                                                and LessonTime.CreateType = 1";

                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                Comm.Parameters.Add("@cdate", OleDbType.DBTimeStamp).Value = dt.ToString();
                Comm.Parameters.Add("@edate", OleDbType.DBTimeStamp).Value = dt.Date.AddDays(1).ToString();
                object objMaxDate = Comm.ExecuteScalar();
                DateTime xdt;
                // Example with LessonMinute 60 at 15:10: an auto lesson already ending at 15:45
                // gives a new lesson from 15:45 to 16:45; with none, the lesson runs from 15:10 to
                // 16:10.
                if (objMaxDate is DateTime)
                {
                    DateTime dt2 = (DateTime)objMaxDate;
                    StartDate = dt2.ToString();
                    xdt = dt2.AddMinutes((double)LessonMinute);
                    EndDate = xdt.ToString();
                }
                else
                {
                    StartDate = dt.ToString();
                    xdt = dt.AddMinutes((double)LessonMinute);
                    EndDate = xdt.ToString();
                }
                // The lesson is inserted with CreateType 1, which is what the Max(EndDate) query
                // above and the SignIned test in Sign1v1 look for.
                int LessonTimeID = LesssonTimeManager.InsertLessonTime(Comm, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, DBNull.Value, DBNull.Value, ClassroomID, Remark, DBNull.Value, DBNull.Value, CreateType, 1, StudentID);
                VELLEREN.db.LessonTime.accArrangeLessons(Comm, ClassID);
                VELLEREN.db.LessonTime.accClassEndDate(Comm, ClassID);

                // The LessonTime row is inserted before the payment check. When AttendLessonInfo
                // reports unpaid, this returns 0, but the new lesson and the two
                // VELLEREN.db.LessonTime calls stay in the caller's transaction and are committed
                // with it.
                StuCourseManager.AttendLessonAndPay x = StuCourseManager.AttendLessonInfo(Comm, StuClassID, AtStateID, Lessons, 1, "");
                if (x.Payed)
                {//考勤
                    int MakeUpAttend = 0;
                    // LessonType is fixed at 1 here, so only StuType 2 marks the attendance as
                    // make-up.
                    if (StuType == 2 || LessonType == 0)
                    {
                        MakeUpAttend = 1;
                    }
                    AttendID = InsertAttend(Comm, LessonTimeID, StuClassID, AtStateID, Lessons, x.UnitPrice, x.PaymentID, x.StuCourseID, MakeUpAttend, dt.ToString(), Remark);
                    ProgressManager.StuClass_Add_Progress(Comm, StuClassID, AtStateID, LessonType, Lessons);
                    ProgressManager.StuClass_Add_MakeUpProgress(Comm, StuClassID, AtStateID, MakeUpAttend, Lessons);
                    ProgressManager.Recount_LastAttendDate(Comm, StuClassID, DateTime.Parse(StartDate));
                    ProgressManager.LessonTime_Add_Progress(Comm, LessonTimeID, AtStateID, 1);
                    ProgressManager.LessonTime_Add_MakeUpProgress(Comm, LessonTimeID, MakeUpAttend);
                    // Unlike InsertAttend, the lesson state recount is not gated on LeStateID,
                    // since the lesson was created in this call.
                    ProgressManager.Recount_LessonTimeLeStateID(Comm, LessonTimeID);
                    if (LessonType == 1)
                    {
                        ProgressManager.Class_Add_CourseProgress(Comm, Lessons, ClassID);
                    }
                    if (x.StuCourseID > 0 && x.PaymentID == 0)
                    {//卡。
                        if (x.StuCourseID == StuCourseID)
                        {
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, StuCourseID);
                        }
                        else
                        {
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, StuCourseID);
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, x.StuCourseID);
                        }
                    }
                }
                else
                {//不考勤。
                    return 0;
                }
            }
            return AttendID;
        }

        #endregion

        #region 1、获取学员ID；2、查询今日是否签到；3、执行考勤+插入考勤日志。

        /// <summary>
        /// Resolves an ID to a StudentID. An empty ID returns 0 without a query. Otherwise the
        /// student matches on SignInID or on StudentID cast to text, so either form is accepted,
        /// and callers treat 0 or less as unknown. The parameters are cleared first because the
        /// command is shared.
        /// </summary>
        private static int ConvertStudentID(OleDbCommand Comm, string SignInID)
        {
            Comm.Parameters.Clear();

            if (string.IsNullOrEmpty(SignInID))
            {
                return 0;
            }

            Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;

            return pi.db.getInt(Comm, "Select StudentID From Student where SignInID = @SignInID or " + Data.CAST("VarChar(50)", "StudentID") + " = @SignInID");
        }

        /// <summary>
        /// Stamps SignOut on one Attend row with the swipe time given as text. Always returns true;
        /// failures surface as exceptions from ExecuteNonQuery.
        /// </summary>
        private static bool UpdateAttend(OleDbCommand Comm, string SignOut, int AttendID)
        {
            Comm.CommandText = "Update Attend set SignOut=@SignOut where AttendID=@AttendID";
            Comm.Parameters.Clear();

            Comm.Parameters.Add("@SignOut", OleDbType.DBTimeStamp).Value = SignOut;
            Comm.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;

            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Lists the student's enrolments in ClassType 1 classes that are eligible for
        /// auto-attendance at dateAndTime. They need enrolment state 1, a class and an enrolment
        /// that started before that time, and AutoLT -1, 1 or unset. They must also meet the
        /// validity condition from Data.GetValidStuClass and, when SchoolID is positive, belong to
        /// that school. Rows are ordered by class start date.
        /// </summary>
        private static DataTable GetOneClass(OleDbCommand Comm, int SchoolID, int StudentID, string dateAndTime)
        {
            Comm.CommandText = string.Format(@"Select StuClass.StuClassID,StuClass.StudentID,StuClass.StudentName,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QType,Class.ClassID,Class.ClassName,StuClass.Lessons,StuClass.CourseProgress,Class.ClassType,Class.TeacherID,Class.TeacherName,Class.HeadTeacherID,Class.HeadTeacherName,Class.ClassroomID,Class.ClassroomName,Class.LessonMinute 
                                                from Class,StuClass 
                                                where Class.ClassID = StuClass.ClassID 
                                                and StuClass.ScStateID = 1
                                                and Class.ClassType = 1
                                                and Class.StartDate < @DateTimeNow
                                                and StuClass.DateAndTime < @DateTimeNow
                                                and (Class.AutoLT in (-1,1) or Class.AutoLT is null)
                                                and {0}
                                                {1} and StuClass.StudentID=" + StudentID + " order by Class.StartDate asc", Data.GetValidStuClass("@DateTimeNow"), SchoolID > 0 ? "and StuClass.SchoolID = " + SchoolID : "");

            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
            myAdapter.SelectCommand = Comm;
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@DateTimeNow", OleDbType.DBTimeStamp).Value = dateAndTime;
            DataSet Ds = new DataSet();
            myAdapter.Fill(Ds);
            DataTable dt = Ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Writes one sign log row in its own transaction. Unlike the sign-in entries, it swallows
        /// every exception: it rolls back and returns false instead of throwing.
        /// </summary>
        public static bool InsertSignLogTran(string DateAndTime, string SignInID, int KeyID, int IsEmp, int State, int AttendID)
        {
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();

                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                OleDbTransaction myTransaction = myConnection.BeginTransaction();
                myCommand.CommandTimeout = tranTimeOut;
                myCommand.Transaction = myTransaction;
                try
                {
                    InsertSignLog(myCommand, DateAndTime, SignInID, KeyID, IsEmp, State, AttendID);
                    myTransaction.Commit();
                    return true;
                }
                catch
                {
                    myTransaction.Rollback();
                    return false;
                }
                finally
                {
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts the row on the caller's command; the parameters follow the column order of the
        /// insert.
        /// </summary>
        internal static bool InsertSignLog(OleDbCommand Comm, string DateAndTime, string SignInID, int KeyID, int IsEmp, int State, int AttendID)
        {
            Comm.CommandText = "Insert into SignLog( DateAndTime, SignInID, KeyID, IsEmp, State, AttendID)" +
                "values( @DateAndTime, @SignInID, @KeyID, @IsEmp, @State, @AttendID)";
            Comm.Parameters.Clear();

            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
            Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
            Comm.Parameters.Add("@IsEmp", OleDbType.Integer).Value = IsEmp;
            Comm.Parameters.Add("@State", OleDbType.Integer).Value = State;
            Comm.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;

            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Counts sign log rows for KeyID on baseDate's calendar day, from its midnight up to but
        /// not including the next midnight. Example: a base time of 14:30 covers that day from
        /// 00:00 to the following day's 00:00. Runs without a transaction and returns 0 when the
        /// scalar is null.
        /// </summary>
        public static int TodaySignLog(DateTime baseDate, int KeyID)
        {
            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = "Select Count(*) from SignLog where DateAndTime >= @SDate and DateAndTime < @EDate and KeyID = @KeyID";
                myCommand.Parameters.Add("@SDate", OleDbType.DBTimeStamp).Value = baseDate.Date.ToString();
                myCommand.Parameters.Add("@EDate", OleDbType.DBTimeStamp).Value = baseDate.AddDays(1).Date.ToString();
                myCommand.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
                return Data.GetInt32(myCommand.ExecuteScalar(), 0);
            }
        }

        /// <summary>
        /// Deletes sign log rows older than now minus the given number of months; 0 deletes
        /// everything logged before now. Always returns true.
        /// </summary>
        public static bool delSignLog(int months)
        {

            using (OleDbConnection myConnection = new OleDbConnection(connectionString))
            {
                myConnection.Open();
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = "Delete from SignLog where DateAndTime < @DateAndTime";
                myCommand.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.AddMonths(-months).ToString();
                myCommand.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Splits the day into three windows using the configured times swq.MA and swq.AN, each
        /// read as hours and minutes separated by a colon. Morning runs from 05:30 to MA, afternoon
        /// from MA to AN, and evening from AN to 23:59:59. Example with MA 12:00 and AN 18:00: a
        /// swipe at 14:20 gives window 2, 12:00 to 18:00. A swipe at 05:00 gives window 1, which
        /// starts after the swipe.
        /// </summary>
        private static PeriodOfTime GetCPTime(string dateAndTime)
        {
            DateTime dt = (string.IsNullOrEmpty(dateAndTime) ? cDateTime.Now : DateTime.Parse(dateAndTime));
            PeriodOfTime x = new PeriodOfTime();
            DateTime MA = dt.Date.Add(new TimeSpan(swq.Tools.GetInt(swq.MA.Split(':')[0]), swq.Tools.GetInt(swq.MA.Split(':')[1]), 0));
            DateTime AN = dt.Date.Add(new TimeSpan(swq.Tools.GetInt(swq.AN.Split(':')[0]), swq.Tools.GetInt(swq.AN.Split(':')[1]), 0));
            if (dt < MA)
            {
                x.ID = 1;
                x.Name = "上午";
                x.StartDate = dt.Date.Add(new TimeSpan(5, 30, 0));
                x.EndDate = MA;
            }
            else
            {
                if (dt < AN)
                {
                    x.ID = 2;
                    x.Name = "下午";
                    x.StartDate = MA;
                    x.EndDate = AN;
                }
                else
                {
                    x.ID = 3;
                    x.Name = "晚上";
                    x.StartDate = AN;
                    x.EndDate = dt.Date.Add(new TimeSpan(23, 59, 59));
                }
            }
            return x;
        }
        #endregion

        #region Result
        /// <summary>
        /// Outcome of one swipe. Result starts as No and AttendID as 0, and AttendID stays 0 when
        /// nothing was written or payment failed. Cross and CrossLD are set together on Conflict,
        /// dtOneClass on NoArrange1V1, and Item names the lesson the result refers to.
        /// </summary>
        public class SignInResult
        {
            public int StudentID = 0;
            public SignInState Result = SignInState.No;
            public bool Cross = false;
            public DataTable dtOneClass = null;
            public SignItemCollection CrossLD = null;
            public int AttendID = 0;
            /// <summary>
            ///用于考勤的最基本数据类型结构。
            /// </summary>
            public SignItem Item = null;
            public object testObject = null;
        }

        /// <summary>
        /// One part of the day from GetCPTime: ID 1, 2 or 3 for morning, afternoon or evening, with
        /// its start and end times.
        /// </summary>
        private class PeriodOfTime
        {
            public int ID;
            public string Name;
            public DateTime StartDate;
            public DateTime EndDate;
        }
        #endregion
    }
}
