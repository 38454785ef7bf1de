/*
 * Shows whether the SMS send and receive timers are running, and the SMS account balance. On each
 * load it reads the static fields of SMSSend and ClientReceiveSMS; a non-null Timer counts as
 * running, and its start time, count and message text are shown. The balance is fetched from the
 * remote service only when swq.smsSendMode is 1.
 */
namespace VELLEREN.Mobile.SMS {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data.OleDb;// ADO.NET组件

    public partial class sys_Account : m.autoUserInfo {
        //警告：本页有可能会被数据库还原所覆盖！

        protected void Page_Load(object sender, EventArgs e) {
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaoliu;
            if (SMSSend.Timer != null) {
                labSendState.Text = "运行中...";
                tbxSendMsg.Text = "开始时间：" + SMSSend.StartTime
                    + "\n周期：" + SMSSend.Count
                    + "\n" + SMSSend.Msgs;
            } else {
                labSendState.Text = "已停止";
            }
            labAccount.Text = swq.smsAccount;
            // Any failure of the balance call is swallowed, so labAmount keeps its markup value
            // and the rest of the page still renders.
            try {
                if (swq.smsSendMode == 1) {
                    smsInterface.sms sms = new smsInterface.sms();
                    sms.Url = swq.smsServiceUrl;
                    int Amount = sms.GetBalance(swq.smsAccount, swq.smsPassword);
                    labAmount.Text = Amount.ToString();
                }
            } catch {
            }
            if (ClientReceiveSMS.Timer != null) {
                labReceiveState.Text = "运行中...";
                tbxReceiveMsg.Text = "开始时间：" + ClientReceiveSMS.StartTime
                    + "\n周期：" + ClientReceiveSMS.Count
                    + "\n" + ClientReceiveSMS.Msg;
            } else {
                labReceiveState.Text = "已停止";
            }
        }
    }

}//namespace
