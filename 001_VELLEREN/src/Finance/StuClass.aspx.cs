/*
 * Shows a student's class enrolments in a grid: either those linked to one bill item, or all of
 * the student's when no BillItemID is given. When a StuClassID is passed, Page_Load selects the
 * matching row after binding. Bind hides the lesson-stock column when swq.LessonStock is off. The
 * add button opens the registration page with the same query values.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
namespace VELLEREN.Finance
{
    public class StuClass : autoUserInfo
    {

        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected GridView GridView1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.财务管理权限);

            if (!IsPostBack)
            {
                Bind();

                if (Request.QueryString["StuClassID"] != null)
                {
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        // Each row's DataKey is compared with the requested ID. The loop stops at
                        // the first match, and the grid is rebound so the selected row is drawn in
                        // its selected style.
                        if (Convert.ToInt32(GridView1.DataKeys[i].Value) == swq.Tools.GetInt(Request.QueryString["StuClassID"]))
                        {
                            GridView1.SelectedIndex = i;
                            GridView1.DataBind();
                            break;
                        }
                    }
                }
            }
        }

        protected void btnAddClass_Click(object sender, System.EventArgs e)
        {
            // The current path and query are URL-encoded and sent as GetURL, so they survive as
            // one query value.
            Response.Redirect("../Register/PostStuClass.aspx?StudentID=" + Request.QueryString["StudentID"] + "&ProductID=" + Request.QueryString["ProductID"] + "&BillItemID=" + Request.QueryString["BillItemID"] + "&GetURL=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }

        private void Bind()
        {
            if (!string.IsNullOrEmpty(Request.QueryString["BillItemID"]))
            {
                GridView1.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["BillItemID"]), KeyName.BillItemID);
            }
            else
            {
                GridView1.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StudentID"]), KeyName.StudentID);
            }
            // The column headed 课时库存 is hidden before DataBind, so it is never rendered when
            // lesson stock is off.
            if (!swq.LessonStock)
            {
                for (int i = 0; i < GridView1.Columns.Count; i++)
                {
                    DataControlField column = GridView1.Columns[i];
                    if (column.HeaderText == "课时库存")
                    {
                        column.Visible = false;
                        break;
                    }
                }
            }
            GridView1.DataBind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row's current class is saved in a page-wide script variable on mouseover and
                // put back on mouseout, which gives a hover highlight.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
    }
}
