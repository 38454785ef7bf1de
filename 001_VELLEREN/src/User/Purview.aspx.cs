/*
 * Shows the signed-in user's name and group names, and lists permissions grouped by module, each
 * marked from the user's flag lists. Page_Load loads the user's PurviewInfo and the three "close"
 * lists on every request, because the helper methods and ItemDataBound handlers read them. Data
 * binding happens only on first load. Permission, group and role IDs are 1-based and map to
 * 0-based positions in the flag lists. When swq.SimpleMode is on, closed modules and roles are
 * hidden, closed permissions are greyed, and a fixed set of administrative permissions gets a
 * colour and tooltip.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace VELLEREN.User
{
    public partial class Purview : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected Label labTrueName;
        protected Label labUserGroupName;
        protected Repeater repGroup;
        protected HtmlGenericControl __mt_labBack;

        public PurviewData pd = null;
        public UserPurview up = null;

        private List<PurviewGroup> close_Module = null;
        private List<PurviewRole> close_Role = null;
        private List<Purviews> close_Pur = null;

        /// <summary>
        /// pd, up and the close lists are assigned before the IsPostBack check so they are set on
        /// postbacks too, not only when the page first binds.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            pd = new PurviewData();
            up = UserInfo.PurviewInfo;
            close_Module = PurviewData.close_Module();
            close_Role = PurviewData.close_Role();
            close_Pur = PurviewData.close_Purview();
            if (!IsPostBack)
            {
                // The first row of the user's record supplies the fields passed to ShowUser, which
                // builds the name label's markup.
                DataRow dr = db.Users.GetUser(UserInfo.UserID).Rows[0];
                labTrueName.Text = ShowUser(dr["TrueName"], dr["UserFace"], dr["SignInID"], dr["Phone"], dr["FingerState"], dr["FingerCode"], "", dr["wxState"], dr["mtwxState"]);
                labUserGroupName.Text = UserInfo.PurviewInfo.GroupNames;
                // The repeater is bound to the permission groups from PurviewData; the page-level
                // DataBind on the next line performs the actual binding.
                repGroup.DataSource = pd.GetPurviewGroup();
                DataBind();
            }
        }

        /// <summary>
        /// Returns an icon span followed by the permission name. The ID is 1-based, so ID 3 reads
        /// Items[2]; a flag of 1 gives the green ok icon and any other value the red remove icon.
        /// </summary>
        public string GetBool(int PurviewID, string PurviewName)
        {
            string result = "";
            string pname = PurviewName;
            if (PurviewID <= up.Purview.Items.Count)
            {
                if (up.Purview.Items[PurviewID - 1] == 1)
                {
                    result = string.Format("<span class=\"{0}\" style=\"color: #72C900; \"></span>", "glyphicon glyphicon-ok-sign btn");
                }
                else
                {
                    result = string.Format("<span class=\"{0}\" style=\"color: #FC4646; \"></span>", "glyphicon glyphicon-remove-sign btn");
                }
            }
            else
            {
                // An ID past the end of the flag list is shown with the green ok icon, whereas
                // GetVisible returns false for the same ID.
                result = string.Format("<span class=\"{0}\" style=\"color: #72C900; \"></span>", "glyphicon glyphicon-ok-sign btn");
            }
            // In simple mode a closed permission replaces whichever icon was chosen above with two
            // non-breaking spaces and wraps the name in grey, so it reads as unavailable rather
            // than granted or denied.
            if (swq.SimpleMode)
            {
                Purviews pid = (Purviews)PurviewID;
                if (close_Pur.Contains(pid))
                {
                    result = @"&nbsp;&nbsp;";
                    pname = "<span style='color:#c0c0c0'>" + PurviewName + "</span>";
                }
            }
            return result + pname;
        }

        /// <summary>
        /// True only when the 1-based ID falls within the group flag list and its flag is 1. For
        /// example, with three flags, ID 4 returns false without reading the list.
        /// </summary>
        public bool GetGroupVisible(int PurviewGroupID)
        {
            if (PurviewGroupID <= up.PurviewGroup.Items.Count)
            {
                if (up.PurviewGroup.Items[PurviewGroupID - 1] == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as GetGroupVisible but checked against the role flag list; the parameter,
        /// despite its name, is used as a role ID.
        /// </summary>
        public bool GetRoleVisible(int PurviewGroupID)
        {
            if (PurviewGroupID <= up.PurviewRole.Items.Count)
            {
                if (up.PurviewRole.Items[PurviewGroupID - 1] == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule against the permission flag list, so an ID past the end is treated as not
        /// granted here.
        /// </summary>
        public bool GetVisible(int PurviewID)
        {
            if (PurviewID <= up.Purview.Items.Count)
            {
                if (up.Purview.Items[PurviewID - 1] == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The row's PurviewGroupID is cast to the PurviewGroup enum and looked up in close_Module.
        /// A match hides the item's class1 element with an inline display:none style, leaving it in
        /// the page.
        /// </summary>
        protected void repGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (swq.SimpleMode)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int PurviewGroupID = (int)dr["PurviewGroupID"];
                if (close_Module.Contains((PurviewGroup)PurviewGroupID))
                {
                    HtmlGenericControl c = (HtmlGenericControl)e.Item.FindControl("class1");
                    c.Attributes.Add("style", "display:none");
                }
            }
        }

        /// <summary>
        /// Role rows follow the same pattern: RoleID is cast to PurviewRole and checked against
        /// close_Role, and a match hides the class2 element.
        /// </summary>
        protected void repRole_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (swq.SimpleMode)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int RoleID = (int)dr["RoleID"];
                if (close_Role.Contains((PurviewRole)RoleID))
                {
                    HtmlGenericControl c = (HtmlGenericControl)e.Item.FindControl("class2");
                    c.Attributes.Add("style", "display:none");
                }
            }
        }

        /// <summary>
        /// Changes only the styling of the labImg label, not whether the permission shows as
        /// granted. Outside simple mode no item is touched.
        /// </summary>
        protected void dlPurview_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (swq.SimpleMode)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int PurviewID = (int)dr["PurviewID"];
                Label labImg = (Label)e.Item.FindControl("labImg");
                Purviews pId = (Purviews)PurviewID;
                switch (pId)
                {
                    case Purviews.客服_顾问管理者_潜在资源分配:
                    case Purviews.客服_顾问管理者_客户状态设置:
                    case Purviews.客服_顾问管理者_咨询课程设置:
                    case Purviews.客服_顾问管理者_广告媒体设置:
                    case Purviews.教务_教务_时间段设置:
                    case Purviews.教务_教务_假日设置:
                    case Purviews.财务_财务_账目分类:
                    case Purviews.财务_财务_帐户设置:
                    case Purviews.仓库_仓管_供应商管理:
                    case Purviews.仓库_仓管_产品分类:
                    case Purviews.仓库_仓管_产品单位:
                    case Purviews.仓库_仓管_仓库设置:
                    case Purviews.人事_人事_奖罚类型设置:
                    case Purviews.行政_报表开发者_查询管理:
                    case Purviews.行政_报表开发者_SQL查询:
                    case Purviews.行政_报表开发者_数据集:
                    case Purviews.行政_报表开发者_报表管理:
                    case Purviews.行政_报表开发者_默认报表:
                    case Purviews.媒体_媒体管理员_微信基础设置:
                    case Purviews.媒体_媒体管理员_微信图文管理:
                    case Purviews.媒体_媒体管理员_微信消息模板:
                    case Purviews.媒体_媒体管理员_微信绑定管理:
                    case Purviews.媒体_媒体管理员_微信扫生二维码:
                    case Purviews.媒体_媒体管理员_微信普通二维码:
                    case Purviews.媒体_媒体管理员_微信优惠券管理:
                    case Purviews.媒体_媒体管理员_微信签到设置:
                    case Purviews.媒体_媒体管理员_查看正在发送微信:
                    case Purviews.媒体_媒体管理员_查看微信发送回馈:
                    case Purviews.媒体_媒体管理员_查看微信发送日志:
                    case Purviews.媒体_媒体管理员_手机短信管理:
                    case Purviews.媒体_媒体管理员_系统公告管理:
                    case Purviews.媒体_媒体管理员_微信端广告板:
                    case Purviews.系统_系统管理员_基础参数:
                    case Purviews.系统_系统管理员_校区管理:
                    case Purviews.系统_系统管理员_课程管理:
                    case Purviews.系统_系统管理员_其它收费:
                    case Purviews.系统_系统管理员_收费方式:
                    case Purviews.系统_系统管理员_字典设置:
                    case Purviews.系统_系统管理员_用户管理:
                    case Purviews.系统_系统管理员_系统提醒:
                    case Purviews.系统_系统管理员_评价老师管理:
                    case Purviews.系统_系统管理员_自定义字段管理:
                    case Purviews.系统_系统管理员_数据备份:
                    case Purviews.系统_系统管理员_数据管理:
                    case Purviews.系统_系统管理员_潜在学员数据导入:
                    case Purviews.系统_系统管理员_正式学员数据导入:
                    case Purviews.系统_系统管理员_管理员工具:
                    case Purviews.系统_系统管理员_安全策略:
                    case Purviews.系统_系统管理员_系统清理:
                    case Purviews.系统_系统管理员_系统信息:
                        {
                            // The tooltip says the permission is generally not given to branch
                            // supervisors and is meant only for the head-office super
                            // administrator.
                            labImg.Attributes.Add("style", "color:#ad7722");
                            labImg.Attributes.Add("title", "此权限一般不允许赋给分校主管，仅供总校超级管理员使用。");
                        }
                        // Every listed case falls through to the same block; any other permission
                        // ID reaches the default branch and keeps its normal styling.
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
