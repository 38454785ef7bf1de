/*
 * Lists messages waiting in the Sending table, fifty per page, with an optional timed refresh. The
 * query is built in bind, which can filter by UserID; Bind passes 0, which adds no filter, so all
 * rows appear. Timer1 ticks rebind the list, and the checkbox turns the timer on or off. Clearing
 * the queue also drops the "caExistSMS" cache.
 */
namespace VELLEREN.Mobile.SMS {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.OleDb;// ADO.NET组件
    using VELLEREN.Mobile.User_Col;//Header控件

    public partial class sys_Sending : m.autoUserInfo {

        //警告：本页有可能会被数据库还原所覆盖！

        protected void Page_Load(object sender, EventArgs e) {
            CallPurview(Purviews.短信_短信用户_查看正在发送短信);
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaoliu;
            if (!IsPostBack) {
                Bind();
                // On first load the checkbox takes the timer's initial Enabled value, so the two
                // start in step.
                cbxAutoRefresh.Checked = (Timer1.Enabled);
            }
        }

        ////////////////////////////////

        private void Bind() {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 50;
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] == null ? "1" : Request.QueryString["page"]) - 1;
            vr.AllShow = true;
            vr.Mobile = swq.Mobile;

            repBlock.DataSource = bind(vr, 0);
            repBlock.DataBind();


            litPagerButton.Text = Pager.PagerButton(vr);
        }

        /// <summary>
        /// Bind
        /// </summary>
        private DataTable bind(VirtualRecord record, int UserID) {
            using (OleDbConnection cnn = new OleDbConnection(db.ConnectionString)) {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                string queryString = null; //查询条件字符串

                #region 查询条件
                // With UserID 0 or less no condition is added and queryString stays null, so the
                // where clause is left out entirely.
                if (UserID > 0) {
                    queryString += swq.Data.And(queryString) + "UserID = @UserID";
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }
                #endregion

                // Rows with the most Errors come first, then ascending smsID, so among equal error
                // counts the lowest id leads.
                queryString = @"Select  * from Sending " + (string.IsNullOrEmpty(queryString) ? "" : " where " + queryString) + " order by Errors desc,smsID asc";
                cmd.CommandText = queryString;

                #region 查询评估
                #endregion

                DataTable dtCate = Pager.accRecord(cmd, record);
                return dtCate;

            }
        }



        /// <summary>
        /// Each tick rebinds from the database using the current page query value.
        /// </summary>
        protected void Timer1_Tick(object sender, EventArgs e) {
            Bind();
        }

        protected void btnClear_Click(object sender, EventArgs e) {
            db.Sending.DeleteSendingTran();
            swq.Cache.RemoveCache("caExistSMS");
            Bind();
        }

        protected void cbxAutoRefresh_CheckedChanged(object sender, EventArgs e) {
            if (cbxAutoRefresh.Checked) {
                Timer1.Enabled = true;
            } else {
                Timer1.Enabled = false;
            }
        }

    }//class

}//namespace
