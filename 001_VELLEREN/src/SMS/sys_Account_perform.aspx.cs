/*
 * Admin page for the SMS account: it shows the configured account and, in one send mode, the
 * balance from the SMS web service. The SMSState app setting in the root config is switched on or
 * off by the button. It also reports the shared static SMSSend timer. Page_Load runs before
 * btnState_Click, so the click handler's label text replaces what ShowState set on that postback.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;
using System.Data.OleDb;

using VELLEREN.UserCol;

using VELLEREN.smsInterface;


namespace VELLEREN.SMS
{
    public class sys_Account : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labAccount;
        protected Label labAmount;
        protected HyperLink hlkBuySMS;
        protected Label labSendState;
        protected Button btnState;
        protected TextBox tbxSendMsg;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.媒体_媒体管理员_手机短信管理);
            if (!IsPostBack)
            {
                // Runs only on first load; on postbacks the button text comes back through view
                // state, so a click keeps the label it set.
                SMSUI();
            }

            labAccount.Text = swq.smsAccount;

            try
            {
                // The balance is fetched only when send mode is 1; any failure is swallowed and
                // leaves labAmount unchanged.
                if (swq.smsSendMode == 1)
                {
                    sms swssms = new sms();
                    swssms.Url = swq.smsServiceUrl;
                    int ss = swssms.GetBalance(swq.smsAccount, swq.smsPassword);
                    labAmount.Text = ss.ToString();
                }
            }
            catch
            {
            }

            ShowState();
        }

        protected void btnState_Click(object sender, EventArgs e)
        {
            // The direction is chosen from the button's current text, not the stored setting, and
            // SMSSend.Timer itself is never touched here.
            if (btnState.Text == "开启")
            {
                WebConfig wcSMS = new WebConfig(swq.GetRootConfigPath());
                wcSMS.SetAppSettingsNode("SMSState", "1");
                wcSMS.Save();

                labSendState.Text = "运行中...";
                btnState.Text = "停止";

            }
            else
            {
                WebConfig wcSMS = new WebConfig(swq.GetRootConfigPath());
                wcSMS.SetAppSettingsNode("SMSState", "0");
                wcSMS.Save();

                labSendState.Text = "已停止";
                btnState.Text = "开启";
            }
        }

        private void SMSUI()
        {
            if (!swq.SMSState)
            {
                btnState.Text = "开启";
            }
            else
            {
                btnState.Text = "停止";
            }
        }

        private void ShowState()
        {
            // SMSSend members are static, so the state shown is shared by all requests.
            if (SMSSend.Timer != null)
            {
                labSendState.Text = "运行中...";
                tbxSendMsg.Text = "开始时间：" + SMSSend.StartTime + "\n周期："
                    + SMSSend.Count + "\n" + SMSSend.Msgs;
            }
            else
            {
                //重启动计时器
                if (swq.SMSState && SMSSend.Timer == null)
                {
                    SMSSend pip = new SMSSend();
                    // Reported as running right after construction, without checking Timer again.
                    labSendState.Text = "运行中...";
                    tbxSendMsg.Text = "开始时间：" + SMSSend.StartTime + "\n周期："
                        + SMSSend.Count + "\n" + SMSSend.Msgs;
                }
                else
                    labSendState.Text = "已停止";
            }
        }
    }
}
