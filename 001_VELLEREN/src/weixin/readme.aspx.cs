/*
 * Public page, without the autoUserInfo permission checks, that sets baseUrl for its markup on
 * each load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.api;

namespace VELLEREN.weixin
{
    public partial class readme : System.Web.UI.Page
    {
        /// <summary>
        /// 基地址包含路径，含“/”结束。
        /// </summary>
        public string baseUrl { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // baseUrl is the URL authority followed by the system virtual path. A missing action
            // parameter parses as 0, and a non-numeric one makes int.Parse throw.
            baseUrl = swq.URLAuthority + swq.SystemVirtualPath;

            switch (int.Parse(Request.QueryString["action"] ?? "0"))
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }
        }

        protected void btnGetToken_Click(object sender, EventArgs e)
        {
        }
    }
}
