/*
 * Records and manages payments against one bill for one student, taking StudentID and BillID from
 * the query string. On first load, Page_Load checks permissions for the current ModuleType and
 * fills the pay-method, school and user lists. When a StudentID is given, it calls StuBind to show
 * the bill's totals and Bind to list the bill's payments. btnPost_Click validates the form, then
 * either redirects to wxpayment.aspx or records the payment, assigns classes once the bill is
 * settled, and optionally sends a message and offers printing. The grid handlers edit or delete
 * listed payments, and each success re-runs StuBind then Bind so the totals and the list match.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing.Imaging;
using static VELLEREN.swq;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    public partial class GoPayment : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register, and any module type not listed (including Affairs), falls into the default
            // branch and gets the front-desk permission checks and title; only Finance uses the
            // finance permission group.
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员收费登记);
                    Title = "支付记录-客服";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员充值管理);
                    Title = "支付记录-财务";
                    break;
            }

            swq.JScript.wpCalendar();
            ReportServer1.RegConfirm(ReportClass.Payment_DefaultID(), "充值单");
            // Focusing the credit-expiration box opens the calendar whose script is registered
            // just above.
            tbxCreditExpiration.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                // When PayMethodDef is set, a copy of the cached table is used with no placeholder
                // row; otherwise Fill adds a "请选择" entry.
                DataTable d = swq.PayMethodDef ? swq.Cache.GetPayMethod().Copy() : swq.Cache.Fill(swq.Cache.GetPayMethod(), "请选择");

                // The removals run while the application lock is held; key 3 is removed only when
                // StuWXSM is off, while keys 4 and 5 are always removed.
                Application.Lock();
                if (!swq.StuWXSM)
                    swq.Data.Remove(d, 3);

                swq.Data.Remove(d, 4);
                swq.Data.Remove(d, 5);
                Application.UnLock();

                // Fill is applied once more with an empty caption before the list is bound.
                ddlPayMethod.DataSource = swq.Cache.Fill(d, "");
                ddlPayMethod.DataBind();

                // Only the first item whose value is "2" is relabelled; the loop stops there.
                foreach (ListItem li in ddlPayMethod.Items)
                {
                    if (li.Value == "2")
                    { 
                        li.Text = "钱包扣款";
                        break;
                    }
                }

                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // The current time goes into the date box and is handed to SetNowDateTime;
                // btnPost_Click reads it back through GetNowDateTime.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);

                // Both StuBind and Bind also parse BillID from the query string, so it must be
                // present and numeric whenever StudentID is.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    StuBind();
                    Bind();
                }

                cbxSMS.Checked = false;
            }
        }

        private void StuBind()
        {
            divSellInfo.Visible = true;

            // Only the first returned row is used; if the bill is not found, the labels and the
            // amount box keep their previous contents.
            DataTable d = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));
            if (d.Rows.Count > 0)
            {
                labBillID.Text = d.Rows[0]["BillID"].ToString();
                labPayables.Text = ((decimal)d.Rows[0]["Payables"]).ToString("c2");
                labPayed.Text = ((decimal)d.Rows[0]["Payed"]).ToString("c2");
                labStudentID.Text = d.Rows[0]["StudentID"].ToString();
                labStudentName.Text = d.Rows[0]["StudentName"].ToString();
                // Arrears is Payables minus Payed. For example, 500 minus 300 gives 200, which
                // prefills the amount box and is shown as owed. With Payed at 650 the result is
                // -150, so the box gets 0 and the label shows 150 overpaid.
                decimal arrears = (decimal)d.Rows[0]["Payables"] - (decimal)d.Rows[0]["Payed"];
                decimal avim = (decimal)d.Rows[0]["AvailableMoney"];

                if (arrears >= 0)
                {
                    tbxPayMoney.Text = arrears.ToString("0.####");
                    labArrears.Text = "欠费：" + arrears.ToString("c2");
                }
                else
                {
                    tbxPayMoney.Text = 0.ToString("0.####");
                    labArrears.Text = "多付：" + System.Math.Abs(arrears).ToString("c2");
                    labArrears.ToolTip = "请通过编辑交费记录消除多付。";
                    labArrears.Attributes.Add("data-toggle", "tooltip");
                }

                labAvailable.Text = avim.ToString("c2");

                // A positive AvailableMoney preselects pay method 2. Otherwise "现金" is preselected
                // only when PayMethodDef is on.
                if (avim > 0)
                {
                    swq.Web.Selected(ddlPayMethod, 2);
                }
                else
                {
                    if (swq.PayMethodDef)
                    {
                        swq.Web.Selected(ddlPayMethod, "现金");
                    }
                }
            }
        }

        #region bind

        /// <summary>
        /// The grid shows 20 rows per page with AllShow set; the pager buttons are built from the
        /// same record after accRecord has processed it.
        /// </summary>
        private void Bind()
        {
            VirtualRecord r = new VirtualRecord();
            r.PageSize = 20;
            r.AllShow = true;
            GridView1.DataSource = bind(r);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(r);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection objConnection = new OleDbConnection(db.ConnectionString))
            {
                objConnection.Open();

                OleDbCommand objCommand = new OleDbCommand();
                objCommand.Connection = objConnection;
                // StudentID is parsed as an int before it is formatted into the SQL, so a
                // non-numeric value throws before the query runs. BillID goes in as a parameter.
                // Only rows of PaymentTypeID 1, or of type 5 with RelaPaymentID 0, are kept,
                // newest first, with PaymentID as the tie-breaker.
                objCommand.CommandText = string.Format("Select * from Payment" +
" where StudentID={0} and BillID = @BillID and (PaymentTypeID = 1 or (PaymentTypeID = 5 and RelaPaymentID = 0)) order by DateAndTime desc,PaymentID desc"
                    , int.Parse(Request.QueryString["StudentID"]));
                objCommand.Parameters.Add("@BillID", OleDbType.BigInt).Value = Request.QueryString["BillID"];

                DataTable dt = Pager.accRecord(objCommand, record);

                return dt;
            }
        }

        #endregion

        #region

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // VerifyPost runs before any field is checked; every failed check below only adds a
            // message, and CallValidate decides whether to continue.
            VerifyPost();

            Message mee = new Message();

            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                mee.Add(Rs.Messages.请选择校区);
            }

            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                mee.Add("请选择学员。");
            }

            // A zero amount and a negative amount are rejected separately, so only a positive
            // amount passes.
            decimal m = swq.Tools.GetDecimal(tbxPayMoney.Text);

            if (m == 0)
            {
                mee.Add("金额不能为零。");
            }

            if (ddlPayMethod.SelectedIndex == -1 && ddlPayMethod.SelectedIndex == -1)
            {
                mee.Add("请选择收款方式！");
            }

            // Value "0" is the placeholder row, so choosing it counts as no selection.
            if (ddlPayMethod.SelectedItem != null && ddlPayMethod.SelectedValue == "0")
            {
                mee.Add("请选择收款方式！");
            }

            if (m < 0)
            {
                mee.Add("请输入正数。");
            }

            
            if (mee.CallValidate())
            {
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    // Pay method 3 records nothing here. It sends the student ID, the amount
                    // exactly as typed and the current path and query as geturl to wxpayment.aspx,
                    // and it stops the handler.
                    if (ddlPayMethod.SelectedValue == "3")
                    {
                        string ss = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&geturl={2}", Request.QueryString["StudentID"],tbxPayMoney.Text,swq.Web.PathAndQuery());
                        Response.Redirect(ss);
                        return;
                    }

                    // GoPaymentTran returns the new payment's ID. The student comes from the
                    // labels that StuBind filled, and the amount is parsed from the text box
                    // again.
                    int paymentid = PaymentManager.GoPaymentTran(int.Parse(labStudentID.Text), labStudentName.Text, (int)CashFlowType.交费, "交费",
                        int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedValue == "0" ? "" : ddlPayMethod.SelectedItem.Text,
                        swq.Tools.GetDecimal(tbxPayMoney.Text), GetNowDateTime(tbxDateAndTime.Text), tbxRemark.Text, DBNull.Value,
                        int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, 
                        long.Parse(Request.QueryString["BillID"]), PaymentCreateType.消费单);

                    // 学员自助购班的账单（课程明细的 KeyID 为班号）付清（PaymentState 1 相符、3 多付）后给学员选班，与微信支付回调（weixin/notify）相同
                    long billID = long.Parse(Request.QueryString["BillID"]);
                    // PaymentState is read after the payment has been saved, so it already
                    // reflects this amount.
                    int paymentState = (int)db.GetValue("Bill", "PaymentState", "BillID", billID);
                    if (paymentState == 1 || paymentState == 3)
                    {
                        // Each bill item with ProductType 1, ServiceState 0 and a positive KeyID
                        // is added to its class and then has that class's lock for this student
                        // cleared, in that order.
                        foreach (DataRow row in pi.db.getDT("select BillItemID, KeyID from BillItem where ProductType = 1 and ServiceState = 0 and KeyID > 0 and BillID = @BillID", false, false,
                            pi.db.Param("@BillID", OleDbType.BigInt, billID)).Rows)
                        {
                            StuBuyManager.AddClass((int)row["BillItemID"], (int)row["KeyID"], int.Parse(ddlPostSchool.SelectedValue), int.Parse(ddlUser.SelectedValue));
                            StuBuyManager.ClearLockClass((int)row["KeyID"], int.Parse(labStudentID.Text));
                        }
                    }

                    if (cbxSMS.Checked)
                    {
                        swq.SystemMsg.Event_Payment(paymentid, "交费", ddlPayMethod.SelectedItem.Text,
                            decimal.Parse(tbxPayMoney.Text), swq.Tools.GetInt(Request.QueryString["StudentID"]), UserInfo.SchoolID, UserInfo.UserID);
                    }

                    // Either offers printing, with a return URL rebuilt from BillID, the
                    // URL-encoded geturl and the module number, or reloads the same URL with a GET
                    // so the posted form is not kept.
                    if (swq.InputPaymentAfterAskPrint)
                    {
                        ReportServer1.InputPaymentAfterAskPrint(ReportClass.Payment_DefaultID(), paymentid, "充值单", string.Format("GoPayment.aspx?BillID={0}&geturl={1}&module={2}&",Request.QueryString["BillID"],Server.UrlEncode(Request.QueryString["geturl"]),(int)ModuleType));
                    }
                    else
                    {
                        Response.Redirect(Request.Url.PathAndQuery);
                    }
                }
            }
        }

        #endregion

        #region GridView1

        /// <summary>
        /// Leaving edit mode requires rebinding, since the grid is filled by code and not by a data
        /// source control.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The student name is read before deletion, because the payment row no longer exists
            // afterwards for the log message.
            int paymentid = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            string sn =  db.GetValue("Payment", "StudentName", "PaymentID", paymentid).ToString();

            if (PaymentManager.DeletePaymentTran(-1, paymentid))
            {
                StuBind();
                Bind();
                string msg = string.Format("<员工>于<日期>删除了{0}号支付记录，隶属于学员{1}。", paymentid, sn);
                swq.Web.InsertSysLog(msg, true, UserEvent.Delete);
            }
        }

        /// <summary>
        /// Only after a successful delete are the bill totals, the grid and the system log
        /// refreshed.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow r = GridView1.Rows[e.RowIndex];
            int paymentid = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // These local lists are the row's own edit controls and hide the page's fields with
            // the same names inside this method.
            DropDownList ddlPayMethod = (DropDownList)r.FindControl("ddlPayMethod");
            DropDownList ddlPostSchool = (DropDownList)r.FindControl("ddlPostSchool");

            // The amount, date and remark come from the second control in cells 2, 4 and 5 of the
            // edited row. The amount is parsed with decimal.Parse, so invalid text throws. An
            // empty pay-method list sends 0 and an empty name.
            bool t = PaymentManager.UpdatePaymentTran(
                decimal.Parse(((TextBox)r.Cells[2].Controls[1]).Text), ddlPayMethod.SelectedItem == null ? 0 :  int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem == null ? "" : ddlPayMethod.SelectedItem.Text,
                ((TextBox)r.Cells[4].Controls[1]).Text, ((TextBox)r.Cells[5].Controls[1]).Text, DBNull.Value,
                + int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, true, paymentid);

            if (t)
            {
                GridView1.EditIndex = -1;
                StuBind();
                Bind();

                string sn = db.GetValue("Payment", "StudentName", "PaymentID", paymentid).ToString();
                string msg = string.Format("<员工>于<日期>编辑了{0}号充值单，隶属于学员{1}。", paymentid, sn);
                swq.Web.InsertSysLog(msg, true, UserEvent.Update);
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int paymenttypeid = (int)drv["PaymentTypeID"];
                int locked = (int)drv["LockState"];
                int userid = (int)drv["UserID"];
                DateTime inserttime = (DateTime)drv["InsertTime"];
                int postschoolid = (int)drv["PostSchoolID"];
                int printcount = (int)drv["PrintCount"];

                // An edited alternate row carries both flags, so both states are tested.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                {
                    int paymethodid = (int)drv["PayMethodID"];

                    DropDownList ddlPayMethod = (DropDownList)e.Row.FindControl("ddlPayMethod");

                    // Payment types above 2 can never change pay method while being edited.
                    if (paymenttypeid > 2)
                    {
                        ddlPayMethod.Enabled = false;
                    }

                    // Methods 2, 3 and 4 show the full list but locked to the current value. Other
                    // methods can only switch among the rest: 2, 3 and 4 are removed, and 5 is
                    // removed too unless NoPay is set.
                    switch (paymethodid)
                    {
                        case 2:
                        case 3:
                        case 4:
                            ddlPayMethod.Enabled = false;
                            ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "");
                            ddlPayMethod.DataBind();
                            swq.Web.Selected(ddlPayMethod, paymethodid, HistoryKeys.PayMethodID);
                            break;
                        default:
                            DataTable dt = swq.Cache.GetPayMethod().Copy();

                            Application.Lock();
                            swq.Data.Remove(dt, 2);
                            swq.Data.Remove(dt, 3);
                            swq.Data.Remove(dt, 4);
                            if (!swq.NoPay)
                                swq.Data.Remove(dt, 5);
                            Application.UnLock();
                            ddlPayMethod.DataSource = swq.Cache.Fill(dt, "");
                            ddlPayMethod.DataBind();
                            swq.Web.Selected(ddlPayMethod, paymethodid, HistoryKeys.PayMethodID);
                            break;
                    }

                    // Without this permission, the entry date cannot be edited.
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        ((TextBox)e.Row.FindControl("tbxDateAndTime")).Enabled = false;
                    }

                    DropDownList ddlPostSchool = (DropDownList)e.Row.FindControl("ddlPostSchool");
                    ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                    ddlPostSchool.DataBind();
                    swq.Web.Selected(ddlPostSchool, postschoolid, HistoryKeys.SchoolID);

                    // A user tied to a school cannot move a payment to another school.
                    if (UserInfo.SchoolID > 0) // 限制选择非本校区录入的数据源
                    {
                        ddlPostSchool.Enabled = false;
                    }
                }
                else
                {
                    bool PurviewIsTrue = false;
                    // Register and the default case check the owner, school and insert time.
                    // Finance checks the school only. Affairs leaves the flag false, so its rows
                    // always lose their buttons.
                    switch (ModuleType)
                    {
                        case ModuleType.Register:
                        default:
                            PurviewIsTrue = IsPurview(userid, postschoolid, inserttime);
                            break;
                        case ModuleType.Affairs:
                            break;
                        case ModuleType.Finance:
                            PurviewIsTrue = IsPurview(0, postschoolid, null);
                            break;
                    }

                    if (!PurviewIsTrue)
                    {
                        // Both row buttons are hidden when the permission check fails.
                        swq.Web.VisualButtons(e.Row, false, false);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// No row command is acted on; edit, update, delete and cancel arrive through their own
        /// grid events.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }
    }
}
