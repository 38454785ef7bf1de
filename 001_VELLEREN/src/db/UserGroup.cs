/*
 * Saves a user group and its member list on one RunTran command. Each two-part EditParams key is
 * turned into the three values GroupUsers.Save is given.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class UserGroup
        {
            /// <summary>
            /// 新增用户组（权限全无，见 InsertUserGroup）及其备注与成员（EditParams 的键为“校区编号$员工编号”）
            /// </summary>
            public static bool InsertUserGroupTran(string UserGroupName, string Remark, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    InsertUserGroup(Comm, UserGroupName);
                    // Takes the largest UserGroupID as the new group's ID, since the ID is not
                    // taken from InsertUserGroup. This relies on running on the same command right
                    // after the insert.
                    int UserGroupID = GetMaxID(Comm, "UserGroup", "UserGroupID");
                    // The remark is written in a second step because InsertUserGroup takes only
                    // the name.
                    UpdateRow(Comm, "UserGroup", "Remark", "UserGroupID", Remark, UserGroupID);
                    // Key school$user becomes {school, group, user}; for example, key 2$15 in
                    // group 9 gives {2, 9, 15}.
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], UserGroupID, key[1] });
                    return true;
                });
            }

            /// <summary>
            /// 修改用户组名称、备注及其成员（EditParams 的键为“校区编号$员工编号”）
            /// </summary>
            public static bool UpdateUserGroupTran(string UserGroupName, string Remark, int UserGroupID, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    UpdateRow(Comm, "UserGroup", "UserGroupName,Remark", "UserGroupID", UserGroupName, Remark, UserGroupID);
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], UserGroupID, key[1] });
                    return true;
                });
            }
        }
    }
}
