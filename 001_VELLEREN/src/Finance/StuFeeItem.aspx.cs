/*
 * Lists a student's fee items by StudentID and lets permitted users delete them. Bind fills the
 * grid on the first request and after each successful delete, which also logs a Delete event. Each
 * row's edit link and delete button are disabled unless the user passes the permission check for
 * that row's post school.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.db;
using static VELLEREN.swq;

namespace VELLEREN.Finance
{
    public partial class StuFeeItem : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);

            JScript.regWin();
            if (!IsPostBack)
            {
                Bind();
            }
        }
        private void Bind()
        {
            GridView1.DataSource = db.StuFeeItem.GetStuFeeItem_Student(int.Parse(Request.QueryString["StudentID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The delete passes both StudentID and the row id. The grid rebinds and the event is
            // logged only when it returns true.
            bool deleted = db.StuFeeItem.DeleteStuFeeItemTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), id);
            if (deleted)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }       

       


        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView dr = (DataRowView)e.Row.DataItem;
                int userId = (int)dr["UserID"];
                int postSchoolID = (int)dr["PostSchoolID"];
                DateTime insertTime = (DateTime)dr["InsertTime"];

                // Rows are checked against their own post school. A row that fails keeps its
                // controls, but they are disabled and styled enabled_false inside a disabled div.
                // The delete button's client click script is also cleared.
                bool te = IsPurview(0, postSchoolID, null);
                if (!te)
                {
                    HyperLink hlk = (HyperLink)e.Row.FindControl("hlkEdit");
                    HtmlContainerControl div = (HtmlContainerControl)e.Row.FindControl("divEdit");
                    hlk.Enabled = false;
                    hlk.CssClass = "enabled_false";
                    div.Attributes["class"] = "lab_button_sub disabled";

                    LinkButton lbn = (LinkButton)e.Row.FindControl("lbnDelete");
                    HtmlContainerControl div2 = (HtmlContainerControl)e.Row.FindControl("divDelete");
                    lbn.Enabled = false;
                    lbn.CssClass = "enabled_false";
                    lbn.OnClientClick = "";
                    div2.Attributes["class"] = "lab_button_sub disabled";

                }
                
            }
        }
    }
}
