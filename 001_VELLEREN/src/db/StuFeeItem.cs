/*
 * Records which periodic fee item a student bought through which bill item, with its start and end
 * dates, quantity and next renewal price, and keeps that bill item's ServiceState in step. Reads
 * return DataTables through Query. Each write runs inside RunTran, and its lambda uses one command
 * both to write the StuFeeItem row and to move the bill item's state, so the fee record and its
 * bill item change together. Inserting or renewing moves the bill item from 0 to 1, and deleting
 * moves it back from 1 to 0.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员周期收费项目
        /// <summary>
        /// 学员按周期收费的项目（StuFeeItem）：由消费明细（BillItemID）买下的费用项目（FeeItemID）的起止日期、
        /// 数量与下次续费金额 NextPrice
        /// </summary>
        public class StuFeeItem
        {
            /// <summary>
            /// 取一条
            /// </summary>
            public static DataTable GetStuFeeItem(int StuFeeItemID)
            {
                return Query("Select * from StuFeeItem where StuFeeItemID = @StuFeeItemID", Param("@StuFeeItemID", OleDbType.Integer, StuFeeItemID));
            }

            /// <summary>
            /// 学员某费用项目的记录
            /// </summary>
            public static DataTable GetStuFeeItem(int StudentID, int FeeItemID)
            {
                // Sorted newest first by StuFeeItemID, so GetStuFeeItemID can take row 0 as the
                // latest record for this student and item.
                return Query("Select * from StuFeeItem where StudentID = @StudentID and FeeItemID = @FeeItemID order by StuFeeItemID desc",
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@FeeItemID", OleDbType.Integer, FeeItemID));
            }

            /// <summary>
            /// 学员某费用项目最近一条记录的编号，没有时为 0
            /// </summary>
            public static int GetStuFeeItemID(int StudentID, int FeeItemID)
            {
                DataTable dt = GetStuFeeItem(StudentID, FeeItemID);
                return dt.Rows.Count == 0 ? 0 : (int)dt.Rows[0]["StuFeeItemID"];
            }

            /// <summary>
            /// 学员的全部收费项目（含项目名；FeeItemID 为其它收费 OtherFeeID）
            /// </summary>
            public static DataTable GetStuFeeItem_Student(int StudentID)
            {
                // The left join keeps fee records whose FeeItemID has no OtherFee row, and their
                // FeeItemName comes back null. Records with the latest end date come first.
                return Query("Select StuFeeItem.*, OtherFee.OtherFeeName as FeeItemName from StuFeeItem left join OtherFee on StuFeeItem.FeeItemID = OtherFee.OtherFeeID " +
                             "where StuFeeItem.StudentID = @StudentID order by StuFeeItem.EndDate desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 添加（记下录入时间）；成功时为 true
            /// </summary>
            public static bool InsertStuFeeItemTran(int FeeItemID, int BillItemID, int StudentID, string StudentName, string StartDate, string EndDate, int Amount, string DateAndTime, decimal NextPrice, string Remark, int PostSchoolID, string PostSchoolName, string TrueName, int UserID)
            {
                // The && short-circuits: if InsertRow reports no row written, BillItemState is
                // never called and the lambda yields false. InsertTime is stamped with the server
                // clock, separately from the caller's DateAndTime.
                return RunTran(Comm => InsertRow(Comm, "StuFeeItem", "FeeItemID,BillItemID,StudentID,StudentName,StartDate,EndDate,Amount,DateAndTime,NextPrice,Remark,PostSchoolID,PostSchoolName,TrueName,UserID,InsertTime",
                    FeeItemID, BillItemID, StudentID, StudentName, StartDate, EndDate, Amount, DateAndTime, NextPrice, Remark, PostSchoolID, PostSchoolName, TrueName, UserID, DateTime.Now) > 0
                    && BillItemState(Comm, BillItemID, 0, 1));
            }

            /// <summary>
            /// 消费明细的处理状态由 From 改为 To（收费项目处理了它为 1，删除时回到未处理 0），同学员服务（StuService）的开通与删除
            /// </summary>
            static bool BillItemState(OleDbCommand Comm, int BillItemID, int From, int To)
            {
                // Only a row still in state From is changed, so a second call, or a call on a bill
                // item already in another state, changes nothing. Parameters are listed in
                // placeholder order because OleDb binds them by position, not by name.
                exc(Comm, "Update BillItem set ServiceState = @To where ServiceState = @From and BillItemID = @BillItemID", true,
                    Param("@To", OleDbType.Integer, To), Param("@From", OleDbType.Integer, From), Param("@BillItemID", OleDbType.Integer, BillItemID));
                // Always true, even when no row matched, so each caller's result depends only on
                // its own insert, update or delete.
                return true;
            }

            /// <summary>
            /// 修改（续费时记下新的消费明细与日期）
            /// </summary>
            public static void UpdateStuFeeItemTran(int BillItemID, string StartDate, string EndDate, int Amount, string DateAndTime, decimal NextPrice, string Remark, int PostSchoolID, string PostSchoolName, string TrueName, int UserID, int StuFeeItemID)
            {
                // A renewal attaches the new BillItemID and marks it handled (0 to 1). The bill
                // item previously stored on the record is not touched here. The RunTran result is
                // not passed back to the caller.
                RunTran(Comm => UpdateRow(Comm, "StuFeeItem", "BillItemID,StartDate,EndDate,Amount,DateAndTime,NextPrice,Remark,PostSchoolID,PostSchoolName,TrueName,UserID", "StuFeeItemID",
                    BillItemID, StartDate, EndDate, Amount, DateAndTime, NextPrice, Remark, PostSchoolID, PostSchoolName, TrueName, UserID, StuFeeItemID) > 0
                    && BillItemState(Comm, BillItemID, 0, 1));
            }

            /// <summary>
            /// 删除学员的一条
            /// </summary>
            public static bool DeleteStuFeeItemTran(int StudentID, int StuFeeItemID)
            {
                return RunTran(Comm =>
                {
                    // BillItemID is read before the delete because the row that holds it is gone
                    // afterwards. Filtering by StudentID as well means a StuFeeItemID that belongs
                    // to another student matches nothing.
                    int BillItemID = getInt(Comm, "Select BillItemID from StuFeeItem where StudentID = @StudentID and StuFeeItemID = @StuFeeItemID", true,
                        Param("@StudentID", OleDbType.Integer, StudentID), Param("@StuFeeItemID", OleDbType.Integer, StuFeeItemID));
                    // The bill item goes back from 1 to 0 only when a row was actually deleted.
                    return exc(Comm, "Delete from StuFeeItem where StudentID = @StudentID and StuFeeItemID = @StuFeeItemID", true,
                        Param("@StudentID", OleDbType.Integer, StudentID), Param("@StuFeeItemID", OleDbType.Integer, StuFeeItemID)) > 0
                        && BillItemState(Comm, BillItemID, 1, 0);
                });
            }
        }
        #endregion
    }
}
