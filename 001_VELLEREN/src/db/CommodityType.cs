/*
 * Adds, edits and deletes commodity types. Each runs inside one RunTran call whose Comm is shared
 * with the Constraint step that keeps related rows consistent.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 商品类别
        /// <summary>
        /// 商品类别表（CommodityType）
        /// </summary>
        public class CommodityType
        {
            /// <summary>
            /// 添加商品类别，排在最后，默认启用
            /// </summary>
            public static bool InsertCommodityTypeTran(string CommodityTypeName)
            {
                return RunTran(Comm =>
                {
                    // Orders is read on the same Comm just before the insert; with IDs up to 5 the
                    // new type gets Orders 6.
                    int Orders = GetMaxID(Comm, "CommodityType", "CommodityTypeID") + 1;
                    InsertRow(Comm, "CommodityType", "CommodityTypeName,Orders,LockState", CommodityTypeName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改商品类别
            /// </summary>
            public static bool UpdateCommodityTypeTran(string CommodityTypeName, int LockState, int CommodityTypeID)
            {
                return RunTran(Comm =>
                {
                    // Called with the new name before the type row changes, so the related rows
                    // and the type row are updated in the same RunTran call.
                    Constraint.UpdateCommodityType(Comm, CommodityTypeID, CommodityTypeName);
                    UpdateRow(Comm, "CommodityType", "CommodityTypeName,LockState", "CommodityTypeID", CommodityTypeName, LockState, CommodityTypeID);
                    return true;
                });
            }

            /// <summary>
            /// 删除商品类别
            /// </summary>
            public static bool DeleteCommodityTypeTran(int CommodityTypeID)
            {
                return RunTran(Comm =>
                {
                    // If Constraint.DelCommodityType returns false, the lambda returns false
                    // before the delete runs, and the type row stays.
                    if (!Constraint.DelCommodityType(Comm, CommodityTypeID)) return false;
                    exc(Comm, "Delete from CommodityType where CommodityTypeID = @CommodityTypeID", true, Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID));
                    return true;
                });
            }
        }
        #endregion
    }
}
