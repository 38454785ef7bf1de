/*
 * Builds the student control panel shell and titles the page with the student's name and the
 * module. It exposes the StudentID, StuClassID, return URL, cleaned query string and module number
 * to client script as global variables. The script block is registered under a fixed key and only
 * when that key is not already registered, which also gates the title.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;
using swq = VELLEREN.swq;
using pi = VELLEREN.pi;
using db = VELLEREN.db;

namespace VELLEREN.Register
{
    public class StuControlPanel : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl labUp;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a geturl value there is nowhere to go back to, so the up control is disabled
            // and its tooltip explains why.
            if (string.IsNullOrEmpty(Request.QueryString["geturl"]))
            {
                labUp.Disabled = true;
                labUp.Attributes.Add("title", "无法返回上级，请直接关掉标签。");
            }

            // pageindex, action and geturl are removed, so the query handed to script keeps only
            // the remaining parameters.
            QueryString q = new QueryString(Request.Url.Query);
            q.Remove("pageindex");
            q.Remove("action");
            q.Remove("geturl");
            string query = q.Query();

            if (!ClientScript.IsClientScriptBlockRegistered("__mt_js_Student"))
            {
                // A missing module value counts as 0; a non-numeric one makes int.Parse throw.
                var module = int.Parse(Request.QueryString["module"] ?? "0");
                // String values are JavaScript-encoded so quotes in the URL or query cannot end
                // the literals early. GetUrl finds the same value as the geturl key checked above,
                // because query-string lookups ignore case.
                string strScript = string.Format(
                    "var StudentID ={0}; StuClassID = {1}, url='{2}';Query='{3}';ModuleType={4};"
                    , int.Parse(Request.QueryString["StudentID"])
                    , swq.Tools.GetInt(Request.QueryString["StuClassID"] ?? "0")
                    , HttpUtility.JavaScriptStringEncode(Request.QueryString["GetUrl"] ?? "")
                    , HttpUtility.JavaScriptStringEncode(query ?? "")
                    , module);

                ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_js_Student", strScript, true);

                string stuName = db.GetValue("Student", "StudentName", "StudentID", int.Parse(Request.QueryString["StudentID"])).ToString();
                // Any module value without its own case, including 0, gets the default title
                // suffix.
                switch ((ModuleType)module)
                {
                    case ModuleType.Affairs:
                        this.Title = stuName + "-控制面板(教务)";
                        break;
                    case ModuleType.Finance:
                        this.Title = stuName + "-控制面板(财务)";
                        break;
                    case ModuleType.Teacher:
                        this.Title = stuName + "-控制面板(老师)";
                        break;
                    default:
                        this.Title = stuName + "-控制面板(客服)";
                        break;
                }
            }
        }
    }
}
