/*
 * Adds or edits one user and the user groups that user belongs to, where each group can be scoped
 * to a school. When a UserID is in the query string, Page_Load fills the dropdowns, loads the user
 * and loads the current memberships. Otherwise it prefills from the UserName, TrueName and
 * SchoolID query values that User.aspx sends. The group buttons change only lbxSelected and an
 * EditParams object kept in ViewState, which records originals, additions and deletions. Nothing
 * reaches the database until btnAdd_Click passes that object to the insert or update transaction.
 * Every membership is keyed as "schoolID$groupID".
 */
using System;
using System.Data;
using static VELLEREN.swq;
using System.Web.UI.WebControls;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Admin
{
    public partial class PostUser : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission checks run on every request, postbacks included, before anything else
            // on the page is set up.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_用户管理);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            // Set outside the IsPostBack block, so it is applied on every request.
            ddlUserFace.Attributes.Add("onchange", "Face(this.value);");
            if (!IsPostBack)
            {
                // ddlSchool holds the user's home school and gets null as the extra Fill argument.
                // ddlSchool0, used only to scope new memberships, is given a caption text instead.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                ddlSchool.DataBind();

                lbxUserGroups.DataSource = swq.Cache.GetUserGroup();
                lbxUserGroups.DataTextField = "UserGroupName";
                lbxUserGroups.DataValueField = "UserGroupID";
                lbxUserGroups.DataBind();

                ddlSchool0.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "全局");
                ddlSchool0.DataBind();

                if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    // Throws if UserID is not an integer. If no row comes back, the fields stay
                    // empty but the memberships below are still loaded.
                    DataTable dtForm = db.Users.GetUser(int.Parse(Request.QueryString["UserID"]));
                    if (dtForm.Rows.Count > 0)
                    {
                        __tbxUserName.Text = dtForm.Rows[0]["UserName"].ToString();
                        tbxTrueName.Text = dtForm.Rows[0]["TrueName"].ToString();
                        tbxMobileTel.Text = dtForm.Rows[0]["Phone"].ToString();
                        swq.Web.Selected(ddlUserFace, dtForm.Rows[0]["UserFace"]);
                        swq.Web.Selected(ddlLockState, dtForm.Rows[0]["LockState"]);
                        swq.Web.Selected(ddlSchool, dtForm.Rows[0]["SchoolID"]);
                    }
                    lbxSelected.Items.Clear();
                    DataTable dtDetail = db.GroupUsers.GetUserGroups(int.Parse(Request.QueryString["UserID"]));
                    // A fresh EditParams is stored and read straight back. ep is the same
                    // instance, so the AddOriginal calls below change what ViewState saves at the
                    // end of the request.
                    ViewState["EditParams"] = new EditParams();
                    EditParams ep = (EditParams)ViewState["EditParams"];
                    foreach (DataRow drDetail in dtDetail.Rows)
                    {
                        ListItem li = new ListItem();
                        if ((int)drDetail["SchoolID"] > 0)
                        {
                            // One database lookup per membership row for the school name. A
                            // SchoolID of 0 or below shows the group name alone.
                            string schoolName = db.GetValue("School", "SchoolName", "SchoolID", (int)drDetail["SchoolID"]).ToString();
                            li.Text = drDetail["UserGroupName"] + "(" + schoolName + ")";
                        }
                        else
                            li.Text = drDetail["UserGroupName"].ToString();
                        // Example: group 5 held at school 3 gives the value "3$5", and the same
                        // group with SchoolID 0 gives "0$5".
                        li.Value = drDetail["SchoolID"].ToString() + "$" + drDetail["UserGroupID"].ToString();
                        lbxSelected.Items.Add(li);
                        // Rows loaded from the database are recorded as originals, so later add
                        // and remove clicks can be told apart from the starting set.
                        ep.AddOriginal(li.Value, NoYes.No);
                    }
                }
                else
                {
                    __tbxUserName.Text = Request.QueryString["UserName"];
                    tbxTrueName.Text = Request.QueryString["TrueName"];
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    // Picks the second lock-state option by position, not by value.
                    ddlLockState.SelectedIndex = 1;
                    // A new user starts with an empty EditParams, so every membership it later
                    // holds is recorded as an addition.
                    ViewState["EditParams"] = new EditParams();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);

            if (tbxTrueName.Text.Trim() == "")
                msg.Add("请输入真实姓名！");

            // The page goes on only when CallValidate returns true. The true name is the only
            // field checked in this method.
            if (msg.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["UserID"]))
                {
                    // The phone number is passed through ToDBC, and the school's display text is
                    // passed alongside its ID. The EditParams from ViewState carries the
                    // membership changes into the same call.
                    db.Users.InsertUserTran(__tbxUserName.Text.Trim(), tbxTrueName.Text.Trim(), __tbxPassword.Text.Trim(), ddlUserFace.SelectedValue, swq.Tools.ToDBC(tbxMobileTel.Text) ,
                        int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, "", int.Parse(ddlLockState.SelectedValue), (EditParams)ViewState["EditParams"]);
                    // The cached user list is dropped so that User.aspx shows the new row.
                    swq.Cache.RemoveCache("caUsers");
                    swq.Web.Goto("User.aspx");
                }
                else
                {
                    bool blnCheck = true;
                    // User 1 gets extra rules: its user name must not be empty and its lock state
                    // must not be 0. Both checks run, so both messages can appear, and either one
                    // stops the update.
                    if (Request.QueryString["UserID"] == "1")
                    {
                        if (__tbxUserName.Text.Trim() == "")
                        {
                            blnCheck = false;
                            Message.Show("系统内置管理员帐号不能为空。", MessageMode.Script, true);
                        }
                        if (int.Parse(ddlLockState.SelectedValue) == 0)
                        {
                            blnCheck = false;
                            Message.Show("系统内置管理员帐号不能禁用。", MessageMode.Script, true);
                        }
                    }
                    if(blnCheck)
                    {
                        // Same argument order as the insert, with the UserID from the query string
                        // added just before EditParams.
                        db.Users.UpdateUserTran(__tbxUserName.Text.Trim(), tbxTrueName.Text.Trim(), __tbxPassword.Text.Trim(), ddlUserFace.SelectedValue, swq.Tools.ToDBC(tbxMobileTel.Text) ,
                        int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, "", int.Parse(ddlLockState.SelectedValue),
                        int.Parse(Request.QueryString["UserID"]), (EditParams)ViewState["EditParams"]);
                        swq.Cache.RemoveCache("caUsers");
                        // This user's cached permissions are dropped because the group memberships
                        // may have changed.
                        swq.Cache.RemoveUserPurviewCache(int.Parse(Request.QueryString["UserID"]));
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto();
                    }
                }
            }
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            // Adds every checked group under the school picked in ddlSchool0, and clears each
            // checked box as it is handled.
            if (lbxUserGroups.SelectedItem != null)
            {
                foreach (ListItem li in lbxUserGroups.Items)
                {
                    if (li.Selected)
                    {
                        li.Selected = false;
                        int schoolID = int.Parse(ddlSchool0.SelectedValue);
                        // Pairs already listed are skipped, so a group appears at most once per
                        // school. "3$5" and "4$5" may both exist, but "3$5" cannot appear twice.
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
                            // The object is read from ViewState for each item, and the change is
                            // kept because the same instance is saved with the page.
                            EditParams ep = (EditParams)ViewState["EditParams"];
                            ep.AddNew(linew.Value, NoYes.Yes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checked entries are collected first and removed afterwards, because the Items collection
        /// cannot be changed while a foreach walks it.
        /// </summary>
        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (lbxSelected.SelectedItem != null)
            {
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
                    // On this page the number after '$' is the group ID. When editing user 1, the
                    // entry for group 1 is skipped, so it stays listed and no deletion is
                    // recorded.
                    int UserID = int.Parse(li.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))
                    {
                        if (int.Parse(Request.QueryString["UserID"]) == 1 && UserID == 1)
                        {
                            continue;
                        }
                    }
                    lbxSelected.Items.Remove(li);
                    EditParams ep = (EditParams)ViewState["EditParams"];
                    // The removal is only recorded here; the save in btnAdd_Click applies it to
                    // the database.
                    ep.AddDel(li.Value, NoYes.No);
                }
            }
        }
    }
}
