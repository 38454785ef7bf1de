/*
 * Shows one potential student's summary and reply history, and records new replies for it. On the
 * first request Page_Load fills the status lists, then BindSubject binds the summary and enforces
 * reply permission, and Bind loads the paged reply list. Submitting validates the input, runs
 * BindSubject again so permission is rechecked right before the insert, writes the reply and
 * rebinds. In-place edit, update, cancel and delete of replies go through the DataList handlers;
 * each rebind also repeats BindSubject. BindSubject stores SchoolID and IsPublic in view state and
 * reads the session marker that can let a reply link skip the permission chain.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Consultant
{
    public partial class Reply : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            VersionType versionType = swq.VersionType;

            // Only the Advanced edition with RewritePotentialForm set goes to toRewritePage. Every
            // other edition continues on this page.
            switch (versionType)
            {
                case VersionType.Simple:
                    break;
                case VersionType.Standard:
                    break;
                case VersionType.Advanced:
                    //重定向
                    if (RewritePotentialForm)
                    {
                        toRewritePage();
                    }
                    break;
                case VersionType.Enterprise:
                    break;
                case VersionType.Vip:
                    break;
                default:
                    break;
            }

            CallPurviewGroup(PurviewGroup.咨询报名权限);

            JScript.wpCalendar();
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), " ");
                ddlStatusReason.DataBind();
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                ddlStatus.DataBind();
                BindSubject();
                Bind();
                // Seeds the entry time with the current time and passes the same text to
                // SetNowDateTime. On submit, GetNowDateTime turns the box text back into the
                // stored time.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
            }

            // Runs on every request, so the date box stays locked on postbacks for users without
            // the permission.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // Replies are read in ascending DateAndTime order and paging opens on the last page,
            // so the latest replies show first. PotentialID must be an integer in the URL.
            record.CurrentPageDefalut = CurrentPageDefalut.Last;
            DataList1.DataSource = bind(record, int.Parse(Request.QueryString["PotentialID"]));
            DataList1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int PotentialID)
        {
            // The query is parameterized, and the connection is disposed once Pager.accRecord has
            // filled and returned the page.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = "Select * from Reply where PotentialID = @PotentialID order by DateAndTime asc";
                cmd.Parameters.Add("@PotentialID", OleDbType.Integer).Value = PotentialID;
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        private void BindSubject()
        {
            // Assumes the PotentialID exists: Rows[0] throws when the query returns no row.
            DataTable dt = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
            ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];
            ViewState["IsPublic"] = swq.Tools.GetInt(dt.Rows[0]["IsPublic"]);

            string rName = (string)dt.Rows[0]["PotentialName"];
            Title = "回访-" + rName;
            fvSubject.DataSource = dt;
            fvSubject.DataBind();
            HyperLink hlkEdit = (HyperLink)fvSubject.FindControl("hlkEdit");

            // The school is checked only for staff limited to one school; otherwise 0 is passed.
            int recordSchoolID = 0;
            if (ConsultantAcrossSchool == false)
            {
                recordSchoolID = (int)dt.Rows[0]["SchoolID"];
            }
            bool visualEdit = IsPurview((int)dt.Rows[0]["UserID"], recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员编辑);
            if (!visualEdit)
            {
                hlkEdit.Visible = false;
            }

            //如果不是本人的数据，要为其添加回访权限
            bool IsEdit = true;
            // For public records (IsPublic not 0), and in modes other than 1, reply permission is
            // checked with owner 0, that is without tying it to the record's owner. Only private
            // records in mode 1 are checked against their actual owner.
            if ((int)ViewState["IsPublic"] != 0)
            {
                IsEdit = IsPurview(0, recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员回访);
            }
            else
            {
                if (PotentialMode == 1)
                {
                    IsEdit = IsPurview((int)dt.Rows[0]["UserID"], recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员回访);
                }
                else
                {
                    IsEdit = IsPurview(0, recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员回访);
                }
            }

            /* 回访链接跳转（修改跳转链接中带PotentialID）
             * 客服主页-潜在回访之延期未回访或当日需回访，通过链接（如：“潜在学员回访ThreeDays?UserID=1”）跳转至潜在回访时，因该类链接中带“UserID”而不进行链接访问权限处理
             * 从而客服点回访后，提交时产生“无操作权限”错误，故在此进行跳转链接PotentialID相关权限处理
             * . 调用此链接时，需要对此链接进行标记（如：回访链接location.href为“Reply.aspx?PotentialID=5553613&geturl=Default.aspx”，回访链接中被标记为“PotentialID=5553613”）
             * . 然后判断标记的Session（相关Session的命名为："tempPotentialID" + Partition）
             * . 有标记直接通过，无标记走标准的权限链
             */
            if (Session["tempPotentialID" + Partition] != null)
            {
                // A session value that is not a StringID leaves an empty set, so the normal check
                // still applies. Only an ID found in the marker skips CallPurview.
                StringID sid = new StringID();
                if (Session["tempPotentialID" + Partition] is StringID)
                {
                    sid = (StringID)Session["tempPotentialID" + Partition];
                }
                if (!sid.Items.Contains(swq.Tools.GetInt(Request.QueryString["PotentialID"])))
                {
                    if (IsEdit == false) CallPurview((int)dt.Rows[0]["UserID"], recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员回访);
                }
            }
            else
            {
                // With no session marker, CallPurview enforces the reply permission whenever the
                // check above failed.
                if (IsEdit == false) CallPurview((int)dt.Rows[0]["UserID"], recordSchoolID, dt.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员回访);
            }
        }

        /// <summary>
        /// “确定”按钮
        /// </summary>
        /// <param name="sender">发件者</param>
        /// <param name="e">参数</param>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Collects every validation message first. Nothing is written unless CallValidate
            // passes.
            Message message = new Message();

            if (tbxDateAndTime.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入日期);
            }

            // Content may be empty only when a status reason is chosen; the reason text is then
            // stored as the content.
            if (int.Parse(ddlStatusReason.SelectedValue) == 0 && tbxContent.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入内容);
            }

            if (ddlStatus.SelectedValue == "0")
            {
                message.Add("请选择回访结果！");
            }

            // When the NextReplyDate setting is on, the next date is required except for statuses
            // 2 and 3.
            if (NextReplyDate && ddlStatus.SelectedValue != "2" && ddlStatus.SelectedValue != "3")
            {
                if (tbxNextReplyDate.Text.Trim() == "")
                {
                    message.Add("请填写下次回访日期！");
                }
            }

            if (message.CallValidate())
            {
                // BindSubject runs again here so the reply permission is checked right before the
                // insert, not only when the page was first shown.
                VerifyPost();
                // 写入前按这条潜在学员再查一次回访权限（BindSubject 中）
                BindSubject();
                object StatusReasonID = Convert.DBNull;
                object StatusReasonValue = Convert.DBNull;
                // A reason of "0" or no selection stores DBNull for both the reason ID and the
                // reason text.
                if (ddlStatusReason.SelectedItem != null && ddlStatusReason.SelectedValue != "0")
                {
                    StatusReasonID = ddlStatusReason.SelectedValue;
                    StatusReasonValue = ddlStatusReason.SelectedItem.Text;
                }
                // The next reply date is passed as the raw box text, which may be empty.
                db.Potential.InsertReplyTran(int.Parse(Request.QueryString["PotentialID"]), GetNowDateTime(tbxDateAndTime.Text),
                    string.IsNullOrEmpty(tbxContent.Text.Trim()) ? ddlStatusReason.SelectedItem.Text : tbxContent.Text,
                    int.Parse(ddlStatus.SelectedItem.Value), ddlStatus.SelectedItem.Text, StatusReasonID, StatusReasonValue,
                    UserInfo.UserID, UserInfo.TrueName, tbxNextReplyDate.Text);
                // Rebinds the list and the summary, which may reflect the new status, and clears
                // the content box for the next entry.
                Bind();
                BindSubject();
                tbxContent.Text = "";
            }
        }

        /// <summary>
        /// 编辑命令时
        /// </summary>
        /// <param name="source">发件者</param>
        /// <param name="e">参数</param>
        protected void DataList1_EditCommand(object source, DataListCommandEventArgs e)
        {
            // Setting EditItemIndex only takes effect on rebind. BindSubject also rechecks
            // permission for this postback.
            DataList1.EditItemIndex = e.Item.ItemIndex;
            Bind();
            BindSubject();
        }
        /// <summary>
        /// 命令时
        /// </summary>
        /// <param name="source">发件者</param>
        /// <param name="e">事件参数</param>
        protected void DataList1_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                //获得ReplyID
                int ReplyID = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
                // On success the page reloads at the same URL. On failure it stays unchanged.
                bool ret = db.Potential.DeleteReplyTran(ReplyID);
                if (ret)
                {
                    Response.Redirect(Request.Url.PathAndQuery);
                }
            }
        }

        /// <summary>
        /// 各成员绑定数据时
        /// </summary>
        /// <param name="sender">发件者</param>
        /// <param name="e">参数</param>
        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            // In edit mode the date box follows the same date-edit permission as the page. The
            // reason list is filled only when the stored status is above 0, and the stored reason
            // is then preselected by HistoryKeys.StatusReasonID.
            if (e.Item.ItemType == ListItemType.EditItem)
            {
                TextBox dtime = (TextBox)e.Item.FindControl("dtime");
                if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                {
                    dtime.Enabled = false;
                }

                DataRowView drv = (DataRowView)e.Item.DataItem;
                int selStatusID = (int)drv["StatusID"];
                object selReasonID = drv["StatusReasonID"];
                DropDownList ddlReason = (DropDownList)e.Item.FindControl("ddlStatusReason");
                if (selStatusID > 0)
                {
                    ddlReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), " ");
                    ddlReason.DataBind();
                }
                swq.Web.Selected(ddlReason, selReasonID, HistoryKeys.StatusReasonID);
            }

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int recordUserID = (int)drv["UserID"];
                DateTime recordTime = (DateTime)drv["InsertTime"];
                // Rights are checked against the reply's owner and insert time with school 0. Each
                // button is hidden on its own, and the delete confirm script is cleared as well.
                bool visualEdit = IsPurview(recordUserID, 0, recordTime, Purviews.客服_顾问_潜在回访编辑);
                bool visualDel = IsPurview(recordUserID, 0, recordTime, Purviews.客服_顾问_潜在回访删除);

                if (!visualEdit)
                {
                    LinkButton lbnEdit = (LinkButton)e.Item.FindControl("lbnEdit");
                    lbnEdit.Visible = false;
                }
                if (!visualDel)
                {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    lbnDelete.Visible = false;
                    lbnDelete.OnClientClick = "";
                }
            }
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        /// <param name="source">发件者</param>
        /// <param name="e">参数</param>
        protected void DataList1_CancelCommand(object source, DataListCommandEventArgs e)
        {
            // Setting the index to -1 leaves edit mode. The list is rebound so the row renders in
            // read-only form again.
            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }

        /// <summary>
        /// 更新时
        /// </summary>
        /// <param name="source">发件者</param>
        /// <param name="e">参数</param>
        protected void DataList1_UpdateCommand(object source, DataListCommandEventArgs e)
        {
            // The controls are looked up inside the edited item, not on the page. This local
            // ddlStatus hides the page-level list.
            DropDownList ddlStatus = (DropDownList)e.Item.FindControl("ddlStatus");
            DropDownList ddlReason = (DropDownList)e.Item.FindControl("ddlStatusReason");
            TextBox tBody = (TextBox)e.Item.FindControl("tBody");
            TextBox dtime = (TextBox)e.Item.FindControl("dtime");
            //获得ReplyID
            int ReplyID = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);

            object StatusReasonID = Convert.DBNull;
            object StatusReasonValue = Convert.DBNull;
            // As on submit, no reason or reason "0" stores DBNull for both fields.
            if (ddlReason.SelectedItem != null && ddlReason.SelectedValue != "0")
            {
                StatusReasonID = ddlReason.SelectedValue;
                StatusReasonValue = ddlReason.SelectedItem.Text;
            }
            db.Potential.UpdateReplyTran(dtime.Text, tBody.Text, int.Parse(ddlStatus.SelectedItem.Value), ddlStatus.SelectedItem.Text,
                        StatusReasonID, StatusReasonValue, ReplyID);
            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }

        protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Status "0" is the "please select" entry, so nothing is changed for it.
            if (ddlStatus.SelectedItem != null && ddlStatus.SelectedValue != "0")
            {
                //设置默认日期
                DataTable dt = swq.Cache.Fill(swq.Cache.GetStatus(), 
                    string.Format(" StatusID in (0,{0}) ", int.Parse(ddlStatus.SelectedValue)), "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    int nextReplyDays = swq.Data.GetInt32(dt.Rows[0]["NextReplyDays"], 0);
                    if (nextReplyDays > 0)
                    {
                        tbxNextReplyDate.Text = swq.Tools.GetClearTimeZone(DateTime.Now.AddDays(nextReplyDays).Date).ToString();
                    }
                    else
                    {
                        tbxNextReplyDate.Text = "";
                    }
                }

                //设置结果原因下拉框
                ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), 
                    string.Format(" StatusID in (0,{0}) ", int.Parse(ddlStatus.SelectedValue)), " ");
                ddlStatusReason.DataBind();
            }
        }
        protected void ddlStatus2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In the edited row the reason list sits next to the status list, so it is found
            // through the sender's parent, not the page.
            DropDownList ddlStatus2 = (DropDownList)sender;
            DropDownList ddlStatusReason = (DropDownList)ddlStatus2.Parent.FindControl("ddlStatusReason");
            if (ddlStatus2.SelectedItem != null && ddlStatus2.SelectedValue != "0")
            {
                ddlStatusReason.DataSource = swq.Cache.Fill(swq.Cache.GetStatusReason(), 
                    string.Format(" StatusID in (0,{0}) ", int.Parse(ddlStatus2.SelectedValue)), " ");
                ddlStatusReason.DataBind();
            }
        }
    }
}
