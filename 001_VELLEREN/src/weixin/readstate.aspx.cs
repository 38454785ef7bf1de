/*
 * Lists every read record for one message in a grid, reloading and rebinding on each request.
 */
using System;
using System.Data;
using static VELLEREN.swq;

namespace VELLEREN.weixin
{
    public class readstate : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // int.Parse makes msgID required; a missing or non-numeric value throws.
            DataTable dt = db.wx_Read.GetReads(int.Parse(Request.QueryString["msgID"]));
            this.GridView1.DataSource = dt;
            this.GridView1.DataBind();

        }
}
}
