/*
 * Reads commodities by ID, barcode, type or points eligibility, and creates, edits and deletes
 * them. Stock is held twice: per warehouse in StoCommodity and as a total on Commodity, and
 * accStoAmount changes both together. Writes run through RunTran on one command, so related steps
 * share it with the main statement. These steps are creating warehouse stock rows for a new
 * commodity, or the Constraint calls made before an edit or a delete. Enabled lists filter on
 * LockState = 1 and sort by Orders and then CommodityID, so equal Orders values still come back in
 * a fixed order.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 商品
        /// <summary>
        /// 商品表
        /// </summary>
        public class Commodity
        {
            /// <summary>
            /// 获取商品
            /// </summary>
            public static DataTable GetCommodity(int CommodityID)
            {
                return Query("Select * from Commodity where CommodityID = @CommodityID", Param("@CommodityID", OleDbType.Integer, CommodityID));
            }

            /// <summary>
            /// 按条码获取商品
            /// </summary>
            public static DataTable GetCommodity(string Barcode)
            {
                // A barcode that matches no row gives an empty table, and every row sharing the
                // barcode is returned.
                return Query("Select * from Commodity where Barcode = @Barcode", Param("@Barcode", OleDbType.VarWChar, 50, Barcode));
            }

            /// <summary>
            /// 某类别启用的商品（类别为 0 时为全部类别）
            /// </summary>
            public static DataTable GetCommoditys(int CommodityTypeID)
            {
                // Only a positive type ID filters. A value of 0 or below falls through to all
                // enabled commodities through GetCommoditys(false).
                if (CommodityTypeID > 0)
                    return Query("Select * from Commodity where CommodityTypeID = @CommodityTypeID and LockState = 1 order by Orders, CommodityID", Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID));
                return GetCommoditys(false);
            }

            /// <summary>
            /// 全部商品；AllShow 为 false 时只取启用的
            /// </summary>
            public static DataTable GetCommoditys(bool AllShow)
            {
                // When AllShow is true the LockState filter is dropped, so locked commodities are
                // listed too.
                return Query("Select * from Commodity" + (AllShow ? "" : " where LockState = 1") + " order by Orders, CommodityID");
            }

            /// <summary>
            /// 可用积分兑换的启用商品
            /// </summary>
            public static DataTable GetPointsCommoditys()
            {
                // Both flags must equal 1; any other AllowPoints or LockState value excludes the
                // row.
                return Query("Select * from Commodity where AllowPoints = 1 and LockState = 1 order by Orders, CommodityID");
            }

            /// <summary>
            /// 新建商品，并在各仓库建它的库存行
            /// </summary>
            public static void InsertCommodityTran(string CommodityName, int CommodityTypeID, string CommodityTypeName, string UnitName, decimal PurchasePrice, decimal UnitPrice, string Specification, int WarnAmount, int AllowPoints, int Points, string Remark, int LockState, string Barcode)
            {
                // Orders is the largest CommodityID plus one, read before the insert; with a
                // maximum ID of 41 the new item gets Orders 42. After the insert, the largest
                // CommodityID is read again on the same Comm and passed to autoStoCommodity as the
                // new commodity's ID.
                RunTran(Comm => { exc(Comm, "Insert into Commodity(CommodityName, CommodityTypeID, CommodityTypeName, UnitName, PurchasePrice, UnitPrice, Specification, WarnAmount, AllowPoints, Points, Remark, LockState, Barcode, Orders)" +
                    "values(@CommodityName, @CommodityTypeID, @CommodityTypeName, @UnitName, @PurchasePrice, @UnitPrice, @Specification, @WarnAmount, @AllowPoints, @Points, @Remark, @LockState, @Barcode, @Orders)", true,
                    Param("@CommodityName", OleDbType.VarWChar, 100, CommodityName),
                    Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID),
                    Param("@CommodityTypeName", OleDbType.VarWChar, 50, CommodityTypeName),
                    Param("@UnitName", OleDbType.VarWChar, 20, UnitName),
                    Param("@PurchasePrice", OleDbType.Currency, PurchasePrice),
                    Param("@UnitPrice", OleDbType.Currency, UnitPrice),
                    Param("@Specification", OleDbType.VarWChar, 100, Specification),
                    Param("@WarnAmount", OleDbType.Integer, WarnAmount),
                    Param("@AllowPoints", OleDbType.Integer, AllowPoints),
                    Param("@Points", OleDbType.Integer, Points),
                    Param("@Remark", OleDbType.VarWChar, 500, Remark),
                    Param("@LockState", OleDbType.Integer, LockState),
                    Param("@Barcode", OleDbType.VarWChar, 50, Barcode),
                    Param("@Orders", OleDbType.Integer, GetMaxID(Comm, "Commodity", "CommodityID") + 1));
                    // 新商品在每个仓库都有一行库存（数量 0），进货、领用等按仓库选它
                    StoCommodity.autoStoCommodity(Comm, GetMaxID(Comm, "Commodity", "CommodityID"), CommodityName);
                    return true;
                });
            }

            /// <summary>
            /// 修改商品；名称改了时一并改各明细中的商品名
            /// </summary>
            public static void UpdateCommodityTran(string CommodityName, int CommodityTypeID, string CommodityTypeName, string UnitName, decimal PurchasePrice, decimal UnitPrice, string Specification, int WarnAmount, int AllowPoints, int Points, string Remark, int LockState, string Barcode, int CommodityID)
            {
                RunTran(Comm =>
                {
                    // Runs before the Update, on the same Comm, so the related rows and the
                    // commodity row change inside one RunTran call.
                    Constraint.UpdateCommodity(Comm, CommodityID, CommodityName);
                    // Every listed column is overwritten, including the prices and Barcode, so
                    // callers must pass the current values of fields they do not mean to change.
                    // Amount is not in the list, so the stock total is changed only through
                    // accStoAmount.
                    return exc(Comm, "Update Commodity set CommodityName = @CommodityName, CommodityTypeID = @CommodityTypeID, CommodityTypeName = @CommodityTypeName, UnitName = @UnitName, PurchasePrice = @PurchasePrice, UnitPrice = @UnitPrice, Specification = @Specification, WarnAmount = @WarnAmount, AllowPoints = @AllowPoints, Points = @Points, Remark = @Remark, LockState = @LockState, Barcode = @Barcode where CommodityID = @CommodityID", true,
                        Param("@CommodityName", OleDbType.VarWChar, 100, CommodityName),
                        Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID),
                        Param("@CommodityTypeName", OleDbType.VarWChar, 50, CommodityTypeName),
                        Param("@UnitName", OleDbType.VarWChar, 20, UnitName),
                        Param("@PurchasePrice", OleDbType.Currency, PurchasePrice),
                        Param("@UnitPrice", OleDbType.Currency, UnitPrice),
                        Param("@Specification", OleDbType.VarWChar, 100, Specification),
                        Param("@WarnAmount", OleDbType.Integer, WarnAmount),
                        Param("@AllowPoints", OleDbType.Integer, AllowPoints),
                        Param("@Points", OleDbType.Integer, Points),
                        Param("@Remark", OleDbType.VarWChar, 500, Remark),
                        Param("@LockState", OleDbType.Integer, LockState),
                        Param("@Barcode", OleDbType.VarWChar, 50, Barcode),
                        Param("@CommodityID", OleDbType.Integer, CommodityID));
                });
            }

            /// <summary>
            /// 删除商品；已有进货、消费、盘点、领用或库存时不能删除（Constraint.DelCommodity）
            /// </summary>
            public static bool DeleteCommodityTran(int CommodityID)
            {
                return RunTran(Comm =>
                {
                    // Constraint.DelCommodity is called first, so the delete statement runs only
                    // after that check has returned on this Comm.
                    Constraint.DelCommodity(Comm, CommodityID);
                    exc(Comm, "Delete from Commodity where CommodityID = @CommodityID", true, Param("@CommodityID", OleDbType.Integer, CommodityID));
                    // Returns true once the delete statement has run, whether or not a row matched
                    // the ID.
                    return true;
                });
            }

            /// <summary>
            /// 库存增减：仓库商品与商品的数量各加 Increment（负数为减）
            /// </summary>
            public static void accStoAmount(OleDbCommand Comm, decimal Increment, int StoCommodityID)
            {
                // Increment is passed as Currency, so fractional quantities are kept. For example,
                // an Increment of -2.5 on a row holding 10 leaves 7.5.
                exc(Comm, "Update StoCommodity set Amount = Amount + @Increment where StoCommodityID = @StoCommodityID", true,
                    Param("@Increment", OleDbType.Currency, Increment), Param("@StoCommodityID", OleDbType.Integer, StoCommodityID));
                // The commodity total is changed by the same Increment, and the commodity is found
                // through its StoCommodity row. Both statements use the caller's Comm, so they
                // join the caller's transaction and keep the warehouse amount and the total in
                // step. If StoCommodityID matches no row, neither statement changes anything.
                exc(Comm, "Update Commodity set Amount = Amount + @Increment where CommodityID = (Select CommodityID from StoCommodity where StoCommodityID = @StoCommodityID)", true,
                    Param("@Increment", OleDbType.Currency, Increment), Param("@StoCommodityID", OleDbType.Integer, StoCommodityID));
            }
        }
        #endregion
    }
}
