/*
 * Shows a pageable list of payment records on a mobile page and lets the user edit or delete one
 * row in place. Page_Load checks permissions and binds on the first request, and Bind pulls one
 * page of 20 rows filtered by the user's school and by the PaymentID query string. Searching
 * redirects with that ID, and repeater commands change the ViewState id, apply an update or
 * delete, then rebind. During binding, id picks the row whose edit panel opens, and PaymentTypeID,
 * LockState and permissions decide which controls stay usable.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Finance
{
    public partial class Payments : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission checks run on every request, postbacks included, before any binding
            // happens.
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_学员充值管理);
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.caiwu;

            // On postbacks the repeater is not bound here because repBlock_ItemCommand calls Bind
            // itself after it has changed the edit state or the data.
            if (!this.IsPostBack)
            {
                this.Bind();
            }
        }


        void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // The same record object goes to Pager.accRecord and then to Pager.PagerButton, so the
            // pager buttons describe the same page that was loaded.
            record.PageSize = 20;
            record.AllShow = false;
            record.Mobile = true;
            // 用已传进来的参数给控件赋值
            this.repBlock.DataSource = bind(record, UserInfo.SchoolID, swq.Tools.GetInt(Request.QueryString["PaymentID"]));
            this.repBlock.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);  //显示翻页按纽
        }


        DataTable bind(VirtualRecord record, int PostSchoolID, int PaymentID)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.Connection = conn;
                string CommandText = null;
                // A SchoolID of zero or less adds no school condition, so every school's payments
                // are listed; when both filters apply, swq.Data.And joins them onto the text built
                // so far.
                if (PostSchoolID > 0)
                {
                    CommandText += swq.Data.And(CommandText) + "Payment.PostSchoolID = @PostSchoolID";
                    // OleDb matches parameters by position, not name, so each parameter is added
                    // right after its placeholder to keep the values in the same order as the SQL
                    // text.
                    cmd.Parameters.Add("@PostSchoolID", System.Data.OleDb.OleDbType.Integer).Value = PostSchoolID;
                }

                if (PaymentID > 0)
                {
                    CommandText += swq.Data.And(CommandText) + "Payment.PaymentID=@PaymentID";
                    cmd.Parameters.Add("@PaymentID", System.Data.OleDb.OleDbType.Integer).Value = PaymentID;
                }

                // If neither filter applied, CommandText is still null and no where clause is
                // added; rows come back newest first.
                CommandText = "Select * from Payment " + (string.IsNullOrEmpty(CommandText) ? "" : " where " + CommandText) + " order by Payment.DateAndTime desc";

                cmd.CommandText = CommandText;
                // accRecord returns only the current page's rows, and it runs inside the using
                // block, so the connection closes once the page is read.
                DataTable dt = Pager.accRecord(cmd, record); // 从记录中读件应该显示在页面上的那一部分出来
                return dt;
            }


        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            // A blank box adds no parameter, so the redirect shows the unfiltered list again.
            if (this.tbxPaymentID.Text.Trim() != "")
            {
                up.Add("PaymentID", this.tbxPaymentID.Text.Trim());
            }

            up.Go();
        }


        /// <summary>
        /// Holds the PaymentID of the row whose edit panel is open, or -1 when none is. ViewState
        /// keeps it across postbacks.
        /// </summary>
        public int id
        {
            get
            { return Convert.ToInt32(ViewState["id"] ?? -1); }
            set
            { ViewState["id"] = value; }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                // Only the open row is recorded here; the panels are swapped in
                // repBlock_ItemDataBound during the Bind at the end.
                this.id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            { // 更新  
                int PaymentID = Convert.ToInt32(e.CommandArgument);
                // The edit controls are read from the posted item that raised the command.
                DropDownList ddlPayMethod = (DropDownList)this.repBlock.Items[e.Item.ItemIndex].FindControl("ddlPayMethod");
                DropDownList ddlPostSchool = (DropDownList)this.repBlock.Items[e.Item.ItemIndex].FindControl("ddlPostSchool");
                TextBox tbxPayMoney = (TextBox)this.repBlock.Items[e.Item.ItemIndex].FindControl("tbxPayMoney");
                TextBox tbxDateAndTime = (TextBox)this.repBlock.Items[e.Item.ItemIndex].FindControl("tbxDateAndTime");
                TextBox tbxRemark = (TextBox)this.repBlock.Items[e.Item.ItemIndex].FindControl("tbxRemark");
                TextBox tbxCreditExpiration = (TextBox)this.repBlock.Items[e.Item.ItemIndex].FindControl("tbxCreditExpiration");

                // When no pay method is selected, 0 and an empty name are sent.
                bool flag = VELLEREN.Kernel.PaymentManager.UpdatePaymentTran(decimal.Parse(tbxPayMoney.Text), ddlPayMethod.SelectedItem == null ? 0 : int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem == null ? "" : ddlPayMethod.SelectedItem.Text, tbxDateAndTime.Text.Trim(), tbxRemark.Text.Trim(), tbxCreditExpiration.Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, true, PaymentID);
                if (flag)
                {
                    // If the update fails, id is left as it is, so the same row reopens in edit
                    // mode after the rebind.
                    id = -1; // 数据被更新后，编辑块被关闭掉
                    swq.Web.InsertSysLog(UserEvent.Update);
                }


            }
            else if (e.CommandName == "Delete")
            { // 执行删除动作
                int PaymentID = Convert.ToInt32(e.CommandArgument);
                if (VELLEREN.Kernel.PaymentManager.DeletePaymentTran(-1, PaymentID))
                {
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }

            // Every command, including an unrecognised one, ends with a rebind so the new id and
            // any changed data are shown.
            this.Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // 第一个if判断用来判断编辑块出现的位置.
            bool FlagIsTrue = false;
            // Header, footer and separator items carry no DataItem, so both blocks only handle
            // data rows.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                string PaymentID = drv["PaymentID"].ToString();
                // The IDs are compared as strings. With id at -1 no row matches, and every row
                // shows its read-only panel.
                if (PaymentID != this.id.ToString())  // 如果数据编号不是当前的编辑编号,那么,编辑对象为关闭状态
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                { // 否则,编辑对象为打开状态
                    FlagIsTrue = true;
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // 修改费用记录的条件
                // 1只可以修改教学现场录入的费用,即PaymentTypeID<5
                // 2系统录入的费用记录不可以删除
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int PaymentTypeID = (int)drv["PaymentTypeID"];
                int LockState = (int)drv["LockState"];
                int UserID = (int)drv["UserID"];
                int PostSchoolID = (int)drv["PostSchoolID"];



                // Example: a PaymentTypeID of 5 or higher gets a disabled edit button.
                if (!(PaymentTypeID < 5))   // 只有教学内部可以修改费用记录
                {
                    LinkButton lbnEdit = (LinkButton)e.Item.FindControl("lbnEdit");
                    lbnEdit.Enabled = false;
                }


                // Delete stays enabled only when PaymentTypeID is below 5 and LockState is
                // non-zero. For example, type 2 with LockState 0 is disabled. Clearing
                // OnClientClick removes the button's client-side script as well.
                if (!(PaymentTypeID < 5 && LockState != 0))  // 只有教学系统录入的记录,在未审核的情况下才可以被删除
                {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    lbnDelete.Enabled = false;
                    lbnDelete.OnClientClick = "";
                }


                // FlagIsTrue was set by the first block, so only the single open row has its edit
                // controls filled.
                if (FlagIsTrue)  // 判断那个是打开的编辑块,对那一个编辑块进行赋值
                {
                    // Types 1 and 2 get a bound pay-method list with the row's current method
                    // selected. Example: type 3 gets a disabled, unbound list.
                    if (PaymentTypeID > 2) // 只有充值记录和退费记录才可以修改付款方式
                    {
                        DropDownList ddlPayMethod = (DropDownList)e.Item.FindControl("ddlPayMethod");
                        ddlPayMethod.Enabled = false;
                    }

                    if (PaymentTypeID <= 2) // 充值记录和退费记录允许修改付款方式
                    {
                        DropDownList ddlPayMethod = (DropDownList)e.Item.FindControl("ddlPayMethod");
                        ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "--");
                        ddlPayMethod.DataBind();
                        string PayMethod = drv["PayMethodID"].ToString();
                        swq.Web.Selected(ddlPayMethod, PayMethod);
                    }

                    // Without this permission, the entry date is shown but cannot be changed.
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        ((TextBox)e.Item.FindControl("tbxDateAndTime")).Enabled = false;
                    }

                    // Only type 3 rows show the expiration box.
                    if (PaymentTypeID != 3) // 课程结转不可以修改有效期
                    {
                        ((TextBox)e.Item.FindControl("tbxCreditExpiration")).Visible = false;
                    }


                    // The amount box is enabled here only for type 1 when swq.EditRecharge is on;
                    // otherwise it keeps its markup setting.
                    if (PaymentTypeID == 1 && swq.EditRecharge) // 充值记录允许修改金额
                    {
                        ((TextBox)e.Item.FindControl("tbxPayMoney")).Enabled = true;
                    }


                    //校区
                    DropDownList ddlPostSchool = (DropDownList)e.Item.FindControl("ddlPostSchool");
                    ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                    ddlPostSchool.DataBind();
                    // Preselects the row's own school in the list.
                    swq.Web.Selected(ddlPostSchool, PostSchoolID, HistoryKeys.SchoolID); // 下拉框中应该选择的对象
                    // The same UserInfo.SchoolID value also limits the list in Bind, so a
                    // single-school user cannot move a payment to another school.
                    if (UserInfo.SchoolID > 0)
                    { // 如果该管理员只能管理一个校区,则是校区下拉框不可选
                        ddlPostSchool.Enabled = false;
                    }
                }
            }

        }
    }
}
