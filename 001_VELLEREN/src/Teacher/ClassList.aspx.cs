/*
 * Lists the signed-in teacher's classes in a paged grid, with filters for school, course type,
 * course, class number and name, class type, dates, state and sort order. On first load, Page_Load
 * fills the lists and restores the filter controls from the query string and from the
 * ClassList_Order and ClassList_State cookies, then calls Bind. Bind reads most filters from the
 * query string, not from the controls. For that reason btnSelect_Click writes the control values
 * into URL parameters under the same names and calls Go. Only the school, state and order
 * dropdowns are read directly.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Teacher
{
    public class ClassList : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlCourseType;
        protected DropDownList ddlCourse;
        protected TextBox tbxClassID;
        protected TextBox tbxClassName;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected DropDownList ddlClassType;
        protected DropDownList ddlState;
        protected Button btnSelect;
        protected DropDownList ddlOrderMode;
        protected GridView GridView1;
        protected Literal litPagerButton;

       protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission calls run on every request, postbacks included, before any data is
            // loaded.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);

            swq.JScript.wpCalendar();
            
            // The onfocus handler calls showCalendar, which comes from the script registered by
            // wpCalendar, so focusing either date box opens the picker.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                     
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
                       

                ddlSchool.DataBind();
                ddlCourseType.DataBind();


                if (Request.QueryString["ClassID"] != null)
                    tbxClassID.Text = Request.QueryString["ClassID"];

                if (Request.QueryString["ClassName"] != null)
                    tbxClassName.Text = Request.QueryString["ClassName"];

                // The saved sort order is applied first, so an OrderMode query value selected next
                // takes precedence over the cookie.
                if (Request.Cookies["ClassList_Order"] != null)
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassList_Order"].Value);

                if (Request.QueryString["OrderMode"] != null)
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);

                // The saved state is applied before the StateID query value at the end of this
                // block, which can override it.
                if (Request.Cookies["ClassList_State"] != null)
                    swq.Web.Selected(ddlState, Request.Cookies["ClassList_State"].Value);

               
                // School is preselected only when the list is enabled.
                if (ddlSchool.Enabled)
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
                // The handler is called by hand to fill ddlCourse for the chosen course type; it
                // must run before CourseID is selected below, or ddlCourse would still be empty.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
                
                swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
                swq.Web.Selected(ddlState, Request.QueryString["StateID"]);                

                if (Request.QueryString["StartDate"] != null)
                    tbxStartDate.Text = Request.QueryString["StartDate"];

                if (Request.QueryString["EndDate"] != null)
                    tbxEndDate.Text = Request.QueryString["EndDate"];

                Bind();
            }
        }
       #region 绑定数据
       private void Bind()
       {
           // Twenty rows per page and AllShow false; record goes to GetClass and then to
           // PagerButton, which builds the pager text from it.
           VirtualRecord record = new VirtualRecord();
           record.PageSize= 20;
           record.AllShow = false;

           // The teacher is always the signed-in user, and ClassType falls back to "-1" when
           // absent. ddlState and ddlOrderMode values pass through int.Parse, so both lists must
           // hold numeric values.
           GridView1.DataSource = db.Class.GetClass(record,swq.Tools.GetInt(ddlSchool.SelectedValue), //校区
               UserInfo.UserID, //教师
               swq.Tools.GetInt(Request.QueryString["ClassID"]), //班号
               Request.QueryString["ClassName"], //班名
               swq.Tools.GetInt(Request.QueryString["CourseTypeID"]), //科目系列
               swq.Tools.GetInt(Request.QueryString["CourseID"]), //科目
               swq.Tools.GetInt(Request.QueryString["ClassType"] ?? "-1"), //班级类型
               Request.QueryString["StartDate"], //开班日期
               Request.QueryString["EndDate"],
               int.Parse(ddlState.SelectedValue), int.Parse(ddlOrderMode.SelectedValue));
           GridView1.DataBind();

           litPagerButton.Text = VELLEREN.Pager.PagerButton(record);    
       }
       #endregion

       protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

       protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters uparam = new UrlParameters();
            // Parameters from null-checked lists are added only when an item is selected;
            // ClassType, the name, number and dates are always added, even when empty.
            if (ddlSchool.SelectedItem != null)
                uparam.Add("SchoolID", ddlSchool.SelectedItem.Value);

            uparam.Add("ClassName", tbxClassName.Text);
            uparam.Add("ClassID", tbxClassID.Text);

            if (ddlCourseType.SelectedItem != null)
                uparam.Add("CourseTypeID", ddlCourseType.SelectedItem.Value);

            if (ddlCourse.SelectedItem != null)
                uparam.Add("CourseID", ddlCourse.SelectedItem.Value);

            uparam.Add("ClassType", ddlClassType.SelectedValue);
            uparam.Add("StartDate", tbxStartDate.Text);
            uparam.Add("EndDate", tbxEndDate.Text);

            if (ddlState.SelectedItem != null)
                uparam.Add("StateID", ddlState.SelectedItem.Value);

            if (ddlOrderMode.SelectedItem != null)
                uparam.Add("OrderMode", ddlOrderMode.SelectedItem.Value);

            // An Expires of DateTime.MaxValue keeps the state cookie, so the next first load
            // restores it.
            Response.Cookies["ClassList_State"].Value = ddlState.SelectedValue;
            Response.Cookies["ClassList_State"].Expires = DateTime.MaxValue;

            uparam.Go();
        }
       protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
       {
           // A course type value of "0" passes an empty filter, so courses are not limited by
           // type; any other value filters on CourseTypeID.
           if (ddlCourseType.SelectedValue == "0")
               ddlCourse.DataSource = swq.Cache.FillSchoolCourses (UserInfo, "", " ");
           else
               ddlCourse.DataSource =swq.Cache.FillSchoolCourses (UserInfo, "CourseTypeID=" + ddlCourseType.SelectedValue, " ");

           ddlCourse.DataBind();
       }
       protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
       {
           // Unlike the search button, a sort change rebinds at once on this postback, and the
           // other filters still come from the current query string. The choice is kept in the
           // ClassList_Order cookie for later first loads.
           Response.Cookies["ClassList_Order"].Value = ddlOrderMode.SelectedValue;
           Response.Cookies["ClassList_Order"].Expires = DateTime.MaxValue;

           Bind();
       }
    }


}
