/*
 * Sends every request straight to UserLoginInfo.aspx; the page renders nothing itself.
 */
using System;
using System.Web.UI.HtmlControls;
namespace VELLEREN.Frame
{
    public class Index : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected void Page_Load(object sender, EventArgs e)
        {

            Response.Redirect("UserLoginInfo.aspx");//系统欢迎页面采用后台重定向方式进行.
        }
    }
}
