/*
 * Writes and reads the FingerLog table of fingerprint changes for students and employees. Every
 * change goes through the first AddFinger, which inserts a timestamped row and clears the
 * per-partition cached last-finger date. GetFinger returns rows newer than a given time in
 * ascending order.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 指纹日志
        /// <summary>
        /// 指纹变动日志：签到终端按日期取回后同步（KeyType 1 学员，2 员工）
        /// </summary>
        public partial class Finger
        {
            /// <summary>
            /// 记一次指纹变动
            /// </summary>
            public static void AddFinger(int KeyID, int FingerState, string FingerCode, int KeyType)
            {
                // A null FingerCode is stored as an empty string, and the parameter is sized at
                // 2000 characters. DateAndTime is the server's local time.
                exc("Insert into FingerLog(KeyID, KeyType, FingerState, FingerCode, DateAndTime)values(@KeyID, @KeyType, @FingerState, @FingerCode, @DateAndTime)",
                    Param("@KeyID", OleDbType.Integer, KeyID), Param("@KeyType", OleDbType.Integer, KeyType), Param("@FingerState", OleDbType.Integer, FingerState),
                    Param("@FingerCode", OleDbType.VarWChar, 2000, FingerCode ?? ""), Param("@DateAndTime", OleDbType.DBTimeStamp, DateTime.Now));
                // Removes only the current partition's cached last-finger date, keyed by
                // swq.Partition.
                System.Web.HttpRuntime.Cache.Remove("caLastFingerDate" + swq.Partition);
            }

            /// <summary>
            /// 记一次指纹变动（参数次序：指纹码在前）
            /// </summary>
            public static void AddFinger(int KeyID, string FingerCode, int FingerState, int KeyType)
            {
                // Only the argument order differs, and the compiler picks the overload from the
                // int and string argument types.
                AddFinger(KeyID, FingerState, FingerCode, KeyType);
            }

            /// <summary>
            /// 某时刻以后的指纹变动
            /// </summary>
            public static DataTable GetFinger(DateTime LastFingerDate)
            {
                // Rows stamped exactly at LastFingerDate are excluded. Ascending order lets the
                // caller take the last row's time as the next cutoff.
                return Query("Select * from FingerLog where DateAndTime > @LastDate order by DateAndTime", Param("@LastDate", OleDbType.DBTimeStamp, LastFingerDate));
            }
        }
        #endregion
    }
}
