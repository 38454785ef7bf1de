namespace VELLEREN.Finance
{
    public partial class PointsExchange
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labStudentName;

        protected global::System.Web.UI.WebControls.Label labPoints;

        protected global::System.Web.UI.WebControls.DropDownList ddlCommodity;

        protected global::System.Web.UI.WebControls.TextBox tbxAmount;

        protected global::System.Web.UI.WebControls.Label labUnitName;

        protected global::System.Web.UI.WebControls.DropDownList ddlStoreroom;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
    }
}
