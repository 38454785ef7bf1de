/*
 * Lists the signed-in user's SendLog rows whose Result is 0, twenty per page and newest smsID
 * first. The user can delete one row or all of them, or requeue one row or all of them. Each
 * handler makes its db call first and then calls Bind, which rebuilds the current page from the
 * page query-string value. Both requeue paths also drop the "caExistSMS" cache entry and write a
 * system log line that names the user.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.smsInterface;
using System.Data.OleDb;

namespace VELLEREN.SMS
{
    public class Failure : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Button btnClear;
        protected System.Web.UI.WebControls.Button btnRetry;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The purview check runs on every request, postbacks included, before anything is
            // bound.
            CallPurview(Purviews.短信_短信用户_查看发送失败的短信);
            if (!IsPostBack)
            {
                // On postbacks the grid is not rebound here; each event handler calls Bind itself
                // after its change.
                Bind();
            }

        }
        #region 行删除
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // DataKeys turns the clicked row index into that row's key value, which is converted
            // to the int ID that DeleteSendLogTran takes.
            int ID = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.SendLog.DeleteSendLogTran(ID);
            Bind();
        }
        #endregion

        #region 加载数据
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page value is 1-based and defaults to 1, so ?page=3 gives CurrentPageIndex 2; a
            // non-numeric value makes int.Parse throw.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = false;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            // The pager markup is built from the same record object after bind has passed it to
            // Pager.accRecord.
            litPagerButton.Text = Pager.PagerButton(record);
        }


        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                cm.CommandText = "Select  * from SendLog where Result = 0 and UserID=" + UserInfo.UserID + " order by smsID desc";

                // The connection closes when the using block ends, so the table returned by
                // Pager.accRecord must already hold its rows.
                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }
        #endregion

        #region 数据绑定时
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
        #endregion
        #region 清空
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Passes 0 and the user's ID, the same pair of values the list query filters on, then
            // rebinds.
            db.SendLog.DeleteSendLogsTran(0, UserInfo.UserID);
            Bind();
        }
        #endregion


        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Re")
            {
                // CommandArgument holds the row's ID as text; Convert.ToInt32 throws if it is not
                // numeric.
                db.SendLog.RetryTran(Convert.ToInt32(e.CommandArgument));
                // "caExistSMS" is dropped after every requeue, here, in btnRetry_Click, and after
                // queuing in SendHighToStudent.
                swq.Cache.RemoveCache("caExistSMS");
                Bind();
                swq.Web.InsertSysLog(string.Format("员工{0}，激活一条失败短信。", UserInfo.TrueName), UserEvent.Update);
            }
        }
        protected void btnRetry_Click(object sender, System.EventArgs e)
        {
            // Batch form of the single requeue, keyed like btnClear_Click on 0 and the user's ID.
            db.SendLog.RetrysTran(0, UserInfo.UserID);
            swq.Cache.RemoveCache("caExistSMS");
            Bind();
            swq.Web.InsertSysLog(string.Format("员工{0}，批量激活失败短信。", UserInfo.TrueName), UserEvent.Update);
        }
    }
}
