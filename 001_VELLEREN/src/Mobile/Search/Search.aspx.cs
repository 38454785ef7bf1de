/*
 * Runs one stored, parameterised query and shows its result on a mobile page. On the first request
 * the query text is loaded by SearchID and accParams parses its {@name:label} placeholders into a
 * parameter list and rewritten SQL, which then lives in ViewState. RegAutoControl rebuilds one
 * input per parameter on every request, and GetColumns probes a one-row result to fill the column
 * checklist and sort key columns into the four ViewState lists. btnPost_Click reads the inputs,
 * runs the query, caches the result in a per-user temp file and calls Bind. Sorting, chart
 * changes, export and the messaging buttons reread that file instead of querying again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Xml;
using VELLEREN.UserCol;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Search
{
    public partial class Search : m.autoUserInfo
    {
        /// <summary>
        /// 用于保存显示参数
        /// </summary>
        public List<string> ShowKeys 
        {
            get
            {
                // Returns null until Page_Load seeds the list on the first request. After that the
                // list travels in ViewState, so columns added by SaveColumns on that request are
                // still there on every postback.
                return (List<string>)ViewState["ShowKeys"];
            }
            set
            {
                ViewState["ShowKeys"] = value;
            }
        }
        /// <summary>
        /// 用于保存班级控制面板参数
        /// </summary>
        public List<string> ClassKeys
        {
            get
            {
                // Same lifecycle as ShowKeys. It holds the result columns whose names start with
                // "ClassKey".
                return (List<string>)ViewState["ClassKeys"];
            }
            set
            {
                ViewState["ClassKeys"] = value;
            }
        }
        /// <summary>
        /// 保存学员控制面板参数
        /// </summary>
        public List<string> StudentKeys
        {
            get
            {
                // Same lifecycle as ShowKeys. It holds the result columns whose names start with
                // "StudentKey".
                return (List<string>)ViewState["StudentKeys"];
            }
            set
            {
                ViewState["StudentKeys"] = value;
            }
        }
        /// <summary>
        /// 保存回访参数
        /// </summary>
        public List<string> ReplyKeys
        {
            get
            {
                // Same lifecycle as ShowKeys. It holds the result columns whose names start with
                // "ReplyKey".
                return (List<string>)ViewState["ReplyKeys"];
            }
            set
            {
                ViewState["ReplyKeys"] = value;
            }
        }
        /// <summary>
        /// SQL参数部分
        /// </summary>
        [Serializable()]
        public class SWQSqlParam
        {
            /// <summary>
            /// 参数列表[大写字母键名，中文名说明]
            /// </summary>
            public Dictionary<string, string> Params;
            /// <summary>
            /// 处理完的sql语句
            /// </summary>
            public string Sql;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs the permission check for this page before any query is loaded or any control is
            // built.
            CallPurview(Purviews.其它_普通用户_查询分析);
            swq.JScript.regWin64();
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                // These lists are seeded only on the first request. A postback restores them from
                // ViewState, and seeding them again would wipe the key columns that GetColumns
                // collected.
                this.ViewState["ShowKeys"] = new List<string>();
                this.ViewState["ClassKeys"] = new List<string>();
                this.ViewState["StudentKeys"] = new List<string>();
                this.ViewState["ReplyKeys"] = new List<string>();
                if (!String.IsNullOrEmpty(Request.QueryString["SearchID"]))
                {
                    // SearchID goes through int.Parse, so a non-numeric value throws. The code
                    // then reads Rows[0], so the lookup must return at least one row.
                    DataTable dt = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    //查询是否允许访问
                    bool CanView = true;
                    if (!CanView)
                    {
                        Message.Show("访问权限不足。", true);
                    }
                    int LockState = (int)dt.Rows[0]["LockState"];
                    // Any LockState other than 1 shows the disabled-query message.
                    if (LockState != 1)
                    {
                        Message.Show(Rs.Messages.查询已禁用);
                    }
                    labSearchName.Text = (string)dt.Rows[0]["SearchName"];
                    String Remark = dt.Rows[0]["Remark"].ToString();
                    // The remark is shown only when it holds something other than whitespace, and
                    // it gets a red prompt label in front of it.
                    if (Remark.Trim()!=""){
                        litRemark.Text = "<span style='color:red'>提示：</span>" + dt.Rows[0]["Remark"].ToString();
                    }
                    this.Title = "查询分析-" + dt.Rows[0]["SearchName"].ToString();
                    String ContentSql = dt.Rows[0]["Content"].ToString();
                    // A Content value that is empty or shorter than 10 characters is replaced by
                    // the text from SearchClass.GetSearch. Of that text only the part before the
                    // first "==========" separator is kept.
                    if (string.IsNullOrEmpty(ContentSql) || ContentSql.Length < 10)
                    {
                        ContentSql = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                        //多条语句只读取第1条
                        ContentSql = Regex.Split(ContentSql, "==========")[0];
                    }
                    // SWQSqlParam is marked Serializable so it can be stored in ViewState.
                    // Postbacks then reuse the parsed parameters and SQL without reading the
                    // stored query again.
                    SWQSqlParam sp = accParams(ContentSql);
                    ViewState["SWQSqlParam"] = sp;

                }
            }
            // Dynamically added controls are not kept between requests, so they are rebuilt on
            // every request, postbacks included. This must happen here so their posted values are
            // restored and the handlers' FindControl calls by fixed ID find them.
            RegAutoControl((SWQSqlParam)ViewState["SWQSqlParam"]);
            if (!IsPostBack)
            {

                // This runs on the first request only. The probe in GetColumns also appends to the
                // key lists through SaveColumns, and running it on a postback would add those
                // columns a second time.
                DataColumnCollection dcc = GetColumns((SWQSqlParam)ViewState["SWQSqlParam"]);

                foreach (DataColumn dc in dcc)
                {

                    ListItem li = new ListItem();
                    li.Text = dc.ColumnName;
                    li.Value = dc.ColumnName;
                    li.Selected = true;
                    cblColumn.Items.Add(li);
                }
            }
            // Any non-empty "action" query-string value runs the query at once, as if btnPost had
            // been clicked. This happens on every request that carries it, postbacks included.
            if (!String.IsNullOrEmpty(Request.QueryString["action"]))
            {
                btnPost_Click(btnPost, new EventArgs());
            }
        }

        /// <summary>
        /// Builds a label and an input in panelParams for each parameter, using fixed IDs: schoolid
        /// gets ddlSchool, userid gets ddlUser, the two dates get tbxStartDate and tbxEndDate, and
        /// keyN gets tbxKeyN. btnPost_Click and GridView1_RowDataBound find the controls by these
        /// IDs. Starting values come from same-named query-string entries. Keys that match no case
        /// and don't start with "key" get only their label.
        /// </summary>
        private void RegAutoControl(SWQSqlParam p)
        {

            foreach (string key in p.Params.Keys)
            {
                string param = p.Params[key];
                // A label made only of whitespace trims to empty here, and then no control is
                // built. btnPost_Click skips such keys by the same test.
                if (param.Trim() != "")
                {

                    HtmlGenericControl hc_text = new HtmlGenericControl();
                    hc_text.InnerText = " " + param + "：";
                    panelParams.Controls.Add(hc_text);

                    switch (key)
                    {
                        case "schoolid":
                            DropDownList ddlSchool = new DropDownList();
                            ddlSchool.ID = "ddlSchool";
                            ddlSchool.DataTextField = "SchoolName";
                            ddlSchool.DataValueField = "SchoolID";
                            ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                            ddlSchool.DataBind();
                            panelParams.Controls.Add(ddlSchool);
                            // A user bound to a school (SchoolID > 0) has the list locked to that
                            // school. Otherwise a SchoolID query-string value, if given,
                            // preselects an entry.
                            if (UserInfo.SchoolID > 0)
                            {
                                ddlSchool.Enabled = false;
                                ddlSchool.SelectedValue = UserInfo.SchoolID.ToString();
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                                {
                                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                                }
                            }
                            break;
                        case "userid":
                            DropDownList ddlUser = new DropDownList();
                            ddlUser.ID = "ddlUser";
                            ddlUser.DataTextField = "TrueName";
                            ddlUser.DataValueField = "UserID";
                            ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), "");
                            ddlUser.DataBind();
                            panelParams.Controls.Add(ddlUser);
                            // The SimpleCode user control is attached to the user list through its
                            // UsersControlID.
                            SimpleCode sc = (SimpleCode)this.Page.LoadControl("../../UserCol/SimpleCode.ascx");
                            sc.ID = "SimpleCode1";
                            sc.UsersControlID = "ddlUser";
                            sc.CodeType = VELLEREN.UserCol.CodeType.Users;
                            panelParams.Controls.Add(sc);
                            if (!String.IsNullOrEmpty(Request.QueryString["UserID"]))
                            {
                                swq.Web.Selected(ddlUser, Request.QueryString["UserID"]);
                            }
                            break;
                        case "startdate":
                            TextBox tbxStartDate = new TextBox();
                            tbxStartDate.ID = "tbxStartDate";
                            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // The default is the first day of the current month. On the 17th, for
                            // example, AddDays(-17 + 1) moves back 16 days to the 1st.
                            tbxStartDate.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).ToString("d");
                            tbxStartDate.Width = new Unit(120);
                            panelParams.Controls.Add(tbxStartDate);

                            // Both DateAndTime and StartDate can set the start. StartDate is
                            // checked second, so it wins when both are given. DateTime.Parse
                            // throws on a value it cannot read.
                            if (!String.IsNullOrEmpty(Request.QueryString["DateAndTime"]))
                            {
                                DateTime dt = DateTime.Parse(Request.QueryString["DateAndTime"]);
                                tbxStartDate.Text = dt.ToString("d");
                            }
                            if (!String.IsNullOrEmpty(Request.QueryString["StartDate"]))
                            {
                                DateTime dt = DateTime.Parse(Request.QueryString["StartDate"]);
                                tbxStartDate.Text = dt.ToString("d");
                            }
                            break;
                        case "enddate":
                            TextBox tbxEndDate = new TextBox();
                            tbxEndDate.ID = "tbxEndDate";
                            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                            // The default is the last day of the current month. From the 17th of a
                            // 31-day month, the code goes back to the 1st, adds one month to the
                            // 1st of the next month, then takes off one day to reach the 31st.
                            tbxEndDate.Text = cDateTime.Now.AddDays(-cDateTime.Now.Day + 1).AddMonths(1).AddDays(-1).ToString("d");
                            tbxEndDate.Width = new Unit(120);
                            panelParams.Controls.Add(tbxEndDate);
                            if (!String.IsNullOrEmpty(Request.QueryString["DateAndTime"]))
                            {
                                DateTime dt = DateTime.Parse(Request.QueryString["DateAndTime"]);
                                // Adding one day and then taking off one millisecond lands on the
                                // same calendar day, so DateAndTime alone gives a one-day range.
                                // btnPost_Click then stretches the end to 23:59:59.
                                tbxEndDate.Text = (dt.AddDays(1).AddMilliseconds(-1)).ToString("d");
                            }
                            if (!String.IsNullOrEmpty(Request.QueryString["EndDate"]))
                            {
                                DateTime dt = DateTime.Parse(Request.QueryString["EndDate"]);
                                tbxEndDate.Text = dt.ToString("d");
                            }
                            break;
                        default:
                            if (key.StartsWith("key"))
                            {
                                TextBox tbxKey = new TextBox();
                                // A key such as "key1" becomes the ID "tbxKey1". The other
                                // handlers build the same ID with the same Replace call.
                                tbxKey.ID = "tbx" + key.Replace("key", "Key");
                                tbxKey.Width = new Unit(110);
                                // The lookup uses the lowercase key, but query-string lookup
                                // ignores case. So a "Key1" entry written by
                                // GridView1_RowDataBound also fills this box.
                                if (!String.IsNullOrEmpty(Request.QueryString[key]))
                                {
                                    tbxKey.Text = Request.QueryString[key];
                                }
                                panelParams.Controls.Add(tbxKey);
                            }
                            break;
                    }

                    // Each parameter ends with a line break, so every label and input sits on its
                    // own line.
                    HtmlGenericControl hc = new HtmlGenericControl();
                    hc.InnerHtml = "<br />";
                    panelParams.Controls.Add(hc);
                }
            }
        }

        /// <summary>
        /// Learns the result columns by running the query wrapped as "select top 1 * from (...) as
        /// mtb". Dates are bound to the current time and custom keys to "0", so no user input is
        /// needed. Key columns are recorded and removed, and so are the two chart columns. The
        /// chart area is hidden when the query has no ChartText column.
        /// </summary>
        private DataColumnCollection GetColumns(SWQSqlParam p)
        {
            int SchoolID = 0;

            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                string v = p.Params[key];
                switch (key)
                {
                    case "startdate":
                        TextBox tbxStartDate = (TextBox)panelParams.FindControl("tbxStartDate");
                        // For the probe, both date parameters simply get the current time,
                        // whatever the text boxes hold.
                        cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;
                    case "enddate":
                        cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;
                    case "schoolid":
                        SchoolID = 0;

                        break;
                    default:    //自定义参数
                        if (key.StartsWith("key"))
                        {
                            String s = key.Replace("key", "Key");
                            // Custom parameters are bound to the placeholder "0" for the probe.
                            cmd.Parameters.Add("@" + key, OleDbType.VarChar).Value = "0";
                        }
                        break;
                }
            }
            string sqlstr = p.Sql;
            // The whole text from the first "order by" onward is cut off, because many SQL
            // dialects reject ORDER BY inside a derived table; "select a from t order by a"
            // becomes "select a from t ". Text that contains " over" is left whole, since cutting
            // at the "order by" inside a window clause would break it.
            if (sqlstr.IndexOf(" over", StringComparison.CurrentCultureIgnoreCase) > -1)
            {
            }
            else
            {
                int indexRemoveOrder = sqlstr.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase);
                if (indexRemoveOrder > -1)
                {
                    sqlstr = sqlstr.Substring(0, indexRemoveOrder);
                }
            }
            SqlFunction SqlFun = new SqlFunction("select top 1 * from (" + sqlstr + ") as mtb", SchoolID, UserInfo.UserID, 0);
            DataSet dss = SqlFun.GetNewSourse(cmd);
            DataTable dt = dss.Tables[0];
            // Key columns are recorded before they are removed. That keeps them out of the column
            // checklist while the lists still name them for hiding and for the link columns.
            SaveColumns(dt);
            RemoveColumns(dt);
            //去除图表列和图表值列
            if (dt.Columns.Contains("ChartText"))
            {
                dt.Columns.Remove("ChartText");
            }
            else
            {
                Panel1.Visible = false;
                trChart.Visible = false;
            }
            // Both chart columns are dropped so the checklist offers only data columns.
            if (dt.Columns.Contains("ChartValue")) dt.Columns.Remove("ChartValue");
            return dt.Columns;
        }

        /// <summary>
        /// Removes the columns the user unchecked from dt, which changes the caller's table. It
        /// then adds a bound field for each remaining column, hides the key columns and appends a
        /// link column for each non-empty key list. Finally it flips the sort direction, draws the
        /// chart, binds the grid and returns the sorted view as a new table.
        /// </summary>
        private DataSet Bind(DataTable dt, String Sort, int chartType)
        {
            GridView1.Columns.Clear();
            //需要移除的列名
            List<String> lstColumn = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string colName = dt.Columns[i].ColumnName;
                ListItem item = cblColumn.Items.FindByValue(colName);
                // Only columns listed in cblColumn and unchecked are removed. Key columns and
                // chart columns are not in the list, so they stay in dt, where the link fields,
                // RowDataBound and Chart can read them.
                if (item != null && item.Selected == false)
                {
                    lstColumn.Add(colName);
                }
            }
            // The names are collected first and removed afterwards, because removing a column
            // inside the index loop above would shift the indexes.
            foreach (String colName in lstColumn)
            {
                dt.Columns.Remove(colName);

            }
            dt.AcceptChanges();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;
                // Decimal columns are shown with two decimals; 3.14159, for example, shows as
                // 3.14.
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    bf.DataFormatString = "{0:f2}";
                }
                GridView1.Columns.Add(bf);
            }
            //隐藏参数列
            foreach (DataControlField dcf in GridView1.Columns)
            {
                // Key columns stay bound but are not visible, so their values stay in each row for
                // the links without being shown.
                if (ShowKeys.Contains(dcf.HeaderText)) {
                    dcf.Visible = false;
                }
                if (ClassKeys.Contains(dcf.HeaderText)) {
                    dcf.Visible = false;
                }
                if (StudentKeys.Contains(dcf.HeaderText)) {
                    dcf.Visible = false;
                }
                if (ReplyKeys.Contains(dcf.HeaderText))
                {
                    dcf.Visible = false;
                }
            }
            // The detail column gets no URL format here. GridView1_RowDataBound finds the link by
            // its text and builds the full NavigateUrl.
            if (ShowKeys.Count > 0)
            {
                HyperLinkField hlf = new HyperLinkField();
                String[] urlFields = ShowKeys.ToArray();
                hlf.HeaderText = Rs.Strings.明细;
                hlf.DataNavigateUrlFields = urlFields;
                hlf.Text = Rs.Strings.明细;
                hlf.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(hlf);
            }
            if (ClassKeys.Count > 0)
            {
                HyperLinkField hlf = new HyperLinkField();
                String[] urlFields = ClassKeys.ToArray();
                hlf.HeaderText = "控制面板";
                hlf.DataNavigateUrlFields = urlFields;
                // Link columns are added in this order, after all data columns, and
                // GridView1_RowDataBound looks only at a row's last cell. {0} takes the value of
                // the first ClassKey column; a value of 42, for example, gives
                // Class.aspx?ClassID=42.
                hlf.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Class/Class.aspx?ClassID={0}";
                hlf.Target = "_blank";
                hlf.Text = "班级控制面板";
                hlf.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(hlf);
            }
            if (StudentKeys.Count > 0)
            {
                HyperLinkField hlf = new HyperLinkField();
                String[] urlFields = StudentKeys.ToArray();
                hlf.HeaderText = "控制面板";
                hlf.DataNavigateUrlFields = urlFields;
                hlf.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Register/StudentShow.aspx?StudentID={0}";
                hlf.Target = "_blank";
                hlf.Text = "学员控制面板";
                hlf.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(hlf);
            }
            if (ReplyKeys.Count > 0)
            {
                HyperLinkField hlf = new HyperLinkField();
                String[] urlFields = ReplyKeys.ToArray();
                hlf.HeaderText = "回访";
                hlf.DataNavigateUrlFields = urlFields;
                hlf.DataNavigateUrlFields = urlFields;
                hlf.DataNavigateUrlFormatString = swq.SystemVirtualPath + "Mobile/Consultant/Reply.aspx?PotentialID={0}";
                hlf.Target = "_blank";
                hlf.Text = "回访";
                hlf.ItemStyle.CssClass = "color_white";
                GridView1.Columns.Add(hlf);
            }
            DataView dv = dt.DefaultView;
            // The direction flips on every Bind, including runs without a sort expression. The
            // first call stores "ASC", and the next call, such as the first header click, stores
            // "DESC".
            if (ViewState["by"] is string)
            {
                if (ViewState["by"].ToString() == "DESC") ViewState["by"] = "ASC"; else ViewState["by"] = "DESC";
            }
            else
            {
                ViewState["by"] = "ASC";
            }
            // The column and direction form a DataView sort such as "Amount DESC".
            if (Sort != "")
                dv.Sort = Sort + " " + ViewState["by"];
            // The chart is drawn from dt's rows in their stored order, and it runs while the chart
            // columns are still in dt.
            Chart(dt, chartType);
            GridView1.DataSource = dv;
            DataControlField chartText = null;
            DataControlField chartValue = null;
            // Bound fields for the chart columns are taken out of the grid, while the columns stay
            // in dt for the chart.
            foreach (DataControlField dcf in GridView1.Columns)
            {
                if (dcf.HeaderText == "ChartText")
                {
                    chartText = dcf;
                }
                if (dcf.HeaderText == "ChartValue")
                {
                    chartValue = dcf;
                }
            }
            if (chartText != null)
            {
                GridView1.Columns.Remove(chartText);
            }
            if (chartValue != null)
            {
                GridView1.Columns.Remove(chartValue);
            }
            GridView1.DataBind();
            DataSet ds = new DataSet();
            // ToTable copies the view's rows in sorted order, so the caller gets the table as it
            // was displayed.
            ds.Tables.Add(dv.ToTable());
            return ds;
        }

        /// <summary>
        /// For each data row it does two things. When the last cell holds a link, it styles the
        /// link and, for the detail link, builds the URL from the row's ShowKey values and the
        /// current inputs. It also shows DateTime values that fall exactly at midnight as dates
        /// only.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    //当前行绑定的模型
                    DataRowView drv = (DataRowView)e.Row.DataItem;
                    // Only the last cell is examined, since the link columns are always appended
                    // after the data columns.
                    if (e.Row.Cells[e.Row.Cells.Count-1].Controls.Count > 0)
                    {
                        Control c = e.Row.Cells[e.Row.Cells.Count - 1].Controls[0];
                        if (c is HyperLink)
                        {
                            // The current inputs are gathered under the same names RegAutoControl
                            // reads: StartDate, EndDate, SchoolID and KeyN. That lets the detail
                            // page receive the same filter values.
                            UrlParameters up = new UrlParameters();
                            //当前的查询条件
                            SWQSqlParam sp = (SWQSqlParam)this.ViewState["SWQSqlParam"];
                            foreach (string key in sp.Params.Keys)
                            {

                                switch (key)
                                {
                                    case "startdate":
                                        TextBox tbxStartDate = (TextBox)panelParams.FindControl("tbxStartDate");
                                        up.Add("StartDate", tbxStartDate.Text);
                                        break;
                                    case "enddate":
                                        TextBox tbxEndDate = (TextBox)panelParams.FindControl("tbxEndDate");
                                        up.Add("EndDate", tbxEndDate.Text);
                                        break;
                                    case "schoolid":

                                        DropDownList ddlSchool = (DropDownList)panelParams.FindControl("ddlSchool");
                                        up.Add("SchoolID", ddlSchool.SelectedValue);
                                        break;
                                    default:
                                        if (key.StartsWith("key"))
                                        {
                                            String s = key.Replace("key", "Key");
                                            TextBox tbx = (TextBox)panelParams.FindControl("tbx" + s);
                                            up.Add(s, tbx.Text);
                                        }
                                        break;
                                }

                            }
                            String param = up.ToString();
                            HyperLink hl = (HyperLink)c;
                            // Links are matched by their text. The two control-panel links are
                            // matched by their longer texts and then shortened to "控制面板".
                            switch (((HyperLink)c).Text)
                            {
                                case "明细":
                                    String show = "";
                                    foreach (String s in ShowKeys)
                                    {
                                        // Each ShowKey value is URL-encoded, so a value of "x y"
                                        // in column ShowKeyA adds "&ShowKeyA=x+y".
                                        show += "&" + s + "=" + HttpContext.Current.Server.UrlEncode(drv[s].ToString());
                                    }
                                    hl.NavigateUrl = "SearchShow.aspx?SearchID=" + int.Parse(Request.QueryString["SearchID"]) + show + (param == null ? "" : "&" + param);
                                    hl.CssClass = "btn btn-success mt-btn-s2";
                                    break;
                                case "班级控制面板":
                                    hl.CssClass = "btn btn-success mt-btn-s2";
                                    hl.Text = "控制面板";
                                    break;
                                case "学员控制面板":
                                    hl.CssClass = "btn btn-success mt-btn-s2";
                                    hl.Text = "控制面板";
                                    break;
                                case "回访":
                                    hl.CssClass = "btn btn-success mt-btn-s2";
                                    break;
                            }
                        }
                    }


                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //当前行绑定的模型
                DataRowView drv = (DataRowView)e.Row.DataItem;
                for (int i = 0; i < drv.Row.Table.Columns.Count; i++)
                {
                    DataColumn dc = drv.Row.Table.Columns[i];
                    // DBNull values are not DateTime, so they keep the default rendering. So do
                    // values with any time of day other than 00:00:00.
                    if (dc.DataType.Name == "DateTime")//日期列
                    {
                        Object o = drv[dc.ColumnName];
                        if (o is DateTime)
                        {
                            DateTime dt = (DateTime)o;
                            if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0)
                            {
                                // The cell index is found by matching the BoundField whose
                                // DataField is this column.
                                for (int j = 0; j < GridView1.Columns.Count; j++)
                                {
                                    if (GridView1.Columns[j] is BoundField)
                                    {
                                        BoundField bf = (BoundField)GridView1.Columns[j];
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

        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // The loadxml flag is set only after a successful run. The export then comes from the
            // cached file and keeps the last run's data and any order saved by GridView1_Sorting;
            // it does not query again.
            if (this.ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    List<String> lstColumn = new List<string>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string colName = dt.Columns[i].ColumnName;
                        ListItem item = cblColumn.Items.FindByValue(colName);
                        // This is the same unchecked-column filter that Bind uses, so the export
                        // matches the grid's columns.
                        if (item != null && item.Selected == false)
                        {
                            lstColumn.Add(colName);
                        }
                    }
                    foreach (String colName in lstColumn)
                    {
                        dt.Columns.Remove(colName);
                    }
                    dt.AcceptChanges();
                    // The cached file still holds the key columns, because btnPost_Click writes it
                    // before Bind changes the table, so they are dropped here.
                    RemoveColumns(dt);
                    // With SearchID 7 the download is named "Search7.xls". CreateExcel ends the
                    // response.
                    if(ds!=null)    CreateExcel(ds, string.Format("Search{0}.xls", int.Parse(Request.QueryString["SearchID"])));
                }
            }
        }

        /// <summary>
        /// Turns each parameter with a non-blank label into a command parameter or into the
        /// SchoolID/UserID arguments. It refuses result sets larger than swq.SearchMaxCount.
        /// Otherwise it fetches the rows, caches them to data_temp_filename and binds them.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            SWQSqlParam p = (SWQSqlParam)ViewState["SWQSqlParam"];
            int SchoolID = 0;
            int UserID = 0;
            OleDbCommand cmd = new OleDbCommand();
            foreach (string key in p.Params.Keys)
            {
                string param = p.Params[key];
                if (param.Trim() != "")
                {
                    switch (key)
                    {
                        case "startdate":
                            TextBox tbxStartDate = (TextBox)panelParams.FindControl("tbxStartDate");
                            // The date text is passed as typed, and the DBTimeStamp type governs
                            // how it is converted when the command runs.
                            cmd.Parameters.Add("@startdate", OleDbType.DBTimeStamp).Value = tbxStartDate.Text.Trim();
                            break;
                        case "enddate":
                            TextBox tbxEndDate = (TextBox)panelParams.FindControl("tbxEndDate");
                            // Appending " 23:59:59" makes the end date cover the whole chosen day,
                            // so rows later that day still match.
                            cmd.Parameters.Add("@enddate", OleDbType.DBTimeStamp).Value = (tbxEndDate.Text.Trim() + " 23:59:59");
                            break;
                        case "schoolid":

                            DropDownList ddlSchool = (DropDownList)panelParams.FindControl("ddlSchool");
                            SchoolID = int.Parse(ddlSchool.SelectedValue);
                            break;
                        case "userid":
                            // The selected user goes to SqlFunction in place of the signed-in
                            // user, but only when its value is above 0; see the fallback below.
                            UserID = int.Parse(((DropDownList)panelParams.FindControl("ddlUser")).SelectedValue);
                            break;
                        case "studentid":
                            // continue moves to the next parameter, so studentid never adds a
                            // command parameter.
                            continue;
                        default:      //自定义参数
                            if (key.StartsWith("key"))
                            {
                                String s = key.Replace("key", "Key");
                                TextBox tbx = (TextBox)panelParams.FindControl("tbx" + s);
                                String text = tbx.Text.Trim();
                                // A blank input whose label contains "号" is sent as "-1". Every
                                // other blank input is sent as an empty string.
                                if (param.Contains("号") && text == "")
                                {
                                    text = "-1";
                                }
                                cmd.Parameters.Add("@" + key, OleDbType.VarChar).Value = text;
                            }
                            break;
                    }
                }
            }

            // A UserID of 0 or less falls back to the signed-in user.
            SqlFunction SqlFun = new SqlFunction(p.Sql, SchoolID, UserID > 0 ? UserID : UserInfo.UserID, 0);
            // The row count is checked first with the same parameters. Above the limit an error is
            // raised and nothing is cached.
            if (SqlFun.GetRecordCount(cmd) > swq.SearchMaxCount)
            {
                ErrorManger.Throw("查询数据量过大。", false);
            }
            else
            {
                DataSet ds = SqlFun.GetNewSourse(cmd);
                // The cache is written before Bind removes unchecked and key columns from this
                // table, so the file keeps every column. The later handlers depend on that.
                Data2File.Write(ds, data_temp_filename);
                if (ds != null) Bind(ds.Tables[0], "", int.Parse(ddlChartType.SelectedValue));
                // This flag lets the export and chart-type handlers read the cache.
                this.ViewState["loadxml"] = true;
            }
        }

        /// <summary>
        /// Draws one point per row from ChartText (the label) and ChartValue (the value). It does
        /// nothing unless both columns exist.
        /// </summary>
        private void Chart(DataTable dt, int chartType)
        {
            if (!dt.Columns.Contains("ChartText")) return;
            if (!dt.Columns.Contains("ChartValue")) return;
            List<Color> colors = swq.Tools.GetColor();

            String avgText = "";
            this.Chart1.Titles.Add(avgText);


            // The list value is cast straight to SeriesChartType, so ddlChartType's values must be
            // that enum's numbers.
            Chart1.Series["Series1"].ChartType = (SeriesChartType)chartType;
            // A pie chart shows percentage labels and a legend. Other types show value labels, no
            // legend, and a colour per point.
            if (chartType == (int)SeriesChartType.Pie)
            {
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

            Chart1.Series["Series1"].LabelForeColor = Color.Black;
            Chart1.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = true;
            Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1;
            Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            int i = 0;
            decimal d1 = swq.Tools.GetDecimal(dt.Compute("sum(ChartValue)", ""));
            foreach (DataRow dr in dt.Rows)
            {
                DataPoint dp = new DataPoint();
                dp.AxisLabel = dr["ChartText"].ToString();
                dp.BorderWidth = 0;
                dp.IsValueShownAsLabel = true;
                // The index wraps around the colour list; with 5 colours, for example, the sixth
                // row has i = 5 and goes back to 0.
                if (!(i < colors.Count))
                {
                    i -= colors.Count;
                }
                if (chartType != (int)SeriesChartType.Pie) dp.Color = colors[i];
                dp.YValues.SetValue(Convert.ToDouble(dr["ChartValue"]), 0);
                dp.LegendText = dr["ChartText"].ToString();
                Chart1.Series["Series1"].Points.Add(dp);
                i++;

            }
        }
        /// <summary>
        /// Picks a named colour through a new Random each call.
        /// </summary>
        private static Color GetColor()
        {
            Random rand = new Random();
            switch (rand.Next(1, 22))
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

        /// <summary>
        /// Searches only c's direct children, not deeper descendants. It returns the first child
        /// with a matching ID, or null.
        /// </summary>
        public Control FoundControl(Control c, string id)
        {
            Control oc = null;

            foreach (Control ctl in c.Controls)
            {
                if (ctl.ID == id)
                {
                    oc = ctl;
                    break;
                }
            }
            return oc;
        }

        /// <summary>
        /// Binds a copy of the cached table sorted by the clicked column. It then writes the cache
        /// back in the same order, so the export and later rebinds keep that order.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                // Copy is used because Bind removes unchecked columns. The original table keeps
                // every column for the rewrite.
                DataSet Newds = Bind(ds.Tables[0].Copy(), e.SortExpression, int.Parse(ddlChartType.SelectedValue));
                if (e.SortExpression != "")
                    ds.Tables[0].DefaultView.Sort = e.SortExpression + " " + ViewState["by"];
                Newds = new DataSet();
                Newds.Tables.Add(ds.Tables[0].DefaultView.ToTable());
                Data2File.Write(Newds, data_temp_filename);
            }
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ibnSMS_Click(object sender, ImageClickEventArgs e)
        {
            // Collects each 学号 value once from the cached result and writes the list to the text
            // temp file. The file name goes into Session so the SMS page can find it, and geturl
            // carries the current path and query.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                RemoveColumns(dt);
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID sid = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The cast needs the 学号 column to hold non-null int values. The Contains
                        // check keeps each ID only once.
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

        protected void ibnHighSMS_Click(object sender, ImageClickEventArgs e)
        {
            // Unlike ibnSMS_Click, this passes the full result file name, not a list of IDs.
            Session["Search" + swq.Partition] = data_temp_filename;
            Response.Redirect("../SMS/SendHighToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
        }
        /// <summary>
        /// 根据DataSet生成excel文件
        /// </summary>
        /// <param name="ds"></param>
        private void CreateExcel(DataSet ds, String FileName)
        {
            //生成excel样式
            string xmlString = @"<?xml version=""1.0""?>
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

            //文件流的方式填充Excel文档，根据xml字符串填充

            DataTable dt = ds.Tables[0];
            // Builds a SpreadsheetML 2003 workbook. The first row holds the column captions, and
            // each data row follows, skipping the two chart columns. It is then written as a
            // download and the response is ended.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            XmlNamespaceManager nm = new XmlNamespaceManager(new NameTable());
            nm.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nm.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nm.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            nm.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            // The empty prefix is mapped to the spreadsheet namespace. CreateRow and CreateCell
            // look up this namespace, so new elements match the template's Table; otherwise they
            // would be serialised with xmlns="".
            nm.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");

            // The name indexers match unprefixed element names, and the template uses no prefixes
            // on these elements.
            XmlNode Table = xmlDoc["Workbook"]["Worksheet"]["Table"];

            //创建一行，并添加到Table
            XmlNode newRow = CreateRow(xmlDoc, nm);
            //第一行的列名就是DataTable的列名
            foreach (DataColumn colName in dt.Columns)
            {
                if (colName.ColumnName == "ChartText")
                {
                    continue;
                }
                if (colName.ColumnName == "ChartValue")
                {
                    continue;
                }
                // A column's Caption defaults to its ColumnName when no caption is set.
                XmlNode newCell = CreateCell(xmlDoc, nm, "String", colName.Caption);
                newRow.AppendChild(newCell);

            }
            Table.AppendChild(newRow);

            //循环DataTable数据创建行节点
            foreach (DataRow dr in dt.Rows)
            {
                newRow = CreateRow(xmlDoc, nm);

                foreach (DataColumn colName in dt.Columns)
                {
                    if (colName.ColumnName == "ChartText")
                    {
                        continue;
                    }
                    if (colName.ColumnName == "ChartValue")
                    {
                        continue;
                    }
                    // DBNull converts to an empty string. DateTime and other values use the
                    // current culture's ToString.
                    string value = dr[colName.ColumnName].ToString();
                    string dataType = "String";
                    // Only these numeric types are marked as Number. Every other type, DateTime
                    // included, is exported as String.
                    switch (colName.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double":
                            dataType = "Number";
                            break;
                        default:
                            break;
                    }
                    XmlNode newCell = CreateCell(xmlDoc, nm, dataType, value);
                    newRow.AppendChild(newCell);
                }
                Table.AppendChild(newRow);
            }

            //文件流输出到客户端，作为excel格式浏览
            HttpResponse Response = this.Page.Response;
            Response.ContentType = "application/vnd.ms-excel";
            Response.ContentEncoding = Encoding.UTF8;
            // The file name is URL-encoded inside the Content-Disposition header.
            Response.AppendHeader("Content-Disposition", "attachment;filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
            Response.Write(xmlDoc.OuterXml);
            // Response.End stops the page, so the page markup is not appended after the XML.
            Response.End();
        }
        //创建行节点
        private XmlNode CreateRow(XmlDocument xmlDoc, XmlNamespaceManager nm)
        {
            // Every row gets ss:AutoFitHeight="0".
            XmlElement newRow = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));
            XmlAttribute newAttr = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            newAttr.Value = "0";
            newRow.Attributes.Append(newAttr);
            return newRow;
        }
        //创建单元格节点
        private XmlNode CreateCell(XmlDocument xmlDoc, XmlNamespaceManager nm, string dataType, string dataValue)
        {
            XmlNode newCell = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));
            XmlNode newData = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));
            XmlAttribute newDataAttr = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            newDataAttr.Value = dataType;
            newData.Attributes.Append(newDataAttr);
            // InnerXml parses markup, so the value is escaped first and the entities parse back to
            // the original text. "A&B", for example, becomes "A&amp;B" and is read back as the
            // text A&B.
            newData.InnerXml = EscapeValue(dataValue);//特殊字符处理
            newCell.AppendChild(newData);
            return newCell;
        }
        //Excel特殊字符处理
        private string EscapeValue(string value)
        {
            //  & <  >  "  ' 
            if (!string.IsNullOrEmpty(value))
            {
                // The ampersand must be replaced first. If it came last, the "&lt;" made from "<"
                // would turn into "&amp;lt;". Empty and null values are returned unchanged.
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }
        /// <summary>
        /// 解析sql语句
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <returns></returns>
        public SWQSqlParam accParams(string sql)
        {
            // Reads two placeholder forms. {@name:label} (either colon form) adds a lowercase key
            // to the parameter list with its label and rewrites the SQL. Bare {@name} is only
            // rewritten to @name and adds no list entry, so it gets no input or bound value unless
            // the same name also appears with a label. For example, "d >= {@StartDate:From}" adds
            // startdate and becomes "d >= @startdate".
            SWQSqlParam p = new SWQSqlParam();

            string sqlstr = sql;
            Dictionary<string, string> Params = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(sql))
            {
                string pstrs = "\\{\\@(?<name>[A-z0-9]+)[\\:|：](?<remark>[^\\}]+)\\}";
                string rs = "\\{\\@{0}[\\:|：](?<remark>[^\\}]+)\\}";

                string pstr = "\\{\\@(?<name>[A-z0-9]+)\\}";
                string rp = "\\{\\@{0}\\}";
                MatchCollection mcs = Regex.Matches(sql, pstrs);
                foreach (Match m in mcs)
                {
                    string key = m.Groups["name"].Value.ToLower().Trim();
                    string remark = m.Groups["remark"].Value.Trim();
                    // For a repeated key the first label is kept, unless that label is blank and a
                    // later one is not.
                    if (!Params.ContainsKey(key))
                    {
                        Params.Add(key, remark);
                    }
                    else
                    {
                        if (Params[key].Trim() == "")
                        {
                            Params[key] = remark;
                        }
                    }

                    switch (key)
                    {
                        case "schoolid":
                            // schoolid and userid stay as the braced tokens {@SchoolID} and
                            // {@UserID}, not @ parameters. btnPost_Click passes their values to
                            // SqlFunction as arguments. IgnoreCase lets the lowercase key match
                            // placeholders written in any case.
                            sqlstr = Regex.Replace(sqlstr, rs.Replace("{0}", key), "{@SchoolID}", RegexOptions.IgnoreCase);
                            break;
                        case "userid":
                            sqlstr = Regex.Replace(sqlstr, rs.Replace("{0}", key), "{@UserID}", RegexOptions.IgnoreCase);
                            break;
                        default:
                            sqlstr = Regex.Replace(sqlstr, rs.Replace("{0}", key), "@" + key, RegexOptions.IgnoreCase);
                            break;
                    }
                }

                // The bare form is matched against the original text. Bare schoolid and userid
                // placeholders are left unchanged.
                mcs = Regex.Matches(sql, pstr);
                foreach (Match m in mcs)
                {
                    string key = m.Groups["name"].Value.ToLower().Trim();
                    if (key != "schoolid" && key != "userid")
                    {
                        sqlstr = Regex.Replace(sqlstr, rp.Replace("{0}", key), "@" + key, RegexOptions.IgnoreCase);
                    }
                }
            }

            p.Params = Params;
            p.Sql = sqlstr;
            return p;
        }

        public String data_temp_filename
        {
            // The name is specific to the user and the query; user 12 with SearchID 5, for
            // example, gives "ds_12_5.tmp".
            get { return String.Format("ds_{0}_{1}.tmp", UserInfo.UserID, Request.QueryString["SearchID"]); }
        }

        public String text_temp_filename
        {
            // The name carries only the user ID; user 12, for example, gives "text_12.tmp".
            get { return String.Format("text_{0}.tmp", UserInfo.UserID, Request.QueryString["SearchID"]); }
        }

        protected void ddlChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds the cached rows with the new chart type and no sort expression. Rows keep
            // any order saved by GridView1_Sorting.
            if (this.ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                {
                    DataSet Newds = Bind(ds.Tables[0], "", int.Parse(ddlChartType.SelectedValue));
                }
            }
        }
        /// <summary>
        /// 记录显示参数
        /// </summary>
        /// <param name="dt"></param>
        private void SaveColumns(DataTable dt)
        {
            // Prefix tests are case-sensitive and the list is not de-duplicated, so calling this
            // twice on the same columns records them twice.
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
        /// 删除保留参数
        /// </summary>
        /// <param name="dt"></param>
        private void RemoveColumns(DataTable dt)
        {
            // DataColumnCollection.Remove throws for a missing name. So every recorded key column
            // must be present in dt, which holds for the cached file because it keeps all columns.
            foreach (String s in ShowKeys)
            {
                dt.Columns.Remove(s);
            }
            foreach (String s in ClassKeys)
            {
                dt.Columns.Remove(s);
            }
            foreach (String s in StudentKeys)
            {
                dt.Columns.Remove(s);
            }
            foreach (String s in ReplyKeys)
            {
                dt.Columns.Remove(s);
            }
        }

        protected void btnWX_Click(object sender, EventArgs e)
        {
            // Does the same as ibnSMS_Click and writes to the same ID file, but sends the user to
            // the WeChat send page.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                RemoveColumns(dt);
                //只记录学号列
                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID sid = new StringID();
                    foreach (DataRow dr in dt.Rows)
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

    }
}
