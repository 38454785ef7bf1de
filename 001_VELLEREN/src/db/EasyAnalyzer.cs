/*
 * Builds report tables of teachers' lessons, lesson pay, consumed tuition and remaining tuition.
 * Most reports start from GetLessons, which pulls completed lessons that have a teacher and fall
 * in a date range, filtered by the shared Where clause. The reports then fold those rows per
 * teacher or per class, using a dictionary keyed on the ID so each key gets exactly one output
 * row. Output tables come from NewTable, where the column names are also the display captions and
 * a suffix sets each column's type. Dec and Int turn null and DBNull into 0 throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 超级分析器
        /// <summary>
        /// 超级分析器（EasyAnalyzer/*、Mobile/Affairs/TeacherLessons*）：老师课时、课时费、学费消耗与剩余的统计。
        /// 校区编号 0 或以下、班级类型与上课类型 -1 为不限；结果表都放在一个 DataSet 中，列名即页面上的显示名
        /// </summary>
        public class EasyAnalyzer
        {
            /// <summary>
            /// 老师的课时统计
            /// </summary>
            public class TeacherLessons
            {
                #region 取数
                /// <summary>
                /// 一段日期内已上的课（LeStateID 为 1，同课酬结算；带班级、教室与这次课的消耗学费 Fee）
                /// </summary>
                private static DataTable GetLessons(int TeacherID, int SchoolID, int ClassType, int LessonType, string StartDate, string EndDate)
                {
                    // Parameters are added in the order their placeholders appear in the SQL text.
                    // Where adds the date, school and class type parameters, then LessonType and
                    // TeacherID are appended after it. OLE DB binds parameters by position, so
                    // this order must stay aligned with the string.
                    List<OleDbParameter> ps = new List<OleDbParameter>();
                    // The Fee subquery sums Attend.Price over a lesson's attendance rows, so it is
                    // null for a lesson with no attendance. The left join keeps lessons that have
                    // no classroom, with ClassroomName null.
                    string sql = "Select LessonTime.LessonTimeID, LessonTime.ClassID, LessonTime.Subject, LessonTime.StartDate, LessonTime.EndDate, LessonTime.Lessons, LessonTime.LessonType,"
                        + " LessonTime.TeacherID, LessonTime.TeacherName, LessonTime.FactCount, LessonTime.MakeUpCount, LessonTime.TruancyCount, LessonTime.LeaveCount,"
                        + " Class.ClassName, Class.LessonFee as ClassLessonFee, Class.LessonMinute, Classroom.ClassroomName,"
                        + " (Select sum(Attend.Price) from Attend where Attend.LessonTimeID = LessonTime.LessonTimeID) as Fee"
                        + " from (LessonTime inner join Class on LessonTime.ClassID = Class.ClassID) left join Classroom on LessonTime.ClassroomID = Classroom.ClassroomID"
                        + Where(ps, "LessonTime.StartDate", StartDate, EndDate, "Class.SchoolID", SchoolID, ClassType)
                        + " and LessonTime.TeacherID > 0 and LessonTime.LeStateID = 1";
                    // A negative value means any lesson type; 0 and above filter.
                    if (LessonType >= 0)
                    {
                        sql += " and LessonTime.LessonType = @LessonType";
                        ps.Add(Param("@LessonType", OleDbType.Integer, LessonType));
                    }
                    // Only a positive ID filters. The -1 passed by GetBasic and TeacherFee returns
                    // every teacher, still limited to TeacherID > 0 by the fixed condition above.
                    if (TeacherID > 0)
                    {
                        sql += " and LessonTime.TeacherID = @TeacherID";
                        ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID));
                    }
                    return Query(sql + " order by LessonTime.StartDate", ps.ToArray());
                }

                /// <summary>
                /// 日期（开始日 0 点至结束日次日 0 点）、校区与班级类型的条件
                /// </summary>
                private static string Where(List<OleDbParameter> ps, string DateField, string StartDate, string EndDate, string SchoolField, int SchoolID, int ClassType)
                {
                    // Dates are parsed with Convert.ToDateTime, so a string that cannot be parsed
                    // throws FormatException. The time part is dropped.
                    ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate).Date));
                    // The end bound is exclusive and moved to the next midnight. A range ending on
                    // day D therefore includes a lesson starting at 23:30 on D, but not one at
                    // 0:00 on D+1.
                    ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate).Date.AddDays(1)));
                    // The date column is passed in, but the class type condition below always
                    // names Class.ClassType, so every query using this clause must join Class.
                    string w = " where " + DateField + " >= @StartDate and " + DateField + " < @EndDate";
                    if (SchoolID > 0)
                    {
                        w += " and " + SchoolField + " = @SchoolID";
                        ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                    }
                    // -1 means any class type; 0 is a valid filter value.
                    if (ClassType >= 0)
                    {
                        w += " and Class.ClassType = @ClassType";
                        ps.Add(Param("@ClassType", OleDbType.Integer, ClassType));
                    }
                    return w;
                }

                /// <summary>
                /// Null and DBNull become 0, so lessons without attendance and missing pay fields
                /// add zero instead of making the casts fail.
                /// </summary>
                private static decimal Dec(object o)
                {
                    return o == null || o is DBNull ? 0 : Convert.ToDecimal(o);
                }

                private static int Int(object o)
                {
                    return o == null || o is DBNull ? 0 : Convert.ToInt32(o);
                }

                /// <summary>
                /// 一次课的小时数
                /// </summary>
                private static decimal Hours(DataRow dr)
                {
                    // Minutes between start and end are divided by 60 and rounded to two decimals.
                    // For example, 90 minutes gives 1.5 and 50 minutes gives 0.83. A lesson that
                    // ends before it starts gives a negative value.
                    return Math.Round((decimal)(Convert.ToDateTime(dr["EndDate"]) - Convert.ToDateTime(dr["StartDate"])).TotalMinutes / 60m, 2);
                }

                /// <summary>
                /// 按单位（1 课次、2 课时、3 小时）取一次课的数量
                /// </summary>
                private static decimal Amount(DataRow dr, int Unit)
                {
                    // Any Unit other than 1 or 2 falls through to clock hours, including 3 and
                    // out-of-range values.
                    return Unit == 1 ? 1 : (Unit == 2 ? Dec(dr["Lessons"]) : Hours(dr));
                }

                private static string UnitName(int Unit)
                {
                    // Follows the same branching as Amount, so the column caption always matches
                    // the quantity that is summed.
                    return Unit == 1 ? "课次" : (Unit == 2 ? "课时" : "小时");
                }

                /// <summary>
                /// 新表（放入一个 DataSet），列为“名称:类型”
                /// </summary>
                private static DataTable NewTable(params string[] Columns)
                {
                    // Each column spec works by suffix: i gives int, m decimal and d DateTime,
                    // while no suffix or any other suffix gives string. For example, "总课时:m"
                    // becomes a decimal column named 总课时.
                    DataTable dt = new DataTable("t1");
                    foreach (string c in Columns)
                    {
                        string[] s = c.Split(':');
                        dt.Columns.Add(s[0], s.Length > 1 && s[1] == "i" ? typeof(int) : (s.Length > 1 && s[1] == "m" ? typeof(decimal) : (s.Length > 1 && s[1] == "d" ? typeof(DateTime) : typeof(string))));
                    }
                    // The table is attached to a new DataSet before it is returned. A DataTable
                    // can belong to only one DataSet, so a caller must remove it before adding it
                    // to another.
                    new DataSet("ds").Tables.Add(dt);
                    return dt;
                }

                /// <summary>
                /// 员工的基本工资 BasePay 与基本课时费 HourFee
                /// </summary>
                private static decimal[] GetPay(int UserID)
                {
                    // When no user row exists the result is {0, 0}, so that teacher shows zero
                    // base pay and zero lesson fee.
                    DataTable dt = getDT("Select BasePay, HourFee from Users where UserID = @UserID", false, true, Param("@UserID", OleDbType.Integer, UserID));
                    if (dt.Rows.Count == 0) return new decimal[] { 0, 0 };
                    return new decimal[] { Dec(dt.Rows[0]["BasePay"]), Dec(dt.Rows[0]["HourFee"]) };
                }
                #endregion

                #region 老师课时基本统计
                /// <summary>
                /// 各老师的课次、课时、小时数、人次，按班级的每课时提成与员工的基本课时费算出的课次费、课时费、小时费，以及消耗学费
                /// </summary>
                public static DataTable GetBasic(int SchoolID, int ClassType, int LessonType, string StartDate, string EndDate)
                {
                    return GetBasic_M(-1, SchoolID, ClassType, LessonType, -1, StartDate, EndDate);
                }

                /// <summary>
                /// 同 GetBasic，TeacherID 大于 0 时只统计这位老师（手机版用）；Unit 未用
                /// </summary>
                public static DataTable GetBasic_M(int TeacherID, int SchoolID, int ClassType, int LessonType, int Unit, string StartDate, string EndDate)
                {
                    // Lessons come ordered by StartDate, so teacher rows appear in the order of
                    // each teacher's first lesson in the range.
                    DataTable lessons = GetLessons(TeacherID, SchoolID, ClassType, LessonType, StartDate, EndDate);
                    DataTable dt = NewTable("工号:i", "老师姓名", "基本工资:m", "基本课时费:m", "总课次:i", "总课时:m", "总小时数:m", "总人次（课次）:i", "总人次（课时）:m",
                        "班级总课次费:m", "班级总课时费:m", "班级总小时费:m", "员工总课次费:m", "员工总课时费:m", "员工总小时费:m", "消耗学费:m");
                    Dictionary<int, DataRow> rows = new Dictionary<int, DataRow>();
                    foreach (DataRow l in lessons.Rows)
                    {
                        int tid = Int(l["TeacherID"]);
                        DataRow r;
                        // A teacher's first lesson creates the row. ID, name and pay fill the
                        // first four columns, and every column from ordinal 4 on is set to zero,
                        // so the casts below never meet DBNull.
                        if (!rows.TryGetValue(tid, out r))
                        {
                            r = dt.NewRow();
                            // GetPay runs once per teacher, not once per lesson, because later
                            // lessons find the row in the dictionary.
                            decimal[] pay = GetPay(tid);
                            r["工号"] = tid;
                            // The name comes from the teacher's first lesson row; later rows with
                            // a different TeacherName do not change it.
                            r["老师姓名"] = l["TeacherName"];
                            r["基本工资"] = pay[0];
                            r["基本课时费"] = pay[1];
                            foreach (DataColumn c in dt.Columns) if (c.Ordinal > 3) r[c] = 0;
                            dt.Rows.Add(r);
                            rows.Add(tid, r);
                        }
                        // fee is the class's commission per lesson hour. It is read from every
                        // lesson, so a teacher with several classes adds up each class's own rate.
                        decimal lessonsCount = Dec(l["Lessons"]), hours = Hours(l), fee = Dec(l["ClassLessonFee"]);
                        int persons = Int(l["FactCount"]);
                        r["总课次"] = (int)r["总课次"] + 1;
                        r["总课时"] = (decimal)r["总课时"] + lessonsCount;
                        r["总小时数"] = (decimal)r["总小时数"] + hours;
                        r["总人次（课次）"] = (int)r["总人次（课次）"] + persons;
                        // Person-hours weight attendance by the lesson's Lessons. For example, 8
                        // people present at a lesson with Lessons 1.5 add 8 to 总人次（课次） and 12 to
                        // 总人次（课时）.
                        r["总人次（课时）"] = (decimal)r["总人次（课时）"] + persons * lessonsCount;
                        // The class rate is added once per lesson, as rate × Lessons and as rate ×
                        // clock hours. For example, rate 50, Lessons 2 and 90 minutes add 50, 100
                        // and 75.
                        r["班级总课次费"] = (decimal)r["班级总课次费"] + fee;
                        r["班级总课时费"] = (decimal)r["班级总课时费"] + fee * lessonsCount;
                        r["班级总小时费"] = (decimal)r["班级总小时费"] + fee * hours;
                        r["消耗学费"] = (decimal)r["消耗学费"] + Dec(l["Fee"]);
                    }
                    // Staff pay needs the finished totals, so it is computed in a second pass as
                    // HourFee times the lesson count, the Lessons total and the hours total. For
                    // example, HourFee 40 with 10 lessons, 15 Lessons and 12.5 hours gives 400,
                    // 600 and 500.
                    foreach (DataRow r in dt.Rows)
                    {
                        decimal hourFee = (decimal)r["基本课时费"];
                        r["员工总课次费"] = hourFee * (int)r["总课次"];
                        r["员工总课时费"] = hourFee * (decimal)r["总课时"];
                        r["员工总小时费"] = hourFee * (decimal)r["总小时数"];
                    }
                    // AcceptChanges marks every added row Unchanged, so the returned table shows
                    // no pending changes.
                    dt.AcceptChanges();
                    return dt;
                }

                /// <summary>
                /// 一位老师的明细：DetailsType 1 按班级、2 按每次课、3 按学员考勤
                /// </summary>
                public static DataTable GetBasicShow(int TeacherID, int DetailsType, int SchoolID, int ClassType, int LessonType, string StartDate, string EndDate)
                {
                    DataTable lessons = GetLessons(TeacherID, SchoolID, ClassType, LessonType, StartDate, EndDate);
                    DataTable dt;
                    // Any DetailsType other than 2 or 3, not only 1, falls to the per-class
                    // summary in the else branch.
                    if (DetailsType == 2)
                    {
                        dt = NewTable("排课号:i", "上课时间:d", "下课时间:d", "教室", "班号:i", "班级", "主题", "出勤人数:i", "补课人数:i", "旷课人数:i", "请假人数:i", "上课类型", "老师", "消耗学费:m");
                        foreach (DataRow l in lessons.Rows)
                        {
                            // LessonType is shown as the name of its
                            // LessonTimeConfig.LessonTypeEnum member; a number with no matching
                            // member prints as the number itself.
                            dt.Rows.Add(l["LessonTimeID"], l["StartDate"], l["EndDate"], l["ClassroomName"], l["ClassID"], l["ClassName"], l["Subject"], Int(l["FactCount"]), Int(l["MakeUpCount"]),
                                Int(l["TruancyCount"]), Int(l["LeaveCount"]), ((LessonTimeConfig.LessonTypeEnum)Int(l["LessonType"])).ToString(), l["TeacherName"], Dec(l["Fee"]));
                        }
                    }
                    else if (DetailsType == 3)
                    {
                        dt = NewTable("考勤号:i", "学号:i", "姓名", "排课号:i", "上课时间:d", "下课时间:d", "主题", "教室", "班号:i", "班级", "学员课时:m", "上课类型", "老师", "消耗学费:m");
                        // Lessons are indexed by LessonTimeID, so each attendance row can take its
                        // lesson's times, room and class without another query.
                        Dictionary<int, DataRow> byID = new Dictionary<int, DataRow>();
                        foreach (DataRow l in lessons.Rows) byID[Int(l["LessonTimeID"])] = l;
                        List<OleDbParameter> ps = new List<OleDbParameter>();
                        // This query has no LeStateID or LessonType condition. Attendance
                        // belonging to lessons outside the GetLessons result is dropped by the
                        // lookup below.
                        string sql = "Select Attend.AttendID, Attend.LessonTimeID, Attend.Lessons, Attend.Price, StuClass.StudentID, StuClass.StudentName"
                            + " from ((Attend inner join StuClass on Attend.StuClassID = StuClass.StuClassID) inner join LessonTime on Attend.LessonTimeID = LessonTime.LessonTimeID)"
                            + " inner join Class on LessonTime.ClassID = Class.ClassID"
                            + Where(ps, "LessonTime.StartDate", StartDate, EndDate, "Class.SchoolID", SchoolID, ClassType)
                            + " and LessonTime.TeacherID = @TeacherID order by LessonTime.StartDate, Attend.AttendID";
                        // @TeacherID is added after Where's parameters, matching its place at the
                        // end of the SQL text.
                        ps.Add(Param("@TeacherID", OleDbType.Integer, TeacherID));
                        foreach (DataRow a in Query(sql, ps.ToArray()).Rows)
                        {
                            DataRow l;
                            // Skipping unmatched rows limits the list to lessons that passed the
                            // LeStateID and LessonType filters.
                            if (!byID.TryGetValue(Int(a["LessonTimeID"]), out l)) continue;
                            dt.Rows.Add(a["AttendID"], a["StudentID"], a["StudentName"], l["LessonTimeID"], l["StartDate"], l["EndDate"], l["Subject"], l["ClassroomName"], l["ClassID"], l["ClassName"],
                                Dec(a["Lessons"]), ((LessonTimeConfig.LessonTypeEnum)Int(l["LessonType"])).ToString(), l["TeacherName"], Dec(a["Price"]));
                        }
                    }
                    else
                    {
                        dt = NewTable("班号:i", "班级名称", "总课次:i", "总课时:m", "总小时数:m", "总人次（课次）:i", "总人次（课时）:m", "每课时提成:m", "每课时分钟数:i", "总课次费:m", "总课时费:m", "总小时费:m", "消耗学费:m");
                        Dictionary<int, DataRow> rows = new Dictionary<int, DataRow>();
                        foreach (DataRow l in lessons.Rows)
                        {
                            int cid = Int(l["ClassID"]);
                            DataRow r;
                            if (!rows.TryGetValue(cid, out r))
                            {
                                // The row starts with zero totals and takes the class's rate and
                                // minutes from its first lesson.
                                r = dt.Rows.Add(cid, l["ClassName"], 0, 0m, 0m, 0, 0m, Dec(l["ClassLessonFee"]), Int(l["LessonMinute"]), 0m, 0m, 0m, 0m);
                                rows.Add(cid, r);
                            }
                            // Here the rate is read back from the row, so it stays fixed at the
                            // class's first lesson. GetBasic_M, by contrast, reads ClassLessonFee
                            // from every lesson.
                            decimal lessonsCount = Dec(l["Lessons"]), hours = Hours(l), fee = (decimal)r["每课时提成"];
                            int persons = Int(l["FactCount"]);
                            r["总课次"] = (int)r["总课次"] + 1;
                            r["总课时"] = (decimal)r["总课时"] + lessonsCount;
                            r["总小时数"] = (decimal)r["总小时数"] + hours;
                            r["总人次（课次）"] = (int)r["总人次（课次）"] + persons;
                            r["总人次（课时）"] = (decimal)r["总人次（课时）"] + persons * lessonsCount;
                            r["总课次费"] = (decimal)r["总课次费"] + fee;
                            r["总课时费"] = (decimal)r["总课时费"] + fee * lessonsCount;
                            r["总小时费"] = (decimal)r["总小时费"] + fee * hours;
                            r["消耗学费"] = (decimal)r["消耗学费"] + Dec(l["Fee"]);
                        }
                    }
                    dt.AcceptChanges();
                    return dt;
                }
                #endregion

                #region 老师课时费
                /// <summary>
                /// 各老师的课次、课时或小时数（Unit 1、2、3）与人次，课时费 = 数量 × 固定单价 C
                /// </summary>
                public static DataTable Get01(int SchoolID, int ClassType, string StartDate, string EndDate, int Unit, decimal C)
                {
                    // Each lesson adds amount × C whatever the head count; with Unit 3, a 2-hour
                    // lesson and C 60 it adds 120.
                    return TeacherFee(SchoolID, ClassType, StartDate, EndDate, Unit, (amount, persons) => amount * C);
                }

                /// <summary>
                /// 同 Get01，每次课的单价按人数：不超过 C0 人为 C1，超过的每人加 C2，单价最高为 C3（C3 为 0 时不限）
                /// </summary>
                public static DataTable Get02(int SchoolID, int ClassType, string StartDate, string EndDate, int Unit, int C0, decimal C1, decimal C2, decimal C3)
                {
                    // The price is tiered per lesson on FactCount, then multiplied by that
                    // lesson's own amount.
                    return TeacherFee(SchoolID, ClassType, StartDate, EndDate, Unit, (amount, persons) => amount * TierPrice(persons, C0, C1, C2, C3));
                }

                /// <summary>
                /// 按人数的梯度单价：不超过 C0 人为 C1，超过的每人加 C2，单价最高为 C3（C3 为 0 时不限）；课时费结算（LessonTime.SetLessonFee）也用它
                /// </summary>
                public static decimal TierPrice(int persons, int C0, decimal C1, decimal C2, decimal C3)
                {
                    // With C0 10, C1 100, C2 5 and C3 120: 14 present gives 100 + 4 × 5 = 120, 20
                    // present gives 150 capped to 120, and 10 or fewer gives 100.
                    decimal price = C1 + Math.Max(0, persons - C0) * C2;
                    // A C3 of 0 or below leaves the price uncapped.
                    if (C3 > 0 && price > C3) price = C3;
                    return price;
                }

                private static DataTable TeacherFee(int SchoolID, int ClassType, string StartDate, string EndDate, int Unit, Func<decimal, int, decimal> Fee)
                {
                    // Covers all teachers and all lesson types, using the same completed-lesson
                    // set as GetBasic.
                    DataTable lessons = GetLessons(-1, SchoolID, ClassType, -1, StartDate, EndDate);
                    string unit = UnitName(Unit);
                    // The quantity column is named after the unit, and that name is also the key
                    // used for summing below.
                    DataTable dt = NewTable("工号:i", "老师", unit + ":m", "人次:i", "课时费:m");
                    Dictionary<int, DataRow> rows = new Dictionary<int, DataRow>();
                    foreach (DataRow l in lessons.Rows)
                    {
                        int tid = Int(l["TeacherID"]);
                        DataRow r;
                        if (!rows.TryGetValue(tid, out r))
                        {
                            r = dt.Rows.Add(tid, l["TeacherName"], 0m, 0, 0m);
                            rows.Add(tid, r);
                        }
                        decimal amount = Amount(l, Unit);
                        int persons = Int(l["FactCount"]);
                        r[unit] = (decimal)r[unit] + amount;
                        r["人次"] = (int)r["人次"] + persons;
                        // Fee receives each lesson's own amount and head count, so tiered prices
                        // apply lesson by lesson rather than to the totals.
                        r["课时费"] = (decimal)r["课时费"] + Fee(amount, persons);
                    }
                    dt.AcceptChanges();
                    return dt;
                }

                /// <summary>
                /// 各老师课上消耗的学费及提成：正常消耗、本班补课、他班补课，提成金额 = 总消耗学费 × 提成比例 C；
                /// AllState 为 false 时只计出勤（正常、迟到、早退）的考勤
                /// </summary>
                public static DataTable Get03(int SchoolID, int ClassType, string StartDate, string EndDate, decimal C, bool AllState)
                {
                    List<OleDbParameter> ps = new List<OleDbParameter>();
                    // Each result row is one attendance record joined to its lesson and to the
                    // student's enrollment. Unlike GetLessons, this query has no LeStateID
                    // condition.
                    string sql = "Select LessonTime.LessonTimeID, LessonTime.TeacherID, LessonTime.TeacherName, LessonTime.Lessons, LessonTime.ClassID, Attend.Price, Attend.MakeUp, StuClass.ClassID as StuClassClassID"
                        + " from ((LessonTime inner join Class on LessonTime.ClassID = Class.ClassID) inner join Attend on Attend.LessonTimeID = LessonTime.LessonTimeID)"
                        + " inner join StuClass on Attend.StuClassID = StuClass.StuClassID"
                        + Where(ps, "LessonTime.StartDate", StartDate, EndDate, "Class.SchoolID", SchoolID, ClassType)
                        + " and LessonTime.TeacherID > 0";
                    // When AllState is true, every attendance row of the lessons counts, whatever
                    // its state.
                    if (!AllState)
                    {
                        sql += " and Attend.AtStateID in (1, 2, 3)";
                    }
                    DataTable dt = NewTable("工号:i", "老师", "课次:i", "课时:m", "听课人次:i", "总消耗学费:m", "正常消耗:m", "本班补课:m", "他班补课:m", "提成比例:m", "提成金额:m");
                    Dictionary<int, DataRow> rows = new Dictionary<int, DataRow>();
                    // counted is shared across teachers and keyed by LessonTimeID, so a lesson
                    // with many attendance rows adds to 课次 and 课时 only once.
                    HashSet<int> counted = new HashSet<int>();
                    foreach (DataRow a in Query(sql + " order by LessonTime.TeacherID", ps.ToArray()).Rows)
                    {
                        int tid = Int(a["TeacherID"]);
                        DataRow r;
                        if (!rows.TryGetValue(tid, out r))
                        {
                            r = dt.Rows.Add(tid, a["TeacherName"], 0, 0m, 0, 0m, 0m, 0m, 0m, C, 0m);
                            rows.Add(tid, r);
                        }
                        if (counted.Add(Int(a["LessonTimeID"])))
                        {
                            r["课次"] = (int)r["课次"] + 1;
                            r["课时"] = (decimal)r["课时"] + Dec(a["Lessons"]);
                        }
                        decimal price = Dec(a["Price"]);
                        // A student enrolled in another class counts as 他班补课 whatever MakeUp says.
                        // Within the lesson's own class, a non-zero MakeUp gives 本班补课 and anything
                        // else gives 正常消耗.
                        string part = Int(a["StuClassClassID"]) != Int(a["ClassID"]) ? "他班补课" : (Int(a["MakeUp"]) != 0 ? "本班补课" : "正常消耗");
                        r["听课人次"] = (int)r["听课人次"] + 1;
                        r["总消耗学费"] = (decimal)r["总消耗学费"] + price;
                        r[part] = (decimal)r[part] + price;
                        // Recomputed after every row from the running total and rounded to 2
                        // places; for example, a total of 1234.5 with C 0.15 gives 185.18.
                        r["提成金额"] = Math.Round((decimal)r["总消耗学费"] * C, 2);
                    }
                    dt.AcceptChanges();
                    return dt;
                }
                #endregion

                #region 学费剩余
                /// <summary>
                /// 还有剩余课时的选班：总课时、退课时、单价、消耗与剩余的课时和学费
                /// </summary>
                public static DataTable Get04(int SchoolID, int ClassType)
                {
                    List<OleDbParameter> ps = new List<OleDbParameter>();
                    // BackLessons sums Change.Lessons per enrollment and is null when there are
                    // none, which Dec turns into 0. Only enrollments with Lessons above
                    // CourseProgress are returned.
                    string sql = "Select StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName, Class.CourseName, StuClass.Lessons, StuClass.UnitPrice, StuClass.CourseProgress,"
                        + " StuClass.DateAndTime, StuClass.ExpiryDate, StuClass.TrueName, StuClass.ClassName, StuClass.SchoolName,"
                        + " (Select sum(Change.Lessons) from Change where Change.StuClassID = StuClass.StuClassID) as BackLessons"
                        + " from StuClass inner join Class on StuClass.ClassID = Class.ClassID where StuClass.Lessons > StuClass.CourseProgress";
                    // The school filter here is on StuClass.SchoolID, not Class.SchoolID as in
                    // Where.
                    if (SchoolID > 0)
                    {
                        sql += " and StuClass.SchoolID = @SchoolID";
                        ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                    }
                    if (ClassType >= 0)
                    {
                        sql += " and Class.ClassType = @ClassType";
                        ps.Add(Param("@ClassType", OleDbType.Integer, ClassType));
                    }
                    DataTable dt = NewTable("学号:i", "姓名", "课程名称", "总课时:m", "退课时:m", "课时单价:m", "消耗课时:m", "消耗学费:m", "剩余课时:m", "剩余学费:m", "开始时间:d", "结束时间:d", "录入员", "所属班级", "校区名称");
                    foreach (DataRow s in Query(sql + " order by StuClass.StudentID", ps.ToArray()).Rows)
                    {
                        decimal lessons = Dec(s["Lessons"]), price = Dec(s["UnitPrice"]), used = Dec(s["CourseProgress"]);
                        // Consumed and remaining fees both use the enrollment's UnitPrice. For
                        // example, 40 Lessons with 12 used at a price of 80 gives a consumed fee
                        // of 960, 28 lessons remaining and a remaining fee of 2240. BackLessons is
                        // shown but not subtracted.
                        dt.Rows.Add(s["StudentID"], s["StudentName"], s["CourseName"], lessons, Dec(s["BackLessons"]), price, used, used * price, lessons - used, (lessons - used) * price,
                            s["DateAndTime"], s["ExpiryDate"], s["TrueName"], s["ClassName"], s["SchoolName"]);
                    }
                    dt.AcceptChanges();
                    return dt;
                }

                /// <summary>
                /// 各校区选班的总课时、已上课时、剩余课时与相应学费；ChartText、ChartValue 为图表的校区名与剩余学费。Type 未用
                /// </summary>
                public static DataTable Get05(int Type)
                {
                    DataTable dt = NewTable("校区编号:i", "校区名称", "总课时:m", "已上课时:m", "剩余课时:m", "总学费:m", "消耗学费:m", "剩余学费:m", "ChartText", "ChartValue:m");
                    // The grouping covers every StuClass row, including fully used ones, and
                    // max(SchoolName) picks one name per SchoolID.
                    DataTable s = Query("Select SchoolID, max(SchoolName) as SchoolName, sum(Lessons) as Lessons, sum(CourseProgress) as CourseProgress,"
                        + " sum(Lessons * UnitPrice) as Fee, sum(CourseProgress * UnitPrice) as UsedFee from StuClass group by SchoolID order by SchoolID");
                    foreach (DataRow r in s.Rows)
                    {
                        decimal lessons = Dec(r["Lessons"]), used = Dec(r["CourseProgress"]), fee = Dec(r["Fee"]), usedFee = Dec(r["UsedFee"]);
                        // ChartText repeats the school name and ChartValue the remaining fee. For
                        // example, a fee of 50000 with 32000 used gives 18000 in both 剩余学费 and
                        // ChartValue.
                        dt.Rows.Add(r["SchoolID"], r["SchoolName"], lessons, used, lessons - used, fee, usedFee, fee - usedFee, r["SchoolName"], fee - usedFee);
                    }
                    dt.AcceptChanges();
                    return dt;
                }
                #endregion
            }
        }
        #endregion
    }
}
