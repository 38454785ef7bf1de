/*
 * Manages GroupUsers rows, each linking an employee to a user group at one school. The two getters
 * join in the group name or the employee name. Save applies the deletions and additions held in an
 * EditParams on the caller's Comm. It converts each "a$b" key with Split and the caller's Fields
 * mapping, then recounts members for every group.
 */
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
                // Sorted by the group's Orders and then SchoolID, so one group's rows for
                // different schools stay together.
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

            /// <summary>
            /// 在调用者的事务中按 EditParams 增删成员：键为“a$b”，由 Fields 换成（校区编号，用户组编号，员工编号）
            /// </summary>
            internal static void Save(OleDbCommand Comm, EditParams ep, System.Func<int[], int[]> Fields)
            {
                // A null ep changes nothing, and the member counts are not recomputed either.
                if (ep == null) return;
                // Deletions run before insertions, so a key present in both lists ends with the
                // row present.
                foreach (object key in ep.DelItems.Keys)
                {
                    // Fields must return at least three values in the order SchoolID, UserGroupID,
                    // UserID, since f[0] through f[2] are read.
                    int[] f = Fields(Split(key));
                    exc(Comm, "Delete from GroupUsers where SchoolID = @SchoolID and UserGroupID = @UserGroupID and UserID = @UserID", true,
                        Param("@SchoolID", OleDbType.Integer, f[0]), Param("@UserGroupID", OleDbType.Integer, f[1]), Param("@UserID", OleDbType.Integer, f[2]));
                }
                foreach (object key in ep.NewItems.Keys)
                {
                    int[] f = Fields(Split(key));
                    exc(Comm, "Insert into GroupUsers(SchoolID, UserGroupID, UserID) values(@SchoolID, @UserGroupID, @UserID)", true,
                        Param("@SchoolID", OleDbType.Integer, f[0]), Param("@UserGroupID", OleDbType.Integer, f[1]), Param("@UserID", OleDbType.Integer, f[2]));
                }
                // Recounting once, after all the deletions and insertions, lets every group's
                // UserCount reflect the final membership.
                UpdateUserCount(Comm);
            }

            /// <summary>
            /// 重算各用户组的成员数
            /// </summary>
            internal static void UpdateUserCount(OleDbCommand Comm)
            {
                // Every UserGroup row is updated; a group with no members gets 0 from the count
                // subquery.
                exc(Comm, "Update UserGroup set UserCount = (Select count(*) from GroupUsers where GroupUsers.UserGroupID = UserGroup.UserGroupID)", true);
            }

            /// <summary>
            /// Turns "3$5" into {3, 5}. Any parts after the second are ignored, a key without '$'
            /// throws IndexOutOfRangeException, and a non-numeric part makes int.Parse throw.
            /// </summary>
            private static int[] Split(object key)
            {
                string[] s = key.ToString().Split('$');
                return new int[] { int.Parse(s[0]), int.Parse(s[1]) };
            }
        }
        #endregion
    }
}
