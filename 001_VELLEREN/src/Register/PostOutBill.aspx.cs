/*
 * Creates or edits a student's return bill. The line items live as a DataTable in view state and
 * are edited through GridView1, and Bind recomputes the totals after each change. A new bill loads
 * the student's chosen bill items and proposes the next bill number. An existing bill, given by
 * BillID, loads its header and items after a permission check against its owner. A discount can be
 * picked as a rate or typed in, and autoScaleFav spreads it over the rows. btnPost validates the
 * form, then inserts or updates the bill through BillManager.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
	public partial class PostOutBill : autoUserInfo
	{
		/// <summary>
		/// Opened from the finance module, the page checks finance permissions. Otherwise it checks
		/// registration permissions.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			//录入员权限（财务的学员消费单带 module=2 打开，按财务权限）
			if (ModuleType != VELLEREN.ModuleType.Finance)
			{
				CallPurviewGroup(PurviewGroup.咨询报名权限);
			}
			else
			{
				CallPurviewGroup(PurviewGroup.财务管理权限);
			}

			//将隐藏域自增ID改为灰色
			if (!swq.CustomID)
			{
				cbxAutoID.Enabled = false;
				cbxAutoID.Visible = false;
			}

			if (!IsPostBack)
			{
				// Seeds view state with an empty item table from BillOutFramework. Both branches
				// below replace it with loaded items.
				this.ViewState["data"] = Kernel.DataFrameworks.BillOutFramework();
				this.ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
				this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
				this.ddlPostSchool.DataBind();
				this.ddlUser.DataBind();

				//为新建时
				if (String.IsNullOrEmpty(Request.QueryString["BillID"]))
				{
					CallPurview(VELLEREN.Purviews.客服_前台文员_学员退货登记);
					tbxDateAndTime.Text = cDateTime.Now.ToString();
					this.SetNowDateTime(tbxDateAndTime.Text);
					// Proposes the highest bill ID for today's yyyyMMdd key plus one, passing that
					// key followed by six zeros as well. This gives the 14-digit form that btnPost
					// requires.
					tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1).ToString();
					DataTable dt = db.Bill.GetBillItems(int.Parse(Request.QueryString["StudentID"]), Request.QueryString["BillItemID"]);
					this.ViewState["data"] = dt;
					Bind();
				}
				else
				{
					DataTable dt = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));
					if (ModuleType != VELLEREN.ModuleType.Finance)
					{
						// Outside finance the check uses the bill's user, school and insert time.
						// In finance only the school is checked, with 0 and null for the others.
						CallPurview(( int )dt.Rows[0]["UserID"], ( int )dt.Rows[0]["PostSchoolID"], ( DateTime )dt.Rows[0]["InsertTime"]);
					}
					else
					{
						CallPurview(0, ( int )dt.Rows[0]["PostSchoolID"], null);
					}
					// Items are bound before the header fields are filled. That order lets the
					// stored Discount and Payed below overwrite the values Bind computed from the
					// rows, while tbxTotalPay keeps Bind's sum.
					this.ViewState["data"] = db.Bill.GetBillItems(long.Parse(Request.QueryString["BillID"]));
					Bind();
					tbxBillID.Text = dt.Rows[0]["BillID"].ToString();
					tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"] == DBNull.Value
					                          ? cDateTime.Now.ToString()
					                          : dt.Rows[0]["DateAndTime"].ToString();
					tbxDiscount.Text = String.Format("{0:f2}", dt.Rows[0]["Discount"]);
					tbxPayed.Text = String.Format("{0:f2}", dt.Rows[0]["Payed"]);
					tbxRemark.Text = dt.Rows[0]["Remark"].ToString();

					swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
					swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

					btnPost.Text = "更新";
				}
			}
		}

		protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
		{
			GridView1.EditIndex = e.NewEditIndex;
			Bind();
		}

		/// <summary>
		/// Writes the edited text back into the view-state row with the same index as the grid row.
		/// TotalPrice is unit price times amount plus the discount, which is negative for a
		/// reduction: 100 × 2 + (−20) = 180. Unit price and amount are parsed strictly and throw on
		/// bad text. The discount goes through GetDecimal.
		/// </summary>
		protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
			GridViewRow row = GridView1.Rows[e.RowIndex];
			TextBox tbxUnitPrice = (TextBox)row.FindControl("tbxUnitPrice");
			TextBox tbxAmount = ( TextBox )row.FindControl("tbxAmount");
			TextBox tbxDiscount = ( TextBox )row.FindControl("tbxDiscount");
			if (this.ViewState["data"] is DataTable)
			{
				DataTable dt = ( DataTable )this.ViewState["data"];
				dt.Rows[e.RowIndex]["UnitPrice"] = tbxUnitPrice.Text;
				dt.Rows[e.RowIndex]["Amount"] = tbxAmount.Text;
				dt.Rows[e.RowIndex]["Discount"] = swq.Tools.GetDecimal(tbxDiscount.Text);
				dt.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(tbxUnitPrice.Text) * decimal.Parse(tbxAmount.Text) + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");
			}
			GridView1.EditIndex = -1;
			Bind();
		}

		protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
		{
			GridView1.EditIndex = -1;
			Bind();
		}

		/// <summary>
		/// Removes the row from the view-state table itself. Bind then recomputes every total from
		/// what is left.
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			if (this.ViewState["data"] is DataTable)
			{
				DataTable dt = ( DataTable )this.ViewState["data"];
				dt.Rows.RemoveAt(e.RowIndex);
			}
			GridView1.EditIndex = -1;
			Bind();
		}

		/// <summary>
		/// Total is the sum of UnitPrice × Amount, and the discount is the sum of the row
		/// Discounts, which are added, so reductions are negative. For rows 100×2 and 50×1 with
		/// discounts −20 and 0: total 250, discount −20, paid 230. The total is cached in view
		/// state for the discount handlers and btnPost. The rate picker goes back to its first
		/// entry.
		/// </summary>
		private void Bind()
		{
			if (this.ViewState["data"] is DataTable)
			{
				DataTable dt = ( DataTable )this.ViewState["data"];
				GridView1.DataSource = dt;
				GridView1.DataBind();

				//计算总价
				decimal total = 0;
				decimal totalDiscount = 0;
				foreach (DataRow row in dt.Rows)
				{
					total += ( decimal )row["UnitPrice"]*( decimal )row["Amount"];
					totalDiscount += ( decimal )row["Discount"];
				}

				this.ViewState["total"] = total;
				tbxTotalPay.Text = String.Format("{0:f2}", total);
				tbxPayed.Text = String.Format("{0:f2}", total + totalDiscount);
				tbxDiscount.Text = String.Format("{0:f2}", totalDiscount);
				ddlDiscount.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Every problem is collected into one message, and nothing is saved unless CallValidate
		/// passes. The 14-character check matches the bill-ID form proposed on load.
		/// </summary>
		protected void btnPost_Click(object sender, System.EventArgs e)
		{
			Message msg = new Message();
			DataTable data = (DataTable)this.ViewState["data"];

			if (data != null && data.Rows.Count == 0)
			{
				msg.Add("请先增加产品。");
			}
			if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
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
			if (tbxBillID.Text.Length != 14)
			{
				msg.Add("单号位数不正确。");
			}

			if (msg.CallValidate())
			{
				if (this.ViewState["data"] is DataTable)
				{
					//执行新增
					if (String.IsNullOrEmpty(Request.QueryString["BillID"]))
					{
						// With cbxAutoID checked, the ID comes from CreateBillID and the text box
						// is ignored. Otherwise the typed 14 digits are parsed.
						VerifyPost();

						long billId = cbxAutoID.Checked ? Kernel.BillManager.CreateBillID() : long.Parse(tbxBillID.Text);
						Kernel.BillManager.InsertBillTran(false
						                              , billId
						                              , Int32.Parse(Request.QueryString["StudentID"])
						                              , GetNowDateTime(tbxDateAndTime.Text)
						                              , ( decimal )this.ViewState["total"]
						                              , swq.Tools.GetDecimal(tbxDiscount.Text)
						                              , decimal.Parse(tbxPayed.Text)
						                              , decimal.Parse(tbxPayed.Text)
						                              , Decimal.Zero
						                              , tbxRemark.Text
						                              , Int32.Parse(ddlPostSchool.SelectedValue)
						                              , ddlPostSchool.SelectedItem.Text
						                              , Int32.Parse(ddlUser.SelectedValue)
						                              , ddlUser.SelectedItem.Text
						                              , 2
						                              , "钱包"
													  , (DataTable)this.ViewState["data"]);
						//会话询问是否打印
						if (swq.InputBillAfterAskPrint)
						{
							// The return target is StuBill.aspx with the current query minus
							// studentid, and it is handed to ReportServer1 together with the new
							// bill ID.
							QueryString url = new QueryString(Request.Url.Query);
							url.Remove("studentid");
							string funcName = "StuBill.aspx" + url.PingQuery();

							ReportServer1.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), billId, "退货单", funcName);
						}
						else
						{
							swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"] + "&module=" + ( int )ModuleType);
						}
					}
					//执行更新
					else
					{
						//执行更新收费记录

						bool isSuccess = Kernel.BillManager.UpdateBillTran(false
							, tbxDateAndTime.Text
							, ( decimal )this.ViewState["total"]
							, swq.Tools.GetDecimal(tbxDiscount.Text)
							, decimal.Parse(tbxPayed.Text)
							, decimal.Parse(tbxPayed.Text)
							, Decimal.Zero
							, 2
							, "钱包"
							, tbxRemark.Text
							, Int32.Parse(ddlPostSchool.SelectedValue)
							, ddlPostSchool.SelectedItem.Text
							, Int32.Parse(ddlUser.SelectedValue)
							, ddlUser.SelectedItem.Text
							, long.Parse(Request.QueryString["BillID"])
							, (DataTable)this.ViewState["data"]);

						// The student name is read back from the Bill table for the log text. The
						// <员工> and <日期> markers are kept as written.
						string studentName = db.GetValue("Bill", "StudentName", "BillID", long.Parse(Request.QueryString["BillID"])).ToString();
						string remark = String.Format("<员工>于<日期>编辑了{0}号退货单，隶属于学员{1}。", Request.QueryString["BillID"], studentName);
						swq.Web.InsertSysLog(remark, true, UserEvent.Update);

						swq.Web.Goto();
					}
				}
			}
		}

		protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Rate = whole part + tenths/10. Picking 10 resets the tenths to 0, so 10 never
			// combines with tenths. A rate of 8 plus tenths 5 gives 8.5, meaning 85% is paid: for
			// a total of 200 the discount is −(200 × (1 − 0.85)) = −30. The discount is rounded to
			// whole units, and the paid amount uses that rounded value.
			if (ddlDiscount.SelectedValue == "10" && ddlDiscountDecimal.SelectedValue != "0") ddlDiscountDecimal.SelectedValue = "0";
			//为合计总价
			if (this.ViewState["total"] is decimal)
			{
				decimal rate = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue)/10;
				decimal discount = -(( decimal )this.ViewState["total"]*(1 - rate*0.1m));
				tbxDiscount.Text = discount.ToString("f0");

				autoScaleFav();
				tbxPayed.Text = (( decimal )this.ViewState["total"] + decimal.Parse(discount.ToString("f0"))).ToString("f2");
			}
		}

		protected void tbxDiscount_TextChanged(object sender, EventArgs e)
		{
			if (this.ViewState["total"] is decimal)
			{
				// A typed discount is added to the cached total, so a reduction must be entered as
				// a negative number. It is then spread over the rows.
				tbxPayed.Text = (( decimal )this.ViewState["total"] + swq.Tools.GetDecimal(tbxDiscount.Text)).ToString("f2");

				autoScaleFav();
			}
		}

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

		/// <summary>
		/// 缩放可优惠金额
		/// </summary>
		private void autoScaleFav()
		{
			// The ratio is |discount| / original total. Every row but the last gets its share
			// rounded to a whole number, and the last row takes the remainder, so the row
			// discounts add up exactly to the header discount. For a discount of −25 over rows 100
			// and 200: ratio 1/12, the first row gets round(−8.33) = −8, and the last gets −17.
			// With an original total of 0, the whole discount lands on the last row. The rows are
			// changed inside the view-state table, so later posts carry them.
			if (this.ViewState["data"] is DataTable)
			{
				DataTable bill = ( DataTable )this.ViewState["data"];

				decimal orignPrice = swq.Tools.GetDecimal(tbxTotalPay.Text); //原价
				decimal discount = swq.Tools.GetDecimal(tbxDiscount.Text); //优惠
				decimal discratio = orignPrice == 0 ? 0 : Math.Abs(discount)/orignPrice; //减价比例

				decimal cdiscount = discount;
				for (int i = 0; i < bill.Rows.Count; i++)
				{
					if (i < bill.Rows.Count - 1)
					{
						decimal orignUnitPrice = ( decimal )bill.Rows[i]["UnitPrice"]*( decimal )bill.Rows[i]["Amount"];
						decimal unitPrice = orignUnitPrice*(-discratio); //其减价金额
						int discountUnitPrice = (int)Math.Round(unitPrice, 0);
						bill.Rows[i]["TotalPrice"] = (orignUnitPrice + (decimal)discountUnitPrice);
						bill.Rows[i]["Discount"] = discountUnitPrice;

						cdiscount -= discountUnitPrice;
					}
					else
					{
						decimal orignUnitPrice = ( decimal )bill.Rows[i]["UnitPrice"]*( decimal )bill.Rows[i]["Amount"];
						bill.Rows[i]["TotalPrice"] = orignUnitPrice + cdiscount;
						bill.Rows[i]["Discount"] = cdiscount;
					}
				}

				GridView1.DataSource = bill;
				GridView1.DataBind();
			}
		}
	}
}
