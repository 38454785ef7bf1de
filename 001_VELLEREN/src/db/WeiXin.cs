/*
 * Reads and writes wx_Users rows that tie a WeChat user to a student or staff CID. GetWXUsers
 * looks them up by OpenID or UnionID. InsertWXUsersTran replaces any row for the same OpenID, CID
 * and UserType with a fresh one in one RunTran call.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信用户
        /// <summary>
        /// 经微信网页授权登录并绑定了学员、员工的微信用户（wx_Users；关注用户列表 weixin/subscribeList 列出它）
        /// </summary>
        public class WeiXin
        {
            /// <summary>
            /// 按 OpenID（或 UnionID）取已绑定的身份
            /// </summary>
            public static DataTable GetWXUsers(string OpenID, string UnionID)
            {
                // Without a UnionID only OpenID is matched; with one, a row matching either is
                // returned, so rows stored under other OpenIDs of the same UnionID also come back.
                if (string.IsNullOrEmpty(UnionID))
                {
                    return Query("Select * from wx_Users where OpenID = @OpenID order by WXUserID", Param("@OpenID", OleDbType.VarWChar, OpenID));
                }
                return Query("Select * from wx_Users where OpenID = @OpenID or UnionID = @UnionID order by WXUserID",
                    Param("@OpenID", OleDbType.VarWChar, OpenID), Param("@UnionID", OleDbType.VarWChar, UnionID));
            }
            /// <summary>
            /// 绑定微信用户；同一微信用户与同一身份只留一行
            /// </summary>
            public static void InsertWXUsersTran(string OpenID, string UnionID, string NickName, int CID, string CName, string Password, string DateAndTime, int Sex, string HeadImgUrl, string Province, string City, string Country, int UserType)
            {
                RunTran(Comm =>
                {
                    // Deleting first keeps one row per OpenID, CID and UserType; UnionID is not
                    // part of this key, and rows of another UserType for the same OpenID stay.
                    exc(Comm, "Delete from wx_Users where OpenID = @OpenID and CID = @CID and UserType = @UserType", true,
                        Param("@OpenID", OleDbType.VarWChar, OpenID), Param("@CID", OleDbType.Integer, CID), Param("@UserType", OleDbType.Integer, UserType));
                    return InsertRow(Comm, "wx_Users", "OpenID,UnionID,NickName,CID,CName,Password,DateAndTime,Sex,HeadImgUrl,Province,City,Country,UserType",
                        OpenID, UnionID, NickName, CID, CName, Password, DateAndTime, Sex, HeadImgUrl, Province, City, Country, UserType);
                });
            }
        }
        #endregion
    }
}
