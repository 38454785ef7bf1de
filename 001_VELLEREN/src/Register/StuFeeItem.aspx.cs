/*
 * Shows the items recorded for one student, taken from StudentID in the query string, in
 * GridView1, and lets the user delete an item. Page_Load checks the permission group first and
 * binds the grid only on the first request. A delete removes the row, rebinds the grid and writes
 * a system log entry. RowDataBound runs for each row during every bind, so a rebind after a delete
 * applies the row permissions again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using VELLEREN;

namespace VELLEREN.Register
{
    public class StuFeeItem : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected GridView GridView1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            swq.JScript.regWin();
            // Postbacks skip this bind so that the grid's view state still holds the row keys the
            // delete handler reads.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // StudentID must be present and a valid integer, because int.Parse throws on a missing
            // or non-numeric value.
            GridView1.DataSource = db.StuFeeItem.GetStuFeeItem_Student(int.Parse(Request.QueryString["StudentID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuFeeItemID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The name is read before the delete, while the row still exists, so the log entry can
            // include it.
            string StudentName = db.GetValue("StuFeeItem", "StudentName", "StuFeeItemID", StuFeeItemID).ToString();
            // The grid is rebound and the log written only when the delete reports success; on
            // failure the grid stays as it is and no message is shown.
            bool bl = db.StuFeeItem.DeleteStuFeeItemTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), StuFeeItemID);
            if (bl)
            {
                Bind();
                string contents = string.Format("<员工>于<日期>删除了{0}号服务，隶属于学员{1}。", StuFeeItemID, StudentName);
                swq.Web.InsertSysLog(contents, true, UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                // Each bound row must carry UserID, PostSchoolID and InsertTime, because the
                // direct casts throw on DBNull. When IsPurview returns false, both the edit link
                // and the delete button are disabled and restyled, and the delete button's
                // client-side click script is cleared.
                DataRowView drv = ((DataRowView)e.Row.DataItem);
                int UserID = (int)drv["UserID"];
                int PostSchoolID = (int)drv["PostSchoolID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];
                bool p = IsPurview(UserID, PostSchoolID, InsertTime);
                if (!p)
                {
                    HyperLink hlkEdit = (HyperLink)(e.Row.FindControl("hlkEdit"));
                    HtmlContainerControl divEdit = (HtmlContainerControl)(e.Row.FindControl("divEdit"));
                    hlkEdit.Enabled = false;
                    hlkEdit.CssClass = "enabled_false";
                    divEdit.Attributes["class"] = "lab_button_sub disabled";
                    LinkButton delete = (LinkButton)(e.Row.FindControl("lbnDelete"));
                    HtmlContainerControl divDelete = (HtmlContainerControl)(e.Row.FindControl("divDelete"));
                    delete.Enabled = false;
                    delete.CssClass = "enabled_false";
                    delete.OnClientClick = "";
                    divDelete.Attributes["class"] = "lab_button_sub disabled";
                }
            }
        }
    }
}
