/*
 * Loads an XML report document laid out as html/head/body, splits its body sections into pages,
 * and either sends them to a printer or draws one page into a bitmap. The control is a WinForms
 * control that COM hosts can create. The text comes from LoadXml (base64-decoded when Coding is
 * set), from an HTTP GET on LoadXmlUrl, or straight from LoadXML. GetReports then turns each
 * section whose tables exceed a row limit into one cloned node per page and stores them in
 * Reports. The head's style rules go into the static StyleClass.Styles, and its pagesetting
 * supplies the margins, the fonts (in XmlHelper's static properties) and the PaperSize. ExecPrint
 * runs LoadDoc, rereads these settings and prints through a PrintDocument whose PrintPage handler
 * walks Reports, while GetPage and PageCount need a document loaded first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Printing;
using System.IO;
using Microsoft.Win32;
using System.Net;
using System.Text.RegularExpressions;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace NorvoVio
{
    /// <summary>
    /// ComVisible with a fixed Guid lets COM hosts create the control under a stable class
    /// identifier, and IObjectSafety is how such a host asks which safety options the control
    /// claims.
    /// </summary>
    [ComVisible(true)]
    [Guid("A3B20723-1199-8812-131E-C1122D09102E")]
    public class Print : UserControl, IObjectSafety
    {
        

        /// <summary>
        /// InitializeComponent builds the child panel first. The defaults then mean no data source,
        /// UTF-8 text, no base64 decoding and a document type of 0, which ExecPrint reads as "take
        /// it from the pagesetting".
        /// </summary>
        public Print()
        {
            InitializeComponent();
            this.loadXmlUrl = "";
            this.loadXml = "";
            this.encoding = "utf-8";
            this.coding = false;
            this.docType = 0;
        }

        /// <summary>
        /// Replaced with a new XmlDocument before each parse, so after a failed load it holds an
        /// empty document rather than the previous one; GetPage treats only null as not loaded.
        /// </summary>
        private XmlDocument doc = null;
        /// <summary>
        /// Total page count handed to PageNO for the page-number footer; set to Reports.Count by
        /// each expansion, so it matches the pages drawn.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// Whether the page-number footer draws its separator line; set only from a pagesetting
        /// lineshow value and applied only when printing, since GetPage passes false.
        /// </summary>
        private bool lineShow = false;

        private Margins SettingMargins = null; //设置中指定的Margins
        private Margins PhysicalMargins = null;//打印机硬边Margins
        /// <summary>
        /// pd_PrintPage uses its Left and Top, each minus the matching SettingMargins value, as the
        /// drawing translation.
        /// </summary>
        private Margins AdapterMargins = null; //最终适配的Margins

        /// <summary>
        /// Created by ExecPrint from the resolved document type; supplies the printer name and the
        /// Left/Top offsets added to every printed page.
        /// </summary>
        private ClientPrintSet clientSet = null;
        /// <summary>
        /// In hundredths of an inch, as PaperSize always is; null when the document has no
        /// pagesetting, in which case printing keeps the printer's default size and GetPage
        /// substitutes A4.
        /// </summary>
        private PaperSize paperSize = null;

        /// <summary>
        /// Page margins in mm, truncated to whole numbers by SettingPrinter; they become the
        /// PrintDocument margins, the padding of each drawn report and the inset of the page-number
        /// rectangle.
        /// </summary>
        private float pageleft = 0F;
        private float pageright = 0F;
        private float pagetop = 0F;
        private float pagebottom = 0F;

        #region IObjectSafety 成员
        /// <summary>
        /// Returns the same two flags whatever interface id is asked about:
        /// INTERFACESAFE_FOR_UNTRUSTED_CALLER as supported and INTERFACESAFE_FOR_UNTRUSTED_DATA as
        /// enabled.
        /// </summary>
        public void GetInterfacceSafyOptions(int riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
        }

        /// <summary>
        /// The requested mask is ignored, so the options reported above stay fixed.
        /// </summary>
        public void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions)
        { }
        #endregion

        #region ObjectSafety Constants & GUIDS
        public const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;  // Caller of interface is untrusted
        public const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        #endregion

        #region 属性
        /// <summary>
        /// Copied into the static Parser.BaseAddress at the start of each DrawPage, so the value in
        /// effect at drawing time, not at load time, is what locates images.
        /// </summary>
        private string baseAddress;
        private string loadXmlUrl;  //Xml文档地址或IP
        private string loadXml;//xml内容
        private string encoding;//所使用的编码格式
        private bool coding;//是否用base64编码
        /// <summary>
        /// Stays 0 until ExecPrint resolves it from the pagesetting doctype; once resolved it is
        /// nonzero, so later ExecPrint calls keep the first document's type.
        /// </summary>
        private int docType;
        /// <summary>
        /// One node per output page, in order; built by GetReports and indexed by DrawPage and the
        /// print loop.
        /// </summary>
        private List<XmlNode> Reports;

        private void Print_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 获取当前客户端版本信息;
        /// </summary>
        public decimal GetVersion
        {
            get
            {
                string[] ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
                return Convert.ToDecimal(ver[0] + "." + ver[1] + ver[2] + ver[3]);
            }
        }

        /// <summary>
        /// 获取是否安装了客户端安装服务;
        /// </summary>
        public bool IsInstaller
        {
            // Hard-coded to true; no installation is checked.
            get { return true; }
        }
        /// <summary>
        /// 应用程序基础地址用于定位所有图片文件所在路径
        /// </summary>
        public string BaseAddress
        {
            get { return this.baseAddress; }
            set { this.baseAddress = value; }
        }
        /// <summary>
        /// Xml文档地址或数据内容
        /// </summary>
        public string LoadXmlUrl
        {
            get { return this.loadXmlUrl; }
            set { this.loadXmlUrl = value; }
        }

        /// <summary>
        /// xml内容
        /// </summary>
        public string LoadXml
        {
            get { return this.loadXml; }
            set { this.loadXml = value; }
        }

        /// <summary>
        /// 所使用的编码格式
        /// </summary>
        public string Encoding
        {
            get { return this.encoding; }
            set { this.encoding = value; }
        }

        /// <summary>
        /// 是否用base64编码
        /// </summary>
        public bool Coding
        {
            get { return this.coding; }
            set { this.coding = value; }
        }

        /// <summary>
        /// 上次LoadXML或LoadDoc是否载入了文档（出错或没有数据源时为false）
        /// </summary>
        public bool Loaded { get; private set; }

        /// <summary>
        /// pos或a4文档类型,0:自动获取(默认);1:pos;2:a4;
        /// </summary>
        public int DocType
        {
            // Stored as given; 0 is replaced during ExecPrint by GetDocType, which yields 3 when
            // the pagesetting names no doctype.
            get { return this.docType; }
            set { this.docType = value; }
        }

        /// <summary>
        /// 获取页数
        /// </summary>
        /// <returns></returns>
        private int GetPagesCount1()
        {
            // Counts pages per body section without building them. A section with no table is one
            // page, and a section whose tables carry maxlines or pagelines adds ceil(rows / limit)
            // for each such table. Any other section is one page. For 25 rows and maxlines 10, 25
            // % 10 is 5, so 25 / 10 + 1 = 3 pages are added. The total is raised to at least 1.
            int pageCount = 0;
            foreach (XmlNode item in Reports)
            {

                if (!XmlHelper.isChildNode(item, "table"))
                {
                    pageCount++;
                    continue;
                }
                List<XmlNode> tables = XmlHelper.GetChildNodes(item, "table");
                bool hasMaxlines = false;
                foreach (XmlNode table in tables)
                {



                    // If both attributes parse to 0, no pages are added yet hasMaxlines is still
                    // set, so that section counts as zero pages; only an all-zero total is
                    // corrected at the end.
                    if (XmlHelper.HasAttribute(table, "maxlines") || XmlHelper.HasAttribute(table, "pagelines"))
                    {
                        //暂定maxlines/pagelines属性不为0时有效
                        int maxlines = XmlHelper.GetInt(table, "maxlines");
                        // maxlines takes precedence; pagelines is read only when maxlines is
                        // absent or 0.
                        if (maxlines == 0)
                            maxlines = XmlHelper.GetInt(table, "pagelines");

                        if (maxlines > 0)
                        {
                            XmlNode tbody = XmlHelper.GetChildNode(table, "tbody");
                            int trCount = XmlHelper.GetChildNodes(tbody, "tr").Count;//总有多少行数据
                            //将总行数/maxlines就得到总的页数
                            if (trCount % maxlines == 0)
                            {
                                // A limited table with no rows still counts as one page.
                                if (trCount == 0)
                                    pageCount++;
                                else
                                    pageCount += trCount / maxlines;
                            }
                            else
                            {
                                if (trCount == 0)
                                    pageCount++;
                                else
                                    pageCount += trCount / maxlines + 1;
                            }
                        }
                        hasMaxlines = true;

                    }


                }
                if (!hasMaxlines)
                    pageCount++;
            }
            if (pageCount <= 0)
                return 1;
            return pageCount;
        }
        /// <summary>
        /// 返回单据的类型：0:A4单据 1：pos机单据3x60 2：pos机单据3x88
        /// </summary>
        /// <returns></returns>
        private int GetDocType(XmlNode ps)
        {
            // No pagesetting or an empty doctype gives 3. Any other text goes through int.Parse,
            // so a non-numeric value throws, and in ExecPrint that call sits before the try block.
            if (ps == null)
                return 3;
            string type = XmlHelper.GetChildNodeText(ps, "doctype");
            if (string.IsNullOrEmpty(type))
                return 3;
            else
                return int.Parse(type);
        }
        /// <summary>
        /// 读取页面设置中的页边距、字体及颜色
        /// </summary>
        private void SettingPrinter(XmlNode ps)
        {
            // With a null pagesetting nothing changes, so margins, lineShow and the static font
            // settings keep the previous document's values.
            if (ps != null)
            {
                string paperkind = XmlHelper.GetChildNodeText(ps, "paperkind");
                string papername = XmlHelper.GetChildNodeText(ps, "papername");
                string resolutionkind = XmlHelper.GetChildNodeText(ps, "resolutionkind");
                if (!string.IsNullOrEmpty(paperkind)
                    && paperkind.Trim().ToLower() == "custom")
                    paperkind = "";

                string lineshow = XmlHelper.GetChildNodeText(ps, "lineshow");
                if (!string.IsNullOrEmpty(lineshow))
                {
                    // bool.Parse accepts only true or false, in any case and with surrounding
                    // whitespace; other text throws, and an absent value leaves lineShow as it
                    // was.
                    this.lineShow = bool.Parse(XmlHelper.GetChildNodeText(ps, "lineshow"));
                }

                resolutionkind = string.IsNullOrEmpty(resolutionkind) ? "medium" : resolutionkind.Trim().ToLower();

                string lineShow = XmlHelper.GetChildNodeText(ps, "lineshow");
                if (!string.IsNullOrEmpty(lineShow))
                {
                    this.lineShow = bool.Parse(lineShow);
                }

                string paperwidth = XmlHelper.GetChildNodeText(ps, "paperwidth");
                string paperheight = XmlHelper.GetChildNodeText(ps, "paperheight");

                // The Getmm result is cast to int, so fractional millimetres are dropped: 12.7
                // becomes 12.
                float pleft = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pageleft"));
                float pright = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pageright"));
                float ptop = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pagetop"));
                float pbottom = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pagebottom"));

                this.pageleft = pleft;
                this.pageright = pright;
                this.pagetop = ptop;
                this.pagebottom = pbottom;
                // Font name, size and colour go to XmlHelper's static properties, which all
                // element drawing shares. Absent nodes reset them to 宋体, 10 and Black, and a
                // non-integer fontsize throws from int.Parse.
                if (XmlHelper.GetChildNode(ps, "fontname") != null)
                    XmlHelper.FontName = XmlHelper.GetChildNodeText(ps, "fontname").ToString();
                else
                    XmlHelper.FontName = "宋体";
                if (XmlHelper.GetChildNode(ps, "fontsize") != null)
                    XmlHelper.FontSize = int.Parse(XmlHelper.GetChildNodeText(ps, "fontsize"));
                else
                    XmlHelper.FontSize = 10;

                if (XmlHelper.GetChildNode(ps, "fontcolor") != null)
                    XmlHelper.FontColor = XmlHelper.GetChildNodeText(ps, "fontcolor").ToString();
                else
                    XmlHelper.FontColor = "Black";
            }
        }
        /// <summary>
        /// 获取纸张大小
        /// </summary>
        /// <returns></returns>
        private PaperSize GetPageSize(XmlNode ps)
        {
            // Returns null for a null pagesetting. The landscape value goes through bool.Parse, so
            // a pagesetting without a parsable landscape throws to the caller's catch. Sizes pass
            // through Element.Getmm and then Element.Getin, and are truncated to int for
            // PaperSize, whose units are hundredths of an inch.
            PaperSize pageSize = null;
            if (ps != null)
            {
                bool landscape = bool.Parse(XmlHelper.GetChildNodeText(ps, "landscape"));
                string paperkind = XmlHelper.GetChildNodeText(ps, "paperkind");
                string papername = XmlHelper.GetChildNodeText(ps, "papername");

                // "custom" in any case and spacing is treated like an empty paperkind, which
                // selects the width/height branch below.
                if (!string.IsNullOrEmpty(paperkind)
                    && paperkind.Trim().ToLower() == "custom")
                    paperkind = "";

                string paperwidth = XmlHelper.GetChildNodeText(ps, "paperwidth");
                string paperheight = XmlHelper.GetChildNodeText(ps, "paperheight");

                if (string.IsNullOrEmpty(paperkind))
                {
                    int pagehight = (int)Element.Getin(Element.Getmm(paperheight));
                    // A zero height falls back to the sum of the height attributes of tr elements.
                    // Because "//tr" searches from the document root, every row in the document
                    // counts, not just the first table's, and each row is converted and truncated
                    // separately.
                    if (pagehight == 0)
                    {
                        XmlNode table = doc.SelectSingleNode("//table");
                        if (table != null)
                        {
                            XmlNodeList list = table.SelectNodes("//tr");
                            foreach (XmlNode node in list)
                            {
                                pagehight += (int)Element.Getin(Element.Getmm(XmlHelper.GetAttText(node, "height")));
                            }
                        }
                    }
                    // Landscape passes the computed height as the PaperSize width and the width as
                    // its height.
                    if (!landscape)
                        pageSize = new PaperSize("Custom", (int)Element.Getin(Element.Getmm(paperwidth)), pagehight);
                    else
                        pageSize = new PaperSize("Custom", pagehight, (int)Element.Getin(Element.Getmm(paperwidth)));
                }
                else
                {

                    // The match is case-sensitive: only "A4" gets the fixed 210 by 297 mm. Any
                    // other name, including "a4", is built from paperwidth and paperheight under
                    // the name Custom.
                    switch (paperkind)
                    {
                        case "A4":
                            if (!landscape)
                                pageSize = new PaperSize("A4", (int)Element.Getin(Element.Getmm("210")), (int)Element.Getin(Element.Getmm("297")));
                            else
                                pageSize = new PaperSize("A4", (int)Element.Getin(Element.Getmm("297")), (int)Element.Getin(Element.Getmm("210")));
                            break;
                        default:
                            if (!landscape)
                                pageSize = new PaperSize("Custom", (int)Element.Getin(Element.Getmm(paperwidth)), (int)Element.Getin(Element.Getmm(paperheight)));
                            else
                                pageSize = new PaperSize("Custom", (int)Element.Getin(Element.Getmm(paperheight)), (int)Element.Getin(Element.Getmm(paperwidth)));
                            break;
                    }

                }
            }
            return pageSize;
        }
        #endregion

        #region 方法            
        /// <summary>
        /// Sends a GET with an empty cookie container and a 60-second timeout, and decodes the body
        /// with the caller's encoding whatever charset the server names. An empty or null url
        /// returns null, and an error status makes GetResponse throw WebException.
        /// </summary>
        private string GetXML(string url, Encoding encoding)
        {
            if (!string.IsNullOrEmpty(url))
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                CookieContainer cookieContainer = new CookieContainer();
                req.CookieContainer = cookieContainer;
                req.UserAgent = "NorvoVio";
                req.Timeout = 60000;
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(res.GetResponseStream(), encoding);
                string xml = sr.ReadToEnd();
                sr.Close();
                res.Close();
                return xml;
            }
            else
                return null;
        }

        /// <summary>
        /// Parses the string argument as is, with no base64 step and without reading the LoadXml or
        /// LoadXmlUrl properties, then expands pages, installs styles and applies the pagesetting.
        /// Unlike LoadDoc it reads margins and fonts itself, and on failure it reports and logs but
        /// keeps the application running. Loaded becomes true only when every step succeeds.
        /// </summary>
        public void LoadXML(string xml)
        {
            this.Loaded = false;
            try
            {
                doc = new XmlDocument();
                // A null XmlResolver stops the parser from fetching external DTDs or entities
                // named by the document.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                Reports = GetReports();
                pageCount = Reports.Count;

                XmlNode s = doc.SelectSingleNode(".//html/head/style");
                if (s != null)
                {
                    StyleClass cl = new StyleClass();
                    string style = s.InnerText;
                    style = style.Replace(" ", "");
                    style = style.Replace("\n", "");
                    style = style.Replace("\r", "");
                    // Only class rules of the form .name{...} with letters and digits in the name
                    // match. After spaces and line breaks are stripped, ".title { font-size: 12pt;
                    // }" becomes ".title{font-size:12pt;}", giving key "title" and value
                    // "font-size:12pt;". A hyphenated class such as .my-head is skipped.
                    MatchCollection matchs = Regex.Matches(style, @"\.(?<key>[a-zA-Z0-9]+)\{(?<value>[^\}]+)\}");
                    foreach (Match item in matchs)
                    {
                        string key = item.Groups["key"].Value;
                        string value = item.Groups["value"].Value;
                        cl.Items.Add(key, value);
                    }
                    // Replaces the shared static style table for all later drawing; a document
                    // with no style element leaves the previous table in place.
                    StyleClass.Styles = cl;
                }

                XmlNode ps = doc.SelectSingleNode(".//html/head/pagesetting");
                this.SettingPrinter(ps);
                this.paperSize = this.GetPageSize(ps);
                this.Loaded = true;
            }
            catch (Exception e)
            {
                // The log records the LoadXml property (decoded when Coding is set), the URL and
                // the exception, not the string argument that was parsed.
                MessageBox.Show("载入文档时出错：" + e.ToString());
                string exceptionMessage = "";
                if (!string.IsNullOrEmpty(this.loadXml))
                    if (this.coding)
                        exceptionMessage += "loadXml:" + Code64.DecodeBase64(encoding, this.loadXml) + "\r\n";
                    else
                        exceptionMessage += "loadXml:" + this.loadXml + "\r\n";
                exceptionMessage += "loadXmlUrl:" + this.loadXmlUrl + "\r\n";
                exceptionMessage += e.ToString();
                WriteLog(exceptionMessage);
            }
        }

        /// <summary>
        /// Prefers the LoadXml text, base64-decoded when Coding is set, and falls back to fetching
        /// LoadXmlUrl; with neither, it shows a message and returns with Loaded false. It only
        /// expands pages and computes the paper size, leaving styles, margins and fonts to
        /// ExecPrint. Any exception is shown, logged and followed by Application.Exit.
        /// </summary>
        public void LoadDoc()
        {
            this.Loaded = false;
            try
            {
                if (string.IsNullOrEmpty(this.loadXml))
                {
                    if (string.IsNullOrEmpty(this.loadXmlUrl))
                    {
                        MessageBox.Show("请指定报表数据源。");
                        return;
                    }
                    if (!string.IsNullOrEmpty(this.loadXmlUrl))
                    {
                        // The encoding is looked up by name, so an unknown name throws
                        // ArgumentException and ends in the catch below.
                        string xml = GetXML(this.loadXmlUrl, System.Text.Encoding.GetEncoding(this.encoding));
                        doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                        Reports = GetReports();
                        pageCount = Reports.Count;
                    }
                }
                else
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    string xml = "";
                    if (this.coding)
                    {
                        xml = Code64.DecodeBase64(this.encoding, this.loadXml);
                    }
                    else
                    {
                        xml = this.loadXml;
                    }
                    doc.LoadXml(xml);

                    Reports = GetReports();
                    pageCount = Reports.Count;
                }
                this.paperSize = this.GetPageSize(doc.SelectSingleNode(".//html/head/pagesetting"));
                this.Loaded = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("载入文档时出错：" + e.ToString());
                string exceptionMessage = "";
                if (!string.IsNullOrEmpty(this.loadXml))
                    if (this.coding)
                        exceptionMessage += "loadXml:" + Code64.DecodeBase64(encoding, this.loadXml) + "\r\n";
                    else
                        exceptionMessage += "loadXml:" + this.loadXml + "\r\n";
                exceptionMessage += "loadXmlUrl:" + this.loadXmlUrl + "\r\n";
                exceptionMessage += e.ToString();
                WriteLog(exceptionMessage);
                Application.Exit();
            }
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="msg">信息</param>
        private void WriteLog(string msg)
        {
            // Appends to one file per day, named yyyy-MM-dd.Log, in a log folder beside the
            // assembly. Each entry is a timestamp, the message and a blank line, and every failure
            // is swallowed so logging never raises.
            try
            {
                string fileDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!Directory.Exists(fileDir + "\\log\\"))
                {
                    Directory.CreateDirectory(fileDir + "\\log\\");
                }
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fileDir + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".Log", true);
                sw.Write(DateTime.Now.ToString() + "\r\n" + msg + "\r\n\r\n");
                sw.Close();
            }
            catch { }
        }


        private List<XmlNode> GetReports()
        {

            // Each body element under the html root is a separate report source, so a document
            // with several bodies yields their pages in order.
            List<XmlNode> reportSources = XmlHelper.GetChildNodes(XmlHelper.GetRootNode(doc, "html"), "body");

            List<XmlNode> _reports = new List<XmlNode>();
            foreach(XmlNode reportSource in reportSources)
            {
                // Sections with a table may split into several pages; others become exactly one
                // page, added as the original node.
                if (XmlHelper.isChildNode(reportSource, "table"))
                { 
                    table_HasMorePages(_reports, reportSource, 0);
                }
                else//没有表格，只有一页根数据
                    _reports.Add(reportSource);
            }

            return _reports;
        }
        //处理表格多页
        void table_HasMorePages(List<XmlNode> newReprots, XmlNode report, int pageindex)
        {
            // Builds one page per call and recurses for the next. The section is cloned, each
            // table whose maxlines or pagelines limit is exceeded has its tbody cut to this page's
            // rows, the clone is appended, and the call repeats with pageindex + 1. With 25 rows
            // and maxlines 10, pages 0, 1 and 2 get rows 0 to 9, 10 to 19 and 20 to 24. Recursion
            // depth equals the page count.
            XmlNode newReport = report.Clone();//将原数据clone一份。在修改时不影响原数据，下一页数据就会有错误
            List<XmlNode> tables = XmlHelper.GetChildNodes(newReport, "table");
            bool hasMaxlines = false;
            foreach (XmlNode table in tables)
            {
                if (XmlHelper.HasAttribute(table, "maxlines") || XmlHelper.HasAttribute(table, "pagelines"))
                {
                    //暂定maxlines/pagelines属性不为0时有效
                    int maxlines = XmlHelper.GetInt(table, "maxlines");
                    if (maxlines == 0)
                        maxlines = XmlHelper.GetInt(table, "pagelines");

                    if (maxlines > 0)
                    {
                        XmlNode tbody = XmlHelper.GetChildNode(table, "tbody");
                        int trCount = XmlHelper.GetChildNodes(tbody, "tr").Count;//总有多少行数据
                        // A table with maxlines rows or fewer does not split.
                        if (trCount > maxlines)//有多页
                        {
                            hasMaxlines = true;
                            int pageCount = 0;

                            #region 计算报表分页

                            // Ceiling division: 20 rows at 10 per page gives 2 pages, 21 rows
                            // gives 3.
                            if (trCount % maxlines == 0)
                            {
                                pageCount = trCount / maxlines;
                            }
                            else
                            {
                                pageCount = trCount / maxlines + 1;
                            }
                            #endregion

                            #region 处理单据报表表格多页

                            // A second copy of the rows is needed because the ones in tbody are
                            // removed below; this page's rows are taken from the copy and moved
                            // into tbody.
                            XmlNode newTbody = tbody.Clone();//原始数据clone一份，未被改过
                            XmlNodeList trs = newTbody.SelectNodes("tr");

                            List<XmlNode> tr2s = new List<XmlNode>();

                            //处理明细数据多页，去除不是本页的数据行
                            int indexBegin = maxlines * pageindex;
                            int indexEnd = maxlines * pageindex + maxlines;
                            // indexBegin advances with i, so the check stops at the last row: for
                            // pageindex 2, maxlines 10 and 25 rows, i runs from 20 to 24 and
                            // breaks at 25.
                            for (int i = indexBegin; i < indexEnd; i++)
                            {
                                if (indexBegin >= trs.Count)
                                    break;
                                tr2s.Add(trs[i]);
                                indexBegin++;
                            }
                            //将数据修改到已经复制数据中
                            XmlNodeList childNodes = tbody.SelectNodes("tr");
                            // Every tr child of the cloned tbody is removed before this page's
                            // rows are appended; children other than tr stay, and the rows follow
                            // them.
                            for (int i = 0; i < childNodes.Count; i++)
                            {
                                tbody.RemoveChild(childNodes[i]);
                            }
                            foreach (XmlNode tr2 in tr2s)
                            {
                                // AppendChild moves each row out of the copy, keeping the original
                                // row order.
                                tbody.AppendChild(tr2);
                            }

                            #endregion

                            newReprots.Add(newReport);
                            //多页处理
                            pageindex++;
                            if (pageindex < pageCount)
                            {
                                // The original section is passed, not the trimmed clone, so each
                                // page is cut from the full row set.
                                table_HasMorePages(newReprots, report, pageindex);
                            }
                        }
                    }
                }
            }
            // When no table needed splitting, the original node itself is the page.
            if (!hasMaxlines)
                newReprots.Add(report);
        }

        /// <summary>
        /// Order matters. LoadDoc must succeed first: it exits the application on an exception and
        /// returns with Loaded false when there is no source. Then the document type and client
        /// settings are resolved, then styles, margins, fonts and paper size, and only then is the
        /// PrintDocument built. Any exception inside the try shows a message and exits the
        /// application.
        /// </summary>
        public void ExecPrint(int PrintMode)
        {
            LoadDoc();
            if (!this.Loaded)
                return;

            if (this.docType == 0)
                this.docType = GetDocType(doc.SelectSingleNode(".//html/head/pagesetting"));
            this.clientSet = new ClientPrintSet(this.docType);

            try
            {
                XmlNode styleNode = doc.SelectSingleNode(".//html/head/style");
                if (styleNode != null)
                {
                    StyleClass styles = new StyleClass();
                    string css = styleNode.InnerText;
                    css = css.Replace(" ", "");
                    css = css.Replace("\n", "");
                    css = css.Replace("\r", "");
                    foreach (Match match in Regex.Matches(css, @"\.(?<key>[a-zA-Z0-9]+)\{(?<value>[^\}]+)\}"))
                    {
                        styles.Items.Add(match.Groups["key"].Value, match.Groups["value"].Value);
                    }
                    StyleClass.Styles = styles;
                }

                this.SettingPrinter(doc.SelectSingleNode(".//html/head/pagesetting"));
                this.paperSize = this.GetPageSize(doc.SelectSingleNode(".//html/head/pagesetting"));

                // StandardPrintController prints without the status dialog WinForms otherwise
                // shows.
                CreatePrintDocument().Print();
            }
            catch (Exception e) { MessageBox.Show(e.ToString()); Application.Exit(); }
        }

        #region 打印
        /// <summary>
        /// Index into Reports of the next page to print; reset by pd_BeginPrint so each print run
        /// starts at page 0.
        /// </summary>
        private int printIndex = 0;

        /// <summary>
        /// 建立打印文档：客户端设置的打印机、文档的纸张大小，页边距由mm换作Margins的百分之一英寸
        /// </summary>
        private PrintDocument CreatePrintDocument()
        {
            // The printer name is set only when the client settings name one, otherwise the
            // default printer is used. Margins are converted from mm to hundredths of an inch by
            // dividing by 0.254, so 10 mm gives 39.37, rounded to 39.
            PrintDocument pd = new PrintDocument();
            pd.PrintController = new StandardPrintController();
            if (!string.IsNullOrEmpty(this.clientSet.PrinterName))
                pd.PrinterSettings.PrinterName = this.clientSet.PrinterName;
            if (this.paperSize != null)
                pd.DefaultPageSettings.PaperSize = this.paperSize;
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins((int)Math.Round(pageleft / 0.254f), (int)Math.Round(pageright / 0.254f), (int)Math.Round(pagetop / 0.254f), (int)Math.Round(pagebottom / 0.254f));
            pd.BeginPrint += new PrintEventHandler(pd_BeginPrint);
            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            return pd;
        }

        /// <summary>
        /// Runs before the first PrintPage of a job, so printing the same document twice starts
        /// over at page 0.
        /// </summary>
        private void pd_BeginPrint(object sender, PrintEventArgs e)
        {
            printIndex = 0;
        }

        /// <summary>
        /// 打印一页：画布原点在打印机可打印区域的左上角，减去打印机硬边距，加上客户端设置的偏移（mm）
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            // The adapted Left and Top add the client offset and subtract the printer's hard
            // margin, so the translation below works out to client offset minus physical margin.
            // With a physical left of 4 and a client left of 2, the drawing shifts by -2. Because
            // TranslateTransform prepends to the scale, that shift is in world units, mm.
            this.SettingMargins = Element.GetPageMargins(ev);
            this.PhysicalMargins = Element.GetPhysicalMargins(ev);
            this.AdapterMargins = new Margins();
            this.AdapterMargins.Left = SettingMargins.Left - PhysicalMargins.Left + clientSet.LeftValue;
            this.AdapterMargins.Top = SettingMargins.Top - PhysicalMargins.Top + clientSet.TopValue;
            this.AdapterMargins.Right = SettingMargins.Right - PhysicalMargins.Right - clientSet.LeftValue;
            this.AdapterMargins.Bottom = SettingMargins.Bottom - PhysicalMargins.Bottom - clientSet.TopValue;
            this.AdapterMargins.Width = SettingMargins.Width;
            this.AdapterMargins.Height = SettingMargins.Height;

            //以点为页面单位、按72/25.4缩放，世界单位即为mm（Mono打印时画布是PostScript，文字以点定位；各页共用一个画布，先复原变换）
            Graphics g = ev.Graphics;
            g.ResetTransform();
            g.PageUnit = GraphicsUnit.Point;
            g.ScaleTransform(72f / 25.4f, 72f / 25.4f);
            g.TranslateTransform(AdapterMargins.Left - SettingMargins.Left, AdapterMargins.Top - SettingMargins.Top);
            DrawPage(g, printIndex, this.lineShow);
            printIndex++;
            // Printing stops after Reports.Count pages; an empty Reports still prints one page,
            // holding at most the page-number footer.
            ev.HasMorePages = printIndex < Reports.Count;
        }
        #endregion
        
        /// <summary>
        /// 获取安装目录
        /// </summary>
        /// <returns></returns>
        private string GetInstallerPath()
        {
            // Opens the current-user subkey read-only, falls back to a second subkey when the
            // first is absent, and returns its InstallerPath value as text.
            string subkey = "Software\\\\NorvoVio5.0";
            RegistryKey Current_User = Registry.CurrentUser;
            RegistryKey run = Current_User.OpenSubKey(subkey);
            if (run == null)
            {
                run = Current_User.OpenSubKey("Software\\CytaniaClient5.0");
            }
            string path = run.GetValue("InstallerPath").ToString();
            run.Close();
            Current_User.Close();
            return path;
        }
        #endregion

        #region 打印预览方法
        /// <summary>
        /// 返回报表文档的总页数
        /// </summary>
        /// <returns></returns>
        public int PageCount()
        {
            // Expands the current document afresh instead of reading Reports; for an unchanged
            // document this equals the number of pages printed.
            return GetReports().Count;
        }
        /// <summary>
        /// 获取指定页码的位图
        /// </summary>
        /// <param name="pageIndex">页码索引</param>
        /// <returns></returns>
        public Bitmap GetPage(int pageIndex)
        {
            //文档没有页面设置（或还没有载入文档）时按A4作图
            if (this.paperSize == null)
                this.paperSize = new PaperSize("A4", (int)Element.Getin(Element.Getmm("210")), (int)Element.Getin(Element.Getmm("297")));
            // When no paper size is set, the A4 default is stored in paperSize and kept for later
            // calls. The bitmap is sized in hundredths of an inch at 100 dpi, so one pixel is
            // 1/100 inch, and without a document it is returned before the white fill. pageIndex
            // is not range-checked, so a value outside Reports throws from DrawPage.
            Bitmap bitmap = new Bitmap(this.paperSize.Width, this.paperSize.Height);
            //纸张大小的单位为1/100英寸，按100dpi作图，页面上的mm与纸张一致
            bitmap.SetResolution(100, 100);
            if (doc == null)
                return bitmap;

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.FillRectangle(Brushes.White, new Rectangle(0, 0, this.paperSize.Width, this.paperSize.Height));

                //以像素为页面单位、按dpi缩放，世界单位即为mm（Mono的libgdiplus画文字时不换算PageUnit，故不用GraphicsUnit.Millimeter）
                g.PageUnit = GraphicsUnit.Pixel;
                // At 100 dpi the scale is about 3.937 pixels per mm, so a 10 mm margin spans about
                // 39 pixels.
                g.ScaleTransform(g.DpiX / 25.4f, g.DpiY / 25.4f);
                DrawPage(g, pageIndex, false);
            }
            return bitmap;
        }

        /// <summary>
        /// 在画布上画出指定页（画布单位为mm，原点为纸张左上角）
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="pageIndex">页码索引</param>
        /// <param name="lineShow">页码上方是否画分隔线</param>
        private void DrawPage(Graphics g, int pageIndex, bool lineShow)
        {
            // Sets the shared base address, wraps the page node in a root Element padded by the
            // left and top margins, and draws each child node through Parser.CreateElement. A
            // page-number footer follows when the pagesetting has a pageno node. Drawing relies on
            // doc and Reports coming from the same load.
            XmlNode ps = doc.SelectSingleNode(".//html/head/pagesetting");
            {
                //设置画图二维质量和效果相关的对象
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = InterpolationMode.High;
                g.SmoothingMode = SmoothingMode.HighQuality;


                Element e = null;
                Parser.BaseAddress = this.baseAddress;

                //获取页脚是否显示页码
                bool showPageNo = true;
                if (Reports.Count > 0)
                {
                    XmlNode myReport = Reports[pageIndex];
                    Element report = new Element(myReport);
                    // Only the value "false", in any case and with surrounding spaces, suppresses
                    // the footer for this page; any other value keeps it.
                    string reportShowPageNo = XmlHelper.GetAttText(myReport, "showpageno");
                    if (!string.IsNullOrEmpty(reportShowPageNo))
                    {
                        reportShowPageNo = reportShowPageNo.ToLower().Trim();
                        if (reportShowPageNo == "false")
                        {
                            showPageNo = false;
                        }

                    }
                    int pleft = (int)pageleft;
                    int ptop = (int)pagetop;
                    // Padding is written without units from the truncated margins, so a left
                    // margin of 12 gives "padding-left:12;".
                    report.Style.Add(string.Format("padding-left:{0};padding-top:{1};",pleft,ptop));
                    foreach (XmlNode item in myReport.ChildNodes)
                    {
                        e = Parser.CreateElement(item, report);
                        try
                        {
                            e.Draw(g);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
                if (showPageNo)
                {
                    if (ps != null)
                    {
                        XmlNode pageNoNode = XmlHelper.GetChildNode(ps, "pageno");
                        if (pageNoNode != null)
                        {
                            PageNO pn = new PageNO(pageNoNode, pageIndex, pageCount);
                            //纸张大小（1/100英寸）换成mm；Mono打印时画布的VisibleClipBounds为空，不用它
                            float paperWidth = this.paperSize.Width * 0.254f;
                            float paperHeight = this.paperSize.Height * 0.254f;
                            // For a paper width of 827 hundredths of an inch, 827 × 0.254 gives
                            // 210.058 mm; with 10 mm margins on each side, the footer area starts
                            // at 10 mm and is 190.058 mm wide.
                            RectangleF pagerect = new RectangleF(this.pageleft, this.pagetop, paperWidth - this.pageleft - this.pageright, paperHeight - this.pagetop - this.pagebottom);
                            pn.Draw(g, pagerect, lineShow);
                        }
                    }
                }
            }
        }

        private Panel panelPreview;
        private static int pageIndex;
        private static int pageEndIndex;
        private static int autoHeight;
        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only when it exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the preview panel at the top-left and hooks Load; the constructor calls this before
        /// it sets its defaults.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelPreview = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelPreview
            // 
            this.panelPreview.Location = new System.Drawing.Point(0, 0);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Size = new System.Drawing.Size(236, 74);
            this.panelPreview.TabIndex = 0;
            // 
            // Print
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPreview);
            this.Name = "Print";
            this.Size = new System.Drawing.Size(228, 43);
            this.Load += new System.EventHandler(this.Print_Load);
            this.ResumeLayout(false);
        }
    }
}
