/*
 * Builds a student's sales bill from course, other-fee and commodity line items, then prices and
 * discounts it. It saves the result as a new bill or writes it back to an existing one. The
 * working line items live in ViewState["data"] as a DataTable. Each way of changing them (adding,
 * editing or deleting a grid row, picking a discount, coupon or payment method) changes that table
 * or the money boxes and then runs Bind or a subset of its helpers to refresh totals, payables,
 * wallet hint, paid amount and change. Page_Load sets up either a new bill, optionally seeded from
 * a StuClassID or a ClassID list, or edit mode when a BillID query value is present. btnPost_Click
 * validates, saves the bill, then enrols classes or creates course packages row by row and
 * redirects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using pi = VELLEREN.pi;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    public partial class PostSellBill : autoUserInfo
    {
        /// <summary>
        /// Prefix put in front of the wallet top-up URL built in BindPurse. It stays empty outside
        /// the finance module and becomes "../Finance/" inside it.
        /// </summary>
        public string modulePath = "";
        /// <summary>
        /// Recomputed at the start of every request from the BillID query value. BindPurse,
        /// autoPayed, FavQuan and ddlPayMethod_SelectedIndexChanged do nothing, or only hide the
        /// coupon row, while it is true.
        /// </summary>
        public bool editMode = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set before anything else because the postback switch below can call BindPurse, which
            // reads it. Event handlers that run after Page_Load also depend on it.
            editMode = !String.IsNullOrEmpty(Request.QueryString["BillID"]);

            swq.JScript.regWin();
            swq.JScript.wpCalendar();

            // Outside the finance module the page needs the enrolment purview group and the
            // front-desk charging purview. The finance branch checks finance purviews instead and
            // adjusts modulePath and the title. Both branches show the same arrears warning.
            if (ModuleType != ModuleType.Finance)
            {
                CallPurviewGroup(PurviewGroup.咨询报名权限);
                CallPurview(Purviews.客服_前台文员_学员收费登记);
                // StudentID is parsed with int.Parse before any other check, so the page cannot
                // load without a numeric StudentID even though btnPost_Click also tests for it.
                decimal creditMoney = Convert.ToDecimal(db.GetValue("Student", "CreditMoney", "StudentID", int.Parse(Request.QueryString["StudentID"])));
                // The warning appears only for a positive CreditMoney; zero or a negative value
                // leaves the label as rendered.
                if (creditMoney > 0)
                    labArrearsTip.Text = string.Format("此名学员存在欠费信息，欠费金额：{0:c2}", creditMoney);
            }
            else
            {

                decimal creditMoney = Convert.ToDecimal(db.GetValue("Student", "CreditMoney", "StudentID", int.Parse(Request.QueryString["StudentID"])));
                if (creditMoney > 0)
                    labArrearsTip.Text = string.Format("此名学员存在欠费信息，欠费金额：{0:c2}", creditMoney);

                CallPurviewGroup(PurviewGroup.财务管理权限);
                CallPurview(Purviews.财务_财务_学员消费管理);
                modulePath = "../Finance/";
                Title = "增加消费单-财务";

            }
            {
                // Client-side actions post a keyword as the event argument. "cz" is the
                // data-action of the top-up button that BindPurse renders.
                var args = Request.Params.Get(postEventArgumentID);

                if (!string.IsNullOrEmpty(args))
                {
                    switch (args)
                    {
                        // After a wallet top-up, re-reading the balance refreshes the wallet
                        // message and may switch the payment method to the wallet.
                        case "cz":
                            BindPurse();
                            break;
                        // Reloads ThenPaid and GiveChange from the stored bill. This needs a
                        // BillID in the query, so it only works in edit mode, where both boxes are
                        // locked and change through the payment-record link.
                        case "billbind":
                            System.Data.DataTable dtBill = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));
                            tbxThenPaid.Text = string.Format("{0:f2}",dtBill.Rows[0]["ThenPaid"]);
                            tbxGiveChange.Text = string.Format("{0:f2}", dtBill.Rows[0]["GiveChange"]);
                            break;
                        // Recognised but does nothing here.
                        case "coupon":
                            break;
                    }
                }
            }


            // With swq.CustomID off, the auto-number checkbox is hidden and disabled.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }

            // Only outside the finance module: FavEnabled off locks all three discount inputs, and
            // LockPay locks the unit price. GridView1_RowDataBound applies the same locks to the
            // row editors.
            if (ModuleType != ModuleType.Finance)
            {
                if (!swq.FavEnabled)
                {
                    tbxDiscount.Enabled = false;
                    ddlDiscount.Enabled = false;
                    ddlDiscountDecimal.Enabled = false;
                }
                if (swq.LockPay)
                {
                    tbxUnitPrice.Enabled = false;
                }
            }
            // Subscribed on every request, because event handler delegates are not kept between
            // postbacks.
            SimpleCode1.TextChanged += new UserCol.SimpleCode.TextChangedEventHandler(SimpleCode1_TextChanged);
            // First request only: fill the lists, start the ViewState working set, then either
            // prepare a new bill or load the existing one.
            if (!this.IsPostBack)
            {
                //绑定系统中的产品
                DataTable SchoolCourseType = swq.Cache.FillSchoolCourseType(this.UserInfo, "", "");

                foreach (DataRow dr in SchoolCourseType.Rows)
                {
                    // Each course type is inserted at index 2, below the first two static items.
                    // Later types therefore land above earlier ones, and the types show in reverse
                    // table order. The value "1$<CourseTypeID>" is later split on '$' into product
                    // type and category id.
                    ddlProductType.Items.Insert(2, new ListItem(Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)dr["CourseTypeName"], "1$" + dr["CourseTypeID"]));
                }
                // Mono 的列表在 Insert 之后不在视图状态中保存插入点之前未改动的项：重设这两项，回发后其文字与值仍在
                for (int i = 0; i < 2; i++)
                {
                    ddlProductType.Items[i].Text = ddlProductType.Items[i].Text;
                    ddlProductType.Items[i].Value = ddlProductType.Items[i].Value;
                }

                DataTable CommodityType = swq.Cache.GetCommodityType();

                foreach (DataRow dr in CommodityType.Rows)
                {
                    // Commodity types are appended after everything else with the "8$" prefix, the
                    // commodity product type that btnAddItem_Click also selects by barcode.
                    ddlProductType.Items.Add(new ListItem(Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)dr["CommodityTypeName"], "8$" + dr["CommodityTypeID"]));
                }

                // Must start as a decimal, because several handlers test ViewState["total"] with
                // "is decimal" and cast it directly.
                this.ViewState["total"] = 0M;
                // Empty table with the bill-item schema. Every add path creates rows with NewRow
                // on this table.
                this.ViewState["data"] = DataFrameworks.WebBillSellFramework();

                /**************************************************************************
                 * 绑定校区
                 * *******************************************************************/
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // Only storerooms with Sell = 1 are listed. When SchoolSto is off and the user
                // belongs to a school, a school filter is appended, e.g. SchoolID 3 gives "Sell =
                // 1  and SchoolID=3". StoreroomShow applies the same filter.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), "Sell = 1 " + (swq.SchoolSto ? "" : this.UserInfo.SchoolID > 0 ? string.Format(" and SchoolID={0}", this.UserInfo.SchoolID) : ""), Rs.Strings.请选择);
                ddlStoreroom.DataBind();

                // Index 0 is the placeholder added by Fill, so a school-bound user with at least
                // one storeroom gets the first real storeroom preselected.
                if (this.UserInfo.SchoolID > 0)
                {
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }


                // With PayMethodDef on, a copy of the cached table is used without a placeholder.
                // Otherwise Fill adds a "请选择" entry. The Remove calls below alter this table
                // before it is bound.
                DataTable PaymentList = swq.PayMethodDef ? swq.Cache.GetPayMethod().Copy() : swq.Cache.Fill(swq.Cache.GetPayMethod(), "请选择");

                Application.Lock();
                if (!swq.StuWXSM) swq.Data.Remove(PaymentList, 3); //扫码支付

                // The coupon method (4) is always removed from the list; coupons are applied as a
                // discount through ddlCoupon instead.
                swq.Data.Remove(PaymentList, 4); //优惠券
                if (!swq.NoPay)
                    swq.Data.Remove(PaymentList, 5); //暂不支付

                Application.UnLock();

                ddlPayMethod.DataSource = PaymentList;
                ddlPayMethod.DataBind();


                // New-bill branch. The else branch further down loads an existing bill.
                if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                {
                    System.Text.StringBuilder aa = new System.Text.StringBuilder();

                    // With no courses defined, a link to the course page is shown in the
                    // announcement control.
                    if (swq.Cache.GetCourse().Rows.Count == 0)
                    {
                        aa.AppendFormat("<a href='{0}'>收费前请先创建课程及价格</a>。", "../Admin/Course.aspx");
                    }

                    Ann1.Text = aa.ToString();

                    // The same displayed text is handed to SetNowDateTime; btnPost_Click later
                    // reads the date back through GetNowDateTime.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);



                    // Proposed number = highest bill ID for today + 1. The search uses today's
                    // yyyyMMdd and that date followed by six zeros, a 14-digit value, which
                    // matches the 14-character length check in btnPost_Click.
                    tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1).ToString();

                    if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                    {
                        // Expects the student row to exist; Rows[0] is read without a count check.
                        DataTable dtStu = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                        labStudentID.Text = dtStu.Rows[0]["StudentID"].ToString();
                        labStudentName.Text = dtStu.Rows[0]["StudentName"].ToString();
                    }

                    // StuClassID seeds one row that renews an existing enrolment, using data
                    // joined from Class, StuClass and Course.
                    if (!String.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                    {
                        // getItems returns the first row's columns by position, so the casts below
                        // depend on the exact order of this select list.
                        List<object> list = db.getItems(@"Select 
                                                                                Class.ClassID, 
                                                                                Class.ClassName, 
                                                                                Class.CourseID, 
                                                                                Class.CourseName, 
                                                                                Class.Lessons, 
                                                                                Class.CourseProgress,
                                                                                StuClass.QType,
                                                                                Course.UnitID,
                                                                                Course.UnitName,
                                                                                StuClass.ExpiryDate,
                                                                                Class.SchoolID
                                                                                from Class,StuClass,Course  
                                                                                where Class.ClassID = StuClass.ClassID 
                                                                                and Class.CourseID = Course.CourseID
                                                                                and StuClass.StuClassID = " + int.Parse(Request.QueryString["StuClassID"]));


                        int classID = (int)list[0];
                        string className = (string)list[1];
                        int courseID = (int)list[2];
                        string courseName = (string)list[3];
                        decimal lessons = (decimal)list[4];
                        decimal lessonConsume = (decimal)list[5];
                        int qtype = (int)list[6];
                        int unitID = (int)list[7];
                        string unitName = (string)list[8];
                        object ExpiryDate = list[9];
                        int schoolID = (int)list[10];

                        decimal amount = 1;

                        /*跨校区报名时的处理*/
                        if (this.UserInfo.SchoolID == 0)
                            swq.Web.Selected(ddlPostSchool, schoolID);

                        // QType 1 sells the remaining lessons, Lessons − CourseProgress. Example:
                        // 40 lessons with 32 used gives 8. With nothing left (40 of 40 used) the
                        // amount becomes 10. Other QTypes renew one unit and need a DateTime
                        // expiry on the enrolment.
                        if (qtype == 1)
                        {
                            decimal shouldAmount = lessons - lessonConsume;
                            if (shouldAmount > 0)
                                amount = shouldAmount;
                            else
                            {
                                amount = 10;
                            }

                        }
                        else
                        {
                            amount = 1;
                            if (!(ExpiryDate is DateTime))
                            {
                                ErrorManger.Throw("无到期时间无法续费。可能是您购买的班级尚未排课或设置到期时间。");
                            }
                        }

                        DataTable dt = ViewState["data"] as DataTable;

                        DataRow row = dt.NewRow();

                        // Temporary item IDs start at 0 and then count down, 0, −1, −2…, across
                        // postbacks because the counter lives in ViewState. Each unsaved row
                        // therefore gets a distinct, non-positive BillItemID. The same counter is
                        // shared with btnAddItem_Click.
                        if (this.ViewState["index"] == null)
                        {
                            this.ViewState["index"] = 0;
                        }
                        else
                        {
                            this.ViewState["index"] = (int)this.ViewState["index"] - 1;
                        }

                        int index = (int)this.ViewState["index"];

                        row["BillItemID"] = index;
                        row["ProductID"] = courseID;
                        row["ProductName"] = courseName;
                        row["QType"] = qtype;
                        row["BillID"] = 0;
                        row["UnitID"] = unitID;
                        row["UnitName"] = unitName;
                        // The price lookup receives the amount, so the unit price can depend on
                        // quantity as well as course and school.
                        row["UnitPrice"] = BillManager.GetMorePrice(courseID, schoolID, amount);
                        row["Discount"] = 0;
                        // Row total starts as unit price × amount with no discount. Bind later
                        // sums UnitPrice × Amount and Discount separately.
                        row["TotalPrice"] = (decimal)row["UnitPrice"] * amount;
                        row["Amount"] = amount;
                        // KeyID carries the class. In btnPost_Click a positive KeyID means "enrol
                        // in this class"; otherwise a course package is created.
                        row["KeyID"] = classID;
                        row["ServiceID"] = 0;
                        row["ServiceName"] = className;
                        row["ProductType"] = (int)PType.Course;

                        // For time-based renewals the service period starts the day after the
                        // current expiry. Its end is computed from that expiry, the unit name and
                        // the whole-number amount.
                        if (qtype == 2) //定时
                        {
                            row["ServiceStart"] = ((DateTime)ExpiryDate).AddDays(1);
                            row["ServiceEnd"] = swq.Data.GetDBDateTime(BillManager.GetExpiryDate(ExpiryDate, unitName, (int)amount));
                        }

                        dt.Rows.Add(row);
                        // Bind redraws the grid and recomputes every money box from the updated
                        // table.
                        Bind();
                    }
                    else
                    {
                        /*批量选择班级*/
                        if (!string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                        {
                            // ClassID is a comma-separated list. Each entry must be an integer,
                            // since int.Parse throws on an empty or non-numeric segment. Every
                            // class becomes its own row.
                            string[] classIDs = Request.QueryString["ClassID"].Split(new char[] { ',' });
                            foreach (string item in classIDs)
                            {
                                int classID = int.Parse(item);

                                List<object> list = db.getItems(@"Select 
                                                                                Class.ClassID, 
                                                                                Class.ClassName, 
                                                                                Class.CourseID, 
                                                                                Class.CourseName, 
                                                                                Class.Lessons, 
                                                                                Class.CourseProgress, 
                                                                                Course.UnitID,
                                                                                Course.UnitName,
                                                                                Class.SchoolID
                                                                                from Class,Course  
                                                                                where Class.CourseID = Course.CourseID
                                                                                and Class.ClassID = " + classID);

                                // Positions follow this query's own select list, which has no
                                // StuClass columns, so they differ from the StuClassID query
                                // above.
                                string className = (string)list[1];
                                int courseID = (int)list[2];
                                string courseName = (string)list[3];
                                decimal lessons = (decimal)list[4];
                                decimal lessonConsume = (decimal)list[5];
                                int qtype = (int)list[6];
                                int unitID = (int)list[6];
                                string unitName = (string)list[7];
                                int schoolID = (int)list[8];

                                decimal amount = 1;

                                /*跨校区报名时的处理*/
                                if (this.UserInfo.SchoolID == 0)
                                    swq.Web.Selected(ddlPostSchool, schoolID);

                                // Here the fallback for a class with no lessons left is the full
                                // lesson count rather than 10. Example: 30 lessons with 30 used
                                // gives an amount of 30.
                                if (qtype == 1)
                                {
                                    decimal shouldAmount = lessons - lessonConsume;
                                    if (shouldAmount > 0)
                                        amount = shouldAmount;
                                    else
                                    {
                                        amount = lessons;
                                    }

                                }
                                else
                                {
                                    amount = 1;
                                }

                                DataTable dt = ViewState["data"] as DataTable;

                                DataRow row = dt.NewRow();

                                if (this.ViewState["index"] == null)
                                {
                                    this.ViewState["index"] = 0;
                                }
                                else
                                {
                                    this.ViewState["index"] = (int)this.ViewState["index"] - 1;
                                }

                                int index = (int)this.ViewState["index"];

                                row["BillItemID"] = index;
                                row["ProductID"] = courseID;
                                row["ProductName"] = courseName;
                                row["QType"] = qtype;
                                row["BillID"] = 0;
                                row["UnitID"] = unitID;
                                row["UnitName"] = unitName;
                                row["UnitPrice"] = BillManager.GetMorePrice(courseID,schoolID,amount);
                                row["Discount"] = 0;
                                row["TotalPrice"] = (decimal)row["UnitPrice"] * amount;
                                row["Amount"] = amount;
                                row["KeyID"] = classID;
                                row["ServiceID"] = 0;
                                row["ServiceName"] = className;
                                row["ProductType"] = (int)PType.Course;

                                // New time-based enrolments start tomorrow and run for the amount
                                // of units counted from now.
                                if (qtype == 2) //定时
                                {
                                    row["ServiceStart"] = cDateTime.Now.AddDays(1);
                                    row["ServiceEnd"] = swq.Data.GetDBDateTime(BillManager.GetExpiryDate(cDateTime.Now, unitName, (int)amount));
                                }

                                dt.Rows.Add(row);
                                // Bind runs after each class, so totals are recomputed once per
                                // list entry; the last pass reflects all rows.
                                Bind();
                            }
                        }

                    }

                }
                else
                {
                    // Edit mode: the existing bill header and items are loaded, and the money
                    // fields that belong to payment records are locked.
                    tbxGiveChange.Enabled = false;

                    //显示已有的消费记录
                    DataTable dtBill = db.Bill.GetBill(Int64.Parse(Request.QueryString["BillID"]));
                    // Outside finance the purview check gets the bill's user, school and insert
                    // time. Finance passes only the school.
                    if (ModuleType != ModuleType.Finance)
                    {
                        CallPurview((int)dtBill.Rows[0]["UserID"], (int)dtBill.Rows[0]["PostSchoolID"], (DateTime)dtBill.Rows[0]["InsertTime"]);
                    }
                    else
                    {
                        CallPurview(0, (int)dtBill.Rows[0]["PostSchoolID"], null);
                    }

                    // Replaces the empty working table with the stored items, so these rows keep
                    // their saved BillItemIDs.
                    this.ViewState["data"] = db.Bill.GetBillItems(Int64.Parse(Request.QueryString["BillID"]));
                    Bind();

                    labStudentID.Text = dtBill.Rows[0]["StudentID"].ToString();
                    labStudentName.Text = dtBill.Rows[0]["StudentName"].ToString();
                    tbxBillID.Text = dtBill.Rows[0]["BillID"].ToString();
                    // A bill without DateAndTime shows the current time instead.
                    tbxDateAndTime.Text = dtBill.Rows[0]["DateAndTime"] == DBNull.Value ? cDateTime.Now.ToString() : dtBill.Rows[0]["DateAndTime"].ToString();
                    tbxDiscount.Text = string.Format("{0:f2}", dtBill.Rows[0]["Discount"]);
                    tbxPayables.Text = string.Format("{0:f2}", dtBill.Rows[0]["Payables"]);
                    tbxThenPaid.Text = string.Format("{0:f2}",dtBill.Rows[0]["ThenPaid"]);
                    tbxGiveChange.Text = string.Format("{0:f2}", dtBill.Rows[0]["GiveChange"]);
                    swq.Web.Selected(ddlPayMethod, dtBill.Rows[0]["PayMethodID"]);
                    tbxRemark.Text = dtBill.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dtBill.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlUser, dtBill.Rows[0]["UserID"], HistoryKeys.UserID);

                    //从学员详情点来的
                    labStudentID.Enabled = false;
                    labStudentName.Enabled = false;

                    btnPost.Text = "更新";

                    cbxSMS.Checked = false;
                    cbxSMS.Enabled = false;

                    // Once any payment is recorded the payment method can no longer change. The
                    // paid amount is always locked in edit mode.
                    int payCount = (int)dtBill.Rows[0]["PayCount"];
                    ddlPayMethod.Enabled = (payCount > 0 ? false : true);
                    tbxThenPaid.Enabled = false;
                    tbxThenPaid.ToolTip = "修改实收金额请到【支付记录】里编辑。";

                    // The payment-record address goes into a data-url attribute on a tooltip link
                    // whose href is "#".
                    string eurl = string.Format("gopayment.aspx?studentid={0}&billid={1}&module={3}", (int)dtBill.Rows[0]["StudentID"], long.Parse(Request.QueryString["BillID"]), swq.Web.PathAndQuery(), (int)this.ModuleType);
                    hlkCode.Attributes.Add("data-toggle", "tooltip");
                    hlkCode.NavigateUrl = "#";
                    hlkCode.Attributes.Add("data-url", eurl);
                    hlkCode.ToolTip = "支付记录管理";
                    hlkCode.Visible = true;


                }
            }
        }

        /// <summary>
        /// Shows the student's wallet balance for a new bill once payables are known. It reads
        /// AvailableMoney and compares it with the payables text; that text must parse as a
        /// decimal. When the balance falls short, it renders a "充值" (top-up) button pointing at
        /// StuPayment with the amount due. That button posts back "cz", which runs this method
        /// again.
        /// </summary>
        private void BindPurse()
        {
            if (!this.editMode)
            {
                if (tbxPayables.Text != "")
                {
                    DataTable dtStu = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));

                    decimal money = (decimal)dtStu.Rows[0]["AvailableMoney"];

                    decimal payed = decimal.Parse(tbxPayables.Text);
                    // With a zero balance only the top-up button is prepared. The label's
                    // visibility and the payment method are left as they are.
                    if (money == 0)
                    {
                        string eurl = this.modulePath + string.Format("../Register/StuPayment.aspx?StudentID={0}&Payed={1}&module={2}", Request.QueryString["StudentID"], tbxPayables.Text, (int)ModuleType);
                        labMoneyMsg.Text = string.Format("帐户余额：{2}{0:0.####}。<div title=\"我要充值\" data-toggle=\"tooltip\" class=\"btn btn-default mt-modal\" data-url=\"{1}\" data-action=\"cz\">充值</div>", money, eurl, swq.CurrentCurrencySymbol);
                    }
                    else
                    {
                        // Example: balance 100 and payables 120 gives −20, so the top-up button is
                        // shown. Balance 150 shows the balance only.
                        if (money - payed >= 0) //money == payed 了，如果其他人有在同时消费都不行。
                        {
                            labMoneyMsg.Text = string.Format("帐户余额：{1}{0:0.####}。", money, swq.CurrentCurrencySymbol);
                        }
                        else
                        {
                            string eurl = this.modulePath + string.Format("../Register/StuPayment.aspx?StudentID={0}&Payed={1}&module={2}", Request.QueryString["StudentID"], tbxPayables.Text, (int)ModuleType);
                            labMoneyMsg.Text = string.Format("帐户余额：{2}{0:0.####}。<div title=\"我要充值\" data-toggle=\"tooltip\" class=\"btn btn-default mt-modal\" data-url=\"{1}\" data-action=\"cz\">充值</div>", money, eurl, swq.CurrentCurrencySymbol);
                        }

                        // Any nonzero balance makes the label visible and preselects the wallet
                        // (value 2). When this runs from Bind, autoPayed runs next and sees the
                        // wallet, so the paid amount is set to the payables.
                        labMoneyMsg.Visible = true;
                        swq.Web.Selected(ddlPayMethod, 2);

                    }
                }
            }
        }

        /// <summary>
        /// Re-renders the grid from the working table and rebuilds the money boxes from it. Total
        /// is the gross Σ UnitPrice × Amount and the discount is Σ Discount, where discounts are
        /// negative. Example: rows 200×2 with −20 and 50×1 with 0 give total 450, discount −20,
        /// payables 430. Then comes BindPurse, then autoPayed, then FavQuan. In new-bill mode
        /// FavQuan ends in Coupon, which replaces this discount with the selected coupon's amount
        /// (0 when none) and spreads it over the rows again.
        /// </summary>
        private void Bind()
        {
            if (this.ViewState["data"] is DataTable)
            {
                DataTable table = (DataTable)this.ViewState["data"];
                GridView1.DataSource = table;
                GridView1.DataBind();

                decimal Total = 0M;
                decimal totalDiscount = 0M;

                
                Dictionary<int, decimal> productTypeList = new Dictionary<int, decimal>();


                foreach (DataRow row in table.Rows)
                {
                    Total += ((decimal)row["UnitPrice"]) * ((decimal)row["Amount"]);
                    totalDiscount += ((decimal)row["Discount"]);
                    int pType = (int)row["ProductType"];
                    
                    if (pType == (int)PType.Course)
                    {
                        int pid = (int)row["ProductID"];
                        decimal tprice = (decimal)row["TotalPrice"];
                        if (productTypeList.ContainsKey(pid))
                        {
                            productTypeList[pid] += tprice;
                        }
                        else
                        {
                            productTypeList.Add(pid, tprice);
                        }
                    }
                }
                // Stored as the gross total used by the discount handlers, Coupon and the discount
                // cap in btnPost_Click.
                this.ViewState["total"] = Total;
                this.tbxTotalPay.Text = Total.ToString("f2");
                //计算应支付
                this.tbxPayables.Text = (Total + totalDiscount).ToString("f2");
                this.tbxDiscount.Text = totalDiscount.ToString("f2");
                // The percentage discount picker is reset to its first item whenever the rows are
                // recalculated.
                this.ddlDiscount.SelectedIndex = 0;

                BindPurse();
                autoPayed();

                FavQuan();

            }

        }


        /// <summary>
        /// Collects every validation message first and saves only when message.CallValidate()
        /// returns true. A new bill is inserted and then each course row is enrolled. An existing
        /// bill is updated and the change is logged.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();

           
            DataTable b = (DataTable)this.ViewState["data"];

            
            // A missing table skips this check. The save further down also requires the table to
            // be present.
            if ((b != null) && (b.Rows.Count == 0))
            {
                message.Add("请先增加产品。");
            }

            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") { message.Add(Rs.Messages.请选择校区); }

            if (ddlUser.SelectedValue == "0") { message.Add(Rs.Messages.请选择录入员); }
            if (tbxDateAndTime.Text.Trim() == "") { message.Add(Rs.Messages.请输入日期); }
            // Bill IDs must have exactly 14 characters, the date-plus-six-digits form produced in
            // Page_Load. This is checked even when the auto number is chosen.
            if (tbxBillID.Text.Length != 14) { message.Add("单号位数不正确。"); }


            // Discounts and change are stored as non-positive amounts. Example: −30 passes and 30
            // is rejected.
            if (swq.Tools.GetDecimal(tbxDiscount.Text) > 0) { message.Add("优惠请使用负数。"); }

            if (swq.Tools.GetDecimal(tbxGiveChange.Text) > 0) { message.Add("找零请使用负数。"); }

            // With FavPercent set, the discount's magnitude must not exceed FavPercent × gross
            // total. Example: 0.2 × 500 allows up to 100, so −120 is rejected and the message
            // shows 20%.
            if (swq.FavPercent > 0)
            {
                if (-swq.Tools.GetDecimal(tbxDiscount.Text) > swq.FavPercent * (decimal)ViewState["total"])
                {
                    message.Add(string.Format("优惠金额不得大于原价的{0}%。", swq.FavPercent * 100));
                }
            }

            if (ddlPayMethod.SelectedIndex == -1 && ddlPayMethod.SelectedIndex == -1)
            {
                message.Add("请选择收款方式！");
            }

            // A value of "0" is the placeholder added by Fill.
            if (ddlPayMethod.SelectedItem != null && ddlPayMethod.SelectedValue == "0")
            {
                message.Add("请选择收款方式！");
            }

            decimal Payables = swq.Tools.GetDecimal(tbxPayables.Text);

            decimal ThenPaid = swq.Tools.GetDecimal(tbxThenPaid.Text);
            decimal GiveChange = swq.Tools.GetDecimal(tbxGiveChange.Text);

            // Except for scan payment, a positive remainder Payables − (ThenPaid + GiveChange)
            // counts as arrears. Example: 300 due and 250 paid leaves 50 owed, which is rejected
            // when ArrearEnabled is off.
            if (!"3".Contains(ddlPayMethod.SelectedValue))
            {
                if ((Payables - (ThenPaid + GiveChange)) > 0 && !swq.ArrearEnabled)
                {
                    message.Add("系统当前设置不允许欠费。");
                }
            }

            // Arrears cap: the amount owed must not exceed Payables × ArrearPercent. Example: 300
            // × 0.1 = 30, so 50 owed is rejected.
            if (!"3|4|5".Contains(ddlPayMethod.SelectedValue))
            {
                if (swq.ArrearPercent > 0)
                {
                    if ((Payables - (ThenPaid + GiveChange)) > Payables * swq.ArrearPercent)
                    {
                        message.Add(string.Format("欠费金额不得大于原金额的{0}%。", swq.ArrearPercent * 100));
                    }
                }
            }

            if(string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                message.Add("请选择学员。");
            }

            if (message.CallValidate())
            {
                if (this.ViewState["data"] is DataTable)
                {
                    DataTable table = this.ViewState["data"] as DataTable;

                    if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                    {

                        VerifyPost();

                        // With auto numbering, the ID is recomputed at save time as today's
                        // highest + 1 rather than taken from the number shown on the page.
                        Int64 BillID = cbxAutoID.Checked ? db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1 : long.Parse(tbxBillID.Text);



                        // Header and all working rows go to BillManager.InsertBillTran in one
                        // call. The loop below reads BillItemID again from the same ViewState
                        // table.
                        DataFrameworkManager obj = BillManager.InsertBillTran(true, BillID, int.Parse(Request.QueryString["StudentID"]), GetNowDateTime(tbxDateAndTime.Text), (decimal)ViewState["total"], swq.Tools.GetDecimal(tbxDiscount.Text), swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetDecimal(tbxThenPaid.Text), swq.Tools.GetDecimal(tbxGiveChange.Text), tbxRemark.Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem.Text, (DataTable)this.ViewState["data"]);

                        // Marking the coupon as used is done separately. Any exception is logged
                        // and swallowed, so the saved bill stays in place.
                        try
                        {
                            if (ddlCoupon.SelectedIndex > -1 && ddlCoupon.SelectedValue != "0")
                            {
                                int CouponID = int.Parse(ddlCoupon.SelectedValue);
                                if (CouponID > 0)
                                    db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);
                            }
                        }
                        catch (Exception ie) //未开启优惠券功能
                        {
                            swq.Web.SetLog(ie);
                        }





                        string logerr = "";
                        DataTable tb = (DataTable)this.ViewState["data"];

                        // Only course rows get follow-up work. GetInt32 turns a missing KeyID into
                        // −1, which takes the course-package branch. Results are compared
                        // case-insensitively with "ok", and each failure is appended to logerr
                        // rather than stopping the loop.
                        foreach (DataRow row in tb.Rows)
                        {
                            int classID = swq.Data.GetInt32(row["KeyID"],-1);
                            int ptype = (int)row["ProductType"];
                            int billItemID = (int)row["BillItemID"];
                            if (ptype == (int)PType.Course)
                            {
                                if (classID > 0)
                                {
                                    string re = StuBuyManager.AddClass(billItemID, classID, this.UserInfo.SchoolID, UserInfo.UserID);

                                    if (re.ToLower() == "ok")
                                    {
                                        // Only after a successful class enrolment are the class
                                        // event and FingerFaceLog raised for the student.
                                        swq.SystemMsg.Event_StuClass(classID, Int32.Parse(Request.QueryString["StudentID"]), this.UserInfo.SchoolID, UserInfo.UserID);

                                        AttendManager.FingerFaceLog(Int32.Parse(Request.QueryString["StudentID"]));
                                    }
                                    else
                                    {
                                        logerr += (string.Format("处理{0}班时发生错误，原因{1}；", classID, re));
                                    }
                                }
                                else
                                {
                                    string re = StuCourseManager.AddStuCourse(billItemID,this.UserInfo.SchoolID,UserInfo.UserID);

                                    if (re.ToLower() != "ok")
                                    {
                                        logerr += (string.Format("创建课时包时发生错误，原因{1}；", billItemID, re));
                                    }
                                }
                            }
                        }

                        // Any collected enrolment errors are shown with MessageMode.Redirect,
                        // prefixed by a note that the bill itself was completed.
                        if (!string.IsNullOrEmpty(logerr))
                        {
                            VELLEREN.Message.Show("完成但处理班级时有错误。" + logerr, MessageMode.Redirect);
                        }

                        // The bill notification is sent only when the SMS box is ticked and the
                        // method is not scan payment (3).
                        if (!(int.Parse(ddlPayMethod.SelectedValue) == 3))
                        {
                            if (cbxSMS.Checked)
                                swq.SystemMsg.Event_Bill(BillID, swq.Tools.GetDecimal(tbxTotalPay.Text), swq.Tools.GetDecimal(tbxDiscount.Text), swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetInt(Request.QueryString["StudentID"]), this.UserInfo.SchoolID, UserInfo.UserID);
                        }

                        // Scan payment goes to wxpayment with the payables and the new bill ID.
                        // Other methods either offer printing or return to the student's bill
                        // list.
                        if (!(int.Parse(ddlPayMethod.SelectedValue) == 3))
                        {
                            if (swq.InputBillAfterAskPrint)
                            {
                                // studentid is removed from the current query before it is reused
                                // as the return address after printing.
                                QueryString query = new QueryString(Request.Url.Query);
                                query.Remove("studentid");
                                string url = "StuBill.aspx" + query.PingQuery();

                                ReportServer1.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), BillID, "消费单", url);
                            }
                            else
                            {
                                swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"] + "&module=" + ((int)ModuleType));
                            }
                        }
                        else
                        {

                            string url = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&billid={2}&geturl={3}", Request.QueryString["StudentID"], decimal.Parse(tbxPayables.Text), BillID, Server.UrlEncode(swq.SystemVirtualPath + "Register/StuBill.aspx?StudentID=" + Request.QueryString["StudentID"]));
                            Response.Redirect(url);
                        }
                    }
                    else
                    {//更新
                        // The update passes the raw date text and the bill ID from the query.
                        // After that the student name is looked up for the system log entry.
                        BillManager.UpdateBillTran(true, tbxDateAndTime.Text, (decimal)ViewState["total"], swq.Tools.GetDecimal(tbxDiscount.Text), swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetDecimal(tbxThenPaid.Text), swq.Tools.GetDecimal(tbxGiveChange.Text), int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem.Text, tbxRemark.Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, long.Parse(Request.QueryString["BillID"]), (DataTable)this.ViewState["data"]);
                        string name = db.GetValue("Bill", "StudentName", "BillID", Int64.Parse(Request.QueryString["BillID"])).ToString();
                        string msg = string.Format("<员工>于<日期>编辑了{0}号消费单，隶属于学员{1}。", Request.QueryString["BillID"],name);
                        swq.Web.InsertSysLog(msg, true, UserEvent.Update);
                        swq.Web.Goto();
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the storeroom list for one commodity. Each entry reads "Name(stock)" with the
        /// storeroom ID as value, and the same Sell and school filter as Page_Load applies. The
        /// previous selection is re-selected by ID after the rebuild. A CommodityID of zero or less
        /// leaves the list untouched.
        /// </summary>
        private void StoreroomShow(int CommodityID)
        {
            if (CommodityID > 0)
            {
                int storeroomid = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
                ddlStoreroom.Items.Clear();
                DataRow[] rows = db.StoCommodity.GetCommoditysInSto(CommodityID).Select("Sell = 1 " + (swq.SchoolSto ? "" : this.UserInfo.SchoolID > 0 ? string.Format(" and SchoolID={0}", this.UserInfo.SchoolID) : ""));
                if (rows.Length != 0)
                {
                    for (int i = 0; i < rows.Length; i++)
                    {
                        ListItem LstItem = new ListItem(rows[i]["StoreroomName"].ToString() + "(" + rows[i]["Amount"].ToString() + ")", rows[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(LstItem);
                    }
                }
                swq.Web.Selected(ddlStoreroom, storeroomid);
            }
        }

        /// <summary>
        /// Spreads the bill-level discount in tbxDiscount over the rows in proportion to each row's
        /// gross amount. Every row except the last gets a whole-number share. The last row takes
        /// the remainder, so the row discounts add up exactly to tbxDiscount. Example: rows of 100
        /// and 200 with −50 give a ratio of 1/6. Row 1: −16.67 rounds to −17, total 83. Row 2: −50
        /// − (−17) = −33, total 167. This method only rebinds the grid; it does not touch the money
        /// boxes.
        /// </summary>
        private void autoScaleFav()
        {
            if (this.ViewState["data"] is DataTable)
            {
                DataTable table = (DataTable)this.ViewState["data"];

                decimal total = swq.Tools.GetDecimal(this.tbxTotalPay.Text);
                decimal tbxDis = swq.Tools.GetDecimal(this.tbxDiscount.Text);

                decimal ratio = 0;

                if (total != 0)
                {
                    // With a zero gross total the ratio stays 0, so the whole discount lands on
                    // the last row.
                    ratio = Math.Abs(tbxDis) / total;
                }

                decimal surplus = tbxDis;

                for (int i = 0; i < table.Rows.Count; i++)
                {

                    if (i < table.Rows.Count - 1)
                    {
                        decimal amount = (decimal)table.Rows[i]["UnitPrice"] * (decimal)table.Rows[i]["Amount"];
                        decimal v = amount * -ratio;

                        // Math.Round without a mode rounds halves to even, so −2.5 becomes −2 and
                        // −3.5 becomes −4.
                        int intdis = (int)Math.Round(v, 0);

                        table.Rows[i]["TotalPrice"] = amount + intdis;
                        table.Rows[i]["Discount"] = intdis;

                        surplus = surplus - intdis;
                    }
                    else
                    {
                        decimal amount = (decimal)table.Rows[i]["UnitPrice"] * (decimal)table.Rows[i]["Amount"];
                        table.Rows[i]["TotalPrice"] = amount + surplus;
                        table.Rows[i]["Discount"] = surplus;
                    }
                }

                GridView1.DataSource = table;
                GridView1.DataBind();
            }


        }


        /// <summary>
        /// 自动设置实收金额和赠送余额
        /// </summary>
        private void autoPayed()
        {
            // Skipped in edit mode, where the paid amount is locked and managed through payment
            // records.
            if (!this.editMode)
            {
                switch (int.Parse(ddlPayMethod.SelectedValue))
                {
                    case 2://钱包
                        // Wallet payment takes exactly the payables and locks the box, which
                        // leaves no change.
                        this.tbxThenPaid.Enabled = false;
                        this.tbxThenPaid.Text = this.tbxPayables.Text;
                        // "auto" tells tbxThenPaid_TextChanged that this is a programmatic change,
                        // so it is not saved as the user's typed amount. The tooltip is cleared
                        // right after, so real edits with an empty tooltip are remembered again.
                        this.tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        this.tbxThenPaid.ToolTip = "";
                        break;
                    case 3:   //扫码支付
                    case 5:   //暂不支付
                        // Scan payment and "not paying now" record nothing paid at this point.
                        this.tbxThenPaid.Enabled = false;
                        this.tbxThenPaid.Text = "0";
                        this.tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        this.tbxThenPaid.ToolTip = "";
                        break;
                    default:
                        // Other methods restore the amount the user last typed, or use the
                        // payables when nothing was typed. Example: 500 typed earlier stays 500
                        // after an item is added, and the change is then recomputed against the
                        // new payables.
                        if (ViewState["ThenPaid"] != null)
                        {
                            this.tbxThenPaid.Text = ((decimal)ViewState["ThenPaid"]).ToString();
                        }
                        else
                        {
                            this.tbxThenPaid.Text = this.tbxPayables.Text;
                        }
                        this.tbxThenPaid.Enabled = true;
                        this.tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        this.tbxThenPaid.ToolTip = "";
                        break;
                }
            }
        }

        /// <summary>
        /// For a new bill, loads the coupons usable for the current gross total and student, then
        /// applies the selection through Coupon. It relies on tbxTotalPay already holding a number,
        /// as Bind sets it first. Edit mode hides the coupon row instead.
        /// </summary>
        private void FavQuan()
        {
            if (!this.editMode)
            {
                DataTable dt = db.wx_Coupon.GetUsableCoupon(decimal.Parse(this.tbxTotalPay.Text), int.Parse(Request.QueryString["StudentID"]));

                this.ddlCoupon.DataSource = dt;
                this.ddlCoupon.DataBind();
                Coupon();
            }
            else
            {
                yhq.Visible = false;
            }
        }

        /// <summary>
        /// Requires a posting school. The price then comes from BillManager.GetMorePrice for that
        /// product, school and amount, shown with two decimals.
        /// </summary>
        private void autoPrice(int ProductID, decimal Amount)
        {
            int schoolid = swq.Tools.GetInt(this.ddlPostSchool.SelectedValue, 0);
            if (!(schoolid > 0))
            {
                ErrorManger.Throw("请先选择校区！", false);
            }
            this.tbxUnitPrice.Text = BillManager.GetMorePrice(ProductID, schoolid, Amount).ToString("f2");
        }

        /// <summary>
        /// A quick-code change re-runs the product handler so price and unit follow the product
        /// that is now selected.
        /// </summary>
        private void SimpleCode1_TextChanged(object sender, UserCol.SimpleCode.TextChangedEventArgs e)
        {
            if (ddlProduct.SelectedIndex > -1)
            {
                ddlProduct_SelectedIndexChanged(this.ddlProduct, new EventArgs());
            }
        }

        /// <summary>
        /// Turns the chosen whole and tenth digits into a discount: Proportion = whole + tenth/10,
        /// and discount = −total × (1 − Proportion × 0.1). Example: total 480 with 8 and 5 gives
        /// 8.5, a factor of 0.85, a discount of −72 and payables of 408. Choosing 10 forces the
        /// tenth to 0, so the largest proportion gives no discount.
        /// </summary>
        protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlDiscount.SelectedValue == "10" && ddlDiscountDecimal.SelectedValue != "0")
                ddlDiscountDecimal.SelectedValue = "0";
            if (ViewState["total"] is decimal)
            {
                decimal Proportion = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue) / 10;
                decimal Discount = -(((decimal)ViewState["total"]) * (1 - Proportion * (decimal)0.1));
                // The discount is shown rounded to a whole amount ("f0"). Payables are computed
                // from that rounded text, so both boxes agree.
                this.tbxDiscount.Text = Discount.ToString("f0");
                autoScaleFav();

                this.tbxPayables.Text = ((decimal)ViewState["total"] + decimal.Parse(Discount.ToString("f0"))).ToString("f2");
                BindPurse();
                autoPayed();
            }




        }

        protected void tbxDiscount_TextChanged(object sender, EventArgs e)
        {
            if (ViewState["total"] is decimal)
            {
                // Payables = gross total + typed discount. Wallet hint and paid amount are
                // refreshed before the discount is spread over the rows.
                this.tbxPayables.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(this.tbxDiscount.Text)).ToString("f2");
                BindPurse();

                autoPayed();
                autoScaleFav();
            }
        }

        /// <summary>
        /// Item values have the form "type$category". The split needs the '$', and "0$0" is the
        /// no-op choice. Example: "1$7" loads course products, and the quick-code picker is
        /// filtered with "CourseTypeID = 7". A category of 0 lists all courses.
        /// </summary>
        protected void ddlProductType_SelectedIndexChanged(object sender, EventArgs e)
        {

            string[] ss = ddlProductType.SelectedValue.Split(new char[] { '$' });
            int first = int.Parse(ss[0]);
            int second = int.Parse(ss[1]);

            if (first == 0 && second == 0) return;

            DataTable cdata = db.Product.GetProduct(first, second, UserInfo.SchoolID);

            if (first > 0)
            {
                this.ddlProduct.DataValueField = "ProductID";
                this.ddlProduct.DataTextField = "ProductName";
                ddlProduct.DataSource = swq.Cache.Fill(cdata, Rs.Strings.请选择);
                ddlProduct.DataBind();
            }

            if (first == (int)PType.Course)
            {
                SimpleCode1.DataSource = swq.Cache.FillSchoolCourses(UserInfo, second > 0 ? "CourseTypeID = " + second : "", "");
                SimpleCode1.Visible = true;
            }
            else
            {
                SimpleCode1.DataSource = null;
                SimpleCode1.Visible = false;
            }
        }

        /// <summary>
        /// Fills unit price, amount 1 and unit label from the chosen product's record according to
        /// its type. The product type must be positive and the product id above 0. Commodities also
        /// show the storeroom panel with stock per storeroom; btnAddItem_Click uses that panel's
        /// visibility to pick its commodity branch.
        /// </summary>
        protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] ss = ddlProductType.SelectedValue.Split(new char[] { '$' });
            int first = int.Parse(ss[0]);
            int second = int.Parse(ddlProduct.SelectedValue);
            if (!(first > 0))
            {
                ErrorManger.Throw("产品类型不正确。");
            }


            if (second > 0)
            {
                DataTable dt = null;
                switch (first)
                {
                    case (int)PType.Course:
                        dt = db.Course.GetCourse(second);
                        this.tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["UnitPrice"]).ToString("f2");
                        this.tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();

                        if (!swq.SemesterMultiAmount)
                        {
                            // Unless SemesterMultiAmount is set, courses with UnitID 2 (期) are sold
                            // one at a time.
                            if ((int)dt.Rows[0]["UnitID"] == 2)
                            {
                                tbxAmount.Enabled = false;
                            }
                            else
                            {
                                tbxAmount.Enabled = true;//课时课重置为可编辑
                            }
                        }
                        int schoolid = swq.Tools.GetInt(this.ddlPostSchool.SelectedValue, 0);
                        if (!(schoolid > 0))
                        {
                            ErrorManger.Throw("请先选择校区！", false);
                        }
                        // For courses the catalogue price is replaced by the school-specific price
                        // for the current amount.
                        this.autoPrice(second, swq.Tools.GetDecimal(this.tbxAmount.Text));
                        break;
                    case (int)PType.OtherFee:
                        dt = db.OtherFee.GetOtherFee(second);
                        this.tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["Price"]).ToString("f2");
                        this.tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                        break;
                    case (int)PType.Commodity:
                        dt = db.Commodity.GetCommodity(second);
                        this.tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["UnitPrice"]).ToString("f2");
                        this.tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                        break;
                }

                if (first == (int)PType.Commodity)
                {
                    panSto.Visible = true;
                    StoreroomShow(int.Parse(ddlProduct.SelectedValue));
                }
                else
                {
                    panSto.Visible = false;
                }
            }
        }

        /// <summary>
        /// When checked, btnPost_Click ignores the typed bill number and computes a fresh one at
        /// save time.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
            {
                tbxBillID.Enabled = false;
            }
            else
            {
                tbxBillID.Enabled = true;
            }
        }

        protected void tbxAmount_TextChanged(object sender, EventArgs e)
        {
            string[] ss = ddlProductType.SelectedValue.Split(new char[] { '$' });
            int first = int.Parse(ss[0]);
            int second = int.Parse(ddlProduct.SelectedValue);

            // Only course prices depend on quantity; other product types keep their price when the
            // amount changes.
            if (first == (int)PType.Course)
            {
                this.autoPrice(int.Parse(this.ddlProduct.SelectedValue), swq.Tools.GetDecimal(this.tbxAmount.Text));
            }
        }

        /// <summary>
        /// For a new bill, each payment method sets the submit caption, whether the wallet label
        /// shows and whether change can be entered. Change is reset to 0 first. autoPayed then
        /// refills the paid amount for the new method. In edit mode nothing changes.
        /// </summary>
        protected void ddlPayMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.editMode)
            {
                this.tbxGiveChange.Text = "0";
                this.tbxGiveChange.Enabled = true;

                switch (int.Parse(ddlPayMethod.SelectedValue))
                {
                    case 1:
                        btnPost.Text = "确定支付";
                        labMoneyMsg.Visible = false;
                        this.tbxGiveChange.Text = "0";
                        break;
                    case 2:   //钱包
                        btnPost.Text = "钱包支付";
                        labMoneyMsg.Visible = true;
                        this.tbxGiveChange.Text = "0";
                        this.tbxGiveChange.Enabled = false;
                        break;
                    case 3:   //扫码支付
                        btnPost.Text = "生成支付二维码";
                        labMoneyMsg.Visible = false;
                        this.tbxGiveChange.Text = "0";
                        this.tbxGiveChange.Enabled = false;
                        break;
                    case 5:   //暂不支付
                        btnPost.Text = "生成订单（暂不支付）";
                        labMoneyMsg.Visible = false;
                        this.tbxGiveChange.Text = "0";
                        this.tbxGiveChange.Enabled = false;
                        break;
                    default:
                        btnPost.Text = "确定支付";
                        labMoneyMsg.Visible = false;
                        break;
                }
                autoPayed();
            }
        }

        /// <summary>
        /// Computes change from payables and paid amount. Overpayment gives a negative change,
        /// which matches the sign rule in btnPost_Click. Example: 430 due and 500 paid gives −70;
        /// paying 430 or less gives 0.
        /// </summary>
        protected void tbxThenPaid_TextChanged(object sender, EventArgs e)
        {
            string sender_title = ((TextBox)sender).ToolTip; //auto表示是自动改变后来的

            decimal Payables = swq.Tools.GetDecimal(this.tbxPayables.Text);
            decimal ThenPaid = swq.Tools.GetDecimal(this.tbxThenPaid.Text);

            if (ThenPaid > Payables)
                this.tbxGiveChange.Text = (Payables - ThenPaid).ToString();
            else
            {
                this.tbxGiveChange.Text = "0";
            }

            // An empty tooltip means the user typed the value. It is then kept in
            // ViewState["ThenPaid"] for autoPayed to restore later.
            if (string.IsNullOrEmpty(sender_title))
            {
                this.ViewState["ThenPaid"] = ThenPaid;
            }
        }

        /// <summary>
        /// Handles the amount box inside an edited grid row. The rowindex, cid and pt attributes
        /// come from GridView1_RowCreated and GridView1_RowDataBound. For course rows the unit
        /// price box is repriced with the user's own school; the working table changes only when
        /// the row update is confirmed.
        /// </summary>
        protected void _tbxAmount_TextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            int idx = int.Parse(txt.Attributes["rowindex"]);
            int cid = int.Parse(txt.Attributes["cid"]);
            int pt = int.Parse(txt.Attributes["pt"]);

            // The amount box sits in a cell inside the grid row, so two Parent steps reach the row
            // that holds that row's price box.
            TextBox tbxUnitPrice = (TextBox)txt.Parent.Parent.FindControl("tbxUnitPrice");

            if (pt == (int)PType.Course)
            {
                decimal amount = swq.Tools.GetDecimal(txt.Text);
                tbxUnitPrice.Text = BillManager.GetMorePrice(cid,this.UserInfo.SchoolID ,amount).ToString("f2");
            }
        }


        protected void cbxCoupon_CheckedChanged(object sender, EventArgs e)
        {

        }

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // Nothing can be added before a student is chosen.
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"])) return;

            #region  如果输入了条码，则自动切换
            // A scanned barcode selects its commodity type and product through the same handlers a
            // user would trigger. That fills price, unit and storeroom panel before the normal add
            // runs. An unknown barcode only clears the box.
            if (!string.IsNullOrEmpty(this.tbxBarcode.Text))
            {
                DataTable dt = db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
                if (dt.Rows.Count == 0)
                {
                    tbxBarcode.Text = "";
                    return;
                }
                int cid = (int)dt.Rows[0]["CommodityID"];
                int ctypeid = (int)dt.Rows[0]["CommodityTypeID"];
                swq.Web.Selected(ddlProductType, "8$" + ctypeid); //商品
                ddlProductType_SelectedIndexChanged(this.ddlProduct, new EventArgs());
                swq.Web.Selected(ddlProduct, cid);
                ddlProduct_SelectedIndexChanged(this.ddlProduct, new EventArgs());
                tbxBarcode.Text = "";
            }
            #endregion

            // Adds only when a real product (id above 0) is selected.
            if (this.ddlProduct.SelectedItem != null && int.Parse(this.ddlProduct.SelectedValue) > 0)
            {
                DataTable dt = (DataTable)this.ViewState["data"];

                int ptype = int.Parse(ddlProductType.SelectedValue.Split(new char[] { '$' })[0]);

                // Commodity path: a storeroom with an id above 0 must be chosen, otherwise nothing
                // is added. Unlike the other branch, the same commodity may be added more than
                // once.
                if (panSto.Visible)
                {
                    if (swq.Tools.GetInt(ddlStoreroom.SelectedValue) > 0)
                    {
                        if (ptype != (int)PType.Commodity)
                        {
                            ErrorManger.Throw("不是预期的仓库商品销售。");
                        }
                        int numb = 1;
                        string StoreroomName = this.ddlStoreroom.SelectedItem.Text;

                        // The plain storeroom name comes from the cached storeroom table. When it
                        // is not found there, the "(stock)" suffix that StoreroomShow adds to the
                        // list text is cut off.
                        DataRow rowSto = swq.Cache.GetStoreroom().Rows.Find(int.Parse(ddlStoreroom.SelectedValue));

                        if (rowSto != null)
                        {
                            StoreroomName = (string)rowSto["StoreroomName"];
                        }
                        else
                        {
                            StoreroomName = StoreroomName.Substring(0, StoreroomName.LastIndexOf('('));
                        }

                        // ServiceID holds the record of this commodity in this storeroom, and the
                        // storeroom name goes into ServiceName.
                        int ServiceID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlProduct.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                        DataRow row1 = dt.NewRow();

                        if (this.ViewState["index"] == null)
                        {
                            this.ViewState["index"] = 0;
                        }
                        else
                        {
                            this.ViewState["index"] = (int)this.ViewState["index"] - 1;
                        }

                        int index = (int)this.ViewState["index"];

                        row1["BillItemID"] = index;
                        row1["ProductID"] = this.ddlProduct.SelectedValue;
                        row1["ProductName"] = this.ddlProduct.SelectedItem.Text;
                        row1["QType"] = numb;
                        row1["BillID"] = 0;
                        row1["UnitID"] = numb;
                        row1["UnitName"] = this.labUnitName.Text;
                        row1["UnitPrice"] = Convert.ToDecimal(this.tbxUnitPrice.Text).ToString("f2");
                        row1["Discount"] = 0;
                        row1["TotalPrice"] = (Convert.ToDecimal(this.tbxUnitPrice.Text) * decimal.Parse(this.tbxAmount.Text)).ToString("f2");
                        row1["Amount"] = decimal.Parse(this.tbxAmount.Text);
                        row1["ServiceID"] = ServiceID;//仓库中的商品编号
                        row1["KeyID"] = 0;
                        row1["ServiceName"] = StoreroomName;
                        row1["ProductType"] = ptype; //1课程2费用8商品
                        dt.Rows.Add(row1);
                        Bind();
                    }
                }
                else
                {
                    // Course and other-fee path. Unless RepeatCourseItems is on, a product already
                    // in the table with the same type is ignored without a message. Example
                    // filter: "ProductID=12 and ProductType = 1".
                    bool ok = true;
                    if (!swq.RepeatCourseItems)
                    {
                        ok = (dt.Select(string.Format("ProductID={0} and ProductType = {1}", this.ddlProduct.SelectedValue, ptype)).Length == 0);
                    }

                        if (ok)
                        {
                            DataRow row1 = dt.NewRow();

                            if (this.ViewState["index"] == null)
                            {
                                this.ViewState["index"] = 0;
                            }
                            else
                            {
                                this.ViewState["index"] = (int)this.ViewState["index"] - 1;
                            }

                            int index = (int)this.ViewState["index"];

                            // Courses take their UnitID and other fees their QType. Any other type
                            // keeps 0. The value is stored as both QType and UnitID.
                            int qtype = 0;

                            //课程单位；其他费用支付方式
                            switch (ptype)
                            {
                                case (int)PType.Course:
                                    qtype = (int)db.GetValue("Course", "UnitID", "CourseID", int.Parse(this.ddlProduct.SelectedValue));
                                    break;
                                case (int)PType.OtherFee:
                                    qtype = (int)db.GetValue("OtherFee", "QType", "OtherFeeID", int.Parse(this.ddlProduct.SelectedValue));
                                    break;
                            }

                            row1["BillItemID"] = index;
                            row1["ProductID"] = this.ddlProduct.SelectedValue;
                            row1["ProductName"] = this.ddlProduct.SelectedItem.Text;
                            row1["QType"] = qtype;
                            row1["BillID"] = 0;
                            row1["UnitID"] = qtype;
                            row1["UnitName"] = this.labUnitName.Text;
                            row1["UnitPrice"] = Convert.ToDecimal(this.tbxUnitPrice.Text).ToString("f2");
                            row1["Discount"] = 0;
                            row1["TotalPrice"] = (Convert.ToDecimal(this.tbxUnitPrice.Text) * decimal.Parse(this.tbxAmount.Text)).ToString("f2");
                            row1["Amount"] = decimal.Parse(this.tbxAmount.Text);
                            row1["ProductType"] = ptype; //1课程2费用8商品
                            // A KeyID of 0 makes btnPost_Click create a course package for course
                            // rows instead of enrolling in a class.
                            row1["KeyID"] = 0;
                            dt.Rows.Add(row1);
                            Bind();
                        }
                }
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {

            // Setting the edit index and rebinding renders that row with its edit template.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// Copies the edited row back into the working table. This relies on grid row i being table
        /// row i, which holds because the grid is bound straight to the table. The row total is
        /// UnitPrice × Amount + Discount, e.g. 120 × 3 + (−10) = 350. The grid then leaves edit
        /// mode and Bind recomputes everything.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];

            TextBox txtUnitPrice = (TextBox)row.FindControl("tbxUnitPrice");
            TextBox tbxAmount = (TextBox)row.FindControl("tbxAmount");
            TextBox tbxDiscount = (TextBox)row.FindControl("tbxDiscount");

            TextBox tbxStart = (TextBox)row.FindControl("tbxServiceStart");
            TextBox tbxEnd = (TextBox)row.FindControl("tbxServiceEnd");

            if (this.ViewState["data"] is DataTable)
            {
                DataTable table = (DataTable)this.ViewState["data"];

                // UnitID 2 rows are forced to an amount of 1 unless SemesterMultiAmount is on,
                // matching the locked amount box in ddlProduct_SelectedIndexChanged.
                int unitID = (int)table.Rows[e.RowIndex]["UnitID"];
                if (!swq.SemesterMultiAmount)
                {
                    //非学期课：单价单位均不能编辑。 
                    if (unitID == 2) tbxAmount.Text = "1";

                }


                table.Rows[e.RowIndex]["UnitPrice"] = txtUnitPrice.Text;
                table.Rows[e.RowIndex]["Amount"] = tbxAmount.Text;
                table.Rows[e.RowIndex]["Discount"] = swq.Tools.GetDecimal(tbxDiscount.Text);
                table.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(txtUnitPrice.Text) * decimal.Parse(tbxAmount.Text) + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");

                // Service dates are converted with swq.Data.GetDBDateTime before being stored in
                // the row.
                table.Rows[e.RowIndex]["ServiceStart"] = swq.Data.GetDBDateTime(tbxStart.Text);
                table.Rows[e.RowIndex]["ServiceEnd"] = swq.Data.GetDBDateTime(tbxEnd.Text);

            }

            GridView1.EditIndex = -1;

            Bind();
        }


        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            if (this.ViewState["data"] is DataTable)
            {
                DataTable table = (DataTable)this.ViewState["data"];
                // The grid index is also the table index, as in GridView1_RowUpdating.
                table.Rows.RemoveAt(e.RowIndex);
            }
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {


            // RowState is a flags value, so both plain and alternate edit rows are matched.
            if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
            {
                TextBox tbxStart = (TextBox)e.Row.FindControl("tbxServiceStart");
                TextBox tbxEnd = (TextBox)e.Row.FindControl("tbxServiceEnd");
                TextBox tbxAmount = (TextBox)e.Row.FindControl("tbxAmount");

                DataRowView dr = (DataRowView)e.Row.DataItem;
                int ptype = (int)dr["ProductType"];
                int qType = (int)dr["QType"];
                int pid = (int)dr["ProductID"];
                // Product id and type are attached to the amount box for _tbxAmount_TextChanged to
                // read on postback.
                tbxAmount.Attributes.Add("cid", pid.ToString());
                tbxAmount.Attributes.Add("pt", ptype.ToString());


                // Courses and other fees get calendar pickers for their service dates. Commodity
                // rows have no service period, so both boxes are hidden.
                if (ptype == (int)PType.Course || ptype == (int)PType.OtherFee)
                {
                    tbxStart.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                    tbxEnd.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                }
                else
                {
                    tbxStart.Visible = false;
                    tbxEnd.Visible = false;
                }

                // Outside the finance module the row editors follow the same LockPay and
                // FavEnabled locks as the entry boxes in Page_Load.
                if (ModuleType != ModuleType.Finance)
                {
                    TextBox tbxUnitPrice = (TextBox)e.Row.FindControl("tbxUnitPrice");
                    if (swq.LockPay)
                    {
                        tbxUnitPrice.Enabled = false;
                    }
                    TextBox tbxDiscount = (TextBox)e.Row.FindControl("tbxDiscount");
                    if (!swq.FavEnabled)
                    {
                        tbxDiscount.Enabled = false;
                    }
                }
            }


        }



        /// <summary>
        /// The row index is attached here because RowCreated also runs when rows are rebuilt from
        /// view state on postback, while RowDataBound runs only on an explicit data bind.
        /// </summary>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
            {
                TextBox tbxAmount = (TextBox)e.Row.FindControl("tbxAmount");
                tbxAmount.Attributes.Add("rowindex", e.Row.RowIndex.ToString());
            }
        }


        protected void ddlCoupon_SelectedIndexChanged(object sender, EventArgs e)
        {
            Coupon();
        }

        /// <summary>
        /// The selected coupon's AmountOfMoney becomes a negative discount, or 0 when none is
        /// chosen, and replaces whatever discount was entered. Example: a 30 coupon on a 450 total
        /// gives a discount of −30 and payables of 420. Wallet hint, paid amount and the per-row
        /// discount split then follow.
        /// </summary>
        private void Coupon()
        {
            decimal n = 0;
            if (ddlCoupon.SelectedIndex > -1 && ddlCoupon.SelectedValue != "0")
            {
                decimal money = (decimal)pi.db.getValue("select AmountOfMoney from wx_Coupon where CouponID=" + int.Parse(this.ddlCoupon.SelectedValue));
                n += -money;
            }
            this.tbxDiscount.Text = n.ToString();
            this.tbxPayables.Text = ((decimal)ViewState["total"] + n).ToString("f2");
            BindPurse();
            autoPayed();
            autoScaleFav();
        }

        /// <summary>
        /// Reloads the product list for the current type after a school change. The placeholder
        /// type "0$0" returns straight away.
        /// </summary>
        protected void ddlPostSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            ddlProductType_SelectedIndexChanged(this.ddlProductType, new EventArgs());
        }
    }
}
