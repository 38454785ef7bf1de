/*
 * Serves report content to a browser. It requires either a logged-in user who holds the print
 * permission, or a school session identified by cookies and confirmed by a web-service check.
 * ProcessRequest first copies the request's context objects into fields. It then picks one of
 * three outcomes and writes either an error fragment or the output of PrintXML.GetReportContent
 * for the ReportID and KeyID query values. The other members support this: the error-page
 * builders, an XSLT rendering routine that turns placeholder tokens into XML before loading a
 * stylesheet, the school-cookie readers and a permission lookup in a cached per-user flag list.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Security.Policy;
using System.Security.Permissions;
using System.Net;
using System.Web.SessionState;
using static VELLEREN.swq;

namespace VELLEREN.Report
{
/// <summary>
/// Implementing IRequiresSessionState makes ASP.NET fill context.Session, which ProcessRequest
/// stores and UserCookie reads for the session ID.
/// </summary>
public class GetXML : IHttpHandler, IRequiresSessionState
{
    /// <summary>
    /// Backs the UserInfo property. ProcessRequest replaces it with a new object on every request,
    /// and the login branches and IsPurview all read it.
    /// </summary>
    private UserInfo userInfo;
    /// <summary>
    /// These four wrappers expose the fields that ProcessRequest sets. They stay null until
    /// ProcessRequest has run, so every helper that uses Server or Session depends on it running
    /// first.
    /// </summary>
    public System.Web.HttpResponse Response
    {
        get
        {
            return this.response;
        }
        set
        {
            this.response = value;
        }
    }
    public System.Web.HttpRequest Request
    {
        get
        {
            return this.request;
        }
        set
        {
            this.request = value;
        }
    }
    public System.Web.HttpServerUtility Server
    {
        get
        {
            return this.server;
        }
        set
        {
            this.server = value;
        }
    }
    public System.Web.SessionState.HttpSessionState Session
    {
        get
        {
            return this.session;
        }
        set
        {
            this.session = value;
        }
    }
    public UserInfo UserInfo
    {
        get
        {
            return this.userInfo;
        }
        set
        {
            this.userInfo = value;
        }
    }

    /// <summary>
    /// The branches are ordered: a user login takes precedence, a school login is used only when
    /// there is no user login, and an error is written when neither holds. In the no-user case
    /// IsSchoolLogin may run twice, and each call creates a new webapi object.
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        this.response = context.Response;
        this.request = context.Request;
        this.server = context.Server;
        this.session = context.Session;
        
        UserInfo = new swq.UserInfo();

        if (!UserInfo.Login && !IsSchoolLogin())
        {
            Response.Clear();
            Response.Write(ErrorMsg("登录失败，无法获取报表信息。", "登录失败，无法获取报表信息。"));
        }
        else if (UserInfo.Login)
        {
            // Checks the print flag through IsPurview, which reads the cached purview list for
            // this user and UserInfo.SchoolID.
            bool b = IsPurview(Purviews.其它_普通用户_打印文件, UserInfo.UserID);
            if (!b)
            {
                Response.Clear();
                Response.Write(ErrorMsg("您没有打印文件的权限。", "您没有打印文件的权限。"));
            }
            else
            {
                // int.Parse throws if ReportID is missing or not an integer, so no report gets
                // written in that case.
                int reportid = int.Parse(Request.QueryString["ReportID"]);
                string keyid = Request.QueryString["KeyID"];

                Response.Clear();
                Response.Write(PrintXML.GetReportContent(reportid, keyid, UserInfo));
            }

        }
        else
        {
            if (IsSchoolLogin())
            {
                int reportid = int.Parse(Request.QueryString["ReportID"]);
                string keyid = Request.QueryString["KeyID"];

                Response.Clear();
                // The school path passes the ID and name taken from the school cookies instead of
                // a UserInfo.
                Response.Write(PrintXML.GetReportContent(reportid, keyid, GetSchoolID, GetSchoolName));
            }
        }
    }
    /// <summary>
    /// Turns reportText, an XSLT stylesheet written with $-tokens, into valid XML and compiles it.
    /// It then transforms the DataSet's XML with site and printer parameters and writes the result
    /// after restoring $[ and ]$ to angle brackets.
    /// </summary>
    private void WriteReport(DataSet ds, string reportText)
    {

        string s = reportText;

        XslCompiledTransform xslt = new XslCompiledTransform();
        // The order matters. Existing "&amp;" is parked as "$amp;" so that the next line escapes
        // only bare ampersands, then restored on the later line. For example, "a & b &amp; c"
        // becomes "a & b $amp; c", then "a &amp; b $amp; c", then "a &amp; b &amp; c".
        s = s.Replace("&amp;", "$amp;");
        s = s.Replace("&", "&amp;");
        s = s.Replace("$lt;", "&lt;");
        s = s.Replace("$lt$", "&lt;");
        // Comparison tokens become entities the XML parser reads back as operators. For example,
        // "x $le$ 5" becomes "x &lt;= 5", which is parsed as "x <= 5" inside an XPath test.
        s = s.Replace("$le$", "&lt;=");
        s = s.Replace("$gt;", "&gt;");
        s = s.Replace("$gt$", "&gt;");
        s = s.Replace("$ge$", "&gt;=");
        s = s.Replace("$eq$", "=");
        s = s.Replace("$ne$", "!=");

        s = s.Replace("$amp;", "&amp;");
        // Double escaping leaves the literal text "&nbsp;" in the parsed stylesheet instead of an
        // undefined entity reference.
        s = s.Replace("$nbsp;", "&amp;nbsp;");

        byte[] btFile = System.Text.Encoding.UTF8.GetBytes(s);
        MemoryStream stream2 = new MemoryStream(btFile);
        XmlReader xsltReader2 = XmlReader.Create(stream2);
        // Load throws if the decoded text is still not well-formed XML or not a valid stylesheet.
        xslt.Load(xsltReader2);

        // This resolver is passed to Transform, where it resolves the document() function using
        // the process's default credentials.
        XmlUrlResolver xr = new XmlUrlResolver();
        xr.Credentials = System.Net.CredentialCache.DefaultCredentials;

        System.IO.StringWriter strxh = new System.IO.StringWriter();
        XmlWriter xw = new XmlTextWriter(strxh);


        //转化为XmlReader
        System.Text.Encoding encoding = System.Text.Encoding.UTF8;
        // The DataSet's XML serialization is the source document that the stylesheet transforms.
        byte[] bytesData = encoding.GetBytes(ds.GetXml());
        MemoryStream stream = new MemoryStream(bytesData);
        XmlReader xsltReader = XmlReader.Create(stream);

        XsltArgumentList argList = new XsltArgumentList();

        DateTime ndt = cDateTime.Now;
        // All parameters use the empty namespace URI. Null settings become empty strings so the
        // stylesheet always gets a string value.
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
        argList.AddParam("ShowQRCode", "", swq.ShowQRCode ? 1.ToString() : 0.ToString());

        // If neither login holds, PrintTrueName and PrintUserID are never added, and the
        // stylesheet falls back to its own xsl:param defaults.
        if (UserInfo.Login)
        {
            argList.AddParam("PrintTrueName", "", UserInfo.TrueName ?? "");
            argList.AddParam("PrintUserID", "", UserInfo.UserID);

        }
        else
        {
            if (IsSchoolLogin())
            {
                argList.AddParam("PrintTrueName", "", "系统");
                argList.AddParam("PrintUserID", "", 0);
            }
        }
        argList.AddParam("PrintDateTime", "", ndt.ToString());

        if (UserInfo.Login)
        {
            argList.AddParam("PrintSchoolName", "", UserInfo.SchoolName ?? "");
            argList.AddParam("PrintSchoolID", "", UserInfo.SchoolID);
        }
        else
        {
            if (IsSchoolLogin())
            {
                argList.AddParam("PrintSchoolName", "", GetSchoolName ?? "");
                argList.AddParam("PrintSchoolID", "", GetSchoolID);
            }
        }

        // One MTString instance is registered under two namespace URIs, so stylesheets using
        // either prefix call the same methods.
        MTString mtstr = new MTString();
        argList.AddExtensionObject("urn:MTString", mtstr);
        argList.AddExtensionObject("urn:SWString", mtstr);
        xslt.Transform(xsltReader, argList, xw, xr);

        // Closing the writer flushes its output into strxh before the string is read.
        xw.Close();
        xsltReader.Close();

        Response.Clear();
        string resultstring = strxh.ToString();
        // The stylesheet can emit "$[br/]$" as plain text, which the writer does not escape; it
        // becomes "<br/>" only after the transform.
        resultstring = resultstring.Replace("$[", "<");
        resultstring = resultstring.Replace("]$", ">");
        Response.Write(resultstring);
    }

    #region -- 输出出错信息
    protected string XSLError(int LineNumber, int LinePosition, string errMsg, string reportText, string reportName)
    {
        string ss = "";

        if (LineNumber > 0)
        {
            string quote = null;
            int fromline = 0;
            int toline = 0;
            string[] arrtext = reportText.Split(new char[] { '\n' });
            int lines = 15;
            int half_lines = lines / 2;
            int loclines = arrtext.Length;

            if (loclines > 0)
            {
                if (loclines <= lines)
                {
                    fromline = 1;
                    toline = loclines;
                }
                else
                {
                    int top = LineNumber;
                    int bottom = loclines - LineNumber;
                    if ((top >= half_lines) && (bottom >= half_lines))
                    {
                        fromline = LineNumber - half_lines;
                        toline = LineNumber + half_lines;
                    }
                    if (top < half_lines)
                    {
                        fromline = 1;
                        toline = LineNumber + Math.Abs(top - half_lines) + half_lines;
                    }
                    if (bottom < half_lines)
                    {
                        fromline = LineNumber - Math.Abs(bottom - half_lines) - half_lines;
                        toline = loclines;
                    }
                }

            }

            for (int i = 0; i < arrtext.Length; i++)
            {
                int displays = i + 1;
                // The loop stops once it passes toline, and it skips lines before fromline.
                if (toline < displays) break;
                if (displays >= fromline)
                {
                    // Every quoted line is HTML-encoded; only the failing line is wrapped in a red
                    // span.
                    if (displays == LineNumber)
                        quote += displays + ".<span style='color:Red;'>" + Server.HtmlEncode(arrtext[i]) + "</span><br/>";
                    else
                        quote += displays + "." + Server.HtmlEncode(arrtext[i]) + "<br/>";
                }
            }
            ss += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
            ss += "<p><b>说明：</b>读取报表时，发生格式错误。</p>";
            ss += "<p style='font-size:9pt;background-color:#FFFFCC;'>" + quote + "</p>";
        }
        else
        {
            ss += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
            ss += "<p><b>说明：</b>读取报表时，发生格式错误。</p>";
        }

        ss += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";
        ss += "<p><b>报表文件名：</b>" + reportName + "</p>";

        // Each of the three error builders places an empty <error/> element before the body.
        ss = "<error/><body style='font-size:9pt'><br/>" + ss + "<br/></body>";
        return ss;
    }
    protected string XSLError(string errMsg)
    {
        string ss = "";
        ss += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
        ss += "<p><b>说明：</b>读取报表时，发生登录异常。</p>";
        ss += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";

        ss = "<error/><body style='font-size:9pt'><br/>" + ss + "<br/></body>";
        return ss;
    }
    #endregion
    #region 输出出错信息
    /// <summary>
    /// Unlike errMsg, remark is inserted unencoded, so it may carry markup.
    /// </summary>
    protected string ErrorMsg(string errMsg, string remark)
    {
        string ss = "";
        ss += "<p style='font-size:13pt;color:#800000'><b><i>" + Server.HtmlEncode(errMsg) + "</i></b></p><br/>";
        ss += "<p><b>说明：</b>" + remark + "</p>";
        ss += "<p><b>报表来源：</b>" + swq.URLAuthority + "</p>";

        ss = "<error/><body style='font-size:9pt'><br/>" + ss + "<br/></body>";
        return ss;
    }
    #endregion


    /// <summary>
    /// Returning false gives each request a new handler instance, so the per-request fields are
    /// never shared.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }



    /// <summary>
    /// &amp;&amp; short-circuits, so the web service object is created only when both
    /// partition-suffixed cookies exist.
    /// </summary>
    public bool IsSchoolLogin()
    {
        if (
            (HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition] != null)
            && (HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition] != null)
            && new webapi.WebServiceSchoolBase().IsSchoolLogin()
            )
            return true;
        else
            return false;
    }

    public int GetSchoolID
    {
        get
        {
            // Read this only after IsSchoolLogin returns true: with the cookie absent, .Value
            // would throw, and int.Parse throws on non-numeric text.
            return int.Parse(HttpContext.Current.Request.Cookies["api_c_SchoolID" + swq.Partition].Value);
        }
    }
    public string GetSchoolName
    {
        get
        {
            // The cookie holds the school name URL-encoded, so it is decoded before use.
            return Server.UrlDecode(HttpContext.Current.Request.Cookies["api_c_SchoolName" + swq.Partition].Value);
        }
    }




    /// <summary>
    /// Reads only the first row, so dtUser must have at least one row. The Password column passes
    /// through swq.Tools.Md5_32 before it is stored.
    /// </summary>
    private UserInfo UserCookie(DataTable dtUser)
    {
        UserInfo a = new UserInfo();
        a.UserID = (int)dtUser.Rows[0]["UserID"];
        a.UserName = dtUser.Rows[0]["UserName"].ToString();
        a.TrueName = dtUser.Rows[0]["TrueName"].ToString();
        a.UserFace = dtUser.Rows[0]["UserFace"].ToString();
        a.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
        a.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
        a.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
        a.SessionID = Session.SessionID;
        return a;
    }

    /// <summary>
    /// The enum value serves as a 1-based index; for example, value 5 reads Items[4] and needs
    /// Count &gt;= 5. The cache is keyed by the UserID argument and this.UserInfo.SchoolID, and a
    /// missing cache entry means no permission.
    /// </summary>
    public bool IsPurview(Purviews purviewName, int UserID)
    {
        UserPurview up = PurviewData.GetPurviewCache(UserID, UserInfo.SchoolID);
        if (up != null)
        {
            if (up.Purview.Items.Count >= (int)purviewName)
                return (up.Purview.Items[(int)purviewName - 1] == 0 ? false : true);
            else
                return false;
        }
        else
            return false;
    }
    /// <summary>
    /// The fields are assigned at the start of ProcessRequest and exposed through the properties
    /// above.
    /// </summary>
    private HttpResponse response = null;
    private HttpRequest request = null;
    private HttpServerUtility server = null;
    private HttpSessionState session = null;

}
}
