namespace VELLEREN.Mobile.frame
{
    public partial class Index
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Moblie.User_Col.col_Slide col_Slide1;
        protected global::System.Web.UI.WebControls.Literal litName;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlPurviewGroup;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pg1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pg2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pg3;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pg4;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pg7;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRemind;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearch;
        protected global::System.Web.UI.WebControls.Repeater repAnns;
    }
}
