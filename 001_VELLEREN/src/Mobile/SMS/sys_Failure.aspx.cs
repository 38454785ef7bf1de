/*
 * Lists SendLog rows whose Result is 0, twenty per page and newest smsID first. An authorised user
 * can delete these rows or requeue them, either one at a time or all at once. Each action changes
 * the database first and then rebinds the repeater, so the page always shows the table after the
 * change. Requeueing also drops the "caExistSMS" cache entry and writes a system log line with the
 * user's TrueName.
 */
namespace VELLEREN.Mobile.SMS {
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using VELLEREN.Mobile.User_Col;//Header控件

    public partial class sys_Failure : m.autoUserInfo {

        //警告：本页有可能会被数据库还原所覆盖！

        protected void Page_Load(object sender, EventArgs e) {
            // The permission check runs first on every request, postbacks included.
            CallPurview(Purviews.短信_短信管理员_查看发送失败的短信);
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaoliu;
            if (!IsPostBack) {
                Bind();
            }
        }

        ////////////////////////////////

        private void Bind() {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The query value is one-based and CurrentPageIndex is zero-based: ?page=3 gives index
            // 2, and a missing value gives 0. A non-numeric value makes int.Parse throw.
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] == null ? "1" : Request.QueryString["page"]) - 1;
            vr.AllShow = false;
            vr.Mobile = swq.Mobile;

            repBlock.DataSource = bind(vr);
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(vr);
        }

        /// <summary>
        /// Bind
        /// </summary>
        private DataTable bind(VirtualRecord record) {
            using (OleDbConnection cnn = new OleDbConnection(db.ConnectionString)) {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                cmd.CommandText = @"Select  * from SendLog where Result = 0 order by smsID desc";

                #region 查询评估
                #endregion

                // Pager.accRecord runs the command with the paging settings in record while the
                // using block keeps the connection open.
                DataTable dtCate = Pager.accRecord(cmd, record);
                return dtCate;

            }
        }

        protected void btnClear_Click(object sender, EventArgs e) {
            // The argument 0 matches the Result = 0 filter this page lists; sys_Success passes 1
            // for its own list.
            db.SendLog.DeleteSendLogsTran(0);
            Bind();
        }

        protected void btnRetry_Click(object sender, EventArgs e) {
            db.SendLog.RetrysTran(0);
            // The same key is cleared by every action in these pages that requeues failed messages
            // or empties the Sending table.
            swq.Cache.RemoveCache("caExistSMS");
            Bind();
            swq.Web.InsertSysLog(string.Format("员工{0}，批量激活失败短信。", UserInfo.TrueName), UserEvent.Update);
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e) {
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e) {
            if (e.CommandName == "Delete") {
                int id = Convert.ToInt32(e.CommandArgument);
                db.SendLog.DeleteSendLogTran(id);
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
            if (e.CommandName == "Re") {
                db.SendLog.RetryTran(Convert.ToInt32(e.CommandArgument));
                swq.Cache.RemoveCache("caExistSMS");
                Bind();
                swq.Web.InsertSysLog(string.Format("员工{0}，激活一条失败短信。", UserInfo.TrueName), UserEvent.Update);
            }
        }
    }//class

}//namespace
