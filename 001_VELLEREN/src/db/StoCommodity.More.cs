/*
 * Links commodities to storerooms through StoCommodity rows and reads stock joined with storeroom
 * data. The two internal methods run inside a caller's transaction. autoStoCommodity fills in one
 * commodity across every storeroom and recounts once at the end. autoStoreroom fills in one
 * storeroom across every commodity and recounts each commodity as it goes. Both reuse the caller's
 * command, so they clear its parameters before each recount.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class StoCommodity
        {
            /// <summary>
            /// 存有该商品的仓库及库存（含仓库所属校区 SchoolID、是否可销售 Sell）
            /// </summary>
            public static DataTable GetCommoditysInSto(int CommodityID)
            {
                // Storerooms with LockState other than 1 are left out. Rows follow the storeroom
                // display order, with the storeroom ID as tie breaker.
                return getDT("Select StoCommodity.*, Storeroom.SchoolID, Storeroom.Sell from StoCommodity inner join Storeroom on StoCommodity.StoreroomID = Storeroom.StoreroomID"
                    + " where StoCommodity.CommodityID = @CommodityID and Storeroom.LockState = 1 order by Storeroom.Orders, Storeroom.StoreroomID", false, true,
                    Param("@CommodityID", OleDbType.Integer, CommodityID));
            }

            /// <summary>
            /// 商品在某仓库的库存商品编号；没有时为 0
            /// </summary>
            public static int GetStoCommodityID(int CommodityID, int StoreroomID)
            {
                DataTable dt = getDT("Select StoCommodityID from StoCommodity where CommodityID = @CommodityID and StoreroomID = @StoreroomID", false, true,
                    Param("@CommodityID", OleDbType.Integer, CommodityID),
                    Param("@StoreroomID", OleDbType.Integer, StoreroomID));
                // A commodity with no row in that storeroom gives 0, so 0 means no stock record.
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["StoCommodityID"]) : 0;
            }

            /// <summary>
            /// 在调用者的事务中为商品补上它在各仓库的库存商品行（autoStoCommodity），并重算存放仓库数
            /// </summary>
            internal static void autoStoCommodity(OleDbCommand Comm, int CommodityID, string CommodityName)
            {
                // All storerooms are visited, locked ones included, in ID order.
                foreach (DataRow dr in getDT(Comm, "Select StoreroomID, StoreroomName from Storeroom order by StoreroomID", false, true).Rows)
                {
                    autoStoCommodity(Comm, CommodityID, CommodityName, (int)dr["StoreroomID"], dr["StoreroomName"].ToString());
                }
                // The shared command still holds parameters from the calls in the loop, so they
                // are cleared before accStoreCount uses it.
                Comm.Parameters.Clear();
                // The commodity's storeroom count is recounted only once, after every storeroom
                // has been handled.
                accStoreCount(Comm, CommodityID);
            }

            /// <summary>
            /// 在调用者的事务中为新仓库补上各商品的库存商品行
            /// </summary>
            internal static void autoStoreroom(OleDbCommand Comm, int StoreroomID, string StoreroomName)
            {
                // Every commodity gets a row for the new storeroom. Each commodity's count
                // changes, so the recount runs inside the loop.
                foreach (DataRow dr in getDT(Comm, "Select CommodityID, CommodityName from Commodity order by CommodityID", false, true).Rows)
                {
                    autoStoCommodity(Comm, (int)dr["CommodityID"], dr["CommodityName"].ToString(), StoreroomID, StoreroomName);
                    // Cleared before each recount, for the same reason as in autoStoCommodity.
                    Comm.Parameters.Clear();
                    accStoreCount(Comm, (int)dr["CommodityID"]);
                }
            }

            /// <summary>
            /// 取一条库存商品（含仓库所属校区 SchoolID）
            /// </summary>
            public static DataTable GetStoCommodity(int StoCommodityID)
            {
                // Unlike GetCommoditysInSto, this and GetStoCommoditys have no LockState filter
                // and no Sell column.
                return Query("Select StoCommodity.*, Storeroom.SchoolID from StoCommodity inner join Storeroom on StoCommodity.StoreroomID = Storeroom.StoreroomID"
                    + " where StoCommodity.StoCommodityID = @StoCommodityID", Param("@StoCommodityID", OleDbType.Integer, StoCommodityID));
            }

            /// <summary>
            /// 商品在各仓库的库存（含仓库所属校区 SchoolID）
            /// </summary>
            public static DataTable GetStoCommoditys(int CommodityID)
            {
                // Rows from locked storerooms are included here.
                return Query("Select StoCommodity.*, Storeroom.SchoolID from StoCommodity inner join Storeroom on StoCommodity.StoreroomID = Storeroom.StoreroomID"
                    + " where StoCommodity.CommodityID = @CommodityID order by Storeroom.Orders, Storeroom.StoreroomID", Param("@CommodityID", OleDbType.Integer, CommodityID));
            }
        }
    }
}
