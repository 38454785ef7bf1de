/*
 * Renders a stored report for preview or printing. It checks login, the print-file permission, the
 * report's own read rules and its lock state. It then loads an XSL template and the report's data
 * set and transforms the data set's XML with that template. Without the print query value, the
 * first output page is rendered to a bitmap and returned. With it, the HTML is queued for printing
 * and print counts are updated for the bill and payment reports. Any failure is caught and
 * returned as an HTML error page built by XSLError.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Xsl;
using NorvoVio;
using System.Data.SqlClient;
using System.Net;
using System.Data;
using System.Data.OleDb;
using VELLEREN.UserCol;
namespace VELLEREN.Report
{
    public partial class GetPreview : staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any non-empty print value selects print mode; the value itself is never read.
            bool isprint = false;
            if (!string.IsNullOrEmpty(Request.QueryString["print"]))
            {
                isprint = true;
            }
            // Each refusal clears the response and returns early, so the error page is the only
            // output.
            if (!UserInfo.Login)
            {
                Response.Clear();
                Response.Write(this.ErrorMsg("登录失败，无法获取报表信息。", "登录失败，无法获取报表信息。"));
                return;
            }
            #region 权限集判定
            bool hasAuth = IsPurview(Purviews.其它_普通用户_打印文件);
            if (!hasAuth)
            {

                Response.Clear();
                Response.Write(this.ErrorMsg("您没有打印文件的权限。", "您没有打印文件的权限。"));
                return; //无权限
            }
            #endregion
            // xslName and reportText are declared outside the try so the catch block can show
            // them. They are still empty if the failure happens before they are assigned.
            string xslName = "";

            DataSet ds = null;
            string reportText = "";
            try
            {
                // A missing or non-numeric ReportID throws here and ends in the catch block as an
                // error page with no template text.
                DataTable dt = db.Report.GetReport(int.Parse(Request.QueryString["ReportID"]));
                // Only exactly one matching row produces a report. With zero rows nothing is
                // written, but the print-count step below still runs in print mode.
                if (dt.Rows.Count == 1)
                {
                    #region 读报表权限
                    // The Allow column is turned into a flag (any non-zero value is true) and is
                    // passed with the GroupAndUsers text to IsRead.
                    bool IsHas = IsRead((int)dt.Rows[0]["Allow"] != 0, dt.Rows[0]["GroupAndUsers"].ToString());
                    if (!IsHas)
                    {
                        Response.Clear();
                        Response.Write(ErrorMsg("访问报表权限不足。", "您没有访问当前报表的权限，请联系管理员。"));
                        return; //无权限
                    }
                    #endregion
                    #region 检验报表状态
                    int state = (int)dt.Rows[0]["LockState"];
                    // Only LockState 1 lets the report render. Any other value, such as 0 or 2,
                    // shows the disabled message.
                    if (state != 1)
                    {
                        Response.Clear();
                        Response.Write(ErrorMsg("报表已禁用。", "当前报表已被禁用，请联系管理员。"));
                        return;
                    }
                    #endregion
                    int dataSetID = (int)dt.Rows[0]["DataSetID"];//数据集
                    string tempXslName = string.Format("sys_Report_{0}.xsl", Request.QueryString["ReportID"]);
                    xslName = tempXslName;
                    #region 模板文件存在且
                    // A template file named from the ReportID takes precedence over the Content
                    // column; for ReportID 7 the file is sys_Report_7.xsl.
                    if (ReportClass.ExistReport(tempXslName))//模板文件存在
                    {
                        reportText = ReportClass.GetReport(tempXslName);
                    }
                    else
                    {
                        reportText = dt.Rows[0]["Content"].ToString();//读取XSL
                    }

                    #endregion

                    // KeyID is passed through as given and may be null if the query omits it.
                    ds = ReportClass.SWDataSet.GetDataSet(dataSetID, Request.QueryString["KeyID"]);//读数据集
                    WriteReport(ds, reportText, isprint);//生成报表并输出
                }
                // The bill count parses KeyID as a long and the payment count as an int. A missing
                // KeyID on either report therefore throws here and turns into the error page.
                if (isprint)
                {
                    #region 修正套打打印的次数
                    int reportID = int.Parse(Request.QueryString["ReportID"]);
                    if (reportID == ReportClass.Bill_DefaultID())
                    {
                        db.Bill.PrintCount(1, long.Parse(Request.QueryString["KeyID"]));
                    }
                    if (reportID == ReportClass.Payment_DefaultID())
                    {
                        db.Payment.PrintCount(1, int.Parse(Request.QueryString["KeyID"]));
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                if (ex.InnerException is XmlException)//XSL CODE 错误
                {
                    Response.Clear();
                    XmlException xmle = (XmlException)ex.InnerException;
                    Response.AddHeader("Content-Type", "text/html; charset=utf-8");
                    Response.Write(XSLError(xmle.LineNumber, xmle.LinePosition, xmle.Message, reportText, xslName));
                }
                else
                {
                    Response.Clear();
                    Response.AddHeader("Content-Type", "text/html; charset=utf-8");
                    Response.Write(XSLError(0, 0, ex.ToString(), reportText, xslName));//系统错误,无法解析具体错误代码行,需要输出"预览或者打印时发生了代码错误"
                }
            }
        }
        /// <summary>
        /// 生成报表层
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="reportText"></param>
        /// <param name="isprint"></param>
        private void WriteReport(DataSet ds, string reportText, bool isprint)
        {
            // Turns the $-token escapes into entities, compiles the template, transforms the data
            // set's XML with site and operator parameters, then unwraps the $[ ]$ markup tokens.
            // It either queues the result for printing or renders page 0 as a bitmap.
            string str = reportText;
            XslCompiledTransform xrt = new XslCompiledTransform();

            str = str.Replace("&amp;", "$amp;");
            // Ampersands are escaped in three stages. Existing &amp; is parked as $amp;, every
            // remaining & becomes &amp;, and the parked tokens are restored further down. For
            // example, "a&b &amp; c" becomes "a&amp;b &amp; c" with no double escaping.
            str = str.Replace("&", "&amp;");

            //替换比较符号
            str = str.Replace("$lt;", "&lt;");//小于
            // Every & has already been escaped at this point, so comparison operators are written
            // as $-tokens and turned into entities only now, where they are not escaped again. For
            // example, $le$ becomes &lt;=, which the XML parser reads as <=.
            str = str.Replace("$lt$", "&lt;");//小于
            str = str.Replace("$le$", "&lt;=");//小于等于
            str = str.Replace("$gt;", "&gt;");//大于
            str = str.Replace("$gt$", "&gt;");//大于
            str = str.Replace("$ge$", "&gt;=");//大于等于
            // $eq$ and $ne$ need no entity and map straight to = and !=.
            str = str.Replace("$eq$", "=");//等于
            str = str.Replace("$ne$", "!=");//不等于

            str = str.Replace("$amp;", "&amp;");
            // $nbsp; becomes &amp;nbsp;, which the parser reads as the literal text &nbsp; rather
            // than an undefined entity.
            str = str.Replace("$nbsp;", "&amp;nbsp;");


            // The template is read back from UTF-8 bytes through XmlReader, so a malformed
            // template fails inside xrt.Load.
            Byte[] bArray = System.Text.Encoding.UTF8.GetBytes(str);
            MemoryStream mStream = new MemoryStream(bArray);
            XmlReader xr = XmlReader.Create(mStream);

            xrt.Load(xr);

            // The stylesheet resolves external resources, such as document() calls, through this
            // resolver, using the process's default credentials.
            XmlUrlResolver xur = new XmlUrlResolver();
            xur.Credentials = CredentialCache.DefaultCredentials;
            XmlResolver res = xur;

            StringWriter wr = new StringWriter();
            XmlWriter xw = new XmlTextWriter(wr);
            System.Text.Encoding ec = System.Text.Encoding.UTF8;
            // ds.GetXml serializes the whole data set as the input document, so the template
            // addresses its tables and columns as elements.
            Byte[] bBuf = ec.GetBytes(ds.GetXml());
            mStream = new MemoryStream(bBuf);

            XmlReader xrIn = XmlReader.Create(mStream);

            XsltArgumentList xsltp = new XsltArgumentList();
            DateTime dt = cDateTime.Now;
            // Parameters use an empty namespace, so the template declares them with plain
            // xsl:param names. Null settings become empty strings.
            xsltp.AddParam("SystemName", "", swq.SystemName ?? "");
            xsltp.AddParam("SchoolName", "", swq.SchoolName ?? "");

            xsltp.AddParam("TitlePrefix", "", swq.PrintTitlePrefix ?? "");
            xsltp.AddParam("PrintNotes", "", swq.PrintNotes ?? "");
            xsltp.AddParam("SiteUrl", "", swq.SiteUrl ?? "");
            xsltp.AddParam("Email", "", swq.Email ?? "");
            xsltp.AddParam("Tel", "", swq.Tel ?? "");
            xsltp.AddParam("Fax", "", swq.Fax ?? "");
            xsltp.AddParam("Address", "", swq.Address ?? "");
            xsltp.AddParam("PostCode", "", swq.PostCode ?? "");
            xsltp.AddParam("CurrencySymbol", "", swq.CurrentCurrencySymbol ?? "");
            // ShowQRCode reaches the template as the string "1" or "0", not as a boolean.
            xsltp.AddParam("ShowQRCode", "", swq.ShowQRCode ? "1" : "0");
            //****操作员相关
            xsltp.AddParam("PrintTrueName", "", UserInfo.TrueName ?? "");
            xsltp.AddParam("PrintUserID", "", UserInfo.UserID);
            xsltp.AddParam("PrintDateTime", "", dt.ToString());
            xsltp.AddParam("PrintSchoolName", "", UserInfo.SchoolName ?? "");
            xsltp.AddParam("PrintSchoolID", "", UserInfo.SchoolID);

            MTString st = new MTString();
            xsltp.AddExtensionObject("urn:MTString", st);
            // One MTString instance is registered under both namespace URIs, so templates using
            // either prefix call the same object.
            xsltp.AddExtensionObject("urn:SWString", st);

            xrt.Transform(xrIn, xsltp, xw, res);

            xw.Close();
            xrIn.Close();
            Response.Clear();
            string output = wr.ToString();
            // After the transform, $[ and ]$ become < and >. This lets a template emit markup that
            // would otherwise be escaped as text; for example, $[br/]$ yields <br/>.
            output = output.Replace("$[", "<");
            output = output.Replace("]$", ">");

            if (isprint)
            {
                // In print mode the output must parse as XML, because the page setting is read
                // from html/head/pagesetting. Output that is not XML throws and ends in the error
                // page.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(output);
                int doctype = GetDocType(doc.SelectSingleNode(".//html/head/pagesetting"));//双面模式
                string SiteOwnerFile = swq.URLAuthority + swq.SystemVirtualPath;
                // A SchoolID of 0 is stored and flagged as school 1. The cache flag uses the same
                // school and doctype pair that the request handler checks with ExistPrintFiles.
                db.Print.InsertPrintingTran(Request.QueryString["Title"] ?? "", output, cDateTime.Now.ToString(), UserInfo.UserID, UserInfo.TrueName, UserInfo.SchoolID == 0 ? 1 : UserInfo.SchoolID, doctype, SiteOwnerFile, "");
                swq.Cache.AddPrintFiles(UserInfo.SchoolID == 0 ? 1 : UserInfo.SchoolID, doctype);
                Response.Write("成功提交打印队列。<script>if(parent.__mt_Printed != null) {parent.__mt_Printed = true}; </script>");

            }
            else
            {

                // Only page 0 is returned, as a BMP. When PageCount is 0, nothing follows the
                // earlier Response.Clear and the response is empty.
                Print obj = new Print();
                string SiteOwnerFile = swq.URLAuthority + swq.SystemVirtualPath;
                obj.BaseAddress = SiteOwnerFile;
                obj.LoadXML(output);

                Int32 PageCount = obj.PageCount();
                if (PageCount > 0)
                {
                    Response.ContentType = "image/bmp";
                    Response.Clear();
                    Response.BufferOutput = true;
                    System.Drawing.Bitmap pd = obj.GetPage(0);
                    Response.BinaryWrite(this.PhotoImageInsert(pd));
                }
            }

        }

        /// <summary>
        /// Saves the image as BMP into memory and copies the stream into an array sized from its
        /// length. The rewind to position 0 is needed because Save leaves the position at the end.
        /// </summary>
        public byte[] PhotoImageInsert(System.Drawing.Image imgPhoto)
        {
            System.IO.MemoryStream mstream = new System.IO.MemoryStream();
            imgPhoto.Save(mstream, System.Drawing.Imaging.ImageFormat.Bmp);
            byte[] Content = new Byte[mstream.Length];
            mstream.Position = 0;
            mstream.Read(Content, 0, Content.Length);
            mstream.Close();
            return Content;
        }

        /// <summary>
        /// Builds the HTML error page. When LineNumber is positive, it adds a window of
        /// HTML-encoded template lines with the error line in red.
        /// </summary>
        protected string XSLError(int LineNumber, int LinePosition, string errMsg, string reportText, string reportName)
        {
            string msgText = "";
            if (LineNumber > 0)
            {
                #region 取出错的源码
                string xslCode = null;
                int qNo = 0;
                int zNo = 0;
                string[] allTexts = reportText.Split('\n');
                #region 计算取文本范围
                int l_1 = 15;
                // With l_1 = 15, l is 7, so the window is the error line plus 7 lines on each
                // side, shifted when it would run past either end.
                int l = l_1 / 2;

                int rowCount = allTexts.Length;
                if (rowCount > 0)
                {
                    // A template of 15 lines or fewer is shown whole.
                    if (rowCount <= l_1)
                    {
                        qNo = 1;
                        zNo = rowCount;
                    }
                    else
                    {
                        int f1 = LineNumber;//1.前面的结果
                        int f2 = rowCount - LineNumber;//2.后面的结果

                        if (f1 >= l && f2 >= l)
                        {
                            qNo = LineNumber - l;
                            zNo = LineNumber + l;
                        }
                        if (f1 < l)
                        {
                            qNo = 1;
                            zNo = LineNumber + Math.Abs(f1 - l) + l;
                        }
                        if (f2 < l)
                        {
                            qNo = LineNumber - Math.Abs(f2 - l) - l;
                            zNo = rowCount;
                        }
                    }
                }
                #endregion
                for (int i = 0; i < allTexts.Length; i++)
                {
                    #region 行数截取处理[可删除]
                    // ti is the 1-based line number that the parser reports. The loop stops after
                    // zNo and skips lines before qNo.
                    int ti = i + 1;
                    if (zNo < ti)
                    {
                        break;
                    }
                    if (!(qNo > ti))
                    {
                        if (ti == LineNumber)
                        {
                            xslCode += ti + ".<span style='color:Red;'>" + Server.HtmlEncode(allTexts[i]) + "</span><br/>";
                        }
                        else
                        {
                            xslCode += ti + "." + Server.HtmlEncode(allTexts[i]) + "<br/>";
                        }
                    }
                    #endregion
                }
                msgText += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
                msgText += "<p><b>说明：</b>读取报表时，发生格式错误。</p>";
                msgText += "<p style='font-size:9pt;background-color:#FFFFCC;'>" + xslCode + "</p>";
                #endregion
            }
            else
            {
                msgText += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
                msgText += "<p><b>说明：</b>读取报表时，发生格式错误。</p>";
            }
            msgText += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";
            msgText += "<p><b>报表文件名：</b>" + reportName + "</p>";
            msgText = "<error/><body style='font-size:9pt'><br/>" + msgText + "<br/></body>";
            return msgText;
        }

        /// <summary>
        /// Variant for login failures. It has no source listing and only the host line.
        /// </summary>
        protected string XSLError(string errMsg)
        {
            string msgText = "";
            msgText += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
            msgText += "<p><b>说明：</b>读取报表时，发生登录异常。</p>";
            msgText += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";
            msgText = "<error/><body style='font-size:9pt'><br/>" + msgText + "<br/></body>";
            return msgText;
        }

        /// <summary>
        /// Same page layout without source lines. errMsg is HTML-encoded and remark is placed as
        /// given.
        /// </summary>
        protected string ErrorMsg(string errMsg, string remark)
        {
            string msgText = "";
            msgText += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
            msgText += "<p><b>说明：</b>" + remark + "</p>";
            msgText += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";
            msgText = "<error/><body style='font-size:9pt'><br/>" + msgText + "<br/></body>";
            return msgText;
        }

        /// <summary>
        /// 获取页面设置中的文档类型
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        private int GetDocType(XmlNode ps)
        {
            // Returns 3 when pagesetting or its doctype child is missing or empty. A non-numeric
            // doctype throws from int.Parse.
            if (ps == null)
            {
                return 3;
            }
            #region old xsl
            string result = GetChildNodeText(ps, "doctype");
            if (string.IsNullOrEmpty(result))
            {
                return 3;
            }
            return int.Parse(result);
            #endregion
        }

        /// <summary>
        /// Compares each child's lower-cased, trimmed name with name as given, so callers must pass
        /// a lower-case name. The last matching child's text wins, and null is returned when none
        /// match.
        /// </summary>
        public static string GetChildNodeText(XmlNode xn, string name)//获取name的节点属性
        {
            string wResult = null;
            foreach (XmlNode xn1 in xn.ChildNodes)
            {
                if (xn1.Name.ToLower().Trim() == name)
                {
                    wResult = xn1.InnerText;
                }
            }
            return wResult;
        }
    }
}
