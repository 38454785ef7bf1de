/*
 * Provides a session-enabled HTTP handler base. Unless it is built with false, its ProcessRequest
 * answers a request whose userInfo is not logged in with a -1 error JSON and ends the response.
 * staticPage is that base with the check switched off, and TemplateItem is a serializable record
 * of name, data type and number.
 */
using System;
using System.Web;

namespace VELLEREN.weixin
{
	[Serializable]
	public class TemplateItem
	{
		public string DataType = "";
		public string Num = "";
		public string Name = "";
		/// <summary>
		/// Effective is true only for items built with the three-value constructor.
		/// </summary>
		public Boolean Effective = false;

		public TemplateItem() 
		{
			Effective = false;
		}

		public TemplateItem(String name, String dataType, String num)
		{
			this.Name = name;
			this.DataType = dataType;
			this.Num = num;

			Effective = true;
		}
	}

	public class basePage : IHttpHandler, System.Web.SessionState.IRequiresSessionState
	{
		public swq.UserInfo userInfo = new swq.UserInfo();
        bool auto = true;

		public basePage() { }
		public basePage(bool v) 
        {
            auto = v;
        }

		public virtual void ProcessRequest(HttpContext context)
		{
            if (auto)
            {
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

    public class staticPage : basePage
    {
        public staticPage():base(false)
        { }
    }
}
