/*
 * Lets a permitted user list event SMS templates and edit each one's content and lock state in
 * place. The repeater path keeps the row being edited in the `id` property, stored in ViewState.
 * The `repBlock_ItemCommand` handler changes `id`, and its closing `Bind` makes
 * `repBlock_ItemDataBound` switch each row between its view panel and its edit panel. Saves pass
 * two content checks first. A successful save then writes the change, removes the `caSendEvent`
 * cache entry and adds an update log entry. The GridView handlers repeat the same edit flow using
 * `EditIndex` and read cells by position.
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

    public partial class sys_SendEvent : m.autoUserInfo {
        //警告：本页有可能会被数据库还原所覆盖！

        protected void Page_Load(object sender, EventArgs e) {
            // The permission check runs on every request, postbacks included, before any data is
            // bound.
            CallPurview(Purviews.短信_短信管理员_短信事件设置);
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaoliu;
            // The first load binds here; on postbacks the handlers rebind after changing `id`, so
            // panels reflect the new state.
            if (!IsPostBack) {
                Bind();
            }
        }

        ////////////////////////////////

        private void Bind() {
            repBlock.DataSource = db.SendEvent.GetSendEvent();
            repBlock.DataBind();
        }

        //修改数据开始
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e) {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
            // The row is fetched after `Bind`, by `EditIndex`; `Cells[3].Controls[1]` assumes the
            // content TextBox is the second control in the fourth cell, and `CheckLen` ties it to
            // the element `msg2`.
            GridViewRow row = GridView1.Rows[GridView1.EditIndex];
            swq.JScript.CheckLen((TextBox)row.Cells[3].Controls[1], "msg2");
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e) {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            int SendEventID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            string Content = ((TextBox)row.Cells[3].Controls[1]).Text.Trim();

            // Both checks run and add their messages before validation, so one failed save can
            // report both problems together.
            Message msg = new Message(true);
            string s1 = swq.Tools.SMSIllegalChars(Content);
            if (!string.IsNullOrEmpty(s1)) {
                msg.Add("内容中有禁用词语：" + s1);
            }
            // The event ID is passed along with the text, so this check can apply per-event rules.
            string s2 = swq.Tools.SMSEventIllegalChars(Content, SendEventID);
            if (!string.IsNullOrEmpty(s2)) {
                msg.Add("事件短信请不要包含任何营销内容。");
            }

            // Nothing is written while any message is queued.
            if (msg.CallValidate()) {
                // Arguments are taken by position: the name from cell 1, the trimmed content, the
                // lock state parsed from the dropdown value, and `MinAmount` from cell 4 via
                // `GetInt`.
                bool b = db.SendEvent.UpdateSendEventTran(
                ((TextBox)row.Cells[1].Controls[0]).Text,
                Content,
                int.Parse(ddlLockState.SelectedItem.Value),
                swq.Tools.GetInt(((TextBox)row.Cells[4].Controls[0]).Text),
SendEventID);

                // Edit mode is left, the cache entry dropped and the log written only when the
                // update reports success.
                if (b) {
                    GridView1.EditIndex = -1;
                    swq.Cache.RemoveCache("caSendEvent");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
        }


        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e) {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }

        //修改结束

        #region 属性：对象ID
        public int id {
            get {
                // An absent value yields -1, the same value the Cancel, Update and Delete commands
                // assign to leave edit mode.
                return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]);
            }
            set {
                ViewState["id"] = value;
            }
        }
        #endregion

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e) {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
                DataRowView rv = (DataRowView)e.Item.DataItem;
                string SendEventID = rv["SendEventID"].ToString();
                // Ids are compared as strings; for example, `id` 7 puts the row whose SendEventID
                // is 7 into `plEdit` and the rest into `plItem`.
                if (SendEventID != id.ToString()) {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                } else {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e) {
            if (e.CommandName == "Edit") {
                // Only the ID is stored here; the visible switch to the edit panel happens when
                // `Bind` runs at the end of this handler.
                id = int.Parse(e.CommandArgument.ToString());
                TextBox tbxContent = ((TextBox)e.Item.FindControl("tbxContent"));
                swq.JScript.CheckLen(tbxContent, "msg2");
            } else if (e.CommandName == "Cancel") {
                id = -1;
            } else if (e.CommandName == "Update") {
                int SendEventID = Convert.ToInt32(e.CommandArgument);
                Label labSendEventName = ((Label)e.Item.FindControl("labSendEventName"));
                TextBox tbxContent = ((TextBox)e.Item.FindControl("tbxContent"));
                DropDownList ddlLockState = ((DropDownList)e.Item.FindControl("ddlLockState"));

                Message msg = new Message(true);
                string s1 = swq.Tools.SMSIllegalChars(tbxContent.Text);
                if (!string.IsNullOrEmpty(s1)) {
                    msg.Add("内容中有禁用词语：" + s1);
                }
                string s2 = swq.Tools.SMSEventIllegalChars(tbxContent.Text, SendEventID);
                if (!string.IsNullOrEmpty(s2)) {
                    msg.Add("事件短信请不要包含任何营销内容。");
                }

                if (msg.CallValidate()) {
                    // The name comes from a label, so it is not edited in this path; `MinAmount`
                    // is re-read from the stored row, so its current value is written back
                    // unchanged.
                    bool b = db.SendEvent.UpdateSendEventTran(
SendEventName: labSendEventName.Text,
Content: tbxContent.Text,
LockState: int.Parse(ddlLockState.SelectedItem.Value),
MinAmount: swq.Data.GetInt32(db.GetValue("SendEvent", "MinAmount", "SendEventID", SendEventID)),
SendEventID: SendEventID);

                    if (b) {
                        swq.Cache.RemoveCache("caSendEvent");
                        swq.Web.InsertSysLog(UserEvent.Update);
                    }
                }
                // This reset happens whatever the validation or save result, so the row leaves
                // edit mode even when messages were shown.
                id = -1;
            } else if (e.CommandName == "Delete") {
                int smsID = Convert.ToInt32(e.CommandArgument);
                db.SendLog.DeleteSendLogTran(smsID);
                swq.Web.InsertSysLog(UserEvent.Delete);
                id = -1;
            }
            // A single rebind after every command, unrecognised ones included, applies the new
            // `id` to all panels.
            Bind();
        }





    }//class

}//namespace
