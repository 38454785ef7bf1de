namespace VELLEREN.Commodity
{
    public partial class PostScrapped
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.RadioButtonList cblScrappedTypeID;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCommodityPost;
        protected global::System.Web.UI.WebControls.TextBox tbxBarcode;
        protected global::System.Web.UI.WebControls.DropDownList ddlCommodityType;
        protected global::System.Web.UI.WebControls.DropDownList ddlCommodity;
        protected global::System.Web.UI.WebControls.TextBox tbxAmount;
        protected global::System.Web.UI.WebControls.Label labUnitName;
        protected global::System.Web.UI.WebControls.DropDownList ddlStoreroom;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCommodityShow;
        protected global::System.Web.UI.WebControls.Label labCommodityName;
        protected global::System.Web.UI.WebControls.TextBox tbxAmount2;
        protected global::System.Web.UI.WebControls.Label labUnitName2;
        protected global::System.Web.UI.WebControls.Label labStoreroomName;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
