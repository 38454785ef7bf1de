/*
 * Emits client-side variables for a class control panel: the class id, the selected button index,
 * and a top URL that a cookie remembers across requests.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Mobile.User_Col
{
    public class col_ClassControlPanel : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing ClassID counts as 0, and a non-numeric one makes int.Parse throw.
            // ClassID=12 with a button value of 2 emits "var __ControlPanel_ClassID =12;
            // __ControlPanel_SelectIndex=2;".
            string selected = string.Format("var __ControlPanel_ClassID ={0}; __ControlPanel_SelectIndex={1};",
                int.Parse(Request.QueryString["ClassID"] ?? "0"), (int)SelectedButton);
            swq.JScript.AddJs("__mt_selected", selected);

            // A topurl in the query string is stored URL-encoded in the __mt_cooke_topurl cookie,
            // and later requests without it decode the cookie and emit the same url variable.
            // JavaScriptStringEncode keeps quotes from ending the script string.
            if (!string.IsNullOrEmpty(Request.QueryString["topurl"]))
            {
                string url = HttpUtility.UrlEncode(Request.QueryString["topurl"]);
                Page.Response.Cookies["__mt_cooke_topurl"].Value = url;

                string topurl = string.Format("var url='{0}';", HttpUtility.JavaScriptStringEncode(Request.QueryString["topurl"]));
                swq.JScript.AddJs("__mt_top_url", topurl);
            }
            else
            {
                HttpCookie cookie = Page.Request.Cookies["__mt_cooke_topurl"];
                if (cookie != null)
                {
                    string topurl = string.Format("var url='{0}';", HttpUtility.JavaScriptStringEncode(HttpUtility.UrlDecode(cookie.Value)));
                    swq.JScript.AddJs("__mt_top_url", topurl);
                }
            }
            swq.JScript.RegFunction();
        } 

   

        /// <summary>
        /// The value is kept in ViewState and defaults to 学生 when unset or of another type. It must
        /// be set before this control's Page_Load to change the emitted index.
        /// </summary>
        public ClassControlPanelButtons SelectedButton
        {
            get
            {
                return (ViewState["ControlPanelButtons"] is ClassControlPanelButtons) ? 
                    (ClassControlPanelButtons)ViewState["ControlPanelButtons"] : ClassControlPanelButtons.学生;
            }

            set
            {
                ViewState["ControlPanelButtons"] = value;
            }
        }
    }
}
