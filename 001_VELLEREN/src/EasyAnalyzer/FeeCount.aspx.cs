/*
 * Computes per-teacher lesson, tuition-consumption and commission figures for a school, class type
 * and date range. The query also takes a rate typed as a percentage and an on/off option from
 * ddlAtState. Page_Load fills the school list, sets the current month and builds the column
 * checklist once. btnAcc_Click queries when RadioButton1 is checked, saves the full result to a
 * per-user temp file and binds it. Sorting and export reread that file, and export runs only after
 * a query on this page has set ViewState["loadxml"].
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data;

namespace VELLEREN.EasyAnalyzer
{
    public partial class FeeCount : autoUserInfo
    {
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

                // Runs only on first load, so postbacks keep the user's ticks.
                CreateColumns(1);
            }
        }
        /// <summary>
        /// Clears old items and lists the expected result column names, all checked. A result
        /// column with no matching item always shows, because Bind hides only columns whose item
        /// exists and is unchecked.
        /// </summary>
        private void CreateColumns(int Unit)
        {
            this.cblColumn.Items.Clear();

            List<string> ar = new List<string>();
            ar.Add("工号");
            ar.Add("老师");

            ar.Add("课次");
            ar.Add("课时");
            ar.Add("听课人次");

            ar.Add("总消耗学费");
            ar.Add("正常消耗");
            ar.Add("本班补课");
            ar.Add("他班补课");

            ar.Add("提成比例");
            ar.Add("提成金额");

            foreach (string c in ar)
            {
                ListItem l = new ListItem();
                l.Text = c;
                l.Value = c;
                l.Selected = true;
                this.cblColumn.Items.Add(l);
            }
        }

        /// <summary>
        /// Drops unchecked columns from dt in place and builds one sortable column per remaining
        /// column; Decimals show two places, so 0.5 appears as 0.50. It then binds dt's view,
        /// sorted by Sort plus the toggled direction.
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
                if (dt.Columns[i].DataType.Name == "Decimal")
                {
                    b.DataFormatString = "{0:f2}";
                }
                this.GridView1.Columns.Add(b);
            }


            // The direction flips on every call. A query leaves it at ASC, so the first header
            // click sorts DESC.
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
            DataTable dt = null;
            if (RadioButton1.Checked)
            {
                // tbxC is a percentage, so 15 becomes 0.15. Decimal Math.Round rounds halves to
                // even: 12.5 gives 0.125 and then 0.12, while 12.6 gives 0.126 and then 0.13.
                decimal c = swq.Tools.GetDecimal(tbxC.Text);
                c=Math.Round(c/100 , 2);
                // A ddlAtState value of "0" passes true; any other value passes false.
                dt = db.EasyAnalyzer.TeacherLessons.Get03(int.Parse(ddlSchool.SelectedValue), int.Parse(ddlClassType.SelectedValue), tbxStartDate.Text, tbxEndDate.Text, c, ddlAtState.SelectedValue == "0" ? true : false);
            }
           
            
            DataSet ds = dt.DataSet;
            // The file is written before Bind removes columns in place, so later sorts and exports
            // see every column.
            Data2File.Write(ds, data_temp_filename);
            if (ds != null)
            {
                this.Bind(ds.Tables[0], "");
            }
            this.ViewState["loadxml"] = true;
        }

        public string data_temp_filename
        {
            get
            {
                // The _02_ name keeps this page's file apart from the lesson pages' files.
                return string.Format("dsEasyAnalyzer_02_{0}.tmp", this.UserInfo.UserID);
            }
        }
        /// <summary>
        /// Takes the whole month before the start date's month.
        /// </summary>
        protected void btnPrevMonth_Click(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Parse(tbxStartDate.Text);
            dt = dt.AddMonths(-1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
        }

        /// <summary>
        /// Uses the end date's month, so a long range moves on from its last month.
        /// </summary>
        protected void btnNextMonth_Click(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Parse(tbxEndDate.Text);
            dt = dt.AddMonths(1);
            tbxStartDate.Text = new DateTime(dt.Year, dt.Month, 1).ToString("d");
            tbxEndDate.Text = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month)).ToString("d");
        }

        /// <summary>
        /// Expands to the start date's calendar year.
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
        /// DayOfWeek counts Sunday as 0, so on a Friday (5) the range is five days back to one day
        /// ahead.
        /// </summary>
        protected void btnWeek_Click(object sender, EventArgs e)
        {
            DateTime dt = cDateTime.Now;

            int week = (int)dt.DayOfWeek;

            tbxStartDate.Text = dt.AddDays(-week).ToString("d");
            tbxEndDate.Text = dt.AddDays(6 - week).ToString("d");
        }

        /// <summary>
        /// Applies the current checklist to the saved full result, so the sheet drops unchecked
        /// columns while keeping the last sorted order.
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
        /// Binds a sorted copy, then saves the untouched full table sorted the same way, using the
        /// direction Bind just toggled.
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
