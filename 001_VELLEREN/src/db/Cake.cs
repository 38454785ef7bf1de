/*
 * Reads and writes Cake rows, each tied to a BillItem by BillItemID. Lookups go either by item, in
 * CakeID order, or by entry time over whole days; insert, update and delete each run one statement
 * through RunTran on the command it hands to the lambda.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 业绩分成
        /// <summary>
        /// 消费明细的业绩分成（Cake）：ToUserID 为分得业绩的员工，UserID 为录入员，Ratio 为比例（0.15 即 15%）
        /// </summary>
        public class Cake
        {
            /// <summary>
            /// 一条消费明细的分成
            /// </summary>
            public static DataTable GetCakes(int BillItemID)
            {
                return Query("Select * from Cake where BillItemID = @BillItemID order by CakeID", Param("@BillItemID", OleDbType.Integer, BillItemID));
            }

            /// <summary>
            /// 一段日期内录入的分成（含两端的日子）
            /// </summary>
            public static DataTable GetCakes(string StartDate, string EndDate)
            {
                // The range is half-open at midnight: StartDate is cut to its date and EndDate to
                // the start of the next day, so start and end both on day D give D 00:00 ≤
                // DateAndTime < D+1 00:00 and every time on the end day is kept; a string that is
                // not a date makes Convert.ToDateTime throw.
                return Query("Select * from Cake where DateAndTime >= @StartDate and DateAndTime < @EndDate order by CakeID",
                    Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate).Date),
                    Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate).Date.AddDays(1)));
            }

            /// <summary>
            /// 添加分成
            /// </summary>
            public static void InsertCakeTran(int ToUserID, string ToTrueName, string DateAndTime, decimal CakeMoney, decimal Ratio, int UserID, string TrueName, int SchoolID, string SchoolName, int BillItemID)
            {
                // The column list and the value arguments are matched by position, so a column
                // added here needs its value at the same place in the argument list.
                RunTran(Comm => InsertRow(Comm, "Cake", "ToUserID,ToTrueName,DateAndTime,CakeMoney,Ratio,UserID,TrueName,SchoolID,SchoolName,BillItemID",
                    ToUserID, ToTrueName, DateAndTime, CakeMoney, Ratio, UserID, TrueName, SchoolID, SchoolName, BillItemID));
            }

            /// <summary>
            /// 修改分成的员工姓名、金额与比例
            /// </summary>
            public static bool UpdateCakeTran(string ToTrueName, decimal CakeMoney, decimal Ratio, int CakeID)
            {
                // Returns true whenever the lambda completes, whatever UpdateRow reports, so a
                // CakeID with no row still yields true.
                return RunTran(Comm =>
                {
                    UpdateRow(Comm, "Cake", "ToTrueName,CakeMoney,Ratio", "CakeID", ToTrueName, CakeMoney, Ratio, CakeID);
                    return true;
                });
            }

            /// <summary>
            /// 删除分成
            /// </summary>
            public static void DeleteCakeTran(int CakeID)
            {
                RunTran(Comm => exc(Comm, "Delete from Cake where CakeID = @CakeID", true, Param("@CakeID", OleDbType.Integer, CakeID)));
            }
        }
        #endregion
    }
}
