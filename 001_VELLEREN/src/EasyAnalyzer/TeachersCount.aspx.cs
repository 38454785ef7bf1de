/*
 * Shows per-teacher counts for a chosen school, class type and date range, measured in the unit
 * picked in ddlUnit, as a grid with column selection, sorting and Excel export. btnAcc runs one of
 * two queries depending on which radio button is checked. It saves the result to a per-user temp
 * file and sets ViewState "loadxml"; sorting and export then read that file rather than querying
 * again. Bind trims unchecked columns, builds grid columns and toggles the sort direction in
 * ViewState["by"]. The week, month and year buttons only rewrite the date boxes, which the next
 * query uses.
 */
namespace VELLEREN.EasyAnalyzer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class AttendCount : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlClassType;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnWeek;
        protected Button btnMonth;
        protected Button btnYear;
        protected Button btnPrevMonth;
        protected Button btnNextMonth;
        protected DropDownList ddlUnit;
        protected CheckBoxList cblColumn;
        protected RadioButton RadioButton1;
        protected Label labUnit;
        protected TextBox tbxC;
        protected RadioButton RadioButton2;
        protected TextBox tbxC0;
        protected TextBox tbxC1;
        protected TextBox tbxC2;
        protected TextBox tbxC3;
        protected Button Button1;
        protected Button btnExportExcel;
        protected GridView GridView1;

        /// <summary>
        /// RadioButton1 selects Get01, which takes the single value in tbxC; otherwise Get02 takes
        /// tbxC0 as an int and tbxC1 to tbxC3 as decimals. The dropdown values go through
        /// int.Parse, so a non-numeric selected value throws.
        /// </summary>
        protected void btnAcc_Click(object sender, EventArgs e)
        {
            DataTable dataTable = null;
            if (this.RadioButton1.Checked)
            {
                dataTable = db.EasyAnalyzer.TeacherLessons.Get01(int.Parse(this.ddlSchool.SelectedValue), int.Parse(this.ddlClassType.SelectedValue), this.tbxStartDate.Text, this.tbxEndDate.Text, int.Parse(this.ddlUnit.SelectedValue), swq.Tools.GetDecimal(this.tbxC.Text));
            }
            else
            {
                dataTable = db.EasyAnalyzer.TeacherLessons.Get02(int.Parse(this.ddlSchool.SelectedValue), int.Parse(this.ddlClassType.SelectedValue), this.tbxStartDate.Text, this.tbxEndDate.Text, int.Parse(this.ddlUnit.SelectedValue), swq.Tools.GetInt(this.tbxC0.Text), swq.Tools.GetDecimal(this.tbxC1.Text), swq.Tools.GetDecimal(this.tbxC2.Text), swq.Tools.GetDecimal(this.tbxC3.Text));
            }
            DataSet data = dataTable.DataSet;
            // Saved before Bind, because Bind strips unchecked columns from this same table in
            // place.
            Data2File.Write(data, this.data_temp_filename);
            if (data != null)
            {
                this.Bind(data.Tables[0], "");
            }
            // Enables export; until a query has run, export does nothing.
            this.ViewState["loadxml"] = true;
        }

        /// <summary>
        /// Exports the cached full result, removing the columns unchecked at export time. The
        /// checkbox state at that moment decides the exported columns, not what the grid last
        /// showed.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            if (this.ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(this.data_temp_filename);
                if (ds != null)
                {
                    DataTable table = ds.Tables[0];
                    List<string> list = new List<string>();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        string columnName = table.Columns[i].ColumnName;
                        ListItem item = this.cblColumn.Items.FindByValue(columnName);
                        if ((item != null) && !item.Selected)
                        {
                            list.Add(columnName);
                        }
                    }
                    foreach (string str2 in list)
                    {
                        table.Columns.Remove(str2);
                    }
                    table.AcceptChanges();
                    if (ds != null)
                    {
                        ExportExcel.CreateExcel(ds, string.Format("Search_bl_{0}.xls", this.UserInfo.UserID));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the range to the whole current month. DaysInMonth gives the last day, 28 to 31
        /// depending on the month and leap year.
        /// </summary>
        protected void btnMonth_Click(object sender, EventArgs e)
        {
            DateTime time = cDateTime.Now;
            this.tbxStartDate.Text = new DateTime(time.Year, time.Month, 1).ToString("d");
            this.tbxEndDate.Text = new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month)).ToString("d");
        }

        /// <summary>
        /// Moves to the month after the end date and covers that month whole.
        /// </summary>
        protected void btnNextMonth_Click(object sender, EventArgs e)
        {
            // Parse reads the current culture's short-date format, the same one ToString("d")
            // writes; text that is not a date throws. AddMonths clamps the day, so day 31 followed
            // by a 30-day month becomes day 30, still in the right month.
            DateTime time = DateTime.Parse(this.tbxEndDate.Text);
            time = time.AddMonths(1);
            this.tbxStartDate.Text = new DateTime(time.Year, time.Month, 1).ToString("d");
            this.tbxEndDate.Text = new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month)).ToString("d");
        }

        protected void btnPrevMonth_Click(object sender, EventArgs e)
        {
            // Starts from the start date, so a range spanning several months moves to the month
            // before its start.
            DateTime time = DateTime.Parse(this.tbxStartDate.Text);
            time = time.AddMonths(-1);
            this.tbxStartDate.Text = new DateTime(time.Year, time.Month, 1).ToString("d");
            this.tbxEndDate.Text = new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month)).ToString("d");
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so the range runs Sunday to Saturday. On a Wednesday num
        /// is 3, giving 3 days back and 3 days ahead. The "d" format drops the time of day.
        /// </summary>
        protected void btnWeek_Click(object sender, EventArgs e)
        {
            DateTime time = cDateTime.Now;
            int num = (int) time.DayOfWeek;
            this.tbxStartDate.Text = time.AddDays((double) -num).ToString("d");
            this.tbxEndDate.Text = time.AddDays((double) (6 - num)).ToString("d");
        }

        protected void btnYear_Click(object sender, EventArgs e)
        {
            // Takes the year from the start date rather than today, and spans January 1 to
            // December 31 of that year.
            DateTime time = DateTime.Parse(this.tbxStartDate.Text);
            this.tbxStartDate.Text = new DateTime(time.Year, 1, 1).ToString("d");
            this.tbxEndDate.Text = new DateTime(time.Year, 12, 0x1f).ToString("d");
        }

        /// <summary>
        /// Builds the column list with a unit column named after Unit (1, 2 or 3) and mirrors that
        /// name in labUnit. Any other value adds no unit column and leaves the label unchanged.
        /// Every item starts checked, and its Value is the column name matched in Bind and export.
        /// </summary>
        private void CreateColumns(int Unit)
        {
            this.cblColumn.Items.Clear();
            List<string> list = new List<string>();
            list.Add("工号");
            list.Add("老师");
            switch (Unit)
            {
                case 1:
                    list.Add("课次");
                    this.labUnit.Text = "课次";
                    break;

                case 2:
                    list.Add("课时");
                    this.labUnit.Text = "课时";
                    break;

                case 3:
                    list.Add("小时");
                    this.labUnit.Text = "小时";
                    break;
            }
            list.Add("人次");
            list.Add("课时费");
            foreach (string str in list)
            {
                ListItem item = new ListItem();
                item.Text = str;
                item.Value = str;
                item.Selected = true;
                this.cblColumn.Items.Add(item);
            }
        }

        /// <summary>
        /// Uses the same trimming and sorting steps as the display binding, but draws no chart.
        /// Columns absent from the checkbox list are never removed, because FindByValue returns
        /// null for them. Returns a copy of the view in sorted order.
        /// </summary>
        private DataSet Bind(DataTable dt, string Sort)
        {
            this.GridView1.Columns.Clear();
            List<string> list = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string columnName = dt.Columns[i].ColumnName;
                ListItem item = this.cblColumn.Items.FindByValue(columnName);
                if ((item != null) && !item.Selected)
                {
                    list.Add(columnName);
                }
            }
            foreach (string str2 in list)
            {
                dt.Columns.Remove(str2);
            }
            dt.AcceptChanges();
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                BoundField field = new BoundField();
                field.HeaderText = dt.Columns[j].ColumnName;
                field.DataField = dt.Columns[j].ColumnName;
                field.SortExpression = dt.Columns[j].ColumnName;
                if (dt.Columns[j].DataType.Name == "Decimal")
                {
                    field.DataFormatString = "{0:f2}";
                }
                this.GridView1.Columns.Add(field);
            }
            DataView defaultView = dt.DefaultView;
            // Each call flips the direction, starting at ASC, including the unsorted call from
            // btnAcc. That call shifts which direction the next header click gets.
            if (this.ViewState["by"] is string)
            {
                if (this.ViewState["by"].ToString() == "DESC")
                {
                    this.ViewState["by"] = "ASC";
                }
                else
                {
                    this.ViewState["by"] = "DESC";
                }
            }
            else
            {
                this.ViewState["by"] = "ASC";
            }
            if (Sort != "")
            {
                defaultView.Sort = Sort + " " + this.ViewState["by"];
            }
            this.GridView1.DataSource = defaultView;
            this.GridView1.DataBind();
            DataSet set = new DataSet();
            set.Tables.Add(defaultView.ToTable());
            return set;
        }

        /// <summary>
        /// Rebuilding resets every column to checked and relabels the unit. The grid is not rebound
        /// until the next query or sort.
        /// </summary>
        protected void ddlUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.CreateColumns(int.Parse(this.ddlUnit.SelectedValue));
        }

        public string data_temp_filename
        {
            get
            {
                return string.Format("dsEasyAnalyzer_02_{0}.tmp", this.UserInfo.UserID);
            }
        }

        /// <summary>
        /// Binds a copy so Bind's column removal leaves the cached table whole. It then saves the
        /// full table sorted the same way, so a later export keeps this order.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            DataSet ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                this.Bind(ds.Tables[0].Copy(), e.SortExpression);
                DataView full = ds.Tables[0].DefaultView;
                full.Sort = e.SortExpression + " " + this.ViewState["by"];
                DataSet set = new DataSet();
                set.Tables.Add(full.ToTable());
                Data2File.Write(set, this.data_temp_filename);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            base.CallPurviewGroup(PurviewGroup.行政管理权限);
            base.CallPurview(Purviews.行政_决策者_超级分析器);
            swq.JScript.wpCalendar();
            // Opens the client-side calendar whenever either date box gets focus.
            this.tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Runs on the first load only: it fills the schools, defaults the range to the current
            // month and builds columns for ddlUnit's initial unit. On postbacks, the user's
            // entries are kept.
            if (!this.IsPostBack)
            {
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                this.ddlSchool.DataBind();
                DateTime time = cDateTime.Now;
                this.tbxStartDate.Text = new DateTime(time.Year, time.Month, 1).ToString("d");
                this.tbxEndDate.Text = new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month)).ToString("d");
                this.CreateColumns(int.Parse(this.ddlUnit.SelectedValue));
            }
        }
    }
}
