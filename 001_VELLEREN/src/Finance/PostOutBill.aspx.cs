/*
 * Builds a new student consumption bill or edits an existing one. Line items live in a DataTable
 * kept in ViewState["data"], and the grid events change that table in place. Each grid event then
 * sets EditIndex and calls Bind, which rebinds the grid and works out the gross, discount and paid
 * boxes from the rows. A whole-bill discount, picked from the dropdowns or typed in, is spread
 * back over the rows by autoScaleFav. btnPost_Click checks the form, then inserts a bill or
 * updates the one named by the BillID query value.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public class PostOutBill : autoUserInfo
    {

        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected GridView GridView1;
        protected TextBox tbxBillID;
        protected CheckBox cbxAutoID;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxTotalPay;
        protected TextBox tbxFavourable;
        protected DropDownList ddlDiscount;
        protected DropDownList ddlDiscountDecimal;
        protected TextBox tbxPayed;
        protected TextBox tbxRemark;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;
        protected HyperLink hlkPayment;
        protected void Page_Load(object sender, System.EventArgs e)
        {

            // Both permission checks run on every request, postbacks included, before any data is
            // read.
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_学员消费管理);
            // When swq.CustomID is false the auto-ID checkbox is locked in its initial state.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
            }

            // Data loads only on the first request. On postbacks the rows come back from
            // ViewState, and reloading here would overwrite the user's grid edits.
            if (!IsPostBack)
            {
                ViewState["data"] = ItemData();
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);

                ddlPostSchool.DataBind();
                ddlUser.DataBind();
                hlkPayment.NavigateUrl = string.Format("StuPayment.aspx?StudentID={0}", Request.QueryString["StudentID"]);

                if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    // The suggested ID is one above what GetMaxBillID returns. The second argument
                    // is the yyyyMMdd date followed by six zeros, a 14-digit number, which is the
                    // length btnPost_Click requires.
                    tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1).ToString();

                    // New bills take their items from the StudentID and BillItemID query values.
                    // StudentID must be present and numeric, or int.Parse throws.
                    DataTable dataTable = db.Bill.GetBillItems(int.Parse(Request.QueryString["StudentID"]), Request.QueryString["BillItemID"]);
                    ViewState["data"] = dataTable;
                    Bind();
                }
                else
                {
                    DataTable bill = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));
                    ViewState["data"] = db.Bill.GetBillItems(long.Parse(Request.QueryString["BillID"]));
                    Bind();

                    tbxBillID.Text = bill.Rows[0]["BillID"].ToString();
                    // A null stored date falls back to the current time.
                    tbxDateAndTime.Text = bill.Rows[0]["DateAndTime"] == Convert.DBNull ? cDateTime.Now.ToString() : bill.Rows[0]["DateAndTime"].ToString();
                    tbxFavourable.Text = string.Format("{0:f2}", bill.Rows[0]["Discount"]);
                    tbxPayed.Text = string.Format("{0:f2}", bill.Rows[0]["Payed"]);
                    tbxRemark.Text = bill.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, bill.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlUser, bill.Rows[0]["UserID"], HistoryKeys.UserID);
                    // Only the button text changes here. btnPost_Click chooses update over insert
                    // by the BillID query value, not by this text.
                    btnPost.Text = "更新";
                }
            }
        }

        /// <summary>
        /// 设置编辑行
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// 更改记录
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            TextBox unitPrice = (TextBox)row.FindControl("tbxUnitPrice");
            TextBox amount = (TextBox)row.FindControl("tbxAmount");
            TextBox favorable = (TextBox)row.FindControl("tbxFavorable");
            // The grid row index is used directly as the table row index, which holds because Bind
            // binds this table as the grid source in its row order.
            if (ViewState["data"] is DataTable)
            {
                DataTable dataTable = (DataTable)ViewState["data"];
                dataTable.Rows[e.RowIndex]["UnitPrice"] = unitPrice.Text;
                dataTable.Rows[e.RowIndex]["Amount"] = amount.Text;
                dataTable.Rows[e.RowIndex]["Discount"] = swq.Tools.GetDecimal(favorable.Text);
                // TotalPrice is the gross plus the item discount, which is negative or zero,
                // formatted with two decimals. Amount must parse as a number, otherwise this
                // throws.
                dataTable.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(unitPrice.Text) * decimal.Parse(amount.Text) + swq.Tools.GetDecimal(favorable.Text)).ToString("f2");
            }


            // Bind re-sums the row discounts into tbxFavourable, so a discount typed earlier is
            // replaced by the per-row total after this edit.
            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// 取消更改
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable dataTable = (DataTable)ViewState["data"];
                // The row is removed from the table in ViewState. Resetting EditIndex afterwards
                // stops the grid from pointing at a shifted or missing row.
                dataTable.Rows.RemoveAt(e.RowIndex);
            }

            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// Recomputes the totals from the line items: the gross goes into ViewState["total"], the
        /// discounts are summed from each row's Discount, and the paid amount is gross plus
        /// discount, because discounts are negative. The discount dropdown is reset, since any
        /// earlier discount has been overwritten by the per-row sum.
        /// </summary>
        private void Bind()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable dataTable = (DataTable)ViewState["data"];
                GridView1.DataSource = dataTable;
                GridView1.DataBind();
                decimal totalPay = 0;
                decimal fav=0;
                foreach (DataRow item in dataTable.Rows)
                {
                    // The casts require UnitPrice and Amount to be decimal in the table.
                    // A DBNull value in either column would throw here.
                    totalPay += (decimal)item["UnitPrice"] * (decimal)item["Amount"];
                    fav+=(decimal)item["Discount"];
                }

                // The handlers and btnPost_Click read this gross with a cast. The discount
                // handlers skip their work until Bind has stored it.
                ViewState["total"] = totalPay;
                tbxTotalPay.Text = totalPay.ToString("f2");
                // Example: gross 500 with row discounts adding up to -50 gives paid 450.00.
                tbxPayed.Text = (totalPay + fav).ToString("f2");
                tbxFavourable.Text = fav.ToString("f2");
                ddlDiscount.SelectedIndex = 0;
            }
        }

        protected void btnPost_Click(object sender, System.EventArgs e)
        {

            Message mes = new Message();

            DataTable dataTable = (DataTable)ViewState["data"];
            // The empty-items message appears only when a table exists and has no rows. A missing
            // table adds no message here.
            if (dataTable != null && dataTable.Rows.Count == 0)
            {
                mes.Add("请先增加产品。");
            }

            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                mes.Add(Rs.Messages.请选择校区);
            }

            if (ddlUser.SelectedValue == "0")
            {
                mes.Add(Rs.Messages.请选择录入员);
            }


            if (tbxDateAndTime.Text.Trim() == "")
            {
                mes.Add(Rs.Messages.请输入日期);
            }

            // Only the length is checked. With cbxAutoID unchecked the text is later passed to
            // long.Parse, so non-digits would throw there.
            if (tbxBillID.Text.Length != 14)
            {
                mes.Add("单号位数不正确。");
            }

            if (mes.CallValidate())
            {
                if (ViewState["data"] is DataTable)
                {
                    if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                    {
                        VerifyPost();
                        // With auto ID on, the number is worked out again at save time with the
                        // same expression as Page_Load, so bills saved since the page loaded are
                        // counted.
                        long billID = 
                            db.Bill.InsertBillTran(
                            false, 
                            cbxAutoID.Checked?db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1:long.Parse(tbxBillID.Text), int.Parse(Request.QueryString["StudentID"]), GetNowDateTime(tbxDateAndTime.Text), 
                            (decimal)ViewState["total"], swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text), tbxRemark.Text, int.Parse(ddlPostSchool.SelectedValue), 
                            ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, false, "", 
                            (DataTable)ViewState["data"]);

                        // After an insert the page either offers to print the new bill, using the
                        // returned billID, or goes to the student's bill list.
                        if (swq.InputBillAfterAskPrint)
                        {
                            swq.JScript.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(),billID);
                        }
                        else
                        {
                            swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"]);
                        }
                    }
                    else
                    {
                        // The update passes the date text as typed, while the insert path runs it
                        // through GetNowDateTime first.
                        bool result = 
                            db.Bill.UpdateBillTran(
                            false, 
                            tbxDateAndTime.Text, 
                            (decimal)ViewState["total"], swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text), 
                            tbxRemark.Text, 
                            int.Parse(ddlPostSchool.SelectedValue), 
                            ddlPostSchool.SelectedItem.Text, 
                            int.Parse(ddlUser.SelectedValue), 
                            ddlUser.SelectedItem.Text, 
                            long.Parse(Request.QueryString["BillID"]), 
                            (DataTable)ViewState["data"]);

                        swq.Web.Goto();
                    }
                }
            }
        }

        protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the whole part is 10 the tenths are forced to 0, so the rate never goes above
            // 10. A rate above 10 would give a positive favourable amount.
            if (ddlDiscount.SelectedValue == "10" && ddlDiscountDecimal.SelectedValue != "0") ddlDiscountDecimal.SelectedValue = "0";
            if (ViewState["total"] is decimal)
            {
                // Example: selections 8 and 5 give 8.5. With a gross of 200 the favourable amount
                // is -(200 × (1 − 0.85)) = -30.
                decimal Discount = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue) / 10;
                decimal Favourable = -((decimal)ViewState["total"] * (1 - Discount * 0.1m));
                tbxFavourable.Text = Favourable.ToString("f0");
                // This must run after tbxFavourable is set, because autoScaleFav reads its
                // discount from that box.
                autoScaleFav();
                tbxPayed.Text = ((decimal)ViewState["total"] + decimal.Parse(Favourable.ToString("f0"))).ToString("f2");
            }
        }
        protected void tbxFavourable_TextChanged(object sender, System.EventArgs e)
        {
            if (ViewState["total"] is decimal)
            {
                // The typed value is added to the gross, so it must be negative to lower the paid
                // amount.
                tbxPayed.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxFavourable.Text)).ToString("f2");
                autoScaleFav();
            }
        }

        /// <summary>
        /// The column types here must match the casts in Bind and autoScaleFav, which are decimal
        /// UnitPrice, Discount and Amount.
        /// </summary>
        private DataTable ItemData()
        {
            // The BillItemID and BillID columns are integer keys. TotalPrice is decimal as well,
            // and the grid handlers write it.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("BillItemID", Type.GetType("System.Int32"));
            dataTable.Columns.Add("ProductType", Type.GetType("System.Int32"));
            dataTable.Columns.Add("ProductID", Type.GetType("System.Int32"));
            dataTable.Columns.Add("ProductName", Type.GetType("System.String"));
            dataTable.Columns.Add("BillID", Type.GetType("System.Int64"));
            dataTable.Columns.Add("UnitID", Type.GetType("System.Int32"));
            dataTable.Columns.Add("UnitName", Type.GetType("System.String"));
            dataTable.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
            dataTable.Columns.Add("Discount", Type.GetType("System.Decimal"));
            dataTable.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            dataTable.Columns.Add("Amount", Type.GetType("System.Decimal"));
            dataTable.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
            dataTable.Columns.Add("StoreroomName", Type.GetType("System.String"));
            return dataTable;
        }
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
            {
                // With auto ID on, the typed bill number is ignored at save time, so the box is
                // disabled.
                tbxBillID.Enabled = false;
            }
            else
            {
                tbxBillID.Enabled = true;
            }
        }
        /// <summary>
        /// Spreads the bill-level discount over the rows in proportion to each row's gross,
        /// rounding every row but the last to whole units. Example: gross 300 and discount -30 give
        /// a scale of 0.1. Rows of 100 and 200 then get -10 and -20, the remainder. The grid is
        /// rebound, but the total boxes are left as they are.
        /// </summary>
        void autoScaleFav()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable dataTable =(DataTable)ViewState["data"];
                decimal total = swq.Tools.GetDecimal(tbxTotalPay.Text);
                decimal fav =swq.Tools.GetDecimal( tbxFavourable.Text);
                decimal scale = total == 0 ? 0 : Math.Abs(fav ) /total;
                decimal favTotal = fav;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (i < dataTable.Rows.Count - 1)
                    {

                        decimal itemTotal = (decimal)dataTable.Rows[i]["UnitPrice"] * (decimal)dataTable.Rows[i]["Amount"];
                        decimal itemFavRaw = itemTotal* - scale;
                        // Math.Round on a decimal rounds halves to even, so -2.5 becomes -2 and
                        // -3.5 becomes -4.
                        int itemFav = (int)Math.Round(itemFavRaw, 0);
                        dataTable.Rows[i]["TotalPrice"] = itemTotal+itemFav;
                        dataTable.Rows[i]["Discount"] = itemFav;
                        favTotal -= itemFav;
                    }
                    else
                    {
                        // The last row takes whatever discount is left after rounding, so the row
                        // discounts add up to exactly the entered amount.
                        decimal itemTotal = (decimal)dataTable.Rows[i]["UnitPrice"] * (decimal)dataTable.Rows[i]["Amount"];
                        dataTable.Rows[i]["TotalPrice"] = itemTotal + favTotal;
                        dataTable.Rows[i]["Discount"] = favTotal;
                    }
                }
                GridView1.DataSource = dataTable;
                GridView1.DataBind();
            }
        }
    }
}
