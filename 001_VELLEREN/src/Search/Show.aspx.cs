/*
 * Runs one saved query, chosen by SearchID in the query string, and shows its result in a grid
 * whose columns are built from the result. Page_Load rewrites the query's placeholders into
 * command parameters with accParams, fills them from the query string, rejects results larger than
 * swq.SearchMaxCount and writes the DataSet to a per-user temp file. Sorting, Excel export and the
 * message links work from that file instead of running the query again, so Page_Load must have run
 * first for the same user and SearchID. Sorting writes its result back, so later exports follow
 * the current order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;
using System.Data.OleDb;
using System.Text;
using static VELLEREN.SafeConverter;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace VELLEREN.Search
{
    public partial class Show : autoUserInfo
    {
        #region 加载
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.其它_普通用户_查询分析);
            // The wx link is shown only when swq.wx is nonzero.
            this.lbnWX.Visible = swq.wx != 0;
            if (!IsPostBack)
            {
                this.lbnSMS.DataBind();
                this.lbnHighSMS.DataBind();
                //获取查询记录数据
                DataTable db_search = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                // Stored ShowContent is used when it has at least 10 characters; shorter or empty
                // text falls back to SearchClass.GetSearch, whose text is split on a run of ten
                // equals signs, keeping the second part when there is one.
                string mysql = db_search.Rows[0]["ShowContent"].ToString();
                if (string.IsNullOrEmpty(mysql) || mysql.Length<10)
                {
                    mysql = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    string[] sqls = Regex.Split(mysql, "==========");
                    if (sqls.Length > 1) mysql = sqls[1];
                }
                if (!string.IsNullOrEmpty(mysql))
                {
                    // After accParams every {@name} except userid and schoolid has become @name,
                    // and sp.Params lists each such name once.
                    SWQSqlParam sp = accParams(mysql);
                    OleDbCommand cmd = new OleDbCommand();
                    foreach (string p in sp.Params.Keys)
                    {
                        switch (p)
                        {
                            case "startdate":
                                cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = Request.QueryString["startdate"];
                                break;
                            case "enddate":
                                // The time is appended so the end date covers the whole day: a
                                // bare date becomes that date at 23:59:59.
                                cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = Request.QueryString["enddate"]+" 23:59:59";
                                break;
                            default:
                                string val = Request.QueryString[p];
                                // Only names beginning with key or showkey get a text parameter;
                                // any other placeholder name is left without a value.
                                if (p.StartsWith("key"))
                                {
                                    cmd.Parameters.Add("@" + p, OleDbType.VarChar).Value = val;
                                }
                                if (p.StartsWith("showkey"))
                                {
                                    cmd.Parameters.Add("@" + p, OleDbType.VarChar).Value = val;
                                }
                                break;
                        }
                    }
                    // The school id and user id are passed here because accParams left their
                    // placeholders in the SQL.
                    SqlFunction sf = new SqlFunction(sp.Sql, swq.Tools.GetInt(Request.QueryString["SchoolID"]), UserInfo.UserID, 0);
                    // The count is taken first so an oversized result is rejected through
                    // ErrorManger.Throw before any rows are loaded.
                    if (sf.GetRecordCount(cmd) > swq.SearchMaxCount)
                    {
                        ErrorManger.Throw("查询数据量过大。");
                    }
                    else
                    {
                        DataSet ds = sf.GetNewSourse(cmd);
                        DataTable dtrtf = ds.Tables[0];
                        // One bound column per result column, named after it and sortable by it;
                        // Decimal columns show two decimals, so 3.14159 appears as 3.14.
                        // GridView1_Sorting rebuilds the same columns.
                        for (int i = 0; i < dtrtf.Columns.Count; i++)
                        {

                            BoundField b = new BoundField();
                            b.HeaderText = dtrtf.Columns[i].ColumnName;
                            b.DataField = dtrtf.Columns[i].ColumnName;
                            b.SortExpression = dtrtf.Columns[i].ColumnName;
                            if (dtrtf.Columns[i].DataType.Name == "Decimal")
                            {
                                b.DataFormatString = "{0:f2}";
                            }
                            GridView1.Columns.Add(b);
                        }
                        // The whole DataSet is saved under data_temp_filename so sorting, export
                        // and the message links can work without rerunning the query.
                        Data2File.Write(ds, data_temp_filename);
                        GridView1.DataSource = dtrtf;
                        GridView1.DataBind();
                    }
                    
                }


                if (!swq.SupportSMS)
                {
                    lbnSMS.Visible = false;
                    lbnHighSMS.Visible = false;
                }
                lbnSMS.Visible = false;
                lbnHighSMS.Visible = false;
            }
        }
        #endregion
        #region 排序

        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Columns are cleared and rebuilt from the saved table, the same way Page_Load built
            // them, so they match the data being bound.
            GridView1.Columns.Clear();
            DataSet ds = Data2File.Read(data_temp_filename);
            DataTable dtrtf = ds.Tables[0];
            for (int i = 0; i < dtrtf.Columns.Count; i++)
            {
                BoundField b = new BoundField();
                b.HeaderText = dtrtf.Columns[i].ColumnName;
                b.DataField = dtrtf.Columns[i].ColumnName;
                b.SortExpression = dtrtf.Columns[i].ColumnName;
                if (dtrtf.Columns[i].DataType.Name == "Decimal")
                {
                    b.DataFormatString = "{0:f2}";
                }
                GridView1.Columns.Add(b);
            }
            DataTable dtf = dtrtf;
            if (dtf != null)
            {
                //使用DataTable类中的DefaultView属性得到默认数据视图
                DataView m = dtf.DefaultView;
                //重新给ViewState["by"]赋值
                if (this.ViewState["by"] is string)
                {
                    // Direction alternates on every sort regardless of column: the first click
                    // sorts DESC, the next ASC, and so on.
                    if (this.ViewState["by"].ToString() == "DESC") this.ViewState["by"] = "ASC";
                    else this.ViewState["by"] = "DESC";
                }
                else
                {
                    //否则赋值为DESC
                    this.ViewState["by"] = "DESC";
                }
                //使用DataView类中的Sort属性对数据视图进行排序
                if (!string.IsNullOrEmpty(e.SortExpression)) m.Sort = e.SortExpression + " " + this.ViewState["by"];
                // When SortExpression is empty the view keeps its previous order, but the stored
                // direction has still flipped.
                GridView1.DataSource = m;
                GridView1.DataBind();
                DataSet tods = new DataSet();
                // The sorted view is copied into a new table and saved over the temp file, so
                // later sorts, exports and message links see this order.
                tods.Tables.Add(m.ToTable());
                Data2File.Write(tods, data_temp_filename);
            }



        }
        #endregion
        #region 导出另存为Excel
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Exports the saved result rather than a fresh query, after logging the SearchID and
            // row count.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dtrtf = ds.Tables[0];
                if (dtrtf != null)
                {
                    string text = string.Format("<员工>于<日期>导出查询编号{0}的子查询数据{1}条。", Request.QueryString["SearchID"], dtrtf.Rows.Count);
                    swq.Web.InsertSysLog(text, true, UserEvent.Search);
                    // int.Parse throws when SearchID is not a whole number; for SearchID 12 the
                    // download is named SearchShow12.xls.
                    CreateExcel(dtrtf, string.Format("SearchShow{0}.xls", int.Parse(Request.QueryString["SearchID"])));
                }
            }
        }

        /// <summary>
        /// Builds an Excel 2003 XML spreadsheet: the template holds an empty Table that receives
        /// one caption row and then one row per data row.
        /// </summary>
        private void CreateExcel(DataTable dt, string FileName)
        {
            string xmlTemplate = @"<?xml version=""1.0""?>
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
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlTemplate);
            XmlNamespaceManager nm = new XmlNamespaceManager(new NameTable());
            nm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            nm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace lets CreateRow and CreateCell
            // create Row, Cell and Data in the same namespace as Table, so they serialize without
            // an xmlns override.
            nm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");
            // The indexers find child elements by name; the template's elements carry no prefix,
            // so plain names match.
            XmlNode table = xmlDoc["Workbook"]["Worksheet"]["Table"];
            XmlNode rowNode = CreateRow(xmlDoc, nm);
            foreach (DataColumn column in dt.Columns)
            {
                XmlNode cellNode = CreateCell(xmlDoc, nm, "String", column.Caption);
                rowNode.AppendChild(cellNode);
            }
            table.AppendChild(rowNode);
            foreach (DataRow row in dt.Rows)
            {
                rowNode = CreateRow(xmlDoc, nm);
                foreach (DataColumn column in dt.Columns)
                {
                    string val = row[column.ColumnName].ToString();
                    string typeName = "String";
                    // Int16, Int32, Int64, Decimal and Double columns become Number cells; every
                    // other type, dates included, is written as String.
                    switch (column.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double":
                            typeName = "Number";
                            break;
                    }
                    XmlNode cellNode = CreateCell(xmlDoc, nm, typeName, val);
                    rowNode.AppendChild(cellNode);
                }
                table.AppendChild(rowNode);
            }
            HttpResponse response = this.Page.Response;
            response.ContentType = "application/vnd.ms-excel";
            response.ContentEncoding = Encoding.UTF8;
            response.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
            response.Write(xmlDoc.OuterXml);
            // Response.End stops the page once the XML is written, so nothing else is appended to
            // the download.
            response.End();
        }

        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            XmlElement rowNode = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute idAttr = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            idAttr.Value = "0";
            rowNode.Attributes.Append(idAttr);
            return rowNode;
        }
        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cellNode = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode dataNode = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute idAttr = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            idAttr.Value = dataType;
            dataNode.Attributes.Append(idAttr);
            // InnerXml parses its input as markup, so the value is escaped first; "a<b" ends up as
            // the text a<b.
            dataNode.InnerXml = EscapeValue(dataValue);
            cellNode.AppendChild(dataNode);
            return cellNode;
        }
        private string EscapeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Ampersands are replaced first, otherwise the entities added by the later
                // replacements would be escaped again; "&<" becomes "&amp;&lt;". Null and empty
                // values are returned unchanged.
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }

        public SWQSqlParam accParams(string sql)
        {
            SWQSqlParam sp = new SWQSqlParam();
            string newsql = "";
            Dictionary<string, string> ps = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sql))
            {
                // Placeholders look like {@name:remark}, the separator being a colon, a full-width
                // colon or a pipe; the first replacement strips the remark, leaving {@name}.
                string pattern = @"\{\@(?<name>[A-z0-9]+)[\:|：](?<remark>[^\}]+)\}";
                string patb = @"\{\@(?<name>[A-z0-9]+)\}";
                string text1 = @"\{\@{0}\}";
                sql = Regex.Replace(sql, pattern, "{@$1}", RegexOptions.IgnoreCase);
                newsql = sql;
                MatchCollection mc = Regex.Matches(sql, patb);
                foreach (Match m in mc)
                {
                    string name = m.Groups["name"].Value.ToLower().Trim();
                    // userid and schoolid stay as {@userid} and {@schoolid} in the SQL and are not
                    // listed. Example: "{@StartDate:From} and {@startdate}" gives one key,
                    // startdate, and both become @startdate, because the name is lowercased and
                    // the replacement ignores case.
                    if (name != "userid" && name != "schoolid")
                    {
                        if (!ps.ContainsKey(name))
                        {
                            ps.Add(name, "");
                        }
                        newsql = Regex.Replace(newsql, text1.Replace("{0}", name), "@" + name, RegexOptions.IgnoreCase);
                    }
                }
            }
            sp.Params = ps;
            sp.Sql = newsql;
            return sp;
        }
        #endregion

        protected void lbnSMS_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (dt.Columns.Contains("ShowKey")) dt.Columns.Remove("ShowKey");
                if (dt.Columns.Contains("ShowKey1")) dt.Columns.Remove("ShowKey1");
                if (dt.Columns.Contains("ShowKey2")) dt.Columns.Remove("ShowKey2");
                if (dt.Columns.Contains("ShowKey3")) dt.Columns.Remove("ShowKey3");
                if (dt.Columns.Contains("ShowKey4")) dt.Columns.Remove("ShowKey4");
                if (dt.Columns.Contains("ShowKey5")) dt.Columns.Remove("ShowKey5");

                // Requires the student number column; each distinct value is collected once, and
                // the cast throws when the column is not an int or a row holds DBNull.
                if (dt != null && dt.Columns.Contains(Strings.学号))
                {
                    StringID ids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!ids.Items.Contains((int)dr[Strings.学号])) ids.Items.Add((int)dr[Strings.学号]);
                    }
                    // The name of the id file goes into a session key that includes swq.Partition
                    // before the redirect, which passes the current path as geturl.
                    Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(ids.Ids,text_temp_filename);
                    Response.Redirect("../media/sms/SendToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// Temp file names combine user id and SearchID, so user 5 viewing search 12 uses
        /// ds_show_5_12.tmp and text_show_5_12.tmp, and different users or searches do not
        /// overwrite each other's files.
        /// </summary>
        public string data_temp_filename { get { return string.Format("ds_show_{0}_{1}.tmp",UserInfo.UserID, Request.QueryString["SearchID"]); } }
        public string text_temp_filename { get { return string.Format("text_show_{0}_{1}.tmp", UserInfo.UserID, Request.QueryString["SearchID"]); } }

        protected void lbnHighSMS_Click(object sender, EventArgs e)
        {
            // Unlike lbnSMS_Click, this hands over the full result file rather than a list of
            // student ids.
            Session["Search" + swq.Partition] = data_temp_filename;
            Response.Redirect("../media/sms/SendHighToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
        }

        protected void lbnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (dt.Columns.Contains("ShowKey")) dt.Columns.Remove("ShowKey");
                if (dt.Columns.Contains("ShowKey1")) dt.Columns.Remove("ShowKey1");
                if (dt.Columns.Contains("ShowKey2")) dt.Columns.Remove("ShowKey2");
                if (dt.Columns.Contains("ShowKey3")) dt.Columns.Remove("ShowKey3");
                if (dt.Columns.Contains("ShowKey4")) dt.Columns.Remove("ShowKey4");
                if (dt.Columns.Contains("ShowKey5")) dt.Columns.Remove("ShowKey5");

                // Same id collection as lbnSMS_Click, redirecting to the wxsend page instead.
                if (dt != null && dt.Columns.Contains(Strings.学号))
                {
                    StringID ids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!ids.Items.Contains((int)dr[Strings.学号])) ids.Items.Add((int)dr[Strings.学号]);
                    }
                    Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(ids.Ids, text_temp_filename);
                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// Result of accParams: the parameter names and the rewritten SQL.
        /// </summary>
        [Serializable]
        public class SWQSqlParam
        {
            /// <summary>
            /// Keys are the parameter names accParams found; the values are always empty strings.
            /// </summary>
            public Dictionary<string, string> Params;
            public string Sql;
        }
    }
}
