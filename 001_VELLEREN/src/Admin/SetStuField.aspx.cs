/*
 * Lets an administrator choose which student fields a role uses. On the first request it loads the
 * role named by the StuRoleID query value. Every field from StuFieldData.GetFields then becomes a
 * checkbox whose checked state comes from the role's stored FieldStates. Saving collects the
 * checked field IDs into a StringID and writes its Ids back to that role.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace VELLEREN.Admin
{
    public class SetStuField : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label labRoleName;
        protected CheckBoxList cblField;
        protected Button btnSave;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_自定义字段管理);

            if (!IsPostBack)
            {
                DataTable dtField = StuFieldData.GetFields();
                // StuRoleID must be in the query string and parse as an int, and Rows[0] assumes
                // the role exists.
                DataTable dtRole = db.StuRole.GetStuRole(int.Parse(Request.QueryString["StuRoleID"]));
                labRoleName.Text = dtRole.Rows[0]["StuRoleName"].ToString();
                String FieldStates = dtRole.Rows[0]["FieldStates"].ToString();
                // An empty FieldStates leaves the ID list empty, so every enabled field starts
                // unchecked.
                StringID ids = new StringID();
                if (!string.IsNullOrEmpty(FieldStates))
                {
                    ids = new StringID(FieldStates);
                   
                }
                foreach (DataRow dr in dtField.Rows)
                {
                    ListItem li = new ListItem();
                    li.Value = dr["FieldID"].ToString();
                    li.Text = dr["FieldName"].ToString();
                    li.Enabled = (bool)dr["Enabled"];
                    li.Selected = (bool)dr["Selected"];

                    // Only enabled items follow the stored IDs; a disabled item keeps the Selected
                    // value from its field row. With stored ID 3, enabled field 3 is checked and
                    // enabled field 5 is cleared.
                    if (ids.Items.Contains((int)dr["FieldID"]))
                    {
                        if (li.Enabled) li.Selected = true;
                    }
                    else
                    {
                        if (li.Enabled) li.Selected = false;
                    }
                    cblField.Items.Add(li);
                }
            }
        }

        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            StringID ids = new StringID();
            foreach (ListItem li in cblField.Items)
            {
                if (li.Selected) ids.Items.Add(int.Parse(li.Value));
            }
            // The role is read again from the StuRoleID query value, so that value has to be
            // present on the postback as well.
            db.StuRole.UpdateStuRoleTran(ids.Ids,
                int.Parse(Request.QueryString["StuRoleID"]));
            swq.Web.Goto();
        }
    }
}
