/*
 * Code-behind for a web form that enters a new student bill or edits an existing one, and the
 * BillID query value decides which. The bill's line items live in a DataTable kept in ViewState
 * under "data". Every row edit, delete or discount change alters that table and then rebinds. Bind
 * recomputes the gross total (kept in ViewState "total"), the favourable amount and the payed
 * amount from the rows. Discounts are negative amounts added to prices, and autoScaleFav spreads a
 * bill-level favourable amount across the rows. Posting checks the header fields, then inserts or
 * updates the bill together with the item table.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Finance
{
    public partial class PostOutBill : m.autoUserInfo
    {
        #region Web 窗体设计器生成的代码
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
        protected GridView GridView1;
        protected Repeater repBlock;
        protected TextBox tbxBillID;
        protected Label Label3;
        protected CheckBox cbxAutoID;
        protected TextBox tbxDateAndTime;
        /// <summary>
        /// Shows the gross sum of unit price times amount over the rows; tbxPayed holds that sum
        /// plus tbxFavourable, so a favourable of -30 on 300 gives 270.00.
        /// </summary>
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

        #endregion

        /// <summary>
        /// Checks the finance permission group on every request. On the first request only, it
        /// seeds ViewState with an empty item table and fills the school and user lists. It then
        /// either prepares a new bill or loads an existing one.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.caiwu;

            // Runs on postbacks as well as the first request, so the auto-number box stays
            // disabled throughout when CustomID is off.
            if (swq.CustomID == false) //如果没有 激活自动编号功能
            {
                cbxAutoID.Enabled = false;
            }

            if (!IsPostBack)
            {
                // Empty table with the column schema that Bind expects; both branches below
                // replace it.
                this.ViewState["data"] = ItemData();

                // Fill adds a please-choose entry to each list; btnPost_Click treats a selected
                // value of "0" as no choice.
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();

                hlkPayment.NavigateUrl = string.Format("StuPayment.aspx?StudentID={0}", Request.QueryString["StudentID"]);

                //                      新增
                //===========================================================
                if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    // The date as yyyyMMdd is used both as an int and, with six zeros appended, as
                    // a 14-digit number. The suggested ID is the result plus one, and
                    // btnPost_Click requires exactly 14 digits.
                    string nowTimeOfDay = cDateTime.Now.ToString("yyyyMMdd");
                    tbxBillID.Text = (db.Bill.GetMaxBillID(int.Parse(nowTimeOfDay), long.Parse(nowTimeOfDay + "000000")) + 1).ToString();

                    // The items to bill come from the student and from the BillItemID query value,
                    // which is passed on as a string.
                    DataTable dt = db.Bill.GetBillItems(
                        int.Parse(Request.QueryString["StudentID"]),
                        Request.QueryString["BillItemID"]);
                    this.ViewState["data"] = dt;

                    Bind();
                }
                //                      编辑
                //===========================================================
                else
                {
                    // Edit mode reads the bill header. Row 0 must exist because its user, school
                    // and insert time go to CallPurview before anything else runs.
                    DataTable dt = db.Bill.GetBill(long.Parse(Request.QueryString["BillID"]));

                    CallPurview((int)dt.Rows[0]["UserID"], (int)dt.Rows[0]["PostSchoolID"], (DateTime)dt.Rows[0]["InsertTime"]);

                    // 绑定 repBlock
                    this.ViewState["data"] = db.Bill.GetBillItems(long.Parse(Request.QueryString["BillID"]));
                    // Bind fills tbxFavourable and tbxPayed from the item sums. The header values
                    // set just below overwrite them, so the stored discount and payed amounts win
                    // over the recomputed ones.
                    Bind();

                    tbxBillID.Text = dt.Rows[0]["BillID"].ToString();
                    tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"] == DBNull.Value ? cDateTime.Now.ToString() : dt.Rows[0]["DateAndTime"].ToString();
                    tbxFavourable.Text = string.Format("{0:f2}", dt.Rows[0]["Discount"]);
                    tbxPayed.Text = string.Format("{0:f2}", dt.Rows[0]["Payed"]);
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();

                    swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    // The text alone changes; btnPost_Click tells insert from update by the BillID
                    // query value, not by this label.
                    btnPost.Text = "更新";
                }
            }
        }

        /// <summary>
        /// The GridView handlers change only the edit index or the ViewState table and then call
        /// Bind, which rebinds repBlock and the totals; GridView1 itself is bound only in
        /// autoScaleFav.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            //启动编辑时gridview将其中的label转换为editbox
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// Text values go straight into decimal columns, so the DataTable converts them and throws
        /// on text it cannot convert. The row total is unit price times amount plus the row
        /// discount: 12.50 × 2 + (-5) = 20.00.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow grv = GridView1.Rows[e.RowIndex];

            TextBox tbxUnitPrice = (TextBox)grv.FindControl("tbxUnitPrice");//编辑中第4列（单价）
            TextBox tbxAmount = (TextBox)grv.FindControl("tbxAmount");//编辑中第6列（数目）
            TextBox tbxFavorable = (TextBox)grv.FindControl("tbxFavorable");//优惠

            if (this.ViewState["data"] is DataTable)
            {
                DataTable tb = (DataTable)this.ViewState["data"];
                tb.Rows[e.RowIndex]["UnitPrice"] = tbxUnitPrice.Text;
                tb.Rows[e.RowIndex]["Amount"] = tbxAmount.Text;
                tb.Rows[e.RowIndex]["Discount"] = swq.Tools.GetDecimal(tbxFavorable.Text);
                tb.Rows[e.RowIndex]["TotalPrice"] = (
                    (Convert.ToDecimal(tbxUnitPrice.Text) *
                        decimal.Parse(tbxAmount.Text)) +
                            swq.Tools.GetDecimal(tbxFavorable.Text)).ToString("f2");
            }

            // Clearing the edit index before Bind makes the updated row render read-only again.
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            //取消编辑时还原gridview显示模式
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            //从datatable中去掉此行并重新加载
            if (this.ViewState["data"] is DataTable)
            {
                DataTable tb = (DataTable)this.ViewState["data"];
                // The grid row index is used directly as the table row index.
                tb.Rows.RemoveAt(e.RowIndex);
            }

            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// Rebinds the repeater and recomputes from the table: total = Σ UnitPrice×Amount,
        /// favourable = Σ Discount, payed = total + favourable. Rows 10×3 with discount -2 and 5×2
        /// with 0 give total 40.00, favourable -2.00 and payed 38.00. The casts require these
        /// columns to hold decimals, not DBNull.
        /// </summary>
        private void Bind()
        {
            if (this.ViewState["data"] is DataTable)
            {
                DataTable dt = (DataTable)this.ViewState["data"];
                repBlock.DataSource = dt;
                repBlock.DataBind();

                decimal totalPayValue = 0;
                decimal initFavourableValue = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    totalPayValue += (decimal)dr["UnitPrice"] * (decimal)dr["Amount"];
                    initFavourableValue += (decimal)dr["Discount"];
                }
                // The discount handlers and posting read this gross total instead of parsing
                // tbxTotalPay.
                ViewState["total"] = totalPayValue;
                tbxTotalPay.Text = totalPayValue.ToString("f2");
                tbxPayed.Text = (totalPayValue + initFavourableValue).ToString("f2");
                tbxFavourable.Text = initFavourableValue.ToString("f2");
                // The rate list goes back to its first entry, because the favourable now comes
                // from the row discounts rather than from a chosen rate.
                ddlDiscount.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Collects every validation message first, then acts only if CallValidate reports no
        /// errors.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message m = new Message(true);
            DataTable dt1 = (DataTable)ViewState["data"];
            // A null table adds no message here; the is-DataTable check further down then skips
            // saving.
            if (dt1 != null && dt1.Rows.Count == 0)
            {
                m.Add("请先增加产品。");
            }
            if (ddlPostSchool.SelectedItem == null ||
                ddlPostSchool.SelectedItem.Value == "0")
            {
                m.Add(Rs.Messages.请选择校区);
            }
            if (ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }
            if (tbxDateAndTime.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入日期);
            }
            // Matches the 14 digits of the generated form: eight date digits plus six more.
            if (tbxBillID.Text.Length != 14)
            {
                m.Add("单号位数不正确。");
            }
            if (m.CallValidate()) //没有任何控件验证错误
            {
                if (this.ViewState["data"] is DataTable) //否则应该提示
                {
                    //                      新增
                    //===========================================================
                    if (string.IsNullOrEmpty(Request.QueryString["BillID"]))
                    {
                        this.VerifyPost();
                        // With auto-numbering checked, the ID is recomputed from the current date
                        // at post time and the text box is ignored; otherwise the typed value is
                        // parsed. The total comes from ViewState, while favourable and payed come
                        // from the text boxes, which the user may have edited.
                        long billID = db.Bill.InsertBillTran(
                            false,
                            cbxAutoID.Checked ? db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1 : long.Parse(tbxBillID.Text),
                            int.Parse(Request.QueryString["StudentID"]),
                            GetNowDateTime(tbxDateAndTime.Text),
                            (decimal)this.ViewState["total"],
                            swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text),
                            tbxRemark.Text,
                            int.Parse(ddlPostSchool.SelectedValue),
                            ddlPostSchool.SelectedItem.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            false,
                            "",
                            (DataTable)this.ViewState["data"]);
                        // Either offers to print the new bill with the default bill report or
                        // returns to the student's bill list.
                        if (swq.InputBillAfterAskPrint)
                        {
                            swq.JScript.InputBillAfterAskPrint(ReportClass.Bill_DefaultID(), billID);
                        }
                        else
                        {
                            swq.Web.Goto("StuBill.aspx?StudentID=" + Request.QueryString["StudentID"]);
                        }
                    }
                    //                      编辑
                    //===========================================================
                    else
                    {
                        // Update passes the date text as typed, unlike insert, which passes it
                        // through GetNowDateTime.
                        bool updated = db.Bill.UpdateBillTran(
                            false,
                            tbxDateAndTime.Text,
                            (decimal)this.ViewState["total"],
                            swq.Tools.GetDecimal(tbxFavourable.Text),
                            decimal.Parse(tbxPayed.Text),
                            tbxRemark.Text,
                            int.Parse(ddlPostSchool.SelectedValue),
                            ddlPostSchool.SelectedItem.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            long.Parse(Request.QueryString["BillID"]),
                            (DataTable)this.ViewState["data"]);

                        swq.Web.Goto(); //自动判断返回地址
                    }
                }
            }
        }

        /// <summary>
        /// The rate is a whole part plus tenths, counted in tenths of the price. For example, 8 and
        /// 5 make 8.5, so fav = -(200 × (1 − 0.85)) = -30. A whole part of 10 forces the tenths to
        /// 0, so 10 cannot combine with tenths. The favourable is rounded to whole units before
        /// payed is computed, and autoScaleFav then spreads it across the rows.
        /// </summary>
        protected void ddlDiscount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlDiscount.SelectedValue == "10" && ddlDiscountDecimal.SelectedValue != "0")
                ddlDiscountDecimal.SelectedValue = "0";
            if (ViewState["total"] is decimal)
            {
                decimal decDis = decimal.Parse(ddlDiscount.SelectedValue) + decimal.Parse(ddlDiscountDecimal.SelectedValue) / 10;
                decimal fav = -((decimal)ViewState["total"] * (1 - decDis * 0.1M));
                tbxFavourable.Text = fav.ToString("f0");
                autoScaleFav();
                tbxPayed.Text = ((decimal)ViewState["total"] + decimal.Parse(fav.ToString("f0"))).ToString("f2");
            }

        }

        /// <summary>
        /// A typed favourable sets payed to total plus that value, and the same value is spread
        /// over the rows.
        /// </summary>
        protected void tbxFavourable_TextChanged(object sender, EventArgs e)
        {
            if (ViewState["total"] is decimal)
            {
                tbxPayed.Text = ((decimal)ViewState["total"] + swq.Tools.GetDecimal(tbxFavourable.Text)).ToString("f2");
                autoScaleFav();
            }
        }

        /// <summary>
        /// Bind and autoScaleFav cast UnitPrice, Amount and Discount to decimal, so these columns
        /// must keep that type.
        /// </summary>
        private DataTable ItemData()
        {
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

        /// <summary>
        /// When checked, the ID is generated at post time, so the typed ID box is locked.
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

        /// <summary>
        /// Spreads the bill-level favourable over the rows in proportion to each row's gross price.
        /// Every row but the last gets its share rounded to a whole number, and the last row takes
        /// what is left, so the row discounts add up exactly to the favourable. Example: rows of
        /// 100 and 200 with favourable -30 give rate 0.1, so the first row gets -10 and the last
        /// gets -20. An empty table skips the loop.
        /// </summary>
        private void autoScaleFav()
        {
            if (this.ViewState["data"] is DataTable)
            {
                DataTable dt = (DataTable)this.ViewState["data"];
                decimal totalPrice = swq.Tools.GetDecimal(tbxTotalPay.Text);
                decimal favPrice = swq.Tools.GetDecimal(tbxFavourable.Text);
                // A zero total gives rate 0, which avoids dividing by zero and puts the whole
                // favourable on the last row.
                decimal benifit = totalPrice == 0 ? 0 : Math.Abs(favPrice) / totalPrice;
                decimal leftFav = favPrice;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i < dt.Rows.Count - 1)
                    {
                        decimal tp = (decimal)dt.Rows[i]["UnitPrice"] * (decimal)dt.Rows[i]["Amount"];
                        decimal fav = tp * -benifit;
                        // Math.Round without a mode rounds midpoints to even, so -2.5 becomes -2;
                        // the last row absorbs the difference.
                        int favInt = (int)(Math.Round(fav, 0));
                        dt.Rows[i]["TotalPrice"] = tp + favInt;
                        dt.Rows[i]["Discount"] = favInt;
                        leftFav -= favInt;
                    }
                    else
                    {
                        decimal tp = (decimal)dt.Rows[i]["UnitPrice"] * (decimal)dt.Rows[i]["Amount"];
                        dt.Rows[i]["TotalPrice"] = tp + leftFav;
                        dt.Rows[i]["Discount"] = leftFav;
                    }
                }
                // The rows are changed in place in the table held in ViewState and then shown in
                // GridView1.
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
        }
        #region repeater

        /// <summary>
        /// 编辑项的索引
        /// </summary>
        public int id
        {
            // -1 when unset means no repeater row is in edit mode.
            get { return Convert.ToInt32(ViewState["id"] ?? "-1"); }
            set { ViewState["id"] = value; }
        }

        /// <summary>
        /// Every command ends in Bind, which rebinds the repeater so ItemDataBound shows panels by
        /// id and the totals are recomputed.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            //启动编辑
            if (e.CommandName == "Edit")
            {
                id = e.Item.ItemIndex;
            }
            //cancel按钮点击
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            //update按钮点击
            else if (e.CommandName == "Update")
            {
                // Uses the same update rule as GridView1_RowUpdating, with the repeater item's
                // index as the table row index.
                TextBox tbxUnitPrice = (TextBox)e.Item.FindControl("tbxUnitPrice");
                TextBox tbxAmount = (TextBox)e.Item.FindControl("tbxAmount");
                TextBox tbxFavorable = (TextBox)e.Item.FindControl("tbxFavorable");

                if (this.ViewState["data"] is DataTable)
                {
                    DataTable tb = (DataTable)this.ViewState["data"];
                    tb.Rows[e.Item.ItemIndex]["UnitPrice"] = tbxUnitPrice.Text;
                    tb.Rows[e.Item.ItemIndex]["Amount"] = tbxAmount.Text;
                    tb.Rows[e.Item.ItemIndex]["Discount"] = swq.Tools.GetDecimal(tbxFavorable.Text);
                    tb.Rows[e.Item.ItemIndex]["TotalPrice"] = (
                        Convert.ToDecimal(tbxUnitPrice.Text) *
                        decimal.Parse(tbxAmount.Text) +
                        swq.Tools.GetDecimal(tbxFavorable.Text)).ToString("f2");
                }
                id = -1;
            }
            //删除
            else if (e.CommandName == "Delete")
            {
                //从datatable中去掉此行并重新加载
                if (this.ViewState["data"] is DataTable)
                {
                    DataTable tb = (DataTable)this.ViewState["data"];
                    // Removing a row shifts the later indexes down; resetting id keeps the edit
                    // panel from landing on a different row.
                    tb.Rows.RemoveAt(e.Item.ItemIndex);
                }
                id = -1;
            }
            Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Only data items switch panels; header, footer and other template items are left
            // untouched.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (id != e.Item.ItemIndex) //如果不是编辑行                
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else //如果是编辑行
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }
        #endregion repeater



    }
}
