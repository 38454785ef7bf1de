/*
 * Lets a user with the SQL query permission run a typed query and then show it in a sortable grid,
 * download it as an Excel XML spreadsheet, or pass student IDs from it to SMS or weixin sending
 * pages. btnSelect_Click and GridView1_Sorting both go through Bind, which turns away text that
 * IsSelect rejects, runs the query and writes the DataSet to a temp file named from
 * UserInfo.UserID. The SMS and weixin handlers read that file back instead of running the query
 * again, so they depend on an earlier Bind by the same user. Sort direction is kept in
 * ViewState["by"], and the code box height round-trips through a posted form field.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using VELLEREN;
using VELLEREN.UserCol;
using System.Text;
using System.Xml;
using System.Globalization;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Search
{
    public class SqlSearch : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected VELLEREN.UserCol.CodeBox tbxSql;
        protected System.Web.UI.WebControls.CheckBox cbxExcel;
        protected System.Web.UI.WebControls.Button btnSelect;
        protected System.Web.UI.WebControls.LinkButton lbnWX;
        protected System.Web.UI.WebControls.LinkButton lbnSMS;
        protected System.Web.UI.WebControls.LinkButton lbnHighSMS;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Label labMsg;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.CallPurview(Purviews.行政_报表开发者_SQL查询);

            if (!IsPostBack)
            {
                // The links start disabled and are enabled only after a query runs without an
                // error message.
                this.lbnSMS.Enabled = false;
                this.lbnHighSMS.Enabled = false;
                lbnSMS.ToolTip = "点我可以发短信";
                lbnHighSMS.ToolTip = "点我可以编程方式发短信";

                lbnSMS.DataBind();
                lbnHighSMS.DataBind();

                if (!VELLEREN.swq.SupportSMS)
                {
                    lbnSMS.Visible = false;
                    lbnHighSMS.Visible = false;
                }
                // Whatever SupportSMS says, both links end up hidden here.
                lbnSMS.Visible = false;
                lbnHighSMS.Visible = false;
            }

            if (!string.IsNullOrEmpty(Request.Form["codeboxheight"]))
            {
                double codeBoxHeight;
                // Parsing and formatting both use the invariant culture, so a height such as 320.5
                // is written as 320.5 and not 320,5, and only a value that parses as a number
                // reaches the script.
                if (double.TryParse(Request.Form["codeboxheight"], NumberStyles.Float, CultureInfo.InvariantCulture, out codeBoxHeight))
                {
                    ClientScript.RegisterStartupScript(typeof(string), "_reportid_keyid_height", string.Format(CultureInfo.InvariantCulture, "document.getElementById(\"tbxSql_div_HtmlBox\").style.height = {0}+\"px\"; h = {0};document.getElementById(\"codeboxheight\").value = h;", codeBoxHeight), true);
                }
            }
        }

        protected void btnSelect_Click(object sender, System.EventArgs e)
        {
            // The label is cleared first because the check below reads empty label text as
            // success; any error from Bind leaves text in it.
            labMsg.Text = "";
            Bind("");
            if (tbxSql.Text.Trim() != "")
                if (labMsg.Text == "")
                {
                    this.lbnSMS.Enabled = true;
                    this.lbnHighSMS.Enabled = true;
                }
        }

        private void Bind(string Sort)
        {
            string sqlStr = tbxSql.Text.Trim();

            if (!string.IsNullOrEmpty(sqlStr))
            {
                try
                {
                    // Text that IsSelect rejects gets the message and returns before anything is
                    // run.
                    if (!swq.Tools.IsSelect(sqlStr))
                    {
                        labMsg.Text = "非法的SQL查询。系统不允许含有 insert、update、delete 等指令的SQL查询。";
                        return;
                    }
                    SqlFunction sf = new SqlFunction(swq.Tools.filterFormatSymbol(sqlStr, true));
                    System.Data.DataSet ds = sf.GetNewSourse(new OleDbCommand());

                    // The result is saved before the Excel or grid branch, so the SMS and weixin
                    // handlers see the latest query even after an Excel download.
                    Data2File.Write(ds, data_temp_filename);

                    // Either the checkbox or an Excel query parameter picks the download;
                    // CreateExcel ends the response, so the grid is not bound.
                    if (this.cbxExcel.Checked || Request.QueryString["Excel"] != null)
                    {
                        CreateExcel(ds, "Report.xls");
                        return;
                    }

                    DataView DataSourse1 = ds.Tables[0].DefaultView;

                    // The direction flips on every Bind, plain runs included: the first run stores
                    // ASC, so the first sort click sorts DESC and the next one ASC.
                    if (this.ViewState["by"] is string)
                    {
                        if (this.ViewState["by"].ToString() == "DESC")
                            this.ViewState["by"] = "ASC";
                        else
                            this.ViewState["by"] = "DESC";
                    }
                    else
                    {
                        this.ViewState["by"] = "ASC";
                    }

                    // An empty Sort, as from the select button, keeps the order the query
                    // returned.
                    if (Sort != "")
                        DataSourse1.Sort = Sort + " " + this.ViewState["by"];

                    GridView1.DataSource = DataSourse1;
                    GridView1.DataBind();
                }
                catch (Exception ex)
                {
                    // Any failure from parsing through running the query shows only its message,
                    // which also keeps the send links disabled.
                    labMsg.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Fills a SpreadsheetML template: one header row of column captions, then one row for each
        /// DataRow.
        /// </summary>
        private void CreateExcel(DataSet ds, string FileName)
        {
            string strXml = @"<?xml version=""1.0"" standalone=""yes""?>
            <?mso-application progid=""Excel.Sheet""?>
            <Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
             xmlns:o=""urn:schemas-microsoft-com:office:office""
             xmlns:x=""urn:schemas-microsoft-com:office:excel""
             xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""
             xmlns:html=""http://www.w3.org/TR/REC-html40"">
              <Worksheet ss:Name=""Sheet1"">
                <Table x:FullColumns=""1""
                 x:FullRows=""1"" ss:DefaultColumnWidth=""54"" ss:DefaultRowHeight=""14.25"">
                </Table>
              </Worksheet>
            </Workbook>
            ";
            DataTable dt = ds.Tables[0];
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(strXml);

            XmlNamespaceManager nm = new XmlNamespaceManager(xmlDoc.NameTable);

            nm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            nm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace gives Row, Cell and Data the
            // same namespace as Table when CreateRow and CreateCell look it up.
            nm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");

            XmlNode tableNode = xmlDoc["Workbook"]["Worksheet"]["Table"];
            XmlNode rowNode = CreateRow(xmlDoc, nm);

            foreach (DataColumn dc in dt.Columns)
            {
                XmlNode cellNode = CreateCell(xmlDoc, nm, "String", dc.Caption);
                rowNode.AppendChild(cellNode);
            }

            tableNode.AppendChild(rowNode);

            foreach (DataRow dr in dt.Rows)
            {
                rowNode = CreateRow(xmlDoc, nm);
                foreach (DataColumn dc in dt.Columns)
                {
                    string dataValue = dr[dc.ColumnName].ToString();
                    string dataType = "String";
                    // Only these five types are written as Number; every other type, such as
                    // DateTime, Boolean or Single, is written as String text.
                    switch (dc.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double":
                            dataType = "Number";
                            break;
                    }
                    XmlNode cellNode = CreateCell(xmlDoc, nm, dataType, dataValue);
                    rowNode.AppendChild(cellNode);
                }
                tableNode.AppendChild(rowNode);
            }

            HttpResponse resp = this.Page.Response;

            resp.ContentType = "application/vnd.ms-excel";
            resp.ContentEncoding = System.Text.Encoding.UTF8;
            resp.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
            resp.Write(xmlDoc.OuterXml);
            // Ending the response here keeps the page's own HTML out of the downloaded file.
            resp.End();
        }

        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            XmlElement rowNode = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute attrAuto = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            attrAuto.Value = "0";
            rowNode.Attributes.Append(attrAuto);

            return rowNode;
        }

        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cellNode = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode dataNode = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute attrType = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));

            attrType.Value = dataType;
            dataNode.Attributes.Append(attrType);

            // InnerXml parses markup, so the value is escaped first; an empty value stays empty.
            dataNode.InnerXml = EscapeValue(dataValue);
            cellNode.AppendChild(dataNode);

            return cellNode;
        }

        private string EscapeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The ampersand is replaced first so the entities added by the later replacements
                // are not escaped twice ("<" becomes "&lt;", not "&amp;lt;").
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }

        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            ViewState["SortEx"] = e.SortExpression;
            // Each sort click runs the whole query from the code box again before the new order is
            // applied.
            Bind(e.SortExpression);
        }

        protected void lbnSMS_Click(object sender, EventArgs e)
        {
            // Nothing happens when no saved result exists. The student ID column must hold int
            // values or the cast throws, and repeated IDs are dropped while first-seen order is
            // kept.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID stu = new StringID();

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!stu.Items.Contains((int)dr[Rs.Strings.学号]))
                            stu.Items.Add((int)dr[Rs.Strings.学号]);
                    }

                    // The session key, which has Partition appended, carries the name of the ID
                    // list file for the page redirected to next.
                    Session["Search" + VELLEREN.swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(stu.Ids, text_temp_filename);

                    Response.Redirect("../media/sms/SendToStudent.aspx");
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// One file per user, so each new query replaces the previous saved result.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("ds_{0}.tmp", UserInfo.UserID);
            }
        }

        public string text_temp_filename
        {
            get
            {
                return string.Format("text_{0}.tmp", UserInfo.UserID);
            }
        }

        protected void lbnHighSMS_Click(object sender, EventArgs e)
        {
            // Unlike the plain SMS link, this passes the saved DataSet file itself rather than an
            // extracted ID list.
            Session["Search" + VELLEREN.swq.Partition] = data_temp_filename;
            Response.Redirect("../media/sms/SendHighToStudent.aspx");
        }

        /// <summary>
        /// Extracts student IDs the same way as lbnSMS_Click, then sends the current path and query
        /// along as geturl.
        /// </summary>
        protected void lbnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID stu = new StringID();

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!stu.Items.Contains((int)dr[Rs.Strings.学号]))
                            stu.Items.Add((int)dr[Rs.Strings.学号]);
                    }

                    Session["Search" + VELLEREN.swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(stu.Ids, text_temp_filename);


                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }
    }
}
