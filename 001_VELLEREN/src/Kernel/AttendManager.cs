using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Hosting;
using System.Data.OleDb;
using SignItem = VELLEREN.SignInRows.Item;
using Rs = VELLEREN.SafeConverter;



namespace VELLEREN.Kernel
{
    public class AttendManager
    {
        #region 变量

        /// <summary>
        /// Read once when the type is first used; every transaction in this class opens a fresh
        /// OleDbConnection with this string.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout on each transactional command, so every helper call sharing
        /// that command inherits the same limit.
        /// </summary>
        private static int tranTimeOut = db.TranTimeOut;

        #endregion

        #region 考勤等级方式进行授课

        /// <summary>
        /// Records one student class's attendance for one lesson time and returns the new AttendID.
        /// The result is 0 when AttendLessonInfo reports the charge as not paid; in that case no
        /// row is written, yet the transaction still commits. Passing Lessons = -1 means "use the
        /// lesson time's own lesson count". An existing Attend row for the same pair raises an
        /// exception instead of adding a second one.
        /// </summary>
        public static int InsertAttendTran(int LessonTimeID, int StuClassID, int AtStateID, decimal Lessons, string SignOn, string Remark, int MakeUp)
        {
            // Stays 0 unless the insert below actually runs and @@IDENTITY is read.
            int id = 0;
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                // The transaction is started and attached to the command before the lock call, so
                // that call and every later statement run inside it.
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;
                db.TimeLock.CallAddAttendTimeLock(cmd, LessonTimeID);

                try
                {
                    // The command is reused for every statement, so parameters from the previous
                    // statement must be cleared before new ones are added.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                    // The positions read below follow the column order of this select: 0 ClassID,
                    // 1 LessonType, 2 StartDate, 3 Lessons, 4 LeStateID.
                    List<Object> ClassLessonTimeInfo = pi.db.getValues(cmd, "Select ClassID,LessonType,StartDate,Lessons,LeStateID from LessonTime where LessonTimeID = @LessonTimeID");
                    int ClassID = (int)ClassLessonTimeInfo[0];
                    int LessonType = (int)ClassLessonTimeInfo[1];
                    string StartDate = ClassLessonTimeInfo[2].ToString();
                    decimal sLessons = (decimal)ClassLessonTimeInfo[3];
                    // The lesson time's state is captured before any progress call changes it; the
                    // class-progress rule further down depends on this earlier value.
                    int LessonTimeLeStateID = (int)ClassLessonTimeInfo[4];

                    // -1 is the sentinel for "take the scheduled amount": with Lessons = -1 and a
                    // lesson time worth 2 lessons, the student is charged for 2.
                    if (Lessons == -1) Lessons = sLessons;

                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                    cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                    // Only a count of 0 lets the insert go ahead; any existing row for this
                    // student class and lesson time leads to the exception in the else branch.
                    int attendIDCount = pi.db.getInt(cmd, "Select Count(*) from Attend where StuClassID=@StuClassID and LessonTimeID=@LessonTimeID");
                    if (attendIDCount == 0)
                    {
                        // The charge is recorded under user 1, and its TrueName is looked up so
                        // AttendLessonInfo can store the operator name with any payment it makes.
                        const int UserID = 1;
                        string TrueName = pi.db.getString(cmd, "select TrueName from Users where UserID=" + UserID);
                        // AttendLessonInfo decides how the attendance is paid for (PaymentID for a
                        // separate payment, StuCourseID for a lesson package) and what unit price
                        // applies; every value written below comes from its result.
                        StuCourseManager.AttendLessonAndPay consumeinfo = StuCourseManager.AttendLessonInfo(cmd, StuClassID, AtStateID, Lessons, UserID, TrueName);
                        if (consumeinfo.Payed)
                        {
                            // Column and parameter order must match, because OleDb binds
                            // parameters by position rather than by name.
                            cmd.CommandText = "Insert into Attend(LessonTimeID,StuClassID,AtStateID,Lessons,SignOn,Price,Remark,PaymentID,StuCourseID,MakeUp)" +
                                              "values(@LessonTimeID,@StuClassID,@AtStateID,@Lessons,@SignOn,@Price,@Remark,@PaymentID,@StuCourseID,@MakeUp)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                            cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            // An empty or null sign-on time is stored as a database null rather
                            // than as an empty string.
                            cmd.Parameters.Add("@SignOn", OleDbType.DBTimeStamp).Value = string.IsNullOrEmpty(SignOn) ? DBNull.Value : (object)SignOn;
                            // Price is the unit price times the lessons actually charged, e.g. 50
                            // per lesson × 1.5 lessons = 75.
                            cmd.Parameters.Add("@Price", OleDbType.Currency).Value = consumeinfo.UnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@PaymentID", OleDbType.Integer).Value = consumeinfo.PaymentID;
                            cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = consumeinfo.StuCourseID;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.ExecuteNonQuery();

                            // The new row's id is the identity generated by this insert.
                            cmd.CommandText = "Select @@IDENTITY";
                            cmd.Parameters.Clear();
                            // Must run right after the insert on the same connection to return
                            // that insert's identity; 0 is passed as the fallback.
                            id = swq.Data.GetInt32(cmd.ExecuteScalar(), 0);

                            // Progress is raised only after the row exists: first the student
                            // class (normal and make-up lessons, last attend date), then the
                            // lesson time (state count, make-up count, held state).
                            ProgressManager.StuClass_Add_Progress(cmd, StuClassID, AtStateID, LessonType, Lessons);
                            ProgressManager.StuClass_Add_MakeUpProgress(cmd, StuClassID, AtStateID, MakeUp, Lessons);
                            ProgressManager.Recount_LastAttendDate(cmd, StuClassID, DateTime.Parse(StartDate));
                            ProgressManager.LessonTime_Add_Progress(cmd, LessonTimeID, AtStateID, 1);
                            ProgressManager.LessonTime_Add_MakeUpProgress(cmd, LessonTimeID, MakeUp);
                            // Recomputes whether the lesson time now counts as held, now that this
                            // attendance is present.
                            ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
                            //复核才累计
                            if (LessonTimeLeStateID == 0)
                            {
                                // Class course progress grows only when the lesson time was still
                                // in state 0 before this call and its LessonType is 1. It grows by
                                // the lesson time's scheduled lessons (sLessons), not by the
                                // amount this student was charged, so a class advances once per
                                // lesson time.
                                if (LessonType == 1)
                                {
                                    ProgressManager.Class_Add_CourseProgress(cmd, sLessons, ClassID);
                                }
                            }

                            // A package-funded attendance (StuCourseID > 0 with no separate
                            // payment, PaymentID 0) changes how much of the package is used, so
                            // its consumed lessons are recounted.
                            if (consumeinfo.StuCourseID > 0 && consumeinfo.PaymentID == 0) StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, consumeinfo.StuCourseID);
                        }
                    }
                    else
                    {
                        // Duplicate attendance is refused with an exception rather than being
                        // skipped silently.
                        throw new Exception("考勤信息已存在。");
                    }

                    // Reached both when a row was written and when the charge was not paid, so the
                    // second case commits an unchanged database.
                    tran.Commit();
                }
                catch (OleDbException dberror)
                {
                    // An OleDbException undoes every statement made on this transaction, including
                    // the progress updates, and is then rethrown to the caller.
                    tran.Rollback();
                    throw dberror;
                }
                finally
                {
                    // Runs on success and on failure, so the command and connection are released
                    // on every path.
                    cmd.Dispose();
                    cnn.Close();
                }
            }
            // The new AttendID, or 0 when nothing was inserted.
            return id;
        }

        /// <summary>
        /// 返回出现异常的学员ID
        /// 
        /// 使用场景：
        /// 以手动操作方式，自动消耗课时重新授课
        /// 
        /// </summary>
        public static StringID InsertAttendTran(int LessonTimeID, StringID sid, int AtStateID, string SignOn, string Remark, decimal consumeLessons,int UserID,string TrueName)
        {
            // Collects the StuClassIDs that received no attendance: either a row already existed
            // or the charge was not paid. An empty result means every student was recorded.
            StringID backItems = new StringID();
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                // An empty or null student set is rejected before the lock call or any query runs.
                if (sid == null || sid.Items.Count == 0)
                {
                    ErrorManger.Throw("学员集合不能为空。");
                }

                db.TimeLock.CallAddAttendTimeLock(cmd, LessonTimeID);

                // The foreign-key holder is built on the transactional command and given the
                // lesson time and attendance state.
                ConstraintManager.ExistForeignKey fkey = new ConstraintManager.ExistForeignKey(cmd);
                fkey.LessonTimeID = LessonTimeID;
                fkey.AtStateID = AtStateID;

                // Every requested id must match an existing StuClass row; if 3 ids are sent but
                // only 2 rows are found, the counts differ and the whole batch is refused.
                int trueCount = (int)pi.db.getValue(cmd, "Select Count(StuClassID) from StuClass where StuClassID in (" + sid.Ids + ")");
                if (trueCount != sid.Items.Count)
                {
                    ErrorManger.Throw("非法学员集合，可能部分学员不存在。");
                }

                try
                {
                    // Lesson-time and class columns are read in one joined row; positions 0–7
                    // below follow the select list order.
                    List<Object> ClassLessonTimeInfo = pi.db.getValues(cmd, "Select \r\n                                                                                                    LessonTime.ClassID,LessonTime.LessonType,LessonTime.StartDate,LessonTime.Lessons,LessonTime.LeStateID,\r\n                                                                                                    Class.ClassType,Class.SetParameters,Class.CourseID\r\n                                                                                                    from LessonTime,Class \r\n                                                                                                    where LessonTime.ClassID = Class.ClassID \r\n                                                                                                    and LessonTime.LessonTimeID = @LessonTimeID", true,
                        pi.db.Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));

                    int ClassID = (int)ClassLessonTimeInfo[0];
                    int LessonType = (int)ClassLessonTimeInfo[1];
                    string StartDate = ClassLessonTimeInfo[2].ToString();
                    decimal sLessons = (decimal)ClassLessonTimeInfo[3];
                    int LessonTimeLeStateID = (int)ClassLessonTimeInfo[4];
                    int ClassType = (int)ClassLessonTimeInfo[5];
                    string SetParameters = ClassLessonTimeInfo[6].ToString();
                    int CourseID2 = (int)ClassLessonTimeInfo[7];

                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                    // Loads every leave record covering the lesson's start time once, before the
                    // loop, so each student can be checked in memory with no extra query.
                    DataTable dtLeave = pi.db.getDT(cmd, "Select Leave.StudentID,Leave.Remark from Leave where Leave.StartDate <= @StartDate and Leave.EndDate >= @StartDate");

                    // AllCount counts inserted rows, LeaveCount those switched to leave, and
                    // MakeUpCount make-up rows; lesson-time progress is applied once from these
                    // totals after the loop.
                    int AllCount = 0;
                    int LeaveCount = 0;
                    int MakeUpCount = 0;
                    bool IsLeave = false;

                    #region getUserName
                    // An empty operator name is filled from the Users table using UserID, so
                    // callers may pass just the id.
                    if (string.IsNullOrEmpty(TrueName))
                    {
                        TrueName = pi.db.getValue(cmd, "Select TrueName from Users where UserID = " + UserID).ToString();
                    }
                    #endregion
                    cmd.Parameters.Clear();
                    // Each student is processed independently; a skipped student goes into
                    // backItems without stopping the others.
                    foreach (int StuClassID in sid.Items)
                    {
                        List<Object> stuClassInfo = pi.db.getValues(cmd, "Select StudentID,StudentName,UnitPrice,SchoolID,SchoolName,StuCourseID,LessonClip,CourseProgress,StuType from StuClass where StuClassID=" + StuClassID);
                        int StudentID = (int)stuClassInfo[0];
                        string StudentName = (string)stuClassInfo[1];
                        decimal UnitPrice = (decimal)stuClassInfo[2];
                        int SchoolID = (int)stuClassInfo[3];
                        string SchoolName = (string)stuClassInfo[4];
                        decimal CourseProgress = (decimal)stuClassInfo[7];
                        int StuType = (int)stuClassInfo[8];
                        // State, lessons, remark and the leave flag are reset on every pass, so
                        // one student's leave override never carries over to the next.
                        int aState = AtStateID;
                        decimal lessons = sLessons;
                        string remark = Remark;
                        IsLeave = false;

                        // Same duplicate check as the single-student insert, but here a duplicate
                        // is returned in backItems instead of throwing.
                        int attendIDCount = pi.db.getInt(cmd, "Select Count(*) from Attend where StuClassID=" + StuClassID + " and LessonTimeID=" + LessonTimeID);
                        if (attendIDCount == 0)
                        {
                            #region 请假处理
                            if (dtLeave.Rows.Count > 0)
                            {
                                // A student with a leave covering the lesson start is recorded as
                                // leave, whatever state was requested, and the leave's own remark
                                // replaces the given one.
                                DataRow[] drs = dtLeave.Select("StudentID=" + StudentID);
                                if (drs.Length > 0)
                                {
                                    aState = (int)AttendState.请假;
                                    remark = drs[0]["Remark"].ToString();
                                    IsLeave = true;
                                }
                            }
                            #endregion
                            #region 允许填写特殊课时
                            // Any value above -1 overrides the scheduled lessons, including 0:
                            // consumeLessons = 0 records the attendance with 0 lessons and a price
                            // of 0, while -1 falls back to the lesson time's count.
                            if (consumeLessons > -1)
                            {
                                lessons = consumeLessons;
                            }
                            else
                            {
                                lessons = sLessons;
                            }
                            #endregion

                            int makeUP = 0;

                            // A row is marked as make-up when the student class has StuType 2 or
                            // the lesson time has LessonType 0.
                            if (StuType == 2 || LessonType == 0)
                            {
                                makeUP = 1;
                            }
                            // The charge uses the state after the leave override (aState), so a
                            // student on leave is charged as leave.
                            StuCourseManager.AttendLessonAndPay consumeinfo = StuCourseManager.AttendLessonInfo(cmd, StuClassID, aState, lessons, UserID, TrueName);
                            if (consumeinfo.Payed)
                            {
                                cmd.CommandText = "Insert into Attend(LessonTimeID,StuClassID,AtStateID,Lessons,SignOn,Price,Remark,PaymentID,StuCourseID,MakeUp)" +
                                                  "values(@LessonTimeID,@StuClassID,@AtStateID,@Lessons,@SignOn,@Price,@Remark,@PaymentID,@StuCourseID,@MakeUp)";
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                                cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                                cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = aState;
                                cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = lessons;
                                cmd.Parameters.Add("@SignOn", OleDbType.DBTimeStamp).Value = string.IsNullOrEmpty(SignOn) ? DBNull.Value : (object)SignOn;
                                cmd.Parameters.Add("@Price", OleDbType.Currency).Value = consumeinfo.UnitPrice * lessons;
                                cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = remark;
                                cmd.Parameters.Add("@PaymentID", OleDbType.Integer).Value = consumeinfo.PaymentID;
                                cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = consumeinfo.StuCourseID;
                                cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = makeUP;
                                cmd.ExecuteNonQuery();

                                // When swq.AsynCount is set, per-student progress is not updated
                                // here; an entry of kind 2 for the student class is written
                                // through AsyncUpdate instead.
                                if (!swq.AsynCount)
                                {
                                    ProgressManager.StuClass_Add_Progress(cmd, StuClassID, aState, LessonType, lessons);
                                    ProgressManager.StuClass_Add_MakeUpProgress(cmd, StuClassID, AtStateID, makeUP, lessons);
                                    ProgressManager.Recount_LastAttendDate(cmd, StuClassID, DateTime.Parse(StartDate));
                                }
                                else
                                {
                                    AsyncUpdate.InsertAsynUpdate(cmd, 2, StuClassID);
                                }

                                //使用ID大于0，但不是一个独立的课时包时，一起计算
                                if (consumeinfo.StuCourseID > 0 && consumeinfo.PaymentID == 0) StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, consumeinfo.StuCourseID);

                                // Only paid, inserted rows are counted; the make-up total also
                                // requires a state id of 3 or below.
                                AllCount++;
                                if (IsLeave) LeaveCount++;
                                if (makeUP == 1 && aState <= 3) MakeUpCount += 1;
                            }
                            else
                            {
                                backItems.Items.Add(StuClassID);
                            }
                        }
                        else
                        {
                            backItems.Items.Add(StuClassID);
                        }
                    }

                    // Lesson-time counters are applied once for the whole batch. With AllCount 5
                    // and LeaveCount 2, 2 are added under the leave state and 3 under the
                    // requested state.
                    if (!swq.AsynCount)
                    {
                        if (LeaveCount > 0)
                        {
                            ProgressManager.LessonTime_Add_Progress(cmd, LessonTimeID, (int)AttendState.请假, LeaveCount);
                            ProgressManager.LessonTime_Add_Progress(cmd, LessonTimeID, AtStateID, AllCount - LeaveCount);
                        }
                        else
                        {
                            ProgressManager.LessonTime_Add_Progress(cmd, LessonTimeID, AtStateID, AllCount);
                        }
                        ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
                        if (MakeUpCount > 0)
                        {
                            ProgressManager.LessonTime_Add_MakeUpProgress(cmd, LessonTimeID, MakeUpCount);
                        }
                    }
                    else
                    {
                        // In asynchronous mode the lesson-time progress is represented by a single
                        // entry of kind 3 for this lesson time.
                        AsyncUpdate.InsertAsynUpdate(cmd, 3, LessonTimeID);
                    }

                    //复核才累计：课次本次由未上课转为已上课（有人到课耗课时）才累计，异步计数时也当即记下课次状态
                    if (LessonTimeLeStateID == 0 && ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID) == 1)
                    {
                        if (LessonType == 1)
                        {
                            ProgressManager.Class_Add_CourseProgress(cmd, sLessons, ClassID);
                        }
                    }

                    // Commits all students of the batch together; an OleDbException for any one of
                    // them rolls back the whole batch.
                    tran.Commit();
                }
                catch (OleDbException dberror)
                {
                    tran.Rollback();
                    throw dberror;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }

            // Ids of the students for whom no attendance was written.
            return backItems;
        }


        /// <summary>
        /// Uses user 1 and an empty operator name, which the main overload then fills from the
        /// Users table.
        /// </summary>
        public static StringID InsertAttendTran(int LessonTimeID, StringID sid, int AtStateID, string SignOn, string Remark,decimal consumeLessons)
        {
            return InsertAttendTran(LessonTimeID, sid, AtStateID, SignOn, Remark, consumeLessons, 1, "");
        }

        /// <summary>
        /// Uses the scheduled lesson count (-1), user 1 and a looked-up name, and gives no result
        /// back, so callers of this form cannot learn which students were skipped.
        /// </summary>
        public static void InsertAttendTran(int LessonTimeID, StringID sid, int AtStateID, string SignOn, string Remark)
        {
            InsertAttendTran(LessonTimeID, sid, AtStateID, SignOn, Remark, -1, 1, "");
        }

        /// <summary>
        /// Runs on a caller's command and transaction and never commits itself. It returns 0 at
        /// once when swq.AutoPPAttend is off. Otherwise, for an active student class (ScStateID 1)
        /// in a ClassType 1 class with lessons still left, it creates a lesson time for the
        /// student, charges it, and returns the new AttendID, or 0 when the charge is not paid.
        /// </summary>
        private static int InsertOneClassAttend(OleDbCommand Comm, int StudentID, int StuClassID, string Remark, string DateTimeNow)
        {
            if (!swq.AutoPPAttend) return 0;

            int backid = 0;

            // The filters require class lessons minus class progress to be above 0, the student
            // class to be active, and the class to be of type 1; positions 0–9 below follow this
            // column order.
            List<Object> classInfo = pi.db.getValues(Comm, "Select Class.ClassID,StuClass.CourseProgress,Class.ClassType,Class.TeacherID,Class.TeacherName,Class.ClassroomID,Class.LessonMinute,Class.SetParameters,StuCourseID,StuClass.StuType " +
                                                           "from Class, StuClass\r\n                                                where Class.ClassID = StuClass.ClassID\r\n                                                and(Class.Lessons - Class.CourseProgress) > 0\r\n                                                and StuClass.ScStateID = 1\r\n                                                and Class.ClassType = 1\r\n                                                and StuClass.StudentID = " + StudentID + " and StuClass.StuClassID = " + StuClassID);
            int ClassID = (int)classInfo[0];
            decimal CourseProgress = (decimal)classInfo[1];
            int ClassType = (int)classInfo[2];
            int TeacherID = (int)classInfo[3];
            string TeacherName = swq.Data.GetString(classInfo[4], "");
            int ClassroomID = (int)classInfo[5];
            int LessonMinute = (int)classInfo[6];
            string SetParameters = classInfo[7].ToString();
            int StuCourseID = (int)classInfo[8];
            int StuType = (int)classInfo[9];
            if (ClassType == 1)
            {
                string Title = "";
                int CreateType = 1;
                decimal lessons = decimal.One;
                string StartDate = "";
                string EndDate = "";
                int AtStateID = (int)AttendState.正常;
                int LessonType = (int)LessonTimeConfig.LessonTypeEnum.计为已排;

                DateTime dtNowFrom = DateTime.Parse(DateTimeNow);
                // The class's SetParameters decide how many lessons an automatic attendance is
                // worth.
                SignInTimeSet TimeSet = new SignInTimeSet(SetParameters, ClassType);
                lessons = (decimal)TimeSet.AutoAttendLessons;
                // A configured value of 0 or below is raised to 1 lesson, so an automatic
                // attendance always charges something.
                if (lessons <= 0) lessons = decimal.One;

                #region 是否存在符合自动创建班级记录的
                // Finds the latest end time among this student's automatically created lesson
                // times (CreateType 1) that end between now and the start of tomorrow, so a new
                // lesson can follow the last one instead of overlapping it.
                Comm.CommandText = @"Select Max(LessonTime.EndDate) 
                                                from StuClass,Class,LessonTime 
                                                where Class.ClassID = StuClass.ClassID 
                                                and  LessonTime.ClassID = Class.ClassID
                                                and StuClass.StudentID = @StudentID
                                                and LessonTime.EndDate >= @cdate  
                                                and LessonTime.EndDate < @edate
                                                and LessonTime.CreateType = 1";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                Comm.Parameters.Add("@cdate", OleDbType.DBTimeStamp).Value = dtNowFrom.ToString();
                // The upper bound is midnight at the end of today; only lesson times ending later
                // today are considered.
                Comm.Parameters.Add("@edate", OleDbType.DBTimeStamp).Value = dtNowFrom.Date.AddDays(1).ToString();

                Object omax = Comm.ExecuteScalar();
                // With a result, the new lesson starts where the latest one ends: an existing
                // lesson ending at 15:00 and LessonMinute 45 gives 15:00–15:45. With a null result
                // it starts now and lasts LessonMinute minutes.
                if (omax is DateTime)
                {
                    DateTime dtmax = (DateTime)omax;
                    StartDate = dtmax.ToString();
                    EndDate = (dtmax.AddMinutes(LessonMinute)).ToString();
                }
                else
                {
                    StartDate = dtNowFrom.ToString();
                    EndDate = (dtNowFrom.AddMinutes(LessonMinute)).ToString();
                }

                #endregion

                // The lesson time is created with CreateType 1, which makes it visible to the
                // search above on the next automatic attendance the same day.
                int lessonTimeid = LesssonTimeManager.InsertLessonTime(Comm, ClassID, Title, StartDate, EndDate, lessons, CreateType, TeacherID,
                    TeacherName, DBNull.Value, DBNull.Value, ClassroomID, Remark, DBNull.Value, DBNull.Value, LessonType, 1, StudentID);

                db.LessonTime.accArrangeLessons(Comm, ClassID);

                db.LessonTime.accClassEndDate(Comm, ClassID);

                // Charged as user 1 with an empty operator name.
                StuCourseManager.AttendLessonAndPay consumeinfo = StuCourseManager.AttendLessonInfo(Comm, StuClassID, AtStateID, lessons, 1, "");
                // When the charge is not paid, the method returns 0, but the lesson time created
                // above stays in the caller's transaction unless the caller rolls back.
                if (consumeinfo.Payed)
                {
                    int MakeUp = 0;
                    // Same make-up rule as the batch insert: StuType 2 or LessonType 0.
                    if (StuType == 2 || LessonType == 0)
                    {
                        MakeUp = 1;
                    }

                    // The sign-on time is the moment passed in as DateTimeNow.
                    backid = SignInClass.InsertAttend(Comm, lessonTimeid, StuClassID, AtStateID, lessons, consumeinfo.UnitPrice, consumeinfo.PaymentID, consumeinfo.StuCourseID, MakeUp, dtNowFrom.ToString(), Remark);

                    ProgressManager.StuClass_Add_Progress(Comm, StuClassID, AtStateID, LessonType, lessons);
                    ProgressManager.StuClass_Add_MakeUpProgress(Comm, StuClassID, AtStateID, MakeUp, lessons);
                    ProgressManager.Recount_LastAttendDate(Comm, StuClassID, DateTime.Parse(StartDate));
                    ProgressManager.LessonTime_Add_Progress(Comm, lessonTimeid, AtStateID, 1);
                    ProgressManager.LessonTime_Add_MakeUpProgress(Comm, lessonTimeid, MakeUp);
                    ProgressManager.Recount_LessonTimeLeStateID(Comm, lessonTimeid);

                    // Unlike the insert overloads there is no check on the earlier held state
                    // here, since the lesson time was just created; class progress grows by the
                    // lessons charged.
                    if (LessonType == 1)
                    {
                        ProgressManager.Class_Add_CourseProgress(Comm, lessons, ClassID);
                    }
                    //使用ID大于0，但不是一个独立的课时包时，一起计算
                    if (consumeinfo.StuCourseID > 0 && consumeinfo.PaymentID == 0)
                    {
                        if (consumeinfo.StuCourseID == StuCourseID)
                        {
                            //重算使用量，包括进度
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, StuCourseID);
                        }
                        else
                        {
                            //重算使用量，包括进度
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, StuCourseID);
                            StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, consumeinfo.StuCourseID);
                        }

                    }
                }
                else
                {
                    // Not paid: nothing further is updated and 0 is returned.
                    return 0;
                }


            }
            // The AttendID written by SignInClass.InsertAttend.
            return backid;
        }

        /// <summary>
        /// Edits one attendance row's state, lessons, remark, make-up flag and lesson package, then
        /// reprices it. StuCourseID -1 keeps the current package, 0 moves the charge off packages
        /// onto a payment record, and a positive id switches to that package. Price is used only
        /// when neither the old nor the new package is set; otherwise the package's unit price sets
        /// the price.
        /// </summary>
        public static void UpdateAttendTran(int AtStateID, decimal Lessons, decimal Price, string Remark, int StuCourseID, int MakeUp, int UserID, int AttendID)
        {
            int id = 0;
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                try
                {

                    // The AttendID is passed to the lock call on the transactional command before
                    // the row is read.
                    db.TimeLock.CallTimeLock(cmd, AttendID, KeyName.AttendID);

                                        #region 取基础数据
// Reads the current row and its lesson-time and student-class context; positions 1–12 are read
// below in the select's column order.
List<Object> consumeInfo = pi.db.getValues(cmd, "Select LessonTime.ClassID,LessonTime.LessonTimeID,Attend.StuClassID, Attend.AtStateID, LessonTime.LessonType, Attend.Lessons,Attend.PaymentID,Attend.StuCourseID, Attend.MakeUp, StuClass.StudentID, StuClass.StudentName, StuClass.StuType, StuClass.SchoolID from Attend,LessonTime,StuClass where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID and Attend.AttendID=@AttendID", true,
                        pi.db.Param("@AttendID", OleDbType.Integer, AttendID));

                    int LessonTimeID = Convert.ToInt32(consumeInfo[1]);
                    int StuClassID = Convert.ToInt32(consumeInfo[2]);
                    int OldAtStateID = Convert.ToInt32(consumeInfo[3]);
                    // The old state, lessons and make-up flag are kept so progress can be adjusted
                    // by the difference later.
                    decimal OldLessons = Convert.ToDecimal(consumeInfo[5]);
                    int PaymentID = swq.Tools.GetInt(consumeInfo[6], 0);
                    int OldStuCourseID = swq.Tools.GetInt(consumeInfo[7], 0);
                    int OldMakeUp = swq.Tools.GetInt(consumeInfo[8], 0);
                    int StudentID = swq.Tools.GetInt(consumeInfo[9], 0);
                    string StudentName = consumeInfo[10].ToString();
                    int stuType = swq.Tools.GetInt(consumeInfo[11], 0);
                    int _SchoolID = swq.Tools.GetInt(consumeInfo[12], 0);
                    id = StuClassID;
                    #endregion

                    // School name and operator name are used only in the text of payment records
                    // created or updated below.
                    string SchoolName = pi.db.getString("Select SchoolName from School where SchoolID=" + _SchoolID);
                    string TrueName = pi.db.getString("Select TrueName from Users where UserID=" + UserID);
                    #region 使用其他课时包
                    // -1 means "keep the current package"; after this line StuCourseID is never
                    // -1.
                    if (StuCourseID == -1) StuCourseID = OldStuCourseID;

                    if (StuCourseID > 0)
                    {
                        #region 同课时包
                        // Same package: the lessons this row already uses come back to the
                        // package, so the check is remainder + old ≥ new. Remainder 1, old 2, new
                        // 4 gives 3 < 4 and is refused.
                        if (StuCourseID == OldStuCourseID)
                        {
                            // Remainder is computed in SQL as total lessons minus consumed lessons
                            // plus BackLessons.
                            DataTable stuCourseInfo = pi.db.getDT(string.Format("Select StuCourse.StuCourseID, StuCourse.StuClassID,StuCourse.Title,StuCourse.CourseID,StuCourse.CourseName,StuCourse.UseScope,(StuCourse.Lessons-StuCourse.ConsumeLessons+BackLessons) as Remainder from StuCourse where StuCourseID={0}", StuCourseID));
                            if (stuCourseInfo != null && stuCourseInfo.Rows.Count > 0)
                            {

                                DataRow sc = stuCourseInfo.Rows[0];
                                decimal Remainder = Convert.ToDecimal(sc["Remainder"]);
                                if (Remainder + OldLessons < Lessons)
                                {
                                    ErrorManger.Throw("课时包剩余课时不足。",false);
                                }

                            }
                            else
                            {
                                ErrorManger.Throw("课时包不存在。",false);
                            }
                        }
                        #endregion

                            #region 不同课时包
                        else
                        {
                            // Different package: only packages this student class may use are
                            // considered, and the chosen one must have Remainder ≥ Lessons on its
                            // own, since nothing from the old row is returned to it.
                            StringID setCourseIDs = new StringID();
                            DataTable distinctStuCourseInfo = StuCourseManager.GetUsableStuCourse(cmd, StuClassID);
                            foreach (DataRow sc in distinctStuCourseInfo.Rows)
                            {
                                decimal Remainder = Convert.ToDecimal(sc["Remainder"]);
                                #region 对是否存在指定的课时包进行判断
                                if (StuCourseID == (int)sc["StuCourseID"])
                                {
                                    //独立课时包
                                    if (Remainder >= Lessons)
                                    {
                                        setCourseIDs.Items.Add((int)sc["StuCourseID"]);
                                    }
                                    else
                                    {
                                        // Any package other than the chosen one is only added when
                                        // it has enough lessons; the chosen one without enough
                                        // raises "not enough lessons left".
                                        ErrorManger.Throw("课时包剩余课时不足。",false);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (Remainder >= Lessons)
                                    {
                                        setCourseIDs.Items.Add((int)sc["StuCourseID"]);
                                    }
                                }
                                #endregion
                            }
                            // A package id missing from the usable list is refused as invalid.
                            if (!setCourseIDs.Items.Contains(StuCourseID))
                            {
                                ErrorManger.Throw("不合法的课程包ID。",false);
                            }
                        }
                        #endregion

                    }
                    #endregion

                    int newStuCourseID;//使用新课时包
                    newStuCourseID = OldStuCourseID;
                    // newStuCourseID differs from the old one only when a different, non-negative
                    // package was requested; it drives every branch below.
                    if (StuCourseID > -1)
                    {
                        if (StuCourseID != OldStuCourseID)
                        {
                            newStuCourseID = StuCourseID;
                        }
                    }

                    #region 使用其他课程包
                    // Three switch cases: pid 1 package to none, pid 2 none to package, pid 3
                    // package to package. When both are 0 the ids are equal and this branch is
                    // skipped.
                    if (newStuCourseID != OldStuCourseID)
                    {
                        int pid = 0;
                        if (newStuCourseID == 0 && OldStuCourseID > 0)
                        {
                            pid = 1;
                        }
                        if (newStuCourseID > 0 && OldStuCourseID == 0)
                        {
                            pid = 2;
                        }
                        if (newStuCourseID > 0 && OldStuCourseID > 0)
                        {
                            pid = 3;
                        }

                        if (pid == 1)
                        {
                            // Leaving a package: the old package's unit price still sets the
                            // price, a new payment with the negated amount is created (e.g. 40 × 2
                            // lessons gives -80), and the row is linked to that payment with
                            // StuCourseID 0.
                            decimal cUnitPrice = (decimal)pi.db.getValue(cmd, "Select UnitPrice from StuCourse where StuCourseID=" + OldStuCourseID);
                            //新记录
                            int paymentid = PaymentManager.InsertPayment(cmd, StudentID, StudentName, 5, "业务扣费", 2, "钱包", -cUnitPrice * Lessons, cDateTime.Now.ToString(), (stuType == 0 ? "试听-" : "") + "考勤-" + Rs.Items.GetAtState(AtStateID), DBNull.Value, _SchoolID, SchoolName, UserID, TrueName, 0,0, PaymentCreateType.考勤);

                            cmd.CommandText = "Update Attend set AtStateID=@AtStateID,Lessons=@Lessons,Price=@Price,Remark=@Remark,StuCourseID=@StuCourseID,MakeUp=@MakeUp,PaymentID=@PaymentID where AttendID=@AttendID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@Price", OleDbType.Decimal).Value = cUnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = 0;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.Parameters.Add("@PaymentID", OleDbType.Integer).Value = paymentid;
                            cmd.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;
                            cmd.ExecuteNonQuery();
                        }
                        if (pid == 2)
                        {
                            // Moving onto a package: the old payment record is deleted, the price
                            // comes from the new package, and PaymentID is reset to 0 so the
                            // package alone carries the charge.
                            PaymentManager.DeletePayment(cmd, PaymentID);
                            decimal cUnitPrice = (decimal)pi.db.getValue(cmd, "Select UnitPrice from StuCourse where StuCourseID=" + newStuCourseID);
                            cmd.CommandText = "Update Attend set AtStateID=@AtStateID,Lessons=@Lessons,Price=@Price,Remark=@Remark,StuCourseID=@StuCourseID,MakeUp=@MakeUp,PaymentID=@PaymentID where AttendID=@AttendID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@Price", OleDbType.Decimal).Value = cUnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = newStuCourseID;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.Parameters.Add("@PaymentID", OleDbType.Integer).Value = 0;
                            cmd.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;
                            cmd.ExecuteNonQuery();
                        }
                        if (pid == 3)
                        {
                            // Package to package: the price comes from the new package; PaymentID
                            // is not in this update, and any existing payment is only re-amounted.
                            decimal cUnitPrice = (decimal)pi.db.getValue(cmd, "Select UnitPrice from StuCourse where StuCourseID=" + newStuCourseID);
                            cmd.CommandText = "Update Attend set AtStateID=@AtStateID,Lessons=@Lessons,Price=@Price,Remark=@Remark,StuCourseID=@StuCourseID,MakeUp=@MakeUp where AttendID=@AttendID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@Price", OleDbType.Decimal).Value = cUnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = newStuCourseID;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;
                            cmd.ExecuteNonQuery();

                            if (PaymentID > 0)
                            {
                                PaymentManager.UpdatePayment(cmd, -cUnitPrice * Lessons, cDateTime.Now.ToString(), (stuType == 0 ? "试听-" : "") + "考勤-" + Rs.Items.GetAtState(AtStateID), true, PaymentID);
                            }
                        }
                    }
                    #endregion
                    #region 未使用其他指定的课时包
                    else
                    {

                        // Package unchanged and set: the package's unit price overrides the Price
                        // argument, e.g. 40 × 1.5 gives 60 and a payment, if any, of -60.
                        if (OldStuCourseID > 0)
                        {
                            decimal cUnitPrice = (decimal)pi.db.getValue(cmd, "Select UnitPrice from StuCourse where StuCourseID=" + OldStuCourseID);

                            cmd.CommandText = "Update Attend set AtStateID=@AtStateID,Lessons=@Lessons,Price=@Price,Remark=@Remark,MakeUp=@MakeUp where AttendID=@AttendID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@Price", OleDbType.Decimal).Value = cUnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;
                            cmd.ExecuteNonQuery();

                            if (PaymentID > 0)
                            {
                                PaymentManager.UpdatePayment(cmd, -cUnitPrice * Lessons, cDateTime.Now.ToString(), (stuType == 0 ? "试听-" : "") + "考勤-" + Rs.Items.GetAtState(AtStateID), true, PaymentID);
                            }
                        }
                        else
                        {
                            // No package on either side: the caller's Price is stored as given,
                            // and any payment is set to its negation.
                            cmd.CommandText = "Update Attend set AtStateID=@AtStateID,Lessons=@Lessons,Price=@Price,Remark=@Remark,MakeUp=@MakeUp where AttendID=@AttendID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@Price", OleDbType.Decimal).Value = Price;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.Parameters.Add("@AttendID", OleDbType.Integer).Value = AttendID;
                            cmd.ExecuteNonQuery();

                            if (PaymentID > 0)
                            {
                                PaymentManager.UpdatePayment(cmd, -Price, cDateTime.Now.ToString(), (stuType == 0 ? "试听-" : "") + "考勤-" + Rs.Items.GetAtState(AtStateID), true, PaymentID);
                            }
                        }
                    }
                    #endregion

                    // Progress is adjusted as old minus new in a single call, so state, lessons
                    // and make-up changes are all reflected without a separate subtract and add.
                    // 课次是否已上（LeStateID）先按改后的考勤重算，学员最近上课日期（StuClass_Edit_Progress 中重算）只看已上的课次
                    ProgressManager.LessonTime_Edit_Progress(cmd, LessonTimeID, OldAtStateID, AtStateID, OldMakeUp, MakeUp);
                    // Held state is recomputed between the two progress edits, so
                    // StuClass_Edit_Progress sees the lesson time's state after this change.
                    ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
                    ProgressManager.StuClass_Edit_Progress(cmd, StuClassID, OldAtStateID, AtStateID, OldLessons, Lessons,OldMakeUp,MakeUp);

                    //重算使用量，包括进度
                    if (newStuCourseID != OldStuCourseID)
                    {
                        // After a switch, both packages are recounted: the new one gains this
                        // row's lessons and the old one loses them.
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, newStuCourseID);
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, OldStuCourseID);
                    }
                    else
                    {
                        StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, OldStuCourseID);
                    }

                    // All repricing, payment and progress changes commit together.
                    tran.Commit();
                }
                catch (OleDbException dberror)
                {
                    tran.Rollback();
                    throw dberror;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }

        }

        /// <summary>
        /// Deletes one attendance row and undoes what inserting it did: its payment, its
        /// student-class and lesson-time progress, its package usage and, when the lesson time is
        /// no longer held, the class course progress. Any exception rolls back.
        /// </summary>
        public static void DeleteAttendTran(int AttendID)
        {
            int id = 0;
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                try
                {
                    // The AttendID is passed to the lock call before anything is read or deleted.
                    db.TimeLock.CallTimeLock(cmd, AttendID, KeyName.AttendID);

                    // pk_lessons is the lesson time's scheduled lessons, read alongside the row's
                    // own charged Lessons so the class can be reduced by the same amount the
                    // insert added.
                    List<Object> consumeInfo = pi.db.getValues(cmd, "Select LessonTime.ClassID,LessonTime.LessonTimeID,Attend.StuClassID, Attend.AtStateID, LessonTime.LessonType, Attend.Lessons,LessonTime.Lessons as pk_lessons, LessonTime.LeStateID,Attend.PaymentID,Attend.StuCourseID,Attend.MakeUp from Attend,LessonTime where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.AttendID=@AttendID", true,
                        pi.db.Param("@AttendID", OleDbType.Integer, AttendID));

                    int ClassID = Convert.ToInt32(consumeInfo[0]);
                    int LessonTimeID = Convert.ToInt32(consumeInfo[1]);
                    int StuClassID = Convert.ToInt32(consumeInfo[2]);
                    int AtStateID = Convert.ToInt32(consumeInfo[3]);
                    int LessonType = Convert.ToInt32(consumeInfo[4]);
                    decimal Lessons = Convert.ToDecimal(consumeInfo[5]);
                    decimal pk_lessons = Convert.ToDecimal(consumeInfo[6]);
                    int LessonTimeLeStateID = Convert.ToInt32(consumeInfo[7]);
                    int PaymentID = Convert.ToInt32(consumeInfo[8]);
                    int StuCourseID = Convert.ToInt32(consumeInfo[9]);
                    int MakeUp = Convert.ToInt32(consumeInfo[10]);
                    id = StuClassID;

                    // A separate payment is removed before the row; package-funded rows have
                    // PaymentID 0 and skip this.
                    if (PaymentID > 0) PaymentManager.DeletePayment(cmd, PaymentID);

                    // The row is deleted before progress is reduced, so the recounts below no
                    // longer see it.
                    cmd.CommandText = "Delete From Attend where AttendID = " + AttendID;
                    cmd.ExecuteNonQuery();

                    // Each subtraction mirrors an addition in the insert path, using the row's
                    // stored state, lesson type, lessons and make-up flag.
                    ProgressManager.StuClass_Sub_Progress(cmd, StuClassID, AtStateID, LessonType, Lessons);
                    ProgressManager.StuClass_Sub_MakeUpProgress(cmd, StuClassID, AtStateID,MakeUp,Lessons);

                    ProgressManager.LessonTime_Sub_Progress(cmd, LessonTimeID, AtStateID);
                    ProgressManager.LessonTime_Sub_MakeUpProgress(cmd, LessonTimeID, MakeUp);
                    
                    //重算使用量，包括进度
                    StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, StuCourseID);

                    // Held state is recounted with the row gone; 0 means no attendance now keeps
                    // the lesson time held.
                    int cStateId = ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
                    if (cStateId == 0)
                    {
                        //最后一个考勤被删了，直接从班级进度减去
                        if (LessonType == 1)
                        {
                            // Mirrors the insert rule: the class loses the lesson time's scheduled
                            // lessons only for LessonType 1.
                            ProgressManager.Class_Sub_CourseProgress(cmd, pk_lessons, ClassID);
                        }
                    }

                    tran.Commit();
                }
                catch (OleDbException ddbe)
                {
                    tran.Rollback();
                    throw ddbe;
                }
                catch (Exception ddbe)
                {
                    tran.Rollback();
                    throw ddbe;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }
        }

        #region 自动处理考勤记录
        /// <summary>
        /// For each lesson time found for the date range and class type, records every student with
        /// no sign-in through its own transaction in absent mode, then flags the lesson time.
        /// Because each student commits separately, a failure part-way leaves earlier students
        /// recorded and the lesson time unflagged.
        /// </summary>
        public static void ExeAutoAbsent(string StartDate, string EndDate, int ClassType)
        {
            DataTable tb = SearchManager.GetAbsentLessonTimes(StartDate, EndDate, ClassType);

            foreach (DataRow lessonRow in tb.Rows)
            {
                int LessonTimeID = (int)lessonRow["LessonTimeID"];
                // Students are listed per lesson time, so only those still without attendance are
                // processed.
                DataTable tbstu = SearchManager.GetNotSignStudent(LessonTimeID);
                foreach (DataRow stuRow in tbstu.Rows)
                {
                    int StuClassID = (int)stuRow["StuClassID"];
                    ExeAutoAttendTran(LessonTimeID, StuClassID, "自动处理", true);
                }

                // Set outside the student transactions, after all of that lesson time's students
                // have been handled.
                pi.db.exc(string.Format("Update LessonTime set ExeAbsent = 1 where LessonTimeID = {0}", LessonTimeID), true);
            }
        }

        /// <summary>
        /// Same loop as ExeAutoAbsent but with Absent false, so students are recorded with state 1
        /// unless on leave; it sets the same ExeAbsent flag afterwards.
        /// </summary>
        public static void ExeAutoAttend(string StartDate, string EndDate, int ClassType)
        {
            DataTable tb = SearchManager.GetAttendLessonTimes(StartDate, EndDate, ClassType);

            foreach (DataRow lessonRow in tb.Rows)
            {
                int LessonTimeID = (int)lessonRow["LessonTimeID"];
                DataTable tbstu = SearchManager.GetNotSignStudent(LessonTimeID);
                foreach (DataRow stuRow in tbstu.Rows)
                {
                    int StuClassID = (int)stuRow["StuClassID"];
                    ExeAutoAttendTran(LessonTimeID, StuClassID, "自动处理", false);
                }

                pi.db.exc(string.Format("Update LessonTime set ExeAbsent = 1 where LessonTimeID = {0}", LessonTimeID), true);
            }
        }

        /// <summary>
        /// Writes one automatic attendance in its own transaction and returns true, including when
        /// the absent mode is switched off for the class. The state is 1, or the absent state when
        /// Absent is true; a leave covering the lesson start overrides both. A student who already
        /// has attendance gets no row, yet the lesson-time and class recounts still run.
        /// </summary>
        public static bool ExeAutoAttendTran(int LessonTimeID, int StuClassID, string Remark, bool Absent)
        {
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                int ClassID = 0;
                int LessonType = 0;
                string StartDate = "";
                decimal Lessons;
                // Defaults stay in place if the lesson-time query returns no row.
                Lessons = default(decimal);
                int ClassType = 0;
                string SetParameters = "";

                int AttendProgress = 1;
                if (Absent)
                {
                    AttendProgress = (int)AttendState.旷课;
                }

                try
                {
                    // Added once, and used by the reader query that follows.
                    cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;

                    cmd.CommandText = "Select \r\n                                            LessonTime.ClassID,\r\n                                            LessonTime.LessonType,\r\n                                            LessonTime.StartDate,\r\n                                            LessonTime.Lessons,\r\n                                            Class.ClassType,\r\n                                            Class.SetParameters,\r\n                                            Class.AutoAbsent \r\n                                            from LessonTime,Class \r\n                                            where LessonTime.ClassID = Class.ClassID \r\n                                            and LessonTime.LessonTimeID = @LessonTimeID";
                    OleDbDataReader dr = cmd.ExecuteReader();
                    // If several rows came back, the last row's values would remain; the join on a
                    // single LessonTimeID is expected to give one.
                    while (dr.Read())
                    {
                        ClassID = (int)dr[0];
                        LessonType = (int)dr[1];
                        StartDate = dr[2].ToString();
                        Lessons = (decimal)dr[3];
                        ClassType = (int)dr[4];
                        SetParameters = dr[5].ToString();
                    }
                    // The reader must be closed before the same command runs another statement.
                    dr.Close();

                    if (Absent)
                    {
                        SignInTimeSet TimeSet = new SignInTimeSet(SetParameters, ClassType);
                        // In absent mode, a class whose settings give AutoAbsent 0 is skipped.
                        // Only a select has run, so returning without commit leaves the database
                        // unchanged.
                        if (TimeSet.AutoAbsent == 0)
                            return true;
                    }

                    //学员ID
                    List<Object> stuinfos = pi.db.getValues(cmd, "Select StudentID,StuType from StuClass where StuClassID=" + StuClassID);
                    int StudentID = (int)stuinfos[0];
                    int StuType = (int)stuinfos[1];

                    #region 如果是请假处理
                    // Leave is looked up for this one student at the lesson start time.
                    DataTable dtLeave = pi.db.getDT(cmd, "Select Leave.StudentID,Leave.Remark \r\n                                        from Leave\r\n                                        where Leave.StudentID=@StudentID\r\n                                        and Leave.StartDate <= @DateAndTime \r\n                                        and Leave.EndDate >= @DateAndTime",false,true,
                        pi.db.Param("@StudentID", OleDbType.Integer, StudentID),
                        pi.db.Param("@DateAndTime", OleDbType.DBTimeStamp, StartDate));

                    // LateCount becomes 1 only when a row is inserted; it is then passed as the
                    // count to the lesson-time progress call below.
                    int LateCount = 0;
                    int MakeUpCount = 0;
                    // The duplicate check is done on the transactional command, so it sees this
                    // transaction's own writes.
                    if (!db.Attend.ExistAttend(cmd, StuClassID, LessonTimeID))
                    {
                        #region 请假时使用请假,否则使用别的方式
                        if (dtLeave.Rows.Count > 0)
                        {
                            AttendProgress = (int)AttendState.请假;
                            Remark = dtLeave.Rows[0]["Remark"].ToString();
                        }
                        #endregion

                        // Charged as user 1; the name is looked up through a call that does not
                        // take this transaction's command.
                        string TrueName = pi.db.getString("select TrueName from Users where UserID=1");
                        StuCourseManager.AttendLessonAndPay consumeinfo = StuCourseManager.AttendLessonInfo(cmd, StuClassID, AttendProgress, Lessons, 1, TrueName);
                        if (consumeinfo.Payed)
                        {
                            int MakeUp = 0;
                            if (StuType == 2 || LessonType == 0)
                            {
                                MakeUp = 1;
                            }

                            // Make-up is counted for the lesson time only for state ids of 3 or
                            // below, the same rule as the batch insert.
                            if (MakeUp == 1 && AttendProgress <= 3) MakeUpCount += 1;

                            // Automatic rows are written with a null sign-on time, because this
                            // value is always empty.
                            string SignUp = "";
                            cmd.CommandText = "Insert into Attend(LessonTimeID,StuClassID,AtStateID,Lessons,SignOn,Price,Remark,PaymentID,StuCourseID,MakeUp)" +
                                              "values(@LessonTimeID,@StuClassID,@AtStateID,@Lessons,@SignOn,@Price,@Remark,@PaymentID,@StuCourseID,@MakeUp)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                            cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                            cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AttendProgress;
                            cmd.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                            cmd.Parameters.Add("@SignOn", OleDbType.DBTimeStamp).Value = string.IsNullOrEmpty(SignUp) ? DBNull.Value : (object)SignUp;
                            cmd.Parameters.Add("@Price", OleDbType.Currency).Value = consumeinfo.UnitPrice * Lessons;
                            cmd.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                            cmd.Parameters.Add("@PaymentID", OleDbType.Integer).Value = consumeinfo.PaymentID;
                            cmd.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = consumeinfo.StuCourseID;
                            cmd.Parameters.Add("@MakeUp", OleDbType.Integer).Value = MakeUp;
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = "Select @@IDENTITY";
                            cmd.Parameters.Clear();
                            // The identity is read right after the insert; it is not used further
                            // here.
                            int AttendID = swq.Data.GetInt32(cmd.ExecuteScalar(), 0);

                            ProgressManager.StuClass_Add_Progress(cmd, StuClassID, AttendProgress, LessonType, Lessons);
                            ProgressManager.StuClass_Add_MakeUpProgress(cmd, StuClassID, AttendProgress, MakeUp, Lessons);
                            ProgressManager.Recount_LastAttendDate(cmd, StuClassID, DateTime.Parse(StartDate));
                            // 与点名相同：记在课时包上的考勤，重算课时包的消耗
                            if (consumeinfo.StuCourseID > 0 && consumeinfo.PaymentID == 0) StuCourseManager.Recount_StuCourse_ConsumeLessons(cmd, consumeinfo.StuCourseID);

                            LateCount++;
                        }
                        #endregion
                    }
                    // Called even when nothing was inserted; it is then given a count of 0.
                    ProgressManager.LessonTime_Add_Progress(cmd, LessonTimeID, AttendProgress, LateCount);
                    ProgressManager.LessonTime_Add_MakeUpProgress(cmd, LessonTimeID, MakeUpCount);

                    ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);

                    // Class progress is recounted in full here, rather than adjusted by the
                    // held-state rule used in the other insert paths.
                    ProgressManager.Recount_ClassProgress(cmd, ClassID);

                    tran.Commit();
                    // True is returned whether or not a row was inserted.
                    return true;
                }
                catch (OleDbException dberror)
                {
                    tran.Rollback();
                    throw dberror;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }
        }

        #endregion

        //补考他班
        public static int OtherSuppleLesson(int StudentID, int LessonTimeID, int StuType, decimal cLessons, decimal cUnitPrice, object cExpiryDate, bool Attend, int StuCourseID,int SchoolID,int UserID)
        {
            // Stays 0; no path assigns it.
            int id = 0;
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                try
                {
                    #region 取基础数据
                    // Reads the target lesson time's class, that class's course, the scheduled
                    // lessons and the class's school.
                    List<Object> lesdts = pi.db.getValues(cmd, "Select LessonTime.ClassID,Class.CourseID,LessonTime.Lessons,Class.SchoolID from LessonTime,Class where LessonTime.ClassID = Class.ClassID and LessonTime.LessonTimeID = " + LessonTimeID);
                    int dClassID = (int)lesdts[0];
                    int dClassCourseID = (int)lesdts[1];
                    decimal dLessons = (decimal)lesdts[2];
                    int dClassSchoolID = (int)lesdts[3];
                    #endregion

                    int StuClassID = 0;

                    // A school id of 0 falls back to the target class's school.
                    if (SchoolID == 0) SchoolID = dClassSchoolID;

                    // Maps each class the student is in to one StuClassID; when the student has
                    // several rows for the same class, the first one read is kept.
                    Dictionary<int, int> dicClass2StuClass = new Dictionary<int, int>();
                    DataTable dtStuClassIDInfo = pi.db.getDT(cmd, "Select StuClassID,ClassID from StuClass where StudentID = " + StudentID);
                    foreach (DataRow drCStuCLassID in dtStuClassIDInfo.Rows)
                    {
                        int DdStuClassID = (int)drCStuCLassID[0];
                        int CClassID = (int)drCStuCLassID[1];
                        if (!dicClass2StuClass.ContainsKey(CClassID))
                        {
                            dicClass2StuClass.Add(CClassID, DdStuClassID);
                        }
                    }

                    // The student is already in the target class: that row is reactivated
                    // (ScStateID 1) and its totals are rewritten instead of adding a new row.
                    if (dicClass2StuClass.ContainsKey(dClassID))
                    {
                        StuClassID = dicClass2StuClass[dClassID];
                        List<Object> stuinfos = pi.db.getValues(cmd, "Select StuClass.StuType,StuCourseID,StuClass.Lessons,StuClass.CourseProgress,StuClass.UnitPrice,StuClass.ScStateID,StuClass.ExpiryDate from StuClass where  StuClass.StuClassID = " + StuClassID);
                        int DstType = (int)stuinfos[0];
                        decimal DsLessons = (decimal)stuinfos[2];
                        decimal DsCourseProgress = (decimal)stuinfos[3];
                        decimal DsUnitPrice = (decimal)stuinfos[4];
                        int DsScStateID = (int)stuinfos[5];
                        object DsExpiryDate = stuinfos[6];

                        #region 覆盖旧班级、课包记录
                        if (StuCourseID > 0)
                        {
                            #region 补正得出真实的总课时数
                            // With a package: for StuType 2, when remaining lessons (total minus
                            // progress) are fewer than requested, the total becomes progress plus
                            // requested. Total 10, progress 9, request 3: 1 < 3, so the total
                            // becomes 12. Otherwise the request is stored as the total as it
                            // stands. StuType 0 or 1 keep the existing total and expiry.
                            switch (StuType)
                            {
                                case 2:
                                    //补课,总数是0或的话使用当前总进度加上录入课时之和
                                    if (DsLessons - DsCourseProgress < cLessons)
                                    {
                                        cLessons = DsCourseProgress + cLessons;
                                    }
                                    break;
                                case 0:
                                case 1:
                                    //尝听和普通班级,总数,价格和过期时间不变
                                    cLessons = DsLessons;
                                    cExpiryDate = DsExpiryDate;
                                    break;
                            }
                            #endregion

                            #region 更新课时包
                            // The row is moved onto the given package, and then the package's
                            // class totals are recounted on the same transaction.
                            pi.db.exc(cmd, "Update StuClass set StuType = " + StuType + ",ScStateID=1"
                                + ",StuCourseID=" + StuCourseID + ",Lessons=@Lessons,ExpiryDate=@ExpiryDate" +
                                " where StuClassID=" + StuClassID,
                              true,
                              pi.db.Param("@Lessons", OleDbType.Decimal, cLessons),
                              pi.db.Param("@ExpiryDate", OleDbType.DBTimeStamp, swq.Data.InputDateTime(cExpiryDate)));

                            //统一重计算
                            StuCourseManager.Recount_StuClassCourse(cmd, StuCourseID, 0, 0);

                            #endregion
                        }
                        else
                        {
                            #region 补正得出真实的总课时数
                            // Without a package, all three student types use the
                            // progress-plus-request rule, and the caller's unit price and expiry
                            // are stored with StuCourseID 0.
                            switch (StuType)
                            {
                                case 0:
                                case 1:
                                case 2:
                                    //尝听,普通班级,补课,总数要大于总进度
                                    if (DsLessons - DsCourseProgress < cLessons)
                                    {
                                        cLessons = DsCourseProgress + cLessons;
                                    }
                                    break;
                            }
                            #endregion

                            #region 更新学员班级信息
                            pi.db.exc(cmd, "Update StuClass set StuType = " + StuType + ",ScStateID=1"
                                + ",StuCourseID=0,Lessons=@Lessons,UnitPrice=@UnitPrice,ExpiryDate=@ExpiryDate" +
                                " where StuClassID=" + StuClassID,
                              true,
                              pi.db.Param("@Lessons", OleDbType.Decimal, cLessons),
                              pi.db.Param("@UnitPrice", OleDbType.Decimal, cUnitPrice),
                              pi.db.Param("@ExpiryDate", OleDbType.DBTimeStamp, swq.Data.InputDateTime(cExpiryDate)));
                            #endregion
                        }
                        #endregion
                    }
                    else
                    {
                        // New enrolment in the target class, active from the start; a positive
                        // request replaces the lesson time's scheduled lessons as the row's total.
                        int cScSate = 1;
                        if (cLessons > 0)
                        {
                            dLessons = cLessons;
                        }
                        int DstType = 1;
                        if (StuCourseID > 0)
                        {
                            // With a package the unit price is stored as 0 and the package is
                            // recounted; without one the caller's unit price is stored.
                            StuClassID = StuClassManager.InsertStuClass(cmd, StuCourseID, cScSate, StudentID, "", StuType, 0, dClassID, "", cDateTime.Now.ToString(), cExpiryDate, 1, dLessons, 1, DstType, "",SchoolID, "", UserID, "");
                            //统一重计算
                            StuCourseManager.Recount_StuClassCourse(cmd, StuCourseID, 0, 0);
                        }
                        else
                        {
                            StuClassID = StuClassManager.InsertStuClass(cmd, StuCourseID, cScSate, StudentID, "", StuType, cUnitPrice, dClassID, "", cDateTime.Now.ToString(), cExpiryDate, 1, dLessons, 1, DstType, "", SchoolID, "", UserID, "");

                        }
                    }


                    // Only when Attend is true is an attendance written for the target lesson
                    // time; an existing row raises an exception, which is not an OleDbException.
                    if (Attend)
                    {
                        //插班考勤,需判断是否存在考勤记录
                        if (VELLEREN.db.IsExist(cmd, "Attend", "StuClassID", StuClassID, "LessonTimeID=" + LessonTimeID))
                        {
                            ErrorManger.Throw("考勤记录已存在。");
                        }

                        List<Object> LessonTimeInfo = VELLEREN.db.getItems(cmd, "Select StartDate, EndDate, Lessons, LeStateID, LessonType from LessonTime where LessonTimeID = " + LessonTimeID);

                        string StartDate = swq.Data.GetString(LessonTimeInfo[0], "");
                        string EndDate = swq.Data.GetString(LessonTimeInfo[1], "");
                        decimal dsLessons = swq.Data.GetDecimal(LessonTimeInfo[2], 0m);
                        int LeStateID = swq.Data.GetInt32(LessonTimeInfo[3], 0);
                        int LessonType = swq.Data.GetInt32(LessonTimeInfo[4], 0);
                        SignItem si = new SignItem();

                        si.LessonTimeID = LessonTimeID;
                        si.StuClassID = StuClassID;
                        // Here make-up depends only on StuType 2, not on the lesson type.
                        si.MakeUp = StuType == 2 ? 1 : 0;
                        si.AtStateID = 1;
                        si.LessonType = LessonType;

                        // cLessons at this point is the value after the adjustments above. The
                        // smaller of it and the scheduled lessons is charged: 0.5 against a
                        // 2-lesson slot charges 0.5.
                        if (cLessons < dsLessons)
                            si.Lessons = cLessons;
                        else
                            si.Lessons = dsLessons;

                        si.StuType = StuType;
                        SignInClass.InsertAttend(cmd, si, cDateTime.Now.ToString(), "插班");
                        // Held state is recomputed once the new attendance is in place.
                        ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
                    }
                    // The enrolment change and the optional attendance commit together.
                    tran.Commit();
                }
                catch (OleDbException dberror)
                {
                    tran.Rollback();
                    throw dberror;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }
            return id;
        }

        #endregion

        public static void FingerFaceLog(int StudentID)
        {
            // Passes StuClassID 0 with a known student, so the lookup below is skipped for any
            // positive StudentID.
            FingerFaceLog(0, StudentID);
        }

        /// <summary>
        /// 设备签到
        /// </summary>
        public static void FingerFaceLog(int StuClassID, int StudentID)
        {
            // Without a student id, the student is taken from the given StuClassID.
            if (StudentID <= 0)
            {
                StudentID = pi.db.getInt("select StudentID from StuClass where StuClassID = " + StuClassID);
            }

            // Reads the student's first row for the fingerprint state, fingerprint code, photo and
            // name.
            DataTable tb = db.Student.GetStudent(StudentID);

            int FingerState = (int)tb.Rows[0]["FingerState"];
            string FingerCode = tb.Rows[0]["FingerCode"].ToString();
            object Photo = tb.Rows[0]["Photo"];
            // The photo is used only when the column holds a byte array; a null or other value
            // skips the face log.
            byte[] Photo2 = (Photo is byte[]) ? (byte[])Photo : null;
            string StudentName = tb.Rows[0]["StudentName"].ToString();

            //指纹记录
            db.Finger.AddFinger(StudentID, FingerState, FingerCode, 1);

            //人脸记录
            if (Photo2 != null)
            {
                // A face entry is added only when photo bytes exist, while the fingerprint entry
                // above is always added.
                db.FaceLog.AddFace(StudentID, 1, StudentName, Photo2, 1);
            }

        }

        /// <summary>
        /// 更新刷卡时间
        /// </summary>
        public static void UpdateAttendDateTran(string DateAndTime, int AttendType, int AttendID)
        {
            // Sets one timestamp on an attendance row: AttendType 1 writes SignOn and any other
            // value writes SignOut. Any exception rolls back and is rethrown.
            using (OleDbConnection cnn = new OleDbConnection(connectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                OleDbTransaction tran = cnn.BeginTransaction();
                cmd.CommandTimeout = tranTimeOut;
                cmd.Transaction = tran;

                try
                {
                    if (AttendType == 1)
                    {
                        pi.db.exc(cmd, "Update Attend set  SignOn = @SignOn where AttendID = @AttendID", true,
                            pi.db.Param("@SignOn", OleDbType.DBTimeStamp, DateAndTime),
                            pi.db.Param("@AttendID", OleDbType.Integer, AttendID));
                    }
                    else
                    {
                        pi.db.exc(cmd, "Update Attend set  SignOut = @SignOut where AttendID = @AttendID", true,
                            pi.db.Param("@SignOut", OleDbType.DBTimeStamp, DateAndTime),
                            pi.db.Param("@AttendID", OleDbType.Integer, AttendID));
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    cmd.Dispose();
                    cnn.Close();
                }
            }
        }
    }
}
