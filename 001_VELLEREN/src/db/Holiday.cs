/*
 * Adds, edits and deletes rows of the Holiday table. Each method passes its statements to RunTran
 * as a lambda over one command, Comm, and returns RunTran's result; each lambda returns true once
 * its statements have run.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 节假日
        /// <summary>
        /// 节假日表（Holiday）：名称与起止日期，排课时跳过
        /// </summary>
        public class Holiday
        {
            /// <summary>
            /// 添加节假日，排在最后（结束日期可空）
            /// </summary>
            public static bool InsertHoliday(string HolidayName, string StartDate, string EndDate)
            {
                return RunTran(Comm =>
                {
                    // The new Orders value is one past the largest HolidayID, not one past the
                    // largest Orders: with HolidayIDs up to 7, a new holiday gets Orders 8.
                    int Orders = GetMaxID(Comm, "Holiday", "HolidayID") + 1;
                    InsertRow(Comm, "Holiday", "HolidayName,StartDate,EndDate,Orders", HolidayName, StartDate, EndDate, Orders);
                    return true;
                });
            }

            /// <summary>
            /// 修改节假日
            /// </summary>
            public static bool UpdateHoliday(string HolidayName, string StartDate, string EndDate, int HolidayID)
            {
                return RunTran(Comm =>
                {
                    // Orders is not in the field list, so editing a holiday never moves it in the
                    // list.
                    UpdateRow(Comm, "Holiday", "HolidayName,StartDate,EndDate", "HolidayID", HolidayName, StartDate, EndDate, HolidayID);
                    return true;
                });
            }

            /// <summary>
            /// 删除节假日
            /// </summary>
            public static bool DeleteHoliday(int HolidayID)
            {
                return RunTran(Comm =>
                {
                    exc(Comm, "Delete from Holiday where HolidayID = @HolidayID", true, Param("@HolidayID", OleDbType.Integer, HolidayID));
                    return true;
                });
            }
        }
        #endregion
    }
}
