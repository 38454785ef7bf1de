/*
 * Lists slide records in a paged GridView ordered by Orders and handles edit mode, deletion and
 * moving rows up or down. CallPurviewGroup and CallPurview are called on every load before any
 * binding. Every change that alters slides removes the "caSlide" cache entry, then rebinds, so the
 * grid and later cache readers see the new data.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;

namespace VELLEREN.MicroSite
{
    public partial class SlideList : autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(VELLEREN.PurviewGroup.媒体管理权限);
            CallPurview(VELLEREN.Purviews.媒体_媒体管理员_微信端广告板);

            if (!Page.IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // Shows 15 rows per page. The pager markup is built from the same record after bind
            // has run the query with it.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 15;
            record.AllShow = false;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record)
        {
            // The connection is disposed when the using block exits, after Pager.accRecord has
            // returned its rows as a DataTable.
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                cm.CommandText = "SELECT * FROM Slide order by Orders";
                DataTable dataTable = Pager.accRecord(cm, record);
                return dataTable;
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The new EditIndex shows only after the rebind.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowv = (DataRowView)e.Row.DataItem;
                swq.Web.VisualDelButtons(e.Row);
                
            }
            
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // EditIndex -1 leaves edit mode.
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key comes from DataKeys at the row's index on the current page, which relies on
            // the grid's DataKeyNames naming the slide id.
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Slide.DeleteSlideTran(id);
            swq.Cache.RemoveCache("caSlide");
            Bind();
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                // Only the two reorder commands are handled. The cache is cleared and the grid
                // rebound only when SetOrders returns true.
                if (swq.Web.SetOrders("Slide",
                    "SlideID",
                    GridView1, e))
                {
                    swq.Cache.RemoveCache("caSlide");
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
                // RowCreated runs on every request, including postbacks where rows are rebuilt
                // from view state. Both buttons therefore always carry their row index when
                // RowCommand reads it.
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();                
            }
        }

        #region 其它
        public string GetAction(object num)
        {
            // Values 0 and 1 have their own icons; 2 and every other value share the module icon.
            switch (Convert.ToInt16(num))
            {
                case 0:
                    return "<img src='images/go.gif' title='转向' class='ico' />";
                case 1:
                    return "<img src='images/content.gif' title='内容' class='ico' />";
                case 2:
                    return "<img src='images/module.gif' title='模块' class='ico' />";
                default:                    
                    return "<img src='images/module.gif' title='模块' class='ico' />";
            }
        }
        #endregion

    }
}
