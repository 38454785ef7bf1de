/*
 * Checks the 教务管理权限 group and then writes the student's ID and return URL into a client script
 * block. It also titles the page with the student's name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using static VELLEREN.SafeConverter;

namespace VELLEREN.Affairs
{
    public partial class StuControlPanel : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);

            // The named block is registered at most once per page, and the title lookup sits
            // inside the same guard.
            if (!this.ClientScript.IsClientScriptBlockRegistered("__mt_js_Student"))
            {
                // StudentID is parsed as an int and GetUrl is encoded for the single-quoted
                // literal. For example, StudentID=12 and GetUrl=a.aspx give "var StudentID =12;
                // url='a.aspx';".
                string js = string.Format("var StudentID ={0}; url='{1}';", int.Parse(Request.QueryString["StudentID"]), HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"]));
                this.ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Student", js, true);

                string sname = db.GetValue("Student", "StudentName", "StudentID", int.Parse(Request.QueryString["StudentID"])).ToString();
                this.Title = sname + "-控制面板(教务)";
            }
        }
    }
}
