/*
 * Redirects to the start page of a role module chosen by the remindtype query value, which
 * defaults to 1 when absent. The geturl value is passed on URL-encoded. A value matching none of
 * the five purview groups leaves the request here with nothing written, and a non-numeric value
 * makes int.Parse throw.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.frame
{
    public partial class Remind : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (int.Parse(Request.QueryString["remindtype"] ?? "1"))
            {
                case (int)PurviewGroup.客服:
                    // Encoding keeps the forwarded geturl as a single value even when it carries
                    // its own query string.
                    Response.Redirect("../Consultant/Analysis.aspx?geturl=" + HttpUtility.UrlEncode(Request.QueryString["geturl"]));
                    break;
                case (int)PurviewGroup.教师:
                    Response.Redirect("../Teacher/LessonTable.aspx?geturl=" + HttpUtility.UrlEncode(Request.QueryString["geturl"]));
                    break;
                case (int)PurviewGroup.教务管理:
                    Response.Redirect("../Affairs/Analysis.aspx?geturl=" + HttpUtility.UrlEncode(Request.QueryString["geturl"]));
                    break;
                case (int)PurviewGroup.财务管理:
                    Response.Redirect("../Finance/Analysis.aspx?geturl=" + HttpUtility.UrlEncode(Request.QueryString["geturl"]));
                    break;
                case (int)PurviewGroup.校长:
                    Response.Redirect("../Report/Analysis.aspx?geturl=" + HttpUtility.UrlEncode(Request.QueryString["geturl"]));
                    break;
                default:
                    break;
            }
        }
    }
}
