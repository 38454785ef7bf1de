/*
 * Shows one teacher's lesson details in one of three layouts chosen by ddlDetailsType, opened from
 * BasicLesson's link with the teacher and filters in the query string. On first load it copies the
 * query-string filters into the controls, queries for that teacher and binds the result.
 * btnAcc_Click reruns the query with the filters as edited on the page, while the teacher still
 * comes from the query string. Results go to a per-user temp file that sorting and Excel export
 * reread. Changing the layout rebuilds the column checklist, clears the grid and blocks export
 * until the next query.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data;
namespace VELLEREN.EasyAnalyzer
    {
    public partial class BasicLessonShow : autoUserInfo
        {
        /// <summary>
        /// Checks run on each request; everything inside the IsPostBack test happens once, when the
        /// page opens from the link.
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
                tbxStartDate.Text = new DateTime(Now.Year, Now.Month, 1).ToString("d");
                tbxEndDate.Text = new DateTime(Now.Year, Now.Month, DateTime.DaysInMonth(Now.Year, Now.Month)).ToString("d");

                // Must run before the query. CreateColumns clears the grid and
                // ViewState["loadxml"], which the bind and flag below then set again.
                CreateColumns(0, int.Parse(ddlDetailsType.SelectedValue));


                // These values replace the current-month defaults just written, so the details
                // cover the same filters and dates as the summary row that was clicked.
                ddlSchool.SelectedValue = Request.QueryString["schoolid"];
                ddlClassType.SelectedValue = Request.QueryString["classtype"];
                ddlLessonType.SelectedValue = Request.QueryString["lessontype"];
                tbxStartDate.Text = Request.QueryString["startdate"];
                tbxEndDate.Text = Request.QueryString["enddate"];


                // int.Parse throws if teacherid is missing or not a number.
                DataTable dt = db.EasyAnalyzer.TeacherLessons.GetBasicShow(
                    int.Parse(Request.QueryString["teacherid"]),
                    int.Parse(ddlDetailsType.SelectedValue),
                    int.Parse(ddlSchool.SelectedValue), 
                    int.Parse(ddlClassType.SelectedValue),
                    int.Parse(ddlLessonType.SelectedValue),
                    tbxStartDate.Text,
                    tbxEndDate.Text);
                DataSet ds = dt.DataSet;

                // The file is written before Bind removes columns in place, so it keeps every
                // column.
                Data2File.Write(ds, data_temp_filename);


                if (ds != null)
                    {
                    this.Bind(ds.Tables[0], "");
                    }
                this.ViewState["loadxml"] = true;
                // Reads the teacher's TrueName from Users by UserID and puts it in front of the
                // page title.
                this.labTeacherName.Text = db.GetValue("Users","TrueName","UserID" , int.Parse(Request.QueryString["teacherid"])).ToString() ;
                this.Title = this.labTeacherName.Text + this.Title;
                }
            }

        /// <summary>
        /// Does the same as BasicLesson's Bind, but with no detail link. It drops unchecked columns
        /// from dt in place, builds one sortable column per remaining column with Decimals shown to
        /// two places, and binds the view.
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
                if (dt.Columns[i].DataType.Name=="Decimal")
                    {
                    b.DataFormatString = "{0:f2}";
                    }
                this.GridView1.Columns.Add(b);
                }

            
            // "by" flips on each call. After a query it is ASC, so the first header click sorts
            // DESC.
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
            // 按页面上的校区、类型与日期（本周、本月、上月等按钮改的是日期框）重算，老师取自地址
            DataTable dt = db.EasyAnalyzer.TeacherLessons.GetBasicShow(int.Parse(Request.QueryString["teacherid"]),
                int.Parse(ddlDetailsType.SelectedValue),
                int.Parse(ddlSchool.SelectedValue),
                int.Parse(ddlClassType.SelectedValue), 
                int.Parse(ddlLessonType.SelectedValue),
                tbxStartDate.Text,
                tbxEndDate.Text);
            DataSet ds = dt.DataSet;
            Data2File.Write(ds,data_temp_filename);
            if (ds != null)
                {
                this.Bind(ds.Tables[0], "");
                }
            // Enables export for the layout that was just queried.
            this.ViewState["loadxml"] = true;
            }

        /// <summary>
        /// 本页的结果文件，与打开它的 BasicLesson 分开（明细在新窗口打开后，汇总页的排序、导出仍读汇总）
        /// </summary>
        public string data_temp_filename
            {
            get
                {
                return string.Format("dsEasyAnalyzer_01_show_{0}.tmp", this.UserInfo.UserID);
                }
            }
        /// <summary>
        /// Takes the full month before the start date's month; only year and month count.
        /// </summary>
        protected void btnPrevMonth_Click(object sender, EventArgs e)
            {
            DateTime dt = DateTime.Parse(tbxStartDate.Text);
            dt = dt.AddMonths(-1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
            }

        /// <summary>
        /// Moves from the end date's month, so a range spanning several months advances from its
        /// last one.
        /// </summary>
        protected void btnNextMonth_Click(object sender, EventArgs e)
            {
            DateTime dt = DateTime.Parse(tbxEndDate.Text);
            dt = dt.AddMonths(1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
            }

        /// <summary>
        /// Gives the whole calendar year of the start date.
        /// </summary>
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
        /// The range is Sunday to Saturday. On a Sunday (0) it is today to six days later; on a
        /// Saturday (6) it is six days back to today.
        /// </summary>
        protected void btnWeek_Click(object sender, EventArgs e)
            {
            DateTime dt = cDateTime.Now;

            int week = (int)dt.DayOfWeek;

            tbxStartDate.Text = dt.AddDays(-week).ToString("d");
            tbxEndDate.Text = dt.AddDays(6 - week).ToString("d");
            }

        /// <summary>
        /// Runs only after a query on this page with the current layout, because CreateColumns
        /// resets the flag. Unchecked columns are removed from the reread file before writing the
        /// sheet.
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
                        ExportExcel.CreateExcel(ds, string.Format("Search_bl_{0}.xls", UserInfo.UserID));
                    }
                }
            }

        /// <summary>
        /// Sorts a copy for display, then saves the full, sorted table so that export keeps both
        /// every column and the shown order.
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

        #region
        /// <summary>
        /// Replaces the checklist with the chosen layout's column names, all checked. A detailsType
        /// other than 1, 2 or 3 leaves the list empty, so Bind then keeps every column. The grid is
        /// emptied, and loadxml is cleared so that export waits for a query matching the new
        /// columns.
        /// </summary>
        private void CreateColumns(int unit,int detailsType)
            {
            this.cblColumn.Items.Clear();
            //detailsType 1:老师课次详细 2:老师排课详细 3:学员考勤详细

            List<string> ar = new List<string>();

                // Names must equal the query's column names for the layout, because items are
                // matched by column name.
                if (detailsType == 1)
                    {

                    ar.Add("班号");
                    ar.Add("班级名称");


                    ar.Add("总课次");
                    ar.Add("总课时");
                    ar.Add("总小时数");
                    ar.Add("总人次（课次）");
                    ar.Add("总人次（课时）");

                    ar.Add("每课时提成");
                    ar.Add("每课时分钟数");

                    ar.Add("总课次费");
                    ar.Add("总课时费");
                    ar.Add("总小时费");

                    ar.Add("消耗学费");
                    }
                if (detailsType == 2)
                    {
                    ar.Add("排课号");
                    ar.Add("上课时间");
                    ar.Add("下课时间");
                    ar.Add("教室");
                    ar.Add("班号");
                    ar.Add("班级");
                    ar.Add("主题");
                    ar.Add("出勤人数");
                    ar.Add("补课人数");
                    ar.Add("旷课人数");
                    ar.Add("请假人数");
                    ar.Add("上课类型");

                    ar.Add("老师");
                    ar.Add("消耗学费");
                    }

                if (detailsType == 3)
                    {
                    ar.Add("考勤号");
                    ar.Add("学号");
                    ar.Add("姓名");
                    ar.Add("排课号");
                    ar.Add("上课时间");
                    ar.Add("下课时间");
                    ar.Add("主题");
                    ar.Add("教室");
                    ar.Add("班号");
                    ar.Add("班级");
                    ar.Add("学员课时");
                    ar.Add("上课类型");
                    ar.Add("老师");
                    ar.Add("消耗学费");
                    }
            foreach (string c in ar)
                {
                ListItem l = new ListItem();
                l.Text = c;
                l.Value = c;
                l.Selected = true;
                this.cblColumn.Items.Add(l);
                }

            this.GridView1.DataSource = null;
            this.GridView1.DataBind();
            this.ViewState["loadxml"] = null;
            }
        #endregion
        /// <summary>
        /// Only rebuilds the checklist; the new layout's data loads on the next btnAcc_Click.
        /// </summary>
        protected void ddlDetailsType_SelectedIndexChanged(object sender, EventArgs e)
            {
            CreateColumns(0, int.Parse(ddlDetailsType.SelectedValue));
            }
        }
    }
