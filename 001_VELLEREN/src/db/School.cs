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
        }
    }
}
