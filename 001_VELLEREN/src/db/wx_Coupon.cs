/*
 * Manages coupon groups and the coupons issued from them. A group's Progress counts its issued
 * coupons: InsertCouponTran adds one per coupon, DeleteCouponTran takes one away, and
 * GetUsableCouponGroup hides groups whose Progress has reached Amount. Each coupon carries its own
 * amount, threshold and dates, so GetUsableCoupon filters on the coupon row alone.
 * UpdateCouponTran ties a coupon to a bill through BillID and State, and UpdateCoupon releases a
 * bill's coupons using the caller's Comm.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 优惠券
        /// <summary>
        /// 优惠券（wx_Coupon）与券组（wx_CouponGroup）：State 0 未用，1 已用于账单 BillID；券组的 Progress 为已领张数
        /// </summary>
        public class wx_Coupon
        {
            /// <summary>
            /// 券组的列（新建、修改共用）
            /// </summary>
            const string GroupColumns = "CouponGroupName,StartDate,EndDate,Amount,AmountOfMoney,MaxBuyMoney,Cover,Succeed,Fail,TakeType,Remark,DateAndTime,UserID,Orders";

            /// <summary>
            /// 学员可用于这笔金额的面值最大的一张券（未用、在有效期内、满 MaxBuyMoney 可用）
            /// </summary>
            public static DataTable GetCoupon(decimal Money, int StudentID)
            {
                // Only the first row of the ordered result is kept; with usable coupons worth 50,
                // 30 and 20 the rows for 30 and 20 are removed, and with none the table stays
                // empty.
                DataTable dt = GetUsableCoupon(Money, StudentID);
                while (dt.Rows.Count > 1) dt.Rows.RemoveAt(1);
                return dt;
            }

            /// <summary>
            /// 学员可用于这笔金额的全部券，面值大的在前
            /// </summary>
            public static DataTable GetUsableCoupon(decimal Money, int StudentID)
            {
                // MaxBuyMoney works as a spending threshold: a coupon with 500 qualifies for Money
                // 600 but not 400. Ties in AmountOfMoney fall back to the lower CouponID, and the
                // two equal dates fill two positional OleDb parameters.
                return Query("Select * from wx_Coupon where StudentID = @StudentID and State = 0 and MaxBuyMoney <= @Money and StartDate <= @Now and EndDate >= @Now2 order by AmountOfMoney desc, CouponID",
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@Money", OleDbType.Currency, Money),
                    Param("@Now", OleDbType.DBTimeStamp, DateTime.Now), Param("@Now2", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 获取券组
            /// </summary>
            public static DataTable GetCouponGroup(int CouponGroupID)
            {
                return Query("Select * from wx_CouponGroup where CouponGroupID = @CouponGroupID", Param("@CouponGroupID", OleDbType.Integer, CouponGroupID));
            }

            /// <summary>
            /// 在有效期内、尚未领完的券组
            /// </summary>
            public static DataTable GetUsableCouponGroup()
            {
                // Progress < Amount drops groups whose coupons are all issued, and a group with
                // Amount 0 never appears.
                return Query("Select * from wx_CouponGroup where StartDate <= @Now and EndDate >= @Now2 and Progress < Amount order by Orders, StartDate desc",
                    Param("@Now", OleDbType.DBTimeStamp, DateTime.Now), Param("@Now2", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 新建券组
            /// </summary>
            public static void InsertCouponGroupTran(string CouponGroupName, string StartDate, string EndDate, int Amount, int Progress, decimal AmountOfMoney, decimal MaxBuyMoney, string Cover, string Succeed, string Fail, int TakeType, string Remark, string DateAndTime, int UserID, int Orders)
            {
                // Progress is appended after GroupColumns and its value passed last, so the value
                // order must follow that list exactly.
                RunTran(Comm => InsertRow(Comm, "wx_CouponGroup", GroupColumns + ",Progress", CouponGroupName, StartDate, EndDate, Amount, AmountOfMoney, MaxBuyMoney, Cover, Succeed, Fail, TakeType, Remark, DateAndTime, UserID, Orders, Progress));
            }

            /// <summary>
            /// 修改券组
            /// </summary>
            public static void UpdateCouponGroupTran(string CouponGroupName, string StartDate, string EndDate, int Amount, decimal AmountOfMoney, decimal MaxBuyMoney, string Cover, string Succeed, string Fail, int TakeType, string Remark, string DateAndTime, int UserID, int Orders, int CouponGroupID)
            {
                // Progress is not in GroupColumns, so editing a group leaves its issued count
                // unchanged.
                RunTran(Comm => UpdateRow(Comm, "wx_CouponGroup", GroupColumns, "CouponGroupID", CouponGroupName, StartDate, EndDate, Amount, AmountOfMoney, MaxBuyMoney, Cover, Succeed, Fail, TakeType, Remark, DateAndTime, UserID, Orders, CouponGroupID));
            }

            /// <summary>
            /// 删除券组；已有人领券时不能删除
            /// </summary>
            public static void DeleteCouponGroupTran(int CouponGroupID)
            {
                RunTran(Comm =>
                {
                    // The count runs before the delete on the same Comm, and the exception leaves
                    // the delete unreached whenever any coupon of the group exists.
                    if (GetCount(Comm, "wx_Coupon", "CouponGroupID", CouponGroupID) > 0)
                        throw new Exception("该券组已有人领取，不能删除。");
                    return exc(Comm, "Delete from wx_CouponGroup where CouponGroupID = @CouponGroupID", true, Param("@CouponGroupID", OleDbType.Integer, CouponGroupID));
                });
            }

            /// <summary>
            /// 发一张券（券组的已领张数加 1）；AddType 为发放方式
            /// </summary>
            public static void InsertCouponTran(int CouponGroupID, int StudentID, string DateAndTime, decimal AmountOfMoney, decimal MaxBuyMoney, string StartDate, string EndDate, int AddType, int State, string Openid, string Remark, long BillID)
            {
                RunTran(Comm =>
                {
                    // The coupon insert and the Progress increment run on the same Comm, so each
                    // coupon issued here adds exactly one to its group.
                    InsertRow(Comm, "wx_Coupon", "CouponGroupID,StudentID,DateAndTime,AmountOfMoney,MaxBuyMoney,StartDate,EndDate,AddType,State,Openid,Remark,BillID",
                        CouponGroupID, StudentID, DateAndTime, AmountOfMoney, MaxBuyMoney, StartDate, EndDate, AddType, State, Openid, Remark, BillID);
                    return exc(Comm, "Update wx_CouponGroup set Progress = Progress + 1 where CouponGroupID = @CouponGroupID", true, Param("@CouponGroupID", OleDbType.Integer, CouponGroupID));
                });
            }

            /// <summary>
            /// 券用于账单（或改回未用）
            /// </summary>
            public static void UpdateCouponTran(long BillID, int State, int CouponID)
            {
                // The class's State rule applies: passing a BillID with State 1 marks the coupon
                // used on that bill, and passing 0 for both puts it back to unused.
                exc("Update wx_Coupon set BillID = @BillID, State = @State where CouponID = @CouponID",
                    Param("@BillID", OleDbType.BigInt, BillID), Param("@State", OleDbType.Integer, State), Param("@CouponID", OleDbType.Integer, CouponID));
            }

            /// <summary>
            /// 账单删除时，把用于它的券改为 State（0 即退回未用）（在调用者的事务中）
            /// </summary>
            public static void UpdateCoupon(OleDbCommand Comm, int State, long BillID)
            {
                // Every coupon on the bill is changed and BillID is reset to 0; for example two
                // coupons used on bill 123 both take the given State and get BillID 0.
                exc(Comm, "Update wx_Coupon set State = @State, BillID = 0 where BillID = @BillID", true,
                    Param("@State", OleDbType.Integer, State), Param("@BillID", OleDbType.BigInt, BillID));
            }

            /// <summary>
            /// 删除一张券（券组的已领张数减 1）
            /// </summary>
            public static void DeleteCouponTran(int CouponID)
            {
                RunTran(Comm =>
                {
                    // This update must come before the delete because its subquery finds the group
                    // through the coupon row; Progress > 0 keeps the count from going below zero,
                    // and an unknown CouponID changes nothing.
                    exc(Comm, "Update wx_CouponGroup set Progress = Progress - 1 where Progress > 0 and CouponGroupID = (Select CouponGroupID from wx_Coupon where CouponID = @CouponID)", true, Param("@CouponID", OleDbType.Integer, CouponID));
                    return exc(Comm, "Delete from wx_Coupon where CouponID = @CouponID", true, Param("@CouponID", OleDbType.Integer, CouponID));
                });
            }
        }
        #endregion
    }
}
