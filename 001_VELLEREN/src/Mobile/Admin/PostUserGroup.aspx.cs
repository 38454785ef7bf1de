/*
 * Adds or edits a user group and the users who belong to it, the same flow as PostUser seen from
 * the group side. Page_Load binds the user list and the school-scope dropdown. It then loads an
 * existing group and its members when UserGroupID is present, or prefills the name from
 * UserGroupName. Member changes live only in lbxSelected and an EditParams in ViewState until
 * btnAdd_Click hands that object to the insert or update transaction. After saving, btnAdd_Click
 * clears the caches, logs the event and navigates away. Each member is keyed as "schoolID$userID".
 */
using System;
using System.Data;
using static VELLEREN.swq;
using System.Web.UI.WebControls;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Admin
{
    public partial class PostUserGroup : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_用户管理);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            // Without AdvancedPurview the school dropdown is hidden and both button widths are
            // reset to an empty Unit. The dropdown is still bound below, and btnAddUser_Click
            // still reads its selected value.
            if (!swq.AdvancedPurview)
            {
                btnAddUser.Width = new Unit();
                btnRemoveUser.Width = new Unit();
                ddlSchool0.Visible = false;
            }

            if (!IsPostBack)
            {
                // Users are listed by true name with UserID as the value, so the keys built later
                // hold the user ID after the '$'.
                lbxUsers.DataSource = swq.Cache.GetUsers();
                lbxUsers.DataTextField = "TrueName";
                lbxUsers.DataValueField = "UserID";
                lbxUsers.DataBind();

                ddlSchool0.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "全局");
                ddlSchool0.DataBind();

                if (!string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                {
                    DataTable dtForm = db.UserGroup.GetUserGroup(int.Parse(Request.QueryString["UserGroupID"]));
                    if (dtForm.Rows.Count > 0)
                    {
                        tbxUserGroupName.Text = dtForm.Rows[0]["UserGroupName"].ToString();
                        tbxRemark.Text = dtForm.Rows[0]["Remark"].ToString();
                    }
                    lbxSelected.Items.Clear();
                    // Loads the current members. Each one is recorded in EditParams as an
                    // original, so later edits are measured against this set.
                    DataTable dtDetail = db.GroupUsers.GetUsers(int.Parse(Request.QueryString["UserGroupID"]));
                    ViewState["EditParams"] = new EditParams();
                    EditParams ep = (EditParams)ViewState["EditParams"];
                    foreach (DataRow drDetail in dtDetail.Rows)
                    {
                        ListItem li = new ListItem();
                        if ((int)drDetail["SchoolID"] > 0)
                        {
                            string schoolName = db.GetValue("School", "SchoolName", "SchoolID", (int)drDetail["SchoolID"]).ToString();
                            li.Text = drDetail["TrueName"] + "(" + schoolName + ")";
                        }
                        else
                            li.Text = drDetail["TrueName"].ToString();
                        // Example: user 12 at school 2 gives "2$12".
                        li.Value = drDetail["SchoolID"].ToString() + "$" + drDetail["UserID"].ToString();
                        lbxSelected.Items.Add(li);
                        ep.AddOriginal(li.Value, NoYes.No);
                    }
                }
                else
                {
                    // Without a group ID this is a new group. Only the name is prefilled, and only
                    // when the query string supplies one.
                    if (!string.IsNullOrEmpty(Request.QueryString["UserGroupName"]))
                    { tbxUserGroupName.Text = Request.QueryString["UserGroupName"]; }
                    ViewState["EditParams"] = new EditParams();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);

            if (tbxUserGroupName.Text.Trim() == "")
                msg.Add("请输入名称！");

            // The page goes on only when CallValidate returns true, which requires a non-empty
            // name.
            if (msg.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                {
                    db.UserGroup.InsertUserGroupTran(tbxUserGroupName.Text.Trim(), tbxRemark.Text.Trim(), (EditParams)ViewState["EditParams"]);
                    swq.Cache.RemoveCache("caUserGroup");
                    // Group changes can alter any member's permissions, so the no-argument
                    // overload is used here rather than PostUser's per-user call.
                    swq.Cache.RemoveUserPurviewCache();
                    swq.Web.InsertSysLog(UserEvent.Add);
                    swq.Web.Goto();
                }
                else
                {
                    db.UserGroup.UpdateUserGroupTran(tbxUserGroupName.Text.Trim(), tbxRemark.Text.Trim(),
                        int.Parse(Request.QueryString["UserGroupID"]), (EditParams)ViewState["EditParams"]);
                    swq.Cache.RemoveCache("caUserGroup");
                    swq.Cache.RemoveUserPurviewCache();
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            if (lbxUsers.SelectedItem != null)
            {
                foreach (ListItem li in lbxUsers.Items)
                {
                    if (li.Selected)
                    {
                        li.Selected = false;
                        // The school scope is read once per checked user. The same user under
                        // another school becomes a separate entry.
                        int schoolID = int.Parse(ddlSchool0.SelectedValue);
                        if (lbxSelected.Items.FindByValue(schoolID + "$" + li.Value) == null)
                        {
                            ListItem linew = new ListItem();
                            if (schoolID > 0)
                            {
                                string schoolName = db.GetValue("School", "SchoolName", "SchoolID", schoolID).ToString();
                                linew.Text = li.Text + "(" + schoolName + ")";
                            }
                            else
                                linew.Text = li.Text;
                            linew.Value = schoolID + "$" + int.Parse(li.Value);
                            linew.Selected = false;
                            lbxSelected.Items.Add(linew);
                            EditParams ep = (EditParams)ViewState["EditParams"];
                            // Unlike PostUser, additions on this page pass NoYes.No.
                            ep.AddNew(linew.Value, NoYes.No);
                        }
                    }
                }
            }
        }

        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (lbxSelected.SelectedItem != null)
            {
                // Checked entries are gathered before removal because the Items collection cannot
                // change during its own foreach.
                System.Collections.Generic.List<ListItem> liSelect = new System.Collections.Generic.List<ListItem>();
                foreach (ListItem li in lbxSelected.Items)
                {
                    if (li.Selected)
                    {
                        liSelect.Add(li);
                    }
                }
                foreach (ListItem li in liSelect)
                {
                    int UserID = int.Parse(li.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                    {
                        // In group 1, the member with user ID 1 is skipped, so it stays in the
                        // list and no deletion is recorded.
                        if (int.Parse(Request.QueryString["UserGroupID"]) == 1 && UserID == 1)
                        {
                            continue;
                        }
                    }
                    lbxSelected.Items.Remove(li);
                    EditParams ep = (EditParams)ViewState["EditParams"];
                    ep.AddDel(li.Value, NoYes.No);
                }
            }
        }
    }
}
