/*
 * Builds a per-teacher lesson summary for a school, class type, lesson type and date range. The
 * user can hide columns through a checklist, sort by header, open each teacher's detail page and
 * export to Excel. btnAcc_Click runs the query, saves the full result to a per-user temp file and
 * then binds it. Sorting and export reread that file instead of querying again, so they work on
 * the last query's rows even if the filters have changed since. ViewState["by"] holds the toggling
 * sort direction, and ViewState["loadxml"] marks that this page wrote a result file.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.EasyAnalyzer
    {
    public partial class BasicLesson : autoUserInfo
        {
        /// <summary>
        /// Permission checks and the calendar script run on every request. The school list, default
        /// dates and column checklist are set only on first load, so postbacks keep the user's
        /// choices.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
            {
            this.CallPurviewGroup(PurviewGroup.行政管理权限);
            this.CallPurview(Purviews.行政_决策者_超级分析器);
            swq.JScript.wpCalendar();

            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            
            if (!IsPostBack)
                {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                DateTime Now = cDateTime.Now;
                // The default range is the current month; in a 30-day month it runs from day 1 to
                // day 30. "d" is the current culture's short date, which the date buttons later
                // read back with DateTime.Parse.
                tbxStartDate.Text = new DateTime(Now.Year, Now.Month, 1).ToString("d");
                tbxEndDate.Text = new DateTime(Now.Year, Now.Month, DateTime.DaysInMonth(Now.Year, Now.Month)).ToString("d");

                // Each name must equal a result column name, because Bind and export find
                // checklist items by column name. Every item starts checked.
                List<string> ar = new List<string>();
                ar.Add("工号");
                ar.Add("老师姓名");
                ar.Add("基本工资");
                ar.Add("基本课时费");
                ar.Add("总课次");
                ar.Add("总课时");
                ar.Add("总小时数");
                ar.Add("总人次（课次）");
                ar.Add("总人次（课时）");
                ar.Add("班级总课次费");
                ar.Add("班级总课时费");
                ar.Add("班级总小时费");
                ar.Add("员工总课次费");
                ar.Add("员工总课时费");
                ar.Add("员工总小时费");
                ar.Add("消耗学费");
                foreach (string c in ar)
                    {
                    ListItem l = new ListItem();
                    l.Text = c;
                    l.Value = c;
                    l.Selected = true;
                    this.cblColumn.Items.Add(l);
                    }
                }
            }

        

        /// <summary>
        /// Removes from dt, in place, every column whose checklist item is unchecked; a column with
        /// no checklist item stays. It then rebuilds one sortable bound column per remaining column
        /// and adds the detail link. Finally it binds dt's default view, sorted by Sort plus the
        /// toggled direction; an empty Sort leaves the view unsorted.
        /// </summary>
        private DataSet Bind(DataTable dt, string Sort)
            {
            GridView1.Columns.Clear();

            List<string> ar = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
                {
                string ColName = dt.Columns[i].ColumnName;
                ListItem L = this.cblColumn.Items.FindByValue(ColName);
                if (L != null && !L.Selected)
                    {
                    ar.Add(ColName);
                    }
                }
            foreach (string s in ar)
                {
                dt.Columns.Remove(s);
                }
            dt.AcceptChanges();



            for (int i = 0; i < dt.Columns.Count; i++)
                {
                BoundField b = new BoundField();
                b.HeaderText = dt.Columns[i].ColumnName;
                b.DataField = dt.Columns[i].ColumnName;
                b.SortExpression = dt.Columns[i].ColumnName;
                // Decimal amounts show two places, so 1234.5 appears as 1234.50.
                if (dt.Columns[i].DataType.Name=="Decimal")
                    {
                    b.DataFormatString = "{0:f2}";
                    }
                this.GridView1.Columns.Add(b);
                }
            HyperLinkField h = new HyperLinkField();
            string[] arr = { "工号" };
            h.HeaderText = Rs.Strings.明细;
            h.DataNavigateUrlFields = arr;
            h.Text = Rs.Strings.明细;
            h.Target = "_blank";
            h.ItemStyle.CssClass = "btn btn-default";
            // The doubled braces come out of string.Format as {0}, which the grid fills per row
            // from 工号. The other values are fixed now from the current filters, giving for example
            // teacherid={0}&schoolid=3&… in the link.
            string format = string.Format("BasicLessonShow.aspx?teacherid={{0}}&schoolid={0}&classtype={1}&lessontype={2}&startdate={3}&enddate={4}",
                                            int.Parse(ddlSchool.SelectedValue), int.Parse(ddlClassType.SelectedValue),int.Parse(ddlLessonType.SelectedValue),tbxStartDate.Text,tbxEndDate.Text);
            h.DataNavigateUrlFormatString = format;
            // 明细链接取工号列：工号未勾选时不加（否则绑定时找不到“工号”而出错）
            if (dt.Columns.Contains("工号"))
                {
                this.GridView1.Columns.Add(h);
                }
           
            // The direction flips on every call, including the unsorted call from btnAcc_Click.
            // After a query "by" is ASC, so the first header click sorts DESC and the next sorts
            // ASC.
            DataView dv = dt.DefaultView;
            //控制列排序显示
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
            if (Sort != "") dv.Sort = Sort + " " + this.ViewState["by"];
            this.GridView1.DataSource = dv;
            this.GridView1.DataBind();

            DataSet ds = new DataSet();
            ds.Tables.Add(dv.ToTable());
            return ds;
            }
        protected void btnAcc_Click(object sender, EventArgs e)
            {
            DataTable dt = db.EasyAnalyzer.TeacherLessons.GetBasic(int.Parse(ddlSchool.SelectedValue), int.Parse(ddlClassType.SelectedValue),int.Parse(ddlLessonType.SelectedValue), tbxStartDate.Text, tbxEndDate.Text);
            DataSet ds = dt.DataSet;
            // The file is written before Bind removes columns in place, so it keeps every column
            // and a later export can follow a changed checklist.
            Data2File.Write(ds,data_temp_filename);
            if (ds != null)
                {
                this.Bind(ds.Tables[0], "");
                }
            // btnExportExcel_Click checks this flag before reading the file.
            this.ViewState["loadxml"] = true;
            }

        /// <summary>
        /// The user ID keeps each user's file separate.
        /// </summary>
        public string data_temp_filename
            {
            get
                {
                return string.Format("dsEasyAnalyzer_01_{0}.tmp", this.UserInfo.UserID);
                }
            }
        /// <summary>
        /// Only year and month are used, so this always yields the whole month before the start
        /// date's month.
        /// </summary>
        protected void btnPrevMonth_Click(object sender, EventArgs e)
            {
            DateTime dt = DateTime.Parse(tbxStartDate.Text);
            dt = dt.AddMonths(-1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
            }

        /// <summary>
        /// Steps from the end date, so a multi-month range moves on from its last month.
        /// </summary>
        protected void btnNextMonth_Click(object sender, EventArgs e)
            {
            DateTime dt = DateTime.Parse(tbxEndDate.Text);
            dt = dt.AddMonths(1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
            }

        protected void btnYear_Click(object sender, EventArgs e)
            {
            DateTime dt = DateTime.Parse(tbxStartDate.Text);
            tbxStartDate.Text = new DateTime(dt.Year, 1, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, 12, 31).ToString("d");
            }

        protected void btnMonth_Click(object sender, EventArgs e)
            {
            DateTime dt = cDateTime.Now;
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
            }

        /// <summary>
        /// The week runs Sunday to Saturday, because DayOfWeek counts Sunday as 0. On a Wednesday
        /// (3) the range is today minus 3 days to today plus 3.
        /// </summary>
        protected void btnWeek_Click(object sender, EventArgs e)
            {
            DateTime dt = cDateTime.Now;

            int week = (int)dt.DayOfWeek;

            tbxStartDate.Text = dt.AddDays(-week).ToString("d");
            tbxEndDate.Text = dt.AddDays(6 - week).ToString("d");
            }

        /// <summary>
        /// Removes unchecked columns from the saved full result just as Bind does, so the sheet
        /// follows the current checklist. Rows keep the last sort, because GridView1_Sorting writes
        /// the sorted table back.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
            {
            if (this.ViewState["loadxml"] is bool)
                {
                DataSet ds = Data2File.Read(data_temp_filename);
                if (ds != null)
                    {
                    DataTable dt = ds.Tables[0];
                    List<string> ar = new List<string>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                        {
                        string ColName = dt.Columns[i].ColumnName;
                        ListItem L = this.cblColumn.Items.FindByValue(ColName);
                        if (L != null && !L.Selected)
                            {
                            ar.Add(ColName);
                            }
                        }
                    foreach (string s in ar)
                        {
                        dt.Columns.Remove(s);
                        }
                    dt.AcceptChanges();

                    if (ds != null)
                        ExportExcel.CreateExcel(ds, string.Format("Search_bl_{0}.xls",UserInfo.UserID));
                    }
                }
            }

        /// <summary>
        /// Binds a copy so that Bind's column removal leaves ds whole. It then sorts the full table
        /// with the direction Bind just set and saves it back, so the file stays complete and in
        /// displayed order.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
            {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
                {

                this.Bind(ds.Tables[0].Copy(), e.SortExpression);
                DataView full = ds.Tables[0].DefaultView;
                full.Sort = e.SortExpression + " " + this.ViewState["by"];
                DataSet ds2 = new DataSet();
                ds2.Tables.Add(full.ToTable());
                Data2File.Write(ds2, data_temp_filename);
                }
            }
        }
    }
