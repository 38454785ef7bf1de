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
                List<string> marks = new List<string>();
                foreach (string s in (StuClassIDs ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int id;
                    if (!int.TryParse(s.Trim(), out id)) continue;
                    marks.Add("@P" + marks.Count);
                    ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
                }
                if (marks.Count == 0) return getDT("Select * from Student where 1 = 0", false, true);
                string sql;
                if (LessonTimeID > 0)
                {
                    sql = "Select Student.*, StuClass.StuClassID, Attend.AtStateID from (Student inner join StuClass on Student.StudentID = StuClass.StudentID)"
                        + " inner join Attend on StuClass.StuClassID = Attend.StuClassID where Attend.LessonTimeID = @LessonTimeID and StuClass.StuClassID in ("
                        + string.Join(",", marks.ToArray()) + ") order by Student.StudentID";
                    ps.Insert(0, Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                }
                else
                {
                    sql = "Select Student.*, StuClass.StuClassID from Student inner join StuClass on Student.StudentID = StuClass.StudentID where StuClass.StuClassID in ("
                        + string.Join(",", marks.ToArray()) + ") order by Student.StudentID";
                }
                return getDT(sql, false, true, ps.ToArray());
            }

            /// <summary>
            /// 当年学号（年份后接 5 位序号）中最大的一个；当年还没有时为 MinID
            /// </summary>
            public static int GetMaxStudentID(int Year, int MinID)
            {
                DataTable dt = getDT("Select Max(StudentID) as MaxID from Student where StudentID >= @MinID and StudentID < @NextYearID", false, true,
                    Param("@MinID", OleDbType.Integer, MinID),
                    Param("@NextYearID", OleDbType.Integer, (Year + 1) * 100000));
                return dt.Rows.Count > 0 && !Convert.IsDBNull(dt.Rows[0]["MaxID"]) ? Convert.ToInt32(dt.Rows[0]["MaxID"]) : MinID;
            }

            /// <summary>
            /// 当年的下一个新学号
            /// </summary>
            public static int GetMaxStudentID(int Year)
            {
                return GetMaxStudentID(Year, Year * 100000) + 1;
            }
        }
    }
}
