namespace VELLEREN.WeiXin
{
    public partial class VoucherManage
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.WebControls.Image imgIco;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName0;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName1;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName2;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName3;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName4;

        protected global::System.Web.UI.WebControls.TextBox tbxVoucherGroupName5;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.Repeater repBlock;
    }
}
