/*
 * Keeps a student's log of points and the exchanges of points for goods, with the running total
 * held in Student.Points. Every change to the log or to an exchange runs in one transaction that
 * also adjusts that total, and exchanges also pass stock changes to Commodity.accStoAmount.
 * Updates and deletes first read the stored row, so they can apply the difference or the exact
 * reverse. The two exchange tables, PointExchange and PointsExchange, share the same private
 * helpers, which take the table and key names as arguments.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员积分
        /// <summary>
        /// 学员积分记录（StuPoints）与积分兑换（PointExchange；旧页面用 PointsExchange）；积分合计记在 Student.Points
        /// </summary>
        public class StuPoints
        {
            /// <summary>
            /// 学员积分增减（在调用者的事务中）；AllowNegative 为 false 时积分不减到 0 以下
            /// </summary>
            public static void UpdateStuPoint(OleDbCommand Comm, int Increment, int StudentID, bool AllowNegative)
            {
                // With AllowNegative the increment is added as it is. Otherwise the CASE clamps at
                // 0: a total of 5 with an increment of -8 becomes 0 instead of -3. Every call in
                // this class passes true.
                exc(Comm, AllowNegative ? "Update Student set Points = Points + @Increment where StudentID = @StudentID"
                    : "Update Student set Points = case when Points + @Increment < 0 then 0 else Points + @Increment end where StudentID = @StudentID", true,
                    Param("@Increment", OleDbType.Integer, Increment), Param("@StudentID", OleDbType.Integer, StudentID));
                // When clamping is asked for, a second update also sets to 0 any total that is
                // already below 0.
                if (!AllowNegative)
                    exc(Comm, "Update Student set Points = 0 where Points < 0 and StudentID = @StudentID", true, Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 学员当前积分
            /// </summary>
            static int CurrentPoints(OleDbCommand Comm, int StudentID)
            {
                // It reads through the caller's command, so it sees the total as it stands inside
                // the same transaction.
                return getInt(Comm, "Select Points from Student where StudentID = @StudentID", true, Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 记一笔积分（所在校区、录入员）
            /// </summary>
            public static void InsertStuPointTran(int StudentID, int Points, string DateAndTime, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                RunTran(Comm =>
                {
                    // The log row and the total change together, and a negative Points value
                    // deducts from the total.
                    InsertRow(Comm, "StuPoints", "StudentID,Points,DateAndTime,Remark,PostSchoolID,PostSchoolName,UserID,TrueName,InsertTime",
                        StudentID, Points, DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, DateTime.Now);
                    UpdateStuPoint(Comm, Points, StudentID, true);
                    return true;
                });
            }

            /// <summary>
            /// 记一笔积分，所在校区取学员的校区
            /// </summary>
            public static void InsertStuPointsTran(int StudentID, int Points, string DateAndTime, string Remark, int UserID, string TrueName)
            {
                // A SchoolID that isn't an int, such as a database null, falls back to 0.
                object sid = GetValue("Student", "SchoolID", "StudentID", StudentID);
                InsertStuPointTran(StudentID, Points, DateAndTime, Remark, sid is int ? (int)sid : 0, GetValue("Student", "SchoolName", "StudentID", StudentID).ToString(), UserID, TrueName);
            }

            /// <summary>
            /// 修改积分记录，学员积分随差额增减
            /// </summary>
            public static bool UpdateStuPointTran(string DateAndTime, int Points, string Remark, int StuPointID)
            {
                return RunTran(Comm =>
                {
                    // The old StudentID and Points are read before the update, as v[0] and v[1] in
                    // select order, so the total can move by the difference. An entry changed from
                    // 10 to 15 adds 5, and one changed from 10 to 4 subtracts 6. If no row is
                    // found, the method returns false and nothing changes.
                    System.Collections.Generic.List<object> v = getValues(Comm, "Select StudentID, Points from StuPoints where StuPointID = @StuPointID", true, Param("@StuPointID", OleDbType.Integer, StuPointID));
                    if (v.Count == 0) return false;
                    UpdateRow(Comm, "StuPoints", "DateAndTime,Points,Remark", "StuPointID", DateAndTime, Points, Remark, StuPointID);
                    UpdateStuPoint(Comm, Points - Convert.ToInt32(v[1]), Convert.ToInt32(v[0]), true);
                    return true;
                });
            }

            /// <summary>
            /// 修改积分记录的积分与备注
            /// </summary>
            public static bool UpdateStuPointsTran(int Points, string Remark, int StuPointID)
            {
                object d = GetValue("StuPoints", "DateAndTime", "StuPointID", StuPointID);
                // Keeps the record's existing date, formatted as yyyy-MM-dd HH:mm:ss. If the
                // stored value isn't a DateTime, the current time is used instead.
                return UpdateStuPointTran(d is DateTime ? ((DateTime)d).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Points, Remark, StuPointID);
            }

            /// <summary>
            /// 删除积分记录，学员积分减回
            /// </summary>
            public static bool DeleteStuPointTran(int StuPointID)
            {
                return RunTran(Comm =>
                {
                    System.Collections.Generic.List<object> v = getValues(Comm, "Select StudentID, Points from StuPoints where StuPointID = @StuPointID", true, Param("@StuPointID", OleDbType.Integer, StuPointID));
                    if (v.Count == 0) return false;
                    exc(Comm, "Delete from StuPoints where StuPointID = @StuPointID", true, Param("@StuPointID", OleDbType.Integer, StuPointID));
                    // The record's points are reversed: deleting a +20 entry takes 20 off the
                    // total, and deleting a -20 entry gives 20 back.
                    UpdateStuPoint(Comm, -Convert.ToInt32(v[1]), Convert.ToInt32(v[0]), true);
                    return true;
                });
            }

            /// <summary>
            /// 删除积分记录（同 DeleteStuPointTran）
            /// </summary>
            public static bool DeleteStuPointsTran(int StuPointID)
            {
                return DeleteStuPointTran(StuPointID);
            }

            /// <summary>
            /// 积分兑换商品：扣学员积分（单价积分×数量，不够时不能兑换）并出库
            /// </summary>
            static void Exchange(OleDbCommand Comm, string Table, int StudentID, string StudentName, int Points, int Amount, int StoCommodityID, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                // Points is the price of one item. Three items at 50 points each need 150, so a
                // student holding 120 gets the exception and nothing below it runs.
                if (Points * Amount > CurrentPoints(Comm, StudentID))
                    throw new Exception("学员积分不足，不能兑换。");
                // Only PointExchange has the school columns, and PointsExchange rows are written
                // without them. DateAndTime and InsertTime both get the current time.
                if (Table == "PointExchange")
                    InsertRow(Comm, Table, "StudentID,StudentName,Points,Amount,StoCommodityID,PostSchoolID,PostSchoolName,UserID,TrueName,DateAndTime,InsertTime",
                        StudentID, StudentName, Points, Amount, StoCommodityID, PostSchoolID, PostSchoolName, UserID, TrueName, DateTime.Now, DateTime.Now);
                else
                    InsertRow(Comm, Table, "StudentID,StudentName,Points,Amount,StoCommodityID,UserID,TrueName,DateAndTime,InsertTime",
                        StudentID, StudentName, Points, Amount, StoCommodityID, UserID, TrueName, DateTime.Now, DateTime.Now);
                // The full cost is deducted, and -Amount is passed to Commodity.accStoAmount for
                // the exchanged commodity, on the same command.
                UpdateStuPoint(Comm, -Points * Amount, StudentID, true);
                Commodity.accStoAmount(Comm, -Amount, StoCommodityID);
            }

            /// <summary>
            /// 积分兑换（所在校区、录入员）
            /// </summary>
            public static void InsertPointExchangeTran(int StudentID, string StudentName, int Points, int Amount, int StoCommodityID, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                // The lambda always returns true, so a shortage of points shows up only as the
                // exception thrown by Exchange.
                RunTran(Comm => { Exchange(Comm, "PointExchange", StudentID, StudentName, Points, Amount, StoCommodityID, PostSchoolID, PostSchoolName, UserID, TrueName); return true; });
            }

            /// <summary>
            /// 积分兑换（旧页面）
            /// </summary>
            public static void InsertPointsExchangeTran(int StudentID, string StudentName, int Points, int Amount, int StoCommodityID, int UserID, string TrueName)
            {
                // PointsExchange has no school columns, so 0 and an empty name are passed, and
                // Exchange does not write them.
                RunTran(Comm => { Exchange(Comm, "PointsExchange", StudentID, StudentName, Points, Amount, StoCommodityID, 0, "", UserID, TrueName); return true; });
            }

            /// <summary>
            /// 修改兑换的数量：积分与库存随差额增减
            /// </summary>
            static bool UpdateExchange(OleDbCommand Comm, string Table, string Key, object DateAndTime, int Amount, int UserID, string TrueName, int ID)
            {
                // Table and Key come from the callers in this class. v holds StudentID, Points,
                // Amount and StoCommodityID, in that order.
                System.Collections.Generic.List<object> v = getValues(Comm, "Select StudentID, Points, Amount, StoCommodityID from " + Table + " where " + Key + " = @ID", true, Param("@ID", OleDbType.Integer, ID));
                if (v.Count == 0) return false;
                // diff is the new amount minus the old one. At 50 points per item, raising 2 to 5
                // gives a diff of 3, so 150 points are taken and stock gets -3. Lowering 2 to 1
                // gives -1, which returns 50 points and +1 to stock.
                int diff = Amount - Convert.ToInt32(v[2]);
                // A null DateAndTime, as on the PointsExchange path, leaves the stored date as it
                // is.
                if (DateAndTime == null)
                    UpdateRow(Comm, Table, "Amount,UserID,TrueName", Key, Amount, UserID, TrueName, ID);
                else
                    UpdateRow(Comm, Table, "DateAndTime,Amount,UserID,TrueName", Key, DateAndTime, Amount, UserID, TrueName, ID);
                // The adjustment uses the per-item Points stored on the exchange, not a value
                // passed in.
                UpdateStuPoint(Comm, -Convert.ToInt32(v[1]) * diff, Convert.ToInt32(v[0]), true);
                Commodity.accStoAmount(Comm, -diff, Convert.ToInt32(v[3]));
                return true;
            }

            /// <summary>
            /// 修改积分兑换的日期与数量
            /// </summary>
            public static bool UpdatePointExchangeTran(string DateAndTime, int Amount, int UserID, string TrueName, int PointExchangeID)
            {
                return RunTran(Comm => UpdateExchange(Comm, "PointExchange", "PointExchangeID", DateAndTime, Amount, UserID, TrueName, PointExchangeID));
            }

            /// <summary>
            /// 修改积分兑换的数量（旧页面）
            /// </summary>
            public static bool UpdatePointsExchangeTran(int Amount, int UserID, string TrueName, int ExchangeID)
            {
                return RunTran(Comm => UpdateExchange(Comm, "PointsExchange", "ExchangeID", null, Amount, UserID, TrueName, ExchangeID));
            }

            /// <summary>
            /// 删除兑换：退回积分并入库
            /// </summary>
            static bool DeleteExchange(OleDbCommand Comm, string Table, string Key, int ID)
            {
                // The row is read before the delete because its amounts are needed to undo the
                // exchange.
                System.Collections.Generic.List<object> v = getValues(Comm, "Select StudentID, Points, Amount, StoCommodityID from " + Table + " where " + Key + " = @ID", true, Param("@ID", OleDbType.Integer, ID));
                if (v.Count == 0) return false;
                exc(Comm, "Delete from " + Table + " where " + Key + " = @ID", true, Param("@ID", OleDbType.Integer, ID));
                // Refunds Points × Amount and passes +Amount back to Commodity.accStoAmount, the
                // exact reverse of what Exchange did.
                UpdateStuPoint(Comm, Convert.ToInt32(v[1]) * Convert.ToInt32(v[2]), Convert.ToInt32(v[0]), true);
                Commodity.accStoAmount(Comm, Convert.ToInt32(v[2]), Convert.ToInt32(v[3]));
                return true;
            }

            /// <summary>
            /// 删除积分兑换
            /// </summary>
            public static bool DeletePointExchangeTran(int PointExchangeID)
            {
                return RunTran(Comm => DeleteExchange(Comm, "PointExchange", "PointExchangeID", PointExchangeID));
            }

            /// <summary>
            /// 删除积分兑换（旧页面）
            /// </summary>
            public static bool DeletePointsExchangeTran(int ExchangeID)
            {
                return RunTran(Comm => DeleteExchange(Comm, "PointsExchange", "ExchangeID", ExchangeID));
            }
        }
        #endregion
    }
}
