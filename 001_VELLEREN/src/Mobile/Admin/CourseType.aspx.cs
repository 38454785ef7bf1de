/*
 * Serves an admin page for course categories, with a paged repeater list, an add box, and in-row
 * edit, lock and delete. Edit state uses the same pattern as the course list: the view-state id is
 * set by the row commands and read during ItemDataBound. On every request Page_Load compares the
 * sum of Orders with the sum of CourseTypeID in the cached category table. When the sums differ,
 * it sets every Orders value to its CourseTypeID and drops the "caCourseType" cache entry.
 * Inserts, updates and deletes go through db.CourseType routines, then remove the cache entry and
 * rebind.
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

using System.Web.Script.Serialization;
using NorvoVio;


namespace VELLEREN.Mobile.Admin
{
    public partial class CourseType : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_课程管理);
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;
            if (!IsPostBack)
            {
                // On the first load the list is bound before the Orders check below, so any
                // renumbering done in this request is not shown until the next bind.
                Bind();
            }

            // Runs on postbacks too, and any exception in this block is swallowed. Example: Orders
            // 1,2,5 for IDs 1,2,3 give sums 8 and 6, so all rows are reset to 1,2,3. Only
            // differing sums trigger the reset; Orders 2,1 for IDs 1,2 sum to 3 on both sides and
            // are left unchanged.
            try
            {
                DataTable dt = swq.Cache.GetCourseType();
                object orders = dt.Compute("sum(Orders)", "");
                object courseTypeID = dt.Compute("sum(CourseTypeID)", "");

                // Summing an empty table gives DBNull, so nothing happens when there are no
                // categories.
                if (orders != null && orders != Convert.DBNull)
                {
                    if (Convert.ToInt32(orders) != Convert.ToInt32(courseTypeID))//不相等需要操作
                    {
                        using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                        {
                            conn.Open();
                            OleDbCommand comm = new OleDbCommand();
                            comm.Connection = conn;

                            // With no WHERE clause, every category row's Orders becomes its own
                            // CourseTypeID.
                            comm.CommandText = "Update CourseType set Orders = CourseTypeID";
                            comm.ExecuteNonQuery();
                        }
                        swq.Cache.RemoveCache("caCourseType");
                    }
                }

            }
            catch
            {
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

                string strWhere = null;
                // Hides locked categories by listing only LockState = 1 rows, unless locked
                // records are set to be visible.
                if (!swq.LockedVisible)
                {
                    strWhere += swq.Data.And(strWhere) + "CourseType.LockState = 1";
                }

                comm.CommandText = "Select * From CourseType " + (strWhere == null ? "" : " where " + strWhere) + " order by Orders asc";

                DataTable dt = Pager.accRecord(comm, VirtualRecord);
                return dt;
            }
        }


        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name is ignored with no message; any other name is
            // inserted as typed, without trimming.
            if (tbxCourseTypeName.Text.Trim() != "")
            {
                bool b = db.CourseType.InsertCourseTypeTran(
            tbxCourseTypeName.Text);
                if (b)
                {
                    swq.Cache.RemoveCache("caCourseType");
                    Bind();
                }
            }
        }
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
        /// Update and Delete do not rebind inside their branches; the single Bind at the end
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
            {
                int id = Convert.ToInt32(e.CommandArgument);

                TextBox tbxCourseTypeName = (TextBox)e.Item.FindControl("tbxCourseTypeName");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");

                // The lock state value goes through int.Parse, and the name is trimmed before the
                // update.
                bool b = db.CourseType.UpdateCourseTypeTran(tbxCourseTypeName.Text.Trim(), int.Parse(ddlLockState.SelectedValue), id);

                if (b)
                {
                    this.id = -1;
                    swq.Cache.RemoveCache("caCourseType");
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int id = Convert.ToInt32(e.CommandArgument);
                if (db.CourseType.DeleteCourseTypeTran(id))
                {
                    this.id = -1;
                    swq.Cache.RemoveCache("caCourseType");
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
                string strSingleID = drvSingle["CourseTypeID"].ToString();
                // The row whose CourseTypeID matches id shows plEdit; all other rows show plItem.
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
