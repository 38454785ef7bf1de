/*
 * Maintains the AsynUpdate table, a queue of pending changes keyed by the pair DataType and KeyID.
 * Each upsert counts existing rows first: a new pair is inserted, while an existing one has its
 * time, action and user replaced and UpdateCount raised. GetAsynUpdate hands out batches, AddError
 * pushes failing rows back, and EndData finishes a row by deleting it or, if it was upserted
 * again, resetting UpdateCount. Overloads taking an OleDbCommand together with DataType and KeyID
 * write through the caller's command and transaction; the rest open their own connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using static VELLEREN.swq;

namespace VELLEREN.Kernel
{
    public class AsynUpdate
    {
        
        #region Options
		/// <summary>
		/// Static initialisers run once, when the type is first used, so later changes to
		/// db.ConnectionString or db.TranTimeOut are not seen here.
		/// </summary>
		private static string connectionString=db.ConnectionString;       //链接数据库的字符串
		private static int tranTimeOut = db.TranTimeOut;   //系统事务默认等待时间
		#endregion
        /// <summary>
        /// 获取漫游数据的数据
        /// </summary>
        /// <param name="top">条数</param>
        /// <returns></returns>
        public static DataTable GetAsynUpdate(int top)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                try
                {
                    // Returns only rows dated before now, fewest errors first and, within equal
                    // error counts, newest first; top is concatenated as an integer, so 50 yields
                    // "top 50".
                    string sql = "Select  top " + top + " DataType, KeyID, Action, DateAndTime, UserID, errors from AsynUpdate where DateAndTime < @DateAndTime " +
                                 "order by errors asc, DateAndTime desc";
                    OleDbCommand cmd = new OleDbCommand(sql, con);
                    cmd.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                    using (OleDbDataAdapter da = new OleDbDataAdapter())
                    {
                        da.SelectCommand = cmd;
                        DataSet ds = new DataSet();
                        da.Fill(ds);
                        return ds.Tables[0];
                    }
                }
                catch
                {
                   
                    // Any failure, including a connection error, yields null instead of an
                    // exception, so callers must check for null.
                    return null;
                }
            }
        }
        /// <summary>
        /// 插入漫游数据
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        public static bool InsertAsynUpdate(int DataType, int KeyID)
        {
            return InsertAsynUpdate(DataType, KeyID, null);
        }
        /// <summary>
        /// 插入漫游数据
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        public static bool InsertAsynUpdate(int DataType, int KeyID, string dateAndTime)
        {
            // A null or empty dateAndTime falls back to DateTime.Now, whereas the Comm-based
            // overload uses cDateTime.Now. The cache flag below is set before the database write,
            // so it stays set even if the write throws.
            string time = dateAndTime;//默认为添加时间
            if (string.IsNullOrEmpty(dateAndTime)) time = DateTime.Now.ToString();
            int UserID = 0;
            int Action = 0;

            //设置app存在漫游数据
            swq.Cache.ExistAsynData = true;
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = conn;
                OleDbTransaction Tran = conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // w is the number of rows already queued for this pair. The check and the
                    // insert or update share one transaction, so a second call for the same pair
                    // raises UpdateCount instead of adding a row.
                    int w = pi.db.getInt(Comm, "Select Count(*) from AsynUpdate where DataType=@DataType and KeyID=@KeyID", true,
                                 pi.db.Param("@DataType", OleDbType.Integer, DataType),
                                 pi.db.Param("@KeyID", OleDbType.Integer, KeyID));
                    if(w==0)
                    InsertAsynUpdate(Comm, DataType, KeyID, Action, time, UserID);
                    else UpdateAsynUpdate(Comm, Action, time, UserID, DataType,KeyID);
                    Tran.Commit();
                    return true;
                }
                catch (OleDbException oex)
                {
                    // Only an OleDbException triggers the explicit rollback before it is rethrown;
                    // the finally block disposes the command and closes the connection on every
                    // path.
                    Tran.Rollback();
                    throw oex;
                }
                finally
                {
                    Comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 添加班级变动的信息
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID"></param>
        public static void InsertAsynUpdate(OleDbCommand Comm, int ClassID)
        {
            // Queues every enrolment of the class as DataType 2 keyed by StuClassID. Comm is used
            // only to read the enrolments; each entry goes through InsertAsynUpdate(int, int),
            // which opens its own connection and commits apart from Comm's transaction.
            List<object> list = pi.db.getRows(Comm, "Select StuClassID from StuClass where ClassID = @ClassID", true,
                       pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            foreach (List<object> l in list)
            {
                InsertAsynUpdate(2, (int)l[0]);
            }
        }
        /// <summary>
        /// 插入班级的变动信息
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StuClassID"></param>
        public static void InsertAsynUpdate(OleDbCommand Comm,StringID StuClassID)
        {
            // Works like the ClassID overload but for an explicit set of StuClassID values, each
            // queued as DataType 2 in its own transaction.
            foreach (int a in StuClassID.Items)
            {
                InsertAsynUpdate(2, a);
            }
        }
        /// <summary>
        /// 结束数据在本地端进行编辑
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
       public static bool EndData(int DataType, int KeyID)
       {
           using (OleDbConnection conn = new OleDbConnection(connectionString))
           {
               conn.Open();
               OleDbCommand Comm = new OleDbCommand();
               Comm.Connection = conn;
               Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
               Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
               // The same two parameters serve the select and then the update or delete. A null
               // result counts as 0, so a missing row takes the delete path and affects no rows.
               object o = pi.db.getValue(Comm, "Select UpdateCount from AsynUpdate where [DataType]=@DataType and KeyID=@KeyID", false)??0;
               // A row upserted again since its last reset keeps its place with UpdateCount set
               // back to 0, and GetAsynUpdate can return it again; otherwise the row is removed.
               // For example, after one re-upsert the first EndData resets and keeps the row, and
               // the next deletes it.
               if ((int)o > 0)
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
       /// 增加数据错误
       /// </summary>
       /// <param name="DataType"></param>
       /// <param name="KeyID"></param>
       /// <returns></returns>
       public static bool AddError(int DataType, int KeyID)
       {
           // Raises Errors by one; since GetAsynUpdate sorts by errors ascending, each failure
           // moves the row behind rows with fewer failures. A missing pair updates nothing and
           // still returns true.
           using (OleDbConnection conn = new OleDbConnection(connectionString))
           {
               conn.Open();
               OleDbCommand Comm = new OleDbCommand();
               Comm.Connection = conn;
               Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
               Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
               Comm.CommandText = "Update AsynUpdate set  Errors = Errors + 1 where [DataType]=@DataType and KeyID=@KeyID";
               Comm.ExecuteNonQuery();
               return true;
           }
       }
       
       //判断是否存在漫游数据
       public static bool ExistAsynData()
       {
           
                // Counts every queued row regardless of DataType or date, unlike GetAsynUpdate,
                // which returns only rows dated before now; the count goes through Data.GetBoolean
                // with false as the fallback.
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    string sql = "Select Count(*) from AsynUpdate";
                    OleDbCommand Comm = new OleDbCommand(sql,conn);
                    Comm.Connection.Open();
                    return Data.GetBoolean(Comm.ExecuteScalar(),false);
                }
       }
        #region 内部方法
        /// <summary>
        /// 插入漫游数据
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        public static void InsertAsynUpdate(OleDbCommand Comm, int DataType, int KeyID)
        {
            // Upserts on the caller's command and transaction, timestamped with cDateTime.Now and
            // always with Action 0 and UserID 0.
            string time = cDateTime.Now.ToString();
            int UserID = 0;
            int Action = 0;//action现在永远=0，不启用
            int isExist = pi.db.getInt(Comm,  "Select Count(*) from AsynUpdate where DataType=@DataType and KeyID=@KeyID", true,
                                 pi.db.Param("@DataType", OleDbType.Integer, DataType),
                                 pi.db.Param("@KeyID", OleDbType.Integer, KeyID));
            if (isExist == 0)
                InsertAsynUpdate(Comm, DataType, KeyID, Action, time, UserID);
            else UpdateAsynUpdate(Comm, Action, time, UserID, DataType, KeyID);
        }
        /// <summary>
        /// 插入漫游数据
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <param name="Action"></param>
        /// <param name="DateAndTime"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        internal static bool InsertAsynUpdate(OleDbCommand Comm, int DataType, int KeyID, int Action, string DateAndTime, int UserID)
        {
            // Only the five listed columns are written, so UpdateCount and Errors start from the
            // table's defaults.
            Comm.CommandText = "Insert into AsynUpdate(" +
                " [DataType]," +
                " KeyID," +
                " [Action]," +
                " DateAndTime," +
                " UserID)values(" +
                " @DataType," +
                " @KeyID," +
                " @Action," +
                " @DateAndTime," +
                " @UserID)";
            // Parameters are cleared because Comm is reused between statements. OleDb binds
            // parameters by position, not by name, so they must be added in the order their
            // placeholders appear.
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
        /// 修改漫游数据
        /// </summary>
        /// <param name="Action"></param>
        /// <param name="DateAndTime"></param>
        /// <param name="UserID"></param>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        public static bool UpdateAsynUpdateTran(int Action, string DateAndTime, int UserID, int DataType, int KeyID)
        {
            // Runs UpdateAsynUpdate in its own transaction, committing on success and rolling back
            // and rethrowing on an OleDbException.
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = conn;
                OleDbTransaction Tran = conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    UpdateAsynUpdate(Comm, Action, DateAndTime, UserID, DataType, KeyID);
                    Tran.Commit();
                    return true;
                }
                catch (OleDbException oex)
                {
                    Tran.Rollback();
                    throw oex;
                }
                finally
                {
                    Comm.Dispose();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// 修改漫游数据
        /// </summary>
        /// <param name="Action"></param>
        /// <param name="DateAndTime"></param>
        /// <param name="UserID"></param>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        internal static bool UpdateAsynUpdate(OleDbCommand Comm, int Action, string DateAndTime, int UserID, int DataType, int KeyID)
        {
            Comm.CommandText = "Update AsynUpdate set " +
                " [Action] = @Action," +
                " DateAndTime = @DateAndTime," +
                " UserID = @UserID," +
                " UpdateCount = UpdateCount + 1" +
                " where " +
                " [DataType] = @DataType and" +
                " KeyID = @KeyID";
            // Added in placeholder order: Action, DateAndTime and UserID, then the DataType and
            // KeyID of the where clause.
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
        /// 删除漫游数据
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="KeyID"></param>
        /// <returns></returns>
        public static bool DeleteAsynUpdateTran(int DataType, int KeyID)
        {
            // Deletes the pair's row in its own transaction, with the same commit and rollback
            // handling as UpdateAsynUpdateTran.
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = conn;
                OleDbTransaction Tran = conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    DeleteAsynUpdate(Comm, DataType, KeyID);
                    Tran.Commit();
                    return true;
                }
                catch (OleDbException oex)
                {
                    Tran.Rollback();
                    throw oex;
                }
                finally
                {
                    Comm.Dispose();
                    conn.Close();
                }
            }
        }
        internal static bool DeleteAsynUpdate(OleDbCommand Comm, int DataType, int KeyID)
        {

            // Removes the pair's row on the caller's command; a pair with no row is not an error,
            // and the method still returns true.
            Comm.CommandText = "Delete from AsynUpdate where " +
                " DataType = @DataType and KeyID = @KeyID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = DataType;
            Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
            Comm.ExecuteNonQuery();
            return true;
        }
        #endregion
    }
}
