/*
 * Core writes and lookups on the Users table. Single-statement updates go through UpdateUserTran
 * or the login update, which open a connection, begin a transaction and commit or roll back
 * themselves. Multi-step changes run inside RunTran, so a user row, its GroupUsers rows and name
 * changes elsewhere commit together. The Excel import methods take the caller's command and store
 * the password as given. The interactive insert and update hash plain text with swq.Tools.Md5.
 */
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
                // Both GetUser overloads share UserSql. Its left join keeps users whose SchoolID
                // matches no school and reports School_LockState 1 for them.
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
                // A missing row and a null name both give empty text.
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
                    // The transaction is opened by hand here rather than through RunTran, with
                    // TranTimeOut as the command timeout.
                    OleDbTransaction Tran = conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        // LoginCount is incremented inside the statement itself, so no prior read
                        // is needed. LoginTime must be text that Convert.ToDateTime can parse, and
                        // a null LoginIP is stored as empty.
                        exc(Comm, "Update Users set LoginTime = @LoginTime, LoginIP = @LoginIP, LoginCount = LoginCount + 1 where UserID = @UserID", true,
                            Param("@LoginTime", OleDbType.DBTimeStamp, Convert.ToDateTime(LoginTime)),
                            Param("@LoginIP", OleDbType.VarWChar, LoginIP ?? ""),
                            Param("@UserID", OleDbType.Integer, UserID));
                        Tran.Commit();
                    }
                    catch (OleDbException ex)
                    {
                        // Any OleDbException rolls back the update and is rethrown to the caller.
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        // The finally block disposes the command and closes the connection on
                        // every path.
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// 修改登录名与头像
            /// </summary>
            public static bool UpdateUserPasswordTran(string UserName, string UserFace, int UserID)
            {
                // Leaves the password untouched; a null UserFace is stored as empty.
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
                // Password is stored exactly as passed, so the caller must hash it first.
                return UpdateUserTran("Update Users set UserName = @UserName, Password = @Password, UserFace = @UserFace where UserID = @UserID",
                    Param("@UserName", OleDbType.VarWChar, UserName),
                    Param("@Password", OleDbType.VarWChar, Password),
                    Param("@UserFace", OleDbType.VarWChar, UserFace ?? ""),
                    Param("@UserID", OleDbType.Integer, UserID));
            }

            #region 用户的增删改（系统设置 - 用户）

            /// <summary>
            /// 添加用户及其所属用户组（EditParams 的键为“校区编号$用户组编号”），返回新用户编号；密码为明文，存其 16 位 MD5
            /// </summary>
            public static int InsertUserTran(string UserName, string TrueName, string Password, string UserFace, string Phone, int SchoolID, string SchoolName, int LockState, EditParams ep)
            {
                // Delegates with an empty Remark.
                return InsertUserTran(UserName, TrueName, Password, UserFace, Phone, SchoolID, SchoolName, "", LockState, ep);
            }

            /// <summary>
            /// 添加用户及其所属用户组，返回新用户编号；Remark 为界面预留的备注，不保存
            /// </summary>
            public static int InsertUserTran(string UserName, string TrueName, string Password, string UserFace, string Phone, int SchoolID, string SchoolName, string Remark, int LockState, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    // Orders is computed from the largest UserID before the row exists, so with
                    // UserIDs up to 41 the new user gets Orders 42. The password is hashed before
                    // storing.
                    InsertRow(Comm, "Users", "UserName,TrueName,Password,UserFace,Phone,SchoolID,SchoolName,LockState,InsertTime,Orders",
                        UserName, TrueName, swq.Tools.Md5(Password), UserFace, Phone, SchoolID, SchoolName, LockState, cDateTime.Now, GetMaxID(Comm, "Users", "UserID") + 1);
                    // Read after the insert on the same command, the largest UserID is taken as
                    // the new user's ID.
                    int UserID = GetMaxID(Comm, "Users", "UserID");
                    // Key school$group becomes {school, group, user}, the same layout UserGroup
                    // builds from school$user keys.
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], key[1], UserID });
                    // The new ID becomes the method's result through RunTran.
                    return UserID;
                });
            }

            /// <summary>
            /// 修改用户及其所属用户组；密码为空时不改密码；姓名改了时一并改各处的员工姓名（Constraint.UpdateUser）
            /// </summary>
            public static bool UpdateUserTran(string UserName, string TrueName, string Password, string UserFace, string Phone, int SchoolID, string SchoolName, string Remark, int LockState, int UserID, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    // Runs before the Users row changes, so the stored name is still the old one
                    // while Constraint.UpdateUser runs.
                    Constraint.UpdateUser(Comm, UserID, TrueName);
                    UpdateRow(Comm, "Users", "UserName,TrueName,UserFace,Phone,SchoolID,SchoolName,LockState", "UserID",
                        UserName, TrueName, UserFace, Phone, SchoolID, SchoolName, LockState, UserID);
                    // A null or empty Password leaves the stored hash unchanged; anything else is
                    // hashed and replaces it.
                    if (!string.IsNullOrEmpty(Password))
                    {
                        UpdateRow(Comm, "Users", "Password", "UserID", swq.Tools.Md5(Password), UserID);
                    }
                    // Membership is saved with the same key layout as in InsertUserTran.
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], key[1], UserID });
                    return true;
                });
            }

            /// <summary>
            /// 删除用户及其用户组成员关系
            /// </summary>
            public static bool DeleteUserTran(int UserID)
            {
                return RunTran(Comm =>
                {
                    // Memberships go first, then the user row. Group counts are refreshed only
                    // after both, all in one transaction.
                    exc(Comm, "Delete from GroupUsers where UserID = @UserID", true, Param("@UserID", OleDbType.Integer, UserID));
                    exc(Comm, "Delete from Users where UserID = @UserID", true, Param("@UserID", OleDbType.Integer, UserID));
                    GroupUsers.UpdateUserCount(Comm);
                    return true;
                });
            }

            /// <summary>
            /// 全部员工的真实姓名（导入时校验姓名）
            /// </summary>
            public static StringArr GetUserNames()
            {
                StringArr names = new StringArr();
                // Names come in Orders order and include locked users; duplicates are kept.
                foreach (DataRow dr in getDT("Select TrueName from Users order by Orders", false, true).Rows)
                {
                    names.Items.Add(dr["TrueName"].ToString());
                }
                return names;
            }

            /// <summary>
            /// 删除员工照片
            /// </summary>
            public static bool DeleteUserPhoto(int UserID)
            {
                // Runs without a transaction and reports true only if a row with that UserID was
                // updated.
                return exc("Update Users set Photo = NULL where UserID = @UserID", Param("@UserID", OleDbType.Integer, UserID)) > 0;
            }

            /// <summary>
            /// 在调用者的事务中添加员工（Excel 导入）；Password 已是 16 位 MD5
            /// </summary>
            public static void InsertUser(OleDbCommand Comm, string UserName, string TrueName, string Password, int Sex, string UserFace, string Phone, int SchoolID, string SchoolName, object Birthday, object ComeDate, int LockState)
            {
                // Birthday and ComeDate pass through DateOf, so unreadable cells become null.
                // Orders is one past the largest UserID.
                InsertRow(Comm, "Users", "UserName,TrueName,Password,Sex,UserFace,Phone,SchoolID,SchoolName,Birthday,ComeDate,LockState,InsertTime,Orders",
                    UserName, TrueName, Password, Sex, UserFace, Phone, SchoolID, SchoolName, DateOf(Birthday), DateOf(ComeDate), LockState, cDateTime.Now, GetMaxID(Comm, "Users", "UserID") + 1);
            }

            /// <summary>
            /// 在调用者的事务中以指定工号添加员工（Excel 导入）
            /// </summary>
            public static void InsertUser(OleDbCommand Comm, int UserID, string UserName, string TrueName, string Password, int Sex, string UserFace, string Phone, int SchoolID, string SchoolName, object Birthday, object ComeDate, int LockState)
            {
                // Both UserID and Orders take the given number, so imported users sort by their
                // ID.
                InsertRow(Comm, "Users", "UserID,UserName,TrueName,Password,Sex,UserFace,Phone,SchoolID,SchoolName,Birthday,ComeDate,LockState,InsertTime,Orders",
                    UserID, UserName, TrueName, Password, Sex, UserFace, Phone, SchoolID, SchoolName, DateOf(Birthday), DateOf(ComeDate), LockState, cDateTime.Now, UserID);
            }

            /// <summary>
            /// 在调用者的事务中修改员工（Excel 导入）
            /// </summary>
            public static void UpdateUser(OleDbCommand Comm, string UserName, string TrueName, string Password, int Sex, string UserFace, string Phone, int SchoolID, string SchoolName, object Birthday, object ComeDate, int LockState, int UserID)
            {
                // Overwrites every listed column, Password included, with no hashing.
                UpdateRow(Comm, "Users", "UserName,TrueName,Password,Sex,UserFace,Phone,SchoolID,SchoolName,Birthday,ComeDate,LockState", "UserID",
                    UserName, TrueName, Password, Sex, UserFace, Phone, SchoolID, SchoolName, DateOf(Birthday), DateOf(ComeDate), LockState, UserID);
            }

            /// <summary>
            /// 表格中的日期：DateTime 原样，文字按日期解析，空或无法解析时为 DBNull
            /// </summary>
            private static object DateOf(object value)
            {
                DateTime d;
                if (value is DateTime) return value;
                // Anything other than a DateTime is parsed from its text. Null, empty or
                // unreadable text such as abc becomes DBNull, so the column is stored as null.
                return value != null && DateTime.TryParse(value.ToString(), out d) ? (object)d : DBNull.Value;
            }

            /// <summary>
            /// 未锁定员工的真实姓名；不存在或已锁定时为空串
            /// </summary>
            public static string GetNormalTrueName(int UserID)
            {
                // Locked and missing users both give empty text.
                object v = getValue("Select TrueName from Users where UserID = @UserID and LockState = 1", true, Param("@UserID", OleDbType.Integer, UserID));
                return v == null || v == DBNull.Value ? "" : v.ToString();
            }

            /// <summary>
            /// 在线（online 为 true，Online 表中有其记录）或离线的未锁定员工：UserID、TrueName、Userface、Online（1 在线、0 离线）
            /// </summary>
            public static DataTable GetOnlineUsers(bool online)
            {
                // Online is a literal 1 or 0 in the select list, and online switches between in
                // and not in over the Online table.
                return getDT("Select UserID, TrueName, UserFace as Userface, " + (online ? 1 : 0) + " as Online from Users where LockState = 1 and UserID "
                    + (online ? "in" : "not in") + " (Select UserID from Online) order by Orders, UserID", false, true);
            }

            #endregion

            /// <summary>
            /// 在事务中执行一条用户表的修改，成功返回 true
            /// </summary>
            private static bool UpdateUserTran(string sql, params OleDbParameter[] parameters)
            {
                // Shared by both UpdateUserPasswordTran overloads. It returns true whenever the
                // statement runs without an exception, even if no row matched the UserID.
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
                        // The command is disposed and the connection closed on every path,
                        // including a rethrown failure.
                        conn.Close();
                    }
                }
            }
        }
    }
}
