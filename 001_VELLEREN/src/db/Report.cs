/*
 * Reads custom report definitions and produces the small tables that drive the statistics charts.
 * Most chart queries go through DateQuery, which appends a half-open date window from DateParams,
 * an optional school filter, and a caller-supplied tail of further conditions, grouping and
 * ordering. Grouped results share the column names Name, Value and an id column, so one chart can
 * draw any of them. The per-record variants return raw times or amounts instead.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 报表
        /// <summary>
        /// 自定义报表（Report 表）：报表的 XSL 内容 Content、所用数据集 DataSetID、显示位置 Location、
        /// 状态 LockState（1 启用）、读权限 Allow 与 GroupAndUsers；IsDefault 为 1 的是其位置的默认单据报表
        /// </summary>
        public class Report
        {
            /// <summary>
            /// 取一个报表
            /// </summary>
            /// <param name="ReportID">报表编号</param>
            public static DataTable GetReport(int ReportID)
            {
                return Query("Select * from Report where ReportID = @ReportID", Param("@ReportID", OleDbType.Integer, ReportID));
            }

            /// <summary>
            /// 某位置启用的默认报表编号，没有时为 0
            /// </summary>
            /// <param name="Location">报表位置</param>
            public static int GetDefaultID(int Location)
            {
                // If several enabled defaults share a location, the lowest ReportID wins. With
                // none, Min returns NULL, which becomes 0.
                object o = Scalar("Select Min(ReportID) from Report where Location = @Location and IsDefault = 1 and LockState = 1",
                    Param("@Location", OleDbType.Integer, Location));
                return o == null || o is System.DBNull ? 0 : System.Convert.ToInt32(o);
            }

            #region 统计图表（Report/SilverReport）
            /// <summary>
            /// 日期参数：开始日期当天 0 点；结束日期次日 0 点（不含）
            /// </summary>
            private static OleDbParameter[] DateParams(string StartDate, string EndDate)
            {
                // Both values are truncated to midnight and the end is moved one day later. Giving
                // the same day for start and end therefore covers that whole day, including
                // records at 23:59. Text that is not a date makes Convert.ToDateTime throw.
                return new OleDbParameter[] {
                    Param("@StartDate", OleDbType.DBTimeStamp, System.Convert.ToDateTime(StartDate).Date),
                    Param("@EndDate", OleDbType.DBTimeStamp, System.Convert.ToDateTime(EndDate).Date.AddDays(1)) };
            }

            /// <summary>
            /// 按日期、校区（SchoolID 为 0 时不限）查询
            /// </summary>
            private static DataTable DateQuery(string sql, string DateField, string SchoolField, int SchoolID, string StartDate, string EndDate, string tail)
            {
                // The list starts with the two date parameters and adds @SchoolID after them,
                // following the order of the markers in the SQL, as OleDb needs.
                System.Collections.Generic.List<OleDbParameter> ps = new System.Collections.Generic.List<OleDbParameter>(DateParams(StartDate, EndDate));
                // The where clause is built here, so sql must not already contain one. tail has to
                // start with and, group by or order by, or be empty.
                sql += " where " + DateField + " >= @StartDate and " + DateField + " < @EndDate";
                if (SchoolID > 0)
                {
                    sql += " and " + SchoolField + " = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                // For GetPayment the final text reads where DateAndTime >= @StartDate and
                // DateAndTime < @EndDate and PaymentTypeID in (1, 2) group by PostSchoolID.
                return Query(sql + " " + tail, ps.ToArray());
            }

            /// <summary>
            /// 咨询信息按媒体统计（Name、Value、MediaID）
            /// </summary>
            public static DataTable Media_Potential(int SchoolID, string StartDate, string EndDate, int Items)
            {
                // max(MediaName) lets the name appear in a query grouped by MediaID. Each group
                // yields one name and its row count.
                return DateQuery("Select max(MediaName) as Name, count(*) as Value, MediaID from Potential", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "group by MediaID");
            }

            /// <summary>
            /// 报名学员按媒体统计（Name、Value、MediaID）
            /// </summary>
            public static DataTable Media_Student(int SchoolID, string StartDate, string EndDate, int Items)
            {
                return DateQuery("Select max(MediaName) as Name, count(*) as Value, MediaID from Student", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "group by MediaID");
            }

            /// <summary>
            /// 咨询信息按咨询课程统计（Name、Value、CourseID）
            /// </summary>
            public static DataTable Course_Potential(int SchoolID, string StartDate, string EndDate, int Items)
            {
                return DateQuery("Select max(CourseName) as Name, count(*) as Value, CourseID from Potential", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "group by CourseID");
            }

            /// <summary>
            /// 选班按班级的课程统计（Name、Value、CourseID）
            /// </summary>
            public static DataTable Course_Student(int SchoolID, string StartDate, string EndDate, int Items)
            {
                // Date and school are taken from StuClass, so a selection counts in the period and
                // school of the StuClass row, while the grouping key comes from the class.
                return DateQuery("Select max(Class.CourseName) as Name, count(*) as Value, Class.CourseID from StuClass inner join Class on StuClass.ClassID = Class.ClassID", "StuClass.DateAndTime", "StuClass.SchoolID", SchoolID, StartDate, EndDate, "group by Class.CourseID");
            }

            /// <summary>
            /// 各校区的新生数（Name、Value、SchoolID）
            /// </summary>
            public static DataTable GetStudentDate(string StartDate, string EndDate, int Items)
            {
                // Passing 0 as SchoolID leaves out the school filter, so every school is counted
                // and grouped by its own SchoolID.
                return DateQuery("Select max(SchoolName) as Name, count(*) as Value, SchoolID from Student", "DateAndTime", "SchoolID", 0, StartDate, EndDate, "group by SchoolID");
            }

            /// <summary>
            /// 各校区的选班数（Name、Value、SchoolID）
            /// </summary>
            public static DataTable GetStuClassDate(string StartDate, string EndDate, int Items)
            {
                return DateQuery("Select max(SchoolName) as Name, count(*) as Value, SchoolID from StuClass", "DateAndTime", "SchoolID", 0, StartDate, EndDate, "group by SchoolID");
            }

            /// <summary>
            /// 各校区的咨询数（Name、Value、SchoolID）
            /// </summary>
            public static DataTable GetPotentialDate(string StartDate, string EndDate, int Items)
            {
                return DateQuery("Select max(SchoolName) as Name, count(*) as Value, SchoolID from Potential", "DateAndTime", "SchoolID", 0, StartDate, EndDate, "group by SchoolID");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）每个新生的登记时间（DateAndTime）
            /// </summary>
            public static DataTable GetStudentDate(int SchoolID, string StartDate, string EndDate)
            {
                return DateQuery("Select DateAndTime from Student", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）每次选班的时间（DateAndTime）
            /// </summary>
            public static DataTable GetStuClassDate(int SchoolID, string StartDate, string EndDate)
            {
                return DateQuery("Select DateAndTime from StuClass", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）每条咨询的时间（DateAndTime）
            /// </summary>
            public static DataTable GetPotentialDate(int SchoolID, string StartDate, string EndDate)
            {
                return DateQuery("Select DateAndTime from Potential", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "");
            }

            /// <summary>
            /// 各校区的收款：交费与退费（Name、Value、PostSchoolID）
            /// </summary>
            public static DataTable GetPayment(string StartDate, string EndDate, int Items)
            {
                // Value sums PayMoney over payment types 1 and 2 together, giving one total per
                // PostSchoolID.
                return DateQuery("Select max(PostSchoolName) as Name, sum(PayMoney) as Value, PostSchoolID from Payment", "DateAndTime", "PostSchoolID", 0, StartDate, EndDate, "and PaymentTypeID in (1, 2) group by PostSchoolID");
            }

            /// <summary>
            /// 各校区消费单（BillTypeID 1，不含退货单）的实收（Name、Value、PostSchoolID）
            /// </summary>
            public static DataTable GetBill(string StartDate, string EndDate, int Items)
            {
                return DateQuery("Select max(PostSchoolName) as Name, sum(Payed) as Value, PostSchoolID from Bill", "DateAndTime", "PostSchoolID", 0, StartDate, EndDate, "and BillTypeID = 1 group by PostSchoolID");
            }

            /// <summary>
            /// 各校区的日常收入（Name、Value、PostSchoolID）
            /// </summary>
            public static DataTable GetIncome(string StartDate, string EndDate, int Items)
            {
                // SchoolID is renamed PostSchoolID so this table has the same columns as the
                // payment and bill versions. The window uses AccountDate rather than DateAndTime.
                return DateQuery("Select max(SchoolName) as Name, sum(Price) as Value, SchoolID as PostSchoolID from Income", "AccountDate", "SchoolID", 0, StartDate, EndDate, "and Income = 1 group by SchoolID");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）的每笔交费与退费（DateAndTime、PayMoney）
            /// </summary>
            public static DataTable GetPayment(int SchoolID, string StartDate, string EndDate)
            {
                // The school filter here is on PostSchoolID, not SchoolID, matching the grouped
                // GetPayment.
                return DateQuery("Select DateAndTime, PayMoney from Payment", "DateAndTime", "PostSchoolID", SchoolID, StartDate, EndDate, "and PaymentTypeID in (1, 2)");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）每张消费单（不含退货单）的实收（DateAndTime、PayMoney）
            /// </summary>
            public static DataTable GetBill(int SchoolID, string StartDate, string EndDate)
            {
                // Payed is renamed PayMoney so all three per-record revenue tables read the same
                // way.
                return DateQuery("Select DateAndTime, Payed as PayMoney from Bill", "DateAndTime", "PostSchoolID", SchoolID, StartDate, EndDate, "and BillTypeID = 1");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）的每笔日常收入（DateAndTime 为记账日期、PayMoney）
            /// </summary>
            public static DataTable GetIncome(int SchoolID, string StartDate, string EndDate)
            {
                return DateQuery("Select AccountDate as DateAndTime, Price as PayMoney from Income", "AccountDate", "SchoolID", SchoolID, StartDate, EndDate, "and Income = 1");
            }

            /// <summary>
            /// 消费单（BillTypeID 1，不含退货单）中的课程收费项（ProductID 为课程编号）按课程统计（Name、Value、CourseID）
            /// </summary>
            public static DataTable Finance_Course(int SchoolID, string StartDate, string EndDate, int Items)
            {
                // Each item adds UnitPrice × Amount + Discount, so an item at 100 with Amount 3
                // and Discount -20 adds 280. Dates and school come from the joined Bill row, not
                // from the item.
                return DateQuery("Select max(Course.CourseName) as Name, sum(BillItem.UnitPrice * BillItem.Amount + BillItem.Discount) as Value, Course.CourseID from (BillItem inner join Bill on BillItem.BillID = Bill.BillID) inner join Course on BillItem.ProductID = Course.CourseID",
                    "Bill.DateAndTime", "Bill.PostSchoolID", SchoolID, StartDate, EndDate, "and BillItem.ProductType = 1 and Bill.BillTypeID = 1 group by Course.CourseID");
            }

            /// <summary>
            /// 一个校区（0 为所有校区）某类异动（3 转班、4 休学、5 退班、6 弃学）的每次时间（DateAndTime）
            /// </summary>
            public static DataTable GetChange(int SchoolID, int ChangeType, string StartDate, string EndDate)
            {
                // Built by hand rather than through DateQuery, which takes no extra parameters.
                // The list order StartDate, EndDate, ChangeType, SchoolID is the order the markers
                // appear in sql.
                System.Collections.Generic.List<OleDbParameter> ps = new System.Collections.Generic.List<OleDbParameter>(DateParams(StartDate, EndDate));
                ps.Add(Param("@ChangeType", OleDbType.Integer, ChangeType));
                string sql = "Select Change.DateAndTime from Change inner join StuClass on Change.StuClassID = StuClass.StuClassID where Change.DateAndTime >= @StartDate and Change.DateAndTime < @EndDate and Change.ChangeType = @ChangeType";
                if (SchoolID > 0)
                {
                    // The school comes from the joined StuClass row, because Change itself is
                    // filtered only by date and type.
                    sql += " and StuClass.SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query(sql, ps.ToArray());
            }

            /// <summary>
            /// 各老师的排课（Name、Value、TeacherID）：Type 0 为小时数，1 为课时数，其它为课次数
            /// </summary>
            public static DataTable Affairs_TeacherCourse(int SchoolID, string StartDate, string EndDate, int Type, int Items)
            {
                // Type 0 sums lesson lengths in minutes and divides by 60.0 to keep fractions, so
                // a 90-minute and a 60-minute lesson give 2.5 hours. Type 1 adds the stored
                // Lessons counts, and any other value counts lessons.
                string value = Type == 0 ? "sum(DATEDIFF(minute, LessonTime.StartDate, LessonTime.EndDate)) / 60.0" : (Type == 1 ? "sum(LessonTime.Lessons)" : "count(*)");
                // Lessons are placed in the period by their start time and in a school through
                // their class. Rows with TeacherID 0 or less are left out of the totals.
                return DateQuery("Select max(LessonTime.TeacherName) as Name, " + value + " as Value, LessonTime.TeacherID from LessonTime inner join Class on LessonTime.ClassID = Class.ClassID",
                    "LessonTime.StartDate", "Class.SchoolID", SchoolID, StartDate, EndDate, "and LessonTime.TeacherID > 0 group by LessonTime.TeacherID");
            }

            /// <summary>
            /// 一个班级的试听（0）、新增（1）、续报（2）人数（Name、ID、Value）：Type 1 按选班，其它按消费单中报此班（KeyID）的课程收费项
            /// </summary>
            public static DataTable Affairs_Class_ContinueReg(int ClassID, int Type)
            {
                // Both forms group by ContinueReg and leave Name empty, so the caller gets one row
                // per ContinueReg value with its count in Value.
                string sql = Type == 1
                    ? "Select '' as Name, ContinueReg as ID, count(*) as Value from StuClass where ClassID = @ClassID group by ContinueReg"
                    : "Select '' as Name, ContinueReg as ID, count(*) as Value from BillItem where ProductType = 1 and KeyID = @ClassID group by ContinueReg";
                // The order by is appended after the group by, giving rows in ContinueReg order
                // whichever source is used.
                return Query(sql + " order by ContinueReg", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 一段时间内新增、续报（Type 0，按选班）或续费（Type 1，按消费单的班级收费项）的人数（Name、ID、Value）
            /// </summary>
            public static DataTable Affairs_Class_ContinueReg(int Type, int SchoolID, string StartDate, string EndDate)
            {
                if (Type == 0)
                {
                    // Here the ordering is part of the tail, because DateQuery puts the date and
                    // school conditions before it.
                    return DateQuery("Select '' as Name, ContinueReg as ID, count(*) as Value from StuClass", "DateAndTime", "SchoolID", SchoolID, StartDate, EndDate, "group by ContinueReg order by ContinueReg");
                }
                // Type 1 counts course items whose bill falls in the window and, when SchoolID is
                // set, has that PostSchoolID. No BillTypeID condition is added here.
                return DateQuery("Select '' as Name, BillItem.ContinueReg as ID, count(*) as Value from BillItem inner join Bill on BillItem.BillID = Bill.BillID", "Bill.DateAndTime", "Bill.PostSchoolID", SchoolID, StartDate, EndDate,
                    "and BillItem.ProductType = 1 group by BillItem.ContinueReg order by BillItem.ContinueReg");
            }

            /// <summary>
            /// 一个班级每次课的出勤人数（Name、StartDate、Value），按上课时间
            /// </summary>
            public static DataTable Affairs_Class_LessonTime(int ClassID)
            {
                // StartDate <= GETDATE() keeps only lessons whose start has already come, so
                // scheduled future lessons do not show up with their FactCount.
                return Query("Select '' as Name, StartDate, FactCount as Value from LessonTime where ClassID = @ClassID and StartDate <= GETDATE() order by StartDate", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 一个班级各就读状态（ScStateID）的人数（Name、ID、Value）
            /// </summary>
            public static DataTable Affairs_Class_ScState(int ClassID)
            {
                // Gives one row per ScStateID present in the class, in ID order. States with no
                // students do not appear.
                return Query("Select '' as Name, ScStateID as ID, count(*) as Value from StuClass where ClassID = @ClassID group by ScStateID order by ScStateID", Param("@ClassID", OleDbType.Integer, ClassID));
            }
            #endregion
        }
        #endregion
    }
}
