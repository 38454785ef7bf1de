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
    /// <summary>
    /// Lists incoming batch items, limited to batches with BatchTypeID 1. Filters round-trip
    /// through the query string.
    /// </summary>
    public class InBatchDetails :autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected DropDownList ddlStoreroom;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnSearch;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_入库管理);
            swq.JScript.wpCalendar();
            this.tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                ddlCommodityType.DataBind();
                // A user with SchoolID above 0 only gets that school's storerooms. At 0 or less
                // every storeroom is listed under 全部.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), (UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : ""), "全部");
                ddlStoreroom.DataBind();

                swq.Web.Selected(ddlCommodityType, Request.QueryString["CommodityTypeID"]);
                // This is called directly so ddlCommodity holds the chosen type's goods before
                // CommodityID is selected from the query string.
                ddlCommodityType_SelectedIndexChanged(ddlCommodityType, new EventArgs());
                swq.Web.Selected(ddlCommodity, Request.QueryString["CommodityID"]);
                swq.Web.Selected(ddlStoreroom, Request.QueryString["StoreroomID"]);
                // The dates are put back into the boxes because Bind reads them from the boxes,
                // not from the query string.
                if (Request.QueryString["StartDate"] != null)
                {
                    this.tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (Request.QueryString["EndDate"] != null)
                {
                    this.tbxEndDate.Text = Request.QueryString["EndDate"];
                }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            GridView1.DataSource = bind(record, Request.QueryString["Barcode"], int.Parse(ddlCommodityType.SelectedValue), int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue), UserInfo.SchoolID, this.tbxStartDate.Text, tbxEndDate.Text);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record, string Barcode, int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID, string StartDate, string EndDate)
        {
            // Builds the batch item query. An ID of 0 or less, or an empty barcode, adds no
            // filter.
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                string sqlWhere = null;
                #region
                // When locked items are hidden, the storeroom needs LockState 1. This clause adds
                // no parameter.
                if (!swq.LockedVisible)
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + "Storeroom.LockState = 1";
                }
                // OleDb binds parameters by position, not by name. Each Add stays in the same step
                // as its clause to keep the text and the parameters in the same order.
                if (CommodityTypeID > 0)
                {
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
                    cmd.Parameters.Add("@Barcode", OleDbType.VarChar, 50).Value = Barcode;
                }

                // The range applies only when both dates are given. A single date is ignored.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    sqlWhere = sqlWhere + swq.Data.And(sqlWhere) + " Batch.DateAndTime >= @StartDate and Batch.DateAndTime <= @EndDate";
                    cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                    // The end day gets 23:59:59 so a batch stored late on that day still matches
                    // the range.
                    cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                }

                // TotalPrice is Amount times PurchasePrice, so 3 at 12.5 gives 37.5. Newest
                // batches come first.
                sqlWhere = @"Select BatchItem.*,(BatchItem.Amount * BatchItem.PurchasePrice) as TotalPrice,Commodity.Barcode,Batch.ProviderName,Batch.DateAndTime,Batch.Remark,StoCommodity.StoreroomID,StoCommodity.StoreroomName
                        from BatchItem,Batch,Commodity,StoCommodity,Storeroom 
                        where BatchItem.CommodityID = Commodity.CommodityID 
                        and StoCommodity.StoreroomID = Storeroom.StoreroomID 
                        and BatchItem.BatchID = Batch.BatchID 
                        and BatchItem.StoCommodityID = StoCommodity.StoCommodityID
                        and Batch.BatchTypeID = 1 " + (string.IsNullOrEmpty(sqlWhere) ? "" : " and " + sqlWhere) + " order by Batch.DateAndTime desc";
                cmd.CommandText = sqlWhere;
                #endregion
                // cmd and record go to Pager.accRecord inside the using block, while the
                // connection is still open.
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

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            if (tbxBarcode.Text != "")
            {
                urlp.Add("Barcode", tbxBarcode.Text);
            }

            // "0" is the no-filter value, so it is left out of the URL.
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

            // The dates always go into the URL, even when empty. bind skips the range unless both
            // are set.
            urlp.Add("StartDate",tbxStartDate.Text);
            urlp.Add("EndDate", tbxEndDate.Text);
            urlp.Go();
        }
    }
}
