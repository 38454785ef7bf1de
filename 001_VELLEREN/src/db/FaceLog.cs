/*
 * Writes and reads the FaceLog table, which records face additions and removals for students and
 * employees. AddFace inserts one timestamped row and clears the per-partition cached last-face
 * date. The two getters return every row newer than a given time in ascending order; one includes
 * the Photo column and the other leaves it out.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 人脸日志
        /// <summary>
        /// 人脸变动日志：人脸签到终端按日期取回后同步（KeyType 1 学员，2 员工；State 0 为删除）
        /// </summary>
        public class FaceLog
        {
            /// <summary>
            /// 记一次人脸变动
            /// </summary>
            public static void AddFace(int KeyID, int KeyType, string Name, byte[] Photo, int State)
            {
                // A null Name is stored as an empty string and a null Photo as DBNull. The
                // timestamp is the server's local DateTime.Now.
                exc("Insert into FaceLog(KeyID, KeyType, Name, Photo, State, DateAndTime)values(@KeyID, @KeyType, @Name, @Photo, @State, @DateAndTime)",
                    Param("@KeyID", OleDbType.Integer, KeyID), Param("@KeyType", OleDbType.Integer, KeyType), Param("@Name", OleDbType.VarWChar, 50, Name ?? ""),
                    Param("@Photo", OleDbType.Binary, (object)Photo ?? DBNull.Value), Param("@State", OleDbType.Integer, State), Param("@DateAndTime", OleDbType.DBTimeStamp, DateTime.Now));
                // The cache key is built with swq.Partition, so only the current partition's
                // cached date is dropped after a change.
                System.Web.HttpRuntime.Cache.Remove("caLastFaceDate" + swq.Partition);
            }

            /// <summary>
            /// 某时刻以后的人脸变动（含照片）
            /// </summary>
            public static DataTable GetFaceLog(DateTime LastFaceDate)
            {
                // The comparison is strictly greater, so a row stamped exactly at LastFaceDate is
                // left out. Ascending order makes the last row's DateAndTime usable as the next
                // cutoff.
                return Query("Select * from FaceLog where DateAndTime > @LastDate order by DateAndTime", Param("@LastDate", OleDbType.DBTimeStamp, LastFaceDate));
            }

            /// <summary>
            /// 某时刻以后的人脸变动，不含照片
            /// </summary>
            public static DataTable GetNewFaceLog(DateTime LastFaceDate)
            {
                // Same filter and order as GetFaceLog, but it names the columns so the Photo bytes
                // are not fetched.
                return Query("Select FaceLogID, KeyID, KeyType, Name, State, DateAndTime from FaceLog where DateAndTime > @LastDate order by DateAndTime", Param("@LastDate", OleDbType.DBTimeStamp, LastFaceDate));
            }
        }
        #endregion
    }
}
