/*
 * Hands out the cached upload for a uid once. It writes the upload HTML-encoded, then removes the
 * entry so a second poll gets nothing until a new upload arrives.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace VELLEREN.Report
{
public class uploadlistening : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        string key = "lastupimg_" + context.Request.QueryString["uid"];
        if (context.Cache[key] != null)
        {
            context.Response.Write(HttpUtility.HtmlEncode(context.Cache[key].ToString()));
            context.Cache.Remove(key);
        }
    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
}
