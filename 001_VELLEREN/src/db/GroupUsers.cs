using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 用户组成员
        /// <summary>
        /// 用户组的成员（GroupUsers）：员工在某校区（SchoolID，0 为所有校区）属于某用户组
        /// </summary>
        public class GroupUsers
        {
            /// <summary>
            /// 员工所属的用户组（含组名与校区）
            /// </summary>
            public static DataTable GetUserGroups(int UserID)
            {
                return Query("Select GroupUsers.*, UserGroup.UserGroupName from GroupUsers inner join UserGroup on GroupUsers.UserGroupID = UserGroup.UserGroupID " +
                             "where GroupUsers.UserID = @UserID order by UserGroup.Orders, GroupUsers.SchoolID", Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 用户组的成员（含员工姓名与校区）
            /// </summary>
            public static DataTable GetUsers(int UserGroupID)
            {
                return Query("Select GroupUsers.*, Users.TrueName from GroupUsers inner join Users on GroupUsers.UserID = Users.UserID " +
                             "where GroupUsers.UserGroupID = @UserGroupID order by Users.Orders, GroupUsers.SchoolID", Param("@UserGroupID", OleDbType.Integer, UserGroupID));
            }
        }
        #endregion
    }
}
