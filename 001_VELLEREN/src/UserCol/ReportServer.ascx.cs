/*
 * Registers client functions that open report previews or list printing, and one-time startup
 * scripts that ask whether to print a bill or payment just saved. RegConfirm and RegListPrint
 * define named functions for later calls. The AskPrint path adds a script that runs as the page
 * loads, with an optional redirect that keeps the current StudentID. Each registration uses a
 * fixed key under this type, so a second call with the same key registers nothing new.
 */
using System;
using System.Web;
using System.Web.UI;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 打印方式
    /// </summary>
    public enum PrintType
    {
        /// <summary>
        /// 浏览器插件打印（cytania:// 协议）
        /// </summary>
        LocalBHO = 0,

        /// <summary>
        /// 本地打印程序（velleren:// 协议）
        /// </summary>
        LocalApp = 1
    }

    /// <summary>
    /// 打印服务：为页面注册打印单据、打印列表的脚本函数。
    /// 单据打印打开 Report/GetPreview.aspx?ReportID=…&amp;KeyID=…；列表打印经 Report/Photograph.aspx 交给本地打印程序。
    /// </summary>
    public partial class ReportServer : System.Web.UI.UserControl
    {
        /// <summary>
        /// 打印方式
        /// </summary>
        public PrintType PrintType
        {
            get { return ViewState["PrintType"] is PrintType ? (PrintType)ViewState["PrintType"] : PrintType.LocalBHO; }
            set { ViewState["PrintType"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 预览页地址（不含 KeyID 的值）
        /// </summary>
        private string PreviewUrl(int reportID)
        {
            // The KeyID value is left off so scripts can append an encoded id; report 3 gives
            // …/Report/GetPreview.aspx?ReportID=3&KeyID=.
            return ResolveUrl("~/Report/GetPreview.aspx") + "?ReportID=" + reportID + "&KeyID=";
        }

        private void AddScript(string key, string script, bool startup)
        {
            // Startup scripts run as the page loads, which the after-save prompts need; script
            // blocks only define functions for later calls.
            if (startup)
                Page.ClientScript.RegisterStartupScript(typeof(ReportServer), key, script, true);
            else
                Page.ClientScript.RegisterClientScriptBlock(typeof(ReportServer), key, script, true);
        }

        /// <summary>
        /// 注册询问后打印单据的函数：__mt_PrintConfirm(单号)
        /// </summary>
        public void RegConfirm(int reportID, string name)
        {
            AddScript("__mt_PrintConfirm", string.Format(
                "function __mt_PrintConfirm(id){{ if(confirm('是否打印{0}？')) window.open('{1}'+encodeURIComponent(id)); return false; }}",
                HttpUtility.JavaScriptStringEncode(name), HttpUtility.JavaScriptStringEncode(PreviewUrl(reportID))), false);
        }

        /// <summary>
        /// 注册打印列表的函数：__mt_ListPrint(报表号, 关键字, 文档类型)
        /// </summary>
        public void RegListPrint()
        {
            // PrintType is sent as its number, 0 or 1. A missing docType becomes 0 through
            // docType||0.
            AddScript("__mt_ListPrint", string.Format(
                "function __mt_ListPrint(reportID, keyID, docType){{ window.open('{0}?ReportID='+reportID+'&KeyID='+encodeURIComponent(keyID)+'&DocType='+(docType||0)+'&PrintType={1}'); return false; }}",
                HttpUtility.JavaScriptStringEncode(ResolveUrl("~/Report/Photograph.aspx")), (int)PrintType), false);
        }

        /// <summary>
        /// 录入单据后询问是否打印
        /// </summary>
        public void InputBillAfterAskPrint(int reportID, long billID, string name)
        {
            InputBillAfterAskPrint(reportID, billID, name, null);
        }

        /// <summary>
        /// 录入单据后询问是否打印，之后转到 url（为空则留在本页）
        /// </summary>
        public void InputBillAfterAskPrint(int reportID, long billID, string name, string url)
        {
            AskPrint("__mt_BillAfterAskPrint", reportID, billID.ToString(), name, url);
        }

        /// <summary>
        /// 录入充值单后询问是否打印，之后重新打开本页（列出刚录入的收支）
        /// </summary>
        public void InputPaymentAfterAskPrint(int reportID, int paymentID, string name)
        {
            // Passing the current path and query reloads this page after the prompt, so the new
            // payment appears in the list.
            InputPaymentAfterAskPrint(reportID, paymentID, name, Request.Url.PathAndQuery);
        }

        /// <summary>
        /// 录入充值单后询问是否打印，之后转到 url（为空则留在本页）
        /// </summary>
        public void InputPaymentAfterAskPrint(int reportID, int paymentID, string name, string url)
        {
            AskPrint("__mt_PaymentAfterAskPrint", reportID, paymentID.ToString(), name, url);
        }

        /// <summary>
        /// 询问打印后转到 url；调用的页面交来的地址都去掉了学号，这里接上本页的学号（StudentID；地址中已有时不接），转去的页面仍是这名学员的
        /// </summary>
        private void AskPrint(string key, int reportID, string keyID, string name, string url)
        {
            string student = Request.QueryString["StudentID"];
            // StudentID is appended only when all three hold: there is a target url, this request
            // has a StudentID, and the target's query lacks one. Example: Payment.aspx?Type=1 with
            // StudentID 42 becomes Payment.aspx?Type=1&StudentID=42.
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(student) && new QueryString(url.Contains("?") ? url.Substring(url.IndexOf('?')) : "").GetValue("StudentID") == "")
            {
                // The separator depends on how the url ends: none after a trailing & or ?, & when
                // a query already exists, otherwise ?.
                url += (url.EndsWith("&") || url.EndsWith("?") ? "" : url.Contains("?") ? "&" : "?") + "StudentID=" + HttpUtility.UrlEncode(student);
            }
            string go = string.IsNullOrEmpty(url) ? "" : string.Format("window.location.href='{0}';", HttpUtility.JavaScriptStringEncode(url));
            // keyID is appended to the preview address as it is; the numeric ids from the public
            // callers need no encoding. The redirect runs whether or not the user chooses to
            // print.
            AddScript(key, string.Format(
                "if(confirm('是否打印{0}？')) window.open('{1}{2}'); {3}",
                HttpUtility.JavaScriptStringEncode(name), HttpUtility.JavaScriptStringEncode(PreviewUrl(reportID)), keyID, go), true);
        }
    }
}
