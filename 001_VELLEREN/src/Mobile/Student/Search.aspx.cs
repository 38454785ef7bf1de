/*
 * Runs a saved, parameterised query for the signed-in student and shows the result as a grid, an
 * optional chart, an Excel download and hand-offs to messaging pages. Page_Load loads the query
 * text by SearchID. accParams turns its {@name:label} placeholders into parameters, and the parsed
 * result is kept in ViewState so RegAutoControl can rebuild the matching input controls on every
 * request. On the first request GetColumns runs a one-row probe to fill the column checklist and
 * to record the hidden key columns in four ViewState lists. btnPost_Click reads the inputs, runs
 * the query, writes the DataSet to a per-student temp file and binds it, and sorting, chart
 * changes, export and messaging then all work from that file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq; 
using System.Text.RegularExpressions;
using System.Web; 
using System.Web.Security; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
using System.Web.UI.WebControls; 
using System.Web.UI.WebControls.WebParts;
using System.Xml; 
using System.Data.OleDb; 
using VELLEREN.UserCol;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Student
{
    public partial class Search : autoStudentInfo
    {
       
        /// <summary>
        /// Result of accParams: the rewritten query text plus its parameter labels. It is marked
        /// serializable because Page_Load stores it in ViewState and every later request reads it
        /// back from there.
        /// </summary>
        [Serializable] 
        public class SWQSqlParam
        {
            /// <summary>
            /// Maps each lower-cased parameter name to its label text. For a name that appears
            /// twice, the first non-blank label wins. A blank label means RegAutoControl creates no
            /// input for it and btnPost_Click binds no value for it.
            /// </summary>
            public Dictionary<string, string> Params;
            public string Sql; 
        } 
        /// <summary>
        /// Names of result columns that start with "ShowKey", collected by SaveColumns. They are
        /// kept in ViewState so they survive postbacks, and the list is null until the
        /// first-request branch of Page_Load creates it. Their row values are appended to the
        /// detail link URL in GridView1_RowDataBound.
        /// </summary>
        public List<string> ShowKeys
        {
            get
            {
                return (List<string>)this.ViewState["ShowKeys"];
            }
            set
            {
                this.ViewState["ShowKeys"] = value;
            }
        }
        /// <summary>
        /// Result columns whose names start with "ClassKey". Only the first one's value fills the
        /// {0} of the class link URL built in Bind; for example, with ClassKey and ClassKey2,
        /// ClassID receives the ClassKey value.
        /// </summary>
        public List<string> ClassKeys
        {
            get
            {
                return (List<string>)this.ViewState["ClassKeys"];
            }
            set
            {
                this.ViewState["ClassKeys"] = value;
            }
        }
        /// <summary>
        /// Result columns whose names start with "StudentKey"; the first one supplies StudentID in
        /// the student link built in Bind.
        /// </summary>
        public List<string> StudentKeys
        {
            get
            {
                return (List<string>)this.ViewState["StudentKeys"];
            }
            set
            {
                this.ViewState["StudentKeys"] = value;
            }
        }
        /// <summary>
        /// Result columns whose names start with "ReplyKey"; the first one supplies PotentialID in
        /// the reply link built in Bind.
        /// </summary>
        public List<string> ReplyKeys
        {
            get
            {
                return (List<string>)this.ViewState["ReplyKeys"];
            }
            set
            {
                this.ViewState["ReplyKeys"] = value;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.regWin64();
            swq.JScript.wpCalendar();
            // Only the first request resets the key lists and parses the query, so SaveColumns
            // appends to them once and postbacks reuse the stored values.
            if (!IsPostBack)
            {
                ViewState["ShowKeys"] = new List<string>();
                ViewState["ClassKeys"] = new List<string>();
                ViewState["StudentKeys"] = new List<string>();
                ViewState["ReplyKeys"] = new List<string>();
                if (!String.IsNullOrEmpty(Request.QueryString["SearchID"]))
                {
                    DataTable dtSearch =  db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    // Only a LockState of 1 lets the page continue; any other value shows the
                    // message and returns before the query is parsed.
                    int lockState = (int)dtSearch.Rows[0]["LockState"];
                    if (!(lockState == 1)) {
                        Message.Show(Rs.Messages.查询已禁用);
                        return;
                    }
                    labSearchName.Text = (string)dtSearch.Rows[0]["SearchName"];
                    string Remark = dtSearch.Rows[0]["Remark"].ToString();
                    if (Remark.Trim() != "")
                    {
                        // The Remark is written into a Literal as-is, so any markup it holds is
                        // rendered as HTML after the red prefix.
                        litRemark.Text = "<span style='color:red'>提示：</span>"+dtSearch.Rows[0]["Remark"].ToString();
                    }
                    Title = "查询分析-" + dtSearch.Rows[0]["SearchName"].ToString();
                    string Sql = dtSearch.Rows[0]["Content"].ToString();
                    // A stored Content shorter than 10 characters counts as absent, and the text
                    // is taken from SearchClass.GetSearch instead.
                    if (string.IsNullOrEmpty(Sql) || Sql.Length < 10)
                    {
                        Sql = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                        // Keeps only the text before the first "==========" separator; if there is
                        // no separator, Split returns the whole text as element 0.
                        Sql = System.Text.RegularExpressions.Regex.Split(Sql, "==========")[0];
                    }
                    SWQSqlParam p = accParams(Sql);
                    // Later requests get the parameters only from here, so RegAutoControl,
                    // GetColumns, btnPost_Click and GridView1_RowDataBound all depend on this
                    // value being set.
                    ViewState["SWQSqlParam"] = p;
                }
            }
            // Runs on every request, postbacks included. Dynamically added controls exist only for
            // the request that creates them, so they must be recreated with the same IDs for their
            // posted values to come back and for FindControl in the event handlers to find them.
            RegAutoControl((SWQSqlParam)ViewState["SWQSqlParam"]);
            if (!IsPostBack)
            {
                // The column checklist is filled once; CheckBoxList keeps its items and selections
                // in ViewState across postbacks.
                DataColumnCollection tco = GetColumns((SWQSqlParam)ViewState["SWQSqlParam"]);
                // The select-all entry is always item 0, which btnPost_Click relies on when it
                // re-adds the onclick attribute, because ListItem attributes are not kept in
                // ViewState.
                ListItem All = new ListItem();
                All.Text = "全选";
                All.Attributes.Add("onclick", "Checks(this)");
                All.Selected = true;
                cblColumn.Items.Add(All);
                foreach (DataColumn dc in tco)
                {
                    ListItem litem = new ListItem();
                    litem.Text = dc.ColumnName;
                    litem.Value = dc.ColumnName;
                    litem.Selected = true;
                    cblColumn.Items.Add(litem);
                }
            }
            // With an action value in the query string the query runs straight away, on the first
            // load and on every postback, using the inputs just rebuilt.
            if (!String.IsNullOrEmpty(Request.QueryString["action"]))
            {
                btnPost_Click(btnPost, new EventArgs());
            }
        }
        /// <summary>
        /// 注册动态控件
        /// </summary>
        /// <param name="p"></param>
        private void RegAutoControl(SWQSqlParam p)
        {
            // For each parameter with a non-blank label, adds the label text, an input control
            // chosen by the name, and a line break.
            foreach (string key in p.Params.Keys)
            {
                string value = p.Params[key];
                if (value.Trim() != "")
                {
                    HtmlGenericControl labName = new HtmlGenericControl();
                    labName.InnerText = " " + value + "：";
                    panelParams.Controls.Add(labName);
                    switch (key)
                    {
                        case "schoolid":
                            // The ID ddlSchool is the name btnPost_Click and
                            // GridView1_RowDataBound look up to read the chosen school.
                            DropDownList dllSchool = new DropDownList();
                            dllSchool.ID = "ddlSchool";
                            dllSchool.DataTextField = "SchoolName";
                            dllSchool.DataValueField = "SchoolID";
                            dllSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                            dllSchool.DataBind();
                            panelParams.Controls.Add(dllSchool);
                            if (!String.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                            {
                                swq.Web.Selected(dllSchool, Request.QueryString["SchoolID"]);
                            }
                            break;
                        case "userid":
                            DropDownList dllUser = new DropDownList();
                            dllUser.ID = "ddlUser";
                            dllUser.DataTextField = "TrueName";
                            dllUser.DataValueField = "UserID";
                            dllUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), "");
                            dllUser.DataBind();
                            panelParams.Controls.Add(dllUser);
                            //选人控件
                            SimpleCode codeUser = (SimpleCode)this.Page.LoadControl("../../UserCol/SimpleCode.ascx");
                            codeUser.ID = "SimpleCode1";
                            codeUser.UsersControlID = "ddlUser";
                            codeUser.CodeType = CodeType.Users;
                            panelParams.Controls.Add(codeUser); 
                            if (!String.IsNullOrEmpty(Request.QueryString["UserID"]))
                            {
                                swq.Web.Selected(dllUser, Request.QueryString["UserID"]);
                            }
                            break;
                        case "startdate":
                            TextBox tbxStartDate = new TextBox();
                            tbxStartDate.ID = "tbxStartDate";
                            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // Defaults to the first day of the current month: on the 17th,
                            // AddDays(-16) goes back to the 1st. The "d" format gives the short
                            // date in the current culture.
                            tbxStartDate.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).ToString("d");
                            tbxStartDate.Width = new Unit(120);
                            panelParams.Controls.Add(tbxStartDate);
                            // StartDate is applied after DateAndTime, so when both are present
                            // StartDate wins.
                            if (!String.IsNullOrEmpty(Request.QueryString["DateAndTime"]))
                            {
                                DateTime dtStart = DateTime.Parse(Request.QueryString["DateAndTime"]);
                                tbxStartDate.Text = dtStart.ToString("d");
                            }
                            if (!string.IsNullOrEmpty(Request.QueryString["StartDate"]))
                            {
                                DateTime dtStart = DateTime.Parse(Request.QueryString["StartDate"]);
                                tbxStartDate.Text = dtStart.ToString("d");
                            }
                            break;
                        case "enddate":
                            TextBox tbxEndDate = new TextBox();
                            tbxEndDate.ID = "tbxEndDate";
                            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // Defaults to the last day of the current month: from the 1st, adding
                            // one month reaches the 1st of the next month, and subtracting one day
                            // gives the current month's last day, for example 31 for a 31-day
                            // month.
                            tbxEndDate.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).AddMonths(1).AddDays(-1).ToString("d");
                            tbxEndDate.Width = new Unit(120);
                            panelParams.Controls.Add(tbxEndDate);
                            if (!String.IsNullOrEmpty(Request.QueryString["DateAndTime"]))
                            {
                                DateTime dtEnd = DateTime.Parse(Request.QueryString["DateAndTime"]);
                                // Adding a day and removing one millisecond lands on 23:59:59.999
                                // of the same day, so the short date shown is the DateAndTime day
                                // itself.
                                tbxEndDate.Text = dtEnd.AddDays(1).AddMilliseconds(-1).ToString("d");
                            }
                            if (!string.IsNullOrEmpty(Request.QueryString["EndDate"]))
                            {
                                DateTime dtEnd = DateTime.Parse(Request.QueryString["EndDate"]);
                                tbxEndDate.Text = dtEnd.ToString("d");
                            }
                            break;
                        default:
                            // Only names starting with "key" get a free-text box. Other names,
                            // such as studentid, get their label and no input.
                            if (key.StartsWith("key"))
                            {
                                TextBox tbxKey = new TextBox();
                                // For example key1 becomes tbxKey1; btnPost_Click and
                                // GridView1_RowDataBound rebuild the same ID with the same
                                // Replace.
                                tbxKey.ID = "tbx" + key.Replace("key", "Key");
                                tbxKey.Width = new Unit(100);
                                if (!String.IsNullOrEmpty(Request.QueryString[key]))
                                {
                                    tbxKey.Text = Request.QueryString[key];
                                }
                                panelParams.Controls.Add(tbxKey);
                            }
                            break;
                    }
                    // Each parameter block ends with a line break so the next label starts on a
                    // new line.
                    HtmlGenericControl brs = new HtmlGenericControl();
                    brs.InnerHtml = "<br />"; 
                    panelParams.Controls.Add(brs);
                }
            }
            
        }

        /// <summary>
        /// 获取列
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private DataColumnCollection GetColumns(SWQSqlParam p) {
            // Placeholder values only need to let the query run so its column schema can be read.
            // Dates get the current time, key parameters get "0", and the school filter gets 0.
            int schId = 0;
            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                switch (key)
                {
                    case "startdate":
                        cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;
                    case "enddate":
                        cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;
                    case "schoolid":
                        schId = 0;
                        break;
                    default:
                        if (key.StartsWith("key"))
                        {
                            cmd.Parameters.Add("@"+key,OleDbType.VarChar).Value="0";
                        }
                        break;
                }
            }


            string Sql = p.Sql;
            // When the text contains " over", the first "order by" may belong to a window clause
            // such as ROW_NUMBER() OVER (ORDER BY ...), and cutting there would break the
            // statement, so nothing is trimmed.
            if (Sql.IndexOf(" over", StringComparison.CurrentCultureIgnoreCase) > -1)
            {
            }
            else
            {
                int iorderby = Sql.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase);
                if (iorderby > -1)
                {
                    // Drops everything from the first "order by" on, so the derived table below
                    // does not end with an ORDER BY. A trailing ORDER BY has no effect on a
                    // one-row schema probe anyway.
                    Sql = Sql.Substring(0, iorderby);
                }
            }
            // The query is wrapped, for example "select a, b from t" becomes "select top 1 * from
            // (select a, b from t) as mtb", so only one row is fetched while every column still
            // comes back.
            var sf = new SqlFunction("select top 1 * from (" + Sql + ") as mtb", schId,0, StuInfo.StudentID);
            var ds =sf.GetNewSourse(cmd);
            var dt = ds.Tables[0];

            // The key lists are filled from the probe's column names before those columns are
            // removed, so Bind can still hide them and build links from them.
            SaveColumns(dt);

            RemoveColumns(dt);
            // Without a ChartText column the chart panel and its row are hidden for the whole page
            // life, since this runs only on the first request.
            if (dt.Columns.Contains("ChartText"))
            {
                dt.Columns.Remove("ChartText");
            }
            else
            {
                Panel1.Visible = false;
                trChart.Visible = false;
            }
            if (dt.Columns.Contains("ChartValue"))
                dt.Columns.Remove("ChartValue");
            // The columns returned exclude the key and chart columns, so the checklist offers only
            // columns a user can see.
            return dt.Columns;
        }

        /// <summary>
        /// 绑定Gridview
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="Sort"></param>
        private DataSet Bind(DataTable dt,string Sort,int chartType)
        {
            // Bind clears and rebuilds the grid columns each call because they are created in code
            // and are not restored by the GridView.
            this.GridView1.Columns.Clear();
            List<string> removelist = new List<string>();
            // Only columns whose checklist item exists and is unchecked are dropped. Key and chart
            // columns have no item, since FindByValue returns null for them, so they stay in the
            // data.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string colName = dt.Columns[i].ColumnName;
                ListItem colListItem = cblColumn.Items.FindByValue(colName);
                if (colListItem != null && colListItem.Selected == false)
                {
                    removelist.Add(colName);
                }
            }
            foreach (string colName in removelist)
            {
                dt.Columns.Remove(colName);
            }
            // AcceptChanges commits the column removals on this table before the grid fields are
            // built from it.
            dt.AcceptChanges();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField boundColumn = new BoundField();
                boundColumn.HeaderText = dt.Columns[i].ColumnName;
                boundColumn.DataField = dt.Columns[i].ColumnName;
                boundColumn.SortExpression = dt.Columns[i].ColumnName;
                // Decimal columns show two decimals, so 3.14159 is displayed as 3.14; other types
                // use default formatting.
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    boundColumn.DataFormatString = "{0:f2}";
                }
                this.GridView1.Columns.Add(boundColumn);
            }


            // Key columns are bound but hidden, so their values stay in each row for the link
            // fields and GridView1_RowDataBound.
            foreach (DataControlField c in GridView1.Columns)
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

            // Link fields are appended in the order detail, class, student, reply.
            // GridView1_RowDataBound only inspects the last cell of each row, so it adjusts
            // whichever of these was added last.
            if (ShowKeys.Count > 0)
            {
                HyperLinkField show = new HyperLinkField(); 
                var dns = ShowKeys.ToArray();
                show.HeaderText = Rs.Strings.明细;
                // No format string is set, so this link's URL is built per row in
                // GridView1_RowDataBound.
                show.DataNavigateUrlFields = dns;
                show.Text = Rs.Strings.明细;
                show.ItemStyle.CssClass = "color_white"; 
                GridView1.Columns.Add(show);
            }
            if (ClassKeys.Count > 0)
            {
                HyperLinkField show = new HyperLinkField();
                var dns = ClassKeys.ToArray();
                show.HeaderText = "控制面板";
                show.DataNavigateUrlFields = dns;
                show.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Class/Class.aspx?ClassID={0}";
                show.Target = "_blank";
                show.Text = "班级控制面板";
                show.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(show);
            }
            if (StudentKeys.Count > 0)
            {
                HyperLinkField show = new HyperLinkField();
                var dns = StudentKeys.ToArray();
                show.HeaderText = "控制面板";
                show.DataNavigateUrlFields = dns;
                show.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Register/StudentShow.aspx?StudentID={0}";
                show.Target = "_blank";
                show.Text = "学员控制面板";
                show.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(show);
            }
            if (ReplyKeys.Count > 0)
            {
                HyperLinkField show = new HyperLinkField();
                var dns = ReplyKeys.ToArray();
                show.HeaderText = "回访";
                show.DataNavigateUrlFields = dns;
                // Assigning the same array twice has the same result as assigning it once.
                show.DataNavigateUrlFields = dns;
                show.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Consultant/Reply.aspx?PotentialID={0}";
                show.Target = "_blank";
                show.Text = "回访";
                show.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(show);
            }

            DataView myView = dt.DefaultView;

            // Every Bind call flips the stored direction: the first call sets ASC, the next DESC,
            // then ASC again. Clicking the same header twice therefore sorts ascending, then
            // descending.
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
            // An empty Sort, as passed from btnPost_Click and ddlChartType_SelectedIndexChanged,
            // leaves the view in query order, but the direction stored above still flips.
            if (Sort != "")
                myView.Sort = Sort + " " + this.ViewState["by"];
            // Chart reads dt before the chart columns are taken out of the grid, because it needs
            // ChartText and ChartValue.
            Chart(dt,chartType);
            GridView1.DataSource = myView;
            DataControlField text = null;
            DataControlField value = null;
            // ChartText and ChartValue were bound as ordinary fields above; their fields are
            // removed here so they never show as grid columns.
            foreach (DataControlField dcf in GridView1.Columns) {
                if (dcf.HeaderText == "ChartText") {
                    text = dcf;
                }
                if (dcf.HeaderText == "ChartValue") {
                    value = dcf;
                } 
            }
            if (text != null) {
                GridView1.Columns.Remove(text);
            }
            if (value != null) {
                GridView1.Columns.Remove(value);
            }
            GridView1.DataBind();
            DataSet ds = new DataSet();
            // Returns the rows in the view's sort order as a new table, so the caller can keep or
            // save the sorted result.
            ds.Tables.Add(myView.ToTable());
            return ds;
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        { 
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //修改最后一个超链接,把查询参数集合带进去
                if (e.Row.Cells.Count > 0)
                {
                    DataRowView dr = (DataRowView)e.Row.DataItem;
                    // A HyperLinkField cell holds its HyperLink as the first control, and only the
                    // last cell is checked, so only the last link field added by Bind is adjusted.
                    if (e.Row.Cells[e.Row.Cells.Count - 1].Controls.Count > 0)
                    {
                        System.Web.UI.Control c = e.Row.Cells[e.Row.Cells.Count - 1].Controls[0];
                        if (c is HyperLink)
                        {
                            UrlParameters p = new UrlParameters();
                            SWQSqlParam para = (SWQSqlParam)ViewState["SWQSqlParam"];
                            // Collects the values currently entered in the parameter inputs, using
                            // the same name-to-control mapping as RegAutoControl. userid and other
                            // names without a "key" prefix are not carried over.
                            foreach (string key in para.Params.Keys)
                            {
                                switch (key)
                                {
                                    case "startdate":
                                        TextBox tbxStartDate = (TextBox)panelParams.FindControl("tbxStartDate");
                                        p.Add("StartDate", tbxStartDate.Text);
                                        break;
                                    case "enddate":
                                        TextBox tbxEndDate = (TextBox)panelParams.FindControl("tbxEndDate");
                                        p.Add("EndDate", tbxEndDate.Text);
                                        break;
                                    case "schoolid":
                                        DropDownList ddlSchool = (DropDownList)panelParams.FindControl("ddlSchool");
                                        p.Add("SchoolID", ddlSchool.SelectedValue);
                                        break;
                                    default:
                                        if (key.StartsWith("key"))
                                        {
                                            string colName = key.Replace("key", "Key");
                                            TextBox tbxKey = (TextBox)panelParams.FindControl("tbx" + colName);
                                            p.Add(colName, tbxKey.Text);
                                        }
                                        break;
                                }
                            }
                            string strDate = p.ToString();
                            HyperLink link = (HyperLink)c;
                            // Cases are chosen by the link text that Bind set. The class and
                            // student links keep the URL from their format string and only get a
                            // shorter label and button styling.
                            switch (((HyperLink)c).Text)
                            {
                                case "明细":
                                    string pams = "";
                                    foreach (string pam in ShowKeys)
                                    {
                                        // Each ShowKey column value is URL-encoded onto the link;
                                        // for example ShowKeyA holding "x y" adds "&ShowKeyA=x+y".
                                        pams += "&" + pam + "=" + System.Web.HttpContext.Current.Server.UrlEncode(dr[pam].ToString());
                                    }
                                    // The detail URL carries the current SearchID, the row's key
                                    // values, the entered parameters and, as geturl, a return path
                                    // to this page.
                                    link.NavigateUrl = "SearchShow.aspx?SearchID=" + int.Parse(Request.QueryString["SearchID"]) + pams + (strDate == null ? "" : "&" + strDate)+"&geturl="+swq.Web.PathAndQuery();
                                    link.CssClass = "btn btn-success mt-btn-s2";
                                    break;
                                case "班级控制面板":
                                    link.CssClass = "btn btn-success mt-btn-s2";
                                    link.Text = "控制面板";
                                    break;
                                case "学员控制面板":
                                    link.CssClass = "btn btn-success mt-btn-s2";
                                    link.Text = "控制面板";
                                    break;
                                case "回访":
                                    link.CssClass = "btn btn-success mt-btn-s2";
                                    break;
                            }
                        } 
                    }
                }
            }
            // A second pass over the same row shortens DateTime values that fall exactly at
            // midnight to the short date form.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr =(DataRowView) e.Row.DataItem;
                for (int i = 0; i < dr.Row.Table.Columns.Count; i++)
                {
                    DataColumn dc = dr.Row.Table.Columns[i];
                    if (dc.DataType.Name == "DateTime")
                    {
                        object dataColumn = dr[dc.ColumnName];
                        if (dataColumn is DateTime)
                        {
                            DateTime value = (DateTime)dataColumn;
                            if (value.Hour == 0 && value.Minute == 0 && value.Second == 0)
                            {
                                // Cells are matched through each BoundField's DataField because
                                // cell positions follow GridView1.Columns, not the table's
                                // columns. The chart columns stay in the table but not in the
                                // grid, so the two positions can differ.
                                for (int k = 0; k < GridView1.Columns.Count; k++)
                                {
                                    if (GridView1.Columns[k] is BoundField)
                                    {
                                        BoundField bound = (BoundField)GridView1.Columns[k];
                                        if (bound.DataField == dc.ColumnName)
                                        {
                                            e.Row.Cells[k].Text = value.ToString("d");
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
        /// 导出Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // The export runs only after a query has set the loadxml flag, and it uses the saved
            // temp file instead of running the query again.
            if (ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    List<string> removelist = new List<string>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string colName = dt.Columns[i].ColumnName;
                        ListItem colListItem = cblColumn.Items.FindByValue(colName);
                        if (colListItem != null && colListItem.Selected == false)
                        {
                            removelist.Add(colName);
                        }
                    }
                    foreach (string colName in removelist)
                    {
                        dt.Columns.Remove(colName);
                    }
                    dt.AcceptChanges();
                    // Key columns have no checklist item, so the loop above keeps them; they are
                    // dropped here so they do not appear in the spreadsheet.
                    RemoveColumns(dt);
                    if (ds != null)
                    {
                        // The file is named after the search, for example Search12.xls for
                        // SearchID 12.
                        CreateExcel(ds, string.Format("Search{0}.xls", int.Parse(Request.QueryString["SearchID"])));
                    }
                }
            }
        }
        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            // ListItem attributes are not kept across postbacks, so the select-all handler has to
            // be re-added before the page renders again.
            cblColumn.Items[0].Attributes.Add("onclick", "Checks(this)");
            SWQSqlParam p = (SWQSqlParam)ViewState["SWQSqlParam"];
            int schId = 0;
            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                string value = p.Params[key];
                // Parameters with a blank label are skipped, matching RegAutoControl, which built
                // no control for them.
                if (value.Trim() != "")
                {
                    switch (key)
                    {
                        case "startdate":
                            TextBox tbxStartDate = (TextBox)panelParams.FindControl("tbxStartDate");
                            // The date text from the box is sent as-is and is converted by the
                            // provider as a DBTimeStamp parameter.
                            cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = tbxStartDate.Text.Trim(); ;
                            continue;
                        case "enddate":
                            TextBox tbxEndDate = (TextBox)panelParams.FindControl("tbxEndDate");
                            // Appending 23:59:59 makes the end date include the whole of its last
                            // day rather than stopping at midnight.
                            cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = tbxEndDate.Text.Trim() + " 23:59:59";
                            continue;
                        case "schoolid":
                            DropDownList ddlSchool = (DropDownList)panelParams.FindControl("ddlSchool");
                            // The selected school is passed to SqlFunction as a number, not as a
                            // command parameter.
                            schId = int.Parse(ddlSchool.SelectedValue);
                            continue;
                        // studentid binds no value here; the current student's ID is passed to
                        // SqlFunction separately.
                        case "studentid":
                            continue;
                        default:
                            // Names that are neither special nor "key"-prefixed, such as userid,
                            // bind nothing in this handler.
                            if (!key.StartsWith("key"))
                            {
                                continue;
                            }
                            string colName = key.Replace("key", "Key");
                            TextBox tbxKey = (TextBox)panelParams.FindControl("tbx" + colName);
                            string v = tbxKey.Text.Trim();
                            // When the label contains the character 号 and the box is empty, -1 is
                            // sent in place of the empty string.
                            if (value.Contains("号") && v == "")
                            {
                                v = "-1";
                            }
                            // For example key1 becomes the parameter @key1, holding the trimmed
                            // text of tbxKey1.
                            cmd.Parameters.Add("@" + key, OleDbType.VarChar).Value = v;
                            break;
                    }
                }
            }
            SqlFunction sf = new SqlFunction(p.Sql, schId, 0, StuInfo.StudentID);
            // The rows are counted before they are fetched, so a result above swq.SearchMaxCount
            // is refused without loading the data.
            int cnt = sf.GetRecordCount(cmd);
            if (cnt > swq.SearchMaxCount)
            {
                ErrorManger.Throw("查询数据量过大。", false);
                return;
            }
            var ds = sf.GetNewSourse(cmd);
            // The full result, key and chart columns included, is saved for sorting, chart
            // changes, export and messaging, which read this file back instead of querying again.
            Data2File.Write(ds, data_temp_filename); 
            if (ds != null)
            {
                Bind(ds.Tables[0],"",int.Parse(ddlChartType.SelectedValue));
            }
            // Export and chart-type changes check this flag before reading the temp file.
            ViewState["loadxml"] = true;
        }
        /// <summary>
        /// 图表
        /// </summary>
        /// <param name="dt"></param>
        private void Chart(DataTable dt,int chartType)
        {
            // A chart is drawn only when the result has both a ChartText label column and a
            // ChartValue number column.
            if (!dt.Columns.Contains("ChartText")) return;
            if (!dt.Columns.Contains("ChartValue")) return;
            var colors = swq.Tools.GetColor();
            string str=""; 
            Chart1.Titles.Add(str); 
            // The dropdown's value is the numeric value of a SeriesChartType member and is cast
            // directly to it.
            Chart1.Series["Series1"].ChartType = (System.Web.UI.DataVisualization.Charting.SeriesChartType)chartType;
            // A pie shows each slice as a percentage with the legend on; other chart types show
            // raw values with no legend.
            if (chartType == (int)System.Web.UI.DataVisualization.Charting.SeriesChartType.Pie) {
                Chart1.Series["Series1"].Label = "#PERCENT{P}";
                Chart1.Series["Series1"].ToolTip = "#VAL{F} #PERCENT{P}";
                Chart1.Legends["Legend1"].Enabled = true;
            }
            else
            {
                Chart1.Series["Series1"].Label = "#VAL{F}";
                Chart1.Series["Series1"].ToolTip = "#VAL{F} #PERCENT{P}";
                Chart1.Legends["Legend1"].Enabled = false;                
            }
            
            Chart1.Series["Series1"].LabelForeColor = System.Drawing.Color.Black;
            Chart1.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = true; //使用3D效果
            Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1;//X轴显示所有数据
            Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = System.Web.UI.DataVisualization.Charting.IntervalAutoMode.VariableCount;
            Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle = System.Web.UI.DataVisualization.Charting.LabelAutoFitStyles.DecreaseFont;
            int cc = 0;
            // dt.Compute takes the sum over the whole table, with an empty filter meaning every
            // row.
            var total = dt.Compute("sum(ChartValue)", "");
            decimal totalDec = swq.Tools.GetDecimal(total);
            foreach (DataRow dr in dt.Rows)
            {
                System.Web.UI.DataVisualization.Charting.DataPoint p =  
                new System.Web.UI.DataVisualization.Charting.DataPoint();//实例化数据点
                p.AxisLabel = dr["ChartText"].ToString();//数据点标签文本
                p.BorderWidth = 0;
                p.IsValueShownAsLabel = true;//显示默认下面的数字，y轴的数
                // Colours cycle through the palette: with 5 colours, the point at index 5 gets
                // colours[0] and index 6 gets colours[1].
                if (cc >= colors.Count) {
                    cc -= colors.Count;
                }
                // Pie slices keep the chart's own colours; only the other chart types get palette
                // colours per point.
                if (chartType != (int)System.Web.UI.DataVisualization.Charting.SeriesChartType.Pie)
                    p.Color = colors[cc];
                // Sets the point's Y value from ChartValue, converted to double.
                p.YValues.SetValue(Convert.ToDouble(dr["ChartValue"]), 0);
                p.LegendText = dr["ChartText"].ToString();
                Chart1.Series["Series1"].Points.Add(p);//将数据点添加到chart的数据点集合中

                cc++;
            }
        }
        private static System.Drawing.Color GetColor()
        {
            // A new Random is made on each call, and Next(1, 22) returns a value from 1 to 21.
            Random rnd = new Random();
            switch (rnd.Next(1, 22))
            {
                case 1:
                    return System.Drawing.Color.AliceBlue;
                case 2:
                    return System.Drawing.Color.AntiqueWhite;
                case 3:
                    return System.Drawing.Color.Aqua;
                case 4:
                    return System.Drawing.Color.Aquamarine;
                case 5:
                    return System.Drawing.Color.Azure;
                case 6:
                    return System.Drawing.Color.Beige;
                case 7:
                    return System.Drawing.Color.Bisque;
                case 8:
                    return System.Drawing.Color.Green;
                case 9:
                    return System.Drawing.Color.BlanchedAlmond;
                case 10:
                    return System.Drawing.Color.SkyBlue;
                case 11:
                    return System.Drawing.Color.BlueViolet;
                case 12:
                    return System.Drawing.Color.Brown;
                case 13:
                    return System.Drawing.Color.BurlyWood;
                case 14:
                    return System.Drawing.Color.CadetBlue;
                case 15:
                    return System.Drawing.Color.Chartreuse;
                case 16:
                    return System.Drawing.Color.Chocolate;
                case 17:
                    return System.Drawing.Color.Coral;
                case 18:
                    return System.Drawing.Color.CornflowerBlue;
                case 19:
                    return System.Drawing.Color.Cornsilk;
                case 20:
                    return System.Drawing.Color.Crimson;
                case 21:
                    return System.Drawing.Color.Cyan;
                case 22:
                    return System.Drawing.Color.DarkBlue;
                default:
                    return System.Drawing.Color.Azure;
            }
        }
        /// <summary>查找控件
        /// 
        /// </summary>
        /// <param name="c"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Control FoundControl(Control c,string id) {
            // Only direct children of c are searched, not deeper descendants; the first child
            // whose ID matches is returned, or null if none does.
            Control cc = null;
            foreach (Control item in c.Controls)
            {
                if (item.ID == id)
                {
                    cc = item;
                    break;
                }
            }
            return cc;
        }
        /// <summary>
        /// 对列表进行排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Sorting works on the saved result, not a new query.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null) {
                // A copy is bound so the saved table keeps its columns while Bind removes
                // unchecked columns from the copy.
                DataSet tco = Bind(ds.Tables[0].Copy(), e.SortExpression, int.Parse(ddlChartType.SelectedValue));
                if (e.SortExpression != "")
                    ds.Tables[0].DefaultView.Sort = e.SortExpression + " " + ViewState["by"];
                tco = new DataSet();
                tco.Tables.Add(ds.Tables[0].DefaultView.ToTable());
                // Rewriting the temp file in sorted order makes a later export or message send
                // follow the order on screen.
                Data2File.Write(tco, data_temp_filename);
            }
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ibnSMS_Click(object sender, ImageClickEventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null) {
                DataTable dt = ds.Tables[0];
                this.RemoveColumns(dt);
                // This needs a column named by Rs.Strings.学号. Without that column, or when
                // RemoveColumns has left it out, only a message is shown.
                if(dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    // Collects distinct numbers in first-seen order; the (int) cast needs the
                    // column's values to be boxed Int32.
                    var nums = new StringID(); 
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!nums.Items.Contains((int)dr[Rs.Strings.学号]))
                            nums.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    // The session key, suffixed by swq.Partition, tells the target page which text
                    // file holds the number list.
                    HttpContext.Current.Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(nums.Ids, text_temp_filename);
                    Response.Redirect("../media/sms/SendToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Rs.Messages.未找到合适的数据);
                }
            }
        }
        protected void ibnHighSMS_Click(object sender, ImageClickEventArgs e)
        {
            // Unlike ibnSMS_Click, this passes the whole saved result file rather than a list of
            // numbers.
            HttpContext.Current.Session["Search" + swq.Partition] = data_temp_filename;
            Response.Redirect("../media/sms/SendHighToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
        }
        /// <summary>
        /// 生成Excel
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="FileName"></param>
        private void CreateExcel(DataSet ds, string FileName)
        {
            // A SpreadsheetML workbook template with one empty table; rows are appended to it
            // below.
            string XMLINIT = @"<?xml version=""1.0""?>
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
            DataTable myDt = ds.Tables[0];
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(XMLINIT);

            XmlNamespaceManager nm = new XmlNamespaceManager(new NameTable());
            nm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            nm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // Mapping the empty prefix to the spreadsheet namespace lets LookupNamespace("") give
            // Row, Cell and Data the template's default namespace, so they are written without an
            // extra xmlns declaration.
            nm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");

            // Walks down to the template's Table element by name; every row, the header included,
            // is appended there.
            XmlNode xmlTable = doc["Workbook"]["Worksheet"]["Table"];
            XmlNode row = CreateRow(doc, nm);

            foreach (DataColumn dc in myDt.Columns)
            {
                if (dc.ColumnName == "ChartText")
                {
                    continue;
                }
                if (dc.ColumnName == "ChartValue")
                {
                    continue;
                }
                // The header uses Caption, which is the column name unless a caption was set, and
                // skips the chart columns just as the data rows do.
                XmlNode cell = CreateCell(doc, nm, "String", dc.Caption);
                row.AppendChild(cell);
            }
            xmlTable.AppendChild(row);
            foreach (DataRow dr in myDt.Rows)
            {
                row = CreateRow(doc, nm);
                foreach (DataColumn dc in myDt.Columns)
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

                    string dataType = "String";

                    // Integer, Decimal and Double columns are typed as Number so the spreadsheet
                    // treats them as numbers. Everything else, dates included, is written as
                    // String in its ToString form.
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
                    XmlNode cell = CreateCell(doc, nm, dataType, value);
                    row.AppendChild(cell);
                }
                xmlTable.AppendChild(row);
            }
            HttpResponse res = Page.Response;
            res.ContentType = "application/vnd.ms-excel";
            res.ContentEncoding = System.Text.Encoding.UTF8;
            // The file name is URL-encoded inside the Content-Disposition header.
            res.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");

            res.Write(doc.OuterXml);
            // End stops the rest of the page from being processed, so only the workbook XML
            // reaches the client.
            res.End();
        }

        /// <summary>
        /// 创建Excel行
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nm"></param>
        /// <returns></returns>
        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            // Each row gets ss:AutoFitHeight="0" in the ss namespace.
            XmlElement row = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute att = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            att.Value = "0";
            row.Attributes.Append(att);
            return row;
        }

        /// <summary>
        /// 创建Excel单元格
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nm"></param>
        /// <param name="dataType"></param>
        /// <param name="dataValue"></param>
        /// <returns></returns>
        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode cell = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode data = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute att = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            att.Value = dataType;
            data.Attributes.Append(att);
            // InnerXml parses its input as markup, so the value is escaped first to make it come
            // out as literal text.
            data.InnerXml = EscapeValue(dataValue);
            cell.AppendChild(data);
            return cell;
        }
        /// <summary>
        /// The ampersand is replaced first so the entities added afterwards are not escaped again:
        /// "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c". Null and empty strings are returned
        /// unchanged.
        /// </summary>
        private string EscapeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("\'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }

        /// <summary>
        /// 解析参数
        /// 例如：
        /// select * from table where ok = {@ok：是否通过} and datecol = {@date:日期由}
        /// 将被解析成
        /// select * from table where ok = @ok and datecol = @date
        /// 并返回参数[ok:是否通过,date:日期由]
        /// </summary>
        /// <param name="sql">待解析字符串</param>
        /// <returns></returns>
        public SWQSqlParam accParams(string sql)
        {
            // Returns both the label map and the rewritten text. Empty or null input gives an
            // empty map and the input text unchanged.
            SWQSqlParam p = new SWQSqlParam();
            string str = sql;
            Dictionary<string, string> dir = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sql))
            {
                // The separator class accepts an ASCII colon, a full-width colon or '|'. The label
                // is everything up to the closing brace.
                string pattern = @"\{\@(?<name>[A-z0-9]+)[\:|：](?<remark>[^\}]+)\}";
                string rep = @"\{\@{0}[\:|：](?<remark>[^\}]+)\}";
                string patternSpec = @"\{\@(?<name>[A-z0-9]+)\}";
                string repSpec = @"\{\@{0}\}";
                MatchCollection ms = Regex.Matches(sql, pattern);
                foreach (System.Text.RegularExpressions.Match item in ms)
                {
                    // Names are lower-cased, so {@KeyA:...} and {@keya:...} share one entry and
                    // one control.
                    string name = item.Groups["name"].Value.ToLower().Trim();
                    string remark = item.Groups["remark"].Value.Trim();
                    if (!dir.ContainsKey(name))
                    {
                        dir.Add(name, remark);
                    }
                    else
                    {
                        if (dir[name].Trim() == "")
                        {
                            dir[name] = remark;
                        }
                    }
                    // The replacement pattern is built for this name and runs case-insensitively
                    // over the whole text, so every labelled occurrence of the name is rewritten
                    // in one pass whatever its label says.
                    switch (name)
                    {
                        // The three special names become fixed-case brace tokens, such as
                        // {@SchoolID}, instead of @ parameters.
                        case "schoolid":
                            str = Regex.Replace(str, rep.Replace("{0}", name), "{@SchoolID}", RegexOptions.IgnoreCase);
                            break;
                        case "userid":
                            str = Regex.Replace(str, rep.Replace("{0}", name), "{@UserID}", RegexOptions.IgnoreCase);
                            break;
                        case "studentid":
                            str = Regex.Replace(str, rep.Replace("{0}", name), "{@StudentID}", RegexOptions.IgnoreCase);
                            break;
                        default:
                            str = Regex.Replace(str, rep.Replace("{0}", name), "@" + name, RegexOptions.IgnoreCase);
                            break;
                    }
                } 
                // A second pass over the input finds bare {@name} placeholders. These never enter
                // the label map, so they get no input control and no value from btnPost_Click.
                ms = Regex.Matches(sql, patternSpec);
                foreach (System.Text.RegularExpressions.Match item in ms)
                {
                    string name = item.Groups["name"].Value.ToLower().Trim();
                    if (name != "schoolid" && name != "userid" && name != "studentid")
                    {
                        str = Regex.Replace(str, repSpec.Replace("{0}", name), "@" + name, RegexOptions.IgnoreCase);
                    }
                }
            } 
            p.Params = dir;
            p.Sql = str;
            return p;
        }
        /// <summary>
        /// 获取临时文件名
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                // The file name combines the student and the search, for example ds_s_5_12.tmp, so
                // each student's searches keep separate files.
                return string.Format("ds_s_{0}_{1}.tmp",StuInfo.StudentID, Request.QueryString["SearchID"]);
            }
        }
        public string text_temp_filename
        {
            get
            {
                // Named like the data file but with a text prefix; it holds the number list
                // written for the messaging pages.
                return string.Format("text_s_{0}_{1}.tmp", StuInfo.StudentID, Request.QueryString["SearchID"]);
            }
        }
        protected void ddlChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Redraws the chart type from the saved result without re-querying. Because Bind flips
            // the stored sort direction on every call, the next header click sorts the other way.
            if (ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataSet tco = Bind(ds.Tables[0], "", int.Parse(ddlChartType.SelectedValue)); 
                }
            } 
        }
        private void SaveColumns(DataTable dt)
        {
            // Prefix matching means ShowKey, ShowKey1 and ShowKeyName all count as show keys; one
            // column can match only one prefix.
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
        private void RemoveColumns(DataTable dt)
        {
            // Every listed column must be present in dt, since DataColumnCollection.Remove throws
            // ArgumentException for an unknown name.
            foreach (string key in ShowKeys)
            {
                dt.Columns.Remove(key);
            }
            foreach (string key in ClassKeys)
            {
                dt.Columns.Remove(key);
            }
            foreach (string key in StudentKeys)
            {
                dt.Columns.Remove(key);
            }
            foreach (string key in ReplyKeys)
            {
                dt.Columns.Remove(key);
            }
        }
         

        protected void btnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                this.RemoveColumns(dt);
                // Works like ibnSMS_Click: distinct student numbers are written to the text file
                // and its name is put in the session, but the redirect goes to the weixin send
                // page.
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    var nums = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if(!nums.Items.Contains((int)dr[Rs.Strings.学号]))
                            nums.Items.Add((int)dr[Rs.Strings.学号]);
                    }
                    HttpContext.Current.Session["Search" + swq.Partition] = text_temp_filename;
                    Data2File.WriteFile(nums.Ids, text_temp_filename);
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
