/*
 * Base HTTP handler that ends the request with a -1 not-logged-in JSON error when userInfo.Login
 * is false, unless it was built with false; instances are never reused.
 */
using System.Web;
using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.api;

namespace VELLEREN.Mobile
{
    public class basePage: IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public swq.UserInfo userInfo = new swq.UserInfo();
        bool auto = true;
        public basePage()
        {

        }
        /// <summary>
        /// 构造函数，传递是否自动验证登录
        /// </summary>
        /// <param name="v">自动验证登录</param>
        public basePage(bool v)
        {
            auto = v;
        }


        public virtual void ProcessRequest(HttpContext context)
        {
            if (auto)//自动验证登录，某些管理员在初始化时不需要验证登录
            {
                // Response.End stops the request here, so a derived handler's code after its base
                // call never runs for a logged-out user.
                if (!userInfo.Login)
                {
                    context.Response.Write(JsonTools.GetErrorJson(-1, "您尚未登录。"));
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
