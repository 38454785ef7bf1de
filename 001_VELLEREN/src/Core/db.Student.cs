using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// db.Student 中调用方要而 Student.cs、Student.2.cs、db.Student.cs 都没有的成员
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
                DataTable dt = getDT("Select * from Student where StudentID = @StudentID", false, true,
                    Param("@StudentID", OleDbType.Integer, StudentID));
                return dt ?? new DataTable("Student");
            }

            /// <summary>
            /// 学员是否已在此班（有选班记录）
            /// </summary>
            public static bool ExistClass(int StudentID, int ClassID)
            {
                return getInt("Select Count(*) from StuClass where StudentID = @StudentID and ClassID = @ClassID", true,
                    Param("@StudentID", OleDbType.Integer, StudentID),
                    Param("@ClassID", OleDbType.Integer, ClassID)) > 0;
            }
        }
    }
}
