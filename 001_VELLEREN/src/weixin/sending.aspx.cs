/*
 * Shows the wx_Sending queue in a grid, fifty rows per page, which an AJAX timer rebinds while the
 * checkbox keeps it on. The type query string picks the mode: without it the page needs the
 * media-administrator purview and lists every user's messages; with it, the media-user purview and
 * only the current user's rows. Page_Load sets the admin field again on every request, so timer,
 * clear-button and checkbox postbacks see the right mode before their handlers run.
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
using static VELLEREN.swq.Data;
using System.Data.OleDb;

namespace VELLEREN.weixin
{
    public class sending : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected System.Web.UI.Timer Timer1;
        protected GridView GridView1;
        protected Button btnClear;
        protected CheckBox cbxAutoRefresh;
        protected UpdatePanel UpdatePanel2;
        protected Literal litPagerButton;

        private bool admin = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request.QueryString["type"]))
            {
                admin = true;                
                CallPurviewGroup(PurviewGroup.系统设置权限);
                CallPurview(Purviews.媒体_媒体管理员_查看正在发送微信);
                Title = "正在发送消息-微信管理员";
            }
            else
            {
                admin = false;
                CallPurviewGroup(PurviewGroup.媒体管理权限);
                CallPurview(Purviews.媒体_媒体用户_查看正在发送微信);
                Title = "正在发送消息-微信用户";
            }

            if (!IsPostBack)
            {
                Bind();
                // On first load the checkbox mirrors the timer's declared Enabled state; later the
                // checkbox drives the timer instead.
                cbxAutoRefresh.Checked = Timer1.Enabled;
            }
        }

        //绑定数据
        private void Bind()
        {
            VirtualRecord rec = new VirtualRecord();
            rec.PageSize = 50;
            rec.AllShow = true;

            // Admin mode passes 0, which bind treats as no user filter.
            GridView1.DataSource = bind(rec, admin ? 0 : UserInfo.UserID);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(rec);

        }
        //绑定数据
        private System.Data.DataTable bind(VirtualRecord record, int UserID)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;

                string sql = null;

                // Only a positive id adds a filter, so 0 or a negative id lists the whole table.
                if (UserID > 0)
                {
                    sql += swq.Data.And(sql)+ "UserID = @UserID";
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }

                // Rows with more errors come first, and ties stay in message id order.
                sql = "Select  * from wx_Sending " + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + " order by Errors desc,msgID asc";
                cmd.CommandText = sql;
                // Pager.accRecord gets the command on the open connection and must finish reading
                // before the using block closes it.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        //定时刷新
        protected void Timer1_Tick(object sender, EventArgs e)
        {
            Bind();
        }


        //全部删除
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Admin clears the whole queue; a media user clears only rows for their own UserID.
            if (admin)
                db.wx_Sending.DeleteSendingTran();
            else
                db.wx_Sending.DeleteSendingTran(UserInfo.UserID);

            // The cached entry under caPushWX is dropped after the delete, and the grid is rebound
            // at once so it shows the emptied queue.
            swq.Cache.RemoveCache("caPushWX");
            Bind();
        }

        //自动刷新
        protected void cbxAutoRefresh_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoRefresh.Checked)
            {
                Timer1.Enabled = true;
            }
            else
            {
                Timer1.Enabled = false;
            }
        }
    }
}
