/*
 * Assigns users, each paired with a user group, to a school, and records every change in an
 * EditParams object kept in ViewState. Page_Load stops the page when advanced permissions are off
 * and fills the user and group lists. For a given SchoolID it loads the current members into
 * lbxSelected as original entries. The add and remove buttons update lbxSelected and record new or
 * deleted entries. btnAdd passes the collected EditParams to db.School.UpdateSchoolTran, removes
 * the user permission cache and logs the update.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Admin
{
    public partial class SchoolUsers : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_校区管理);
            // The advanced-permission check runs on every request, postbacks included.
            if (!swq.AdvancedPurview) Message.Show("未开启高级权限功能。", MessageMode.Redirect);
            if (!IsPostBack)
            {
                this.lbxUsers.DataSource = swq.Cache.GetUsers();
                this.lbxUsers.DataTextField = "TrueName";
                this.lbxUsers.DataValueField = "UserID";
                this.lbxUsers.DataBind();

                this.ddlUserGroup.DataSource = swq.Cache.Fill(swq.Cache.GetUserGroup(), "");
                this.ddlUserGroup.DataBind();

                if (!string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                {
                    int SchoolID = int.Parse(Request.QueryString["SchoolID"]);
                    labSchoolName.Text = db.GetValue("School", "SchoolName", "SchoolID", SchoolID).ToString();

                    lbxSelected.Items.Clear();

                    DataTable dt = db.School.GetUsers(int.Parse(Request.QueryString["SchoolID"]));
                    // EditParams lives in ViewState so the change list survives postbacks, which
                    // means it must stay serializable. Changes made through ep persist because
                    // ViewState holds the same instance.
                    this.ViewState["EditParams"] = new EditParams();
                    EditParams ep = (EditParams)this.ViewState["EditParams"];

                    foreach (DataRow dr in dt.Rows)
                    {
                        ListItem li = new ListItem();
                        li.Text = dr["TrueName"].ToString() + "(" + dr["UserGroupName"] + ")";
                        // Entry values have the form UserGroupID$UserID, for example "2$15"; the
                        // remove handler reads the user ID after the '$'.
                        li.Value = dr["UserGroupID"].ToString() + "$" + dr["UserID"].ToString();
                        lbxSelected.Items.Add(li);

                        ep.AddOriginal(li.Value, 0);
                    }

                    //绑定校区外用户
                    DataTable dt2 = db.School.GetUsers(0);
                    this.dlgUsers.DataSource = dt2;
                    this.dlgUsers.DataBind();
                }
                else
                {
                    // An empty EditParams keeps ep non-null in the add and remove handlers when no
                    // SchoolID is given.
                    this.ViewState["EditParams"] = new EditParams();
                }

            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Message m = new Message();

            if (m.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                {
                }
                else
                {
                    db.School.UpdateSchoolTran((EditParams)this.ViewState["EditParams"], int.Parse(Request.QueryString["SchoolID"]));

                    swq.Cache.RemoveUserPurviewCache();
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }
        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            if (this.lbxUsers.SelectedItem != null)
            {
                foreach (ListItem li in this.lbxUsers.Items)
                {
                    if (li.Selected)
                    {
                        li.Selected = false;
                        // The one group chosen in ddlUserGroup is applied to every selected user.
                        int UserGroupID = int.Parse(ddlUserGroup.SelectedValue);

                        // The duplicate check is on the pair, so one user may be listed under two
                        // groups, for example "2$15" and "3$15".
                        if (lbxSelected.Items.FindByValue(UserGroupID + "$" + li.Value) == null)
                        {
                            ListItem li2 = new ListItem();
                            // A group ID of 0 or less shows the user's name without a group
                            // suffix.
                            if (UserGroupID > 0)
                            {
                                string UserGroupName = db.GetValue("UserGroup", "UserGroupName", "UserGroupID", UserGroupID).ToString();
                                li2.Text = li.Text + "(" + UserGroupName + ")";
                            }
                            else
                                li2.Text = li.Text;

                            li2.Value = UserGroupID + "$" + int.Parse(li.Value);
                            li2.Selected = false;
                            this.lbxSelected.Items.Add(li2);
                            EditParams ep = (EditParams)this.ViewState["EditParams"];
                            // Added pairs are recorded with AddNew, the members loaded at page
                            // start with AddOriginal and removals with AddDel, and
                            // UpdateSchoolTran receives the whole record.
                            ep.AddNew(li2.Value, 0);
                        }
                    }
                }
            }
        }
        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (this.lbxSelected.SelectedItem != null)
            {
                // Selected items are collected first because removing from lbxSelected inside its
                // own foreach throws.
                List<ListItem> li2 = new List<ListItem>();

                foreach (ListItem li in this.lbxSelected.Items)
                {
                    if (li.Selected)
                    {
                        li2.Add(li);
                    }
                }

                foreach (var item in li2)
                {
                    int UserID = int.Parse(item.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                    {
                        // For school 1 the entry for user 1 is skipped: it stays listed and no
                        // deletion is recorded.
                        if (int.Parse(Request.QueryString["SchoolID"]) == 1 && UserID == 1)
                        {
                            continue; //不允许删除主校区的创建者（管理员）。
                        }
                    }

                    this.lbxSelected.Items.Remove(item);

                    EditParams ep = (EditParams)this.ViewState["EditParams"];
                    ep.AddDel(item.Value, 0);
                }
            }
        }
    }
}
