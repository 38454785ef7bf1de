/*
 * Code-behind for a page that records, lists, edits and deletes wallet payment entries for the one
 * student named by the StudentID query value. Page_Load demands permissions by module type and
 * trims the payment type and method lists. It fills the lookup lists and, on first load with a
 * StudentID, calls StuBind for the student header and shortfall and Bind for the paged payment
 * history. ddlPaymentType_SelectedIndexChanged reshapes the method list and SMS option for the
 * chosen type. btnPost_Click validates the whole form, then either redirects to wxpayment.aspx or
 * inserts through PaymentManager. The grid event handlers call StuBind and Bind again after each
 * change, so the header and the list show the same data.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Collections.Generic;
using System.Data.OleDb;
using VELLEREN;
using VELLEREN.Kernel;
namespace VELLEREN.Register
{
    /// <summary>
    /// Relies on inherited members such as ModuleType, UserInfo, CallPurview and IsPurview, which
    /// the handlers below use without qualification.
    /// </summary>
    public class StuPayment : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        /// <summary>
        /// Report control that registers the default payment report in Page_Load and can ask to
        /// print a new entry after btnPost_Click inserts it.
        /// </summary>
        protected VELLEREN.UserCol.ReportServer ReportServer1;
        protected HtmlGenericControl divSellInfo;
        protected HtmlGenericControl spanMissing;
        protected Label labMissing;
        protected Label labStudentID;
        protected FormView fvStudent;
        protected Label labStudentName;
        protected DropDownList ddlPaymentType;
        protected DropDownList ddlPayMethod;
        protected TextBox tbxPayMoney;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxRemark;
        /// <summary>
        /// Row holding the credit due date box; ddlPaymentType_SelectedIndexChanged shows it only
        /// while payment type 3 is selected.
        /// </summary>
        protected HtmlTableRow trCredit;
        protected TextBox tbxCreditExpiration;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected CheckBox cbxSMS;
        protected Button btnPost;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl labBack;
       
        protected void Page_Load(object sender, EventArgs e)
        {
            // Module type decides which permission group and purview are demanded and what the
            // title is; a module type matching neither case demands no purview here.
            switch (this.ModuleType)
            { 
                case VELLEREN.ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员收费登记);
                      Title = "钱包管理-客服";
                    // Items are addressed by position, so these indexes depend on the order of
                    // entries in the markup list; the Finance module keeps positions 1 and 6
                    // enabled.
                    this.ddlPaymentType.Items[1].Enabled = false;
                    this.ddlPaymentType.Items[6].Enabled = false;
                    break;
                case VELLEREN.ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员充值管理);
                      Title = "钱包管理-财务";
                    break;
            }

            // Position 2 of the type list is switched off when credit is disabled in settings.
            if (!swq.CreditEnabled)
                ddlPaymentType.Items[2].Enabled = false;

            swq.JScript.wpCalendar();
            ReportServer1.RegConfirm(ReportClass.Payment_DefaultID(), "充值单");
            // The onfocus handler calls showCalendar, which the wpCalendar registration above
            // makes available to the page.
            tbxCreditExpiration.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                // With PayMethodDef set, Copy() gives a separate table so the removals below do
                // not touch the cached one; otherwise Fill builds the table with a prompt row.
                DataTable newTable =
                swq.PayMethodDef ? swq.Cache.GetPayMethod().Copy() : swq.Cache.Fill(swq.Cache.GetPayMethod(), "请选择");
                
                Application.Lock();

                // Wallet, free and other are removed from the methods offered for a new entry, and
                // 微信 stays only when StuWXSM is on.
                swq.Data.Remove(newTable, (int)PaymentMethods.钱包支付);
                if (!swq.StuWXSM)
                    swq.Data.Remove(newTable, (int)PaymentMethods.微信);
                swq.Data.Remove(newTable, (int)PaymentMethods.免费);
                swq.Data.Remove(newTable, (int)PaymentMethods.其它);

                Application.UnLock();

                ddlPayMethod.DataSource = swq.Cache.Fill(newTable, "");
                ddlPayMethod.DataBind();
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), SafeConverter.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), SafeConverter.Strings.请选择);
                ddlUser.DataBind();
                // The entry time box starts at the current time; the value set here pairs with the
                // GetNowDateTime call that btnPost_Click makes on the same box.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
               
                // Without a StudentID neither the header nor the history grid is bound, and
                // btnPost_Click later rejects the post with a message.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    StuBind(); 
                    Bind();
                }
                cbxSMS.Checked = true;
                // Preselection of the cash item only happens on first load and only when
                // PayMethodDef is set.
                if (swq.PayMethodDef)
                    swq.Web.Selected(ddlPayMethod, "现金");
       
            }
        }

        /// <summary>
        /// Fills the form view and labels from the student row; labStudentID and labStudentName
        /// later feed the insert in btnPost_Click, so this must have bound a row first. int.Parse
        /// throws if StudentID is not an integer. An empty result leaves every control as it was.
        /// When a Payed query value is present, the sale panel is shown and the balance is compared
        /// with it.
        /// </summary>
        private void StuBind()
        {
            DataTable dtb = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            if (dtb.Rows.Count > 0)
            {
                fvStudent.DataSource = dtb;
                fvStudent.DataBind();
                labStudentID.Text = dtb.Rows[0]["StudentID"].ToString();
                labStudentName.Text = dtb.Rows[0]["StudentName"].ToString();
                if (!string.IsNullOrEmpty(Request.QueryString["Payed"]))
                {
                    divSellInfo.Visible = true;
                    // The cast needs AvailableMoney to be a non-null decimal column, otherwise it
                    // throws.
                    decimal availableMoney = (decimal)dtb.Rows[0]["AvailableMoney"];
                    decimal payed = decimal.Parse(Request.QueryString["Payed"]);
                    // Example: AvailableMoney 30 and Payed 50 give 30 - 50 = -20, so the label
                    // shows the currency symbol plus 20 and the amount box is prefilled with 20.
                    // AvailableMoney 80 gives 30 and takes the else branch, which hides the span.
                    if (availableMoney - payed < 0)
                    {
                        // The "0.####" format keeps up to four decimals and drops trailing zeros,
                        // so 20.50 prints as 20.5.
                        labMissing.Text = swq.CurrentCurrencySymbol + Math.Abs((availableMoney - payed)).ToString("0.####");
                        spanMissing.Visible = true;
                        tbxPayMoney.Text = Math.Abs(availableMoney - payed).ToString("0.####");
                    }
                    else
                    {
                        labMissing.Text = "0";
                        spanMissing.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows pages of 20 rows with AllShow set; the pager markup is built from the same record
        /// only after bind has run the query with it, so the order of these calls matters.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);

        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record)
        {
            // Opens a separate connection for the paged query and returns the table inside the
            // using block, so the connection is disposed only after the DataTable is produced.
            using (OleDbConnection pagerMyCon = new OleDbConnection(db.ConnectionString))
            {
                pagerMyCon.Open();
                OleDbCommand myCmd = new OleDbCommand();
                myCmd.Connection = pagerMyCon;
                // The student ID is parsed to int before it is formatted into the text, so a
                // non-numeric value throws here. Rows come newest first, and PaymentID breaks ties
                // on equal DateAndTime.
                myCmd.CommandText = string.Format("Select * from Payment where StudentID={0} order by DateAndTime desc,PaymentID desc", int.Parse(Request.QueryString["StudentID"]));
                DataTable dt = Pager.accRecord(myCmd, record);
                return dt;

            }
        }



        /// <summary>
        /// Called from grid binding to show an amount in currency format. The decimal count comes
        /// from the wei query value, defaulting to 2: 12.5 gives format "c2" and two decimals in
        /// the current culture. value must be a boxed decimal or the cast throws.
        /// </summary>
        public string getMoney(object value)
        {
            int wei=int.Parse(Request.QueryString["wei"]??"2");
           return  ((decimal)value).ToString("c"+wei);
        }





        /// <summary>
        /// Runs on a type change: the credit row shows only for type 3, then the method list is
        /// rebuilt and the SMS box enabled to match the new type.
        /// </summary>
        protected void ddlPaymentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlPaymentType.SelectedValue) == 3)
                trCredit.Visible = true;
            else
                trCredit.Visible = false;

            // Types 2 and 3 drop wallet, 微信, free and other; types 4, 7 and 8 get only the wallet
            // item with value 2; every other type drops just wallet and other.
            switch (int.Parse(ddlPaymentType.SelectedValue))
            {
                case 2:
                case 3:
                    System.Data.DataTable dta = swq.Cache.GetPayMethod().Copy();
                    swq.Data.Remove(dta, (int)PaymentMethods.钱包支付);
                    swq.Data.Remove(dta, (int)PaymentMethods.微信);
                    swq.Data.Remove(dta, (int)PaymentMethods.免费);
                    swq.Data.Remove(dta, (int)PaymentMethods.其它);
                    Application.UnLock();

                    ddlPayMethod.DataSource = swq.Cache.Fill(dta, "");
                    ddlPayMethod.DataBind();
                    break;
                case 4:
                case 7:
                case 8:
                    ddlPayMethod.Items.Clear();
                    ddlPayMethod.Items.Add(new ListItem("钱包", "2"));
                    break;
                default:
                    System.Data.DataTable dtb = swq.Cache.GetPayMethod().Copy();
                    Application.Lock();

                    swq.Data.Remove(dtb, (int)PaymentMethods.钱包支付);
                    swq.Data.Remove(dtb, (int)PaymentMethods.其它);
                    Application.UnLock();

                    ddlPayMethod.DataSource = swq.Cache.Fill(dtb, "");
                    ddlPayMethod.DataBind();
                    break;
            }

            // SMS can be chosen only for types 1, 3 and 7, the same types for which btnPost_Click
            // raises the payment message.
            switch (int.Parse(ddlPaymentType.SelectedValue))
            {
                case 1://现金充值
                case 3://信用充值
                case 7://赠送
                    cbxSMS.Enabled = true;
                    break;
                default:
                    cbxSMS.Enabled = false;
                    break;
            }
            
        }


        /// <summary>
        /// Every check adds to msg rather than returning early, so the user sees all problems at
        /// once; nothing is saved unless msg.CallValidate passes.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            VerifyPost();

            Message msg = new Message();

            // A school value of "0" is the prompt row added by Fill, so it counts as no choice.
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                msg.Add(SafeConverter.Messages.请选择校区);

            }

            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                msg.Add("请选择学员。");
            }


            decimal payMoney = swq.Tools.GetDecimal(tbxPayMoney.Text);
            if (payMoney == 0)
            {
                msg.Add("金额不能为零。");
            }

            if (ddlPayMethod.SelectedIndex == -1 && ddlPayMethod.SelectedIndex == -1) {
                msg.Add("请选择收款方式！");
            
            }
            // Method value "0" is likewise the prompt row and counts as no selection.
            if (ddlPayMethod.SelectedItem != null && ddlPayMethod.SelectedValue == "0")
            {
                msg.Add("请选择收款方式！");
            }

            // This check goes by list position 2, not by type value.
            if (ddlPaymentType.SelectedIndex == 2 && tbxCreditExpiration.Text.Trim() == "")
            {
                msg.Add("请输入还款日期！");
            }

            // isPayIn starts true, so a type not listed in the switch is treated as money coming
            // in. Types 1, 3 and 7 need a non-negative amount; types 2, 4, 8 and 12 need a
            // non-positive one. Example: type 4 with amount 50 adds the message asking for a
            // negative number.
            bool isPayIn = true;

            switch (int.Parse(ddlPaymentType.SelectedValue))
            {
                case 1://现金充值
                    isPayIn = true;
                    break;
                case 2://钱包抵扣
                    isPayIn = false;
                    break;
                case 3://信用充值
                    isPayIn = true;
                    break;
                case 4://导出钱包
                    isPayIn = false;
                    break;
                case 7://赠送
                    isPayIn = true;
                    break;
                case 8://取消赠送
                    isPayIn = false;
                    break;
                case 12://忽略金额
                    isPayIn = false;
                    break;          
            }

            // Zero passes both sign checks, but the zero check above has already added a message
            // for it.
            if (isPayIn && payMoney < 0)
            {
                msg.Add("请输入正数。");
            }
            if (!isPayIn && payMoney > 0)
            {
                msg.Add("请输入负数。");
            }


            if (ddlPaymentType.SelectedValue == ((int)CashFlowType.赠送).ToString() && !swq.GiveEnabled)
            {
                msg.Add("系统当前设置不允许赠送。");
            }

            // Credit limit: when CreditStuMax is positive, the student's summed CreditMoney plus
            // the absolute amount must not exceed it. Example: limit 1000, already used 800,
            // amount 300 gives 1100 > 1000, so the message shows the symbol with 1000 and with
            // 800.
            if (ddlPaymentType.SelectedValue == ((int)CashFlowType.借款).ToString())
            {
                if (Math.Abs(payMoney) > 0)
                {
                    if (swq.CreditStuMax > 0)
                    {
                        decimal CreditMoney = swq.Data.GetDecimal(db.GetSUM("Student", "CreditMoney", "StudentID=" + int.Parse(Request.QueryString["StudentID"])));
                        if ((CreditMoney + Math.Abs(payMoney)) > swq.CreditStuMax)
                        {
                            msg.Add(string.Format("信用总金额不得大于{1}{0}，已用额度{1}{2}。", swq.CreditStuMax, swq.CurrentCurrencySymbol, CreditMoney));
                        }
                    }
                }
                if (tbxCreditExpiration.Text.Trim() == "") {
                    msg.Add("请输入归还日期。");
                }
            }
            // Gift limit: with a positive GivePercent, the new amount plus the student's GiveMoney
            // must not exceed the total PayMoney of types 1 and 2 times GivePercent. DBNull
            // results count as 0. Example: GivePercent 0.1, paid 2000, given 150, new 100 gives
            // 250 > 200, and the message shows 10%.
            if (ddlPaymentType.SelectedValue == ((int)CashFlowType.赠送).ToString())
            {
               
                if (Math.Abs(payMoney) > 0)
                {
                    if (swq.GivePercent > 0)
                    {
                        object o1 = db.getItems("Select GiveMoney from Student where StudentID = " + int.Parse(Request.QueryString["StudentID"]))[0];
                        object o2 = db.getItems("Select SUM(PayMoney) from Payment where PaymentTypeID in (1,2) and StudentID = " + int.Parse(Request.QueryString["StudentID"]))[0];
                        if (Convert.IsDBNull(o1))
                            o1 = 0;
                        if (Convert.IsDBNull(o2))
                            o2 = 0;
                        if (payMoney + Convert.ToDecimal(o1) > Convert.ToDecimal(o2) * swq.GivePercent)
                        {
                            msg.Add(string.Format("赠送金额不得大于{0}%。", swq.GivePercent * 100M));
                        }
                    }
                }
            }

            if (msg.CallValidate())
            {
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {                
                    // Method value 3 hands off to wxpayment.aspx with the student, the raw amount
                    // text and the current path as geturl; no entry is inserted on this path.
                    if (ddlPayMethod.SelectedValue == "3")//微信支付
                    {                    
                        string url = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&geturl={2}", Request.QueryString["StudentID"], tbxPayMoney.Text, swq.Web.PathAndQuery());
                        Response.Redirect(url);
                        return;
                    }
                    // Passes each ID together with its display text; the credit due date is sent
                    // only for type 3 and DBNull otherwise. Student ID and name come from the
                    // labels StuBind filled, and the amount is parsed again from the box.
                    int PaymentID = PaymentManager.InsertPaymentTran(
                        int.Parse(labStudentID.Text),
                        labStudentName.Text,
                        int.Parse(ddlPaymentType.SelectedValue),
                        ddlPaymentType.SelectedItem.Text,
                        int.Parse(ddlPayMethod.SelectedValue),
                        ddlPayMethod.SelectedValue == "0" ? "" : ddlPayMethod.SelectedItem.Text,
                        swq.Tools.GetDecimal(tbxPayMoney.Text),
                        GetNowDateTime(tbxDateAndTime.Text),
                        tbxRemark.Text,
                        int.Parse(ddlPaymentType.SelectedValue) == 3 ?tbxCreditExpiration.Text: Convert.DBNull,
                        int.Parse(ddlPostSchool.SelectedValue),
                        ddlPostSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text
                        ,0L
                        ,PaymentCreateType.默认
                        );
                    // A checked SMS box only matters for types 1, 3 and 7. The amount goes through
                    // decimal.Parse on the raw text, which throws on text that GetDecimal accepted
                    // in another form.
                    if (cbxSMS.Checked)
                    {
                        switch (int.Parse(ddlPaymentType.SelectedValue))
                        {
                            case 1://现金
                            case 3://信用
                            case 7://赠送
                                swq.SystemMsg.Event_Payment(PaymentID,
                                    ddlPaymentType.SelectedItem.Text,
                                    ddlPayMethod.SelectedItem.Text,
                                    decimal.Parse(tbxPayMoney.Text),
                                    swq.Tools.GetInt(Request.QueryString["StudentID"]),
                                    UserInfo.SchoolID, UserInfo.UserID);
                                break;
                        }
                    }

                    // Either asks to print the new entry, passing the current query without
                    // studentid, or redirects to the same URL so the page reloads by GET with a
                    // fresh form and grid.
                    if (swq.InputPaymentAfterAskPrint)
                    {
                        QueryString query = new QueryString(Request.Url.Query);
                        query.Remove("studentid");
                        string queryString = query.ToUrlString(true);
                        ReportServer1.InputPaymentAfterAskPrint(ReportClass.Payment_DefaultID(), PaymentID, "充值单", queryString);
                    }
                    else
                    {
                        Response.Redirect(Request.Url.PathAndQuery);
                    }                
                }

            }
        }


        /// <summary>
        /// Leaving edit mode needs a rebind so the row renders in view mode again.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }



        /// <summary>
        /// The student name is read before the delete so the log entry can still name the student;
        /// -1 is passed as the first argument of DeletePaymentTran. On success StuBind refreshes
        /// the balance header and Bind the list.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int paymentID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            string studentName = db.GetValue("Payment", "StudentName", "PaymentID", paymentID).ToString();
            if (PaymentManager.DeletePaymentTran(-1,paymentID))
            {
                StuBind();
                Bind();

                // The literal <员工> and <日期> markers are left in the text for InsertSysLog.
                string strr = string.Format("<员工>于<日期>删除了{0}号充值单，隶属于学员{1}。", paymentID, studentName);





                swq.Web.InsertSysLog(strr, true, UserEvent.Delete);
            }
        }

        /// <summary>
        /// Reads the edited values from the row template: cells 2, 4, 5 and 6 each hold their
        /// TextBox at Controls[1], so a change to column order or template layout breaks these
        /// casts. decimal.Parse throws on an empty or invalid amount.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {

            GridViewRow row = GridView1.Rows[e.RowIndex];
            int paymentID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // These locals shadow the page fields of the same name and refer to the lists inside
            // the edited row.
            DropDownList ddlPayMethod = (DropDownList)row.FindControl("ddlPayMethod");
            DropDownList ddlPostSchool = (DropDownList)row.FindControl("ddlPostSchool");

            // A method list with no selected item sends 0 and empty text.
            bool success = PaymentManager.UpdatePaymentTran(
                decimal.Parse(((TextBox)row.Cells[2].Controls[1]).Text),
                 ddlPayMethod.SelectedItem == null ? 0 : int.Parse(ddlPayMethod.SelectedValue),
                  ddlPayMethod.SelectedItem == null ? "" : ddlPayMethod.SelectedItem.Text,
                ((TextBox)row.Cells[4].Controls[1]).Text,
                ((TextBox)row.Cells[5].Controls[1]).Text,
                ((TextBox)row.Cells[6].Controls[1]).Text,
                int.Parse(ddlPostSchool.SelectedValue),
                ddlPostSchool.SelectedItem.Text,
                true,
                paymentID);
                

            // On success the grid leaves edit mode and both header and list are rebound before the
            // update is logged.
            if (success)
            {
                GridView1.EditIndex = -1;
                StuBind();
                Bind();


                string studentName = db.GetValue("Payment", "StudentName", "PaymentID", paymentID).ToString();

                string str = string.Format("<员工>于<日期>编辑了{0}号充值单，隶属于学员{1}。", paymentID, studentName);



                swq.Web.InsertSysLog(str, true, UserEvent.Update);
            }

        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Rebinding after setting EditIndex makes RowDataBound see this row in edit mode and
            // configure its edit controls.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// Hides delete for payment types 5 and 6 and for rows with a positive BillID. In the
        /// Register module, edit and delete are also hidden when IsPurview rejects the row's user,
        /// school and insert time, or when the row has been printed at least once.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int paymentTypeID = (int)drv["PaymentTypeID"];
                int lockState = (int)drv["LockState"];
                int userID = (int)drv["UserID"];
                DateTime insertTime = (DateTime)drv["InsertTime"];
                int postSchoolID = (int)drv["PostSchoolID"];
                int printCount = (int)drv["PrintCount"];
                // 0 is the fallback value given to GetInt64, so only a positive BillID counts as a
                // bill.
                bool hasBillID=swq.Data.GetInt64(drv["BillID"],0L)>0L;
                if ((paymentTypeID == 5 || paymentTypeID == 6) || hasBillID) //选择过票据的充值单不允许删除
                {
                    swq.Web.VisualDelButtons(e.Row);
                }

                if(this.ModuleType==VELLEREN.ModuleType.Register)
                {
                    bool purview=IsPurview(userID, postSchoolID, insertTime);
                    if (!purview)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    
                    }
                    if (printCount > 0)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    
                    }                
                
                
                }

                if (swq.Web.IsEdit(e.Row))
                {
                    int payMethodId = (int)drv["PayMethodID"];
                    DropDownList ddlPayMethod = (DropDownList)e.Row.FindControl("ddlPayMethod");

                    // Methods 2, 3 and 4 show the full method list but are locked. Other methods
                    // get the filtered list, or just the wallet item for types 5 and 6.
                    switch (payMethodId)
                    {
                        case 2:
                        case 3:
                        case 4:
                            ddlPayMethod.Enabled = false;
                            ddlPayMethod.DataSource = swq.Cache.Fill(swq.Cache.GetPayMethod(), "");
                            ddlPayMethod.DataBind();
                            swq.Web.Selected(ddlPayMethod, payMethodId, HistoryKeys.PayMethodID); 
                            break;
                        default:
                            if (paymentTypeID == 5 || paymentTypeID==6)
                            {
                                ddlPayMethod.Items.Clear();
                                ddlPayMethod.Items.Add(new ListItem("钱包", "2"));
                                swq.Web.Selected(ddlPayMethod, payMethodId, HistoryKeys.PayMethodID); 
                            }
                            else
                            {
                                System.Data.DataTable dataTable = swq.Cache.GetPayMethod().Copy();
                                swq.Data.Remove(dataTable, (int)PaymentMethods.钱包支付);
                                swq.Data.Remove(dataTable, (int)PaymentMethods.微信);
                                swq.Data.Remove(dataTable, (int)PaymentMethods.免费);
                                swq.Data.Remove(dataTable, (int)PaymentMethods.其它);

                                ddlPayMethod.DataSource = swq.Cache.Fill(dataTable, "");
                                ddlPayMethod.DataBind();
                                swq.Web.Selected(ddlPayMethod, payMethodId, HistoryKeys.PayMethodID);  
                            }
                            break;
                    }
                    // This runs after the switch, so rows of types 5 and 6 always end with only
                    // the wallet item, whatever their method.
                    if (paymentTypeID == 5 || paymentTypeID==6)
                    {
                        ddlPayMethod.Items.Clear();
                        ddlPayMethod.Items.Add(new ListItem("钱包", "2"));
                        swq.Web.Selected(ddlPayMethod, payMethodId, HistoryKeys.PayMethodID);
                    }
                     DropDownList ddlPostSchool = (DropDownList)e.Row.FindControl("ddlPostSchool");
                    ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool());
                    ddlPostSchool.DataBind();
                    swq.Web.Selected(ddlPostSchool, postSchoolID, HistoryKeys.SchoolID);
                    // The amount is editable in Register and, in Finance, only when EditRecharge
                    // is set. The check below runs afterwards and switches it off for types 5 and
                    // 6 and for billed rows.
                    switch (this.ModuleType)
                    { 
                        case VELLEREN.ModuleType.Register:  ((TextBox)e.Row.FindControl("tbxPayMoney")).Enabled = true;
                            break;
                        case VELLEREN.ModuleType.Finance:  ((TextBox)e.Row.FindControl("tbxPayMoney")).Enabled = swq.EditRecharge;
                            break;
                    }
                    if (paymentTypeID == 5 || paymentTypeID == 6 || hasBillID)//选择过票据的充值单的充值金额不允许编辑
                    {
                        ((TextBox)e.Row.FindControl("tbxPayMoney")).Enabled = false;
                    }
                    // The method list is locked for any type above 2, on top of the locking in the
                    // switch.
                    if (paymentTypeID > 2)
                    {
                        ddlPayMethod.Enabled = false;
                    }

                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                        ((TextBox)e.Row.FindControl("tbxDateAndTime")).Enabled = false;

                    // The credit due date box stays visible only for type 3.
                    if (paymentTypeID != 3)
                        ((TextBox)e.Row.FindControl("tbxCreditExpiration")).Visible = false;

                    // A user tied to a school (SchoolID > 0) cannot move the entry to another
                    // school.
                    if (UserInfo.SchoolID > 0) ddlPostSchool.Enabled = false;


                }

            }
        }




        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
          
        }


        
    }
}
