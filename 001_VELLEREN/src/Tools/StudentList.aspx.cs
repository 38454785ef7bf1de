/*
 * Student search page showing 20 rows per page. The search button turns the filled-in filters into
 * URL parameters and calls UrlParameters.Go. Bind reads its filters from the query string, not
 * from the text boxes. SchoolID from the query string preselects the school list. Deleting a row
 * removes that student, rebinds the grid and writes a system log entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Tools
{
public class StudentList : VELLEREN.autoUserInfo
{
    protected HtmlLink linkStyle;
    protected HtmlForm Form1;
    protected TextBox tbxSignInID;
    protected TextBox tbxStudentID;
    protected TextBox tbxStudentName;
    protected TextBox tbxTel;
    protected DropDownList ddlSchool;
    protected Button btnSelect;
    protected GridView GridView1;
    protected Literal litPagerButton;

    #region 页面加载事件 Page_Load
    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            // The school list is filled through swq.Cache.Fill with the 所有校区 text, then bound.
            ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);	//学校
            ddlSchool.DataBind();
            ddlSchool.Enabled = true;

            // Enabled is set true on the line before, so only the SchoolID query value decides
            // whether a school is preselected.
            if (ddlSchool.Enabled == true && !string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
            {
                swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
            }

            Bind();

        }
    }
    #endregion

    #region 绑定数据 Bind
    private void Bind()
    {
        VirtualRecord vp = new VirtualRecord();
        vp.PageSize = 20;
        //(vp, SchoolID, GradeID, ClassID, ClassGroupID, StudentName, StudentID, Tel, SignInID, Sex)
        GridView1.DataSource = db.Student.GetStudent(
                                    vp,
                                    swq.Tools.GetInt(ddlSchool.SelectedValue),
                                    0,
                                    0,
                                    0,
                                    Request.QueryString["StudentName"],
                                    swq.Tools.GetInt(Request.QueryString["StudentID"]),
                                    Request.QueryString["Tel"],
                                    Request.QueryString["SignInID"],
                                    0
            );
        GridView1.DataBind();

        // The pager markup is built after the query, from the same vp the query received.
        litPagerButton.Text = Pager.PagerButton(vp);
    }
    #endregion


    protected void btnSelect_Click(object sender, EventArgs e)
    {
        UrlParameters up = new UrlParameters();
        if (ddlSchool.SelectedItem != null) up.Add("SchoolID", ddlSchool.SelectedItem.Value);
        // Only non-blank trimmed fields are added, so empty filters drop out of the URL entirely.
        if (tbxStudentID.Text.Trim() != "") up.Add("StudentID", tbxStudentID.Text.Trim());
        if (tbxStudentName.Text.Trim() != "") up.Add("StudentName", tbxStudentName.Text.Trim());
        if (tbxTel.Text.Trim() != "") up.Add("Tel", tbxTel.Text.Trim());
        if (tbxSignInID.Text.Trim() != "") up.Add("SignInID", tbxSignInID.Text.Trim());
        up.Go();
    }
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // The student ID comes from the grid's DataKeys at the deleted row's index. The grid is
        // rebound before the delete is logged.
        int studentid = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
        db.Student.DeleteStudentTran(studentid);
        Bind();
        swq.Web.InsertSysLog(UserEvent.Delete);
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
        }	//END IF
    }


}
}
