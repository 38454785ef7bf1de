/*
 * Page whose Page_Load is empty, so it runs no code of its own on load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static VELLEREN.swq;

namespace VELLEREN.Tools
{
public class StudentBox : VELLEREN.autoUserInfo
{
    protected HtmlLink linkStyle;

    #region 页面加载事件 Page_Load
    protected void Page_Load(object sender, EventArgs e)
    {
    }
    #endregion
}
}
