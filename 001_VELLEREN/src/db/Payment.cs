/*
 * Wraps the Payment table of student receipts and payments. Read methods query it directly, while
 * insert, update and delete resolve the payment method name to its ID and then hand off to
 * PaymentManager. PayMethodID is the shared step that maps a name to an ID, falling back to the
 * wallet method for types without a payment method. PrintCount adjusts a single counter column in
 * place.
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
        #region 收支
        /// <summary>
        /// 学员收支（钱包）表
        /// </summary>
        public class Payment
        {
            /// <summary>
            /// 付款方式名称对应的编号；不经收款方式的类型（借款、赠送等，名称为空）记为钱包 2
            /// </summary>
            internal static int PayMethodID(string PayMethodName)
            {
                // Empty or null names skip the lookup and use the wallet value of PaymentMethods.
                if (string.IsNullOrEmpty(PayMethodName)) return (int)PaymentMethods.钱包支付;
                return getInt("Select PayMethodID from PayMethod where PayMethodName = @PayMethodName", true, Param("@PayMethodName", OleDbType.VarWChar, 50, PayMethodName ?? ""));
            }

            /// <summary>
            /// 校区期间内的收款（交费与退费，与当日收款 dz_FeeDay 相同；校区为 0 时不限）
            /// </summary>
            public static DataTable GetPayment(string StartDate, string EndDate, int SchoolID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // Both dates go through DateTime.Parse, which throws on text it cannot read. The
                // range is inclusive at both ends and is used exactly as parsed, with no day added
                // to EndDate.
                ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, DateTime.Parse(StartDate)));
                ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, DateTime.Parse(EndDate)));
                string sql = "Select * from Payment where PaymentTypeID in (1,2) and DateAndTime >= @StartDate and DateAndTime <= @EndDate";
                if (SchoolID > 0) { sql += " and PostSchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                return Query(sql + " order by DateAndTime", ps.ToArray());
            }

            /// <summary>
            /// 学员的收支，新的在前
            /// </summary>
            public static DataTable GetPayments(int StudentID)
            {
                return Query("Select * from Payment where StudentID = @StudentID order by DateAndTime desc, PaymentID desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 登记收支（PaymentManager.InsertPaymentTran），返回收支编号
            /// </summary>
            public static int InsertPaymentTran(int StudentID, string StudentName, int PaymentTypeID, string PaymentTypeName, string PayMethodName, decimal PayMoney, string DateAndTime, string Remark, object CreditExpiration, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                // The 0 and PaymentCreateType.默认 arguments are fixed here, so callers of this
                // wrapper cannot set them.
                return PaymentManager.InsertPaymentTran(StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID(PayMethodName), PayMethodName, PayMoney, DateAndTime, Remark, CreditExpiration, PostSchoolID, PostSchoolName, UserID, TrueName, 0, PaymentCreateType.默认);
            }

            /// <summary>
            /// 修改收支（PaymentManager.UpdatePaymentTran）；信用到期日为空时为 DBNull；
            /// 没有收款方式名称时（借款、赠送等行的收款方式列表不可改，没有选项）保留原收款方式
            /// </summary>
            public static bool UpdatePaymentTran(decimal PayMoney, string PayMethodName, string DateAndTime, string Remark, string CreditExpiration, int PostSchoolID, string PostSchoolName, bool editLock, int PaymentID)
            {
                // The current method is read first so that an empty name can keep it.
                List<object> old = getValues("Select PayMethodID, PayMethodName from Payment where PaymentID = @PaymentID", true, Param("@PaymentID", OleDbType.Integer, PaymentID));
                // Keeping the method needs both old values. When they are not returned, an empty
                // name falls through to PayMethodID and becomes the wallet method.
                bool keep = string.IsNullOrEmpty(PayMethodName) && old.Count == 2;
                // For example, with an empty PayMethodName and the row found, the stored
                // PayMethodID and PayMethodName are passed back unchanged, while any non-empty
                // name is looked up again.
                return PaymentManager.UpdatePaymentTran(PayMoney, keep ? Convert.ToInt32(old[0]) : PayMethodID(PayMethodName), keep ? Convert.ToString(old[1]) : PayMethodName, DateAndTime, Remark, string.IsNullOrEmpty(CreditExpiration) ? (object)DBNull.Value : CreditExpiration, PostSchoolID, PostSchoolName, editLock, PaymentID);
            }

            /// <summary>
            /// 删除收支（PaymentManager.DeletePaymentTran）
            /// </summary>
            public static bool DeletePaymentTran(int PaymentID)
            {
                // The student ID is fetched from the payment row first, because
                // PaymentManager.DeletePaymentTran takes it together with the PaymentID.
                return PaymentManager.DeletePaymentTran(Convert.ToInt32(GetValue("Payment", "StudentID", "PaymentID", PaymentID)), PaymentID);
            }

            /// <summary>
            /// 增加收据的打印次数
            /// </summary>
            public static void PrintCount(int Increment, int PaymentID)
            {
                // The addition happens in the SQL itself, so repeated calls each add their
                // increment to the stored count instead of overwriting it. A negative Increment
                // lowers the count.
                exc("Update Payment set PrintCount = PrintCount + @Increment where PaymentID = @PaymentID",
                    Param("@Increment", OleDbType.Integer, Increment), Param("@PaymentID", OleDbType.Integer, PaymentID));
            }
        }
        #endregion
    }
}
