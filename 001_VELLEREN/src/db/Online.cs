/*
 * Keeps the Online table of signed-in sessions. InsertOnlineTran registers a session,
 * UpdateOnlineTran refreshes it on each activity and registers it when it is missing,
 * DeleteOnlineTran removes a staff user's rows on logout, and GetOnlines counts all rows. The
 * insert and delete each open their own connection and transaction, so a database error inside
 * them rolls back every statement of that call. UpdateOnlineTran runs its update on its own and
 * only then calls InsertOnlineTran, as two separate steps.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 在线用户表
        /// </summary>
        public partial class Online
        {
            /// <summary>
            /// 登记在线用户；同一会话或同一用户的旧记录先删除
            /// </summary>
            public static void InsertOnlineTran(string SessionID, int UserID, string UserName, string UserFace, string Title, string IP, string LoginTime, bool IsStudent)
            {
                // Only OleDbException triggers the explicit rollback and rethrow; any other
                // exception passes straight out, and the finally block still disposes the command
                // and closes the connection.
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // Rows of this session are removed, and so are rows of the same user with
                        // the same IsStudent flag, so a new login replaces that user's earlier
                        // session row of the same kind.
                        exc(Comm, "Delete from Online where SessionID = @SessionID or (UserID = @UserID and IsStudent = @IsStudent)", true,
                            Param("@SessionID", OleDbType.VarWChar, SessionID),
                            Param("@UserID", OleDbType.Integer, UserID),
                            Param("@IsStudent", OleDbType.Boolean, IsStudent));
                        // LoginTime must be text that Convert.ToDateTime accepts, and the parsed
                        // time also seeds UpdateTime. Null optional text fields are stored as
                        // empty strings.
                        DateTime time = Convert.ToDateTime(LoginTime);
                        exc(Comm, "Insert into Online (SessionID, UserID, UserName, UserFace, Title, IP, LoginTime, UpdateTime, IsStudent) values (@SessionID, @UserID, @UserName, @UserFace, @Title, @IP, @LoginTime, @UpdateTime, @IsStudent)", true,
                            Param("@SessionID", OleDbType.VarWChar, SessionID),
                            Param("@UserID", OleDbType.Integer, UserID),
                            Param("@UserName", OleDbType.VarWChar, UserName ?? ""),
                            Param("@UserFace", OleDbType.VarWChar, UserFace ?? ""),
                            Param("@Title", OleDbType.VarWChar, Title ?? ""),
                            Param("@IP", OleDbType.VarWChar, IP ?? ""),
                            Param("@LoginTime", OleDbType.DBTimeStamp, time),
                            Param("@UpdateTime", OleDbType.DBTimeStamp, time),
                            Param("@IsStudent", OleDbType.Boolean, IsStudent));
                        Tran.Commit();
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// 用户退出时删除其在线记录
            /// </summary>
            public static void DeleteOnlineTran(int UserID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = conn;
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // IsStudent is fixed to false, so only staff rows of this UserID are
                        // removed; student rows with the same ID stay.
                        exc(Comm, "Delete from Online where UserID = @UserID and IsStudent = @IsStudent", true,
                            Param("@UserID", OleDbType.Integer, UserID),
                            Param("@IsStudent", OleDbType.Boolean, false));
                        Tran.Commit();
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// 记下在线用户本次活动的时间与页面；该会话没有在线记录时登记一条，返回是否已有记录
            /// </summary>
            public static bool UpdateOnlineTran(string SessionID, int UserID, string UserName, string UserFace, string Title, string IP)
            {
                // Only UpdateTime and Title are refreshed; UserName, UserFace and IP keep the
                // values written when the row was inserted. The row must match both the session
                // and the user.
                int n = exc("Update Online set UpdateTime = @UpdateTime, Title = @Title where SessionID = @SessionID and UserID = @UserID",
                    Param("@UpdateTime", OleDbType.DBTimeStamp, cDateTime.Now),
                    Param("@Title", OleDbType.VarWChar, Title ?? ""),
                    Param("@SessionID", OleDbType.VarWChar, SessionID),
                    Param("@UserID", OleDbType.Integer, UserID));
                // When no row matched, a new one is registered as staff with the current time as
                // its login time. InsertOnlineTran's delete step also clears this user's older
                // staff rows.
                if (n == 0)
                {
                    InsertOnlineTran(SessionID, UserID, UserName, UserFace, Title, IP, cDateTime.Now.ToString(), false);
                }
                // Returns false whenever the row had to be created.
                return n > 0;
            }

            /// <summary>
            /// 当前在线人数
            /// </summary>
            public static int GetOnlines()
            {
                // Counts every row, staff and student sessions alike, across all schools.
                return getInt("Select count(*) from Online");
            }
        }
    }
}
