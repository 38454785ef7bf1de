/*
 * Shows the mobile announcement list. On the first request it reads up to 100 rows of the Ann
 * table where Viewer is 1, newest first. Pager.accRecord pages those rows five at a time, and the
 * result is bound to the repAnns repeater.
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
namespace VELLEREN.Mobile
{
    /// <summary>
    /// 公告
    /// </summary>
    public partial class Ann : m.staticUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                BindAnn();
            }
        }

        private void BindAnn()
        {
            // The page size is fixed at 5 because autoPageSize is off, and paging is keyed by the
            // name "p".
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 5;
            record.autoPageSize = false;
            record.PageName = "p";
            record.Mobile = true;
            repAnns.DataSource = bindAnn(record);
            repAnns.DataBind();
        }

        #region 绑定公告
        private DataTable bindAnn(VirtualRecord record)
        {

            // The using block closes the connection before the caller binds, so Pager.accRecord
            // must return a fully filled DataTable.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = "Select top 100 * From Ann where Viewer in (1) order by DateAndTime desc";
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        #endregion
    }
}
