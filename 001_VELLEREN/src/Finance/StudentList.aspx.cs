/*
 * Shows a filterable, paged student list. Filters travel in the query string: btnSelect gathers
 * them into a URL and redirects, and first load copies them back into the controls and binds. The
 * sort mode is also kept in a cookie and applied before the query string, so a URL value wins.
 * Rows hide spanBox when swq.SMSState is false and swq.wx is 0.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using System.Web.Configuration;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class StudentList : autoUserInfo
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                ddlUser.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataBind();
                // ddlUser is reset to its first item and enabled before any query-string selection
                // is applied.
                ddlUser.SelectedIndex = 0;
                ddlUser.Enabled = true;

                ddlConsultant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlConsultant.DataBind();

                hlkWX.DataBind();
                hlkSMS.DataBind();

                // The cookie is read before the query string, so an OrderMode in the URL overrides
                // the stored choice.
                if (Request.Cookies["StudentList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["StudentList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                // School and user come from the URL only when their list is enabled and a
                // non-empty value is present. The consultant below is applied without those
                // checks.
                if (ddlSchool.Enabled && !string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                if (ddlUser.Enabled && !string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    swq.Web.Selected(ddlUser, Request.QueryString["UserID"]);
                }
                swq.Web.Selected(ddlConsultant, Request.QueryString["ConsultantID"]);

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 18;
            vr.AllShow = false;
            // Dropdown values and StudentID go through GetInt. StudentName, Tel and SignInID pass
            // straight from the query string and may be null. Only ddlOrderMode uses int.Parse, so
            // its values must be numeric. The 0 is passed as it stands.
            GridView1.DataSource = db.Student.GetStudent(
                vr,
                swq.Tools.GetInt(ddlSchool.SelectedValue),
                swq.Tools.GetInt(ddlUser.SelectedValue),
                swq.Tools.GetInt(ddlConsultant.SelectedValue),
                0,
                Request.QueryString["StudentName"],
                swq.Tools.GetInt(Request.QueryString["StudentID"]),
                Request.QueryString["Tel"],
                Request.QueryString["SignInID"],
                int.Parse(ddlOrderMode.SelectedValue)
                );

            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(vr);
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            if (ddlSchool.SelectedItem != null) up.Add("SchoolID", ddlSchool.SelectedItem.Value);
            // Text filters are trimmed and added only when non-empty. Dropdowns are added whenever
            // an item is selected, even if it is the blank first item.
            if (tbxStudentID.Text.Trim() != "") up.Add("StudentID", tbxStudentID.Text.Trim());
            if (tbxStudentName.Text.Trim() != "") up.Add("StudentName", tbxStudentName.Text.Trim());
            if (ddlUser.SelectedItem != null) up.Add("UserID", ddlUser.SelectedItem.Value);
            if (tbxTel.Text.Trim() != "") up.Add("Tel", tbxTel.Text.Trim());
            if (tbxSignInID.Text.Trim() != "") up.Add("SignInID", tbxSignInID.Text.Trim());
            if (ddlConsultant.SelectedItem != null) up.Add("ConsultantID", ddlConsultant.SelectedItem.Value);
            if (ddlOrderMode.SelectedItem != null) up.Add("OrderMode", ddlOrderMode.SelectedItem.Value);

            up.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The grid is rebound and the delete logged whatever DeleteStudentTran returns.
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Student.DeleteStudentTran(ID);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Each data row must contain a control named spanBox, or the Visible assignment
                // throws.
                if (!swq.SMSState && swq.wx == 0)
                {
                    e.Row.FindControl("spanBox").Visible = false;
                }
            }
        }

        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cookie expires at DateTime.MaxValue so the sort choice persists. The grid
            // rebinds at once, and other filters stay as the URL set them.
            Response.Cookies["StudentList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["StudentList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }

    }
}
