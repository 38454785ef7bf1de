/*
 * Base page for saved search reports. On each load it checks the query-analysis permission and
 * resolves the search ID from the requested file name; on the first load it also reads the
 * search's name, remark, access and lock state. A derived page supplies a DataTable through
 * SetDataSource, which stores it in a per-user, per-search temp file and binds it. Bind builds
 * grid columns from the table, adds an optional detail link column, sorts, and draws a chart when
 * ChartText and ChartValue columns exist. Sorting, chart-type and export handlers later reread
 * that temp file instead of rerunning the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;
using System.Web;
using System.Text;
using System.Xml;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN
{
    public class baseSearch : autoUserInfo
    {

        /// <summary>
        /// Located by ID in page_load on every request, and null when the derived page has no such
        /// control. Bind uses gdvData without a null test, so a page that binds needs a GridView
        /// with ID gdvData.
        /// </summary>
        GridView gdvData;
        DropDownList ddlChartType;
        Button btnExport;
        System.Web.UI.HtmlControls.HtmlTable tabPrint;

        /// <summary>
        /// Columns that feed the detail link and are hidden in the grid and export. The getter
        /// returns a fresh empty list that is not stored, so a list must be assigned through the
        /// setter to persist.
        /// </summary>
        public List<string> ShowKeys
        {
            get
            {
                return ViewState["ShowKeys"] == null ? new List<string>() : (List<string>)ViewState["ShowKeys"];
            }
            set
            {
                ViewState["ShowKeys"] = value;
            }
        }
        /// <summary>
        /// Subscribing here lets every derived page run page_load on Load without wiring it itself.
        /// </summary>
        public baseSearch()
        {
            this.Page.Load += this.page_load;
        }


        public string SearchName
        {
            get
            {
                // Set only on the first request in page_load; ViewState carries it through
                // postbacks, and it reads as an empty string before then.
                return (ViewState["SearchName"] ?? "").ToString();
            }
        }

        public string Remark
        {
            get
            {
                return (ViewState["Remark"] ?? "").ToString();
            }
        }

        public int SearchID
        {
            get
            {
                return int.Parse((ViewState["SearchID"] ?? "0").ToString());
            }
            set
            {
                ViewState["SearchID"] = value;
            }
        }
        /// <summary>
        /// 增加详细地址格式化
        /// </summary>
        public string DataNavigateUrlFormatString
        {
            get
            {
                // Bind gives this to HyperLinkField, which fills it from each row's ShowKeys
                // columns, e.g. "Detail.aspx?id={0}" with key ID 5 gives Detail.aspx?id=5.
                return (ViewState["DataNavigateUrlFormatString"] ?? "").ToString();
            }
            set
            {
                ViewState["DataNavigateUrlFormatString"] = value;
            }
        }

        /// <summary>
        /// 前置事件集合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void page_load(object sender, System.EventArgs e)
        {
            this.CallPurview(Purviews.其它_普通用户_查询分析);
            swq.JScript.regWin();
            swq.JScript.wpCalendar();
            // Recomputed from the request path on every request, and it must be set before the
            // lookup below and before data_temp_filename is used.
            this.SearchID = GetSearchID();
            if (!IsPostBack)
            {
                // First request only. Rows[0] means a row for this ID must exist; Allow 0 is
                // passed as false with the group and user list, and a LockState other than 1 shows
                // the disabled message.
                DataTable dt = db.Search.GetSearch(this.SearchID);
                bool r = IsRead((int)dt.Rows[0]["Allow"] == 0 ? false : true, dt.Rows[0]["GroupAndUsers"].ToString());
                if (!r) Message.Show("访问权限不足。");
                int sLockState = (int)dt.Rows[0]["LockState"];
                if (sLockState != 1) Message.Show(Rs.Messages.查询已禁用);
                ViewState["SearchName"] = (string)dt.Rows[0]["SearchName"];
                ViewState["Remark"] = dt.Rows[0]["Remark"].ToString();
            }
            // Handlers are attached on every request, postbacks included, because ASP.NET raises a
            // control's postback events only to handlers attached during that request.
            gdvData = (GridView)this.FindControl("gdvData");
            if (gdvData != null)
                gdvData.Sorting += this.gdvData_Sorting;
            ddlChartType = (DropDownList)this.FindControl("ddlChartType");
            if (ddlChartType != null)
                ddlChartType.SelectedIndexChanged += this.ddlChartType_SelectedIndexChanged;
            btnExport = (Button)this.FindControl("btnExport");
            if (btnExport != null)
                btnExport.Click += this.btnExport_Click;
            tabPrint = (System.Web.UI.HtmlControls.HtmlTable)this.FindControl("tabPrint");

        }

        /// <summary>
        /// Fills Chart1 from the ChartText labels and ChartValue numbers of dt, one point per row
        /// in the table's stored order, using Series1, Legend1 and ChartArea1, which the page
        /// markup must define.
        /// </summary>
        public void Chart(DataTable dt, int chartType)
        {
            // 命名空间 VELLEREN.Chart（Chart/Affairs_Class.cs）遮住了图表控件类 Chart，故写全名
            System.Web.UI.DataVisualization.Charting.Chart Chart1 = (System.Web.UI.DataVisualization.Charting.Chart)this.FindControl("Chart1");
            // Returns without drawing when the page has no Chart1 or either column is missing.
            if (Chart1 == null) return;
            if (!dt.Columns.Contains("ChartText")) return;
            if (!dt.Columns.Contains("ChartValue")) return;
            List<Color> colorList = swq.Tools.GetColor();
            string SearchName = "";
            Chart1.Titles.Add(SearchName);
            Chart1.Series["Series1"].ChartType = (SeriesChartType)chartType;
            // Pie charts label slices with their percentage and show the legend; other types label
            // points with their value, hide the legend and get explicit colors below.
            if (chartType == (int)SeriesChartType.Pie)
            {
                Chart1.Series["Series1"].Label = "#PERCENT{P}";
                Chart1.Series["Series1"].ToolTip = "#VAL #PERCENT{P}";
                Chart1.Legends["Legend1"].Enabled = true;
            }
            else
            {
                Chart1.Series["Series1"].Label = "#VAL";
                Chart1.Series["Series1"].ToolTip = "#VAL #PERCENT{P}";
                Chart1.Legends["Legend1"].Enabled = false;
            }
            Chart1.Series["Series1"].LabelForeColor = Color.Black;

            Chart1.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = true;
            Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1;
            Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            int i = 0;
            Object count = dt.Compute("sum(ChartValue)", "");
            decimal cnt = swq.Tools.GetDecimal(count);
            foreach (DataRow r in dt.Rows)
            {
                DataPoint point = new DataPoint();
                point.AxisLabel = r["ChartText"].ToString();
                point.BorderWidth = 0;
                point.IsValueShownAsLabel = true;
                // Cycles the color index: with 5 colors, the sixth row has i 5, which becomes 0,
                // so rows reuse colors in order.
                if (i >= colorList.Count)
                {
                    i = i - colorList.Count;
                }
                if (chartType != (int)SeriesChartType.Pie)
                    point.Color = colorList[i];

                point.YValues.SetValue(Convert.ToDouble(r["ChartValue"]), 0);
                point.LegendText = r["ChartText"].ToString();
                Chart1.Series["Series1"].Points.Add(point);
                i++;
            }

        }

        public void SetDataSource(DataTable dt)
        {
            // The flag is set even when dt is null, and the chart-type and export handlers act
            // only once it exists, reading the temp file.
            ViewState["loadxml"] = true;
            if (dt == null) return;
            dt.TableName = "tb";

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            // Saved under data_temp_filename so sorting, chart changes and export can rebind from
            // the file on later postbacks without rerunning the query.
            Data2File.Write(ds, data_temp_filename);

            if (ds != null)
            {
                this.Bind(dt);
            }
        }

        public DataSet Bind(DataTable dt)
        {
            // Uses the dropdown's current value as the chart type, or 0 when the page has no
            // dropdown; the value must parse as an integer.
            if (ddlChartType == null)
                return Bind(dt, "", 0);
            else
                return Bind(dt, "", int.Parse(ddlChartType.SelectedValue));

        }

        /// <summary>
        /// Rebuilds the grid's columns from dt on each call so they match the table, then sorts,
        /// charts, binds and returns a sorted copy of the data.
        /// </summary>
        public DataSet Bind(DataTable dt, string Sort, int chartType)
        {
            gdvData.Columns.Clear();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    // Decimal columns show two decimals, e.g. 3.14159 as 3.14.
                    bf.DataFormatString = "{0:f2}";
                }
                gdvData.Columns.Add(bf);
            }
            if (ShowKeys != null && ShowKeys.Count > 0)
            {
                // The link is appended after the data columns and takes its URL values from the
                // ShowKeys columns.
                HyperLinkField hf = new HyperLinkField();
                string[] ShowKeyItems = ShowKeys.ToArray();
                hf.HeaderText = "明细";
                hf.DataNavigateUrlFields = ShowKeyItems;
                hf.DataNavigateUrlFormatString = DataNavigateUrlFormatString;
                hf.Text = "明细";
                gdvData.Columns.Add(hf);
            }

            foreach (DataControlField dcf in gdvData.Columns)
            {
                // Key columns stay bound so the link can read them but are hidden, matched by
                // header text, which equals the column name.
                if (ShowKeys.Contains(dcf.HeaderText))
                {
                    dcf.Visible = false;
                }
            }

            DataView dataView = dt.DefaultView;
            // Direction flips on every call, whether or not a sort expression is passed: the first
            // call gives ASC, the next DESC, so clicking a header twice reverses the order.
            if (ViewState["by"] is string)
            {
                if (ViewState["by"].ToString() == "DESC")
                    ViewState["by"] = "ASC";
                else
                    ViewState["by"] = "DESC";
            }
            else
            {
                ViewState["by"] = "ASC";
            }
            if (Sort != "")
                dataView.Sort = Sort + " " + ViewState["by"];
            // The chart uses dt in its stored order, not the sorted view, and the print table is
            // shown only when a chart is drawn.
            if (dt.Columns.Contains("ChartText") && dt.Columns.Contains("ChartValue"))
            {
                if (tabPrint != null) tabPrint.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "block");
                this.Chart(dt, chartType);
            }
            gdvData.DataSource = dataView;

            // ChartText and ChartValue leave the grid only after the chart has used them; dt keeps
            // them. They are found first and removed after the loop, since removing while
            // enumerating is not allowed.
            DataControlField removeDataField = null;
            DataControlField removeDataField2 = null;
            foreach (DataControlField dcf in gdvData.Columns)
            {
                if (dcf.HeaderText == "ChartText")
                {
                    removeDataField = dcf;
                }
                if (dcf.HeaderText == "ChartValue")
                {
                    removeDataField2 = dcf;
                }
            }
            if (removeDataField != null)
            {
                gdvData.Columns.Remove(removeDataField);
            }
            if (removeDataField2 != null)
            {
                gdvData.Columns.Remove(removeDataField2);
            }
            gdvData.DataBind();

            // ToTable copies the rows in the view's sorted order, so the caller can save the
            // sorted data.
            DataSet ds = new DataSet();
            ds.Tables.Add(dataView.ToTable());

            return ds;

        }

        protected void gdvData_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Rebinds from the saved file and writes the sorted result back, so later rebinds and
            // exports see the rows in this order.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataSet ds2 = this.Bind(ds.Tables[0], e.SortExpression, int.Parse(ddlChartType == null ? "0" : ddlChartType.SelectedValue));
                Data2File.Write(ds2, data_temp_filename);
            }
        }

        protected void ddlChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Acts only after SetDataSource has run; the rebound result is not saved back.
            if (ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataSet ds2 = this.Bind(ds.Tables[0], "", int.Parse(((DropDownList)sender).SelectedValue));
                }
            }
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    
                    // Key columns and then chart columns are removed from the table read from the
                    // file, so the spreadsheet shows only data columns. Names are collected first
                    // because columns cannot be removed while the collection is being enumerated.
                    if (ShowKeys != null && ShowKeys.Count > 0)
                    {
                        List<string> removeKey = new List<string>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            if (ShowKeys.Contains(col.ColumnName))
                            {
                                removeKey.Add(col.ColumnName);
                            }
                        }
                        foreach (string key in removeKey)
                        {
                            dt.Columns.Remove(key);
                        }
                    }
                    if (dt.Columns.Contains("ChartText")) dt.Columns.Remove("ChartText");
                    if (dt.Columns.Contains("ChartValue")) dt.Columns.Remove("ChartValue");
                    ExportExcel.CreateExcel(ds, "Excel.xls");
                }
            }
        }

        /// <summary>
        /// 随机获取颜色
        /// </summary>
        /// <returns></returns>
        public static Color GetColor()
        {
            // Next(1, 22) yields 1 to 21; each number maps to a fixed named color.
            Random random = new Random();
            int tmp = random.Next(1, 22);

            switch (tmp)
            {
                case 1:
                    return Color.AliceBlue;
                case 2:
                    return Color.AntiqueWhite;
                case 3:
                    return Color.Aqua;
                case 4:
                    return Color.Aquamarine;
                case 5:
                    return Color.Azure;
                case 6:
                    return Color.Beige;
                case 7:
                    return Color.Bisque;
                case 8:
                    return Color.Green;
                case 9:
                    return Color.BlanchedAlmond;
                case 10:
                    return Color.SkyBlue;
                case 11:
                    return Color.BlueViolet;
                case 12:
                    return Color.Brown;
                case 13:
                    return Color.BurlyWood;
                case 14:
                    return Color.CadetBlue;
                case 15:
                    return Color.Chartreuse;
                case 16:
                    return Color.Chocolate;
                case 17:
                    return Color.Coral;
                case 18:
                    return Color.CornflowerBlue;
                case 19:
                    return Color.Cornsilk;
                case 20:
                    return Color.Crimson;
                case 21:
                    return Color.Cyan;
                case 22:
                    return Color.DarkBlue;
                default:
                    return Color.Azure;
            }

        }

        public int GetSearchID()
        {
            int searchid = 0;
            // The page's file name alone identifies the search; for the request path
            // /report/Sales.aspx the lookup gets Sales.aspx.
            string text = Path.GetFileName(Request.Path).ToString();

            searchid = db.Search.GetPluglnsFileSID(text);
            return searchid;
        }

        /// <summary>
        /// Exports the saved data as Search{SearchID}.xls, e.g. Search12.xls, after dropping
        /// ShowKeys columns; unlike btnExport_Click it keeps ChartText and ChartValue.
        /// </summary>
        public void CreateExcel()
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                if (ShowKeys != null && ShowKeys.Count > 0)
                {
                    List<string> removeKey = new List<string>();
                    foreach (DataColumn col in dt.Columns)
                    {
                        if (ShowKeys.Contains(col.ColumnName))
                        {
                            removeKey.Add(col.ColumnName);
                        }
                    }
                    foreach (string key in removeKey)
                    {
                        dt.Columns.Remove(key);
                    }
                }

                if (ds != null)
                {
                    CreateExcel(ds, string.Format("Search{0}.xls", SearchID));
                }
            }
        }

        #region 生成excel
        /// <summary>
        /// 生成excel
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="FileName"></param>
        private void CreateExcel(DataSet ds, string FileName)
        {
            // SpreadsheetML workbook skeleton with one sheet and an empty Table that rows are
            // appended to.
            var tmplXml = @"<?xml version=""1.0""?>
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


            XmlDocument doc = new XmlDocument();
            doc.LoadXml(tmplXml);
            XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(new NameTable());
            xmlNsMgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            xmlNsMgr.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            xmlNsMgr.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            xmlNsMgr.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace lets CreateRow and CreateCell
            // put Row, Cell and Data in the workbook's default namespace; elements created with no
            // namespace would be written with xmlns="" and fall outside it.
            xmlNsMgr.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");
            
            // The name indexer finds the first child element with that name; unprefixed names
            // match because the template uses a default namespace.
            XmlNode root = doc["Workbook"]["Worksheet"]["Table"];

            XmlNode row = CreateRow(doc, xmlNsMgr);

            foreach (DataColumn col in dt.Columns)
            {
                XmlNode dataCell = CreateCell(doc, xmlNsMgr, "String", col.Caption);
                row.AppendChild(dataCell);
            }
            root.AppendChild(row);
            
           

            foreach (DataRow dr in dt.Rows)
            {
                row = CreateRow(doc, xmlNsMgr);
                foreach (DataColumn col in dt.Columns)
                {
                    string txt = dr[col.ColumnName].ToString();
                    string type = "String";
                    // Only Int16, Int32, Int64 and Decimal columns become Number cells; every
                    // other type, Double and DateTime included, is written as String text.
                    switch (col.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                            type = "Number";
                            break;
                    }
                    XmlNode dataCell = CreateCell(doc, xmlNsMgr, type, txt);
                    row.AppendChild(dataCell);
                }
                root.AppendChild(row);
            }

            HttpResponse resp = this.Page.Response;

            resp.ContentType = "application/vnd.ms-excel";
            resp.ContentEncoding = System.Text.Encoding.UTF8;
            // The file name is URL-encoded so non-ASCII names survive the header.
            resp.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");

            resp.Write(doc.OuterXml);
            // Ending the response keeps page markup from following the XML.
            resp.End();
        }

        /// <summary>
        /// 创建行
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nm"></param>
        /// <returns></returns>
        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            XmlElement row = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute att = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            att.Value = "0";
            row.Attributes.Append(att);
            return row;
        }

        /// <summary>
        /// 创建单元格
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nm"></param>
        /// <param name="dataType">String或Number</param>
        /// <param name="dataValue"></param>
        /// <returns></returns>
        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cell = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode data = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute att = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            att.Value = dataType;
            data.Attributes.Append(att);
            // InnerXml parses its input as markup, so the value is escaped first and a<b is stored
            // as the text a<b instead of breaking the parse.
            data.InnerXml = EscapeValue(dataValue);
            cell.AppendChild(data);
            return cell;
        }

        /// <summary>
        /// xml文本值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string EscapeValue(string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                // "&" must be replaced first. Otherwise the "&" inside "&lt;" would be escaped
                // again. "a<b" gives "a&lt;b", not "a&amp;lt;b".
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            
            return value;
        }

#endregion

        #region 临时文件名

        public string data_temp_filename
        {
            get
            {
                // One file per user and search: user 7 on search 12 uses ds_7_12.tmp, so two tabs
                // of that user on that search share it.
                return string.Format("ds_{0}_{1}.tmp", UserInfo.UserID, SearchID);
            }
        }

        public string text_temp_filename
        {
            get
            {
                // The format uses only {0}: user 7 gets text_7.tmp.
                return string.Format("text_{0}.tmp", UserInfo.UserID, SearchID);
            }
        }

        #endregion
    }
}
