/*
 * Sets the title label and points img2 at a path joined from swq.URLAuthority,
 * swq.SystemVirtualPath and swq.wx_2code, with no separator added between them.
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
    public partial class gzh : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            labTitleName.Text = "微信公众服务号";
            img2.Src = swq.URLAuthority + swq.SystemVirtualPath + swq.wx_2code;
        }
    }
}
