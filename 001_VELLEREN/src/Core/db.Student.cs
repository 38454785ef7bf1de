/*
 * Student lookups by ID, by name, by a teacher's classes or by a free search key, plus upkeep of
 * the StuReply follow-up table and the matching counters on Student. Insert and delete each run
 * their two statements through RunTran on one shared command, so the StuReply row and the Student
 * summary fields change on the same command; the update touches StuReply alone. Parameters are
 * supplied in the order their placeholders appear, and a value used twice is passed twice, because
 * OLE DB binds by position.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// db.Student 的学员查找（按学号、姓名、老师、关键字）与学员跟进记录（StuReply）
    /// </summary>
    public partial class db
    {
        public partial class Student
        {
            /// <summary>
            /// 一个学员的全部字段；没有此学员时为空表
            /// </summary>
            public static DataTable GetStudent(int StudentID)
            {
                // When getDT yields null, the caller still gets an empty table named Student, so
                // Rows.Count can be tested without a null check.
                DataTable dt = getDT("Select * from Student where StudentID = @StudentID", false, true,
                    Param("@StudentID", OleDbType.Integer, StudentID));
                return dt ?? new DataTable("Student");
            }

            /// <summary>
            /// 与 StudentName 同名的学员（登记时查看同名学员）
            /// </summary>
            public static DataTable GetStudent(string StudentName)
            {
                // The name is trimmed, and null becomes empty, before the exact match; ordering by
                // StudentID keeps the list in a stable order.
                DataTable dt = getDT("Select * from Student where StudentName = @StudentName order by StudentID", false, true,
                    Param("@StudentName", OleDbType.VarWChar, (StudentName ?? "").Trim()));
                return dt ?? new DataTable("Student");
            }

            /// <summary>
            /// 学员信息，只在 TeacherID 是学员所在班级的主讲老师或班主任时有行
            /// </summary>
            public static DataTable GetStudent(int StudentID, int TeacherID)
            {
                // StudentID and TeacherID are each passed twice, once per placeholder, in order.
                // The EXISTS subquery lets the row through only when some class the student has
                // joined has this teacher as TeacherID or HeadTeacherID.
                DataTable dt = getDT("Select * from Student where StudentID = @StudentID and exists (Select StuClass.StuClassID from StuClass, Class where StuClass.ClassID = Class.ClassID and StuClass.StudentID = @StuClassStudentID and (Class.TeacherID = @TeacherID or Class.HeadTeacherID = @HeadTeacherID))", false, true,
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@StuClassStudentID", OleDbType.Integer, StudentID),
                    Param("@TeacherID", OleDbType.Integer, TeacherID), Param("@HeadTeacherID", OleDbType.Integer, TeacherID));
                return dt ?? new DataTable("Student");
            }

            /// <summary>
            /// 按关键字找学员：学号、签到卡号相同，或姓名、拼音简码含关键字（同学员列表、欠费表的查找），或电话、手机以关键字开头
            /// </summary>
            public static DataTable FoundStudent(string Key)
            {
                int id;
                // A non-numeric key leaves id at 0, so the StudentID test matches only a student
                // numbered 0 while the text tests still run. For example, key 138 matches student
                // 138, any name or PYSimple containing 138, and phones starting with 138.
                int.TryParse(Key, out id);
                return getDT("Select * from Student where StudentID = @StudentID or SignInID = @SignInID or StudentName like @Key"
                    + " or PYSimple like @Key2 or Phone like @Key3 or Tel like @Key4 order by StudentID", false, true,
                    Param("@StudentID", OleDbType.Integer, id),
                    Param("@SignInID", OleDbType.VarWChar, Key),
                    Param("@Key", OleDbType.VarWChar, "%" + Key + "%"),
                    Param("@Key2", OleDbType.VarWChar, "%" + Key + "%"),
                    Param("@Key3", OleDbType.VarWChar, Key + "%"),
                    Param("@Key4", OleDbType.VarWChar, Key + "%"));
            }

            /// <summary>
            /// 记一条学员跟进记录，并把它记为学员最近一次跟进（跟进次数加一，下次跟进日期为空时不改）
            /// </summary>
            public static bool InsertStuReplyTran(int StudentID, string DateAndTime, string Content, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, string NextReplyDate)
            {
                // Both statements run on the Comm that RunTran supplies, and its result is
                // returned as is.
                return RunTran(Comm =>
                {
                    // An empty or null next date is stored as DBNull, so the reply row has no next
                    // date.
                    object next = string.IsNullOrEmpty(NextReplyDate) ? (object)DBNull.Value : NextReplyDate;
                    // InsertTime is taken from cDateTime.Now, while DateAndTime is the follow-up
                    // date the caller supplies.
                    exc(Comm, "Insert into StuReply(StudentID, DateAndTime, Content, NextReplyDate, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime)"
                        + " values(@StudentID, @DateAndTime, @Content, @NextReplyDate, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @InsertTime)", true,
                        Param("@StudentID", OleDbType.Integer, StudentID),
                        Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime),
                        Param("@Content", OleDbType.VarWChar, Content),
                        Param("@NextReplyDate", OleDbType.DBTimeStamp, next),
                        Param("@PostSchoolID", OleDbType.Integer, PostSchoolID),
                        Param("@PostSchoolName", OleDbType.VarWChar, PostSchoolName),
                        Param("@UserID", OleDbType.Integer, UserID),
                        Param("@TrueName", OleDbType.VarWChar, TrueName),
                        Param("@InsertTime", OleDbType.DBTimeStamp, cDateTime.Now));
                    // The NextReplyDate assignment is added only when a date was given, so
                    // otherwise the student's existing next date is kept. The two parameter arrays
                    // mirror the two SQL shapes; since binding is by position, any mismatch would
                    // shift values into the wrong columns.
                    exc(Comm, "Update Student set LastPostID = @UserID, LastPostName = @TrueName, LastPostTime = @DateAndTime, LastPostContent = @Content, ReCount = ReCount + 1"
                        + (next == DBNull.Value ? "" : ", NextReplyDate = @NextReplyDate") + " where StudentID = @StudentID", true,
                        next == DBNull.Value
                            ? new OleDbParameter[] { Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, TrueName), Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime), Param("@Content", OleDbType.VarWChar, Content), Param("@StudentID", OleDbType.Integer, StudentID) }
                            : new OleDbParameter[] { Param("@UserID", OleDbType.Integer, UserID), Param("@TrueName", OleDbType.VarWChar, TrueName), Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime), Param("@Content", OleDbType.VarWChar, Content), Param("@NextReplyDate", OleDbType.DBTimeStamp, next), Param("@StudentID", OleDbType.Integer, StudentID) });
                    return true;
                });
            }

            /// <summary>
            /// 记一条学员跟进记录（不记校区）
            /// </summary>
            public static bool InsertStuReplyTran(int StudentID, string DateAndTime, string Content, int UserID, string TrueName, string NextReplyDate)
            {
                // Passes campus 0 and an empty campus name.
                return InsertStuReplyTran(StudentID, DateAndTime, Content, 0, "", UserID, TrueName, NextReplyDate);
            }

            /// <summary>
            /// 改一条跟进记录的日期与内容
            /// </summary>
            public static bool UpdateStuReplyTran(string DateAndTime, string Content, int StuReplyID)
            {
                // True only when a row with this StuReplyID was changed; the student's last
                // follow-up fields and ReCount stay as they were.
                return exc("Update StuReply set DateAndTime = @DateAndTime, Content = @Content where StuReplyID = @StuReplyID", true,
                    Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime),
                    Param("@Content", OleDbType.VarWChar, Content),
                    Param("@StuReplyID", OleDbType.Integer, StuReplyID)) > 0;
            }

            /// <summary>
            /// 删除一条跟进记录，学员的跟进次数减一
            /// </summary>
            public static bool DeleteStuReplyTran(int StuReplyID)
            {
                return RunTran(Comm =>
                {
                    // The count is lowered before the delete, because the subquery still needs the
                    // StuReply row to find its student; the ReCount > 0 condition keeps the
                    // counter from going below zero.
                    exc(Comm, "Update Student set ReCount = ReCount - 1 where ReCount > 0 and StudentID in (Select StudentID from StuReply where StuReplyID = @StuReplyID)", true,
                        Param("@StuReplyID", OleDbType.Integer, StuReplyID));
                    // The result says whether a row was deleted; for an unknown StuReplyID the
                    // update above matches nothing and this returns false.
                    return exc(Comm, "Delete from StuReply where StuReplyID = @StuReplyID", true,
                        Param("@StuReplyID", OleDbType.Integer, StuReplyID)) > 0;
                });
            }

            /// <summary>
            /// 同名学员的人数
            /// </summary>
            public static int GetStudentNum(string StudentName)
            {
                // Unlike GetStudent(string), the name is not trimmed here, so a trailing space
                // changes the count.
                return getInt("Select Count(*) from Student where StudentName = @StudentName", true,
                    Param("@StudentName", OleDbType.VarWChar, StudentName));
            }

            /// <summary>
            /// 学员是否已在此班（有选班记录）
            /// </summary>
            public static bool ExistClass(int StudentID, int ClassID)
            {
                // Any StuClass row for the pair counts, whatever its other fields hold.
                return getInt("Select Count(*) from StuClass where StudentID = @StudentID and ClassID = @ClassID", true,
                    Param("@StudentID", OleDbType.Integer, StudentID),
                    Param("@ClassID", OleDbType.Integer, ClassID)) > 0;
            }
        }
    }
}
