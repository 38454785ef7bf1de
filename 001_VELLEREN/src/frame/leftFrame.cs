/*
 * Code-behind for the left-hand navigation frames, where each class trims or expands the top-level
 * nodes of its TreeView. On a first load in a browser reporting JavaScript, SMSLeft and
 * ServiceLeft use UserInfo.PurviewRoleContains. They expand the nodes for roles the user holds and
 * remove the nodes for roles the user lacks. In swq.SimpleMode, ServiceLeft and SystemLeft also
 * remove nodes, matched by Value, whose role or permission is in the closed lists from
 * PurviewData; they collect those nodes first and remove them after the loop. Bar calls
 * swq.JScript.AJAX33 and overrides page_LoadComplete, while the other classes declare controls
 * with empty Page_Load handlers.
 */
using System;
using System.Collections.Generic;

namespace VELLEREN.Frame {
    public class SMSLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e) {
            if (!IsPostBack) {
                if (Request.Browser.JavaScript) {
                    // Role 13 governs node 0 and role 14 governs node 1. Nodes are removed from
                    // the higher index down: removing index 0 first would shift the old node 1
                    // into slot 0, and the second Remove would take the wrong node. With neither
                    // role, old nodes 0 and 1 both go and any later nodes move up.
                    bool GroupRead = UserInfo.PurviewRoleContains(13);
                    bool GroupTran = UserInfo.PurviewRoleContains(14);
                    
                    if (GroupRead) {
                        TreeView1.Nodes[0].Expanded = true;
                    }

                    if (GroupTran) {
                        TreeView1.Nodes[1].Expanded = true;
                    }

                    if (!GroupTran)
                    {
                        TreeView1.Nodes.Remove(TreeView1.Nodes[1]);
                    }

                    if (!GroupRead)
                    {
                        TreeView1.Nodes.Remove(TreeView1.Nodes[0]);
                    }
                }
            }
        }
    }

    public class AffairsLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e) {
        }
    }

    public class Bar : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.AJAX33();
        }
        /// <summary>
        /// The empty override keeps the base class's page_LoadComplete code from running for this
        /// page, since it never calls base.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
    }

    public class FinanceLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e) {
        }
    }

    public class PersonnelLeft : baseLeft
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }

    public class ServiceLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        /// <summary>
        /// Filled on every load, postbacks included, though it is only read inside the first-load
        /// branch.
        /// </summary>
        private List<PurviewRole> close_Role = null;
        protected void Page_Load(object sender, EventArgs e) {
            close_Role = PurviewData.close_Role();
            if (!IsPostBack) {
                if (Request.Browser.JavaScript) {

                    // Roles 1, 2 and 3 govern nodes 0, 1 and 2. Role 3 takes precedence for
                    // expansion: a user with roles 1 and 3 sees node 0 collapsed and node 2
                    // expanded. Removal runs from index 2 down to 0, so each index still points at
                    // its original node.
                    bool GroupCustomer = UserInfo.PurviewRoleContains(1);
                    bool GroupTransact = UserInfo.PurviewRoleContains(2);
                    bool GroupEduAffairs = UserInfo.PurviewRoleContains(3);

                    if (GroupCustomer) {
                        TreeView1.Nodes[0].Expanded = true;
                    }
                    if (GroupTransact) {
                        TreeView1.Nodes[1].Expanded = true;
                    }
                    if (GroupEduAffairs)
                    {
                        TreeView1.Nodes[0].Expanded = false;
                        TreeView1.Nodes[1].Expanded = false;
                        TreeView1.Nodes[2].Expanded = true;
                    }
                    if (!GroupEduAffairs)
                    {
                        TreeView1.Nodes.Remove(TreeView1.Nodes[2]);
                    }
                    if (!GroupTransact)
                    {
                        TreeView1.Nodes.Remove(TreeView1.Nodes[1]);
                    }

                    if (!GroupCustomer)
                    {
                        TreeView1.Nodes.Remove(TreeView1.Nodes[0]);
                    }

                }
                // This block runs on every first load, whether or not the browser reported
                // JavaScript. It walks whatever nodes remain after the role pruning.
                if (swq.SimpleMode) {
                    bool EdgMngRemove = false;
                    List<System.Web.UI.WebControls.TreeNode> Remove1 = new List<System.Web.UI.WebControls.TreeNode>();
                    foreach(System.Web.UI.WebControls.TreeNode t in TreeView1.Nodes){
                        switch (t.Value) {
                            case "gwgzt":
                                if (close_Role.Contains(PurviewRole.顾问)) {
                                    Remove1.Add(t);
                                    EdgMngRemove = true;
                                }
                                break;
                            case "gwgly":
                                if (close_Role.Contains(PurviewRole.顾问管理者)) {
                                    Remove1.Add(t);
                                    EdgMngRemove = true;
                                }
                                break;
                            // The "bmkf" node is expanded only if an earlier node in the loop was
                            // marked for removal: it follows "gwgzt" (role 1) and comes before
                            // "gwgly" (role 3), as the role checks above index the nodes.
                            case "bmkf":
                                if (EdgMngRemove) t.Expanded = true;
                                break;
                        }
                    }
                    
                    // Removal waits until the walk ends, so the node collection is not changed
                    // while foreach enumerates it.
                    foreach (System.Web.UI.WebControls.TreeNode t in Remove1) {
                        TreeView1.Nodes.Remove(t);
                    }
                }
            }
        }
    }

    public class StoreroomLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e) {
        }
    }

    public class SystemLeft : baseLeft {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        private List<Purviews> close_Pur = null;
        /// <summary>
        /// Unlike the other menus, this runs on postbacks too and ignores JavaScript support; it
        /// changes nothing outside SimpleMode. Each node Value maps to one permission, except sjdr,
        /// which is removed only when both of its listed permissions are closed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            close_Pur = PurviewData.close_Purview();
            if (swq.SimpleMode) {
                List<System.Web.UI.WebControls.TreeNode> Remove1 = new List<System.Web.UI.WebControls.TreeNode>();
                foreach (System.Web.UI.WebControls.TreeNode t in TreeView1.Nodes) {
                    switch (t.Value) {
                        case "zdgl":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_字典设置)) {
                                Remove1.Add(t);
                            }
                            break;
                        case "xttx":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_系统提醒)) {
                                Remove1.Add(t);
                            }
                            break;

                        case "wxsz":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_微信管理))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        case "pjgl":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_评价老师管理))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        case "glgj":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_管理员工具))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        case "zdgl2":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_自定义字段管理))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        case "sjdr":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_正式学员数据导入) && close_Pur.Contains(Purviews.系统_系统管理员_潜在学员数据导入))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        case "sjbf":
                            if (close_Pur.Contains(Purviews.系统_系统管理员_数据备份))
                            {
                                Remove1.Add(t);
                            }
                            break;
                        
                    }
                }

                foreach (System.Web.UI.WebControls.TreeNode t in Remove1)
                {
                    TreeView1.Nodes.Remove(t);
                }
            }
        }
    }

    public class TeacherLeft : baseLeft
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
