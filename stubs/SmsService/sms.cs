// 替身：厂商的短信网关 SOAP 服务（001 的 Web 引用 smsInterface）在本机不可得。此类只含 001 调用的成员，
// 以源码编入 001。它不连任何服务器：没有网关便发不出、收不到短信，也没有余额——
// 发送返回结果码 0（未发送，SMSSend 记一次错误），读取返回空表，余额为 0，模板列表返回错误。
using System;
using System.Data;

namespace VELLEREN.smsInterface
{
    /// <summary>
    /// 短信网关的客户端（替身）
    /// </summary>
    public class sms : IDisposable
    {
        /// <summary>
        /// 网关地址（设置 smsServiceUrl）；替身只记下，不连接
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 网关不可用时的回答：结果码 0 与三项计数 0
        /// </summary>
        private const string NotSent = "0,0,0,0";

        /// <summary>
        /// 发送普通短信，返回“结果码,计数1,计数2,计数3”；替身未发送，结果码为 0
        /// </summary>
        public string SendSMS2013(string account, string password, string content, string targetNo, string dateAndTime, int maxLength,
            int clientID, int userID, int dataLevel, int userLevel, int batchAmount, int eventID, int schoolID)
        {
            return NotSent;
        }

        /// <summary>
        /// 按事件模板发送短信，返回同 SendSMS2013；替身未发送，结果码为 0
        /// </summary>
        public string EventSMS(string account, string password, string content, string targetNo, string dateAndTime,
            int clientID, int userID, int eventID, int dataLevel, int userLevel, int schoolID)
        {
            return NotSent;
        }

        /// <summary>
        /// 读取回复的短信（列：SMSID、strMobile、Msg、RepTime、ClientID、UserID）；替身没有收到任何短信
        /// </summary>
        public DataTable Reading(string account, string password, int count, int userID)
        {
            DataTable dt = new DataTable("Reading");
            dt.Columns.Add("SMSID", typeof(int));
            dt.Columns.Add("strMobile", typeof(string));
            dt.Columns.Add("Msg", typeof(string));
            dt.Columns.Add("RepTime", typeof(string));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("UserID", typeof(int));
            return dt;
        }

        /// <summary>
        /// 标记已读取的短信（编号以逗号分隔）；替身没有可标记的短信
        /// </summary>
        public void ReadAfter(string account, string password, string smsIDs)
        {
        }

        /// <summary>
        /// 短信余额（条）；替身没有账户，余额为 0
        /// </summary>
        public int GetBalance(string account, string password)
        {
            return 0;
        }

        /// <summary>
        /// 厂商公众号的绑定列表（列：cid）；替身没有绑定
        /// </summary>
        public DataTable GetWXYBinds(string account, string password, int type)
        {
            DataTable dt = new DataTable("Binds");
            dt.Columns.Add("cid", typeof(int));
            return dt;
        }

        /// <summary>
        /// 厂商公众号的模板消息列表；替身返回错误
        /// </summary>
        public ResponseTemplateList GetTimelates()
        {
            ResponseTemplateList r = new ResponseTemplateList();
            r.errcode = -1;
            r.errmsg = "短信网关不可用";
            return r;
        }

        /// <summary>
        /// 释放客户端
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 模板消息列表
    /// </summary>
    public class ResponseTemplateList
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
        public item[] template_list { get; set; }
    }

    /// <summary>
    /// 模板消息
    /// </summary>
    public class item
    {
        public string template_id { get; set; }
        public string title { get; set; }
        public string primary_industry { get; set; }
        public string deputy_industry { get; set; }
        public string content { get; set; }
        public string example { get; set; }
    }
}
