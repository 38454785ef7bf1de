/*
 * Lets staff pick an existing class for a purchased course (ProductID) for a given student and
 * bill item. Campus, teacher and date-state filters are restored from the query string on first
 * load, and btnSelect writes them back while carrying the student, bill-item and return parameters
 * along. Bind lists the course's classes and warns when the selected campus has no class for the
 * course. Each repeater row gets active or disabled conflict and enrol buttons depending on
 * remaining capacity.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Text;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Mobile.Register
{
    public partial class SelectClass : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);

            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.FilterUsers ? "IsTeacher=1" : "", " ");

                ddlSchool.DataBind();
                ddlTeacher.DataBind();

                if (ddlSchool.Enabled)
                {
                    // The query-string campus is applied only while the dropdown is enabled.
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                swq.Web.Selected(ddlDateFilter, Request.QueryString["State"]);


                //课程名显示
                labCourseName.Text = db.GetValue("Course", "CourseName", "CourseID", int.Parse(Request.QueryString["ProductID"])).ToString();
            
                Bind();
            }
        }

        private void BindConflict()
        {
            
        }
        private void Bind()
        {
            // The one-class flag defaults to false when ViewState has no entry. It is turned into
            // the 1/0 argument of GetClass.
            bool isOneClass = swq.Data.GetBoolean(ViewState["isOneClass"], false);
            int productID = int.Parse(Request.QueryString["ProductID"]); //商品ID == 课程ID

                // The class list is bound only for a positive ProductID; otherwise the repeater
                // keeps its previous data.
                if (productID > 0)
                {
                        //获取指定课程的班级
                        DataTable dt = db.Class.GetClass(500, int.Parse(ddlDateFilter.SelectedValue), int.Parse(ddlSchool.SelectedValue), int.Parse(ddlTeacher.SelectedValue), productID, isOneClass ? 1 : 0 , -1,-1 );
                        repBlock.DataSource = dt;
                    repBlock.DataBind();
                }

                // The count runs for the selected campus regardless of the branch above. A zero
                // count shows a link to the course admin page; otherwise the announcement is
                // cleared to an empty string.
                int classCount = db.StuClass.GetClassCount(int.Parse(ddlSchool.SelectedValue), int.Parse(Request.QueryString["ProductID"]));

                StringBuilder sb = new StringBuilder();
                if (classCount == 0)
                {
                    sb.AppendFormat("<a href='{0}'>当前校区未开设您购买的课程（班级），注意开设班级的课程与购买课程是否一致、是否存在同名但不同编号的课程</a>。",
                        "../Admin/Course.aspx");
                }
                Ann1.Text = sb.ToString();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // StuCount and PlanCount must be non-null integers; a class with free places gets both
            // its conflict and enrol buttons active.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            int stuCount = (int)drv["StuCount"];
            int planCount = (int)drv["PlanCount"];

            //基本逻辑：如果计划人数 > 实际人数 则为可用链接态，否则禁用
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
                // A full class disables both links and styles both containers as disabled.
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
            // A Delete command carries a student ID as its argument; the student is removed
            // through DeleteStudentTran and the event is logged.
            if (e.CommandName == "Delete")
            {
                int studentID = Convert.ToInt32(e.CommandArgument);
                db.Student.DeleteStudentTran(studentID);
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {

            // ProductID, BillItemID, StudentID, GetUrl and topUrl are copied forward so the
            // reloaded page keeps the same purchase context as the new filters.
            UrlParameters ps = new UrlParameters();
            ps.Add("SchoolID", ddlSchool.SelectedValue);
            ps.Add("TeacherID", ddlTeacher.SelectedValue);
            ps.Add("State", ddlDateFilter.SelectedValue);
            ps.Add("ProductID", Request.QueryString["ProductID"]);
            ps.Add("BillItemID", Request.QueryString["BillItemID"]);
            ps.Add("StudentID", Request.QueryString["StudentID"]);
            ps.Add("GetUrl", Request.QueryString["GetUrl"]);
            ps.Add("topUrl", Request.QueryString["topUrl"]);
            ps.Go();
        }

    }
}
