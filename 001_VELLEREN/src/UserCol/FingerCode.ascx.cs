/*
 * Fingerprint-code box whose button fills the box from a browser plugin function when one exists,
 * and otherwise shows an alert; the box can also be typed into directly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 指纹码：保存指纹采集设备（浏览器插件）取得的特征码；无插件时可手工填写
    /// </summary>
    public partial class FingerCode : System.Web.UI.UserControl
    {
        protected TextBox tbxFingerCode;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnGet;

        /// <summary>
        /// 指纹特征码
        /// </summary>
        public string Text
        {
            get { return tbxFingerCode.Text; }
            set { tbxFingerCode.Text = value; }
        }

        /// <summary>
        /// 是否可采集/修改
        /// </summary>
        public bool Enabled
        {
            get { return tbxFingerCode.Enabled; }
            // Disables the fetch button whenever the box is disabled, so both change together.
            set { tbxFingerCode.Enabled = value; btnGet.Disabled = !value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.RegisteredFinger();
            // The script targets the box by ClientID, so it still finds it inside naming
            // containers. It calls __mt_GetFinger only if the page defines that function.
            btnGet.Attributes["onclick"] = string.Format("if(typeof(__mt_GetFinger)=='function') document.getElementById('{0}').value=__mt_GetFinger(); else alert('未安装指纹采集插件。');", tbxFingerCode.ClientID);
        }
    }
}
