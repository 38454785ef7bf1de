/*
 * Runs the per-student payment window: it lists the student's Payment rows in a pageable grid,
 * shows the balance against an optional amount due, and posts new entries such as top-ups, refunds
 * and credit. Page_Load checks permissions, fills the dropdowns, and binds StuBind and Bind once
 * on the first request. Both read the StudentID from the query string. btnPost_Click validates the
 * form, calls InsertPaymentTran, may queue an SMS, and then either asks to print or reloads. The
 * grid's edit, update and delete handlers call StuBind and Bind again so the balance and the list
 * stay in step after each change.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    /// <summary>
    /// 财务系统-财务-学员返款窗口:功能（查看财务信息，充值、退费等)
    /// </summary>
    public class StuPayment : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected VELLEREN.UserCol.ReportServer ReportServer1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divSellInfo;
        protected System.Web.UI.WebControls.Label labPayed;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMissing;
        protected System.Web.UI.WebControls.Label labMissing;
        protected System.Web.UI.WebControls.Label labStudentID;
        protected System.Web.UI.WebControls.FormView fvStudent;
        protected System.Web.UI.WebControls.Label labStudentName;
        protected System.Web.UI.WebControls.DropDownList ddlPaymentType;
        protected System.Web.UI.WebControls.DropDownList ddlPayMethod;
        protected System.Web.UI.WebControls.TextBox tbxPayMoney;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.HtmlControls.HtmlTableRow trCredit;
        protected System.Web.UI.WebControls.TextBox tbxCreditExpiration;
        protected System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.CheckBox cbxSMS;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission checks run on every request, postbacks included, before any data is
            // read, so a user without finance rights never reaches the binding or posting code.
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_学员充值管理);
            // The third payment-type item is disabled by its position, so this assumes the credit
            // type sits at index 2 in the markup's item order.
            if (!swq.CreditEnabled)
            {
                //没有启用信用金额
                ddlPaymentType.Items[2].Enabled = false;
            }
            // The calendar script, the report confirmation and the onfocus attribute sit outside
            // the IsPostBack block, so they are registered again on every request.
            swq.JScript.wpCalendar();
            ReportServer1.RegConfirm(ReportClass.Payment_DefaultID(), "充值单");
            tbxCreditExpiration.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "--");
                ddlPayMethod.DataBind();
                cbxSMS.Enabled = swq.SMSSelectBox;
                // The SMS box ends up checked only when SMS is switched on globally and the event
                // after recharge entry is enabled. In every other case it is cleared and locked,
                // so btnPost_Click never sends for those users.
                if (swq.SMSState)
                {
                    cbxSMS.Checked = true;
                    if (!swq.Web.SMSEvent(SMSEvent.录入充值信息后))
                    {
                        cbxSMS.Checked = false;
                        cbxSMS.Enabled = false;
                    }
                }
                else
                {
                    cbxSMS.Checked = false;
                    cbxSMS.Enabled = false;
                }
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // SetNowDateTime receives the same text the box shows, and btnPost_Click later
                // reads it back through GetNowDateTime.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
                // With no StudentID the form renders empty. The grid and student panel are bound
                // only when an ID is given.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    StuBind();
                    Bind();
                }
                // Cash is preselected only after the method list is bound, because Selected needs
                // the items to exist.
                swq.Web.Selected(ddlPayMethod, "现金");
            }
        }

        /// <summary>
        /// 绑定学生的基本信息
        /// </summary>
        private void StuBind()
        {
            // int.Parse throws on a non-numeric StudentID. A student that is not found leaves the
            // FormView and labels empty.
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            if (dt.Rows.Count > 0)
            {
                fvStudent.DataSource = dt;
                fvStudent.DataBind();
                this.labStudentID.Text = dt.Rows[0]["StudentID"].ToString();
                this.labStudentName.Text = dt.Rows[0]["StudentName"].ToString();
                // The optional Payed query value is compared with AvailableMoney to show the
                // shortfall. For example, AvailableMoney 100 and Payed 150 give 100 - 150 = -50,
                // so labMissing shows "50.00" and the span is visible. With AvailableMoney 200 it
                // shows "0" and stays hidden. The raw value is HTML-encoded for display but parsed
                // unencoded, so a non-numeric Payed throws.
                if (!string.IsNullOrEmpty(Request.QueryString["Payed"]))
                {
                    this.divSellInfo.Visible = true;
                    this.labPayed.Text = HttpUtility.HtmlEncode(Request.QueryString["Payed"]);
                    decimal dMoney = (decimal)dt.Rows[0]["AvailableMoney"];
                    decimal dPayed = decimal.Parse(Request.QueryString["Payed"]);
                    if (dMoney - dPayed < 0)
                    {
                        this.labMissing.Text = Math.Abs(dMoney - dPayed).ToString("f2");
                        this.spanMissing.Visible = true;
                    }
                    else
                    {
                        this.labMissing.Text = "0";
                        this.spanMissing.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 绑定财务信息
        /// </summary>
        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The query's page is 1-based and VirtualRecord is 0-based. For example, ?page=3 gives
            // index 2, and a missing page gives index 0.
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vr.AllShow = true;
            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                // StudentID goes through int.Parse before it is formatted into the SQL, so only an
                // integer reaches the statement. The newest rows come first, with PaymentID
                // breaking ties at equal timestamps.
                cmd.CommandText = string.Format(@"Select * from Payment where StudentID={0} order by DateAndTime desc,PaymentID desc", int.Parse(Request.QueryString["StudentID"]));
                // accRecord receives both the command and the record, and it returns the rows for
                // the requested page while the connection is still open inside the using block.
                DataTable t = Pager.accRecord(cmd, record);
                return t;
            }
        }

        /// <summary>
        /// Type 3 shows the credit expiry row. Types 1 and 2 unlock the method list and default it
        /// to cash. Any other type forces "--" and locks the list, and "--" is later posted as an
        /// empty method.
        /// </summary>
        protected void ddlPaymentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlPaymentType.SelectedValue) == 3)
            {
                trCredit.Visible = true;
            }
            else
            {
                trCredit.Visible = false;
            }
            if (int.Parse(ddlPaymentType.SelectedValue) == 1 || int.Parse(ddlPaymentType.SelectedValue) == 2)
            {
                ddlPayMethod.Enabled = true;
                if (ddlPayMethod.SelectedValue == "--")
                {
                    swq.Web.Selected(ddlPayMethod, "现金");
                }
            }
            else
            {
                ddlPayMethod.SelectedValue = "--";
                ddlPayMethod.Enabled = false;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Every check adds to the same Message, so the user sees all problems at once. Nothing
            // is saved unless CallValidate passes.
            Message ms = new Message();
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                ms.Add(Rs.Messages.请选择校区);
            }
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                ms.Add("请选择学员。");
            }
            decimal decPayMoney = swq.Tools.GetDecimal(tbxPayMoney.Text);
            if (decPayMoney == 0)
            {
                ms.Add("金额不能为零。");
            }
            if (ddlPaymentType.SelectedIndex == 0 && ddlPayMethod.SelectedIndex == 0)
            {
                ms.Add("请选择收款方式！");
            }
            if (ddlPaymentType.SelectedIndex == 2 && tbxCreditExpiration.Text.Trim() == "")
            {
                ms.Add("请输入还款日期！");
            }
            // Sets which sign the amount must have. Types 1, 3 and 7 reject negatives, and types
            // 2, 4 and 8 reject positives. Any other type keeps the initial true. Zero is already
            // rejected above, so it never reaches these sign checks.
            bool isRefund = true;
            switch (int.Parse(ddlPaymentType.SelectedValue))
            {
                case 1:
                    isRefund = true;
                    break;
                case 2:
                    isRefund = false;
                    break;
                case 3:
                    isRefund = true;
                    break;
                case 4:
                    isRefund = false;
                    break;
                case 7:
                    isRefund = true;
                    break;
                case 8:
                    isRefund = false;
                    break;
            }
            if (isRefund && decPayMoney < 0)
            {
                ms.Add("请输入正数。");
            }
            if (!isRefund && decPayMoney > 0)
            {
                ms.Add("请输入负数。");
            }
            // Credit has two limits, each skipped when set to 0. CreditMax caps a single entry, so
            // 600 against a max of 500 fails. CreditSysMax caps the student's summed CreditMoney
            // plus the new amount, so 700 already used plus 400 is 1100, which fails against 1000.
            if (ddlPaymentType.SelectedValue == "3")
            {
                //判断信用金额限制
                if (Math.Abs(decPayMoney) > 0)
                {
                    if (swq.CreditMax > 0 && Math.Abs(decPayMoney) > swq.CreditMax)
                    {
                        ms.Add(string.Format("信用金额不得大于{1}{0}。", swq.CreditMax, swq.CurrentCurrencySymbol));
                    }
                    if (swq.CreditSysMax > 0)
                    {
                        decimal sumCredit = swq.Data.GetDecimal(db.GetSUM("Student", "CreditMoney", "StudentID=" + int.Parse(Request.QueryString["StudentID"])));
                        if (sumCredit + Math.Abs(decPayMoney) > swq.CreditSysMax)
                        {
                            ms.Add(string.Format("信用总金额不得大于{1}{0}，已用额度{1}{2}。", swq.CreditSysMax, swq.CurrentCurrencySymbol, sumCredit));
                        }
                    }
                }

                if (tbxCreditExpiration.Text.Trim() == "")
                {
                    ms.Add("请输入归还日期。");
                }
            }
            if (ms.CallValidate())
            {
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    // The amount is parsed again from the text box rather than taken from
                    // decPayMoney. The expiry date is sent only for type 3, and DBNull is sent
                    // otherwise. The returned ID feeds the print prompt below.
                    int paymentId = db.Payment.InsertPaymentTran(int.Parse(labStudentID.Text), labStudentName.Text, int.Parse(ddlPaymentType.SelectedValue),
                    ddlPaymentType.SelectedItem.Text, ddlPayMethod.SelectedValue == "--" ? "" : ddlPayMethod.SelectedValue, swq.Tools.GetDecimal(tbxPayMoney.Text),
                    GetNowDateTime(tbxDateAndTime.Text), tbxRemark.Text, int.Parse(ddlPaymentType.SelectedValue) == 3 ? tbxCreditExpiration.Text : Convert.DBNull, int.Parse(ddlPostSchool.SelectedValue),
                    ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);
                    if (cbxSMS.Checked)
                    {
                        // An SMS is sent only for type 1, and only when the event row exists in
                        // the cached send-event table with LockState 1. The placeholders {付款方式},
                        // {类型} and {金额} may have spaces inside the braces and are matched
                        // case-insensitively.
                        if (swq.SMSState && int.Parse(ddlPaymentType.SelectedValue) == 1)
                        {
                            try
                            {
                                DataRow row = swq.Cache.GetSendEvent().Rows.Find((int)SMSEvent.录入充值信息后);
                                if (row != null && (int)row["LockState"] == 1)
                                {
                                    string Content = (string)row["Content"];
                                    Content = Regex.Replace(Content, @"{ *付款方式 *}", ddlPayMethod.SelectedValue, RegexOptions.IgnoreCase);
                                    Content = Regex.Replace(Content, @"{ *类型 *}", ddlPaymentType.SelectedItem.Text, RegexOptions.IgnoreCase);
                                    Content = Regex.Replace(Content, @"{ *金额 *}", tbxPayMoney.Text, RegexOptions.IgnoreCase);
                                    db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), Content, (int)row["DelayMinute"]);
                                }
                            }
                            catch { }
                        }
                    }
                    if (swq.InputPaymentAfterAskPrint)
                    {
                        ReportServer1.InputPaymentAfterAskPrint(ReportClass.Payment_DefaultID(), paymentId, "充值单");
                    }
                    else
                    {
                        // Redirecting to the same path and query reloads the list with the new
                        // row. A browser refresh then does not resubmit the posted form.
                        Response.Redirect(Request.Url.PathAndQuery);
                    }
                }
            }
        }

        /// <summary>
        /// Each grid state change rebinds through Bind, because the grid's data source is not kept
        /// between postbacks.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Only after DeletePaymentTran returns true are the balance and list rebound and a
            // delete log written. A false result leaves the page unchanged.
            int PaymentID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.Payment.DeletePaymentTran(PaymentID))
            {
                StuBind();
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The edited values are read by position, from cells 2, 4, 5 and 6 at child index 1.
            // Reordering the template columns would read the wrong fields, and a non-numeric
            // amount makes decimal.Parse throw.
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int PaymentID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            DropDownList ddlPayMethod = (DropDownList)row.FindControl("ddlPayMethod");
            DropDownList ddlPostSchool = (DropDownList)row.FindControl("ddlPostSchool");
            bool bulPay = db.Payment.UpdatePaymentTran(decimal.Parse(((TextBox)row.Cells[2].Controls[1]).Text),
            ddlPayMethod.SelectedValue == "--" ? "" : ddlPayMethod.SelectedValue, ((TextBox)row.Cells[4].Controls[1]).Text, ((TextBox)row.Cells[5].Controls[1]).Text,
            ((TextBox)row.Cells[6].Controls[1]).Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, true, PaymentID);
            // The row leaves edit mode only on a successful update, so a failed update keeps the
            // editor open.
            if (bulPay)
            {
                GridView1.EditIndex = -1;
                StuBind();
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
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
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView dr = (DataRowView)e.Row.DataItem;
                int paymentTypeid = (int)dr["PaymentTypeID"];
                int lockState = (int)dr["LockState"];
                int postUserId = (int)dr["UserID"];
                int postSchoolId = (int)dr["PostSchoolID"];
                int id = (int)dr["PaymentID"];
                // Types 5 and 6 lose both the edit and delete buttons. Rows with LockState 0 lose
                // only the delete button.
                if (paymentTypeid == 5 || paymentTypeid == 6)
                {
                    swq.Web.VisualEditButtons(e.Row);
                }
                if (paymentTypeid == 5 || paymentTypeid == 6 || lockState == 0)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
                // RowState is compared against both Edit and Alternate|Edit because alternating
                // rows carry the extra flag while being edited.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                {
                    if (paymentTypeid > 2)
                    {
                        ((DropDownList)e.Row.FindControl("ddlPayMethod")).Enabled = false;//除了收费和充值方式外都不能修改
                    }
                    if (paymentTypeid <= 2)
                    {
                        //收费和充值才能修改
                        DropDownList ddlPayMethod = (DropDownList)e.Row.FindControl("ddlPayMethod");
                        ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "--");
                        ddlPayMethod.DataBind();
                        string strPayMethod = (string)dr["PayMethodName"];
                        swq.Web.Selected(ddlPayMethod, strPayMethod);
                    }
                    // The amount box is disabled for types 5 and 6 and for LockState 0. The type 1
                    // branch below runs afterwards, so it can re-enable a recharge even when
                    // LockState is 0.
                    if (paymentTypeid == 5 || paymentTypeid == 6 || lockState == 0)
                    {
                        ((TextBox)e.Row.FindControl("tbxPayMoney")).Enabled = false;
                    }
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        ((TextBox)e.Row.FindControl("tbxDateAndTime")).Enabled = false;
                    }
                    if (paymentTypeid != 3)
                    {
                        ((TextBox)e.Row.FindControl("tbxCreditExpiration")).Visible = false;
                    }
                    if (paymentTypeid == 1 && swq.EditRecharge)
                    {
                        if (db.GetCount("Payment", "RelaPaymentID", id) == 0)
                        {
                            //无分配才可以编辑
                            ((TextBox)e.Row.FindControl("tbxPayMoney")).Enabled = true;
                        }
                    }
                    DropDownList ddlPostSchool = (DropDownList)e.Row.FindControl("ddlPostSchool");
                    // The school list is refilled for each edited row, the row's own PostSchoolID
                    // is preselected, and the list is locked for users tied to a single school.
                    ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                    ddlPostSchool.DataBind();
                    swq.Web.Selected(ddlPostSchool, postSchoolId, HistoryKeys.SchoolID);
                    if (UserInfo.SchoolID > 0)
                    {
                        //此账户是具体校区登陆的，那么就锁定
                        ddlPostSchool.Enabled = false;
                    }
                }
            }
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }
    }
}
