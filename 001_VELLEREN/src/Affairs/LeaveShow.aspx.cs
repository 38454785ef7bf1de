/*
 * Shows one leave record, chosen by the LeaveID query value, in a form view once the module's
 * permission checks pass.
 */
using System;

using static VELLEREN.swq;

namespace VELLEREN.Affairs
{
	/// <summary>
	/// LeaveShow 的摘要说明。
	/// </summary>
	public class LeaveShow : autoUserInfo
	{
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.FormView fvLeave;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Affairs and any other module need both the group and the leave-handling permission.
            // The teacher view needs only its group.
            switch (this.ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_请假处理);
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    break;
            }

            // LeaveID is parsed for VSchool and again for the record load. A missing or
            // non-numeric value makes int.Parse throw.
            VSchool(KeyName.LeaveID, int.Parse(Request.QueryString["LeaveID"]));
            fvLeave.DataSource = db.Leave.GetLeave(int.Parse(Request.QueryString["LeaveID"]));
            fvLeave.DataBind();
		}
	}
}
