/*
 * Shows one student-class record after the 教务管理权限 group check. It binds fvStuClassInfo to the
 * StuClassID query value, and int.Parse throws when that value is missing or not a number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Affairs
{
    public partial class StuClassShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);

            this.fvStuClassInfo.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
            this.fvStuClassInfo.DataBind();
        }
    }
}
