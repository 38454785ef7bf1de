/*
 * Records stock write-offs and keeps storeroom stock in StoCommodity in step with them through
 * Commodity.accStoAmount. Insert subtracts the amount, update applies only the difference between
 * old and new amounts, and delete adds the old amount back, each on the same command as its
 * Scrapped row change. Queries join StoCommodity to get the storeroom, and the paged search also
 * joins Commodity and Storeroom to filter on their columns. Delete first checks, through
 * StoreroomPurview, that the write-off belongs to the caller's campus.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 商品报损
        /// <summary>
        /// 商品报损（Scrapped）：报损的数量从库房的库存（StoCommodity）中减去，删除报损时加回
        /// </summary>
        public class Scrapped
        {
            /// <summary>
            /// 取一条报损（含库房）
            /// </summary>
            public static DataTable GetScrapped(int ScrappedID)
            {
                return Query("Select Scrapped.*, StoCommodity.StoreroomID, StoCommodity.StoreroomName from Scrapped, StoCommodity " +
                             "where Scrapped.StoCommodityID = StoCommodity.StoCommodityID and Scrapped.ScrappedID = @ScrappedID", Param("@ScrappedID", OleDbType.Integer, ScrappedID));
            }

            /// <summary>
            /// 分页查询报损：按条码、商品类别、商品、库房、校区与日期（两端都有时）筛选
            /// </summary>
            public static DataTable GetScrapped(VirtualRecord record, string Barcode, int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID, string StartDate, string EndDate)
            {
                List<string> where = new List<string>();
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // When swq.LockedVisible is false, write-offs in locked storerooms are hidden.
                if (!swq.LockedVisible) where.Add("Storeroom.LockState = 1");
                // Each condition and its parameter are added together and in the same order,
                // because OleDb binds by position. A zero ID or an empty barcode leaves that
                // filter out.
                if (CommodityTypeID > 0) { where.Add("Commodity.CommodityTypeID = @CommodityTypeID"); ps.Add(Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID)); }
                if (CommodityID > 0) { where.Add("Commodity.CommodityID = @CommodityID"); ps.Add(Param("@CommodityID", OleDbType.Integer, CommodityID)); }
                if (StoreroomID > 0) { where.Add("Storeroom.StoreroomID = @StoreroomID"); ps.Add(Param("@StoreroomID", OleDbType.Integer, StoreroomID)); }
                if (SchoolID > 0) { where.Add("Storeroom.SchoolID = @SchoolID"); ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (!string.IsNullOrEmpty(Barcode)) { where.Add("Commodity.Barcode = @Barcode"); ps.Add(Param("@Barcode", OleDbType.VarWChar, Barcode)); }
                // The date filter applies only when both ends are given; if either is missing, no
                // date condition is added.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    where.Add("Scrapped.DateAndTime >= @StartDate and Scrapped.DateAndTime <= @EndDate");
                    ps.Add(ParamOf("@StartDate", StartDate));
                    // Appending 23:59:59 makes the whole end day count, so a write-off logged in
                    // the afternoon of EndDate still matches.
                    ps.Add(ParamOf("@EndDate", EndDate + " 23:59:59"));
                }
                string sql = "Select Scrapped.*, StoCommodity.StoreroomID, StoCommodity.StoreroomName from Scrapped, StoCommodity, Commodity, Storeroom " +
                             "where Scrapped.StoCommodityID = StoCommodity.StoCommodityID and StoCommodity.StoreroomID = Storeroom.StoreroomID " +
                             "and StoCommodity.CommodityID = Commodity.CommodityID" + (where.Count == 0 ? "" : " and " + string.Join(" and ", where.ToArray()));
                return PageQuery(record, sql, ps.ToArray());
            }

            /// <summary>
            /// 报损是否属于该校区的库房（SchoolID 为 0 时只看报损是否存在）
            /// </summary>
            public static bool EditScrappedPurview(int SchoolID, int ScrappedID)
            {
                // Opens its own connection for callers outside a transaction. The private overload
                // lets DeleteScrappedTran run the same check on its own command.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    return EditScrappedPurview(Comm, SchoolID, ScrappedID);
                }
            }

            private static bool EditScrappedPurview(OleDbCommand Comm, int SchoolID, int ScrappedID)
            {
                return StoreroomPurview(Comm, "Scrapped", "ScrappedID", ScrappedID, SchoolID);
            }

            /// <summary>
            /// 登记报损并减少库存
            /// </summary>
            public static void InsertScrappedTran(int ScrappedTypeID, int StoCommodityID, string DateAndTime, int CommodityID, string CommodityName, int Amount, string UnitName, string Remark, int UserID, string TrueName)
            {
                RunTran(Comm =>
                {
                    InsertRow(Comm, "Scrapped", "ScrappedTypeID,StoCommodityID,DateAndTime,CommodityID,CommodityName,Amount,UnitName,Remark,UserID,TrueName",
                        ScrappedTypeID, StoCommodityID, DateAndTime, CommodityID, CommodityName, Amount, UnitName, Remark, UserID, TrueName);
                    // The stock change is the negative of Amount; for example, writing off 4 units
                    // lowers the stock by 4.
                    Commodity.accStoAmount(Comm, -Amount, StoCommodityID);
                    return true;
                });
            }

            /// <summary>
            /// 修改报损，库存按数量的增减调整
            /// </summary>
            public static void UpdateScrappedTran(string DateAndTime, int Amount, string Remark, int UserID, string TrueName, int ScrappedID)
            {
                RunTran(Comm =>
                {
                    List<object> old = getValues(Comm, "Select StoCommodityID, Amount from Scrapped where ScrappedID = @ScrappedID", true, Param("@ScrappedID", OleDbType.Integer, ScrappedID));
                    // An unknown ScrappedID changes nothing and returns false.
                    if (old.Count == 0) return false;
                    UpdateRow(Comm, "Scrapped", "DateAndTime,Amount,Remark,UserID,TrueName", "ScrappedID", DateAndTime, Amount, Remark, UserID, TrueName, ScrappedID);
                    // old[1] is the previous amount and old[0] the stock row. Example: a previous
                    // amount of 5 and a new amount of 8 gives -3, so the stock falls by 3 more; a
                    // new amount of 2 gives 3 back.
                    Commodity.accStoAmount(Comm, (int)old[1] - Amount, (int)old[0]);
                    return true;
                });
            }

            /// <summary>
            /// 删除报损并加回库存；不属于该校区的报损不删，返回 false
            /// </summary>
            public static bool DeleteScrappedTran(int SchoolID, int ScrappedID)
            {
                return RunTran(Comm =>
                {
                    // The campus check runs on the same command, before anything is read or
                    // removed.
                    if (!EditScrappedPurview(Comm, SchoolID, ScrappedID)) return false;
                    List<object> old = getValues(Comm, "Select StoCommodityID, Amount from Scrapped where ScrappedID = @ScrappedID", true, Param("@ScrappedID", OleDbType.Integer, ScrappedID));
                    exc(Comm, "Delete from Scrapped where ScrappedID = @ScrappedID", true, Param("@ScrappedID", OleDbType.Integer, ScrappedID));
                    // The previous amount goes back into the stock row it was taken from.
                    Commodity.accStoAmount(Comm, (int)old[1], (int)old[0]);
                    return true;
                });
            }
        }
        #endregion
    }
}
