/*
 * Builds the left-hand navigation tree for back-office pages when a page first loads. It pads the
 * text of the top two levels of the "TreeView1" tree with a spacing span, then picks a data group
 * from the requesting page's file name. Using that group, it fills or links the "search" node with
 * saved queries. The constructor hooks page_Load onto the Load event, so deriving pages get this
 * behaviour without overriding anything. Saved queries appear either as one link to a listing page
 * or as child nodes built from rows of a search table; the node is removed when that table is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 用户后台管理页面左侧基类
    /// </summary>
    public class baseLeft : autoUserInfo
    {
        public baseLeft()
        {
            // Subscribing here means every derived page runs page_Load on load; a subclass needs
            // no extra code to get the tree setup.
            this.Page.Load += new EventHandler(page_Load);
        }

        /// <summary>
        /// 页面装载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void page_Load(object sender, EventArgs e)
        {
            // On postbacks nothing below runs, including the final DataBind, so the tree is built
            // and wrapped only once per first request.
            if (!IsPostBack)
            {
                if (this.Page.Form.FindControl("TreeView1") != null)
                {
                    TreeView treeView = (TreeView)this.Page.Form.FindControl("TreeView1");
                    // Only root nodes and their direct children are wrapped; nodes deeper than
                    // that keep their plain text.
                    foreach (TreeNode node in treeView.Nodes)
                    {
                        node.Text = "<span style='margin-left:3px'>" + node.Text + "</span>";
                        foreach (TreeNode child in node.ChildNodes)
                        {
                            child.Text = "<span style='margin-left:3px'>" + child.Text + "</span>";
                        }
                    }
                    #region 加载用户自定义查询

                    int DataGroup = 0;
                    string temp = Request.Url.AbsolutePath;
                    // For "/Admin/ServiceLeft.aspx", the last slash is found, the file name
                    // "ServiceLeft.aspx" is cut out after it and lowercased to "serviceleft.aspx";
                    // with no slash, pos is 0 and the whole path is used.
                    int pos = temp.LastIndexOf('/') + 1;
                    temp = temp.Substring(pos, temp.Length - pos).ToLower();
                    string tempdatagroup = "";
                    // A file name matching no case leaves DataGroup at 0 and the title empty;
                    // "searchlist.aspx" sets -1 and no title.
                    switch (temp)
                    {
                        case "serviceleft.aspx":
                            DataGroup = (int)DataGroupType.Service;
                            tempdatagroup = "客服";
                            break;
                        case "teacherleft.aspx":
                            DataGroup = (int)DataGroupType.Teacher;
                            tempdatagroup = "老师工作台";
                            break;
                        case "affairsleft.aspx":
                            DataGroup = (int)DataGroupType.Affairs;
                            tempdatagroup = "教务";
                            break;
                        case "financeleft.aspx":
                            DataGroup = (int)DataGroupType.Finance;
                            tempdatagroup = "财务";
                            break;
                        case "storeroomleft.aspx":
                            DataGroup = (int)DataGroupType.Storeroom;
                            tempdatagroup = "仓库";
                            break;
                        case "personnelleft.aspx":
                            DataGroup = (int)DataGroupType.Personnel;
                            tempdatagroup = "人事";
                            break;
                        case "policyleft.aspx":
                            DataGroup = (int)DataGroupType.Policy;
                            tempdatagroup = "行政";
                            break;
                        case "smsleft.aspx":
                            DataGroup = (int)DataGroupType.Sms;
                            tempdatagroup = "短信";
                            break;
                        case "systemleft.aspx":
                            DataGroup = (int)DataGroupType.System;
                            tempdatagroup = "系统";
                            break;
                        case "searchlist.aspx":
                            DataGroup = -1;
                            break;
                    }
                    // Only positive groups reach CallPurviewGroup, so neither 0 nor -1 triggers
                    // it.
                    if (DataGroup > 0)
                    {
                        CallPurviewGroup(DataGroup);
                    }
                    TreeNode searchnode = treeView.FindNode("search");
                    const string str_searchID = "SearchID={0}";
                    const string str_resultpage = "../Search/search.aspx?" + str_searchID;
                    const string str_imgurl = "../Images/leftico/icon_sql.gif";
                    const string str_pluginsimg = "../Images/leftico/icon_plugins.gif";
                    const string str_nodetext = "<span style='margin-left:3px'>{0}</span>";
                    const string str_target = "__mt_iframe_right";
                    if (searchnode != null)
                    {
                        // With SearchShowType 1 the node becomes a single link to SearchItems.aspx
                        // carrying the encoded title, the group id and the current tick count,
                        // which makes the URL differ on each load.
                        if (swq.SearchShowType == 1)
                        {
                            searchnode.Target = str_target;
                            long tick = System.DateTime.Now.Ticks;
                            searchnode.NavigateUrl = "../Search/SearchItems.aspx?title=" + HttpContext.Current.Server.UrlEncode(tempdatagroup) +
                                "&groupid=" + DataGroup + "&tick=" + tick;
                        }
                        else
                        {
                            // DataGroup -1 calls the parameterless GetSearch overload; every other
                            // value, including 0, passes the group number.
                            DataTable dtSearch = swq.Cache.Fill(DataGroup == -1 ? swq.Cache.GetSearch() : swq.Cache.GetSearch(DataGroup), null);
                            // With no rows the search node is removed from the tree rather than
                            // left empty.
                            if (dtSearch.Rows.Count == 0)
                            {
                                treeView.Nodes.Remove(searchnode);
                            }
                            else
                            {
                                #region 插入节点
                                foreach (DataRow dr in dtSearch.Rows)
                                {
                                    // System-type rows link to search.aspx with their SearchID and
                                    // the query icon, e.g. SearchID 7 gives
                                    // "../Search/search.aspx?SearchID=7"; other rows link to
                                    // "../PlugIns/" plus their Params value with the plugin icon,
                                    // all opening in the right-hand frame.
                                    if ((int)dr["SearchType"] == (int)SearchClass.SearchType.System)
                                        searchnode.ChildNodes.Add(new TreeNode(string.Format(str_nodetext, (string)dr["SearchName"]), "", str_imgurl,
                                           string.Format(str_resultpage, dr["SearchID"]),
                                           str_target));
                                    else
                                        searchnode.ChildNodes.Add(new TreeNode(string.Format(str_nodetext, (string)dr["SearchName"]), "", str_pluginsimg,
                                        string.Format("../PlugIns/{0}", dr["Params"]), str_target));
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                    // When the browser reports no JavaScript support, expansion depth is set to 1.
                    if (!Request.Browser.JavaScript)
                    {
                        treeView.ExpandDepth = 1;//节点展开深度
                    }
                }
                // Binding runs after all tree changes, and only on the first load.
                base.DataBind();
            }
        }
    }
}
