/*
 * Runs the follow-up page for one potential customer, chosen by the PotentialID query string.
 * Page_Load checks permissions and, on first load, fills the status and status-reason lists, then
 * binds the customer header (BindSubject) and a paged history of replies (Bind). btnSubmit_Click
 * validates the form, repeats the school-scoped permission check and passes a new record to
 * db.Potential.InsertReplyTran. The DataList handlers edit, update, cancel and delete records in
 * place, and the handlers that change the list rebind both Bind and BindSubject. Changing the
 * status narrows the reason list to that status and can prefill the next reply date.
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

using VELLEREN;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.ConsultManage
{
    /// <summary>
    /// UserInfo, CallPurview, CallPurviewGroup, IsPurview, VerifyPost, SetNowDateTime and
    /// GetNowDateTime are not declared here and are reached through the base class autoUserInfo.
    /// </summary>
    public class Reply : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected FormView fvSubject;
        protected DataList DataList1;
        protected Literal litPagerButton;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxContent;
        protected DropDownList ddlStatus;
        protected DropDownList ddlStatusReason;
        protected TextBox tbxNextReplyDate;
        protected Button btnSubmit;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the Advanced version type with swq.RewritePotentialForm set runs toRewritePage,
            // and it runs before any permission check or data binding.
            if (swq.VersionType == VersionType.Advanced)
            {
                if (swq.RewritePotentialForm)
                {
                    toRewritePage();
                }
            }

            // These checks run on every request, postbacks included; users without the reply
            // permission still see btnSubmit, but it is disabled.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问管理者_咨询回访查看);
            btnSubmit.Enabled = IsPurview(Purviews.客服_顾问管理者_回访咨询信息);

            swq.JScript.wpCalendar(); // 时间控件加入
            // On focus the next-reply-date box calls the client function showCalendar and returns
            // its result.
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Without the edit-date permission the entry-time box is disabled, and a disabled
            // TextBox keeps its text in view state, so btnSubmit_Click reads the value set on
            // first load.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
            if (!IsPostBack)
            {
                #region 插入数据
                // Both lists get a filler first item: a blank for reasons and Rs.Strings.请选择 for
                // statuses. btnSubmit_Click rejects status value "0" and treats reason value "0"
                // as no reason.
                this.ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), " ");
                ddlStatusReason.DataBind();
                this.ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                ddlStatus.DataBind();
                BindSubject();
                Bind();
                #endregion 
                // The current time is shown as text and also handed to SetNowDateTime; on submit
                // the posted text is turned back through GetNowDateTime.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
            }
        }
        
        /// <summary>
        /// Shows 20 replies per page and opens on the last page, which holds the newest replies
        /// because bind sorts by DateAndTime ascending. Pager.PagerButton is given the same
        /// VirtualRecord that bind passed to Pager.accRecord, and it is called after that.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
            record.CurrentPageDefalut = CurrentPageDefalut.Last;
			// int.Parse throws when PotentialID is missing or not numeric, whereas BindSubject
			// reads the same value through swq.Tools.GetInt.
			DataList1.DataSource = bind(record, int.Parse(Request.QueryString["PotentialID"]));
            DataList1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 根据查询条件组合sql语句绑定数据
        /// </summary>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record, int PotentialID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // The join keeps only replies for this potential customer and adds the customer's
                // SchoolID to each row; DataList1_ItemDataBound uses that SchoolID for the per-row
                // edit and delete permission checks.
                cmd.CommandText = "Select Potential.SchoolID,Reply.* from Potential,Reply where " +
                    "Potential.PotentialID = Reply.PotentialID and Reply.PotentialID = @PotentialID " +
                    "order by Reply.DateAndTime asc";
                // OleDb matches parameters by position, so this single parameter fills the only
                // placeholder in the query.
                cmd.Parameters.Add("@PotentialID", OleDbType.Integer).Value = PotentialID;

                // The connection opened above stays open until Pager.accRecord returns the table,
                // and the using block then disposes it.
                DataTable table = Pager.accRecord(cmd, record);

                return table;
            }
        }

        /// <summary>
        /// 潜在客户信息
        /// </summary>
        private void BindSubject()
        {
            // Rows[0] is read without a row-count check, so a PotentialID with no match throws
            // here.
            DataTable table = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
            ViewState["SchoolID"] = (int)table.Rows[0]["SchoolID"];
            string CustomerName = (string)table.Rows[0]["PotentialName"];
            // The page title is "回访-" followed by the customer's name.
            this.Title = "回访-" + CustomerName;

            fvSubject.DataSource = table;
            fvSubject.DataBind();

            // The school-scoped permission check runs after the header is bound and uses the
            // SchoolID of that same row.
            CallPurview(0, (int)table.Rows[0]["SchoolID"], null, Purviews.客服_顾问管理者_咨询信息查询);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            // Every check adds to message and none of them returns early, so several problems are
            // collected in one submit.
            if (tbxDateAndTime.Text.Trim() == "")
                message.Add(Rs.Messages.请输入日期);

            // 当策略原因无状态下或自定义原因时才需要填写具体内容
            if (int.Parse(ddlStatusReason.SelectedValue) == 0 && tbxContent.Text.Trim() == "")
                message.Add(Rs.Messages.请输入内容);

            // Status value "0" counts as no result chosen.
            if (ddlStatus.SelectedValue == "0")
                message.Add("请选择回访结果！");

            // 具体跟踪状态可设置是否必须填写下次回访日期
            if (swq.NextReplyDate)
            {
                // With swq.NextReplyDate on, a blank next date is allowed only for status "2" or
                // "3". For example, status "1" with a blank date adds the message, while status
                // "3" does not.
                if (tbxNextReplyDate.Text.Trim() == "" 
                    && ddlStatus.SelectedValue != "2" 
                    && ddlStatus.SelectedValue != "3")
                    message.Add("请填写下次回访日期！");
            }


            if (message.CallValidate())
            {
               
                VerifyPost();

                // Both values stay DBNull.Value when no reason is selected or reason "0" is
                // chosen, so the record gets null rather than 0.
                object StatusReasonID = DBNull.Value;
                object StatusReasonName = DBNull.Value;
                // 策略原因下拉框赋值
                if (this.ddlStatusReason.SelectedItem != null && this.ddlStatusReason.SelectedValue != "0")
                {
                    StatusReasonID = this.ddlStatusReason.SelectedValue;
                    StatusReasonName = this.ddlStatusReason.SelectedItem.Text;
                }

                // The customer row is read again and the permission check repeated at save time,
                // using the query-string PotentialID instead of any value from the first load.
                DataTable potentialTable = db.Potential.GetPotential(int.Parse(Request.QueryString["PotentialID"]));
                CallPurview(0, (int)potentialTable.Rows[0]["SchoolID"], null, Purviews.客服_顾问管理者_咨询信息查询);

                // When content is blank, the reason's text is saved as the content. Validation
                // allows blank content only when the reason is not "0", so reason "5" with an
                // empty box saves that reason's name. The next reply date is passed on as raw
                // text.
                db.Potential.InsertReplyTran(int.Parse(Request.QueryString["PotentialID"]),
                    GetNowDateTime(tbxDateAndTime.Text),
                    string.IsNullOrEmpty(tbxContent.Text.Trim()) ? ddlStatusReason.SelectedItem.Text : tbxContent.Text,
                    int.Parse(ddlStatus.SelectedItem.Value),
                    ddlStatus.SelectedItem.Text,
                    StatusReasonID,
                    StatusReasonName,
                    UserInfo.UserID,
                    UserInfo.TrueName, tbxNextReplyDate.Text);
              
                // After saving, the history and header are rebound and only the content box is
                // cleared; both date boxes keep their values.
                Bind();
                BindSubject();

                this.tbxContent.Text = "";
            }
        }



        protected void DataList1_EditCommand(object source, DataListCommandEventArgs e)
        {
            // Setting EditItemIndex and then rebinding is what renders this row with its edit
            // template.
            this.DataList1.EditItemIndex = e.Item.ItemIndex;
            this.Bind();
            this.BindSubject();
        }
        protected void DataList1_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // The row's entry in DataKeys is used as the ReplyID.
                int ReplyID = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
                bool flag = db.Potential.DeleteReplyTran(ReplyID);
                // On success the redirect to the same path and query loads the page afresh, which
                // also leaves any edit mode.
                if (flag) Response.Redirect(Request.Url.PathAndQuery);
            }
        }
        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            // An edit row disables its date box under the same permission rule as tbxDateAndTime.
            if (e.Item.ItemType == ListItemType.EditItem)
            {
                TextBox dtime = (TextBox)e.Item.FindControl("dtime");
                if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                {
                    dtime.Enabled = false;
                }
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int StatusID = (int)drv["StatusID"];
                object StatusReasonID = drv["StatusReasonID"];

               DropDownList ddlStatusReason = (DropDownList)e.Item.FindControl("ddlStatusReason");
                // The edit row's reason list is refilled from cache only when the stored StatusID
                // is above 0. In every case swq.Web.Selected is then called with the stored reason
                // id, which may be DBNull, and HistoryKeys.StatusReasonID.
                if (StatusID > 0) // 0为无状态
                {
                    ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), " ");
                    ddlStatusReason.DataBind();
                }
                swq.Web.Selected(ddlStatusReason, StatusReasonID, HistoryKeys.StatusReasonID);
            }
            else if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["SchoolID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];
                // Permissions are checked against each row's own SchoolID from the join in bind.
                // Without them the edit link is hidden, and the delete link is hidden with its
                // client-side click script cleared.
                bool ispurview = IsPurview(0, SchoolID, null, Purviews.客服_顾问管理者_咨询回访编辑);
                bool ispurview2 = IsPurview(0, SchoolID, null, Purviews.客服_顾问管理者_咨询回访删除);
                if (!ispurview)
                {
                    LinkButton lbnEdit = (LinkButton)e.Item.FindControl("lbnEdit");
                    lbnEdit.Visible = false;
                }
                if (!ispurview2)
                {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    lbnDelete.Visible = false;
                    lbnDelete.OnClientClick = "";
                }
            }
        }
        protected void DataList1_CancelCommand(object source, DataListCommandEventArgs e)
        {
            // An index of -1 leaves edit mode before the rebind.
            this.DataList1.EditItemIndex = -1;
            this.Bind();
            BindSubject();
        }
        protected void DataList1_UpdateCommand(object source, DataListCommandEventArgs e)
        {
            // The reply key comes from DataKeys, and the edited values come from controls inside
            // the edited item.
            int ReplyID = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
            

            DropDownList ddlStatus = (DropDownList)e.Item.FindControl("ddlStatus");
            DropDownList ddlStatusReason = (DropDownList)e.Item.FindControl("ddlStatusReason");
            TextBox tBody = (TextBox)e.Item.FindControl("tBody");
            TextBox dtime = (TextBox)e.Item.FindControl("dtime");


            // The reason is handled as in btnSubmit_Click: it stays null unless a reason other
            // than "0" is selected.
            object StatusReasonID = DBNull.Value;
            object StatusReasonName = DBNull.Value;
            // 策略原因下拉框赋值
            if (ddlStatusReason.SelectedItem != null && ddlStatusReason.SelectedValue != "0")
            {
                StatusReasonID = ddlStatusReason.SelectedValue;
                StatusReasonName = ddlStatusReason.SelectedItem.Text;
            }
            

            // The posted date text is passed on as typed, without GetNowDateTime.
            db.Potential.UpdateReplyTran(dtime.Text, tBody.Text, int.Parse(ddlStatus.SelectedItem.Value), ddlStatus.SelectedItem.Text,
                StatusReasonID, StatusReasonName, ReplyID);

            // Edit mode is cleared before rebinding, so the updated row renders as a normal item.
            this.DataList1.EditItemIndex = -1;
            this.Bind();
            BindSubject();
        }

        protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing changes when the selection returns to "0", so the previous reasons and date
            // stay in place.
            if (ddlStatus.SelectedItem != null && ddlStatus.SelectedValue != "0")
            {
                // The status value is parsed to an int before it goes into the filter text, and
                // the filter keeps status rows 0 and the chosen one.
                DataTable StatusTable = swq.Cache.Fill(swq.Cache.GetStatus(), string.Format(" StatusID in (0,{0}) ", int.Parse(ddlStatus.SelectedValue)),"");
                if (StatusTable != null && StatusTable.Rows.Count > 0)
                {
                    // NextReplyDays comes from the first filtered row and defaults to 0. For
                    // example, 7 sets the box to the date seven days from today after
                    // GetClearTimeZone, and 0 clears the box.
                    int NextReplyDays = swq.Data.GetInt32(StatusTable.Rows[0]["NextReplyDays"], 0);
                    if (NextReplyDays > 0)
                    {
                        tbxNextReplyDate.Text = swq.Tools.GetClearTimeZone(DateTime.Now.AddDays(NextReplyDays).Date).ToString();
                    }
                    else
                    {
                        tbxNextReplyDate.Text = "";
                    }
                }
                // The reason list is rebuilt with reasons whose StatusID is 0 or the chosen
                // status, with a blank first item.
                this.ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), string.Format(" StatusID in (0,{0}) ",
                    int.Parse(this.ddlStatus.SelectedValue)), " ");
                ddlStatusReason.DataBind();
            }
        }
        protected void ddlStatus2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handles the status list inside an edit row. It uses the sender rather than the
            // page field, and finds the matching reason list through the sender's Parent
            // container.
            DropDownList ddlStatus = (DropDownList)sender;
            DropDownList ddlStatusReason = (DropDownList)ddlStatus.Parent.FindControl("ddlStatusReason");
            if (ddlStatus.SelectedItem != null && ddlStatus.SelectedValue != "0")
            {
                ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), string.Format(" StatusID in (0,{0}) ",
                    int.Parse(ddlStatus.SelectedValue)), " ");
                ddlStatusReason.DataBind();
            }
        }
    }
}
