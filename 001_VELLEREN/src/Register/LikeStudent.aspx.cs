/*
 * Lists the students that GetStudent returns for the "name" query value, and lets the user go back
 * to PostStudent.aspx with the same name.
 */
namespace VELLEREN.Service
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class LikeStudent : autoUserInfo
    {
        protected HtmlGenericControl __mt_labBack;
        protected HtmlForm form1;
        protected GridView GridView1;
        protected HtmlLink linkStyle;
        protected HtmlHead Head1;

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // The name is URL-encoded again because QueryString hands it back decoded. Without
            // this, characters such as & or spaces would break the new query string.
            base.Response.Redirect("PostStudent.aspx?name=" + base.Server.UrlEncode(base.Request.QueryString["name"]));
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.咨询报名权限);
            this.CallPurview(Purviews.客服_前台文员_学员报名登记);
            if (!base.IsPostBack)
            {
                this.GridView1.DataSource = db.Student.GetStudent(base.Request.QueryString["name"]);
                this.GridView1.DataBind();
            }
        }
    }
}
