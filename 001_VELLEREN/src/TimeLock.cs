/*
 * Decides whether a stored record may still be edited or deleted by comparing its date column with
 * a lock date held in swq, and throws when it may not. CallTimeLock maps each KeyName to a table,
 * a key column, a date column and one of the finance, affairs, student, lesson-time or attendance
 * locks, then calls DeleteEditYes on the caller's command. Attendance records are judged by the
 * StartDate of their LessonTime. The remaining methods check whether attendance may be added to a
 * lesson, and whether a lesson start date falls after the attendance lock.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {

        /// <summary>
        /// 时间锁类。
        /// </summary>
        public class TimeLock
        {
            #region TimeLock 时间锁功能代码集

            internal static bool CallTimeLock(OleDbCommand Comm, long KeyID, KeyName kn)
            {
                // b starts false, so a KeyName with no case below always ends in the lock
                // exception. Example: an Income row is checked on AccountDate against
                // FinanceTimeLock and passes only if that date is later than the lock.
                bool b = false;
                switch (kn)
                {
                    case KeyName.PaymentID:                         
                        b = DeleteEditYes(Comm, "Payment", "PaymentID", KeyID, "DateAndTime", swq.FinanceTimeLock);
                        break;
                    case KeyName.BillID:
                        b = DeleteEditYes(Comm, "Bill", "BillID", KeyID, "DateAndTime", swq.FinanceTimeLock);
                        break;
                    case KeyName.IncomeID:
                        b = DeleteEditYes(Comm, "Income", "IncomeID", KeyID, "AccountDate", swq.FinanceTimeLock);
                        break;
                    case KeyName.StuCourseID:
                        b = DeleteEditYes(Comm, "StuCourse", "StuCourseID", KeyID, "DateAndTime", swq.AffairsTimeLock);
                        break;
                    case KeyName.ClassID:
                        b = DeleteEditYes(Comm, "Class", "ClassID", KeyID, "StartDate", swq.AffairsTimeLock);
                        break;
                    case KeyName.StuClassID:
                        b = DeleteEditYes(Comm, "StuClass", "StuClassID", KeyID, "DateAndTime", swq.AffairsTimeLock);
                        break;
                    case KeyName.StudentID:
                        b = DeleteEditYes(Comm, "Student", "StudentID", KeyID, "DateAndTime", swq.StudentTimeLock);
                        break;
                    case KeyName.ChangeID:
                        b = DeleteEditYes(Comm, "Change", "ChangeID", KeyID, "DateAndTime", swq.AffairsTimeLock);
                        break;
                    case KeyName.LeaveID:
                        b = DeleteEditYes(Comm, "Leave", "LeaveID", KeyID, "DateAndTime", swq.AffairsTimeLock);
                        break;
                    case KeyName.LessonTimeID:
                        b = DeleteEditYes(Comm, "LessonTime", "LessonTimeID", KeyID, "StartDate", swq.LessonTimeTimeLock);
                        break;
                    case KeyName.AttendID:
                        // With no attendance lock, the lookup is skipped. Otherwise the Attend
                        // row's LessonTimeID is read on the same command, which requires the
                        // stored value to be a boxed int, and KeyID is narrowed to int for that
                        // lookup.
                        if (swq.AttendTimeLock == DateTime.MinValue) { b = true; }
                        else
                        {
                            int LessonTimeID = (int)db.GetValue(Comm, "Attend", "LessonTimeID", "AttendID", (int)KeyID);
                            b = DeleteEditYes(Comm, "LessonTime", "LessonTimeID", LessonTimeID, "StartDate", swq.AttendTimeLock);
                        }
                        break;
                    case KeyName.TimecardID:
                        b = DeleteEditYes(Comm, "Timecard", "TimecardID", KeyID, "DateAndTime", swq.AttendTimeLock);
                        break;
                }
                // Every locked or unmatched case ends here with Data["Send"] = false on the
                // exception, so a true return is the only normal outcome.
                if (!b)
                {
                    Exception Ex = new Exception("此数据已被时间锁锁定，不能编辑或删除。");
                    Ex.Data.Add("Send", false);
                    throw Ex;
                }
                return b;
            }

            /// <summary>
            /// Runs within the caller's command and transaction. Attendance may be added only while
            /// the lesson's StartDate is later than swq.AttendTimeLock.
            /// </summary>
            internal static bool CallAddAttendTimeLock(OleDbCommand Comm , long LessonTimeID)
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
            /// Opens a connection of its own, without a transaction, for the same check, and throws
            /// with the edit-or-delete message.
            /// </summary>
            internal static bool CallAddAttendTimeLock( long LessonTimeID)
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
            /// Returns true only for a start date strictly after swq.AttendTimeLock. With the lock
            /// at DateTime.MinValue, any later date passes.
            /// </summary>
            internal static bool CallAddLessonTimeLock(DateTime startDate)
            {
                if (startDate > swq.AttendTimeLock)
                {
                    return true;
                }
                else return false;
            }

            internal static bool DeleteEditYes(OleDbCommand Comm, string tableName, string keyName, long keyValue, string dateField, DateTime dateValue)
            {
                // DateTime.MinValue marks the lock as unset, and no query runs.
                if (dateValue == DateTime.MinValue) return true;
                // Counts the rows with this key whose date column is later than the lock, then
                // passes that count to swq.Data.GetBoolean. Only the key and the date are
                // parameters; the three names go into the SQL text.
                Comm.CommandText = string.Format("Select Count(*) from {0} where {1} = @keyValue and {2} > @DateAndTime", tableName, keyName, dateField);
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@keyValue", OleDbType.BigInt).Value = keyValue;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = dateValue.ToString();
                bool x = swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
                // Leaves the command with no parameters before the caller's next statement.
                Comm.Parameters.Clear();
                return x;
            }


            #endregion

        }
    }
}
