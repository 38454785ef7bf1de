/*
 * Renders the mobile header: a home link followed by one link per module, with the module chosen
 * by the hosting page marked. The page sets SelectedModule, which lives in ViewState and so
 * survives postbacks. The links are built in PreRender, after the page's load and event code has
 * had the chance to set the module.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.User_Col
{
    /// <summary>
    /// 手机版的模块
    /// </summary>
    public enum Module
    {
        /// <summary>
        /// 教务
        /// </summary>
        jiaowu = 1,

        /// <summary>
        /// 老师
        /// </summary>
        laoshi = 2,

        /// <summary>
        /// 财务
        /// </summary>
        caiwu = 3,

        /// <summary>
        /// 客服
        /// </summary>
        kefu = 4,

        /// <summary>
        /// 交流（短信）
        /// </summary>
        jiaoliu = 5,

        /// <summary>
        /// 系统
        /// </summary>
        xitong = 6,

        /// <summary>
        /// 校长
        /// </summary>
        xiaozhang = 7
    }

    /// <summary>
    /// 手机版页头：首页链接和各模块的导航，当前模块突出显示
    /// </summary>
    public partial class col_Header : System.Web.UI.UserControl
    {
        protected Literal litModules;

        /// <summary>
        /// 各模块的名称和入口页
        /// </summary>
        private static readonly string[,] modules = new string[,]
        {
            { "jiaowu", "教务", "~/Mobile/Class/ClassList.aspx" },
            { "laoshi", "老师", "~/Mobile/Teacher/Index.aspx" },
            { "caiwu", "财务", "~/Mobile/Finance/Bills.aspx" },
            { "kefu", "客服", "~/Mobile/Consultant/PublicPotentials.aspx" },
            { "jiaoliu", "交流", "~/Mobile/SMS/SmsReceive.aspx" },
            { "xitong", "系统", "~/Mobile/Admin/User.aspx" },
            { "xiaozhang", "校长", "~/Mobile/frame/index.aspx" }
        };

        /// <summary>
        /// 当前模块
        /// </summary>
        public Module SelectedModule
        {
            // Falls back to jiaowu when nothing has been stored.
            get { return ViewState["SelectedModule"] is Module ? (Module)ViewState["SelectedModule"] : Module.jiaowu; }
            set { ViewState["SelectedModule"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Rendering is tied to PreRender, so a SelectedModule set after this load still shows.
            this.PreRender += new EventHandler(col_Header_PreRender);
        }

        void col_Header_PreRender(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<a href=\"{0}\">首页</a>", ResolveUrl("~/Mobile/frame/index.aspx"));
            for (int i = 0; i < modules.GetLength(0); i++)
            {
                // SelectedModule.ToString() gives the member name. For example, caiwu matches the
                // third row, and that link gets class="selected".
                bool selected = modules[i, 0] == SelectedModule.ToString();
                // ResolveUrl turns the ~ paths into application-relative URLs.
                sb.AppendFormat(" <a href=\"{0}\"{1}>{2}</a>", ResolveUrl(modules[i, 2]), selected ? " class=\"selected\"" : "", modules[i, 1]);
            }
            litModules.Text = sb.ToString();
        }
    }
}
