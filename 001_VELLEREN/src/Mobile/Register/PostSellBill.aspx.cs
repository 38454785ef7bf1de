/*
 * Builds and posts a sales bill on a mobile page. Bill items collect in a DataTable kept in
 * ViewState["data"]; ItemData gives its layout, and rows come from query-string classes, the
 * product pickers, a barcode or an existing bill. Bind is the hub: it rebinds repBlock, recomputes
 * ViewState["total"], the discount and the payable, then calls BindPurse, autoPayed and FavQuan so
 * that wallet balance, paid amount, change and coupon follow every change. The discount, coupon
 * and pay-method handlers adjust those text boxes and reuse the same helpers. btnPost_Click
 * validates the figures and either inserts a new bill with its class enrolments or updates the
 * bill named by BillID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using VELLEREN;
using VELLEREN.UserCol;
using static VELLEREN.SafeConverter;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Register
{
	public partial class PostSellBill : m.autoUserInfo
	{
        /// <summary>
        /// Relative prefix placed before the wallet top-up link built in BindPurse; it stays empty
        /// in the register module and is set to the finance folder in the finance branch of
        /// Page_Load.
        /// </summary>
        public string modulePath = "";
        /// <summary>
        /// True whenever the query string carries a BillID. BindPurse, autoPayed and the pay-method
        /// handler then do nothing, and FavQuan hides the coupon, so an existing bill's paid
        /// figures are never recomputed.
        /// </summary>
        public bool editMode = false;
        
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Set on every request, postbacks included, because the handlers below read it before
            // doing anything.
            editMode = !string.IsNullOrEmpty(Request.QueryString["BillID"]);
            swq.JScript.regWin();
            swq.JScript.wpCalendar();
            // ModuleType chooses the permission checks, and the default branch also serves
            // Register. Both branches show the arrears tip when the student's CreditMoney is above
            // zero; a credit of 150 shows 150 in currency format with two decimals.
            switch (this.ModuleType)
            {
                case ModuleType.Register:
                default:
                    //限制权限
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员收费登记);
                    // With no StudentID the credit is zero and no tip appears; a StudentID that is
                    // present must parse as an int, or int.Parse throws.
                    decimal credit = string.IsNullOrEmpty(Request.QueryString["StudentID"]) ? decimal.Zero : Convert.ToDecimal(db.GetValue("Student", "CreditMoney", "StudentID", int.Parse(Request.QueryString["StudentID"])));
                    if (credit > 0)
                    {
                        labArrearsTip.Text = string.Format("此名学员存在欠费信息，欠费金额：{0:c2}", credit);
                    }
                    break;
                // Finance module: the same arrears tip, but here the permission checks come after
                // it, and the page also sets modulePath and its Title.
                case ModuleType.Finance:
                    decimal crd = string.IsNullOrEmpty(Request.QueryString["StudentID"]) ? decimal.Zero : Convert.ToDecimal(db.GetValue("Student", "CreditMoney", "StudentID", int.Parse(Request.QueryString["StudentID"])));
                    if (crd > 0)
                    {
                        labArrearsTip.Text = string.Format("此名学员存在欠费信息，欠费金额：{0:c2}", crd);
                    }
                    //开放权限
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员消费管理);
                    modulePath = "../Finance/";
                    Title = "增加消费单-财务";
                    break;
            }
            // A postback whose event argument is "cz" only refreshes the wallet balance message.
            switch (Request.Params.Get(postEventArgumentID))
            {
                case "cz":
                    BindPurse();
                    break;
            }
            // Applied on every request, so the discount inputs stay disabled across postbacks
            // whenever swq.FavEnabled is false.
            if (!swq.FavEnabled)
            {
                tbxDiscount.Enabled = false;
                ddlDiscount.Enabled = false;
                ddlDiscountDecimal.Enabled = false;
            }
            // With swq.LockPay the unit price cannot be typed; it is still filled by the product
            // handlers and autoPrice.
            if (swq.LockPay)
            {
                tbxUnitPrice.Enabled = false;
            }
            //固定的页面值
            SimpleCode1.TextChanged +=new UserCol.SimpleCode.TextChangedEventHandler(SimpleCode1_TextChanged);
            // First request only: lists are filled and ViewState is seeded here, and postbacks
            // rely on view state to keep all of it.
            if (!IsPostBack)
            {
                DataTable Courses = swq.Cache.FillSchoolCourseType(UserInfo, "", "");
                foreach (DataRow r in Courses.Rows)
                {
                    // Each course type is inserted at index 2, so the two fixed items stay on top
                    // and the types appear in reverse table order. The value is "1$" plus the type
                    // id; handlers split on '$' and parse the part before it as the product type.
                    ddlProductType.Items.Insert(2, new ListItem(Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)r["CourseTypeName"], "1$" + r["CourseTypeID"].ToString()));
                }
                // Mono 的列表在 Insert 之后不在视图状态中保存插入点之前未改动的项：重设这两项，回发后其文字与值仍在
                for (int i = 0; i < 2; i++)
                {
                    ddlProductType.Items[i].Text = ddlProductType.Items[i].Text;
                    ddlProductType.Items[i].Value = ddlProductType.Items[i].Value;
                }

                DataTable CommodityType = swq.Cache.GetCommodityType();
                foreach (DataRow r in CommodityType.Rows)
                {
                    // Commodity types are appended after the course types with the prefix "8$",
                    // which ddlProductType_SelectedIndexChanged reads back as QType.
                    ddlProductType.Items.Add(new ListItem(Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)r["CommodityTypeName"], "8$" + r["CommodityTypeID"].ToString()));
                }
                // Seeding total as a decimal lets the discount handlers, which test
                // ViewState["total"] is decimal, work before any item is added.
                ViewState["total"] = decimal.Zero;
                // Empty item table with the ItemData columns; every add, edit and delete works on
                // this table, and Bind reads it.
                ViewState["data"] = ItemData();
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Strings.请选择);
                ddlUser.DataBind();
                // Only storerooms with Sell = 1 are listed. When swq.SchoolSto is false and the
                // user has a SchoolID above zero, the filter also limits the list to that school.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), "Sell = 1 " + (swq.SchoolSto ? "" : UserInfo.SchoolID > 0 ? string.Format(" and SchoolID={0}", UserInfo.SchoolID) : ""), Strings.请选择);
                ddlStoreroom.DataBind();
                if (UserInfo.SchoolID>0)
                {
                    // A school user gets index 1 preselected, skipping the item at index 0; this
                    // needs at least two items.
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }
                // ddlPayMethod（缓存中的表各页共用：取副本再去掉不用的收款方式）
                DataTable tb = swq.Cache.GetPayMethod().Copy();

                // The removals act only on the copy, while the application lock is held.
                // swq.Data.Remove is called with 3 unless swq.StuWXSM is set, always with 4, and
                // with 5 unless swq.NoPay is set.
                Application.Lock();
                if (!swq.StuWXSM) swq.Data.Remove(tb, 3);

                swq.Data.Remove(tb, 4);

                if (!swq.NoPay) swq.Data.Remove(tb, 5);
                Application.UnLock();

                ddlPayMethod.DataSource = tb;
                ddlPayMethod.DataBind();

                // New bill: the query string has no BillID.
                if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                {
                    System.Text.StringBuilder strp = new System.Text.StringBuilder();
                    // When the cached course table has no rows, the announcement shows a link to
                    // the course setup page; otherwise Ann1 gets an empty string.
                    if (swq.Cache.GetCourse().Rows.Count == 0)
                    {
                        strp.AppendFormat("<a href='{0}'>收费前请先创建课程及价格</a>。", "../Admin/Course.aspx");
                    }
                    
                    Ann1.Text = strp.ToString();

                    // The date text is handed to SetNowDateTime here, and btnPost_Click reads it
                    // back through GetNowDateTime when inserting.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    // The proposed number is whatever GetMaxBillID returns for today's yyyyMMdd
                    // and the yyyyMMdd000000 base, plus one; a result ending in 000007 shows a
                    // number ending in 000008. The insert takes a fresh number, so this box is
                    // only a preview.
                    tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1).ToString();
                    if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                    {
                        // Student labels come from the first returned row; a StudentID with no row
                        // makes Rows[0] throw.
                        DataTable dtStudent = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                        labStudentID.Text = dtStudent.Rows[0]["StudentID"].ToString();
                        labStudentName.Text = dtStudent.Rows[0]["StudentName"].ToString();
                    }
                    // A StuClassID preloads one course item for that enrolment; without one, a
                    // comma list in ClassID preloads one item per class.
                    if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                    {
                        // The id is parsed to int before it is joined into the SQL. The nine
                        // columns come back in select order and are unboxed by position below, so
                        // their types must match the casts, such as decimal for Lessons and
                        // CourseProgress.
                        List<object> info = db.getItems(@"Select 
                                                                                Class.ClassID, 
                                                                                Class.ClassName, 
                                                                                Class.CourseID, 
                                                                                Class.CourseName, 
                                                                                Class.Lessons, 
                                                                                Class.CourseProgress,
                                                                                StuClass.QType,
                                                                                Course.UnitID,
                                                                                Course.UnitName
                                                                                from Class,StuClass,Course  
                                                                                where Class.ClassID = StuClass.ClassID 
                                                                                and Class.CourseID = Course.CourseID
                                                                                and StuClass.StuClassID = " + int.Parse(Request.QueryString["StuClassID"]));
                        int ClassID = (int)info[0];
                        string ClassName = (string)info[1];
                        int CourseID = (int)info[2];
                        string CourseName = (string)info[3];
                        decimal Lessons = (decimal)info[4];
                        decimal CourseProgress = (decimal)info[5];
                        int QType = (int)info[6];
                        int UnitID = (int)info[7];
                        string UnitName = (string)info[8];
                        decimal Amount = 1;
                        // For QType 1 the amount is the lessons left: Lessons 30 with
                        // CourseProgress 12 gives 18. When none are left the amount falls back to
                        // 10, and any other QType bills a single unit.
                        if (QType == 1)
                        {
                            decimal leftAmount = Lessons - CourseProgress;
                            if (leftAmount > 0)
                                Amount = leftAmount;
                            else
                            {
                                Amount = 10;
                            }
                        }
                        else
                        {
                            Amount = 1;
                        }
                        DataTable dtItem = (DataTable)ViewState["data"];
                        DataRow newRow = dtItem.NewRow();
                        // Item ids run 0, -1, -2 and so on, held in ViewState["index"]. Every add
                        // path shares this counter, so rows added in one session never get the
                        // same id.
                        if (ViewState["index"] == null)
                        {
                            ViewState["index"] = 0;
                        }
                        else
                        {
                            ViewState["index"] = (int)ViewState["index"] - 1;
                        }
                        int MyIndex = (int)ViewState["index"];
                        newRow["BillItemID"] = MyIndex;
                        newRow["ProductID"] = CourseID;
                        newRow["ProductName"] = CourseName;
                        newRow["PackageID"] = 0;
                        newRow["PackageName"] = "";
                        newRow["QType"] = QType;
                        newRow["BillID"] = 0;
                        newRow["UnitID"] = UnitID;
                        newRow["UnitName"] = UnitName;
                        // The unit price depends on the amount through BillManager.GetMorePrice
                        // for the user's school, and TotalPrice is that price times the amount; a
                        // price of 50 for 18 lessons gives 900.
                        newRow["UnitPrice"] = BillManager.GetMorePrice(CourseID, UserInfo.SchoolID, Amount);
                        newRow["Discount"] = 0;
                        newRow["TotalPrice"] = (decimal)newRow["UnitPrice"] * Amount;
                        newRow["Amount"] = Amount;
                        // btnPost_Click later uses ClassID to enrol the student, and ItemData's
                        // KeyID expression column is derived from it.
                        newRow["ClassID"] = ClassID;

                        newRow["ServiceID"] = 0;
                        newRow["ServiceName"] = ClassName;
                        newRow["ProductType"] = 1;

                        dtItem.Rows.Add(newRow);
                        // Bind recomputes the totals and refreshes the payment fields right after
                        // the row is added.
                        Bind();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                        {
                            // Each comma-separated entry must parse as an int. This query has
                            // eight columns and no StuClass table, so the casts below read
                            // different positions from the ones above.
                            string[] StuClassIDS = Request.QueryString["ClassID"].Split(',');
                            foreach (string s in StuClassIDS)
                            {
                                int ClassID = int.Parse(s);
                                List<object> info = db.getItems(@"Select 
                                                                                Class.ClassID, 
                                                                                Class.ClassName, 
                                                                                Class.CourseID, 
                                                                                Class.CourseName, 
                                                                                Class.Lessons, 
                                                                                Class.CourseProgress, 
                                                                                Course.UnitID,
                                                                                Course.UnitName
                                                                                from Class,Course  
                                                                                where Class.CourseID = Course.CourseID
                                                                                and Class.ClassID = " + ClassID);
                                string ClassName = (string)info[1];
                                int CourseID = (int)info[2];
                                string CourseName = (string)info[3];
                                decimal Lessons = (decimal)info[4];
                                decimal CourseProgress = (decimal)info[5];
                                int QType = (int)info[6];
                                int UnitID = (int)info[6];
                                string UnitName = (string)info[7];
                                // Same amount rule as above, except that with no lessons left the
                                // amount becomes Lessons instead of 10; Lessons 20 with
                                // CourseProgress 20 gives 20.
                                decimal Amount = 1;
                                if (QType == 1)
                                {
                                    decimal leftAmount = Lessons - CourseProgress;
                                    if (leftAmount > 0)
                                        Amount = leftAmount;
                                    else
                                    {
                                        Amount = Lessons;
                                    }
                                }
                                else
                                {
                                    Amount = 1;
                                }
                                DataTable dtItem = (DataTable)ViewState["data"];
                                DataRow newRow = dtItem.NewRow();
                                if (ViewState["index"] == null)
                                {
                                    ViewState["index"] = 0;
                                }
                                else
                                {
                                    ViewState["index"] = (int)ViewState["index"] - 1;
                                }
                                int MyIndex = (int)ViewState["index"];
                                newRow["BillItemID"] = MyIndex;
                                newRow["ProductID"] = CourseID;
                                newRow["ProductName"] = CourseName;
                                newRow["PackageID"] = 0;
                                newRow["PackageName"] = "";
                                newRow["QType"] = QType;
                                newRow["BillID"] = 0;
                                newRow["UnitID"] = UnitID;
                                newRow["UnitName"] = UnitName;
                                newRow["UnitPrice"] = BillManager.GetMorePrice(CourseID, UserInfo.SchoolID, Amount);
                                newRow["Discount"] = 0;
                                newRow["TotalPrice"] = (decimal)newRow["UnitPrice"] * Amount;
                                newRow["Amount"] = Amount;
                                newRow["ClassID"] = ClassID;

                                newRow["ServiceID"] = 0;
                                newRow["ServiceName"] = ClassName;
                                newRow["ProductType"] = 1;

                                dtItem.Rows.Add(newRow);
                                // Bind runs once per class, so the totals are recalculated after
                                // each row is added.
                                Bind();
                            }
                        }
                    }
                }
                else
                {
                    // Edit mode: the saved bill's figures load as stored, and change cannot be
                    // typed.
                    tbxGiveChange.Enabled = false;
                    DataTable dtBill = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));

                    // Outside the finance module the purview check gets the bill's UserID,
                    // PostSchoolID and InsertTime; in finance the user and time are passed as 0
                    // and null.
                    if (this.ModuleType != ModuleType.Finance)
                    {
                        CallPurview((int)dtBill.Rows[0]["UserID"], (int)dtBill.Rows[0]["PostSchoolID"], (DateTime)dtBill.Rows[0]["InsertTime"]);
                    }
                    else
                    {
                        CallPurview(0, (int)dtBill.Rows[0]["PostSchoolID"],null);
                    }
                        
                    // The saved items replace the empty table, so from here the columns are those
                    // returned by GetBillItems, not those from ItemData.
                    ViewState["data"] = db.Bill.GetBillItems(long.Parse(Request.QueryString["BillID"]));
                    Bind();
                    labStudentID.Text = dtBill.Rows[0]["StudentID"].ToString();
                    labStudentName.Text = dtBill.Rows[0]["StudentName"].ToString();
                    tbxBillID.Text = dtBill.Rows[0]["BillID"].ToString();
                    // A null DateAndTime falls back to the current time.
                    tbxDateAndTime.Text = dtBill.Rows[0]["DateAndTime"] == DBNull.Value ? cDateTime.Now.ToString() : dtBill.Rows[0]["DateAndTime"].ToString();
                    tbxDiscount.Text = string.Format("{0:f2}", dtBill.Rows[0]["Discount"]);
                    tbxPayables.Text = string.Format("{0:f2}", dtBill.Rows[0]["Payables"]);
                    tbxThenPaid.Text = string.Format("{0:f2}", dtBill.Rows[0]["ThenPaid"]);
                    tbxGiveChange.Text = string.Format("{0:f2}", dtBill.Rows[0]["GiveChange"]);
                    swq.Web.Selected(ddlPayMethod, dtBill.Rows[0]["PayMethodID"]);
                    tbxRemark.Text = dtBill.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dtBill.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlUser, dtBill.Rows[0]["UserID"], HistoryKeys.UserID);

                    //学员编号与姓名不可编辑

                    labStudentID.Enabled = false;
                    labStudentName.Enabled = false;

                    btnPost.Text = "更新";
                    // SMS is switched off for edits; only the insert path sends the bill message.
                    cbxSMS.Checked = false;
                    cbxSMS.Enabled = false;
                    // A bill whose PayCount is above zero keeps its pay method locked, and the
                    // paid amount is never editable while editing.
                    int PayCount = (int)dtBill.Rows[0]["PayCount"];
                    ddlPayMethod.Enabled = (PayCount > 0) ? false : true;
                    tbxThenPaid.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Reuses the product-change handler so price, unit and package follow the SimpleCode
        /// picker; it runs only when ddlProduct has a selection.
        /// </summary>
        private void SimpleCode1_TextChanged(object sender, SimpleCode.TextChangedEventArgs e)
        {
            if (ddlProduct.SelectedIndex > -1)
            {
                ddlProduct_SelectedIndexChanged(ddlProduct, new EventArgs());
            }
        }

		#region 余额显示
		/// <summary>
        /// 余额显示
		/// </summary>
        private void BindPurse()
        {
            // Runs only for new bills that have a payable amount. It needs StudentID in the query
            // string for int.Parse, and it reads AvailableMoney from the first returned row.
            if (!editMode)
            {
                if (tbxPayables.Text != "")
                {
                    //获取会员信息
                    DataTable dtMember = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                    decimal mAvailableMoney = (decimal)dtMember.Rows[0]["AvailableMoney"];
                    decimal needPay = decimal.Parse(tbxPayables.Text);
                    // With a zero balance only the message text is set; the message visibility and
                    // the pay method stay as they were.
                    if (mAvailableMoney == decimal.Zero)
                    {
                        string url = string.Format(modulePath + "../Register/StuPayment.aspx?StudentID={0}&Payed={1}", Request.QueryString["StudentID"], tbxPayables.Text);
                        labMoneyMsg.Text = string.Format("帐户余额：{2}{0:0.####}。", mAvailableMoney, url, swq.CurrentCurrencySymbol);
                    }
                    else
                    {
                        // Any nonzero balance makes the message visible and selects
                        // PaymentMethods.钱包支付, whether or not it covers needPay; a balance of 80
                        // against 100 payable still selects it.
                        if (mAvailableMoney - needPay >= decimal.Zero)
                        {
                            labMoneyMsg.Text = string.Format("帐户余额：{1}{0:0.####}。", mAvailableMoney, swq.CurrentCurrencySymbol);
                    }
                    else
                    {
                            string url = string.Format(modulePath + "../Register/StuPayment.aspx?StudentID={0}&Payed={1}", Request.QueryString["StudentID"], tbxPayables.Text);
                            labMoneyMsg.Text = string.Format("帐户余额：{2}{0:0.####}。", mAvailableMoney, url, swq.CurrentCurrencySymbol);
                        }
                        labMoneyMsg.Visible = true;
                        swq.Web.Selected(ddlPayMethod, (int)PaymentMethods.钱包支付);
                    }
                }
            }
        }

		#endregion
		#region Private
		#region Bind
		/// <summary>
        /// 绑定操作
		/// </summary>
        private void Bind()
        {
            #region Bind body

            // Does nothing unless ViewState["data"] holds a DataTable.
            if (ViewState["data"] is DataTable)
            {
                DataTable dt = (DataTable)ViewState["data"];
                repBlock.DataSource = dt;
                repBlock.DataBind();

                decimal total;
                decimal favcost;
                total = 0;
                favcost = 0;
                // total sums UnitPrice × Amount, and favcost sums the per-row Discount values,
                // which are added to the total. Rows 2 × 30 and 1 × 40 with discounts -5 and 0
                // give total 100, favcost -5 and payable 95.
                foreach (DataRow dr in dt.Rows)
                {
                    total = total + (decimal)dr["UnitPrice"] * (decimal)dr["Amount"];
                    favcost = favcost + (decimal)dr["Discount"];
                }
                // ViewState["total"] holds the undiscounted sum, which the discount handlers, the
                // FavPercent check and both save calls use.
                ViewState["total"] = total;
                tbxTotalPay.Text = total.ToString("f2");
                tbxPayables.Text = (total + favcost).ToString("f2");
                tbxDiscount.Text = favcost.ToString("f2");
                // Resetting the rate dropdown keeps it from showing a rate that no longer matches
                // the per-row discounts just summed.
                ddlDiscount.SelectedIndex = 0;
                // The order matters: BindPurse reads the new payable, autoPayed copies it into the
                // paid box and works out the change, and FavQuan looks up a coupon from
                // tbxTotalPay.
                BindPurse();
                autoPayed();
                FavQuan();
                
            }

            #endregion
        }

		#endregion

		#region btnPost_Click

		protected void btnPost_Click(object sender, System.EventArgs e)
		{
			// Problems collect in msg and are checked together by msg.CallValidate before anything
			// is saved.
			Message msg = new Message(true);
			DataTable dt = (DataTable)ViewState["data"];
			//validate
			if ((dt != null) && (dt.Rows.Count == 0))
			{
				msg.Add("请先增加产品。");
			}
			if ((ddlPostSchool.SelectedItem == null) || (ddlPostSchool.SelectedItem.Value == "0"))
			{
				msg.Add(Rs.Messages.请选择校区);
			}
			if (ddlUser.SelectedValue == "0")
			{
				msg.Add(Rs.Messages.请选择录入员);
			}
			if (tbxDateAndTime.Text.Trim() == "")
			{
				msg.Add(Rs.Messages.请输入日期);
			}
			// The bill number text must be 14 characters, matching the yyyyMMdd-plus-six-digit
			// form built in Page_Load; the insert itself computes a fresh number.
			if ((tbxBillID.Text.Length != 14))
			{
				msg.Add("单号位数不正确。");
			}
			// Discount and change are entered as negative numbers, and a positive value in either
			// is rejected.
			if (swq.Tools.GetDecimal(tbxDiscount.Text) > decimal.Zero)
			{
				msg.Add("优惠请使用负数。");
			}
			if (swq.Tools.GetDecimal(tbxGiveChange.Text) > decimal.Zero)
			{
				msg.Add("找零请使用负数。");
			}
			// With a FavPercent cap, the absolute discount may not exceed that share of the
			// undiscounted total; FavPercent 0.2 with a total of 500 allows at most -100.
			if (swq.FavPercent > decimal.Zero)
			{
				if (-swq.Tools.GetDecimal(tbxDiscount.Text) > swq.FavPercent*(decimal)ViewState["total"])
				{
					msg.Add(string.Format("优惠金额不得大于原价的{0}%。", swq.FavPercent*100));
				}
			}
			// The arrears is Payables - (ThenPaid + GiveChange), and GiveChange is negative, so an
			// overpayment nets to zero. Payable 100, paid 120 and change -20 give 0; paid 60 with
			// change 0 leaves 40.
			decimal Payables = swq.Tools.GetDecimal(tbxPayables.Text);
			decimal ThenPaid = swq.Tools.GetDecimal(tbxThenPaid.Text);
			decimal GiveChange = swq.Tools.GetDecimal(tbxGiveChange.Text);
			// The test is substring containment on the selected value, so the no-arrears rule is
			// skipped whenever that value is contained in "3".
			if (!("3".Contains(ddlPayMethod.SelectedValue)))
			{
				if (Payables - (ThenPaid + GiveChange)>decimal.Zero)
				{
					if (!swq.ArrearEnabled)
					{
						msg.Add("系统当前设置不允许欠费。");
					}
				}
			}
			// The percentage cap is skipped for values contained in "3|4|5". Otherwise arrears
			// above Payables × ArrearPercent fail: 0.3 of 200 allows at most 60 unpaid.
			if (!("3|4|5".Contains(ddlPayMethod.SelectedValue)))
			{
				if (swq.ArrearPercent > decimal.Zero)
				{
					if (Payables - (ThenPaid + GiveChange)>Payables*swq.ArrearPercent)
					{
						msg.Add(string.Format("欠费金额不得大于原金额的{0}%。", swq.ArrearPercent*100));
					}
				}
			}
            // StudentID comes only from the query string, so nothing can be saved without it.
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                msg.Add("请选择学员。");
            }
			// The insert or update runs only when every check has passed.
			if (msg.CallValidate())
			{
				if (ViewState["data"] is DataTable)
				{
					#region INSERT
					if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
					{
                        VerifyPost();

						// The number is taken again at save time instead of from tbxBillID, and
						// this one billid goes into the bill, the coupon update, the class
						// enrolments, the message and the redirect.
						long billid = db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1;
						// The bill header and every item row go in one call, with the undiscounted
						// total, the entered discount, payable, paid and change figures, and the
						// texts shown in the lists.
						VELLEREN.Kernel.DataFrameworkManager TransManager = BillManager.InsertBillTran(true, billid, int.Parse(Request.QueryString["StudentID"]), GetNowDateTime(tbxDateAndTime.Text),
							(decimal)ViewState["total"], swq.Tools.GetDecimal(tbxDiscount.Text),
							swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetDecimal(tbxThenPaid.Text),
							swq.Tools.GetDecimal(tbxGiveChange.Text), tbxRemark.Text, int.Parse(ddlPostSchool.SelectedValue),
							ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text,
							int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem.Text, (DataTable)ViewState["data"]);
                        //优惠
                        try
                        {
                            // The coupon is used only when its box is both visible and ticked, and
                            // its id comes from the ToolTip filled by FavQuan. Any exception is
                            // logged and the save continues.
                            if (cbxCoupon.Checked && cbxCoupon.Visible){
                                int CID=int.Parse(cbxCoupon.ToolTip);
                                if (CID > 0)
                                db.wx_Coupon.UpdateCouponTran(billid, 1, CID);
                            }
                        }
                        catch (Exception ex) {
                            swq.Web.SetLog(ex);
                        }

                        string ErrorMsg = "";
						DataTable dt3 = (DataTable)ViewState["data"];
                        // After the bill is saved, each row with ProductType 1 and a positive
                        // ClassID enrols the student under its BillItemID; failures are gathered
                        // rather than stopping the loop.
                        foreach (DataRow dr in dt3.Rows)
                        {
                            // A missing ClassID reads as -1 and is skipped by the > 0 test.
                            int ClassID = swq.Data.GetInt32(dr["ClassID"], -1);
                            int ProductType = (int)dr["ProductType"];
                            if (ProductType == 1)
                            {
								if (ClassID > 0)
								{
									int BillItemID = (int)dr["BillItemID"];
									string txtresult = StuClassManager.AddNewClass(billid, BillItemID, int.Parse(Request.QueryString["StudentID"]), ClassID, -1, DBNull.Value);
									// Only the text ok, in any case, counts as success; any other
									// result is appended to ErrorMsg with the class id.
									if (txtresult.ToLower() == "ok")
									{
										swq.SystemMsg.Event_StuClass(ClassID, int.Parse(Request.QueryString["StudentID"]));
									}
									else
									{
										ErrorMsg += string.Format("处理{0}班时发生错误，原因{1}；",ClassID,txtresult);

									}
								}
                            }
                        }
						// Errors are shown by script, but the flow still goes on to the message
						// and navigation steps.
						if (!string.IsNullOrEmpty(ErrorMsg))
						{
							Message.Show("完成但处理班级时有错误。" + ErrorMsg, MessageMode.Script, true);
						}
                        // With PaymentMethods.微信 no bill message is sent here, and the page
                        // redirects to the payment page instead of StuBill.
                        if (int.Parse(ddlPayMethod.SelectedValue) != (int)PaymentMethods.微信)
                        {
						    if (cbxSMS.Checked)
						    {
							    swq.SystemMsg.Event_Bill(billid, swq.Tools.GetDecimal(tbxTotalPay.Text), swq.Tools.GetDecimal(tbxDiscount.Text),
								    swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetInt(Request.QueryString["StudentID"]));
						    }
                        }

						// Other methods either ask to print the bill when
						// swq.InputBillAfterAskPrint is set, or return straight to the student's
						// bill list with the module number in the query.
						if (int.Parse(ddlPayMethod.SelectedValue) != (int)PaymentMethods.微信)
						{
							if (swq.InputBillAfterAskPrint)
							{
								// After printing, the prompt reloads StuBill with the current
								// query minus studentid.
								QueryString qs = new QueryString(Request.Url.Query);
								qs.Remove("studentid");
								string LoadUrl = "StuBill.aspx" + qs.PingQuery();
								ReportServer1.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), billid, "消费单", LoadUrl);
							}
							else
							{
								swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"] + "&module=" + (int)this.ModuleType);
							}
						}
						else
						{
							//页面跳转
							string geturl = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&billid={2}&geturl={3}", Request.QueryString["StudentID"], decimal.Parse(tbxPayables.Text), billid, Server.UrlEncode(swq.SystemVirtualPath + "Register/StuBill.aspx?StudentID=" + Request.QueryString["StudentID"]));
                            // The payment page receives the student, the payable, the bill number
                            // and a URL-encoded return address to this student's StuBill.
                            Response.Redirect(geturl);
						}
					}
					#endregion
					else
					{
						#region UPDATE
						// The update sends the date text as entered, whereas the insert goes
						// through GetNowDateTime, along with the BillID from the query string and
						// the whole item table.
						bool result = BillManager.UpdateBillTran(true, tbxDateAndTime.Text, (decimal)ViewState["total"], swq.Tools.GetDecimal(tbxDiscount.Text),
							swq.Tools.GetDecimal(tbxPayables.Text), swq.Tools.GetDecimal(tbxThenPaid.Text),
							swq.Tools.GetDecimal(tbxGiveChange.Text), int.Parse(ddlPayMethod.SelectedValue), ddlPayMethod.SelectedItem.Text, tbxRemark.Text,
							int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
							int.Parse(ddlUser.SelectedValue),
							ddlUser.SelectedItem.Text,
							long.Parse(Request.QueryString["BillID"]),
							(DataTable)ViewState["data"]);
						// StudentName is read back after the update for the log entry.
						string StudentName = db.GetValue("Bill", "StudentName", "BillID", long.Parse(Request.QueryString["BillID"])).ToString();
						string log = string.Format("<员工>于<日期>编辑了{0}号消费单，隶属于学员{1}。", Request.QueryString["BillID"], StudentName);
						swq.Web.InsertSysLog(log, true, UserEvent.Update);
						swq.Web.Goto();
						#endregion
					}
				}
			}
		}

		#endregion

		#region FavoredRate_SelectedIndexChanged

		/// <summary>
		/// The dropdowns give a rate in tenths, whole part plus a decimal digit: 8 and 5 give v1 =
		/// 8.5, so the discount is -(total × (1 - 0.85)), which is -30 for a total of 200. Choosing
		/// 10 forces the decimal digit to 0.
		/// </summary>
		protected void ddlDiscount_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ((ddlDiscount.SelectedValue == "10") && (ddlDiscountDecimal.SelectedValue != "0"))
				ddlDiscountDecimal.SelectedValue = "0";

			if (ViewState["total"] is decimal)
			{
				decimal v1 = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue)/10m;
				decimal v2 = -((decimal)ViewState["total"]*(1-v1*0.1m));
				// The discount is shown rounded to a whole number, and the payable uses that
				// rounded value: -29.6 shows -30, leaving 170 of 200.
				tbxDiscount.Text = v2.ToString("f0");
				// autoScaleFav spreads the new discount over the rows before the payment fields
				// are refreshed.
				autoScaleFav();
				tbxPayables.Text = ((decimal)ViewState["total"] + decimal.Parse(v2.ToString("f0"))).ToString("f2");
				BindPurse();
				autoPayed();
			}
		}

		/// <summary>
		/// For a typed discount, payable = total + discount, so 200 and -25 give 175. Unlike the
		/// dropdown path, autoScaleFav runs last here.
		/// </summary>
		protected void tbxDiscount_TextChanged(object sender, System.EventArgs e)
		{
            if (ViewState["total"] is decimal)
			{
				tbxPayables.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");
				BindPurse();
				autoPayed();
				autoScaleFav();
			}
		}

		#endregion
		#region ddlProductType_SelectedIndexChanged

		protected void ddlProductType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The value has the form type$id; the type part picks the product query and is
			// compared with ProductTypes in the other handlers.
			string[] v = ddlProductType.SelectedValue.Split('$');
			int QType = int.Parse(v[0]);
			int TypeID = int.Parse(v[1]);
			DataTable dt = db.Product.GetProduct(QType, TypeID, UserInfo.SchoolID);
			// Any positive type rebinds ddlProduct. Type 1 also fills the SimpleCode picker with
			// the school's courses, filtered by CourseTypeID when TypeID is above zero.
			if (QType > 0)
			{
				ddlProduct.DataValueField = "ProductID";
				ddlProduct.DataTextField = "ProductName";
				ddlProduct.DataSource = swq.Cache.Fill(dt, Strings.请选择);
				ddlProduct.DataBind();
			}

			if (QType == 1)
			{
				SimpleCode1.DataSource = swq.Cache.FillSchoolCourses(UserInfo, (TypeID>0)? "CourseTypeID = "+TypeID : "", "");
                SimpleCode1.Visible = true;
			}
			else
			{
				SimpleCode1.DataSource = null;
                SimpleCode1.Visible = false;
			}
		}

		#endregion
		#region ItemData
		/// <summary>
		/// Column layout shared by every path that adds rows. UnitPrice, Discount, TotalPrice and
		/// Amount are decimal columns, which Bind and autoScaleFav unbox directly; the formatted
		/// strings the add paths assign are converted by the column type.
		/// </summary>
		private DataTable ItemData()
		{
			DataTable dtItem = new DataTable();
			dtItem.Columns.Add("BillItemID", Type.GetType("System.Int32"));
            dtItem.Columns.Add("ProductType", Type.GetType("System.Int32"));
			dtItem.Columns.Add("ProductID", Type.GetType("System.Int32"));
			dtItem.Columns.Add("ProductName", Type.GetType("System.String"));
            dtItem.Columns.Add("PackageID", Type.GetType("System.Int32"));
            dtItem.Columns.Add("PackageName", Type.GetType("System.String"));
            dtItem.Columns.Add("QType", Type.GetType("System.Int32"));
			dtItem.Columns.Add("BillID", Type.GetType("System.Int64"));
            dtItem.Columns.Add("UnitID", Type.GetType("System.Int32"));
            dtItem.Columns.Add("UnitName", Type.GetType("System.String"));
			dtItem.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));

			dtItem.Columns.Add("Discount", Type.GetType("System.Decimal"));
			dtItem.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
			dtItem.Columns.Add("Amount", Type.GetType("System.Decimal"));

            dtItem.Columns.Add("ServiceID", Type.GetType("System.Int32"));
            dtItem.Columns.Add("ClassID", Type.GetType("System.Int32"));
            // BillManager 的明细框架（DataFrameworks.BillSellFramework）另要 KeyID 与 ContinueReg：班级编号同时作 KeyID（同桌面版的选班明细）
            dtItem.Columns.Add("KeyID", Type.GetType("System.Int32"), "IsNull(ClassID, 0)");
            dtItem.Columns.Add("ContinueReg", Type.GetType("System.Int32"));
			dtItem.Columns.Add("ServiceName", Type.GetType("System.String"));

			dtItem.Columns.Add("ServiceStart", Type.GetType("System.DateTime"));
			dtItem.Columns.Add("ServiceEnd", Type.GetType("System.DateTime"));
			return dtItem;
		}

		#endregion
		#region btnAddItem_Click
		/// <summary>
		/// Needs a StudentID. A typed barcode overrides the pickers: the matching commodity's type
		/// and product are selected, and the handlers run as if the user had picked them. An
		/// unknown barcode ends the click without adding anything.
		/// </summary>
		protected void btnAddItem_Click(object sender, System.EventArgs e)
		{
			//验证
			if (string.IsNullOrEmpty(Request.QueryString["StudentID"])) return;
			if (!string.IsNullOrEmpty(tbxBarcode.Text))
			{
				DataTable dt = VELLEREN.db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
				//验证
				if (dt.Rows.Count == 0)
				{
					return;
				}
				int CommodityID = (int)dt.Rows[0]["CommodityID"];
				int CommodityTypeID = (int)dt.Rows[0]["CommodityTypeID"];
				swq.Web.Selected(ddlProductType, "8$" + CommodityTypeID);
				// Called directly because setting a selection in code raises no change event.
				ddlProductType_SelectedIndexChanged(ddlProduct, new EventArgs());
				swq.Web.Selected(ddlProduct, CommodityID);
				ddlProduct_SelectedIndexChanged(ddlProduct, new EventArgs());
				tbxBarcode.Text = "";
			}
			//验证
			if (ddlProduct.SelectedItem == null) return;
			// An item with a value of 0 or below is never added.
			if (!(int.Parse(ddlProduct.SelectedValue) > 0)) return;
			DataTable dtItem = (DataTable)ViewState["data"];
			int ProductType = int.Parse(ddlProductType.SelectedValue.Split('$')[0]);
			// panSto is shown only for commodities. A storeroom must then be chosen, and the row
			// stores the stock record id as ServiceID and the storeroom name as ServiceName.
			if (panSto.Visible)
			{
                    if (swq.Tools.GetInt(ddlStoreroom.SelectedValue) > 0)
                    {
                        string sName = ddlStoreroom.SelectedItem.Text;
                        // The name comes from a primary-key lookup in the cached storeroom table;
                        // failing that, it is the list text without the "(amount)" suffix that
                        // StoreroomShow appends, so "Main(12)" becomes "Main".
                        DataRow drTo = swq.Cache.GetStoreroom().Rows.Find(int.Parse(ddlStoreroom.SelectedValue));
                        if (drTo != null)
                        {
                            sName = (string)drTo["StoreroomName"];
                        }
                        else
                        {
                            sName = sName.Substring(0, sName.LastIndexOf('('));
                        }
                        int stoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlProduct.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                        DataRow newRow = dtItem.NewRow();
                        if (ViewState["index"] == null)
                        {
                            ViewState["index"] = 0;
                        }
                        else
                        {
                            ViewState["index"] = (int)ViewState["index"] - 1;
                        }
                        int PackageID = 0;
                        string PackageName = "";
                        if (ProductType == (int)ProductTypes.课程)
                        {
                            if (ddlPackage.Visible && ddlPackage.SelectedItem != null)
                            {
                                PackageID = swq.Tools.GetInt(ddlPackage.SelectedValue);
                                PackageName = ddlPackage.SelectedItem.Text;
                                if (PackageID == 0)
                                    PackageName = "";
                            }
                        }
                        int MyIndex = (int)ViewState["index"];
                        newRow["BillItemID"] = MyIndex;
                        newRow["ProductID"] = ddlProduct.SelectedValue;
                        newRow["ProductName"] = ddlProduct.SelectedItem.Text;
                        newRow["PackageID"] = PackageID;
                        newRow["PackageName"] = PackageName;
                        newRow["QType"] = 1;
                        newRow["BillID"] = 0;
                        newRow["UnitID"] = 0;
                        newRow["UnitName"] = labUnitName.Text;
                        // Price and total are stored as two-decimal strings and converted by the
                        // decimal columns; a price of 12.5 times an amount of 3 gives "37.50".
                        newRow["UnitPrice"] = Convert.ToDecimal(tbxUnitPrice.Text).ToString("f2");
                        newRow["Discount"] = 0;
                        newRow["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text)*decimal.Parse(tbxAmount.Text)).ToString("f2");
                        newRow["Amount"] = decimal.Parse(tbxAmount.Text);
                        newRow["ServiceID"] = stoCommodityID;
                        newRow["ServiceName"] = sName;
                        newRow["ProductType"] = ProductType;
                        dtItem.Rows.Add(newRow);
                        Bind();
                    }
			}
			else
			{
				// For other items, unless swq.RepeatCourseItems allows repeats, a product already
				// in the table with the same type is not added again, and no message is shown.
				bool result = true;
				if (!swq.RepeatCourseItems)
				{
					result = (dtItem.Select(string.Format("ProductID={0} and ProductType = {1}",ddlProduct.SelectedValue,ProductType)).Length == 0);
				}
				if (result)
				{
					DataRow newRow = dtItem.NewRow();
					if (ViewState["index"] == null)
					{
						ViewState["index"] = 0;
					}
					else
					{
						ViewState["index"] = (int)ViewState["index"] - 1;
					}
					int MyIndex = (int)ViewState["index"];

					int QType = 0;
					// QType is taken from the course's UnitID for courses and from OtherFee.QType
					// for other fees; for any other type it stays 0.
					switch (ProductType)
					{
                        case (int)ProductTypes.课程:
							int UnitID = (int)db.GetValue("Course", "UnitID", "CourseID", int.Parse(ddlProduct.SelectedValue));
                            QType = UnitID;
							break;

						case (int)ProductTypes.其他费用:
							QType = (int)db.GetValue("OtherFee", "QType", "OtherFeeID", int.Parse(ddlProduct.SelectedValue));
							break;
					}
					int PackageID = 0;
					string PackageName = "";
					if (ProductType == (int)ProductTypes.课程)
					{
						if (ddlPackage.Visible && ddlPackage.SelectedItem != null)
						{
							PackageID = swq.Tools.GetInt(ddlPackage.SelectedValue);
							PackageName = ddlPackage.SelectedItem.Text;
							if (PackageID == 0)
								PackageName = "";
						}
					}
					newRow["BillItemID"] = MyIndex;
					newRow["ProductID"] = ddlProduct.SelectedValue;
					newRow["ProductName"] = ddlProduct.SelectedItem.Text;
					newRow["PackageID"] = PackageID;
					newRow["PackageName"] = PackageName;
					newRow["QType"] = QType;
					newRow["BillID"] = 0;
					// Types 3 and below use the UnitID that ddlProduct_SelectedIndexChanged stored
					// in ViewState, so that handler must have run for this product first;
					// otherwise unboxing the missing value fails.
					newRow["UnitID"] = (ProductType <= 3) ? (int)ViewState["UnitID"] : 0;
					newRow["UnitName"] = labUnitName.Text;
					newRow["UnitPrice"] = Convert.ToDecimal(tbxUnitPrice.Text).ToString("f2");
					newRow["Discount"] = 0;
					newRow["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text)*decimal.Parse(tbxAmount.Text)).ToString("f2");
					newRow["Amount"] = decimal.Parse(tbxAmount.Text);
					newRow["ProductType"] = ProductType;
					dtItem.Rows.Add(newRow);
					Bind();
				}
			}
		}
		#endregion
		#region ddlProduct_SelectedIndexChanged

		protected void ddlProduct_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Hidden first, so a product without packages, or of another type, never keeps the
            // previous package list.
            ddlPackage.Visible = false;
			string[] v = ddlProductType.SelectedValue.Split('$');
			int QType = int.Parse(v[0]);
			int ProductID = int.Parse(ddlProduct.SelectedValue);
			if (ProductID > 0)
			{
				DataTable dt = null;
                switch (QType)
                {
                    case (int)ProductTypes.课程:
                        dt = db.Course.GetCourse(ProductID);
                        tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["UnitPrice"]).ToString("f2");
                        tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                        ViewState["UnitID"] = (int)dt.Rows[0]["UnitID"];
                        // Unless swq.SemesterMultiAmount is set, a course with UnitID 2 keeps its
                        // amount box locked at 1.
                        if (!swq.SemesterMultiAmount)
                        {
                            if ((int)dt.Rows[0]["UnitID"] == 2)
                            {
                                tbxAmount.Enabled = false;
                            }
                            else
                            {
                                tbxAmount.Enabled = true;
                            }
                        }
                        // With more than one package row the list is shown and the first row's
                        // price (column 2) becomes the unit price; a single row hides the list.
                        DataTable dtv = BillManager.GetPackage(ProductID, UserInfo.SchoolID);
                        if (dtv.Rows.Count > 1)
                        {
                            ddlPackage.Visible = true;
                            ddlPackage.DataSource = dtv;
                            ddlPackage.DataBind();
                            if (dtv.Rows.Count > 0) tbxUnitPrice.Text = Convert.ToDecimal(dtv.Rows[0][2]).ToString("f2");
                        }
                        else
                        {
                            ddlPackage.Visible = false;
                        }
                        // autoPrice then replaces the price with the amount-based price unless a
                        // package other than the first is selected.
                        autoPrice(ProductID, swq.Tools.GetDecimal(tbxAmount.Text));
                        break;

                    case (int)ProductTypes.其他费用:
                        dt = db.OtherFee.GetOtherFee(ProductID);
                        tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["Price"]).ToString("f2");
                        tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                        ViewState["UnitID"] = (int)dt.Rows[0]["QType"]; // 同桌面版：其他费用的单位取其计量方式 QType
                        break;

                    case (int)ProductTypes.商品:
                        dt = db.Commodity.GetCommodity(ProductID);
                        tbxUnitPrice.Text = Convert.ToDecimal(dt.Rows[0]["UnitPrice"]).ToString("f2");
                        tbxAmount.Text = "1";
                        labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                        ViewState["UnitID"] = 0;
                        break;
                }
                // Only commodities show the storeroom panel, which switches btnAddItem_Click to
                // its stock path.
                if (QType == (int)ProductTypes.商品)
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
		/// Rebuilds ddlStoreroom from the storerooms holding this commodity, with the same Sell and
		/// school filter as Page_Load, labelling each item name(amount). The earlier selection is
		/// restored by id when it is still present.
		/// </summary>
		private void StoreroomShow(int CommodityID)
		{
			if (CommodityID > 0)
			{
				int selstoid = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
				ddlStoreroom.Items.Clear();
                DataRow[] drs = db.StoCommodity.GetCommoditysInSto(CommodityID).Select("Sell = 1 " + (swq.SchoolSto ? "" : UserInfo.SchoolID > 0 ? string.Format(" and SchoolID={0}", UserInfo.SchoolID) : ""));
				if (drs.Length >= 1)
				{
					for (int i = 0; i < drs.Length; i++)
					{
						ListItem item = new ListItem(drs[i]["StoreroomName"].ToString()+"("+drs[i]["Amount"].ToString()+")", drs[i]["StoreroomID"].ToString());
						ddlStoreroom.Items.Add(item);
					}
				}
				swq.Web.Selected(ddlStoreroom, selstoid);
			}
		}
		#endregion
		#region FavoredRate
		/// <summary>
		/// Spreads the bill discount over the rows in proportion to each row's raw price, rounded
		/// to whole units, and the last row takes the remainder so that the row discounts add up
		/// exactly to tbxDiscount. With a total of 300, a discount of -31 and rows of 100 and 200,
		/// the scale is 0.1033; row 1 gets -10 and row 2 gets -21.
		/// </summary>
		private void autoScaleFav()
		{
			if (ViewState["data"] is DataTable)
			{
				DataTable dt = (DataTable)ViewState["data"];
				decimal total = swq.Tools.GetDecimal(tbxTotalPay.Text);
				decimal favcost = swq.Tools.GetDecimal(tbxDiscount.Text);
				decimal scale = decimal.Zero;
				// A zero total leaves the scale at zero, so every row but the last gets no
				// discount and the last row takes all of it.
				if (total != decimal.Zero)
				{
					scale = (Math.Abs(favcost)/total);
				}
				decimal totalfav = favcost;
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					if (i < dt.Rows.Count - 1)
					{
						decimal raw = (decimal)dt.Rows[i]["UnitPrice"]*(decimal)dt.Rows[i]["Amount"];
						decimal share = raw*(-1*scale);
						// Math.Round without a mode rounds halves to even, so -2.5 becomes -2.
						int realfav = (int)Math.Round(share, 0);
						dt.Rows[i]["TotalPrice"] = raw + realfav;
						dt.Rows[i]["Discount"] = realfav;
						totalfav -= realfav;
					}
					else
					{
						decimal raw = (decimal)dt.Rows[i]["UnitPrice"]*(decimal)dt.Rows[i]["Amount"];
						dt.Rows[i]["TotalPrice"] = raw + totalfav;
						dt.Rows[i]["Discount"] = totalfav;
					}
				}
				// Only the repeater is rebound; tbxPayables and the other totals are left as they
				// are.
				repBlock.DataSource = dt;
				repBlock.DataBind();
			}
		}
		#endregion
        #region 计件数改变
        /// <summary>
        /// 计件数改变
        /// </summary>
        protected void tbxAmount_TextChanged(object sender, EventArgs e)
        {
            // Only a course amount changes the price, through autoPrice.
            string[] v = ddlProductType.SelectedValue.Split('$');
            int QType = int.Parse(v[0]);
            int ProductID = int.Parse(ddlProduct.SelectedValue);
            if (QType == (int)ProductTypes.课程)
            {
                autoPrice(int.Parse(ddlProduct.SelectedValue), swq.Tools.GetDecimal(tbxAmount.Text));
            }
        }

        /// <summary>
        /// Finds a tiered price among the unnamed CoursePrice rows for the course whose StartAmount
        /// to EndAmount range contains Amount, where EndAmount 0 means no upper limit. Tiers 1–10
        /// at 50 and 11–0 at 45 give 45 for an amount of 12. Without a match it returns the
        /// course's UnitPrice.
        /// </summary>
        private decimal GetMorePrice2(int CourseID, decimal Amount)
        {
            decimal v = 0;
            DataRow drCourse = swq.Cache.GetCourse().Select("CourseID = " + CourseID)[0];
            if (drCourse != null)
            {
                decimal defaultprice = (decimal)drCourse["UnitPrice"];
                DataTable dt = swq.Cache.GetCoursePrice();
                if (dt != null)
                {
                    DataRow[] drs = dt.Select("(CoursePriceName ='' or CoursePriceName is null) and CourseID = " + CourseID+" and SchoolID = 0");
                    foreach (DataRow dr in drs)
                    {
                        decimal startAmount = (decimal)dr["StartAmount"];
                        decimal endAmount = (decimal)dr["EndAmount"];
                        if (Amount >= startAmount && (Amount <= endAmount || endAmount == decimal.Zero))
                        {
                            v = (decimal)dr["UnitPrice"];
                        }
                    }
                    // School rows are checked after the shared SchoolID 0 rows, so a matching
                    // school tier overrides a shared one.
                    if (UserInfo.SchoolID > 0)
                    {
                        drs = dt.Select("(CoursePriceName ='' or CoursePriceName is null) and CourseID = " + CourseID+" and SchoolID = "+UserInfo.SchoolID);
                        foreach (DataRow dr in drs)
                        {
                            decimal startAmount = (decimal)dr["StartAmount"];
                            decimal endAmount = (decimal)dr["EndAmount"];
                            if (Amount >= startAmount && (Amount <= endAmount || endAmount == decimal.Zero))
                            {
                                v = (decimal)dr["UnitPrice"];
                            }
                        }
                    }
                }
                // Zero marks "no match", so a matched tier priced at zero also falls back to the
                // default price.
                if (v == decimal.Zero)
                {
                    v = defaultprice;
                }
            }
            return v;
        }

        /// <summary>
        /// Builds a package list: named CoursePrice rows for the course, the shared ones first and
        /// then the user's school's, with an "自动价" row of id 0 at the top carrying the course's
        /// default price. PackageID is the primary key, so a repeated id makes Rows.Add throw.
        /// </summary>
        public DataTable GetPackage2(int CourseID)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("PackageID", typeof(int));
            dt.Columns.Add("PackageName", typeof(string));
            dt.Columns.Add("UnitPrice", typeof(decimal));
            dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };


            decimal v = 0;
            DataRow drCourse = swq.Cache.GetCourse().Select("CourseID = " + CourseID)[0];
            if (drCourse != null)
            {
                decimal defaultprice = (decimal)drCourse["UnitPrice"];
                decimal Amount = swq.Tools.GetDecimal(tbxAmount.Text);

                DataTable dtCoursePrice = swq.Cache.GetCoursePrice();
                if (dtCoursePrice != null)
                {
                    DataRow[] drs = dtCoursePrice.Select("(CoursePriceName <> '' and CoursePriceName is not null) and CourseID = " + CourseID +" and SchoolID = 0");
                    foreach (DataRow dr in drs)
                    {
                        v = (decimal)dr["UnitPrice"];
                        DataRow drN = dt.NewRow();
                        // Columns are copied by position, so the CoursePrice table's first two
                        // columns must be the id and the name.
                        drN[0] = dr[0];
                        drN[1] = dr[1];
                        drN[2] = v;
                        dt.Rows.Add(drN);
                    }
                    if (UserInfo.SchoolID > 0)
                    {
                        drs = dtCoursePrice.Select("(CoursePriceName <> '' and CoursePriceName is not null) and CourseID = " + CourseID + " and SchoolID = "+UserInfo.SchoolID);
                        foreach (DataRow dr in drs)
                        {
                            v = (decimal)dr["UnitPrice"];
                            DataRow drN = dt.NewRow();
                            drN[0] = dr[0];
                            drN[1] = dr[1];
                            drN[2] = v;
                            dt.Rows.Add(drN);
                        }
                    }
                }

                v = defaultprice;
                DataRow drNew = dt.NewRow();
                drNew[0]=0;
                drNew[1] = "自动价";
                drNew[2] = v;
                // Inserted at position 0 so the default entry comes first, which autoPrice treats
                // as the automatic price.
                dt.Rows.InsertAt(drNew, 0);

            }
            return dt;
        }
        #endregion
        #region
        /// <summary>
        /// 支付方式下拉框改变
        /// </summary>
        protected void ddlPayMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For new bills, each method sets the button text and decides whether the balance
            // message shows and whether change can be typed; autoPayed then refills the paid
            // amount.
            if (!editMode)
            {
                tbxGiveChange.Text = "0";
                tbxGiveChange.Enabled = true;
                switch (int.Parse(ddlPayMethod.SelectedValue))
                {
                    case (int)PaymentMethods.现金:
                        btnPost.Text = "确定支付";
                        labMoneyMsg.Visible = false;
                        tbxGiveChange.Text = "0";
                        break;
                    // Change is locked because autoPayed makes the paid amount equal to the
                    // payable.
                    case (int)PaymentMethods.钱包支付:
                        btnPost.Text = "钱包支付";
                        labMoneyMsg.Visible = true;
                        tbxGiveChange.Text = "0";
                        tbxGiveChange.Enabled = false;
                        break;
                    case (int)PaymentMethods.微信:
                        btnPost.Text = "生成支付二维码";
                        labMoneyMsg.Visible = false;
                        tbxGiveChange.Text = "0";
                        tbxGiveChange.Enabled = false;
                        break;
                    // 5 is matched by its number here and in autoPayed, and it locks change the
                    // same way as 微信.
                    case 5:
                        btnPost.Text = "生成订单（暂不支付）";
                        labMoneyMsg.Visible = false;
                        tbxGiveChange.Text = "0";
                        tbxGiveChange.Enabled = false;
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
        /// Sets the paid amount by method. The wallet method pays the full payable, 微信 and 5 record
        /// zero, and any other method restores the last typed amount from ViewState["ThenPaid"] or
        /// defaults to the payable. The "auto" ToolTip marks these calls so that
        /// tbxThenPaid_TextChanged recomputes change without storing the amount as user input.
        /// </summary>
        private void autoPayed()
        {
            if (!editMode)
            {
                switch (int.Parse(ddlPayMethod.SelectedValue))
                {
                    case (int)PaymentMethods.钱包支付:
                        tbxThenPaid.Enabled = false;
                        tbxThenPaid.Text = tbxPayables.Text;
                        tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        tbxThenPaid.ToolTip = "";
                        break;
                    case (int)PaymentMethods.微信:
                        tbxThenPaid.Enabled = false;
                        tbxThenPaid.Text = "0";
                        tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        tbxThenPaid.ToolTip = "";
                        break;
                    case 5:
                        tbxThenPaid.Enabled = false;
                        tbxThenPaid.Text = "0";
                        tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        tbxThenPaid.ToolTip = "";
                        break;
                    default:
                        // Only typed edits set ViewState["ThenPaid"], so an entered cash amount
                        // survives later recalculations: with a payable of 95 and 100 typed, the
                        // paid box keeps 100 and change shows -5.
                        if (ViewState["ThenPaid"] != null)
                        {tbxThenPaid.Text = ((decimal)ViewState["ThenPaid"]).ToString();
                        }
                        else
                            tbxThenPaid.Text = tbxPayables.Text;
                        tbxThenPaid.Enabled = true;
                        tbxThenPaid.ToolTip = "auto";
                        tbxThenPaid_TextChanged(tbxThenPaid, new EventArgs());
                        tbxThenPaid.ToolTip = "";
                        break;
                }
            }
        }

        /// <summary>
        /// 优惠券功能
        /// </summary>
        private void FavQuan()
        {
            // For new bills, the first coupon returned for this total and student is offered when
            // its AmountOfMoney is positive. Its id goes in the ToolTip and its negated value in
            // the fee attribute that cbxCoupon_CheckedChanged reads. With no coupon, or in edit
            // mode, the box is hidden and unticked.
            if (!editMode)
            {
                int couponid = 0;
                //优惠券
                DataTable tbcms = db.wx_Coupon.GetCoupon(decimal.Parse(tbxTotalPay.Text), int.Parse(Request.QueryString["StudentID"]));
                if (tbcms.Rows.Count > 0)
                {
                    couponid = (int)tbcms.Rows[0]["CouponID"];
                    decimal money = (decimal)tbcms.Rows[0]["AmountOfMoney"];
                    if (money > 0)
                    {
                        cbxCoupon.Visible = true;
                        cbxCoupon.Text = "使用优惠券1张，面额" + money.ToString("c2") + "。";
                        cbxCoupon.ToolTip = couponid.ToString();
                        cbxCoupon.Attributes.Add("fee", (-money).ToString());
                    }
                }
                else
                {
                    cbxCoupon.Text = "";
                    cbxCoupon.ToolTip = "";
                    cbxCoupon.Visible = false;
                    cbxCoupon.Checked = false;
                }
            }
            else
            {
                cbxCoupon.Text = "";
                cbxCoupon.ToolTip = "";
                cbxCoupon.Visible = false;
                cbxCoupon.Checked = false;
            }
        }

        /// <summary>
        /// Change is the negative overpayment: a payable of 95 with 100 paid gives -5, and paying
        /// the payable or less gives 0.
        /// </summary>
        protected void tbxThenPaid_TextChanged(object sender, EventArgs e)
        {
            // The ToolTip doubles as a flag: autoPayed sets it to "auto" for its own calls and
            // clears it afterwards, and only calls without it store the amount in
            // ViewState["ThenPaid"].
            string aboutsender = ((TextBox)sender).ToolTip;

            decimal s_Payables = swq.Tools.GetDecimal(tbxPayables.Text);
            decimal s_ThenPaid = swq.Tools.GetDecimal(tbxThenPaid.Text);

            if (s_ThenPaid > s_Payables)
                tbxGiveChange.Text = (s_Payables - s_ThenPaid).ToString();
            else
            {
                tbxGiveChange.Text = "0";
            }
            if (string.IsNullOrEmpty(aboutsender))
            {
                ViewState["ThenPaid"] = s_ThenPaid;
            }
        }
		#endregion


		/// <summary>
		/// Looks up the chosen package id by primary key in the cached CoursePrice table and copies
		/// its price; autoPrice then replaces that price only when the first, automatic entry is
		/// selected.
		/// </summary>
		protected void ddlPackage_SelectedIndexChanged(object sender, EventArgs e)
        {
			int packageid = int.Parse(ddlPackage.SelectedValue);
            DataTable dtPackage= swq.Cache.GetCoursePrice();
            if (dtPackage != null)
            {
                DataRow drPackage=	dtPackage.Rows.Find(packageid);
                if (drPackage != null)
				tbxUnitPrice.Text = Convert.ToDecimal( drPackage["UnitPrice"]).ToString("f2");
            }
            autoPrice(int.Parse(ddlProduct.SelectedValue), swq.Tools.GetDecimal(tbxAmount.Text));
        }

        /// <summary>
        /// Package change on a row inside repBlock; the row index and course id come from
        /// attributes set in repBlock_ItemDataBound. Package 0 takes its price from the default row
        /// of BillManager.GetPackage and then calls autoPrice, which works on the header price box;
        /// any other id copies the cached CoursePrice price into the row's price box.
        /// </summary>
        protected void _ddlPackage_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddlPackage = (DropDownList)sender;
			int thisrowindex = int.Parse(ddlPackage.Attributes["rowindex"]);
            int ProductID = int.Parse(ddlPackage.Attributes["cid"]);
			int packageid = int.Parse(ddlPackage.SelectedValue);
			if (packageid == 0)
			{
				DataTable dtPackage = BillManager.GetPackage(ProductID, UserInfo.SchoolID);
                if (dtPackage != null)
                {
                    DataRow drPackage = dtPackage.Rows.Find(0);
                    if (drPackage != null)
                        ((TextBox)repBlock.Items[thisrowindex].FindControl("tbxUnitPrice")).Text = Convert.ToDecimal(drPackage["UnitPrice"]).ToString("f2");
                }

				decimal Amount = swq.Tools.GetDecimal(((TextBox)repBlock.Items[thisrowindex].FindControl("tbxAmount")).Text);
				autoPrice(ProductID, Amount);
			}
			else
			{
				DataTable dtPackage = swq.Cache.GetCoursePrice();
				if (dtPackage != null)
				{
					DataRow drPackage = dtPackage.Rows.Find(packageid);
					if (drPackage != null)
						((TextBox)repBlock.Items[thisrowindex].FindControl("tbxUnitPrice")).Text = Convert.ToDecimal(drPackage["UnitPrice"]).ToString("f2");
				}
			}
		}

        /// <summary>
        /// Amount change on a row: for course rows, the row's price box gets the amount-based
        /// price. The item table changes only when that row's Update command runs.
        /// </summary>
        protected void _tbxAmount_TextChanged(object sender, EventArgs e)
        {

            TextBox tbxAmount = (TextBox)sender;
            int thisrowindex = int.Parse(tbxAmount.Attributes["rowindex"]);
            int ProductID = int.Parse(tbxAmount.Attributes["cid"]);
            int ProductType = int.Parse(tbxAmount.Attributes["pt"]);
            // Parent.Parent climbs from the amount box to the container that also holds the row's
            // tbxUnitPrice.
            TextBox tbxUnitPrice = (TextBox)tbxAmount.Parent.Parent.FindControl("tbxUnitPrice");
            if (ProductType == (int)ProductTypes.课程)
            {
                decimal Amount = swq.Tools.GetDecimal(tbxAmount.Text);
                tbxUnitPrice.Text = BillManager.GetMorePrice(ProductID, UserInfo.SchoolID, Amount).ToString("f2"); ;
            }
        }

        /// <summary>
        /// The header price is replaced by the amount-based price when no package list is in use,
        /// meaning it is hidden or has no selection, or when its first entry is selected; any other
        /// package keeps its own price.
        /// </summary>
        private void autoPrice(int ProductID, decimal Amount)
        {
            if (!(ddlPackage.Visible && ddlPackage.SelectedIndex != -1) ||
                ddlPackage.SelectedIndex == 0)
                tbxUnitPrice.Text = BillManager.GetMorePrice(ProductID, UserInfo.SchoolID, Amount).ToString("f2");
        }

        /// <summary>
        /// Ticking adds the negative fee to the discount and unticking takes it off again, so a
        /// discount of -10 with a fee of -20 becomes -30 and then -10. The payable and paid amount
        /// follow, but the per-row discounts are not redistributed.
        /// </summary>
        protected void cbxCoupon_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxCoupon.Checked)
            {
                tbxDiscount.Text = (swq.Tools.GetDecimal(tbxDiscount.Text) + decimal.Parse(cbxCoupon.Attributes["fee"])).ToString();
                tbxPayables.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");
                BindPurse();
                autoPayed();
            }
            else
            {
                tbxDiscount.Text = (swq.Tools.GetDecimal(tbxDiscount.Text) - decimal.Parse(cbxCoupon.Attributes["fee"])).ToString();
                tbxPayables.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");
                BindPurse();
                autoPayed();
            }
        }


        /// <summary>
        /// Index of the repeater row in edit mode, kept in ViewState; -1, also the value when
        /// unset, means no row is being edited.
        /// </summary>
        public int id
        {
            get
            {
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }

        /// <summary>
        /// Edit and Cancel only move id. Update writes the row's inputs back into the item table,
        /// and Delete removes the row; every command ends with Bind, so the totals are recomputed.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                // Only the row index is stored; Bind then redraws that row with its edit panel.
                id = e.Item.ItemIndex;
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                TextBox tbxUnitPrice = (TextBox)e.Item.FindControl("tbxUnitPrice");
                TextBox tbxAmount = (TextBox)e.Item.FindControl("tbxAmount");
                TextBox tbxDiscount = (TextBox)e.Item.FindControl("tbxDiscount");

                TextBox tbxServiceStart = (TextBox)e.Item.FindControl("tbxServiceStart");
                TextBox tbxServiceEnd = (TextBox)e.Item.FindControl("tbxServiceEnd");
                DropDownList ddlPackage = (DropDownList)e.Item.FindControl("ddlPackage");

                if (ViewState["data"] is DataTable)
                {
                    DataTable dt = (DataTable)ViewState["data"];
                    // Rows are addressed by ItemIndex, which matches the table position because
                    // the repeater is always bound directly to this table.
                    int UnitID = (int)dt.Rows[e.Item.ItemIndex]["UnitID"];
                    if (!swq.SemesterMultiAmount)
                    {
                        // Without swq.SemesterMultiAmount, a row with UnitID 2 is forced back to
                        // an amount of 1.
                        if (UnitID == 2)
                            tbxAmount.Text = "1";
                    }
                    dt.Rows[e.Item.ItemIndex]["UnitPrice"] = tbxUnitPrice.Text;
                    dt.Rows[e.Item.ItemIndex]["Amount"] = tbxAmount.Text;
                    dt.Rows[e.Item.ItemIndex]["Discount"] = swq.Tools.GetDecimal(tbxDiscount.Text);
                    // Row total = price × amount + row discount, so 30 × 4 + (-10) = 110, stored
                    // as a two-decimal string.
                    dt.Rows[e.Item.ItemIndex]["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text)*decimal.Parse(tbxAmount.Text) + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");
                    dt.Rows[e.Item.ItemIndex]["ServiceStart"] = swq.Data.GetDBDateTime(tbxServiceStart.Text);
                    dt.Rows[e.Item.ItemIndex]["ServiceEnd"] = swq.Data.GetDBDateTime(tbxServiceEnd.Text);
                    // The package fields are saved only when the row's package list was shown
                    // during binding.
                    if (ddlPackage.Visible)
                    {
                        dt.Rows[e.Item.ItemIndex]["PackageID"] = int.Parse(ddlPackage.SelectedItem.Value);
                        dt.Rows[e.Item.ItemIndex]["PackageName"] = ddlPackage.SelectedItem.Text;
                    }
                }
                id = -1;
            }
            else if (e.CommandName == "Delete")
            {
                if (ViewState["data"] is DataTable)
                {
                    DataTable dt = (DataTable)ViewState["data"];
                    // Removing by index shifts the later rows down, and id is reset so that no row
                    // stays in edit mode.
                    dt.Rows.RemoveAt(e.Item.ItemIndex);
                }
                id = -1;
            }
            Bind();
        }

        /// <summary>
        /// Each data row shows its read panel, except the row whose index equals id, which shows
        /// its edit panel. That row's amount box gets the cid, pt and rowindex attributes that
        /// _tbxAmount_TextChanged reads. Course rows get calendar pop-ups and, when there is more
        /// than one package, a package list with its own attributes; other rows hide the package
        /// list and the service dates.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (id != e.Item.ItemIndex)
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;

                    TextBox tbxServiceStart = (TextBox)e.Item.FindControl("tbxServiceStart");
                    TextBox tbxServiceEnd = (TextBox)e.Item.FindControl("tbxServiceEnd");
                    DropDownList ddlPackage = (DropDownList)e.Item.FindControl("ddlPackage");
                    TextBox tbxAmount = (TextBox)e.Item.FindControl("tbxAmount");
                    DataRowView drv = (DataRowView)e.Item.DataItem;
                    int ProductType = (int)drv["ProductType"];
                    int QType = (int)drv["QType"];
                    int ProductID = (int)drv["ProductID"];
                    string PackageName = drv["PackageName"].ToString();
                    tbxAmount.Attributes.Add("cid", ProductID.ToString());
                    tbxAmount.Attributes.Add("pt", ProductType.ToString());
                    tbxAmount.Attributes.Add("rowindex", e.Item.ItemIndex.ToString());

                    if (ProductType == (int)ProductTypes.课程)
                    {
                        tbxServiceStart.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                        tbxServiceEnd.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                        DataTable dtPackage = BillManager.GetPackage(ProductID, UserInfo.SchoolID);
                        if (dtPackage.Rows.Count > 1)
                        {
                            ddlPackage.Visible = true;
                            ddlPackage.DataSource = dtPackage;
                            ddlPackage.DataBind();
                            ddlPackage.Attributes.Add("cid", ProductID.ToString());
                            ddlPackage.Attributes.Add("rowindex", e.Item.ItemIndex.ToString());
                            // The package is matched by name because that is what the row carries
                            // here; PackageID is not used for the selection.
                            swq.Web.Selected(ddlPackage, PackageName);
                        }
                        else
                        {
                            ddlPackage.Visible = false;
                        }
                    }
                    else
                    {
                        ddlPackage.Visible = false;
                        tbxServiceStart.Visible = false;
                        tbxServiceEnd.Visible = false;
                    }
                }
            }
        }

		#endregion
    }
}
