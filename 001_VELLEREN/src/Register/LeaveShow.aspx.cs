/*
 * Shows a single leave record in a form view, after the same per-module permission checks as the
 * leave list (front desk by default, academic affairs or teacher). The record is chosen by the
 * LeaveID query-string parameter.
 */
using System;
using System.Data; using static VELLEREN.swq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Register
{
    public class LeaveShow : autoUserInfo
    {
        #region 变量定义
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected FormView fvLeave;
        protected HtmlGenericControl __mt_labBack; 

        #endregion

        #region 事件处理
        protected void Page_Load(object sender, EventArgs e)
        {
            // Unlisted modules fall through to the front-desk default together with Register and
            // Finance.
            switch (ModuleType)
            {
                case ModuleType.Register:
                case ModuleType.Finance:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员请假管理);
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_学员请假登记);
                    break;
            }
            // LeaveID must be an integer string in the URL, or int.Parse throws. Binding runs on
            // every request, postbacks included.
            fvLeave.DataSource = db.Leave.GetLeave(int.Parse(Request.QueryString["LeaveID"]));
            fvLeave.DataBind();

        }
        #endregion

    }
}
