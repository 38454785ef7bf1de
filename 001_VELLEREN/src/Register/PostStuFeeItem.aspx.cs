/*
 * Shows the form for adding or editing a StuFeeItem record that is tied to a bill item. On the
 * first load it fills the school and user dropdowns. If the query string has no StuFeeItemID, it
 * reads the bill item, keeps its product ID, amount, unit price, unit name and price in ViewState,
 * and calls SetDate to prefill the form. SetDate uses either an existing record for the same
 * StudentID and ProductID or today's date. If StuFeeItemID is present, it loads that record. On
 * save, new entries with type "0" are inserted and everything else becomes an update. The click
 * then writes a log entry and redirects.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    public class PostStuFeeItem : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected Label labFeeItemName;
        protected HtmlTableRow trType;
        protected RadioButtonList rblType;
        protected Label labUnitPrice;
        protected Label labAmount;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected TextBox tbxAmount;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxNextPrice;
        protected TextBox tbxRemark;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected Button btnSave;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load runs on every request, including postbacks, and it runs before
            // btnSave_Click in the page life cycle. That means this group check also covers
            // saving.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // Without this purview the entry-date box is disabled. A browser does not post back a
            // disabled input, so the save reads the text that was put there on load.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
            swq.JScript.wpCalendar();
            // Both date boxes call the client-side showCalendar when they get focus.
            tbxStartDate.Attributes.Add("onfocus","javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus","javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                // Each list gets a leading please-choose item from Fill. The save handler rejects
                // a selected value of "0" in both lists.
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();
                // This is new-entry mode, so BillItemID must be in the query string. int.Parse
                // throws if it is missing or not a number.
                if (Request.QueryString["StuFeeItemID"] == null)
                {
                    DataTable dtBillItem = db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    if (dtBillItem.Rows.Count > 0)
                    {
                        labFeeItemName.Text = dtBillItem.Rows[0]["ProductName"].ToString();
                        // The price is shown as currency with two decimals, and the symbol comes
                        // from the current culture. The edit branch below shows the raw value
                        // instead.
                        labUnitPrice.Text = ((decimal)dtBillItem.Rows[0]["UnitPrice"]).ToString("c2");
                        // The amount and the unit are joined with no separator. For example,
                        // Amount 3 and UnitName 月 display as "3月".
                        labAmount.Text = dtBillItem.Rows[0]["Amount"].ToString() + dtBillItem.Rows[0]["UnitName"].ToString();
                        // SetDate reads these ViewState values: FeeItemID for the fee item,
                        // UnitName and Amount for the end date, and NextPrice as the default
                        // price. The direct casts need ProductID to be an int column and UnitPrice
                        // to be a decimal column, otherwise they throw InvalidCastException.
                        ViewState["FeeItemID"] = (int)dtBillItem.Rows[0]["ProductID"];
                        ViewState["Amount"] = Convert.ToInt32(dtBillItem.Rows[0]["Amount"]);
                        ViewState["UnitPrice"] = (decimal)dtBillItem.Rows[0]["UnitPrice"];
                        ViewState["UnitName"] = dtBillItem.Rows[0]["UnitName"].ToString();
                        // The price is stored as a string with two decimals, so a unit price of
                        // 1200 becomes "1200.00". SetDate copies it into tbxNextPrice unchanged.
                        ViewState["NextPrice"] = swq.Tools.GetDecimal(dtBillItem.Rows[0]["UnitPrice"]).ToString("f2");
                    }
                    // The entry time defaults to the server's current time in its default format.
                    // SetDate may overwrite it, so this assignment has to come before the call.
                    tbxDateAndTime.Text = DateTime.Now.ToString();
                    // Only new entries show the type row. In edit mode rblType is not offered, and
                    // the save always takes the update branch.
                    trType.Visible = true;
                    // This must run after the ViewState assignments above, because SetDate reads
                    // UnitName, Amount, FeeItemID and NextPrice from them.
                    SetDate();
                }
                else
                {
                    DataTable dtStuFeeItem = db.StuFeeItem.GetStuFeeItem(int.Parse(Request.QueryString["StuFeeItemID"]));
                    if (dtStuFeeItem.Rows.Count > 0)
                    {
                        // Access is checked against the record's own PostSchoolID before any of
                        // its fields are put on the form.
                        CallPurview(0, (int)dtStuFeeItem.Rows[0]["PostSchoolID"]);
                        swq.Web.Selected(ddlPostSchool, dtStuFeeItem.Rows[0]["PostSchoolID"]);
                        // The "d" format gives the short date pattern of the current culture, and
                        // that text is what the save sends back.
                        tbxStartDate.Text = swq.Tools.DateFormat(dtStuFeeItem.Rows[0]["StartDate"], "d");
                        tbxEndDate.Text = swq.Tools.DateFormat(dtStuFeeItem.Rows[0]["EndDate"], "d");
                        tbxAmount.Text = dtStuFeeItem.Rows[0]["Amount"].ToString();
                        tbxDateAndTime.Text = dtStuFeeItem.Rows[0]["DateAndTime"].ToString();
                        tbxNextPrice.Text = swq.Tools.GetDecimal(dtStuFeeItem.Rows[0]["NextPrice"]).ToString("f2");
                        tbxRemark.Text = dtStuFeeItem.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlPostSchool, dtStuFeeItem.Rows[0]["PostSchoolID"]);
                        swq.Web.Selected(ddlUser, dtStuFeeItem.Rows[0]["UserID"]);
                        // In this branch the bill item comes from the record's BillItemID, not
                        // from the query string. Amount and UnitName are not kept, so SetDate is
                        // not used on this path.
                        DataTable dtBillItem = db.Bill.GetBillItem((int)dtStuFeeItem.Rows[0]["BillItemID"]);
                        if (dtBillItem.Rows.Count > 0)
                        {
                            labFeeItemName.Text = dtBillItem.Rows[0]["ProductName"].ToString();
                            labUnitPrice.Text = dtBillItem.Rows[0]["UnitPrice"].ToString();
                            ViewState["FeeItemID"] = (int)dtBillItem.Rows[0]["ProductID"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every check adds its message to msg. Nothing is written unless CallValidate returns
        /// true.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            // A renewal price of zero or below is rejected, for example "0.00".
            if (swq.Tools.GetDecimal(tbxNextPrice.Text) <= 0)
            {
				msg.Add( "请正确输入续费金额。");
            }
            if (ddlUser.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择录入员);
            }
            // The null check covers a list with no selection before Value is read.
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择报名点);
            }
            if (msg.CallValidate())
            {
                // A row is inserted only for a new entry whose type is "0". SetDate picks "0" when
                // the student has no record for this product, and picks "1" when one exists, so a
                // renewal goes to the update branch. ProductID, BillItemID and StudentID must be
                // integers in the query string, and the student name is read from the Student
                // table by StudentID.
                if (Request.QueryString["StuFeeItemID"] == null && rblType.SelectedValue == "0")
                {
                    //写入收费项服务信息
                    bool bl = db.StuFeeItem.InsertStuFeeItemTran(int.Parse(Request.QueryString["ProductID"]),
                        int.Parse(Request.QueryString["BillItemID"]),
                        int.Parse(Request.QueryString["StudentID"]), db.GetValue(
                        "Student", "StudentName", "StudentID",
                        int.Parse(Request.QueryString["StudentID"])).ToString(),
                        tbxStartDate.Text.Trim(), tbxEndDate.Text.Trim(),
                        swq.Tools.GetInt(tbxAmount.Text),
                        tbxDateAndTime.Text.Trim(), swq.Tools.GetDecimal(tbxNextPrice.Text),
                        tbxRemark.Text.Trim(), int.Parse(ddlPostSchool.SelectedValue), 
                        ddlPostSchool.SelectedItem.Text, ddlUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue));
                    if (swq.SMSState)
                    {
                        try
                        {
                        }
                        catch { }
                    }
                    swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
                }
                else
                {
                    // This finds the row to update. A renewal finds it by StudentID and ProductID,
                    // the same pair SetDate used to choose type "1". An edit takes it directly
                    // from the query string.
                    int StuFeeItemID = 0;
                    if (Request.QueryString["StuFeeItemID"] == null)
                    {
                        StuFeeItemID = db.StuFeeItem.GetStuFeeItemID(int.Parse(Request.QueryString["StudentID"]),
                        int.Parse(Request.QueryString["ProductID"]));
                    }
                    else
                    {
                        StuFeeItemID = int.Parse(Request.QueryString["StuFeeItemID"]);
                    }
                    // Edits and renewals share this call. The dates, amount, price, remark, school
                    // and user all come from the form as they were posted.
                    db.StuFeeItem.UpdateStuFeeItemTran(swq.Tools.GetInt(Request.QueryString["BillItemID"]),
                        tbxStartDate.Text.Trim(), tbxEndDate.Text.Trim(), swq.Tools.GetInt(tbxAmount.Text),
                        tbxDateAndTime.Text.Trim(), swq.Tools.GetDecimal(tbxNextPrice.Text), tbxRemark.Text.Trim(), 
                        int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, ddlUser.SelectedItem.Text, 
                        int.Parse(ddlUser.SelectedValue), StuFeeItemID);
                    // Only an edit writes a detailed log line, naming the fee item label and the
                    // student name read back from the StuFeeItem row. Renewals log a plain update.
                    if(!string.IsNullOrEmpty(Request.QueryString["StuFeeItemID"]))
                    {
                        string StudentName=db.GetValue("StuFeeItem", "StudentName", "StuFeeItemID", int.Parse(Request.QueryString["StuFeeItemID"])).ToString();
                        string contents=string.Format("<员工>于<日期>编辑了收费项服务({0})，隶属于学员{1}。", labFeeItemName.Text, StudentName);
                        swq.Web.InsertSysLog(contents, true, UserEvent.Update);
                    }
                    else
                    {
                        swq.Web.InsertSysLog(UserEvent.Update);
                    }
                        // After the update the user goes back to the list for the same StudentID.
                        swq.Web.Goto("StuFeeItem.aspx?StudentID=" + Request.QueryString["StudentID"]);
                }
            }
        }

        /// <summary>
        /// Adds Amount periods of the given unit to date. 季 counts as 3 months and 周 as 7 days, so
        /// 季 with Amount 2 adds 6 months, and 周 with Amount 3 adds 21 days. An unknown unit returns
        /// the date unchanged. AddMonths and AddYears clamp the day to the end of a shorter month.
        /// </summary>
        private DateTime GetDate(DateTime date, string UnitName, int Amount)
        {
            switch (UnitName)
            {
                case "年":
                    date = date.AddYears(Amount);
                    break;
                case "月":
                    date = date.AddMonths(Amount);
                    break;
                case "季":
                    date = date.AddMonths(3 * Amount);
                    break;
                case "周":
                    date = date.AddDays(7 * Amount);
                    break;
                case "天":
                    date = date.AddDays(Amount);
                    break;
            }
            return date;
        }

        /// <summary>
        /// Only new entries are prefilled. The existing record for this StudentID and ProductID
        /// decides between a first sale and a renewal.
        /// </summary>
        protected void SetDate()
        {
            if (Request.QueryString["StuFeeItemID"] == null)
            {
                DataTable dtStuFeeItem = db.StuFeeItem.GetStuFeeItem(int.Parse(Request.QueryString["StudentID"]),
                    int.Parse(Request.QueryString["ProductID"]));
                // With no earlier record the service is new. It starts today and ends one billing
                // period later; for example, UnitName 月 with Amount 3 ends three months from
                // today. The price is the bill item price saved in ViewState.
                if (dtStuFeeItem.Rows.Count == 0)
                {
                    dtStuFeeItem = db.FeeItem.GetFeeItem((int)ViewState["FeeItemID"]);
                    rblType.SelectedValue = "0";
                    tbxStartDate.Text = DateTime.Now.ToString("d");
                    DateTime login = GetDate(DateTime.Now, ViewState["UnitName"].ToString(), (int)ViewState["Amount"]);
                    tbxEndDate.Text = login.ToString("d");
                    tbxNextPrice.Text = ViewState["NextPrice"].ToString();
                }
                else
                {
                    // With an earlier record the service is extended from that record's EndDate by
                    // one more period. For example, 年 with Amount 1 moves the end date one year
                    // past the old one. The original StartDate is kept.
                    DateTime login = (DateTime)dtStuFeeItem.Rows[0]["EndDate"];
                    login = GetDate(login, ViewState["UnitName"].ToString(), (int)ViewState["Amount"]);
                    // "1" sends the save into the update branch, so the existing row is changed
                    // instead of a second one being inserted.
                    rblType.SelectedValue = "1";
                    tbxStartDate.Text = ((DateTime)dtStuFeeItem.Rows[0]["StartDate"]).ToString("d");
                    tbxEndDate.Text = login.ToString("d");
                    // The rest of the form is copied from the existing record, and its DateAndTime
                    // replaces the current time Page_Load set a moment earlier.
                    tbxDateAndTime.Text = dtStuFeeItem.Rows[0]["DateAndTime"].ToString();
                    tbxNextPrice.Text = swq.Tools.GetDecimal(dtStuFeeItem.Rows[0]["NextPrice"]).ToString("f2");
                    tbxRemark.Text = dtStuFeeItem.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dtStuFeeItem.Rows[0]["PostSchoolID"]);
                    swq.Web.Selected(ddlUser, dtStuFeeItem.Rows[0]["UserID"]);
                }
            }
        }

    }
}
