/*
 * Creates or edits a user account and its group memberships. Memberships appear in lbxSelected as
 * "SchoolID$UserGroupID" items, and each change is also recorded in an EditParams object in
 * ViewState. Page_Load stores that object on first load and records the starting memberships; the
 * add and remove handlers record changes. btnAdd_Click passes it to InsertUserTran or
 * UpdateUserTran. The handlers cast it from ViewState, so they depend on the first request having
 * stored it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

namespace VELLEREN.Admin
{
    public partial class PostUser : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.系统设置权限);
            this.CallPurview(Purviews.系统_系统管理员_用户管理);

            // Added on every request, postbacks included, so the client-side Face call receives
            // the selected face value on each change.
            this.ddlUserFace.Attributes.Add("onchange", "Face(this.value);");
            if (!IsPostBack)
            {
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                this.ddlSchool.DataBind();
                this.lbxUserGroups.DataSource = swq.Cache.GetUserGroup();
                this.lbxUserGroups.DataTextField = "UserGroupName";
                this.lbxUserGroups.DataValueField = "UserGroupID";
                this.lbxUserGroups.DataBind();

                // ddlSchool0 sets the school scope of memberships added next. It is preset to the
                // current user's school, and a user whose school id is above 0 cannot change it,
                // so they can add only memberships scoped to their own school.
                this.ddlSchool0.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "全部（全局）");
                this.ddlSchool0.DataBind();
                swq.Web.Selected(this.ddlSchool0, UserInfo.SchoolID);
                if (UserInfo.SchoolID > 0) this.ddlSchool0.Enabled = false;

                if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    // The fields are filled only if the user row exists, but the membership list
                    // is loaded either way.
                    DataTable dt = db.Users.GetUser(Int32.Parse(Request.QueryString["UserID"]));

                    if (dt.Rows.Count > 0)
                    {
                        this.tbxUserName.Text = dt.Rows[0]["UserName"].ToString();
                        this.tbxTrueName.Text = dt.Rows[0]["TrueName"].ToString();
                        swq.Web.Selected(this.ddlUserFace, dt.Rows[0]["UserFace"]);
                        this.tbxPhone.Text = dt.Rows[0]["Phone"].ToString();
                        swq.Web.Selected(this.ddlLockState, dt.Rows[0]["LockState"]);
                        swq.Web.Selected(this.ddlSchool, dt.Rows[0]["SchoolID"]);
                    }

                    this.lbxSelected.Items.Clear();
                    DataTable t = db.GroupUsers.GetUserGroups(Int32.Parse(Request.QueryString["UserID"]));
                    // EditParams gathers the original, added and removed memberships across
                    // postbacks and is passed to InsertUserTran/UpdateUserTran. Being kept in
                    // ViewState, it must be serializable.
                    this.ViewState["EditParams"] = new EditParams();
                    EditParams param = (EditParams)this.ViewState["EditParams"];
                    foreach (DataRow dr in t.Rows)
                    {
                        ListItem li = new ListItem();
                        // A school id above 0 adds the school name to the text, using one
                        // db.GetValue call per row. The value keeps the "SchoolID$UserGroupID"
                        // form that btnAddUser_Click builds, so its FindByValue check spots
                        // existing memberships.
                        if ((int)dr["SchoolID"] > 0)
                        {
                            string sch = db.GetValue("School", "SchoolName", "SchoolID", (int)dr["SchoolID"]).ToString();
                            li.Text = dr["UserGroupName"].ToString() + "(" + sch + ")";
                        }
                        else
                        {
                            li.Text = dr["UserGroupName"].ToString();
                        }
                        li.Value = dr["SchoolID"].ToString() + "$" + dr["UserGroupID"].ToString();
                        this.lbxSelected.Items.Add(li);
                        param.AddOriginal(li.Value, 0);
                    }
                }
                else
                {
                    // A new user may be prefilled from the UserName, TrueName and SchoolID query
                    // values, and the lock state list starts at its second item.
                    this.tbxUserName.Text = Request.QueryString["UserName"];
                    this.tbxTrueName.Text = Request.QueryString["TrueName"];
                    swq.Web.Selected(this.ddlSchool, Request.QueryString["SchoolID"]);
                    ddlLockState.SelectedIndex = 1;
                    this.ViewState["EditParams"] = new EditParams();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Only the real name is checked here. The insert's result is not read, and "caUsers"
            // is removed before going to "User.aspx".
            Message ms = new Message();
            if (this.tbxTrueName.Text.Trim() == "")
            {
                ms.Add("请输入真实姓名！");
            }

            if (ms.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    int result = db.Users.InsertUserTran(this.tbxUserName.Text.Trim(),
                       this.tbxTrueName.Text.Trim(), this.tbxPassword.Text.Trim(), this.ddlUserFace.SelectedValue, swq.Tools.ToDBC(this.tbxPhone.Text),
                       int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, int.Parse(ddlLockState.SelectedValue), (EditParams)ViewState["EditParams"]);

                    swq.Cache.RemoveCache("caUsers");
                    swq.Web.Goto("User.aspx");

                }
                else
                {
                    bool flag = true;
                    // The account with UserID "1" must keep a non-empty user name and a lock state
                    // other than 0. Both checks run, so both messages may show, and the update is
                    // skipped if either fails.
                    if (Request.QueryString["UserID"] == "1")
                    {
                        if (this.tbxUserName.Text.Trim() == "")
                        {
                            flag = false;
                            Message.Show("系统内置管理员帐号不能为空。", MessageMode.Script);
                        }
                        if (int.Parse(ddlLockState.SelectedValue) == 0)
                        {
                            flag = false;
                            Message.Show("系统内置管理员帐号不能禁用。", MessageMode.Script);
                        }
                    }
                    if (flag)
                    {
                        db.Users.UpdateUserTran(tbxUserName.Text.Trim(),
                            tbxTrueName.Text.Trim(), tbxPassword.Text.Trim(), ddlUserFace.SelectedValue, swq.Tools.ToDBC(tbxPhone.Text),
                            int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, "", int.Parse(ddlLockState.SelectedValue), int.Parse(Request.QueryString["UserID"]), (EditParams)ViewState["EditParams"]);

                        // Both "caUsers" and this user's cached purviews are removed after the
                        // update.
                        swq.Cache.RemoveCache("caUsers");
                        swq.Cache.RemoveUserPurviewCache(int.Parse(Request.QueryString["UserID"]));
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto();
                    }
                }
            }
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            if (this.lbxUserGroups.SelectedItem != null)
            {
                foreach (ListItem li in this.lbxUserGroups.Items)
                {
                    if (li.Selected)
                    {
                        // Each picked group is deselected in the source list. Its scope comes from
                        // ddlSchool0, so one group can be added once per school, with the value
                        // "school$groupId", for example "3$12".
                        li.Selected = false;
                        int school = int.Parse(this.ddlSchool0.SelectedValue);
                        if (this.lbxSelected.Items.FindByValue(school + "$" + li.Value) == null)
                        {
                            ListItem _li = new ListItem();
                            if (school > 0)
                            {
                                string sch = db.GetValue("School", "SchoolName", "SchoolID", school).ToString();
                                _li.Text = li.Text + "(" + sch + ")";
                            }
                            else
                            {
                                _li.Text = li.Text;
                            }
                            _li.Value = school + "$" + int.Parse(li.Value);
                            _li.Selected = false;
                            this.lbxSelected.Items.Add(_li);
                            EditParams param = (EditParams)ViewState["EditParams"];
                            // New items are recorded with AddNew and 1, starting rows with
                            // AddOriginal and 0, and removals with AddDel and 0.
                            param.AddNew(_li.Value, 1);
                        }
                    }
                }

            }
        }

        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (this.lbxSelected.SelectedItem != null)
            {
                // Items are gathered first and removed afterwards, so the Items collection isn't
                // changed while it is being enumerated.
                List<ListItem> col = new List<ListItem>();
                foreach (ListItem li in this.lbxSelected.Items)
                {
                    if (li.Selected)
                    {
                        col.Add(li);
                    }
                }
                foreach (ListItem li in col)
                {
                    // UserID here holds the second part of the value, the group id. When editing
                    // user 1, group 1 is left in place and not recorded as removed.
                    int UserID = int.Parse(li.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))
                    {
                        if (int.Parse(Request.QueryString["UserID"]) == 1 && UserID == 1)
                        {
                            continue;
                        }
                    }
                    this.lbxSelected.Items.Remove(li);
                    EditParams param = (EditParams)ViewState["EditParams"];
                    param.AddDel(li.Value, 0);
                }
            }
        }
    }
}
