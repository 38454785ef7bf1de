/*
 * Stores prospective students and their follow-up replies. Supports searching, creating, editing,
 * reassigning between course advisers and schools, and moving rows between the public and private
 * pools. Creation and editing share the InfoColumns list, whose order must match the order of the
 * values passed to InsertRow and UpdateRow. Inserting, editing or deleting a reply ends with
 * accLastPost in the same transaction. accLastPost recomputes the reply count and the last- and
 * next-reply fields from the Reply table, so after any of these calls those fields follow the
 * newest reply. Reassignment either updates all of an owner's rows in one statement or loops over
 * chosen ids, one statement per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 潜在学员
        /// <summary>
        /// 潜在学员（咨询）表与回访表
        /// </summary>
        public class Potential
        {
            /// <summary>
            /// 潜在学员的资料字段（新建、修改共用）
            /// </summary>
            const string InfoColumns = "PotentialName,CourseID,CourseName,DateAndTime,Sex,Appellation,FreeTimes,Birthday,OldStudent,StudentID,Tel,Phone,Tel1,Tel2,Tel3,QQ,WeiXin,Email,HomeAddress,PostCode,School,Grade,Class,Custom1,Custom2,Custom3,Custom4,Custom5,TimeRule,MediaID,MediaName,StatusID,StatusName,Remark,NextReplyDate,Gatherers,GatherID,GatherName,UserID,TrueName,SchoolID,SchoolName";

            /// <summary>
            /// 获取潜在学员
            /// </summary>
            public static DataTable GetPotential(int PotentialID)
            {
                return Query("Select * from Potential where PotentialID = @PotentialID", Param("@PotentialID", OleDbType.Integer, PotentialID));
            }

            /// <summary>
            /// 分页的潜在学员：校区、课程顾问、采集人、姓名、科目系列、科目、电话、QQ、登记日期范围、年龄范围（-1 不限）、学校、年级、班级、
            /// NextReplyDays（>0 时为该天数内应回访的）、渠道、状态（以逗号分隔）、是否公共（-1 不限）、排序（1 最后回访、2 下次回访、3 编号，其它登记日期）
            /// </summary>
            public static DataTable GetPotential(VirtualRecord record, int SchoolID, int UserID, int GatherID, string PotentialName, int CourseTypeID, int CourseID, string Tel, string QQ, string StartDate, string EndDate, int AgeStart, int AgeEnd, string School, string Grade, string Class, int NextReplyDays, int MediaID, string StatusIDs, int IsPublic, int OrderMode)
            {
                // The WHERE clause is built one filter at a time, and each filter adds its
                // condition and its parameter together. OleDb binds parameters by position, so ps
                // must stay in the same order as the placeholders in sql. The "1 = 1" start lets
                // every filter begin with "and".
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string sql = "Select Potential.* from Potential where 1 = 1";
                // A school, adviser or gatherer id of zero or less means that filter is not
                // applied.
                if (SchoolID > 0) { sql += " and Potential.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (UserID > 0) { sql += " and Potential.UserID = @UserID"; ps.Add(Param("@UserID", OleDbType.Integer, UserID)); }
                if (GatherID > 0) { sql += " and Potential.GatherID = @GatherID"; ps.Add(Param("@GatherID", OleDbType.Integer, GatherID)); }
                // The name is matched as a substring by wrapping it in % on both sides.
                if (!string.IsNullOrEmpty(PotentialName)) { sql += " and Potential.PotentialName like @PotentialName"; ps.Add(Param("@PotentialName", OleDbType.VarWChar, 50, "%" + PotentialName + "%")); }
                // The course type filters through the Course table; if CourseID is also given,
                // both conditions must hold.
                if (CourseTypeID > 0) { sql += " and Potential.CourseID in (Select CourseID from Course where CourseTypeID = @CourseTypeID)"; ps.Add(Param("@CourseTypeID", OleDbType.Integer, CourseTypeID)); }
                if (CourseID > 0) { sql += " and Potential.CourseID = @CourseID"; ps.Add(Param("@CourseID", OleDbType.Integer, CourseID)); }
                if (!string.IsNullOrEmpty(Tel))
                {
                    // One phone number is compared with all five phone columns, so the same value
                    // is added five times as five positional parameters.
                    sql += " and (Potential.Tel = @Tel or Potential.Phone = @Phone or Potential.Tel1 = @Tel1 or Potential.Tel2 = @Tel2 or Potential.Tel3 = @Tel3)";
                    foreach (string n in new string[] { "@Tel", "@Phone", "@Tel1", "@Tel2", "@Tel3" }) ps.Add(Param(n, OleDbType.VarWChar, 50, Tel));
                }
                if (!string.IsNullOrEmpty(QQ)) { sql += " and Potential.QQ = @QQ"; ps.Add(Param("@QQ", OleDbType.VarWChar, 50, QQ)); }
                DateTime d;
                // An empty or unparsable date skips its filter; the start bound is inclusive.
                if (DateTime.TryParse(StartDate, out d)) { sql += " and Potential.DateAndTime >= @StartDate"; ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, d)); }
                // The end bound is midnight after the end date, so every time on the end date is
                // included: for end date D, rows match while DateAndTime is before D+1 at 00:00.
                if (DateTime.TryParse(EndDate, out d)) { sql += " and Potential.DateAndTime < @EndDate"; ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, d.Date.AddDays(1))); }
                // 年龄按出生年份算（今年减出生年），与学员的年龄筛选（db.Student.GetStudent）相同：只选起始年龄时只查这一岁，截止小于起始时不限
                if (AgeStart >= 0 && AgeEnd < 0) AgeEnd = AgeStart;
                // A reversed range such as 9 to 6 turns off both bounds, so no age filter is
                // applied.
                if (AgeStart >= 0 && AgeEnd < AgeStart) AgeStart = AgeEnd = -1;
                // The year comes from cDateTime.Now. With AgeStart 5 and AgeEnd 7, this bound and
                // the next keep birthdays from 1 January of (year − 7) to before 1 January of
                // (year − 4), which is ages 5 to 7 by birth year.
                if (AgeStart >= 0) { sql += " and Potential.Birthday < @BirthdayMax"; ps.Add(Param("@BirthdayMax", OleDbType.DBTimeStamp, new DateTime(cDateTime.Now.Year - AgeStart + 1, 1, 1))); }
                if (AgeEnd >= 0) { sql += " and Potential.Birthday >= @BirthdayMin"; ps.Add(Param("@BirthdayMin", OleDbType.DBTimeStamp, new DateTime(cDateTime.Now.Year - AgeEnd, 1, 1))); }
                // School matches as a substring, while Grade must match exactly.
                if (!string.IsNullOrEmpty(School)) { sql += " and Potential.School like @School"; ps.Add(Param("@School", OleDbType.VarWChar, 100, "%" + School + "%")); }
                if (!string.IsNullOrEmpty(Grade)) { sql += " and Potential.Grade = @Grade"; ps.Add(Param("@Grade", OleDbType.VarWChar, 50, Grade)); }
                // 班级按所含文字查，与学员的班级筛选（db.Student.GetStudent）相同
                if (!string.IsNullOrEmpty(Class)) { sql += " and Potential.Class like @Class"; ps.Add(Param("@Class", OleDbType.VarWChar, 50, "%" + Class + "%")); }
                // Keeps rows whose next reply date is before today plus NextReplyDays, so overdue
                // rows are included: with 3, that means overdue dates, today and the next two
                // days. Rows with no next reply date do not match.
                if (NextReplyDays > 0) { sql += " and Potential.NextReplyDate < @NextReplyDate"; ps.Add(Param("@NextReplyDate", OleDbType.DBTimeStamp, DateTime.Today.AddDays(NextReplyDays))); }
                if (MediaID > 0) { sql += " and Potential.MediaID = @MediaID"; ps.Add(Param("@MediaID", OleDbType.Integer, MediaID)); }
                if (!string.IsNullOrEmpty(StatusIDs))
                {
                    List<string> marks = new List<string>();
                    // Each numeric id gets its own placeholder @S0, @S1 and so on, and non-numeric
                    // pieces are skipped. For "2, x,5" the clause becomes StatusID in (@S0,@S1)
                    // with the values 2 and 5.
                    foreach (string s in StatusIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int id;
                        if (!int.TryParse(s.Trim(), out id)) continue;
                        marks.Add("@S" + marks.Count);
                        ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
                    }
                    // If no piece was numeric, no status condition is added, so the list does not
                    // narrow the result at all.
                    if (marks.Count > 0) sql += " and Potential.StatusID in (" + string.Join(",", marks.ToArray()) + ")";
                }
                // Any negative IsPublic includes both public and private rows.
                if (IsPublic >= 0) { sql += " and Potential.IsPublic = @IsPublic"; ps.Add(Param("@IsPublic", OleDbType.Integer, IsPublic)); }
                // Every mode sorts newest first except mode 2, which puts the earliest next reply
                // date first.
                switch (OrderMode)
                {
                    case 1: sql += " order by Potential.LastPostTime desc"; break;
                    case 2: sql += " order by Potential.NextReplyDate"; break;
                    case 3: sql += " order by Potential.PotentialID desc"; break;
                    default: sql += " order by Potential.DateAndTime desc"; break;
                }
                // The finished query and its ordered parameters go to PageQuery together with
                // record.
                return PageQuery(record, sql, ps.ToArray());
            }

            /// <summary>
            /// 以逗号分隔的编号取潜在学员
            /// </summary>
            public static DataTable GetPotentials(string PotentialIDs)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // IdParams returns the placeholder text for the in-list and adds the matching
                // parameters to ps.
                string marks = IdParams(PotentialIDs, ps);
                // With no placeholders, a query that matches nothing still returns a table with
                // the Potential columns, so loops such as Potential_Move run zero times.
                if (marks == "") return Query("Select * from Potential where 1 = 0");
                return Query("Select * from Potential where PotentialID in (" + marks + ")", ps.ToArray());
            }

            /// <summary>
            /// 已转为学员（StudentID）的潜在学员记录
            /// </summary>
            public static DataTable GetStuPotentials(int StudentID)
            {
                return Query("Select * from Potential where StudentID = @StudentID order by DateAndTime desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 来电号码对应的潜在学员
            /// </summary>
            public static DataSet GetCallerPotential(string Tel)
            {
                DataSet ds = new DataSet();
                // Uses the same five-column phone match as the paged search; a copy of the result
                // becomes the DataSet's only table.
                ds.Tables.Add(Query("Select * from Potential where Tel = @Tel or Phone = @Phone or Tel1 = @Tel1 or Tel2 = @Tel2 or Tel3 = @Tel3",
                    Param("@Tel", OleDbType.VarWChar, 50, Tel), Param("@Phone", OleDbType.VarWChar, 50, Tel), Param("@Tel1", OleDbType.VarWChar, 50, Tel),
                    Param("@Tel2", OleDbType.VarWChar, 50, Tel), Param("@Tel3", OleDbType.VarWChar, 50, Tel)).Copy());
                return ds;
            }

            /// <summary>
            /// 课程顾问自某日起登记的潜在学员（日期为空时为全部）
            /// </summary>
            public static DataTable GetPotentialsForUser(string StartDate, int UserID)
            {
                DateTime d;
                // An empty or unparsable StartDate returns every row for the adviser, oldest
                // first.
                if (DateTime.TryParse(StartDate, out d))
                    return Query("Select * from Potential where UserID = @UserID and DateAndTime >= @StartDate order by DateAndTime",
                        Param("@UserID", OleDbType.Integer, UserID), Param("@StartDate", OleDbType.DBTimeStamp, d));
                return Query("Select * from Potential where UserID = @UserID order by DateAndTime", Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 课程顾问自某日起登记的潜在学员数
            /// </summary>
            public static int GetPotentialCount(string StartDate, int UserID)
            {
                // The count comes from loading the same rows and counting them, so it follows
                // exactly the filter of GetPotentialsForUser.
                return GetPotentialsForUser(StartDate, UserID).Rows.Count;
            }

            /// <summary>
            /// 新建潜在学员，返回是否成功
            /// </summary>
            public static bool InsertPotentialTran(string PotentialName, int CourseID, string CourseName, int Origin, string DateAndTime, int Sex, string Appellation, string FreeTimes, object Birthday, int OldStudent, object StudentID, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string WeiXin, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string TimeRule, int MediaID, string MediaName, int StatusID, string StatusName, string Remark, object NextReplyDate, string Gatherers, int GatherID, string GatherName, int UserID, string TrueName, int SchoolID, string SchoolName, int AcquisitionMode)
            {
                return RunTran(Comm =>
                {
                    // Values follow InfoColumns in order, then Origin, AcquisitionMode and two
                    // timestamps. InsertTime and LastPostTime both start at now, which is the same
                    // state accLastPost restores once all replies are gone.
                    InsertRow(Comm, "Potential", InfoColumns + ",Origin,AcquisitionMode,InsertTime,LastPostTime",
                        PotentialName, CourseID, CourseName, DateAndTime, Sex, Appellation, FreeTimes, Birthday, OldStudent, StudentID, Tel, Phone, Tel1, Tel2, Tel3, QQ, WeiXin, Email, HomeAddress, PostCode, School, Grade, Class, Custom1, Custom2, Custom3, Custom4, Custom5, TimeRule, MediaID, MediaName, StatusID, StatusName, Remark, NextReplyDate, Gatherers, GatherID, GatherName, UserID, TrueName, SchoolID, SchoolName, Origin, AcquisitionMode, DateTime.Now, DateTime.Now);
                    return true;
                });
            }

            /// <summary>
            /// 新建潜在学员（无采集人编号与姓名）
            /// </summary>
            public static bool InsertPotentialTran(string PotentialName, int CourseID, string CourseName, int Origin, string DateAndTime, int Sex, string Appellation, string FreeTimes, object Birthday, int OldStudent, object StudentID, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string WeiXin, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string TimeRule, int MediaID, string MediaName, int StatusID, string StatusName, string Remark, object NextReplyDate, string Gatherers, int UserID, string TrueName, int SchoolID, string SchoolName, int AcquisitionMode)
            {
                // Delegates to the full overload with GatherID 0 and an empty GatherName.
                return InsertPotentialTran(PotentialName, CourseID, CourseName, Origin, DateAndTime, Sex, Appellation, FreeTimes, Birthday, OldStudent, StudentID, Tel, Phone, Tel1, Tel2, Tel3, QQ, WeiXin, Email, HomeAddress, PostCode, School, Grade, Class, Custom1, Custom2, Custom3, Custom4, Custom5, TimeRule, MediaID, MediaName, StatusID, StatusName, Remark, NextReplyDate, Gatherers, 0, "", UserID, TrueName, SchoolID, SchoolName, AcquisitionMode);
            }

            /// <summary>
            /// 导入时新建潜在学员（在调用者的事务中），含课程顾问、咨询日期、首次回访内容与导入批次
            /// </summary>
            public static void InsertPotential(OleDbCommand Comm, string PotentialName, int CourseID, string CourseName, int Origin, string DateAndTime, int Sex, string Appellation, string FreeTimes, object Birthday, int OldStudent, object StudentID, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string WeiXin, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string TimeRule, int MediaID, string MediaName, int ConsultantID, string ConsultantName, string ConsultDate, string Remark, int StatusID, string StatusName, string LastPostContent, object NextReplyDate, string Gatherers, int GatherID, string GatherName, int UserID, string TrueName, int SchoolID, string SchoolName, int AcquisitionMode, int ImportBatchID)
            {
                DateTime cd;
                // Runs in the caller's Comm and opens no transaction of its own. An unparsable
                // ConsultDate is stored as DBNull instead of making the row fail.
                InsertRow(Comm, "Potential", InfoColumns + ",Origin,AcquisitionMode,ConsultantID,ConsultantName,ConsultDate,LastPostContent,ImportBatchID,InsertTime,LastPostTime",
                    PotentialName, CourseID, CourseName, DateAndTime, Sex, Appellation, FreeTimes, Birthday, OldStudent, StudentID, Tel, Phone, Tel1, Tel2, Tel3, QQ, WeiXin, Email, HomeAddress, PostCode, School, Grade, Class, Custom1, Custom2, Custom3, Custom4, Custom5, TimeRule, MediaID, MediaName, StatusID, StatusName, Remark, NextReplyDate, Gatherers, GatherID, GatherName, UserID, TrueName, SchoolID, SchoolName, Origin, AcquisitionMode,
                    ConsultantID, ConsultantName, DateTime.TryParse(ConsultDate, out cd) ? (object)cd : DBNull.Value, LastPostContent, ImportBatchID, DateTime.Now, DateTime.Now);
            }

            /// <summary>
            /// 修改潜在学员
            /// </summary>
            public static bool UpdatePotentialTran(string PotentialName, int CourseID, string CourseName, string DateAndTime, int Sex, string Appellation, string FreeTimes, object Birthday, int OldStudent, object StudentID, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string WeiXin, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string TimeRule, int MediaID, string MediaName, int StatusID, string StatusName, string Remark, object NextReplyDate, string Gatherers, int GatherID, string GatherName, int UserID, string TrueName, int SchoolID, string SchoolName, int PotentialID)
            {
                return RunTran(Comm =>
                {
                    // Rewrites only the InfoColumns fields, with PotentialID last as the key
                    // value. Origin, AcquisitionMode, IsPublic and the reply statistics keep their
                    // values.
                    UpdateRow(Comm, "Potential", InfoColumns, "PotentialID",
                        PotentialName, CourseID, CourseName, DateAndTime, Sex, Appellation, FreeTimes, Birthday, OldStudent, StudentID, Tel, Phone, Tel1, Tel2, Tel3, QQ, WeiXin, Email, HomeAddress, PostCode, School, Grade, Class, Custom1, Custom2, Custom3, Custom4, Custom5, TimeRule, MediaID, MediaName, StatusID, StatusName, Remark, NextReplyDate, Gatherers, GatherID, GatherName, UserID, TrueName, SchoolID, SchoolName, PotentialID);
                    return true;
                });
            }

            /// <summary>
            /// 分配课程顾问
            /// </summary>
            public static void UpdatePotential(string TrueName, int UserID, int PotentialID)
            {
                // Assigning an adviser always makes the row private (IsPublic 0).
                exc("Update Potential set UserID = @UserID, TrueName = @TrueName, IsPublic = 0 where PotentialID = @PotentialID",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, 50, TrueName), Param("@PotentialID", OleDbType.Integer, PotentialID));
            }

            /// <summary>
            /// 分配课程顾问并转到另一校区
            /// </summary>
            public static void UpdatePotential(string TrueName, int UserID, string SchoolName, int SchoolID, int PotentialID)
            {
                // Same as the overload above, but also moves the row to the given school.
                exc("Update Potential set UserID = @UserID, TrueName = @TrueName, SchoolName = @SchoolName, SchoolID = @SchoolID, IsPublic = 0 where PotentialID = @PotentialID",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                    Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName), Param("@SchoolID", OleDbType.Integer, SchoolID), Param("@PotentialID", OleDbType.Integer, PotentialID));
            }

            /// <summary>
            /// 课程顾问把自己的潜在学员设为公共（IsPublic）或私有
            /// </summary>
            public static void UpdatePotential(int IsPublic, int UserID, int PotentialID)
            {
                // The UserID condition means only the owner's row changes; for someone else's row
                // zero rows are updated and nothing reports it.
                exc("Update Potential set IsPublic = @IsPublic where PotentialID = @PotentialID and UserID = @UserID",
                    Param("@IsPublic", OleDbType.Integer, IsPublic), Param("@PotentialID", OleDbType.Integer, PotentialID), Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 把一个课程顾问的全部潜在学员转给另一个，返回转移的行数
            /// </summary>
            public static int Potential_Move(int FromUserID, string TrueName, int UserID)
            {
                // Moves every row of the old owner in one statement and leaves IsPublic unchanged,
                // unlike the per-id moves, which set it to 0.
                return exc("Update Potential set UserID = @UserID, TrueName = @TrueName where UserID = @FromUserID",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, 50, TrueName), Param("@FromUserID", OleDbType.Integer, FromUserID));
            }

            /// <summary>
            /// 把一个课程顾问的全部潜在学员转给另一校区的课程顾问
            /// </summary>
            public static int Potential_Move(int FromUserID, string TrueName, int UserID, string SchoolName, int SchoolID)
            {
                // Same single-statement move as above, but the school fields are rewritten for
                // every moved row as well.
                return exc("Update Potential set UserID = @UserID, TrueName = @TrueName, SchoolName = @SchoolName, SchoolID = @SchoolID where UserID = @FromUserID",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                    Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName), Param("@SchoolID", OleDbType.Integer, SchoolID), Param("@FromUserID", OleDbType.Integer, FromUserID));
            }

            /// <summary>
            /// 把选中的潜在学员（以逗号分隔的编号）转给课程顾问
            /// </summary>
            public static int Potential_Move(string PotentialIDs, string TrueName, int UserID)
            {
                int n = 0;
                // Each row is updated by its own statement, not in one transaction, and the count
                // is the number of rows found for the ids.
                foreach (DataRow dr in GetPotentials(PotentialIDs).Rows)
                {
                    UpdatePotential(TrueName, UserID, (int)dr["PotentialID"]);
                    n++;
                }
                return n;
            }

            /// <summary>
            /// 把选中的潜在学员转给另一校区的课程顾问；OperatorID 为操作员（只能转移自己的或公共的，管理员 1 不限）
            /// </summary>
            public static int Potential_Move(string PotentialIDs, string TrueName, int UserID, string SchoolName, int SchoolID, int OperatorID)
            {
                int n = 0;
                foreach (DataRow dr in GetPotentials(PotentialIDs).Rows)
                {
                    // A row is skipped when the operator is not user 1, does not own the row, and
                    // the row is private. For example, operator 7 may move rows owned by 7 or any
                    // public row, but not a private row owned by 8.
                    if (OperatorID != 1 && (int)dr["UserID"] != OperatorID && (int)dr["IsPublic"] == 0) continue;
                    UpdatePotential(TrueName, UserID, SchoolName, SchoolID, (int)dr["PotentialID"]);
                    n++;
                }
                return n;
            }

            /// <summary>
            /// 把一个课程顾问负责的学员转给另一个，返回转移的行数
            /// </summary>
            public static int Student_Move(int FromUserID, string TrueName, int UserID)
            {
                // Works on the Student table rather than Potential, moving every student whose
                // ConsultantID equals FromUserID.
                return exc("Update Student set ConsultantID = @UserID, ConsultantName = @TrueName where ConsultantID = @FromUserID",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, 50, TrueName), Param("@FromUserID", OleDbType.Integer, FromUserID));
            }

            /// <summary>
            /// 课程顾问已停用或已删除的私有潜在学员转为公共
            /// </summary>
            public static void ClearPrivate()
            {
                // A private row stays private only while its UserID belongs to a user with
                // LockState 1. Every other private row, including one whose user no longer exists,
                // becomes public.
                exc("Update Potential set IsPublic = 1 where IsPublic = 0 and UserID not in (Select UserID from Users where LockState = 1)");
            }

            /// <summary>
            /// 删除潜在学员及其回访
            /// </summary>
            public static bool DeletePotentialTran(int PotentialID)
            {
                return RunTran(Comm =>
                {
                    // Replies are deleted before the prospective student, inside the same
                    // transaction.
                    exc(Comm, "Delete from Reply where PotentialID = @PotentialID", true, Param("@PotentialID", OleDbType.Integer, PotentialID));
                    exc(Comm, "Delete from Potential where PotentialID = @PotentialID", true, Param("@PotentialID", OleDbType.Integer, PotentialID));
                    return true;
                });
            }

            /// <summary>
            /// 按最新的回访重写潜在学员的回访次数、最后回访与下次回访
            /// </summary>
            static void accLastPost(OleDbCommand Comm, int PotentialID)
            {
                // The count covers all replies. The latest reply is chosen by DateAndTime and,
                // when times are equal, by the higher ReplyID.
                int count = getInt(Comm, "Select count(*) from Reply where PotentialID = @PotentialID", true, Param("@PotentialID", OleDbType.Integer, PotentialID));
                List<object> last = getValues(Comm, "Select top 1 ReplyID, TrueName, DateAndTime, Content, NextReplyDate from Reply where PotentialID = @PotentialID order by DateAndTime desc, ReplyID desc", true, Param("@PotentialID", OleDbType.Integer, PotentialID));
                // With no replies left, the counters are cleared and LastPostTime falls back to
                // InsertTime, while NextReplyDate keeps its value. Otherwise the values in last
                // are written in the order the select returned them, which matches the column
                // list.
                if (last.Count == 0)
                    exc(Comm, "Update Potential set ReCount = 0, LastPostID = null, LastPostName = null, LastPostTime = InsertTime, LastPostContent = null where PotentialID = @PotentialID", true, Param("@PotentialID", OleDbType.Integer, PotentialID));
                else
                    UpdateRow(Comm, "Potential", "ReCount,LastPostID,LastPostName,LastPostTime,LastPostContent,NextReplyDate", "PotentialID", count, last[0], last[1], last[2], last[3], last[4], PotentialID);
            }

            /// <summary>
            /// 新建回访，并把潜在学员的状态与下次回访日期改为本次的
            /// </summary>
            public static void InsertReplyTran(int PotentialID, string DateAndTime, string Content, int StatusID, string StatusName, object StatusReasonID, object StatusReasonName, int UserID, string TrueName, string NextReplyDate)
            {
                DateTime nd;
                // An empty or unparsable NextReplyDate is stored as DBNull.
                object next = DateTime.TryParse(NextReplyDate, out nd) ? (object)nd : DBNull.Value;
                RunTran(Comm =>
                {
                    // DateAndTime must parse, because DateTime.Parse throws on anything else.
                    InsertRow(Comm, "Reply", "PotentialID,DateAndTime,Content,StatusID,StatusName,StatusReasonID,StatusReasonName,NextReplyDate,UserID,TrueName,InsertTime",
                        PotentialID, DateTime.Parse(DateAndTime), Content, StatusID, StatusName, StatusReasonID, StatusReasonName, next, UserID, TrueName, DateTime.Now);
                    // The reply's status is copied onto the prospective student even when this
                    // reply is not the newest.
                    UpdateRow(Comm, "Potential", "StatusID,StatusName,StatusReasonID,StatusReasonName", "PotentialID", StatusID, StatusName, StatusReasonID, StatusReasonName, PotentialID);
                    // The last reply and next reply date are then taken from the newest reply, so
                    // a back-dated reply is counted but does not become the last post.
                    accLastPost(Comm, PotentialID);
                    return true;
                });
            }

            /// <summary>
            /// 修改回访
            /// </summary>
            public static void UpdateReplyTran(string DateAndTime, string Content, int StatusID, string StatusName, object StatusReasonID, object StatusReasonName, int ReplyID)
            {
                RunTran(Comm =>
                {
                    // The reply's NextReplyDate cannot be edited here, and the Potential's status
                    // fields are not rewritten; only the reply statistics are recomputed.
                    UpdateRow(Comm, "Reply", "DateAndTime,Content,StatusID,StatusName,StatusReasonID,StatusReasonName", "ReplyID", DateTime.Parse(DateAndTime), Content, StatusID, StatusName, StatusReasonID, StatusReasonName, ReplyID);
                    // The PotentialID is looked up after the update, which does not change it.
                    accLastPost(Comm, Convert.ToInt32(GetValue(Comm, "Reply", "PotentialID", "ReplyID", ReplyID)));
                    return true;
                });
            }

            /// <summary>
            /// 删除回访
            /// </summary>
            public static bool DeleteReplyTran(int ReplyID)
            {
                return RunTran(Comm =>
                {
                    // The PotentialID is read before the delete because the row no longer exists
                    // afterwards.
                    object pid = GetValue(Comm, "Reply", "PotentialID", "ReplyID", ReplyID);
                    exc(Comm, "Delete from Reply where ReplyID = @ReplyID", true, Param("@ReplyID", OleDbType.Integer, ReplyID));
                    // The int check skips the recount when no reply had that id. The Potential's
                    // status fields keep the values copied from earlier replies.
                    if (pid is int) accLastPost(Comm, (int)pid);
                    return true;
                });
            }
        }
        #endregion
    }
}
