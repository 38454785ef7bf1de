using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 员工
        /// <summary>
        /// 员工（Users 表中的员工档案）
        /// </summary>
        public class Employee
        {
            /// <summary>
            /// 考勤卡号是否属于某个员工
            /// </summary>
            public static bool ExistSignInID(string SignInID)
            {
                if (string.IsNullOrEmpty(SignInID)) return false;
                return getInt("Select count(*) from Users where SignInID = @SignInID", true, Param("@SignInID", OleDbType.VarWChar, SignInID)) > 0;
            }
        }
        #endregion
    }
}
