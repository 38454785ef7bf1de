/*
 * Keeps stock counts in step with usage and loan records. Every change to a UseCommodity row is
 * paired, on the same RunTran command, with a call to Commodity.accStoAmount for its StoCommodity
 * row. UsedAmount decides how much stock a record holds, so update and delete compute the change
 * from old and new holdings. Deletion checks storeroom ownership on the same command before
 * touching anything. The paged query builds its filter list and its parameter list side by side.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 商品领用
        /// <summary>
        /// 商品领用（UseCommodity）：UseCommodityTypeID 0 为领用（不归还），1 为借用（须归还）；
        /// 领用或尚未归还（ReturnState 0）的借用从库存（StoCommodity）中减去数量
        /// </summary>
        public partial class UseCommodity
        {
            /// <summary>
            /// 领用记录占用的库存数量：领用或未归还的借用为 Amount，已归还的借用为 0
            /// </summary>
            private static int UsedAmount(int UseCommodityTypeID, int ReturnState, int Amount)
            {
                // Type 0 always holds Amount. Type 1 holds it only while ReturnState is 0, so a
                // loan of 5 holds 5 until it is returned and 0 afterwards.
                return (UseCommodityTypeID == 0 || ReturnState == 0) ? Amount : 0;
            }

            /// <summary>
            /// 在调用者的事务中写入一条领用（库存由调用者调整）
            /// </summary>
            internal static void InsertUseCommodity(OleDbCommand Comm, int UseCommodityTypeID, int StoCommodityID, string DateAndTime, int CommodityID, string CommodityName,
                int Amount, string UnitName, string Remark, object ReturnDate, int ReturnState, int ToUserID, string ToTrueName, int UserID, string TrueName)
            {
                // Writes the row only; the caller must adjust stock on the same command so both
                // changes share its transaction.
                InsertRow(Comm, "UseCommodity", "UseCommodityTypeID,StoCommodityID,DateAndTime,CommodityID,CommodityName,Amount,UnitName,Remark,ReturnDate,ReturnState,ToUserID,ToTrueName,UserID,TrueName",
                    UseCommodityTypeID, StoCommodityID, DateAndTime, CommodityID, CommodityName, Amount, UnitName, Remark, ReturnDate, ReturnState, ToUserID, ToTrueName, UserID, TrueName);
            }

            /// <summary>
            /// 修改领用（领用方式与库存商品不变），库存按占用数量的增减调整
            /// </summary>
            public static bool UpdateUseCommodityTran(string DateAndTime, int Amount, string Remark, object ReturnDate, int ReturnState, int ToUserID, string ToTrueName, int UserID, string TrueName, int UseCommodityID)
            {
                return RunTran(Comm =>
                {
                    // The old values must be read before UpdateRow overwrites them; their indexes
                    // follow the column order of this select.
                    List<object> old = getValues(Comm, "Select StoCommodityID, UseCommodityTypeID, Amount, ReturnState from UseCommodity where UseCommodityID = @UseCommodityID", true,
                        Param("@UseCommodityID", OleDbType.Integer, UseCommodityID));
                    // A missing record returns false without writing anything.
                    if (old.Count == 0) return false;
                    // The type is not among the updated columns, so the old type applies to both
                    // the old and the new holding.
                    int TypeID = (int)old[1];
                    UpdateRow(Comm, "UseCommodity", "DateAndTime,Amount,Remark,ReturnDate,ReturnState,ToUserID,ToTrueName,UserID,TrueName", "UseCommodityID",
                        DateAndTime, Amount, Remark, ReturnDate, ReturnState, ToUserID, ToTrueName, UserID, TrueName, UseCommodityID);
                    // Passes old holding minus new holding. An unreturned loan of 5 changed to
                    // returned gives 5 - 0 = 5, and raising a use from 3 to 5 gives 3 - 5 = -2.
                    Commodity.accStoAmount(Comm, UsedAmount(TypeID, (int)old[3], (int)old[2]) - UsedAmount(TypeID, ReturnState, Amount), (int)old[0]);
                    return true;
                });
            }

            /// <summary>
            /// 删除领用并加回它占用的库存；不属于该校区仓库的领用不删，返回 false
            /// </summary>
            public static bool DeleteUseCommodityTran(int SchoolID, int UseCommodityID)
            {
                return RunTran(Comm =>
                {
                    // Uses the private overload so the ownership check runs on the same command as
                    // the delete.
                    if (!EditUseCommodityPurview(Comm, SchoolID, UseCommodityID)) return false;
                    // Read before the delete, since afterwards the row is gone.
                    List<object> old = getValues(Comm, "Select StoCommodityID, UseCommodityTypeID, Amount, ReturnState from UseCommodity where UseCommodityID = @UseCommodityID", true,
                        Param("@UseCommodityID", OleDbType.Integer, UseCommodityID));
                    exc(Comm, "Delete from UseCommodity where UseCommodityID = @UseCommodityID", true, Param("@UseCommodityID", OleDbType.Integer, UseCommodityID));
                    // Gives back the whole holding: a returned loan adds 0, while an unreturned
                    // loan or a use adds its Amount.
                    Commodity.accStoAmount(Comm, UsedAmount((int)old[1], (int)old[3], (int)old[2]), (int)old[0]);
                    return true;
                });
            }

            /// <summary>
            /// 领用是否属于该校区的仓库（SchoolID 为 0 时只看领用是否存在）
            /// </summary>
            public static bool EditUseCommodityPurview(int SchoolID, int UseCommodityID)
            {
                // Opens its own connection with no transaction, for callers outside RunTran; the
                // connection is disposed when the using block ends.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    return EditUseCommodityPurview(Comm, SchoolID, UseCommodityID);
                }
            }

            private static bool EditUseCommodityPurview(OleDbCommand Comm, int SchoolID, int UseCommodityID)
            {
                return StoreroomPurview(Comm, "UseCommodity", "UseCommodityID", UseCommodityID, SchoolID);
            }

            /// <summary>
            /// 分页查询领用：按条码、领用方式（-1 为全部）、商品类别、商品、仓库、校区、日期（两端都有时）与录入员筛选
            /// </summary>
            public static DataTable GetUseCommodity(VirtualRecord record, string Barcode, int UseCommodityTypeID, int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID, string StartDate, string EndDate, int UserID)
            {
                // where and ps grow together and in the same order, because OLE DB binds
                // parameters by position rather than by name.
                List<string> where = new List<string>();
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // Unless swq.LockedVisible is set, only storerooms with LockState 1 are listed.
                if (!swq.LockedVisible) where.Add("Storeroom.LockState = 1");
                // Type 0 is a real type, so only negative values such as -1 skip this filter.
                if (UseCommodityTypeID >= 0) { where.Add("UseCommodity.UseCommodityTypeID = @UseCommodityTypeID"); ps.Add(Param("@UseCommodityTypeID", OleDbType.Integer, UseCommodityTypeID)); }
                if (CommodityTypeID > 0) { where.Add("Commodity.CommodityTypeID = @CommodityTypeID"); ps.Add(Param("@CommodityTypeID", OleDbType.Integer, CommodityTypeID)); }
                if (CommodityID > 0) { where.Add("Commodity.CommodityID = @CommodityID"); ps.Add(Param("@CommodityID", OleDbType.Integer, CommodityID)); }
                if (StoreroomID > 0) { where.Add("Storeroom.StoreroomID = @StoreroomID"); ps.Add(Param("@StoreroomID", OleDbType.Integer, StoreroomID)); }
                if (SchoolID > 0) { where.Add("Storeroom.SchoolID = @SchoolID"); ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (!string.IsNullOrEmpty(Barcode)) { where.Add("Commodity.Barcode = @Barcode"); ps.Add(Param("@Barcode", OleDbType.VarWChar, Barcode)); }
                // The date range applies only when both ends are given; one end alone is ignored.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    where.Add("UseCommodity.DateAndTime >= @StartDate and UseCommodity.DateAndTime <= @EndDate");
                    ps.Add(ParamOf("@StartDate", StartDate));
                    // Appending 23:59:59 makes the end day inclusive, so a record made late that
                    // day still matches.
                    ps.Add(ParamOf("@EndDate", EndDate + " 23:59:59"));
                }
                if (UserID > 0) { where.Add("UseCommodity.UserID = @UserID"); ps.Add(Param("@UserID", OleDbType.Integer, UserID)); }
                // The four tables are joined in the where clause, and the filters are appended
                // with and after the join conditions.
                string sql = "Select UseCommodity.*, StoCommodity.StoreroomID, StoCommodity.StoreroomName from UseCommodity, StoCommodity, Commodity, Storeroom " +
                             "where UseCommodity.StoCommodityID = StoCommodity.StoCommodityID and StoCommodity.StoreroomID = Storeroom.StoreroomID " +
                             "and StoCommodity.CommodityID = Commodity.CommodityID" + (where.Count == 0 ? "" : " and " + string.Join(" and ", where.ToArray()));
                return PageQuery(record, sql, ps.ToArray());
            }
        }
        #endregion
    }
}
