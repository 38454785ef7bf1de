/*
 * Lists the classes of one course that a student can join, filtered by school, teacher and a date
 * state. The filters travel in the query string: the search button rebuilds the URL, and the first
 * load reads it back to preselect the lists and bind the class repeater. Each repeater row gets
 * enabled or disabled action buttons depending on whether the class still has free places. A
 * notice with a link to the course admin page appears when the school has no class for the course.
 */
#region

using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN.Mobile.User_Col;
using VELLEREN.UserCol;
using System.Data;
using System.Text;
using Rs = VELLEREN.SafeConverter;
#endregion

namespace VELLEREN.Mobile.Affairs
{
  public partial class FoundClass : m.autoUserInfo
  {

    protected void Page_Load(object sender, EventArgs e)
    {
      CallPurviewGroup(PurviewGroup.咨询报名权限);
      CallPurview(Purviews.客服_前台文员_学员选班登记);    
      swq.JScript.wpCalendar();

      if (!IsPostBack)
      {
        ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
        // When swq.FilterUsers is set, only rows with IsTeacher=1 are offered.
        ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.FilterUsers ? "IsTeacher=1" : "", " ");

        ddlSchool.DataBind();
        ddlTeacher.DataBind();
        // The school is preselected from the URL only when the list is enabled.
        if (ddlSchool.Enabled)
        {
          swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
        }
        swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
        swq.Web.Selected(ddlDateFilter, Request.QueryString["State"]);
        labCourseName.Text = db.GetValue("Course", "CourseName", "CourseID", Int32.Parse(Request.QueryString["ProductID"])).ToString();
        // Bind must come after the lists are bound and preselected, because it reads their
        // SelectedValue.
        Bind();
      }
    }  

    private void BindConflict()
    {
     
    }

    private void Bind()
    {
     
      // Defaults to false when ViewState holds no value.
      bool isOneClass = swq.Data.GetBoolean(ViewState["isOneClass"], false);
      int courseID = Int32.Parse(Request.QueryString["ProductID"]);
        // Classes are only listed for a positive course id, but the notice below is computed
        // either way.
        if (courseID > 0)
      {
        //获取班级列表
        DataTable dt = db.Class.GetClass(int.Parse(ddlDateFilter.SelectedValue), int.Parse(ddlSchool.SelectedValue), int.Parse(ddlTeacher.SelectedValue), courseID, isOneClass ? 1 : 0);
        repBlock.DataSource = dt;
        repBlock.DataBind();
      }
        
      //绑定提示信息
      int iCount = db.StuClass.GetClassCount(int.Parse(ddlSchool.SelectedValue),Int32.Parse(Request.QueryString["ProductID"]));
      StringBuilder sb = new StringBuilder();
      // Ann1 is overwritten on every bind, so the notice is cleared once a class exists.
      if (iCount == 0)
      {
        sb.AppendFormat("<a href='{0}'>当前校区未开设您购买的课程（班级），注意开班课程与购买课程是否一致、是否存在同名但不同编号的课程</a>。", "../Admin/Course.aspx");
      }
      Ann1.Text = sb.ToString();
    }

   

    // 增加班级控制并变颜色
    protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
      System.Data.DataRowView dr = (System.Data.DataRowView)e.Item.DataItem;
      int stuCount = (int)dr["StuCount"];//当前人数
      int planCount = (int)dr["PlanCount"];//人数上限
      // Free places exist only when the limit is strictly above the current count; for example 20
      // of 20 disables both buttons and their links.
      if (planCount > stuCount)
      {
        HtmlContainerControl divConflict = (HtmlContainerControl)e.Item.FindControl("divConflict");
        divConflict.Attributes["class"] = "lab_button conflict";
        HyperLink hlkTimeConflict = (HyperLink)e.Item.FindControl("hlkTimeConflict");
        HtmlContainerControl divAdd = (HtmlContainerControl)e.Item.FindControl("divAdd");
        divAdd.Attributes["class"] = "lab_button add";
        HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
      }
      else
      {
        HtmlContainerControl divConflict = (HtmlContainerControl)e.Item.FindControl("divConflict");
        divConflict.Attributes["class"] = "lab_button disabled";
        HyperLink hlkTimeConflict = (HyperLink)e.Item.FindControl("hlkTimeConflict");
        hlkTimeConflict.Enabled = false;
        HtmlContainerControl divAdd = (HtmlContainerControl)e.Item.FindControl("divAdd");
        divAdd.Attributes["class"] = "lab_button disabled";
        HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
        hlkAdd.Enabled = false;
      }
    }

    protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
      if (e.CommandName == "Delete")
      {
        // CommandArgument is treated as a student id, and the student is deleted in a transaction
        // before the log entry is written.
        int StudentID = System.Convert.ToInt32(e.CommandArgument);
        db.Student.DeleteStudentTran(StudentID);
        swq.Web.InsertSysLog(UserEvent.Delete);
      }
    }

    protected void btnSelect_Click(object sender, EventArgs e)
    {
      // Puts the current filters and the passed-through parameters into a new URL. Page_Load then
      // restores the filters from it, so they survive the reload.
      UrlParameters ups = new UrlParameters();
      ups.Add("SchoolID", ddlSchool.SelectedValue);
      ups.Add("TeacherID", ddlTeacher.SelectedValue);
      ups.Add("State", ddlDateFilter.SelectedValue);
      ups.Add("ProductID", Request.QueryString["ProductID"]);
      ups.Add("BillItemID", Request.QueryString["BillItemID"]);
      ups.Add("StudentID", Request.QueryString["StudentID"]);
      ups.Add("GetUrl", Request.QueryString["GetUrl"]);
      ups.Add("topUrl", Request.QueryString["topUrl"]);
      ups.Go();;
    }
  }
}
