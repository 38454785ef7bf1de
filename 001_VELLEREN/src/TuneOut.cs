/*
 * Records stock transfers from one storeroom entry to another and keeps the quantities on both
 * sides consistent. Each public method ending in Tran opens a connection and a transaction and
 * runs all its steps on one command, committing only when every step succeeds. It reads what it
 * needs, writes the TuneOut row through an internal helper, then calls db.Commodity.accStoAmount
 * twice with opposite signs: once for the source StoCommodity entry and once for the destination.
 * Update and delete first read the stored amount, so the correction reflects the previous value.
 * The GetTuneOut overloads read transfers back, joining StoCommodity a second time to name the
 * destination storeroom. EditTuneOutPurview counts whether a transfer's source storeroom belongs
 * to a given school.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 调配
    /// </summary>
    public partial class db
    {
        public class TuneOut
        {
            /// <summary>
            /// 取得信息
            /// </summary>
            public static DataTable GetTuneOut(int TuneOutID)
            {
                // The connection is not opened here; DataAdapter.Fill opens a closed connection
                // and closes it again itself.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        // StoCommodity is joined twice: the unaliased copy is the transfer's
                        // source and Sto2 its destination, whose StoreroomName is returned as
                        // ToStoreroomName.
                        string strSql = @"Select TuneOut.*,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomName,Sto2.StoreroomName as ToStoreroomName
                            from TuneOut,StoCommodity,Commodity,StoCommodity as Sto2 
                            where TuneOut.StoCommodityID = StoCommodity.StoCommodityID 
                            and TuneOut.ToStoCommodityID = Sto2.StoCommodityID 
                            and StoCommodity.CommodityID = Commodity.CommodityID and TuneOut.TuneOutID = @TuneOutID";
                        System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(strSql, Conn);
                        myCommand.Parameters.Add("@TuneOutID", System.Data.OleDb.OleDbType.Integer).Value = TuneOutID;
                        OleDbDataAdapter sda = new OleDbDataAdapter();
                        sda.SelectCommand = myCommand;
                        DataSet ds = new DataSet();
                        sda.Fill(ds);
                        // An ID with no matching transfer yields an empty table with zero rows,
                        // not null.
                        DataTable DB = ds.Tables[0];
                        return DB;
                    }
                    catch
                    {
                        // Any exception, including a failed open or bad SQL, is swallowed and
                        // reported as null, so callers have to check for null as well as for zero
                        // rows.
                        return null;
                    }
                }
            }

            /// <summary>
            /// 新增
            /// </summary>
            public static bool InsertTuneOutTran( int StoCommodityID, int ToStoreroomID, string ToStoreroomName, string DateAndTime, int Amount, string Remark, int UserID, string TrueName)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // These defaults remain if the source entry is not found: CommodityID
                        // stays 0 and CommodityName empty.
                        int CommodityID = 0;
                        string CommodityName = "";
                        // StoCommodityID is an int, so it is concatenated directly; the reader
                        // loop keeps the values of the last row returned.
                        Comm.CommandText = "Select CommodityID,CommodityName from StoCommodity where StoCommodityID=" + StoCommodityID;
                        OleDbDataReader OrdReader = Comm.ExecuteReader();
                        while (OrdReader.Read())
                        {
                            CommodityID = (int)OrdReader[0];
                            CommodityName = (string)OrdReader[1];
                        }
                        // The reader has to be closed before the same command can execute its next
                        // statement.
                        OrdReader.Close();

                        // Looks for an existing entry of the same commodity in the target
                        // storeroom; commodity 5 moving to storeroom 3 gives "CommodityID=5 and
                        // StoreroomID=3".
                        Comm.CommandText = string.Format("Select StoCommodityID from StoCommodity where CommodityID={0} and StoreroomID={1}", CommodityID,ToStoreroomID);
                        int tStoCommodityID= swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                        // A result of 0 means no such entry exists; one is then created inside the
                        // same transaction through autoStoCommodity, whose return value becomes
                        // the destination ID, so a rollback also undoes it.
                        if (tStoCommodityID == 0)
                        {
                            tStoCommodityID = db.StoCommodity.autoStoCommodity(Comm, CommodityID, CommodityName, ToStoreroomID, ToStoreroomName);
                        }

                        // The transfer row is written before the quantity changes; if any later
                        // step throws, Commit is never reached.
                        InsertTuneOut(Comm, StoCommodityID, tStoCommodityID, DateAndTime, Amount, Remark, UserID, TrueName);

                        // The source receives -Amount and the destination +Amount; moving 10 calls
                        // accStoAmount with -10 and then +10.
                        db.Commodity.accStoAmount(Comm, -Amount, StoCommodityID);
                        db.Commodity.accStoAmount(Comm, Amount, tStoCommodityID);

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
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 新增(用于修改)
            /// </summary>
            internal static bool InsertTuneOut(OleDbCommand Comm, int StoCommodityID, int ToStoCommodityID,
                string DateAndTime, int Amount, string Remark, int UserID, string TrueName)
            {
                // Column list and placeholders follow the same order as the Add calls below, which
                // matters because OleDb binds by position.
                Comm.CommandText = "Insert into TuneOut(" +
                    "StoCommodityID,ToStoCommodityID,DateAndTime,Amount,Remark,UserID,TrueName" +
                    ")values(" +
                    "@StoCommodityID,@ToStoCommodityID,@DateAndTime,@Amount,@Remark,@UserID,@TrueName)";
                // Cleared because the command may still carry parameters from earlier statements
                // in the caller's transaction.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StoCommodityID", OleDbType.Integer).Value = StoCommodityID;
                Comm.Parameters.Add("@ToStoCommodityID", OleDbType.Integer).Value = ToStoCommodityID;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@Amount", OleDbType.Integer).Value = Amount;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// 修改
            /// </summary>
            public static bool UpdateTuneOutTran(string DateAndTime, int Amount, string Remark, int UserID, string TrueName, int TuneOutID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // These stay 0 if no transfer has the given ID.
                        int StoCommodityID=0;
                        int ToStoCommodityID=0;
                        int AccAmount=0;
                        // Reads the source entry, the destination entry and the old amount before
                        // the update overwrites Amount.
                        Comm.CommandText = "Select StoCommodityID,ToStoCommodityID,Amount from TuneOut where TuneOutID = @TuneOutID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@TuneOutID", OleDbType.Integer).Value = TuneOutID;
                        OleDbDataReader OrdReader = Comm.ExecuteReader();
                        while (OrdReader.Read())
                        {
                            StoCommodityID = (int)OrdReader[0];
                            ToStoCommodityID = (int)OrdReader[1];
                            AccAmount = (int)OrdReader[2];
                        }
                        OrdReader.Close();

                        // Only the date, amount, remark and user fields change; the source and
                        // destination entries of a transfer stay the same.
                        UpdateTuneOut(Comm, DateAndTime, Amount, Remark, UserID, TrueName, TuneOutID);

                        // The correction is the old amount minus the new one. Stored 10 with new 6
                        // gives +4 to the source and -4 to the destination; new 15 gives -5 and
                        // +5.
                        db.Commodity.accStoAmount(Comm, AccAmount - Amount, StoCommodityID);
                        db.Commodity.accStoAmount(Comm, -(AccAmount - Amount), ToStoCommodityID);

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
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 修改(用于库存商品修改)
            /// </summary>
            internal static bool UpdateTuneOut(OleDbCommand Comm, string DateAndTime, int Amount, string Remark, int UserID, string TrueName, int TuneOutID)
            {
                // TuneOutID comes last in both the SQL text and the Add order, matching positional
                // binding.
                Comm.CommandText = "Update TuneOut set " +
                    " DateAndTime = @DateAndTime, Amount = @Amount, Remark = @Remark, UserID = @UserID, TrueName = @TrueName where " +
                    " TuneOutID = @TuneOutID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@Amount", OleDbType.Integer).Value = Amount;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.Parameters.Add("@TuneOutID", OleDbType.Integer).Value = TuneOutID;
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// 删除
            /// </summary>
            public static bool DeleteTuneOutTran(int SchoolID, int TuneOutID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The count runs on the same command and transaction; with SchoolID 0 or
                        // less the school condition is dropped, and any existing transfer passes.
                        if (EditTuneOutPurview(Comm, SchoolID, TuneOutID) > 0)
                        {
                            int StoCommodityID = 0;
                            int ToStoCommodityID = 0;
                            int AccAmount = 0;
                            // Same read as in the update, so the delete can reverse the full
                            // stored amount.
                            Comm.CommandText = "Select StoCommodityID,ToStoCommodityID,Amount from TuneOut where TuneOutID = @TuneOutID";
                            Comm.Parameters.Clear();
                            Comm.Parameters.Add("@TuneOutID", OleDbType.Integer).Value = TuneOutID;
                            OleDbDataReader OrdReader = Comm.ExecuteReader();
                            while (OrdReader.Read())
                            {
                                StoCommodityID = (int)OrdReader[0];
                                ToStoCommodityID = (int)OrdReader[1];
                                AccAmount = (int)OrdReader[2];
                            }
                            OrdReader.Close();

                            // The row is removed first, then the quantities are moved back.
                            DeleteTuneOut(Comm, TuneOutID);

                            // Reverses the original transfer: a stored amount of 10 gives +10 to
                            // the source and -10 to the destination, undoing the -10/+10 applied
                            // on insert.
                            db.Commodity.accStoAmount(Comm, AccAmount, StoCommodityID);
                            db.Commodity.accStoAmount(Comm, -AccAmount, ToStoCommodityID);
                        }
                        else
                        {
                            // This is a plain Exception, not an OleDbException, so the handler
                            // below does not catch it. It leaves through finally with the
                            // transaction uncommitted, carrying the Data entry "Send" = false for
                            // the caller to read.
                            System.Exception ex1 = new System.Exception("您没有删除这条数据的权限。");
                            ex1.Data.Add("Send", false);
                            throw ex1;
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
                        Conn.Close();
                    }
                }
            }

            /// <summary>
            /// 删除(用于库存商品修改、删除)
            /// </summary>
            internal static bool DeleteTuneOut(OleDbCommand Comm, int TuneOutID)
            {
                // Only the row is removed; reversing the quantities is left to the caller.
                Comm.CommandText = "Delete from TuneOut where TuneOutID = @TuneOutID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@TuneOutID", OleDbType.Integer).Value = TuneOutID;
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// 取得信息
            /// </summary>
            public static DataTable GetTuneOut(VirtualRecord record, string Barcode,
                int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID,
                string StartDate, string EndDate)
            {
                // The connection is opened explicitly here because the prepared command is handed
                // on to Pager.accRecord rather than filled by an adapter.
                using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    // Each condition is appended together with its parameter, so placeholders and
                    // parameters stay in the same order. Zero or negative IDs and empty strings
                    // add no condition.
                    string Con = null;
                    // When swq.LockedVisible is false, only rows whose storeroom has LockState = 1
                    // are listed.
                    if (!swq.LockedVisible)
                    {
                        Con = Con + swq.Data.And(Con) + "Storeroom.LockState = 1";
                    }
                    if (CommodityTypeID > 0)
                    {
                        Con = Con + swq.Data.And(Con) + "Commodity.CommodityTypeID = @CommodityTypeID";
                        Comm.Parameters.Add("@CommodityTypeID", OleDbType.Integer).Value = CommodityTypeID;
                    }
                    if (CommodityID > 0)
                    {
                        Con = Con + swq.Data.And(Con) + "Commodity.CommodityID = @CommodityID";
                        Comm.Parameters.Add("@CommodityID", OleDbType.Integer).Value = CommodityID;
                    }
                    if (StoreroomID > 0)
                    {
                        Con = Con + swq.Data.And(Con) + "Storeroom.StoreroomID = @StoreroomID";
                        Comm.Parameters.Add("@StoreroomID", OleDbType.Integer).Value = StoreroomID;
                    }
                    if (SchoolID > 0)
                    {
                        Con = Con + swq.Data.And(Con) + "Storeroom.SchoolID = @SchoolID";
                        Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                    }
                    if (!string.IsNullOrEmpty(Barcode))
                    {
                        Con = Con + swq.Data.And(Con) + "Commodity.Barcode = @Barcode";
                        Comm.Parameters.Add("@Barcode", OleDbType.VarChar, 50).Value = Barcode;
                    }
                    // The date range applies only when both ends are given; with just one of them,
                    // no date condition is added.
                    if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                    {
                        // The local And returns " " while Con is null, empty or blank and " and "
                        // otherwise, so with no earlier filters the clause starts with a plain
                        // space.
                        Con = Con + @And(Con) + " TuneOut.DateAndTime >= @StartDate and " + 
                            " TuneOut.DateAndTime <= @EndDate";
                        Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                        // The time suffix moves the upper bound to the last second of the end day,
                        // so transfers made during that day are included.
                        Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                    }

                    // Con is reused to hold the full query. The filter, if any, follows the fixed
                    // joins after " and "; those joins use no parameters, so the parameters
                    // already added still line up in order.
                    Con = @"Select TuneOut.*,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomName,Sto2.StoreroomName as ToStoreroomName
                            from TuneOut,StoCommodity,Commodity,StoCommodity as Sto2,Storeroom 
                            where TuneOut.StoCommodityID = StoCommodity.StoCommodityID 
                            and TuneOut.ToStoCommodityID = Sto2.StoCommodityID 
                            and StoCommodity.StoreroomID = Storeroom.StoreroomID 
                            and StoCommodity.CommodityID = Commodity.CommodityID " + (string.IsNullOrEmpty(Con) ? "" : " and " + Con);

                    Comm.CommandText = Con;

                    // The prepared command and the record argument go to Pager.accRecord, and the
                    // table it returns is passed back unchanged.
                    DataTable D = Pager.accRecord(Comm, record);

                    return D;
                }
            }

            /// <summary>
            /// 获得记录数
            /// </summary>
            public static bool EditTuneOutPurview(int SchoolID,
                int TuneOutID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    // A transaction is opened only to run the count with the same timeout as the
                    // write methods; it is committed once the count returns.
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        bool Exist = true;
                        // True when at least one matching row exists; a count of 0 gives false.
                        if (EditTuneOutPurview(Comm, SchoolID, TuneOutID) > 0)
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }

                        Tran.Commit();
                        return Exist;
                    }
                    catch (OleDbException ex)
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
            /// 获得记录数
            /// </summary>
            internal static int EditTuneOutPurview(OleDbCommand Comm, int SchoolID,
                int TuneOutID)
            {
                // Cleared first because the command may carry parameters from earlier work in the
                // caller's transaction. @TuneOutID is added before @SchoolID because that is their
                // order in the SQL below.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@TuneOutID", OleDbType.Integer).Value = TuneOutID;
                string Con = null;
                if (SchoolID > 0)
                {
                    Con = Con + swq.Data.And(Con) + "Storeroom.SchoolID = @SchoolID";
                    Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                // The school condition, when present, is attached after the fixed joins; the count
                // is 0 when the transfer does not exist or its source storeroom has another
                // SchoolID.
                Comm.CommandText = @"Select Count(*) 
                                    from TuneOut,StoCommodity,Storeroom 
                                    where TuneOut.StoCommodityID = StoCommodity.StoCommodityID 
                                    and StoCommodity.StoreroomID = Storeroom.StoreroomID 
                                    and TuneOut.TuneOutID = @TuneOutID" + (string.IsNullOrEmpty(Con) ? "" : " and " + Con);

                int Count = (int)Comm.ExecuteScalar();
                return Count;
            }

            /// <summary>
            /// 取得Sql语句的开始许可字符
            /// </summary>
            /// <param name="Sql">Sql语句</param>
            /// <returns>字符:[ and ],[ ]</returns>
            private static string And(string Sql)
            {
                // Returns " " for null, empty or whitespace-only input and " and " for anything
                // else: null gives " ", and "A = 1" gives " and ".
                if (string.IsNullOrEmpty(Sql))
                {
                    return " ";
                }
                else
                {
                    if (Sql.Trim() == "")
                    {
                        return " ";
                    }
                    else
                    {
                        return " and ";
                    }
                }
            }
        }
    }

}
