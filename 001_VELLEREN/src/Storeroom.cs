using System.Data.SqlClient;
using System.Data;

namespace VELLEREN
{
    /// <summary>
    /// 仓库
    /// </summary>
    public partial class db
    {
        /// <summary>
        /// Storeroom writes. The public *Tran methods own the connection and transaction, and the
        /// private helpers run on the caller's command.
        /// </summary>
        public class Storeroom
        {
            /// <summary>
            /// 新增仓库
            /// </summary>
            /// <returns></returns>
            public static bool InsertStoreroomTran(string StoreroomName, int SchoolID)
            {
                using (System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(connectionString))
                {
                    Conn.Open();
                    System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                    Comm.Connection = Conn;

                    System.Data.OleDb.OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // This overload gets the command, so the highest StoreroomID is read
                        // inside this transaction. The new storeroom's Orders is that value plus
                        // one, so 12 becomes 13.
                        int Max = GetMaxID(Comm, "Storeroom", "StoreroomID") + 1;
                        int StoreroomID = InsertStoreroom(Comm, StoreroomName, Max, SchoolID);
                        db.StoCommodity.autoStoreroom(Comm, StoreroomID, StoreroomName);

                        Tran.Commit();
                        return true;
                    }
                    catch (System.Data.OleDb.OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 新增仓库
            /// </summary>
            /// <returns></returns>
            private static int InsertStoreroom(System.Data.OleDb.OleDbCommand Comm, string StoreroomName, int Orders, int SchoolID)
            {
                // Parameters are added in placeholder order because OLE DB binds them by position.
                Comm.CommandText = "Insert into Storeroom(StoreroomName,Orders,SchoolID)values(@StoreroomName,@Orders,@SchoolID)";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StoreroomName", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Orders", System.Data.OleDb.OleDbType.Integer);
                Comm.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer);

                Comm.Parameters["@StoreroomName"].Value = StoreroomName;
                Comm.Parameters["@Orders"].Value = Orders;
                Comm.Parameters["@SchoolID"].Value = SchoolID;
                Comm.ExecuteNonQuery();

                // The new storeroom's ID is taken as the highest StoreroomID, read in the same
                // transaction right after the insert.
                Comm.CommandText = "Select Max(StoreroomID) from Storeroom";
                return swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
            }

            /// <summary>
            /// 更新仓库
            /// </summary>
            /// <returns></returns>
            public static bool UpdateStoreroomTran(string StoreroomName, string Tel,
                string Address, int Sell, int LockState, int SchoolID, int StoreroomID)
            {
                using (System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(connectionString))
                {
                    Conn.Open();
                    System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                    Comm.Connection = Conn;

                    System.Data.OleDb.OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The constraint step gets the new name and runs in the same transaction
                        // as the storeroom update, so both commit or roll back together.
                        db.Constraint.UpdateStoreroom(Comm, StoreroomID, StoreroomName);
                        UpdateStoreroom(Comm, StoreroomName, Tel, Address, Sell, LockState, SchoolID, StoreroomID);

                        Tran.Commit();
                        return true;
                    }
                    catch (System.Data.OleDb.OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 更新仓库
            /// </summary>
            /// <returns></returns>
            private static bool UpdateStoreroom(System.Data.OleDb.OleDbCommand Comm, string StoreroomName, string Tel,
                string Address, int Sell, int LockState, int SchoolID, int StoreroomID)
            {
                // StoreroomID is bound last because its placeholder is last. OLE DB matches
                // parameters by position, so the Add order must follow the statement.
                Comm.CommandText = "Update Storeroom set StoreroomName=@StoreroomName,Tel=@Tel,Address=@Address,Sell=@Sell,LockState=@LockState,SchoolID=@SchoolID where StoreroomID=@StoreroomID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StoreroomName", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Tel", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Address", System.Data.OleDb.OleDbType.VarChar, 100);
                Comm.Parameters.Add("@Sell", System.Data.OleDb.OleDbType.Integer);
                Comm.Parameters.Add("@LockState", System.Data.OleDb.OleDbType.Integer);
                Comm.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer);
                Comm.Parameters.Add("@StoreroomID", System.Data.OleDb.OleDbType.Integer);

                Comm.Parameters["@StoreroomName"].Value = StoreroomName;
                Comm.Parameters["@Tel"].Value = Tel;
                Comm.Parameters["@Address"].Value = Address;
                Comm.Parameters["@Sell"].Value = Sell;
                Comm.Parameters["@LockState"].Value = LockState;
                Comm.Parameters["@SchoolID"].Value = SchoolID;
                Comm.Parameters["@StoreroomID"].Value = StoreroomID;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// 删除仓库
            /// </summary>
            /// <returns></returns>
            public static bool DeleteStoreroomTran(int StoreroomID)
            {
                using (System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(connectionString))
                {
                    Conn.Open();
                    System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                    Comm.Connection = Conn;

                    System.Data.OleDb.OleDbTransaction Tran = Conn.BeginTransaction();
                    // No CommandTimeout is set here, so this command keeps its default timeout.
                    Comm.Transaction = Tran;
                    try
                    {
                        // The constraint step runs before the rows are removed, in the same
                        // transaction, so a failure in either leaves the storeroom in place.
                        db.Constraint.DelStoreroom(Comm, StoreroomID);
                        DeleteStoreroom(Comm, StoreroomID);

                        Tran.Commit();
                        return true;
                    }
                    catch (System.Data.OleDb.OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 删除仓库
            /// </summary>
            /// <returns></returns>
            private static void DeleteStoreroom(System.Data.OleDb.OleDbCommand Comm, int StoreroomID)
            {
                // Deleting a storeroom also removes every stock row that points at it. Both
                // statements run in the caller's transaction.
                Comm.CommandText = "Delete from Storeroom where StoreroomID = " + StoreroomID;
                Comm.Parameters.Clear();
                Comm.ExecuteNonQuery();

                // The parameter collection was cleared above and this statement needs none, so the
                // command is reused as is.
                Comm.CommandText = "Delete from StoCommodity where StoreroomID = " + StoreroomID;
                Comm.ExecuteNonQuery();
            }
        }

    }
}
