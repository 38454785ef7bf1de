/*
 * Creates or edits a user group and its members, using "SchoolID$UserID" items and an EditParams
 * object in ViewState. The first load reads the group's name, remark and current members and
 * stores that object. The add and remove handlers update both lbxSelected and the object.
 * btnAdd_Click passes it to InsertUserGroupTran or UpdateUserGroupTran, then clears "caUserGroup"
 * and the purview cache before leaving with swq.Web.Goto.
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
using System.Data.SqlClient;

namespace VELLEREN.Admin
{
    public partial class PostUserGroup : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.系统设置权限);
            this.CallPurview(Purviews.系统_系统管理员_用户管理);
            // Without advanced purview the school list is hidden and the buttons lose their set
            // width. btnAddUser_Click still reads ddlSchool0's value.
            if (!swq.AdvancedPurview)
            {
                this.btnAddUser.Width = Unit.Empty;
                this.btnRemoveUser.Width = Unit.Empty;
                this.ddlSchool0.Visible = false;
            }
            if (!IsPostBack)
            {
                this.lbxUsers.DataSource = swq.Cache.GetUsers();
                this.lbxUsers.DataTextField = "TrueName";
                this.lbxUsers.DataValueField = "UserID";
                this.lbxUsers.DataBind();


                // A chosen value of 0 or less adds members without a school suffix.
                this.ddlSchool0.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "全部(全局)");
                this.ddlSchool0.DataBind();
                if (!string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                {
                    // The name and remark are set only if the group row exists; the member list is
                    // loaded either way.
                    DataTable dt = db.UserGroup.GetUserGroup(Int32.Parse(Request.QueryString["UserGroupID"]));

                    if (dt.Rows.Count > 0)
                    {
                        this.tbxUserGroupName.Text = dt.Rows[0]["UserGroupName"].ToString();
                        this.tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    }
                    this.lbxSelected.Items.Clear();
                    DataTable t = db.GroupUsers.GetUsers(Int32.Parse(Request.QueryString["UserGroupID"]));
                    // EditParams must exist before any add or remove postback, because those
                    // handlers cast it from ViewState.
                    this.ViewState["EditParams"] = new EditParams();
                    EditParams param = (EditParams)this.ViewState["EditParams"];
                    foreach (DataRow dr in t.Rows)
                    {
                        ListItem li = new ListItem();
                        if ((int)dr["SchoolID"] > 0)
                        {
                            string sch = db.GetValue("School", "SchoolName", "SchoolID", (int)dr["SchoolID"]).ToString();
                            li.Text = dr["TrueName"].ToString() + "(" + sch + ")";
                        }
                        else
                        {
                            li.Text = dr["TrueName"].ToString();
                        }
                        // Uses the same "SchoolID$UserID" form that btnAddUser_Click builds, so
                        // that handler catches a user already added for the same school.
                        li.Value = dr["SchoolID"].ToString() + "$" + dr["UserID"].ToString();
                        this.lbxSelected.Items.Add(li);
                        param.AddOriginal(li.Value, 0);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["UserGroupName"]))
                    {
                        this.tbxUserGroupName.Text = Request.QueryString["UserGroupName"];
                    }
                    this.ViewState["EditParams"] = new EditParams();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Message ms = new Message();
            if (this.tbxUserGroupName.Text.Trim() == "")
            {
                ms.Add("请输入名称！");
            }

            if (ms.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                {
                    db.UserGroup.InsertUserGroupTran(tbxUserGroupName.Text.Trim(), tbxRemark.Text.Trim(), (EditParams)ViewState["EditParams"]);

                    swq.Cache.RemoveCache("caUserGroup");
                    // RemoveUserPurviewCache is called without a user id, so the purview cache
                    // removal is not limited to one user.
                    swq.Cache.RemoveUserPurviewCache();
                    swq.Web.InsertSysLog(UserEvent.Add);
                    swq.Web.Goto();
                }
                else
                {
                    db.UserGroup.UpdateUserGroupTran(tbxUserGroupName.Text.Trim(),
                            tbxRemark.Text.Trim(), int.Parse(Request.QueryString["UserGroupID"]),(EditParams)ViewState["EditParams"]);

                    swq.Cache.RemoveCache("caUserGroup");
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
                        // Each picked user is deselected in the source list and recorded with
                        // AddNew and 0.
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
                            param.AddNew(_li.Value, 0);
                        }
                    }
                }
            }
        }

        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (this.lbxSelected.SelectedItem != null)
            {
                List<ListItem> col = new List<ListItem>();
                // Items are gathered first and removed afterwards, so the Items collection isn't
                // changed while it is being enumerated.
                foreach (ListItem li in this.lbxSelected.Items)
                {
                    if (li.Selected)
                    {
                        col.Add(li);
                    }
                }
                foreach (ListItem li in col)
                {
                    // The second part of the value is the user id. In group 1, user 1 is never
                    // removed, and a skipped item is not recorded with AddDel.
                    int UserID = int.Parse(li.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["UserGroupID"]))
                    {
                        if (int.Parse(Request.QueryString["UserGroupID"]) == 1 && UserID == 1)
                        {
                            continue;
                        }
                    }
                    this.lbxSelected.Items.Remove(li);
                    EditParams param = (EditParams)ViewState["EditParams"];
                    param.AddDel(li.Value,0);
                }
            }
        }
    }
}
