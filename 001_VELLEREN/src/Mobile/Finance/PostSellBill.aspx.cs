/*
 * Builds and saves one student's sales bill on a mobile page. Items picked from course, fee or
 * commodity lists, or found by barcode, become rows of a DataTable kept in ViewState["data"]. Bind
 * shows these rows in repBlock, stores their sum in ViewState["total"] and fills the pay boxes. A
 * chosen discount rate or a typed favourable amount sets the paid figure, and autoScaleFav spreads
 * that amount over the rows. On post the form is checked, then either a new bill is inserted and
 * parent messages may be queued, or the bill named by BillID in the query string is updated.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using static VELLEREN.SafeConverter;
using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Finance
{
	public partial class PostSellBill : m.autoUserInfo
	{
		/// <summary>
		/// Permission, arrears tip, field locks and the SimpleCode handler are applied on every
		/// request; lists, defaults and any existing bill load only on the first request. The page
		/// expects StudentID in the query string, which the credit lookup parses directly.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            CallPurviewGroup(PurviewGroup.财务管理权限);
			
			col_Header1.SelectedModule = Module.caiwu;
			col_StuControlPanel1.SelectedButton = ControlPanelButtons.xiaofei;
			col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;
			
			// A CreditMoney above zero is treated as an amount owed and shown as currency with two
			// decimals.
			decimal credit = Convert.ToDecimal(db.GetValue("Student", "CreditMoney", "StudentID", Int32.Parse(Request.QueryString["StudentID"])));
			if(credit > 0)
			{
				this.labArrearsTip.Text = string.Format("此名学员存在欠费信息，欠费金额：{0:c2}", credit);
			}
			
			// With swq.FavEnabled off, both ways of giving a discount are disabled: the typed
			// amount and the rate list.
			if(!swq.FavEnabled)
			{
				this.tbxFavourable.Enabled = false;
				this.ddlDiscount.Enabled = false;
			}
			
			if(swq.LockPay)
			{
				this.tbxUnitPrice.Enabled = false;
			}
			
			// Event wiring done in code is not kept between postbacks, so it is attached on every
			// load.
			this.SimpleCode1.TextChanged += new SimpleCode.TextChangedEventHandler(SimpleCode1_TextChanged);
			
			if(!IsPostBack)
			{
				// The SMS box starts checked only when SMS is on overall and also enabled for the
				// consumption-entry event; in every other case it is unchecked and locked.
				this.cbxSMS.Enabled = swq.SMSSelectBox;
				if(swq.SMSState)
				{
					this.cbxSMS.Checked = true;
					if(!swq.Web.SMSEvent(SMSEvent.录入消费信息后))
					{
						this.cbxSMS.Checked = false;
						this.cbxSMS.Enabled = false;
					}
				}
				else
				{
					this.cbxSMS.Checked = false;
					this.cbxSMS.Enabled = false;
				}
				
				System.Data.DataTable dtPType = swq.Cache.FillSchoolCourseType(UserInfo, "", "");
				foreach(DataRow dr in dtPType.Rows)
				{
					// Each course type is inserted at index 2, ahead of the one inserted before
					// it, so types appear in reverse table order after the first two items. For
					// example, rows A then B end up listed as B, A. Values take the form
					// "1$CourseTypeID", and the part before $ is the type that the product
					// handlers switch on.
					this.ddlProductType.Items.Insert(2, new ListItem(
						Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)dr["CourseTypeName"],
						"1$" + dr["CourseTypeID"].ToString()));
				}
				// Mono 的列表在 Insert 之后不在视图状态中保存插入点之前未改动的项：重设这两项，回发后其文字与值仍在
				for (int i = 0; i < 2; i++)
				{
					ddlProductType.Items[i].Text = ddlProductType.Items[i].Text;
					ddlProductType.Items[i].Value = ddlProductType.Items[i].Value;
				}
				
				System.Data.DataTable dtPTypeCom = swq.Cache.GetCommodityType();
				foreach(DataRow dr in dtPTypeCom.Rows)
				{
					// Commodity types are appended at the end with prefix 8, the type that case 8
					// of ddlProduct_SelectedIndexChanged and the storeroom row handle.
					this.ddlProductType.Items.Add(new ListItem(
						Server.HtmlDecode("&nbsp;&nbsp;") + "∟" + (string)dr["CommodityTypeName"],
						"8$" + dr["CommodityTypeID"].ToString()));
				}
				
				// Starts an empty item table. Every later add, edit or delete changes this table,
				// which is carried between postbacks in view state.
				ViewState["data"] = ItemData();
				
				ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
				ddlPostSchool.DataBind();
				
				ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
				ddlUser.DataBind();
				
				// Only storerooms with Sell = 1 are listed. When swq.SchoolSto is off and the user
				// has a SchoolID above zero, the list is also limited to that school; for SchoolID
				// 3 the filter is "Sell = 1  and SchoolID=3".
				ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), "Sell = 1 "+ (swq.SchoolSto ? "" : UserInfo.SchoolID>0 ? string.Format(" and SchoolID={0}", UserInfo.SchoolID): ""), Rs.Strings.请选择);
				ddlStoreroom.DataBind();
				
				if(UserInfo.SchoolID > 0)
				{
					// For a user tied to a school, index 1 is preselected, provided the list has
					// at least two entries.
					if(ddlStoreroom.Items.Count >= 2)
					{
						ddlStoreroom.SelectedIndex = 1;
					}
				}
				
				ddlPayMethod.DataSource = swq.Cache.GetPayMethod();
				ddlPayMethod.DataBind();
				BindLinks();
				
				
				
				// No BillID means a new bill; otherwise the page edits the stored bill.
				if(string.IsNullOrEmpty(Request.QueryString["BillID"]))
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					if(swq.Cache.GetCourse().Rows.Count == 0)
					{
						sb.AppendFormat("<a href='{0}'>收费前请先创建课程及价格</a>。", "../Admin/Course.aspx");
					}
					this.Ann1.Text = sb.ToString();
					
					this.tbxDateAndTime.Text = cDateTime.Now.ToString();
					SetNowDateTime(this.tbxDateAndTime.Text);
					
					// The proposed number is today's highest bill ID plus one, looked up with
					// yyyyMMdd and yyyyMMdd000000. It is only shown here, because btnPost_Click
					// computes the number again when it inserts.
					this.tbxBillID.Text = (db.Bill.GetMaxBillID(Int32.Parse(cDateTime.Now.ToString("yyyyMMdd")), Int64.Parse(cDateTime.Now.ToString("yyyyMMdd")+"000000"))+1).ToString();
					

					if(!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
					{
						DataTable dt2 = db.Student.GetStudent(Int32.Parse(Request.QueryString["StudentID"]));
						this.labStudentID.Text = dt2.Rows[0]["StudentID"].ToString();
						this.labStudentName.Text = dt2.Rows[0]["StudentName"].ToString();
					}

				}
				else
				{
					// The stored items replace the empty table, and Bind computes totals from
					// them. The discount and paid boxes are then overwritten with the bill's
					// stored values.
					DataTable t = db.Bill.GetBill(Int64.Parse(Request.QueryString["BillID"]));
                    this.ViewState["data"] = db.Bill.GetBillItems(Int64.Parse(Request.QueryString["BillID"]));

					Bind(); //绑定每一项

					this.labStudentID.Text = t.Rows[0]["StudentID"].ToString();
					this.labStudentName.Text = t.Rows[0]["StudentName"].ToString();

					this.tbxBillID.Text = t.Rows[0]["BillID"].ToString();
					
					this.tbxDateAndTime.Text = t.Rows[0]["DateAndTime"] == System.DBNull.Value ? cDateTime.Now.ToString() : t.Rows[0]["DateAndTime"].ToString();
					
					
					this.tbxFavourable.Text = string.Format("{0:f2}", t.Rows[0]["Discount"]);
					this.tbxPayed.Text = string.Format("{0:f2}", t.Rows[0]["Payed"]);

					this.tbxRemark.Text = t.Rows[0]["Remark"].ToString();
					swq.Web.Selected(ddlPostSchool, t.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
					swq.Web.Selected(ddlUser, t.Rows[0]["UserID"], HistoryKeys.UserID);

					// In edit mode the student cannot change, and SMS is turned off because
					// messages are sent only on the insert path.
					this.labStudentID.Enabled = false;
					this.labStudentName.Enabled = false;
					
					this.btnPost.Text = "更新";
					
					cbxSMS.Checked = false;
					cbxSMS.Enabled = false;
				}


			}
		}

		/// <summary>
		/// When the SimpleCode text changes, price, amount and unit are reloaded as if the product
		/// had just been chosen, but only while a product is selected.
		/// </summary>
		private void SimpleCode1_TextChanged(object sender, SimpleCode.TextChangedEventArgs e)
		{
			if(this.ddlProduct.SelectedIndex > -1)
			{
				ddlProduct_SelectedIndexChanged(ddlProduct, new EventArgs());
			}
		}
		
		private void BindLinks()
		{
			// For a new bill the payment link carries the current paid amount. If that amount is
			// filled in, the student's AvailableMoney decides what is shown: when it is zero,
			// labMissing shows |0 − Payed|, so Payed 150 shows 150.00, and spanAcc becomes
			// visible; otherwise labMissing shows 0 and spanAcc is hidden.
			if(string.IsNullOrEmpty(Request.QueryString["BillID"]))
			{
				this.hlkPayment.NavigateUrl = string.Format("StuPayment.aspx?StudentID={0}&Payed={1}", Request.QueryString["StudentID"], tbxPayed.Text);

				//计算还款金额========================================================
				if(!this.tbxPayed.Text.Equals(""))
				{
					DataTable dt2 = db.Student.GetStudent(Int32.Parse(Request.QueryString["StudentID"]));
					decimal m = (decimal)dt2.Rows[0]["AvailableMoney"];
					decimal m2 = decimal.Parse(tbxPayed.Text);
					
					if(m == 0)
					{
						labMissing.Text = Math.Abs(m - m2).ToString("f2");
						spanAcc.Visible = true;
					}
					else
					{
						labMissing.Text = "0";
						spanAcc.Visible = false;
					}
				}
			}
            else
            {
                hlkPayment.NavigateUrl = string.Format("StuPayment.aspx?StudentID={0}", Request.QueryString["StudentID"]);
            }
		}
			
		/// <summary>
		/// 绑定数据
		/// </summary>
		private void Bind()
		{
			// Recomputes every total from the item rows, so each add, edit or delete ends up here.
			if(ViewState["data"] is DataTable)
			{
				DataTable dt = (DataTable)ViewState["data"];
				
				repBlock.DataSource = dt;
				repBlock.DataBind();

				//总共
				decimal total = 0M;
				decimal favourable = 0M;
				foreach(DataRow dr in dt.Rows)
				{
					// For example, rows 100×2 with discount −20 and 50×1 with discount 0 give
					// total 250, favourable −20 and paid 230. Discounts are negative, so the paid
					// amount is the total plus favourable.
					total += (decimal)dr["UnitPrice"] * (decimal)dr["Amount"];
					favourable += (decimal)dr["Discount"];
				}
				this.ViewState["total"] = total;
				this.tbxTotalPay.Text = total.ToString("f2");
				this.tbxPayed.Text = (total + favourable).ToString("f2");
				this.tbxFavourable.Text = favourable.ToString("f2");
				// The rate list is reset because the favourable amount now comes from the row
				// discounts, not from a rate.
				this.ddlDiscount.SelectedIndex = 0;
				//计算还款金额========================================================
				BindLinks();
			}
		}

		protected void btnPost_Click(object sender, EventArgs e)
		{
			// Every failed check adds a message to msg, and saving goes ahead only when
			// CallValidate passes.
			Message msg = new Message(true);
			
			if(ViewState["data"] is DataTable)
			{
				DataTable m = (DataTable)ViewState["data"];
				if(m != null)
				{
					if(m.Rows.Count == 0)
					{
						msg.Add("请先增加产品。");
					}
				}
			}
			
			if(this.ddlPostSchool.SelectedItem == null || this.ddlPostSchool.SelectedItem.Value == "0")	msg.Add(Rs.Messages.请选择校区);
			if(this.ddlUser.SelectedValue == "0")													msg.Add(Rs.Messages.请选择录入员);

			if(this.tbxDateAndTime.Text.Trim() == "")												msg.Add(Rs.Messages.请输入日期);

			// A valid number has 14 characters: the 8-digit date plus a 6-digit sequence.
			if(tbxBillID.Text.Length != 14) msg.Add("单号位数不正确。");
			// Favourable is entered as a negative amount, so it is negated before the check. With
			// FavMax 100, an entry of −120 gives 120 > 100 and is rejected.
			if((-swq.Tools.GetDecimal(this.tbxFavourable.Text)) > swq.FavMax)	msg.Add(string.Format(Rs.Messages.优惠金额不得大于, swq.FavMax));
			
			
			//验证==================================
			if(string.IsNullOrEmpty(Request.QueryString["StudentID"]))
			{
				msg.Add("请选择学员。");
			}
			//======================================

			if(msg.CallValidate())
			{
				if(ViewState["data"] is DataTable)
				{
					if(string.IsNullOrEmpty(Request.QueryString["BillID"]))
					{
						VerifyPost();
						

						// The bill number is recomputed at insert time rather than read from
						// tbxBillID. The total comes from ViewState["total"] as set by Bind, and a
						// pay method of "--" is stored as empty.
						long BillID = db.Bill.InsertBillTran(true,
							db.Bill.GetMaxBillID(Int32.Parse(cDateTime.Now.ToString("yyyyMMdd")), Int64.Parse(cDateTime.Now.ToString("yyyyMMdd")+"000000")) +1,
							Convert.ToInt32(Request.QueryString["StudentID"]),
							GetNowDateTime(this.tbxDateAndTime.Text),
							(decimal)ViewState["total"],
							swq.Tools.GetDecimal(this.tbxFavourable.Text),
							decimal.Parse(this.tbxPayed.Text), //实扣
							this.tbxRemark.Text,
							Convert.ToInt32(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
							Convert.ToInt32(ddlUser.SelectedValue), ddlUser.SelectedItem.Text,
							this.cbxInstant.Checked,
							ddlPayMethod.SelectedValue == "--" ? "" : ddlPayMethod.SelectedValue,
							(DataTable)ViewState["data"]);
						
						
						//SMS开始====================================================================
						if(cbxSMS.Checked)
						{
							// The first message also needs the instant box checked; the second
							// needs only SMS to be on. Each template comes from the send-event row
							// with the given key and is used only when its LockState is 1.
							// Placeholders are replaced case-insensitively and may have spaces
							// inside the braces. Any exception is caught, so the print or redirect
							// step still runs after the bill is saved.
							if(swq.SMSState && cbxInstant.Checked)
							{ //当消费成功后马上告诉家长金额
								try
								{
									DataRow dr = swq.Cache.GetSendEvent().Rows.Find(5);
									if(dr != null && (int)dr["LockState"] == 1)
									{
										string content = (string)dr["Content"];
										content = Regex.Replace(content, "{ *付款方式 *}", this.ddlPayMethod.SelectedValue, RegexOptions.IgnoreCase);
										content = Regex.Replace(content, "{ *类型 *}", "充值", RegexOptions.IgnoreCase);
										content = Regex.Replace(content, "{ *金额 *}", this.tbxPayed.Text, RegexOptions.IgnoreCase);
										
										db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), content, (int)dr["DelayMinute"]);
									}
								}
								catch{}
							}
							
							if(swq.SMSState)
							{ //当消费成功后马上告诉家长
								try
								{
									DataRow dr = swq.Cache.GetSendEvent().Rows.Find(6);
									if(dr != null && (int)dr["LockState"] == 1)
									{
										string content = (string)dr["Content"];
										content = Regex.Replace(content, "{ *单号 *}", BillID.ToString(), RegexOptions.IgnoreCase);
										content = Regex.Replace(content, "{ *应扣金额 *}", this.tbxTotalPay.Text, RegexOptions.IgnoreCase);
										content = Regex.Replace(content, "{ *优惠金额 *}", this.tbxFavourable.Text, RegexOptions.IgnoreCase);
										content = Regex.Replace(content, "{ *实扣金额 *}", this.tbxPayed.Text, RegexOptions.IgnoreCase);
										
										db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), content, (int)dr["DelayMinute"]);
									}
								}
								catch{}
							}
						}
						//SMS结束====================================================================			
						

						
						if(swq.InputBillAfterAskPrint)
						{
							// After an insert the page either offers to print the new bill or goes
							// back to the student's bill list.
							ReportServer1.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), BillID, "消费单");
						}
						else
						{
							swq.Web.Goto("StuBill.aspx?StudentID="+Request.QueryString["StudentID"]);
						}

					}
					else
					{
						// The update passes the date text as typed, not through GetNowDateTime,
						// and uses the bill ID from the query string.
						bool sucess = db.Bill.UpdateBillTran(true,
							this.tbxDateAndTime.Text,
							(decimal)ViewState["total"],
							swq.Tools.GetDecimal(this.tbxFavourable.Text),
							decimal.Parse(this.tbxPayed.Text),
							this.tbxRemark.Text,
							Convert.ToInt32(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
							Convert.ToInt32(ddlUser.SelectedValue), ddlUser.SelectedItem.Text,
							Int64.Parse(Request.QueryString["BillID"]),
							(DataTable)ViewState["data"]);
						swq.Web.Goto();
					}

				}
			}
		}

		protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing 10 forces the decimal part to 0, so the rate cannot go above 10.
			if(this.ddlDiscount.SelectedValue == "10" && this.ddlDiscountDecimal.SelectedValue != "0")
				this.ddlDiscountDecimal.SelectedValue = "0";
			
			if(ViewState["total"] is decimal)
			{
				// The rate is counted in tenths: whole 8 with decimal 5 gives d = 8.5, so
				// favourable = −(total × 0.15). A total of 199 gives −29.85, shown as "−30", and
				// paid becomes 169.00. autoScaleFav runs after tbxFavourable is set because it
				// reads that box.
				decimal d = decimal.Parse(this.ddlDiscount.SelectedValue) + decimal.Parse(this.ddlDiscountDecimal.SelectedValue) / 10;
				decimal d2 = -((decimal)ViewState["total"] * (1 - d * 0.1M));
				this.tbxFavourable.Text = d2.ToString("f0");
                autoScaleFav();
				this.tbxPayed.Text = ((decimal)ViewState["total"] + decimal.Parse(d2.ToString("f0"))).ToString("f2"); //智能扣费X元整 将小数位去掉
				BindLinks();
			}
		}

		protected void tbxFavourable_TextChanged(object sender, EventArgs e)
		{
			if(ViewState["total"] is decimal)
			{
				// The typed favourable amount, normally negative, is added to the stored total to
				// give the paid amount, and is then spread across the rows.
				this.tbxPayed.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(this.tbxFavourable.Text)).ToString("f2");
				BindLinks();
				autoScaleFav();
			}
		}

		//添加产品
		protected void ddlProductType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected value has the form type$id; type 1 is courses and 8 is commodities, as
			// added in Page_Load.
			string[] a = ddlProductType.SelectedValue.Split('$');
			int type = int.Parse(a[0]);
			int typeID = int.Parse(a[1]);

			
			DataTable t = db.Product.GetProduct(type, typeID, UserInfo.SchoolID);
			// The product list is bound only when type is above zero. The SimpleCode picker is
			// shown only for courses, filtered by course type when an ID is given.
			if(type > 0)
			{
				ddlProduct.DataValueField = "ProductID";
				ddlProduct.DataTextField = "ProductName";
				ddlProduct.DataSource = swq.Cache.Fill(t, Rs.Strings.请选择);
				ddlProduct.DataBind();
			}
			
			if(type == 1)
			{
				SimpleCode1.DataSource = swq.Cache.FillSchoolCourses(UserInfo, typeID > 0 ? "CourseTypeID = " + typeID : "", "");
				SimpleCode1.Visible = true;
			}
			else
			{
				SimpleCode1.DataSource = null;
                SimpleCode1.Visible = false;
			}
		}
		
		private DataTable ItemData()
		{
			// These columns are the ones Bind, autoScaleFav, the repeater and the insert and
			// update calls read from each item row.
			DataTable dt = new DataTable();
			dt.Columns.Add("BillItemID", Type.GetType("System.Int32"));
			dt.Columns.Add("ProductType", Type.GetType("System.Int32"));
			dt.Columns.Add("ProductID", Type.GetType("System.Int32"));
			dt.Columns.Add("ProductName", Type.GetType("System.String"));
			
			dt.Columns.Add("BillID", Type.GetType("System.Int64"));
			
			dt.Columns.Add("UnitID", Type.GetType("System.Int32"));
			dt.Columns.Add("UnitName", Type.GetType("System.String"));
			
			dt.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
			dt.Columns.Add("Discount", Type.GetType("System.Decimal"));
			dt.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
			dt.Columns.Add("Amount", Type.GetType("System.Decimal"));
			
			dt.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
			dt.Columns.Add("StoreroomName", Type.GetType("System.String"));
			
			return dt;
		}


		//添加新的一行
		protected void btnAddItem_Click(object sender, EventArgs e)
		{
			// Without a student nothing is added.
			if(string.IsNullOrEmpty(Request.QueryString["StudentID"]))
				return;
			
			//是否条码情况
			if(!string.IsNullOrEmpty(tbxBarcode.Text))
			{
				// A barcode selects the commodity's type "8$typeID" and its product, then runs the
				// same handlers as a manual pick to fill price, unit and storerooms. An unknown
				// barcode adds nothing, and the box is cleared after a match.
				DataTable t = db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
				if(t.Rows.Count == 0)
				{
					return;
				}
				
				int id = (int)t.Rows[0]["CommodityID"];
				int typeID = (int)t.Rows[0]["CommodityTypeID"];
				
				swq.Web.Selected(ddlProductType, "8$" + typeID);
				ddlProductType_SelectedIndexChanged(ddlProduct, new EventArgs());
				swq.Web.Selected(ddlProduct, id);
				ddlProduct_SelectedIndexChanged(ddlProduct, new EventArgs());
				
				tbxBarcode.Text = "";
			}
			
			
			if(ddlProduct.SelectedItem != null)
			{
				if(int.Parse(ddlProduct.SelectedValue) > 0)
				{
					DataTable ds = (DataTable)ViewState["data"];

					int type = int.Parse(ddlProductType.SelectedValue.Split('$')[0]);
					
					//商品需要判断库存
					if(trSto.Visible)
					{
						if(swq.Tools.GetInt(ddlStoreroom.SelectedValue) > 0)
						{
							string ssName = ddlStoreroom.SelectedItem.Text;
							// The name comes from the storeroom cache when found. Otherwise the
							// "(amount)" suffix that StoreroomShow adds is cut off, so "Main(12)"
							// becomes "Main".
							DataRow drs = swq.Cache.GetStoreroom().Rows.Find(int.Parse(ddlStoreroom.SelectedValue));
							if(drs != null)
							{
								ssName = (string)drs["StoreroomName"];
							}
							else
							{
								ssName = ssName.Substring(0, ssName.LastIndexOf('('));
							}
							
							int StoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlProduct.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
							DataRow dr = ds.NewRow();
							// New unsaved rows get BillItemIDs 0, −1, −2, and so on, so each one
							// is distinct from the others.
							if(ViewState["index"] == null)
							{
								ViewState["index"] = 0;
							}
							else
							{
								ViewState["index"] = (int)ViewState["index"] - 1;
							}
							int index = (int)ViewState["index"];
							
							dr["BillItemID"] = index;
							dr["ProductID"] = ddlProduct.SelectedValue;
							dr["ProductName"] = ddlProduct.SelectedItem.Text;
							dr["BillID"] = 0;
							dr["UnitID"] = 0;
							dr["UnitName"] = labUnitName.Text;
							dr["UnitPrice"] = Convert.ToDecimal(tbxUnitPrice.Text).ToString("f2");
							dr["Discount"] = 0;
							dr["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text)*decimal.Parse(tbxAmount.Text)).ToString("f2");
							dr["Amount"] = decimal.Parse(tbxAmount.Text);
							
							//商品独有========================
							dr["StoCommodityID"] = StoCommodityID;
							dr["StoreroomName"] = ssName;
							//=============================
							dr["ProductType"] = type;

							ds.Rows.Add(dr);
							Bind();
						}
					}
					else //课程、服务项目不需要判断库存
					{
						//判断是否存在相同的课程
						bool b = true;
						// The duplicate check runs only when swq.RepeatCourseItems is off. It
						// matches ProductID and ProductType together, so the same ID under another
						// type still counts as new.
						if(!swq.RepeatCourseItems)
						{
							b = ds.Select(string.Format("ProductID={0} and ProductType = {1}", ddlProduct.SelectedValue, type)).Length == 0;
							//判断课程、服务项目是否存在，只算ProductType自己的
						}
						if(b)
						{
						
							DataRow dr = ds.NewRow();
							if(ViewState["index"] == null)
							{
								ViewState["index"] = 0;
							}
							else
							{
								ViewState["index"] = (int)ViewState["index"] - 1;
							}
							int index = (int)ViewState["index"];

							dr["BillItemID"] = index;
							dr["ProductID"] = ddlProduct.SelectedValue;
							dr["ProductName"] = ddlProduct.SelectedItem.Text;
							dr["BillID"] = 0;
							// Types up to 3 take the UnitID left in ViewState by
							// ddlProduct_SelectedIndexChanged; all other types use 0.
							dr["UnitID"] = (type <= 3 ? (int)ViewState["UnitID"] : 0);
							dr["UnitName"] = labUnitName.Text;
							dr["UnitPrice"] = Convert.ToDecimal(tbxUnitPrice.Text).ToString("f2");
							dr["Discount"] = 0;
							dr["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text)*decimal.Parse(tbxAmount.Text)).ToString("f2");
							dr["Amount"] = decimal.Parse(tbxAmount.Text);
							dr["ProductType"] = type;
							ds.Rows.Add(dr);
							Bind();
						}
					}
				}
			}
		}

        protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Fills price, amount 1 and unit name for the chosen product, and records the unit ID
            // that btnAddItem_Click later stores.
            string[] a = ddlProductType.SelectedValue.Split('$');
            int type = int.Parse(a[0]);
            int typeID = int.Parse(ddlProduct.SelectedValue);
            if (typeID > 0)
            {
                DataTable t = null;
                switch (type)
                {
                    case 1:
                        t = db.Course.GetCourse(typeID);
                        tbxUnitPrice.Text = Convert.ToDecimal(t.Rows[0]["UnitPrice"]).ToString("f2");
                        tbxAmount.Text = "1";
                        // When swq.TimeMetric is on and TermUnit is not empty, TermUnit is shown;
                        // otherwise UnitName.
                        labUnitName.Text = swq.TimeMetric ? (string.IsNullOrEmpty(t.Rows[0]["TermUnit"].ToString()) ? t.Rows[0]["UnitName"].ToString() : t.Rows[0]["TermUnit"].ToString()) : t.Rows[0]["UnitName"].ToString();
                        ViewState["UnitID"] = (int)t.Rows[0]["UnitID"];

                        if (!swq.SemesterMultiAmount)
                        {
                            // Unit 2 (期) locks the quantity unless SemesterMultiAmount allows more
                            // than one.
                            this.tbxAmount.Enabled = (int)t.Rows[0]["UnitID"] != 2;
                        }
                        
                        // The list price is replaced by the tier price. Because the amount was
                        // just set to "1", the tier for a quantity of 1 applies.
                        tbxUnitPrice.Text = GetMorePrice(typeID).ToString("f2");
                        
                        break;
                    case 2:
                        t = db.OtherFee.GetOtherFee(typeID);
                        tbxUnitPrice.Text = Convert.ToDecimal(t.Rows[0]["Price"]).ToString("f2");
                        tbxAmount.Text = "1";
                        // Fees take the name of the first system unit with UnitType=2 and unit ID
                        // 3.
                        labUnitName.Text = (string)swq.Cache.Fill(swq.Cache.GetSysUnit(), "UnitType=2", (string)null).Rows[0]["UnitName"];
                        ViewState["UnitID"] = 3;
                        break;
                    case 8:
                        t = db.Commodity.GetCommodity(typeID);
                        tbxUnitPrice.Text = Convert.ToDecimal(t.Rows[0]["UnitPrice"]).ToString("f2");
                        tbxAmount.Text = "1";
                        labUnitName.Text = t.Rows[0]["UnitName"].ToString();
                        ViewState["UnitID"] = 0;
                        break;
                }

                // Only commodities show the storeroom row and load the stock in each storeroom.
                if (type == 8)
                {
                    trSto.Visible = true;
                    StoreroomShow(int.Parse(ddlProduct.SelectedValue));
                }
                else
                {
                    trSto.Visible = false;
                }
            }
        }
		
		//库房显示
		private void StoreroomShow(int CommodityID)
		{
			// Remembers the current storeroom and rebuilds the list from the storerooms holding
			// this commodity, using the same Sell and school filter as Page_Load. Each entry is
			// shown as "Name(Amount)", and the old value is passed to swq.Web.Selected to select
			// it again. If no storeroom matches, the list stays empty.
			if(CommodityID > 0)
			{
				int cache = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
				ddlStoreroom.Items.Clear();
				DataRow[] drsCom = db.StoCommodity.GetCommoditysInSto(CommodityID).Select("Sell = 1 " + (swq.SchoolSto ? "" : UserInfo.SchoolID>0 ? string.Format(" and SchoolID={0}", UserInfo.SchoolID): ""));
				if(drsCom.Length != 0)
				{
					for(int i=0; i<drsCom.Length; i++)
					{
						ListItem li = new ListItem(
							drsCom[i]["StoreroomName"].ToString()+ "(" + drsCom[i]["Amount"].ToString() + ")",
							drsCom[i]["StoreroomID"].ToString());
						
						ddlStoreroom.Items.Add(li);
					}
					
				}
				swq.Web.Selected(ddlStoreroom, cache);
			}
		}
		
        /// <summary>
        /// Spreads the favourable amount over the rows in proportion to each row's price. Every row
        /// except the last gets a whole-number share; the last row takes the remainder, so the row
        /// discounts always add up to the favourable amount. This rebinds the repeater directly,
        /// without going through Bind.
        /// </summary>
        private void autoScaleFav()
		{
			if(ViewState["data"] is DataTable)
			{
				DataTable t = (DataTable)ViewState["data"];
				
				decimal tPrice = swq.Tools.GetDecimal(this.tbxTotalPay.Text);
				decimal fav = swq.Tools.GetDecimal(this.tbxFavourable.Text);
				// A zero total gives scale 0, which puts the whole favourable amount on the last
				// row.
				decimal scale = tPrice == 0 ? 0 : Math.Abs(fav) / tPrice;
				
				decimal leftFav = fav;
				
				for(int i=0; i<t.Rows.Count; i++)
				{
					if(i < t.Rows.Count-1)
					{
						decimal price = (decimal)t.Rows[i]["UnitPrice"] * (decimal)t.Rows[i]["Amount"];
						decimal subFav = price * -scale; //针对每一行的优惠金额
						// Math.Round with no mode uses banker's rounding. Example: rows 100 and
						// 200 with favourable −50 give scale 1/6; the first row gets −16.67,
						// rounded to −17, and the last row gets the remaining −33.
						int autoFav = (int)Math.Round(subFav, 0);
						t.Rows[i]["TotalPrice"] = price + autoFav;
						t.Rows[i]["Discount"] = autoFav;
						
						leftFav -= autoFav; //优惠金额减去
					}
					else
					{
						decimal price = (decimal)t.Rows[i]["UnitPrice"] * (decimal)t.Rows[i]["Amount"];
						t.Rows[i]["TotalPrice"] = price + leftFav;
						t.Rows[i]["Discount"] = leftFav;
					}
				}
				
				repBlock.DataSource = t;
				repBlock.DataBind();
			}
		}
		
		//改变数量自动调整单价
		protected void tbxAmount_TextChanged(object sender, EventArgs e)
		{
			string[] a = ddlProductType.SelectedValue.Split('$');
            int type = int.Parse(a[0]);
            int typeID = int.Parse(ddlProduct.SelectedValue);
            // Only course prices depend on quantity, so the course tier price is looked up again.
            if (type == 1)
            {
            	tbxUnitPrice.Text = GetMorePrice(typeID).ToString("f2");
            }
		}
		
		//获取优惠课时单价
		private decimal GetMorePrice(int CourseID)
		{
			// Returns the tier price for the current quantity, or the course's list price when no
			// tier matches, or 0 when the course is not in the cache.
			decimal UnitPrice = 0;
			
			DataRow[] drsCou = swq.Cache.GetCourse().Select("CourseID = "+CourseID);
			DataRow drCou = drsCou.Length > 0 ? drsCou[0] : null;
			if(drCou != null)
			{
				decimal p = (decimal)drCou["UnitPrice"];
				
				int t = swq.Tools.GetInt(tbxAmount.Text);
				
				//课时优惠
				DataTable dsC = swq.Cache.GetCoursePrice();
				
				if(dsC != null)
				{
					// School-0 tiers are checked first; tiers for the user's school are checked
					// next and override any match. Within each pass the last matching row wins. An
					// EndAmount of 0 means no upper limit, so with tiers 1–9 at 50 and 10–0 at 40,
					// a quantity of 12 costs 40.
					DataRow[] drs = dsC.Select("CourseID = "+CourseID + " and SchoolID = 0");
					//课时优惠校区为0 那么每个校区都可以使用
					
					foreach(DataRow dr in drs)
					{
						decimal StartAmount = (decimal)dr["StartAmount"];
						decimal EndAmount = (decimal)dr["EndAmount"];
						
						if(t >= StartAmount && (t <= EndAmount || EndAmount == 0))
						{
							UnitPrice = (decimal)dr["UnitPrice"];
						}
					}
					
					if(UserInfo.SchoolID > 0)
					{ //如果有个校区使用课程优惠价
						drs = dsC.Select("CourseID = "+CourseID + " and SchoolID = " + UserInfo.SchoolID);
						//校区课时价比总校课时优惠价级别高
						
						foreach(DataRow dr in drs)
						{
							decimal StartAmount = (decimal)dr["StartAmount"];
							decimal EndAmount = (decimal)dr["EndAmount"];
							
							if(t >= StartAmount && (t <= EndAmount || EndAmount == 0))
							{
								UnitPrice = (decimal)dr["UnitPrice"];
							}
						}
					}
				}
				if(UnitPrice == 0)
				{
					UnitPrice = p;
				}
			}
			return UnitPrice;
		}
		
		
		//以下部分开始添加删除

		/// <summary>
		/// 当前编辑ID
		/// </summary>
		public int id
		{
			set
			{
				ViewState["id"] = value;
			}
			get
			{
				// Holds the index of the repeater row in edit mode; −1, the default, means no row
				// is being edited.
				return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]);
			}
		}



		//=================================================================
		//Repeater的ItemCommand事件
		protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			// Repeater rows are bound from the item table, so ItemIndex is also the index of the
			// matching DataTable row.
			if(e.CommandName=="Edit")
			{
				id = e.Item.ItemIndex;
			}
			else if(e.CommandName=="Cancel")
			{
				id = -1;
			}
			else if(e.CommandName == "Update")
			{
				TextBox t3 = (TextBox)e.Item.FindControl("tbxUnitPrice");
				TextBox t1 = (TextBox)e.Item.FindControl("tbxAmount");
				TextBox t2 = (TextBox)e.Item.FindControl("tbxFavorable");
				
				if(ViewState["data"] is DataTable)
				{
					DataTable m = (DataTable)ViewState["data"];
					int UnitID = (int)m.Rows[e.Item.ItemIndex]["UnitID"];
					
					
					if(!swq.SemesterMultiAmount)
					{
						// Unit 2 (期) items are kept at a quantity of 1 unless SemesterMultiAmount
						// allows more.
						if(UnitID == 2)
							t1.Text = "1";
					}

					m.Rows[e.Item.ItemIndex]["UnitPrice"] = t3.Text;
					m.Rows[e.Item.ItemIndex]["Amount"] = t1.Text;
					m.Rows[e.Item.ItemIndex]["Discount"] = swq.Tools.GetDecimal(t2.Text);
					// The row total is unit price × amount plus the discount, which is normally
					// negative.
					m.Rows[e.Item.ItemIndex]["TotalPrice"] = (Convert.ToDecimal(t3.Text)*int.Parse(t1.Text) + swq.Tools.GetDecimal(t2.Text)).ToString("f2");
				}


				id = -1;
			}
			else if(e.CommandName == "Delete")
			{
				if(ViewState["data"] is DataTable)
				{
					DataTable m = (DataTable)this.ViewState["data"];
					// The row is removed by its position in the table.
					m.Rows.RemoveAt(e.Item.ItemIndex);
				}

				id = -1;
			}
			
			//重绑定Grid表
			Bind();
		}



		//=================================================================
		protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header and footer items are skipped. Only the row whose index equals id shows its
			// edit panel; every other row shows its read-only panel.
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				if(id != e.Item.ItemIndex)
				{
					((Panel)e.Item.FindControl("plItem")).Visible = true;
					((Panel)e.Item.FindControl("plEdit")).Visible = false;
				}
				else
				{
					((Panel)e.Item.FindControl("plItem")).Visible = false;
					((Panel)e.Item.FindControl("plEdit")).Visible = true;
				}
			}
		}
	}
}
