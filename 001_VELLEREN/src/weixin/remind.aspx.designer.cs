namespace VELLEREN.weixin
{
    public partial class remind
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanSetMBID;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAddBill;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRemark;
    }
}
