/*
 * Creates, reads, changes and deletes rows of the FeeItem table. Each write runs in its own
 * RunTran callback and reports success as true when the row count from the insert, update or
 * delete is above zero. Nothing here checks other tables before a delete.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 收费项目
        /// <summary>
        /// 收费项目表
        /// </summary>
        public class FeeItem
        {
            /// <summary>
            /// 获取收费项目
            /// </summary>
            public static DataTable GetFeeItem(int FeeItemID)
            {
                return Query("Select * from FeeItem where FeeItemID = @FeeItemID", Param("@FeeItemID", OleDbType.Integer, FeeItemID));
            }

            /// <summary>
            /// 新建收费项目
            /// </summary>
            public static bool InsertFeeItemTran(string FeeItemName, decimal Price)
            {
                // Orders is set one above the current largest FeeItemID, read on the same Comm.
                // For example, a largest ID of 7 gives Orders 8.
                return RunTran(Comm => InsertRow(Comm, "FeeItem", "FeeItemName,Price,Orders", FeeItemName, Price, GetMaxID(Comm, "FeeItem", "FeeItemID") + 1) > 0);
            }

            /// <summary>
            /// 修改收费项目
            /// </summary>
            public static bool UpdateFeeItemTran(string FeeItemName, decimal Price, int LockState, int FeeItemID)
            {
                // The column list's order fixes the value order: name, price and LockState are
                // set, and FeeItemID is the key value that comes last.
                return RunTran(Comm => UpdateRow(Comm, "FeeItem", "FeeItemName,Price,LockState", "FeeItemID", FeeItemName, Price, LockState, FeeItemID) > 0);
            }

            /// <summary>
            /// 删除收费项目（消费明细中 ProductType 2 的 ProductID 是 OtherFeeID，不指向此表）
            /// </summary>
            public static bool DeleteFeeItemTran(int FeeItemID)
            {
                return RunTran(Comm =>
                {
                    // An ID with no matching row deletes nothing and returns false.
                    return exc(Comm, "Delete from FeeItem where FeeItemID = @FeeItemID", true, Param("@FeeItemID", OleDbType.Integer, FeeItemID)) > 0;
                });
            }
        }
        #endregion
    }
}
