/*
 * Runs queries about students: basic info, class rosters, new student numbers, WeChat binding
 * codes, phone-number lookups, birthdays, sub-accounts, logins, teachers and photos. Most methods
 * are one parameterized query through getDT, getInt or exc. A few are built from others.
 * GetMaxStudentID(Year) calls the two-argument overload. GetStudent(StudentID, Password) combines
 * GetStudent(StudentID) with ExistStudent. GetWxKeyCode2 extends GetWxKeyCode. Because OleDb binds
 * parameters by position, the parameter lists are built in the same order as their placeholders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Student
        {
            /// <summary>
            /// 学员基本信息；face 为 true 时带上照片 Photo
            /// </summary>
            public static DataTable GetStudentBasicInfo(int StudentID, bool face)
            {
                // The Photo column is added to the select list only when face is true. Otherwise
                // callers still get ExistPhoto without loading the image.
                return getDT("Select StudentID, StudentName, Sex, StudentType, SchoolID, SchoolName, Tel, Phone, ExistPhoto"
                    + (face ? ", Photo" : "") + " from Student where StudentID = @StudentID", false, true,
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 选班（以逗号分隔的选班编号）中的学员
            /// </summary>
            public static DataTable GetClassStudents(string StuClassIDs)
            {
                return GetClassStudents(StuClassIDs, 0);
            }

            /// <summary>
            /// 选班（以逗号分隔的选班编号）中的学员；LessonTimeID 大于 0 时只取这次课有考勤的学员，带上考勤状态 AtStateID
            /// </summary>
            public static DataTable GetClassStudents(string StuClassIDs, int LessonTimeID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // IdParams adds parameters to ps and returns the placeholder text for the IN list.
                // When it returns "", the query below yields an empty table that still has
                // Student's columns.
                string marks = IdParams(StuClassIDs, ps);
                if (marks == "") return getDT("Select * from Student where 1 = 0", false, true);
                string sql;
                if (LessonTimeID > 0)
                {
                    sql = "Select Student.*, StuClass.StuClassID, Attend.AtStateID from (Student inner join StuClass on Student.StudentID = StuClass.StudentID)"
                        + " inner join Attend on StuClass.StuClassID = Attend.StuClassID where Attend.LessonTimeID = @LessonTimeID and StuClass.StuClassID in ("
                        + marks + ") order by Student.StudentID";
                    // Inserted at index 0 because @LessonTimeID comes before the IN-list
                    // placeholders in the SQL text, and OleDb matches parameters by position.
                    ps.Insert(0, Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                }
                else
                {
                    sql = "Select Student.*, StuClass.StuClassID from Student inner join StuClass on Student.StudentID = StuClass.StudentID where StuClass.StuClassID in ("
                        + marks + ") order by Student.StudentID";
                }
                return getDT(sql, false, true, ps.ToArray());
            }

            /// <summary>
            /// 当年学号（年份后接 5 位序号）中最大的一个；当年还没有时为 MinID
            /// </summary>
            public static int GetMaxStudentID(int Year, int MinID)
            {
                // Searches the range [MinID, (Year + 1) × 100000). For example, Year 2024 with
                // MinID 202400000 searches 202400000 up to 202499999.
                DataTable dt = getDT("Select Max(StudentID) as MaxID from Student where StudentID >= @MinID and StudentID < @NextYearID", false, true,
                    Param("@MinID", OleDbType.Integer, MinID),
                    Param("@NextYearID", OleDbType.Integer, (Year + 1) * 100000));
                // When no row matches, Max returns null and MinID is returned instead.
                return dt.Rows.Count > 0 && !Convert.IsDBNull(dt.Rows[0]["MaxID"]) ? Convert.ToInt32(dt.Rows[0]["MaxID"]) : MinID;
            }

            /// <summary>
            /// 学员绑定微信的识别码：学号与“学号+密码”的 32 位 MD5（本站 weixin/oauth_login.ashx?action=bind 用）
            /// </summary>
            public static string GetWxKeyCode(int StudentID)
            {
                // A null or DBNull password becomes "" through Convert.ToString. The hash input is
                // the ID followed by the password, so ID 12 with password "ab" hashes "12ab".
                object pwd = getValue("Select Password from Student where StudentID = @StudentID", true, Param("@StudentID", OleDbType.Integer, StudentID));
                // Result format is "ID,hash".
                return StudentID + "," + swq.Tools.Md5_32(StudentID + Convert.ToString(pwd));
            }

            /// <summary>
            /// 经厂商微信服务绑定时的识别码：短信账号后接 GetWxKeyCode
            /// </summary>
            public static string GetWxKeyCode2(int StudentID)
            {
                // Format is "account,ID,hash".
                return swq.smsAccount + "," + GetWxKeyCode(StudentID);
            }

            /// <summary>
            /// 来电号码所属的学员（按各电话号码列查找）
            /// </summary>
            public static DataSet GetCallerStudent(string Tel)
            {
                DataSet ds = new DataSet();
                // The same Tel value is bound seven times because each positional placeholder
                // needs its own parameter. A row matches if any one of the seven columns equals
                // Tel. Copy gives the DataSet its own table instance.
                ds.Tables.Add(getDT("Select * from Student where Tel = @Tel or Phone = @Phone or Tel1 = @Tel1 or Tel2 = @Tel2 or Tel3 = @Tel3 or FatherPhone = @FatherPhone or MotherPhone = @MotherPhone", false, true,
                    Param("@Tel", OleDbType.VarWChar, 50, Tel), Param("@Phone", OleDbType.VarWChar, 50, Tel), Param("@Tel1", OleDbType.VarWChar, 50, Tel), Param("@Tel2", OleDbType.VarWChar, 50, Tel),
                    Param("@Tel3", OleDbType.VarWChar, 50, Tel), Param("@FatherPhone", OleDbType.VarWChar, 50, Tel), Param("@MotherPhone", OleDbType.VarWChar, 50, Tel)).Copy());
                return ds;
            }

            /// <summary>
            /// 生日（月、日）与 Day 相同的在读学员（生日提醒）；SchoolID 大于 0 时只取该校区的
            /// </summary>
            public static DataTable GetStudent(DateTime Day, int SchoolID)
            {
                // Loads every student with LockState 1 and a birthday, then filters in memory.
                // Only month and day are compared, so a 29 February birthday matches only on 29
                // February.
                DataTable dt = getDT("Select StudentID, StudentName, Phone, Birthday, SchoolID, SchoolName from Student where LockState = 1 and Birthday is not null", false, true);
                // Select() returns a snapshot array, so rows can be marked deleted while looping
                // over it.
                foreach (DataRow dr in dt.Select())
                {
                    DateTime b = (DateTime)dr["Birthday"];
                    if (b.Month != Day.Month || b.Day != Day.Day || (SchoolID > 0 && Convert.ToInt32(dr["SchoolID"]) != SchoolID)) dr.Delete();
                }
                // AcceptChanges removes the rows marked deleted, leaving only the matches.
                dt.AcceptChanges();
                return dt;
            }

            /// <summary>
            /// 学员绑定一个子帐号（另一学员，可在手机自助中切换）；已绑定的不重复记录
            /// </summary>
            public static void InsertSubStuAccountTran(int StudentID, int SubStudentID, string SubStudentName, int Sex, string Remark)
            {
                // An existing StudentID/SubStudentID pair makes this a no-op. The check and the
                // insert are separate statements.
                if (getInt("Select count(*) from SubStuAccount where StudentID = @StudentID and SubStudentID = @SubStudentID", true,
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@SubStudentID", OleDbType.Integer, SubStudentID)) > 0) return;
                // A null name or remark is stored as "".
                exc("Insert into SubStuAccount(StudentID, SubStudentID, SubStudentName, Sex, Remark, DateAndTime)values(@StudentID, @SubStudentID, @SubStudentName, @Sex, @Remark, @DateAndTime)",
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@SubStudentID", OleDbType.Integer, SubStudentID), Param("@SubStudentName", OleDbType.VarWChar, 50, SubStudentName ?? ""),
                    Param("@Sex", OleDbType.Integer, Sex), Param("@Remark", OleDbType.VarWChar, 200, Remark ?? ""), Param("@DateAndTime", OleDbType.DBTimeStamp, cDateTime.Now));
            }

            /// <summary>
            /// 学员绑定的子帐号
            /// </summary>
            public static DataTable GetSubStuAccount(int StudentID)
            {
                return getDT("Select * from SubStuAccount where StudentID = @StudentID order by SubStuAccountID", false, true, Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 手机号为 Phone 的学员数
            /// </summary>
            public static int ExistPhone(string Phone)
            {
                // A null Phone is treated as "", so it counts students with an empty phone.
                return getInt("Select count(*) from Student where Phone = @Phone", true, Param("@Phone", OleDbType.VarWChar, 50, Phone ?? ""));
            }

            /// <summary>
            /// 当年的下一个新学号
            /// </summary>
            public static int GetMaxStudentID(int Year)
            {
                // Returns the highest number plus one. With none yet in 2024, 202400000 + 1 =
                // 202400001. If the highest is 202400057, it returns 202400058.
                return GetMaxStudentID(Year, Year * 100000) + 1;
            }

            /// <summary>
            /// 学号与密码相符（同 ExistStudent）时该学员的全部字段，否则为空表
            /// </summary>
            public static DataTable GetStudent(int StudentID, string Password)
            {
                DataTable dt = GetStudent(StudentID);
                // On a password mismatch the rows are cleared but the columns are kept, so callers
                // test Rows.Count.
                if (dt.Rows.Count > 0 && !ExistStudent(StudentID, Password)) dt.Rows.Clear();
                return dt;
            }

            /// <summary>
            /// 姓名与手机号相符的学员（手机号作为密码登录）
            /// </summary>
            public static DataTable GetStudent(string StudentName, string Phone)
            {
                // Both values are trimmed, and null is treated as "", before the exact match.
                return getDT("Select * from Student where StudentName = @StudentName and Phone = @Phone order by StudentID", false, true,
                    Param("@StudentName", OleDbType.VarWChar, (StudentName ?? "").Trim()), Param("@Phone", OleDbType.VarWChar, (Phone ?? "").Trim()));
            }

            /// <summary>
            /// 学员所在班级（StuClass 在读）的任课老师，带班级 StuClassID、ClassID、ClassName
            /// </summary>
            public static DataTable GetStuTeacher(int StudentID)
            {
                // Joins through Class.TeacherID and keeps only StuClass rows with ScStateID 1. A
                // student in several classes gets one row per class, so the same teacher can
                // appear more than once.
                return getDT("Select Users.UserID, Users.TrueName, Users.Photo, Users.Sex, Users.Course, Users.Phone as MobileTel, Users.Resume, Users.Birthday,"
                    + " Users.Diploma, Users.FinishSchool, Users.Headship as HeadShip, Users.IDcard as IDCard, Users.SignInID, Users.SchoolID,"
                    + " StuClass.StuClassID, Class.ClassID, Class.ClassName from StuClass, Class, Users"
                    + " where StuClass.ClassID = Class.ClassID and Class.TeacherID = Users.UserID and StuClass.StudentID = @StudentID and StuClass.ScStateID = 1"
                    + " order by StuClass.StuClassID", false, true,
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 更新学员照片
            /// </summary>
            public static void UpdateFaceTran(byte[] Photo, int StudentID)
            {
                // Also sets ExistPhoto to 1, the flag GetStudentBasicInfo returns when Photo
                // itself is not loaded.
                exc("Update Student set Photo = @Photo, ExistPhoto = 1 where StudentID = @StudentID",
                    Param("@Photo", OleDbType.LongVarBinary, Photo), Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 学员的班级（StuClassID、ClassName）；SchoolID 为 0 时不限校区
            /// </summary>
            public static DataTable GetStuClass(int SchoolID, int StudentID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@StudentID", OleDbType.Integer, StudentID));
                // The SchoolID parameter is added only when the SQL adds its placeholder, keeping
                // the count and order aligned.
                if (SchoolID > 0) ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                return getDT("Select StuClassID, ClassName from StuClass where StudentID = @StudentID" + (SchoolID > 0 ? " and SchoolID = @SchoolID" : "") + " order by StuClassID desc", false, true, ps.ToArray());
            }

            /// <summary>
            /// 该班级记录是否属于此学员
            /// </summary>
            public static bool ExistStuClass(int StudentID, int StuClassID)
            {
                return getInt("Select count(*) from StuClass where StudentID = @StudentID and StuClassID = @StuClassID", true,
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@StuClassID", OleDbType.Integer, StuClassID)) > 0;
            }

            /// <summary>
            /// 学员班级（StuClassID）的老师与班主任（UserID、TrueName）
            /// </summary>
            public static DataTable GetUser(int StuClassID)
            {
                // The same StuClassID is bound under two names, one for each subquery placeholder.
                // Because the query filters Users, a person who is both teacher and head teacher
                // appears once.
                return getDT("Select UserID, TrueName from Users where UserID in (Select Class.TeacherID from Class, StuClass where Class.ClassID = StuClass.ClassID and StuClass.StuClassID = @StuClassID)"
                    + " or UserID in (Select Class.HeadTeacherID from Class, StuClass where Class.ClassID = StuClass.ClassID and StuClass.StuClassID = @StuClassID2) order by UserID", false, true,
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@StuClassID2", OleDbType.Integer, StuClassID));
            }
        }
    }
}
