/*
 * Same search, paging, expand and delete flow as InBatch, with three differences: the query lists
 * only batches with BatchTypeID 0, deletion passes false to DeleteBatchTran, and access requires
 * the 退回管理 permission. Filters still travel from btnSearch_Click through the query string back
 * into Page_Load. Unlike InBatch, Bind itself clears ViewState["lastIndex"], so every rebind
 * collapses the expanded row.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;

namespace VELLEREN.Commodity
{
    public class OutBatch : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected VELLEREN.UserCol.ReportServer ReportServer1;
        protected TextBox tbxBatchID;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected DropDownList ddlStoreroom;
        protected Button btnSearch;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected GridView gvItems;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_退回管理);

            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Registers the report confirmation under the title "退货单", using the same default ID
            // call as the other batch page.
            ReportServer1.RegConfirm(ReportClass.Batch_DefaultID(), "退货单");

            if (!this.IsPostBack)
            {
                this.ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", "全部");
                this.ddlStoreroom.DataBind();
                swq.Web.Selected(this.ddlStoreroom, Request.QueryString["StoreroomID"]);

                if (Request.QueryString["StartDate"] != null)
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (Request.QueryString["EndDate"] != null)
                {
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            vr.AllShow = false;

            // The batch ID filter comes straight from the query string. Storeroom and dates come
            // from controls that Page_Load filled from that same query string on the first load.
            GridView1.DataSource = bind(vr, swq.Tools.GetInt64(Request.QueryString["BatchID"]), int.Parse(this.ddlStoreroom.SelectedValue), UserInfo.SchoolID, tbxStartDate.Text, tbxEndDate.Text);
            GridView1.DataBind();
            // Clearing here stops the expanded-row index from pointing at a different batch after
            // the rows are renumbered, whether the rebind follows a first load or a delete.
            this.ViewState["lastIndex"] = null;
            litPagerButton.Text = Pager.PagerButton(vr);
        }
        /// <summary>
        /// Conditions are appended in the same order as their parameters. OleDb binds by position,
        /// so moving one without the other would send values to the wrong placeholders.
        /// </summary>
        private DataTable bind(VirtualRecord record, long BatchID, int StoreroomID, int SchoolID, string StartDate, string EndDate)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                string where = null;

                if (BatchID > 0)
                {
                    where = " Batch.BatchID = @BatchID";
                    cmd.Parameters.Add("@BatchID", OleDbType.BigInt).Value = BatchID;
                }
                if (StoreroomID > 0)
                {
                    where += swq.Data.And(where) + "Storeroom.StoreroomID = @StoreroomID";
                    cmd.Parameters.Add("@StoreroomID", OleDbType.Integer).Value = StoreroomID;
                }
                if (SchoolID > 0)
                {
                    where += swq.Data.And(where) + "Storeroom.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                // With StartDate filled and EndDate empty, or the reverse, no date condition is
                // added.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    where += swq.Data.And(where) + " Batch.DateAndTime >= @StartDate and Batch.DateAndTime <= @EndDate";
                    cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                    // The end day is made inclusive by appending 23:59:59, so a batch stamped late
                    // on that day still satisfies <=.
                    cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                }

                // Each item row of a batch yields one joined row, so distinct folds them back to
                // one row per batch. BatchTypeID 0 is fixed in the query whatever optional filters
                // are set.
                string strSQL = @"Select distinct Batch.* 
                        from Batch,BatchItem,StoCommodity,Storeroom 
                        where 
                        Batch.BatchID = BatchItem.BatchID
                        and BatchItem.StoCommodityID = StoCommodity.StoCommodityID 
                        and StoCommodity.StoreroomID = Storeroom.StoreroomID
                        and Batch.BatchTypeID = 0 " + (string.IsNullOrEmpty(where) ? "" : " and " + where) + " order by Batch.DateAndTime desc";
                cmd.CommandText = strSQL;

                // The connection must stay open until Pager.accRecord has used the command, which
                // is why the call sits inside the using block.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The batch key is taken from the grid's DataKeys for the clicked row, not from the
            // row's cells.
            long iD = Convert.ToInt64(GridView1.DataKeys[e.RowIndex].Value);
            db.Batch.DeleteBatchTran(false, this.UserInfo.SchoolID, iD);

            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            long iD = Convert.ToInt64(GridView1.DataKeys[e.NewSelectedIndex].Value);
            // The item grid is rebound on every select click, including the click that collapses
            // the open row, so it always shows the last clicked batch's items.
            this.gvItems.DataSource = db.Batch.GetBatchItems(iD);
            this.gvItems.DataBind();

            if (this.ViewState["lastIndex"] is int)
            {
                int ind = (int)this.ViewState["lastIndex"];
                // Example: with row 0 open, clicking row 3 closes 0, opens 3 and stores 3;
                // clicking row 3 again closes it and stores null.
                if (ind != e.NewSelectedIndex)
                {
                    ((ImageButton)GridView1.Rows[ind].FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                    ImageButton ibnSelect = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    ibnSelect.ImageUrl = accTheme("node_open.gif");
                    this.ViewState["lastIndex"] = e.NewSelectedIndex;
                    // The client function receives the row index plus one and the grid's column
                    // count.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
                }
                else
                {
                    ((ImageButton)GridView1.Rows[ind].FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                    this.ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton ibnSelect = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                ibnSelect.ImageUrl = accTheme("node_open.gif");
                this.ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
            }
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("BatchID", this.tbxBatchID.Text);

            // The storeroom is written only when a storeroom other than "0" is chosen; the ID and
            // the dates are written empty or not.
            if (this.ddlStoreroom.SelectedValue != "0")
            {
                up.Add("StoreroomID", this.ddlStoreroom.SelectedItem.Value);
            }
            up.Add("StartDate", this.tbxStartDate.Text);
            up.Add("EndDate", this.tbxEndDate.Text);

            up.Go();
        }
    }
}
