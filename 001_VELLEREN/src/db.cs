/*
 * Provides static data-access helpers over an OLE DB connection for the OtherFee, PayMethod,
 * OtherFeeUnit, Dictionary and UserGroup tables. Each nested class pairs public "...Tran" methods
 * with writer methods. A Tran method opens its own connection, begins a transaction, runs one or
 * more writers and commits. A writer takes an already-bound OleDbCommand, replaces its text and
 * parameters and executes it, so several writes can share one transaction. Reads open a fresh
 * connection per call and return a DataTable or a scalar ID. Where used, Constraint calls run on
 * the same command before the update or delete, and connectionString, the timeouts and GetMaxID
 * come from the enclosing partial db class.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    ///db 的摘要说明
    /// </summary>
    public partial class db
    {
        /// <summary>
        /// 辅料表
        /// </summary>
        public class OtherFee
        {
            /// <summary>
            /// 获取辅料信息
            /// </summary>
            public static DataTable GetOtherFee(int OtherFeeID)
            {
                // OleDbDataAdapter.Fill opens and closes the connection itself when it is closed,
                // so no explicit Open is needed here; the using block still disposes the
                // connection afterwards.
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // Any exception raised inside, such as a connection or query failure, is
                    // swallowed and becomes a null return. Callers must therefore check for null,
                    // and also for an empty table when the ID matches no row.
                    try
                    {
                        string sqlCmd = "Select * from OtherFee  where  OtherFeeID = @OtherFeeID";
                        OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                        // OleDb binds parameters by position rather than by name, so each Add must
                        // follow the order of the placeholders in the SQL text.
                        myComm.Parameters.Add("@OtherFeeID", OleDbType.Integer).Value = OtherFeeID;

                        OleDbDataAdapter dap = new OleDbDataAdapter();
                        dap.SelectCommand = myComm;
                        DataSet ds = new DataSet();
                        // Fill creates one table in the new DataSet, which is why Tables[0] is the
                        // result; it has zero rows when no OtherFeeID matches.
                        dap.Fill(ds);

                        return ds.Tables[0];
                    }
                    catch
                    {
                        // A null here means the query failed, which is different from an empty
                        // table for an unknown ID.
                        return null;
                    }
                }
            }
            /// <summary>
            /// 插入辅料
            /// </summary>
            public static bool InsertOtherFeeTran(string OtherFeeName, string UnitName, decimal Price)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // The connection must be open before BeginTransaction. The command is then
                    // bound to both the connection and the transaction, so every statement run
                    // through it joins the same unit of work.
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    // TranTimeOut, from the enclosing db class, sets how many seconds each
                    // statement on this command may run.
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Orders is the value GetMaxID returns for OtherFee.OtherFeeID, plus one;
                        // a result of 7 gives the new row Orders 8. This GetMaxID call is not
                        // given Comm.
                        int Orders = GetMaxID("OtherFee", "OtherFeeID") + 1;
                        InsertOtherFee(Comm,OtherFeeName, UnitName, Price, Orders);

                        // Commit runs only after the insert has succeeded, so the method returns
                        // true or throws; it never returns false.
                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        // Only an OleDbException leads to this explicit Rollback, after which it
                        // is rethrown to the caller. Other exception types skip the Rollback and
                        // leave through finally.
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // finally disposes the command and closes the connection on both the
                        // success and the failure path, before the using block disposes the
                        // connection.
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 插入辅料
            /// </summary>
            internal static bool InsertOtherFee(OleDbCommand Comm, string OtherFeeName, string UnitName,  decimal Price,  int Orders)
            {
                // The insert sets no OtherFeeID column and always writes QType as 0; the Tran
                // caller supplies Orders.
                Comm.CommandText = "Insert into OtherFee(OtherFeeName, QType, UnitName, Price, Orders)" +
                                                "values(@OtherFeeName, @QType, @UnitName, @Price, @Orders)";
                // Clear is needed because the command may carry parameters from an earlier
                // statement in the same transaction; without it they would bind to this SQL.
                Comm.Parameters.Clear();
                // The Add order (name, QType, unit, price, Orders) matches the VALUES list, as
                // positional binding requires.
                Comm.Parameters.Add("@OtherFeeName", OleDbType.VarChar, 50).Value = OtherFeeName;
                Comm.Parameters.Add("@QType", OleDbType.Integer).Value = 0;
                Comm.Parameters.Add("@UnitName", OleDbType.VarChar, 50).Value = UnitName;
                // OleDbType.Currency carries the decimal price as an OLE DB currency value.
                Comm.Parameters.Add("@Price", OleDbType.Currency).Value = Price;
                Comm.Parameters.Add("@Orders", OleDbType.Integer).Value = Orders;
                Comm.ExecuteNonQuery();

                // Always true; a failure shows only as the exception thrown by ExecuteNonQuery.
                return true;
            }

            /// <summary>
            /// 修改辅料
            /// </summary>
            public static bool UpdateOtherFeeTran(string OtherFeeName, decimal Price, int LockState, int OtherFeeID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Constraint.UpdateOtherFee runs first on the same command and
                        // transaction. If it throws an OleDbException, the update below never runs
                        // and Rollback undoes whatever it did.
                        Constraint.UpdateOtherFee(Comm, OtherFeeID, OtherFeeName);
                        // This overload writes only name, price and lock state, leaving UnitName
                        // and QType as they are.
                        UpdateOtherFee(Comm, OtherFeeName, Price, LockState, OtherFeeID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 修改辅料
            /// </summary>
            internal static bool UpdateOtherFee(OleDbCommand Comm, string OtherFeeName, decimal Price, int LockState, int OtherFeeID)
            {
                // The WHERE clause limits the change to one OtherFeeID. An ID that matches no row
                // changes nothing and raises no error.
                Comm.CommandText = "Update OtherFee set " +
                                                  " OtherFeeName = @OtherFeeName, Price = @Price, LockState = @LockState where " +
                                                  " OtherFeeID = @OtherFeeID";
                Comm.Parameters.Clear();
                // The parameters follow the SET columns first and then the WHERE key, matching
                // their order in the SQL.
                Comm.Parameters.Add("@OtherFeeName", OleDbType.VarChar, 50).Value = OtherFeeName;
                Comm.Parameters.Add("@Price", OleDbType.Currency).Value = Price;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@OtherFeeID", OleDbType.Integer).Value = OtherFeeID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 修改辅料
            /// </summary>
            public static bool UpdateOtherFeeTran(string OtherFeeName, string UnitName,  int QType,  decimal Price,  int LockState,  int OtherFeeID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The same Constraint check as the shorter overload runs before the fuller
                        // update.
                        Constraint.UpdateOtherFee(Comm, OtherFeeID, OtherFeeName);
                        // This call picks the seven-argument UpdateOtherFee overload, which also
                        // writes UnitName and QType.
                        UpdateOtherFee(Comm, OtherFeeName, UnitName, QType, Price, LockState, OtherFeeID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 修改辅料
            /// </summary>
            internal static bool UpdateOtherFee(OleDbCommand Comm, string OtherFeeName, string UnitName, int QType, decimal Price, int LockState, int OtherFeeID)
            {
                Comm.CommandText = "Update OtherFee set " +
                                                  " OtherFeeName = @OtherFeeName, UnitName = @UnitName, QType = @QType, Price = @Price, LockState = @LockState where " +
                                                  " OtherFeeID = @OtherFeeID";
                // The Add order here (name, unit, QType, price, lock state, ID) has to stay in
                // step with the SET list above, because binding is positional.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@OtherFeeName", OleDbType.VarChar, 50).Value = OtherFeeName;
                Comm.Parameters.Add("@UnitName", OleDbType.VarChar, 50).Value = UnitName;
                Comm.Parameters.Add("@QType", OleDbType.Integer).Value = QType;
                Comm.Parameters.Add("@Price", OleDbType.Currency).Value = Price;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@OtherFeeID", OleDbType.Integer).Value = OtherFeeID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 删除辅料
            /// </summary>
            public static bool DeleteOtherFeeTran(int OtherFeeID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Constraint.DelOtherFee runs before the delete in the same transaction,
                        // so an OleDbException from it leaves the row in place.
                        Constraint.DelOtherFee(Comm, OtherFeeID);
                        DeleteOtherFee(Comm, OtherFeeID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 删除辅料
            /// </summary>
            internal static bool DeleteOtherFee(OleDbCommand Comm, int OtherFeeID)
            {
                // Deleting an ID that does not exist affects zero rows and still returns true.
                Comm.CommandText = "Delete from OtherFee where  OtherFeeID = @OtherFeeID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@OtherFeeID", OleDbType.Integer).Value = OtherFeeID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 获取辅料ID
            /// </summary>
            public static int GetOtherFeeExist(string OtherFeeName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // Only OtherFeeID is selected. When several rows share the name, ExecuteScalar
                    // yields just the first row's value.
                    string sqlCmd = "Select OtherFeeID From OtherFee where OtherFee.OtherFeeName = @OtherFeeName";
                    OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                    // No size is given for this VarChar, unlike the 50 used by the writers.
                    myComm.Parameters.Add("@OtherFeeName", OleDbType.VarChar).Value = OtherFeeName;
                    // Opening through myComm.Connection opens conn itself. This method has no try
                    // block, so connection or query errors reach the caller rather than becoming a
                    // default value.
                    myComm.Connection.Open();

                    // ExecuteScalar returns null when no row matches; that null, or the found ID,
                    // is passed to swq.Data.GetInt32 together with the default 0.
                    return swq.Data.GetInt32(myComm.ExecuteScalar(), 0);
                }
            }
        }

        /// <summary>
        /// 付款方式表
        /// </summary>
        public class PayMethod
        {
            /// <summary>
            /// 获取付款方式信息
            /// </summary>
            public static DataTable GetPayMethod(int PayMethodID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // As in GetOtherFee, any failure inside becomes a null return rather than an
                    // exception.
                    try
                    {
                        string sqlCmd = "Select * from PayMethod  where  PayMethodID = @PayMethodID";
                        OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                        myComm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;

                        OleDbDataAdapter dap = new OleDbDataAdapter();
                        dap.SelectCommand = myComm;
                        DataSet ds = new DataSet();
                        dap.Fill(ds);

                        // The table is empty rather than null when PayMethodID matches nothing.
                        return ds.Tables[0];
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            /// <summary>
            /// 插入付款方式
            /// </summary>
            public static bool InsertPayMethodTran(string PayMethodName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Here the GetMaxID result is raised to at least 10 and then increased by
                        // one. A result of 3 gives 11 and a result of 15 gives 16, so new pay
                        // methods start at 11 or above.
                        int Orders = GetMaxID("PayMethod", "PayMethodID");
                        if (Orders < 10)
                        {
                            Orders = 10;
                        }
                        // The adjusted value is passed as Orders, and InsertPayMethod also uses it
                        // as the row's ID.
                        InsertPayMethod(Comm, PayMethodName, Orders + 1);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 插入付款方式
            /// </summary>
            internal static bool InsertPayMethod(OleDbCommand Comm, string PayMethodName, int Orders)
            {
                // Unlike the other inserts, this one writes the key column explicitly. The single
                // Orders argument fills both PayMethodID and Orders, so a new row's ID and sort
                // order are equal.
                Comm.CommandText = "Insert into PayMethod(PayMethodID,PayMethodName, Orders)" +
                                                "values(@PayMethodID,@PayMethodName, @Orders)";
                Comm.Parameters.Clear();
                // The positional order is ID, name, Orders, matching the column list even though
                // the first and last values are the same number.
                Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = Orders;
                Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
                Comm.Parameters.Add("@Orders", OleDbType.Integer).Value = Orders;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// 修改付款方式
            /// </summary>
            public static bool UpdatePayMethodTran(string PayMethodName, int LockState, int PayMethodID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Constraint.UpdatePayMethod runs on the shared command before the update,
                        // so an OleDbException from either one rolls back both.
                        Constraint.UpdatePayMethod(Comm, PayMethodID, PayMethodName);
                        UpdatePayMethod(Comm, PayMethodName, LockState, PayMethodID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 修改付款方式
            /// </summary>
            internal static bool UpdatePayMethod(OleDbCommand Comm, string PayMethodName, int LockState, int PayMethodID)
            {
                // Only the name and lock state change; PayMethodID and Orders stay as set at
                // insert.
                Comm.CommandText = "Update PayMethod set " +
                                                 " PayMethodName = @PayMethodName, LockState = @LockState where " +
                                                  " PayMethodID = @PayMethodID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 删除付款方式
            /// </summary>
            public static bool DeletePayMethodTran(int PayMethodID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Constraint.DelPayMethod runs before the delete inside the same
                        // transaction.
                        Constraint.DelPayMethod(Comm, PayMethodID);
                        DeletePayMethod(Comm, PayMethodID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 删除付款方式
            /// </summary>
            internal static bool DeletePayMethod(OleDbCommand Comm, int PayMethodID)
            {
                // A missing ID deletes nothing and still returns true.
                Comm.CommandText = "Delete from PayMethod where  PayMethodID = @PayMethodID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                Comm.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// 辅料单位表
        /// </summary>
        public class OtherFeeUnit
        {
            /// <summary>
            /// 获取辅料单位信息
            /// </summary>
            public static DataTable GetOtherFeeUnit(int OtherFeeUnitID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        // Same pattern as GetOtherFee: an empty table for an unknown ID, and null
                        // on any exception.
                        string sqlCmd = "Select * from OtherFeeUnit  where  OtherFeeUnitID = @OtherFeeUnitID";
                        OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                        myComm.Parameters.Add("@OtherFeeUnitID", OleDbType.Integer).Value = OtherFeeUnitID;

                        OleDbDataAdapter dap = new OleDbDataAdapter();
                        dap.SelectCommand = myComm;
                        DataSet ds = new DataSet();
                        dap.Fill(ds);

                        return ds.Tables[0];
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            /// <summary>
            /// 插入辅料单位
            /// </summary>
            public static bool InsertOtherFeeUnitTran(string OtherFeeUnitName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Orders for a new unit is the GetMaxID value for OtherFeeUnitID, plus one
                        // added at the call below; a result of 4 stores Orders 5.
                        int Orders = GetMaxID("OtherFeeUnit", "OtherFeeUnitID");
                        InsertOtherFeeUnit(Comm, OtherFeeUnitName, Orders + 1);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 插入辅料单位
            /// </summary>
            internal static bool InsertOtherFeeUnit(OleDbCommand Comm, string OtherFeeUnitName, int Orders)
            {
                // No OtherFeeUnitID is written, and the caller supplies Orders.
                Comm.CommandText = "Insert into OtherFeeUnit(OtherFeeUnitName, Orders)" +
                                                "values(@OtherFeeUnitName, @Orders)";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@OtherFeeUnitName", OleDbType.VarChar, 50).Value = OtherFeeUnitName;
                Comm.Parameters.Add("@Orders", OleDbType.Integer).Value = Orders;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// 修改辅料单位
            /// </summary>
            public static bool UpdateOtherFeeUnitTran(string OtherFeeUnitName, int LockState, int OtherFeeUnitID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Unlike OtherFee and PayMethod, no Constraint call comes before this
                        // update, so it runs alone inside the transaction.
                        UpdateOtherFeeUnit(Comm, OtherFeeUnitName, LockState, OtherFeeUnitID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 修改辅料单位
            /// </summary>
            internal static bool UpdateOtherFeeUnit(OleDbCommand Comm, string OtherFeeUnitName, int LockState, int OtherFeeUnitID)
            {
                Comm.CommandText = "Update OtherFeeUnit set " +
                                                  " OtherFeeUnitName = @OtherFeeUnitName, LockState = @LockState where " +
                                                  " OtherFeeUnitID = @OtherFeeUnitID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@OtherFeeUnitName", OleDbType.VarChar, 50).Value = OtherFeeUnitName;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@OtherFeeUnitID", OleDbType.Integer).Value = OtherFeeUnitID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 删除辅料单位
            /// </summary>
            public static bool DeleteOtherFeeUnitTran(int OtherFeeUnitID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The delete likewise runs without a preceding Constraint call.
                        DeleteOtherFeeUnit(Comm, OtherFeeUnitID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 删除辅料单位
            /// </summary>
            internal static bool DeleteOtherFeeUnit(OleDbCommand Comm, int OtherFeeUnitID)
            {
                Comm.CommandText = "Delete from OtherFeeUnit where  OtherFeeUnitID = @OtherFeeUnitID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@OtherFeeUnitID", OleDbType.Integer).Value = OtherFeeUnitID;
                Comm.ExecuteNonQuery();

                return true;
            }
            /// <summary>
            /// 获取辅料单位ID
            /// </summary>
            public static int GetOtherFeeUnitExist(string OtherFeeUnitName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // As in GetOtherFeeExist, the first matching ID or null from ExecuteScalar
                    // goes to swq.Data.GetInt32 with default 0, and errors are not caught.
                    string sqlCmd = "Select OtherFeeUnitID From OtherFeeUnit where OtherFeeUnit.OtherFeeUnitName = @OtherFeeUnitName";
                    OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                    myComm.Parameters.Add("@OtherFeeUnitName", OleDbType.VarChar).Value = OtherFeeUnitName;
                    myComm.Connection.Open();

                    return swq.Data.GetInt32(myComm.ExecuteScalar(), 0);
                }
            }
        }

        /// <summary>
        /// Dictionary rows hold a name, an integer DictionaryType and an Orders value. These
        /// methods insert, rename or lock, delete, bulk-add from a delimited string, and trim each
        /// type down to its entries with the highest Orders.
        /// </summary>
        public class Dictionary
        {
            public static bool InsertDictionaryTran(string DictionaryName, int DictionaryType)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    // This class uses tranTimeOut, which is a different member from the
                    // TranTimeOut used by the classes above.
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Unlike the earlier classes, GetMaxID is passed Comm, the command bound
                        // to Tran, and one is added to its result to get Orders.
                        int Orders = GetMaxID(Comm, "Dictionary", "DictionaryID") + 1;
                        InsertDictionary(Comm, DictionaryName, DictionaryType, Orders);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// This method is public and expects a command already bound to an open connection and
            /// transaction; setDictionary reuses it inside its loop.
            /// </summary>
            public static bool InsertDictionary(OleDbCommand Comm, string DictionaryName, int DictionaryType, int Orders)
            {
                // No DictionaryID is written. The column order name, type, Orders must match the
                // Add order below.
                Comm.CommandText = "Insert into Dictionary(DictionaryName,DictionaryType,Orders)" +
                                                "values(@DictionaryName,@DictionaryType,@Orders)";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@DictionaryName", OleDbType.VarChar, 50).Value = DictionaryName;
                Comm.Parameters.Add("@DictionaryType", OleDbType.Integer).Value = DictionaryType;
                Comm.Parameters.Add("@Orders", OleDbType.Integer).Value = Orders;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// Renames and sets the lock state of one entry in a single-statement transaction, with
            /// no Constraint call.
            /// </summary>
            public static bool UpdateDictionaryTran(string DictionaryName, int LockState, int DictionaryID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        UpdateDictionary(Comm, DictionaryName, LockState, DictionaryID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            public static bool UpdateDictionary(OleDbCommand Comm, string DictionaryName, int LockState, int DictionaryID)
            {
                // One DictionaryID is targeted; an unknown ID updates nothing.
                Comm.CommandText = "Update Dictionary set DictionaryName=@DictionaryName,LockState=@LockState where DictionaryID=@DictionaryID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@DictionaryName", OleDbType.VarChar, 50).Value = DictionaryName;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@DictionaryID", OleDbType.Integer).Value = DictionaryID;
                Comm.ExecuteNonQuery();

                return true;
            }

            /// <summary>
            /// No CommandTimeout is set here, so this command keeps its default timeout instead of
            /// tranTimeOut.
            /// </summary>
            public static bool DeleteDictionaryTran(int DictionaryID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.Transaction = Tran;
                    try
                    {
                        DeleteDictionary(Comm, DictionaryID);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// The int ID is formatted straight into the SQL text instead of being bound. Clear
            /// still removes any parameters left from earlier statements on the shared command.
            /// </summary>
            private static void DeleteDictionary(OleDbCommand Comm, int DictionaryID)
            {
                Comm.CommandText = "Delete from Dictionary where DictionaryID = " + DictionaryID;
                Comm.Parameters.Clear();
                Comm.ExecuteNonQuery();
            }

            /// <summary>
            /// para holds entries separated by ';', and each entry is a name and an integer type
            /// separated by '‖'. For example, "Red‖1;Blue‖1;" yields "Red‖1", "Blue‖1" and a
            /// trailing "" that is skipped. All inserts share one transaction, so an OleDbException
            /// on any entry undoes the earlier inserts from the same call.
            /// </summary>
            public static bool setDictionary(string para)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        string[] strTemp = para.Split(';');
                        foreach (string str in strTemp)
                        {
                            string[] strTemp2 = str.Split('‖');
                            // Entries whose name trims to empty are skipped. A name with no '‖'
                            // makes strTemp2[1] throw IndexOutOfRangeException, and a non-numeric
                            // type makes int.Parse throw FormatException; neither is an
                            // OleDbException.
                            if (strTemp2[0].Trim() != "")
                            {
                                Comm.CommandText = "select Count(*) from Dictionary where DictionaryName = @DictionaryName and DictionaryType = @DictionaryType";
                                Comm.Parameters.Clear();
                                // The name is bound untrimmed, so " Red" and "Red" are compared
                                // and stored as different names.
                                Comm.Parameters.Add("@DictionaryName", OleDbType.VarChar).Value = strTemp2[0];
                                Comm.Parameters.Add("@DictionaryType", OleDbType.Integer).Value = int.Parse(strTemp2[1]);
                                // The count is converted by swq.Data.GetBoolean with default
                                // false, and a new row is inserted only when that conversion
                                // yields false.
                                bool Exist = swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
                                if (!Exist)
                                {
                                    // Orders is recomputed for each inserted entry, passing the
                                    // same transactional command to GetMaxID and then to
                                    // InsertDictionary.
                                    int Orders = GetMaxID(Comm, "Dictionary", "DictionaryID") + 1;
                                    InsertDictionary(Comm, strTemp2[0], int.Parse(strTemp2[1]), Orders);
                                }
                            }
                        }

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// Keeps only the Cnt (50) rows with the highest Orders for one DictionaryType and
            /// deletes the older ones, all inside one transaction.
            /// </summary>
            public static bool ClearDictionary(int DictionaryType)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    int Cnt = 50;
                    try
                    {
                        // GetCount receives the table, the filter column and its value. Trimming
                        // happens only when the result exceeds 50, so types with 50 or fewer rows
                        // are left untouched.
                        int RowCount = GetCount(Comm, "Dictionary", "DictionaryType", DictionaryType);
                        if (RowCount > Cnt)
                        {
                            // Selects the top 50 Orders values for this type in descending order,
                            // so the last row holds the smallest Orders that will be kept.
                            System.Collections.Generic.List<object> l1 = pi.db.getRows(Comm, "select top " + Cnt + " Orders from Dictionary  where DictionaryType = " + DictionaryType + " order by Orders desc ");
                            // Each element returned by pi.db.getRows is cast to a List<object> of
                            // column values. l1[l1.Count - 1] is the last row and l2[0] its
                            // Orders, and the int cast requires Orders to come back boxed as an
                            // int.
                            System.Collections.Generic.List<object> l2 = (System.Collections.Generic.List<object>)l1[l1.Count - 1];
                            int minOrders = (int)l2[0];
                            // For example, 60 rows of type 2 with Orders 1 through 60 give a top
                            // list of 60 down to 11. minOrders is then 11, so Orders 1 to 10 are
                            // deleted and 50 rows remain; rows equal to minOrders are kept.
                            pi.db.exc(Comm, "delete from Dictionary where Orders < " + minOrders + " and DictionaryType = " + DictionaryType);
                        }

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 员工组
        /// </summary>
        public partial class UserGroup
        {
            /// <summary>
            /// 查询员工组表一行
            /// </summary>
            public static DataTable GetUserGroup(int UserGroupID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // This read has no try block, so failures propagate to the caller instead of
                    // becoming null.
                    string sqlCmd = "Select * from UserGroup  where  UserGroupID = @UserGroupID";

                    OleDbCommand myComm = new OleDbCommand(sqlCmd, conn);
                    myComm.Parameters.Add("@UserGroupID", OleDbType.Integer).Value = UserGroupID;

                    OleDbDataAdapter dap = new OleDbDataAdapter();
                    dap.SelectCommand = myComm;
                    DataSet ds = new DataSet();
                    dap.Fill(ds);

                    // An unknown UserGroupID gives an empty table.
                    return ds.Tables[0];
                }
            }

            /// <summary>
            /// 插入员工组
            /// </summary>
            public static bool InsertUserGroupTran(string UserGroupName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The whole insert, including the default permission lists built inside
                        // InsertUserGroup, runs on this transactional command.
                        InsertUserGroup(Comm, UserGroupName);

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// 插入员工组
            /// </summary>
            internal static bool InsertUserGroup(OleDbCommand Comm, string UserGroupName)
            {
                // The row counts of the purview, purview group and role tables, read through
                // PurviewData, decide how many entries each default list gets.
                PurviewData pData = new PurviewData();
                int purviewCnt = pData.GetPurview().Rows.Count;
                int pgCnt = pData.GetPurviewGroup().Rows.Count;
                int roleCnt = pData.GetRole().Rows.Count;

                // Each StringID uses '|' as its SplitChar and is filled with one 0 per row counted
                // above, so a new group starts with an all-zero list sized to the current tables.
                StringID sid = new StringID();
                sid.SplitChar = '|';
                for (int i = 0; i < purviewCnt; i++)
                {
                    sid.Items.Add(0);
                }

                StringID pgsid = new StringID();
                pgsid.SplitChar = '|';
                for (int i = 0; i < pgCnt; i++)
                {
                    pgsid.Items.Add(0);
                }

                StringID rsid = new StringID();
                rsid.SplitChar = '|';
                for (int i = 0; i < roleCnt; i++)
                {
                    rsid.Items.Add(0);
                }

                // The three Ids texts are placed into the SQL as quoted literals. Orders is the
                // GetMaxID result for UserGroupID plus one, computed inline; only the group name
                // is bound as a parameter.
                Comm.CommandText = "Insert into UserGroup(UserGroupName,Purview,PurviewGroup,PurviewRole,Orders)" +
                                                "values(@UserGroupName,'" + sid.Ids + "','" + pgsid.Ids + "','" + rsid.Ids + "'," + (GetMaxID("UserGroup", "UserGroupID") + 1) + ")";
                Comm.Parameters.Clear();
                // The name parameter is added with size 50, and its value is set by name on the
                // next line.
                Comm.Parameters.Add("@UserGroupName", OleDbType.VarChar, 50);
                Comm.Parameters["@UserGroupName"].Value = UserGroupName;
                Comm.ExecuteNonQuery();

                return true;
            }
        }
    }
}
