/*
 * Reads, inserts, updates and deletes StuRole rows. Each public method ending in Tran opens its
 * own connection, starts a transaction on one command and passes that command to a worker method.
 * The worker resets the command's text and parameters and runs one statement. An OleDbException
 * rolls all of the work back and is rethrown. Insert takes Orders from GetMaxID over StuRoleID,
 * the full update first clears DefaultRole on other roles, and delete calls Constraint.DelStuRole
 * before removing the row.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {

        #region StuRole 类

        public class StuRole
        {
            /// <summary>
            /// Binds StuRoleID as a positional parameter. No match gives an empty table, and Fill
            /// opens the connection itself.
            /// </summary>
            public static DataTable GetStuRole(int StuRoleID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    string sql = "Select * From StuRole where StuRoleID=@StuRoleID";
                    OleDbCommand Comm = new OleDbCommand(sql, Cn);

                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;

                    Comm.Parameters.Add("@StuRoleID", OleDbType.Integer);
                    Comm.Parameters["@StuRoleID"].Value = StuRoleID;

                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    return Ds.Tables[0];
                }
            }


            #region 插入数据
            /// <summary>
            /// 插入StuRole
            /// </summary>
            /// <param name="StuRoleName"></param>
            /// <returns></returns>
            public static bool InsertStuRoleTran(string StuRoleName)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The value comes from GetMaxID over the StuRoleID column, not the Orders
                        // column, and is read inside the same transaction as the insert. If it
                        // returns 7, the new role gets Orders 8.
                        int Orders = db.GetMaxID(Comm, "StuRole", "StuRoleID"); //得出最大排序数据

                        InsertStuRole(Comm, StuRoleName,Orders + 1);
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
            /// Only the name and Orders are written here. DefaultRole and FieldStates are not set
            /// by this statement.
            /// </summary>
            internal static bool InsertStuRole(OleDbCommand Comm, string StuRoleName,int Orders)
            {
                Comm.CommandText =
@"Insert into StuRole(
 StuRoleName,Orders)
values(
 @StuRoleName,@Orders)";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StuRoleName", OleDbType.VarChar, 50).Value = StuRoleName;
                Comm.Parameters.Add("@Orders", OleDbType.Integer).Value = Orders;
                Comm.ExecuteNonQuery();
                return true;
            }

            #endregion
            #region 更新StuRole
            /// <summary>
            /// 更新StuRole
            /// </summary>
            /// <param name="StuRoleName"></param>
            /// <param name="DefaultRole"></param>
            /// <param name="StuRoleID"></param>
            /// <returns></returns>
            public static bool UpdateStuRoleTran(string StuRoleName, int DefaultRole, int StuRoleID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // When this role becomes the default, every role currently marked 1 is
                        // reset to 0 in the same transaction. After the update, this role is left
                        // as the only one marked 1. With DefaultRole 0, the other roles are
                        // untouched.
                        if(DefaultRole == 1)
                        {
                            Comm.CommandText = "Update StuRole set DefaultRole=0 where DefaultRole = 1";
                            Comm.ExecuteNonQuery();
                        }
                        UpdateStuRole(Comm, StuRoleName, DefaultRole, StuRoleID);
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
            /// The parameter order must follow the placeholders: name, default flag, then ID.
            /// </summary>
            internal static bool UpdateStuRole(OleDbCommand Comm, string StuRoleName, int DefaultRole, int StuRoleID)
            {
                Comm.CommandText =
 @"Update StuRole set 
 StuRoleName = @StuRoleName,DefaultRole=@DefaultRole
where 
 StuRoleID = @StuRoleID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StuRoleName", OleDbType.VarChar, 50).Value = StuRoleName;
                Comm.Parameters.Add("@DefaultRole", OleDbType.Integer).Value = DefaultRole; 
                Comm.Parameters.Add("@StuRoleID", OleDbType.Integer).Value = StuRoleID;
                Comm.ExecuteNonQuery();
                return true;
            }
            #endregion

            #region 调整栏目显示状态

            /// <summary>
            /// 更新StuRole
            /// </summary>
            /// <param name="FieldStates"></param>
            /// <param name="StuRoleID"></param>
            /// <returns></returns>
            public static bool UpdateStuRoleTran(string FieldStates, int StuRoleID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        UpdateStuRole(Comm, FieldStates, StuRoleID);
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
            /// Stores FieldStates exactly as given, bound as VarChar with no size set.
            /// </summary>
            internal static bool UpdateStuRole(OleDbCommand Comm, string FieldStates, int StuRoleID)
            {
                Comm.CommandText =
 @"Update StuRole set 
 FieldStates = @FieldStates
where 
 StuRoleID = @StuRoleID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@FieldStates", OleDbType.VarChar).Value = FieldStates;
                Comm.Parameters.Add("@StuRoleID", OleDbType.Integer).Value = StuRoleID;
                Comm.ExecuteNonQuery();
                return true;
            }
            #endregion

            #region 删除StuRole
            /// <summary>
            /// 删除StuRole
            /// </summary>
            /// <param name="StuRoleID"></param>
            /// <returns></returns>
            public static bool DeleteStuRoleTran(int StuRoleID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Constraint.DelStuRole runs first on the same command and transaction. If
                        // it raises an OleDbException, the role row is never deleted and
                        // everything rolls back.
                        Constraint.DelStuRole(Comm, StuRoleID);
                        DeleteStuRole(Comm, StuRoleID);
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
            /// Expects a command whose connection is already open and clears any parameters left on
            /// it. An ID that matches nothing deletes zero rows without raising an error.
            /// </summary>
            public static void DeleteStuRole(OleDbCommand Comm, int StuRoleID)
            {
                Comm.CommandText = "Delete From StuRole where StuRoleID = @StuRoleID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StuRoleID", OleDbType.Integer);
                Comm.Parameters["@StuRoleID"].Value = StuRoleID;
                Comm.ExecuteNonQuery();
            }

            #endregion
        }

        #endregion

    }
}
