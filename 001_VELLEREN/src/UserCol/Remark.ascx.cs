/*
 * Renders a help icon inside a popup that is built in the browser. DataBind writes JavaScript
 * statements that build the popup's table markup, keeps them in ViewState and hands them to RegJS.
 * RegJS wraps them in functions named after this control, which place the nar element beside a
 * clicked element and use nar2 as its shadow. On postback, Page_Load registers the stored
 * statements again, so the popup keeps working without another DataBind. The Width, ImageUrl,
 * NavigateUrl and Text properties all live in ViewState, so they survive postbacks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    public class Remark : System.Web.UI.UserControl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl nar;
        protected System.Web.UI.HtmlControls.HtmlGenericControl nar2;
        protected System.Web.UI.WebControls.Literal litText;

        /// <summary>
        /// 备注信息容器 大小
        /// </summary>
        public string Width
        {
            // Falls back to "auto" so the emitted style attribute stays valid CSS when no width
            // was set.
            get { return ViewState["Width"] != null ? (string)ViewState["Width"] : "auto"; }
            set { ViewState["Width"] = value; }
        }

        /// <summary>
        /// 帮助信息图标 URL
        /// </summary>
        public string ImageUrl
        {
            get { return ViewState["ImageUrl"] != null ? (string)ViewState["ImageUrl"] : ""; }
            set { ViewState["ImageUrl"] = value; }
        }

        /// <summary>
        /// 帮助信息页 URL
        /// </summary>
        public string NavigateUrl
        {
            get { return ViewState["NavigateUrl"] != null ? (string)ViewState["NavigateUrl"] : ""; }
            set { ViewState["NavigateUrl"] = value; }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Text
        {
            get { return ViewState["Text"] != null ? (string)ViewState["Text"] : ""; }
            set { ViewState["Text"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only DataBind sets this key, so a control that has never been bound registers no
            // script.
            if (ViewState["html"] != null)
            {
                RegJS((string)ViewState["html"]);
            }
        }

        public override void DataBind()
        {
            litText.Visible = false;

            // Each generated line is a JavaScript statement of the form html += "...";, so the
            // markup is put together inside the Show function at run time; the table id is
            // ClientID followed by "_tb".
            string html = string.Format("html += \"<table class = 'table' cellspacing='0' style='width:{0};' id='{1}'>\";\n", Width, ClientID + "_tb");
            // Text is HTML-attribute encoded and then JavaScript-string encoded, in that order,
            // because it ends up in a title attribute inside a double-quoted script string.
            html += string.Format("html += \"<tr><td><img src='{0}' border='0' title='{2}'></td></tr>\";\n", ImageUrl, NavigateUrl, HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlAttributeEncode(Text)));
            html += "html += \"</table>\"\n";

            // Stored so that Page_Load can rebuild the same script on later postbacks.
            ViewState["html"] = html;
            RegJS(html);
            base.DataBind();
        }

        private void RegJS(string html)
        {
            // Braces are doubled because the string goes through string.Format, and {1} and {2}
            // become the client ids of nar and nar2. Show places the popup to the left of obj when
            // align is 2 and below and to the right otherwise. It then sizes nar2 to the popup and
            // offsets it by 1 and 2 pixels as a grey shadow, and Close hides both after 1500 ms.
            string js = @"
    function {3}_Show(obj,align)
    {{

    var html = """";
" + html + @"

var x = {3}_getLeft(obj);
var y = {3}_getTop(obj);


    
    {1}.innerHTML = html;

if(align == 2)
{{
    x -= {1}.offsetWidth;
//    y += obj.offsetHeight;
}}
else
{{
    x += obj.offsetWidth;
    y += obj.offsetHeight;
}}

    {1}.style.left = x + ""px"";
    {1}.style.top = y + ""px"";
    {1}.style.visibility = ""visible"";

    {2}.style.width = {1}.offsetWidth;
    {2}.style.height = {1}.offsetHeight;
    {2}.style.backgroundColor = ""#c0c0c0"";
    {2}.style.left = (x+1) + ""px"";
    {2}.style.top = (y+2) + ""px"";
    {2}.style.visibility = ""visible"";
    }}

    function   {3}_getTop(e){{   
      var   t=e.offsetTop   
      while(e=e.offsetParent)t+=e.offsetTop;   
      return   t;   
      }}   
      
      function   {3}_getLeft(e){{   
      var   l=e.offsetLeft   
      while(e=e.offsetParent)l+=e.offsetLeft;   
      return   l;   
      }}
      
      function {3}_Close()
      {{
           setTimeout(""{3}_close()"",1500); 
      }}

      function {3}_close()
      {{
          {1}.style.visibility = ""hidden"";
          {2}.style.visibility = ""hidden"";
      }}
";
            js = string.Format(js, swq.SystemVirtualPath, nar.ClientID, nar2.ClientID, ClientID);

            // The key includes ClientID, so each Remark on a page gets its own functions, while
            // calls from both Page_Load and DataBind in one request register only once.
            if (!Page.ClientScript.IsStartupScriptRegistered("swjs_Menu" + ClientID))
            {
                Page.ClientScript.RegisterStartupScript(typeof(string), "swjs_Menu" + ClientID, js, true);
            }
        }
    }
}
