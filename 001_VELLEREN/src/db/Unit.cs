/*
 * Adds, edits and deletes rows of the Unit table. Each method hands a command to RunTran through a
 * lambda and returns the lambda's result.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 计量单位
        /// <summary>
        /// 计量单位表（Unit）
        /// </summary>
        public class Unit
        {
            /// <summary>
            /// 添加计量单位，排在最后，默认启用
            /// </summary>
            public static bool InsertUnitTran(string UnitName)
            {
                return RunTran(Comm =>
                {
                    // Orders is one past the largest UnitID, not the largest Orders. With UnitIDs
                    // up to 7, the new unit gets Orders 8.
                    int Orders = GetMaxID(Comm, "Unit", "UnitID") + 1;
                    // LockState 1 is the enabled state, the same value the user queries filter on
                    // for unlocked rows.
                    InsertRow(Comm, "Unit", "UnitName,Orders,LockState", UnitName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改计量单位
            /// </summary>
            public static bool UpdateUnitTran(string UnitName, int LockState, int UnitID)
            {
                return RunTran(Comm =>
                {
                    UpdateRow(Comm, "Unit", "UnitName,LockState", "UnitID", UnitName, LockState, UnitID);
                    return true;
                });
            }

            /// <summary>
            /// 删除计量单位
            /// </summary>
            public static bool DeleteUnitTran(int UnitID)
            {
                return RunTran(Comm =>
                {
                    // Deletes by UnitID alone; no other table is touched.
                    exc(Comm, "Delete from Unit where UnitID = @UnitID", true, Param("@UnitID", OleDbType.Integer, UnitID));
                    return true;
                });
            }
        }
        #endregion
    }
}
