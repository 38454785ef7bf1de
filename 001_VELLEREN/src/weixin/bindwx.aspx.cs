/*
 * Sets the page title and the divGZ, divBind and divSBind background images according to swq.wx,
 * and sets nothing when it is 0 or any value other than 1 or 2. In both cases divSBind shows a 350
 * by 350 code from qrcode.ashx whose content parameter is a bind URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace VELLEREN.weixin
{
    public partial class bindwx : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (swq.wx)
            {
                case 0: break;
                case 1:
                    labTitleName.Text = "云帆微信公众服务号绑定方法";
                    divGZ.Style[HtmlTextWriterStyle.BackgroundImage] = "http://service.vendor.example/wxy/wxui/gh_000000000000.jpg";
                    divBind.Style[HtmlTextWriterStyle.BackgroundImage] = swq.URLAuthority + swq.SystemVirtualPath +"images/bind.jpg";
                    // The username is encoded inside the bind URL, then the whole URL is encoded
                    // again so that it stays a single content query value.
                    divSBind.Style[HtmlTextWriterStyle.BackgroundImage] = "../mobile/qrcode.ashx?width=350&height=350&content=" + Server.UrlEncode("http://service.vendor.example/wxy/oauth_login.ashx?action=bind&&username=" + Server.UrlEncode(swq.smsAccount)); break;
                case 2:
                    labTitleName.Text = "微信公众服务号绑定方法";
                    divGZ.Style[HtmlTextWriterStyle.BackgroundImage] = swq.URLAuthority + swq.SystemVirtualPath+  swq.wx_2code;
                    divBind.Style[HtmlTextWriterStyle.BackgroundImage] = swq.URLAuthority + swq.SystemVirtualPath + "weixin/doc/images/023.png";
                    // In this case the bind URL is built from this site's own authority and
                    // virtual path.
                    divSBind.Style[HtmlTextWriterStyle.BackgroundImage] = "../mobile/qrcode.ashx?width=350&height=350&content=" + Server.UrlEncode(swq.URLAuthority+swq.SystemVirtualPath+"weixin/oauth_login.ashx?action=bind"); break;
            }
           
        }
    }
}
