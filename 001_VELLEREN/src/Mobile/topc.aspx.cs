/*
 * Sets Session["PC"] to true and shows a switching message; the empty page_LoadComplete override
 * keeps the base class's version from running.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;
using static VELLEREN.swq;
using VELLEREN.api;
using static VELLEREN.db;

namespace VELLEREN.Mobile
{
    public partial class topc : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["PC"] = true;
            labMessage.Text = "正在转到PC版……";
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
    }
}
