/*
 * Page for entering or editing a student's return bill. Its line items live in a DataTable kept in
 * ViewState["data"], and the sum of unit price times amount lives in ViewState["total"]. Every
 * edit, whether from the Repeater commands, the GridView events, the discount dropdowns or the
 * favourable textbox, changes that table and then calls Bind or autoScaleFav to redraw it and
 * recompute the totals. A request without BillID starts a new bill from the student's items, while
 * a request with BillID loads an existing bill. btnPost_Click validates the inputs and then sends
 * the header fields and the item table to InsertBillTran or UpdateBillTran.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Mobile.Register
{
    /// <summary>
    /// 学员退货办理
    /// </summary>
    public partial class PostOutBill : m.autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission group check runs on every request, postbacks included, before
            // anything else is loaded.
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            // When custom IDs are disabled the user cannot switch off automatic bill numbering.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
            }
            if (!IsPostBack)
            {

                // Seeds ViewState with the empty item schema; both branches below replace it with
                // rows loaded from the database.
                ViewState["data"] = ItemData();
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();
                hlkPayment.NavigateUrl = string.Format("StuPayment.aspx?StudentID={0}", Request.QueryString["StudentID"]);
                if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                {
                    CallPurview(Purviews.客服_前台文员_学员退货办理);
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    // The proposed number is the largest bill ID for today plus one. The first
                    // argument is today as an eight-digit yyyyMMdd number and the second is those
                    // digits followed by six zeros, a 14-digit value that matches the length check
                    // in btnPost_Click.
                    tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), (long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000"))) + 1).ToString();

                    // BillItemID is passed straight from the query string, so it selects which of
                    // the student's items become return lines.
                    DataTable itemsData = db.Bill.GetBillItems(int.Parse(Request.QueryString["StudentID"]), Request.QueryString["BillItemID"]);
                    ViewState["data"] = itemsData;
                    Bind();
                }
                else
                {

                    DataTable data = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));
                    // The edit permission check is based on the bill's owner, its school and its
                    // insert time.
                    CallPurview((int)data.Rows[0]["UserID"], (int)data.Rows[0]["PostSchoolID"], (DateTime)data.Rows[0]["InsertTime"]);
                    int printCount = (int)data.Rows[0]["PrintCount"];

                    // Bills printed at least once are refused for editing.
                    if (printCount > 0)
                    {
                        Message.Show("已打印的退货单无法编辑。", MessageMode.Redirect, true);
                    }
                    ViewState["data"] = db.Bill.GetBillItems(long.Parse(Request.QueryString["BillID"]));

                    Bind();
                    tbxBillID.Text = data.Rows[0]["BillID"].ToString();
                    // When the stored DateAndTime is null, the current time is shown instead.
                    tbxDateAndTime.Text = (DBNull.Value == data.Rows[0]["DateAndTime"]) ? cDateTime.Now.ToString() : data.Rows[0]["DateAndTime"].ToString();
                    tbxFavourable.Text = string.Format("{0:f2}", data.Rows[0]["Discount"]);
                    tbxPayed.Text = string.Format("{0:f2}", data.Rows[0]["Payed"]);
                    tbxRemark.Text = data.Rows[0]["Remark"].ToString();

                    swq.Web.Selected(ddlPostSchool, data.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlUser, data.Rows[0]["UserID"], HistoryKeys.UserID);
                    btnPost.Text = "更新";
                }
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The edited values are read from the GridView row and written into the ViewState
            // table at the same index, so row order in the grid must match row order in the table.
            GridViewRow row = GridView1.Rows[e.RowIndex];
            TextBox unitprice = (TextBox)row.FindControl("tbxUnitPrice");
            TextBox amount = (TextBox)row.FindControl("tbxAmount");
            TextBox fav = (TextBox)row.FindControl("tbxFavorable");

            if (ViewState["data"] is DataTable)
            {
                DataTable data = (DataTable)ViewState["data"];//更改为退货单元信息

                data.Rows[e.RowIndex]["UnitPrice"] = unitprice.Text;
                data.Rows[e.RowIndex]["Amount"] = amount.Text;
                data.Rows[e.RowIndex]["Discount"] = swq.Tools.GetDecimal(fav.Text);
                // TotalPrice adds the discount rather than subtracting it, so a negative discount
                // lowers the line total: price 50, amount 2, discount -10 gives 90.00.
                data.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(unitprice.Text) * decimal.Parse(amount.Text) + swq.Tools.GetDecimal(fav.Text)).ToString("f2");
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
            if (ViewState["data"] is DataTable)
            {
                DataTable data = (DataTable)ViewState["data"];//更改为退货单元信息
                // Removing the row also removes it from the totals that Bind recomputes next.
                data.Rows.RemoveAt(e.RowIndex);
            }
            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// Rebinds the Repeater and recomputes the header figures from the item rows, then resets
        /// the discount dropdown to its first entry. For example, rows of 100 × 2 with discount -20
        /// and 50 × 1 with discount 0 give a total of 250.00, a favourable amount of -20.00 and a
        /// paid amount of 230.00.
        /// </summary>
        private void Bind()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable data = (DataTable)ViewState["data"];//更改为退货单元信息
                repBlock.DataSource = data;
                repBlock.DataBind();

                decimal decTotal = 0;
                decimal decFav = 0;
                foreach (DataRow dr in data.Rows)
                {
                    decTotal += (decimal)dr["UnitPrice"] * (decimal)dr["Amount"];
                    decFav += (decimal)dr["Discount"];
                }
                // This stored total is the base for the dropdown discount, the favourable textbox
                // and the saved bill amount.
                ViewState["total"] = decTotal;

                tbxTotalPay.Text = decTotal.ToString("f2");
                tbxPayed.Text = (decTotal + decFav).ToString("f2");
                tbxFavourable.Text = (decFav).ToString("f2");
                ddlDiscount.SelectedIndex = 0;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            DataTable data = (DataTable)ViewState["data"];
            // The item check fires only for a table that exists but is empty; each failed check
            // adds its own message before CallValidate decides.
            if (data != null && data.Rows.Count == 0)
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
            if (tbxBillID.Text.Length != 14)
            {
                msg.Add(@"单号位数不正确。");
            }
            if (msg.CallValidate())
            {
                if (ViewState["data"] is DataTable)
                {

                    if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                    {
                        VerifyPost();
                        long output = db.Bill.InsertBillTran(
                            false,
                            cbxAutoID.Checked ? (db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), (long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000"))) + 1) : long.Parse(tbxBillID.Text),
                            int.Parse(Request.QueryString["StudentID"]),
                            GetNowDateTime(tbxDateAndTime.Text),
                            (decimal)ViewState["total"],
                            swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text),
                            tbxRemark.Text,
                            int.Parse(ddlPostSchool.SelectedValue),
                            ddlPostSchool.SelectedItem.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            false,
                            "",
                            (DataTable)ViewState["data"]
                            );

                        // The returned bill ID is used to offer printing when that setting is on;
                        // otherwise the page goes back to the student's bill list.
                        if (swq.InputBillAfterAskPrint)
                        {
                            ReportServer1.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), output, "退货单");
                        }
                        else
                        {
                            swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"]);
                        }
                    }
                    else
                    {
                        bool blnSuccess = db.Bill.UpdateBillTran(
                            false,
                            tbxDateAndTime.Text,
                            (decimal)ViewState["total"],
                            swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text),
                            tbxRemark.Text,
                            int.Parse(ddlPostSchool.SelectedValue),
                            ddlPostSchool.SelectedItem.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            long.Parse(Request.QueryString["BillID"]),
                            (DataTable)ViewState["data"]
                            );

                        // The student name is read back from the saved bill so that the log entry
                        // can name it.
                        string studentName = db.GetValue("Bill", "StudentName", "BillID", long.Parse(Request.QueryString["BillID"])).ToString();
                        string strLog = string.Format("<员工>于<日期>编辑了{0}号退货单，隶属于学员{1}。", Request.QueryString["BillID"], studentName);
                        swq.Web.InsertSysLog(strLog, true, UserEvent.Update);
                        swq.Web.Goto();
                    }
                }
            }
        }

        protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing 10 forces the decimal part to 0, which keeps the rate at or below 10 and so
            // keeps the favourable amount at or below zero.
            if (ddlDiscount.SelectedValue == "10" && ddlDiscountDecimal.SelectedValue != "0")
                ddlDiscountDecimal.SelectedValue = "0";

            if (ViewState["total"] is decimal)
            {

                // The whole and decimal dropdowns combine into one rate; 8 and 5 give 8.5. With a
                // total of 200, the favourable amount is -(200 × (1 - 0.85)) = -30, shown rounded
                // to whole units, and the paid amount is 200 + (-30) = 170.00.
                decimal decDiscount = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue) / 10;
                decimal decFav = -((decimal)ViewState["total"] * (1 - decDiscount * (decimal)0.1));
                tbxFavourable.Text = decFav.ToString("f0");
                // The new favourable amount is then spread across the item rows before the paid
                // amount is recomputed.
                autoScaleFav();
                tbxPayed.Text = ((decimal)ViewState["total"] + decimal.Parse(decFav.ToString("f0"))).ToString("f2");
            }
        }

        protected void tbxFavourable_TextChanged(object sender, EventArgs e)
        {
            if (ViewState["total"] is decimal)
            {
                // The paid amount is the stored total plus the typed favourable amount, which is
                // usually negative.
                tbxPayed.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxFavourable.Text)).ToString("f2");
                autoScaleFav();
            }
        }



        /// <summary>
        /// 定义产品单元信息
        /// </summary>
        private DataTable ItemData()
        {
            // Defines the 13-column schema that the item rows use, with decimal prices, amounts,
            // discounts and totals.
            DataTable data = new DataTable();

            data.Columns.Add("BillItemID", System.Type.GetType("System.Int32"));
            data.Columns.Add("ProductType", System.Type.GetType("System.Int32"));
            data.Columns.Add("ProductID", System.Type.GetType("System.Int32"));
            data.Columns.Add("ProductName", System.Type.GetType("System.String"));
            data.Columns.Add("BillID", System.Type.GetType("System.Int64"));
            data.Columns.Add("UnitID", System.Type.GetType("System.Int32"));
            data.Columns.Add("UnitName", System.Type.GetType("System.String"));
            data.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            data.Columns.Add("Discount", System.Type.GetType("System.Decimal"));
            data.Columns.Add("TotalPrice", System.Type.GetType("System.Decimal"));
            data.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
            data.Columns.Add("StoCommodityID", System.Type.GetType("System.Int32"));
            data.Columns.Add("StoreroomName", System.Type.GetType("System.String"));
            return data;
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
        /// Spreads the favourable amount over the items in proportion to each row's price times
        /// amount. Every row except the last gets a whole-number share, and the last row takes
        /// whatever remains, so the row discounts always sum exactly to the favourable amount. For
        /// example, three rows of 100 with a favourable amount of -50 give -17, -17 and then -16. A
        /// zero total gives a zero scale, and an empty table changes nothing.
        /// </summary>
        private void autoScaleFav()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable data = (DataTable)ViewState["data"];
                decimal total = swq.Tools.GetDecimal(tbxTotalPay.Text);
                decimal fav = swq.Tools.GetDecimal(tbxFavourable.Text);
                // The scale uses the absolute value, and the per-row share is negated, so every
                // row before the last gets a discount of zero or less.
                decimal v_scale = (total == 0) ? 0 : Math.Abs(fav) / total;
                decimal faved = fav;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    if (i < data.Rows.Count - 1)
                    {
                        decimal rowTotal = (decimal)data.Rows[i]["UnitPrice"] * (decimal)data.Rows[i]["Amount"];
                        decimal rowfav = rowTotal * -v_scale;
                        int intfav = (int)Math.Round(rowfav, 0);
                        data.Rows[i]["TotalPrice"] = (rowTotal + intfav);
                        data.Rows[i]["Discount"] = intfav;
                        faved -= intfav;
                    }
                    else
                    {
                        decimal rowTotal = (decimal)data.Rows[i]["UnitPrice"] * (decimal)data.Rows[i]["Amount"];
                        data.Rows[i]["TotalPrice"] = (rowTotal + faved);
                        data.Rows[i]["Discount"] = faved;
                    }
                }
                // The result is bound to GridView1, not to the Repeater that Bind uses.
                GridView1.DataSource = data;
                GridView1.DataBind();
            }
        }

        #region 手机菜单操作方式
        /// <summary>
        /// Index of the Repeater item currently in edit mode, kept in ViewState; -1, also the
        /// default when unset, means no item is being edited.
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


        #endregion
        /// <summary>
        /// Each command updates the edit index or the item table, and the final Bind rebinds the
        /// Repeater so that ItemDataBound can show the right panel for each item.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {

            if (e.CommandName == "Edit")
            {
                id = e.Item.ItemIndex;

            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                TextBox unitprice = (TextBox)e.Item.FindControl("tbxUnitPrice");
                TextBox amount = (TextBox)e.Item.FindControl("tbxAmount");
                TextBox fav = (TextBox)e.Item.FindControl("tbxFavorable");
                if (ViewState["data"] is DataTable)
                {
                    DataTable data = (DataTable)ViewState["data"];//更改为退货单元信息

                    // As in the GridView update, the row index is taken from the Repeater item,
                    // and the total is the unit price times the amount plus the discount.
                    data.Rows[e.Item.ItemIndex]["UnitPrice"] = unitprice.Text;
                    data.Rows[e.Item.ItemIndex]["Amount"] = amount.Text;
                    data.Rows[e.Item.ItemIndex]["Discount"] = swq.Tools.GetDecimal(fav.Text);
                    data.Rows[e.Item.ItemIndex]["TotalPrice"] = (Convert.ToDecimal(unitprice.Text) * decimal.Parse(amount.Text) + swq.Tools.GetDecimal(fav.Text)).ToString("f2");
                }
                id = -1;
            }
            else if (e.CommandName == "Delete")
            {
                if (ViewState["data"] is DataTable)
                {
                    DataTable data = (DataTable)ViewState["data"];//更改为退货单元信息
                    data.Rows.RemoveAt(e.Item.ItemIndex);
                }
                id = -1;
            }
            this.Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem)))
            {
                // Only the item whose index equals id shows its edit panel; every other item shows
                // its read-only panel.
                if (id != e.Item.ItemIndex)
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
