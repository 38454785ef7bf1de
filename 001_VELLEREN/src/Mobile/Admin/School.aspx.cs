/*
 * Lists schools twenty to a page, adds new ones by name, and edits or deletes them inline in a
 * repeater. The ViewState-backed id property names the row in edit mode. repBlock_ItemCommand
 * changes that id or saves, then rebinds so that repBlock_ItemDataBound shows the edit panel for
 * that row and the display panel for the others. A positive swq.SchoolCount caps how many schools
 * may exist, enforced both by disabling the add button and by rechecking on click. Each successful
 * change clears the "caSchool" cache.
 */
using System;
using System.Data;
using static VELLEREN.swq;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Admin
{
    public partial class School : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_校区管理);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            if (!IsPostBack)
            {
                Bind();
            }
        }

        //绑定
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // Pages are 1-based in the query string and 0-based here: ?page=3 gives index 2, and
            // no page gives 0. A non-numeric value throws.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;
            repBlock.DataSource = bind(record);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);

            // A SchoolCount of 0 or less means no cap. Otherwise adding is disabled once the count
            // reaches it, for example a cap of 5 with 5 schools.
            if (swq.SchoolCount > 0)
            {
                int count = db.School.GetSchoolCount();
                if (count >= swq.SchoolCount) { btnAdd.Enabled = false; }
            }
        }

        private DataTable bind(VirtualRecord record)
        {
            // The connection is disposed when the using block ends, so accRecord has to read the
            // rows into the DataTable before bind returns.
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand objCommand = new System.Data.OleDb.OleDbCommand();
                objCommand.Connection = conn;
                // Unless LockedVisible is set, only schools with LockState 1 are listed.
                objCommand.CommandText = "Select * from School " + (swq.LockedVisible ? "" : " where School.LockState = 1 ") + " order by Orders asc";

                DataTable dt = Pager.accRecord(objCommand, record);
                return dt;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (tbxSchoolName.Text.Trim() != "")
            {
                // The cap is checked again at click time, because the button state was set when
                // the page was last bound.
                ValidateSchool();
                VerifyPost();
                bool sucess = db.School.InsertSchoolTran(tbxSchoolName.Text.Trim());
                if (sucess)
                {
                    swq.Cache.RemoveCache("caSchool");
                    Bind();
                    // The box is cleared only after a successful insert, so a failed insert keeps
                    // the typed name.
                    tbxSchoolName.Text = "";
                }
            }
            else { Message.Show("名称不能空", true); }
        }

        private void ValidateSchool()
        {
            //判断非法与否
            if (swq.SchoolCount > 0)
            {
                int count = db.School.GetSchoolCount();
                if (count >= swq.SchoolCount) { Message.ShowTransfer(303, true); }
            }
        }

        // Properties
        public int id
        {
            // -1 means no row is being edited, and it is the value returned when ViewState holds
            // nothing.
            get { return Convert.ToInt32(ViewState["id"] ?? "-1"); }
            set
            {
                ViewState["id"] = value;
            }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // Each branch only sets state or saves. The single Bind at the end redraws the list
            // for every command, so Edit and Cancel take effect through ItemDataBound.
            if (e.CommandName == "Edit") { id = int.Parse(e.CommandArgument.ToString()); }
            else if (e.CommandName == "Cancel") { id = -1; }
            else if (e.CommandName == "Update")
            {
                int ID = Convert.ToInt32(e.CommandArgument);
                // The edit controls are found inside the clicked item, so each row's own inputs
                // are read.
                TextBox tbxSchoolName = (TextBox)e.Item.FindControl("tbxSchoolName");
                TextBox tbxTel = (TextBox)e.Item.FindControl("tbxTel");
                TextBox tbxAddress = (TextBox)e.Item.FindControl("tbxAddress");
                TextBox tbxHardwarePwd = (TextBox)e.Item.FindControl("tbxHardwarePwd");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
                bool sucess = db.School.UpdateSchoolTran(tbxSchoolName.Text.Trim(), swq.Tools.ToDBC(tbxTel.Text.Trim()), tbxAddress.Text.Trim(), tbxHardwarePwd.Text.Trim(), int.Parse(ddlLockState.SelectedItem.Value), ID);
                if (sucess)
                {
                    // Edit mode ends only when the update succeeds; on failure the row stays open.
                    id = -1;
                    swq.Cache.RemoveCache("caSchool");
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int ID = Convert.ToInt32(e.CommandArgument);

                if (db.School.DeleteSchoolTran(ID))
                {
                    swq.Cache.RemoveCache("caSchool");
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView rowView = (DataRowView)e.Item.DataItem;
                string itemId = rowView["SchoolID"].ToString();
                // The comparison is done as text. The row whose SchoolID equals id shows plEdit,
                // and the rest show plItem.
                if (itemId != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
                int schoolID = (int)rowView["SchoolID"];
                // School 1 cannot be deleted from this page: its delete link is disabled, its
                // client click script is cleared and its container is styled as disabled.
                if (schoolID == 1) 
                {
                    LinkButton ld = (LinkButton)e.Item.FindControl("lbnDelete");
                    HtmlContainerControl html = (HtmlContainerControl)e.Item.FindControl("divDelete");
                    ld.Enabled = false;
                    ld.CssClass = "enabled_false";
                    ld.OnClientClick = "";
                    html.Attributes["class"] = "lab_button disabled";
                }
            }
        }
    }
}
