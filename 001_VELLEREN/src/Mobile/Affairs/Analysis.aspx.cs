/*
 * Shows two reminder counts for the signed-in user's school on a mobile page, after checking the
 * 教务管理权限 permission group. On first load both counts are written as whole numbers into two links.
 * Only the first link gets a target, and that target carries this page's path and query as GetUrl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Affairs
{
    public class Analysis : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected col_Header col_Header1;
        protected HyperLink hlkNum0;
        protected HyperLink hlkNum1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            col_Header1.SelectedModule = Module.jiaowu;
            if (!IsPostBack)
            {
                // Only indexes 0 and 1 are read, so the returned list must hold at least two
                // entries. The "f0" format prints 3.0 as "3".
                System.Collections.Generic.List<decimal> r = db.Mobile.GetAffairsReminder(UserInfo.SchoolID);
                hlkNum0.Text = r[0].ToString("f0");
                hlkNum1.Text = r[1].ToString("f0");
                if (r[0] > 0)
                {
                    // The link is set only when the first count is above zero, so a count of 0
                    // shows as plain text.
                    hlkNum0.NavigateUrl = "../Class/ArrangeClass.aspx?GetUrl=" + swq.Web.PathAndQuery();
                }
                if (r[1] > 0)
                {
                }
            }
        }
    }
}
