/*
 * Logs the current user out. If UserInfo reports a login, it deletes the user's online record,
 * shows a success message, abandons the session and calls UserInfo.Quit. Otherwise it only shows
 * an already-logged-out message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.frame
{
    public class Exit : VELLEREN.staticUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserInfo.Login)
            {
                labMessage.Text= "您已经退出系统。";

            }else{
            // The online record is removed while UserInfo still holds the UserID, because this
            // happens before Session.Abandon and UserInfo.Quit run.
            db.Online.DeleteOnlineTran(UserInfo.UserID);

            labMessage.Text = string.Format("您已成功退出系统！",UserInfo.TrueName);

            Session.Abandon();

            UserInfo.Quit();
            }
            this.DataBind();
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {

        }
    }
}
