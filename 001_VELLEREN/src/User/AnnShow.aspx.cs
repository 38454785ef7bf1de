/*
 * Shows one announcement chosen by the AnnID query value. The first load counts a view and binds
 * the record to the form view. HtmlEncode returns text that contains tags as it is, and encodes
 * plain text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using static VELLEREN.swq;

namespace VELLEREN.User
{
    public partial class AnnShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                db.Ann.accBrowseNum(int.Parse(Request.QueryString["AnnID"]));
                this.fvAnnInfo.DataSource = db.Ann.GetAnn(int.Parse(Request.QueryString["AnnID"]));
                this.fvAnnInfo.DataBind();
            }
        }

        public bool checkHtml(string htmlStr)
        {

            System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex(@"<[^>]+>");
            return regex1.IsMatch(htmlStr);
        }

        public string HtmlEncode(object code)
        {
            if (code == null) return "";
            string str = code.ToString();
            // Example: "<b>hi</b>" matches and is returned unchanged, while "a < b" has no closing
            // '>' and is encoded.
            if (checkHtml(str))
            {
                return str;
            }
            return swq.Tools.HtmlEncode(str);
        }
    }
}
