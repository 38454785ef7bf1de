/*
 * Shows one announcement chosen by the AnnID query value. On the first request only, it raises
 * that announcement's browse count, loads its row, sets the page title to its Subject and binds
 * the row to the form view.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
namespace VELLEREN.Mobile
{
    public partial class AnnShow : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Counting happens only when not a postback, so postbacks are not counted again.
                // int.Parse throws if AnnID is missing or not numeric.
                db.Ann.accBrowseNum(int.Parse(Request.QueryString["AnnID"]));

                DataTable dtAnn = db.Ann.GetAnn(int.Parse(Request.QueryString["AnnID"]));
                // Rows[0] throws if no row came back for that ID.
                this.Title = dtAnn.Rows[0]["Subject"].ToString();
                fvAnnInfo.DataSource = dtAnn;
                fvAnnInfo.DataBind();
            }
        }
        //检测是否包含html脚本
        public bool checkHtml(string htmlStr)
        {
            // Matches "<", one or more non-">" characters, then ">": "a<b>c" matches, "a < b" does
            // not.
            string regexstr = @"<[^>]+>";
            return Regex.IsMatch(htmlStr, regexstr);
        }
        public string HtmlEncode(object code)
        {
            if (code == null) return "";
            else
            {
                string strCode = code.ToString();
                // Text that contains a tag is returned unchanged. Only tag-free text goes through
                // swq.Tools.HtmlEncode.
                if(checkHtml(strCode))
                {
                    return strCode;
                }
                return swq.Tools.HtmlEncode(strCode);
            }
        }
    }
}
