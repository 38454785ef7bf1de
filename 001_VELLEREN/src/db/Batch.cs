/*
 * Manages goods purchase and return documents, which share the Batch and BatchItem tables and are
 * told apart by BatchTypeID. Every write goes through RunTran, so a document header, its item rows
 * and the stock changes those items cause are all written with one command. InsertItems and
 * DeleteItems are the only places that change stock, and they mirror each other: an item's amount
 * is added or subtracted depending on IsIn, and deleting applies the opposite sign. An update is
 * therefore "reverse the old items, write the new ones". Deletion first checks that every item
 * belongs to the given school's storerooms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 进货与退货单
        /// <summary>
        /// 商品进货单（BatchTypeID 1）与退货单（BatchTypeID 0）：单号 BatchID 为 14 位“年月日+序号”；
        /// 明细（BatchItem）按库房库存（StoCommodityID）记数量，进货加库存，退货减库存
        /// </summary>
        public class Batch
        {
            /// <summary>
            /// 某天已用的最大单号；当天没有时为 DayStart（当天最小的 14 位单号）
            /// </summary>
            public static long GetMaxBatchID(int Day, long DayStart)
            {
                // The upper bound is exclusive and one million above DayStart, so only that day's
                // six-digit sequence numbers are searched.
                object r = getValue("Select max(BatchID) from Batch where BatchID >= @DayStart and BatchID < @DayEnd", true,
                    Param("@DayStart", OleDbType.BigInt, DayStart), Param("@DayEnd", OleDbType.BigInt, DayStart + 1000000));
                // max() over no rows gives NULL, which turns into DayStart. A day with no
                // documents therefore returns its own lowest number.
                return r == null || r == DBNull.Value ? DayStart : Convert.ToInt64(r);
            }

            /// <summary>
            /// 取一张单
            /// </summary>
            public static DataTable GetBatch(long BatchID)
            {
                // Returns an empty table when the number does not exist.
                return Query("Select * from Batch where BatchID = @BatchID", Param("@BatchID", OleDbType.BigInt, BatchID));
            }

            /// <summary>
            /// 单的明细（含库房名与金额 TotalPrice）
            /// </summary>
            public static DataTable GetBatchItems(long BatchID)
            {
                // TotalPrice is computed per row in SQL. For example, a PurchasePrice of 12.5 × an
                // Amount of 4 gives 50.
                return Query("Select BatchItem.BatchItemID, BatchItem.CommodityID, BatchItem.CommodityName, BatchItem.BatchID, BatchItem.UnitName, BatchItem.PurchasePrice, " +
                             "(BatchItem.PurchasePrice * BatchItem.Amount) as TotalPrice, BatchItem.Amount, BatchItem.StoCommodityID, StoCommodity.StoreroomName " +
                             "from BatchItem inner join StoCommodity on BatchItem.StoCommodityID = StoCommodity.StoCommodityID where BatchItem.BatchID = @BatchID order by BatchItem.BatchItemID",
                    Param("@BatchID", OleDbType.BigInt, BatchID));
            }

            /// <summary>
            /// 单的明细是否都在该校区的库房（SchoolID 为 0 时只看单是否存在）
            /// </summary>
            public static bool EditBatchPurview(int SchoolID, long BatchID)
            {
                // Opens its own connection with no transaction and shares the check logic with the
                // transactional delete path.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    return EditBatchPurview(Comm, SchoolID, BatchID);
                }
            }

            private static bool EditBatchPurview(OleDbCommand Comm, int SchoolID, long BatchID)
            {
                // A document that does not exist always fails the check, even when SchoolID is 0.
                if (getInt(Comm, "Select count(*) from Batch where BatchID = @BatchID", true, Param("@BatchID", OleDbType.BigInt, BatchID)) == 0) return false;
                // Any SchoolID of 0 or below skips the storeroom test.
                if (SchoolID <= 0) return true;
                // Passes only when no item sits in a storeroom of another school. A document with
                // no items therefore passes.
                return getInt(Comm, "Select count(*) from BatchItem, StoCommodity, Storeroom where BatchItem.StoCommodityID = StoCommodity.StoCommodityID " +
                    "and StoCommodity.StoreroomID = Storeroom.StoreroomID and BatchItem.BatchID = @BatchID and Storeroom.SchoolID <> @SchoolID", true,
                    Param("@BatchID", OleDbType.BigInt, BatchID), Param("@SchoolID", OleDbType.Integer, SchoolID)) == 0;
            }

            /// <summary>
            /// 在调用者的事务中写入明细并调整库存（进货加、退货减）
            /// </summary>
            private static void InsertItems(OleDbCommand Comm, bool IsIn, long BatchID, DataTable Items)
            {
                foreach (DataRow dr in Items.Rows)
                {
                    // Deleted rows are skipped; a DataRow in the Deleted state cannot give its
                    // current values.
                    if (dr.RowState == DataRowState.Deleted) continue;
                    int Amount = Convert.ToInt32(dr["Amount"]);
                    int StoCommodityID = Convert.ToInt32(dr["StoCommodityID"]);
                    InsertRow(Comm, "BatchItem", "BatchID,CommodityID,CommodityName,StoCommodityID,UnitName,PurchasePrice,Amount",
                        BatchID, Convert.ToInt32(dr["CommodityID"]), dr["CommodityName"].ToString(), StoCommodityID, dr["UnitName"].ToString(), Convert.ToDecimal(dr["PurchasePrice"]), Amount);
                    // Stock moves by +Amount for a purchase and −Amount for a return. For example,
                    // returning 5 units lowers that storeroom's stock by 5.
                    Commodity.accStoAmount(Comm, IsIn ? Amount : -Amount, StoCommodityID);
                }
            }

            /// <summary>
            /// 在调用者的事务中删除单的明细并撤回它们对库存的调整
            /// </summary>
            private static void DeleteItems(OleDbCommand Comm, bool IsIn, long BatchID)
            {
                // The old items are read before they are deleted, because their amounts are needed
                // to reverse the stock changes.
                DataTable old = getDT(Comm, "Select StoCommodityID, Amount from BatchItem where BatchID = @BatchID", false, true, Param("@BatchID", OleDbType.BigInt, BatchID));
                foreach (DataRow dr in old.Rows)
                {
                    int Amount = Convert.ToInt32(dr["Amount"]);
                    // The sign here is the opposite of InsertItems: deleting a purchase item
                    // subtracts its amount and deleting a return item adds it back.
                    Commodity.accStoAmount(Comm, IsIn ? -Amount : Amount, Convert.ToInt32(dr["StoCommodityID"]));
                }
                exc(Comm, "Delete from BatchItem where BatchID = @BatchID", true, Param("@BatchID", OleDbType.BigInt, BatchID));
            }

            /// <summary>
            /// 新建进货单（IsIn 为 true）或退货单，写入明细并调整库存，返回单号
            /// </summary>
            public static long InsertBatchTran(bool IsIn, long BatchID, string DateAndTime, int TotalAmount, decimal TotalPurchasePrice, int ProviderID, string ProviderName, string Remark, int UserID, string TrueName, DataTable Items)
            {
                return RunTran(Comm =>
                {
                    // The caller supplies BatchID; it is stored and returned unchanged, and this
                    // method does not generate it.
                    InsertRow(Comm, "Batch", "BatchID,BatchTypeID,DateAndTime,TotalAmount,TotalPurchasePrice,ProviderID,ProviderName,Remark,UserID,TrueName",
                        BatchID, IsIn ? 1 : 0, DateAndTime, TotalAmount, TotalPurchasePrice, ProviderID, ProviderName, Remark, UserID, TrueName);
                    // The header is written before the items, in the same transaction, so the
                    // items always have a header to belong to.
                    InsertItems(Comm, IsIn, BatchID, Items);
                    return BatchID;
                });
            }

            /// <summary>
            /// 修改单：撤回原明细对库存的调整，按现在的明细重写并调整库存
            /// </summary>
            public static void UpdateBatchTran(bool IsIn, string DateAndTime, int TotalAmount, decimal TotalPurchasePrice, int ProviderID, string ProviderName, string Remark, int UserID, string TrueName, long BatchID, DataTable Items)
            {
                RunTran(Comm =>
                {
                    // BatchTypeID is not updated. IsIn must match the document's stored type,
                    // because it decides the sign used both to reverse the old items and to apply
                    // the new ones.
                    UpdateRow(Comm, "Batch", "DateAndTime,TotalAmount,TotalPurchasePrice,ProviderID,ProviderName,Remark,UserID,TrueName", "BatchID",
                        DateAndTime, TotalAmount, TotalPurchasePrice, ProviderID, ProviderName, Remark, UserID, TrueName, BatchID);
                    // The old items are reversed before the new ones are inserted. An item whose
                    // amount did not change therefore ends with the same stock it started with.
                    DeleteItems(Comm, IsIn, BatchID);
                    InsertItems(Comm, IsIn, BatchID, Items);
                    return true;
                });
            }

            /// <summary>
            /// 删除单并撤回它对库存的调整；明细不全在该校区库房的单不删
            /// </summary>
            public static void DeleteBatchTran(bool IsIn, int SchoolID, long BatchID)
            {
                RunTran(Comm =>
                {
                    // The school check runs inside the transaction. When it fails, the lambda
                    // returns false before anything is deleted.
                    if (!EditBatchPurview(Comm, SchoolID, BatchID)) return false;
                    // The items and their stock changes are removed first, and then the header.
                    DeleteItems(Comm, IsIn, BatchID);
                    exc(Comm, "Delete from Batch where BatchID = @BatchID", true, Param("@BatchID", OleDbType.BigInt, BatchID));
                    return true;
                });
            }
        }
        #endregion
    }
}
