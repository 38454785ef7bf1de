/*
 * Reads and changes students' paid services in StuService, each tied to a fee item in OtherFee,
 * along with the bill items of ProductType 2 whose ServiceID points at them. Read methods join
 * OtherFee for the name and unit. Write methods pass one OleDbCommand from RunTran through
 * InsertRow/UpdateRow, ServeBillItem and UpdateStuService, so every step of one change runs on the
 * same command. The methods that take Comm belong inside such a call. After any bill item is
 * linked, LastBillItemID is recomputed as the highest linked BillItemID. Delete unlinks bill items
 * and removes StuServiceSub rows before the service row itself.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员服务
        /// <summary>
        /// 学员所购的收费服务（按时段或次数，ProductID 为收费项目 OtherFeeID）；为它付费的消费明细（ProductType 2）的 ServiceID 指向它
        /// </summary>
        public class StuService
        {
            /// <summary>
            /// 服务的列（新建、修改共用）
            /// </summary>
            const string Columns = "QType,StartDate,EndDate,Amount,DateAndTime,NextPrice,Remark,PostSchoolID,PostSchoolName,TrueName,UserID";

            /// <summary>
            /// 获取服务（含收费项目名称）
            /// </summary>
            public static DataTable GetStuService(int StuServiceID)
            {
                // The left join keeps a service even when its OtherFee row is gone; ProductName
                // and UnitName are then null.
                return Query("Select StuService.*, OtherFee.OtherFeeName as ProductName, OtherFee.UnitName from StuService left join OtherFee on StuService.OtherFeeID = OtherFee.OtherFeeID where StuService.StuServiceID = @StuServiceID",
                    Param("@StuServiceID", OleDbType.Integer, StuServiceID));
            }

            /// <summary>
            /// 学员某收费项目的服务，最新的在前（续费按它，与 GetStuServiceID 同一条）
            /// </summary>
            public static DataTable GetStuService(int StudentID, int ProductID)
            {
                // Rows come newest ID first, so row 0 is the same service whose ID GetStuServiceID
                // returns.
                return Query("Select StuService.*, OtherFee.OtherFeeName as ProductName, OtherFee.UnitName from StuService left join OtherFee on StuService.OtherFeeID = OtherFee.OtherFeeID where StuService.StudentID = @StudentID and StuService.OtherFeeID = @ProductID order by StuService.StuServiceID desc",
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@ProductID", OleDbType.Integer, ProductID));
            }

            /// <summary>
            /// 学员某收费项目的服务编号，没有时为 0
            /// </summary>
            public static int GetStuServiceID(int StudentID, int ProductID)
            {
                // max picks the highest ID, so when a student bought the same fee item more than
                // once, the newest purchase wins.
                return getInt("Select max(StuServiceID) from StuService where StudentID = @StudentID and OtherFeeID = @ProductID", true,
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@ProductID", OleDbType.Integer, ProductID));
            }

            /// <summary>
            /// 学员的全部服务（LockState 为 -1 时不限状态）
            /// </summary>
            public static DataTable GetStuService_Student(int StudentID, int LockState)
            {
                // OleDb binds parameters by position, so the parameter array is built to match the
                // placeholders: two values when a LockState filter is added, one otherwise.
                return Query("Select StuService.*, OtherFee.OtherFeeName as ProductName, OtherFee.UnitName from StuService left join OtherFee on StuService.OtherFeeID = OtherFee.OtherFeeID where StuService.StudentID = @StudentID" + (LockState >= 0 ? " and StuService.LockState = @LockState" : "") + " order by StuService.DateAndTime desc",
                    LockState >= 0 ? new OleDbParameter[] { Param("@StudentID", OleDbType.Integer, StudentID), Param("@LockState", OleDbType.Integer, LockState) } : new OleDbParameter[] { Param("@StudentID", OleDbType.Integer, StudentID) });
            }

            /// <summary>
            /// 为服务付费的平均单价（(单价×数量＋优惠)÷数量，优惠为负数），没有付费时为 0
            /// </summary>
            public static decimal GetAveragePrice(int StuServiceID)
            {
                // Both sums cover the same rows; for example, items 10×3 with discount −5 and 12×2
                // with discount 0 give 49 over 5, which rounds to 9.80.
                System.Collections.Generic.List<object> v = getValues("Select sum(UnitPrice * Amount + Discount), sum(Amount) from BillItem where ProductType = 2 and ServiceID = @StuServiceID", true, Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                // With no linked items, sum(Amount) is DBNull; a zero total amount would make the
                // division fail. Both cases fall through to 0.
                if (v.Count == 2 && v[1] != DBNull.Value && Convert.ToDecimal(v[1]) != 0)
                    return Math.Round(Convert.ToDecimal(v[0]) / Convert.ToDecimal(v[1]), 2);
                return 0;
            }

            /// <summary>
            /// 为服务付费的最新一条消费明细，没有时为 0（在调用者的事务中）
            /// </summary>
            public static int GetLastBillItemID(OleDbCommand Comm, int StuServiceID)
            {
                // Runs on the caller's command, so links made earlier in the same transaction are
                // counted.
                return getInt(Comm, "Select max(BillItemID) from BillItem where ProductType = 2 and ServiceID = @StuServiceID", true, Param("@StuServiceID", OleDbType.Integer, StuServiceID));
            }

            /// <summary>
            /// 除 BillItemID 外为服务付费的最新一条消费明细（在调用者的事务中）
            /// </summary>
            public static int GetLastBillItemID(OleDbCommand Comm, int StuServiceID, int BillItemID)
            {
                // Gives the newest linked item apart from BillItemID, that is, what the newest
                // link would be with that item left out.
                return getInt(Comm, "Select max(BillItemID) from BillItem where ProductType = 2 and ServiceID = @StuServiceID and BillItemID <> @BillItemID", true,
                    Param("@StuServiceID", OleDbType.Integer, StuServiceID), Param("@BillItemID", OleDbType.Integer, BillItemID));
            }

            /// <summary>
            /// 设置服务的最后消费明细（在调用者的事务中）
            /// </summary>
            public static void UpdateStuService(OleDbCommand Comm, int LastBillItemID, int StuServiceID)
            {
                exc(Comm, "Update StuService set LastBillItemID = @LastBillItemID where StuServiceID = @StuServiceID", true,
                    Param("@LastBillItemID", OleDbType.Integer, LastBillItemID), Param("@StuServiceID", OleDbType.Integer, StuServiceID));
            }

            /// <summary>
            /// 消费明细开始为服务付费
            /// </summary>
            static void ServeBillItem(OleDbCommand Comm, int BillItemID, int StuServiceID)
            {
                // A non-positive ID means there is no bill item, so neither the link nor
                // LastBillItemID is touched.
                if (BillItemID <= 0) return;
                // ServiceState 1 marks the item as paying for a service; this update does not
                // check the item's ProductType.
                exc(Comm, "Update BillItem set ServiceID = @ServiceID, ServiceState = 1 where BillItemID = @BillItemID", true,
                    Param("@ServiceID", OleDbType.Integer, StuServiceID), Param("@BillItemID", OleDbType.Integer, BillItemID));
                // Must run after the link above. The result is the highest linked ID, which may
                // belong to an item linked earlier rather than this one.
                UpdateStuService(Comm, GetLastBillItemID(Comm, StuServiceID), StuServiceID);
            }

            /// <summary>
            /// 按消费明细为学员开通服务
            /// </summary>
            public static void InsertStuServiceTran(int ProductID, int BillItemID, int StudentID, string StudentName, int QType, string StartDate, string EndDate, decimal Amount, string DateAndTime, decimal NextPrice, string Remark, int PostSchoolID, string PostSchoolName, string TrueName, int UserID)
            {
                // All inserts and updates below share the one command RunTran supplies.
                RunTran(Comm =>
                {
                    // Values follow the column list in order: four leading columns, the eleven in
                    // Columns, then InsertTime.
                    InsertRow(Comm, "StuService", "OtherFeeID,BillItemID,StudentID,StudentName," + Columns + ",InsertTime",
                        ProductID, BillItemID, StudentID, StudentName, QType, StartDate, EndDate, Amount, DateAndTime, NextPrice, Remark, PostSchoolID, PostSchoolName, TrueName, UserID, DateTime.Now);
                    // The new service's ID is read as the table's highest StuServiceID on the same
                    // command, right after the insert.
                    ServeBillItem(Comm, BillItemID, GetMaxID(Comm, "StuService", "StuServiceID"));
                    return true;
                });
            }

            /// <summary>
            /// 修改服务（BillItemID 大于 0 时该消费明细也为它付费）
            /// </summary>
            public static void UpdateStuServiceTran(int BillItemID, int QType, string StartDate, string EndDate, decimal Amount, string DateAndTime, decimal NextPrice, string Remark, int PostSchoolID, string PostSchoolName, string TrueName, int UserID, int StuServiceID)
            {
                RunTran(Comm =>
                {
                    // Values follow Columns in order, with the key StuServiceID last, as UpdateRow
                    // takes it.
                    UpdateRow(Comm, "StuService", Columns, "StuServiceID", QType, StartDate, EndDate, Amount, DateAndTime, NextPrice, Remark, PostSchoolID, PostSchoolName, TrueName, UserID, StuServiceID);
                    // A BillItemID of 0 leaves existing bill links as they were.
                    ServeBillItem(Comm, BillItemID, StuServiceID);
                    return true;
                });
            }

            /// <summary>
            /// 删除学员的服务；为它付费的消费明细改回未开通
            /// </summary>
            public static bool DeleteStuServiceTran(int StudentID, int StuServiceID)
            {
                // The bool returned is whether the service row was deleted.
                return RunTran(Comm =>
                {
                    // Checks that the service belongs to this student before anything changes; on
                    // a mismatch it throws and nothing below runs.
                    if (getInt(Comm, "Select count(*) from StuService where StuServiceID = @StuServiceID and StudentID = @StudentID", true,
                        Param("@StuServiceID", OleDbType.Integer, StuServiceID), Param("@StudentID", OleDbType.Integer, StudentID)) == 0)
                        throw new Exception("输入的学号与服务编号不符！");
                    // Unlinks paying items first (ServiceID 0, ServiceState 0), so no bill item is
                    // left pointing at a deleted service.
                    exc(Comm, "Update BillItem set ServiceID = 0, ServiceState = 0 where ProductType = 2 and ServiceID = @StuServiceID", true, Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                    // Child rows are removed before their parent service.
                    exc(Comm, "Delete from StuServiceSub where StuServiceID = @StuServiceID", true, Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                    // True only when a service row was actually removed.
                    return exc(Comm, "Delete from StuService where StuServiceID = @StuServiceID", true, Param("@StuServiceID", OleDbType.Integer, StuServiceID)) > 0;
                });
            }
        }
        #endregion
    }
}
