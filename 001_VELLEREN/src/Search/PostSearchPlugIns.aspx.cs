/*
 * Edits the record of a search plug-in: its name, the .aspx file under PlugIns, the places it
 * appears, its lock state, its access mode and a list of allowed groups and users. Without a
 * SearchID in the query the page creates a record, otherwise it loads and updates that one.
 * btnSave_Click can create the record before a file is chosen and stores the new ID in
 * hfdSearchID, so later saves and submits update it instead of inserting again. Allowed groups and
 * users live in lbxSelected as "kind$id" values and are stored as one "|"-joined string through
 * GetSelected and SetSelected. Every write clears the caSearch cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Search
{
    /// <summary>
    /// PostPlugIns。
    /// 系统APP。
    /// </summary>
    public class PostSearchPlugIns : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxSearchName;
        protected RequiredFieldValidator _tbxSearchName;
        protected DropDownList ddlReportFiles;
        protected CheckBoxList cblSetGroup;
        protected CustomValidator CustomValidator1;
        protected DropDownList ddlAllow;
        protected DropDownList ddlGroupAndUsers;
        protected ListBox lbxSelected;
        protected Button btnAdd;
        protected Button btnClear;
        protected ListBox lbxGroupAndUsers;
        protected RadioButtonList rblLockState;
        protected TextBox tbxRemark;
        protected Button btnSubmit;
        protected HiddenField hfdSearchID;

        /// <summary>
        /// Load事件。
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.行政管理权限);
            CallPurview(Purviews.行政_报表开发者_查询管理);
            // When plug-in editing is switched off, the user gets a message in redirect mode
            // instead of the editor.
            if (!swq.PlugIns) { Message.Show("当前插件编辑功能未开启，请手动编辑插件文件。", MessageMode.Redirect); }
            swq.JScript.RegFunction();
            swq.JScript.regWin();
            if (IsPostBack == false)
            {
                // For a new record only .aspx files not yet registered are offered; when editing,
                // all files are listed so the current one can be selected.
                ddlReportFiles.DataSource = BindFiles(Request.QueryString["SearchID"] == null);
                ddlReportFiles.DataBind();
                // The handler is called directly so that the group/user list box is filled on
                // first load, before the user changes the dropdown.
                ddlGroupAndUsers_SelectedIndexChanged(ddlGroupAndUsers, new EventArgs());

                if (Request.QueryString["SearchID"] == null)
                {
                    rblLockState.SelectedValue = "1";
                }
                else
                {
                    DataTable dt = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));
                    tbxSearchName.Text = dt.Rows[0]["SearchName"].ToString();
                    swq.Web.Selected(ddlReportFiles, dt.Rows[0]["Params"]);
                    swq.Web.Selected(rblLockState, dt.Rows[0]["LockState"]);
                    swq.Web.Selected(ddlAllow, dt.Rows[0]["Allow"]);
                    SetSelected(dt.Rows[0]["GroupAndUsers"].ToString());
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    int SearchID = (int)dt.Rows[0]["SearchID"];
                    string S = dt.Rows[0]["SetGroup"].ToString();
                    // SetGroup is a comma list of checkbox values; for example "1,3" checks the
                    // items whose Value is "1" or "3" and leaves the rest unchecked.
                    string[] s = S.Split(new char[] { ',' });
                    ArrayList list = new ArrayList();
                    for (int i = 0; i < s.Length; i++)
                    {
                        list.Add(s[i]);
                    }
                    for (int i = 0; i < cblSetGroup.Items.Count; i++)
                    {
                        if (list.Contains(cblSetGroup.Items[i].Value))
                        {
                            cblSetGroup.Items[i].Selected = true;
                        }
                    }
                }
            }
            double codeBoxHeight;
            // The posted code box height is echoed back as a startup script so the editor keeps
            // its size across postbacks. Only a value that parses as a number in the invariant
            // culture is written into the script, and it is formatted in the invariant culture so
            // the decimal point stays ".".
            if (!string.IsNullOrEmpty(Request.Form["codeboxheight"])
                && double.TryParse(Request.Form["codeboxheight"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out codeBoxHeight))
            {
                ClientScript.RegisterStartupScript(typeof(string), "_SearchID_keyid_height", string.Format("document.getElementById(\"tbxContent_div_HtmlBox\").style.height = {0}+\"px\"; h = {0};document.getElementById(\"codeboxheight\").value = h;", codeBoxHeight.ToString(System.Globalization.CultureInfo.InvariantCulture)), true);
            }
        }

        /// <summary>
        /// btnSubmit_Click
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message M = new Message();
            if (tbxSearchName.Text.Trim() == "") M.Add(Rs.Messages.请输入主题);
            if (ddlReportFiles.SelectedValue == "") M.Add("请选择扩展文件。");
            // SelectedItem is null when no location checkbox is ticked.
            if (cblSetGroup.SelectedItem == null) M.Add("没有选择出现的位置！");
            if (M.CallValidate())
            {
                // A record is new only when neither the query string nor an earlier btnSave_Click
                // has given it an ID.
                if (Request.QueryString["SearchID"] == null && hfdSearchID.Value == "")
                {
                    db.Search.InsertSearch(
                        tbxSearchName.Text,
                        1,
                        ddlReportFiles.SelectedValue,
                        "",
                        "",
                        GetValueString(),
                        rblLockState.SelectedItem.Value,
                        tbxRemark.Text,
                        int.Parse(ddlAllow.SelectedValue),
                        GetSelected());
                    swq.Cache.RemoveCache("caSearch");
                    string getUrl = Request.QueryString["GetURL"];
                    // GetURL is followed only when IsLocalUrl accepts it; otherwise the list page
                    // is used.
                    if (getUrl == null || !IsLocalUrl(getUrl))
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
                    var b = db.Search.UpdateSearch(
                        tbxSearchName.Text,
                        1,
                        ddlReportFiles.SelectedValue,
                        "",
                        "",
                        GetValueString(),
                        rblLockState.SelectedItem.Value,
                        tbxRemark.Text,
                        int.Parse(ddlAllow.SelectedValue),
                        GetSelected(),
                        int.Parse(Request.QueryString["SearchID"] ?? hfdSearchID.Value));
                    // The cache is cleared and the user sent back to the list only when the update
                    // reports success.
                    if (b) { swq.Cache.RemoveCache("caSearch"); swq.Web.Goto("SearchList.aspx"); }
                }
            }
        }

        /// <summary>
        /// ddlGroupAndUsers_SelectedIndexChanged
        /// </summary>
        protected void ddlGroupAndUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The first dropdown entry lists user groups; any other entry lists individual users,
            // which sets both the display text and the ID used in btnAdd_Click.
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
        /// Add事件。
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            foreach (ListItem item in lbxGroupAndUsers.Items)
            {
                if (item.Selected)
                {
                    // Entries are stored as "<dropdown value>$<id>", for example "0$5" for group
                    // 5, so the same ID can appear once as a group and once as a user.
                    var value = ddlGroupAndUsers.SelectedValue + "$" + item.Value;
                    // An entry that is already in the list is skipped, so adding it again creates
                    // no duplicate.
                    if (lbxSelected.Items.FindByValue(value) == null)
                    {
                        lbxSelected.Items.Add(new ListItem(item.Text, value));
                    }
                }
            }
        }

        /// <summary>
        /// Clear事件。
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Selected items are gathered first because removing them while enumerating
            // lbxSelected.Items would change the collection being looped over.
            List<ListItem> li = new List<ListItem>();
            foreach (ListItem item in lbxSelected.Items)
            {
                if (item.Selected)
                {
                    li.Add(item);
                }
            }
            foreach (ListItem item in li)
            {
                lbxSelected.Items.Remove(item);
            }
        }

        /// <summary>
        /// 得到编号。
        /// </summary>
        private string GetSelected()
        {
            string str = "";
            foreach (ListItem item in lbxSelected.Items)
            {
                str += item.Value + "|";
            }
            // Trims the trailing separator: entries "0$5" and "1$12" give "0$5|1$12", and an empty
            // list gives "".
            if (str.EndsWith("|"))
            {
                str = str.Substring(0, str.Length - 1);
            }
            return str;
        }

        /// <summary>
        /// 通过字符串绑定。
        /// </summary>
        private void SetSelected(string code)
        {
            lbxSelected.Items.Clear();
            StringID idG = new StringID();
            StringID idU = new StringID();
            // Empty segments are skipped, so an empty string or a trailing "|" gives no entries.
            // Each segment must hold two integers around "$", otherwise int.Parse throws.
            string[] S = code.Split(new char[] { '|' });
            foreach (string s in S)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string[] ss = s.Split('$');
                    int group = int.Parse(ss[0]);
                    int id = int.Parse(ss[1]);
                    // A prefix of 0 marks a user group; any other prefix is treated as a user.
                    if (group == 0)
                    {
                        idG.Items.Add(id);
                    }
                    else
                    {
                        idU.Items.Add(id);
                    }
                }
            }
            if (idG.Items.Count > 0)
            {
                // Names come from the cached group and user tables, so IDs that are no longer
                // there are dropped. Groups are listed before users in the order the cached rows
                // come back, not in the stored order.
                var rows = swq.Cache.GetUserGroup().Select(string.Format("UserGroupID in({0})", idG.Ids));
                foreach (var row in rows)
                {
                    lbxSelected.Items.Add(new ListItem((string)row["UserGroupName"], string.Format("{0}${1}", 0, row["UserGroupID"])));
                }
            }
            if (idU.Items.Count > 0)
            {
                var rows = swq.Cache.GetUsers().Select(string.Format("UserID in({0})", idU.Ids));
                foreach (var row in rows)
                {
                    // Users are written back with prefix 1, whatever non-zero prefix was stored.
                    lbxSelected.Items.Add(new ListItem((string)row["TrueName"], string.Format("{0}${1}", 1, row["UserID"])));
                }
            }
        }

        /// <summary>
        /// 得到选中值。
        /// </summary>
        private string GetValueString()
        {
            StringID idText = new StringID();
            for (int i = 0; i < cblSetGroup.Items.Count; i++)
            {
                if (cblSetGroup.Items[i].Selected)
                {
                    // Each checked value must be an integer; the result is what Page_Load later
                    // splits on commas into SetGroup.
                    idText.Items.Add(int.Parse(cblSetGroup.Items[i].Value));
                }
            }
            return idText.Ids;
        }

        /// <summary>
        /// btnSave_Click
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            Message M = new Message();
            if (tbxSearchName.Text.Trim() == "") M.Add(Rs.Messages.请输入主题);
            // Unlike btnSubmit_Click, no file is required here, and an empty file name is written
            // into the record.
            if (cblSetGroup.SelectedItem == null) M.Add("没有选择出现的位置！");
            if (M.CallValidate())
            {
                if (Request.QueryString["SearchID"] == null && hfdSearchID.Value == "")
                {
                    var searid = db.Search.InsertSearch(
                        tbxSearchName.Text,
                        1,
                        "",
                        "",
                        "",
                        GetValueString(),
                        rblLockState.SelectedItem.Value,
                        tbxRemark.Text,
                        int.Parse(ddlAllow.SelectedValue),
                        GetSelected());
                    // Keeping the new ID makes the next save or submit on this page update the
                    // record instead of inserting a second one.
                    hfdSearchID.Value = searid.ToString();
                }
                else
                {
                    var b = db.Search.UpdateSearch(
                        tbxSearchName.Text,
                        1,
                        "",
                        "",
                        "",
                        GetValueString(),
                        rblLockState.SelectedItem.Value,
                        tbxRemark.Text,
                        int.Parse(ddlAllow.SelectedValue),
                        GetSelected(),
                        int.Parse(Request.QueryString["SearchID"] ?? hfdSearchID.Value));
                }
                swq.Cache.RemoveCache("caSearch");
            }
        }

        /// <summary>
        /// 读取插件。
        /// </summary>
        public static string GetPlugIns(string fileName)
        {
            string depath = swq.SystemVirtualPath + "PlugIns/";
            // The name is resolved under the PlugIns folder of the system virtual path and mapped
            // to a physical file; the whole file is read as UTF-8.
            string PlugInsName = swq.Path.autoPath(depath, fileName);
            PlugInsName = HttpContext.Current.Server.MapPath(PlugInsName);
            StreamReader reader = new StreamReader(PlugInsName, Encoding.UTF8);
            string content = reader.ReadToEnd();
            reader.Close();
            return content;
        }

        /// <summary>
        /// 保存。
        /// </summary>
        public static void SavePlugIns(string filename, string code)
        {
            string depath = swq.SystemVirtualPath + "PlugIns/";
            string PlugInsName = swq.Path.autoPath(depath, filename);
            // The second argument false overwrites the file rather than appending, and the code is
            // written as UTF-8.
            StreamWriter reader = new StreamWriter(HttpContext.Current.Server.MapPath(PlugInsName), false, Encoding.UTF8);
            reader.Write(code);
            reader.Close();
        }

        /// <summary>
        /// 绑定最新文件。
        /// </summary>
        private DataView BindFiles(bool New)
        {
            StringArr sa = new StringArr();
            if (New)
            {
                DataTable dt = db.Search.GetPluglnsFiles();
                foreach (DataRow item in dt.Rows)
                {
                    // Registered names are lowercased and trimmed so the check below ignores case
                    // and surrounding spaces.
                    sa.Items.Add(item[0].ToString().ToLower().Trim());
                }
            }
            DataTable d = GetData();
            DataRow dr = d.NewRow();
            // The blank row gets DateTime.MaxValue so that the newest-first sort always puts it at
            // the top, as the empty choice whose value is "".
            dr[0] = DateTime.MaxValue;
            dr[1] = "";
            d.Rows.Add(dr);
            System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(swq.SystemPhysicalPath + "\\PlugIns");
            // Only the top-level .aspx files of the PlugIns folder are listed, each with its
            // creation time for sorting.
            foreach (FileInfo temp in root.GetFiles("*.aspx"))
            {
                if (New)
                {
                    if (!sa.Items.Contains(temp.Name.ToLower().Trim()))
                    {
                        dr = d.NewRow();
                        dr[0] = temp.CreationTime;
                        dr[1] = temp.Name;
                        d.Rows.Add(dr);
                    }
                }
                else
                {
                    dr = d.NewRow();
                    dr[0] = temp.CreationTime;
                    dr[1] = temp.Name;
                    d.Rows.Add(dr);
                }
            }
            DataView dv = d.DefaultView;
            // The sort is on the DateAndTime column built by GetData, newest first.
            dv.Sort = "DateAndTime desc";
            return dv;
        }

        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            // Starting with "//" or a backslash is rejected because browsers can treat these as
            // links to another host.
            if (url.StartsWith("//") || url.StartsWith("\\") || url.StartsWith("/\\")) return false;
            return Uri.IsWellFormedUriString(url, UriKind.Relative);
        }

        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            // BindFiles fills columns by position, so column 0 must stay the DateAndTime column
            // and column 1 the FileName column.
            dt.Columns.Add("DateAndTime", Type.GetType("System.DateTime"));
            dt.Columns.Add("FileName", Type.GetType("System.String"));
            return dt;
        }
    }
}
