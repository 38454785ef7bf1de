/*
 * Lists the bills of the student whose id comes from the StudentID query string and, when a bill
 * row is chosen, shows that bill's items in gvItems beneath it. Bind fills GridView1 and, when a
 * BillID query value is given, selects the first row whose key matches it. The select handler
 * works as an expand/collapse toggle. It swaps the row's ibnSelect icon between node_open.gif and
 * node_close.gif, and keeps the currently open row index in ViewState["lastIndex"] across
 * postbacks. It also registers a CreateSubMenu startup script. The grid's own selection change is
 * always cancelled.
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
    public partial class StuBill : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any data is bound.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            // Binding happens only on the first request; on postbacks the select handler relies on
            // the DataKeys and rows that the grid restores from view state.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            long id = Convert.ToInt64(GridView1.DataKeys[e.NewEditIndex].Value);
        }

        private void Bind()
        {
            DataTable dt = db.Bill.GetBills(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            GridView1.DataSource = dt;
            GridView1.DataBind();
            if (Request.QueryString["BillID"] != null)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    // The key's string form must equal the query value exactly, so BillID=15
                    // matches key 15. The loop stops at the first match, and with no match
                    // SelectedIndex is left unchanged.
                    if (GridView1.DataKeys[i].Value.ToString() == Request.QueryString["BillID"])
                    {
                        GridView1.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the hover script, so header and footer rows never change class.
            // The page-level variable currentClass saves the row's class so that mouseout can
            // restore it.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover",
                "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout",
                "this.className = currentClass;");
            }
        }

        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // gvItems is rebound for the clicked bill in every case below, including when the
            // click collapses the row.
            long id = Convert.ToInt64(GridView1.DataKeys[e.NewSelectedIndex].Value);
            gvItems.DataSource = db.Bill.GetBillItems(id);
            gvItems.DataBind();
            if (ViewState["lastIndex"] is int)
            {
                // The saved index comes from an earlier postback, so it only points at the same
                // row while GridView1 keeps the same rows.
                int lastIdx = (int)ViewState["lastIndex"];
                if (lastIdx != e.NewSelectedIndex)
                {
                    (GridView1.Rows[lastIdx].FindControl("ibnSelect") as ImageButton).ImageUrl = accTheme("node_close.gif");
                    ImageButton ibnC = GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect") as ImageButton;
                    ibnC.ImageUrl = accTheme("node_open.gif");
                    ViewState["lastIndex"] = e.NewSelectedIndex;
                    // The script receives the 1-based row position and the column count, so row
                    // index 2 with 6 columns produces CreateSubMenu(3,6).
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
                }
                else
                {
                    (GridView1.Rows[lastIdx].FindControl("ibnSelect") as ImageButton).ImageUrl = accTheme("node_close.gif");
                    // Clicking the open row again closes it and clears the state, so the next
                    // click takes the first-open branch below.
                    ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton ibnC = GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect") as ImageButton;
                ibnC.ImageUrl = accTheme("node_open.gif");
                ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
            }
            // Cancelling stops GridView1.SelectedIndex from changing, which leaves
            // ViewState["lastIndex"] as the only record of which row is open.
            e.Cancel = true;
            
        }
    }
}
