/*
 * Writes the student id from the query string, plus the selected button and module as numbers,
 * into a page script registered under "__mt_stu_selected". The hosting page sets both selections,
 * and they are kept in ViewState.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.User_Col
{
    /// <summary>
    /// 学员控制面板的按钮（序号即面板上的位置）
    /// </summary>
    public enum ControlPanelButtons
    {
        /// <summary>
        /// 基本信息
        /// </summary>
        jibeng = 0,

        /// <summary>
        /// 选班
        /// </summary>
        xuanban = 1,

        /// <summary>
        /// 消费
        /// </summary>
        xiaofei = 2,

        /// <summary>
        /// 钱包
        /// </summary>
        qianbao = 3
    }

    /// <summary>
    /// 学员控制面板：在页面脚本中写出当前学员、所选按钮和模块，由面板的链接跳转
    /// </summary>
    public partial class col_StuControlPanel : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing StudentID becomes 0, while a non-numeric one makes int.Parse throw
            // FormatException. Enums are written as their numbers, so ControlPanelButtons.xiaofei
            // becomes 2.
            string selected = string.Format("var __ControlPanel_StudentID ={0}; __ControlPanel_SelectIndex={1}; __ControlPanel_Module={2};",
                int.Parse(Request.QueryString["StudentID"] ?? "0"), (int)SelectedButton, (int)SelectedModule);
            swq.JScript.AddJs("__mt_stu_selected", selected);
            swq.JScript.RegFunction();
        }

        /// <summary>
        /// 当前按钮
        /// </summary>
        public ControlPanelButtons SelectedButton
        {
            // Falls back to jibeng (0) until the page sets a button.
            get { return ViewState["ControlPanelButtons"] is ControlPanelButtons ? (ControlPanelButtons)ViewState["ControlPanelButtons"] : ControlPanelButtons.jibeng; }
            set { ViewState["ControlPanelButtons"] = value; }
        }

        /// <summary>
        /// 当前模块
        /// </summary>
        public Module SelectedModule
        {
            // Falls back to jiaowu, which the script receives as 1.
            get { return ViewState["SelectedModule"] is Module ? (Module)ViewState["SelectedModule"] : Module.jiaowu; }
            set { ViewState["SelectedModule"] = value; }
        }
    }
}
