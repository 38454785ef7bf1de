/*
 * Reads and records goods drawn out of stock, each UseCommodity row tied to a StoCommodity entry.
 * GetUseCommodity returns the row joined with its storeroom ID and name, or null if anything
 * fails. InsertUseCommodityTran writes the row through InsertUseCommodity and then, depending on
 * the type and return state, calls db.Commodity.accStoAmount with the negated amount. Both steps
 * run on one command inside one transaction, which is committed only after both have returned.
 */
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 商品领用
    /// </summary>
    public partial class db
    {
        public partial class UseCommodity
        {
            /// <summary>
            /// 取得信息
            /// </summary>
            public static DataTable GetUseCommodity(int UseCommodityID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        // The join adds the storeroom of the drawn StoCommodity entry; an unknown
                        // ID gives an empty table.
                        string strSql = "Select UseCommodity.*,StoCommodity.StoreroomID,StoCommodity.StoreroomName from UseCommodity,StoCommodity " +
                            " where UseCommodity.StoCommodityID = StoCommodity.StoCommodityID and UseCommodity.UseCommodityID = @UseCommodityID";
                        System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(strSql, Conn);
                        myCommand.Parameters.Add("@UseCommodityID", System.Data.OleDb.OleDbType.Integer).Value = UseCommodityID;
                        OleDbDataAdapter sda = new OleDbDataAdapter();
                        sda.SelectCommand = myCommand;
                        DataSet ds = new DataSet();
                        sda.Fill(ds);
                        // Fill opens and closes the connection itself, so it is never opened
                        // explicitly in this method.
                        DataTable DB = ds.Tables[0];
                        return DB;
                    }
                    catch
                    {
                        // Any exception yields null rather than an empty table.
                        return null;
                    }
                }
            }

            public static bool InsertUseCommodityTran(int UseCommodityTypeID, int StoCommodityID, string DateAndTime, int CommodityID, string CommodityName,
                int Amount, string UnitName, string Remark, object ReturnDate, int ReturnState, int ToUserID, string ToTrueName, int UserID, string TrueName)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = db.TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // The row is inserted before any quantity change; if either step throws,
                        // Commit is not reached.
                        InsertUseCommodity(Comm, UseCommodityTypeID, StoCommodityID, DateAndTime, CommodityID, CommodityName, Amount, UnitName, Remark, ReturnDate, ReturnState, ToUserID, ToTrueName, UserID, TrueName);
                        // Type 0 always passes -Amount; any other type does so only when
                        // ReturnState is 0. With Amount 3: type 0 gives -3 whatever ReturnState
                        // is, type 1 with ReturnState 0 gives -3, and type 1 with ReturnState 1
                        // makes no accStoAmount call.
                        if (UseCommodityTypeID == 0)
                        {
                            db.Commodity.accStoAmount(Comm, -Amount, StoCommodityID);
                        }
                        else
                        {
                            if (ReturnState == 0)
                            {
                                db.Commodity.accStoAmount(Comm, -Amount, StoCommodityID);
                            }
                        }

                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        // Only an OleDbException is rolled back here before being rethrown to the
                        // caller.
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
        }
    }

}
