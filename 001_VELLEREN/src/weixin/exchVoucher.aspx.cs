/*
 * Page class whose load handler and search-click handler are both empty, so a request or click
 * runs no code of this class beyond what the autoUserInfo base does.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace VELLEREN.WeiXin
{
    public partial class exchVoucher : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {

        }
    }
}
