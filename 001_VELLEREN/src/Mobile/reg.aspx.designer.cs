namespace VELLEREN.Mobile
{
    public partial class reg
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.ValidationSummary vsyMsgs;
        protected global::System.Web.UI.WebControls.Image __mt_Preview;
        protected global::System.Web.UI.HtmlControls.HtmlInputFile fileImage;
        protected global::System.Web.UI.WebControls.HiddenField imgByteString;
        protected global::System.Web.UI.WebControls.HiddenField imgUrl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_2;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;
        protected global::System.Web.UI.WebControls.HyperLink hlkNameShow;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator __StudentName;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_7;
        protected global::System.Web.UI.WebControls.RadioButtonList rblSex;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_8;
        protected global::System.Web.UI.WebControls.TextBox tbxBirthday;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_9;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.CompareValidator _ddlSchool;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_14;
        protected global::System.Web.UI.WebControls.TextBox tbxPhone;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_18;
        protected global::System.Web.UI.WebControls.TextBox tbxQQ;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_20;
        protected global::System.Web.UI.WebControls.TextBox tbxEmail;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_4;
        protected global::System.Web.UI.WebControls.RadioButtonList rblStudentType;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_33;
        protected global::System.Web.UI.WebControls.TextBox tbxSchool;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_34;
        protected global::System.Web.UI.WebControls.DropDownList ddlGrade;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_35;
        protected global::System.Web.UI.WebControls.TextBox tbxClass;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_48;
        protected global::System.Web.UI.WebControls.TextBox tbxIDcard;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_52;
        protected global::System.Web.UI.WebControls.DropDownList ddlMedia;
        protected global::System.Web.UI.WebControls.CompareValidator _ddlMedia;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_53;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_58;
        protected global::System.Web.UI.WebControls.DropDownList ddlLockState;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.WebControls.CheckBox cbxXY;
        protected global::System.Web.UI.WebControls.HyperLink hlkService;
        protected global::System.Web.UI.UpdatePanel up;
        protected global::VELLEREN.UserCol.Dictionary Dictionary1;
    }
}
