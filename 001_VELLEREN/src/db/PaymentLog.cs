/*
 * Records online payment orders and settles them once the payment platform reports success. An
 * order is inserted as pending. ReturnPaymentTran then reads the order joined to the student's
 * school and posts the fee through PaymentManager: against the bill when BillID is above zero,
 * otherwise as an ordinary payment. Only after that does it mark the order paid, with the
 * platform's trade number and buyer. The pending-state check is what stops a repeated success
 * notice from posting the fee a second time.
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
        #region 在线支付记录
        /// <summary>
        /// 学员在线支付的订单（PaymentLog）：PaymentLogID 为订单号；支付平台通知成功后按订单给学员交费
        /// （BillID 大于 0 时交该消费单，否则充值到钱包），再把订单记为已支付
        /// </summary>
        public class PaymentLog
        {
            /// <summary>
            /// 订单状态
            /// </summary>
            public enum State
            {
                /// <summary>
                /// 已向支付平台发起支付，尚未收到成功通知
                /// </summary>
                请求ALI支付 = 0,
                /// <summary>
                /// 已支付并已交费
                /// </summary>
                支付成功 = 1
            }

            /// <summary>
            /// 记下发起的支付订单；PayType 1 为微信支付，其它为支付宝
            /// </summary>
            public static void InsertPaymentLogTran(string PaymentLogID, decimal Money, int StudentID, string StudentName, int PayType, long BillID)
            {
                // Every new order starts pending (PayState 0) and is stamped with the current
                // time. BillID is stored as given, and its sign later decides how
                // ReturnPaymentTran posts the money.
                RunTran(Comm => InsertRow(Comm, "PaymentLog", "PaymentLogID,Money,StudentID,StudentName,PayType,BillID,PayState,DateAndTime",
                    PaymentLogID, Money, StudentID, StudentName, PayType, BillID, (int)State.请求ALI支付, DateTime.Now));
            }

            /// <summary>
            /// 订单状态；没有该订单时为 -1
            /// </summary>
            public static State PayState(string PaymentLogID)
            {
                List<object> r = getValues("Select PayState from PaymentLog where PaymentLogID = @PaymentLogID", true, Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID));
                // When no row exists the result is -1, which matches neither enum member, so a
                // caller comparing against 支付成功 or 请求ALI支付 sees an unknown order as neither.
                return r.Count == 0 ? (State)(-1) : (State)Convert.ToInt32(r[0]);
            }

            /// <summary>
            /// 取一个订单（PayState 为 State 的值）
            /// </summary>
            public static DataTable GetPaymentLog(string PaymentLogID)
            {
                return Query("Select * from PaymentLog where PaymentLogID = @PaymentLogID", Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID));
            }

            /// <summary>
            /// 订单学员所在的校区
            /// </summary>
            public static int GetPaymentLogSchoolID(string PaymentLogID)
            {
                // The join goes through Student, so the school returned is the student's school at
                // the time of the call.
                return getInt("Select Student.SchoolID from PaymentLog, Student where PaymentLog.StudentID = Student.StudentID and PaymentLog.PaymentLogID = @PaymentLogID", true,
                    Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID));
            }

            /// <summary>
            /// 支付成功：给学员交费（经 PaymentManager），再记下支付平台的交易号与买家，订单记为已支付；已支付的订单不再处理
            /// </summary>
            public static void ReturnPaymentTran(string PaymentLogID, string Body, string Buyer, string TradeNo)
            {
                DataTable dt = Query("Select PaymentLog.*, Student.SchoolID, Student.SchoolName from PaymentLog, Student where PaymentLog.StudentID = Student.StudentID and PaymentLog.PaymentLogID = @PaymentLogID",
                    Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID));
                // Unknown orders and orders that are no longer pending return without doing
                // anything, so a second success notice for the same order posts nothing.
                if (dt.Rows.Count == 0 || Convert.ToInt32(dt.Rows[0]["PayState"]) != (int)State.请求ALI支付) return;
                DataRow dr = dt.Rows[0];
                // PayType 1 maps to pay method 3 with the default name 微信; any other PayType maps
                // to 4 with 支付宝.
                int PayMethodID = Convert.ToInt32(dr["PayType"]) == 1 ? 3 : 4;
                string PayMethodName = PayMethodID == 3 ? "微信" : "支付宝";
                // Rows.Find searches by the cached table's primary key; when no method row is
                // found, the default name above is kept.
                DataRow method = swq.Cache.GetPayMethod().Rows.Find(PayMethodID);
                if (method != null) PayMethodName = (string)method["PayMethodName"];
                int StudentID = (int)dr["StudentID"];
                string StudentName = dr["StudentName"].ToString();
                decimal Money = Convert.ToDecimal(dr["Money"]);
                long BillID = Convert.ToInt64(dr["BillID"]);
                int SchoolID = Convert.ToInt32(dr["SchoolID"]);
                string SchoolName = dr["SchoolName"].ToString();
                // For example, Body "Fee", method name 微信 and TradeNo "T9" give the remark
                // "Fee_微信：T9".
                string Remark = Body + "_" + PayMethodName + "：" + TradeNo;
                // 无人操作：如学员自助开单（StuBuyManager）记在系统管理员（工号 1）名下；工号 0 不存在，交费被拒
                string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
                // A BillID above zero pays that bill as 消费单; zero or less posts an ordinary
                // payment with bill 0 and 默认 instead.
                if (BillID > 0)
                {
                    PaymentManager.GoPaymentTran(StudentID, StudentName, 1, "交费", PayMethodID, PayMethodName, Money, DateTime.Now.ToString(), Remark, DBNull.Value,
                        SchoolID, SchoolName, 1, TrueName, BillID, PaymentCreateType.消费单);
                }
                else
                {
                    PaymentManager.InsertPaymentTran(StudentID, StudentName, 1, "交费", PayMethodID, PayMethodName, Money, DateTime.Now.ToString(), Remark, DBNull.Value,
                        SchoolID, SchoolName, 1, TrueName, 0, PaymentCreateType.默认);
                }
                // The order is marked paid only after the payment call has returned; if that call
                // throws, this update is not reached and the order stays pending. A null Body,
                // Buyer or TradeNo is stored as an empty string.
                RunTran(Comm => exc(Comm, "Update PaymentLog set PayState = @PayState, Body = @Body, Buyer = @Buyer, TradeNo = @TradeNo, PayTime = @PayTime where PaymentLogID = @PaymentLogID", true,
                    Param("@PayState", OleDbType.Integer, (int)State.支付成功), Param("@Body", OleDbType.VarWChar, Body ?? ""), Param("@Buyer", OleDbType.VarWChar, Buyer ?? ""),
                    Param("@TradeNo", OleDbType.VarWChar, TradeNo ?? ""), Param("@PayTime", OleDbType.DBTimeStamp, DateTime.Now), Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID)));
            }

            /// <summary>
            /// 删除订单记录
            /// </summary>
            public static void DeletePaymentLogTran(string PaymentLogID)
            {
                // Only the order row is removed; any payment already posted for it is left as it
                // is.
                RunTran(Comm => exc(Comm, "Delete from PaymentLog where PaymentLogID = @PaymentLogID", true, Param("@PaymentLogID", OleDbType.VarWChar, PaymentLogID)));
            }
        }
        #endregion
    }
}
