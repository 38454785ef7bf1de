namespace VELLEREN.Mobile.Affairs
{
  public partial class EditStuClass
  {
    protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
    protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
    protected global::System.Web.UI.HtmlControls.HtmlTable tabPost;
    protected global::System.Web.UI.WebControls.DropDownList ddlClass;
    protected global::System.Web.UI.WebControls.DropDownList ddlScState;
    protected global::VELLEREN.UserCol.EditQuantifiedCol EditQuantifiedCol1;
    protected global::System.Web.UI.WebControls.DropDownList ddlContinueReg;
    protected global::System.Web.UI.WebControls.DropDownList ddlUser;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    protected global::System.Web.UI.WebControls.FormView fvClass;
  }
}
