/*
 * Writes the Provider table through OleDb. Each public method ending in Tran opens its own
 * connection, starts a transaction and binds it to a single command. It then hands that command to
 * a helper that sets CommandText and parameters and executes it. The transaction is committed once
 * the helper returns; an OleDbException rolls it back and is rethrown, and in every case the
 * finally block disposes the command and closes the connection. For update and delete, a
 * db.Constraint call runs on the same command before the Provider row changes, so both writes
 * commit or roll back together.
 */
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace VELLEREN
{
    /// <summary>
    /// 供应商
    /// </summary>
    public partial class db
    {
        /// <summary>
        /// Holds only static methods and keeps no state of its own; the connection string and
        /// timeout come from the enclosing class.
        /// </summary>
        public class Provider
        {
            /// <summary>
            /// 新增供应商
            /// </summary>
            /// <returns></returns>
            public static bool InsertProviderTran(string ProviderName)
            {
                // The using block closes the connection even if Open or BeginTransaction throws
                // before the try below is reached.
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
                        // The new row's Orders value is one more than what GetMaxID returns for
                        // Provider.ProviderID; if that call returns 7, Orders is 8.
                        int Max = GetMaxID("Provider", "ProviderID") + 1;
                        // Only the name and Orders are written; ProviderID is not in the insert
                        // column list.
                        InsertProvider(Comm, ProviderName, Max);

                        // Commit runs only after the insert returned without throwing, so the
                        // method returns true or throws, never false.
                        Tran.Commit();
                        return true;
                    }
                    catch (System.Data.OleDb.OleDbException ex)
                    {
                        // Rollback undoes everything run on Comm since BeginTransaction, then the
                        // same exception object is passed on to the caller.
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
            /// 新增供应商
            /// </summary>
            /// <returns></returns>
            public static bool InsertProvider(System.Data.OleDb.OleDbCommand Comm, string ProviderName, int Orders)
            {
                // Parameters are cleared first because a caller may pass a command already used
                // for earlier statements in its transaction, and leftover parameters would
                // otherwise be bound too.
                Comm.CommandText = "Insert into Provider(ProviderName,Orders)values(@ProviderName,@Orders)";
                Comm.Parameters.Clear();
                // OleDb binds parameters by position rather than by name, so they must be added in
                // the order their placeholders appear in the SQL text.
                Comm.Parameters.Add("@ProviderName", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Orders", System.Data.OleDb.OleDbType.Integer);

                Comm.Parameters["@ProviderName"].Value = ProviderName;
                Comm.Parameters["@Orders"].Value = Orders;
                // The affected-row count is not checked; true is reported once the statement runs
                // without an exception.
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// 更新供应商
            /// </summary>
            /// <returns></returns>
            public static bool UpdateProviderTran(string ProviderName, string LinkMan, string Tel, string Address, int LockState, int ProviderID)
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
                        // The constraint step gets the same command and transaction and runs
                        // before the Provider row changes, so if either step throws, nothing is
                        // committed.
                        db.Constraint.UpdateProvider(Comm, ProviderID, ProviderName);
                        UpdateProvider(Comm, ProviderName, LinkMan, Tel, Address, LockState, ProviderID);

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
            /// 更新供应商
            /// </summary>
            /// <returns></returns>
            public static bool UpdateProvider(System.Data.OleDb.OleDbCommand Comm, string ProviderName, string LinkMan, string Tel, string Address, int LockState, int ProviderID)
            {
                // Every listed column is overwritten, so callers must pass current values for
                // fields they do not mean to change; a ProviderID with no row updates nothing and
                // still returns true.
                Comm.CommandText = "Update Provider set ProviderName=@ProviderName,LinkMan=@LinkMan,Tel=@Tel,Address=@Address,LockState=@LockState where ProviderID=@ProviderID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ProviderName", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@LinkMan", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Tel", System.Data.OleDb.OleDbType.VarChar, 50);
                Comm.Parameters.Add("@Address", System.Data.OleDb.OleDbType.VarChar, 100);
                Comm.Parameters.Add("@LockState", System.Data.OleDb.OleDbType.Integer);
                // Added last to match the position of @ProviderID in the where clause under
                // positional binding.
                Comm.Parameters.Add("@ProviderID", System.Data.OleDb.OleDbType.Integer);

                Comm.Parameters["@ProviderName"].Value = ProviderName;
                Comm.Parameters["@LinkMan"].Value = LinkMan;
                Comm.Parameters["@Tel"].Value = Tel;
                Comm.Parameters["@Address"].Value = Address;
                Comm.Parameters["@LockState"].Value = LockState;
                Comm.Parameters["@ProviderID"].Value = ProviderID;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// 删除供应商
            /// </summary>
            /// <returns></returns>
            public static bool DeleteProviderTran(int ProviderID)
            {
                using (System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(connectionString))
                {
                    Conn.Open();
                    System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                    Comm.Connection = Conn;

                    System.Data.OleDb.OleDbTransaction Tran = Conn.BeginTransaction();
                    // No CommandTimeout is set here, so this command keeps its default, unlike the
                    // insert and update paths.
                    Comm.Transaction = Tran;
                    try
                    {
                        // The db.Constraint step runs first in the same transaction; the Provider
                        // row is deleted only if that step returns normally.
                        db.Constraint.DelProvider(Comm, ProviderID);
                        DeleteProvider(Comm, ProviderID);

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
            /// 删除供应商
            /// </summary>
            /// <returns></returns>
            private static void DeleteProvider(System.Data.OleDb.OleDbCommand Comm, int ProviderID)
            {
                // ProviderID is an int, so it is written into the SQL as its decimal digits
                // without a parameter; for 12 the text ends in "ProviderID = 12".
                Comm.CommandText = "Delete from Provider where ProviderID = " + ProviderID;
                // Drops parameters left on the shared command by the constraint step, since this
                // statement has no placeholders.
                Comm.Parameters.Clear();
                Comm.ExecuteNonQuery();
            }

        }

    }
}
