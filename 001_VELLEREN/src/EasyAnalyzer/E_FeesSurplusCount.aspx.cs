/*
 * Builds a fee and lesson-hour report for a chosen school and class type, lets the user choose
 * which columns to show, sort the grid and export to Excel. A query loads the data, saves it to a
 * per-user temp file and binds it to the grid. Sorting and export read that file again instead of
 * running a new query. The column choice lives in cblColumn and the sort direction in view state,
 * and Bind reads both.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using System.Web.UI.DataVisualization.Charting;
using static VELLEREN.db;
using static VELLEREN.swq;
namespace VELLEREN.EasyAnalyzer
{
    public partial class FeeSurplusCount : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission checks run first on every request, postbacks included.
            CallPurviewGroup(PurviewGroup.行政管理权限);
            CallPurview(Purviews.行政_决策者_超级分析器);

            JScript.wpCalendar();

            if (!IsPostBack)
            {
                // Filling the controls only on the first request keeps the user's selections
                // across postbacks, because view state restores them.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();
                DateTime now = cDateTime.Now;
                CreateColumns(1);
            }
        }

        /// <summary>
        /// Fills the checklist with fifteen fixed column names, all checked. Bind and the export
        /// match these texts against the result's column names, so a result column with no matching
        /// entry is always kept.
        /// </summary>
        void CreateColumns(int Unit)
        {
            cblColumn.Items.Clear();
            List<string> staticFiled = new List<string>() 
            {
                "学号","姓名","课程名称","总课时","退课时","课时单价","消耗课时","消耗学费","剩余课时","剩余学费","开始时间","结束时间","录入员","所属班级","校区名称"
            };

            foreach (string item in staticFiled)
            {
                ListItem ltm = new ListItem();
                ltm.Text = item;
                ltm.Value = item;
                ltm.Selected = true;
                cblColumn.Items.Add(ltm);

            }
        }

        /// <summary>
        /// Drops columns whose checklist entry is unchecked and builds one bound column for each
        /// remaining data column. It then sorts, binds and returns a new DataSet holding the view's
        /// rows in their sorted order.
        /// </summary>
        private DataSet  Bind(DataTable dt, string Sort)
        {
            GridView1.Columns.Clear();
            List<string> removeField = new List<string>();
            // Removals are collected first and done after the loop, because removing columns
            // inside the index loop would shift the columns and skip some.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string txt = dt.Columns[i].ColumnName;
                ListItem item = cblColumn.Items.FindByValue(txt);
                if (item != null)
                {
                    if (!item.Selected) removeField.Add(txt);
                }

            }
            foreach (string item in removeField)
            {
                dt.Columns.Remove(item);
            }
            dt.AcceptChanges();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = dt.Columns[i].ColumnName;
                bf.DataField = dt.Columns[i].ColumnName;
                bf.SortExpression = dt.Columns[i].ColumnName;

                // Decimal columns show two decimal places, e.g. 12.5 displays as 12.50.
                if (dt.Columns[i].DataType.Name == "Decimal")
                {bf.DataFormatString = "{0:f2}";}

                GridView1.Columns.Add(bf);}


            DataView dv = dt.DefaultView;
            // The direction flips on every call, including the unsorted bind after a query. A
            // query sets ASC, so the first header click sorts DESC, the next ASC, and so on.
            if (this.ViewState["by"] is string)
            {if (this.ViewState["by"].ToString() == "DESC") this.ViewState["by"] = "ASC"; else this.ViewState["by"] = "DESC";}
            else {this.ViewState["by"] = "ASC";}


            // An empty sort expression leaves the view in table order.
            if ( Sort != "")
                dv.Sort = Sort + " " + this.ViewState["by"];


            GridView1.DataSource = dv;
            GridView1.DataBind();
            DataSet outDS = new DataSet();
            outDS.Tables.Add(dv.ToTable());

            return outDS;
        }

        protected void btnAcc_Click(object sender, EventArgs e)
        {
     
            DataTable dt = null;
            // Both selected values are parsed as integers, so a non-numeric value throws here.
            dt = db.EasyAnalyzer.TeacherLessons.Get04(int.Parse(ddlSchool.SelectedValue),int.Parse(ddlClassType.SelectedValue));

            // Only the first table of the owning DataSet is bound, but the whole set is saved for
            // sorting and export.
            DataSet ds = dt.DataSet;
            Data2File.Write(ds,data_temp_filename);
            if (ds != null)
            {
                Bind(ds.Tables[0],"");
            }

            // Marks that a query ran, so the export has a temp file to read.
            this.ViewState["loadxml"] = true;
        }

        /// <summary>
        /// The user ID in the name keeps each user's saved result separate.
        /// </summary>
        public string data_temp_filename { get { return string.Format("dsEasyAnalyzer_03_{0}.tmp", UserInfo.UserID); } }
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Without an earlier query in this page's view state, the click does nothing.
            if (this.ViewState["loadxml"] is bool)
            {
                DataSet outDS = Data2File.Read(data_temp_filename);
                if (outDS != null)
                {
                    DataTable dt = outDS.Tables[0];
                    List<string> removeField = new List<string>();
                    // Applies the same column filter as Bind, using the current checklist state.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string txt = dt.Columns[i].ColumnName;
                        ListItem item = cblColumn.Items.FindByValue(txt);
                        if (item != null)
                        {
                            if (!item.Selected) removeField.Add(txt);
                        }

                    }
                    foreach (string item in removeField)
                    {
                        dt.Columns.Remove(item);
                    }
                    dt.AcceptChanges();

                    if (outDS != null)
                    {
                        ExportExcel.CreateExcel(outDS, string.Format("Search_bl_{0}.xls",UserInfo.UserID));
                    }
                }
            }
        }

        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Sorting reads the saved data again instead of querying.
            DataSet outDS = Data2File.Read(data_temp_filename);
            if (outDS != null)
            {
                DataSet outDS2 = Bind(outDS.Tables[0], e.SortExpression);
                // Writing the result back means the file then holds only the columns checked at
                // sort time. A column unchecked before a sort stays out of later sorts and exports
                // until the next query.
                Data2File.Write(outDS2, data_temp_filename);

            }
        }

    }
}
