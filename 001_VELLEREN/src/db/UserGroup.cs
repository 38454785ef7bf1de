using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class UserGroup
        {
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
