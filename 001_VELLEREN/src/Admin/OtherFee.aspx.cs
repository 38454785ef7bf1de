/*
 * Manages the "other fee" items: a paged list ordered by Orders, plus add, inline edit, delete and
 * Up/Do reordering. Each change that succeeds removes the "caOtherFee" cache entry and rebinds the
 * grid, so cached lists reload the new data. Fee names must be unique, which GetOtherFeeExist
 * enforces on both add and update. The unit dropdown is filled from the unit cache on the first
 * load. It is filled again when a postback carries the event argument "bind".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Admin
{
    public partial class OtherFee : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_其它收费);


            // The postback's event argument, read under the name held in postEventArgumentID,
            // triggers a reload of the unit dropdown when it equals "bind". This is kept apart
            // from the first-load binding below.
            string flag = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(flag))
            {
                switch (flag)
                {
                    case "bind":
                        ddlUnit.DataSource = seltevio.Cache.GetOtherFeeUnit();
                        ddlUnit.DataBind();
                        break;
                }
            }

            if (!IsPostBack)
            {
                ddlUnit.DataSource = seltevio.Cache.GetOtherFeeUnit();
                ddlUnit.DataBind();
                Bind();
            }
        }

        //绑定
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // The page shows 20 rows at a time, and AllShow is set on the record passed to the
            // pager.
            record.PageSize = 20;
            record.AllShow = true;

            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            // The pager buttons are built from the same record that accRecord filled.
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // Locked items are hidden unless seltevio.LockedVisible is set. Ordering by Orders
                // is what the Up/Do buttons change.
                cmd.CommandText = "Select * from OtherFee " + (!seltevio.LockedVisible ? " where OtherFee.LockState = 1 " : "") + " order by Orders asc";

                // Pager.accRecord runs the command with the paging settings held in record.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        //新增
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (tbxOtherFeeName.Text != "")
            {
                // A result of 0 means no fee has this trimmed name yet.
                if (db.OtherFee.GetOtherFeeExist(tbxOtherFeeName.Text.Trim()) == 0)
                {
                    if (db.OtherFee.InsertOtherFeeTran(tbxOtherFeeName.Text, ddlUnit.SelectedItem.Text, seltevio.Tools.GetDecimal(tbxPrice.Text)))
                    {
                        // The cache entry is removed so the next read of the fee list sees the new
                        // item.
                        seltevio.Cache.RemoveCache("caOtherFee");
                        Bind();
                        tbxOtherFeeName.Text = "";
                    }
                }
                else
                {
                    Message.Show("名称已存在。");
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空);
            }
        }

        //格式数据绑定。       
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The edit row may also carry the Alternate flag, so both states are checked
                // before the unit dropdown is looked up.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                {
                    string unitName = (string)((DataRowView)e.Row.DataItem)["UnitName"];
                    DropDownList ddl = (DropDownList)e.Row.FindControl("ddlUnitName");
                    // The unit dropdown is preselected to the fee's current unit.
                    seltevio.Web.Selected(ddl, unitName, unitName, true);
                }
            }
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
            TextBox tbxPrice = (TextBox)row.FindControl("tbxPrice");
            DropDownList ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            DropDownList ddl = (DropDownList)row.FindControl("ddlUnitName");
            DropDownList ddlq = (DropDownList)row.FindControl("ddlQuantifiedType");
            int OtherFeeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // GetOtherFeeExist returns the ID of the fee that already has this name, or 0 if there
            // is none.
            int r = db.OtherFee.GetOtherFeeExist(((TextBox)row.Cells[1].Controls[0]).Text.Trim());
            // A match on the row's own ID lets a fee keep its name. For example, renaming fee 7 to
            // a name held by fee 9 gives r = 9, and the update is rejected.
            if (r == 0 || r == OtherFeeID)
            {
                // The price must parse as a decimal, or decimal.Parse throws before the update
                // runs.
                if (db.OtherFee.UpdateOtherFeeTran(((TextBox)row.Cells[1].Controls[0]).Text.Trim(), ddl.SelectedItem.Text, int.Parse(ddlq.SelectedValue), decimal.Parse(tbxPrice.Text), int.Parse(ddlLockState.SelectedItem.Value), OtherFeeID))
                {
                    GridView1.EditIndex = -1;
                    seltevio.Cache.RemoveCache("caOtherFee");
                    Bind();
                    seltevio.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else
            {
                Message.Show("名称已存在。");
            }
        }

        //取消编辑
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        //排序
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                // SetOrders moves the row up or down in the Orders column. The grid is rebound
                // only when it reports success.
                if (seltevio.Web.SetOrders("OtherFee", "OtherFeeID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton lbtnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton lbtnDo = (LinkButton)e.Row.FindControl("btnDo");
                // Both buttons carry the row index, which SetOrders uses to find the row that was
                // clicked.
                lbtnUp.CommandArgument = e.Row.RowIndex.ToString();
                lbtnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        //行删除
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int OtherFeeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // On success, the cache is cleared and the grid rebound, the same as after add and
            // update.
            if (db.OtherFee.DeleteOtherFeeTran(OtherFeeID))
            {
                seltevio.Cache.RemoveCache("caOtherFee");
                Bind();
                seltevio.Web.InsertSysLog(UserEvent.Delete);
            }
        }


        protected void btnUnit_Click(object sender, EventArgs e)
        {
            // The current path and query go in geturl, which the unit page can use to return here.
            Response.Redirect(string.Format("OtherFeeUnit.aspx?geturl={0}", seltevio.Web.PathAndQuery()));
        }


    }
}
