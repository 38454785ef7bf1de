/*
 * Reads and edits BillItem rows through the shared db helpers: one lookup returns the first item
 * of a bill by ascending BillItemID, and one update changes an item's Profit and Remark inside
 * RunTran.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 消费明细
        /// <summary>
        /// 消费明细表
        /// </summary>
        public class BillItem
        {
            /// <summary>
            /// 账单的第一条消费明细；账单没有明细时抛出异常
            /// </summary>
            public static DataRow GetBillItem(long BillID)
            {
                DataTable dt = Query("Select * from BillItem where BillID = @BillID order by BillItemID", Param("@BillID", OleDbType.BigInt, BillID));
                if (dt.Rows.Count == 0) throw new Exception(string.Format("账单{0}没有消费明细。", BillID));
                return dt.Rows[0];
            }

            /// <summary>
            /// 修改消费明细的利润与备注
            /// </summary>
            public static bool UpdateBillItemTran(decimal Profit, string Remark, int BillItemID)
            {
                // The lambda's boolean is the result: true when UpdateRow returns a value above
                // zero, false when no row has this BillItemID.
                return RunTran(Comm => UpdateRow(Comm, "BillItem", "Profit,Remark", "BillItemID", Profit, Remark, BillItemID) > 0);
            }
        }
        #endregion
    }
}
