/*
 * Shows five record counts with a purge button for each: the app message queue, unsent and sent
 * WeChat send logs, and send history by SMS and by email. Each button passes its own textbox
 * value, converted by swq.Tools.GetInt, to the matching db.Clear delete. It then recounts all five
 * and writes a Delete system log entry.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Admin
{
    public class SystemClear : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label labMsgCount1;
        protected TextBox tbxDay1;
        protected Button btnSubmit1;
        protected Label labMsgCount2;
        protected TextBox tbxDay2;
        protected Button btnSubmit2;
        protected Label labMsgCount3;
        protected TextBox tbxDay3;
        protected Button btnSubmit3;
        protected Label labMsgCount4;
        protected TextBox tbxDay4;
        protected Button btnSubmit4;
        protected Label labMsgCount5;
        protected TextBox tbxDay5;
        protected Button btnSubmit5;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统清理);

            if (!IsPostBack)
            {
                Bind();
            }
        }

        /// <summary>
        /// Recounting all five after any purge keeps every label current, not only the one whose
        /// records were deleted.
        /// </summary>
        private void Bind()
        {
            labMsgCount1.Text = db.Clear.GetAppMsgs().ToString();
            
            //未推送的消息数
            labMsgCount2.Text = db.Clear.wx_GetSendLogs(true).ToString();
            //已推送的消息数   
            labMsgCount3.Text = db.Clear.wx_GetSendLogs(false).ToString();

            //Sendto == 1 通过短信
            labMsgCount4.Text = db.Clear.GetSendLogs(1).ToString();
            //Sendto == 0 通过邮件
            labMsgCount5.Text = db.Clear.GetSendLogs(0).ToString();

        }
        /// <summary>
        /// The delete's result is not checked, so the rebind and the log entry happen whether or
        /// not anything was removed.
        /// </summary>
        protected void btnSubmit1_Click(object sender, EventArgs e)
        {
            // 清除消息发送队列表
            db.Clear.DeleteAppMsgsTran(swq.Tools.GetInt(tbxDay1.Text));
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        /// <summary>
        /// true selects the unsent WeChat records counted in labMsgCount2; btnSubmit3 passes false
        /// for the sent ones counted in labMsgCount3.
        /// </summary>
        protected void btnSubmit2_Click(object sender, EventArgs e)
        {
            // 清空微信消息未发送的记录
            db.Clear.wx_DeleteSendLogsTran(swq.Tools.GetInt(tbxDay2.Text), true);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        protected void btnSubmit3_Click(object sender, EventArgs e)
        {
            // 清除微信消息已发送的记录
            db.Clear.wx_DeleteSendLogsTran(swq.Tools.GetInt(tbxDay3.Text), false);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }

        /// <summary>
        /// Send type 1 (SMS) here and 0 (email) in btnSubmit5 must match the values GetSendLogs
        /// uses for labels 4 and 5.
        /// </summary>
        protected void btnSubmit4_Click(object sender, EventArgs e)
        {
            // 清空通过短信发送历史
            db.Clear.DeleteSendLogsTran(swq.Tools.GetInt(tbxDay4.Text), 1);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        protected void btnSubmit5_Click(object sender, EventArgs e)
        {
            // 清空通过邮件发送历史
            db.Clear.DeleteSendLogsTran(swq.Tools.GetInt(tbxDay5.Text), 0);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
    }
}
