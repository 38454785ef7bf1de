/*
 * Runs a saved search whose SQL text is stored with the search record. On the first request,
 * Page_Load loads the search by the SearchID query value and parses its {@name:remark}
 * placeholders with accParams. The resulting SELTEVIOSqlParam is kept in ViewState, and
 * RegAutoControl rebuilds one input control per placeholder on every request. btnPost_Click reads
 * those controls into OleDb parameters, runs the query through SqlFunction, writes the full result
 * to a per-user temp file through Data2File, and calls Bind to fill the grid, link columns and
 * chart. Sorting, chart-type changes, Excel export and the SMS/WeChat hand-offs all reread that
 * temp file instead of querying again, so a query must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Text;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Search;
using VELLEREN.Kernel;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;
using VELLEREN.UserCol;
using System.Xml;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Search
{
    /// <summary>
    /// Code-behind for the search page; it relies on the inherited UserInfo, CallPurview and IsRead
    /// members of autoUserInfo for the current user and permission checks.
    /// </summary>
    public class Search : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labSearchName;
        protected Panel panelParams;
        /// <summary>
        /// One checked item per visible result column; unchecked items are dropped from the grid in
        /// Bind and from the export in btnExportExcel_Click.
        /// </summary>
        protected CheckBoxList cblColumn;
        protected Button btnPost;
        protected Button btnExportExcel;
        protected LinkButton lbnWX;
        protected LinkButton lbnSMS;
        protected LinkButton lbnHighSMS;
        protected Literal litRemark;
        /// <summary>
        /// Hidden by GetColumns when the query has no ChartText column.
        /// </summary>
        protected Panel Panel1;
        protected DropDownList ddlChartType;
        protected System.Web.UI.DataVisualization.Charting.Chart Chart1;
        protected GridView GridView1;

        /// <summary>
        /// Result column names starting with "ShowKey", gathered by SaveColumns on the first
        /// request. They live in ViewState so they survive postbacks, and they stay null until
        /// Page_Load sets them on the first request. Bind hides these columns and uses their row
        /// values for the detail link.
        /// </summary>
        public List<string> ShowKeys
        {
            get { return (List<string>)ViewState["ShowKeys"]; }
            set { ViewState["ShowKeys"] = value; }
        }
        /// <summary>
        /// Columns starting with "ClassKey"; the first name's last digit picks the module number in
        /// the class control panel link built by Bind.
        /// </summary>
        public List<string> ClassKeys
        {
            get { return (List<string>)ViewState["ClassKeys"]; }
            set { ViewState["ClassKeys"] = value; }
        }
        /// <summary>
        /// Columns starting with "StudentKey"; handled like ClassKeys but linking to the student
        /// control panel.
        /// </summary>
        public List<string> StudentKeys
        {
            get { return (List<string>)ViewState["StudentKeys"]; }
            set { ViewState["StudentKeys"] = value; }
        }
        /// <summary>
        /// Columns starting with "ReplyKey"; their values fill the PotentialID of the reply link.
        /// </summary>
        public List<string> ReplyKeys
        {
            get { return (List<string>)ViewState["ReplyKeys"]; }
            set { ViewState["ReplyKeys"] = value; }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only when the grid already holds rows (restored on a postback) is the header row
            // moved into a thead section; on a first request there is no HeaderRow yet.
            GridView gv = this.GridView1;
            if (gv.Rows.Count > 0)
            {
                gv.UseAccessibleHeader = true;
                gv.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
            // The permission check runs before any search data is loaded.
            CallPurview(Purviews.其它_普通用户_查询分析);
            seltevio.JScript.regWin64();
            seltevio.JScript.wpCalendar();
            // The WeChat link is shown only when seltevio.wx is non-zero.
            lbnWX.Visible = seltevio.wx != 0;
            if (!this.IsPostBack)
            {

                // The key lists are created once here; SaveColumns appends to them, and postbacks
                // get them back from ViewState.
                ViewState["ShowKeys"] = new List<string>();
                ViewState["ClassKeys"] = new List<string>();
                ViewState["StudentKeys"] = new List<string>();
                ViewState["ReplyKeys"] = new List<string>();
                this.lbnSMS.Enabled = false;
                this.lbnHighSMS.Enabled = false;
                if (!string.IsNullOrEmpty(this.Request.QueryString["SearchID"]))
                {

                    // int.Parse throws on a non-numeric SearchID, and Rows[0] requires the search
                    // record to exist.
                    DataTable dtSearch = db.Search.GetSearch(int.Parse(this.Request.QueryString["SearchID"]));
                    // An Allow value of 0 is passed to IsRead as false; together with
                    // GroupAndUsers, it decides whether this user may read the search.
                    bool read = IsRead((int)dtSearch.Rows[0]["Allow"] == 0 ? false : true, dtSearch.Rows[0]["GroupAndUsers"].ToString());
                    if (!read)
                    {
                        Message.Show("访问权限不足。");
                    }
                    // Any LockState other than 1 triggers the disabled-search message.
                    int LockState = (int)dtSearch.Rows[0]["LockState"];
                    if (LockState != 1)
                    {
                        Message.Show(Rs.Messages.查询已禁用);
                    }
                    labSearchName.Text = (string)dtSearch.Rows[0]["SearchName"];
                    string Remark = dtSearch.Rows[0]["Remark"].ToString();
                    // The remark goes into the Literal as it is, after a red label;
                    // whitespace-only remarks are ignored.
                    if (Remark.Trim() != "")
                    {
                        litRemark.Text = "<span style='color:red'>提示：</span>" + dtSearch.Rows[0]["Remark"].ToString();
                    }
                    Title = "查询分析-" + dtSearch.Rows[0]["SearchName"].ToString();

                    // Stored content that is empty or shorter than 10 characters is treated as
                    // absent, and the SQL is fetched from SearchClass instead, keeping only the
                    // text before the first "==========" separator.
                    string sql = dtSearch.Rows[0]["Content"].ToString();
                    if (string.IsNullOrEmpty(sql) || sql.Length < 10)
                    {
                        sql = SearchClass.GetSearch(int.Parse(this.Request.QueryString["SearchID"]));
                        //去除报表设计中的删除命令。
                        string[] strs = System.Text.RegularExpressions.Regex.Split(sql, "==========");
                        sql = strs[0].ToString();
                    }
                    // The parsed parameter set is kept in ViewState (SELTEVIOSqlParam is
                    // Serializable) because later requests build controls and commands from it
                    // without reloading the search.
                    SELTEVIOSqlParam p = accParams(sql);
                    this.ViewState["SELTEVIOSqlParam"] = p;

                }
                // When SMS is not supported, both SMS links are hidden.
                if (seltevio.SupportSMS == false)
                {
                    this.lbnSMS.Visible = false;
                    this.lbnHighSMS.Visible = false;
                }
                this.lbnSMS.Visible = false;
                this.lbnHighSMS.Visible = false;
            }
            // Dynamic controls must be recreated on every request, including postbacks, so that
            // posted values land in them and btnPost_Click and GridView1_RowDataBound can reach
            // them with FindControl by their fixed IDs. This relies on the parameter object stored
            // on the first request.
            RegAutoControl((SELTEVIOSqlParam)this.ViewState["SELTEVIOSqlParam"]);
            if (!this.IsPostBack)
            {

                // GetColumns runs a one-row probe of the query; every column it returns, except
                // key and chart columns, becomes a checked item.
                System.Data.DataColumnCollection cols = GetColumns((SELTEVIOSqlParam)this.ViewState["SELTEVIOSqlParam"]);
                foreach (DataColumn item in cols)
                {
                    ListItem li = new ListItem();
                    li.Text = item.ColumnName;
                    li.Value = item.ColumnName;
                    li.Selected = true;
                    this.cblColumn.Items.Add(li);
                }
            }
            // Any non-empty action query value runs the search at once, using the defaults or
            // query-string values already placed in the controls.
            if (!string.IsNullOrEmpty(Request.QueryString["action"]))
            {
                btnPost_Click(btnPost, new EventArgs());
            }
        }

        /// <summary>
        /// Adds a caption span with the remark, then one input per parameter, to panelParams.
        /// Parameters whose remark is blank get no control, and btnPost_Click skips them the same
        /// way. The IDs ddlSchool, ddlUser, tbxStartDate, tbxEndDate and tbxKeyN are the names
        /// other methods look up. Query-string values named SchoolID, UserID, StartDate, EndDate,
        /// DateAndTime or the key name itself preselect the inputs.
        /// </summary>
        private void RegAutoControl(SELTEVIOSqlParam p)
        {
            foreach (string key in p.Params.Keys)
            {
                string remark = p.Params[key];
                if (remark.Trim() != "")
                {
                    HtmlGenericControl labRemark = new HtmlGenericControl();
                    labRemark.InnerText = " " + remark + "：";
                    this.panelParams.Controls.Add(labRemark);
                    switch (key)
                    {
                        case "schoolid":
                            DropDownList list = new DropDownList();
                            list.ID = "ddlSchool";
                            list.DataTextField = "SchoolName";
                            list.DataValueField = "SchoolID";
                            // Cache.Fill adds the all-schools choice to the school list before
                            // binding.
                            list.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), Rs.Strings.所有校区);
                            list.DataBind();
                            this.panelParams.Controls.Add(list);
                            // A user bound to one school gets the list locked to that school; only
                            // users without a school may take a SchoolID from the query string.
                            if (this.UserInfo.SchoolID > 0)
                            {
                                list.Enabled = false;
                                list.SelectedValue = this.UserInfo.SchoolID.ToString();
                            }
                            else if (!string.IsNullOrEmpty(this.Request.QueryString["SchoolID"]))
                            {
                                seltevio.Web.Selected(list, this.Request.QueryString["SchoolID"]);
                            }
                            break;
                        case "userid":
                            DropDownList list1 = new DropDownList();
                            list1.ID = "ddlUser";
                            list1.DataTextField = "TrueName";
                            list1.DataValueField = "UserID";
                            list1.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetUsers(), "");
                            list1.DataBind();
                            
                            this.panelParams.Controls.Add(list1);
                            // The SimpleCode user control is tied to the user list through its
                            // UsersControlID, so the list must carry the ID ddlUser.
                            SimpleCode sc1 = (SimpleCode)this.Page.LoadControl("../UserCol/SimpleCode.ascx");
                            sc1.ID = "SimpleCode1";
                            sc1.UsersControlID = "ddlUser";
                            sc1.CodeType = CodeType.Users;
                            this.panelParams.Controls.Add(sc1);
                            if (!string.IsNullOrEmpty(this.Request.QueryString["UserID"]))
                            {
                                seltevio.Web.Selected(list1, this.Request.QueryString["UserID"]);
                            }
                            break;
                        case "startdate":
                            TextBox tbx = new TextBox();
                            tbx.ID = "tbxStartDate";
                            tbx.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // The default start is the first day of the current month: on the
                            // 17th, AddDays(-16) gives the 1st. ToString("d") uses the current
                            // culture's short date.
                            tbx.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).ToString("d");
                            tbx.Width = new Unit(120);
                            this.panelParams.Controls.Add(tbx);
                            // DateAndTime sets the start to that day; StartDate is checked
                            // afterwards, so it wins when both are given.
                            if (!string.IsNullOrEmpty(this.Request.QueryString["DateAndTime"]))
                            {
                                DateTime temp = DateTime.Parse(this.Request.QueryString["DateAndTime"]);
                                tbx.Text = temp.ToString("d");
                            }
                            if (!string.IsNullOrEmpty(this.Request.QueryString["StartDate"]))
                            {
                                DateTime temp = DateTime.Parse(this.Request.QueryString["StartDate"]);
                                tbx.Text = temp.ToString("d");
                            }
                            break;
                        case "enddate":
                            TextBox tbx1 = new TextBox();
                            tbx1.ID = "tbxEndDate";
                            tbx1.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // The default end is the last day of the current month: the 1st, plus
                            // one month, minus one day. On the 17th of a 30-day month this gives
                            // the 30th.
                            tbx1.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).AddMonths(1).AddDays(-1).ToString("d");
                            tbx1.Width = new Unit(120);
                            this.panelParams.Controls.Add(tbx1);
                            if (!string.IsNullOrEmpty(this.Request.QueryString["DateAndTime"]))
                            {
                                DateTime temp = DateTime.Parse(this.Request.QueryString["DateAndTime"]);
                                // Adding one day and subtracting a millisecond gives the last
                                // instant of the same day, so the short date stays the DateAndTime
                                // day and the range covers one day.
                                tbx1.Text = temp.AddDays(1).AddMilliseconds(-1).ToString("d");
                            }
                            if (!string.IsNullOrEmpty(this.Request.QueryString["EndDate"]))
                            {
                                DateTime temp = DateTime.Parse(this.Request.QueryString["EndDate"]);
                                tbx1.Text = temp.ToString("d");
                            }
                            break;
                        default:
                            // Free parameters must start with "key"; the textbox ID swaps "key"
                            // for "Key", so key2 becomes tbxKey2, and the query value with the
                            // same lowercase name prefills it.
                            if (key.StartsWith("key"))
                            {
                                TextBox tbx2 = new TextBox();
                                tbx2.ID = "tbx" + key.Replace("key", "Key");
                                tbx2.Width = new Unit(100);
                                if (!string.IsNullOrEmpty(this.Request.QueryString[key]))
                                {
                                    tbx2.Text = this.Request.QueryString[key];
                                }
                                this.panelParams.Controls.Add(tbx2);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a command with placeholder values (the current time for dates, "0" for key
        /// parameters, school 0) only so the query can run and show its column set. It then records
        /// the key columns in the ViewState lists and removes them, and removes the chart columns.
        /// The remaining columns feed the checklist. Because SaveColumns appends, this is meant to
        /// run once per page visit.
        /// </summary>
        private DataColumnCollection GetColumns(SELTEVIOSqlParam p)
        {
            int schoolId = 0;
            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                switch (key)
                {
                    case "startdate":
                        TextBox tbx = (TextBox)this.panelParams.FindControl("tbxStartDate");
                        OleDbParameter par1 = cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp);
                        par1.Value = cDateTime.Now.ToString();
                        break;
                    case "enddate":
                        OleDbParameter par2 = cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp);
                        par2.Value = cDateTime.Now.ToString();
                        break;
                    case "schoolid":
                        schoolId = 0;
                        break;
                    default:
                        if (key.StartsWith("key"))
                        {
                            string temp = key.Replace("key", "Key");
                            OleDbParameter par3 = cmd.Parameters.Add("@" + key, OleDbType.VarChar);
                            par3.Value = "0";
                        }
                        break;
                }
            }
            string sql = p.Sql;
            // The query is wrapped as a derived table below, so a trailing ORDER BY is cut off
            // first. When " over" appears, an ORDER BY may belong to a window clause, so the text
            // is left whole.
            if (sql.IndexOf(" over", StringComparison.CurrentCultureIgnoreCase) > -1)
            { }
            else
            { int index = sql.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase); if (index > -1) sql = sql.Substring(0, index); }
            // TOP 1 keeps the probe to a single row; only the column set is used.
            SqlFunction func = new SqlFunction("select top 1 * from (" + sql + ") as mtb", schoolId, UserInfo.UserID, 0);
            DataSet ds = func.GetNewSourse(cmd);
            DataTable dt = ds.Tables[0];
            // SaveColumns must run before RemoveColumns, which removes exactly the names it
            // recorded.
            SaveColumns(dt);
            RemoveColumns(dt);
            // Without a ChartText column the chart panel is hidden; both chart columns are kept
            // out of the checklist either way.
            if (dt.Columns.Contains("ChartText"))
            {
                dt.Columns.Remove("ChartText");
            }
            else
            {
                Panel1.Visible = false;
            }
            if (dt.Columns.Contains("ChartValue"))
                dt.Columns.Remove("ChartValue");
            return dt.Columns;
        }
        /// <summary>
        /// Removes unchecked columns from dt in place and adds one BoundField per remaining column.
        /// It then hides key columns, appends link columns, flips the sort direction, draws the
        /// chart, binds the grid, and returns a DataSet holding the sorted view. Callers that need
        /// the full table afterwards must pass a copy or reread the temp file.
        /// </summary>
        private DataSet Bind(DataTable dt, string Sort, int chartType)
        {
            this.GridView1.Columns.Clear();
            List<String> delList = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string colname = dt.Columns[i].ColumnName;
                // Columns with no checklist item, such as key and chart columns, return null here
                // and are kept, so the link columns still have their values.
                ListItem li = this.cblColumn.Items.FindByValue(colname);
                if (li != null && !li.Selected)
                {
                    delList.Add(colname);
                }
            }
            foreach (string name in delList)
            {
                dt.Columns.Remove(name);
            }
            dt.AcceptChanges();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;
                // Decimal columns are shown with two decimals, so 3.14159 renders as 3.14.
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    bf.DataFormatString = "{0:f2}";
                }
                this.GridView1.Columns.Add(bf);
            }
            // Key columns stay bound but are hidden, so each row still carries the values the link
            // columns need.
            foreach (DataControlField df in GridView1.Columns)
            {
                if (ShowKeys.Contains(df.HeaderText))
                {
                    df.Visible = false;
                }
                if (ClassKeys.Contains(df.HeaderText))
                {
                    df.Visible = false;
                }
                if (StudentKeys.Contains(df.HeaderText))
                {
                    df.Visible = false;
                }
                if (ReplyKeys.Contains(df.HeaderText))
                {
                    df.Visible = false;
                }
            }
            if (ShowKeys.Count > 0)
            {
                // Only the field list is set here; GridView1_RowDataBound builds the real detail
                // URL, finding this link by its text.
                HyperLinkField hlf = new HyperLinkField();
                string[] keys = ShowKeys.ToArray();
                hlf.HeaderText = Rs.Strings.明细;
                hlf.DataNavigateUrlFields = keys;
                hlf.Text = Rs.Strings.明细;
                hlf.ItemStyle.CssClass = "color_white";
                this.GridView1.Columns.Add(hlf);
            }
            if (ClassKeys.Count > 0)
            {
                int module = 0;
                // The module number is the last character of the first class key when
                // Tools.IsNumber accepts it: ClassKey3 gives 3, while a plain ClassKey ends in "y"
                // and gives 0.
                string m = ClassKeys[0].Substring(ClassKeys[0].Length - 1, 1);
                if (seltevio.Tools.IsNumber(m))
                {
                    module = int.Parse(m);
                }
                HyperLinkField hlf = new HyperLinkField();
                string[] keys = ClassKeys.ToArray();
                hlf.HeaderText = "控制面板";
                hlf.DataNavigateUrlFields = keys;
                // HyperLinkField fills {0} with the row's value of the first class key column.
                hlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Class/ClassControlPanel.aspx?ClassID={0}&module=" + module;
                hlf.Target = "_blank";
                hlf.Text = "班级控制面板";
                hlf.ItemStyle.CssClass = "color_white";
                this.GridView1.Columns.Add(hlf);
            }
            if (StudentKeys.Count > 0)
            {
                int module = 0;
                string m = StudentKeys[0].Substring(StudentKeys[0].Length - 1, 1);
                if (seltevio.Tools.IsNumber(m))
                {
                    module = int.Parse(m);
                }
                HyperLinkField hlf = new HyperLinkField();
                string[] keys = StudentKeys.ToArray();
                hlf.HeaderText = "控制面板";
                hlf.DataNavigateUrlFields = keys;
                hlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Register/StuControlPanel.aspx?StudentID={0}&module=" + module;
                hlf.Target = "_blank";
                hlf.Text = "学员控制面板";
                hlf.ItemStyle.CssClass = "color_white";
                this.GridView1.Columns.Add(hlf);
            }
            if (ReplyKeys.Count > 0)
            {
                HyperLinkField hlf = new HyperLinkField();
                string[] keys = ReplyKeys.ToArray();
                hlf.HeaderText = "回访";
                hlf.DataNavigateUrlFields = keys;
                hlf.DataNavigateUrlFields = keys;
                hlf.DataNavigateUrlFormatString = seltevio.SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}";
                hlf.Target = "_blank";
                hlf.Text = "回访";
                hlf.ItemStyle.CssClass = "color_white";
                this.GridView1.Columns.Add(hlf);
            }
            DataView dv = dt.DefaultView;
            // Every call to Bind flips the stored direction, starting with ASC. A first bind gives
            // ASC and the next DESC, whether the call came from sorting, a new query or a
            // chart-type change.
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
            // An empty Sort leaves the view in the query's order.
            if (Sort != "")
                dv.Sort = Sort + " " + ViewState["by"];
            this.Chart(dt,chartType);
            this.GridView1.DataSource = dv;

            // The ChartText and ChartValue fields are taken out of the grid after the chart has
            // read them, so they feed only the chart.
            BoundField b = null; BoundField d = null;
            foreach (DataControlField cl in this.GridView1.Columns)
            {
                if (cl.HeaderText == "ChartText")
                {
                    b = (BoundField)cl;
                }
                if (cl.HeaderText == "ChartValue")
                {
                    d = (BoundField)cl;
                }
            }
            if (b != null)
            {
                this.GridView1.Columns.Remove(b);
            }
            if (d != null)
            {
                this.GridView1.Columns.Remove(d);
            }
            this.GridView1.DataBind();
            // The returned table reflects the view's sort order and the columns left after
            // removal.
            DataSet ds1 = new DataSet();
            ds1.Tables.Add(dv.ToTable());
            return ds1;
        }
        /// <summary>
        /// For data rows, only the last cell is examined; when it holds a HyperLink (the last link
        /// column added by Bind), its URL is rewritten with the current parameter values. A second
        /// pass shows midnight DateTime values as a short date only.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    DataRowView drv1 = (DataRowView)e.Row.DataItem;
                    if (e.Row.Cells[e.Row.Cells.Count - 1].Controls.Count > 0)
                    {
                        Control c = e.Row.Cells[e.Row.Cells.Count - 1].Controls[0];
                        if (c is HyperLink)
                        {
                            // Collects the current parameter inputs so a detail page opens with
                            // the same filters; the user parameter is not carried over.
                            UrlParameters urlParams = new UrlParameters();
                            SELTEVIOSqlParam p = (SELTEVIOSqlParam)ViewState["SELTEVIOSqlParam"];
                            foreach (string key in p.Params.Keys)
                            {
                                switch (key)
                                {
                                    case "startdate":
                                        TextBox tbx = (TextBox)this.panelParams.FindControl("tbxStartDate");
                                        urlParams.Add("StartDate", tbx.Text);
                                        break;
                                    case "enddate":
                                        TextBox tbx1 = (TextBox)this.panelParams.FindControl("tbxEndDate");
                                        urlParams.Add("EndDate", tbx1.Text);
                                        break;
                                    case "schoolid":
                                        DropDownList list = (DropDownList)this.panelParams.FindControl("ddlSchool");
                                        urlParams.Add("SchoolID", list.SelectedValue);
                                        break;
                                    default:
                                        if (key.StartsWith("key"))
                                        {
                                            string temp1 = key.Replace("key", "Key");
                                            TextBox tbx2 = (TextBox)this.panelParams.FindControl("tbx" + temp1);
                                            urlParams.Add(temp1, tbx2.Text);
                                        }
                                        break;
                                }

                            }
                            string urlParams1 = urlParams.ToString();
                            HyperLink hl = (HyperLink)c;
                            // Links are told apart by their text; the 明细 case matches only when
                            // Rs.Strings.明细 has that same text.
                            switch (((HyperLink)c).Text)
                            {
                                case "明细":
                                    string urlParams2 = "";
                                    foreach (string kname in ShowKeys)
                                    {
                                        // Each ShowKey column adds its URL-encoded row value: a
                                        // ShowKey1 value of 42 adds "&ShowKey1=42".
                                        urlParams2 += "&" + kname + "=" + HttpContext.Current.Server.UrlEncode(drv1[kname].ToString());
                                    }
                                    // The Show.aspx URL with SearchID, key values and filters is
                                    // passed to JScript.OpenWin64 with 500 by 500.
                                    hl.NavigateUrl = seltevio.JScript.OpenWin64("Show.aspx?SearchID=" + int.Parse(this.Request.QueryString["SearchID"]) + urlParams2 + (urlParams1 == null ? "" : ("&" + urlParams1)), 500, 500, true);
                                    hl.CssClass = "btn btn-default";
                                    break;
                                case "班级控制面板":
                                    // The URL already formatted by HyperLinkField moves into an
                                    // onClickLink handler, and the href becomes "#" with no
                                    // target.
                                    hl.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", hl.NavigateUrl));
                                    hl.NavigateUrl = "#";
                                    hl.Target = "";
                                    hl.CssClass = "btn btn-default";
                                    hl.Text = "控制面板";
                                    break;
                                case "学员控制面板":
                                    hl.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", hl.NavigateUrl));
                                    hl.NavigateUrl = "#";
                                    hl.Target = "";
                                    hl.CssClass = "btn btn-default";
                                    hl.Text = "控制面板";
                                    break;
                                case "回访":
                                    hl.Attributes.Add("onclick", string.Format("onClickLink(this, '{0}')", hl.NavigateUrl));
                                    hl.NavigateUrl = "#";
                                    hl.Target = "";
                                    hl.CssClass = "btn btn-default";
                                    break;
                            }
                        }
                    }
                }
            }
            // A DateTime value whose time is exactly midnight is rewritten in the matching grid
            // cell as a short date; values with a time keep the grid's default text. Cell indexes
            // line up with GridView1.Columns, so the column is found by its DataField.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv1 = (DataRowView)e.Row.DataItem;
                for (int i = 0; i < drv1.Row.Table.Columns.Count; i++)
                {
                    DataColumn dc = drv1.Row.Table.Columns[i];
                    if (dc.DataType.Name == "DateTime")
                    {
                        object o = drv1[dc.ColumnName];
                        if (o is DateTime)
                        {
                            DateTime dt = (DateTime)o;
                            if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0)
                            {
                                for (int j = 0; j < this.GridView1.Columns.Count; j++)
                                {
                                    if (this.GridView1.Columns[j] is BoundField)
                                    {
                                        BoundField bf = (BoundField)this.GridView1.Columns[j];
                                        if (bf.DataField == dc.ColumnName)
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
        /// <summary>
        /// Works only after a query has run on this page, since loadxml is set only by
        /// btnPost_Click. The temp file still holds every column, so unchecked and key columns are
        /// removed here before export.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            if (ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    List<string> delList = new List<string>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string colname = dt.Columns[i].ColumnName;
                        ListItem li = this.cblColumn.Items.FindByValue(colname);
                        if (li != null && !li.Selected)
                        {
                            delList.Add(colname);
                        }
                    }
                    foreach (string name in delList)
                    {
                        dt.Columns.Remove(name);
                    }
                    dt.AcceptChanges();
                    RemoveColumns(dt);
                    if (ds != null)
                    {
                        // The log note records the search name and the exported row count, with
                        // the <员工> and <日期> tags left in the text.
                        string note = string.Format("<员工>于<日期>导出查询【{0}】数据{1}条。", labSearchName.Text, dt.Rows.Count);
                        seltevio.Web.InsertSysLog(note, true, UserEvent.Search);
                        // The download is named after the search: SearchID 7 gives Search7.xls.
                        this.CreateExcel(ds, string.Format( "Search{0}.xls",int.Parse(this.Request.QueryString["SearchID"])));
                    }
                }
            }
        }
        /// <summary>
        /// Turns each parameter that has a remark into a command parameter or a scope value. Dates
        /// become DBTimeStamp parameters, school and user become integers passed to SqlFunction,
        /// and key inputs become VarChar parameters. The row count is checked against
        /// seltevio.SearchMaxCount before the data is fetched.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            SELTEVIOSqlParam p = (SELTEVIOSqlParam)this.ViewState["SELTEVIOSqlParam"];
            int schoolId = 0;
            int userId = 0;
            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                string remark = p.Params[key];
                if (remark.Trim() != "")
                {
                    switch (key)
                    {
                        case "startdate":
                            TextBox tbx = (TextBox)this.panelParams.FindControl("tbxStartDate");
                            OleDbParameter par1 = cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp);
                            par1.Value = tbx.Text.Trim();
                            break;
                        case "enddate":
                            TextBox tbx1 = (TextBox)this.panelParams.FindControl("tbxEndDate");
                            OleDbParameter par2 = cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp);
                            // Appending 23:59:59 makes the end date include the whole of that day.
                            par2.Value = tbx1.Text.Trim() + " 23:59:59";
                            break;
                        case "schoolid":
                            DropDownList list = (DropDownList)this.panelParams.FindControl("ddlSchool");
                            // int.Parse requires the selected value to be numeric.
                            schoolId = int.Parse(list.SelectedValue);
                            break;
                        case "userid":
                            DropDownList list1 = (DropDownList)this.panelParams.FindControl("ddlUser");
                            userId = int.Parse(list1.SelectedValue);
                            break;
                        default:
                            if (key.StartsWith("key"))
                            {
                                string temp = key.Replace("key", "Key");
                                TextBox tbx2 = (TextBox)this.panelParams.FindControl("tbx" + temp);
                                string value = tbx2.Text.Trim();
                                // For a remark containing 号, an empty input is sent as "-1"
                                // instead of an empty string.
                                if (remark.Contains("号"))
                                {
                                    if (value == "")
                                    {
                                        value = "-1";
                                    }
                                }
                                OleDbParameter par3 = cmd.Parameters.Add("@" + key, OleDbType.VarChar);
                                par3.Value = value;
                            }
                            break;
                    }
                }
            }
            // A user picked in the list overrides the current user; 0 or below falls back to
            // UserInfo.UserID.
            SqlFunction func = new SqlFunction(p.Sql, schoolId, userId > 0 ? userId : UserInfo.UserID, 0);
            // When the count exceeds the limit, ErrorManger.Throw reports it and the method
            // returns without touching the temp file.
            if (func.GetRecordCount(cmd) > seltevio.SearchMaxCount)
            {
                ErrorManger.Throw("查询数据量过大。", false);
                return;
            }
            DataSet ds =func.GetNewSourse(cmd);
            // The file is written before Bind changes the table in place, so it keeps all columns,
            // including key, chart and unchecked ones; the sort, export and send handlers depend
            // on that.
            Data2File.Write(ds, data_temp_filename);
            if (ds != null)
            {
                Bind(ds.Tables[0], "", int.Parse(this.ddlChartType.SelectedValue));
            }
            this.lbnSMS.Enabled = true;
            this.lbnHighSMS.Enabled = true;
            // Marks that the temp file holds a result from this page, which the export and
            // chart-type handlers check.
            ViewState["loadxml"] = true;
        }
        /// <summary>
        /// Draws Series1 from the ChartText and ChartValue columns and returns early when either is
        /// missing. When chartType is 17, labels show percentages, the legend is on, and point
        /// colours are left to the chart; otherwise labels show values and the legend is off.
        /// </summary>
        private void Chart(DataTable dt,int chartType)
        {
            if (!dt.Columns.Contains("ChartText")) return;
            if (!dt.Columns.Contains("ChartValue")) return;
            List<Color> colors = seltevio.Tools.GetColor();
            string title = "";
            this.Chart1.Titles.Add(title);
            // The number from the drop-down is cast directly to SeriesChartType, so list values
            // must be valid enum values.
            this.Chart1.Series["Series1"].ChartType = (SeriesChartType)chartType;
            if (chartType == 17)
            {
                this.Chart1.Series["Series1"].Label = "#PERCENT{P}";
                this.Chart1.Series["Series1"].ToolTip = "#VAL{F} #PERCENT{P}";
                this.Chart1.Legends["Legend1"].Enabled = true;
            }
            else
            {
                this.Chart1.Series["Series1"].Label = "#VAL{F}";
                this.Chart1.Series["Series1"].ToolTip = "#VAL{F} #PERCENT{P}";
                this.Chart1.Legends["Legend1"].Enabled = false;
            }
            this.Chart1.Series["Series1"].LabelForeColor = Color.Black;
            this.Chart1.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = true;
            this.Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1;
            this.Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            this.Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle =  LabelAutoFitStyles.DecreaseFont;
            int i = 0; 
            object o=dt.Compute("sum(ChartValue)","");
            decimal d=seltevio.Tools.GetDecimal(o);
            foreach (DataRow dr in dt.Rows)
            {
                DataPoint dp = new DataPoint();
                dp.AxisLabel = dr["ChartText"].ToString();
                dp.BorderWidth = 0;
                dp.IsValueShownAsLabel = true;
                // Colours cycle through the list: with 10 colours, the eleventh point gets index
                // 10, which wraps to 0.
                if (i >= colors.Count)
                {
                    i = i - colors.Count;
                }
                if(chartType!=17)dp.Color = colors[i];
                dp.YValues.SetValue(Convert.ToDouble(dr["ChartValue"]), 0);
                dp.LegendText = dr["ChartText"].ToString();
                this.Chart1.Series["Series1"].Points.Add(dp);
                i++;
            }
        }

        private static Color GetColor()
        {
            Random rd = new Random();
            switch (rd.Next(1, 22))
            {
                case 1: return System.Drawing.Color.AliceBlue;
                case 2: return System.Drawing.Color.AntiqueWhite;
                case 3: return System.Drawing.Color.Aqua;
                case 4: return System.Drawing.Color.Aquamarine;
                case 5: return System.Drawing.Color.Azure;
                case 6: return System.Drawing.Color.Beige;
                case 7: return System.Drawing.Color.Bisque;
                case 8: return System.Drawing.Color.Green;
                case 9: return System.Drawing.Color.BlanchedAlmond;
                case 10: return System.Drawing.Color.SkyBlue;
                case 11: return System.Drawing.Color.BlueViolet;
                case 12: return System.Drawing.Color.Brown;
                case 13: return System.Drawing.Color.BurlyWood;
                case 14: return System.Drawing.Color.CadetBlue;
                case 15: return System.Drawing.Color.Chartreuse;
                case 16: return System.Drawing.Color.Chocolate;
                case 17: return System.Drawing.Color.Coral;
                case 18: return System.Drawing.Color.CornflowerBlue;
                case 19: return System.Drawing.Color.Cornsilk;
                case 20: return System.Drawing.Color.Crimson;
                case 21: return System.Drawing.Color.Cyan;
                case 22: return System.Drawing.Color.DarkBlue;
                default: return System.Drawing.Color.Azure;
            }
        }
        /// <summary>
        /// Searches only the direct children of c and returns the first whose ID equals id, or null
        /// when none does.
        /// </summary>
        public Control FoundControl(Control c, string id)
        {
            Control find = null;
            foreach (Control o in c.Controls)
            {
                if (o.ID == id)
                {
                    find = o;
                    break;
                }
            }
            return find;
        }

        /// <summary>
        /// Rebinds the grid from a copy of the stored result sorted by the clicked column, which
        /// also flips the direction. It then sorts the stored table with that same direction and
        /// rewrites the file, so export and later actions follow the order on screen.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {

                DataSet ds1 = Bind(ds.Tables[0].Copy(), e.SortExpression, int.Parse(this.ddlChartType.SelectedValue));
                if (e.SortExpression != "")
                    ds.Tables[0].DefaultView.Sort = e.SortExpression + " " + ViewState["by"];
                ds1 = new DataSet();
                ds1.Tables.Add(ds.Tables[0].DefaultView.ToTable());
                Data2File.Write(ds1, data_temp_filename);
            }
        }

        /// <summary>
        /// Builds a SpreadsheetML workbook: one header row of column captions, then one row per
        /// data row, skipping ChartText and ChartValue. It is sent as an Excel attachment in UTF-8,
        /// and Response.End stops the page from adding its own markup.
        /// </summary>
        private void CreateExcel(DataSet ds, string FileName)
        {
            string xml = @"<?xml version=""1.0""?>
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
            xmlDoc.LoadXml(xml);
            XmlNamespaceManager nm = new XmlNamespaceManager(new NameTable());
            nm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            nm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace lets CreateRow and CreateCell
            // create elements in the workbook's default namespace.
            nm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");
            XmlNode node = xmlDoc["Workbook"]["Worksheet"]["Table"];
            XmlNode row = CreateRow(xmlDoc, nm);
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnName == "ChartText")
                {
                    continue;
                }
                else if (dc.ColumnName == "ChartValue")
                {
                    continue;
                }
                // Caption defaults to ColumnName unless it was set on the column.
                XmlNode data = CreateCell(xmlDoc, nm, "String", dc.Caption);
                row.AppendChild(data);
            }
            node.AppendChild(row);
            foreach (DataRow dr in dt.Rows)
            {
                row = CreateRow(xmlDoc, nm);
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.ColumnName == "ChartText")
                    {
                        continue;
                    }
                    if (dc.ColumnName == "ChartValue")
                    {
                        continue;
                    }
                    string value = dr[dc.ColumnName].ToString();
                    string type = "String";
                    // Integer, Decimal and Double columns are typed Number; everything else, dates
                    // included, is written as String using the value's ToString.
                    switch (dc.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double":
                            type = "Number";
                            break;

                    }
                    XmlNode data = CreateCell(xmlDoc, nm, type, value);
                    row.AppendChild(data);
                }
                node.AppendChild(row);
            }
            System.Web.HttpResponse resp = this.Page.Response;
            resp.ContentType = "application/vnd.ms-excel";
            resp.ContentEncoding = System.Text.Encoding.UTF8;
            resp.AppendHeader("Content-Disposition", "attachment;filename=\"" + System.Web.HttpUtility.UrlEncode(FileName) + "\"");
            resp.Write(xmlDoc.OuterXml);
            resp.End();
        }
        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            // Each row gets ss:AutoFitHeight="0" in the spreadsheet namespace.
            XmlElement element = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute attribute = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            attribute.Value = "0";
            element.Attributes.Append(attribute);
            return element;
        }

        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cellNode = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode dataNode = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute attr = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            attr.Value = dataType;
            dataNode.Attributes.Append(attr);
            // The value is escaped before going into InnerXml, which parses markup: "A<B" becomes
            // "A&lt;B" and reads back as the text A<B.
            dataNode.InnerXml = EscapeValue(dataValue);
            cellNode.AppendChild(dataNode);
            return cellNode;
        }
        private string EscapeValue(string value)
        {
            // Null and empty values are returned unchanged.
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }

        public SELTEVIOSqlParam accParams(string sql)
        {
            SELTEVIOSqlParam p = new SELTEVIOSqlParam();
            string sql1 = sql;
            Dictionary<string, string> ls = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sql))
            {
                string collectSt1 = @"\{\@(?<name>[A-z0-9]+)[\:|：](?<remark>[^\}]+)\}";
                string st1 = @"\{\@{0}[\:|：](?<remark>[^\}]+)\}";
                string collectSt2 = @"\{\@(?<name>[A-z0-9]+)\}";
                string st2 = @"\{\@{0}\}";
                MatchCollection ms = Regex.Matches(sql, collectSt1);
                foreach (Match m in ms)
                {
                    string name = m.Groups["name"].Value.ToLower().Trim();
                    string remark = m.Groups["remark"].Value.Trim();
                    // A repeated name keeps its first remark unless that remark was blank.
                    if (!ls.ContainsKey(name))
                    {
                        ls.Add(name, remark);
                    }
                    else
                    {
                        if (ls[name].Trim() == "")
                        {
                            ls[name] = remark;
                        }
                    }
                    switch (name)
                    {
                        case "schoolid":
                            // Replacement ignores case because the name was lower-cased while the
                            // tag in the SQL may not be.
                            sql1 = Regex.Replace(sql1, st1.Replace("{0}", name), "{@SchoolID}", RegexOptions.IgnoreCase);
                            break;
                        case "userid":
                            sql1 = Regex.Replace(sql1, st1.Replace("{0}", name), "{@UserID}", RegexOptions.IgnoreCase);
                            break;
                        default:
                            sql1 = Regex.Replace(sql1, st1.Replace("{0}", name), "@" + name, RegexOptions.IgnoreCase);
                            break;
                    }
                }
                ms = Regex.Matches(sql, collectSt2);
                foreach (Match m in ms)
                {
                    string name = m.Groups["name"].Value.ToLower().Trim();
                    if (name != "schoolid" && name != "userid")
                    {
                        sql1 = Regex.Replace(sql1, st2.Replace("{0}", name), "@" + name, RegexOptions.IgnoreCase);
                    }
                }
            }
            p.Params = ls;
            p.Sql = sql1;
            return p;
        }
        /// <summary>
        /// Parsed form of a search: Params maps each lower-case placeholder name to its remark, and
        /// Sql is the rewritten text. It is Serializable because the page keeps it in ViewState.
        /// </summary>
        [Serializable]
        public class SELTEVIOSqlParam
        {
            public Dictionary<string, string> Params;
            public string Sql;
            public SELTEVIOSqlParam()
            {

            }
        }
        /// <summary>
        /// Per user and search: user 5 on search 12 gives ds_5_12.tmp. Two windows of the same user
        /// on the same search share this file.
        /// </summary>
        public string data_temp_filename
        {
            get { return string.Format("ds_{0}_{1}.tmp", this.UserInfo.UserID, this.Request.QueryString["SearchID"]); ; }
        }
        /// <summary>
        /// The format uses only the user ID, so user 5 always gets text_5.tmp whatever the search.
        /// </summary>
        public string text_temp_filename
        {
            get { return string.Format("text_{0}.tmp", this.UserInfo.UserID,this.Request.QueryString["SearchID"]); ; }
        }
        /// <summary>
        /// Redraws the grid and chart from the stored result with the newly chosen chart type,
        /// unsorted; this also flips the stored sort direction.
        /// </summary>
        protected void ddlChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            
                if (ViewState["loadxml"] is bool)
                {
                    DataSet ds = Data2File.Read(data_temp_filename);
                    if (ds != null)
                    {
                        DataSet ds1 = Bind(ds.Tables[0], "", int.Parse(ddlChartType.SelectedValue));
                    }
                }
        }
        /// <summary>
        /// Prefix matching is case-sensitive, and a name is added again each time the method runs
        /// on the same lists.
        /// </summary>
        private void SaveColumns(DataTable dt)
        {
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
        /// DataColumnCollection.Remove(string) throws when the column is missing, so every recorded
        /// key column must still be in dt.
        /// </summary>
        private void RemoveColumns(DataTable dt)
        {
            foreach (string keyname in this.ShowKeys)
            {
                dt.Columns.Remove(keyname);
            }
            foreach (string keyname in this.ClassKeys)
            {
                dt.Columns.Remove(keyname);
            }
            foreach (string keyname in this.StudentKeys)
            {
                dt.Columns.Remove(keyname);
            }
            foreach (string keyname in this.ReplyKeys)
            {
                dt.Columns.Remove(keyname);
            }
        }

        /// <summary>
        /// Gathers the distinct values of the 学号 column from the stored result, each cast to int,
        /// and writes them to the text temp file. The file name goes into the session under
        /// "Search" plus the partition, and the user is redirected to the student SMS page with the
        /// current path as geturl. A result without that column only shows a message.
        /// </summary>
        protected void lbnSMS_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                RemoveColumns(dt);
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID ids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!ids.Items.Contains((int)dr[Rs.Strings.学号])) ids.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + seltevio.Partition] = this.text_temp_filename;
                    Data2File.WriteFile(ids.Ids, this.text_temp_filename);
                    this.Response.Redirect("../media/sms/SendToStudent.aspx?geturl=" + seltevio.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// Passes the full data temp file name, not an ID list, to the advanced SMS page through
        /// the same session key.
        /// </summary>
        protected void lbnHighSMS_Click(object sender, EventArgs e)
        {

            Session["Search" + seltevio.Partition] = this.data_temp_filename;
            this.Response.Redirect("../media/sms/SendHighToStudent.aspx?geturl=" + seltevio.Web.PathAndQuery());
        }

        /// <summary>
        /// Same as the SMS hand-off, but it redirects to the WeChat send page.
        /// </summary>
        protected void lbnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                RemoveColumns(dt);
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID ids = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!ids.Items.Contains((int)dr[Rs.Strings.学号])) ids.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    Session["Search" + seltevio.Partition] = this.text_temp_filename;
                    Data2File.WriteFile(ids.Ids, this.text_temp_filename);
                    this.Response.Redirect("../weixin/wxsend.aspx?geturl=" + seltevio.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }
    }
}
