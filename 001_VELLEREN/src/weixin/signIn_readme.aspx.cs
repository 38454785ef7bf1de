/*
 * Shows the sign-in setup notes page once the media-permission checks pass, registering the window
 * script and running page-level data binding only on the first load.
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
    public partial class signIn_readme : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);

            CallPurview(Purviews.媒体_媒体管理员_微信签到设置);

            swq.JScript.regWin();
            if (!IsPostBack)
            {
                DataBind();
            }
        }
    }
}
