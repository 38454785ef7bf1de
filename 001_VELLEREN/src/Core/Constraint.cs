/*
 * Reference checks run before a record is deleted. Each method builds a list of tables that may
 * still point at the record and passes the list, the record id and the caller's command to
 * ExeDelete, then returns its result. Each entry holds, separated by ∫, a display name, the table,
 * the referencing column and, optionally, an extra condition. DelStoreroom delegates everything to
 * DelStoreroom_StoCommodity.
 */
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
                // The ProductType=2 condition means BillItem rows of other product types that
                // happen to share the ProductID do not block the delete.
                tables.Add("消费明细表∫BillItem∫ProductID∫ProductType=2");
                return ExeDelete(Comm, tables, OtherFeeID);
            }
            #endregion

            #region 学员
            /// <summary>
            /// 删除学员前检查：仍有选班、课时包、消费单或收支记录时抛出异常
            /// </summary>
            public static bool DelStudent(System.Data.OleDb.OleDbCommand Comm, int StudentID)
            {
                List<string> tables = new List<string>();
                tables.Add("选班表∫StuClass∫StudentID");
                tables.Add("课时包表∫StuCourse∫StudentID");
                tables.Add("消费单表∫Bill∫StudentID");
                tables.Add("收支表∫Payment∫StudentID");
                return ExeDelete(Comm, tables, StudentID);
            }
            #endregion

            #region 选班
            /// <summary>
            /// 删除选班前检查：仍有考勤记录或课程消费明细（BillItem.ServiceID 为选班编号，ProductType 为 1；生成课时包的明细 ServiceID 记的是课时包编号，不算）时抛出异常
            /// </summary>
            public static bool DelStuClass(System.Data.OleDb.OleDbCommand Comm, int StuClassID)
            {
                List<string> tables = new List<string>();
                tables.Add("考勤表∫Attend∫StuClassID");
                // The extra condition joins ProductType=1 with StuClass.NotPackageItem, so only
                // course lines whose ServiceID really refers to this class selection count.
                tables.Add("消费明细表∫BillItem∫ServiceID∫ProductType=1 and " + StuClass.NotPackageItem);
                return ExeDelete(Comm, tables, StuClassID);
            }
            #endregion

            #region 仓库
            /// <summary>
            /// 删除仓库前检查：仓库中的库存商品仍被进货、消费、积分兑换、报损、调拨或领用引用时抛出异常
            /// </summary>
            public static bool DelStoreroom(System.Data.OleDb.OleDbCommand Comm, int StoreroomID)
            {
                // Has no tables of its own; the result is whatever the stock-commodity check
                // returns.
                return DelStoreroom_StoCommodity(Comm, StoreroomID);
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
