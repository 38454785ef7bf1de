/*
 * Opens the control panel for one class. It checks the school for the query string's ClassID,
 * registers a script that exposes ClassID, the JavaScript-encoded return URL and the module (1
 * when the module value is missing), and sets the page title from the class name.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;

namespace VELLEREN.Class
{
    public class ClassControlPanel : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            //系统
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));

            //js
            if (!ClientScript.IsClientScriptBlockRegistered("__mt_js_Class"))
            {
                //参数
                string js = string.Format("var ClassID ={0}; url='{1}';ModuleType={2};", int.Parse(Request.QueryString["ClassID"]), HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"]), int.Parse(Request.QueryString["module"] ?? "1"));
                ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Class", js, true);
                //名称
                string ClassName = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
                // Affairs gets the Affairs suffix; every other module gets the teacher suffix.
                if (ModuleType == ModuleType.Affairs) Title = ClassName + "-控制面板(教务)";
                else Title = ClassName + "-控制面板(老师)";
            }
        }
    }
}
