/*
 * Stores and deletes replies downloaded from the SMS platform in SmsReceive, and works out who
 * sent a reply by looking back through SendLog. GetPhoneSource and GetMobileTelSource both run
 * Fill on a fresh object and differ only in the type they return. InsertSmsReceiveTran runs the
 * lookup before its insert, so the stored ClientID and ClientName come from the log when the
 * number is found there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 收到的短信
        /// <summary>
        /// 从短信平台下载的回复短信（SmsReceive）：Mobile 为回复的手机号，ClientID、ClientName 为原短信的接收人，
        /// UserID 为原短信的发送员工
        /// </summary>
        public class SMSReceive
        {
            /// <summary>
            /// 回复短信的来源（发给该手机号的短信的接收人）
            /// </summary>
            public class PhoneSource
            {
                /// <summary>
                /// 接收人编号，找不到时为 0
                /// </summary>
                public int ClientID;
                /// <summary>
                /// 接收人姓名，找不到时为空
                /// </summary>
                public string ClientName = "";
            }

            /// <summary>
            /// 回复短信的来源（同 PhoneSource）
            /// </summary>
            public class MobileTelSource : PhoneSource
            {
            }

            /// <summary>
            /// 按手机号与接收人编号在发送记录中找接收人：先找同一接收人，再找最近发往该号码的一条
            /// </summary>
            public static PhoneSource GetPhoneSource(string Mobile, int ClientID)
            {
                PhoneSource ps = new PhoneSource();
                Fill(ps, Mobile, ClientID);
                return ps;
            }

            /// <summary>
            /// 按手机号与接收人编号在发送记录中找接收人（同 GetPhoneSource）
            /// </summary>
            public static MobileTelSource GetMobileTelSource(string Mobile, int ClientID)
            {
                MobileTelSource ms = new MobileTelSource();
                Fill(ms, Mobile, ClientID);
                return ms;
            }

            /// <summary>
            /// Tries the exact recipient first, then falls back to whoever most recently got a
            /// message at this number; the highest SendLogID counts as most recent. When neither
            /// query finds a row, ps keeps ClientID 0 and an empty ClientName.
            /// </summary>
            private static void Fill(PhoneSource ps, string Mobile, int ClientID)
            {
                List<object> row = getValues("Select top 1 ClientID, ClientName from SendLog where TargetNo = @TargetNo and ClientID = @ClientID order by SendLogID desc", true,
                    Param("@TargetNo", OleDbType.VarWChar, Mobile), Param("@ClientID", OleDbType.Integer, ClientID));
                // A null or empty first result means this ClientID never received a message at
                // this number, so the recipient filter is dropped.
                if (row == null || row.Count == 0)
                {
                    row = getValues("Select top 1 ClientID, ClientName from SendLog where TargetNo = @TargetNo order by SendLogID desc", true,
                        Param("@TargetNo", OleDbType.VarWChar, Mobile));
                }
                // Both columns must be present before either field is set. A database null name
                // becomes empty text.
                if (row != null && row.Count > 1)
                {
                    ps.ClientID = Convert.ToInt32(row[0]);
                    ps.ClientName = row[1] == null || row[1] == DBNull.Value ? "" : row[1].ToString();
                }
            }

            /// <summary>
            /// 取一条收到的短信
            /// </summary>
            public static DataTable GetSmsReceive(int SMSID)
            {
                return Query("Select * from SmsReceive where SMSID = @SMSID", Param("@SMSID", OleDbType.Integer, SMSID));
            }

            /// <summary>
            /// 保存一条下载的回复短信，并记下原短信的接收人
            /// </summary>
            public static void InsertSmsReceiveTran(string Mobile, string Msg, string RepTime, int ClientID, int UserID)
            {
                PhoneSource ps = GetPhoneSource(Mobile, ClientID);
                // Example: if the log has no row for the number, ps.ClientID is 0, so the caller's
                // ClientID is stored with an empty ClientName. If the log finds client 12, then 12
                // and its logged name are stored instead.
                RunTran(Comm => InsertRow(Comm, "SmsReceive", "Mobile,Msg,RepTime,ClientID,ClientName,UserID,DateAndTime",
                    Mobile, Msg, RepTime, ps.ClientID > 0 ? ps.ClientID : ClientID, ps.ClientName, UserID, DateTime.Now));
            }

            /// <summary>
            /// 删除一条收到的短信
            /// </summary>
            public static void DeleteSmsReceiveTran(int SMSID)
            {
                RunTran(Comm => exc(Comm, "Delete from SmsReceive where SMSID = @SMSID", true, Param("@SMSID", OleDbType.Integer, SMSID)));
            }

            /// <summary>
            /// 删除全部收到的短信
            /// </summary>
            public static void DeleteSmsReceivesTran()
            {
                // With no condition, this clears the received messages of every staff member.
                RunTran(Comm => exc(Comm, "Delete from SmsReceive", true));
            }

            /// <summary>
            /// 删除某员工收到的全部短信
            /// </summary>
            public static void DeleteSmsReceivesTran(int UserID)
            {
                RunTran(Comm => exc(Comm, "Delete from SmsReceive where UserID = @UserID", true, Param("@UserID", OleDbType.Integer, UserID)));
            }
        }
        #endregion
    }
}
