/*
 * Pages through received SMS messages, deletes one or all of them, and downloads new messages from
 * an SMS web service. `Bind` builds a `VirtualRecord` from the `page` query string. It passes that
 * record, along with a union query, to `Pager.accRecord`, then renders the pager buttons. The
 * download stores each returned message and collects its SMSID, then calls `ReadAfter` with the
 * collected IDs. If an exception occurs, it retries that call with whatever IDs were stored before
 * the failure. Each handler ends by rebinding the list.
 */
namespace VELLEREN.Mobile.SMS {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data.OleDb;// ADO.NET组件

    public partial class sys_SmsReceive : m.autoUserInfo {
        //警告：本页有可能会被数据库还原所覆盖！

        protected void Page_Load(object sender, EventArgs e) {
            CallPurview(Purviews.媒体_媒体管理员_手机短信管理);
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaoliu;

            swq.JScript.regWin();//选择窗口小图标
            if (!IsPostBack) {
                Bind();
            }
            // This check runs on every request after binding, so receive mode 0 keeps the download
            // button disabled on postbacks too.
            if (swq.smsReceiveMode == 0) btnDownSMS.Enabled = false;
        }

        ////////////////////////////////

        private void Bind() {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The URL page is 1-based: `page=3` gives index 2, and a missing value gives 0; a
            // non-numeric value makes `int.Parse` throw.
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] == null ? "1" : Request.QueryString["page"]) - 1;
            vr.AllShow = true;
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
                // Rows with UserID 0 or null get a fixed display name, while the rest take
                // TrueName from Users through the join. A row whose UserID matches no user appears
                // in neither branch. `Union` drops duplicate rows, and the result is sorted newest
                // first by RepTime.
                cmd.CommandText = @"
                Select * from
                (Select SmsReceive.*,'系统' as TrueName from SmsReceive where SmsReceive.UserID = 0 or SmsReceive.UserID is null
                Union 
                Select SmsReceive.*,Users.TrueName from SmsReceive,Users where SmsReceive.UserID = Users.UserID)
                as tb
                order by RepTime desc";

                #region 查询评估
                #endregion

                // The command is run while the connection is still open; it is disposed when the
                // `using` block ends.
                DataTable dtCate = Pager.accRecord(cmd, record);
                return dtCate;
            }
        }


        /// <summary>
        /// GridView1_RowDataBound
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
                DataRowView rv = (DataRowView)e.Row.DataItem;

            }
        }


        /// <summary>
        /// GridView1_RowDeleting 事件
        /// 功能：删除
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e) {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.SMSReceive.DeleteSmsReceiveTran(id);//删除
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }


        protected void btnDownSMS_Click(object sender, EventArgs e) {
            labMsg.Text = "";
            StringID ids = new StringID();
            try {
                //以网口短信猫接收
                if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2)) {
                    // Mode 1 needs a URL, account and password; if any is empty the handler
                    // returns early and skips the final `Bind`.
                    if (swq.smsSendMode == 1) {
                        if (string.IsNullOrEmpty(swq.smsServiceUrl)) return;
                        if (string.IsNullOrEmpty(swq.smsAccount)) return;
                        if (string.IsNullOrEmpty(swq.smsPassword)) return;
                    }

                    smsInterface.sms sms = new smsInterface.sms();
                    // In mode 2 the proxy keeps its default Url.
                    if (swq.smsSendMode == 1) {
                        sms.Url = swq.smsServiceUrl;
                    }
                    DataTable dt = sms.Reading(swq.smsAccount, swq.smsPassword, 0, 0);
                    if (dt != null && dt.Rows.Count > 0) {
                        foreach (DataRow dr in dt.Rows) {
                            // The `(int)` unboxing casts need these columns to hold `int` values;
                            // anything else throws and control moves to the catch block.
                            db.SMSReceive.InsertSmsReceiveTran(
                                dr["strMobile"].ToString(),
                                dr["Msg"].ToString(),
                                dr["RepTime"].ToString(),
                                (int)dr["ClientID"],
                                (int)dr["UserID"]);
                            // An ID is added only after its insert returns, so `ids` holds exactly
                            // the messages already stored.
                            ids.Items.Add((int)dr["SMSID"]);
                        }
                    }
                    // This call is made even when `ids` is empty.
                    sms.ReadAfter(swq.smsAccount, swq.smsPassword, ids.Ids);
                    sms.Dispose();
                    labMsg.Text = "成功下载" + ids.Items.Count + "条短信。";
                }
            } catch (Exception ex) {
                // The count tells a failure before any message was stored apart from a partial
                // download.
                if (ids.Items.Count == 0) {
                    labMsg.Text = "发生异常：" + ex.Message;
                } else {
                    labMsg.Text = "成功下载" + ids.Items.Count + "条短信时，发生异常：" + ex.Message;
                }
                // The stored IDs are sent to `ReadAfter` again; errors from this attempt are
                // swallowed so the first exception message stays on the label.
                try {
                    smsInterface.sms sms = new smsInterface.sms();
                    sms.Url = swq.smsServiceUrl;
                    sms.ReadAfter(swq.smsAccount, swq.smsPassword, ids.Ids);
                    sms.Dispose();
                } catch {
                }
            }
            Bind();
        }

        protected void btnClear_Click(object sender, EventArgs e) {
            db.SMSReceive.DeleteSmsReceivesTran();
            Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e) {
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e) {
            // This handler deletes a single message like `GridView1_RowDeleting` does, rebinding
            // before writing the log entry.
            if (e.CommandName == "Delete") {
                int id = Convert.ToInt32(e.CommandArgument);
                db.SMSReceive.DeleteSmsReceiveTran(id);
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
    }//class

}//namespace
