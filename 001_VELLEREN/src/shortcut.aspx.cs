/*
 * Sends the text from swq.Tools.CreateShortcut for swq.URLAuthority as a downloadable file named
 * after swq.SystemName with a ".url" extension; the headers make the browser save it instead of
 * showing it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN
{
    ///<summary>
    ///生成快捷方式
    ///</summary>
    public class Shortcut : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string r = swq.Tools.CreateShortcut(swq.URLAuthority);
            Response.Write(r);

            string fileName = HttpUtility.UrlEncode(swq.SystemName + ".url");
            // Response.Clear discards the buffered write above, so the attachment carries only the
            // second write of r.
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.HeaderEncoding = System.Text.Encoding.Default;
            Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            Response.Flush();
            Response.Write(r);
            Response.End();
        }
    }
}
