/*
 * Decides whether a user counts as logged in, and returns that user's row, by checking a supplied
 * value against the 32-character MD5 of the password stored for an unlocked user. Both members
 * query Users with LockState = 1 and then compare Tools.Md5_32 of the stored password with the
 * caller's value.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;

namespace VELLEREN
{
    public static partial class swq
    {
        public partial class UserInfo
        {
            /// <summary>
            /// 是否已登录：Cookie 中的员工存在、未锁定，且密码校验值与用户表中密码的 32 位 MD5 相同
            /// </summary>
            public bool Login
            {
                get
                {
                    int uid = UserID;
                    string pwd = Password;
                    // Returns before opening a connection, so a non-positive ID or an empty value
                    // is never logged in.
                    if (uid <= 0 || string.IsNullOrEmpty(pwd)) return false;
                    using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                    {
                        conn.Open();
                        OleDbCommand cmd = new OleDbCommand("select Password from Users where UserID = @UserID and LockState = 1", conn);
                        cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = uid;
                        object stored = cmd.ExecuteScalar();
                        // ExecuteScalar gives null when no unlocked row matches, and DBNull when
                        // Password is null; both fail. The comparison is exact and case-sensitive.
                        return stored != null && !(stored is DBNull) && Tools.Md5_32(stored.ToString()) == pwd;
                    }
                }
            }
        }

        public static partial class Users
        {
            /// <summary>
            /// 用户名与 32 位 MD5 密码（用户表密码的 32 位 MD5）相符的员工
            /// </summary>
            public static DataTable GetUser32Pwd(int userID, string password32)
            {
                DataTable dt = new DataTable();
                using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand("select UserID, UserName, TrueName, Password, UserFace, SchoolID, SchoolName from Users where UserID = @UserID and LockState = 1", conn);
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = userID;
                    new OleDbDataAdapter(cmd).Fill(dt);
                }
                // Walks backwards so RemoveAt never shifts rows still to be checked. If no row
                // matches, an empty table is returned, never null.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    // A null Password becomes an empty string through DBNull.ToString, so its MD5
                    // is the MD5 of an empty string.
                    if (Tools.Md5_32(dt.Rows[i]["Password"].ToString()) != password32) dt.Rows.RemoveAt(i);
                }
                return dt;
            }
        }
    }
}
