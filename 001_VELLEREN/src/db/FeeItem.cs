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
                return RunTran(Comm => InsertRow(Comm, "FeeItem", "FeeItemName,Price,Orders", FeeItemName, Price, GetMaxID(Comm, "FeeItem", "FeeItemID") + 1) > 0);
            }

            /// <summary>
            /// 修改收费项目
            /// </summary>
            public static bool UpdateFeeItemTran(string FeeItemName, decimal Price, int LockState, int FeeItemID)
            {
                return RunTran(Comm => UpdateRow(Comm, "FeeItem", "FeeItemName,Price,LockState", "FeeItemID", FeeItemName, Price, LockState, FeeItemID) > 0);
            }

            /// <summary>
            /// 删除收费项目；已有消费明细（ProductType 2）用它时不能删除
            /// </summary>
            public static bool DeleteFeeItemTran(int FeeItemID)
            {
                return RunTran(Comm =>
                {
                    if (getInt(Comm, "Select count(*) from BillItem where ProductType = 2 and ProductID = @FeeItemID", true, Param("@FeeItemID", OleDbType.Integer, FeeItemID)) > 0)
                        throw new Exception("该收费项目已有消费记录，不能删除。");
                    return exc(Comm, "Delete from FeeItem where FeeItemID = @FeeItemID", true, Param("@FeeItemID", OleDbType.Integer, FeeItemID)) > 0;
                });
            }
        }
        #endregion
    }
}
