/*
 * Keeps a queue table, AsynUpdate, of background jobs keyed by a DataType and KeyID pair, and this
 * code writes to it as an upsert: it counts the matching rows and then inserts or updates. The
 * InsertAsynUpdate overloads that take an OleDbCommand run inside the caller's transaction, while
 * the enum-based overloads open their own connection and transaction. A consumer reads due rows
 * with GetAsynUpdate, then calls EndData when a job succeeds or AddError when it fails.
 * ExistAsynData reports whether the table holds any row.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
namespace VELLEREN.Kernel {
	public class AsyncUpdate
    {
        /// <summary>
        /// Both values are read from db once, when the class is first used, and every method below
        /// shares them.
        /// </summary>
        static string connectionString = db.ConnectionString;
        static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// Values are stored as the integer DataType column, and unnumbered members continue the
        /// sequence: DownWXMedia = 4, DeleteBill = 5, AutoAttend = 6, AutoAttendAll = 7.
        /// </summary>
        public enum AsynDataType
        {
            AttendPrice = 1,        // 同步缴费单价
            StuClassProgress =2,    // 同步学员学习授课进度
            LessonTimeProgress =3,  // 同步一次性课时课程进度
            DownWXMedia,      // 同步微信媒体文件
            DeleteBill,      // 同步删除支付单
            AutoAttend,     // 自动生成上课记录 
            AutoAttendAll,     // 大批量自动生成上课记录
        };

        /// <summary>
        /// Returns at most top rows whose DateAndTime is earlier than cDateTime.Now, so rows queued
        /// with a later dateAndTime are held back. Rows with fewer errors come first, and among
        /// equal error counts the newest comes first. Any exception, including a failed connection,
        /// yields null, so callers must check for it.
        /// </summary>
        public static DataTable GetAsynUpdate(int top)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                try
                {
                    string sqlstr = "Select  top " + top + " DataType, KeyID, Action, DateAndTime, UserID, errors from AsynUpdate where DateAndTime < @DateAndTime order by errors asc, DateAndTime desc";

                    OleDbCommand Comm = new OleDbCommand(sqlstr, Conn);
                    // The time is passed as a string, so the provider must convert it to a
                    // timestamp.
                    Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                    OleDbDataAdapter Adpt = new OleDbDataAdapter();
                    Adpt.SelectCommand = Comm;

                    DataSet ds = new DataSet();
                    Adpt.Fill(ds);
                    DataTable dt = ds.Tables[0];
                    return dt;
                }
                catch
                {
                    return null;
                }
            }
        }

        public static void InsertAsynUpdate(OleDbCommand Comm, int DataType, int KeyID)
        {
            InsertAsynUpdate(Comm, DataType, KeyID, null);
        }

        /// <summary>
        /// A null or empty dateAndTime means now. Action and UserID are written as 0 on both
        /// branches.
        /// </summary>
        public static bool InsertAsynUpdate(OleDbCommand Comm, int DataType, int KeyID, string dateAndTime)
        {
            var dt = dateAndTime;
            if(string.IsNullOrEmpty(dateAndTime))   dt=System.DateTime.Now.ToString();
            int UserID = 0;
            int Action = 0;
            // The cache flag is set before the write, so it stays true even if the caller's
            // transaction later rolls back.
            swq.Cache.ExistAsynData = true;

            int Exist = pi.db.getInt(Comm, "Select Count(*) from AsynUpdate where DataType=@DataType and KeyID=@KeyID", true,
            pi.db.Param("@DataType", OleDbType.Integer, DataType),
            pi.db.Param("@KeyID", OleDbType.Integer, KeyID));
            if (Exist == 0)
                InsertAsynUpdate(Comm, DataType, KeyID, Action, dt, UserID);
            else
                UpdateAsynUpdate(Comm, Action, dt, UserID, DataType, KeyID);
            return true;
        }


        public static bool InsertAsynUpdate(AsynDataType DataType, int KeyID)
        {
            return InsertAsynUpdate((int)DataType, KeyID, null);
        }

        public static bool InsertAsynUpdate(AsynDataType DataType, int KeyID, string dateAndTime)
        {
            return InsertAsynUpdate((int)DataType, KeyID, dateAndTime);
        }

      

        /// <summary>
        /// Queues a StuClassProgress job for each StuClass row of the class through the upsert. For
        /// example, three students produce three count queries and three writes on the same
        /// command.
        /// </summary>
        public static void InsertAsynUpdate(OleDbCommand Comm, int ClassID)
        {
            List<Object> StuClassList = pi.db.getRows(Comm,
            "Select StuClassID from StuClass where ClassID = @ClassID", true,
            pi.db.Param("@ClassID", OleDbType.Integer, ClassID));

            // Each row is a List<Object>, and Row[0] must hold an int StuClassID for the cast to
            // succeed.
            foreach (List<Object> Row in StuClassList)
            {
                InsertAsynUpdate(Comm, (int)AsynDataType.StuClassProgress, (int)Row[0]);
            }
        }

        public static void InsertAsynUpdate(OleDbCommand Comm, StringID StuClassID)
        {
            foreach (int ID in StuClassID.Items)
            {
                InsertAsynUpdate(Comm, (int)AsynDataType.StuClassProgress, ID);
            }
        }


        /// <summary>
        /// On OleDbException the transaction is rolled back and the exception rethrown. Other
        /// exception types propagate without the explicit rollback. The finally block closes the
        /// connection either way.
        /// </summary>
        private static bool InsertAsynUpdate(int DataType, int KeyID, string dateAndTime)
        {
            
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    InsertAsynUpdate(Comm, DataType, KeyID, dateAndTime);
                    Tran.Commit();
                    return true;
                }
                catch (OleDbException e)
                {
                    Tran.Rollback();
                    throw e;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Parameters are cleared because the command has just carried the count query. OleDb binds
        /// by position, so the order of the adds must match the placeholders. UpdateCount and
        /// Errors are not set here.
        /// </summary>
        private static bool InsertAsynUpdate(OleDbCommand Comm, int DataType, int KeyID, int Action, string DateAndTime, int UserID)
        {
            Comm.CommandText = "Insert into AsynUpdate( [DataType], KeyID, [Action], DateAndTime, UserID)"
                + "values( @DataType, @KeyID, @Action, @DateAndTime, @UserID)";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
            Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
            Comm.Parameters.Add("@Action", OleDbType.Integer).Value = Action;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// The adds follow the placeholder order, with the SET values first and the WHERE keys
        /// last. Each re-queue of an existing row raises UpdateCount by 1.
        /// </summary>
        private static bool UpdateAsynUpdate(OleDbCommand Comm, int Action, string DateAndTime, int UserID, int DataType, int KeyID)
        {
            Comm.CommandText = "Update AsynUpdate set  [Action] = @Action, DateAndTime = @DateAndTime, UserID = @UserID, UpdateCount = UpdateCount + 1 where  [DataType] = @DataType and KeyID = @KeyID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Action", OleDbType.Integer).Value = Action;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
            Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// If UpdateCount is above 0, the row was re-queued since it was last processed, so it is
        /// kept and reset to 0. Otherwise it is deleted. For example, a row at UpdateCount 2 is
        /// reset by the first EndData and deleted by the second. A missing row reads as null, then
        /// 0, and the delete affects nothing.
        /// </summary>
        public static bool EndData(int DataType, int KeyID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                // Both parameters are added once and reused by the select and by whichever
                // statement follows.
                Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
                Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
                object tmpObj = pi.db.getValue(Comm, "Select UpdateCount from AsynUpdate where [DataType]=@DataType and KeyID=@KeyID") ?? 0;
                if ((int)tmpObj > 0)
                {
                    Comm.CommandText = "Update AsynUpdate set  UpdateCount = 0 where [DataType]=@DataType and KeyID=@KeyID";
                    Comm.ExecuteNonQuery();
                }
                else
                {
                    Comm.CommandText = "Delete from AsynUpdate where [DataType]=@DataType and KeyID=@KeyID";
                    Comm.ExecuteNonQuery();
                }
                return true;
            }
        }

        /// <summary>
        /// Raising Errors moves the row behind rows with fewer errors in GetAsynUpdate's ordering.
        /// A missing row is left unaffected.
        /// </summary>
        public static bool AddError(int DataType, int KeyID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
                Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
                Comm.CommandText = "Update AsynUpdate set  Errors = Errors + 1 where [DataType]=@DataType and KeyID=@KeyID";
                Comm.ExecuteNonQuery();
                return true;
            }
        }

        public static bool ExistAsynData()
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                string SqlStr = "Select Count(*) from AsynUpdate";
                OleDbCommand Comm = new OleDbCommand(SqlStr, Conn);
                Comm.Connection.Open();
                // The count goes to swq.Data.GetBoolean with false as the fallback value.
                return swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
            }
        }

    }
}
