/*
 * Builds or edits a batch of several commodity lines, each tied to a storeroom, along with a
 * provider, user, remark and a 14-digit batch number. The lines live in a DataTable kept in
 * ViewState["data"], created empty by ItemData or loaded from the stored batch, and every change
 * to it goes through the grid handlers or btnAddItem_Click followed by Bind. Bind rebinds
 * GridView1 and calls Account, which writes the total amount and price into text boxes.
 * btnPost_Click later passes those totals to the insert or update along with the whole table. The
 * mode depends on whether BatchID is in the query string.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    public partial class PostOutBatch : autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_退回管理);          

            // When swq.CustomID is false, the auto-number checkbox is hidden and disabled, so the
            // user cannot change cbxAutoID.Checked.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }

            if (!IsPostBack)
            {
               
                ddlCommodityType.DataSource
                    = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                ddlCommodityType.DataBind();

                ddlProvider.DataSource
                    = swq.Cache.Fill(swq.Cache.GetProvider(), Rs.Strings.请选择);
                ddlProvider.DataBind();

                ddlStoreroom.DataSource
               = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();

                if (UserInfo.SchoolID > 0)
                {
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }

                // An empty item table is stored first; edit mode replaces it with the batch's
                // stored items further down.
                ViewState["data"] = ItemData();

                ddlUser.DataSource
                    = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["BatchID"]))//添加模式
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);

                    // The proposed number is one more than what GetMaxBatchID returns for today.
                    // With the day written as yyyyMMdd, the lower value passed is that day
                    // followed by six zeros, a 14-digit number, in line with the 14-character
                    // check in btnPost_Click.
                    tbxBatchID.Text 
                        = (db.Batch.GetMaxBatchID
                                (int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1).ToString();
                }
                else//修改模式
                {					
					DataTable dt = db.Batch.GetBatch(long.Parse(Request.QueryString["BatchID"]));
                    CallPurview(db.Batch.EditBatchPurview(UserInfo.SchoolID, long.Parse(Request.QueryString["BatchID"])), "您不具备编辑这条信息的权限。");

					tbxBatchID.Text = dt.Rows[0]["BatchID"].ToString();
					// A null stored date falls back to the current time rather than leaving the
					// box empty.
					tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"] == Convert.DBNull 
                        ? cDateTime.Now.ToString() 
                        : dt.Rows[0]["DateAndTime"].ToString();
					swq.Web.Selected(ddlProvider, dt.Rows[0]["ProviderID"], HistoryKeys.ProviderID);
					tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    // A batch with BatchTypeID 1 is reported through Message.Show.
                    Int32 btid = (Int32)dt.Rows[0]["BatchTypeID"];
                    if (btid == 1)
                    {
                        Message.Show("非法访问。");
                    }

					// The loaded items replace the empty table, and Bind shows them and fills the
					// totals.
					ViewState["data"]
						= db.Batch.GetBatchItems(long.Parse(Request.QueryString["BatchID"]));

					Bind();
                }
            }

        }

        /// <summary>
        /// Each grid handler sets the edit index and then calls Bind, because the grid is only
        /// rebound from the ViewState table when Bind runs.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The grid's e.RowIndex is used directly as the index into the ViewState table, which
            // holds as long as the grid shows the table's rows in their order.
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            TextBox tbxPurchasePrice = (TextBox)gvr.FindControl("tbxPurchasePrice");
            TextBox tbxAmount = (TextBox)gvr.FindControl("tbxAmount");

            if (ViewState["data"] is DataTable)
            {
                DataTable tb = (DataTable)ViewState["data"];
                // The row is edited in place on the object already held in ViewState, which is
                // saved at the end of the request, so no reassignment is needed.
                tb.Rows[e.RowIndex]["PurchasePrice"] = tbxPurchasePrice.Text;
                tb.Rows[e.RowIndex]["Amount"] = tbxAmount.Text;
                // TotalPrice is recomputed as price times amount; for example, 2.50 times 4 gives
                // "10.00", which the Decimal column converts back. Non-numeric text makes
                // Convert.ToDecimal or int.Parse throw.
                tb.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(tbxPurchasePrice.Text) * int.Parse(tbxAmount.Text)).ToString("f2");
            }

            // Clearing the edit index before Bind makes the updated row render in its read-only
            // template again.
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
                DataTable tb = (DataTable)ViewState["data"];
                // Removing the row shifts later rows up, so after the rebind the grid rows and
                // table rows still line up.
                tb.Rows.RemoveAt(e.RowIndex);
            }

            GridView1.EditIndex = -1;
            Bind();
        }

        private void Bind()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable tb = (DataTable)ViewState["data"];
                GridView1.DataSource = tb;
                GridView1.DataBind();
                Account(tb);
            }
        }

        /// <summary>
        /// Sums over the whole item table with DataTable.Compute. For an empty table Sum yields
        /// DBNull, so that case writes "0.00" and "0" directly instead of casting.
        /// </summary>
        private void Account(DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                // The cast to Decimal works because TotalPrice is a Decimal column, so its Sum is
                // a Decimal.
                Decimal totalPrice = (Decimal)dt.Compute("Sum(TotalPrice)", "");
                Int32 totalAmount = Convert.ToInt32(dt.Compute("Sum(Amount)", ""));
                tbxTotalPurchasePrice.Text = totalPrice.ToString("f2");
                tbxTotalAmount.Text = totalAmount.ToString();
            }
            else
            {
                tbxTotalPurchasePrice.Text = "0.00";
                tbxTotalAmount.Text = "0";
            }

        }

        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {			
				ddlCommodity.DataSource 
					= swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), Rs.Strings.请选择);
				ddlCommodity.DataBind();			
			}
        }

        #region 商品项目

        /// <summary>
        /// Defines the item table schema. The rows added by btnAddItem_Click and changed by the
        /// grid handlers rely on these column names and types.
        /// </summary>
        private DataTable ItemData()
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("BatchItemID", Type.GetType("System.Int32"));
            tb.Columns.Add("CommodityID", Type.GetType("System.Int32"));
            tb.Columns.Add("CommodityName", Type.GetType("System.String"));
            tb.Columns.Add("BatchID", Type.GetType("System.Int64"));
            tb.Columns.Add("UnitName", Type.GetType("System.String"));
            tb.Columns.Add("PurchasePrice", Type.GetType("System.Decimal"));
            tb.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            tb.Columns.Add("Amount", Type.GetType("System.Int32"));
            tb.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
            tb.Columns.Add("StoreroomName", Type.GetType("System.String"));
            return tb;
        }

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // A barcode selects the commodity's type and item in code and refreshes the dependent
            // lists, and the same click then goes on to add the line. An unknown barcode ends the
            // click without adding anything.
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                DataTable dt = db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
                if (dt.Rows.Count == 0) return;
                Int32 comid = (Int32)dt.Rows[0]["CommodityID"];
                Int32 comtypeid = (Int32)dt.Rows[0]["CommodityTypeID"];

                swq.Web.Selected(ddlCommodityType, comtypeid);
                ddlCommodityType_SelectedIndexChanged(ddlCommodity, new EventArgs());
                swq.Web.Selected(ddlCommodity, comid);
                ddlCommodity_SelectedIndexChanged(ddlCommodity, new EventArgs());
                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));

                tbxBarcode.Text = "";
            }

            // A line is added only when both the commodity and the storeroom values are above
            // zero; otherwise the click does nothing more.
            if (swq.Tools.GetInt(ddlCommodity.SelectedValue) > 0 && swq.Tools.GetInt(ddlStoreroom.SelectedValue) > 0)
            {
                DataTable tb = (DataTable)ViewState["data"];

                string stoName = ddlStoreroom.SelectedItem.Text;
                // The stored name comes from the cached storeroom row when one is found. Otherwise
                // the list text, built by StoreroomShow as Name(Amount), is cut before its last
                // opening parenthesis, turning A(12) into A.
                DataRow sRow = swq.Cache.GetStoreroom().Rows.Find(int.Parse(ddlStoreroom.SelectedValue));
                if (sRow != null)
                    stoName = (string)sRow["StoreroomName"];
                else
                    stoName = stoName.Substring(0, stoName.LastIndexOf('('));
                Int32 scomid = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));

                DataRow tr = tb.NewRow();

                // New lines get BatchItemID 0, then -1, -2 and so on. The counter lives in
                // ViewState and only decreases, so deleting a line does not free its value for
                // reuse on this page.
                if (ViewState["index"] == null)
                    ViewState["index"] = 0;
                else
                    ViewState["index"] = (Int32)ViewState["index"] - 1;

                Int32 index = (Int32)ViewState["index"];

                tr["BatchItemID"] = index;

                tr["CommodityID"] = ddlCommodity.SelectedValue;
                tr["CommodityName"] = ddlCommodity.SelectedItem.Text;
                // BatchID is 0 on new lines; the real batch number is passed separately to the
                // insert or update.
                tr["BatchID"] = 0;
                tr["UnitName"] = labUnitName.Text;
                // The price is stored rounded to two decimals, but TotalPrice uses the unrounded
                // price. For example, 3.456 times 2 stores a price of 3.46 and a total of 6.91,
                // not 6.92.
                tr["PurchasePrice"] = Convert.ToDecimal(tbxPurchasePrice.Text).ToString("f2");
                tr["TotalPrice"] = (Convert.ToDecimal(tbxPurchasePrice.Text) * int.Parse(tbxAmount.Text)).ToString("f2");
                tr["Amount"] = int.Parse(tbxAmount.Text);
                tr["StoCommodityID"] = scomid;
                tr["StoreroomName"] = stoName;
                tb.Rows.Add(tr);
                Bind();

            }
        }

        /// <summary>
        /// Besides the unit and an amount of 1, the default purchase price is copied from the
        /// commodity, and StoreroomShow runs only for a commodity above zero.
        /// </summary>
        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {			
				DataTable dc
					= db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));			

				tbxPurchasePrice.Text = dc.Rows[0]["PurchasePrice"].ToString();
                tbxAmount.Text = "1";
				labUnitName.Text = dc.Rows[0]["UnitName"].ToString();

                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
			}
        }

        #endregion

        /// <summary>
        /// Rebuilds the storerooms holding the commodity as Name(Amount) entries, filtered to the
        /// user's school, and restores the earlier selection when it still appears.
        /// </summary>
        private void StoreroomShow(Int32 CommodityID)
        {
            if (CommodityID > 0)
            {
                Int32 selectStoreroom = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择, "0"));

                DataRow[] dr = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (dr.Length > 0)
                {
                    for (int i = 0; i < dr.Length; i++)
                    {
                        ListItem li = new ListItem(dr[i]["StoreroomName"].ToString() + "(" + dr[i]["Amount"].ToString() + ")", dr[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(li);
                    }
                }
                swq.Web.Selected(ddlStoreroom, selectStoreroom);
            }
        }

        /// <summary>
        /// With automatic numbering on, the typed batch number is locked, and btnPost_Click
        /// computes a fresh number instead of reading the box.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
                tbxBatchID.Enabled = false;
            else
                tbxBatchID.Enabled = true;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {

            Message m = new Message();
            DataTable dt = (DataTable)ViewState["data"];


            // The empty-items message is added only when a table exists in ViewState; the save
            // further down also needs a DataTable there.
            if (dt != null)
            {
                if (dt.Rows.Count == 0)
                {
                    m.Add("请添加商品项。");
                }
            }

            if (ddlProvider.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择供应商);
            }

            if (ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }

            // The length check applies even with automatic numbering on, so the prefilled box must
            // still hold 14 characters.
            if (tbxBatchID.Text.Length != 14)
            {
                m.Add("单号位数不正确。");
            }


            if (m.CallValidate())
            {
                if (ViewState["data"] is DataTable)
                {
                    if (string.IsNullOrEmpty(Request.QueryString["BatchID"]))
                    {
                        // With auto numbering, the number is recomputed at save time as today's
                        // maximum plus one, so it reflects batches saved after the page was
                        // opened; otherwise the typed text is parsed as a long. The totals passed
                        // are the text box values Account wrote at the last Bind, not a fresh sum.
                        long id = db.Batch.InsertBatchTran(false, cbxAutoID.Checked ? (long)db.Batch.GetMaxBatchID
                                   (int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1 : long.Parse(tbxBatchID.Text), 
                                   GetNowDateTime(tbxDateAndTime.Text), int.Parse(tbxTotalAmount.Text), decimal.Parse(tbxTotalPurchasePrice.Text),
                                   int.Parse(ddlProvider.SelectedValue), 
                                   ddlProvider.SelectedItem.Text, 
                                   tbxRemark.Text,int.Parse(ddlUser.SelectedValue),ddlUser.SelectedItem.Text,
                                   (DataTable)ViewState["data"]);

                        swq.Web.Goto("OutBatch.aspx");
                    }
                    else
                    {
                        // An update keeps the batch number from the query string, passes the date
                        // box text as typed, and sends the item table as it now stands.
                        db.Batch.UpdateBatchTran(false, tbxDateAndTime.Text, int.Parse(tbxTotalAmount.Text), swq.Tools.GetDecimal(tbxTotalPurchasePrice.Text),
                                                    int.Parse(ddlProvider.SelectedValue), ddlProvider.SelectedItem.Text, tbxRemark.Text, 
                                                    int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, long.Parse(Request.QueryString["BatchID"]), (DataTable)ViewState["data"]);

                        // After an update swq.Web.Goto is called with no target, while an insert
                        // goes to OutBatch.aspx.
                        swq.Web.Goto();
                    }
                }
            }
        }
    }
}
