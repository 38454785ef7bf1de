/*
 * Sets up a student's finance control panel. It writes the StudentID and return URL from the query
 * string into a client script and titles the page with the student's name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
namespace VELLEREN.Finance
{
    public class StuControlPanel : autoUserInfo
    {

        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected void Page_Load(object sender, System.EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.财务管理权限);

            // The script block is keyed so it is registered once. StudentID goes through
            // int.Parse, so it is written as a bare number, and GetUrl is JavaScript-encoded
            // inside quotes.
            if (!ClientScript.IsClientScriptBlockRegistered("__mt_js_Student"))
            {
                string js = string.Format("var StudentID ={0}; url='{1}';",
                    int.Parse(Request.QueryString["StudentID"]), HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"]));
                ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Student", js, true);

                string StudentName = db.GetValue("Student", "StudentName", "StudentID",
                    int.Parse(Request.QueryString["StudentID"])).ToString();
                Title = StudentName + "-控制面板(财务)";
            }
        }
    }
}
