/*
 * Finds and repairs StuClass rows whose CourseProgress does not match the lessons summed in
 * Attend. GetStuCourseProgress lists every mismatch by comparing each row with the total of
 * Attend.Lessons for its StuClassID. RepairStuCourseProgressTran recomputes that total for one
 * StuClassID and writes it back into CourseProgress inside a transaction.
 */
using System;
using System.Data.OleDb;
using System.Data;


namespace VELLEREN
{
	public partial class db
    {
        #region DataAnalysis 数据分析类
        public partial class DataAnalysis
        {
            /// <summary>
            /// 获取学生表中课程进度与考勤表中学时不一致的记录
            /// </summary>
            /// <returns></returns>
            public static DataTable GetStuCourseProgress()
            {
                // The connection is never opened here. Fill opens the closed connection itself and
                // closes it again afterwards.
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    // The correlated subquery sums Lessons for each StuClassID. The outer filter
                    // uses greater-than or less-than, which together act like not-equal. A row
                    // with no Attend records gets a NULL sum, and both comparisons with NULL are
                    // unknown, so such rows are never listed. Example: CourseProgress 10 with
                    // Attend lessons of 4 and 4 gives Attend_Lessons 8, and the row is returned.
                    string sql = @"
                                Select * from
                                (
                                Select StuClass.StuClassID,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.CourseProgress,
                                (Select Sum(Lessons) from Attend where Attend.StuClassID = StuClass.StuClassID) as Attend_Lessons 
                                from StuClass 
                                ) as mtb
                                where CourseProgress > Attend_Lessons or CourseProgress < Attend_Lessons 
                                ";
                    OleDbCommand Comm = new OleDbCommand(sql, Cn);
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }

            /// <summary>
            /// 修复学生课程进度数据的核心代码
            /// </summary>
            /// <param name="StuClassID"></param>
            /// <returns></returns>

            public static bool RepairStuCourseProgressTran(int StuClassID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The StuClassID is formatted straight into the SQL text. The SUM runs
                        // inside the same transaction as the update that follows.
                        Comm.CommandText = "Select Sum(Lessons) from Attend where Attend.StuClassID = " + StuClassID;
                        Object lessons = Comm.ExecuteScalar();
                        // With no matching Attend rows, SUM yields NULL and ExecuteScalar returns
                        // DBNull.Value. In that case CourseProgress is left as it is rather than
                        // being set to zero.
                        if(lessons != Convert.DBNull)
                        {
                            // The sum is written into the SQL through its string form. For
                            // example, a sum of 8 produces "set CourseProgress = 8".
                            Comm.CommandText = "Update StuClass set CourseProgress = "+lessons+"  where StuClassID = "+StuClassID;
                            Comm.ExecuteNonQuery();
                        }
                        // Commits and returns true whether or not an update ran.
                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException Ex)
                    {
                        Tran.Rollback();
                        throw Ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Cn.Close();
                    }
                }
            }

        }

        #endregion
    }
}
