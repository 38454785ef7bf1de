/*
 * Gives the navigation tree's link target and the _mt_sub_right element a shared name that is new
 * on each load, so the tree's links open in this page's own element. The name is set on the
 * element first, then SetTarget walks each root node and its descendants recursively.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace VELLEREN.EasyAnalyzer
{
    public partial class SearchItems : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.行政管理权限);
            CallPurview(Purviews.行政_决策者_超级分析器);

            string tick = DateTime.Now.Ticks.ToString();
            tick = "n_" + tick;
            _mt_sub_right.Attributes.Add("name", tick);
            foreach (TreeNode tn in TreeView1.Nodes)
            {
                SetTarget(tn, tick);
            }
        }
        /// <summary>
        /// Only nodes whose target is exactly the placeholder are changed; all other targets stay
        /// as they are.
        /// </summary>
        private void SetTarget(TreeNode tn, string tick)
        {
            if (tn.Target == "_mt_sub_right")
            {
                tn.Target = tick;
            }
            foreach (TreeNode nd in tn.ChildNodes)
            {
                if(nd.Target=="_mt_sub_right")
                {
                    nd.Target = tick;
                }
                if (nd.ChildNodes.Count > 0)
                {
                    SetTarget(nd, tick);
                }

            }
        }
    }
}
