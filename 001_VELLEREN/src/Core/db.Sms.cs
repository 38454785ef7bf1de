using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 短信队列（Sending）与发送记录（SendLog）中短信时钟 SMSSend 与短信接口用到的成员。
    /// 这两个表类的其余成员在 db 表类的文件中（partial）。
    /// </summary>
    public partial class db
    {
        public partial class Sending
        {
            /// <summary>
            /// 取已到发送时间的待发短信，按编号先后，最多 Amount 条
            /// </summary>
            public static DataTable GetSendings(int Amount)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = "select top " + Math.Max(1, Amount) + " * from Sending where DateAndTime <= @Now order by smsID";
                    Comm.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value = cDateTime.Now;
                    DataTable dt = new DataTable("Sending");
                    new OleDbDataAdapter(Comm).Fill(dt);
                    return dt;
                }
            }
        }

        public partial class SMSAPI
        {
            /// <summary>
            /// 写入发送记录并从队列中删去这条短信
            /// </summary>
            /// <param name="Result">1 成功，0 失败</param>
            /// <param name="ErrorNum">失败时为网关的错误码，成功时为 1</param>
            /// <param name="ReturnValue1">网关回答的第二项</param>
            /// <param name="ReturnValue2">网关回答的第三项</param>
            /// <param name="ReturnValue3">网关回答的第四项</param>
            public static void InsertSendLogTran(int smsID, int ClientID, string ClientName, string TargetNo, string Content, int Result, int ErrorNum,
                int DataLevel, int UserLevel, int BatchAmount, int UserID, string TrueName, int SchoolID,
                int ReturnValue1, int ReturnValue2, int ReturnValue3, int EventID)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        Comm.CommandText = "insert into SendLog (smsID, ClientID, ClientName, TargetNo, Content, Result, ErrorNum, DataLevel, UserLevel, BatchAmount, UserID, TrueName, SchoolID, ReturnValue1, ReturnValue2, ReturnValue3, EventID, SendTime) "
                            + "values (@smsID, @ClientID, @ClientName, @TargetNo, @Content, @Result, @ErrorNum, @DataLevel, @UserLevel, @BatchAmount, @UserID, @TrueName, @SchoolID, @ReturnValue1, @ReturnValue2, @ReturnValue3, @EventID, @SendTime)";
                        Comm.Parameters.Add("@smsID", OleDbType.Integer).Value = smsID;
                        Comm.Parameters.Add("@ClientID", OleDbType.Integer).Value = ClientID;
                        Comm.Parameters.Add("@ClientName", OleDbType.VarWChar).Value = ClientName ?? "";
                        Comm.Parameters.Add("@TargetNo", OleDbType.VarWChar).Value = TargetNo ?? "";
                        Comm.Parameters.Add("@Content", OleDbType.VarWChar).Value = Content ?? "";
                        Comm.Parameters.Add("@Result", OleDbType.Integer).Value = Result;
                        Comm.Parameters.Add("@ErrorNum", OleDbType.Integer).Value = ErrorNum;
                        Comm.Parameters.Add("@DataLevel", OleDbType.Integer).Value = DataLevel;
                        Comm.Parameters.Add("@UserLevel", OleDbType.Integer).Value = UserLevel;
                        Comm.Parameters.Add("@BatchAmount", OleDbType.Integer).Value = BatchAmount;
                        Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                        Comm.Parameters.Add("@TrueName", OleDbType.VarWChar).Value = TrueName ?? "";
                        Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                        Comm.Parameters.Add("@ReturnValue1", OleDbType.Integer).Value = ReturnValue1;
                        Comm.Parameters.Add("@ReturnValue2", OleDbType.Integer).Value = ReturnValue2;
                        Comm.Parameters.Add("@ReturnValue3", OleDbType.Integer).Value = ReturnValue3;
                        Comm.Parameters.Add("@EventID", OleDbType.Integer).Value = EventID;
                        Comm.Parameters.Add("@SendTime", OleDbType.DBTimeStamp).Value = cDateTime.Now;
                        Comm.ExecuteNonQuery();

                        Comm.Parameters.Clear();
                        Comm.CommandText = "delete from Sending where smsID = @smsID";
                        Comm.Parameters.Add("@smsID", OleDbType.Integer).Value = smsID;
                        Comm.ExecuteNonQuery();

                        Tran.Commit();
                    }
                    catch
                    {
                        Tran.Rollback();
                        throw;
                    }
                }
            }

            /// <summary>
            /// 由发送端报告结果：按队列中的这条短信写入发送记录并删去它
            /// </summary>
            public static void InsertSendLogTran(int smsID, bool Success, int ErrorNum)
            {
                DataTable dt = getDT("select * from Sending where smsID = @smsID", false, true, Param("@smsID", OleDbType.Integer, smsID));
                if (dt == null || dt.Rows.Count == 0) return;
                DataRow Row = dt.Rows[0];
                InsertSendLogTran(smsID, swq.Tools.GetInt(Row["ClientID"]), Convert.ToString(Row["ClientName"]), Convert.ToString(Row["TargetNo"]), Convert.ToString(Row["Content"]),
                    Success ? 1 : 0, Success ? 1 : ErrorNum, swq.Tools.GetInt(Row["DataLevel"]), swq.Tools.GetInt(Row["UserLevel"]), swq.Tools.GetInt(Row["BatchAmount"]),
                    swq.Tools.GetInt(Row["UserID"]), Convert.ToString(Row["TrueName"]), swq.Tools.GetInt(Row["SchoolID"]), 0, 0, 0, swq.Tools.GetInt(Row["EventID"]));
            }

            /// <summary>
            /// 发送失败：错误次数加一并记下错误码（三次以上的短信不再发送，转入失败记录）
            /// </summary>
            public static void accErrors(int smsID, int ErrorNum)
            {
                exc("update Sending set Errors = Errors + 1, ErrorNum = @ErrorNum where smsID = @smsID", true,
                    Param("@ErrorNum", OleDbType.Integer, ErrorNum),
                    Param("@smsID", OleDbType.Integer, smsID));
            }
        }
    }
}
