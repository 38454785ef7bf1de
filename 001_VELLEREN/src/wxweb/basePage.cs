/*
 * Serves as a session-aware ASP.NET handler base that, unless built with false, rejects requests
 * whose userInfo is not logged in by writing error JSON with code -1.
 */
using static VELLEREN.swq;
using System.Web;
using System.Web.SessionState;

namespace VELLEREN.wxweb
{
    public class basePage : IHttpHandler, IRequiresSessionState
    {
        public UserInfo userInfo = new UserInfo();
        private bool auto = true;
        public basePage() { }
        public basePage(bool v) { auto = v; }

        public virtual void ProcessRequest(HttpContext context)
        {
            if (auto)
            {
                if (!userInfo.Login)
                {
                    context.Response.Write(JsonTools.GetErrorJson(-1, "您尚未登录。"));
                    // Ending the response stops derived handlers that call this base from running
                    // further.
                    context.Response.End();
                }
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
