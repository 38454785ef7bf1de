/*
 * Runs a saved search chosen by the SearchID query value and shows the result in a grid whose
 * columns come from the result table. accParams rewrites the saved SQL into named parameters,
 * which are filled from matching query-string values. SqlFunction then counts and fetches the
 * rows. The fetched DataSet is written to a temp file per user and search through Data2File. Every
 * later postback (sorting, spreadsheet export and the send handlers) reads that file instead of
 * re-running the query, so the first request's Page_Load must have run before any of them work.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

using VELLEREN.Kernel;

using db = VELLEREN.db;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Search
{
    public partial class SearchShow : m.autoUserInfo
    {
        /// <summary>
        /// Carries the rewritten SQL plus the lower-cased placeholder names found in it. Values are
        /// always stored as empty strings, because only the keys decide which parameters get added.
        /// </summary>
        [Serializable]
        public class SWQSqlParam
        {
            public Dictionary<string, string> Params;
            public string Sql;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.其它_普通用户_查询分析);
            if (!IsPostBack)
            {
                // int.Parse throws when SearchID is missing or not numeric, and Rows[0] assumes
                // the search exists.
                DataTable dtShow = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                string sContent = dtShow.Rows[0]["ShowContent"].ToString();
                // ShowContent shorter than 10 characters counts as unset. The fallback text is
                // split on a ten-equals separator, and when a separator is present only the
                // segment after the first one is kept, e.g. "a==========b" gives "b".
                if (string.IsNullOrEmpty(sContent) || sContent.Length < 10)
                {
                    sContent = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    string[] sContents = Regex.Split(sContent, "==========");
                    if (sContents.Length > 1)
                        sContent = sContents[1];
                }
                if (!string.IsNullOrEmpty(sContent))
                {
                    // Example: "where name like {@key1:Name}" comes back as "where name like
                    // @key1", with key1 in Params.
                    SWQSqlParam sp = accParams(sContent);
                    OleDbCommand cmd = new OleDbCommand();
                    foreach (string key in sp.Params.Keys)
                    {
                        switch (key)
                        {
                            case "startdate":
                                // Both date bounds are typed as timestamps. The end bound gets
                                // 23:59:59 appended, so a bare date covers its whole day.
                                cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = Request.QueryString["startdate"];
                                break;
                            case "enddate":
                                cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = Request.QueryString["enddate"] + " 23:59:59";
                                break;
                            default:
                                // Other keys get a VarChar parameter only when they start with
                                // "key" or "showkey". A placeholder with any other name gets no
                                // parameter at all.
                                string val = Request.QueryString[key];
                                if (key.StartsWith("key"))
                                {
                                    cmd.Parameters.Add("@" + key, OleDbType.VarChar).Value = val;
                                }
                                if (key.StartsWith("showkey"))
                                {
                                    cmd.Parameters.Add("@" + key, OleDbType.VarChar).Value = val;
                                }
                                break;
                        }
                    }
                    SqlFunction fun = new SqlFunction(sp.Sql, swq.Tools.GetInt(Request.QueryString["SchoolID"]), UserInfo.UserID, 0);
                    // The count runs first, so an oversize result is refused with an error before
                    // the full result set is loaded.
                    if (fun.GetRecordCount(cmd) > swq.SearchMaxCount)
                    {
                        VELLEREN.Kernel.ErrorManger.Throw("查询数据量过大。", false);
                    }
                    else
                    {
                        DataSet ds = fun.GetNewSourse(cmd);
                        DataTable dt = ds.Tables[0];
                        // Adds one BoundField per result column, with SortExpression set so header
                        // clicks raise GridView1_Sorting. Decimal columns show two decimals, e.g.
                        // 12.5 as "12.50".
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            BoundField bf = new BoundField();
                            bf.HeaderText = dt.Columns[i].ColumnName;
                            bf.DataField = dt.Columns[i].ColumnName;
                            bf.SortExpression = dt.Columns[i].ColumnName;
                            if (dt.Columns[i].DataType.Name == "Decimal")
                            {
                                bf.DataFormatString = "{0:f2}";
                            }
                            GridView1.Columns.Add(bf);
                        }
                        // The data is cached before binding, so the sort, export and send handlers
                        // see exactly what was shown.
                        Data2File.Write(ds, data_temp_filename);
                        GridView1.DataSource = dt;
                        GridView1.DataBind();
                    }
                }
                if (!swq.SupportSMS)
                {
                }
            }
        }

        /// <summary>
        /// Columns are cleared and rebuilt from the cached table so the column set is not
        /// duplicated.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            GridView1.Columns.Clear();
            DataSet ds = Data2File.Read(data_temp_filename);
            DataTable dt = ds.Tables[0];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    bf.DataFormatString = "{0:f2}";
                }
                GridView1.Columns.Add(bf);
            }

            if (dt != null)
            {
                DataView dv = dt.DefaultView;

                // The direction flips on every sort, whichever column is clicked: DESC first, then
                // ASC, then DESC again.
                if (ViewState["by"] is string)
                {
                    if (ViewState["by"].ToString() == "DESC")
                        ViewState["by"] = "ASC";
                    else ViewState["by"] = "DESC";
                }
                else
                {
                    ViewState["by"] = "DESC";
                }
                if (!string.IsNullOrEmpty(e.SortExpression))
                    dv.Sort = e.SortExpression + " " + ViewState["by"];
                GridView1.DataSource = dv;
                GridView1.DataBind();

                // The sorted view is saved back, so export and sending follow the displayed order.
                DataSet dssort = new DataSet();
                dssort.Tables.Add(dv.ToTable());
                Data2File.Write(dssort, data_temp_filename);
            }
        }

        /// <summary>
        /// Exports the cached result. Nothing is written when Data2File.Read returns null.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable exceldt = ds.Tables[0];
                if (exceldt != null)
                {
                    CreateExcel(exceldt, string.Format("SearchShow.xls"));
                }
            }
        }

        #region Excel
        /// <summary>
        /// Builds an Excel XML spreadsheet from a template holding one empty Table. It appends a
        /// header row of column captions and one row per data row, then sends the result as a
        /// download attachment. Response.End stops the request, so nothing after this call runs.
        /// </summary>
        private void CreateExcel(DataTable dt, string FileName)
        {
            string xmlhead = @"<?xml version=""1.0""?>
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
            XmlDocument xmldocument = new XmlDocument();
            xmldocument.LoadXml(xmlhead);
            XmlNamespaceManager xmlnsm = new XmlNamespaceManager(new NameTable());
            xmlnsm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            xmlnsm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            xmlnsm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            xmlnsm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace lets CreateRow and CreateCell
            // put Row, Cell and Data in the template's default namespace, where Excel expects
            // them.
            xmlnsm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");
            XmlNode xmltable = xmldocument["Workbook"]["Worksheet"]["Table"];

            XmlNode rowHead = CreateRow(xmldocument, xmlnsm);

            foreach (DataColumn column in dt.Columns)
            {
                XmlNode cell = CreateCell(xmldocument, xmlnsm, "String", column.Caption);
                rowHead.AppendChild(cell);
            }
            xmltable.AppendChild(rowHead);

            foreach (DataRow row in dt.Rows)
            {
                XmlNode rowNode = CreateRow(xmldocument, xmlnsm);

                foreach (DataColumn column in dt.Columns )
                {
                    string cellVal = row[column.ColumnName].ToString();
                    string cellType = "String";
                    // Integer, Decimal and Double columns become Number cells. Every other type,
                    // dates included, is written as String.
                    switch (column.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double": cellType = "Number"; break;
                    }

                    XmlNode cell = CreateCell(xmldocument, xmlnsm, cellType, cellVal);
                    rowNode.AppendChild(cell);
                }
                xmltable.AppendChild(rowNode);
            }

            HttpResponse response = this.Page.Response;
            response.ContentType = "application/vnd.ms-excel";
            response.ContentEncoding = Encoding.UTF8;
            response.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
            response.Write(xmldocument.OuterXml);
            response.End();
        }
        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            XmlElement row = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute rowAttr = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            rowAttr.Value = "0";
            row.Attributes.Append(rowAttr);
            return row;
        }
        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cell = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode data = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute dataAttr = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            dataAttr.Value = dataType;
            data.Attributes.Append(dataAttr);
            // The value is set through InnerXml, so it must be escaped first.
            data.InnerXml = EscapeValue(dataValue);
            cell.AppendChild(data);
            return cell;
        }
        private string EscapeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The ampersand is replaced first so the entities added by the later replacements
                // are not escaped again, e.g. "a<b&c" becomes "a&lt;b&amp;c". Null or empty input
                // is returned unchanged.
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }
        #endregion

        #region 解析SWQSQL语句用的方法
        public SWQSqlParam accParams(string sql)
        {
            SWQSqlParam sp = new SWQSqlParam();
            string retSql = "";
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sql))
            {
                string regParam = @"\{\@(?<name>[A-z0-9]+)[\:|：](?<remark>[^\}]+)\}";
                string regParam2 = @"\{\@(?<name>[A-z0-9]+)\}";
                string regFormatter = @"\{\@{0}\}";
                sql = Regex.Replace(sql, regParam, "{@$1}", RegexOptions.IgnoreCase);
                retSql = sql;
                MatchCollection mc = Regex.Matches(sql, regParam2);
                foreach (Match m in mc)
                {
                    string key = m.Groups["name"].Value.ToLower().Trim();
                    if (key != "userid" && key != "schoolid")
                    {
                        if (!p.ContainsKey(key))
                        {
                            p.Add(key, "");
                        }
                        // The replacement ignores case, so {@Key1} and {@KEY1} both become @key1.
                        retSql = Regex.Replace(retSql, regFormatter.Replace("{0}", key), "@" + key, RegexOptions.IgnoreCase);
                    }
                }

            }
            sp.Params = p;
            sp.Sql = retSql;
            return sp;
        }
        #endregion

        /// <summary>
        /// Removes the ShowKey to ShowKey5 columns and collects each distinct int from the column
        /// named by Rs.Strings.学号. It writes that id list to text_temp_filename, stores the file
        /// name in Session under "Search" plus the partition, and redirects to the SMS page with
        /// the current path as geturl. Without that column it shows the not-found message instead.
        /// </summary>
        protected void ibnSMS_Click(object sender, ImageClickEventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable sendRange = ds.Tables[0];
                if (sendRange.Columns.Contains("ShowKey")) sendRange.Columns.Remove("ShowKey");
                if (sendRange.Columns.Contains("ShowKey1")) sendRange.Columns.Remove("ShowKey1");
                if (sendRange.Columns.Contains("ShowKey2")) sendRange.Columns.Remove("ShowKey2");
                if (sendRange.Columns.Contains("ShowKey3")) sendRange.Columns.Remove("ShowKey3");
                if (sendRange.Columns.Contains("ShowKey4")) sendRange.Columns.Remove("ShowKey4");
                if (sendRange.Columns.Contains("ShowKey5")) sendRange.Columns.Remove("ShowKey5");
                if (sendRange != null && sendRange.Columns.Contains(Rs.Strings.学号))
                {
                    StringID sid = new StringID();
                    foreach (DataRow dr in sendRange.Rows)
                    {
                        // The cast requires the column to hold Int32 values. A repeated id is
                        // added only once.
                        if (!sid.Items.Contains((int)dr[Rs.Strings.学号]))
                            sid.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(sid.Ids, text_temp_filename);
                    Response.Redirect("../SMS/SendToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// Passes the full cached result file name rather than an id list, so the target page gets
        /// the whole table.
        /// </summary>
        protected void ibnHighSMS_Click(object sender, ImageClickEventArgs e)
        {
            Session["Search"+swq.Partition] = data_temp_filename;
            Response.Redirect("../SMS/SendHighToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
        }

        /// <summary>
        /// Does the same as ibnSMS_Click but redirects to the weixin sending page.
        /// </summary>
        protected void btnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable sendRange = ds.Tables[0];
                if (sendRange.Columns.Contains("ShowKey")) sendRange.Columns.Remove("ShowKey");
                if (sendRange.Columns.Contains("ShowKey1")) sendRange.Columns.Remove("ShowKey1");
                if (sendRange.Columns.Contains("ShowKey2")) sendRange.Columns.Remove("ShowKey2");
                if (sendRange.Columns.Contains("ShowKey3")) sendRange.Columns.Remove("ShowKey3");
                if (sendRange.Columns.Contains("ShowKey4")) sendRange.Columns.Remove("ShowKey4");
                if (sendRange.Columns.Contains("ShowKey5")) sendRange.Columns.Remove("ShowKey5");
                if (sendRange != null && sendRange.Columns.Contains(Rs.Strings.学号))
                {
                    StringID sid = new StringID();
                    foreach (DataRow dr in sendRange.Rows)
                    {
                        if (!sid.Items.Contains((int)dr[Rs.Strings.学号]))
                            sid.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(sid.Ids, text_temp_filename);
                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }

        public string data_temp_filename
        {
            get
            {
                // Example: user 12 viewing SearchID 5 uses "ds_show_12_5.tmp". Running the same
                // search twice shares one file, and the latest write wins.
                return string.Format(@"ds_show_{0}_{1}.tmp", UserInfo.UserID, Request.QueryString["SearchID"]);
            }
        }

        /// <summary>
        /// Holds the id list written by the send handlers. It is named like data_temp_filename but
        /// with a "text_show_" prefix.
        /// </summary>
        public string text_temp_filename
        {
            get
            {
                return string.Format(@"text_show_{0}_{1}.tmp", UserInfo.UserID, Request.QueryString["SearchID"]);
            }
        }
    }
}
