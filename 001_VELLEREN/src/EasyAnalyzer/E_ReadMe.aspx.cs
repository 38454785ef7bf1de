/*
 * Shows a static page to users who pass the administrative permission group check and the analyzer
 * permission check.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;

namespace VELLEREN.EasyAnalyzer
{
    public partial class ReadMe : autoUserInfo
    {
        public int SearchID = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.行政管理权限);
            CallPurview(Purviews.行政_决策者_超级分析器);

        }
    }
}
