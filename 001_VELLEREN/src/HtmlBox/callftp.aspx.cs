/*
 * When the query string has a non-empty "ftp" value, registers a startup script that reloads the
 * grandparent window at its current address, using location.replace so no extra history entry is
 * added.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.HtmlBox
{
    public class callftp : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!string.IsNullOrEmpty(Request.QueryString["ftp"]))
            {
                string m = @"parent.parent.location.replace(parent.parent.location.href);";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("reload_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "reload_js", m,true);
                }
            }
        }
    }
}
