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
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["StoCommodityID"]) : 0;
            }
        }
    }
}
