/*
 * Produces the page a print client displays for a report. The two public overloads only choose who
 * is recorded as printing: a logged-in user, or "系统" with user ID 0 when a school prints. The
 * private overload loads and checks the report row, picks the stylesheet text, fetches the data
 * set for KeyID, and calls Transform. Every expected failure is returned as markup that starts
 * with <error/> instead of being thrown, so callers always get a string.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using System.Xml.Xsl;

namespace VELLEREN
{
    /// <summary>
    /// 打印报表的内容：读报表的 XSL 与数据集，转换为打印客户端读取的报表页（Report/getxml.ashx 与 webapi/Print.asmx 使用）
    /// </summary>
    public static class PrintXML
    {
        #region 获取报表内容

        /// <summary>
        /// 以登录用户的身份生成报表内容
        /// </summary>
        /// <param name="ReportID">报表编号</param>
        /// <param name="KeyID">数据集的参数（单据编号等）</param>
        /// <param name="User">打印的用户</param>
        public static string GetReportContent(int ReportID, string KeyID, swq.UserInfo User)
        {
            return GetReportContent(ReportID, KeyID, User.TrueName, User.UserID, User.SchoolName, User.SchoolID);
        }

        /// <summary>
        /// 以校区登录（打印客户端）的身份生成报表内容，打印人为“系统”
        /// </summary>
        /// <param name="ReportID">报表编号</param>
        /// <param name="KeyID">数据集的参数（单据编号等）</param>
        /// <param name="SchoolID">校区编号</param>
        /// <param name="SchoolName">校区名称</param>
        public static string GetReportContent(int ReportID, string KeyID, int SchoolID, string SchoolName)
        {
            // The user ID is 0 here, so the stylesheet sees PrintUserID as 0 for this kind of
            // print.
            return GetReportContent(ReportID, KeyID, "系统", 0, SchoolName, SchoolID);
        }

        private static string GetReportContent(int ReportID, string KeyID, string TrueName, int UserID, string SchoolName, int SchoolID)
        {
            DataTable dt = db.Report.GetReport(ReportID);
            // Exactly one row is required. No row and duplicate rows both give the missing-report
            // message.
            if (dt.Rows.Count != 1)
            {
                return ErrorMsg("报表不存在。", "没有编号为 " + ReportID + " 的报表。");
            }
            // Only LockState 1 can be printed. Any other value returns the disabled message.
            if ((int)dt.Rows[0]["LockState"] != 1)
            {
                return ErrorMsg("报表已禁用。", "当前报表已被禁用，请联系管理员。");
            }
            string xslName = string.Format("sys_Report_{0}.xsl", ReportID);
            // A sys_Report_{ReportID}.xsl file that ReportClass can find takes precedence over the
            // Content column. For example, report 7 uses sys_Report_7.xsl.
            string reportText = ReportClass.ExistReport(xslName) ? ReportClass.GetReport(xslName) : dt.Rows[0]["Content"].ToString();
            // Only the data-set fetch and the transform are caught here. A failure in GetReport
            // above reaches the caller as an exception.
            try
            {
                DataSet ds = ReportClass.SWDataSet.GetDataSet((int)dt.Rows[0]["DataSetID"], KeyID);
                return Transform(ds, reportText, TrueName, UserID, SchoolName, SchoolID);
            }
            catch (Exception ex)
            {
                // XML errors can arrive directly or wrapped one level deep. When one is found, its
                // line and column are added to the message; these refer to the stylesheet text
                // after the token replacement in Transform.
                XmlException xmle = (ex as XmlException) ?? (ex.InnerException as XmlException);
                return ErrorMsg(xmle != null ? string.Format("{0}（第 {1} 行，第 {2} 列）", xmle.Message, xmle.LineNumber, xmle.LinePosition) : ex.Message, "报表 " + xslName + " 生成时发生错误。");
            }
        }

        #endregion

        #region 转换

        /// <summary>
        /// 以报表的 XSL 转换数据集，报表参数与 Report/GetPreview 相同
        /// </summary>
        private static string Transform(DataSet ds, string reportText, string TrueName, int UserID, string SchoolName, int SchoolID)
        {
            // Converts the $ tokens used in templates into XML before parsing. An existing "&amp;"
            // is first parked as "$amp;", then every remaining "&" is escaped, and the parked text
            // is restored last. So "a & b" becomes "a &amp; b", while "x &amp; y" comes out
            // unchanged. Any other entity typed literally is escaped too, so $lt$, $le$, $gt$,
            // $ge$, $eq$ and $ne$ are the way to write comparison operators.
            string s = reportText;
            s = s.Replace("&amp;", "$amp;");
            s = s.Replace("&", "&amp;");
            s = s.Replace("$lt;", "&lt;");
            s = s.Replace("$lt$", "&lt;");
            s = s.Replace("$le$", "&lt;=");
            s = s.Replace("$gt;", "&gt;");
            s = s.Replace("$gt$", "&gt;");
            s = s.Replace("$ge$", "&gt;=");
            s = s.Replace("$eq$", "=");
            s = s.Replace("$ne$", "!=");
            // This must come after the "&" escape above. Restoring earlier would turn the parked
            // "&amp;" into "&amp;amp;".
            s = s.Replace("$amp;", "&amp;");
            s = s.Replace("$nbsp;", "&amp;nbsp;");

            // The stylesheet is loaded with the default XsltSettings, so embedded script and the
            // document() function stay off.
            XslCompiledTransform xslt = new XslCompiledTransform();
            using (XmlReader xslReader = XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(s))))
            {
                xslt.Load(xslReader);
            }

            // Transform uses this resolver for external resources requested while the stylesheet
            // runs, and sends the process's default network credentials.
            XmlUrlResolver xr = new XmlUrlResolver();
            xr.Credentials = CredentialCache.DefaultCredentials;

            // All parameters are top-level xsl:param values with no namespace. Null settings are
            // passed as empty strings, ShowQRCode as "1" or "0", and the two IDs as numbers.
            XsltArgumentList argList = new XsltArgumentList();
            argList.AddParam("SystemName", "", swq.SystemName ?? "");
            argList.AddParam("SchoolName", "", swq.SchoolName ?? "");
            argList.AddParam("TitlePrefix", "", swq.PrintTitlePrefix ?? "");
            argList.AddParam("PrintNotes", "", swq.PrintNotes ?? "");
            argList.AddParam("SiteUrl", "", swq.SiteUrl ?? "");
            argList.AddParam("Email", "", swq.Email ?? "");
            argList.AddParam("Tel", "", swq.Tel ?? "");
            argList.AddParam("Fax", "", swq.Fax ?? "");
            argList.AddParam("Address", "", swq.Address ?? "");
            argList.AddParam("PostCode", "", swq.PostCode ?? "");
            argList.AddParam("CurrencySymbol", "", swq.CurrentCurrencySymbol ?? "");
            argList.AddParam("ShowQRCode", "", swq.ShowQRCode ? "1" : "0");
            argList.AddParam("PrintTrueName", "", TrueName ?? "");
            argList.AddParam("PrintUserID", "", UserID);
            argList.AddParam("PrintDateTime", "", cDateTime.Now.ToString());
            argList.AddParam("PrintSchoolName", "", SchoolName ?? "");
            argList.AddParam("PrintSchoolID", "", SchoolID);

            // One instance is registered under both URIs, so stylesheets can bind either
            // urn:MTString or urn:SWString and call the same functions.
            MTString mtstr = new MTString();
            argList.AddExtensionObject("urn:MTString", mtstr);
            argList.AddExtensionObject("urn:SWString", mtstr);

            StringWriter sw = new StringWriter();
            // The data is serialised with DataSet.GetXml, which has no schema, so templates match
            // on the data set and table element names.
            using (XmlReader dataReader = XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(ds.GetXml()))))
            using (XmlWriter xw = new XmlTextWriter(sw))
            {
                xslt.Transform(dataReader, argList, xw, xr);
            }
            // After the transform, "$[" and "]$" become angle brackets. This lets a template emit
            // raw markup that the XML writer would otherwise escape, so "$[br/]$" ends up as
            // "<br/>".
            return sw.ToString().Replace("$[", "<").Replace("]$", ">");
        }

        #endregion

        #region 出错信息

        /// <summary>
        /// 出错信息（以 &lt;error/&gt; 开头，打印客户端据此显示错误）
        /// </summary>
        private static string ErrorMsg(string errMsg, string remark)
        {
            // errMsg is HTML-encoded because it can carry exception text. remark and URLAuthority
            // are inserted as they are.
            string ss = "";
            ss += "<p style='font-size:13pt;color:#800000'><b><i>" + HttpUtility.HtmlEncode(errMsg) + "</i></b></p><br/>";
            ss += "<p><b>说明：</b>" + remark + "</p>";
            ss += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";
            return "<error/><body style='font-size:9pt'><br/>" + ss + "<br/></body>";
        }

        #endregion
    }
}
