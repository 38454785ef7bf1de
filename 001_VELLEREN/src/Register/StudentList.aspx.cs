/*
 * Shows a paged, filterable student list whose filters travel in the query string. The search
 * button turns the form's inputs into URL parameters, and the first load of the resulting request
 * restores the dropdowns from those parameters and binds. The module decides which purviews are
 * required, the page title and, for finance, which columns show. Row binding shows or hides edit
 * and delete buttons per record permission, deletion removes the student and logs it, and the
 * chosen sort order is kept in a cookie.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;
using swq = VELLEREN.swq;
using pi = VELLEREN.pi;
using db = VELLEREN.db;

namespace VELLEREN.Register
{
    public class StudentList : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.TextBox tbxSignInID;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;
        protected global::System.Web.UI.WebControls.TextBox tbxTel;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.DropDownList ddlConsultant;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::System.Web.UI.WebControls.HyperLink hlkWX;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The script hides the element with id liAll when swq.wx is 0; the value is written
            // into the script as text.
            swq.JScript.AddStartupJs("_mt_wx", "var _mt_wx = " + swq.wx + "; if(_mt_wx == 0) document.getElementById(\"liAll\").style.display = 'none';");
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员报名查询);
                    this.Title = "学员列表-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    this.Title = "学员列表-财务";
                    // The last two grid columns are hidden in the finance module. They are counted
                    // from the end, so the rule still targets them if columns are added before
                    // them.
                    this.GridView1.Columns[GridView1.Columns.Count - 1].Visible = false;
                    this.GridView1.Columns[GridView1.Columns.Count - 2].Visible = false;
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员报名查询);
                    this.Title = "学员列表-客服";
                    break;
            }
            if (!IsPostBack)
            {
                // Dropdowns are filled only on the first load; later postbacks keep their items
                // and selections from view state.
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                this.ddlUser.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, "", " ");
                this.ddlUser.DataBind();

                // When private student lists are on and the user belongs to a school (SchoolID >
                // 0), the user filter is locked on the user.
                if (swq.PrivateStudentList && this.UserInfo.SchoolID > 0)
                {
                    swq.Web.Selected(this.ddlUser, this.UserInfo.UserID);
                    this.ddlUser.Enabled = false;
                }
                else
                {
                    this.ddlUser.SelectedIndex = 0;
                    this.ddlUser.Enabled = true;
                }

                this.ddlConsultant.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, "", " ");
                this.ddlConsultant.DataBind();
                this.hlkWX.DataBind();
                // The order cookie is applied first and the OrderMode query value second, so a
                // value in the URL wins over the stored preference.
                if (Request.Cookies["StudentList_Order"] != null)
                {
                    swq.Web.Selected(this.ddlOrderMode, Request.Cookies["StudentList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(this.ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                // Query values are applied only to enabled dropdowns. While the user filter is
                // locked above, a UserID in the URL cannot change it.
                if (this.ddlSchool.Enabled && !string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                {
                    swq.Web.Selected(this.ddlSchool, Request.QueryString["SchoolID"]);
                }

                if (this.ddlUser.Enabled && !string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    swq.Web.Selected(this.ddlUser, Request.QueryString["UserID"]);
                }
                // The consultant filter has no lock, so its query value is applied whenever
                // present.
                swq.Web.Selected(this.ddlConsultant, Request.QueryString["ConsultantID"]);
                Bind();
            }
        }

        private void Bind()
        {
            // The page size is 18 rows. The same pager object is later turned into the page links,
            // so GetStudent receives it before PagerButton runs.
            VirtualRecord pager = new VirtualRecord();
            pager.PageSize = 18;
            pager.AllShow = false;
            // Dropdown filters come from the controls, but the name, ID, phone and sign-in filters
            // come from the query string. Typed search text therefore reaches the query only after
            // btnSelect redirects. int.Parse on the order value throws if it is not numeric.
            this.GridView1.DataSource = db.Student.GetStudent(pager
                , swq.Tools.GetInt(this.ddlSchool.SelectedValue), swq.Tools.GetInt(this.ddlUser.SelectedValue), swq.Tools.GetInt(this.ddlConsultant.SelectedValue), 0
                , Request.QueryString["StudentName"], swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["Tel"], Request.QueryString["SignInID"], int.Parse(this.ddlOrderMode.SelectedValue));
            this.GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(pager);
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Empty text boxes are left out, while dropdowns are added whenever an item is
            // selected, so the URL always carries the current dropdown state.
            UrlParameters u = new UrlParameters();
            if (this.ddlSchool.SelectedItem != null)
            {
                u.Add("SchoolID", this.ddlSchool.SelectedItem.Value);
            }
            if (this.tbxStudentID.Text.Trim() != "")
            {
                u.Add("StudentID", this.tbxStudentID.Text.Trim());
            }
            if (this.tbxStudentName.Text.Trim() != "")
            {
                u.Add("StudentName", this.tbxStudentName.Text.Trim());
            }
            if (this.ddlUser.SelectedItem != null)
            {
                u.Add("UserID", this.ddlUser.SelectedItem.Value);
            }
            if (this.tbxTel.Text.Trim() != "")
            {
                u.Add("Tel", this.tbxTel.Text.Trim());
            }
            if (this.tbxSignInID.Text.Trim() != "")
            {
                u.Add("SignInID", this.tbxSignInID.Text.Trim());
            }
            if (this.ddlConsultant.SelectedItem != null)
            {
                u.Add("ConsultantID", this.ddlConsultant.SelectedItem.Value);
            }
            if (this.ddlOrderMode.SelectedItem != null)
            {
                u.Add("OrderMode", this.ddlOrderMode.SelectedItem.Value);
            }

            // module is copied from the current URL so the next request keeps the same module,
            // title and purview checks.
            u.Add("module", Request.QueryString["module"]);

            // The search itself runs on the request that follows, because Bind reads its text
            // filters from the query string.
            u.Go();
        }

        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The Affairs module checks only the record's school and passes null for the time,
            // while the other modules check owner, school and insert time.
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.PurviewKeyClass data = db.PurviewKey.GetPurviewKeyData(id, KeyName.StudentID);
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                    CallPurview(0, data.SchoolID, null, Purviews.教务_教务_学员报名删除);
                    break;
                default:
                    CallPurview(data.UserID, data.SchoolID, data.InsertTime);
                    break;
            }

            // The name is read before the student is deleted so the log can still include it. The
            // grid is rebound and the entry written right after the delete call, whose result is
            // not checked here.
            string stuName = db.GetValue("Student", "StudentName", "StudentID", id).ToString();
            db.Student.DeleteStudentTran(id);
            Bind();

            string strLog = string.Format("<员工>于<日期>删除了学员{0}学号{1}。", stuName, id);
            swq.Web.InsertSysLog(strLog, true, UserEvent.Delete);
        }

        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                // spanBox is hidden only when SMS is off and swq.wx is 0; either feature on keeps
                // it visible.
                if (!swq.SMSState && swq.wx == 0)
                {
                    e.Row.FindControl("spanBox").Visible = false;
                }

                DataRowView drv = (DataRowView)e.Row.DataItem;
                int userid = (int)drv["UserID"];
                int schoolid = (int)drv["SchoolID"];
                DateTime insertTime = (DateTime)drv["InsertTime"];
                int stuid = (int)drv["StudentID"];
                // In Affairs, the edit and delete rights are checked separately against their own
                // purviews; elsewhere one ownership check decides both.
                bool editPurview = false, deletePurview = false;
                switch (ModuleType)
                {
                    case ModuleType.Affairs:
                        editPurview = IsPurview(0, schoolid, insertTime, Purviews.教务_教务_学员报名编辑);
                        deletePurview = IsPurview(0, schoolid, insertTime, Purviews.教务_教务_学员报名删除);
                        break;
                    default:
                        editPurview = IsPurview(userid, schoolid, insertTime);
                        deletePurview = editPurview;
                        break;
                }
                swq.Web.VisualButtons(e.Row, editPurview, deletePurview);
            }
        }
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting Expires to DateTime.MaxValue makes the cookie persistent, so the choice is
            // reapplied on a later first load, as read above.
            Response.Cookies["StudentList_Order"].Value = this.ddlOrderMode.SelectedValue;
            Response.Cookies["StudentList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }

        public string modulePath = "";
        /// <summary>
        /// The parameter hides the public modulePath field. Only {0} and {2} appear in the format,
        /// so the link carries the student ID and the current path and query. The result is an
        /// onclick script that asks the frame two levels up to open the link.
        /// </summary>
        public string url(string modulePath, int StudentID)
        {
            string link = swq.SystemVirtualPath + string.Format(modulePath + "Register/AddStudent.aspx?studentid={0}&GetURL={2}", StudentID, this.ModuleType, swq.Web.PathAndQuery());

            return string.Format("parent.parent.onClickLink(this, '{0}');", link);

        }
    }
}
