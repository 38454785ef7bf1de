namespace VELLEREN.Commodity
{
    public partial class PostOutBatch
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox tbxBarcode;
        protected global::System.Web.UI.WebControls.DropDownList ddlCommodityType;
        protected global::System.Web.UI.WebControls.DropDownList ddlCommodity;
        protected global::System.Web.UI.WebControls.TextBox tbxPurchasePrice;
        protected global::System.Web.UI.WebControls.TextBox tbxAmount;
        protected global::System.Web.UI.WebControls.Label labUnitName;
        protected global::System.Web.UI.WebControls.DropDownList ddlStoreroom;
        protected global::System.Web.UI.WebControls.Button btnAddItem;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.TextBox tbxBatchID;
        protected global::System.Web.UI.WebControls.CheckBox cbxAutoID;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.DropDownList ddlProvider;
        protected global::System.Web.UI.WebControls.TextBox tbxTotalAmount;
        protected global::System.Web.UI.WebControls.TextBox tbxTotalPurchasePrice;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
