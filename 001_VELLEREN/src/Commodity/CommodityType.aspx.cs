/*
 * Lists commodity types from the CommodityType table in a GridView and lets the user add, rename,
 * change the lock state of, delete and reorder them. Each change calls the matching CommodityType
 * method. Only when that call returns true does the handler remove the "caCommodityType" cache
 * entry, rebind through Bind and, for update and delete, write a system log entry. Bind pages the
 * query through a VirtualRecord that also drives the pager literal. The Up/Do commands hand the
 * table name and key column to swq.Web.SetOrders.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    public class CommodityType : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxCommodityTypeName;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Permissions are checked on every request, before any binding or event handling.
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_产品分类);

            if (!this.IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The rebind is needed for the row at NewEditIndex to render in edit mode.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow theRow = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockState = (DropDownList)theRow.FindControl("ddlLockState");
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The new name is read from the first control of cell 1 and passed as entered, without
            // trimming. The lock state comes from ddlLockState in the same row and must parse as
            // an integer.
            string CommodityTypeName = ((TextBox)theRow.Cells[1].Controls[0]).Text;
            int LockState = int.Parse(ddlLockState.SelectedItem.Value);
            bool lol = db.CommodityType.UpdateCommodityTypeTran(CommodityTypeName, LockState, id);
            // If the update returns false, the row stays in edit mode and nothing is logged.
            if (lol)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caCommodityType");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Only Up and Do are handled, and the grid is rebound only when SetOrders returns
            // true.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("CommodityType", "CommodityTypeID", GridView1, e))
                {
                    Bind();
                }
            }
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Setting CommandArgument in RowCreated gives each row's Up and Do buttons their
                // row index on every request, not only when the grid is data-bound.
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool lol = db.CommodityType.DeleteCommodityTypeTran(id);
            if (lol)
            {
                swq.Cache.RemoveCache("caCommodityType");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = Pager.PageSize20;
            // vr is passed to bind and then to PagerButton in that order, so the pager reflects
            // the record the query used.
            vr.AllShow = true;

            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(vr);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // Only rows with LockState 1 are listed unless swq.LockedVisible is true, and rows
                // are sorted by Orders ascending.
                string strSQL = "Select * from CommodityType " + (swq.LockedVisible ? "" : " where LockState = 1 ") + " order by Orders asc";
                cmd.CommandText = strSQL;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The check is on the raw text, so a name of only spaces counts as not empty here and
            // reaches InsertCommodityTypeTran.
            if (tbxCommodityTypeName.Text != "")
            {
                bool lol = db.CommodityType.InsertCommodityTypeTran(this.tbxCommodityTypeName.Text);
                if (lol)
                {
                    swq.Cache.RemoveCache("caCommodityType");
                    Bind();
                    tbxCommodityTypeName.Text = "";
                }
                // A failed insert returns without a message and keeps the typed name.
                return;
            }
            Message.Show(Rs.Messages.名称不能空);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }
}
