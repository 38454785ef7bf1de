/*
 * Looks up and maintains wx_Binds rows linking an OpenID to a CID. AddBindTran replaces any row
 * for the same OpenID, CID and UserType in one RunTran call and always stores UsingFor as
 * swq.WW.学员登陆微信公众帐号. The student lookup in GetBinds and DeleteBindTran both fix UserType to 1.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信绑定
        /// <summary>
        /// 微信用户（OpenID）与学员、员工的绑定表（wx_Binds）：CID 为学员或员工编号，UserType 1 为学员；
        /// UsingFor 为 swq.WW（1 微信学员小助手扫描，2 学员登陆微信公众帐号）
        /// </summary>
        public class wx_Binds
        {
            /// <summary>
            /// 某微信用户的全部绑定
            /// </summary>
            public static DataTable GetBinds(string OpenID)
            {
                return Query("Select * from wx_Binds where OpenID = @OpenID order by BindID", Param("@OpenID", OleDbType.VarWChar, OpenID));
            }

            /// <summary>
            /// 学员某一用途的绑定
            /// </summary>
            public static DataTable GetBinds(int StudentID, int UsingFor)
            {
                // UserType = 1 restricts the lookup to students, so a staff row whose CID equals
                // StudentID is never returned.
                return Query("Select * from wx_Binds where UserType = 1 and CID = @CID and UsingFor = @UsingFor order by BindID",
                    Param("@CID", OleDbType.Integer, StudentID), Param("@UsingFor", OleDbType.Integer, UsingFor));
            }

            /// <summary>
            /// 绑定微信用户（经公众号登录，UsingFor 为 2）；同一微信用户与同一身份只留一行
            /// </summary>
            public static void AddBindTran(string OpenID, string UnionID, string NickName, int CID, string CName, string Password, string DateAndTime, string Sex, string HeadImgUrl, string Province, string City, string Country, int UserType)
            {
                RunTran(Comm =>
                {
                    // UsingFor is not part of this delete, so an earlier bind of the same OpenID,
                    // CID and UserType made for another use is removed too before the new row goes
                    // in.
                    exc(Comm, "Delete from wx_Binds where OpenID = @OpenID and CID = @CID and UserType = @UserType", true,
                        Param("@OpenID", OleDbType.VarWChar, OpenID), Param("@CID", OleDbType.Integer, CID), Param("@UserType", OleDbType.Integer, UserType));
                    return InsertRow(Comm, "wx_Binds", "OpenID,UnionID,NickName,CID,CName,Password,DateAndTime,Sex,HeadImgUrl,Province,City,Country,UserType,UsingFor",
                        OpenID, UnionID, NickName, CID, CName, Password, DateAndTime, Sex, HeadImgUrl, Province, City, Country, UserType, (int)swq.WW.学员登陆微信公众帐号);
                });
            }

            /// <summary>
            /// 解除学员的一个绑定
            /// </summary>
            public static void DeleteBindTran(int UsingFor, int StudentID, string OpenID)
            {
                // UsingFor, CID and OpenID must all match and UserType must be 1, so only that one
                // bind goes and the OpenID's other binds stay.
                RunTran(Comm => exc(Comm, "Delete from wx_Binds where UsingFor = @UsingFor and UserType = 1 and CID = @CID and OpenID = @OpenID", true,
                    Param("@UsingFor", OleDbType.Integer, UsingFor), Param("@CID", OleDbType.Integer, StudentID), Param("@OpenID", OleDbType.VarWChar, OpenID)));
            }
        }
        #endregion
    }
}
