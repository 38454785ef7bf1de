/*
 * Lists the fee items of the student named by the StudentID query string and lets a row be
 * deleted. Deleting passes that student id and the row's key to DeleteStuFeeItemTran. The grid is
 * rebound and a Delete event logged only when that call returns true; otherwise the grid stays as
 * it was. Data rows get a hover highlight that restores their class on mouseout.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Affairs
{
    public partial class StuFeeItem : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            swq.JScript.regWin();

            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // int.Parse throws when StudentID is missing or not a number.
            GridView1.DataSource = db.StuFeeItem.GetStuFeeItem_Student(int.Parse(Request.QueryString["StudentID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int feeItemID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The row key identifies the fee item, and the student id is read again from the query
            // string.
            if (db.StuFeeItem.DeleteStuFeeItemTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), feeItemID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
            
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover",
                "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout",
                "this.className = currentClass;");
            }
        }
    }
}
