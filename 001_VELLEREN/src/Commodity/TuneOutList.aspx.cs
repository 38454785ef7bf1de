/*
 * Shows a paged, filterable grid of TuneOut records for the user's school, with row deletion and a
 * report link registered on the page. Filters travel through the query string. btnSearch_Click
 * packs the current selections into URL parameters and hands them to UrlParameters.Go. The next
 * non-postback Page_Load fills the dropdowns, restores each filter from the query string and calls
 * Bind, which reads the controls back and passes them, with the user's SchoolID, to GetTuneOut.
 * Deleting a row rebinds with the same filters.
 */
namespace VELLEREN.Commodity
{
    using VELLEREN.UserCol;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using swq = VELLEREN.swq;

    public class TuneOutList : autoUserInfo
    {
        protected Button btnSearch;
        protected DropDownList ddlCommodity;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlStoreroom;
        protected HtmlForm form1;
        protected GridView GridView1;
        protected HtmlLink linkStyle;
        protected Literal litPagerButton;
        protected ReportServer ReportServer1;
        protected TextBox tbxBarcode;
        protected TextBox tbxEndDate;
        protected TextBox tbxStartDate;

        /// <summary>
        /// Each call builds a fresh VirtualRecord with 20 rows per page. The same object goes to
        /// GetTuneOut and then to Pager.PagerButton, so the pager text must be built after the
        /// query. Every dropdown value goes through int.Parse, so all their item values must be
        /// integer strings.
        /// </summary>
        private void Bind()
        {
            VirtualRecord virtualRecord = new VirtualRecord();
            virtualRecord.PageSize = 20;
            virtualRecord.AllShow = false;
            // Barcode is read from the query string rather than from tbxBarcode, so a typed
            // barcode only takes effect after a search round trip puts it in the URL.
            this.GridView1.DataSource = db.TuneOut.GetTuneOut(virtualRecord, base.Request.QueryString["Barcode"], int.Parse(this.ddlCommodityType.SelectedValue), int.Parse(this.ddlCommodity.SelectedValue), int.Parse(this.ddlStoreroom.SelectedValue), base.UserInfo.SchoolID, this.tbxStartDate.Text, this.tbxEndDate.Text);
            this.GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(virtualRecord);
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();
            if (!string.IsNullOrEmpty(this.tbxBarcode.Text))
            {
                parameters.Add("Barcode", this.tbxBarcode.Text);
            }
            // A selected value of "0" means no filter and is left out of the URL. Start and end
            // dates are always added, even when empty.
            if (this.ddlCommodityType.SelectedValue != "0")
            {
                parameters.Add("CommodityTypeID", this.ddlCommodityType.SelectedItem.Value);
            }
            if (this.ddlCommodity.SelectedValue != "0")
            {
                parameters.Add("CommodityID", this.ddlCommodity.SelectedItem.Value);
            }
            if (this.ddlStoreroom.SelectedValue != "0")
            {
                parameters.Add("StoreroomID", this.ddlStoreroom.SelectedItem.Value);
            }
            parameters.Add("StartDate", this.tbxStartDate.Text);
            parameters.Add("EndDate", this.tbxEndDate.Text);
            parameters.Go();
        }

        /// <summary>
        /// Refills ddlCommodity with the commodities of the chosen type. A type value of 0 or less
        /// loads GetCommoditys(false) instead.
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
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

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key is read from DataKeys by row index, and the delete is scoped to the user's
            // SchoolID. When it reports failure, the grid and the log are left unchanged.
            int val = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            if (db.TuneOut.DeleteTuneOutTran(base.UserInfo.SchoolID, val))
            {
                this.Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_调拨管理);
            swq.JScript.wpCalendar();
            this.tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.ReportServer1.RegConfirm(ReportClass.TuneOut_DefaultID(), "调拨单");
            if (!base.IsPostBack)
            {
                this.ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                this.ddlCommodityType.DataBind();
                // A user with SchoolID above 0 gets a row filter; for example, SchoolID 3 gives
                // "SchoolID=3". A SchoolID of 0 or below passes an empty filter.
                this.ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), (base.UserInfo.SchoolID > 0) ? string.Format("SchoolID={0}", base.UserInfo.SchoolID) : "", "全部");
                this.ddlStoreroom.DataBind();
                swq.Web.Selected(this.ddlCommodityType, base.Request.QueryString["CommodityTypeID"]);
                // Order matters here. The type is selected first, then this handler refills
                // ddlCommodity for that type, and only then can the CommodityID from the URL be
                // matched in the refilled list.
                this.ddlCommodityType_SelectedIndexChanged(this.ddlCommodityType, new EventArgs());
                swq.Web.Selected(this.ddlCommodity, base.Request.QueryString["CommodityID"]);
                swq.Web.Selected(this.ddlStoreroom, base.Request.QueryString["StoreroomID"]);
                if (base.Request.QueryString["StartDate"] != null)
                {
                    this.tbxStartDate.Text = base.Request.QueryString["StartDate"];
                }
                if (base.Request.QueryString["EndDate"] != null)
                {
                    this.tbxEndDate.Text = base.Request.QueryString["EndDate"];
                }
                this.Bind();
            }
        }
    }
}
