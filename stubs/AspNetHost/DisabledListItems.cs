using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.Host
{
    /// <summary>
    /// ASP.NET 主机的替身部分：.NET 的下拉框与列表框（DropDownList、ListBox）不输出 Enabled 为 false 的项
    /// （select 中禁用一项的唯一办法是不显示它），页面代码靠这一点隐藏不可选的项（如校区切换 frame/UserLoginInfo、
    /// Mobile/frame/index 中员工没有用户组的校区，前台钱包 Register/StuPayment 的退费）；Mono 照常输出，这些项仍可选。
    /// 本模块在页面保存状态之后、输出之前去掉这些项（视图状态中仍在），在 Web.config 的 httpModules 中登记。
    /// </summary>
    public class DisabledListItemsModule : IHttpModule
    {
        #region IHttpModule
        /// <summary>
        /// 页面执行前挂上其 SaveStateComplete
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.PreRequestHandlerExecute += (sender, e) =>
            {
                Page page = ((HttpApplication)sender).Context.Handler as Page;
                if (page != null) page.SaveStateComplete += (s, a) => Hide((Control)s);
            };
        }

        public void Dispose()
        {
        }
        #endregion

        #region 去掉禁用项
        /// <summary>
        /// 去掉控件树中各下拉框、列表框里 Enabled 为 false 的项；不可用的下拉框、列表框（本身或所在容器 Enabled 为 false）
        /// 如 .NET 写成 disabled（Mono 只加样式类 aspNetDisabled，仍可选，所选值照样提交保存，如 Register/StudentList 锁定的员工）
        /// </summary>
        public static void Hide(Control control, bool enabled = true)
        {
            WebControl web = control as WebControl;
            if (web != null) enabled = enabled && web.Enabled;
            ListControl list = control as ListControl;
            if (list is DropDownList || list is ListBox)
            {
                for (int i = list.Items.Count - 1; i >= 0; i--)
                {
                    if (!list.Items[i].Enabled) list.Items.RemoveAt(i);
                }
                if (!enabled) list.Attributes["disabled"] = "disabled";
            }
            foreach (Control c in control.Controls) Hide(c, enabled);
        }
        #endregion
    }

    /// <summary>
    /// ASP.NET 主机的替身部分：.NET 的单选列表把不可用的项（ListItem.Enabled = false）写成不可选的单选钮，
    /// 页面据此让某些处理方式不能选（如 Register/StuServiceSub 按时段的服务不给“使用”）；Mono 照常写成可选。
    /// 在 Web.config 的 pages/tagMapping 中替代页面上的 asp:RadioButtonList。
    /// </summary>
    public class RadioButtonList : System.Web.UI.WebControls.RadioButtonList
    {
        protected override void RenderItem(ListItemType itemType, int repeatIndex, RepeatInfo repeatInfo, HtmlTextWriter writer)
        {
            // Mono 以列表是否可用决定单选钮是否可用：写不可用的项时暂时令列表不可用（视图状态已在呈现前保存）
            bool enabled = Enabled;
            if (!Items[repeatIndex].Enabled) Enabled = false;
            base.RenderItem(itemType, repeatIndex, repeatInfo, writer);
            Enabled = enabled;
        }
    }
}
