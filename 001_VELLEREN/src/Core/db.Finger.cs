/*
 * Writes one FingerLog row through the caller's command, so the entry is stored on the same
 * connection and transaction as the caller's other statements.
 */
using System;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Finger
        {
            /// <summary>
            /// 在调用方的命令（即其事务）上记一次指纹变动（删除学员时记指纹删除）
            /// </summary>
            public static void AddFinger(OleDbCommand Comm, int KeyID, string FingerCode, int FingerState, int KeyType)
            {
                exc(Comm, "Insert into FingerLog(KeyID, KeyType, FingerState, FingerCode, DateAndTime)values(@KeyID, @KeyType, @FingerState, @FingerCode, @DateAndTime)", true,
                    Param("@KeyID", OleDbType.Integer, KeyID), Param("@KeyType", OleDbType.Integer, KeyType), Param("@FingerState", OleDbType.Integer, FingerState),
                    Param("@FingerCode", OleDbType.VarWChar, 2000, FingerCode ?? ""), Param("@DateAndTime", OleDbType.DBTimeStamp, DateTime.Now));
                // After the insert, the cached caLastFingerDate entry for this partition is
                // removed, so the next reader recomputes it instead of getting the old value.
                System.Web.HttpRuntime.Cache.Remove("caLastFingerDate" + swq.Partition);
            }
        }
    }
}
