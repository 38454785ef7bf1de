/*
 * Lists commodities whose Amount is at or below their WarnAmount, sorted by name, and fills
 * gvItems from db.StoCommodity.GetStoCommoditys for a selected commodity. Bind runs the query
 * through Pager.accRecord with a VirtualRecord and builds the pager from the same record. The
 * selection handler keeps the open row index in ViewState["lastIndex"], which Bind clears on every
 * rebind. It toggles the row icons with the same three-case logic as the main commodity list.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;

namespace VELLEREN.Commodity
{
    public class CommodityWarn : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected GridView gvItems;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            // Both permission checks run on every request, before the grid is bound.
            this.CallPurview(Purviews.仓库_仓管_库存报警);

            if (!this.IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = Pager.PageSize20;
            // AllShow is false here, as on the main commodity list.
            vr.AllShow = false;

            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            // Clearing lastIndex after a rebind makes the next selection start from the
            // no-row-open case.
            this.ViewState["lastIndex"] = null;
            this.litPagerButton.Text = Pager.PagerButton(vr);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // The comparison uses <=, so a commodity with Amount 5 and WarnAmount 5 is listed.
                // The LockState filter is appended with "and" because the WHERE clause already
                // exists.
                string strSQL = "Select Commodity.* from Commodity where Commodity.Amount <= Commodity.WarnAmount " + (swq.LockedVisible ? "" : " and LockState = 1 ") + " order by CommodityName asc";
                cmd.CommandText = strSQL;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The rebind is what renders the row at NewEditIndex in edit mode.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow theRow = GridView1.Rows[e.RowIndex];

            GridView1.EditIndex = -1;
            Bind();
            swq.Web.InsertSysLog(UserEvent.Update);
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = swq.Tools.GetInt(GridView1.DataKeys[e.RowIndex].Value);

            db.Commodity.DeleteCommodityTran(id);

            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // gvItems is refilled for the clicked commodity before the icons are toggled, even
            // when the click closes the open row.
            int iD = Convert.ToInt32(GridView1.DataKeys[e.NewSelectedIndex].Value);
            this.gvItems.DataSource = db.StoCommodity.GetStoCommoditys(iD);
            this.gvItems.DataBind();

            // With no row open, the clicked row opens. With another row open, that row closes
            // first. Clicking the open row again closes it and clears lastIndex without
            // registering the script. Opening row 0 calls CreateSubMenu(1, column count).
            if (this.ViewState["lastIndex"] is int)
            {
                int ind = (int)this.ViewState["lastIndex"];
                if (ind != e.NewSelectedIndex)
                {
                    ((ImageButton)GridView1.Rows[ind].FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                    ImageButton ibnSelect = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    ibnSelect.ImageUrl = accTheme("node_open.gif");
                    this.ViewState["lastIndex"] = e.NewSelectedIndex;
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
                }
                else
                {
                    ((ImageButton)GridView1.Rows[ind].FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                    this.ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton ibnSelect = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                ibnSelect.ImageUrl = accTheme("node_open.gif");
                this.ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
            }
        }
    }
}
