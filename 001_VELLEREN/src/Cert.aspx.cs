/*
 * Runs a two-step install wizard that checks a verification code and the system certificate
 * password, then lets the user choose groups and users and writes the result into a long-lived
 * cookie. Page_Load fills the source list with user groups on first load.
 * ddlGroupAndUsers_SelectedIndexChanged switches that list between groups and users. btnAdd_Click
 * and btnClear_Click move items into and out of lbxSelected, whose values use the "type$id" form.
 * Wizard1_NextButtonClick gates the first step and, if swq.Cert already holds a certificate,
 * refills the controls through SetSelected. Wizard1_FinishButtonClick serializes the choices with
 * GetSelected into the "Cert_" cookie.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

namespace VELLEREN
{
    ///<summary>
    ///安装用户证书
    ///</summary>
    public class Cert : System.Web.UI.Page
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Wizard Wizard1;
        protected TextBox tbxPwd;
        protected VELLEREN.UserCol.ValidateCode ValidateCode1;
        protected DropDownList ddlAllow;
        protected DropDownList ddlGroupAndUsers;
        protected ListBox lbxSelected;
        protected Button btnAdd;
        protected Button btnClear;
        protected ListBox lbxGroupAndUsers;
        protected Label labMsg;

        /// <summary>
        /// Read only in Wizard1_NextButtonClick: when ExistCert is true, its Allow flag and
        /// userAndGroup string prefill ddlAllow and lbxSelected.
        /// </summary>
        readonly swq.Cert cert = new swq.Cert();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request lets later postbacks keep the list contents and
            // selections from view state.
            if (!IsPostBack)
            {

                Wizard1.ActiveStepIndex = 0;

                
                lbxGroupAndUsers.DataSource = swq.Cache.GetUserGroup();
                lbxGroupAndUsers.DataTextField = "UserGroupName";
                lbxGroupAndUsers.DataValueField = "UserGroupID";
                lbxGroupAndUsers.DataBind();

                // With the sidebar hidden, later steps are reached only through the Next and
                // Finish buttons, so Wizard1_NextButtonClick always runs before the selection
                // step.
                Wizard1.DisplaySideBar = false;

            }
        }


        /// <summary>
        /// Index 0 binds groups (UserGroupName/UserGroupID); any other index binds users
        /// (TrueName/UserID), so the list's values are group IDs or user IDs depending on the
        /// dropdown.
        /// </summary>
        protected void ddlGroupAndUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlGroupAndUsers.SelectedIndex == 0)
            {
                lbxGroupAndUsers.DataSource = swq.Cache.GetUserGroup();
                lbxGroupAndUsers.DataTextField = "UserGroupName";
                lbxGroupAndUsers.DataValueField = "UserGroupID";
                lbxGroupAndUsers.DataBind();
            }
            else
            {
                lbxGroupAndUsers.DataSource = swq.Cache.GetUsers();
                lbxGroupAndUsers.DataTextField = "TrueName";
                lbxGroupAndUsers.DataValueField = "UserID";
                lbxGroupAndUsers.DataBind();
            }
        }

        /// <summary>
        /// Each selected source item is stored as the dropdown value, a "$", then the item ID; for
        /// example, dropdown value 1 with user ID 7 gives "1$7". FindByValue skips values already
        /// present, so adding twice does not duplicate.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            foreach (ListItem li in lbxGroupAndUsers.Items) 
            {
                if (li.Selected)
                {
                    string val = ddlGroupAndUsers.SelectedValue + "$" + li.Value;
                    if (lbxSelected.Items.FindByValue(val) == null)
                    {
                        lbxSelected.Items.Add(new ListItem(li.Text, val));
                    }
                }
            }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Selected items are gathered first and removed afterwards, because removing from
            // Items while a foreach walks it would break the enumeration.
            List<ListItem> rs = new List<ListItem>();
            foreach (ListItem li in lbxSelected.Items)
            {
                if (li.Selected)
                {
                    rs.Add(li);
                }
            }
            foreach (ListItem li in rs)
            {
                lbxSelected.Items.Remove(li);
            }
        }

        /// <summary>
        /// Joins all lbxSelected values with "|" and drops the trailing separator; items "0$3" and
        /// "1$7" give "0$3|1$7", and an empty list gives "".
        /// </summary>
        string GetSelected()
        {
            string r = "";
            foreach (ListItem li in lbxSelected.Items) 
            {
                r += li.Value + "|";
            }
            if (r.EndsWith("|")) r = r.Substring(0, r.Length - 1);
            return r;
        }
        
        /// <summary>
        /// Reverse of GetSelected: rebuilds lbxSelected from a "type$id|type$id" string, looking
        /// names up again from swq.Cache instead of trusting any stored text.
        /// </summary>
        void SetSelected(string code)
        {
            lbxSelected.Items.Clear();

            StringID sidG = new StringID();
            StringID sidU = new StringID();

            string[] ss = code.Split('|');
            foreach (string s in ss)
            {
                // Empty tokens are skipped, so an empty code (split into one "") leaves
                // lbxSelected empty.
                if (!string.IsNullOrEmpty(s))
                {
                    string[] vs = s.Split('$');
                    // int.Parse throws on a token without a numeric type and ID, and on a token
                    // with no "$"; vs[1] is then out of range.
                    int type = int.Parse(vs[0]);
                    int id = int.Parse(vs[1]);
                    // Type 0 means group and every other type means user, matching the dropdown
                    // indexes used in ddlGroupAndUsers_SelectedIndexChanged.
                    if (type == 0)
                    {
                        sidG.Items.Add(id);
                    }
                    else
                    {
                        sidU.Items.Add(id);
                    }
                }
            }

            
            // Only IDs that still match a cached row come back, so deleted groups or users drop
            // out silently. Groups are always listed before users, whatever the order in the code
            // string.
            if (sidG.Items.Count > 0)
            {
                DataRow[] drs = swq.Cache.GetUserGroup().Select(string.Format("UserGroupID in({0})", sidG.Ids));
                foreach (DataRow dr in drs) 
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["UserGroupName"], string.Format("{0}${1}", 0, dr["UserGroupID"])));
                }
            }

            if (sidU.Items.Count > 0)
            {
                DataRow[] drs = swq.Cache.GetUsers().Select(string.Format("UserID in({0})", sidU.Ids));
                foreach (DataRow dr in drs)
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["TrueName"], string.Format("{0}${1}", 1, dr["UserID"])));
                }
            }
        }



        /// <summary>
        /// The checks run in a fixed order and the first failure cancels navigation with its own
        /// message: verification code, then empty password, then an unset system password, then a
        /// mismatch. Only when all pass are the selection controls prepared.
        /// </summary>
        protected void Wizard1_NextButtonClick(object sender, WizardNavigationEventArgs e)
        {
            if (!ValidateCode1.Validate())
            {
                labMsg.Text = "验证码错误。";
                e.Cancel = true;
            }
            else if (tbxPwd.Text.Trim() == "")
            {
                labMsg.Text = "密码不能为空。";
                e.Cancel = true;
            }
            else if (swq.CertPwd == "")
            {
                labMsg.Text = "系统证书未尚未设置密码，不可用。";
                e.Cancel = true;
            } 
            else if (tbxPwd.Text != swq.CertPwd)
            {
                labMsg.Text = "密码不正确。";
                e.Cancel = true;
            }
            else
            {
                // Rebinds the source list so that it matches the dropdown's current choice before
                // the user reaches the selection step.
                ddlGroupAndUsers_SelectedIndexChanged(ddlGroupAndUsers, new EventArgs());
                if (cert.ExistCert)
                {
                    // ddlAllow uses the values "1" and "0" for true and false.
                    ddlAllow.SelectedValue = (cert.Allow ? 1 : 0).ToString();
                    SetSelected(cert.userAndGroup);
                }
            }
        }

        /// <summary>
        /// ddlAllow's value must parse as an integer. The cookie name carries swq.Partition, so
        /// each partition keeps its own certificate cookie.
        /// </summary>
        protected void Wizard1_FinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            int allow = int.Parse(ddlAllow.SelectedValue);
            string g = GetSelected();
            // The value has three parts joined by "|||": the MD5 of the system password, the allow
            // flag, and the GetSelected string, for example "<md5>|||1|||0$3|1$7".
            Response.Cookies["Cert_" + swq.Partition].Value = swq.Tools.Md5(swq.CertPwd) + "|||" + allow + "|||" + g;
            Response.Cookies["Cert_" + swq.Partition].Expires = cDateTime.Now.AddYears(5);
            labMsg.Text = "安装成功。";
            swq.JScript.Show("安装成功。", "Login.aspx");
        }
    }
}
