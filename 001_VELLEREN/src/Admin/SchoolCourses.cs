/*
 * Shows, for one school, the courses named in its Courses field in a grid, optionally narrowed by
 * course type. Page_Load reads the school row, points the back link at the GetURL query value once
 * LocalUrl has vetted it, and restores the type filter. Bind then has bind build the WHERE clause
 * and run it through Pager.accRecord with all rows shown. Searching reloads the page with new
 * query values, and btnAdd opens SchoolAddCourses with the current path.
 */
using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace VELLEREN.Admin
{
    public partial class SchoolCourses : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_校区管理);
            if (!IsPostBack)
            {
                // SchoolID must be present, numeric and match a School row, or int.Parse or
                // Rows[0] throws.
                int SchoolID = int.Parse(Request.QueryString["SchoolID"]);

                DataTable dt = db.School.GetSchool(SchoolID);
                this.labSchoolName.Text = dt.Rows[0]["SchoolName"].ToString();
                string Courses = dt.Rows[0]["Courses"].ToString() ?? "";

                // A GetURL value that LocalUrl refuses leaves the back link with an empty URL.
                hlkUp.NavigateUrl = LocalUrl(Request.QueryString["GetURL"]);
                hlkUp.DataBind();

                this.ddlCourseType.DataBind();

                swq.Web.Selected(this.ddlCourseType, Request.QueryString["CourseTypeID"]);

                Bind(Courses);
            }
        }

        /// <summary>
        /// Returns null or empty input unchanged. check is the URL with every character at or below
        /// space removed, so "\t//host" is tested as "//host". An absolute URI is kept only when it
        /// is http or https on the request's host, compared case-insensitively.
        /// </summary>
        private string LocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in url)
            {
                if (c > ' ') sb.Append(c);
            }
            string check = sb.ToString();

            Uri uri;
            if (!Uri.TryCreate(url.Trim(), UriKind.RelativeOrAbsolute, out uri)) return string.Empty;

            if (uri.IsAbsoluteUri)
            {
                if ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return url;
                }
                return string.Empty;
            }

            // Relative values starting with "//", "/\" or "\" are refused. A colon before the
            // first '/', '?' or '#' is refused too, so "a:b/c" returns empty while
            // "list.aspx?t=1:2" is kept.
            if (check.StartsWith("//") || check.StartsWith("/\\") || check.StartsWith("\\")) return string.Empty;
            int colon = check.IndexOf(':');
            int sep = check.IndexOfAny(new char[] { '/', '?', '#' });
            if (colon >= 0 && (sep < 0 || colon < sep)) return string.Empty;

            return url;
        }

        private void Bind(string Courses)
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            GridView1.DataSource = bind(record, swq.Tools.GetInt(Request.QueryString["CourseTypeID"]), Courses);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int courseTypeID, string Courses)
        {
            // If StrIntArray rejects Courses, the value is cleared and no CourseID condition is
            // added.
            if (!swq.Tools.StrIntArray(Courses)) Courses = "";


            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;

                string sWhere = null;

                if (courseTypeID > 0)
                {
                    sWhere += swq.Data.And(sWhere) + "Course.CourseTypeID = @CourseTypeID";
                    // OleDb binds parameters by position, not by name, so any later parameter must
                    // be added in the order its placeholder appears in the SQL.
                    cm.Parameters.Add("@CourseTypeID", OleDbType.Integer).Value = courseTypeID;
                }

                if (!string.IsNullOrEmpty(Courses))
                {
                    // The ID list goes into the SQL text as is, so it must keep passing the
                    // StrIntArray check above.
                    sWhere += swq.Data.And(sWhere) + "Course.CourseID in (" + Courses + ")";
                }

                if (!swq.LockedVisible)
                {
                    sWhere += swq.Data.And(sWhere) + "Course.LockState = 1";
                }

                // sWhere stays null only when no condition was added, and then no WHERE keyword is
                // written.
                cm.CommandText = "Select Course.* from Course " + (sWhere == null ? "" : " where " + sWhere) + " order by Orders asc";

                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int CourseTypeID = (int)drv["CourseTypeID"];
                //禁用课程
                Label labCourseTypeName = (Label)e.Row.FindControl("labCourseTypeName");
                // Rows.Find needs a primary key on the cached course-type table; a type that is
                // missing from that table greys out the label.
                if (swq.Cache.GetCourseType().Rows.Find(CourseTypeID) == null)
                {
                    if (labCourseTypeName != null)
                    {
                        labCourseTypeName.Enabled = false;
                        labCourseTypeName.ForeColor = System.Drawing.ColorTranslator.FromHtml("#c0c0c0");
                        labCourseTypeName.ToolTip = "已禁用的课程分类";
                    }
                }

            }
            // RowState is compared for exact values, which covers edit rows with or without the
            // alternate flag.
            if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))// 编辑状态 
            {
                DropDownList ddlUnit = (DropDownList)e.Row.FindControl("ddlUnit");
                DropDownList ddlTermUnit = (DropDownList)e.Row.FindControl("ddlTermUnit");
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int CourseTypeID = (int)drv["CourseTypeID"];

                DropDownList ddlCourseType2 = (DropDownList)e.Row.FindControl("ddlCourseType");
                swq.Web.Selected(ddlCourseType2, CourseTypeID);
            }
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("CourseTypeID", ddlCourseType.SelectedValue);
            up.Add("SchoolID", Request.QueryString["SchoolID"]);
            up.Go();
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Response.Redirect("SchoolAddCourses.aspx?SchoolID=" + Request.QueryString["SchoolID"] + "&GetUrl=" + swq.Web.PathAndQuery());
        }
    }
}
