/*
 * Reads and writes bills (sales and returns) and their line items (BillItem). The actual
 * transactional work is done by BillManager. The line total used throughout is UnitPrice × Amount
 * + Discount, where the discount is stored as a negative number. Before an insert or update,
 * ItemColumns reshapes the table built by the page so that it has the columns of the bill
 * framework. The insert path also decides the payment method and the paid amount, and the update
 * path keeps the payment method that is already stored. The other methods are direct queries and
 * single-statement updates on Bill and BillItem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public partial class db
    {
        #region 账单
        /// <summary>
        /// 账单表与消费明细表
        /// </summary>
        public class Bill
        {
            /// <summary>
            /// 获取账单（带学员的钱包余额 AvailableMoney）
            /// </summary>
            public static DataTable GetBill(long BillID)
            {
                // The left join keeps a bill whose student row is missing; AvailableMoney is then
                // DBNull.
                return Query("Select Bill.*, Student.AvailableMoney from Bill left join Student on Bill.StudentID = Student.StudentID where Bill.BillID = @BillID", Param("@BillID", OleDbType.BigInt, BillID));
            }

            /// <summary>
            /// 学员的账单，新的在前
            /// </summary>
            public static DataTable GetBills(int StudentID)
            {
                // BillID is the second sort key, so bills with the same DateAndTime still come
                // back in a stable order.
                return Query("Select * from Bill where StudentID = @StudentID order by DateAndTime desc, BillID desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 学员未付清的账单
            /// </summary>
            public static DataTable GetNotFinishedBills(int StudentID)
            {
                // Only bills strictly underpaid are listed. A bill paid exactly, or overpaid, is
                // left out.
                return Query("Select * from Bill where StudentID = @StudentID and Payed < Payables order by DateAndTime desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 获取一条消费明细及其账单的学员、日期、校区、录入员；TotalPrice 为单价×数量＋优惠（优惠为负数）
            /// </summary>
            public static DataTable GetBillItem(int BillItemID)
            {
                // Example: a UnitPrice of 100 × an Amount of 3 plus a Discount of −20 gives a
                // TotalPrice of 280.
                return Query("Select BillItem.*, BillItem.UnitPrice * BillItem.Amount + BillItem.Discount as TotalPrice, Bill.StudentID, Bill.StudentName, Bill.DateAndTime, Bill.PostSchoolID, Bill.PostSchoolName, Bill.UserID, Bill.TrueName, Bill.BillTypeID from BillItem, Bill where BillItem.BillID = Bill.BillID and BillItem.BillItemID = @BillItemID",
                    Param("@BillItemID", OleDbType.Integer, BillItemID));
            }

            /// <summary>
            /// 账单的消费明细；ServiceName（课程包名、仓库名）、StoCommodityID 与 StoreroomName（手机财务收费页的商品行）及 KeyID 的默认 0 留给改单时收费页新增的行
            /// </summary>
            public static DataTable GetBillItems(long BillID)
            {
                // ServiceName comes back as an empty string for every row.
                DataTable dt = Query("Select BillItem.*, BillItem.UnitPrice * BillItem.Amount + BillItem.Discount as TotalPrice, '' as ServiceName from BillItem where BillID = @BillID order by BillItemID",
                    Param("@BillID", OleDbType.BigInt, BillID));
                // This relies on BillItem having a KeyID column. With the default set, rows the
                // page adds later start with KeyID 0 instead of null.
                dt.Columns["KeyID"].DefaultValue = 0;
                // StoCommodityID and StoreroomName do not come from the query; they start as null
                // on every row and are only filled by the page.
                dt.Columns.Add("StoCommodityID", typeof(int));
                dt.Columns.Add("StoreroomName", typeof(string));
                return dt;
            }

            /// <summary>
            /// 学员的全部消费明细（学员已购项目）
            /// </summary>
            public static DataTable GetBillItems(int StudentID)
            {
                // An empty ID list means no filter, so all the student's sale items are returned.
                return GetBillItems(StudentID, "");
            }

            /// <summary>
            /// 学员所购（收费单，不含退货单的行）的消费明细（含账单日期与学员）；BillItemIDs 为以逗号分隔的明细编号，空时为全部。
            /// 退货单以这些行为退货行，其 SellID 为所退的消费明细编号
            /// </summary>
            public static DataTable GetBillItems(int StudentID, string BillItemIDs)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@StudentID", OleDbType.Integer, StudentID));
                // BillTypeID = 1 limits the result to sale bills, so items from return bills never
                // show up here.
                string sql = "Select BillItem.*, BillItem.UnitPrice * BillItem.Amount + BillItem.Discount as TotalPrice, Bill.DateAndTime, Bill.StudentID, Bill.StudentName from BillItem, Bill where BillItem.BillID = Bill.BillID and Bill.BillTypeID = 1 and Bill.StudentID = @StudentID";
                // IdParams appends parameters for the listed IDs after @StudentID and returns
                // their placeholders. An empty result means no IN filter is added.
                string marks = IdParams(BillItemIDs, ps);
                if (marks != "") sql += " and BillItem.BillItemID in (" + marks + ")";
                DataTable dt = Query(sql + " order by BillItem.BillItemID", ps.ToArray());
                foreach (DataRow dr in dt.Rows)
                {
                    // SellID is copied from each row's own BillItemID so the row can be used
                    // directly as a return line pointing at the sale it returns.
                    dr["SellID"] = dr["BillItemID"];
                }
                return dt;
            }

            /// <summary>
            /// 为选班购买课时的消费明细：课时包属于该选班的（或选班以它上课的，一对一开班只记这个），选班最近一次续费的，及记下此选班（ServiceID）的各次续报
            /// </summary>
            public static DataTable GetBuyLessons(int StuClassID)
            {
                // The four parameters are added in the order their placeholders appear in the SQL
                // (@StuClassID, @StuClassID3, @StuClassID2, @StuClassID4), because OleDb binds by
                // position. In SQL, AND binds tighter than OR, so the last branch means ServiceID
                // matches and the item passes StuClass.NotPackageItem.
                return Query("Select BillItem.*, BillItem.UnitPrice * BillItem.Amount + BillItem.Discount as TotalPrice, Bill.DateAndTime, Bill.TrueName from BillItem, Bill where BillItem.BillID = Bill.BillID and BillItem.ProductType = 1"
                    + " and (BillItem.BillItemID in (Select BillItemID from StuCourse where StuClassID = @StuClassID or StuCourseID = (Select StuCourseID from StuClass where StuClassID = @StuClassID3)) or BillItem.BillItemID = (Select LastBillItemID from StuClass where StuClassID = @StuClassID2)"
                    + " or BillItem.ServiceID = @StuClassID4 and " + StuClass.NotPackageItem + ") order by Bill.DateAndTime",
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@StuClassID3", OleDbType.Integer, StuClassID), Param("@StuClassID2", OleDbType.Integer, StuClassID), Param("@StuClassID4", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 选班所购课时的平均单价（(单价×数量＋优惠)÷数量，优惠为负数），没有消费时取选班的单价
            /// </summary>
            public static decimal GetAverageUnitPrice(int StuClassID)
            {
                // Both sums cover only lesson items (ProductType 1) recorded against this
                // enrolment.
                List<object> v = getValues("Select sum(UnitPrice * Amount + Discount), sum(Amount) from BillItem where ProductType = 1 and ServiceID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID));
                // Over no rows, sum() is NULL, and a total amount of zero would divide by zero.
                // Both cases fall back to the enrolment's stored unit price.
                if (v != null && v.Count == 2 && v[1] != DBNull.Value && Convert.ToDecimal(v[1]) != 0)
                    return Math.Round(Convert.ToDecimal(v[0]) / Convert.ToDecimal(v[1]), 2);
                object p = GetValue("StuClass", "UnitPrice", "StuClassID", StuClassID);
                // Only a boxed decimal is used. A null, DBNull or a value of another type gives 0.
                return p is decimal ? (decimal)p : 0;
            }

            /// <summary>
            /// 某日账单号的最大值（账单号为 yyyyMMdd 后接 6 位序号），当日没有账单时为 MinBillID
            /// </summary>
            public static long GetMaxBillID(int Day, long MinBillID)
            {
                // The upper bound is inclusive, and the lower bound is whatever MinBillID the
                // caller passes.
                object o = getValue("Select max(BillID) from Bill where BillID >= @Min and BillID <= @Max", true,
                    Param("@Min", OleDbType.BigInt, MinBillID),
                    Param("@Max", OleDbType.BigInt, (long)Day * 1000000 + 999999));
                return o == null || o == DBNull.Value ? MinBillID : Convert.ToInt64(o);
            }

            /// <summary>
            /// 新建账单（BillManager.InsertBillTran），按应付金额结清：Paid 为 true 时以所选付款方式即充即扣（编号按其名称查得；微信、免费（暂不支付）不收款，实付为 0，同桌面开单），否则从学员钱包扣付（退货则退回钱包），返回账单号
            /// </summary>
            public static long InsertBillTran(bool IsSell, long BillID, int StudentID, string DateAndTime, decimal Pay, decimal Discount, decimal Payables, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, bool Paid, string PayMethodName, DataTable dataCurrent)
            {
                // The item table is given the framework columns before BillManager sees it.
                ItemColumns(IsSell, dataCurrent);
                // When the bill is not paid now, the wallet method is used. A paid bill with no
                // method name gets ID 0. Otherwise the ID is looked up by name.
                int PayMethodID = !Paid ? (int)PaymentMethods.钱包支付 : string.IsNullOrEmpty(PayMethodName) ? 0 : Payment.PayMethodID(PayMethodName);
                // The 微信 and 免费 methods record 0 as paid; every other method records the full
                // Payables. When the bill is not paid now, the method name stored is "钱包".
                BillManager.InsertBillTran(IsSell, BillID, StudentID, DateAndTime, Pay, Discount, Payables, PayMethodID == (int)PaymentMethods.微信 || PayMethodID == (int)PaymentMethods.免费 ? 0 : Payables, 0, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, PayMethodID, Paid ? PayMethodName : "钱包", dataCurrent);
                // BillID is chosen by the caller and returned as given.
                return BillID;
            }

            /// <summary>
            /// 修改账单（BillManager.UpdateBillTran）：总额、优惠、实付；应付为总额＋优惠（优惠为负数），退货单的应付为实退（同前台退货单与 InsertBillTran），付款方式不变
            /// </summary>
            public static bool UpdateBillTran(bool IsSell, string DateAndTime, decimal Pay, decimal Discount, decimal ThenPaid, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, long BillID, DataTable dataCurrent)
            {
                // The stored payment method is read so that it can be passed back unchanged.
                List<object> pm = getValues("Select PayMethodID, PayMethodName from Bill where BillID = @BillID", true, Param("@BillID", OleDbType.BigInt, BillID));
                // A missing bill gives method ID 0 and an empty name, and the update still goes
                // ahead.
                int PayMethodID = pm != null && pm.Count > 0 ? Convert.ToInt32(pm[0]) : 0;
                // A DBNull name becomes an empty string through ToString.
                string PayMethodName = pm != null && pm.Count > 1 ? pm[1].ToString() : "";
                ItemColumns(IsSell, dataCurrent);
                // For a sale, the amount payable is Pay + Discount; for example, 500 + (−50) gives
                // 450. For a return, ThenPaid is used as the amount payable.
                return BillManager.UpdateBillTran(IsSell, DateAndTime, Pay, Discount, IsSell ? Pay + Discount : ThenPaid, ThenPaid, 0, PayMethodID, PayMethodName, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, dataCurrent);
            }

            /// <summary>
            /// 开单页自建的明细表（商品库存记在 StoCommodityID）补上账单框架（DataFrameworks）中它没有的列：
            /// ServiceID 即 StoCommodityID，KeyID 为 0，其余为空
            /// </summary>
            private static void ItemColumns(bool IsSell, DataTable dataCurrent)
            {
                // A table that already has ServiceID came from GetBillItems (the edit path), so no
                // framework columns are added to it.
                if (dataCurrent.Columns.Contains("ServiceID"))
                {
                    // 改单时的明细（GetBillItems）已有 ServiceID：页上新增的商品行只填了 StoCommodityID
                    if (dataCurrent.Columns.Contains("StoCommodityID"))
                        foreach (DataRow dr in dataCurrent.Select("ServiceID is null and StoCommodityID is not null")) dr["ServiceID"] = dr["StoCommodityID"];
                    return;
                }
                // A sale uses the sell framework and a return uses the return framework, so the
                // two kinds of bill may end up with different columns.
                foreach (DataColumn col in (IsSell ? DataFrameworks.BillSellFramework() : DataFrameworks.BillOutFramework()).Columns)
                {
                    if (!dataCurrent.Columns.Contains(col.ColumnName))
                    {
                        // The third argument is a DataColumn expression. ServiceID becomes a
                        // computed column that mirrors StoCommodityID, and KeyID always reads 0.
                        // An empty expression leaves an ordinary column whose values start as
                        // DBNull.
                        dataCurrent.Columns.Add(col.ColumnName, col.DataType, col.ColumnName == "ServiceID" && dataCurrent.Columns.Contains("StoCommodityID") ? "StoCommodityID" : col.ColumnName == "KeyID" ? "0" : "");
                    }
                }
            }

            /// <summary>
            /// 删除账单（BillManager.DeleteBillTran）
            /// </summary>
            public static bool DeleteBillTran(long BillID)
            {
                return BillManager.DeleteBillTran(BillID);
            }

            /// <summary>
            /// 增加账单的打印次数
            /// </summary>
            public static void PrintCount(int Increment, long BillID)
            {
                // The increment is done inside the UPDATE statement, with no read first. A BillID
                // that does not exist changes nothing.
                exc("Update Bill set PrintCount = PrintCount + @Increment where BillID = @BillID",
                    Param("@Increment", OleDbType.Integer, Increment), Param("@BillID", OleDbType.BigInt, BillID));
            }

            /// <summary>
            /// 切换某类产品（商品为 8）消费明细的发放状态：未发（0）与已发（1）互换，已退的不变
            /// </summary>
            public static void BillItemState(int BillItemID, int ProductType)
            {
                // 1 − ServiceState swaps 0 and 1. Items in any other state, or of a different
                // ProductType, match no row and are left as they are.
                exc("Update BillItem set ServiceState = 1 - ServiceState where BillItemID = @BillItemID and ProductType = @ProductType and ServiceState in (0, 1)",
                    Param("@BillItemID", OleDbType.Integer, BillItemID), Param("@ProductType", OleDbType.Integer, ProductType));
            }

            /// <summary>
            /// 设置消费明细的续报标志
            /// </summary>
            public static bool UpdateContinueReg(int ContinueReg, int BillItemID)
            {
                // Returns false when no row has that BillItemID.
                return exc("Update BillItem set ContinueReg = @ContinueReg where BillItemID = @BillItemID",
                    Param("@ContinueReg", OleDbType.Integer, ContinueReg), Param("@BillItemID", OleDbType.Integer, BillItemID)) > 0;
            }
        }
        #endregion
    }
}
