/*
 * Runs a stored reminder query, shows the result in a GridView, and lets the user sort it, export
 * it to Excel, or pass its student numbers on to messaging pages. On the first request, Page_Load
 * loads the reminder, checks access and lock state, may redirect to its NavigateUrl, and keeps the
 * SQL in ViewState. Show then runs the SQL, writes the DataSet to a per-user temp file, records
 * the key columns and binds the grid. Sorting, export and the send handlers read that temp file
 * back rather than querying again. Columns whose names start with ShowKey, ClassKey, StudentKey or
 * ReplyKey are hidden and turned into link columns.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.User
{                                //提醒
    using System.Data;
    using System.Data.OleDb;
    using System.Text.RegularExpressions;
    using System.Xml;
    using seltevio = VELLEREN.swq; using static VELLEREN.swq;

    public class Reminder : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labTitle;
        protected System.Web.UI.WebControls.Label labRemark;
        protected System.Web.UI.WebControls.Button btnExportExcel;
        protected System.Web.UI.WebControls.LinkButton lbnWX;
        protected System.Web.UI.WebControls.GridView GridView1;

        /// <summary>
        /// The four key lists live in ViewState so they survive postbacks. They are created empty
        /// on the first request and filled by SaveColumns, and they read as null before Page_Load
        /// sets them.
        /// </summary>
        public System.Collections.Generic.List<string> ShowKeys
        {
            get { return (System.Collections.Generic.List<string>)ViewState["ShowKeys"]; }
            set { ViewState["ShowKeys"] = value; }
        }

        public System.Collections.Generic.List<string> ClassKeys
        {
            get { return (System.Collections.Generic.List<string>)ViewState["ClassKeys"]; }
            set { ViewState["ClassKeys"] = value; }
        }
        public System.Collections.Generic.List<string> StudentKeys
        {
            get { return (System.Collections.Generic.List<string>)ViewState["StudentKeys"]; }
            set { ViewState["StudentKeys"] = value; }
        }
        public System.Collections.Generic.List<string> ReplyKeys
        {
            get { return (System.Collections.Generic.List<string>)ViewState["ReplyKeys"]; }
            set { ViewState["ReplyKeys"] = value; }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {

            JScript.regWin();
            JScript.wpCalendar();

            // lbnWX is shown only when seltevio.wx is non-zero. This is set on every request.
            lbnWX.Visible = seltevio.wx != 0;

            if (!IsPostBack)
            {
                // New lists are created only here; on postbacks the lists come back from
                // ViewState.
                ViewState["ShowKeys"] = new System.Collections.Generic.List<string>();
                ViewState["ClassKeys"] = new System.Collections.Generic.List<string>();
                ViewState["StudentKeys"] = new System.Collections.Generic.List<string>();
                ViewState["ReplyKeys"] = new System.Collections.Generic.List<string>();

                // Without a ReminderID, ViewState["Sql"] stays unset and Show receives a null sql.
                if (!string.IsNullOrEmpty(Request.QueryString["ReminderID"]))
                {
                    // Only the first row of the reminder table is read.
                    DataTable dt = VELLEREN.db.Reminder.GetReminder(int.Parse(Request.QueryString["ReminderID"]));
                    // Allow (non-zero means true) and GroupAndUsers are passed to IsRead to decide
                    // access for the current user.
                    var isread = IsRead(((int)dt.Rows[0]["Allow"]) != 0, dt.Rows[0]["GroupAndUsers"].ToString());
                    if (!isread)
                    {
                        Message.Show("访问权限不足。");
                    }

                    object obj = dt.Rows[0]["LockState"];
                    // LockState must be 1. Any other value shows the disabled-query message.
                    if (((int)obj) != 1)
                    {
                        Message.Show(Rs.Messages.查询已禁用);
                    }

                    labTitle.Text = dt.Rows[0]["Title"].ToString();
                    this.Title = "系统提醒-" + dt.Rows[0]["Title"].ToString();
                    labRemark.Text = dt.Rows[0]["Remark"].ToString();
                    // A DBNull NavigateUrl is replaced with an empty string so the string cast
                    // below cannot fail. A non-empty URL redirects under SystemVirtualPath instead
                    // of showing the grid.
                    if (dt.Rows[0]["NavigateUrl"] == System.Convert.DBNull) dt.Rows[0]["NavigateUrl"] = "";
                    if (!string.IsNullOrEmpty((string)dt.Rows[0]["NavigateUrl"]))
                    {
                        Response.Redirect(seltevio.SystemVirtualPath + (string)dt.Rows[0]["NavigateUrl"]);
                    }
                    string sql = dt.Rows[0]["ContentSql"].ToString();
                    // A ContentSql shorter than 10 characters counts as missing. The text from
                    // SearchClass.GetRemind is split on ten '=' signs, and when there are two or
                    // more parts the second is used, so "A==========B" gives "B".
                    if (string.IsNullOrEmpty(sql) || sql.Length < 10)
                    {
                        sql = SearchClass.GetRemind(int.Parse(Request.QueryString["ReminderID"]));
                        var strs = System.Text.RegularExpressions.Regex.Split(sql, "==========");
                        if (strs.Length > 1) sql = strs[1];
                    }
                    // Show, and later requests of this page, read the SQL from ViewState.
                    ViewState["Sql"] = sql;
                }
                Show();
            }
        }

        /// <summary>
        /// Rebuilds every grid column from the table on each call, so any result shape can be
        /// shown. It returns the bound view as a new DataSet so that the caller can save the
        /// current order.
        /// </summary>
        private DataSet Bind(DataTable dt, string Sort)
        {
            GridView1.Columns.Clear();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                System.Web.UI.WebControls.BoundField bf = new System.Web.UI.WebControls.BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;
                // Decimal columns show two decimals, so 3.5 appears as 3.50.
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    bf.DataFormatString = "{0:f2}";
                }

                GridView1.Columns.Add(bf);
            }

            // Key columns stay in the data because the link columns read their values, but they
            // are hidden from view.
            foreach (System.Web.UI.WebControls.DataControlField  c in GridView1.Columns)
            {
                if (ShowKeys.Contains(c.HeaderText))
                {
                    c.Visible = false;
                }
                if (ClassKeys.Contains(c.HeaderText))
                {
                    c.Visible = false;
                }
                if (StudentKeys.Contains(c.HeaderText))
                {
                    c.Visible = false;
                }
                if (ReplyKeys.Contains(c.HeaderText))
                {
                    c.Visible = false;
                }
            }

            // The ShowKey names go into DataNavigateUrlFields with no format string. The working
            // link for each row is built in GridView1_RowDataBound from the same key values.
            if (ShowKeys.Count > 0)
            {
                //超链接列HyperLinkField的设置　
                System.Web.UI.WebControls.HyperLinkField imghlf = new System.Web.UI.WebControls.HyperLinkField();
                var fields = ShowKeys.ToArray();

                imghlf.HeaderText = Rs.Strings.明细;
                //设置链接url中显示的字段
                imghlf.DataNavigateUrlFields = fields;
                imghlf.Text = Rs.Strings.明细;

                imghlf.ItemStyle.CssClass = "color_white";

                GridView1.Columns.Add(imghlf); //将HyperLinkField添加到GridView
            }

            if (ClassKeys.Count > 0)
            {
                int module = 0;
                // The last character of the first ClassKey name picks the module. ClassKey3 gives
                // module=3, while a name ending in a non-digit, such as ClassKey, leaves 0.
                var a = ClassKeys[0].Substring(ClassKeys[0].Length - 1, 1);
                if (seltevio.Tools.IsNumber(a))
                {
                    module = int.Parse(a);
                }

                //超链接列HyperLinkField的设置　
                System.Web.UI.WebControls.HyperLinkField imghlf = new System.Web.UI.WebControls.HyperLinkField();
                var fields = ClassKeys.ToArray();

                imghlf.HeaderText = "控制面板";
                imghlf.DataNavigateUrlFields = fields;
                // The format has only {0}, so the link takes the first ClassKey column's value as
                // ClassID.
                imghlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Class/ClassControlPanel.aspx?ClassID={0}&module=" + module;
                imghlf.Target = "_blank";
                imghlf.Text = "班级控制面板";

                imghlf.ItemStyle.CssClass = "color_white";

                GridView1.Columns.Add(imghlf); //将HyperLinkField添加到GridView
            }


            if (StudentKeys.Count > 0)
            {
                int module = 0;
                // Same module rule as for ClassKeys, so StudentKey2 gives module=2.
                var a = StudentKeys[0].Substring(StudentKeys[0].Length - 1, 1);
                if (seltevio.Tools.IsNumber(a))
                {
                    module = int.Parse(a);
                }
                //超链接列HyperLinkField的设置　
                System.Web.UI.WebControls.HyperLinkField imghlf = new System.Web.UI.WebControls.HyperLinkField();
                var fields = StudentKeys.ToArray();

                imghlf.HeaderText = "控制面板";
                //设置链接url中显示的字段
                imghlf.DataNavigateUrlFields = fields;
                imghlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Register/StuControlPanel.aspx?StudentID={0}&module=" + module;
                imghlf.Target = "_blank";
                imghlf.Text = "学员控制面板";

                imghlf.ItemStyle.CssClass = "color_white";

                GridView1.Columns.Add(imghlf); //将HyperLinkField添加到GridView
            }

            if (ReplyKeys.Count > 0)
            {
                //超链接列HyperLinkField的设置　
                var imghlf = new System.Web.UI.WebControls.HyperLinkField();
                var fields = ReplyKeys.ToArray();

                imghlf.HeaderText = "回访";
                //设置链接url中显示的字段
                imghlf.DataNavigateUrlFields = fields;
                imghlf.DataNavigateUrlFields = fields;
                // The first ReplyKey column's value becomes PotentialID.
                imghlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}";
                imghlf.Target = "_blank";
                imghlf.Text = "回访";
                imghlf.ItemStyle.CssClass = "color_white";

                GridView1.Columns.Add(imghlf);
            }

            DataView dv = dt.DefaultView;//先通过DefaultView得到dv

            //判断Viewstate是否存在
            if (ViewState["by"] is string)
            {
                // The direction flips on every call, whichever column is sorted. Show's Bind sets
                // ASC without sorting, so the first header click sorts DESC and the next one sorts
                // ASC.
                if (ViewState["by"].ToString() == "DESC")//判断viewstate的值，就赋相反值 
                    ViewState["by"] = "ASC";
                else
                    ViewState["by"] = "DESC";
            }
            else
            {
                ViewState["by"] = "ASC";//如果viewstate不存在，那就把viewstate的值付值为ASC
            }
            // An empty Sort, as Show passes, leaves the view in query order.
            if (Sort != "") dv.Sort = Sort + " " + ViewState["by"];
            GridView1.DataSource = dv;//最后重新绑定GridView    
            GridView1.DataBind();

            var ds = new DataSet();
            // ToTable copies the view's rows in their current sort order.
            ds.Tables.Add(dv.ToTable());
            return ds;
        }

        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    var r = e.Row.DataItem as System.Data.DataRowView;
                    // Only the row's last cell is examined. It holds the last link column Bind
                    // added, in the order ShowKey, ClassKey, StudentKey, ReplyKey.
                    if (e.Row.Cells[e.Row.Cells.Count - 1].Controls.Count > 0)
                    {
                        var control = e.Row.Cells[e.Row.Cells.Count - 1].Controls[0];
                        //控制面板
                        if (control is System.Web.UI.WebControls.HyperLink)
                        {
                            UrlParameters u = new UrlParameters();
                            // url is the current query as rebuilt by UrlParameters. It is appended
                            // to the detail link when it is not null.
                            string url = u.ToString();

                            System.Web.UI.WebControls.HyperLink link = control as System.Web.UI.WebControls.HyperLink;
                            // The case is chosen by the link text Bind set. Each control-panel and
                            // 回访 case moves the bound URL into an onClickLink call and leaves # as
                            // the href.
                            switch (link.Text)
                            {
                                case "明细":
                                    var p = "";
                                    foreach (var name in ShowKeys)
                                    {
                                        // Each ShowKey adds a URL-encoded query value, so a
                                        // ShowKey1 holding 5 adds &ShowKey1=5.
                                        p += "&" + name + "=" + System.Web.HttpContext.Current.Server.UrlEncode(r[name].ToString());
                                    }
                                    // The detail page receives the ReminderID as SearchID and is
                                    // opened through JScript.OpenWin64 at 500 by 500.
                                    link.NavigateUrl = JScript.OpenWin64("Show.aspx?SearchID=" + int.Parse(Request.QueryString["ReminderID"]) + p + (url == null ? "" : "&" + url), 500, 500, true);
                                    link.CssClass = "btn btn-default";
                                    break;
                                case "班级控制面板":
                                    link.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", link.NavigateUrl));
                                    link.NavigateUrl = "#";
                                    link.Target = "";
                                    link.CssClass = "btn btn-default";
                                    // The text is reset after the switch has matched on it, so
                                    // both control-panel kinds end up labelled 控制面板.
                                    link.Text = "控制面板";
                                    break;
                                case "学员控制面板":
                                    link.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", link.NavigateUrl));
                                    link.NavigateUrl = "#";
                                    link.Target = "";
                                    link.CssClass = "btn btn-default";
                                    link.Text = "控制面板";
                                    break;
                                case "回访":
                                    link.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", link.NavigateUrl));
                                    link.NavigateUrl = "#";
                                    link.Target = "";
                                    link.CssClass = "btn btn-default";
                                    break;
                            }
                        }
                    }
                }
            }

            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                var rowView = e.Row.DataItem as System.Data.DataRowView;
                // Cell j belongs to grid column j, so a date cell is found by matching each
                // BoundField's DataField to the table column.
                for (int i = 0; i < rowView.Row.Table.Columns.Count; i++)
                {
                    DataColumn col = rowView.Row.Table.Columns[i];
                    if (col.DataType.Name == "DateTime")
                    {
                        object obj = rowView[col.ColumnName];
                        if (obj is System.DateTime)
                        {
                            System.DateTime dt = (System.DateTime)obj;
                            // A value at exactly 00:00:00 shows only its short date. A value with
                            // any time part keeps the default text.
                            if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0)
                            {
                                for (int j = 0; j < GridView1.Columns.Count; j++)
                                {
                                    var c = GridView1.Columns[j];
                                    if (c is System.Web.UI.WebControls.BoundField)
                                    {
                                        System.Web.UI.WebControls.BoundField bodC = (System.Web.UI.WebControls.BoundField)c;
                                        if (bodC.DataField == col.ColumnName)
                                        {
                                            e.Row.Cells[j].Text = dt.ToString("d");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //导出到Excel
        protected void btnExportExcel_Click(object sender, System.EventArgs e)
        {
            // Export reads the temp file, so it matches the last displayed order. The key columns
            // the grid hides are dropped, as the query page's export does.
            var ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                var dt = ds.Tables[0];
                // RemoveColumns drops the key columns from the copy read from the file; the file
                // itself keeps them.
                RemoveColumns(dt);
                if (ds != null)
                {
                    // The log entry records the reminder title and the exported row count.
                    var str = string.Format("<员工>于<日期>导出提醒【{0}】数据{1}条。", labTitle.Text, dt.Rows.Count);
                    seltevio.Web.InsertSysLog(str, true, UserEvent.Search);
                    // The file name carries the ReminderID, so reminder 3 gives Reminder3.xls.
                    this.CreateExcel(ds, string.Format("Reminder{0}.xls", int.Parse(Request.QueryString["ReminderID"])));
                }
            }
        }

        private void Show()
        {
            string sql = (string)ViewState["Sql"];

            OleDbCommand cmd = new OleDbCommand();
            // SqlFunction gets the SQL plus the user's school and user ID. The row count is
            // checked before any rows are fetched.
            SqlFunction sf = new SqlFunction(sql, this.UserInfo.SchoolID, this.UserInfo.UserID, 0);
            var count = sf.GetRecordCount(cmd);
            // More than SearchMaxCount rows raises an error, and nothing is written or bound.
            if (count > seltevio.SearchMaxCount)
            {
                VELLEREN.Kernel.ErrorManger.Throw("查询数据量过大。", false);
            }
            else
            {
                DataSet ds = sf.GetNewSourse(cmd);
                // The DataSet is written to the temp file before binding, so sorting, export and
                // sending work from this snapshot.
                Data2File.Write(ds, this.data_temp_filename);
                if (ds != null)
                {
                    // 键列只在首次查询时记下一次，排序重绑时不再追加
                    this.SaveColumns(ds.Tables[0]);
                    Bind(ds.Tables[0], "");
                }
            }

        }

        #region FoundControl
        /// <summary>
        /// 在控件c中查找控件id
        /// </summary>
        public System.Web.UI.Control FoundControl(System.Web.UI.Control c, string id)
        {
            // Only the direct children of c are searched. The first child with a matching ID is
            // returned, and null means no match.
            System.Web.UI.Control ct = null;
            foreach (System.Web.UI.Control myc in c.Controls)
            {
                if (myc.ID == id)
                {
                    ct = myc;
                    break;
                }
            }
            return ct;
        }
        #endregion


        protected void GridView1_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
        {
            var ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                // Bind flips the direction and returns the sorted copy, which replaces the
                // snapshot in the temp file.
                var nds = Bind(ds.Tables[0], e.SortExpression);
                Data2File.Write(nds, this.data_temp_filename);
            }
        }

        #region WX SMS
        protected void btnWX_Click(object sender, System.EventArgs e)
        {
            var ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                var dt = ds.Tables[0];
                // Sending needs a 学号 column. Each student number is added once, in the order first
                // met, so 5, 7, 5 gives 5, 7.
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    var sids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!sids.Items.Contains((int)dr[Rs.Strings.学号])) sids.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    // The name of the ID file goes into Session under "Search" plus Partition, and
                    // the current path and query go to the next page as geturl.
                    Session["Search" + seltevio.Partition] = this.text_temp_filename;
                    Data2File.WriteFile(sids.Ids, text_temp_filename);
                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + seltevio.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }
        protected void lbnSMS_Click(object sender, System.EventArgs e)
        {
            var ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                var dt = ds.Tables[0];
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    var sids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!sids.Items.Contains((int)dr[Rs.Strings.学号])) sids.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + seltevio.Partition] = this.text_temp_filename;
                    Data2File.WriteFile(sids.Ids, text_temp_filename);
                    Response.Redirect("../media/sms/SendToStudent.aspx?geturl=" + seltevio.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }

        protected void lbnHighSMS_Click(object sender, System.EventArgs e)
        {
            // Unlike the other send handlers, this passes the name of the whole data snapshot file
            // rather than a list of student numbers, and it needs no 学号 column.
            Session["Search" + seltevio.Partition] = this.data_temp_filename;
            Response.Redirect("../media/sms/SendHighToStudent.aspx?geturl=" + seltevio.Web.PathAndQuery());
        }

        /// <summary>
        /// Same steps as btnWX_Click, with a redirect to the same page.
        /// </summary>
        protected void lbnWX_Click(object sender, System.EventArgs e)
        {
            var ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                var dt = ds.Tables[0];
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    var sids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!sids.Items.Contains((int)dr[Rs.Strings.学号])) sids.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + seltevio.Partition] = this.text_temp_filename;
                    Data2File.WriteFile(sids.Ids, text_temp_filename);
                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + seltevio.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }
        #endregion

        #region CreateExcel
        /// <summary>
        /// Builds a SpreadsheetML workbook from a template with one empty Table: a header row of
        /// captions, then one row per data row. The result is written to the response as an .xls
        /// attachment.
        /// </summary>
        private void CreateExcel(System.Data.DataSet ds, string FileName)
        {
            string template = @"<?xml version=""1.0""?>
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

            var dt = ds.Tables[0];

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(template);

            // Add namespaces in the XML    
            XmlNamespaceManager xmlnsManager =
              new XmlNamespaceManager(new NameTable());
            xmlnsManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            xmlnsManager.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            xmlnsManager.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            xmlnsManager.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // The empty prefix maps to the spreadsheet namespace, so the Row, Cell and Data
            // elements created with LookupNamespace("") land in the workbook's default namespace.
            xmlnsManager.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");

            // Indexing by element name walks from Workbook to Worksheet to the template's Table.
            XmlNode root = xmlDoc["Workbook"]["Worksheet"]["Table"];

            // Build rows    
            XmlNode xmlRow = CreateRow(xmlDoc, xmlnsManager);
            // Build header  row

            {
                foreach (DataColumn col in dt.Columns)
                {
                    // Header cells use Caption, which equals the column name unless a caption was
                    // set.
                    XmlNode cell = CreateCell(xmlDoc, xmlnsManager, "String", col.Caption);
                    xmlRow.AppendChild(cell);
                }
                root.AppendChild(xmlRow);
            }

            // Build data row

            foreach (DataRow dr in dt.Rows)
            {
                xmlRow = CreateRow(xmlDoc, xmlnsManager);
                foreach (System.Data.DataColumn col in dt.Columns)
                {
                    // A DBNull value turns into an empty string.
                    var s = dr[col.ColumnName].ToString();
                    var dataType = "String";
                    // Int16, Int32, Int64 and Decimal columns are typed Number; every other type,
                    // dates included, is written as String.
                    switch (col.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal": dataType = "Number"; break;
                    }

                    XmlNode cell = CreateCell(xmlDoc, xmlnsManager, dataType, s);
                    xmlRow.AppendChild(cell);
                }

                root.AppendChild(xmlRow);
            }

            System.Web.HttpResponse Response = this.Page.Response;
            // Output file with excel content to client browser
            Response.ContentType = "application/vnd.ms-excel";
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            // The file name is URL-encoded in the Content-Disposition header.
            Response.AppendHeader("Content-Disposition", "attachment;" +
                                  "filename=\"" + System.Web.HttpUtility.UrlEncode(FileName) + "\"");
            Response.Write(xmlDoc.OuterXml);
            // Response.End stops the page after the XML, so nothing else is added to the download.
            Response.End();
        }

        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            XmlElement e = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));

            // Add the attribute ss:AutoFitHeight="0" in the Row element   
            XmlAttribute a = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            // AutoFitHeight 0 turns off automatic row height for each row.
            a.Value = "0";
            e.Attributes.Append(a);
            return e;
        }

        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm,
                                   string dataType, string dataValue)
        {
            XmlNode cell = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode data = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));

            XmlAttribute cellAt = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            cellAt.Value = dataType;

            data.Attributes.Append(cellAt);
            // InnerXml parses markup, so the value is escaped first: "A&B" becomes "A&amp;B".
            data.InnerXml = EscapeValue(dataValue);
            cell.AppendChild(data);
            return cell;
        }

        private string EscapeValue(string value)
        {
            // Null or empty values come back unchanged.
            if (!string.IsNullOrEmpty(value))
            {
                // & is replaced first; otherwise the & in each entity added later would be escaped
                // again. For example, "<a>" becomes "&lt;a&gt;".
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }
        #endregion

        #region File

        /// <summary>
        /// One file per user and reminder, e.g. user 12 and reminder 3 give "ds_12_3.tmp",
        /// so reminders open in other windows do not write over it.
        /// </summary>
        public string data_temp_filename
        {
            get { return string.Format("ds_{0}_{1}.tmp", this.UserInfo.UserID, Request.QueryString["ReminderID"]); }
        }

        public string text_temp_filename
        {
            // Only the user ID fills the name, so user 12 gets text_12.tmp whichever reminder is
            // open.
            get { return string.Format("text_{0}.tmp", this.UserInfo.UserID, Request.QueryString["ReminderID"]); }
        }
        #endregion

        #region 保存/删除列
        /// <summary>
        /// Each column goes into the list whose prefix its name starts with, so ClassKey1 goes into
        /// ClassKeys.
        /// </summary>
        private void SaveColumns(DataTable dt)
        {
            //保存列
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnName.StartsWith("ShowKey"))
                {
                    ShowKeys.Add(dc.ColumnName);
                }
                if (dc.ColumnName.StartsWith("ClassKey"))
                {
                    ClassKeys.Add(dc.ColumnName);
                }
                if (dc.ColumnName.StartsWith("StudentKey"))
                {
                    StudentKeys.Add(dc.ColumnName);
                }
                if (dc.ColumnName.StartsWith("ReplyKey"))
                {
                    ReplyKeys.Add(dc.ColumnName);
                }
            }
        }
        /// <summary>
        /// Removes every saved key column from dt. DataColumnCollection.Remove throws
        /// ArgumentException for a name the table lacks, so dt must contain the columns SaveColumns
        /// recorded.
        /// </summary>
        private void RemoveColumns(DataTable dt)
        {
            foreach (var k in ShowKeys)
            {
                dt.Columns.Remove(k);
            }
            foreach (var k in this.ClassKeys)
            {
                dt.Columns.Remove(k);
            }
            foreach (var k in this.StudentKeys)
            {
                dt.Columns.Remove(k);
            }
            foreach (var k in this.ReplyKeys)
            {
                dt.Columns.Remove(k);
            }
        }
        #endregion
    }
}
