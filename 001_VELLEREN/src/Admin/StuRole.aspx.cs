/*
 * Manages student roles in a GridView with add, inline edit, delete and up/down ordering, using
 * the same bind-then-rebind pattern as the school grid. Successful adds, updates and deletes
 * remove the "caStuRole" cache entry and rebind, and updates and deletes also write a system log.
 * A role whose DefaultRole is not 0 cannot be deleted, the delete link is disabled for role IDs 1
 * and 2, and the default-role dropdown is locked while editing a role that is already the default.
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
    public class StuRole : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected TextBox tbxStuRoleName;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_自定义字段管理);

            if (!IsPostBack)
            {
                Bind();
            }
        }
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // Pages 20 rows with AllShow set; PagerButton reads the record after bind has used it.
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // innerSql is always null here, so the query has no where clause and lists every
                // role by Orders.
                string innerSql = null;
                cmd.CommandText = "Select * From StuRole "
                     + (innerSql == null ? "" : " where " + innerSql) + " order by Orders asc";

                DataTable myTable = Pager.accRecord(cmd, record);
                return myTable;
            }
        }

        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            if (tbxStuRoleName.Text.Trim() != "")
            {
                // Only a name that is not blank reaches InsertStuRoleTran; on failure nothing is
                // rebound.
                bool Bool = db.StuRole.InsertStuRoleTran(tbxStuRoleName.Text);
                if (Bool)
                {
                    swq.Cache.RemoveCache("caStuRole");
                    Bind();
                }
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int StuRoleID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            DropDownList ddlDefaultRole = (DropDownList)row.FindControl("ddlDefaultRole");

            // The name is read from Controls[0] of cell 1, unlike the school grid's Controls[1],
            // so it depends on this grid's column layout; the dropdown value must parse as an int.
            bool Bool = db.StuRole.UpdateStuRoleTran(((TextBox)row.Cells[1].Controls[0]).Text.Trim(),
                int.Parse(ddlDefaultRole.SelectedValue), StuRoleID);
            if (Bool)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caStuRole");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // SetOrders receives the row index stored by RowCreated through the event's command
            // argument.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("StuRole", "StuRoleID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                // This is set on every row creation, postbacks included, so the index always
                // matches the rebuilt row.
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuRoleID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // DefaultRole is read from the database rather than the grid and cast to int. Any
            // nonzero value blocks the delete: with DefaultRole 1, the message is shown and
            // nothing is deleted.
            int DefaultRole = (int)db.GetValue("StuRole", "DefaultRole", "StuRoleID", StuRoleID);
            if (DefaultRole == 0)
            {
                if (db.StuRole.DeleteStuRoleTran(StuRoleID))
                {
                    swq.Cache.RemoveCache("caStuRole");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            else
            {
                Message.Show("默认角色不可以删除。");
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int DefaultRole = (int)drv["DefaultRole"];
                int StuRoleID = (int)drv["StuRoleID"];
                // Roles 1 and 2 lose their delete link and its client-side click script whatever
                // their DefaultRole; other default roles are stopped only by the check in
                // RowDeleting.
                if (StuRoleID <= 2)
                {
                    LinkButton lbn = (LinkButton)e.Row.FindControl("lbnDelete");
                    lbn.Enabled = false;
                    lbn.OnClientClick = "";
                }

                // An edited row's state is Edit on even rows and Alternate | Edit on odd ones, so
                // both values are compared.
                if (e.Row.RowState == DataControlRowState.Edit
                    || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                {
                    if (DefaultRole == 1) // 当该记录的DefaultRole = 1时，不允许修改默认角色
                    {
                        DropDownList ddlDefaultRole = (DropDownList)e.Row.FindControl("ddlDefaultRole");
                        ddlDefaultRole.Enabled = false;
                    }
                }
            }
        }
    }
}
