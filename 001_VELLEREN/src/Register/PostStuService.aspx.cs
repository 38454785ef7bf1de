/*
 * Records or edits a student's service, either as a date range or as a quantity, for an "other
 * fee" product billed on a bill item. Page_Load sets the permission group and title from the
 * module. On the first load it fills the form in one of two ways: from the bill item named in the
 * query string for a new entry, or from the StuService record named by StuServiceID for an edit.
 * ViewState carries QType, OtherFeeID, Amount, UnitPrice, UnitName and NextPrice from the first
 * load into SetDate and btnSave_Click. btnSave_Click validates the form, then inserts or updates a
 * service and redirects.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    public class PostStuService : autoUserInfo
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The module chooses the permission group the user must hold and the page title; any
            // other module value checks no group here.
            switch (this.ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    Title = "其它服务处理-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    Title = "其它服务处理-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    Title = "其它服务处理-财务";
                    break;
            }

            // Users without the permission to change the entry date can still see the entry time
            // but cannot edit it.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }

            // Registers the calendar script, and each date box opens the calendar when it gets
            // focus.
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Lists and defaults are filled only on the first request; on postbacks the controls
            // and ViewState keep the values.
            if (!IsPostBack)
            {
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();
                // Without StuServiceID the page starts a new entry from a bill item, so
                // BillItemID, StudentID and ProductID must be in the query string.
                if (Request.QueryString["StuServiceID"] == null)
                {
                    DataTable bill = db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    int OtherFeeID = (int)bill.Rows[0]["ProductID"];
                    // A missing bill QType reads as -1, so it falls into the fallback below.
                    int QType = swq.Data.GetInt32(bill.Rows[0]["QType"], -1);
                    this.ViewState["QType"] = QType;
                    string BillItemUnitName = bill.Rows[0]["UnitName"].ToString();
                    object ServiceStart = bill.Rows[0]["ServiceStart"];
                    object ServiceEnd = bill.Rows[0]["ServiceEnd"];
                    // When the bill has no quantification type, the fee product's QType is used,
                    // but only if the bill's unit name equals the product's unit name; otherwise
                    // the page shows a message in redirect mode.
                    if (QType <= 0)
                    {
                        DataTable dt = db.OtherFee.GetOtherFee(OtherFeeID);
                        string pro_UnitName = dt.Rows[0]["UnitName"].ToString();
                        int pro_QType = swq.Data.GetInt32(dt.Rows[0]["QType"], 0);
                        if (pro_QType <= 0)
                        {
                            Message.Show("收费项目没有量化方式。", MessageMode.Redirect);
                        }
                        else
                        {
                            if (BillItemUnitName == pro_UnitName)
                                this.ViewState["QType"] = pro_QType;
                            else
                                Message.Show("收费时此项目没有量化方式。", MessageMode.Redirect);
                        }
                    }
                    if (bill.Rows.Count > 0)
                    {
                        labOtherFeeName.Text = bill.Rows[0]["ProductName"].ToString();
                        labUnitPrice.Text = ((decimal)bill.Rows[0]["UnitPrice"]).ToString("c2");
                        labAmount.Text = ((decimal)bill.Rows[0]["Amount"]).ToString("0.####") + bill.Rows[0]["UnitName"].ToString();
                        // These ViewState values must be set before SetDate runs, because SetDate
                        // reads OtherFeeID, UnitName, Amount and NextPrice from them.
                        this.ViewState["OtherFeeID"] = (int)bill.Rows[0]["ProductID"];
                        this.ViewState["Amount"] = (decimal)bill.Rows[0]["Amount"];
                        this.ViewState["UnitPrice"] = (decimal)bill.Rows[0]["UnitPrice"];
                        this.ViewState["UnitName"] = bill.Rows[0]["UnitName"].ToString();
                        // NextPrice is kept as a two-decimal string, for example 120.5 becomes
                        // "120.50", and SetDate copies it straight into tbxNextPrice.
                        this.ViewState["NextPrice"] = swq.Tools.GetDecimal(bill.Rows[0]["UnitPrice"]).ToString("f2");
                        // QType 1 shows the amount row with its box disabled; any other value
                        // shows the start and end date rows instead.
                        if ((int)this.ViewState["QType"] == 1)
                        {
                            trAmount.Visible = true;
                            tbxAmount.Enabled = false;
                        }
                        else
                        {
                            trStartDate.Visible = true;
                            trEndDate.Visible = true;
                        }
                    }
                    // Defaults the entry time to now; SetDate replaces it with the existing
                    // record's time when the student already has this service.
                    tbxDateAndTime.Text = DateTime.Now.ToString();
                    trType.Visible = true;
                    // Fills the dates or amount, and the new/renew choice, from the student's
                    // existing service for the product, if there is one.
                    SetDate(); //获取值
                    // A service end date stored on the bill item replaces the end date that
                    // SetDate computed.
                    if (ServiceEnd is DateTime)
                    {
                        tbxEndDate.Text = ((DateTime)ServiceEnd).ToString("d");
                    }
                }
                else
                {
                    // Edit path: every field comes from the stored service record rather than from
                    // the bill.
                    DataTable dt = db.StuService.GetStuService(int.Parse(Request.QueryString["StuServiceID"]));
                    if (dt.Rows.Count > 0)
                    {
                        // The purview check uses the record's post school and runs before any
                        // field is filled.
                        CallPurview(0, (int)dt.Rows[0]["PostSchoolID"], null);
                        swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                        int QType = swq.Data.GetInt32(dt.Rows[0]["QType"], -1);
                        this.ViewState["QType"] = QType;
                        this.ViewState["OtherFeeID"] = (int)dt.Rows[0]["OtherFeeID"];

                        tbxStartDate.Text = swq.Tools.ClearMTTime(dt.Rows[0]["StartDate"]);
                        tbxEndDate.Text = swq.Tools.ClearMTTime(dt.Rows[0]["EndDate"]);
                        // The "0.####" format drops trailing zeros, so 3.5000 shows as "3.5".
                        tbxAmount.Text = ((decimal)dt.Rows[0]["Amount"]).ToString("0.####");
                        tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                        tbxNextPrice.Text = swq.Tools.GetDecimal(dt.Rows[0]["NextPrice"]).ToString("f2");
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                        swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"]);
                        if (QType == 1)
                        {
                            trAmount.Visible = true;
                            tbxAmount.Enabled = false;
                        }
                        else
                        {
                            trStartDate.Visible = true;
                            trEndDate.Visible = true;
                        }
                        // The bill item is read here only to show the product name.
                        DataTable bill = db.Bill.GetBillItem((int)dt.Rows[0]["BillItemID"]);
                        if (bill.Rows.Count > 0)
                        {
                            labOtherFeeName.Text = bill.Rows[0]["ProductName"].ToString();
                        }
                    }
                }
            }
        }

        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            Message ms = new Message();
            // A renewal price of zero or less is rejected.
            if (swq.Tools.GetDecimal(tbxNextPrice.Text) <= 0)
            {
                ms.Add("请正确输入续费金额。");
            }
            // A selected value of "0" counts as no selection for both drop-down lists.
            if (ddlUser.SelectedValue == "0")
            {
                ms.Add(Rs.Messages.请选择录入员);
            }
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                ms.Add(Rs.Messages.请选择报名点);
            }
            if (ms.CallValidate())
            {
                // A new row is inserted only for a new entry whose type is "0", which SetDate
                // picks when the student has no service for this product. The student name is
                // looked up by StudentID and stored with the row.
                if (Request.QueryString["StuServiceID"] == null && rblType.SelectedValue == "0")//单独添加的服务
                {
                    db.StuService.InsertStuServiceTran(int.Parse(Request.QueryString["ProductID"]),
                       int.Parse(Request.QueryString["BillItemID"]),
                       int.Parse(Request.QueryString["StudentID"]),
                       db.GetValue("Student", "StudentName", "StudentID",
                           int.Parse(Request.QueryString["StudentID"])).ToString(),
                       (int)this.ViewState["QType"],
                       tbxStartDate.Text.Trim(),
                       tbxEndDate.Text.Trim(),
                       swq.Tools.GetDecimal(tbxAmount.Text),
                       tbxDateAndTime.Text.Trim(),
                       swq.Tools.GetDecimal(tbxNextPrice.Text),
                       tbxRemark.Text.Trim(),
                       int.Parse(ddlPostSchool.SelectedValue),
                       ddlPostSchool.SelectedItem.Text,
                       ddlUser.SelectedItem.Text,
                       int.Parse(ddlUser.SelectedValue));
                    swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
                }
                else
                {
                    // Every other case updates an existing service. Its id comes from StuServiceID
                    // when editing, or from the student and product when a bill renews an existing
                    // service.
                    int id = 0;
                    if (Request.QueryString["StuServiceID"] == null)
                    {
                        id = db.StuService.GetStuServiceID(int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]));
                    }
                    else
                    {
                        id = int.Parse(Request.QueryString["StuServiceID"]);
                    }
                    db.StuService.UpdateStuServiceTran(swq.Tools.GetInt(Request.QueryString["BillItemID"]),
                      (int)this.ViewState["QType"],
                      tbxStartDate.Text.Trim(),
                      tbxEndDate.Text.Trim(),
                      swq.Tools.GetDecimal(tbxAmount.Text),
                      tbxDateAndTime.Text.Trim(),
                      swq.Tools.GetDecimal(tbxNextPrice.Text),
                      tbxRemark.Text.Trim(),
                      int.Parse(ddlPostSchool.SelectedValue),
                      ddlPostSchool.SelectedItem.Text,
                      ddlUser.SelectedItem.Text,
                      int.Parse(ddlUser.SelectedValue), id);
                    // Editing a known record writes a detailed log naming the product and the
                    // student. A renewal from a bill writes only a generic update event.
                    if (!string.IsNullOrEmpty(Request.QueryString["StuServiceID"]))
                    {
                        string studentName = db.GetValue("StuService", "StudentName",
                            "StuServiceID", int.Parse(Request.QueryString["StuServiceID"])).ToString();
                        string log = string.Format("<员工>于<日期>编辑了收费项服务({0})，隶属于学员{1}。", labOtherFeeName.Text, studentName);
                        swq.Web.InsertSysLog(log, true, UserEvent.Update);
                    }
                    else
                    {
                        swq.Web.InsertSysLog(UserEvent.Update);
                    }
                    // Returns to the student's service list in the same module.
                    swq.Web.Goto("StuService.aspx?module=" + (int)ModuleType + "&StudentID=" + Request.QueryString["StudentID"]);
                }
            }
        }

        //过期时间计算
        private DateTime GetDate(DateTime date, string UnitName, decimal Amount)
        {
            // Amount is cast to int, so a fractional amount is truncated: 2.7 months adds 2
            // months. A 季 is three months, so 2 季 adds 6 months. An unknown unit name returns the
            // date unchanged.
            switch (UnitName)
            {
                case "年":
                    date = date.AddYears(1 * (int)Amount);
                    break;
                case "月":
                    date = date.AddMonths(1 * (int)Amount);
                    break;
                case "季":
                    date = date.AddMonths(3 * (int)Amount);
                    break;
                case "周":
                    date = date.AddDays(7 * (int)Amount);
                    break;
                case "天":
                    date = date.AddDays(1 * (int)Amount);
                    break;
            }
            return date;
        }

        //展示信息
        protected void SetDate()
        {
            // Looks for the student's existing service for this product; the result decides
            // between a new service and a renewal.
            DataTable dt = db.StuService.GetStuService(int.Parse(Request.QueryString["StudentID"]),
                int.Parse(Request.QueryString["ProductID"]));
            if (dt.Rows.Count == 0)
            {
                // No existing service, so this is a new entry and the type is set to "0".
                rblType.SelectedValue = "0";
                dt = db.OtherFee.GetOtherFee((int)this.ViewState["OtherFeeID"]);
                int QType = swq.Data.GetInt32(this.ViewState["QType"], -1);
                // For QType 2 the period starts today and ends today plus the bill's amount in its
                // unit. For example, 3 of 月 ends three months from today.
                if (QType == 2)
                {
                    tbxStartDate.Text = DateTime.Now.ToString("d");
                    var enddate = GetDate(DateTime.Now, this.ViewState["UnitName"].ToString(),
                             (decimal)this.ViewState["Amount"]);
                    tbxEndDate.Text = enddate.ToString("d");
                }
                else
                {
                    // For other QTypes the amount is the billed amount alone.
                    tbxAmount.Text = ((decimal)this.ViewState["Amount"]).ToString("0.####");
                }
                tbxNextPrice.Text = this.ViewState["NextPrice"].ToString();
            }
            else
            {
                // An existing service makes this a renewal, and the type is set to "1".
                rblType.SelectedValue = "1";
                // This direct cast needs the int QType set by Page_Load before this method is
                // called.
                int QType = (int)this.ViewState["QType"];
                if (QType == 2)
                {
                    // The renewal extends from the current end date, not from today, and keeps the
                    // original start date. For example, an end date plus 1 年 ends one year after
                    // that end date.
                    DateTime enddate = (DateTime)dt.Rows[0]["EndDate"];
                    enddate = GetDate(enddate, this.ViewState["UnitName"].ToString(),
                             (decimal)this.ViewState["Amount"]);
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("d");
                    tbxEndDate.Text = enddate.ToString("d");
                }
                else
                {
                    // For quantity services the billed amount is added to the stored amount, for
                    // example 10 + 5 shows "15".
                    tbxAmount.Text = (((decimal)dt.Rows[0]["Amount"]) + (decimal)this.ViewState["Amount"]).ToString("0.####");
                }

                // The entry time, price, remark, school and user are copied from the existing
                // record and replace the defaults set earlier.
                tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                tbxNextPrice.Text = swq.Tools.GetDecimal(dt.Rows[0]["NextPrice"]).ToString("f2");
                tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"]);
            }
        }

        /// <summary>
        /// Controls declared for the page markup; the trStartDate, trEndDate and trAmount rows are
        /// shown or hidden by QType in Page_Load.
        /// </summary>
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected Label labOtherFeeName;
        protected HtmlTableRow trType;
        protected RadioButtonList rblType;
        protected Label labUnitPrice;
        protected Label labAmount;
        protected HtmlTableRow trStartDate;
        protected TextBox tbxStartDate;
        protected HtmlTableRow trEndDate;
        protected TextBox tbxEndDate;
        protected HtmlTableRow trAmount;
        protected TextBox tbxAmount;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxNextPrice;
        protected TextBox tbxRemark;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected Button btnSave;
        protected HtmlGenericControl __mt_labBack;
    }
}
