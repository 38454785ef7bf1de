/*
 * Lists stock batches with BatchTypeID 1, 20 per page, and lets a user search them by batch
 * number, storeroom and date range, expand one to see its items, and delete one. A search is a
 * round trip through the URL. btnSearch_Click writes the filters into the query string, and the
 * next non-postback Page_Load copies them back into the controls before Bind runs. Bind passes the
 * filters to bind, which builds a parameterised OleDb query and returns one page of rows. Which
 * row is expanded is kept in ViewState["lastIndex"], and both the delete handler and the select
 * handler update it.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;

namespace VELLEREN.Commodity
{
    /// <summary>
    /// 入库审核
    /// </summary>
    public class InBatch : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected VELLEREN.UserCol.ReportServer ReportServer1;
        protected TextBox tbxBatchID;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected DropDownList ddlStoreroom;
        protected Button btnSearch;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected GridView gvItems;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            //权限验证
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_入库管理);

            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            ReportServer1.RegConfirm(ReportClass.Batch_DefaultID(), "入库单");

            if (!IsPostBack)
            {
                // Storerooms are limited to the user's school when SchoolID is positive; with 0 or
                // below, no filter string is applied. A selected value of "0" or below means no
                // storeroom filter to both btnSearch_Click and bind.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", "全部");
                ddlStoreroom.DataBind();
                // Restores the storeroom from the last search. Bind reads this filter from the
                // dropdown, not from the query string, so the selection has to happen before Bind.
                swq.Web.Selected(ddlStoreroom, Request.QueryString["StoreroomID"]);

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

        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // The same record object goes to Pager.accRecord inside bind and then to
            // Pager.PagerButton, so the pager text is built only after the query has run.
            record.PageSize = 20;
            record.AllShow = false;

            GridView1.DataSource = this.bind(
                record,
                swq.Tools.GetInt64(Request.QueryString["BatchID"]),
                int.Parse(ddlStoreroom.SelectedValue),
                UserInfo.SchoolID,
                tbxStartDate.Text,
                tbxEndDate.Text
            );
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// Each optional condition and its parameter are added together and in the same order.
        /// OleDb binds parameters by position, not by name, so the placeholders must appear in the
        /// SQL in the order the parameters were added.
        /// </summary>
        private DataTable bind(VirtualRecord record, long BatchID, int StoreroomID, int SchoolID, string StartDate, string EndDate)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand objCommand = new OleDbCommand();
                objCommand.Connection = conn;

                // Starts as null so the first condition finds no earlier clause; each later
                // condition is joined to the text so far through swq.Data.And(whereString).
                string whereString = null;

                if (BatchID > 0)
                {
                    whereString = " Batch.BatchID = @BatchID";
                    objCommand.Parameters.Add("@BatchID", OleDbType.BigInt).Value = BatchID;
                }

                if (StoreroomID > 0)
                {
                    whereString += swq.Data.And(whereString) + "Storeroom.StoreroomID = @StoreroomID";
                    objCommand.Parameters.Add("@StoreroomID", OleDbType.Integer).Value = StoreroomID;
                }

                if (SchoolID > 0)
                {
                    whereString += swq.Data.And(whereString) + "Storeroom.SchoolID = @SchoolID";
                    objCommand.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // The date range applies only when both ends are filled in; a start date alone
                // adds no condition at all.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    whereString += swq.Data.And(whereString) + " Batch.DateAndTime >= @StartDate and Batch.DateAndTime <= @EndDate";
                    objCommand.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                    // Appending 23:59:59 makes the end day inclusive. A batch stamped in the
                    // afternoon of the end day still passes the <= test, which a bare day value
                    // would cut off at its start.
                    objCommand.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                }

                // distinct is needed because the join through BatchItem gives one row per item, so
                // a batch with three items would otherwise show three times. The fixed joins also
                // leave out batches with no item rows. The optional clause is attached with " and
                // " only when at least one filter was set.
                whereString = @"Select distinct Batch.* 
                        from Batch,BatchItem,StoCommodity,Storeroom 
                        where 
                        Batch.BatchID = BatchItem.BatchID
                        and BatchItem.StoCommodityID = StoCommodity.StoCommodityID 
                        and StoCommodity.StoreroomID = Storeroom.StoreroomID
                        and Batch.BatchTypeID = 1 " + (string.IsNullOrEmpty(whereString) ? "" : " and " + whereString) + " order by Batch.DateAndTime desc";

                objCommand.CommandText = whereString;

                DataTable dt = Pager.accRecord(objCommand, record);

                return dt;
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            long BatchID = Convert.ToInt64(GridView1.DataKeys[e.RowIndex].Value);
            db.Batch.DeleteBatchTran(true, UserInfo.SchoolID, BatchID);

            // Rebinding renumbers the rows, so the saved expanded-row index no longer points at
            // the same batch and is cleared.
            Bind();
            ViewState["lastIndex"] = null;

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
            long BatchID = Convert.ToInt64(GridView1.DataKeys[e.NewSelectedIndex].Value);
            gvItems.DataSource = db.Batch.GetBatchItems(BatchID);
            gvItems.DataBind();

            // An int in ViewState["lastIndex"] means that row is expanded; anything else,
            // including null, means no row is open.
            if (ViewState["lastIndex"] is int)
            {
                int last = (int)ViewState["lastIndex"];

                // Clicking another row closes the old icon, opens the new one and asks the client
                // to draw the sub menu. Clicking the open row again only closes it. Example: with
                // row 2 open, clicking row 5 stores 5, while clicking row 2 again stores null.
                if (last != e.NewSelectedIndex)
                {
                    ImageButton ib_last = (ImageButton)GridView1.Rows[last].FindControl("ibnSelect");
                    ib_last.ImageUrl = accTheme("node_close.gif");
                    ImageButton ib = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    ib.ImageUrl = accTheme("node_open.gif");
                    ViewState["lastIndex"] = e.NewSelectedIndex;

                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
                }
                else
                {
                    ImageButton ib_last = (ImageButton)GridView1.Rows[last].FindControl("ibnSelect");
                    ib_last.ImageUrl = accTheme("node_close.gif");
                    ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton ib = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                ib.ImageUrl = accTheme("node_open.gif");
                ViewState["lastIndex"] = e.NewSelectedIndex;

                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
            }

        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();
            parameters.Add("BatchID", tbxBatchID.Text);
            // Only the storeroom is left out, when "0" is selected; the batch ID and both dates
            // are always written, even when empty.
            if (ddlStoreroom.SelectedValue != "0")
            {
                parameters.Add("StoreroomID", ddlStoreroom.SelectedItem.Value);
            }
            parameters.Add("StartDate", tbxStartDate.Text);
            parameters.Add("EndDate", tbxEndDate.Text);
            parameters.Go();
        }
    }
}
