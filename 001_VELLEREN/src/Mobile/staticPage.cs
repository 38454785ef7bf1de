/*
 * Handler base whose constructor passes false to basePage, so derived handlers skip the login
 * check and its not-logged-in error.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;

namespace VELLEREN.Mobile
{
    /// <summary>
    /// 不自动验证登录的处理程序
    /// </summary>
    public class staticPage : basePage
    {
        public staticPage() : base(false)
        {
        }
    }
}
