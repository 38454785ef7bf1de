/*
 * Reads the owning user, school and timestamp of a stored record, and checks attendance time
 * locks. GetPurviewKeyData chooses a query by KeyName, reads three values through pi.db.getValues
 * and packs them into a PurviewKeyClass. DeleteEditYes runs a count query on a caller's command
 * and turns the result into a boolean. The CallAddAttendTimeLock overloads throw when that result
 * is false, and CallAddLessonTimeLock compares a start date directly with swq.AttendTimeLock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// Holds the three values for one record. GetPurviewKeyData either overwrites all three or
        /// throws, so the defaults of 0, 0 and null never reach its callers.
        /// </summary>
        public class PurviewKeyClass
        {
            public int UserID = 0;
            public int SchoolID = 0;
            /// <summary>
            /// Keeps the raw object taken from the query's third column, with no conversion.
            /// </summary>
            public Object InsertTime = null;
        }

        public class PurviewKey
        {
            #region PurviewKey 获取权限相关数据

            /// <summary>
            /// 获取权限相关数据
            /// </summary>
            /// <param name="KeyID">数据库编号</param>
            /// <param name="kn">数据类型编号</param>
            /// <returns>Users UserID;Users SchoolID;InserTime DateTime;</returns>
            internal static PurviewKeyClass GetPurviewKeyData(long KeyID, KeyName kn)
            {
                PurviewKeyClass pkc = new PurviewKeyClass();
                List<Object> list = new List<object>();
                switch (kn)
                {
                    case KeyName.StuFileID:
                        list = pi.db.getValues("select StuFiles.UserID,StuFiles.PostSchoolID,StuFiles.DateAndTime from StuFiles where StuFiles.StuFileID=" + KeyID);
                        break;
                    case KeyName.PaymentID:
                        list = pi.db.getValues("select UserID,PostSchoolID,InsertTime from Payment where PaymentID=" + KeyID);
                        break;
                    case KeyName.BillID:
                        // On Access, BillID is compared as quoted text. On any other database type
                        // it is compared as a number.
                        if(swq.DatabaseType == DatabaseType.Access)
                            list = pi.db.getValues("select UserID,PostSchoolID,InsertTime from Bill where BillID='" + KeyID + "'");
                        else
                            list = pi.db.getValues("select UserID,PostSchoolID,InsertTime from Bill where BillID=" + KeyID);
                        break;
                    case KeyName.IncomeID:
                        list = pi.db.getValues("select UserID,SchoolID,DateAndTime from Income where IncomeID=" + KeyID);
                        break;
                    case KeyName.ClassID:
                        list = pi.db.getValues("select UserID,SchoolID,DateAndTime from Class where ClassID=" + KeyID);
                        break;
                    case KeyName.StuClassID:
                        list = pi.db.getValues("select UserID,SchoolID,InsertTime from StuClass where StuClassID=" + KeyID);
                        break;
                    case KeyName.StudentID:
                        list = pi.db.getValues("select UserID,SchoolID,DateAndTime from Student where StudentID=" + KeyID);
                        break;
                    case KeyName.LeaveID:
                        list = pi.db.getValues("select Leave.UserID,Leave.PostSchoolID,Leave.InsertTime from Leave where Leave.LeaveID=" + KeyID);
                        break;
                    case KeyName.LessonTimeID:
                        list = pi.db.getValues("select LessonTime.UserID,Class.SchoolID,LessonTime.DateAndTime from LessonTime,Class where LessonTime.ClassID = Class.ClassID and LessonTime.LessonTimeID=" + KeyID);
                        break;
                    case KeyName.PointExchangeID:
                        list = pi.db.getValues("select PointExchange.UserID,PointExchange.PostSchoolID,PointExchange.InsertTime from PointExchange where PointExchange.PointExchangeID=" + KeyID);
                        break;
                    case KeyName.StuPointID:
                        list = pi.db.getValues("select StuPoints.UserID,StuPoints.PostSchoolID,StuPoints.InsertTime from StuPoints where StuPoints.StuPointID=" + KeyID);
                        break;
                    case KeyName.StuCourseID:
                        list = pi.db.getValues("select StuCourse.UserID,StuCourse.PostSchoolID,StuCourse.InsertTime from StuCourse where StuCourse.StuCourseID=" + KeyID);
                        break;
                }
                // Only a null result from getValues leads here. The exception carries Data["Send"]
                // = false.
                if (list == null)
                {
                    Exception Ex = new Exception("未获取有相关数据。");
                    Ex.Data.Add("Send", false);
                    throw Ex;
                }
                // These casts unbox the values, so the first two columns must come back as boxed
                // int. A DBNull or another numeric type there throws InvalidCastException.
                pkc.UserID = (int)list[0];
                pkc.SchoolID = (int)list[1];
                pkc.InsertTime = list[2];
                return pkc;
            }
            #endregion

            #region 增加考勤时间锁

            /// <summary>
            /// Runs on the caller's command, inside whatever connection and transaction that
            /// command already has. Passes only when the LessonTime's StartDate is later than
            /// swq.AttendTimeLock; otherwise it throws.
            /// </summary>
            internal static bool CallAddAttendTimeLock(OleDbCommand Comm, long LessonTimeID)
            {
                bool b = DeleteEditYes(Comm, "LessonTime", "LessonTimeID", LessonTimeID, "StartDate", swq.AttendTimeLock);
                if (!b)
                {
                    Exception Ex = new Exception("此数据已被时间锁锁定，不能增加考勤信息。");
                    Ex.Data.Add("Send", false);
                    throw Ex;
                }
                return b;
            }

            /// <summary>
            /// Performs the same check on a short-lived connection of its own, with no transaction.
            /// Its exception message differs from the one in the command-based overload.
            /// </summary>
            internal static bool CallAddAttendTimeLock(long LessonTimeID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    bool b = DeleteEditYes(Comm, "LessonTime", "LessonTimeID", LessonTimeID, "StartDate", swq.AttendTimeLock);
                    if (!b)
                    {
                        Exception Ex = new Exception("此数据已被时间锁锁定，不能编辑或删除。");
                        Ex.Data.Add("Send", false);
                        throw Ex;
                    }
                    return b;
                }
            }



            /// <summary>
            /// 增加课时时间锁，如果插入的课时晚于考勤时间锁，返回true。
            /// </summary>
            /// <param name="startDate"></param>
            /// <returns></returns>
            internal static bool CallAddLessonTimeLock(DateTime startDate)
            {
                if (startDate > swq.AttendTimeLock)
                {
                    return true;
                }
                else return false;
            }


            /// <summary>
            /// 删除权数，编辑时间
            /// </summary>
            /// <param name="Comm"></param>
            /// <param name="tableName"></param>
            /// <param name="keyName"></param>
            /// <param name="keyValue"></param>
            /// <param name="dateField"></param>
            /// <param name="dateValue"></param>
            /// <returns></returns>
            internal static bool DeleteEditYes(OleDbCommand Comm, string tableName, string keyName, long keyValue, string dateField, DateTime dateValue)
            {
                if (dateValue == DateTime.MinValue) return true;
                Comm.CommandText = string.Format("Select Count(*) from {0} where {1} = @keyValue and {2} > @DateAndTime", tableName, keyName, dateField);
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@keyValue", OleDbType.BigInt).Value = keyValue;
                // The lock date is bound as its string form under DBTimeStamp, and the provider
                // converts it.
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = dateValue.ToString();
                bool x = swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
                // Clears the parameters again so the shared command carries none into the caller's
                // next statement.
                Comm.Parameters.Clear();
                return x;
            }
            #endregion
        }

    }
}
