/*
 * Searches the students returned by db.Student.GetStudent, passing the current user's UserID,
 * shows them 18 per page and lets the user delete them. btnSelect_Click packs the filters into the
 * query string. On the next first load, Page_Load restores school and media into their dropdowns.
 * Bind reads those two filters from the dropdowns and every other filter straight from the query
 * string. Each row hides its spanBox unless SMS or the wx setting is active.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Consultant
{
    public class StudentList :autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxSignInID;
        protected TextBox tbxStudentID;
        protected TextBox tbxStudentName;
        protected TextBox tbxTel;
        protected DropDownList ddlAgeStart;
        protected DropDownList ddlAgeEnd;
        protected TextBox tbxSchool;
        protected DropDownList ddlGrade;
        protected TextBox tbxClass;
        protected DropDownList ddlMedia;
        protected DropDownList ddlSchool;
        protected Button btnSelect;
        protected HyperLink hlkWX;
        protected HyperLink hlkSMS;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问_我的正式学员);

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), " ");
                ddlMedia.DataBind();
                // The two links are data-bound on their own so their binding expressions are
                // evaluated; nothing else here binds them.
                hlkSMS.DataBind();
                hlkWX.DataBind();
                // A school from the query string is applied only while the dropdown is enabled; a
                // disabled list keeps whatever Fill selected.
                if (ddlSchool.Enabled)
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                    {
                        swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    }
                }

                if (!string.IsNullOrEmpty(Request.QueryString["MediaID"]))
                {
                    swq.Web.Selected(ddlMedia, Request.QueryString["MediaID"]);
                }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 18;
            record.AllShow = false;
            GridView1.DataSource = db.Student.GetStudent(record, swq.Tools.GetInt(ddlSchool.SelectedValue), 0, UserInfo.UserID, 0, Request.QueryString["StudentName"],
               swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["Tel"], Request.QueryString["SignInID"],
               int.Parse((Request.QueryString["AgeStart"] ?? "-1")),
               int.Parse((Request.QueryString["AgeEnd"] ?? "-1")), Request.QueryString["School"],
               Request.QueryString["Grade"], Request.QueryString["Class"],
                int.Parse(ddlMedia.SelectedValue), 0);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters p = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
                p.Add("SchoolID", ddlSchool.SelectedItem.Value);
            // Text filters are trimmed and written only when something is left after trimming.
            if (tbxStudentID.Text.Trim() != "")
                p.Add("StudentID", tbxStudentID.Text.Trim());
            if (tbxStudentName.Text.Trim() != "")
                p.Add("StudentName", tbxStudentName.Text.Trim());
            if (tbxTel.Text.Trim() != "")
                p.Add("Tel", tbxTel.Text.Trim());
            // An age dropdown set to -1 is skipped, so the URL carries only real bounds.
            if (ddlAgeStart.SelectedItem != null&&ddlAgeStart.SelectedValue!="-1")
                p.Add("AgeStart", ddlAgeStart.SelectedItem.Value);
            if (ddlAgeEnd.SelectedItem != null && ddlAgeEnd.SelectedValue != "-1")
                p.Add("AgeEnd", ddlAgeEnd.SelectedItem.Value);
            p.Add("MediaID", ddlMedia.SelectedItem);
            p.Add("School", this.tbxSchool.Text);
            p.Add("Grade", this.ddlGrade.SelectedItem);
            p.Add("Class", this.tbxClass.Text);
            if (tbxSignInID.Text.Trim() != "")
                p.Add("SignInID", tbxSignInID.Text.Trim());
            p.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StudentID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);

            db.Student.DeleteStudentTran(StudentID);
            // After the delete, the grid is rebound from the same filters before the event is
            // logged.
            this.Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // spanBox is hidden only when swq.SMSState is false and swq.wx is 0; either one
                // being active keeps it visible.
                if (!swq.SMSState && swq.wx == 0)
                {
                    e.Row.FindControl("spanBox").Visible = false;
                }

            }
        }
    }
}
