using System;
using System.Collections.Generic;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Constraint
        {
            #region 其它收费
            /// <summary>
            /// 删除其它收费项前检查：消费明细中 ProductType 为 2（其它收费）的行仍引用它时抛出异常
            /// </summary>
            public static bool DelOtherFee(System.Data.OleDb.OleDbCommand Comm, int OtherFeeID)
            {
                List<string> tables = new List<string>();
                tables.Add("消费明细表∫BillItem∫ProductID∫ProductType=2");
                return ExeDelete(Comm, tables, OtherFeeID);
            }
            #endregion

            #region 付款方式
            /// <summary>
            /// 删除付款方式前检查：收款记录仍引用它时抛出异常
            /// </summary>
            public static bool DelPayMethod(System.Data.OleDb.OleDbCommand Comm, int PayMethodID)
            {
                List<string> tables = new List<string>();
                tables.Add("收款表∫Payment∫PayMethodID");
                return ExeDelete(Comm, tables, PayMethodID);
            }
            #endregion
        }
    }
}
