/*
 * Shows the details of one class enrolment in a FormView, looked up by the StuClassID query value
 * on every request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN;
namespace VELLEREN.Finance
{
    public class StuClassShow : autoUserInfo
    {

        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected FormView fvStuClassInfo;
        protected HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, System.EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.财务管理权限);
            // StuClassID must be present and numeric, or int.Parse throws before anything is
            // bound.
            fvStuClassInfo.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
            fvStuClassInfo.DataBind();
        }
    }
}
