/*
 * Shows the potential-student records of one student, given by StudentID in the query string, and
 * lets the user add, edit or delete them under per-row permissions. RowDataBound works out for
 * each row whether the user may edit or delete it, hides the matching buttons, and saves the
 * delete right in ViewState under the row index. RowDeleting checks that saved right, since the
 * check needs the row's user, school and insert time, which are only at hand while the row is
 * bound.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;

namespace VELLEREN.Consultant
{
    public class StuPotentials : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected HtmlInputButton btnAdd;
        protected GridView GridView1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // The StudentID is URL-encoded and then escaped for a JavaScript string; the current
            // path and query go along as geturl.
            btnAdd.Attributes.Add("onclick", "__mt_location('PostPotential.aspx?StudentID=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request.QueryString["StudentID"] ?? "")) + "&geturl=" + HttpUtility.JavaScriptStringEncode(swq.Web.PathAndQuery()) + "')");
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // StudentID must be present and numeric in the query string, or int.Parse throws.
            GridView1.DataSource = db.Potential.GetStuPotentials(int.Parse(Request.QueryString["StudentID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Anything other than a stored true, including a missing entry, cancels the delete.
            if (!true.Equals(ViewState["CanDel" + e.RowIndex]))
            {
                e.Cancel = true;
                return;
            }
            int PotentialID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            bool HasOrders = db.Potential.DeletePotentialTran(PotentialID);
            // When DeletePotentialTran returns true, the delete is logged and the page redirects
            // to itself, which ends the request before the Bind below. Otherwise the grid is
            // simply rebound.
            if (HasOrders)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
                Response.Redirect(Request.Url.PathAndQuery);
            }
            this.Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rv = (DataRowView)e.Row.DataItem;
                int potentialUserid = (int)rv["UserID"];
                int potentialSchoolId = (int)rv["SchoolID"];
                DateTime insertTime = (DateTime)rv["InsertTime"];
                bool IsDel = IsPurview(potentialUserid, potentialSchoolId,insertTime, Purviews.客服_顾问_潜在学员删除);
                bool IsEdit = IsPurview(potentialUserid, potentialSchoolId, insertTime, Purviews.客服_顾问_潜在学员编辑);
                ViewState["CanDel" + e.Row.RowIndex] = IsDel;
                if (IsEdit == false)
                {
                    swq.Web.VisualEditButtons(e.Row);
                }
                if (IsDel == false)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }  
            }
        }
    }
}
