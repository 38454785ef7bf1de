/*
 * Renders a hidden action menu as HTML and registers a client function that fills it in and shows
 * it for one row. DataBind writes the menu into litMenu and stores each item's address template in
 * a data-url attribute. Page_Load registers a function named after ClientID. A row calls it with
 * the clicked element and two values; it puts those values in place of {0} and {1} in every link,
 * places the menu under the element and hides it on the next click elsewhere. Title and Items must
 * be set before DataBind, because the markup is built only there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 行操作菜单：各项地址中的 {0}、{1} 由每行调用 __mt_Menu_客户端ID(this, 值0, 值1) 时填入
    /// </summary>
    public partial class Menu : System.Web.UI.UserControl
    {
        protected Literal litMenu;

        /// <summary>
        /// Not kept in view state, and only DataBind reads it, so items matter only on requests
        /// that call DataBind.
        /// </summary>
        private readonly ItemCollection items = new ItemCollection();

        /// <summary>
        /// 菜单标题
        /// </summary>
        public string Title
        {
            get { return ViewState["Title"] as string ?? ""; }
            set { ViewState["Title"] = value; }
        }

        /// <summary>
        /// 菜单项（地址模板, 文字）
        /// </summary>
        public ItemCollection Items
        {
            get { return items; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string id = ClientID;
            // Keying by ClientID gives each control on the page its own function, __mt_Menu_
            // followed by its ClientID. Doubled braces are literal JavaScript braces. Values are
            // URL-encoded before they are put in, e.g. v0 "a b" turns {0} into a%20b.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Menu), id, string.Format(
                "function __mt_Menu_{0}(obj, v0, v1){{ var m=document.getElementById('{0}_menu'); var a=m.getElementsByTagName('a');" +
                " for(var i=0;i<a.length;i++){{ a[i].href=a[i].getAttribute('data-url').replace(/\\{{0\\}}/g, encodeURIComponent(v0)).replace(/\\{{1\\}}/g, encodeURIComponent(v1)); }}" +
                " var r=obj.getBoundingClientRect(); m.style.left=(r.left+window.pageXOffset)+'px'; m.style.top=(r.bottom+window.pageYOffset)+'px'; m.style.display='block';" +
                " document.onclick=function(e){{ if(e.target!=obj){{ m.style.display='none'; }} }}; return false; }}", id), true);
        }

        public override void DataBind()
        {
            string id = ClientID;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<div id=\"{0}_menu\" class=\"rowmenu\" style=\"display:none;position:absolute;background:#fff;border:1px solid #999;padding:4px;z-index:99\">", id);
            sb.AppendFormat("<div class=\"title\">{0}</div>", HttpUtility.HtmlEncode(Title));
            foreach (KeyValuePair<string, string> item in items)
            {
                // The template sits in data-url rather than href so its placeholders stay intact
                // until the client function fills them; until then href stays "#".
                sb.AppendFormat("<div><a href=\"#\" data-url=\"{0}\">{1}</a></div>", HttpUtility.HtmlAttributeEncode(item.Key), HttpUtility.HtmlEncode(item.Value));
            }
            sb.Append("</div>");
            litMenu.Text = sb.ToString();

        }

        public class ItemCollection : List<KeyValuePair<string, string>>
        {
            /// <summary>
            /// 加一项
            /// </summary>
            public void Add(string url, string text)
            {
                Add(new KeyValuePair<string, string>(url, text));
            }
        }
    }
}
