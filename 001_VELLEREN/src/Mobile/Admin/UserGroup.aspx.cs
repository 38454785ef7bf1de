/*
 * Shows all user groups ordered by their Orders column, twenty per page, with the page number
 * taken from the query string. Bind sets up the paging record and renders the pager. bind runs the
 * query through Pager.accRecord inside a connection that is closed when it returns.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using static VELLEREN.swq;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Admin
{
    public partial class UserGroup : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_用户管理);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // ?page=2 gives index 1, and a missing page gives 0. A non-numeric value throws.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;
            repBlock.DataSource = bind(record);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand objCommand = new System.Data.OleDb.OleDbCommand();
                objCommand.Connection = conn;
                objCommand.CommandText = "Select * from UserGroup order by Orders asc";
                DataTable dt = Pager.accRecord(objCommand, record);
                return dt;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {

        }
    }
}
