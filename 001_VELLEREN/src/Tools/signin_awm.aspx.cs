/*
 * Builds a sign-in link for the configured SMS account and displays it as a 300-pixel QR code
 * image produced by the site's own qrcode handler.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Web;
using System.Data.SqlClient;
using System.Web.Security;
using System.Xml.Xsl;

using System.Web.UI.HtmlControls;

namespace VELLEREN.Tools
{
    public partial class signin_awm : global::VELLEREN.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
             string urlstr ="http://service.signin-host.example/mtwxy/signin.aspx?action=weblogin&page=signin&username="+swq.smsAccount;
            if (!String.IsNullOrEmpty(urlstr))
            {
                // The sign-in link is URL-encoded so that its own query string stays inside the
                // content parameter instead of splitting into the handler's parameters.
                string twouri = swq.URLAuthority + "/mobile/qrcode.ashx?width=300&height=300&content=" + Server.UrlEncode(urlstr);
                // Appending the current ticks value makes the URL differ between loads, so
                // browsers fetch a fresh image rather than reusing a cached one.
                imgTwoCode.ImageUrl = twouri + "&s=" + cDateTime.Now.Ticks;
                imgTwoCode.Width = new Unit(300, UnitType.Pixel);
                imgTwoCode.Height = new Unit(300, UnitType.Pixel);
            }
            else
            {
                imgTwoCode.ImageUrl = null;
            }
        }

    }
}
