/*
 * Lists the custom fields, optionally filtered by the type chosen in ddlFieldType, and edits them
 * inline in GridView1. Each edit, cancel or filter action rebinds the grid from db.CustomFields. A
 * successful update also writes an Update entry to the system log. On the first load, binding
 * happens only after the permission checks.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Admin
{
    public partial class Fields : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_自定义字段管理);

            if (!IsPostBack)
            {
                Bind();
            }
        }

        //绑定
        private void Bind()
        {
            // An empty type selection lists every custom field. Otherwise only fields of the
            // chosen type are listed.
            GridView1.DataSource = ddlFieldType.SelectedValue == "" ? db.CustomFields.GetCustomFields() : db.CustomFields.GetCustomFields(ddlFieldType.SelectedValue);
            GridView1.DataBind();
        }

        //编辑
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        //更新
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlCustomState = (DropDownList)row.FindControl("ddlCustomState");

            int CustomFieldsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The edit row is read by position: the TextBox in cell 2, the second control of cell
            // 3 parsed as an int, and the state dropdown. Text that is not a number in cell 3
            // throws from int.Parse.
            bool re = db.CustomFields.UpdateCustomFieldsTran(((TextBox)row.Cells[2].Controls[0]).Text.Trim(), int.Parse(((TextBox)row.Cells[3].Controls[1]).Text), int.Parse(ddlCustomState.SelectedValue), CustomFieldsID);
            // The row leaves edit mode only when the update succeeds. Otherwise it stays open with
            // the entered values.
            if (re)
            {
                GridView1.EditIndex = -1;
                Bind();
                seltevio.Web.InsertSysLog(UserEvent.Update);
            }
        }

        //取消编辑
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }


        protected void btnGoto_Click(object sender, EventArgs e)
        {
            Bind();
        }

        protected void btnStuRole_Click(object sender, EventArgs e)
        {
            // The current path and query go in geturl, which the linked page can use to return
            // here.
            Response.Redirect("StuRole.aspx?geturl=" + seltevio.Web.PathAndQuery());
        }
    }
}
