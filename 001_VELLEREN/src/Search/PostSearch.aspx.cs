/*
 * Backs a page that creates or edits a stored query. On the first load with a SearchID it fills
 * the form from the first row GetSearch returns; without one it starts with lock state 1. Submit
 * checks the name, the main query and the display groups, then inserts or updates the record,
 * drops the caSearch cache entry, logs the action and redirects. Access entries live in
 * lbxSelected as kind$id values, which GetSelected and SetSelected turn into and out of a
 * '|'-joined string. The restore button only reloads query text into the edit boxes, so nothing is
 * stored until Submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;
using System.Text;
using static VELLEREN.swq;
using System.Text.RegularExpressions;
using System.Globalization;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Search
{
    public partial class PostSearch : autoUserInfo  
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // These checks run on every request, postbacks included, before any data is loaded.
            CallPurviewGroup(PurviewGroup.行政管理权限);
            CallPurview(Purviews.行政_报表开发者_查询管理);
            if (!IsPostBack)
            {
                // Binds the source list once for the dropdown's initial choice, so the list box
                // has entries before the user changes the dropdown.
                ddlGroupAndUsers_SelectedIndexChanged(ddlGroupAndUsers, new EventArgs());

                if (Request.QueryString["SearchID"] == null)
                {
                    this.rblLockState.SelectedValue = "1";
                }
                else
                {
                    DataTable dt;
                    // A SearchID that is not numeric makes int.Parse throw here, and the code
                    // reads row 0 without checking for an empty result.
                    dt = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    this.tbxSearchName.Text = dt.Rows[0]["SearchName"].ToString();
                    string ss = dt.Rows[0]["Content"].ToString();
                    string ss2 = dt.Rows[0]["ShowContent"].ToString();
                    // Content that is empty or shorter than 10 characters is treated as absent.
                    // The text then comes from SearchClass.GetSearch, where the main and display
                    // queries share one string split by the ten-'=' separator that btnSubmit_Click
                    // writes when it saves.
                    if (string.IsNullOrEmpty(ss) || ss.Length < 10)
                    {
                        ss = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                        string[] ss3 = Regex.Split(ss, "==========");
                        ss = ss3[0];
                        // Without a separator the display query keeps the database value read
                        // above.
                        if (ss3.Length > 1) ss2 = ss3[1];
                    }
                    this.tbxContent.Text = ss;
                    this.tbxShowContent.Text = ss2;

                    swq.Web.Selected(rblLockState, dt.Rows[0]["LockState"]);
                    swq.Web.Selected(ddlAllow, dt.Rows[0]["Allow"]);
                    this.SetSelected(dt.Rows[0]["GroupAndUsers"].ToString());
                    this.tbxRemark.Text = dt.Rows[0]["Remark"].ToString();

                    // SetGroup is stored as comma-joined values, for example "2,5". Each checkbox
                    // whose value is in that list is ticked again.
                    string[] setGroups = dt.Rows[0]["SetGroup"].ToString().Split(',');
                    ArrayList selectedGroups = new ArrayList();
                    foreach (string setGroup in setGroups)
                    {
                        selectedGroups.Add(setGroup);
                    }
                    foreach (ListItem li in this.cblSetGroup.Items)
                    {
                        if (selectedGroups.Contains(li.Value)) li.Selected = true;
                    }
                }
            }
            //代码框可以从新定义高度
            List<string> codeboxs = new List<string>();
            codeboxs.Add("tbxContent");
            codeboxs.Add("tbxShowContent");
            foreach (string codebox in codeboxs)
            {
                // The hidden field named after each code box carries its last height back on
                // postback. It is parsed with the invariant culture, so "320.5" reads the same on
                // any server locale.
                if (!string.IsNullOrEmpty(Request.Form[codebox + "_codeboxheight"]))
                {
                    double codeboxHeight;
                    if (double.TryParse(Request.Form[codebox + "_codeboxheight"], NumberStyles.Float, CultureInfo.InvariantCulture, out codeboxHeight))
                    {
                        // The startup script sets the box's div height and writes the value back
                        // into the hidden field, so the height survives the next postback too.
                        if (!ClientScript.IsClientScriptBlockRegistered("_" + codebox + "_search_height")) ClientScript.RegisterStartupScript(typeof(string), "_" + codebox + "_search_height", string.Format("document.getElementById(\"" + codebox + "_div_HtmlBox\").style.height = {0}+\"px\"; h = {0};document.getElementById(\"" + codebox + "_codeboxheight\").value = h;", codeboxHeight.ToString(CultureInfo.InvariantCulture)), true);
                    }
                }
            }


        }
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (this.tbxSearchName.Text.Trim() == "") msg.Add(Rs.Messages.请输入主题);
            if (this.tbxContent.Text.Trim() == "") msg.Add(Rs.Messages.请输入主查询);
            // Both checks are added before CallValidate, so an empty name and an empty main query
            // are reported together.
            if (msg.CallValidate())
            {
                // SelectedItem is non-null only when at least one box is ticked, which also keeps
                // strSetGroup non-null at the Substring call below.
                if (this.cblSetGroup.SelectedItem != null)
                {
                    String strSetGroup = null;
                    for (int i = 0; i < this.cblSetGroup.Items.Count; i++)
                    {
                        if (cblSetGroup.Items[i].Selected == true)
                        {
                            strSetGroup = strSetGroup + this.cblSetGroup.Items[i].Value + ",";
                        }
                    }
                    // Removes the trailing comma left by the loop, so ticked values 2 and 5 give
                    // "2,5", the form Page_Load splits again.
                    strSetGroup = strSetGroup.Substring(0, strSetGroup.Length - 1);

                    if (Request.QueryString["SearchID"] == null)
                    {
                        // A new record is written only to the database. The SearchClass copy is
                        // written only on the update path.
                        int id = db.Search.InsertSearch(tbxSearchName.Text, 0, "", swq.Tools.filterFormatSymbol(tbxContent.Text.Trim(), true), swq.Tools.filterFormatSymbol(tbxShowContent.Text.Trim(), true), strSetGroup, rblLockState.SelectedItem.Value, tbxRemark.Text, int.Parse(ddlAllow.SelectedValue), GetSelected());
                        swq.Cache.RemoveCache("caSearch");
                        swq.Web.InsertSysLog(string.Format("员工{0}，增加了一个查询，编号为：{1}。", UserInfo.TrueName, id), UserEvent.Add);
                        // A GetURL that is missing or that IsLocalUrl rejects falls back to the
                        // list page.
                        if (Request.QueryString["GetURL"] == null || !IsLocalUrl(Request.QueryString["GetURL"]))
                        {
                            Response.Redirect("SearchList.aspx");
                        }
                        else
                        {
                            Response.Redirect(Request.QueryString["GetURL"].ToString());
                        }
                    }
                    else
                    {
                        // When UpdateSearch returns false, nothing after this runs: no cache
                        // clear, no log and no redirect, and the page simply re-renders.
                        bool rv = db.Search.UpdateSearch(this.tbxSearchName.Text, 0, "", swq.Tools.filterFormatSymbol(tbxContent.Text.Trim(), true), swq.Tools.filterFormatSymbol(tbxShowContent.Text.Trim(), true), strSetGroup, rblLockState.SelectedItem.Value, tbxRemark.Text, int.Parse(ddlAllow.SelectedValue), GetSelected(), int.Parse(Request.QueryString["SearchID"]));
                        if (rv)
                        {
                            //保存主查询
                            string ss1 = swq.Tools.filterFormatSymbol(tbxContent.Text.Trim());

                            //保存副查询
                            string ss2 = swq.Tools.filterFormatSymbol(tbxShowContent.Text.Trim());
                            // The separator is added only when a display query exists, so a query
                            // with only main text is saved without it and reads back as main text
                            // alone.
                            if (ss2.Trim() != "") ss2 = "==========" + ss2;

                            SearchClass.SaveSearch(int.Parse(Request.QueryString["SearchID"]), ss1 + ss2);

                            swq.Cache.RemoveCache("caSearch");
                            swq.Web.InsertSysLog(string.Format("员工{0}，更新了一个查询，编号为：{1}。", UserInfo.TrueName, int.Parse(Request.QueryString["SearchID"])), UserEvent.Update);
                            if (Request.QueryString["GetURL"] == null || !IsLocalUrl(Request.QueryString["GetURL"]))
                            {
                                Response.Redirect("SearchList.aspx");
                            }
                            else
                            {
                                Response.Redirect(Request.QueryString["GetURL"].ToString());
                            }
                        }
                    }
                }
                else
                {
                    Message.Show("请选择出现的位置。");
                }
            }
        }

        /// <summary>
        /// Accepts only URLs that stay on this site. Control characters or an unparsable string
        /// give false.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url.Any(char.IsControl)) return false;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri)) return false;
            // An absolute URL passes only with http or https and a host equal to the current
            // request's host, compared without case.
            if (uri.IsAbsoluteUri)
            {
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            string trimmed = url.TrimStart();
            // Relative forms that begin with "//", "/\" or "\" are rejected, because browsers
            // treat them as a path on another host.
            return !trimmed.StartsWith("//") && !trimmed.StartsWith("/\\") && !trimmed.StartsWith("\\");
        }

        #region 权限
        protected void ddlGroupAndUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 lists user groups and any other index lists users. The dropdown's
            // SelectedValue becomes the kind prefix that btnAdd_Click writes.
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
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            foreach (ListItem li in lbxGroupAndUsers.Items)
            {
                if (li.Selected == true)
                {
                    // Entries are keyed as kind$id, for example "0$3". FindByValue then skips a
                    // pick already in lbxSelected, so no entry appears twice.
                    string v = ddlGroupAndUsers.SelectedValue + "$" + li.Value;
                    if (lbxSelected.Items.FindByValue(v) == null)
                    {
                        lbxSelected.Items.Add(new ListItem(li.Text, v));
                    }
                }
            }
        }
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Selected items are collected first and removed afterwards, because removing them
            // inside the foreach would change the collection being enumerated.
            List<ListItem> items = new List<ListItem>();
            foreach (ListItem li in lbxSelected.Items)
            {
                if (li.Selected == true)
                {
                    items.Add(li);
                }
            }
            foreach (ListItem li in items)
            {
                lbxSelected.Items.Remove(li);
            }
        }
        /// <summary>
        /// Joins every entry in lbxSelected, selected or not, with '|', for example "0$3|1$7". An
        /// empty list gives "".
        /// </summary>
        private string GetSelected()
        {
            string selected = "";
            foreach (ListItem li in lbxSelected.Items)
            {
                selected = selected + li.Value + "|";
            }
            if (selected.EndsWith("|")) selected = selected.Substring(0, selected.Length - 1);
            return selected;
        }
        /// <summary>
        /// Rebuilds lbxSelected from the stored string. A kind of 0 is looked up as a user group
        /// and any other kind as a user, so "0$3|1$7" gives group 3 and user 7. Groups are listed
        /// before users, in the order the cached tables return them, so the stored order is not
        /// kept.
        /// </summary>
        private void SetSelected(string code)
        {
            lbxSelected.Items.Clear();
            StringID GroupID = new StringID();
            StringID UsersID = new StringID();

            string[] all = code.Split('|');
            foreach (string v in all)
            {
                if (!string.IsNullOrEmpty(v))
                {
                    // Each non-empty entry must hold two integers around '$'. Otherwise int.Parse
                    // or the index throws.
                    string[] id = v.Split('$');
                    int id1 = int.Parse(id[0]);
                    int id2 = int.Parse(id[1]);
                    if (id1 == 0)
                    {
                        GroupID.Items.Add(id2);
                    }
                    else
                    {
                        UsersID.Items.Add(id2);
                    }
                }
            }
            if (GroupID.Items.Count > 0)
            {
                // Ids that no longer exist in the cached table simply produce no row and drop out
                // of the list.
                DataRow[] drs = swq.Cache.GetUserGroup().Select(string.Format("UserGroupID in({0})", GroupID.Ids));
                foreach (DataRow dr in drs)
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["UserGroupName"], string.Format("{0}${1}", 0, dr["UserGroupID"])));
                }
            }

            if (UsersID.Items.Count > 0)
            {
                DataRow[] drs = swq.Cache.GetUsers().Select(string.Format("UserID in({0})", UsersID.Ids));
                foreach (DataRow dr in drs)
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["TrueName"], string.Format("{0}${1}", 1, dr["UserID"])));
                }
            }

        }
        #endregion


        protected void btnRestoreDef_Click(object sender, EventArgs e)
        {
            // Without a SearchID this handler does nothing.
            if (!string.IsNullOrEmpty(Request.QueryString["SearchID"]))
            {
                DataTable dt = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                string downloadFull = "http://service.vendor.example:3366/defaultset/downfile.ashx?action=search&softname=" + swq.SoftName + "&mv=" + swq.MajorVersion + "&vt=" + swq.VersionTypeID + "&mac=" + Chl.MacCode + "&id=" + Request.QueryString["SearchID"] + "&v=" + swq.Version + "&appid=" + dt.Rows[0]["appid"];

                // A positive appid sends the restore through the application service in Update.
                // Otherwise the default text is downloaded over HTTP from the address built above.
                int appID = swq.Data.GetInt32(dt.Rows[0]["appid"], 0);

                if (appID > 0)
                {
                    Update(appID);
                }
                else
                {
                    System.Net.WebClient wc = new System.Net.WebClient();
                    wc.Encoding = Encoding.UTF8;
                    string strDef = wc.DownloadString(new Uri(downloadFull));
                    wc.Dispose();

                    // A reply starting with "error:" is shown as a failure with that prefix
                    // removed. Any other reply is split on the ten-'=' separator into the main and
                    // display query.
                    if (strDef.StartsWith("error:"))
                    {
                        Message.Show("恢复失败：" + strDef.Replace("error:", ""), MessageMode.Script);
                    }
                    else
                    {
                        string[] strs = Regex.Split(strDef, "==========");
                        this.tbxContent.Text = strs[0].Trim();
                        // A reply with no separator leaves the display box unchanged.
                        if (strs.Length > 1) this.tbxShowContent.Text = strs[1].Trim();
                        Message.Show("恢复成功，新的报表内容已载入到编辑框，如果您想撤销请不要点击保存或提交。", MessageMode.Script);
                    }
                }
            }
        }



        private void Update(int appID)
        {
            // Trial versions stop here and get only a message.
            if (swq.VersionType == VersionType.Trial)
            {
                Message.Show("试用版无法获得应用服务。", MessageMode.Script);
            }
            else
            {
                try
                {
                    appPlatform.App app = new appPlatform.App();
                    DataTable dt = app.SetupApp(Chl.MacCode, appID);
                    if (dt != null)
                    {
                        // A table with no rows shows no message and leaves the boxes unchanged.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            this.tbxContent.Text = dr["Content"].ToString();
                            this.tbxShowContent.Text = dr["ShowContent"].ToString();
                            Message.Show("恢复成功，新的报表内容已载入到编辑框，如果您想撤销请不要点击保存或提交。", MessageMode.Script);
                            swq.Web.InsertSysLog(string.Format("员工{0}，更新了一个应用，编号为：{1}。", UserInfo.TrueName, Request.QueryString["SearchID"]), UserEvent.Update);
                        }
                    }
                    else
                    {
                        Message.Show("应用不存在。", MessageMode.Script);
                    }
                }
                catch (Exception ex)
                {
                    Message.Show("恢复失败：" + ex.Message, MessageMode.Script);
                }
            }
        }
    }
}
