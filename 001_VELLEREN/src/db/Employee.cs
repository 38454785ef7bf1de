/*
 * Reads and writes employee records in the Users table. The insert and update methods each run
 * inside a RunTran callback and pass its one Comm to every step, including GroupUsers.Save, which
 * rewrites the employee's group memberships. EmployeeColumns is the shared column list, so the
 * values passed to InsertRow and UpdateRow must follow its exact order. ExistSignInID is a
 * stand-alone count query that checks whether an attendance card number is already assigned.
 */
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
                // A null or empty card number returns false without querying, so it never matches
                // an employee.
                if (string.IsNullOrEmpty(SignInID)) return false;
                // The card number is bound as a parameter. Any row with a count above zero counts
                // as a match, so duplicate card numbers still give true.
                return getInt("Select count(*) from Users where SignInID = @SignInID", true, Param("@SignInID", OleDbType.VarWChar, SignInID)) > 0;
            }

            /// <summary>
            /// 员工档案的各列（与 InsertUserTran/UpdateUserTran 的参数一一对应，照片除外）
            /// </summary>
            private const string EmployeeColumns = "TrueName,Sex,Birthday,Pluralist,IsTeacher,ComeDate,ContractDate,OutDate,Course,FinishSchool,Diploma,Resume,Tel,Phone,UserEmail,HomeAddress,PostCode,Headship,IDcard,SignInID,BasePay,HourFee,LiveBroadcast,Custom1,Custom2,Custom3,Custom4,Custom5,SchoolID,SchoolName,LockWeb,FingerState,FingerCode";

            /// <summary>
            /// 添加员工档案及其所属用户组（EditParams 的键为“校区编号$用户组编号”），返回新员工编号；登录名与密码由“系统设置 - 用户”另设
            /// </summary>
            public static int InsertUserTran(string TrueName, int Sex, string Birthday, object Photo, int Pluralist, int IsTeacher, string ComeDate, object ContractDate, object OutDate,
                string Course, string FinishSchool, string Diploma, string Resume, string Tel, string Phone, string UserEmail, string HomeAddress, string PostCode, string Headship,
                string IDcard, string SignInID, decimal BasePay, decimal HourFee, string LiveBroadcast, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5,
                int SchoolID, string SchoolName, int LockWeb, int FingerState, string FingerCode, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    // Values must line up with EmployeeColumns and then the seven extra columns.
                    // The new employee gets an empty UserName and Password, UserFace "1.gif",
                    // LockState 1, and Orders one above the current largest UserID. For example,
                    // if the largest UserID is 41, Orders is 42.
                    InsertRow(Comm, "Users", EmployeeColumns + ",Photo,UserName,Password,UserFace,LockState,InsertTime,Orders",
                        TrueName, Sex, Birthday, Pluralist, IsTeacher, ComeDate, ContractDate, OutDate, Course, FinishSchool, Diploma, Resume, Tel, Phone, UserEmail, HomeAddress, PostCode, Headship,
                        IDcard, SignInID, BasePay, HourFee, LiveBroadcast, Custom1, Custom2, Custom3, Custom4, Custom5, SchoolID, SchoolName, LockWeb, FingerState, FingerCode,
                        Photo, "", "", "1.gif", 1, cDateTime.Now, GetMaxID(Comm, "Users", "UserID") + 1);
                    // The new employee number is read back as the largest UserID on the same Comm,
                    // so this relies on the just-inserted row holding the highest UserID.
                    int UserID = GetMaxID(Comm, "Users", "UserID");
                    // Each "SchoolID$UserGroupID" key is completed with the new UserID. For
                    // example, key "3$5" with UserID 42 becomes {3, 5, 42}.
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], key[1], UserID });
                    return UserID;
                });
            }

            /// <summary>
            /// 修改员工档案及其所属用户组；Photo 不是图片字节时保留原照片；姓名改了时一并改各处的员工姓名（Constraint.UpdateUser）
            /// </summary>
            public static bool UpdateUserTran(string TrueName, int Sex, string Birthday, byte[] Photo, int Pluralist, int IsTeacher, string ComeDate, object ContractDate, object OutDate,
                string Course, string FinishSchool, string Diploma, string Resume, string Tel, string Phone, string UserEmail, string HomeAddress, string PostCode, string Headship,
                string IDcard, string SignInID, decimal BasePay, decimal HourFee, string LiveBroadcast, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5,
                int SchoolID, string SchoolName, int LockWeb, int FingerState, string FingerCode, int UserID, EditParams ep)
            {
                return RunTran(Comm =>
                {
                    // Runs first, while the Users row still holds the old TrueName.
                    Constraint.UpdateUser(Comm, UserID, TrueName);
                    // Photo is not in EmployeeColumns, so this update leaves the stored photo
                    // untouched. UserID comes last as the value for the key column.
                    UpdateRow(Comm, "Users", EmployeeColumns, "UserID",
                        TrueName, Sex, Birthday, Pluralist, IsTeacher, ComeDate, ContractDate, OutDate, Course, FinishSchool, Diploma, Resume, Tel, Phone, UserEmail, HomeAddress, PostCode, Headship,
                        IDcard, SignInID, BasePay, HourFee, LiveBroadcast, Custom1, Custom2, Custom3, Custom4, Custom5, SchoolID, SchoolName, LockWeb, FingerState, FingerCode, UserID);
                    // A null Photo skips this update, which keeps the existing picture.
                    if (Photo != null)
                    {
                        UpdateRow(Comm, "Users", "Photo", "UserID", Photo, UserID);
                    }
                    // Membership changes use the same Comm as the profile update above, with every
                    // key completed by this UserID.
                    GroupUsers.Save(Comm, ep, key => new int[] { key[0], key[1], UserID });
                    return true;
                });
            }
        }
        #endregion
    }
}
