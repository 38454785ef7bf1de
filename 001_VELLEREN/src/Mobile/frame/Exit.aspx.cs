/*
 * Logs the user out when logged in: it deletes the online record, abandons the session, and quits
 * both UserInfo and a new swq.wxUserInfo. Otherwise it only reports that the user has already
 * left.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.frame
{
    public partial class Exit : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserInfo.Login)
            {
                labMessage.Text = "您已经退出系统。";
            }
            else
            {
                // The online record is removed while UserInfo.UserID is still read, before Quit
                // runs.
                db.Online.DeleteOnlineTran(UserInfo.UserID);
                labMessage.Text = string.Format("您已成功退出系统！", UserInfo.TrueName);
                Session.Abandon();  //清除签入记录的标记
                UserInfo.Quit();
                swq.wxUserInfo quitusr = new swq.wxUserInfo();
                quitusr.Quit();
            }
            DataBind();
        }        

        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
    }
}
