using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信用户
        /// <summary>
        /// 经微信网页授权登录的用户与学员、员工的对应（记在 wx_Binds 表）
        /// </summary>
        public class WeiXin
        {
            /// <summary>
            /// 按 OpenID（或 UnionID）取已绑定的身份
            /// </summary>
            public static DataTable GetWXUsers(string OpenID, string UnionID)
            {
                if (string.IsNullOrEmpty(UnionID))
                {
                    return wx_Binds.GetBinds(OpenID);
                }
                return Query("Select * from wx_Binds where OpenID = @OpenID or UnionID = @UnionID order by BindID",
                    Param("@OpenID", OleDbType.VarWChar, OpenID), Param("@UnionID", OleDbType.VarWChar, UnionID));
            }

            /// <summary>
            /// 绑定微信用户（同 wx_Binds.AddBindTran）
            /// </summary>
            public static void InsertWXUsersTran(string OpenID, string UnionID, string NickName, int CID, string CName, string Password, string DateAndTime, int Sex, string HeadImgUrl, string Province, string City, string Country, int UserType)
            {
                wx_Binds.AddBindTran(OpenID, UnionID, NickName, CID, CName, Password, DateAndTime, Sex.ToString(), HeadImgUrl, Province, City, Country, UserType);
            }
        }
        #endregion
    }
}
