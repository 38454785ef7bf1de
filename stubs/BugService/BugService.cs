// 替身：厂商的反馈与使用报告 SOAP 服务（001 的 Web 引用 BugService）的客户端，以源码编入 001，只含 001 调用的成员。
// 它像 Web 引用生成的代理那样以 SOAP 调用 Url 所指的服务；服务由 stubs/BugService/Server 的替身服务器在 127.0.0.1 上提供，
// 它把收到的反馈记入日志文件。地址取自设置 SWServiceURL（页面设置 Url）或 VELLEREN_BugService_BugService（默认）。
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace VELLEREN.BugService
{
    /// <summary>
    /// 反馈与使用报告服务的客户端（替身）
    /// </summary>
    [WebServiceBinding(Name = "BugServiceSoap", Namespace = "http://tempuri.org/")]
    [DesignerCategory("code")]
    public class BugService : SoapHttpClientProtocol
    {
        public BugService()
        {
            this.Url = global::VELLEREN.Properties.Settings.Default.VELLEREN_BugService_BugService;
        }

        /// <summary>
        /// 发送错误报告或留言，服务接受时返回空字符串，否则返回原因
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/InsertMessage", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string InsertMessage(string schoolName, string userID, string trueName, string softName, string versionType, int regMode, string content, string macCode)
        {
            object[] results = this.Invoke("InsertMessage", new object[] { schoolName, userID, trueName, softName, versionType, regMode, content, macCode });
            return (string)results[0];
        }

        /// <summary>
        /// 提交使用报告（反馈）
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/InsertUseReportTran", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void InsertUseReportTran(string reportName, string useReportType, string reportContent, string remark, string account, string password, string userInfo)
        {
            this.Invoke("InsertUseReportTran", new object[] { reportName, useReportType, reportContent, remark, account, password, userInfo });
        }
    }
}
