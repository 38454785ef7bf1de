/*
 * Answers permission questions about the logged-in user from a UserPurview that PurviewData
 * computes for one user and campus. The role, permission and module checks all read a StringID
 * flag list, where number N maps to Items[N - 1] and counts as granted only when that item equals
 * 1. Group membership instead searches the list of group numbers.
 */
namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 登录员工的权限（由用户组计算，见 PurviewData）
        /// </summary>
        public partial class UserInfo
        {
            /// <summary>
            /// 当前校区下的权限（带缓存）
            /// </summary>
            public UserPurview PurviewInfo
            {
                // Fetched again on every access with the current UserID and SchoolID, so a change
                // of SchoolID changes which permissions the checks below see.
                get { return PurviewData.GetPurviewCache(UserID, SchoolID); }
            }

            /// <summary>
            /// 是否属于某用户组
            /// </summary>
            public bool UserGroupContains(int UserGroupID)
            {
                return PurviewInfo.UserGroup.Items.Contains(UserGroupID);
            }

            /// <summary>
            /// 是否有某角色（角色编号从 1 起）
            /// </summary>
            public bool PurviewRoleContains(int RoleID)
            {
                StringID r = PurviewInfo.PurviewRole;
                // Numbers out of range return false instead of throwing: with 5 items, RoleID 0 or
                // 6 gives false and RoleID 5 reads Items[4].
                return RoleID > 0 && RoleID <= r.Items.Count && r.Items[RoleID - 1] == 1;
            }

            /// <summary>
            /// 用户的角色是否给了某项权限
            /// </summary>
            public bool PurviewRoleContains(Purviews purview)
            {
                StringID p = PurviewInfo.Purview;
                int i = (int)purview;
                return i > 0 && i <= p.Items.Count && p.Items[i - 1] == 1;
            }

            /// <summary>
            /// 是否有某权限组（模块，编号从 1 起）
            /// </summary>
            public bool PurviewGroupContains(int PurviewGroupID)
            {
                StringID g = PurviewInfo.PurviewGroup;
                return PurviewGroupID > 0 && PurviewGroupID <= g.Items.Count && g.Items[PurviewGroupID - 1] == 1;
            }
        }
    }
}
