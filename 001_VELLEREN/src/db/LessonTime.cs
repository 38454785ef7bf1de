/*
 * Reads and changes class lesson schedules in the LessonTime table. Most reads share the Fields
 * select and the Between helper, which adds the @Start and @End parameters first. The OLE DB
 * provider binds parameters by position, so every later filter must append its SQL and its
 * parameter in the same order. Writes go through RunTran or exc, and after adding lessons or
 * moving dates they call ProgressManager to recount the class's arranged lessons, end date or
 * students' last attend dates. The fee region selects lessons for pay and writes a computed
 * LessonFee or TALessonFee back to each row, while LessonDegree keeps the older names and hands
 * work to LessonTime and LesssonTimeManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public partial class db
    {
        #region 排课
        /// <summary>
        /// 排课（上课时间）表
        /// </summary>
        public class LessonTime
        {
            /// <summary>
            /// 排课及其班级、教室的字段；直播地址 LiveBroadcast 为上课老师的（员工档案的直播地址，Users.LiveBroadcast）
            /// </summary>
            const string Fields = "Select LessonTime.*, (Select Users.LiveBroadcast from Users where Users.UserID = LessonTime.TeacherID) as LiveBroadcast, Class.ClassName, Class.SchoolID, Class.SchoolName, Class.CourseID, Class.CourseName, Class.ClassType, Class.HeadTeacherID, Class.HeadTeacherName, Class.LessonMinute, Class.SetParameters, Class.TimeRule, Class.CourseProgress, Class.ArrangeLessons, Classroom.ClassroomName from (LessonTime left join Class on LessonTime.ClassID = Class.ClassID) left join Classroom on LessonTime.ClassroomID = Classroom.ClassroomID";

            /// <summary>
            /// 期间条件：StartDate 在 [Start, End] 内
            /// </summary>
            static string Between(string Start, string End, List<OleDbParameter> ps)
            {
                // Both parameters go into ps before any caller adds its own, which is why Between
                // must be called before the other filters. DateTime.Parse throws on empty or
                // non-date text.
                ps.Add(Param("@Start", OleDbType.DBTimeStamp, DateTime.Parse(Start)));
                ps.Add(Param("@End", OleDbType.DBTimeStamp, DateTime.Parse(End)));
                // Both bounds are inclusive, so an End with no time part stops at midnight at the
                // start of that day. Whole-day callers pass 23:59:59 or a day-max time instead.
                return " where LessonTime.StartDate >= @Start and LessonTime.StartDate <= @End";
            }

            /// <summary>
            /// 获取一次排课
            /// </summary>
            public static DataTable GetLessonTime(int LessonTimeID)
            {
                // The left joins keep a lesson whose class or classroom is gone, with nulls in
                // those columns. LiveBroadcast is null when no Users row matches TeacherID.
                return Query(Fields + " where LessonTime.LessonTimeID = @LessonTimeID", Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
            }

            /// <summary>
            /// 校区期间内的排课（校区为 0 时不限），按教室排序：教室周课表把相邻的同一教室的课并为一行
            /// </summary>
            public static DataTable GetLessonTime(string StartDate, string EndDate, int SchoolID)
            {
                // The trailing comma and space let OrderBy sit directly in front of
                // LessonTime.StartDate in the final order by clause.
                return GetLessonTime(StartDate, EndDate, SchoolID, 0, 0, "LessonTime.ClassroomID, ");
            }

            /// <summary>
            /// 校区、老师期间内的排课（为 0 时不限），按老师排序：老师周课表把相邻的同一老师的课并为一行
            /// </summary>
            public static DataTable GetLessonTime(string StartDate, string EndDate, int SchoolID, int TeacherID)
            {
                return GetLessonTime(StartDate, EndDate, SchoolID, TeacherID, 0, "LessonTime.TeacherID, ");
            }

            /// <summary>
            /// 校区、老师、教室期间内的排课（为 0 时不限）
            /// </summary>
            public static DataTable GetLessonTime(string StartDate, string EndDate, int SchoolID, int TeacherID, int ClassroomID)
            {
                return GetLessonTime(StartDate, EndDate, SchoolID, TeacherID, ClassroomID, "");
            }

            /// <summary>
            /// 校区、老师、教室期间内的排课（为 0 时不限），先按 OrderBy（空或以逗号结尾的列）再按上课时间排序
            /// </summary>
            static DataTable GetLessonTime(string StartDate, string EndDate, int SchoolID, int TeacherID, int ClassroomID, string OrderBy)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // Start and End come first in both the SQL and ps. Each optional filter below
                // appends its SQL and its parameter together to keep that order.
                string sql = Fields + Between(StartDate, EndDate, ps);
                // Filtering on Class.SchoolID drops lessons with no matching class, because their
                // left-joined SchoolID is null.
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (TeacherID > 0)
                {
                    // A teacher matches as main teacher or as assistant. The same ID is bound
                    // twice because each placeholder needs its own positional parameter.
                    sql += " and (LessonTime.TeacherID = @TeacherID or LessonTime.AssistantID = @AssistantID)";
                    ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID));
                    ps.Add(Param("@AssistantID", OleDbType.Integer, TeacherID));
                }
                if (ClassroomID > 0) { sql += " and LessonTime.ClassroomID = @ClassroomID"; ps.Add(Param("@ClassroomID", OleDbType.Integer, ClassroomID)); }
                // OrderBy must be empty or end in a comma. For example, "LessonTime.TeacherID, "
                // gives order by LessonTime.TeacherID, LessonTime.StartDate.
                return Query(sql + " order by " + OrderBy + "LessonTime.StartDate", ps.ToArray());
            }

            /// <summary>
            /// 校区期间内的排课，按上课时间排序
            /// </summary>
            public static DataTable GetLessonTime_time(string StartDate, string EndDate, int SchoolID)
            {
                return GetLessonTime(StartDate, EndDate, SchoolID, 0, 0);
            }

            /// <summary>
            /// 按创建方式（-1 为不限）取校区、老师期间内的排课
            /// </summary>
            public static DataTable GetLessonTime_CreateType(string StartDate, string EndDate, int SchoolID, int TeacherID, int CreateType)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string sql = Fields + Between(StartDate, EndDate, ps);
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                // Unlike GetLessonTime, this matches only the main teacher, not the assistant.
                if (TeacherID > 0) { sql += " and LessonTime.TeacherID = @TeacherID"; ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID)); }
                // A CreateType of -1, or any negative value, skips this filter; values of 0 and
                // above select that creation type.
                if (CreateType >= 0) { sql += " and LessonTime.CreateType = @CreateType"; ps.Add(Param("@CreateType", OleDbType.Integer, CreateType)); }
                return Query(sql + " order by LessonTime.StartDate", ps.ToArray());
            }

            /// <summary>
            /// 班级期间内的排课
            /// </summary>
            public static DataTable GetLessonTime_ForClass(string StartDate, string EndDate, int ClassID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // @ClassID is added after Between's two parameters, matching its place at the end
                // of the where clause.
                string sql = Fields + Between(StartDate, EndDate, ps) + " and LessonTime.ClassID = @ClassID";
                ps.Add(Param("@ClassID", OleDbType.Integer, ClassID));
                return Query(sql + " order by LessonTime.StartDate", ps.ToArray());
            }

            /// <summary>
            /// 学员期间内的排课（StuClassID 为 0 时为学员全部在读的选班）
            /// </summary>
            public static DataTable GetLessonTime_ForStuClass(string StartDate, string EndDate, int StudentID, int StuClassID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // The inner join with StuClass gives one row per lesson for each of the student's
                // enrolments, and only enrolments with ScStateID 1 count. The parameter order is
                // Start, End, StudentID, then the optional StuClassID.
                string sql = "Select LessonTime.*, Class.ClassName, Class.SchoolName, Classroom.ClassroomName, StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName from ((LessonTime inner join StuClass on LessonTime.ClassID = StuClass.ClassID) left join Class on LessonTime.ClassID = Class.ClassID) left join Classroom on LessonTime.ClassroomID = Classroom.ClassroomID"
                    + Between(StartDate, EndDate, ps) + " and StuClass.StudentID = @StudentID and StuClass.ScStateID = 1";
                ps.Add(Param("@StudentID", OleDbType.Integer, StudentID));
                // A StuClassID of 0 or below keeps all of the student's enrolments that have
                // ScStateID 1.
                if (StuClassID > 0) { sql += " and StuClass.StuClassID = @StuClassID"; ps.Add(Param("@StuClassID", OleDbType.Integer, StuClassID)); }
                return Query(sql + " order by LessonTime.StartDate", ps.ToArray());
            }

            /// <summary>
            /// 学员的上课记录（起止日期为空时不限）；Attended 为 true 时只取学员已有考勤的课，带上考勤（a_ 开头的列）
            /// </summary>
            public static DataTable GetLessonTime_All(int StudentID, string StartDate, string EndDate, bool Attended)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // There is no ScStateID filter here, so lessons from every enrolment the student
                // has had are returned. With Attended set, the Attend inner join keeps only
                // lessons that have an attendance row for that enrolment, and the attendance
                // columns come back prefixed with a_.
                string sql = "Select LessonTime.LessonTimeID, LessonTime.Subject, LessonTime.ClassID, LessonTime.StartDate, LessonTime.EndDate, LessonTime.Lessons, LessonTime.LessonType, LessonTime.FactCount, LessonTime.TeacherID, ISNULL(LessonTime.TeacherName, '') as TeacherName, ISNULL(LessonTime.AssistantID, 0) as AssistantID, ISNULL(LessonTime.AssistantName, '') as AssistantName, LessonTime.ClassroomID, LessonTime.VideoUrl, ISNULL(LessonTime.Remark, '') as Remark, Class.ClassName, StuClass.StuClassID"
                    + (Attended ? ", Attend.AtStateID as a_AtStateID, Attend.Lessons as a_Lessons, Attend.SignOn as a_SignOn, Attend.SignOut as a_SignOut, Attend.Price as a_Price, Attend.Remark as a_Remark" : "")
                    + " from ((LessonTime inner join StuClass on LessonTime.ClassID = StuClass.ClassID) left join Class on LessonTime.ClassID = Class.ClassID)"
                    + (Attended ? " inner join Attend on Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID" : "") + " where StuClass.StudentID = @StudentID";
                ps.Add(Param("@StudentID", OleDbType.Integer, StudentID));
                DateTime d;
                // An empty or non-date StartDate or EndDate is skipped rather than throwing, so
                // both bounds are optional. The end bound is the midnight after EndDate, compared
                // with <, so the whole end day is included.
                if (DateTime.TryParse(StartDate, out d)) { sql += " and LessonTime.StartDate >= @Start"; ps.Add(Param("@Start", OleDbType.DBTimeStamp, d)); }
                if (DateTime.TryParse(EndDate, out d)) { sql += " and LessonTime.StartDate < @End"; ps.Add(Param("@End", OleDbType.DBTimeStamp, d.Date.AddDays(1))); }
                // Newest lessons come first here, unlike the schedule queries.
                return Query(sql + " order by LessonTime.StartDate desc", ps.ToArray());
            }

            /// <summary>
            /// 学员期间内的课表
            /// </summary>
            public static DataTable GetLessonTime_fast(string StartDate, string EndDate, int StudentID)
            {
                // Same as GetLessonTime_ForStuClass with StuClassID 0, which covers every current
                // enrolment.
                return GetLessonTime_ForStuClass(StartDate, EndDate, StudentID, 0);
            }

            /// <summary>
            /// 学员某一选班期间内的课表
            /// </summary>
            public static DataTable GetLessonTime_fast_forStuClass(string StartDate, string EndDate, int StudentID, int StuClassID)
            {
                return GetLessonTime_ForStuClass(StartDate, EndDate, StudentID, StuClassID);
            }

            /// <summary>
            /// 校区期间内的课表（校区为 0 时不限）
            /// </summary>
            public static DataTable GetLessonTime_fast_forSchool(string StartDate, string EndDate, int SchoolID)
            {
                // Gives the same result as GetLessonTime_time.
                return GetLessonTime(StartDate, EndDate, SchoolID, 0, 0);
            }

            /// <summary>
            /// 老师（或助教）期间内的课表
            /// </summary>
            public static DataTable GetLessonTime_fast(string StartDate, string EndDate, int SchoolID, int TeacherID)
            {
                return GetLessonTime(StartDate, EndDate, SchoolID, TeacherID, 0);
            }

            /// <summary>
            /// 某天要上课的学员（选班状态为 ScStateID），供上课提醒
            /// </summary>
            public static DataTable GetLessonTime_Today(DateTime Day, int ScStateID)
            {
                // The time part of Day is dropped, and the range runs from midnight up to the next
                // midnight, exclusive. For example, Day at 15:30 covers 00:00 to just before 00:00
                // the next day. The inner join with Student drops enrolments whose student row is
                // missing, and the query returns one row per lesson per enrolment in that state.
                return Query("Select LessonTime.LessonTimeID, LessonTime.ClassID, LessonTime.StartDate, LessonTime.EndDate, LessonTime.Lessons, LessonTime.TeacherID, LessonTime.TeacherName, Class.ClassName, Class.SchoolID, Class.SchoolName, Classroom.ClassroomName, StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName, Student.Phone, Student.SignInSMS from (((LessonTime inner join StuClass on LessonTime.ClassID = StuClass.ClassID) inner join Student on StuClass.StudentID = Student.StudentID) left join Class on LessonTime.ClassID = Class.ClassID) left join Classroom on LessonTime.ClassroomID = Classroom.ClassroomID where LessonTime.StartDate >= @Start and LessonTime.StartDate < @End and StuClass.ScStateID = @ScStateID order by LessonTime.StartDate",
                    Param("@Start", OleDbType.DBTimeStamp, Day.Date),
                    Param("@End", OleDbType.DBTimeStamp, Day.Date.AddDays(1)),
                    Param("@ScStateID", OleDbType.Integer, ScStateID));
            }

            /// <summary>
            /// 班级的全部排课
            /// </summary>
            public static DataTable GetLessonTimes(int ClassID)
            {
                return Query(Fields + " where LessonTime.ClassID = @ClassID order by LessonTime.StartDate", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 校区期间内的排课；SortType 0 按教室、1 按老师、2 按班级（月课表的三种排法），其它按上课时间
            /// </summary>
            public static DataTable GetLessonTimes(string StartDate, string EndDate, int SchoolID, int SortType)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string sql = Fields + Between(StartDate, EndDate, ps);
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                // The sort columns are IDs, so rows are grouped by classroom, teacher or class but
                // not ordered by name.
                sql += SortType == 0 ? " order by LessonTime.ClassroomID, LessonTime.StartDate" : SortType == 1 ? " order by LessonTime.TeacherID, LessonTime.StartDate" : SortType == 2 ? " order by LessonTime.ClassID, LessonTime.StartDate" : " order by LessonTime.StartDate";
                return Query(sql, ps.ToArray());
            }

            /// <summary>
            /// 校区某天的排课
            /// </summary>
            public static DataTable GetLessonTimes_sc(DateTime Day, int SchoolID)
            {
                // Day at 15:30 becomes 00:00:00 to 23:59:59 of the same day. Both are turned into
                // strings and parsed back by Between under the current culture.
                return GetLessonTime(Day.Date.ToString(), Day.Date.AddDays(1).AddSeconds(-1).ToString(), SchoolID, 0, 0);
            }

            /// <summary>
            /// 老师某天的排课
            /// </summary>
            public static DataTable GetLessonTimes_t(DateTime Day, int TeacherID)
            {
                // Uses the same day window as GetLessonTimes_sc, with TeacherID matching the main
                // teacher or the assistant and no school filter.
                return GetLessonTime(Day.Date.ToString(), Day.Date.AddDays(1).AddSeconds(-1).ToString(), 0, TeacherID, 0);
            }

            /// <summary>
            /// 班级今天以前的排课数（分页时定位到今天）
            /// </summary>
            public static int GetTodayLDTopCount(int ClassID)
            {
                // Counts lessons that start before today's midnight, so a lesson earlier today is
                // not counted. The result is the zero-based position of the first lesson from
                // today onwards when the class's lessons are listed by StartDate.
                return getInt("Select count(*) from LessonTime where ClassID = @ClassID and StartDate < @Today", true,
                    Param("@ClassID", OleDbType.Integer, ClassID), Param("@Today", OleDbType.DBTimeStamp, DateTime.Today));
            }

            /// <summary>
            /// 老师在期间内已有的排课（时间冲突）
            /// </summary>
            public static DataTable Conflict(int TeacherID, string StartDate, string EndDate)
            {
                // Two intervals overlap when each starts before the other ends, so touching
                // lessons do not conflict: an existing 09:00 to 10:00 lesson is not returned for a
                // 10:00 to 11:00 range. Parameters are bound in SQL order: TeacherID, AssistantID,
                // End, Start.
                return Query(Fields + " where (LessonTime.TeacherID = @TeacherID or LessonTime.AssistantID = @AssistantID) and LessonTime.StartDate < @End and LessonTime.EndDate > @Start order by LessonTime.StartDate",
                    Param("@TeacherID", OleDbType.Integer, TeacherID),
                    Param("@AssistantID", OleDbType.Integer, TeacherID),
                    Param("@End", OleDbType.DBTimeStamp, DateTime.Parse(EndDate)),
                    Param("@Start", OleDbType.DBTimeStamp, DateTime.Parse(StartDate)));
            }

            /// <summary>
            /// 学员在读班级与要选的班级的上课时间冲突
            /// </summary>
            public static DataTable Conflict(int StudentID, int ClassID, bool AllDate)
            {
                return Conflict(StudentID, ClassID, null, AllDate);
            }

            /// <summary>
            /// 学员在读班级与要选的班级（ClassID 及以逗号分隔的 Selects）的上课时间冲突；AllDate 为 false 时只看今后的课
            /// </summary>
            public static DataTable Conflict(int StudentID, int ClassID, string Selects, bool AllDate)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                List<string> marks = new List<string>();
                List<int> ids = new List<int>();
                // ClassID and every ID parsed from Selects are collected once each, skipping
                // blanks, non-numbers and values of 0 or below. For example, ClassID 3 with
                // Selects "5, x,,3,7" gives 3, 5, 7.
                if (ClassID > 0) ids.Add(ClassID);
                if (!string.IsNullOrEmpty(Selects))
                    foreach (string s in Selects.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int id;
                        if (int.TryParse(s.Trim(), out id) && id > 0 && !ids.Contains(id)) ids.Add(id);
                    }
                // Table a holds lessons of the classes the student is in now (ScStateID 1), and
                // table b holds lessons of the candidate classes. The condition a.ClassID <>
                // b.ClassID stops a class from clashing with itself when the student is already in
                // it. Overlap is strict, so back-to-back lessons do not clash.
                string sql = "Select a.LessonTimeID, a.ClassID, ca.ClassName, a.StartDate, a.EndDate, b.LessonTimeID as ConflictLessonTimeID, b.ClassID as ConflictClassID, cb.ClassName as ConflictClassName, b.StartDate as ConflictStartDate, b.EndDate as ConflictEndDate from LessonTime a, LessonTime b, Class ca, Class cb where a.ClassID = ca.ClassID and b.ClassID = cb.ClassID and a.ClassID <> b.ClassID and a.StartDate < b.EndDate and b.StartDate < a.EndDate and a.ClassID in (Select ClassID from StuClass where StudentID = @StudentID and ScStateID = 1)";
                ps.Add(Param("@StudentID", OleDbType.Integer, StudentID));
                // With no candidate class, the query still runs with a false condition and returns
                // an empty table with the usual columns rather than null.
                if (ids.Count == 0) return Query(sql + " and 1 = 0", ps.ToArray());
                foreach (int id in ids)
                {
                    // Placeholders are numbered @C0, @C1 and so on, in step with their parameters.
                    // These follow @StudentID in ps, just as they follow it in the SQL.
                    marks.Add("@C" + marks.Count);
                    ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
                }
                sql += " and b.ClassID in (" + string.Join(",", marks.ToArray()) + ")";
                // When AllDate is false, only candidate lessons starting from now count; lessons
                // of the student's current classes are not limited by date.
                if (!AllDate) { sql += " and b.StartDate >= @Now"; ps.Add(Param("@Now", OleDbType.DBTimeStamp, DateTime.Now)); }
                return Query(sql + " order by a.StartDate", ps.ToArray());
            }

            /// <summary>
            /// 学员选这个班级是否有上课时间冲突
            /// </summary>
            public static bool IsConflict(int StudentID, int ClassID, bool AllDate)
            {
                // A single clashing pair of lessons is enough to make this true.
                return Conflict(StudentID, ClassID, null, AllDate).Rows.Count > 0;
            }

            /// <summary>
            /// 按排课参数表（StartDate、EndDate、Lessons、TeacherID、TeacherName、AssistantID、AssistantName、ClassroomID、Subject）为班级批量排课，计为已排课时
            /// </summary>
            public static void InsertLessonTimeTran(int ClassID, DataTable Lessons, int UserID)
            {
                // The method returns nothing, so RunTran's result is discarded.
                RunTran(Comm =>
                {
                    // Each row of Lessons becomes one lesson on the shared command. The StartDate,
                    // EndDate, Lessons and TeacherID cells must be convertible, since Convert
                    // throws on DBNull.
                    foreach (DataRow dr in Lessons.Rows)
                    {
                        // The assistant is kept only when the cell holds a boxed int above 0.
                        // DBNull, 0, or a value of another numeric type sets both AssistantID and
                        // AssistantName to DBNull.
                        object aid = dr["AssistantID"];
                        // 教室须存在（参数行的教室改为“请选择”即 0 的不收），如 LesssonTimeManager.InsertLessonTimeTran
                        new ConstraintManager.ExistForeignKey(Comm).ClassroomID = swq.Data.GetInt32(dr["ClassroomID"], 0);
                        LesssonTimeManager.InsertLessonTime(Comm, ClassID, dr["Subject"].ToString(), dr["StartDate"].ToString(), dr["EndDate"].ToString(), Convert.ToDecimal(dr["Lessons"]), 1,
                            Convert.ToInt32(dr["TeacherID"]), dr["TeacherName"].ToString(),
                            aid is int && (int)aid > 0 ? aid : DBNull.Value, aid is int && (int)aid > 0 ? dr["AssistantName"] : DBNull.Value,
                            swq.Data.GetInt32(dr["ClassroomID"], 0), "", DBNull.Value, DBNull.Value, UserID, 0, 0);
                    }
                    // The recounts run once, after all inserts and on the same command, so they
                    // see every new lesson.
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);
                    return true;
                });
            }

            /// <summary>
            /// 修改排课的主题与备注
            /// </summary>
            public static void UpdateLessonTimeTran(string Subject, string Remark, int LessonTimeID)
            {
                // Runs as a single statement without RunTran. Subject is sent as a parameter sized
                // 200 characters and Remark as one sized 500.
                exc("Update LessonTime set Subject = @Subject, Remark = @Remark where LessonTimeID = @LessonTimeID",
                    Param("@Subject", OleDbType.VarWChar, 200, Subject), Param("@Remark", OleDbType.VarWChar, 500, Remark), Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
            }

            /// <summary>
            /// 修改排课的主题、备注与视频地址
            /// </summary>
            public static void UpdateLessonTimeTran(string Subject, string Remark, string VideoUrl, int LessonTimeID)
            {
                // Same as the overload above, with VideoUrl added, also sized 500.
                exc("Update LessonTime set Subject = @Subject, Remark = @Remark, VideoUrl = @VideoUrl where LessonTimeID = @LessonTimeID",
                    Param("@Subject", OleDbType.VarWChar, 200, Subject), Param("@Remark", OleDbType.VarWChar, 500, Remark), Param("@VideoUrl", OleDbType.VarWChar, 500, VideoUrl), Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
            }

            /// <summary>
            /// 把排课改到另一天（时刻不变），并重算班级结课日期与已点名学员的最近上课日期；排课时间锁锁定的课不能改，同 LesssonTimeManager 的修改与删除
            /// </summary>
            public static void UpdateLessonTimeDateTran(string ToDate, int LessonTimeID)
            {
                // ToDate is parsed before RunTran, so a bad date throws before anything is read;
                // its time part is dropped.
                DateTime day = DateTime.Parse(ToDate).Date;
                RunTran(Comm =>
                {
                    List<object> v = getValues(Comm, "Select StartDate, EndDate, ClassID from LessonTime where LessonTimeID = @LessonTimeID", true, Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                    // An unknown LessonTimeID leaves everything unchanged, and the lambda returns
                    // false.
                    if (v.Count == 0) return false;
                    // The time lock is checked on the same command before anything is written.
                    TimeLock.CallTimeLock(Comm, LessonTimeID, KeyName.LessonTimeID);
                    DateTime s = Convert.ToDateTime(v[0]), e = Convert.ToDateTime(v[1]);
                    // Start keeps its time of day on the new date, and End stays the same number
                    // of days after Start. A lesson from 19:00 on day D to 01:00 on D+1, moved to
                    // day X, then runs from 19:00 on X to 01:00 on X+1.
                    exc(Comm, "Update LessonTime set StartDate = @StartDate, EndDate = @EndDate where LessonTimeID = @LessonTimeID", true,
                        Param("@StartDate", OleDbType.DBTimeStamp, day + s.TimeOfDay),
                        Param("@EndDate", OleDbType.DBTimeStamp, day.AddDays((e.Date - s.Date).Days) + e.TimeOfDay),
                        Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                    // The class end date is recounted after the new dates are written, so the
                    // recount sees them.
                    ProgressManager.Recount_ClassEndDate(Comm, Convert.ToInt32(v[2]));
                    // Each enrolment with attendance for this lesson gets its last attend date
                    // recounted, once per distinct StuClassID.
                    foreach (DataRow dr in getDT(Comm, "Select distinct StuClassID from Attend where LessonTimeID = @LessonTimeID", false, true, Param("@LessonTimeID", OleDbType.Integer, LessonTimeID)).Rows)
                        ProgressManager.Recount_LastAttendDate(Comm, Convert.ToInt32(dr[0]));
                    return true;
                });
            }

            /// <summary>
            /// 设置排课的创建方式（同意学员约课时由 2 改为 0，约课页不再显示为待审）
            /// </summary>
            public static void SetCreateTypeState(int LessonTimeID, int CreateTypeState)
            {
                // Writes the value as given, with no check that the lesson exists.
                exc("Update LessonTime set CreateType = @CreateType where LessonTimeID = @LessonTimeID",
                    Param("@CreateType", OleDbType.Integer, CreateTypeState), Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
            }

            /// <summary>
            /// 重算班级已排课时（ProgressManager.Recount_ArrangeLessons）
            /// </summary>
            public static void accArrangeLessons(OleDbCommand Comm, int ClassID)
            {
                // Takes the caller's command, so the recount runs as part of the caller's own
                // statements.
                ProgressManager.Recount_ArrangeLessons(Comm, ClassID);
            }

            /// <summary>
            /// 重算班级结课日期（ProgressManager.Recount_ClassEndDate）
            /// </summary>
            public static void accClassEndDate(OleDbCommand Comm, int ClassID)
            {
                ProgressManager.Recount_ClassEndDate(Comm, ClassID);
            }

            #region 课酬结算（Finance/EditLesson）
            /// <summary>
            /// 要结算课酬的排课：所选班级（ClassIDs 为逗号分隔的班号）在期间内（含结束日当天）的课，老师、助教大于 0 时只取其课，
            /// 课时类型与上课状态为 -1 时不限；带助教 AssistantID、人次 FactCount、班级的每课时提成 ClassLessonFee、助教每课时提成 ClassTALessonFee 与这次课的消耗学费 Fee
            /// </summary>
            public static DataTable CreateLessonFee(string ClassIDs, int TeacherID, int AssistantID, string StartDate, string EndDate, int LessonType, int LeStateID)
            {
                // Returns null, not an empty table, when ClassIDs fails swq.Tools.StrIntArray.
                // Callers must check for null before passing the result to SetLessonFee.
                if (!swq.Tools.StrIntArray(ClassIDs)) return null;
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // Fee is the sum of Attend.Price for the lesson. It is null when the lesson has no
                // attendance rows, and Dec later reads that as 0. The inner join with Class drops
                // lessons that have no class.
                string sql = "Select LessonTime.LessonTimeID, LessonTime.Lessons, LessonTime.FactCount, LessonTime.AssistantID, Class.LessonFee as ClassLessonFee, Class.TALessonFee as ClassTALessonFee,"
                    + " (Select sum(Attend.Price) from Attend where Attend.LessonTimeID = LessonTime.LessonTimeID) as Fee"
                    + " from LessonTime inner join Class on LessonTime.ClassID = Class.ClassID"
                    + Between(StartDate, swq.Tools.GetDayMaxTime(EndDate), ps) + " and LessonTime.ClassID in (" + IdParams(ClassIDs, ps) + ")";
                // Parameter order follows the SQL: Start, End, the class ID parameters from
                // IdParams, then each optional filter below in turn.
                if (TeacherID > 0) { sql += " and LessonTime.TeacherID = @TeacherID"; ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID)); }
                if (AssistantID > 0) { sql += " and LessonTime.AssistantID = @AssistantID"; ps.Add(Param("@AssistantID", OleDbType.Integer, AssistantID)); }
                // A LessonType or LeStateID of -1 skips that filter, and a TeacherID or
                // AssistantID of 0 skips theirs. The teacher filter here matches the main teacher
                // only.
                if (LessonType >= 0) { sql += " and LessonTime.LessonType = @LessonType"; ps.Add(Param("@LessonType", OleDbType.Integer, LessonType)); }
                if (LeStateID >= 0) { sql += " and LessonTime.LeStateID = @LeStateID"; ps.Add(Param("@LeStateID", OleDbType.Integer, LeStateID)); }
                return Query(sql, ps.ToArray());
            }

            /// <summary>
            /// 把每次课算出的课酬记入排课：To 为 1 时记老师的 LessonFee，2 时记助教的 TALessonFee，其他两者都记；没有助教（AssistantID 为空或 0）的课助教课酬记 0
            /// </summary>
            static void SetFee(DataTable dt, int To, Func<DataRow, decimal> Fee, Func<DataRow, decimal> TAFee)
            {
                // Rows are updated one at a time with separate exc calls; the DataTable itself is
                // not changed.
                foreach (DataRow dr in dt.Rows)
                {
                    OleDbParameter id = Param("@LessonTimeID", OleDbType.Integer, Convert.ToInt32(dr["LessonTimeID"]));
                    // Fees are rounded by Math.Round to 2 places, which rounds halves to even:
                    // 12.345 becomes 12.34 and 12.355 becomes 12.36.
                    if (To != 2)
                        exc("Update LessonTime set LessonFee = @LessonFee where LessonTimeID = @LessonTimeID", Param("@LessonFee", OleDbType.Currency, Math.Round(Fee(dr), 2)), id);
                    if (To != 1)
                        exc("Update LessonTime set TALessonFee = @TALessonFee where LessonTimeID = @LessonTimeID", Param("@TALessonFee", OleDbType.Currency, Dec(dr["AssistantID"]) > 0 ? Math.Round(TAFee(dr), 2) : 0m),
                            Param("@LessonTimeID", OleDbType.Integer, Convert.ToInt32(dr["LessonTimeID"])));
                }
            }

            static decimal Dec(object o)
            {
                // Both null and DBNull read as 0, so a missing lesson count, class rate or
                // attendance fee gives a fee of 0.
                return o == null || o is DBNull ? 0 : Convert.ToDecimal(o);
            }

            /// <summary>
            /// 固定课时的课酬：课时 × 老师每课时课酬 LessonFee，助教为课时 × TALessonFee
            /// </summary>
            public static void SetLessonFee(DataTable dt, decimal LessonFee, decimal TALessonFee, int To)
            {
                // For example, a lesson counting 1.5 lessons, with LessonFee 80 and TALessonFee
                // 30, stores 120.00 and, if it has an assistant, 45.00.
                SetFee(dt, To, dr => Dec(dr["Lessons"]) * LessonFee, dr => Dec(dr["Lessons"]) * TALessonFee);
            }

            /// <summary>
            /// 按班级的每课时提成：课时 × 班级的 LessonFee，助教为课时 × 班级的 TALessonFee
            /// </summary>
            public static void SetLessonFee(DataTable dt, int To)
            {
                // Each lesson uses its own class's rates, so one call can price lessons of several
                // classes differently; a null class rate gives 0.
                SetFee(dt, To, dr => Dec(dr["Lessons"]) * Dec(dr["ClassLessonFee"]), dr => Dec(dr["Lessons"]) * Dec(dr["ClassTALessonFee"]));
            }

            /// <summary>
            /// 每次课的课酬：每次课固定 C
            /// </summary>
            public static void SetLessonFee(DataTable dt, int To, decimal C)
            {
                // Teacher and assistant both receive C per lesson, whatever the Lessons or
                // FactCount, subject to the assistant check in SetFee.
                SetFee(dt, To, dr => C, dr => C);
            }

            /// <summary>
            /// 梯度 1：每次课不超过 A 人为 B，超过的每人加 C（EasyAnalyzer 的梯度单价，不封顶）
            /// </summary>
            public static void SetLessonFee(DataTable dt, int To, int A, int B, decimal C)
            {
                // FactCount goes through Convert.ToInt32, which throws on DBNull, so every row
                // needs a head count. Teacher and assistant get the same tier price.
                Func<DataRow, decimal> f = dr => EasyAnalyzer.TeacherLessons.TierPrice(Convert.ToInt32(dr["FactCount"]), A, B, C, 0);
                SetFee(dt, To, f, f);
            }

            /// <summary>
            /// 梯度 2：每次课不超过 C0 人为 C1，超过的每人加 C2，最高 C3（C3 为 0 时不限）
            /// </summary>
            public static void SetLessonFee(DataTable dt, int To, int C0, decimal C1, decimal C2, decimal C3)
            {
                // Same shape as tier 1, but the base price and the per-head increase are decimals
                // C1 and C2, and C3 is passed as TierPrice's last argument.
                Func<DataRow, decimal> f = dr => EasyAnalyzer.TeacherLessons.TierPrice(Convert.ToInt32(dr["FactCount"]), C0, C1, C2, C3);
                SetFee(dt, To, f, f);
            }

            /// <summary>
            /// 按消耗学费提成：这次课学员考勤的消耗学费 × 比例 P（同 EasyAnalyzer 的提成）
            /// </summary>
            public static void SetLessonFee_P(DataTable dt, int To, decimal P)
            {
                // For example, attendance fees summing to 600 with P of 0.1 give 60.00. A lesson
                // with no attendance has a null Fee and gets 0.
                Func<DataRow, decimal> f = dr => Dec(dr["Fee"]) * P;
                SetFee(dt, To, f, f);
            }
            #endregion
        }
        #endregion

        #region 排课（旧名）
        /// <summary>
        /// 排课的旧名：LessonDegree 即 LessonTime 表（库中的 LessonDegree 视图见 App_Data/12-class.sql）
        /// </summary>
        public class LessonDegree : LessonTime
        {
            /// <summary>
            /// 获取一次排课（带 LessonDegreeID、ToLessonDegreeID 列）
            /// </summary>
            public static DataTable GetLessonDegree(int LessonDegreeID)
            {
                // Reads the LessonDegree view rather than the LessonTime table, so the row carries
                // the view's columns plus ClassroomName, with no Class fields joined.
                return Query("Select LessonDegree.*, Classroom.ClassroomName from LessonDegree left join Classroom on LessonDegree.ClassroomID = Classroom.ClassroomID where LessonDegree.LessonDegreeID = @LessonDegreeID",
                    Param("@LessonDegreeID", OleDbType.Integer, LessonDegreeID));
            }

            /// <summary>
            /// 班级的排课，分页
            /// </summary>
            public static DataTable GetLessonDegree(ref VirtualRecord record, int ClassID)
            {
                // Builds its own connection and command for Pager.accRecord, which receives record
                // by reference. The connection is disposed when the using block ends, after
                // accRecord returns.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand("Select LessonDegree.*, Classroom.ClassroomName from LessonDegree left join Classroom on LessonDegree.ClassroomID = Classroom.ClassroomID where LessonDegree.ClassID = @ClassID order by LessonDegree.StartDate", Conn);
                    Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                    return Pager.accRecord(Comm, record);
                }
            }

            /// <summary>
            /// 按排课参数表批量排课（表中无 TeacherName 时按 TeacherID 取老师姓名）
            /// </summary>
            public static void InsertLessonDegreeTran(int ClassID, DataTable Lessons, int UserID)
            {
                // The caller's table is changed in place: a missing TeacherName column is added
                // and filled row by row, before and outside the insert's RunTran.
                if (!Lessons.Columns.Contains("TeacherName"))
                {
                    Lessons.Columns.Add("TeacherName", typeof(string));
                    // Each row costs one GetValue lookup, and Convert.ToString turns a null result
                    // into an empty string.
                    foreach (DataRow dr in Lessons.Rows)
                        dr["TeacherName"] = Convert.ToString(GetValue("Users", "TrueName", "UserID", dr["TeacherID"]));
                }
                InsertLessonTimeTran(ClassID, Lessons, UserID);
            }

            /// <summary>
            /// 添加一次排课（LesssonTimeManager.InsertLessonTimeTran，助教为 0 时不设）
            /// </summary>
            public static bool InsertLessonDegreeTran(int ClassID, string Subject, string StartDate, string EndDate, int Lessons, int LessonType, int TeacherID,
                int AssistantID, string AssistantName, int ClassroomID, string Remark, object Place, object ToLessonDegreeID, int UserID)
            {
                // The teacher name is always looked up from Users, and AssistantName becomes
                // DBNull whenever AssistantID is 0 or below.
                return LesssonTimeManager.InsertLessonTimeTran(ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID,
                    Convert.ToString(GetValue("Users", "TrueName", "UserID", TeacherID)),
                    AssistantID > 0 ? (object)AssistantID : DBNull.Value, AssistantID > 0 ? (object)AssistantName : DBNull.Value,
                    ClassroomID, Remark, Place, ToLessonDegreeID, UserID, 0, 0);
            }

            /// <summary>
            /// 修改一次排课（LesssonTimeManager.UpdateLessonTimeTran）
            /// </summary>
            public static bool UpdateLessonDegreeTran(int ClassID, string Subject, string StartDate, string EndDate, int Lessons, int LessonType, int TeacherID,
                int AssistantID, string AssistantName, int ClassroomID, string Remark, object Place, object ToLessonDegreeID, int UserID, int LessonDegreeID)
            {
                LesssonTimeManager.UpdateLessonTimeTran(ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID,
                    Convert.ToString(GetValue("Users", "TrueName", "UserID", TeacherID)),
                    AssistantID > 0 ? (object)AssistantID : DBNull.Value, AssistantID > 0 ? (object)AssistantName : DBNull.Value,
                    ClassroomID, Remark, Place, ToLessonDegreeID, UserID, LessonDegreeID);
                // Returns true whenever the manager call completes without throwing.
                return true;
            }

            /// <summary>
            /// 修改排课的主题与备注
            /// </summary>
            public static void UpdateLessonDegreeTran(string Subject, string Remark, int LessonDegreeID)
            {
                // LessonDegreeID is passed as the LessonTimeID, since both name the same row.
                UpdateLessonTimeTran(Subject, Remark, LessonDegreeID);
            }

            /// <summary>
            /// 删除班级全部未上课的排课
            /// </summary>
            public static void DeleteLessonDegreesTran(int ClassID)
            {
                LesssonTimeManager.DeleteLessonTimesTran(ClassID, false);
            }

            /// <summary>
            /// 删除一次排课
            /// </summary>
            public static void DeleteLessonDegreeTran(int ClassID, int LessonDegreeID)
            {
                LesssonTimeManager.DeleteLessonTimeTran(ClassID, LessonDegreeID);
            }
        }
        #endregion
    }
}
