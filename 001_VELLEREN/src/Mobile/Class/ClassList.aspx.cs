/*
 * Mobile search-and-list page for classes. Filters travel in the query string: btnSelect_Click
 * gathers the form values into URL parameters and hands them to UrlParameters.Go, and the
 * first-load branch of Page_Load reads the same names back into the controls before Bind queries
 * one 10-row page. Cookies remember the order mode and the state filter, with query-string values
 * applied after them. Repeater rows disable their edit and delete links by permission, and a
 * postback raised by a delete link is checked against the delete permission in ValidatePurview.
 */
using System;
using System.Data;
using static VELLEREN.swq;

namespace VELLEREN.Mobile.Class
{
    public partial class ClassList : VELLEREN.m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览);

            // Runs on every request before event handlers, so the delete permission is checked
            // before repBlock_ItemCommand deletes anything.
            ValidatePurview();

            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            col_Header1.SelectedModule = User_Col.Module.jiaowu;

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
                // With FilterUsers set, only users matching IsTeacher=1 are offered as teachers.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, FilterUsers ? "IsTeacher=1" : "", " ");
                
                ddlSchool.DataBind();
                ddlCourseType.DataBind();
                ddlTeacher.DataBind();

                if (Request.QueryString["ClassID"] != null)
                {
                    tbxClassID.Text = Request.QueryString["ClassID"];
                }
                if (Request.QueryString["ClassName"] != null)
                {
                    tbxClassName.Text = Request.QueryString["ClassName"];
                }
                // The order cookie is applied first and then replaced by OrderMode from the query
                // string when present; the state cookie is likewise followed by StateID further
                // down.
                if (Request.Cookies["ClassList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                if (Request.Cookies["ClassList_State"] != null)
                {
                    swq.Web.Selected(ddlState, Request.Cookies["ClassList_State"].Value);
                }

                // The school from the URL is applied only while the drop-down is enabled.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
                // Calling the handler directly reloads ddlCourse for the chosen course type, so
                // the CourseID selection below has the matching items to pick from.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());

                swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
                swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                swq.Web.Selected(ddlState, Request.QueryString["StateID"]);
                if (Request.QueryString["StartDate"] != null)
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (Request.QueryString["EndDate"] != null)
                {
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }
                Bind();
            }
        }

        /// <summary>
        /// Most filters come from the query string rather than the controls; only school, state and
        /// order are read from the drop-downs. A missing ClassType becomes -1 before GetInt, and
        /// the state and order values go through int.Parse, so their selected values must be
        /// integers.
        /// </summary>
        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 10;
            vr.AllShow = false;
            vr.Mobile = true;

            repBlock.DataSource = db.Class.GetClass(vr,
            swq.Tools.GetInt(ddlSchool.SelectedValue),
            swq.Tools.GetInt(Request.QueryString["TeacherID"]),
            swq.Tools.GetInt(Request.QueryString["ClassID"]),
            Request.QueryString["ClassName"],

            swq.Tools.GetInt(Request.QueryString["CourseTypeID"]),
            swq.Tools.GetInt(Request.QueryString["CourseID"]),
            swq.Tools.GetInt(Request.QueryString["ClassType"] ?? "-1"),

            Request.QueryString["StartDate"],
            Request.QueryString["EndDate"],
            int.Parse(ddlState.SelectedValue),
            int.Parse(ddlOrderMode.SelectedValue)
    );
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(vr);
        }

        /// <summary>
        /// Reads the form field named by postEventSourceID to find which control raised the
        /// postback; any control ID containing lbnDelete triggers the delete permission check.
        /// </summary>
        private void ValidatePurview()
        {
            if (!string.IsNullOrEmpty(Request.Form[postEventSourceID]))
            {
                string etarget = Request.Form[postEventSourceID];
                if (etarget.IndexOf("lbnDelete") != -1)
                {
                    CallPurview(Purviews.教务_教务_班级删除);
                }
            }
        }


        #region GridView事件

        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// Collects every filter into URL parameters and passes them to Go; a teacher value of "0"
        /// is left out, and the state choice is saved in a cookie that expires at
        /// DateTime.MaxValue.
        /// </summary>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters par = new UrlParameters();

            if (ddlSchool.SelectedItem != null)
            {
                par.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            par.Add("ClassName", tbxClassName.Text);
            par.Add("ClassID", tbxClassID.Text);
            if (ddlCourseType.SelectedItem != null)
            {
                par.Add("CourseTypeID", ddlCourseType.SelectedItem.Value);
            }
            if (ddlCourse.SelectedItem != null)
            {
                par.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            if (ddlTeacher.SelectedValue != "0")
            {
                par.Add("TeacherID", ddlTeacher.SelectedValue);
            }
            par.Add("ClassType", ddlClassType.SelectedValue);
            par.Add("StartDate", tbxStartDate.Text);
            par.Add("EndDate", tbxEndDate.Text);
            if (ddlState.SelectedItem != null)
            {
                par.Add("StateID", ddlState.SelectedItem.Value);
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                par.Add("OrderMode",ddlOrderMode.SelectedItem.Value);
            }
            Response.Cookies["ClassList_State"].Value = ddlState.SelectedValue;
            Response.Cookies["ClassList_State"].Expires = DateTime.MaxValue;

            par.Go();
        }
        #endregion

        /// <summary>
        /// Course type "0" lists all courses; any other value filters them with a CourseTypeID
        /// expression built from the selected value.
        /// </summary>
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", " ");
            }
            else
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "CourseTypeID=" + ddlCourseType.SelectedValue, " ");
            }
            ddlCourse.DataBind();
        }

        /// <summary>
        /// Saves the new order in a cookie and rebinds at once, keeping the other filters taken
        /// from the current query string.
        /// </summary>
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            Response.Cookies["ClassList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["ClassList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }

        protected void repBlock_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            // Both permissions are looked up again for every repeater item.
            bool EditRight = IsPurview(Purviews.教务_教务_班级编辑);
            bool DeleteRight = IsPurview(Purviews.教务_教务_班级删除);
            if (!EditRight)
            {
                System.Web.UI.WebControls.HyperLink hlkEdit = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("hlkEdit");
                hlkEdit.Enabled = false;
            }
            if (!DeleteRight)
            {
                System.Web.UI.WebControls.LinkButton lbnDelete = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnDelete");
                lbnDelete.Enabled = false;
                // Clearing OnClientClick removes whatever client script the markup attached to the
                // disabled delete link.
                lbnDelete.OnClientClick = "";
            }
        }

        protected void repBlock_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            // Deletes the class named by the command argument, rebinds the current page and writes
            // a delete entry to the system log.
            if (e.CommandName == "Delete")
            {
                int ClassID = Convert.ToInt32(e.CommandArgument);
                db.Class.DeleteClassTran(ClassID);
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
    }
}
