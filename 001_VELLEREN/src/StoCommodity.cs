using System.Data.SqlClient;
using System.Data;

namespace VELLEREN
{
    /// <summary>
    /// 库存商品
    /// </summary>
    public partial class db
    {
        public partial class StoCommodity
        {
            /// <summary>
            /// 取得商品(自动添加仓库中没有的商品)
            /// </summary>
            /// <returns></returns>
            public static int autoStoCommodity(System.Data.OleDb.OleDbCommand Comm, int CommodityID, string CommodityName, int StoreroomID, string StoreroomName)
            {
                // Returns the stock row for this item in this storeroom, creating it when absent,
                // so callers get a row ID either way.
                Comm.CommandText = "Select StoCommodityID from StoCommodity where CommodityID = @CommodityID and StoreroomID = @StoreroomID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@CommodityID", System.Data.OleDb.OleDbType.Integer).Value = CommodityID;
                Comm.Parameters.Add("@StoreroomID", System.Data.OleDb.OleDbType.Integer).Value = StoreroomID;
                int StoCommodityID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                // A result of 0 is treated as no row for this item and storeroom yet.
                if (StoCommodityID == 0)
                {
                    Comm.CommandText = "Insert into StoCommodity(CommodityID,CommodityName,StoreroomID,StoreroomName)values(@CommodityID,@CommodityName,@StoreroomID,@StoreroomName)";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@CommodityID", System.Data.OleDb.OleDbType.Integer).Value = CommodityID;
                    Comm.Parameters.Add("@CommodityName", System.Data.OleDb.OleDbType.VarChar, 50).Value = CommodityName;
                    Comm.Parameters.Add("@StoreroomID", System.Data.OleDb.OleDbType.Integer).Value = StoreroomID;
                    Comm.Parameters.Add("@StoreroomName", System.Data.OleDb.OleDbType.VarChar, 50).Value = StoreroomName;
                    Comm.ExecuteNonQuery();

                    // The new row's ID is taken as the highest StoCommodityID in the table, read
                    // on the caller's command and transaction.
                    Comm.CommandText = "Select Max(StoCommodityID) from StoCommodity";
                    StoCommodityID = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                }
                return StoCommodityID;
            }

            /// <summary>
            /// 进行商品总的存量计算
            /// </summary>
            /// <param name="Comm">OleDbCommand</param>
            /// <param name="CommodityID">商品编号</param>
            /// <returns></returns>
            public static void accStoreCount(System.Data.OleDb.OleDbCommand Comm, int CommodityID)
            {
                // StoreCount becomes the number of storerooms holding a row for the item, not a
                // quantity. An item stocked in 3 storerooms gets 3.
                Comm.CommandText = "Select Count(*) from StoCommodity where CommodityID = " + CommodityID;
                int StoreCount = (int)Comm.ExecuteScalar();

                Comm.CommandText = "Update Commodity set StoreCount = " + StoreCount + " where CommodityID = " + CommodityID;
                Comm.Parameters.Clear();
                Comm.ExecuteNonQuery();
            }
        }

    }
}
