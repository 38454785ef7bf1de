/*
 * Sets up the teacher's control panel for one class. After the permission-group check, it emits a
 * script block that defines ClassID and url from the query string, and it titles the page with the
 * class name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using static VELLEREN.swq.Web;

namespace VELLEREN.Teacher
{
	public partial class ClassControlPanel : autoUserInfo
	{

		protected void Page_Load(object sender, EventArgs e)
		{
            CallPurviewGroup(PurviewGroup.老师工作台权限);

			#region 获得Js信息

			if (!this.ClientScript.IsClientScriptBlockRegistered("__mt_js_Class"))
			{
				// ClassID goes through int.Parse, so only a number reaches the script. GetUrl is
				// JavaScript-string-encoded before it is placed inside quotes.
				string ScriptText = string.Format(
                     "var ClassID ={0}; url='{1}';", int.Parse(Request.QueryString["ClassID"]),
					HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"]));
                 this.ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Class", ScriptText, true);

				string ClassName = db.GetValue("Class", "ClassName", "ClassID", int.Parse(
							   Request.QueryString["ClassID"])).ToString();

				this.Title = ClassName + "-控制面板(老师)";
			}

			#endregion


		}
	}
}
