/*
 * Reads and writes attendance records that tie an enrolment (StuClass) to a lesson time, and looks
 * after each enrolment's lesson price model. The read methods build on the shared Fields select,
 * which joins every attendance to its lesson, enrolment and class. The write methods first work
 * out which enrolment IDs are allowed, using GetStudent against the lesson's class, and then pass
 * only that filtered list to AttendManager. A price model is a list of decimal pairs, [price per
 * lesson, number of lessons], and the helpers walk it in list order. CreateLessonPriceArray
 * rebuilds models and re-prices attendances for many enrolments inside one transaction.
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
        #region 考勤
        /// <summary>
        /// 考勤表
        /// </summary>
        public class Attend
        {
            /// <summary>
            /// 考勤及其上课时间、班级、学员的字段；中文列（学号、姓名、家庭作业、剩余课时、到期时间、课堂表现）是按考勤发短信时内容模板的变量
            /// </summary>
            const string Fields = "Select Attend.*, LessonTime.StartDate, LessonTime.EndDate, LessonTime.ClassID, LessonTime.TeacherName, LessonTime.Subject, Class.ClassName, StuClass.StudentID, StuClass.StudentName, StuClass.StudentID as [学号], StuClass.StudentName as [姓名], LessonTime.Remark as [家庭作业], (StuClass.Lessons - StuClass.CourseProgress) as [剩余课时], StuClass.ExpiryDate as [到期时间], Attend.Remark as [课堂表现] from ((Attend inner join LessonTime on Attend.LessonTimeID = LessonTime.LessonTimeID) inner join StuClass on Attend.StuClassID = StuClass.StuClassID) left join Class on LessonTime.ClassID = Class.ClassID";

            /// <summary>
            /// 选班在这次课是否已有考勤
            /// </summary>
            public static bool ExistAttend(int StuClassID, int LessonTimeID)
            {
                // Counts the rows instead of fetching them, so any number of attendances for this
                // pair, including duplicates, still returns true.
                return getInt("Select count(*) from Attend where StuClassID = @StuClassID and LessonTimeID = @LessonTimeID", true,
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@LessonTimeID", OleDbType.Integer, LessonTimeID)) > 0;
            }

            /// <summary>
            /// 选班在这次课是否已有考勤（在调用者的事务中）
            /// </summary>
            public static bool ExistAttend(OleDbCommand Comm, int StuClassID, int LessonTimeID)
            {
                // Same check as the overload above, but it runs on the caller's command, so it
                // sees rows that the caller's open transaction has not yet committed.
                return getInt(Comm, "Select count(*) from Attend where StuClassID = @StuClassID and LessonTimeID = @LessonTimeID", true,
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@LessonTimeID", OleDbType.Integer, LessonTimeID)) > 0;
            }

            /// <summary>
            /// 一条考勤的班级、上课时间与学员
            /// </summary>
            public static DataTable GetAttendInfo(int AttendID)
            {
                // Returns an empty table when AttendID does not exist; there is no special null
                // case.
                return Query(Fields + " where Attend.AttendID = @AttendID", Param("@AttendID", OleDbType.Integer, AttendID));
            }

            /// <summary>
            /// 学员的全部考勤，新的在前
            /// </summary>
            public static DataTable GetAttends(int StudentID)
            {
                // Lessons at the same StartDate come back in no defined order between them.
                return Query(Fields + " where StuClass.StudentID = @StudentID order by LessonTime.StartDate desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 这次课中某些选班的考勤
            /// </summary>
            public static DataTable GetAttends(int LessonTimeID, StringID StuClassIDs)
            {
                // A null StuClassIDs becomes an empty string, and the string overload treats that
                // as "every enrolment in the lesson".
                return GetAttends(LessonTimeID, StuClassIDs == null ? "" : StuClassIDs.Ids);
            }

            /// <summary>
            /// 这次课中某些选班（以逗号分隔的编号，空时为全部）的考勤
            /// </summary>
            public static DataTable GetAttends(int LessonTimeID, string StuClassIDs)
            {
                // OleDb binds parameters by position, not by name, so @LessonTimeID must be added
                // first because it is the first placeholder in the SQL.
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                string sql = Fields + " where Attend.LessonTimeID = @LessonTimeID";
                List<string> marks = new List<string>();
                // Example: "3, x,,7" splits into "3", " x" and "7". "x" fails TryParse and is
                // skipped, so the filter becomes "in (@S0,@S1)" bound to 3 and 7.
                foreach (string s in (StuClassIDs ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int id;
                    if (!int.TryParse(s.Trim(), out id)) continue;
                    // Each placeholder is named from the count so far (@S0, @S1, …). The parameter
                    // is added right after it, so the order of the parameters matches the order of
                    // the placeholders.
                    marks.Add("@S" + marks.Count);
                    ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
                }
                // If no token parses, no IN clause is added and every attendance of the lesson is
                // returned. Input that is not a number never widens or breaks the query.
                if (marks.Count > 0) sql += " and Attend.StuClassID in (" + string.Join(",", marks.ToArray()) + ")";
                return Query(sql + " order by StuClass.StudentName", ps.ToArray());
            }

            /// <summary>
            /// 考勤所属学员的资料（photo 为 true 时含照片）
            /// </summary>
            public static DataTable GetStudent(int AttendID, bool photo)
            {
                // The Photo column is only in the select when photo is true, so callers must not
                // read it otherwise. The left join keeps attendances whose enrolment has no class
                // row.
                return Query("Select Student.StudentID, Student.StudentName, Student.Sex, Student.Phone, Student.SchoolName" + (photo ? ", Student.Photo" : "") + ", Attend.AttendID, Attend.AtStateID, Attend.SignOn, Attend.SignOut, Class.ClassName from ((Attend inner join StuClass on Attend.StuClassID = StuClass.StuClassID) inner join Student on StuClass.StudentID = Student.StudentID) left join Class on StuClass.ClassID = Class.ClassID where Attend.AttendID = @AttendID",
                    Param("@AttendID", OleDbType.Integer, AttendID));
            }

            /// <summary>
            /// 学员的资料（photo 为 true 时含照片）
            /// </summary>
            public static DataTable GetStudent2(int StudentID, bool photo)
            {
                // Same photo rule as the overload above: the column is absent from the result
                // unless photo is true.
                return Query("Select StudentID, StudentName, Sex, Phone, SchoolName" + (photo ? ", Photo" : "") + " from Student where StudentID = @StudentID",
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 这次课可录考勤的学员（在读的选班）；IsFinish 为 true 时去掉课时已上完或这次课前已过有效期的（同 StudentManager.GetStudent），IsDouble 为 true 时去掉已有考勤的
            /// </summary>
            public static DataTable GetStudent(int LessonTimeID, bool NormalState, bool IsFinish, bool IsDouble)
            {
                // Enrolments are matched through the lesson's ClassID, so only students of the
                // class that owns this lesson time can appear.
                string sql = "Select StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName, StuClass.Lessons, StuClass.CourseProgress, StuClass.QuantifiedType, StuClass.ScStateID from StuClass, LessonTime where StuClass.ClassID = LessonTime.ClassID and LessonTime.LessonTimeID = @LessonTimeID";
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                if (NormalState) sql += " and StuClass.ScStateID = 1";
                // The validity clause comes from swq.Data.GetValidStuClass and is checked against
                // the lesson's start date, not against today. No parameter is added here.
                if (IsFinish) sql += " and " + swq.Data.GetValidStuClass("LessonTime.StartDate");
                if (IsDouble)
                {
                    // The same lesson ID needs a second parameter (@LessonTimeID2) because OleDb
                    // binds by position. It is added last, which matches where this subquery sits
                    // in the SQL.
                    sql += " and StuClass.StuClassID not in (Select StuClassID from Attend where LessonTimeID = @LessonTimeID2)";
                    ps.Add(Param("@LessonTimeID2", OleDbType.Integer, LessonTimeID));
                }
                return Query(sql + " order by StuClass.StudentName", ps.ToArray());
            }

            /// <summary>
            /// 为这次课所有在读、尚无考勤的学员记同一种考勤（AttendManager.InsertAttendTran）
            /// </summary>
            public static void InsertAttendTran(int LessonTimeID, int AtStateID)
            {
                // Only enrolments in state 1 that have no attendance yet are collected. Calling
                // this twice for the same lesson therefore adds nothing the second time.
                StringID sid = new StringID();
                // The (int) cast requires StuClassID to come back as an Int32 column, or the
                // unboxing throws.
                foreach (DataRow dr in GetStudent(LessonTimeID, true, false, true).Rows) sid.Items.Add((int)dr["StuClassID"]);
                // AttendManager is not called at all when nobody is eligible. This overload passes
                // the current time as text where the other overload passes null.
                if (sid.Items.Count > 0)
                    AttendManager.InsertAttendTran(LessonTimeID, sid, AtStateID, DateTime.Now.ToString(), "");
            }

            /// <summary>
            /// 为这次课中选中的学员（选班号，老师点名页的学员名单）记考勤（AttendManager.InsertAttendTran），同教务与手机点名不记签到时间
            /// </summary>
            public static void InsertAttendTran(int LessonTimeID, StringID StudentIDs, int AtStateID, string Remark)
            {
                // StudentIDs must not be null; it is read on every row.
                StringID sid = new StringID();
                // The filters are off here, so any enrolment of the lesson's class qualifies
                // whatever its state. IDs that do not belong to this lesson's class are silently
                // dropped.
                foreach (DataRow dr in GetStudent(LessonTimeID, false, false, false).Rows)
                    if (StudentIDs.Items.Contains((int)dr["StuClassID"])) sid.Items.Add((int)dr["StuClassID"]);
                if (sid.Items.Count > 0)
                    AttendManager.InsertAttendTran(LessonTimeID, sid, AtStateID, null, Remark);
            }

            /// <summary>
            /// 修改考勤的状态、课时与备注，课时包与补课不变（AttendManager.UpdateAttendTran）；钱包扣费的（StuCourseID 为 0）同手机老师点名按课时 × 选班单价重算金额
            /// </summary>
            public static void UpdateAttendTran(int AtStateID, int Lessons, string Remark, int AttendID)
            {
                // The values come back in select order: v[0] Price, v[1] StuCourseID, v[2] MakeUp,
                // v[3] UnitPrice.
                List<object> v = getValues("Select Attend.Price, Attend.StuCourseID, Attend.MakeUp, StuClass.UnitPrice from Attend inner join StuClass on Attend.StuClassID = StuClass.StuClassID where Attend.AttendID = @AttendID", true, Param("@AttendID", OleDbType.Integer, AttendID));
                // An AttendID that does not exist makes this a silent no-op.
                if (v.Count == 0) return;
                // The price is recomputed only when the attendance was paid from the wallet
                // (StuCourseID 0) and swq.TeacherAttendStuCourse is not 2. For example, 2 lessons
                // × a UnitPrice of 45.5 gives 91. In every other case the stored price is kept.
                decimal Price = Convert.ToInt32(v[1]) == 0 && swq.TeacherAttendStuCourse != 2 ? Lessons * Convert.ToDecimal(v[3]) : Convert.ToDecimal(v[0]);
                // The package (StuCourseID) and make-up flag are passed back as they were read, so
                // only the state, lessons, price and remark can change.
                AttendManager.UpdateAttendTran(AtStateID, Lessons, Price, Remark, Convert.ToInt32(v[1]), Convert.ToInt32(v[2]), 0, AttendID);
            }

            /// <summary>
            /// 删除考勤（AttendManager.DeleteAttendTran）
            /// </summary>
            public static void DeleteAttendTran(int AttendID)
            {
                AttendManager.DeleteAttendTran(AttendID);
            }

            #region 课价模型（LessonPriceManger）
            /// <summary>
            /// 选班的课价段（见 LessonPriceManger.GetLessonPrice）；UnitID 为选班的计量单位，re 为是否用于重算（两者都按当前消费与退费计算）
            /// </summary>
            public static List<decimal[]> GetLessonPrice(OleDbCommand Comm, int StuClassID, int UnitID, bool re)
            {
                // Delegates to LessonPriceManger on the caller's command, so it reads rows from
                // the caller's open transaction.
                return LessonPriceManger.GetLessonPrice(Comm, StuClassID);
            }

            /// <summary>
            /// 课价段的课时总数（不足一课时的零头不计）
            /// </summary>
            public static int GetLessons(List<decimal[]> LessonPrice)
            {
                // Example: segments [30, 10] and [25, 5.5] add up to 15.5 lessons, and Math.Floor
                // gives 15.
                decimal n = 0;
                foreach (decimal[] s in LessonPrice) n += s[1];
                return (int)Math.Floor(n);
            }

            /// <summary>
            /// 第 Index 个课时（从 1 起）的课价；超出已购课时为 0
            /// </summary>
            public static decimal GetUnitPrice(List<decimal[]> LessonPrice, int Index)
            {
                // Walks the segments, adding up their lesson counts, and returns the price of the
                // first segment whose running total reaches Index.
                decimal n = 0;
                foreach (decimal[] s in LessonPrice)
                {
                    n += s[1];
                    // With [30, 10] and [25, 5], Index 10 returns 30, Index 11 returns 25, and
                    // Index 16 runs past 15 and falls through to 0. An Index of 0 or below returns
                    // the first segment's price.
                    if (Index <= n) return s[0];
                }
                return 0;
            }

            /// <summary>
            /// 选班的课价模型文字；save 为 true 时重建并记入 StuClass.LessonPriceArray
            /// </summary>
            public static string accLessonPriceArray(OleDbCommand Comm, int StuClassID, int UnitID, bool save)
            {
                // When save is true, the returned text is whatever
                // LessonPriceManger.CreateLessonPriceArray produces, not the format built below.
                if (save) return LessonPriceManger.CreateLessonPriceArray(Comm, StuClassID);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (decimal[] s in LessonPriceManger.GetLessonPrice(Comm, StuClassID))
                {
                    // Each segment is written as price×count followed by a semicolon, with
                    // trailing zeros dropped. For example, 30.0000 and 10 become "30×10;" and 12.5
                    // and 5.50 become "12.5×5.5;".
                    sb.AppendFormat("{0:0.####}×{1:0.##};", s[0], s[1]);
                }
                // An enrolment with no segments gives an empty string.
                return sb.ToString();
            }

            /// <summary>
            /// 为一批选班（列 StuClassID）重建课价模型并按它重算各次考勤的课时费，同一事务
            /// </summary>
            public static void CreateLessonPriceArray(DataTable dtStuClass)
            {
                // One connection and one transaction cover every row, so each model and its
                // attendance prices move together.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.Transaction = Conn.BeginTransaction();
                    try
                    {
                        foreach (DataRow dr in dtStuClass.Rows)
                        {
                            // The model must be rebuilt before accAttendPrice runs, so that
                            // attendance fees are priced from the new model and not the old one.
                            LessonPriceManger.CreateLessonPriceArray(Comm, (int)dr["StuClassID"]);
                            LessonPriceManger.accAttendPrice(Comm, (int)dr["StuClassID"]);
                        }
                        // The commit happens only after every row has succeeded.
                        Comm.Transaction.Commit();
                    }
                    catch
                    {
                        // Any failure, including a StuClassID that is not an Int32, rolls back all
                        // rows, and the exception is rethrown to the caller.
                        Comm.Transaction.Rollback();
                        throw;
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
