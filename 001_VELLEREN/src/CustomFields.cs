/*
 * Reads and updates rows of the CustomFields table through OLE DB. The two GetCustomFields
 * overloads each open their own connection, fill a DataSet and return its first table. One
 * overload returns every row sorted by CustomID; the other returns only the rows for one
 * TableName, sorted by CustomIndex. UpdateCustomFieldsTran opens a connection, starts a
 * transaction and binds both to a single command, then hands that command to UpdateCustomFields.
 * UpdateCustomFields replaces the command's text and parameters and runs the update, and the
 * transaction commits only if no OleDbException is raised.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {

        #region CustomFields 类

        public class CustomFields
        {
            /// <summary>
            /// Returns the whole table ordered by CustomID ascending. When the table is empty,
            /// Tables[0] still exists with its columns but holds no rows, because Fill adds the
            /// schema of the result.
            /// </summary>
            public static DataTable GetCustomFields()
            {
                using (OleDbConnection Cn = new OleDbConnection(db.ConnectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    Comm.CommandText = "Select * from CustomFields order by  CustomID asc";
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }

            public static DataTable GetCustomFields(string TableName)
            {
                using (OleDbConnection Cn = new OleDbConnection(db.ConnectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    Comm.CommandText = "Select * from CustomFields where TableName = @TableName order by CustomIndex asc";
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    Comm.Parameters.Add("@TableName", OleDbType.VarChar).Value = TableName;

                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }

            /// <summary>
            /// 更新自定义字段核心代码
            /// </summary>
            /// <param name="CustomName"></param>
            /// <param name="CustomWidth"></param>
            /// <param name="CustomState"></param>
            /// <param name="CustomID"></param>
            /// <returns></returns>
            public static bool UpdateCustomFieldsTran(string CustomName, int CustomWidth, int CustomState, int CustomID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    // The command must carry the transaction. ADO.NET refuses to run a command on
                    // a connection that has a pending transaction unless the command's Transaction
                    // property is set to it.
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;

                    try
                    {
                        // Returns true only after the commit. An OleDbException rolls back and is
                        // rethrown, so the method never returns false.
                        UpdateCustomFields(Comm,
                            CustomName,
                            CustomWidth,
                            CustomState,
                            CustomID);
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

            /// <summary>
            /// Parameters.Clear() removes anything an earlier statement left on the shared command.
            /// OLE DB binds parameters by position, so the Add order must match the order of the
            /// placeholders: name, width, state, then ID.
            /// </summary>
            internal static bool UpdateCustomFields(OleDbCommand Comm, string CustomName, int CustomWidth, int CustomState, int CustomID)
            {
                Comm.CommandText =
 @"Update CustomFields set 
 CustomName = @CustomName,
 CustomWidth = @CustomWidth,
 CustomState = @CustomState
where 
 CustomID = @CustomID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@CustomName", OleDbType.VarChar, 255).Value = CustomName;
                Comm.Parameters.Add("@CustomWidth", OleDbType.Integer).Value = CustomWidth;
                Comm.Parameters.Add("@CustomState", OleDbType.Integer).Value = CustomState;
                Comm.Parameters.Add("@CustomID", OleDbType.Integer).Value = CustomID;
                Comm.ExecuteNonQuery();
                return true;
            }
        }

        #endregion

    }
}
