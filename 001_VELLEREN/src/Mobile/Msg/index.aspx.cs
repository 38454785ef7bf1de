/*
 * Builds the mobile messaging contact panel as raw HTML appended to one Literal on each page load:
 * an online-staff group, an offline-staff group and a recent-contacts group, in that order. Each
 * group is a header from ParentItem followed, when it has rows, by a hidden div whose id is child_
 * plus the same ID that the header uses in its name_ id. Each person is rendered by Item as a
 * small table whose avatar and name both link to a javascript call opening ../OA/Chat.aspx for
 * that user in a 520 by 500 window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile.Msg
{
    /// <summary>
    /// QQ主界面
    /// </summary>
    public partial class index : m.autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.regWin();
            // The three sections are appended in this fixed order, so their header IDs 0, 1 and 2
            // stay in the same order on the page.
            litHtml.Text += Online();
            litHtml.Text += Offline();
            litHtml.Text += Recent();
        }

        /// <summary>
        /// Produces a javascript: URL that calls the page's openwindow function; the window name is
        /// QQ_ plus winname, so each user ID gets its own named window, and the final 'no' argument
        /// is passed through unchanged.
        /// </summary>
        private string JsOpen(string url, string winname, int width, int height)
        {
            string strTmp = "javascript:void(openwindow('"+url+"', 'QQ_"+winname+"', "+width+","+height+",'no')); ";
            return strTmp;
            
        }


        private string Online()
        {
            DataTable data = db.Users.GetOnlineUsers(true);
            // A synthetic entry with UserID 0 and the sys.gif face is appended to the online list,
            // so it always shows as the last online item.
            DataRow row = data.NewRow();

            row["UserID"] = 0;
            row["TrueName"] = "系统";
            row["Online"] = 1;// Online In Db = 1
            row["Userface"] = "sys.gif";
            data.Rows.Add(row);

            // The count subtracts one so the header excludes the synthetic entry just added;
            // because that entry exists, the Rows.Count check below is always true.
            string strTop = ParentItem("0", "在线员工", data.Rows.Count - 1);
            if (data.Rows.Count > 0)
            {
                strTop += "<div style=\"display: none\" id=\"child_0\" class=\"child\">";
                foreach (DataRow dr in data.Rows)
                {
                    string strUserface = "../../images/userface/" + (string)dr["Userface"];
                    string strNavigateUrl = JsOpen(string.Format("../OA/Chat.aspx?UserID={0}", dr["UserID"]), dr["UserID"].ToString(), 520, 500);
                    string strText = (string)dr["TrueName"];
                    // The current user's own row gets "#" instead of a chat link, and Item then
                    // gives it the fixed self title.
                    strTop += Item(strUserface,
                                    "",
                                    (((int)dr["UserID"] == UserInfo.UserID) ? "#" : strNavigateUrl),
                                    strText);
                }
                strTop += "</div>";
            }
            return strTop;
        }

        private string Offline()
        {
            DataTable data = db.Users.GetOnlineUsers(false);

            string strTop = ParentItem("1", "离线员工", data.Rows.Count);
            if (data.Rows.Count > 0)
            {
                strTop += "<div style=\"display: none\" id=\"child_1\" class=\"child\">";
                foreach (DataRow dr in data.Rows)
                {
                    string strUserface = "../../images/userface/" + (string)dr["Userface"];
                    string strNavigateUrl = JsOpen(string.Format("../OA/Chat.aspx?UserID={0}", dr["UserID"]), dr["UserID"].ToString(), 520, 500);
                    string strText = (string)dr["TrueName"];
                    // Every offline user gets the "baw" cell class on the avatar.
                    strTop += Item(strUserface, "baw", strNavigateUrl, strText);
                }
                strTop += "</div>";
            }
            return strTop;
        }

        private string Recent()
        {
            // Recent contacts come from the current user's chat history, so this section depends
            // on UserInfo.UserID.
            DataTable data = db.UserChat.GetRecentUsers(UserInfo.UserID);

            string strTop = ParentItem("2", "最近联系人", data.Rows.Count);
            if (data.Rows.Count > 0)
            {
                strTop += "<div style=\"display: none\" id=\"child_2\" class=\"child\">";
                foreach (DataRow dr in data.Rows)
                {
                    string strUserface = "../../images/userface/" + (string)dr["Userface"];
                    string strNavigateUrl = JsOpen(string.Format("../OA/Chat.aspx?UserID={0}", dr["UserID"]), dr["UserID"].ToString(), 520, 500);
                    string strText = (string)dr["TrueName"];
                    // A recent contact gets the "baw" class only when its Online column is 0.
                    strTop += Item(strUserface, ((int)dr["Online"] == 0) ? "baw" : "", strNavigateUrl, strText);
                }
                strTop += "</div>";
            }
            return strTop;
        }

        /// <summary>
        /// The avatar URL and link are attribute-encoded and the name is HTML-encoded before
        /// formatting; the title and alt text ({4}) are empty except when navigateUrl is exactly
        /// "#".
        /// </summary>
        private string Item(string imageUrl, string imageCss, string navigateUrl, string text)
        {
            string strTmp = string.Format(@"<table cellspacing=""1"" cellpadding=""0"">
                <tr>
                    <td class=""{3}"">
                        <a href=""{1}"" title=""{4}""><img alt=""{4}"" style=""border:0px"" src=""{0}""></a>
                    </td>
                    <td style=""white-space: nowrap"">
                        <a href=""{1}"" title=""{4}"">{2}</a>
                    </td>
                </tr>
            </table>", HttpUtility.HtmlAttributeEncode(imageUrl), HttpUtility.HtmlAttributeEncode(navigateUrl), HttpUtility.HtmlEncode(text), imageCss,
                (navigateUrl == "#") ? "我自己" : "");
            return strTmp;
        }

        private string ParentItem(string ID, string text, int count)
        {
            // A group with at least one entry gets a header anchor with id name_{ID} that calls
            // t_Show(this); an empty group gets a plain anchor with no id and no handler.
            bool isOpen = (count > 0) ? true : false;
            string strCloseTable = @"
            <table cellspacing=""0"" cellpadding=""0"" class=""bgc6 bgimg1 Separated"">
                <tr>
                    <td>
                        
                    </td>
                        <td style=""white-space: nowrap"">
                        <a><div style='width:100%;height:25px'><div style='margin-left: 4px;'>{0}({1})</div></div></a>
                    </td>
                </tr>
            </table>";
            string strOpenTable = @"
            <table cellspacing=""0"" cellpadding=""0"" class=""bgc6 bgimg1 Separated"">
                <tr>
                    <td>

                    </td>
                    <td style=""white-space: nowrap"">
                        <a id=""name_{2}"" href=""#"" onclick=""t_Show(this)""><div style='width:100%;height:25px'><div style='margin-left: 4px;'>{0}({1})</div></div></a>
                    </td>
                </tr>
            </table>
            ";
            // Only the open template uses placeholder {2}, so the ID is passed only in that
            // branch.
            if (isOpen)
                return string.Format(strOpenTable, text, count, ID);
            else
                return string.Format(strCloseTable, text, count);
        }

    }
}
