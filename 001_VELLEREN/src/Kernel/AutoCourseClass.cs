/*
 * Generates a class timetable from weekly slot parameters, and either writes it to the LessonTime
 * table or returns it for a clash check. AutoCourse and cacheCourse first run the same checks on
 * teacher, assistant and classroom IDs. They then expand the parameter rows into dated lessons
 * through GetLessonDates or GetAllLessonDates, which walk forward day by day past cached holidays
 * until the requested hours or the end date are reached. AutoCourse checks the class's remaining
 * hours and inserts every generated row through InsertLessonTime inside one transaction,
 * recounting class totals before commit. Conflict builds the unsaved timetable with cacheCourse,
 * merges it with stored lessons in the same rooms and school, and reports stored lessons that
 * overlap in a room.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using static VELLEREN.swq;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// Holds only static members; every method takes its inputs as parameters and AutoCourse opens
    /// its own connection per call, so no schedule state is kept between calls.
    /// </summary>
    public class AutoCourseClass
    {
        /// <summary>
        /// Copied from db when the type is first used, so a later change to db.ConnectionString is
        /// not seen by this class.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout on the single command that carries the whole AutoCourse
        /// transaction, so it bounds each statement run on it, not the transaction as a whole.
        /// </summary>
        private static int tranTimeOut = db.TranTimeOut;

        #region 排课

        /// <summary>
        /// 排课
        /// </summary>
        public static bool AutoCourse(DataTable dtParams,string startDate,string endDate,decimal Lessons,int UserID,int ClassID)
        {
            // Each dtParams row is one weekly slot: TeacherID and ClassroomID must be integers (a
            // DBNull there fails the cast before the > 0 check), while a null AssistantID is read
            // as 0 and skipped. All of this validation runs before any connection is opened.
            if (dtParams == null || dtParams.Rows.Count == 0)
            {
                ErrorManger.Throw("请设置排课参数数据集。");
            }

            // Distinct ID sets used only for the existence checks further down; assistants go into
            // the same set as teachers.
            StringID teachers = new StringID();
            StringID classrooms = new StringID();

            foreach (DataRow dr in dtParams.Rows)
            {
                int TeacherID = (int)dr["TeacherID"];
                int AssistantID = Data.GetInt32(dr["AssistantID"], 0);
                int ClassroomID = (int)dr["ClassroomID"];

                if (TeacherID > 0)
                {
                    if (!teachers.Items.Contains(TeacherID))
                    {
                        teachers.Items.Add(TeacherID);
                    }
                }
                else
                {
                    ErrorManger.Throw("老师不能为空。");
                }

                if (AssistantID > 0)
                {
                    if (!teachers.Items.Contains(AssistantID))
                    {
                        teachers.Items.Add(AssistantID);
                    }
                }

                if (ClassroomID > 0)
                {
                    if (!classrooms.Items.Contains(ClassroomID))
                    {
                        classrooms.Items.Add(ClassroomID);
                    }
                }
                else
                {
                    ErrorManger.Throw("教室不能为空。");
                }
            }

            // A row that passes the checks above always adds its teacher and classroom, so these
            // sets are empty only when no row passed.
            if (teachers.Items.Count == 0)
            {
                ErrorManger.Throw("员工参数不存在。");
            }
            if (classrooms.Items.Count == 0)
            {
                ErrorManger.Throw("教室参数不存在。");
            }

            // dtParams must also carry Week, PeriodTimeName, Lessons, Subject, TeacherName and
            // AssistantName columns, which GetLessonDates reads. An empty result, for example from
            // Lessons of 0 or an end date before the first usable slot, stops here before the
            // database is touched.
            DataTable dtClasstime = GetLessonDates(dtParams, startDate, endDate, Lessons);
            if (dtClasstime == null || dtClasstime.Rows.Count == 0)
            {
                ErrorManger.Throw("没有成功生成排课参数数据集，请检查排课参数。");
            }

            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();

                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = conn;

                // Every read, check, insert and recount below goes through Comm, so all of them
                // belong to this one transaction and become visible only at Commit.
                OleDbTransaction tran = conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;

                try
                {
                    // The two selected columns are read back as cps[0] (Lessons) and cps[1]
                    // (ArrangeLessons); both casts below need decimal column values.
                    List<object> cps = db.getValues(Comm, "Select Lessons,ArrangeLessons from Class where ClassID = @ClassID", true,
                    db.Param("@ClassID", OleDbType.Integer, ClassID));
                    if (cps.Count == 0)
                    {
                        ErrorManger.Throw("班级不存在。");
                    }

                    // sub is the class's still unscheduled hours, and the request may exceed it by
                    // up to one hour. Example: total 40, arranged 30 gives sub 10; Lessons 11
                    // passes because 10 + 1 is not below 11, while Lessons 12 is rejected.
                    decimal sub = (decimal)cps[0] - (decimal)cps[1];
                    if (sub + 1m < Lessons)
                    {
                        ErrorManger.Throw("课时设置过大。");
                    }

                    // The collected teacher, assistant and classroom IDs go to ExistForeignKey on
                    // the same transactional command, before any LessonTime row is written.
                    ConstraintManager.ExistForeignKey efk = new ConstraintManager.ExistForeignKey(Comm);
                    efk.User(teachers);
                    efk.Classroom(classrooms);

                    // Each generated row becomes one LessonTime insert with LessonType 1, empty
                    // Remark, null Place and ToLessonTimeID, CreateType 0 and StudentID 0. The
                    // identity InsertLessonTime returns is not used here, and the dates go in as
                    // the ToString text of the DateTime cells.
                    for (int i = 0; i < dtClasstime.Rows.Count; i++)
                    {
                        InsertLessonTime(Comm, ClassID,
                            dtClasstime.Rows[i]["Subject"].ToString(),
                            dtClasstime.Rows[i]["StartDate"].ToString(),
                            dtClasstime.Rows[i]["EndDate"].ToString(),
                            (decimal)dtClasstime.Rows[i]["Lessons"], 1,
                            (int)dtClasstime.Rows[i]["TeacherID"],
                            (string)dtClasstime.Rows[i]["TeacherName"],
                            dtClasstime.Rows[i]["AssistantID"],
                            dtClasstime.Rows[i]["AssistantName"],
                            (int)dtClasstime.Rows[i]["ClassroomID"],
                            "",
                            Convert.DBNull,
                            Convert.DBNull,
                            UserID,
                            0,
                            0);
                    }

                    //更新已排课时
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);
                    //更新班级排课结束时间
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);

                    // Commit comes only after both recounts, so the inserted lessons and the class
                    // totals are saved together or not at all.
                    tran.Commit();
                    return true;
                }
                catch (OleDbException ex)
                {
                    // Only an OleDbException leads to an explicit Rollback before rethrowing; any
                    // other exception leaves through finally without Commit.
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs on every exit path; the using block then disposes the connection as
                    // well.
                    Comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 添加上课时间
        /// </summary>
        private static int InsertLessonTime(OleDbCommand Comm, int ClassID, string Subject, string StartDate, string EndDate,
            decimal Lessons, int LessonType, int TeacherID, string TeacherName, object AssistantID, object AssistantName,
            int ClassroomID, string Remark, object Place, object ToLessonTimeID, int UserID, int CreateType, int StudentID)
        {
            // Called repeatedly on one shared command, so CommandText and Parameters are
            // overwritten on each call instead of a new command being built.
            Comm.CommandText = @"Insert into LessonTime(ClassID,Subject,StartDate,EndDate,Lessons,LessonType,TeacherID,TeacherName,AssistantID,AssistantName,ClassroomID,Remark,Place,ToLessonTimeID,UserID,DateAndTime,CreateType,StudentID)values(@ClassID,@Subject,@StartDate,@EndDate,@Lessons,@LessonType,@TeacherID,@TeacherName,@AssistantID,@AssistantName,@ClassroomID,@Remark,@Place,@ToLessonTimeID,@UserID,@DateAndTime,@CreateType,@StudentID)";

            // OleDb binds parameters by position, not by name, so the Add calls must stay in the
            // same order as the placeholders in the values list; Clear first drops the previous
            // call's parameters.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@Subject", OleDbType.VarChar, 100).Value = Subject;
            Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@LessonType", OleDbType.Integer).Value = LessonType;
            Comm.Parameters.Add("@TeacherID", OleDbType.Integer).Value = TeacherID;
            Comm.Parameters.Add("@TeacherName", OleDbType.VarChar, 150).Value = TeacherName;
            // AssistantID and AssistantName arrive as object so a DBNull from the generated row
            // can be passed through unchanged.
            Comm.Parameters.Add("@AssistantID", OleDbType.Integer).Value = AssistantID;
            Comm.Parameters.Add("@AssistantName", OleDbType.VarChar, 150).Value = AssistantName;
            Comm.Parameters.Add("@ClassroomID", OleDbType.Integer).Value = ClassroomID;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 100).Value = Remark;
            Comm.Parameters.Add("@Place", OleDbType.Integer).Value = Place;
            Comm.Parameters.Add("@ToLessonTimeID", OleDbType.Integer).Value = ToLessonTimeID;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            // The creation stamp is taken from cDateTime.Now at insert time and passed as a
            // string.
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
            Comm.Parameters.Add("@CreateType", OleDbType.Integer).Value = CreateType;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

            Comm.ExecuteNonQuery();
            // Runs on the same command and transaction as the insert. The identity it generated
            // is returned.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            return Data.GetInt32(Comm.ExecuteScalar(), 0);
        }

        /// <summary>
        /// 获取上课时间
        /// </summary>
        private static DataTable GetLessonDates(DataTable dataSource,string startDate, string endDate, decimal Lessons)
        {
            // Expands weekly slot rows into dated lesson rows, one day at a time from startDate,
            // until the summed Lessons reaches the request or the day reaches the end cutoff.
            // Requests over 1000 hours are refused before any work.
            if (Lessons > 1000)
            {
                ErrorManger.Throw("一次不得超过1000课时。");
            }

            // Holidays are matched against fistDate.Date, so a cached holiday only matches if its
            // time part is midnight.
            List<DateTime> Holidays = swq.Cache.GetHoliday();

            // The walk starts on the startDate day itself; fistDate keeps startDate's time, but
            // only its date part is used to build slot times below.
            DateTime fistDate = Convert.ToDateTime(startDate);
            DateTime endTime = DateTime.MaxValue;
            // A blank result from GetDayMaxTime leaves endTime at DateTime.MaxValue, so the walk
            // is then bounded only by the lesson count.
            endDate = swq.Tools.GetDayMaxTime(endDate);
            if (!string.IsNullOrEmpty(endDate.Trim())) endTime = DateTime.Parse(endDate);
            decimal ls = 0;
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("StartDate", typeof(System.DateTime));
            dtResult.Columns.Add("EndDate", typeof(System.DateTime));
            dtResult.Columns.Add("Lessons", typeof(System.Decimal));
            dtResult.Columns.Add("TeacherID", typeof(System.Int32));
            dtResult.Columns.Add("TeacherName", typeof(System.String));
            dtResult.Columns.Add("AssistantID", typeof(System.Int32));
            dtResult.Columns.Add("AssistantName", typeof(System.String));
            dtResult.Columns.Add("ClassroomID", typeof(System.Int32));
            dtResult.Columns.Add("Subject", typeof(System.String));
            // Counts days walked since startDate, holidays included, so Week = -4 rows match on
            // the first day and on every second day after it.
            int weekCount = 0; //序号
            while (ls < Lessons)
            {
                if (fistDate >= endTime) break;

                if (!Holidays.Contains(fistDate.Date))
                {
                    // Slots are picked by a DataTable filter on the Week column: the DayOfWeek
                    // number (Sunday 0 to Saturday 6), plus -2 on even day-of-month dates or -3 on
                    // odd ones. Example: a Wednesday on the 14th gives "Week=3 or Week = -2", with
                    // "or Week = -4" added when weekCount is even.
                    int week = (short)(fistDate.DayOfWeek);
                    string weekFilter = "Week=" + week + " or Week = " + (fistDate.Day % 2 == 0 ? -2 : -3);
                    if (weekCount % 2 == 0)
                    {
                        weekFilter += " or Week = -4";
                    }
                    // Keys is rebuilt for each day, so duplicate detection only spans slots on the
                    // same date.
                    List<int> Keys = new List<int>();

                    foreach (DataRow dr in dataSource.Select(weekFilter))
                    {
                        // PeriodTimeName is split by swq.Tools.SplitTime into a start part [0] and
                        // an end part [1], each appended to the day's short date string and parsed
                        // back later, so both depend on the current culture's date format.
                        string newStartDate = fistDate.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[0];
                        string newEndDate = fistDate.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[1];

                        // Only slots starting strictly after startDate are used, so on the first
                        // day any slot at or before startDate's time is skipped.
                        if (DateTime.Parse(startDate) < DateTime.Parse(newStartDate))
                        {
                            DataRow nrow = dtResult.NewRow();
                            nrow["StartDate"] = newStartDate;
                            nrow["EndDate"] = newEndDate;
                            nrow["Lessons"] = (decimal)dr["Lessons"];
                            nrow["TeacherID"] = dr["TeacherID"];
                            nrow["TeacherName"] = dr["TeacherName"];
                            nrow["AssistantID"] = dr["AssistantID"];
                            nrow["AssistantName"] = dr["AssistantName"];
                            nrow["ClassroomID"] = dr["ClassroomID"];
                            nrow["Subject"] = dr["Subject"];
                            // The key hashes the slot start together with the fixed endDate
                            // string, so within one day a second slot with the same start time is
                            // dropped even if its teacher or classroom differs.
                            int Key = (newStartDate + endDate).GetHashCode();
                            if (!Keys.Contains(Key))
                            {
                                dtResult.Rows.Add(nrow);
                                // ls can overshoot the request because each slot's hours are added
                                // whole: with 2-hour slots and Lessons 3, rows are added until ls
                                // is 4.
                                ls += (decimal)nrow["Lessons"];
                                if (ls >= Lessons) break;
                                Keys.Add(Key);
                            }
                        }
                    }
                }
                // The day advances whether or not it was a holiday or had matching slots.
                fistDate = fistDate.AddDays(1);
                weekCount++;
            }
            return dtResult;
        }

        /// <summary>
        /// 获取上课时间
        /// </summary>
        private static DataTable GetAllLessonDates(DataTable dataSource, string startDate, string endDate, decimal Lessons)
        {
            // Same walk as GetLessonDates, but the result also carries ClassroomName and every
            // matching slot is kept, including several starting at the same time on one day;
            // dataSource must therefore have a ClassroomName column.
            if (Lessons > 1000)
            {
                ErrorManger.Throw("一次不得超过1000课时。");
            }

            List<DateTime> Holidays = swq.Cache.GetHoliday();

            DateTime fistDate = Convert.ToDateTime(startDate);
            DateTime endTime = DateTime.MaxValue;
            endDate = swq.Tools.GetDayMaxTime(endDate);
            if (!string.IsNullOrEmpty(endDate.Trim())) endTime = DateTime.Parse(endDate);
            decimal ls = 0;
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("StartDate", typeof(System.DateTime));
            dtResult.Columns.Add("EndDate", typeof(System.DateTime));
            dtResult.Columns.Add("Lessons", typeof(System.Decimal));
            dtResult.Columns.Add("TeacherID", typeof(System.Int32));
            dtResult.Columns.Add("TeacherName", typeof(string));
            dtResult.Columns.Add("AssistantID", typeof(System.Int32));
            dtResult.Columns.Add("AssistantName", typeof(System.String));
            dtResult.Columns.Add("ClassroomID", typeof(System.Int32));
            dtResult.Columns.Add("ClassroomName", typeof(string));
            dtResult.Columns.Add("Subject", typeof(System.String));
            int weekCount = 0; //序号
            while (ls < Lessons)
            {
                if (fistDate >= endTime) break;

                if (!Holidays.Contains(fistDate.Date))
                {
                    int week = (short)(fistDate.DayOfWeek);
                    string weekFilter = "Week=" + week + " or Week = " + (fistDate.Day % 2 == 0 ? -2 : -3);
                    if (weekCount % 2 == 0)
                    {
                        weekFilter += " or Week = -4";
                    }

                    foreach (DataRow dr in dataSource.Select(weekFilter))
                    {
                        string newStartDate = fistDate.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[0];
                        string newEndDate = fistDate.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[1];

                        if (DateTime.Parse(startDate) < DateTime.Parse(newStartDate))
                        {
                            DataRow nrow = dtResult.NewRow();
                            nrow["StartDate"] = newStartDate;
                            nrow["EndDate"] = newEndDate;
                            nrow["Lessons"] = (decimal)dr["Lessons"];
                            nrow["TeacherID"] = dr["TeacherID"];
                            nrow["TeacherName"] = dr["TeacherName"];
                            nrow["AssistantID"] = dr["AssistantID"];
                            nrow["AssistantName"] = dr["AssistantName"];
                            nrow["ClassroomID"] = dr["ClassroomID"];
                            nrow["ClassroomName"] = dr["ClassroomName"];
                            nrow["Subject"] = dr["Subject"];
                            // With no same-start check, two rooms booked for one period both
                            // appear, which lets Conflict test each room.
                            dtResult.Rows.Add(nrow);
                            ls += (decimal)nrow["Lessons"];
                            if (ls >= Lessons) break;
                        }
                    }
                }
                fistDate = fistDate.AddDays(1);
                weekCount++;
            }
            return dtResult;
        }

        /// <summary>
        /// 获取所有课表
        /// </summary>
        public static DataTable cacheCourse(DataTable dtParams, string startDate, string endDate, decimal Lessons)
        {
            // Applies the same parameter checks as AutoCourse and returns the generated timetable
            // without opening a connection or writing anything.
            if (dtParams == null || dtParams.Rows.Count == 0)
            {
                ErrorManger.Throw("请设置排课参数数据集。");
            }

            StringID teachers = new StringID();
            StringID classrooms = new StringID();

            foreach (DataRow dr in dtParams.Rows)
            {
                int TeacherID = (int)dr["TeacherID"];
                int AssistantID = Data.GetInt32(dr["AssistantID"], 0);
                int ClassroomID = (int)dr["ClassroomID"];

                if (TeacherID > 0)
                {
                    if (!teachers.Items.Contains(TeacherID))
                    {
                        teachers.Items.Add(TeacherID);
                    }
                }
                else 
                {
                    ErrorManger.Throw("老师不能为空。");
                }

                if (AssistantID > 0)
                {
                    if (!teachers.Items.Contains(AssistantID))
                    {
                        teachers.Items.Add(AssistantID);
                    }
                }

                if (ClassroomID > 0)
                {
                    if (!classrooms.Items.Contains(ClassroomID))
                    {
                        classrooms.Items.Add(ClassroomID);
                    }
                }
                else
                {
                    ErrorManger.Throw("教室不能为空。");
                }
            }

            if (teachers.Items.Count == 0)
            {
                ErrorManger.Throw("员工参数不存在。");
            }
            if (classrooms.Items.Count == 0)
            {
                ErrorManger.Throw("教室参数不存在。");
            }

            // Uses GetAllLessonDates, so the returned rows include ClassroomName and keep slots
            // that share a start time.
            DataTable dtClasstime = GetAllLessonDates(dtParams, startDate, endDate, Lessons);
            if (dtClasstime == null || dtClasstime.Rows.Count == 0)
            {
                ErrorManger.Throw("没有成功生成排课参数数据集，请检查排课参数。");
            }

            return dtClasstime;
        }

        /// <summary>
        /// 冲突检测
        /// </summary>
        public static DataTable Conflict(int type, DataTable dtParams, string startDate, string endDate, decimal Lessons,int SchoolID)
        {
            // type 0 returns the merged stored and proposed lessons in full, sorted by classroom
            // and start; any other value returns only stored lessons that overlap another lesson
            // in the same room.
            bool eq = type == 0 ? true : false;
            DataTable dtConflict = cacheCourse(dtParams, startDate, endDate, Lessons);
            // Collects the rooms the proposal uses so the query below loads stored lessons for
            // those rooms only; classrooms.Ids is placed directly into the IN list.
            StringID classrooms = new StringID();
            foreach (DataRow dr in dtConflict.Rows)
            {
                int ClassroomID = (int)dr["ClassroomID"];
                if (!classrooms.Items.Contains(ClassroomID)) classrooms.Items.Add(ClassroomID);
            }


            // An empty proposal returns null, not an empty table.
            if (dtConflict.Rows.Count == 0) return null;

            //课表
            string sql= @"
                        Select 
                        LessonTime.*,
                        Classroom.ClassroomName,
                        Class.ClassName

                        from LessonTime,Class,Classroom
                        where 
                        LessonTime.ClassID = Class.ClassID
                        and LessonTime.ClassroomID = Classroom.ClassroomID
                        and LessonTime.StartDate >= @StartDate
                        and LessonTime.EndDate <= @EndDate
                        and Class.SchoolID = @SchoolID
                        and LessonTime.ClassroomID in (" + classrooms.Ids + @")
                        order by LessonTime.StartDate asc";
            // The window runs from the first generated row's StartDate to the last generated row's
            // EndDate; rows are generated in day order, so these come from the first and last
            // scheduled days.
            DataTable dtLesson = db.getDT(sql, true, true,
                db.Param("@StartDate", OleDbType.DBTimeStamp, dtConflict.Rows[0]["StartDate"].ToString()),
                db.Param("@EndDate", OleDbType.DBTimeStamp, dtConflict.Rows[dtConflict.Rows.Count - 1]["EndDate"].ToString()),
                db.Param("@SchoolID", OleDbType.Integer, SchoolID));

            DataTable dtData = new DataTable();
            dtData.Columns.Add("ClassID", typeof(int));
            dtData.Columns.Add("ClassName", typeof(string));
            dtData.Columns.Add("LessonTimeID", typeof(int));
            dtData.Columns.Add("Subject", typeof(string));
            dtData.Columns.Add("StartDate", typeof(DateTime));
            dtData.Columns.Add("EndDate", typeof(DateTime));
            dtData.Columns.Add("TeacherID", typeof(int));
            dtData.Columns.Add("TeacherName", typeof(string));
            dtData.Columns.Add("ClassroomID", typeof(int));
            dtData.Columns.Add("ClassroomName", typeof(string));
            dtData.Columns.Add("LessonType", typeof(int));
            dtData.Columns.Add("LeStateID", typeof(int));
            // LessonTimeID is the key, so each lesson enters the merged table once; stored lessons
            // keep their database IDs.
            dtData.PrimaryKey = new DataColumn[] { dtData.Columns["LessonTimeID"] };
            foreach (DataRow dr in dtLesson.Rows)
            {
                DataRow nr = dtData.NewRow();
                nr["ClassID"] = dr["ClassID"];
                nr["ClassName"] = dr["ClassName"];
                nr["LessonTimeID"] = dr["LessonTimeID"];
                nr["Subject"] = dr["Subject"];
                nr["StartDate"] = dr["StartDate"];
                nr["EndDate"] = dr["EndDate"];
                nr["TeacherID"] = dr["TeacherID"];
                nr["TeacherName"] = dr["TeacherName"];
                nr["ClassroomID"] = dr["ClassroomID"];
                nr["ClassroomName"] = dr["ClassroomName"];
                nr["LessonType"] = dr["LessonType"];
                nr["LeStateID"] = dr["LeStateID"];
                dtData.Rows.Add(nr);
            }

            //临时课表
            int i = 0;
            // Proposed lessons get IDs 0, -1, -2 and so on, which stay clear of positive stored
            // IDs and let the check further down tell the two kinds apart. They have no ClassID or
            // ClassName; LessonType is set to 1, matching AutoCourse's inserts, and LeStateID to
            // 0.
            foreach (DataRow dr in dtConflict.Rows)
            {
                DataRow nr = dtData.NewRow();
                nr["LessonTimeID"] = i;
                nr["Subject"] = dr["Subject"];
                nr["StartDate"] = dr["StartDate"];
                nr["EndDate"] = dr["EndDate"];
                nr["TeacherID"] = dr["TeacherID"];
                nr["TeacherName"] = dr["TeacherName"];
                nr["ClassroomID"] = dr["ClassroomID"];
                nr["ClassroomName"] = dr["ClassroomName"];
                nr["LessonType"] = 1;
                nr["LeStateID"] = 0;
                dtData.Rows.Add(nr);
                i--;
            }

            //返回结果
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("ClassID", typeof(int));
            dtResult.Columns.Add("ClassName", typeof(string));
            dtResult.Columns.Add("LessonTimeID", typeof(int));
            dtResult.Columns.Add("Subject", typeof(string));
            dtResult.Columns.Add("StartDate", typeof(DateTime));
            dtResult.Columns.Add("EndDate", typeof(DateTime));
            dtResult.Columns.Add("TeacherID", typeof(int));
            dtResult.Columns.Add("TeacherName", typeof(string));
            dtResult.Columns.Add("ClassroomID", typeof(int));
            dtResult.Columns.Add("ClassroomName", typeof(string));
            dtResult.Columns.Add("LessonType", typeof(int));
            dtResult.Columns.Add("LeStateID", typeof(int));
            dtResult.PrimaryKey = new DataColumn[] { dtResult.Columns["LessonTimeID"] };
            // Sorting by classroom and then start puts same-room lessons next to each other, so
            // each row is compared with the earlier lesson in its room that ends latest.
            DataRow[] drs = dtData.Select("", "ClassroomID asc, StartDate asc");
            // dlast holds, for the current classroom, the row seen so far with the latest end.
            DataRow dlast = null;
            foreach (DataRow dr in drs)
            {
                // In type 0 mode every row is copied in sorted order and the overlap logic below
                // is skipped.
                if (eq == true)
                {
                    DataRow nr = dtResult.NewRow();
                    nr["ClassID"] = dr["ClassID"];
                    nr["ClassName"] = dr["ClassName"];
                    nr["LessonTimeID"] = dr["LessonTimeID"];
                    nr["Subject"] = dr["Subject"];
                    nr["StartDate"] = dr["StartDate"];
                    nr["EndDate"] = dr["EndDate"];
                    nr["TeacherID"] = dr["TeacherID"];
                    nr["TeacherName"] = dr["TeacherName"];
                    nr["ClassroomID"] = dr["ClassroomID"];
                    nr["ClassroomName"] = dr["ClassroomName"];
                    nr["LessonType"] = dr["LessonType"];
                    nr["LeStateID"] = dr["LeStateID"];
                    dtResult.Rows.Add(nr);
                    continue;
                }

                if (dlast != null)
                {
                    int ClassroomID = (int)dr["ClassroomID"];
                    DateTime thisStart = (DateTime)dr["StartDate"];
                    DateTime thisEnd = (DateTime)dr["EndDate"];
                    DateTime lastStart = (DateTime)dlast["StartDate"];
                    DateTime lastEnd = (DateTime)dlast["EndDate"];

                    // Overlap test against dlast: this lesson starts inside [lastStart, lastEnd)
                    // or ends inside (lastStart, lastEnd]. Example: with last 09:00-10:00, a
                    // 09:30-10:30 lesson starts inside it and clashes, while 10:00-11:00 only
                    // touches the end and does not.
                    if ((thisStart >= lastStart && thisStart < lastEnd) || (thisEnd > lastStart && thisEnd <= lastEnd))
                    {
                        // Needed because dlast can still be the last row of the previous classroom
                        // when the first row of a new room arrives.
                        if ((int)dlast["ClassroomID"] == ClassroomID)
                        {
                            // Only stored lessons are reported: the current row if its ID is above
                            // zero, otherwise dlast if that one is stored. A clash between two
                            // proposed lessons adds nothing, and Find keeps a stored lesson from
                            // being added twice.
                            if ((int)dr["LessonTimeID"] > 0)
                            {
                                if (dtResult.Rows.Find(dr["LessonTimeID"]) == null)
                                {
                                    DataRow nr = dtResult.NewRow();
                                    nr["ClassID"] = dr["ClassID"];
                                    nr["ClassName"] = dr["ClassName"];
                                    nr["LessonTimeID"] = dr["LessonTimeID"];
                                    nr["Subject"] = dr["Subject"];
                                    nr["StartDate"] = dr["StartDate"];
                                    nr["EndDate"] = dr["EndDate"];
                                    nr["TeacherID"] = dr["TeacherID"];
                                    nr["TeacherName"] = dr["TeacherName"];
                                    nr["ClassroomID"] = dr["ClassroomID"];
                                    nr["ClassroomName"] = dr["ClassroomName"];
                                    nr["LessonType"] = dr["LessonType"];
                                    nr["LeStateID"] = dr["LeStateID"];
                                    dtResult.Rows.Add(nr);
                                }
                            }
                            else
                            {
                                if ((int)dlast["LessonTimeID"] > 0)
                                {
                                    if (dtResult.Rows.Find(dlast["LessonTimeID"]) == null)
                                    {
                                        DataRow nr = dtResult.NewRow();
                                        nr["ClassID"] = dlast["ClassID"];
                                        nr["ClassName"] = dlast["ClassName"];
                                        nr["LessonTimeID"] = dlast["LessonTimeID"];
                                        nr["Subject"] = dlast["Subject"];
                                        nr["StartDate"] = dlast["StartDate"];
                                        nr["EndDate"] = dlast["EndDate"];
                                        nr["TeacherID"] = dlast["TeacherID"];
                                        nr["TeacherName"] = dlast["TeacherName"];
                                        nr["ClassroomID"] = dlast["ClassroomID"];
                                        nr["ClassroomName"] = dlast["ClassroomName"];
                                        nr["LessonType"] = dlast["LessonType"];
                                        nr["LeStateID"] = dlast["LeStateID"];
                                        dtResult.Rows.Add(nr);
                                    }
                                }
                            }
                        }
                    }
                }

                // dlast moves to the current row on a new classroom or when this row ends later,
                // so a long lesson keeps being compared. Example: A 09:00-12:00, B 10:00-11:00, C
                // 11:30-12:30 in one room; B ends before A so dlast stays A, and C is then found
                // to clash with A.
                if (dlast == null || (int)dlast["ClassroomID"] != (int)dr["ClassroomID"] || (DateTime)dr["EndDate"] > (DateTime)dlast["EndDate"])
                {
                    dlast = dr;
                }
            }

            // Rows keep the classroom-then-start order of drs.
            return dtResult;
        }

        #endregion

    }
}
