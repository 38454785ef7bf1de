/*
 * Serves an admin page for fee items and handles events from two list controls. GridView1 has
 * edit, update, cancel and delete handlers, plus Up and Do reorder commands that use its row
 * index. The repBlock repeater tracks its edit row with the view-state id property. Bind fills
 * only repBlock and the pager text, with a page size of 20 taken from the page query value. Each
 * change goes through a db.FeeItem routine, then removes the "caFeeItem" cache entry and calls
 * Bind.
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
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Mobile.Admin
{
    public partial class FeeItem : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_收费项设置);
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            if (!IsPostBack)
            {
                Bind();
            }
        }

        /// <summary>
        /// Marks the chosen row as the grid's edit row, then calls Bind.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gr = GridView1.Rows[e.RowIndex];

            //获取修改后价格
            TextBox tbxPrice = (TextBox)gr.FindControl("tbxPrice");
            //获取锁定下拉框
            DropDownList ddlLockState = (DropDownList)gr.FindControl("ddlLockState");
            //获取ID
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The name is read from the first control in cell 1, the price through decimal.Parse
            // (which throws on non-numeric text), and the lock state from the selected item's
            // value.
            bool b = db.FeeItem.UpdateFeeItemTran(((TextBox)gr.Cells[1].Controls[0]).Text, decimal.Parse(tbxPrice.Text), int.Parse(ddlLockState.SelectedItem.Value), id);

            if (b)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caFeeItem");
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
            // Only the "Up" and "Do" commands are handled here. They pass the table and key column
            // names to swq.Web.SetOrders, and the page rebinds only when that call returns true.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("FeeItem", "FeeItemID", GridView1, e))
                {
                    Bind();
                }
            }
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // RowCreated fires both when rows are bound and when they are rebuilt from view
                // state on postback, so both buttons carry their row index in either case.
                LinkButton btnDown = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnDo");
                btnDown.CommandArgument = e.Row.RowIndex.ToString();
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The grid's data key for the row is taken as the FeeItemID to delete.
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.FeeItem.DeleteFeeItemTran(id))
            {
                swq.Cache.RemoveCache("caFeeItem");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            VirtualRecord VirtualRecord = new VirtualRecord();
            {
                // The 1-based page query value becomes the 0-based CurrentPageIndex; a missing
                // value means page 1.
                int map = int.Parse(Request.QueryString["page"] ?? "1");
                VirtualRecord.PageSize = 20;
                VirtualRecord.CurrentPageIndex = map - 1;
                VirtualRecord.AllShow = true;
                VirtualRecord.Mobile = swq.Mobile;

                this.repBlock.DataSource = bind(VirtualRecord);
                this.repBlock.DataBind();
                this.litPagerButton.Text = Pager.PagerButton(VirtualRecord);
            }
        }
        private DataTable bind(VirtualRecord VirtualRecord)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                // The lock filter is written straight into the SQL; when locked records are
                // visible, there is no WHERE clause.
                comm.CommandText = "Select * from FeeItem " + (!swq.LockedVisible ? " where FeeItem.LockState = 1 " : "") + " order by Orders asc";

                DataTable dt = Pager.accRecord(comm, VirtualRecord);
                return dt;
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The name is checked only against the empty string, so a name of spaces passes and is
            // inserted untrimmed.
            if (tbxFeeItemName.Text != "")
            {
                // An empty or non-numeric price is reported and nothing is inserted.
                decimal price;
                if (!decimal.TryParse(tbxPrice.Text, out price))
                {
                    Message.Show("价格格式不正确", true);
                    return;
                }
                bool b = db.FeeItem.InsertFeeItemTran(tbxFeeItemName.Text, price);
                if (b)
                {
                    swq.Cache.RemoveCache("caFeeItem");
                    Bind();
                    // Only the name box is cleared after a successful insert; the price box keeps
                    // its value.
                    tbxFeeItemName.Text = "";
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空, true);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // On hover, the script saves the row's CSS class in a page-wide currentClass
                // variable and switches to mousebg; mouseout restores the saved class.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
        /// <summary>
        /// FeeItemID of the repeater row in edit mode, kept in view state; -1 means none and is the
        /// default when nothing is stored.
        /// </summary>
        public int id
        {
            get
            {
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        /// <summary>
        /// Edit and Cancel only change id. Update and Delete rebind on success, and the final Bind
        /// redraws the list for every command.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                this.id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                this.id = -1;
            }
            else if (e.CommandName == "Update")
            {//Update data
                int id = Convert.ToInt32(e.CommandArgument);

                TextBox tbxFeeItemName = (TextBox)e.Item.FindControl("tbxFeeItemName");
                TextBox tbxPrice = (TextBox)e.Item.FindControl("tbxPrice");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");

                decimal price;
                // An invalid price shows a format message, and the && below keeps the update from
                // running, so id still holds the row and it stays in edit mode.
                bool valid = decimal.TryParse(tbxPrice.Text, out price);
                if (!valid)
                {
                    Message.Show("价格格式不正确", true);
                }
                bool b = valid && db.FeeItem.UpdateFeeItemTran(tbxFeeItemName.Text.Trim(), price, int.Parse(ddlLockState.SelectedValue), id);

                if (b)
                {
                    this.id = -1;
                    swq.Cache.RemoveCache("caFeeItem");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int id = Convert.ToInt32(e.CommandArgument);
                if (db.FeeItem.DeleteFeeItemTran(id))
                {
                    this.id = -1;
                    swq.Cache.RemoveCache("caFeeItem");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }
        /// <summary>
        /// 数据绑定其他控件
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            //数据模板绑定之后
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drvSingle = (DataRowView)e.Item.DataItem;
                string strSingleID = drvSingle["FeeItemID"].ToString();
                // The row whose FeeItemID matches id shows plEdit; all other rows show plItem.
                if (strSingleID != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }
    }
}
