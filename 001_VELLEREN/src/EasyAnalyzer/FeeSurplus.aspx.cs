/*
 * Shows a fee-surplus report from TeacherLessons.Get05(1) as a grid plus a chart, with column
 * selection, sorting and Excel export. The query result is saved to a per-user temp file. Later
 * postbacks (sort, chart-type change, export) read that file back instead of querying again, and
 * are gated by the ViewState "loadxml" flag set after the first query. Bind drops unchecked
 * columns, builds grid columns, toggles the sort direction kept in ViewState["by"], draws the
 * chart and binds the grid. Page_Load fills the column checkbox list only on the first request, so
 * the user's choices survive postbacks.
 */
namespace VELLEREN.EasyAnalyzer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Web.UI;
    using System.Web.UI.DataVisualization.Charting;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class FeeSurplus : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected CheckBoxList cblColumn;
        protected Button Button1;
        protected Button btnExportExcel;
        protected Panel Panel1;
        protected DropDownList ddlChartType;
        protected Chart Chart1;
        protected GridView GridView1;

        /// <summary>
        /// Runs the query and makes its result the page's working data for all later postbacks.
        /// </summary>
        protected void btnAcc_Click(object sender, EventArgs e)
        {
            DataTable dataTable = null;
            dataTable = db.EasyAnalyzer.TeacherLessons.Get05(1);
            DataSet data = dataTable.DataSet;
            // Written before Bind because Bind removes unchecked columns from this same table in
            // place. The file is what sorting, chart-type change and export read later.
            Data2File.Write(data, this.data_temp_filename);
            if (data != null)
            {
                this.Bind(data.Tables[0], "", int.Parse(this.ddlChartType.SelectedValue));
            }
            // Marks that the temp file holds this user's data; export and chart-type change do
            // nothing until this is set.
            this.ViewState["loadxml"] = true;
        }

        /// <summary>
        /// Adds one point to Series1 per row, using ChartText as the axis and legend label and
        /// ChartValue as the Y value. A table lacking either column leaves the chart untouched.
        /// </summary>
        private void Chart(DataTable dt, int chartType)
        {
            if (dt.Columns.Contains("ChartText") && dt.Columns.Contains("ChartValue"))
            {
                List<Color> aryColor = swq.Tools.GetColor();
                string title = "";
                this.Chart1.Titles.Add(title);
                this.Chart1.Series["Series1"].ChartType = (SeriesChartType) chartType;
                // 0x11 is SeriesChartType.Pie. Pie slices show percentages and a legend, while
                // other types show raw values with the legend hidden.
                if (chartType == 0x11)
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
                // Interval 1 asks for a label under every category, and the font shrinks when
                // labels crowd.
                this.Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1.0;
                this.Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
                this.Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
                int num = 0;
                object obj2 = dt.Compute("sum(ChartValue)", "");
                decimal num2 = swq.Tools.GetDecimal(obj2);
                foreach (DataRow row in dt.Rows)
                {
                    DataPoint point = new DataPoint();
                    point.AxisLabel = row["ChartText"].ToString();
                    point.BorderWidth = 0;
                    point.IsValueShownAsLabel = true;
                    // Cycles the palette: with 10 colours, the 11th row has num 10, which wraps to
                    // 0 and reuses the first colour. Since num grows by one per row, a single
                    // subtraction is enough.
                    if (num >= aryColor.Count)
                    {
                        num -= aryColor.Count;
                    }
                    // Pie slices get no explicit colour, so the chart's own palette applies to
                    // them.
                    if (chartType != 0x11)
                    {
                        point.Color = aryColor[num];
                    }
                    point.YValues.SetValue(Convert.ToDouble(row["ChartValue"]), 0);
                    point.LegendText = row["ChartText"].ToString();
                    this.Chart1.Series["Series1"].Points.Add(point);
                    num++;
                }
            }
        }

        /// <summary>
        /// Per-user name for the cached result, e.g. user 42 gives dsEasyAnalyzer_03_42.tmp. The
        /// _03_ part keeps it apart from the _02_ file of the teacher-count page for the same user.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("dsEasyAnalyzer_03_{0}.tmp", this.UserInfo.UserID);
            }
        }

        /// <summary>
        /// Lists the eight report columns, all checked. Each Value equals the column name, so Bind
        /// and export can match DataTable columns with FindByValue.
        /// </summary>
        private void CreateColumns(int Unit)
        {
            this.cblColumn.Items.Clear();
            List<string> list = new List<string>();
            list.Add("校区编号");
            list.Add("校区名称");
            list.Add("总课时");
            list.Add("已上课时");
            list.Add("剩余课时");
            list.Add("总学费");
            list.Add("消耗学费");
            list.Add("剩余学费");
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
        /// Shapes dt for display and binds both grid and chart. Columns not in the checkbox list,
        /// such as ChartText and ChartValue, are never removed, because FindByValue returns null
        /// for them. Returns a new DataSet holding a copy of the view in its sorted order.
        /// </summary>
        private DataSet Bind(DataTable dt, string Sort, int ChartType)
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
            // Removal waits until the scan ends, since removing inside the index loop would shift
            // later columns past the loop index.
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
                // Decimal columns show two decimals, e.g. 1234.5 renders as 1234.50.
                if (dt.Columns[j].DataType.Name == "Decimal")
                {
                    field.DataFormatString = "{0:f2}";
                }
                this.GridView1.Columns.Add(field);
            }
            DataView defaultView = dt.DefaultView;
            // Every call flips the stored direction, starting at ASC, including calls with no
            // Sort. A column clicked twice sorts ascending then descending, but a chart-type
            // change in between also flips it.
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
            // An empty Sort keeps the table's row order; after a header click, that is the order
            // GridView1_Sorting saved to the file.
            if (Sort != "")
            {
                defaultView.Sort = Sort + " " + this.ViewState["by"];
            }
            // The chart receives the table before the grid fields are trimmed, so it still sees
            // ChartText and ChartValue.
            this.Chart(dt, ChartType);
            this.GridView1.DataSource = defaultView;
            DataControlField field2 = null;
            DataControlField field3 = null;
            // The chart columns are taken out of the grid after its fields are built but before
            // DataBind, so they feed the chart without appearing in the grid.
            foreach (DataControlField field4 in this.GridView1.Columns)
            {
                if (field4.HeaderText == "ChartText")
                {
                    field2 = field4;
                }
                if (field4.HeaderText == "ChartValue")
                {
                    field3 = field4;
                }
            }
            if (field2 != null)
            {
                this.GridView1.Columns.Remove(field2);
            }
            if (field3 != null)
            {
                this.GridView1.Columns.Remove(field3);
            }
            this.GridView1.DataBind();
            DataSet set = new DataSet();
            set.Tables.Add(defaultView.ToTable());
            return set;
        }

        /// <summary>
        /// Exports the cached full result rather than the grid, dropping whatever columns are
        /// unchecked at the moment of export.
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
        /// Redraws grid and chart from the cached file with the newly picked chart type, without
        /// querying again.
        /// </summary>
        protected void ddlChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ViewState["loadxml"] is bool)
            {
                DataSet ds = Data2File.Read(this.data_temp_filename);
                if (ds != null)
                {
                    DataSet set = this.Bind(ds.Tables[0], "", int.Parse(this.ddlChartType.SelectedValue));
                }
            }
        }

        private static Color GetColor()
        {
            Random random = new Random();
            switch (random.Next(1, 22))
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

                case 0x10:
                    return Color.Chocolate;

                case 0x11:
                    return Color.Coral;

                case 0x12:
                    return Color.CornflowerBlue;

                case 0x13:
                    return Color.Cornsilk;

                case 0x14:
                    return Color.Crimson;

                case 0x15:
                    return Color.Cyan;

                case 0x16:
                    return Color.DarkBlue;
            }
            return Color.Azure;
        }

        /// <summary>
        /// Binds a copy so that Bind's column removal leaves ds.Tables[0] whole. It then sorts that
        /// full table in the direction Bind just picked and writes it back, so later export and
        /// chart changes keep this order and all columns.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            DataSet ds = Data2File.Read(this.data_temp_filename);
            if (ds != null)
            {
                this.Bind(ds.Tables[0].Copy(), e.SortExpression, int.Parse(this.ddlChartType.SelectedValue));
                DataView full = ds.Tables[0].DefaultView;
                full.Sort = e.SortExpression + " " + this.ViewState["by"];
                DataSet set = new DataSet();
                set.Tables.Add(full.ToTable());
                Data2File.Write(set, this.data_temp_filename);
            }
        }

        /// <summary>
        /// Permission checks run on every request, before anything else.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            base.CallPurviewGroup(PurviewGroup.行政管理权限);
            base.CallPurview(Purviews.行政_决策者_超级分析器);
            swq.JScript.wpCalendar();
            // Runs on the first load only, so on postbacks the checkbox choices come back from
            // view state instead of being reset.
            if (!this.IsPostBack)
            {
                this.CreateColumns(1);
            }
        }
    }
}
