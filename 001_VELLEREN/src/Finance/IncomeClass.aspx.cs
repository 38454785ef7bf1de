/*
 * Lets a user with the finance rights list, add, edit, reorder and delete rows of the IncomeClass
 * table in GridView1. Each row links to a value picked from ddlIncome. Each change that succeeds
 * clears the "caIncomeClass" cache entry and rebinds, so the grid reloads sorted by Orders.
 * Updates and deletes also write a system log entry.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using System.Web.Configuration;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class IncomeClass : autoUserInfo
    {


        /// <summary>
        /// The permission calls run on every request. The first bind happens only on first load;
        /// later postbacks rely on view state and on each handler's own rebind.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_账目分类);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        #region GridView

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// The name is read from the first control of cell 1, so that column's position is fixed.
        /// The income value and lock state come from the ddlIncome and ddlLockState template
        /// controls. Both go through int.Parse, so non-numeric item values throw.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList _ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            DropDownList _ddlIncome = (DropDownList)row.FindControl("ddlIncome");
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool result = db.IncomeClass.UpdateIncomeClassTran(
                ((TextBox)row.Cells[1].Controls[0]).Text,
                int.Parse(_ddlIncome.SelectedValue),
                int.Parse(_ddlLockState.SelectedItem.Value),
                ID
            );
            // If the update fails, edit mode, the cache and the log are all left unchanged.
            if (result)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caIncomeClass");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// "Up" and "Do" reorder rows through SetOrders using the IncomeClassID key. The grid is
        /// rebound only when SetOrders reports success.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("IncomeClass", "IncomeClassID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        /// <summary>
        /// The row index is stored in both buttons' CommandArgument on every row creation, so it is
        /// there when RowCommand fires after a postback.
        /// </summary>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = ((LinkButton)e.Row.FindControl("btnUp"));
                LinkButton btnDo = ((LinkButton)e.Row.FindControl("btnDo"));
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // On a failed delete, nothing is cleared, rebound or logged.
            if (db.IncomeClass.DeleteIncomeClassTran(ID))
            {
                swq.Cache.RemoveCache("caIncomeClass");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The VirtualRecord is shared between loading the table through Pager.accRecord and
            // rendering the pager text through Pager.PagerButton.
            vr.AllShow = true;

            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;

                // Rows with a LockState other than 1 are left out unless swq.LockedVisible is
                // true. Rows are sorted by ascending Orders.
                cmd.CommandText = "Select * from IncomeClass "
                    + (swq.LockedVisible ? "" : " where IncomeClass.LockState = " + 1 + " ")
                    + " order by Orders asc";

                DataTable accRecord = Pager.accRecord(cmd, record);
                return accRecord;
            }
        }

        #endregion

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Only an exactly empty name is refused. The new row takes the income value selected
            // in the page-level ddlIncome, which must be numeric.
            if (tbxIncomeClassName.Text != "")
            {
                bool result = db.IncomeClass.InsertIncomeClassTran(tbxIncomeClassName.Text, int.Parse(ddlIncome.SelectedValue));
                if (result)
                {
                    swq.Cache.RemoveCache("caIncomeClass");
                    Bind();
                    tbxIncomeClassName.Text = "";
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

            }
        }

    }
}
