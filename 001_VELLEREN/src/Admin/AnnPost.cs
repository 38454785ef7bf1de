/*
 * Creates or edits one announcement, and the AnnID query value chooses which. On the first request
 * it fills the recorder list, then either stamps the current time or loads the existing row into
 * the form. On post it validates subject, date and recorder, then inserts or updates through
 * db.Ann and redirects. HtmlEncode passes text that already holds a tag through unchanged and
 * encodes anything else with swq.Tools.HtmlEncode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using VELLEREN.HtmlBox;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Admin
{
    public partial class AnnPost : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);
            CallPurview(Purviews.媒体_媒体管理员_系统公告管理);
            if (!IsPostBack)
            {
                this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                this.ddlUser.DataBind();

                // An empty or missing AnnID means a new announcement. Any other value must parse
                // as an int and match an Ann row, or int.Parse or Rows[0] throws.
                if (string.IsNullOrEmpty(Request.QueryString["AnnID"]))
                {
                    this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                }
                else
                {
                    DataTable dt = db.Ann.GetAnn(int.Parse(Request.QueryString["AnnID"]));
                    this.tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                    swq.Web.Selected(this.ddlViewer, dt.Rows[0]["Viewer"]);
                    this.tbxContent.Text = dt.Rows[0]["Content"].ToString();
                    this.tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                    swq.Web.Selected(this.ddlUser, dt.Rows[0]["UserID"]);
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            if (tbxSubject.Text.Trim() == "") m.Add(Rs.Messages.请输入主题);
            if (tbxDateAndTime.Text.Trim() == "") m.Add(Rs.Messages.请输入日期);
            // A selected value of "0" counts as no recorder chosen.
            if (ddlUser.SelectedValue == "0") m.Add(Rs.Messages.请选择录入员);
            // Each failed check adds a message to m, and saving happens only when m.CallValidate()
            // returns true.
            if (m.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["AnnID"]))
                {
                    // The recorder is stored twice: the selected item's text as a name and its
                    // value parsed as the user ID.
                    db.Ann.InsertAnnTran(tbxSubject.Text.Trim(), int.Parse(ddlViewer.SelectedValue), tbxContent.Text.Trim(), GetNowDateTime(tbxDateAndTime.Text), ddlUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue));
                    swq.Web.Goto("AnnList.aspx");
                }
                else
                {
                    db.Ann.UpdateAnnTran(tbxSubject.Text.Trim(), int.Parse(ddlViewer.SelectedValue), tbxContent.Text.Trim(), tbxDateAndTime.Text, ddlUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), int.Parse(Request.QueryString["AnnID"]));
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }

        public bool checkHtml(string htmlStr)
        {

            // Matches only a tag with at least one character on each side; for example "a<br>b"
            // matches, while text with no angle-bracketed run does not.
            string check = ".<[^>]+>.";
            return Regex.IsMatch(htmlStr, check);

        }
        public string HtmlEncode(object code)
        {
            // A null object yields an empty string rather than an exception.
            if (code == null) return "";

            string Content = code.ToString();

            if (checkHtml(Content))
            {
                return Content;
            }
            else
                return swq.Tools.HtmlEncode(Content);

        }
    }
}
