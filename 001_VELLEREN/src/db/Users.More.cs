using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Users
        {
            /// <summary>
            /// 按登录名获取员工工号；没有时为 0
            /// </summary>
            public static int GetUserID(string UserName)
            {
                DataTable dt = getDT("Select UserID from Users where UserName = @UserName", false, true,
                    Param("@UserName", OleDbType.VarWChar, UserName ?? ""));
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["UserID"]) : 0;
            }

            /// <summary>
            /// 全部员工工号（导入时校验工号是否存在）
            /// </summary>
            public static StringID GetUserID()
            {
                StringID ids = new StringID();
                foreach (DataRow dr in getDT("Select UserID from Users order by UserID", false, true).Rows)
                {
                    ids.Items.Add(Convert.ToInt32(dr["UserID"]));
                }
                return ids;
            }

            /// <summary>
            /// 接口登录：登录名与 16 位 MD5 密码（即用户表所存密码）相符且未锁定时返回工号，否则返回 -1
            /// </summary>
            public static int UserAPILogin(string UserName, string Password)
            {
                DataTable dt = getDT("Select UserID, Password from Users where UserName = @UserName and LockState = 1", false, true,
                    Param("@UserName", OleDbType.VarWChar, UserName ?? ""));
                foreach (DataRow dr in dt.Rows)
                {
                    if (!string.IsNullOrEmpty(Password) && dr["Password"].ToString() == Password)
                    {
                        return Convert.ToInt32(dr["UserID"]);
                    }
                }
                return -1;
            }

            /// <summary>
            /// 工号与 16 位 MD5 密码相符且未锁定时返回登录名，否则返回 null
            /// </summary>
            public static string ExistUser(int UserID, string Password)
            {
                DataTable dt = getDT("Select UserName, Password from Users where UserID = @UserID and LockState = 1", false, true,
                    Param("@UserID", OleDbType.Integer, UserID));
                if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(Password) && dt.Rows[0]["Password"].ToString() == Password)
                {
                    return dt.Rows[0]["UserName"].ToString();
                }
                return null;
            }

            /// <summary>
            /// 校区中已登记指纹且未锁定的员工（考勤机用）
            /// </summary>
            public static DataTable GetUserFinger(int SchoolID)
            {
                return getDT("Select UserID, TrueName, FingerCode from Users where SchoolID = @SchoolID and LockState = 1 and FingerState = 1 and FingerCode is not null and FingerCode <> ''", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 校区中有照片且未锁定的员工（人脸考勤用）
            /// </summary>
            public static DataTable GetUserFace(int SchoolID)
            {
                return getDT("Select UserID, TrueName, Photo from Users where SchoolID = @SchoolID and LockState = 1 and Photo is not null", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 员工基本信息（含校区）；face 为 true 时带上照片 Photo
            /// </summary>
            public static DataTable GetUserBasicInfo(int UserID, bool face)
            {
                return getDT("Select UserID, UserName, TrueName, Phone, SchoolID, SchoolName, UserType" + (face ? ", Photo" : "")
                    + " from Users where UserID = @UserID", false, true,
                    Param("@UserID", OleDbType.Integer, UserID));
            }
        }
    }
}
