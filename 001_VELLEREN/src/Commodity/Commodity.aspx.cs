/*
 * Shows the commodity list filtered by barcode, commodity type and commodity, and fills gvItems
 * from db.StoCommodity.GetStoCommoditys for a selected row. The barcode filter comes only from the
 * query string. The type and commodity filters come from the two drop-downs, which are preset from
 * the query string on first load. Bind passes these values to bind, which builds a parameterised
 * WHERE clause and pages the result through Pager.accRecord. ViewState["lastIndex"] holds the row
 * whose detail is open, and Bind clears it whenever the grid is rebound.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Drawing;

namespace VELLEREN.Commodity
{
    public class Commodity : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected Button btnGoto;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected GridView gvItems;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_商品管理);

            // The posted event argument is checked on every request, before the first-load setup.
            // A value like "add$12" is cut at the first '$' to "add", and only "add" triggers a
            // rebind.
            string command = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(command))
            {
                if (command.Contains("$")) command = command.Split('$')[0];
                switch (command)
                {
                    case "add":
                        Bind();
                        break;
                }
            }

            if (!this.IsPostBack)
            {
                // Order matters on first load. The type list is filled and preset first. The
                // change handler is then called directly to fill ddlCommodity for that type. Only
                // after that can ddlCommodity be preset from the query string and Bind parse both
                // selections.
                this.ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                this.ddlCommodityType.DataBind();
                swq.Web.Selected(this.ddlCommodityType, Request.QueryString["CommodityTypeID"]);
                ddlCommodityType_SelectedIndexChanged(ddlCommodityType, new EventArgs());
                swq.Web.Selected(this.ddlCommodity, Request.QueryString["CommodityID"]);
                Bind();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // After a successful delete, the "caCommodity" cache entry is removed before the grid
            // is rebound and the delete is logged.
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool lol = db.Commodity.DeleteCommodityTran(id);
            if (lol)
            {
                swq.Cache.RemoveCache("caCommodity");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = Pager.PageSize20;
            vr.AllShow = false;

            // Both drop-down values are parsed as integers here, so each list item value must be
            // numeric. bind ignores a type or commodity id of 0 or less.
            GridView1.DataSource = bind(vr, Request.QueryString["Barcode"], int.Parse(this.ddlCommodityType.SelectedValue), int.Parse(this.ddlCommodity.SelectedValue));
            GridView1.DataBind();
            // Clearing the remembered open row makes GridView1_SelectedIndexChanging treat the
            // next click as a first selection.
            this.ViewState["lastIndex"] = null;
            this.litPagerButton.Text = Pager.PagerButton(vr);
        }
        private DataTable bind(VirtualRecord record, string Barcode, int CommodityTypeID, int CommodityID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // where stays null when locked rows are visible and no filter is set, which gives
                // a query with no WHERE clause.
                string where = null;
                if (!swq.LockedVisible)
                {
                    where = "Commodity.LockState = 1";
                }
                // Each condition is appended after swq.Data.And(where), which gets the clause
                // built so far. OLE DB binds parameters by position, not by name, so each
                // Parameters.Add must follow the order of its placeholder in the text. For
                // example, with type 3 and barcode "A1", the values go in as 3 and then "A1".
                if (CommodityTypeID > 0)
                {
                    where += swq.Data.And(where) + "Commodity.CommodityTypeID = @CommodityTypeID";
                    cmd.Parameters.Add("@CommodityTypeID", OleDbType.Integer).Value = CommodityTypeID;
                }
                if (CommodityID > 0)
                {
                    where += swq.Data.And(where) + "Commodity.CommodityID = @CommodityID";
                    cmd.Parameters.Add("@CommodityID", OleDbType.Integer).Value = CommodityID;
                }
                if (!string.IsNullOrEmpty(Barcode))
                {
                    where += swq.Data.And(where) + "Commodity.Barcode = @Barcode";
                    cmd.Parameters.Add("@Barcode", OleDbType.VarChar, 50).Value = Barcode;
                }
                // Results are ordered by CommodityID descending.
                string strSQL = "Select * from Commodity" + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by CommodityID desc";
                cmd.CommandText = strSQL;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Each row's CommodityTypeID is looked up in the cached type table, and
                // DataRowCollection.Find needs that table to have a primary key. When the id is
                // not found, the type label is greyed, disabled and given a tooltip.
                DataRowView dr = (DataRowView)e.Row.DataItem;
                int CommodityTypeID = (int)dr["CommodityTypeID"];

                Label labCommodityTypeName = (Label)e.Row.FindControl("labCommodityTypeName");
                if (swq.Cache.GetCommodityType().Rows.Find(CommodityTypeID) == null)
                {
                    if (labCommodityTypeName != null)
                    {
                        labCommodityTypeName.Enabled = false;
                        labCommodityTypeName.ForeColor = ColorTranslator.FromHtml("#c0c0c0");
                        labCommodityTypeName.ToolTip = "已禁用的商品分类";
                    }
                }
            }
        }
        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // gvItems is refilled for the clicked commodity on every selection, including a click
            // that closes the open row.
            int iD = Convert.ToInt32(GridView1.DataKeys[e.NewSelectedIndex].Value);
            this.gvItems.DataSource = db.StoCommodity.GetStoCommoditys(iD);
            this.gvItems.DataBind();

            // There are three cases. With no row open, the clicked row's icon opens and it is
            // remembered. With a different row open, that row closes and the clicked one opens. If
            // the open row is clicked again, it closes and lastIndex is cleared. For example, with
            // row 2 open, clicking row 5 closes row 2, opens row 5 and registers CreateSubMenu(6,
            // column count).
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

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Goes to PostCommodity.aspx with an empty CommodityName and the current path and
            // query as GetUrl.
            Response.Redirect(string.Format("PostCommodity.aspx?CommodityName={0}&GetUrl={1}", "", swq.Web.PathAndQuery()));
        }
        protected void btnGoto_Click(object sender, EventArgs e)
        {
            // Only a non-empty barcode and non-zero selections are added, under the same keys that
            // Page_Load and Bind read back from the query string.
            UrlParameters up = new UrlParameters();

            if (!string.IsNullOrEmpty(this.tbxBarcode.Text))
            {
                up.Add("Barcode", this.tbxBarcode.Text);
            }
            if (this.ddlCommodityType.SelectedValue != "0")
            {
                up.Add("CommodityTypeID", this.ddlCommodityType.SelectedItem.Value);
            }
            if (this.ddlCommodity.SelectedValue != "0")
            {
                up.Add("CommodityID", this.ddlCommodity.SelectedItem.Value);
            }

            up.Go();
        }
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A type id above zero loads that type's commodities; any other value loads
            // GetCommoditys(false). Both results go through swq.Cache.Fill with " ", like the type
            // list.
            if (int.Parse(this.ddlCommodityType.SelectedValue) > 0)
            {
                this.ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(this.ddlCommodityType.SelectedValue)), " ");
                this.ddlCommodity.DataBind();
            }
            else
            {
                this.ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(false), " ");
                this.ddlCommodity.DataBind();
            }
        }
    }
}
