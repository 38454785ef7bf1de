/*
 * Shows one class selection in a form view: after the purview group check, it binds the record for
 * the StuClassID query value, which must be an integer or int.Parse throws.
 */
using System;
using Rs = VELLEREN.SafeConverter;
using swq = VELLEREN.swq;
using db = VELLEREN.db;

namespace VELLEREN.Register
{
    public class StuClassShow : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView fvStuClassInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            fvStuClassInfo.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]));
            fvStuClassInfo.DataBind();
            
        }
    }
}
