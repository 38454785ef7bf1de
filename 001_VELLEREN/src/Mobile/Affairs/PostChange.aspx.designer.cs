namespace VELLEREN.Mobile.Affairs
{
  public partial class PostChange
  {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
    protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
    protected global::System.Web.UI.WebControls.Label labStudentID;
    protected global::System.Web.UI.WebControls.Label labStudentName;
    protected global::System.Web.UI.WebControls.FormView fvClass;
    protected global::System.Web.UI.WebControls.RadioButtonList ddlChangeType;
    protected global::VELLEREN.UserCol.QuantifiedCol QuantifiedCol1;
    protected global::System.Web.UI.WebControls.TextBox tbxIntoAccount;
    protected global::System.Web.UI.WebControls.Label labMsg;
    protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
    protected global::System.Web.UI.WebControls.TextBox tbxRemark;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trGetDate;
    protected global::System.Web.UI.WebControls.TextBox tbxGetDateTime;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trNewClass;
    protected global::System.Web.UI.WebControls.DropDownList ddlNewStuClass;
    protected global::System.Web.UI.WebControls.DropDownList ddlUser;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    protected global::VELLEREN.UserCol.Remark imgBig;
  }
}
