/*
 * Checks the teacher-workbench purview, then writes a script block, at most once per request, that
 * defines StudentID, StuClassID and url from the query string, and titles the page with the
 * student's name. Both IDs go through int.Parse, so non-numeric values throw before any script is
 * written, and GetUrl is JavaScript-encoded before it is placed inside single quotes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Teacher
{
    public class StuControlPanel : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            if (!ClientScript.IsClientScriptBlockRegistered("__mt_js_Student"))
            {
                string script = string.Format("var StudentID ={0}; var StuClassID={1}; url='{2}'; ", int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["StuClassID"]), HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"]));
                ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Student", script, true);

                string StudentName = db.GetValue("Student", "StudentName", "StudentID", int.Parse(Request.QueryString["StudentID"])).ToString();
                this.Title = StudentName + "-控制面板(老师)";
            }
        }
    }
}
