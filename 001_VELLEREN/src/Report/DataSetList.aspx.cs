/*
 * Lists report data sets in a paged grid and lets a holder of the report-developer data-set
 * permission add, reorder and delete them. Page_Load checks the permission group and the single
 * permission on every request, then binds only on the first load. Every handler that changes data
 * or grid state calls Bind again, so the grid shows the change. Bind builds one paging record,
 * passes it with a query ordered by Orders to Pager.accRecord, and renders the pager buttons from
 * that same record. Successful inserts and deletes also remove the caDataSet cache entry before
 * rebinding.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN.Report
{
    /// <summary>
    /// 数据集列表模块
    /// </summary>
    public partial class DataSetList : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load runs before any control event handler, so both permission calls run ahead
            // of add, delete and reorder postbacks as well as the first view.
            CallPurviewGroup(PurviewGroup.行政管理权限);
            #region 判定是否某个权限集
            CallPurview(Purviews.行政_报表开发者_数据集);
            #endregion

            if (!IsPostBack)
            {
                Bind();
            }
            try
            {

            }
            catch
            {
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            // One record object feeds both the data query and the pager buttons, so the grid page
            // and the buttons come from the same paging state.
            VirtualRecord record = new VirtualRecord();
            #region 自定义代码分割处理,需要请删除
            record.PageSize = 20;
            #endregion
            
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            #region 分页按钮
            litPagerButton.Text = Pager.PagerButton(record);
            #endregion
        }
        /// <summary>
        /// 据集列表绑定层
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record)
        {
            // The using block closes the connection once Pager.accRecord has returned. The
            // DataTable it returns is an in-memory copy that stays usable after the connection is
            // closed.
            using (OleDbConnection connection = new OleDbConnection(db.ConnectionString))
            {
                connection.Open();
                OleDbCommand sc = new OleDbCommand();
                sc.Connection = connection;
                #region 自定义代码分割处理,需要请删除
                // Ascending Orders is the sort that the Up and Do row commands change, so a
                // reorder shows after the rebind.
                sc.CommandText = "Select * From DataSet order by Orders asc";
                #endregion
               
                DataTable objTable = Pager.accRecord(sc, record);
                return objTable;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            // A blank or whitespace-only name is ignored without any message. The untrimmed text
            // is what gets inserted.
            if (tbxDataSetName.Text.Trim() != "")
            {
                bool result = db.ReportDataSet.InsertDataSetTran(tbxDataSetName.Text);
                if (result)
                {
                    // The cache entry is removed and the grid rebound only when the insert reports
                    // success.
                    swq.Cache.RemoveCache("caDataSet");
                    Bind();
                }
            }
    
            #endregion
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            // Setting EditIndex has no visible effect until the grid is bound again, hence the
            // rebind.
            this.GridView1.EditIndex = e.NewEditIndex;
            this.Bind();
            #endregion
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            // -1 means no row is in edit mode.
            GridView1.EditIndex = -1;
            Bind();
    
            #endregion
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            // Only Up and Do are handled. Their CommandArgument is the row index assigned in
            // GridView1_RowCreated, which swq.Web.SetOrders receives through the event args.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("DataSet", "DataSetID", GridView1, e))
                {
                    Bind();
                }
            }
    
            #endregion
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                // RowCreated runs whenever rows are rebuilt, including on postback from view
                // state, so the index argument is already in place when a command fires. Every
                // data row must contain both btnUp and btnDo, or the assignment throws on a null
                // button.
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
    
            #endregion
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // DataKeys is indexed like the bound rows, so e.RowIndex gives that row's DataSetID
            // directly.
            int DataSetID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            #region 自定义代码分割处理,需要请删除

            if (db.ReportDataSet.DeleteDataSetTran(DataSetID))
            {
                swq.Cache.RemoveCache("caDataSet");
                Bind();
                // The system log entry is written only after a successful delete.
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
            #endregion
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            #region 自定义代码分割处理,需要请删除
    
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowView = (DataRowView)e.Row.DataItem;
                int DataSetID = (int)rowView["DataSetID"];
                // Rows with DataSetID 100 or less are passed to swq.Web.VisualDelButtons. For
                // example, ID 100 is passed there and ID 101 is not.
                if (!(DataSetID > 100))
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
    
            #endregion
        }
    }
}
