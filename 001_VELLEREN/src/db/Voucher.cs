/*
 * Keeps WeChat red-packet campaigns and the packets people claim from them. GetVoucherGroup lists
 * enabled campaigns that are inside their date window. InsertVoucherTran reads the caller's
 * packets through GetVoucher first. Then, in one RunTran call, it checks the campaign, inserts the
 * Voucher row and raises Progress, so Progress counts packets handed out against Amount.
 * UpdateVoucher later moves packets claimed under a WeChat identity onto a student CID, and
 * accRecommendTran credits the recommender's packet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信红包
        /// <summary>
        /// 微信红包：红包活动（VoucherGroup，每份金额 Money、总份数 Amount、已领 Progress、起止日期）
        /// 与领到的红包（Voucher，领取人为学员 CID 或微信 OpenID/UnionID，Code 为核销码，RecommendID 为推荐人的 UnionID）
        /// </summary>
        public class Voucher
        {
            /// <summary>
            /// 正在进行的红包活动（以 VoucherGroupID 为主键）
            /// </summary>
            public static DataTable GetVoucherGroup()
            {
                // The same DateTime.Now is passed twice because OleDb binds parameters by
                // position, not by name, so each placeholder needs its own parameter in order.
                return getDT("Select * from VoucherGroup where LockState = 1 and StartDate <= @Now and EndDate >= @Now2 order by Orders, VoucherGroupID", true, true,
                    Param("@Now", OleDbType.DBTimeStamp, DateTime.Now), Param("@Now2", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 取一个红包活动
            /// </summary>
            public static DataTable GetVoucherGroup(int VoucherGroupID)
            {
                return Query("Select * from VoucherGroup where VoucherGroupID = @VoucherGroupID", Param("@VoucherGroupID", OleDbType.Integer, VoucherGroupID));
            }

            /// <summary>
            /// 某人领到的红包（含活动的标题与说明）
            /// </summary>
            public static DataTable GetVoucher(int CID, string OpenID, string UnionID)
            {
                return GetVoucher(CID, OpenID, UnionID, 0);
            }

            /// <summary>
            /// 某人领到的红包；VoucherID 大于 0 时只取该红包
            /// </summary>
            public static DataTable GetVoucher(int CID, string OpenID, string UnionID, int VoucherID)
            {
                string sql = "Select Voucher.*, VoucherGroup.AdTitle, VoucherGroup.Remark, VoucherGroup.VoucherGroupName from Voucher inner join VoucherGroup on Voucher.VoucherGroupID = VoucherGroup.VoucherGroupID where ";
                // A positive VoucherID ignores CID, OpenID and UnionID and returns at most that
                // one packet.
                if (VoucherID > 0)
                {
                    return Query(sql + "Voucher.VoucherID = @VoucherID", Param("@VoucherID", OleDbType.Integer, VoucherID));
                }
                // who and ps are appended together, so each condition's placeholder lines up with
                // its parameter position; a CID of 0 or less and empty IDs are left out.
                List<string> who = new List<string>();
                List<OleDbParameter> ps = new List<OleDbParameter>();
                if (CID > 0) { who.Add("Voucher.CID = @CID"); ps.Add(Param("@CID", OleDbType.Integer, CID)); }
                if (!string.IsNullOrEmpty(OpenID)) { who.Add("Voucher.OpenID = @OpenID"); ps.Add(Param("@OpenID", OleDbType.VarWChar, OpenID)); }
                if (!string.IsNullOrEmpty(UnionID)) { who.Add("Voucher.UnionID = @UnionID"); ps.Add(Param("@UnionID", OleDbType.VarWChar, UnionID)); }
                // With no identity at all the result is null rather than an empty table, so
                // callers must check for null.
                if (who.Count == 0) return null;
                // The conditions are joined with or, so a packet matching any one identity is
                // returned, newest first.
                return Query(sql + "(" + string.Join(" or ", who.ToArray()) + ") order by Voucher.VoucherID desc", ps.ToArray());
            }

            /// <summary>
            /// 领红包：返回 1 成功，-1 已领过该活动的红包，-2 已领完，-3 活动不存在或已过期
            /// </summary>
            public static int InsertVoucherTran(int VoucherGroupID, int CID, string OpenID, string UnionID, string DateAndTime, decimal Money, string Code, int State, string RecommendID, string NickName, int Sex, string HeadImgUrl, string Province, string City, string Country)
            {
                // The caller's packets are read before the transaction opens and are only filtered
                // in memory below.
                DataTable mine = GetVoucher(CID, OpenID, UnionID);
                return RunTran(Comm =>
                {
                    // g holds Amount, Progress and EndDate in that order; an empty g means the
                    // campaign does not exist.
                    List<object> g = getValues(Comm, "Select Amount, Progress, EndDate from VoucherGroup where VoucherGroupID = @VoucherGroupID", true, Param("@VoucherGroupID", OleDbType.Integer, VoucherGroupID));
                    // Only EndDate is compared here, and an expired or missing campaign yields -3
                    // before the other checks.
                    if (g.Count == 0 || Convert.ToDateTime(g[2]) < DateTime.Now) return -3;
                    // mine is null when no identity was given, which skips this check; otherwise
                    // any packet of this campaign under any of the three identities gives -1.
                    if (mine != null && mine.Select("VoucherGroupID = " + VoucherGroupID).Length > 0) return -1;
                    // With Amount 100, a Progress of 100 gives -2, while 99 lets the claim through
                    // and the update below brings it to 100.
                    if (Convert.ToInt32(g[1]) >= Convert.ToInt32(g[0])) return -2;
                    InsertRow(Comm, "Voucher", "VoucherGroupID,CID,OpenID,UnionID,DateAndTime,Money,Code,State,RecommendID,NickName,Sex,HeadImgUrl,Province,City,Country",
                        VoucherGroupID, CID, OpenID, UnionID, DateAndTime, Money, Code, State, RecommendID, NickName, Sex, HeadImgUrl, Province, City, Country);
                    // The increment runs after the insert on the same Comm, so each successful
                    // claim adds exactly one to Progress.
                    exc(Comm, "Update VoucherGroup set Progress = Progress + 1 where VoucherGroupID = @VoucherGroupID", true, Param("@VoucherGroupID", OleDbType.Integer, VoucherGroupID));
                    return 1;
                });
            }

            /// <summary>
            /// 推荐人（UnionID）在该活动中领到的红包记一次推荐
            /// </summary>
            public static void accRecommendTran(int VoucherGroupID, string RecommendID)
            {
                // An empty RecommendID returns before any transaction; a recommender with no
                // packet in this campaign updates zero rows.
                if (string.IsNullOrEmpty(RecommendID)) return;
                RunTran(Comm => exc(Comm, "Update Voucher set Recommends = Recommends + 1 where VoucherGroupID = @VoucherGroupID and UnionID = @UnionID", true,
                    Param("@VoucherGroupID", OleDbType.Integer, VoucherGroupID), Param("@UnionID", OleDbType.VarWChar, RecommendID)));
            }

            /// <summary>
            /// 绑定学员后，把以该微信领到的红包记到学员名下
            /// </summary>
            public static void UpdateVoucher(int CID, string OpenID, string UnionID)
            {
                // CID = 0 in the where clauses marks packets not yet owned, so packets already
                // assigned to a student are never moved.
                if (CID <= 0) return;
                // With a UnionID, packets claimed under either the OpenID or the UnionID are
                // moved; otherwise only the OpenID is matched.
                if (!string.IsNullOrEmpty(UnionID))
                {
                    exc("Update Voucher set CID = @CID where CID = 0 and (OpenID = @OpenID or UnionID = @UnionID)",
                        Param("@CID", OleDbType.Integer, CID), Param("@OpenID", OleDbType.VarWChar, OpenID), Param("@UnionID", OleDbType.VarWChar, UnionID));
                }
                else
                {
                    exc("Update Voucher set CID = @CID where CID = 0 and OpenID = @OpenID",
                        Param("@CID", OleDbType.Integer, CID), Param("@OpenID", OleDbType.VarWChar, OpenID));
                }
            }
        }
        #endregion
    }
}
