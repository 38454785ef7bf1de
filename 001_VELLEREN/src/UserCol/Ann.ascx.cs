/*
 * Shows page-supplied HTML in a box and hides the box when there is no text.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 说明框：显示页面给出的提示文字（HTML），无文字时不显示
    /// </summary>
    public partial class Ann : System.Web.UI.UserControl
    {
        protected HtmlGenericControl divAnn;
        protected Literal litText;

        /// <summary>
        /// 提示文字（HTML）
        /// </summary>
        public string Text
        {
            get { return litText.Text; }
            set { litText.Text = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Visibility is decided at PreRender, so text the page sets after this control has
            // loaded still counts.
            this.PreRender += delegate { divAnn.Visible = !string.IsNullOrEmpty(litText.Text); };
        }
    }
}
