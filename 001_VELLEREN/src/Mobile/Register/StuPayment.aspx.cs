/*
 * Records and lists wallet transactions for the one student named by the StudentID query value.
 * Page_Load checks permissions for the module that opened the page and enables or disables payment
 * types. On the first load it fills the method, school and user lists, then binds the student
 * header (StuBind) and the paged history (Bind, which gets its query from bind). btnPost_Click
 * checks the entry against the sign rule for the chosen type and against the credit and gift
 * limits. It then either redirects to the WeChat scan page or saves through PaymentManager; the
 * repeater handlers keep the row being edited in the view-state id property.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using m = VELLEREN.m;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Register
{
    public partial class StuPayment : m.autoUserInfo
    {
        /// <summary>
        /// Runs on every request, so the permission checks and the enabling of list items repeat on
        /// postbacks, while the lists are filled only on the first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission group, the permission and the title depend on the module; any other
            // ModuleType value passes through with no check here.
            switch (ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员收费登记);
                    Title = "学员钱包-客服";
                    // Item index 1 of the payment type list is turned off for the register module
                    // only; the finance module keeps it.
                    ddlPaymentType.Items[1].Enabled = false; //客服禁用预约金机制
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员充值管理);
                    Title = "学员钱包-财务";
                    break;
            }
            if (swq.CreditEnabled == false)
            {
                // The item at index 2 is turned off when credit is disabled; btnPost_Click also
                // treats SelectedIndex 2 as the entry that needs a repayment date.
                ddlPaymentType.Items[2].Enabled = false;
            }
            ReportServer1.RegConfirm(ReportClass.Payment_DefaultID(), "充值单");
            col_StuControlPanel1.SelectedButton = Mobile.User_Col.ControlPanelButtons.qianbao;
            swq.JScript.wpCalendar();
            ReportServer1.RegConfirm(ReportClass.Payment_DefaultID(), "充值单");
            // Focusing the expiration box opens the calendar script that wpCalendar registers
            // above.
            tbxCreditExpiration.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                // Copy() gives a separate table, so the removals below leave the cached pay method
                // table as it is.
                DataTable dt_pm = swq.Cache.GetPayMethod().Copy();
                Application.Lock();
                // Method 2 is always removed, 3 stays only when StuWXSM is true, 4 is always
                // removed and 5 stays only when NoPay is true; the ids follow the comments in
                // ddlPaymentType_SelectedIndexChanged.
                swq.Data.Remove(dt_pm, 2);
                if (swq.StuWXSM == false) swq.Data.Remove(dt_pm, 3);
                swq.Data.Remove(dt_pm, 4);
                if(swq.NoPay==false)swq.Data.Remove(dt_pm, 5);
                Application.UnLock();
                this.ddlPayMethod.DataSource = swq.Cache.Fill(dt_pm, "");
                ddlPayMethod.DataBind();
                this.ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();
                // The same text goes to SetNowDateTime, and on post GetNowDateTime reads the box
                // text back for the saved time.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
                // Without StudentID neither the header nor the history is bound, and btnPost_Click
                // adds an error instead of saving.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    StuBind();
                    Bind();
                }
                cbxSMS.Checked = true;
                // Cash is preselected by its display text, after the list is bound.
                swq.Web.Selected(this.ddlPayMethod, "现金");
            }
        }
        private void StuBind()
        {
            // Int32.Parse throws when StudentID is not an integer; an empty result leaves the
            // header and the shortfall area untouched.
            DataTable _dt = db.Student.GetStudent(Int32.Parse(Request.QueryString["StudentID"]));
            if (_dt.Rows.Count > 0)
            {
                fvStudent.DataSource = _dt;
                fvStudent.DataBind();
                labStudentID.Text = _dt.Rows[0]["StudentID"].ToString();
                labStudentName.Text = _dt.Rows[0]["StudentName"].ToString();
                // Runs after labStudentID is set, because the ID is read back from it, and after
                // fvStudent is bound, so imgPhoto exists.
                this.accStuPhoto(Int32.Parse(labStudentID.Text));
                //实付课时费为空的不显示
                if (!string.IsNullOrEmpty(Request.QueryString["Payed"]))
                {
                    divSellInfo.Visible = true;
                    labPayed.Text = Request.QueryString["Payed"];
                    // The direct cast needs AvailableMoney to be a non-null decimal column.
                    decimal AvailableMoney = (decimal)_dt.Rows[0]["AvailableMoney"];
                    decimal Payed = decimal.Parse(Request.QueryString["Payed"]);
                    // A negative result is the shortfall: with 300 available and Payed=500,
                    // Missing is -200 and "200.00" is shown; with 500 available and Payed=300, "0"
                    // is shown and the span is hidden.
                    decimal Missing = AvailableMoney - Payed;
                    if (Missing < 0)
                    {
                        labMissing.Text = Math.Abs(Missing).ToString("f2");
                        spanMissing.Visible = true;//余额显示
                    }
                    else
                    {
                        labMissing.Text = "0";
                        spanMissing.Visible = false;//余额隐藏
                    }
                }

            }
        }
        /// <summary>
        /// Shows one page of 20 payments; the page query value is 1-based, so page=3 becomes index
        /// 2 and a missing value means the first page.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = Int32.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.Mobile = true;
            this.repBlock.DataSource = this.bind(record);
            this.repBlock.DataBind();
            // The pager HTML is built from record after bind has passed it to Pager.accRecord.
            this.litPagerButton.Text = Pager.PagerButton(record);//生成两个按钮的HTML
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;
                #region SQL
                // StudentID is parsed to an int before it is formatted into the SQL, so only a
                // number enters the text; PaymentID desc orders rows that share a timestamp.
                cmd.CommandText = string.Format("Select * from Payment where StudentID={0} order by DateAndTime desc,PaymentID desc",
                    Int32.Parse(Request.QueryString["StudentID"]));
                #endregion
                // The using block closes the connection once accRecord has returned the table.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }

        }
        protected void ddlPaymentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only type 3 shows the credit row with the expiration date.
            if (Int32.Parse(ddlPaymentType.SelectedValue) == 3)
            {
                trCredit.Visible = true;
            }
            else
            {
                trCredit.Visible = false;
            }
            switch (Int32.Parse(ddlPaymentType.SelectedValue))
            {
                // Types 2 and 3 leave no method whose id is 2, 3, 4 or 5 in the list.
                case 2:
                case 3:
                    DataTable dt_pmList = swq.Cache.GetPayMethod().Copy();
                    swq.Data.Remove(dt_pmList, 2);//非余额消费
                    swq.Data.Remove(dt_pmList, 3);//非微信扫码
                    swq.Data.Remove(dt_pmList, 4);//非支付宝扫码
                    swq.Data.Remove(dt_pmList, 5);//非不付款
                    Application.UnLock();
                    this.ddlPayMethod.DataSource = swq.Cache.Fill(dt_pmList, "");
                    ddlPayMethod.DataBind();
                    break;
                // Types 4, 7 and 8 offer the wallet (value 2) as the only method.
                case 4://退费一律用余额退
                case 7://赠送充值一律用余额赠送
                case 8://赠扣充值一律用余额赠送
                    ddlPayMethod.Items.Clear();
                    ddlPayMethod.Items.Add(new ListItem("钱包", "2"));
                    break;
                default:
                    // Other types remove only 2 and 5, so unlike Page_Load, methods 3 and 4 stay
                    // whatever StuWXSM says.
                    DataTable dt_pm = swq.Cache.GetPayMethod().Copy();
                    Application.Lock();
                    swq.Data.Remove(dt_pm, 2);
                    swq.Data.Remove(dt_pm, 5);
                    Application.UnLock();
                    this.ddlPayMethod.DataSource = swq.Cache.Fill(dt_pm, "");
                    ddlPayMethod.DataBind();
                    break;
            }
        }
        /// <summary>
        /// Every check adds its message to msg rather than returning, so the user sees all errors
        /// at once; CallValidate then decides whether anything is saved.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            VerifyPost();
            Message msg = new Message();
            msg.Mobile = true;
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择校区);
            }
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                msg.Add("请选择学员。");
            }
            // GetDecimal turns the typed amount into d1, and zero is refused.
            decimal d1 = swq.Tools.GetDecimal(tbxPayMoney.Text);
            if (d1 == 0)
            {
                msg.Add("金额不能为零。");
            }
            if (ddlPayMethod.SelectedIndex == -1 && ddlPayMethod.SelectedIndex == -1)
            {
                msg.Add("请选择收款方式！");
            }
            // This check uses the list index, while the credit checks below use the value "3".
            if (ddlPaymentType.SelectedIndex == 2)
            {
                if (tbxCreditExpiration.Text.Trim() == "")
                {
                    msg.Add("请输入还款日期！");
                }
            }

            // Types 1, 3 and 7 need a positive amount and 2, 4 and 8 a negative one; any other
            // value keeps the default of positive. A refund (type 4) of 100 gets "请输入负数"; zero
            // fails neither sign check.
            bool IsPositive = true; //正数
            switch (Int32.Parse(ddlPaymentType.SelectedValue))
            {
                case 1: IsPositive = true; break;//现金充值
                case 2: IsPositive = false; break;//余额消费
                case 3: IsPositive = true; break;//信用支付
                case 4: IsPositive = false; break;//用充值（非余额）退费
                case 7: IsPositive = true; break;//赠送充值
                case 8: IsPositive = false; break;//赠扣充值
            }
            if (IsPositive == true && d1 < 0)
            {
                msg.Add("请输入正数。");
            }
            if (IsPositive == false && d1 > 0)
            {
                msg.Add("请输入负数。");
            }
            if (ddlPaymentType.SelectedValue == "7"
                && swq.GiveEnabled == false
                )
            {
                msg.Add("系统当前设置不允许赠送。");
            }
            // With a cap (CreditStuMax above zero), the stored CreditMoney plus the new amount may
            // not pass it: a cap of 1000, 800 used and 300 entered gives 1100 and is refused; a
            // cap of 0 means no limit.
            if (ddlPaymentType.SelectedValue == "3")
            {
                if (Math.Abs(d1) > 0)
                {
                    if (swq.CreditStuMax > 0)
                    {
                        decimal had_credit = swq.Data.GetDecimal(
                            db.GetSUM("Student", "CreditMoney", "StudentID=" + Int32.Parse(Request.QueryString["StudentID"]))
                            );
                        if (had_credit + Math.Abs(d1) > swq.CreditStuMax)
                        {
                            // {0} is the cap, {1} the currency symbol and {2} the amount already
                            // used.
                            msg.Add(string.Format("信用总金额不得大于{1}{0}，已用额度{1}{2}。", swq.CreditStuMax, swq.CurrentCurrencySymbol, had_credit));
                        }
                    }
                }
                if (tbxCreditExpiration.Text.Trim() == "")
                {
                    msg.Add("请输入归还日期。");
                }
            }
            // The gift rule is GiveMoney plus the new gift no greater than the PayMoney total of
            // types 1 and 2 times GivePercent. With GivePercent 0.1, 2000 paid, 150 given and 60
            // entered, 210 > 200 is refused. GivePercent is a fraction and is shown times 100.
            if (ddlPaymentType.SelectedValue == "7")
            {
                if (Math.Abs(d1) > 0)
                {
                    if (swq.GivePercent > 0)
                    {
                        object _value_GiveMoney = db.getItems("Select GiveMoney from Student where StudentID = "
                                                              + Int32.Parse(Request.QueryString["StudentID"]))[0];
                        object _value_PayMoney = db.getItems("Select SUM(PayMoney) from Payment where PaymentTypeID in (1,2) and StudentID = "
                                                               + Int32.Parse(Request.QueryString["StudentID"]))[0];
                        // A null from the student row or from SUM over no rows counts as 0.
                        if (Convert.IsDBNull(_value_GiveMoney)) _value_GiveMoney = 0;
                        if (Convert.IsDBNull(_value_PayMoney)) _value_PayMoney = 0;
                        if (d1 + Convert.ToDecimal(_value_GiveMoney) > Convert.ToDecimal(_value_PayMoney) * swq.GivePercent)
                        {
                            msg.Add(string.Format("赠送金额不得大于{0}%。", swq.GivePercent * 100));
                        }
                    }
                }
            }
            bool b1 = msg.CallValidate();
            if (b1 == true)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    // For method 3 nothing is saved here: the browser goes to wxpayment.aspx with
                    // the student, the typed amount and the current path as geturl, and the return
                    // keeps the insert below from running.
                    if (ddlPayMethod.SelectedValue == "3")//微信扫码充值
                    {
                        string _url = swq.URLAuthority + swq.SystemVirtualPath
                          + string.Format("wxpayment.aspx?studentid={0}&price={1}&geturl={2}",
                          Request.QueryString["StudentID"], tbxPayMoney.Text, swq.Web.PathAndQuery());
                        Response.Redirect(_url);
                        return;
                    }

                    // The returned pid is the new payment, used for the SMS and the print prompt.
                    // The method text is empty when its value is "0", and the expiration date is
                    // stored only for type 3, DBNull otherwise.
                    int pid = PaymentManager.InsertPaymentTran(
                        Int32.Parse(labStudentID.Text),
                        labStudentName.Text,
                        Int32.Parse(ddlPaymentType.SelectedValue),
                        ddlPaymentType.SelectedItem.Text,
                        Int32.Parse(ddlPayMethod.SelectedValue),
                        ddlPayMethod.SelectedValue == "0" ? "" : ddlPayMethod.SelectedItem.Text,
                        swq.Tools.GetDecimal(tbxPayMoney.Text),
                        GetNowDateTime(tbxDateAndTime.Text),
                        tbxRemark.Text,
                        Int32.Parse(ddlPaymentType.SelectedValue) == 3 ? tbxCreditExpiration.Text : (object)DBNull.Value,
                        Int32.Parse(ddlPostSchool.SelectedValue),
                        ddlPostSchool.SelectedItem.Text,
                        Int32.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        0L, PaymentCreateType.默认);

                    // The message is sent only when the box is checked and the type is 1.
                    if (cbxSMS.Checked == true)
                    {
                        if (Int32.Parse(ddlPaymentType.SelectedValue) == 1)
                        {
                            swq.SystemMsg.Event_Payment(
                                pid,
                                ddlPaymentType.SelectedItem.Text,
                                ddlPayMethod.SelectedItem.Text,
                                decimal.Parse(tbxPayMoney.Text),
                                swq.Tools.GetInt(Request.QueryString["StudentID"])
                                );
                        }
                    }
                    // When printing is to be offered, the return URL is the current query without
                    // studentid; otherwise a redirect to the same URL reloads the page with GET,
                    // so a browser refresh does not post the form again.
                    if (swq.InputPaymentAfterAskPrint == true)
                    {
                        QueryString qs = new QueryString(Request.Url.Query);
                        qs.Remove("studentid");
                        string url = qs.ToUrlString(true);
                        ReportServer1.InputPaymentAfterAskPrint(ReportClass.Payment_DefaultID(),
                                                                pid,
                                                                "充值单",
                                                                url);
                    }
                    else
                    {
                        Response.Redirect(Request.Url.PathAndQuery);
                    }
                }
            }
        }
        /// <summary>
        /// 显示学员照片
        /// </summary>
        /// <param name="StudentID"></param>
        private void accStuPhoto(int StudentID)
        {
            // FindControl returns null when fvStudent has no bound row, so this needs StuBind to
            // have bound data first.
            Image img = (Image)fvStudent.FindControl("imgPhoto");
            img.ImageUrl = "../../GetStudentPhoto.aspx?StudentID=" + StudentID;
            img.ToolTip = "学员相片";
            img.Visible = true;
        }
        #region 操作
        //编辑模式
        public int id
        {
            get
            {
                // -1 means no row is in edit mode; ViewState keeps the value across postbacks so
                // ItemDataBound can find the edited row.
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        //按钮
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                // The CommandArgument is the PaymentID that ItemDataBound compares as text with
                // each row.
                id = Int32.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                // Mode holds the PaymentID from CommandArgument, and the input controls are read
                // from the row being edited.
                int Mode = Convert.ToInt32(e.CommandArgument);

                DropDownList ddlPayMethod = (DropDownList)repBlock.Items[e.Item.ItemIndex].FindControl("ddlPayMethod");
                DropDownList ddlPostSchool = (DropDownList)repBlock.Items[e.Item.ItemIndex].FindControl("ddlPostSchool");
                TextBox tbxPayMoney = (TextBox)repBlock.Items[e.Item.ItemIndex].FindControl("tbxPayMoney");
                TextBox tbxDateAndTime = (TextBox)repBlock.Items[e.Item.ItemIndex].FindControl("tbxDateAndTime");
                TextBox tbxRemark = (TextBox)repBlock.Items[e.Item.ItemIndex].FindControl("tbxRemark");
                TextBox tbxCreditExpiration = (TextBox)repBlock.Items[e.Item.ItemIndex].FindControl("tbxCreditExpiration");

                // decimal.Parse throws on amount text that is not a number; a missing method
                // selection is sent as 0 with an empty name.
                bool b1 = PaymentManager.UpdatePaymentTran(decimal.Parse(tbxPayMoney.Text),
                                    ddlPayMethod.SelectedItem == null ? 0 : Int32.Parse(ddlPayMethod.SelectedValue),
                                    ddlPayMethod.SelectedItem == null ? "" : ddlPayMethod.SelectedItem.Text,
                                    tbxDateAndTime.Text.Trim(),
                                    tbxRemark.Text.Trim(),
                                    tbxCreditExpiration.Text,
                                    Int32.Parse(ddlPostSchool.SelectedValue),
                                    ddlPostSchool.SelectedItem.Text,
                                    true,
                                    Mode
                                    );

                // On success edit mode ends, and StuBind runs again because the balance shown in
                // the header may have changed.
                if (b1 == true)
                {
                    id = -1;
                    StuBind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }

            }
            else if (e.CommandName == "Delete")
            {
                int Mode = Convert.ToInt32(e.CommandArgument);
                // A payment that has been printed (PrintCount above 0) is left in place; the cast
                // needs a non-null int.
                int PrintCount = (int)db.GetValue("Payment", "PrintCount", "PaymentID", Mode);
                if (PrintCount == 0)
                {
                    bool b1 = PaymentManager.DeletePaymentTran(-1, Mode);
                    if (b1 == true)
                    {
                        StuBind();
                        swq.Web.InsertSysLog(UserEvent.Delete);
                    }
                }

            }
            // Runs after every command, so the list shows the new id and any change.
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            bool IsEditMode = false;
            // Header, footer and separator items are skipped, since they have no data row.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv10 = (DataRowView)e.Item.DataItem;
                string _PaymentID = drv10["PaymentID"].ToString();
                int _PrintCount = (int)drv10["PrintCount"];
                // A row whose PaymentID matches id shows the edit panel; printed rows below switch
                // back to the plain panel even when selected.
                if (_PaymentID != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    IsEditMode = true;
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
                if (_PrintCount > 0)
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int PaymentTypeID = (int)drv["PaymentTypeID"];
                int LockState = (int)drv["LockState"];
                int UserID = (int)drv["UserID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];
                int PostSchoolID = (int)drv["PostSchoolID"];

                // A BillID above 0 marks the payment as tied to a bill; 0 is the default used by
                // GetInt64.
                bool isOldBill = swq.Data.GetInt64(drv["BillID"], 0) > 0;
                // Types 5 and 6 and rows tied to a bill cannot be deleted in either module.
                if (PaymentTypeID == 5 || PaymentTypeID == 6||isOldBill)
                {
                    swq.Web.VisualDelButtons(e.Item);
                }
                if (ModuleType == ModuleType.Register)
                {
                    // In the register module, a user who fails IsPurview for the row's user,
                    // school and insert time gets neither edit nor delete, and neither does anyone
                    // on a printed row.
                    bool IsPurview = this.IsPurview(UserID, PostSchoolID, InsertTime);
                    if (IsPurview == false)
                    {
                        swq.Web.VisualEditButtons(e.Item);
                        swq.Web.VisualDelButtons(e.Item);
                    }
                    if (_PrintCount > 0)
                    {
                        swq.Web.VisualEditButtons(e.Item);
                        swq.Web.VisualDelButtons(e.Item);
                    }
                }
                if (IsEditMode)
                {
                    int PayMethodID = (int)drv["PayMethodID"];
                    DropDownList ddlPayMethod = (DropDownList)e.Item.FindControl("ddlPayMethod");
                    // A row paid by method 2 or 3 shows the full list, locked and set to its
                    // method; other rows get a list without 2, 3 and 5, or the wallet only for
                    // types 5 and 6.
                    switch (PayMethodID)
                    {
                        case 2://余额消费不允许修改--填充
                        case 3://信用卡只能用editor，而不能自己修改
                            ddlPayMethod.Enabled = false;
                            ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "");
                            ddlPayMethod.DataBind();
                            swq.Web.Selected(ddlPayMethod, PayMethodID);
                            break;
                        default:
                            if (PaymentTypeID == 5 || PaymentTypeID == 6)
                            {
                                ddlPayMethod.Items.Clear();
                                ddlPayMethod.Items.Add(new ListItem("钱包", "2"));//余额消费不允许修改--
                                swq.Web.Selected(ddlPayMethod, PayMethodID);
                            }
                            else
                            {
                                DataTable dt_pm = swq.Cache.GetPayMethod().Copy();
                                swq.Data.Remove(dt_pm, 2);
                                swq.Data.Remove(dt_pm, 3);
                                swq.Data.Remove(dt_pm, 5);
                                ddlPayMethod.DataSource = swq.Cache.Fill(dt_pm, "");
                                ddlPayMethod.DataBind();
                                swq.Web.Selected(ddlPayMethod, PayMethodID);
                            }
                            break;
                    }
                    // Applied after either branch, so types 5 and 6 always show only the wallet.
                    if (PaymentTypeID == 5 || PaymentTypeID == 6)//免单/折扣
                    {
                        ddlPayMethod.Items.Clear();
                        ddlPayMethod.Items.Add(new ListItem("钱包", "2"));//余额消费不允许修改
                        swq.Web.Selected(ddlPayMethod, PayMethodID);
                    }
                    //-----物理校区--必选
                    DropDownList ddlPostSchool = (DropDownList)e.Item.FindControl("ddlPostSchool");
                    // null as the fill argument, where the entry form uses Rs.Strings.请选择, means
                    // no prompt line.
                    ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), null);
                    ddlPostSchool.DataBind();
                    swq.Web.Selected(ddlPostSchool, PostSchoolID, HistoryKeys.SchoolID);
                    // Register users may edit the amount; finance users may only when EditRecharge
                    // is true, and types 5 and 6 and bill rows are then locked below.
                    switch (ModuleType)
                    {
                        case ModuleType.Register:
                            ((TextBox)e.Item.FindControl("tbxPayMoney")).Enabled = true;
                            break;
                        case ModuleType.Finance:
                            ((TextBox)e.Item.FindControl("tbxPayMoney")).Enabled = swq.EditRecharge;
                            break;
                    }
                    if (PaymentTypeID == 5 || PaymentTypeID == 6 || isOldBill)
                    {
                        ((TextBox)e.Item.FindControl("tbxPayMoney")).Enabled = false;
                    }
                    // Type 1 and 2 rows are the only ones that may change method.
                    if (PaymentTypeID > 2)
                    {
                        ddlPayMethod.Enabled = false;
                    }
                    //----------------------录入时间由权限控制-2007.12.14----------------
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        ((TextBox)e.Item.FindControl("tbxDateAndTime")).Enabled = false;
                    }
                    // The expiration box is hidden except on credit rows.
                    if (PaymentTypeID != 3)//信用
                    {
                        ((TextBox)e.Item.FindControl("tbxCreditExpiration")).Visible = false;
                    }
                    //----登录状态检测
                    if (UserInfo.SchoolID > 0)
                    {
                        // A user bound to a school (SchoolID above 0) cannot move the payment to
                        // another school.
                        ddlPostSchool.Enabled = false;
                    }
                }
            }
        }
        #endregion
    }
}
