/*
 * Edits registration and licence-related settings (registration type, version type, school count,
 * serial, SMS account) stored in web.config appSettings, then restarts the application so they
 * take effect. Page_Load decides who may open the page and fills the controls from configuration
 * on first load. btnReset_Click validates through Message, calls Save to write the keys back,
 * unloads the AppDomain, logs the change and sends the user to Login.aspx.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN
{
    public class License : VELLEREN.Web.UI.Page
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected RadioButtonList rblRegType;
        protected DropDownList ddlVersionType;
        protected TextBox tbxSchoolCount;
        protected TextBox tbxSN;
        protected HtmlTableRow truser;
        protected TextBox tbxsmsAccount;
        protected HtmlTableRow trpwd;
        protected TextBox tbxsmsPassword;
        protected Button btnReset;

        protected void Page_Load(object sender, EventArgs e)
        {
            string user = Request.QueryString["user"] ?? "";
            
            swq.UserInfo ui = new swq.UserInfo();
            // The first branch is empty: a logged-in user who passes a "user" query value goes on
            // to the form. Anyone else is sent to Login.aspx once Chl.IsSN reports a valid serial,
            // so before registration the page stays open.
            if (ui.Login && !string.IsNullOrEmpty(user))
            {
                
            }
            else
            {
                if (Chl.IsSN) Response.Redirect("Login.aspx");
            }

            // The SMS account and password rows are shown only in trial mode.
            if (swq.VersionType == VersionType.Trial)
            {
                truser.Visible = true;
                trpwd.Visible = true;
            }

            // Filling only on the first request keeps the user's edits across the postback of
            // btnReset.
            if (!IsPostBack)
            {
                swq.Web.Selected(rblRegType, ConfigurationManager.AppSettings["RegType"]);
                swq.Web.Selected(ddlVersionType, ConfigurationManager.AppSettings["VersionType"]);
                tbxSchoolCount.Text = ConfigurationManager.AppSettings["SchoolCount"];

                
                tbxSN.Text = ConfigurationManager.AppSettings["SN"];

                tbxsmsAccount.Text = ConfigurationManager.AppSettings["smsAccount"];
                tbxsmsPassword.Text = ConfigurationManager.AppSettings["smsPassword"];
            }
        }

        void Save()
        {
            // Each SetAppSettingsNode call passes a third argument of "0" for numeric keys and ""
            // for text keys; nothing is written until xml.Save().
            WebConfig xml = new WebConfig(Server.MapPath(accLayer("web.config")));

            xml.SetAppSettingsNode("RegType", rblRegType.SelectedValue, "0");
            xml.SetAppSettingsNode("VersionType", ddlVersionType.SelectedValue, "0");
            // The school count is passed through swq.Tools.GetInt, so the saved value is that
            // integer's text rather than the raw input.
            xml.SetAppSettingsNode("SchoolCount", swq.Tools.GetInt(tbxSchoolCount.Text).ToString(), "0");
            
            xml.SetAppSettingsNode("SN", tbxSN.Text.Trim(), "");

            xml.SetAppSettingsNode("smsAccount", tbxsmsAccount.Text.Trim(), "");
            xml.SetAppSettingsNode("smsPassword", tbxsmsPassword.Text.Trim(), "");

            xml.Save();
        }

        protected void btnReset_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            msg.Mode = MessageMode.Script;
            if (msg.CallValidate())
            {
                Save();

                // Unloading the AppDomain restarts the application on the next request, so static
                // state such as Chl's, set once by its static constructor, is rebuilt from the new
                // settings.
                HttpRuntime.UnloadAppDomain();
                // Setting expiry in the past makes the browser drop the theme cookie for this
                // partition.
                Response.Cookies["StyleSheetTheme" + swq.Partition].Expires = cDateTime.Now.AddDays(-1);
                swq.Web.InsertSysLog(UserEvent.Update);
                swq.webconfig = null;

                Response.Redirect("Login.aspx");
            }
        }
    }
}
