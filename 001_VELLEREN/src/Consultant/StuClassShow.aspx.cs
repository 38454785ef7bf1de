/*
 * Shows one class enrolment, looked up by the StuClassID in the query string, after the
 * permission-group check.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;

namespace VELLEREN.Consultant
{
    public partial class StuClassShow : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            // Binds on every request, postbacks included. StuClassID must be an integer.
            fvStuClassInfo.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
            fvStuClassInfo.DataBind();
        }
    }
}
