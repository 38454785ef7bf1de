/*
 * Maintains the School table and the group memberships tied to each campus. Updates call
 * Constraint.UpdateSchool on the same command before writing the row. Deletion clears GroupUsers
 * and recounts group sizes before removing the school row, all inside one RunTran.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 校区表
        /// </summary>
        public partial class School
        {
            /// <summary>
            /// 启用（解锁）校区；内置管理员登录时用它重新激活被锁定的校区
            /// </summary>
            public static void Activation(int SchoolID)
            {
                exc("Update School set LockState = 1 where SchoolID = @SchoolID",
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 添加校区（排在最后）
            /// </summary>
            public static bool InsertSchoolTran(string SchoolName)
            {
                // Orders is set one above the largest SchoolID so the new campus sorts last; for
                // example, with IDs up to 7 it gets Orders 8. The method returns true when a row
                // was inserted.
                return RunTran(Comm => InsertRow(Comm, "School", "SchoolName,Orders,LockState", SchoolName, GetMaxID(Comm, "School", "SchoolID") + 1, 1) > 0);
            }

            /// <summary>
            /// 修改校区：名称、电话、地址、硬件授权码、坐标（经度、纬度）与锁定状态；名称改了时一并改各处的校区名（Constraint.UpdateSchool）
            /// </summary>
            public static bool UpdateSchoolTran(string SchoolName, string Tel, string Address, string HardwarePwd, decimal Longitude, decimal Latitude, int LockState, int SchoolID)
            {
                return RunTran(Comm =>
                {
                    // The propagation runs first, in the same RunTran as the School row update.
                    // The result is true only if the School row itself changed.
                    Constraint.UpdateSchool(Comm, SchoolID, SchoolName);
                    return UpdateRow(Comm, "School", "SchoolName,Tel,Address,HardwarePwd,Longitude,Latitude,LockState", "SchoolID",
                        SchoolName, Tel, Address, HardwarePwd, Longitude, Latitude, LockState, SchoolID) > 0;
                });
            }

            /// <summary>
            /// 修改校区：名称、电话、地址、硬件授权码与锁定状态；名称改了时一并改各处的校区名（Constraint.UpdateSchool）
            /// </summary>
            public static bool UpdateSchoolTran(string SchoolName, string Tel, string Address, string HardwarePwd, int LockState, int SchoolID)
            {
                return RunTran(Comm =>
                {
                    Constraint.UpdateSchool(Comm, SchoolID, SchoolName);
                    // Behaves like the overload above but leaves Longitude and Latitude untouched.
                    return UpdateRow(Comm, "School", "SchoolName,Tel,Address,HardwarePwd,LockState", "SchoolID",
                        SchoolName, Tel, Address, HardwarePwd, LockState, SchoolID) > 0;
                });
            }

            /// <summary>
            /// 修改校区的用户组成员（EditParams 的键为“用户组编号$员工编号”）
            /// </summary>
            public static void UpdateSchoolTran(EditParams ep, int SchoolID)
            {
                RunTran(Comm =>
                {
                    // Each EditParams key (group ID, user ID) is prefixed with this SchoolID to
                    // give the three values GroupUsers.Save works with.
                    GroupUsers.Save(Comm, ep, key => new int[] { SchoolID, key[0], key[1] });
                    return true;
                });
            }

            /// <summary>
            /// 删除校区及其用户组成员关系
            /// </summary>
            public static bool DeleteSchoolTran(int SchoolID)
            {
                return RunTran(Comm =>
                {
                    exc(Comm, "Delete from GroupUsers where SchoolID = @SchoolID", true, Param("@SchoolID", OleDbType.Integer, SchoolID));
                    // Recounting after the memberships are removed keeps each group's user count
                    // in step with the rows that remain.
                    GroupUsers.UpdateUserCount(Comm);
                    // Returns false when no School row has this ID, although memberships with that
                    // SchoolID are still removed.
                    return exc(Comm, "Delete from School where SchoolID = @SchoolID", true, Param("@SchoolID", OleDbType.Integer, SchoolID)) > 0;
                });
            }

            /// <summary>
            /// 启用的校区数
            /// </summary>
            public static int GetSchoolCount()
            {
                // Campuses with LockState other than 1 are not counted.
                return getInt("Select count(*) from School where LockState = 1");
            }

            /// <summary>
            /// 校区的用户组成员（含员工姓名与组名）；SchoolID 为 0 时为全局（所有校区）的成员
            /// </summary>
            public static DataTable GetUsers(int SchoolID)
            {
                // Jet SQL needs the first join in parentheses before a second join can be chained.
                // Rows are ordered by group order, then by staff order.
                return getDT("Select GroupUsers.*, Users.TrueName, UserGroup.UserGroupName from (GroupUsers inner join Users on GroupUsers.UserID = Users.UserID) " +
                    "inner join UserGroup on GroupUsers.UserGroupID = UserGroup.UserGroupID where GroupUsers.SchoolID = @SchoolID order by UserGroup.Orders, Users.Orders", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }
        }
    }
}
