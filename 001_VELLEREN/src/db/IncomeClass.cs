/*
 * Keeps the IncomeClass table of income and expense categories. Insert, update and delete each run
 * through RunTran on one shared command. Update first hands the change to
 * Constraint.UpdateIncomeClass on that same command, then rewrites the row.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 收支类别
        /// <summary>
        /// 收支类别表（IncomeClass）
        /// </summary>
        public class IncomeClass
        {
            /// <summary>
            /// 添加收支类别，排在最后，默认启用
            /// </summary>
            public static bool InsertIncomeClassTran(string IncomeClassName, int IncomeType)
            {
                return RunTran(Comm =>
                {
                    // Orders is the largest IncomeClassID plus one, so IDs up to 4 give Orders 5.
                    int Orders = GetMaxID(Comm, "IncomeClass", "IncomeClassID") + 1;
                    InsertRow(Comm, "IncomeClass", "IncomeClassName,IncomeType,Orders,LockState", IncomeClassName, IncomeType, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改收支类别
            /// </summary>
            public static bool UpdateIncomeClassTran(string IncomeClassName, int IncomeType, int LockState, int IncomeClassID)
            {
                return RunTran(Comm =>
                {
                    // This runs before UpdateRow, so the stored row still holds the old name while
                    // the new name and ID are passed in.
                    Constraint.UpdateIncomeClass(Comm, IncomeClassID, IncomeClassName);
                    UpdateRow(Comm, "IncomeClass", "IncomeClassName,IncomeType,LockState", "IncomeClassID", IncomeClassName, IncomeType, LockState, IncomeClassID);
                    return true;
                });
            }

            /// <summary>
            /// 删除收支类别
            /// </summary>
            public static bool DeleteIncomeClassTran(int IncomeClassID)
            {
                return RunTran(Comm =>
                {
                    // Unlike update, delete makes no Constraint call before removing the row.
                    exc(Comm, "Delete from IncomeClass where IncomeClassID = @IncomeClassID", true, Param("@IncomeClassID", OleDbType.Integer, IncomeClassID));
                    return true;
                });
            }
        }
        #endregion
    }
}
