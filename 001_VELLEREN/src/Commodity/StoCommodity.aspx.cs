/*
 * Lists stock records, one row per commodity held in a storeroom together with its amount, 20 per
 * page. They can be filtered by barcode, commodity type, commodity and storeroom. The commodity
 * list depends on the chosen type, so Page_Load selects the type from the query string, refills
 * the commodity list, and only then selects the commodity. btnGoto_Click writes the chosen filters
 * to the query string, and bind turns them into a parameterised OleDb query. A positive user
 * SchoolID always narrows the result to that school's storerooms.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data;
using System.Web.UI.HtmlControls;
using VELLEREN.api;

namespace VELLEREN.Commodity
{
    public class StoCommodity :autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected DropDownList ddlStoreroom;
        protected Button btnGoto;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected GridView gvItems;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            if (!IsPostBack)
            {
                // Bind and ddlCommodityType_SelectedIndexChanged both parse this list's selected
                // value with int.Parse and filter only on values above 0.
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                ddlCommodityType.DataBind();
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), (UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : ""), "全部");
                ddlStoreroom.DataBind();

                swq.Web.Selected(ddlCommodityType, Request.QueryString["CommodityTypeID"]);
                // Called by hand so ddlCommodity is filled for the selected type before the
                // CommodityID from the query string is selected; swapping these lines would leave
                // nothing to select.
                ddlCommodityType_SelectedIndexChanged(ddlCommodityType, new EventArgs());
                swq.Web.Selected(ddlCommodity, Request.QueryString["CommodityID"]);
                swq.Web.Selected(ddlStoreroom, Request.QueryString["StoreroomID"]);

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            // Barcode comes straight from the query string; the other filters come from the
            // dropdowns restored in Page_Load.
            GridView1.DataSource = bind(record, Request.QueryString["Barcode"], int.Parse(ddlCommodityType.SelectedValue), int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue), UserInfo.SchoolID);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record, string Barcode, int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                string sqlWhere = null;

                #region
                // When swq.LockedVisible is false, rows appear only if both storeroom and
                // commodity have LockState 1. This condition takes no parameter, so it does not
                // shift the positional order of the others.
                if (!swq.LockedVisible)
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Storeroom.LockState = 1 and Commodity.LockState = 1";
                }
                if (CommodityTypeID > 0)
                {
                    // Each condition is added together with its parameter, keeping both in step,
                    // because OleDb binds parameters by position.
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Commodity.CommodityTypeID = @CommodityTypeID";
                    cmd.Parameters.Add("@CommodityTypeID", OleDbType.Integer).Value = CommodityTypeID;
                }

                if (CommodityID > 0)
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Commodity.CommodityID = @CommodityID";
                    cmd.Parameters.Add("@CommodityID", OleDbType.Integer).Value = CommodityID;
                }

                if (StoreroomID > 0)
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Storeroom.StoreroomID = @StoreroomID";
                    cmd.Parameters.Add("@StoreroomID", OleDbType.Integer).Value = StoreroomID;
                }

                if (SchoolID > 0)
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Storeroom.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (!string.IsNullOrEmpty(Barcode))
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Commodity.Barcode = @Barcode";
                    // The barcode parameter is sized to 50 characters.
                    cmd.Parameters.Add("@Barcode", OleDbType.VarChar,50).Value = Barcode;
                }

                // Results are per StoCommodity row. Its amount is aliased StoCommodity_Amount to
                // keep it apart from any Amount column in Commodity.*. Rows are ordered by
                // CommodityID, highest first.
                sqlWhere = @"Select Commodity.*,Storeroom.StoreroomID,Storeroom.StoreroomName,StoCommodity.Amount as StoCommodity_Amount
                        from Storeroom,StoCommodity,Commodity 
                        where StoCommodity.StoreroomID = Storeroom.StoreroomID 
                        and StoCommodity.CommodityID = Commodity.CommodityID " + (string.IsNullOrEmpty(sqlWhere) ? "" : " and " + sqlWhere) + " order by Commodity.CommodityID desc";
                cmd.CommandText = sqlWhere;
                #endregion
                // Pager.accRecord gets the command while the connection is still open inside the
                // using block.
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

        protected void btnGoto_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            // Only filters with a value are written. An empty barcode or a "0" selection leaves
            // its key out, so Bind sees no filter for it.
            if (tbxBarcode.Text != "")
            {
                urlp.Add("Barcode", tbxBarcode.Text);
            }

            if (ddlCommodityType.SelectedValue != "0")
            {
                urlp.Add("CommodityTypeID", ddlCommodityType.SelectedItem.Value);
            }

            if (ddlCommodity.SelectedValue != "0")
            {
                urlp.Add("CommodityID", ddlCommodity.SelectedItem.Value);
            }

            if (ddlStoreroom.SelectedValue != "0")
            {
                urlp.Add("StoreroomID", ddlStoreroom.SelectedItem.Value);
            }

            urlp.Go();
        }

        /// <summary>
        /// Refills the commodity list whenever the type changes: a positive type loads that type's
        /// commodities, and anything else loads GetCommoditys(false).
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), " ");
                ddlCommodity.DataBind();
            }
            else
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(false), " ");
                ddlCommodity.DataBind();
            }

        }
    }
}
