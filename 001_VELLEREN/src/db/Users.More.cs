/*
 * Read-side lookups on Users for login checks, imports, attendance devices and role lists, each a
 * single parameterized query through getDT or getValue. The role lists combine RoleWhere with
 * RoleParam, whose parameters must be added in the order their placeholders appear because OLE DB
 * binds by position. Password checks compare the stored value as text, and autoExistUser tries the
 * hashed and the raw form in turn.
 */
using System;
using System.Collections.Generic;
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
                // A null name is sent as empty text, and 0 is returned when no user has that name.
                DataTable dt = getDT("Select UserID from Users where UserName = @UserName", false, true,
                    Param("@UserName", OleDbType.VarWChar, UserName ?? ""));
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["UserID"]) : 0;
            }

            /// <summary>
            /// 若干员工（以逗号分隔的工号）的 UserID、TrueName、MobileTel（手机号）、SchoolName
            /// </summary>
            public static DataTable GetUsersMobileTel(string UserIDs)
            {
                StringID sid = new StringID(UserIDs);
                // With no IDs, the same columns are selected with 1 = 0, so callers still get an
                // empty table with the expected columns.
                if (sid.Items.Count == 0) return getDT("Select UserID, TrueName, Phone as MobileTel, SchoolName from Users where 1 = 0", false, true);
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // IdParams yields the placeholder list for the in clause and collects its
                // parameters in ps.
                return getDT("Select UserID, TrueName, Phone as MobileTel, SchoolName from Users where UserID in (" + IdParams(sid.Ids, ps) + ") order by UserID", false, true, ps.ToArray());
            }

            /// <summary>
            /// 全部员工工号（导入时校验工号是否存在）
            /// </summary>
            public static StringID GetUserID()
            {
                StringID ids = new StringID();
                // Every user counts, locked or not.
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
                // Only unlocked users are read. The loop returns the first row whose stored
                // password equals Password, and an empty Password never matches, not even an empty
                // stored one.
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
                // Same rule as UserAPILogin but for one UserID, returning the login name instead
                // of the number.
                if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(Password) && dt.Rows[0]["Password"].ToString() == Password)
                {
                    return dt.Rows[0]["UserName"].ToString();
                }
                return null;
            }

            /// <summary>
            /// 与 ExistUser 同，密码可为明文或用户表所存的 16 位 MD5（同学员的 ExistStudent）
            /// </summary>
            public static string autoExistUser(int UserID, string Password)
            {
                // Plain text matches on the first call, after hashing. A value that is already the
                // stored hash fails there and matches on the second call. A null Password fails
                // both.
                return ExistUser(UserID, swq.Tools.Md5(Password ?? "")) ?? ExistUser(UserID, Password);
            }

            /// <summary>
            /// 员工所存的密码；没有此员工（或手机号不符）时为 null
            /// </summary>
            public static string GetPassword(int UserID, string Phone = null)
            {
                // A null Phone skips the phone test; any other value, even empty, must equal the
                // stored Phone.
                DataTable dt = Phone == null
                    ? getDT("Select Password from Users where UserID = @UserID", false, true, Param("@UserID", OleDbType.Integer, UserID))
                    : getDT("Select Password from Users where UserID = @UserID and Phone = @Phone", false, true,
                        Param("@UserID", OleDbType.Integer, UserID), Param("@Phone", OleDbType.VarWChar, Phone));
                return dt.Rows.Count > 0 ? dt.Rows[0]["Password"].ToString() : null;
            }

            /// <summary>
            /// 校区中已登记指纹且未锁定的员工（考勤机用）
            /// </summary>
            public static DataTable GetUserFinger(int SchoolID)
            {
                // Requires an unlocked user with FingerState 1 and a FingerCode that is neither
                // null nor empty.
                return getDT("Select UserID, TrueName, FingerCode from Users where SchoolID = @SchoolID and LockState = 1 and FingerState = 1 and FingerCode is not null and FingerCode <> ''", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 校区中有照片且未锁定的员工（人脸考勤用）
            /// </summary>
            public static DataTable GetUserFace(int SchoolID)
            {
                // A non-null Photo is enough here; there is no separate state flag as for
                // fingerprints.
                return getDT("Select UserID, TrueName, Photo from Users where SchoolID = @SchoolID and LockState = 1 and Photo is not null", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 员工基本信息（含校区）；face 为 true 时带上照片 Photo
            /// </summary>
            public static DataTable GetUserBasicInfo(int UserID, bool face)
            {
                // face only adds the Photo column to the select list.
                return getDT("Select UserID, UserName, TrueName, Phone, SchoolID, SchoolName, UserType" + (face ? ", Photo" : "")
                    + " from Users where UserID = @UserID", false, true,
                    Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 校区中有照片且未锁定的员工工号（人脸考勤同步用）
            /// </summary>
            public static DataTable GetUserIDS(int SchoolID)
            {
                // Same filter as GetUserFace, returning only the IDs.
                return getDT("Select UserID from Users where SchoolID = @SchoolID and LockState = 1 and Photo is not null", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 员工照片；没有时为 null
            /// </summary>
            public static byte[] GetPhoto(int UserID)
            {
                // The as cast turns DBNull or any non-byte value into null.
                return getValue("Select Photo from Users where UserID = @UserID", true,
                    Param("@UserID", OleDbType.Integer, UserID)) as byte[];
            }

            /// <summary>
            /// 手机号为 Phone 的员工数
            /// </summary>
            public static int ExistPhone(string Phone)
            {
                // Counts every user with that phone, locked or not.
                return getInt("Select count(*) from Users where Phone = @Phone", true, Param("@Phone", OleDbType.VarWChar, 50, Phone ?? ""));
            }

            /// <summary>
            /// 手机号为 Phone 的未锁定员工
            /// </summary>
            public static DataTable GetUsersPhone(string Phone)
            {
                // Unlike ExistPhone, locked users are left out here.
                return getDT("Select UserID, TrueName, Phone, SchoolID from Users where Phone = @Phone and LockState = 1 order by UserID", false, true,
                    Param("@Phone", OleDbType.VarWChar, 50, Phone ?? ""));
            }

            /// <summary>
            /// 某类员工（1 管理员、2 坐席/顾问、3 教师、4 教学管理）的条件：Users.UserType 记下的，或所在用户组的角色标志串 UserGroup.PurviewRole
            /// 有对应角色（PurviewRole 的系统管理员、顾问、教师、教务）的，参数 @UserType、@Role（RoleParam）
            /// </summary>
            internal const string RoleWhere = " and (UserType = @UserType or UserID in (Select GroupUsers.UserID from GroupUsers, UserGroup where GroupUsers.UserGroupID = UserGroup.UserGroupID and UserGroup.PurviewRole like @Role))";

            /// <summary>
            /// RoleWhere 的 @Role：这类员工的角色在 PurviewRole 标志串中那一位为 1 的匹配式（无对应角色时为空串，不匹配）
            /// </summary>
            internal static OleDbParameter RoleParam(int UserType)
            {
                // Index 0 holds 0 so UserType 1 to 4 can index the array directly.
                int[] roles = { 0, (int)PurviewRole.系统管理员, (int)PurviewRole.顾问, (int)PurviewRole.教师, (int)PurviewRole.教务 };
                // Out-of-range types, including 0 and negatives, get role 0.
                int role = UserType > 0 && UserType < roles.Length ? roles[UserType] : 0;
                // The pattern repeats _| role - 1 times and then adds 1%. Role 3 gives _|_|1%,
                // which matches a flag string whose third flag is 1. Role 0 gives an empty
                // pattern.
                return Param("@Role", OleDbType.VarWChar, 100, role > 0 ? new System.Text.StringBuilder().Insert(0, "_|", role - 1) + "1%" : "");
            }

            /// <summary>
            /// 某类员工（见 RoleWhere），SchoolID 大于 0 时只取该校区的，均为未锁定的
            /// </summary>
            public static DataTable GetRoleUsers(int SchoolID, int UserType)
            {
                // Parameters follow placeholder order: @UserType and @Role from RoleWhere, then
                // @SchoolID.
                if (SchoolID > 0)
                    return getDT("Select UserID, TrueName from Users where LockState = 1" + RoleWhere + " and SchoolID = @SchoolID order by Orders, UserID", false, true,
                        Param("@UserType", OleDbType.Integer, UserType), RoleParam(UserType), Param("@SchoolID", OleDbType.Integer, SchoolID));
                // Without a school, users of every school are listed, ordered by Orders and then
                // UserID.
                return getDT("Select UserID, TrueName from Users where LockState = 1" + RoleWhere + " order by Orders, UserID", false, true,
                    Param("@UserType", OleDbType.Integer, UserType), RoleParam(UserType));
            }

            /// <summary>
            /// 某类员工及其自 EndTime 以来跟进的潜在学员数 ServiceNum（自动分配顾问时取最少的）
            /// </summary>
            public static DataTable GetRoleUsers(string EndTime, int UserType, int SchoolID)
            {
                // @EndTime appears first, in the select-list subquery, so its parameter leads both
                // lists. DateTime.Parse throws on text it cannot read.
                string sql = "Select UserID, TrueName, (Select count(*) from Potential where Potential.UserID = Users.UserID and Potential.DateAndTime >= @EndTime) as ServiceNum from Users where LockState = 1" + RoleWhere;
                if (SchoolID > 0)
                    return getDT(sql + " and SchoolID = @SchoolID order by Orders, UserID", false, true,
                        Param("@EndTime", OleDbType.DBTimeStamp, DateTime.Parse(EndTime)), Param("@UserType", OleDbType.Integer, UserType), RoleParam(UserType), Param("@SchoolID", OleDbType.Integer, SchoolID));
                return getDT(sql + " order by Orders, UserID", false, true,
                    Param("@EndTime", OleDbType.DBTimeStamp, DateTime.Parse(EndTime)), Param("@UserType", OleDbType.Integer, UserType), RoleParam(UserType));
            }

            /// <summary>
            /// 员工信息（考勤终端显示用）；photo 为 false 时不带照片 Photo
            /// </summary>
            public static DataTable GetUser(int UserID, bool photo)
            {
                // Reuses GetUser(int), which returns all user columns plus School_LockState.
                DataTable dt = GetUser(UserID);
                // Contains guards against a missing Photo column, which Remove would reject.
                if (!photo && dt.Columns.Contains("Photo"))
                {
                    dt.Columns.Remove("Photo");
                }
                return dt;
            }
        }
    }
}
