using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 用户表
        /// </summary>
        public partial class Users
        {
            /// <summary>
            /// 用户及其校区的锁定状态（School_LockState；全局用户为 1）
            /// </summary>
            private const string UserSql = "Select Users.*, ISNULL(School.LockState, 1) as School_LockState from Users left join School on Users.SchoolID = School.SchoolID";

            /// <summary>
            /// 按登录名获取用户
            /// </summary>
            public static DataTable GetUser(string UserName)
            {
                return getDT(UserSql + " where Users.UserName = @UserName", false, true,
                    Param("@UserName", OleDbType.VarWChar, UserName));
            }

            /// <summary>
            /// 按用户编号获取用户
            /// </summary>
            public static DataTable GetUser(int UserID)
            {
                return getDT(UserSql + " where Users.UserID = @UserID", false, true,
                    Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 获取登录名
            /// </summary>
            public static string GetUserName(int UserID)
            {
                object v = getValue("Select UserName from Users where UserID = @UserID", true, Param("@UserID", OleDbType.Integer, UserID));
                return v == null || v == DBNull.Value ? "" : v.ToString();
            }

            /// <summary>
            /// 记录最后登录时间、IP 与登录次数
            /// </summary>
            public static void UpdateUserLoginTran(string LoginTime, string LoginIP, int UserID)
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
                        exc(Comm, "Update Users set LoginTime = @LoginTime, LoginIP = @LoginIP, LoginCount = LoginCount + 1 where UserID = @UserID", true,
                            Param("@LoginTime", OleDbType.DBTimeStamp, Convert.ToDateTime(LoginTime)),
                            Param("@LoginIP", OleDbType.VarWChar, LoginIP ?? ""),
                            Param("@UserID", OleDbType.Integer, UserID));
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
            /// 修改登录名与头像
            /// </summary>
            public static bool UpdateUserPasswordTran(string UserName, string UserFace, int UserID)
            {
                return UpdateUserTran("Update Users set UserName = @UserName, UserFace = @UserFace where UserID = @UserID",
                    Param("@UserName", OleDbType.VarWChar, UserName),
                    Param("@UserFace", OleDbType.VarWChar, UserFace ?? ""),
                    Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 修改登录名、密码（已加密的 16 位 MD5）与头像
            /// </summary>
            public static bool UpdateUserPasswordTran(string UserName, string Password, string UserFace, int UserID)
            {
                return UpdateUserTran("Update Users set UserName = @UserName, Password = @Password, UserFace = @UserFace where UserID = @UserID",
                    Param("@UserName", OleDbType.VarWChar, UserName),
                    Param("@Password", OleDbType.VarWChar, Password),
                    Param("@UserFace", OleDbType.VarWChar, UserFace ?? ""),
                    Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 在事务中执行一条用户表的修改，成功返回 true
            /// </summary>
            private static bool UpdateUserTran(string sql, params OleDbParameter[] parameters)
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
                        exc(Comm, sql, true, parameters);
                        Tran.Commit();
                        return true;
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
        }
    }
}
