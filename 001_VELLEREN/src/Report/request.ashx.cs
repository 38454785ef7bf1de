/*
 * Answers polling for queued print files. It reads a school ID and an optional doctype and action
 * from the query string. For action 0 it writes "1" or "0" as plain text, depending on whether
 * swq.Cache reports print files for that school and doctype.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.Report
{
    /// <summary>
    /// 获取打印任务
    /// </summary>
    public class request : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // schoolid is required, and a missing or non-numeric value throws before any output.
            // doctype and action default to 0 when absent.
            int schoolid = int.Parse(context.Request.QueryString["schoolid"]);
            int doctype = 0;
            int action = 0;
            if (!string.IsNullOrEmpty(context.Request.QueryString["doctype"]))
            {
                doctype = int.Parse(context.Request.QueryString["doctype"]);
            }
            if (!string.IsNullOrEmpty(context.Request.QueryString["action"]))
            {
                action = int.Parse(context.Request.QueryString["action"]);
            }
            // Any action other than 0 writes an empty response.
            switch (action)
            {
                case 0:
                    {
                        bool exist = swq.Cache.ExistPrintFiles(schoolid, doctype);
                        if (exist)
                        {
                            context.Response.ContentType = "text/plain";
                            context.Response.Write("1");
                        }
                        else
                        {
                            context.Response.ContentType = "text/plain";
                            context.Response.Write("0");
                        }
                        break;
                    }
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false tells ASP.NET not to reuse this handler instance for another
                // request.
                return false;
            }
        }
    }
}
