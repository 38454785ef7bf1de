/*
 * Queries and maintains Class rows, plus the StuClass, Student and LessonTime rows that depend on
 * them. Most lookups start from the shared Fields select and append " and …" filters with matching
 * OleDb parameters, where 0 or a negative id means no filter, and ClassStateWhere adds the
 * date-based state test. Results come from Query or, for paged lists, PageQuery. Writes run inside
 * RunTran, and the Comm overloads InsertClass and DeleteClass let a caller include those steps in
 * its own transaction. Inserting checks for a duplicate ClassID and deleting checks for enrolments
 * before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 班级状态的条件：1 未开课，2 上课中，3 已结课，4 未结课；其它为全部
        /// </summary>
        internal static string ClassStateWhere(int StateID, List<OleDbParameter> ps, DateTime Now)
        {
            // Each case adds its parameters to ps at the moment its clause is returned, because
            // OleDb matches parameters by position and the caller appends the clause after the
            // parameters already in ps; using Now twice needs separate @Now and @Now2 entries.
            switch (StateID)
            {
                // State 1 is a class not yet started, e.g. StartDate tomorrow at 09:00 while Now
                // is today.
                case 1:
                    ps.Add(Param("@Now", OleDbType.DBTimeStamp, Now));
                    return " and Class.StartDate > @Now";
                case 2:
                    ps.Add(Param("@Now", OleDbType.DBTimeStamp, Now));
                    ps.Add(Param("@Now2", OleDbType.DBTimeStamp, Now));
                    // A null EndDate counts as still running, so an open-ended class that has
                    // started is state 2 and never state 3; state 3 needs an EndDate before Now,
                    // and a null EndDate fails that comparison.
                    return " and Class.StartDate <= @Now and (Class.EndDate is null or Class.EndDate >= @Now2)";
                case 3:
                    ps.Add(Param("@Now", OleDbType.DBTimeStamp, Now));
                    return " and Class.EndDate < @Now";
                case 4:
                    ps.Add(Param("@Now", OleDbType.DBTimeStamp, Now));
                    // State 4 covers every class that has not ended, started or not, since
                    // StartDate is not tested: a null EndDate or one at or after Now.
                    return " and (Class.EndDate is null or Class.EndDate >= @Now)";
                // Any other StateID adds no clause and no parameter, so every class passes.
                default:
                    return "";
            }
        }

        #region 班级
        /// <summary>
        /// 班级表
        /// </summary>
        public class Class
        {
            /// <summary>
            /// 班级列表所读的字段（含科目系列、科目的计量单位 UnitID、教室座位数）
            /// </summary>
            const string Fields = "Select Class.*, Course.CourseTypeID, CourseType.CourseTypeName, Course.UnitID, Course.UnitName, Classroom.Seating from ((Class left join Course on Class.CourseID = Course.CourseID) left join CourseType on Course.CourseTypeID = CourseType.CourseTypeID) left join Classroom on Class.ClassroomID = Classroom.ClassroomID";

            /// <summary>
            /// 获取班级信息
            /// </summary>
            public static DataTable GetClass(int ClassID)
            {
                // An unknown ClassID gives an empty table; the left joins in Fields keep a class
                // whose course, course type or classroom is missing, with those columns null.
                return Query(Fields + " where Class.ClassID = @ClassID", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 按班号查找校区的班级（校区为 0 时不限）
            /// </summary>
            public static DataTable GetClass(int ClassID, int SchoolID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@ClassID", OleDbType.Integer, ClassID));
                string sql = Fields + " where Class.ClassID = @ClassID";
                // A SchoolID of 0 or less skips the school test, so the same ClassID is found in
                // any school.
                if (SchoolID > 0)
                {
                    sql += " and Class.SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query(sql, ps.ToArray());
            }

            /// <summary>
            /// 按班名（模糊）查找校区的班级（校区为 0 时不限）
            /// </summary>
            public static DataTable GetClass(string ClassName, int SchoolID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // The name is wrapped in % on both sides, so "Eng" matches any name containing it,
                // an empty name matches every class with a non-null name, and % or _ in the input
                // act as wildcards.
                ps.Add(Param("@ClassName", OleDbType.VarWChar, 100, "%" + ClassName + "%"));
                string sql = Fields + " where Class.ClassName like @ClassName";
                if (SchoolID > 0)
                {
                    sql += " and Class.SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query(sql + " order by Class.ClassID desc", ps.ToArray());
            }

            /// <summary>
            /// 按状态、校区、老师、科目、班级类型查找班级（0 或 -1 为不限，班级类型 -1 为不限）
            /// </summary>
            public static DataTable GetClass(int StateID, int SchoolID, int TeacherID, int CourseID, int ClassType)
            {
                // Passes TopCount 0, ClassID 0 and OpenDisplay −1: no row limit, no id test and no
                // public-enrolment test; ClassType 0 still filters to type 0, and only a negative
                // ClassType is unrestricted.
                return GetClass(0, StateID, SchoolID, TeacherID, CourseID, ClassType, 0, -1);
            }

            /// <summary>
            /// 某日某状态的班级（日期为空时取当天）
            /// </summary>
            public static DataTable GetClass(int StateID, int SchoolID, int TeacherID, int CourseID, int ClassType, string NowDate)
            {
                DateTime now;
                // An empty or unparseable NowDate falls back to the current time, and a parsed
                // value keeps any time of day given, which the state tests then compare against.
                if (!DateTime.TryParse(NowDate, out now)) now = DateTime.Now;
                // 补课选班（ExtraLessons）按班号 Rows.Find 去掉本班，表以 ClassID 为主键
                DataTable dt = Find(0, StateID, SchoolID, TeacherID, CourseID, ClassType, 0, -1, now);
                // Setting the key throws if the result holds two rows with the same ClassID.
                dt.PrimaryKey = new DataColumn[] { dt.Columns["ClassID"] };
                return dt;
            }

            /// <summary>
            /// 查找班级：前 TopCount 条（0 为全部），状态、校区、老师、科目、班级类型（-1 为不限）、班号，OpenDisplay 为公开招生（1 只列公开招生的班，接口与学员自助选班如此；-1 不限），按班号降序
            /// </summary>
            public static DataTable GetClass(int TopCount, int StateID, int SchoolID, int TeacherID, int CourseID, int ClassType, int ClassID, int OpenDisplay)
            {
                return Find(TopCount, StateID, SchoolID, TeacherID, CourseID, ClassType, ClassID, OpenDisplay, DateTime.Now);
            }

            /// <summary>
            /// Shared by the listing overloads: each filter is appended only when its argument is
            /// set, in the same order as its parameter, after the "where 1 = 1" that lets every
            /// filter start with " and".
            /// </summary>
            static DataTable Find(int TopCount, int StateID, int SchoolID, int TeacherID, int CourseID, int ClassType, int ClassID, int OpenDisplay, DateTime Now)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string sql = Fields + " where 1 = 1";
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (TeacherID > 0) { sql += " and Class.TeacherID = @TeacherID"; ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID)); }
                if (CourseID > 0) { sql += " and Class.CourseID = @CourseID"; ps.Add(Param("@CourseID", OleDbType.Integer, CourseID)); }
                // ClassType and OpenDisplay use >= 0, so 0 is a real value here and −1 means
                // unrestricted, while the id filters treat 0 as unrestricted.
                if (ClassType >= 0) { sql += " and Class.ClassType = @ClassType"; ps.Add(Param("@ClassType", OleDbType.Integer, ClassType)); }
                if (ClassID > 0) { sql += " and Class.ClassID = @ClassID"; ps.Add(Param("@ClassID", OleDbType.Integer, ClassID)); }
                if (OpenDisplay >= 0) { sql += " and Class.OpenDisplay = @OpenDisplay"; ps.Add(Param("@OpenDisplay", OleDbType.Integer, OpenDisplay)); }
                // The state clause comes last among the filters because its parameters are added
                // to ps last.
                sql += ClassStateWhere(StateID, ps, Now);
                sql += " order by Class.ClassID desc";
                // With TopCount 5 the ordered query becomes the inner table of "Select top 5 *
                // from (…) t"; TopCount is an int, so only digits are concatenated, and 0 or less
                // keeps every row.
                if (TopCount > 0) sql = "Select top " + TopCount + " * from (" + sql + ") t";
                return Query(sql, ps.ToArray());
            }

            /// <summary>
            /// 有课时的班级：校区、老师、助教、科目、班级类型，期间内（含结束日当天）有课的（课时类型 -1 为不限），ClassType 为 -1 时不限
            /// </summary>
            public static DataTable GetClass(int SchoolID, int TeacherID, int AssistantID, int CourseID, int ClassType, string StartDate, string EndDate, int LessonType, int LeStateID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // The lesson filters live inside the exists subquery, so a class with many lessons
                // in the period is still listed once.
                string lt = "LessonTime.ClassID = Class.ClassID and LessonTime.StartDate >= @StartDate and LessonTime.StartDate < @EndDate";
                // DateTime.Parse throws on an empty or invalid date; StartDate keeps any time
                // given, while EndDate is cut to midnight and moved one day on, so an end of day D
                // keeps lessons up to the end of D.
                ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, DateTime.Parse(StartDate)));
                ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, DateTime.Parse(EndDate).Date.AddDays(1)));
                if (TeacherID > 0) { lt += " and LessonTime.TeacherID = @TeacherID"; ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID)); }
                if (AssistantID > 0) { lt += " and LessonTime.AssistantID = @AssistantID"; ps.Add(Param("@AssistantID", OleDbType.Integer, AssistantID)); }
                // LessonType and LeStateID use >= 0 as the test, so −1 is unrestricted and 0 is a
                // real value.
                if (LessonType >= 0) { lt += " and LessonTime.LessonType = @LessonType"; ps.Add(Param("@LessonType", OleDbType.Integer, LessonType)); }
                if (LeStateID >= 0) { lt += " and LessonTime.LeStateID = @LeStateID"; ps.Add(Param("@LeStateID", OleDbType.Integer, LeStateID)); }
                string sql = "Select Class.ClassID, Class.ClassName, Class.TeacherName, Class.SchoolID from Class where exists (Select LessonTime.LessonTimeID from LessonTime where " + lt + ")";
                // Class filters are added after the lesson ones because the exists clause comes
                // first in the text and OleDb matches parameters by position.
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (CourseID > 0) { sql += " and Class.CourseID = @CourseID"; ps.Add(Param("@CourseID", OleDbType.Integer, CourseID)); }
                if (ClassType >= 0) { sql += " and Class.ClassType = @ClassType"; ps.Add(Param("@ClassType", OleDbType.Integer, ClassType)); }
                return Query(sql + " order by Class.ClassID desc", ps.ToArray());
            }

            /// <summary>
            /// 分页的班级列表：校区、老师（班主或指导老师）、班号、班名、科目系列、科目、班级类型（-1 为不限）、开班日期范围、状态、排序（1 按开班日期，其它按班号降序）
            /// </summary>
            public static DataTable GetClass(VirtualRecord record, int SchoolID, int TeacherID, int ClassID, string ClassName, int CourseTypeID, int CourseID, int ClassType, string StartDate, string EndDate, int StateID, int OrderByID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string sql = Fields + " where 1 = 1";
                if (SchoolID > 0) { sql += " and Class.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (TeacherID > 0)
                {
                    // The teacher matches as TeacherID or HeadTeacherID; the same id is bound
                    // twice because each positional placeholder takes its own parameter.
                    sql += " and (Class.TeacherID = @TeacherID or Class.HeadTeacherID = @HeadTeacherID)";
                    ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID));
                    ps.Add(Param("@HeadTeacherID", OleDbType.Integer, TeacherID));
                }
                if (ClassID > 0) { sql += " and Class.ClassID = @ClassID"; ps.Add(Param("@ClassID", OleDbType.Integer, ClassID)); }
                // An empty or null name adds no filter here, unlike the name-search overload
                // above, which then matches every named class.
                if (!string.IsNullOrEmpty(ClassName)) { sql += " and Class.ClassName like @ClassName"; ps.Add(Param("@ClassName", OleDbType.VarWChar, 100, "%" + ClassName + "%")); }
                if (CourseTypeID > 0) { sql += " and Course.CourseTypeID = @CourseTypeID"; ps.Add(Param("@CourseTypeID", OleDbType.Integer, CourseTypeID)); }
                if (CourseID > 0) { sql += " and Class.CourseID = @CourseID"; ps.Add(Param("@CourseID", OleDbType.Integer, CourseID)); }
                if (ClassType >= 0) { sql += " and Class.ClassType = @ClassType"; ps.Add(Param("@ClassType", OleDbType.Integer, ClassType)); }
                DateTime d;
                // Unparseable start or end dates are dropped from the filter without error; both
                // bounds compare Class.StartDate and are inclusive, so a class starting exactly at
                // EndDate is kept.
                if (DateTime.TryParse(StartDate, out d)) { sql += " and Class.StartDate >= @StartDate"; ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, d)); }
                if (DateTime.TryParse(EndDate, out d)) { sql += " and Class.StartDate <= @EndDate"; ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, d)); }
                // The state test uses the current time, not a caller-supplied date.
                sql += ClassStateWhere(StateID, ps, DateTime.Now);
                sql += OrderByID == 1 ? " order by Class.StartDate desc" : " order by Class.ClassID desc";
                // PageQuery receives the ordered query and the parameters in text order together
                // with the paging record.
                return PageQuery(record, sql, ps.ToArray());
            }

            /// <summary>
            /// 分页的班级列表（Web 服务以引用传入分页设置）
            /// </summary>
            public static DataTable GetClass(ref VirtualRecord record, int SchoolID, int TeacherID, int ClassID, string ClassName, int CourseTypeID, int CourseID, int ClassType, string StartDate, string EndDate, int StateID, int OrderByID)
            {
                return GetClass(record, SchoolID, TeacherID, ClassID, ClassName, CourseTypeID, CourseID, ClassType, StartDate, EndDate, StateID, OrderByID);
            }

            /// <summary>
            /// 校区的班级（校区为 0 时为全部）
            /// </summary>
            public static DataTable GetClasses(int SchoolID)
            {
                // A SchoolID of 0 or less lists every class; rows come from Class alone, without
                // the course and classroom columns of Fields.
                if (SchoolID > 0)
                    return Query("Select * from Class where SchoolID = @SchoolID order by ClassID desc", Param("@SchoolID", OleDbType.Integer, SchoolID));
                return Query("Select * from Class order by ClassID desc");
            }

            /// <summary>
            /// 下一个可用的班号：当年班号（年份×10000 起）的最大值加 1
            /// </summary>
            public static int GetMaxClassID(int Year)
            {
                // For Year 7 the search range is 70000 to 79999; with no class there yet the inner
                // call returns 70000 and this returns 70001, and with a highest id of 70042 it
                // returns 70043.
                return GetMaxClassID(Year, Year * 10000) + 1;
            }

            /// <summary>
            /// 当年班号的最大值，没有时为 MinClassID
            /// </summary>
            public static int GetMaxClassID(int Year, int MinClassID)
            {
                // The upper bound is always Year×10000+9999 while the lower bound is the caller's
                // MinClassID, so a MinClassID above Year×10000 narrows the search.
                object o = getValue("Select max(ClassID) from Class where ClassID >= @Min and ClassID <= @Max", true,
                    Param("@Min", OleDbType.Integer, MinClassID),
                    Param("@Max", OleDbType.Integer, Year * 10000 + 9999));
                // max over no rows gives DBNull, which is turned into MinClassID itself.
                return o == null || o == DBNull.Value ? MinClassID : Convert.ToInt32(o);
            }

            /// <summary>
            /// 班级的在读学员（选班）
            /// </summary>
            public static DataTable GetStudents(int ClassID)
            {
                // Only enrolments with ScStateID 1 are listed, sorted by StudentName; an unknown
                // ClassID gives an empty table.
                return Query("Select StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName, StuClass.Lessons, StuClass.CourseProgress, StuClass.QType, StuClass.ExpiryDate, StuClass.UnitPrice, StuClass.ScStateID from StuClass where StuClass.ClassID = @ClassID and StuClass.ScStateID = 1 order by StuClass.StudentName",
                    Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 出勤进度：班级的已上课时与总课时
            /// </summary>
            public static DataTable GetAttendance(int ClassID)
            {
                // Reads the class's own CourseProgress and Lessons columns; the table is empty
                // when no class has this id.
                return Query("Select CourseProgress, Lessons from Class where ClassID = @ClassID", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 续报率：{ 选班数, 已续报数（ContinueReg 为 2）}；Type 为 1 时按选班，否则按消费明细（KeyID 为所报班级）
            /// </summary>
            public static string[] GetContinueReg(int Type, int ClassID)
            {
                // The two counts use the same filter except for ContinueReg = 2, so reg counts a
                // subset of all; with 20 enrolments of which 7 re-registered the result is { "20",
                // "7" }.
                int all, reg;
                if (Type == 1)
                {
                    all = getInt("Select count(*) from StuClass where ClassID = @ClassID", true, Param("@ClassID", OleDbType.Integer, ClassID));
                    reg = getInt("Select count(*) from StuClass where ClassID = @ClassID and ContinueReg = 2", true, Param("@ClassID", OleDbType.Integer, ClassID));
                }
                else
                {
                    // This branch counts BillItem rows of ProductType 1 whose KeyID is this class,
                    // instead of StuClass rows.
                    all = getInt("Select count(*) from BillItem where ProductType = 1 and KeyID = @ClassID", true, Param("@ClassID", OleDbType.Integer, ClassID));
                    reg = getInt("Select count(*) from BillItem where ProductType = 1 and KeyID = @ClassID and ContinueReg = 2", true, Param("@ClassID", OleDbType.Integer, ClassID));
                }
                // Counts are returned as strings, in the order all, then re-registered.
                return new string[] { all.ToString(), reg.ToString() };
            }

            /// <summary>
            /// 班级的学费收入：选班课时×单价之和
            /// </summary>
            public static decimal GetClassFee(int ClassID)
            {
                // Sums Lessons × UnitPrice over every enrolment of the class regardless of
                // ScStateID, e.g. 40 × 80 + 20 × 100 = 5200; with no enrolments the sum is null
                // and 0 is returned.
                object o = getValue("Select sum(Lessons * UnitPrice) from StuClass where ClassID = @ClassID", true, Param("@ClassID", OleDbType.Integer, ClassID));
                return o == null || o == DBNull.Value ? 0 : Convert.ToDecimal(o);
            }

            /// <summary>
            /// 合并校区：把源校区的班级与选班转到目标校区，返回转移的行数
            /// </summary>
            public static int MergeClass(int SourceSchoolID, int TargetSchoolID)
            {
                // The target school's name is read once, before the transaction, and written next
                // to the new SchoolID in all three tables.
                string name = GetValue("School", "SchoolName", "SchoolID", TargetSchoolID).ToString();
                // Returns the combined count of changed rows, e.g. 3 classes, 10 enrolments and 8
                // students give 21; Student rows of the source school move too.
                return RunTran(Comm =>
                {
                    // Each statement gets fresh parameters in the order target id, name, source id
                    // to match its placeholders.
                    int n = exc(Comm, "Update Class set SchoolID = @TargetSchoolID, SchoolName = @SchoolName where SchoolID = @SourceSchoolID", true,
                        Param("@TargetSchoolID", OleDbType.Integer, TargetSchoolID), Param("@SchoolName", OleDbType.VarWChar, 50, name), Param("@SourceSchoolID", OleDbType.Integer, SourceSchoolID));
                    n += exc(Comm, "Update StuClass set SchoolID = @TargetSchoolID, SchoolName = @SchoolName where SchoolID = @SourceSchoolID", true,
                        Param("@TargetSchoolID", OleDbType.Integer, TargetSchoolID), Param("@SchoolName", OleDbType.VarWChar, 50, name), Param("@SourceSchoolID", OleDbType.Integer, SourceSchoolID));
                    n += exc(Comm, "Update Student set SchoolID = @TargetSchoolID, SchoolName = @SchoolName where SchoolID = @SourceSchoolID", true,
                        Param("@TargetSchoolID", OleDbType.Integer, TargetSchoolID), Param("@SchoolName", OleDbType.VarWChar, 50, name), Param("@SourceSchoolID", OleDbType.Integer, SourceSchoolID));
                    return n;
                });
            }

            /// <summary>
            /// 新建班级
            /// </summary>
            public static bool InsertClassTran(int ClassID, string ClassName, int CourseID, string CourseName, int ClassType, int TeacherID, string TeacherName, object HeadTeacherID, object HeadTeacherName, string TimeRule, int ClassroomID, string ClassroomName, string StartDate, object EndDate, int PlanCount, decimal Lessons, int LessonMinute, decimal LessonFee, decimal TALessonFee, int OpenDisplay, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string SetParameters, int AutoAbsent, int AutoLT, string Remark, int SchoolID, string SchoolName, int UserID, string TrueName)
            {
                return RunTran(Comm =>
                {
                    // The existence check runs on the same command as the insert, and a duplicate
                    // ClassID throws before anything is written.
                    if (GetCount(Comm, "Class", "ClassID", ClassID) > 0)
                        throw new Exception(string.Format("班号为{0}的班级已存在。", ClassID));
                    // StartDate is passed as a string into InsertClass's object parameter, where
                    // null becomes DBNull.
                    InsertClass(Comm, ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, HeadTeacherID, HeadTeacherName, TimeRule, ClassroomID, ClassroomName, StartDate, EndDate, PlanCount, Lessons, LessonMinute, LessonFee, TALessonFee, OpenDisplay, Custom1, Custom2, Custom3, Custom4, Custom5, SetParameters, AutoAbsent, AutoLT, Remark, SchoolID, SchoolName, UserID, TrueName);
                    // True is the only success value; failures come out as exceptions from the
                    // check or the insert.
                    return true;
                });
            }

            /// <summary>
            /// 新建班级（在调用者的事务中）
            /// </summary>
            public static void InsertClass(OleDbCommand Comm, int ClassID, string ClassName, int CourseID, string CourseName, int ClassType, int TeacherID, string TeacherName, object HeadTeacherID, object HeadTeacherName, string TimeRule, int ClassroomID, string ClassroomName, object StartDate, object EndDate, int PlanCount, decimal Lessons, int LessonMinute, decimal LessonFee, decimal TALessonFee, int OpenDisplay, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string SetParameters, int AutoAbsent, int AutoLT, string Remark, int SchoolID, string SchoolName, int UserID, string TrueName)
            {
                // The values list must stay in the same order as the parameters below, because
                // OleDb matches them by position; DateAndTime is stamped with the current time,
                // and a null HeadTeacherID, HeadTeacherName, StartDate or EndDate is stored as
                // DBNull.
                exc(Comm, "Insert into Class(ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, HeadTeacherID, HeadTeacherName, TimeRule, ClassroomID, ClassroomName, StartDate, EndDate, PlanCount, Lessons, LessonMinute, LessonFee, TALessonFee, OpenDisplay, Custom1, Custom2, Custom3, Custom4, Custom5, SetParameters, AutoAbsent, AutoLT, Remark, SchoolID, SchoolName, UserID, TrueName, DateAndTime)" +
                    "values(@ClassID, @ClassName, @CourseID, @CourseName, @ClassType, @TeacherID, @TeacherName, @HeadTeacherID, @HeadTeacherName, @TimeRule, @ClassroomID, @ClassroomName, @StartDate, @EndDate, @PlanCount, @Lessons, @LessonMinute, @LessonFee, @TALessonFee, @OpenDisplay, @Custom1, @Custom2, @Custom3, @Custom4, @Custom5, @SetParameters, @AutoAbsent, @AutoLT, @Remark, @SchoolID, @SchoolName, @UserID, @TrueName, @DateAndTime)", true,
                    Param("@ClassID", OleDbType.Integer, ClassID),
                    Param("@ClassName", OleDbType.VarWChar, 100, ClassName),
                    Param("@CourseID", OleDbType.Integer, CourseID),
                    Param("@CourseName", OleDbType.VarWChar, 50, CourseName),
                    Param("@ClassType", OleDbType.Integer, ClassType),
                    Param("@TeacherID", OleDbType.Integer, TeacherID),
                    Param("@TeacherName", OleDbType.VarWChar, 50, TeacherName),
                    Param("@HeadTeacherID", OleDbType.Integer, HeadTeacherID ?? DBNull.Value),
                    Param("@HeadTeacherName", OleDbType.VarWChar, 50, HeadTeacherName ?? DBNull.Value),
                    Param("@TimeRule", OleDbType.VarWChar, 200, TimeRule),
                    Param("@ClassroomID", OleDbType.Integer, ClassroomID),
                    Param("@ClassroomName", OleDbType.VarWChar, 50, ClassroomName),
                    Param("@StartDate", OleDbType.DBTimeStamp, StartDate ?? DBNull.Value),
                    Param("@EndDate", OleDbType.DBTimeStamp, EndDate ?? DBNull.Value),
                    Param("@PlanCount", OleDbType.Integer, PlanCount),
                    Param("@Lessons", OleDbType.Currency, Lessons),
                    Param("@LessonMinute", OleDbType.Integer, LessonMinute),
                    Param("@LessonFee", OleDbType.Currency, LessonFee),
                    Param("@TALessonFee", OleDbType.Currency, TALessonFee),
                    Param("@OpenDisplay", OleDbType.Integer, OpenDisplay),
                    Param("@Custom1", OleDbType.VarWChar, 200, Custom1),
                    Param("@Custom2", OleDbType.VarWChar, 200, Custom2),
                    Param("@Custom3", OleDbType.VarWChar, 200, Custom3),
                    Param("@Custom4", OleDbType.VarWChar, 200, Custom4),
                    Param("@Custom5", OleDbType.VarWChar, 200, Custom5),
                    Param("@SetParameters", OleDbType.VarWChar, 500, SetParameters),
                    Param("@AutoAbsent", OleDbType.Integer, AutoAbsent),
                    Param("@AutoLT", OleDbType.Integer, AutoLT),
                    Param("@Remark", OleDbType.VarWChar, 1000, Remark),
                    Param("@SchoolID", OleDbType.Integer, SchoolID),
                    Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName),
                    Param("@UserID", OleDbType.Integer, UserID),
                    Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                    Param("@DateAndTime", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 修改班级；班名改了时一并改选班、学员中的班名
            /// </summary>
            public static bool UpdateClassTran(string ClassName, int CourseID, string CourseName, int ClassType, int TeacherID, string TeacherName, object HeadTeacherID, object HeadTeacherName, string TimeRule, int ClassroomID, string ClassroomName, string StartDate, object EndDate, int PlanCount, decimal Lessons, int LessonMinute, decimal LessonFee, decimal TALessonFee, int OpenDisplay, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string SetParameters, int AutoAbsent, int AutoLT, string Remark, int SchoolID, string SchoolName, int UserID, string TrueName, int ClassID)
            {
                return RunTran(Comm =>
                {
                    Constraint.UpdateClass(Comm, ClassID, ClassName);
                    // Every column except ClassID and DateAndTime is overwritten, so callers pass
                    // the full set of values, not just the changed ones.
                    exc(Comm, "Update Class set ClassName = @ClassName, CourseID = @CourseID, CourseName = @CourseName, ClassType = @ClassType, TeacherID = @TeacherID, TeacherName = @TeacherName, HeadTeacherID = @HeadTeacherID, HeadTeacherName = @HeadTeacherName, TimeRule = @TimeRule, ClassroomID = @ClassroomID, ClassroomName = @ClassroomName, StartDate = @StartDate, EndDate = @EndDate, PlanCount = @PlanCount, Lessons = @Lessons, LessonMinute = @LessonMinute, LessonFee = @LessonFee, TALessonFee = @TALessonFee, OpenDisplay = @OpenDisplay, Custom1 = @Custom1, Custom2 = @Custom2, Custom3 = @Custom3, Custom4 = @Custom4, Custom5 = @Custom5, SetParameters = @SetParameters, AutoAbsent = @AutoAbsent, AutoLT = @AutoLT, Remark = @Remark, SchoolID = @SchoolID, SchoolName = @SchoolName, UserID = @UserID, TrueName = @TrueName where ClassID = @ClassID", true,
                        Param("@ClassName", OleDbType.VarWChar, 100, ClassName),
                        Param("@CourseID", OleDbType.Integer, CourseID),
                        Param("@CourseName", OleDbType.VarWChar, 50, CourseName),
                        Param("@ClassType", OleDbType.Integer, ClassType),
                        Param("@TeacherID", OleDbType.Integer, TeacherID),
                        Param("@TeacherName", OleDbType.VarWChar, 50, TeacherName),
                        Param("@HeadTeacherID", OleDbType.Integer, HeadTeacherID ?? DBNull.Value),
                        Param("@HeadTeacherName", OleDbType.VarWChar, 50, HeadTeacherName ?? DBNull.Value),
                        Param("@TimeRule", OleDbType.VarWChar, 200, TimeRule),
                        Param("@ClassroomID", OleDbType.Integer, ClassroomID),
                        Param("@ClassroomName", OleDbType.VarWChar, 50, ClassroomName),
                        Param("@StartDate", OleDbType.DBTimeStamp, StartDate),
                        Param("@EndDate", OleDbType.DBTimeStamp, EndDate ?? DBNull.Value),
                        Param("@PlanCount", OleDbType.Integer, PlanCount),
                        Param("@Lessons", OleDbType.Currency, Lessons),
                        Param("@LessonMinute", OleDbType.Integer, LessonMinute),
                        Param("@LessonFee", OleDbType.Currency, LessonFee),
                        Param("@TALessonFee", OleDbType.Currency, TALessonFee),
                        Param("@OpenDisplay", OleDbType.Integer, OpenDisplay),
                        Param("@Custom1", OleDbType.VarWChar, 200, Custom1),
                        Param("@Custom2", OleDbType.VarWChar, 200, Custom2),
                        Param("@Custom3", OleDbType.VarWChar, 200, Custom3),
                        Param("@Custom4", OleDbType.VarWChar, 200, Custom4),
                        Param("@Custom5", OleDbType.VarWChar, 200, Custom5),
                        Param("@SetParameters", OleDbType.VarWChar, 500, SetParameters),
                        Param("@AutoAbsent", OleDbType.Integer, AutoAbsent),
                        Param("@AutoLT", OleDbType.Integer, AutoLT),
                        Param("@Remark", OleDbType.VarWChar, 1000, Remark),
                        Param("@SchoolID", OleDbType.Integer, SchoolID),
                        Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName),
                        Param("@UserID", OleDbType.Integer, UserID),
                        Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                        Param("@ClassID", OleDbType.Integer, ClassID));
                    // 同 ProgressManager.Recount_ClassEndDate：勾选同步班级时间的选班，有效期随班级结课日期
                    exc(Comm, "Update StuClass set ExpiryDate = @EndDate where SyncClassTime = 1 and ClassID = @ClassID", true,
                        Param("@EndDate", OleDbType.DBTimeStamp, EndDate ?? DBNull.Value), Param("@ClassID", OleDbType.Integer, ClassID));
                    // By this point a null EndDate has also cleared ExpiryDate on enrolments with
                    // SyncClassTime 1; Constraint.UpdateStuClass then gets the new SchoolID and
                    // SchoolName on the same command.
                    Constraint.UpdateStuClass(Comm, SchoolID, SchoolName, ClassID);
                    return true;
                });
            }

            /// <summary>
            /// 删除班级；班级已有选班时不能删除
            /// </summary>
            public static bool DeleteClassTran(int ClassID)
            {
                return RunTran(Comm =>
                {
                    // Any enrolment, whatever its ScStateID, blocks the delete, and the check
                    // throws before any row is removed.
                    if (GetCount(Comm, "StuClass", "ClassID", ClassID) > 0)
                        throw new Exception("该班级已有学员选班，不能删除。");
                    // Lesson times go first so that no LessonTime row is left with this ClassID
                    // once the Class row is removed.
                    exc(Comm, "Delete from LessonTime where ClassID = @ClassID", true, Param("@ClassID", OleDbType.Integer, ClassID));
                    DeleteClass(Comm, ClassID);
                    return true;
                });
            }

            /// <summary>
            /// 删除班级行（在调用者的事务中）
            /// </summary>
            public static void DeleteClass(OleDbCommand Comm, int ClassID)
            {
                // Removes only the Class row; LessonTime and StuClass rows are left as they are,
                // which is why DeleteClassTran checks and clears them before calling this.
                exc(Comm, "Delete from Class where ClassID = @ClassID", true, Param("@ClassID", OleDbType.Integer, ClassID));
            }
        }
        #endregion
    }
}
