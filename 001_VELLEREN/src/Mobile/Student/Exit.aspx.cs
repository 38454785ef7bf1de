/*
 * Signs the student out by expiring the student login cookies and the WeChat user state, then
 * shows a confirmation.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Mobile.Student
{
    public partial class Exit : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!StuInfo.Login)
            {
                labMessage.Text = "您已经退出了本系统。";
            }
            else
            {
                this.StuInfo.Quit();

                new wxUserInfo().Quit();
                
                // There are no placeholders, so Format returns the text unchanged.
                labMessage.Text = string.Format("您已成功退出系统！", "");
            }
            DataBind();
        }
    }
}
