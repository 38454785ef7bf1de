/*
 * Edits one reminder: its title, message, a count query and an optional content query, link,
 * target, lock and allow settings, and the user groups and users it goes to. With a ReminderID the
 * first load fills the form from db.Reminder; without one it shows a blank form. The recipient
 * list round-trips as a "type$id|type$id" string, built by GetSelected and parsed by SetSelected.
 * The two queries also share a joined text form with SearchClass and the restore button, separated
 * by ten equals signs.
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
using System.Data.SqlClient;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Admin
{
    public partial class PostReminder : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Page_Load runs before any button handler, so these checks come first on every
            // request, postbacks included.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统提醒);

            if (!IsPostBack)
            {
                // Calling the change handler directly fills lbxGroupAndUsers to match the
                // dropdown's initial selection, before the edit branch fills lbxSelected.
                ddlGroupAndUsers_SelectedIndexChanged(ddlGroupAndUsers, new EventArgs());
                if (Request.QueryString["ReminderID"] == null)
                {

                    this.rblLockState.SelectedValue = "1";
                }
                else
                {
                    // Only the first row is read, and the id is parsed with Int32.Parse, so a
                    // non-numeric ReminderID throws here.
                    DataTable rtb = db.Reminder.GetReminder(Int32.Parse(Request.QueryString["ReminderID"]));
                    this.tbxTitle.Text = rtb.Rows[0]["Title"].ToString();
                    this.tbxMessage.Text = rtb.Rows[0]["Message"].ToString();
                    string sqlz = rtb.Rows[0]["CountSql"].ToString();
                    string sqlk = rtb.Rows[0]["ContentSql"].ToString();
                    // When the stored count query is empty or shorter than 10 characters, the
                    // queries come from SearchClass.GetRemind instead. For example, "SELECT
                    // 1==========SELECT 2" gives the count query "SELECT 1" and the content query
                    // "SELECT 2". With no separator, the whole text becomes the count query and
                    // the content query keeps the row's value.
                    if (string.IsNullOrEmpty(sqlz) || sqlz.Length < 10)
                    {
                        sqlz = SearchClass.GetRemind(Int32.Parse(Request.QueryString["ReminderID"]));
                        string[] ss = System.Text.RegularExpressions.Regex.Split(sqlz, "==========");
                        sqlz = ss[0];
                        if (ss.Length > 1) sqlk = ss[1];
                    }
                    this.tbxCountSql.Text = sqlz;
                    this.tbxContentSql.Text = sqlk;
                    this.tbxNavigateUrl.Text = rtb.Rows[0]["NavigateUrl"].ToString();
                    swq.Web.Selected(this.rblLockState, rtb.Rows[0]["LockState"]);
                    this.tbxTarget.Text = rtb.Rows[0]["Target"].ToString();
                    swq.Web.Selected(this.ddlAllow, rtb.Rows[0]["Allow"]);
                    this.SetSelected(rtb.Rows[0]["GroupAndUsers"].ToString());
                    this.tbxRemark.Text = rtb.Rows[0]["Remark"].ToString();
                }

            }
            // Restores the client-resized heights of both code boxes after a postback. A height is
            // written into the startup script only when its "<id>_codeboxheight" field parses with
            // the invariant culture as a finite number. For example, "240.5" sets the box to
            // "240.5px" and writes 240.5 back into the field for the next postback. On first load
            // the fields are absent and nothing is emitted.
            var clist = new List<string>();
            clist.Add("tbxCountSql"); clist.Add("tbxContentSql");
            foreach (string v in clist)
            {
                double boxHeight;
                if (!string.IsNullOrEmpty(Request.Form[v + "_codeboxheight"])
                    && double.TryParse(Request.Form[v + "_codeboxheight"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out boxHeight)
                    && !double.IsNaN(boxHeight) && !double.IsInfinity(boxHeight))
                {
                    if (!ClientScript.IsClientScriptBlockRegistered("_" + v + "_search_height"))
                    {
                        ClientScript.RegisterStartupScript(typeof(string),
                           "_" + v + "_search_height",
                           string.Format("document.getElementById(\"" + v + "_div_HtmlBox\").style.height = {0}+\"px\"; h = {0};document.getElementById(\"" + v + "_codeboxheight\").value = h;",
                           boxHeight.ToString(System.Globalization.CultureInfo.InvariantCulture)), true);
                    }
                }
            }
        }

        private string GetReturnUrl()
        {
            string url = Request.QueryString["GetURL"];
            Uri target;
            if (url != null
                && Uri.TryCreate(Request.Url, url, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return "Reminder.aspx";
        }

        protected void ddlGroupAndUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 lists user groups and any other index lists users. The dropdown's
            // SelectedValue becomes the type prefix that btnAdd_Click stores with each item.
            if (this.ddlGroupAndUsers.SelectedIndex == 0)
            {
                this.lbxGroupAndUsers.DataSource = swq.Cache.GetUserGroup();
                this.lbxGroupAndUsers.DataTextField = "UserGroupName";
                this.lbxGroupAndUsers.DataValueField = "UserGroupID";
                this.lbxGroupAndUsers.DataBind();
            }
            else
            {
                this.lbxGroupAndUsers.DataSource = swq.Cache.GetUsers();
                this.lbxGroupAndUsers.DataTextField = "TrueName";
                this.lbxGroupAndUsers.DataValueField = "UserID";
                this.lbxGroupAndUsers.DataBind();
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            foreach (ListItem li in this.lbxGroupAndUsers.Items)
            {
                if (li.Selected)
                {
                    // SetSelected reads type 0 as a group and any other type as a user. Matching
                    // on the full "type$id" value keeps a group and a user with the same id apart
                    // and skips items already in the list.
                    string v = this.ddlGroupAndUsers.SelectedValue + "$" + li.Value;

                    if (this.lbxSelected.Items.FindByValue(v) == null)
                    {
                        this.lbxSelected.Items.Add(new ListItem(li.Text, v));
                    }
                }
            }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Selected items are gathered first and removed afterwards, because removing from
            // Items while enumerating it would break the loop.
            List<ListItem> dels = new List<ListItem>();
            foreach (ListItem li in this.lbxSelected.Items)
            {
                if (li.Selected) { dels.Add(li); }
            }
            foreach (ListItem li in dels) this.lbxSelected.Items.Remove(li);
        }

        /// <summary>
        /// For example, items "0$3" and "1$7" give "0$3|1$7", and an empty list gives an empty
        /// string.
        /// </summary>
        private string GetSelected()
        {
            string ids = "";
            foreach (ListItem li in this.lbxSelected.Items)
            {
                ids += li.Value + "|";
            }
            if (ids.EndsWith("|"))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }
            return ids;
        }
        /// <summary>
        /// Empty segments are skipped. A segment without '$' or with non-numeric parts throws. The
        /// ids are collected into two StringID lists, whose Ids go into DataTable.Select "in(...)"
        /// filters on the cached tables.
        /// </summary>
        private void SetSelected(string code)
        {
            lbxSelected.Items.Clear();
            StringID usergroups = new StringID(), users = new StringID();
            string[] c = code.Split('|');
            foreach (string s in c)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string[] v = s.Split('$');
                    int type = int.Parse(v[0]);
                    int ids = int.Parse(v[1]);
                    if (type == 0)
                    {
                        usergroups.Items.Add(ids);
                    }
                    else
                    {
                        users.Items.Add(ids);
                    }
                }
            }
            // Groups are added first, then users, in cache row order rather than saved order. An
            // id missing from the cache is dropped.
            if (usergroups.Items.Count > 0)
            {
                DataRow[] drs = swq.Cache.GetUserGroup().Select(string.Format("UserGroupID in({0})", usergroups.Ids));
                foreach (DataRow dr in drs)
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["UserGroupName"], string.Format("{0}${1}", 0, dr["UserGroupID"])));
                }
            }
            if (users.Items.Count > 0)
            {
                DataRow[] drs = swq.Cache.GetUsers().Select(string.Format("UserID in({0})", users.Ids));
                foreach (DataRow dr in drs)
                {
                    lbxSelected.Items.Add(new ListItem((string)dr["TrueName"], string.Format("{0}${1}", 1, dr["UserID"])));
                }
            }
        }
        /// <summary>
        /// Nothing is saved when the title, message or count query is blank.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message ms = new Message();
            if (this.tbxTitle.Text.Trim() == "")
            {
                ms.Add(Rs.Messages.请输入主题);
            }
            if (this.tbxMessage.Text.Trim() == "")
            {
                ms.Add("请输入提示信息！");
            }
            if (this.tbxCountSql.Text.Trim() == "")
            {
                ms.Add("请输入数量查询！");
            }
            if (ms.CallValidate())
            {
                if (Request.QueryString["ReminderID"] == null)
                {
                    // If the insert returns false, nothing more runs: no cache removal, log or
                    // redirect.
                    bool result = db.Reminder.InsertReminderTran(tbxTitle.Text.Trim(), tbxMessage.Text.Trim(), swq.Tools.filterFormatSymbol(tbxCountSql.Text.Trim(), true), swq.Tools.filterFormatSymbol(tbxContentSql.Text.Trim(), true), tbxNavigateUrl.Text, tbxTarget.Text.Trim(), Int32.Parse(this.rblLockState.SelectedValue), tbxRemark.Text, Int32.Parse(this.ddlAllow.SelectedValue), GetSelected());
                    if (result)
                    {
                        swq.Cache.RemoveCache("caReminder");
                        swq.Web.InsertSysLog(string.Format("员工{0}，增加了一个提醒，标题为：{1}。", UserInfo.TrueName, this.tbxTitle.Text), UserEvent.Add);
                        if (Request.QueryString["GetURL"] == null)
                        {
                            Response.Redirect("Reminder.aspx");
                        }
                        else
                        {
                            Response.Redirect(GetReturnUrl());
                        }
                    }
                }
                else
                {
                    bool result = db.Reminder.UpdateReminderTran(tbxTitle.Text.Trim(), tbxMessage.Text.Trim(), swq.Tools.filterFormatSymbol(tbxCountSql.Text.Trim(), true), swq.Tools.filterFormatSymbol(tbxContentSql.Text.Trim(), true), tbxNavigateUrl.Text, tbxTarget.Text.Trim(), Int32.Parse(this.rblLockState.SelectedValue), tbxRemark.Text, Int32.Parse(this.ddlAllow.SelectedValue), GetSelected(), Int32.Parse(Request.QueryString["ReminderID"]));
                    if (result)
                    {
                        // After an update, the queries are also saved through
                        // SearchClass.SaveRemind, in the joined form that Page_Load splits. The
                        // separator is added only for a non-empty content query, so an empty
                        // content query saves just the count query.
                        string sql1 = swq.Tools.filterFormatSymbol(tbxCountSql.Text.Trim()), sql2 = swq.Tools.filterFormatSymbol(tbxContentSql.Text.Trim());
                        if (sql2.Trim() != "") sql2 = "==========" + sql2;
                        SearchClass.SaveRemind(Int32.Parse(Request.QueryString["ReminderID"]), sql1 + sql2);
                        swq.Cache.RemoveCache("caReminder");
                        swq.Web.InsertSysLog(string.Format("员工{0}，编辑了一个提醒，编号为：{1}。", UserInfo.TrueName, Int32.Parse(Request.QueryString["ReminderID"])), UserEvent.Update);
                        if (Request.QueryString["GetURL"] == null)
                        {
                            Response.Redirect("Reminder.aspx");
                        }
                        else
                        {
                            Response.Redirect(GetReturnUrl());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads default queries for an existing reminder into the boxes without saving them. A
        /// response starting with "error:" is shown as a failure. Otherwise the first part replaces
        /// the count query and the second part, if present, replaces the content query.
        /// </summary>
        protected void btnRestoreDef_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["ReminderID"]))
            {
                string _url = string.Format("http://service.vendor.example:3366/defaultset/downfile.ashx?action=remind&softname={0}&mv={1}&vt={2}&mac={3}&id={4}&v={5}", swq.SoftName, swq.MajorVersion, swq.VersionTypeID, Chl.MacCode, Request.QueryString["ReminderID"], swq.Version);

                System.Net.WebClient wc = new System.Net.WebClient();
                wc.Encoding = System.Text.Encoding.UTF8;
                string _get = wc.DownloadString(new Uri(_url));
                wc.Dispose();
                if (_get.StartsWith("error:")) Message.Show("恢复失败：" + _get.Replace("error:", ""), MessageMode.Script);
                else
                {
                    string[] ss = System.Text.RegularExpressions.Regex.Split(_get, "==========");
                    this.tbxCountSql.Text = ss[0].Trim();
                    if (ss.Length > 1) this.tbxContentSql.Text = ss[1].Trim();
                    Message.Show("恢复成功，新的报表内容已载入到编辑框，如果您想撤销请不要点击保存或提交。", MessageMode.Script);
                }
            }
        }
    }
}
