/*
 * Fills TreeView1 with one node per search row from swq.Cache, covering all searches when groupID
 * is -1 or one group otherwise. Type-0 rows link to search.aspx and the other rows link into
 * PlugIns. Every node targets a window name made fresh on each request, and the same name is set
 * on _mt_sub_right.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN;

namespace VELLEREN.Search
{
    //查询结果列表。
    //=================
    public class SearchItems : VELLEREN.autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected TreeView TreeView1;
        protected HtmlGenericControl _mt_sub_right;

        /// <summary>
        /// 初始化。
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.其它_普通用户_查询分析);
            // groupID must be an integer in the query string. The group purview is checked only
            // for positive IDs, so -1 and 0 skip it.
            int groupID = int.Parse(Request.QueryString["groupID"]);
            if (groupID > 0) { CallPurviewGroup(groupID); }
            // Each request gets a name such as "n_" followed by the current tick count, and every
            // node uses it as its target.
            string t = DateTime.Now.Ticks.ToString();           
            t = "n_" + t;
            _mt_sub_right.Attributes.Add("name", t);
            DataTable dt = swq.Cache.Fill(groupID == -1 ? swq.Cache.GetSearch() : swq.Cache.GetSearch(groupID), (string)null);
            foreach (DataRow dr in dt.Rows)
            {
                // SearchID ends up as the first row's ID, and stays 0 when the list is empty.
                if (SearchID == 0) { SearchID = (int)dr["SearchID"]; }
                if ((int)dr["SearchType"] == 0)
                    TreeView1.Nodes.Add(new TreeNode("<span style='margin-left:3px'>" + System.Web.HttpUtility.HtmlEncode((string)dr["SearchName"]) + "</span>", "", GetSqlIcoUrl(dr["SearchType"], dr["Source"]), string.Format("../Search/search.aspx?SearchID={0}", dr["SearchID"]), t));
                else
                    TreeView1.Nodes.Add(new TreeNode("<span style='margin-left:3px'>" + System.Web.HttpUtility.HtmlEncode((string)dr["SearchName"]) + "</span>", "", GetSqlIcoUrl(dr["SearchType"], dr["Source"]), string.Format("../PlugIns/{0}", dr["Params"]), t));
            }
        }
        public int SearchID = 0;

        /// <summary>
        /// 查询的图标：系统查询（SearchType 0）为 SQL 图标，插件与应用为插件图标
        /// </summary>
        private string GetSqlIcoUrl(object SearchType, object Source)
        {
            return Convert.ToInt32(SearchType) == 0 ? "../Images/leftico/icon_sql.gif" : "../Images/leftico/icon_plugins.gif";
        }
    }
}
