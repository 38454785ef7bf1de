/*
 * Lets a user enter or edit an inbound stock batch, meaning a header plus a table of line items.
 * The items live in a DataTable stored in ViewState["data"]. That table starts empty from
 * ItemData, or is loaded from the database when BatchID is in the query string. btnAddItem_Click
 * appends rows, picking the commodity by barcode or through the category, commodity and storeroom
 * drop-downs. The GridView handlers edit and delete rows in place. Every change ends in Bind,
 * which rebinds the grid and recomputes the total text boxes through Account. btnPost_Click
 * validates the header and passes those totals and the table to InsertBatchTran or
 * UpdateBatchTran.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
	/// <summary>
	/// 入库录入 的摘要说明。
	/// </summary>
	public class PostInBatch : autoUserInfo
	{
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected TextBox tbxPurchasePrice;
        protected TextBox tbxAmount;
        protected Label labUnitName;
        protected DropDownList ddlStoreroom;
        protected Button btnAddItem;
        protected GridView GridView1;
        protected TextBox tbxBatchID;
        protected CheckBox cbxAutoID;
        protected TextBox tbxDateAndTime;
        protected DropDownList ddlProvider;
        protected TextBox tbxTotalAmount;
        protected TextBox tbxTotalPurchasePrice;
        protected TextBox tbxRemark;
        protected DropDownList ddlUser;
        protected Button btnPost;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            //权限验证
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_入库管理);

            // When swq.CustomID is false, the auto-ID checkbox is disabled and hidden.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }

            // Pressing Enter in the form triggers Add Item rather than Post.
            Form.DefaultButton = btnAddItem.UniqueID;

            string eventarg = Request.Params[postEventArgumentID];
            if (!string.IsNullOrEmpty(eventarg))
            {
                // The postback argument may carry extra data after a '$'. Only the part before the
                // first '$' chooses the action.
                if (eventarg.Contains("$"))
                    eventarg = eventarg.Split('$')[0];

                switch (eventarg)
                {
                    case "add":
                        // "add" reloads the commodity list for the currently selected category.
                        ddlCommodityType_SelectedIndexChanged(ddlCommodity, new EventArgs());
                        break;
                }
            }

            if (!IsPostBack)
            {
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                ddlCommodityType.DataBind();

                ddlProvider.DataSource = swq.Cache.Fill(swq.Cache.GetProvider(), Rs.Strings.请选择);
                ddlProvider.DataBind();
                // Users with a SchoolID above zero see only their school's storerooms.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();

                if (UserInfo.SchoolID > 0)
                {
                    // With at least two entries, the second, which is the first after the leading
                    // item, is preselected. This saves a school user from choosing their
                    // storeroom.
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }

                // An empty item table is stored first. The edit branch below replaces it with the
                // batch's saved items.
                this.ViewState["data"] = ItemData();

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["BatchID"]))
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);

                    // The proposed batch number is one more than GetMaxBatchID. That method gets
                    // today as yyyyMMdd and today followed by six zeros, a 14-digit number
                    // matching the 14-character check in btnPost_Click. If it returns N, the box
                    // shows N+1.
                    tbxBatchID.Text = (
                        db.Batch.GetMaxBatchID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1
                        ).ToString();
                }
                else
                {
                    DataTable dt = db.Batch.GetBatch(
                        long.Parse(Request.QueryString["BatchID"])
                        );

                    // Edit rights come from EditBatchPurview for the user's school and this batch.
                    // The message text is shown when that check fails.
                    CallPurview(db.Batch.EditBatchPurview(UserInfo.SchoolID,
                        long.Parse(Request.QueryString["BatchID"])), "您不具备编辑这条信息的权限。");

                    tbxBatchID.Text = dt.Rows[0]["BatchID"].ToString();
                    // A null DateAndTime falls back to the current time.
                    tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"] == Convert.DBNull ? cDateTime.Now.ToString() : dt.Rows[0]["DateAndTime"].ToString();
                    swq.Web.Selected(ddlProvider, dt.Rows[0]["ProviderID"], HistoryKeys.ProviderID);
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    // A batch with BatchTypeID 0 shows "非法访问" (illegal access).
                    int BatchTypeID = (int)dt.Rows[0]["BatchTypeID"];
                    if (BatchTypeID == 0)
                    {
                        VELLEREN.Message.Show("非法访问。");
                    }

                    // The stored line items become the working table and are shown at once.
                    this.ViewState["data"] = db.Batch.GetBatchItems(long.Parse(Request.QueryString["BatchID"]));
                    Bind();
                }
            }
        }

        /// <summary>
        /// The grid is always rebound from the view-state table, so changing EditIndex needs a Bind
        /// to take effect.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// The grid row index is used directly as the table row index, so the two must line up.
        /// TotalPrice is recomputed from the edited text, for example price 2.5 and amount 4 give
        /// "10.00". Convert.ToDecimal and int.Parse throw on text that is not a number.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            TextBox tbxPurchasePrice = (TextBox)row.FindControl("tbxPurchasePrice");
            TextBox tbxAmount = (TextBox)row.FindControl("tbxAmount");

            if (ViewState["data"] is DataTable)
            {
                DataTable dt = (DataTable)ViewState["data"];
                dt.Rows[e.RowIndex]["PurchasePrice"] = tbxPurchasePrice.Text;
                dt.Rows[e.RowIndex]["Amount"] = tbxAmount.Text;
                dt.Rows[e.RowIndex]["TotalPrice"] = (Convert.ToDecimal(tbxPurchasePrice.Text) * int.Parse(tbxAmount.Text)).ToString("f2");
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
                DataTable data = (DataTable)ViewState["data"];
                // The table in ViewState is changed in place, so the removal carries over to later
                // requests.
                data.Rows.RemoveAt(e.RowIndex);
            }

            GridView1.EditIndex = -1;
            Bind();
        }

        private void Bind()
        {
            if (ViewState["data"] is DataTable)
            {
                DataTable dt = (DataTable)ViewState["data"];
                GridView1.DataSource = dt;
                GridView1.DataBind();

                Account(dt);
            }
        }

        private void Account(DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                // The totals are computed only when rows exist. On an empty table Compute returns
                // DBNull, and Convert.ToDecimal would throw. For example, rows of 10.00 and 5.50
                // give "15.50".
                decimal price = Convert.ToDecimal(dt.Compute("Sum(TotalPrice)", ""));
                int amount = Convert.ToInt32(dt.Compute("Sum(Amount)", ""));
                tbxTotalPurchasePrice.Text = price.ToString("f2");
                tbxTotalAmount.Text = amount.ToString();
            }
            else
            {
                tbxTotalPurchasePrice.Text = "0.00";
                tbxTotalAmount.Text = "0";
            }
        }

        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a positive category ID reloads the commodity list. The placeholder leaves the
            // list as it is.
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {
                ddlCommodity.DataSource = swq.Cache.Fill(
                    db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)),
                    Rs.Strings.请选择
                    );
                ddlCommodity.DataBind();
            }
        }

        /// <summary>
        /// Defines the item table's columns. BatchID and BatchItemID get placeholder values for
        /// rows added on this page.
        /// </summary>
        private DataTable ItemData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BatchItemID", Type.GetType("System.Int32"));
            dt.Columns.Add("CommodityID", Type.GetType("System.Int32"));
            dt.Columns.Add("CommodityName", Type.GetType("System.String"));
            dt.Columns.Add("BatchID", Type.GetType("System.Int64"));
            dt.Columns.Add("UnitName", Type.GetType("System.String"));
            dt.Columns.Add("PurchasePrice", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", Type.GetType("System.Int32"));
            dt.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
            dt.Columns.Add("StoreroomName", Type.GetType("System.String"));

            return dt;
        }

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // Barcode entry takes priority. An unknown barcode clears the box and adds nothing. A
            // known one selects its category, reloads and selects the commodity, fills price,
            // amount and unit, and rebuilds the storeroom list before the add below.
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                DataTable dt = db.Commodity.GetCommodity(
                    tbxBarcode.Text.Trim());

                if (dt.Rows.Count == 0)
                {
                    tbxBarcode.Text = "";
                    return;
                }

                int CommodityID = (int)dt.Rows[0]["CommodityID"];
                int CommodityTypeID = (int)dt.Rows[0]["CommodityTypeID"];
                swq.Web.Selected(ddlCommodityType, (object)CommodityTypeID);
                ddlCommodityType_SelectedIndexChanged(ddlCommodity, new EventArgs());

                swq.Web.Selected(ddlCommodity, (object)CommodityID);
                ddlCommodity_SelectedIndexChanged(ddlCommodity, new EventArgs());

                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));

                tbxBarcode.Text = "";

            }

            // A row is added only when both a commodity and a storeroom with positive IDs are
            // selected.
            if (swq.Tools.GetInt(ddlCommodity.SelectedValue) > 0 && swq.Tools.GetInt(ddlStoreroom.SelectedValue) > 0)
            {
                DataTable data = (DataTable)ViewState["data"];

                string StoreroomName = ddlStoreroom.SelectedItem.Text;
                // Rows.Find needs the cached storeroom table to have a primary key.
                DataRow dr = swq.Cache.GetStoreroom().Rows.Find(int.Parse(ddlStoreroom.SelectedValue));
                if (dr != null)
                {
                    StoreroomName = (string)dr["StoreroomName"];
                }
                else
                {
                    // Without a cache hit, the name is taken from the list text by removing the
                    // "(amount)" suffix that StoreroomShow adds. For example, "Main(12)" becomes
                    // "Main".
                    StoreroomName = StoreroomName.Substring(0, StoreroomName.LastIndexOf('('));
                }

                //得到仓库商品表ID
                int StoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));

                DataRow row = data.NewRow();
                // New rows get distinct non-positive BatchItemIDs: 0 for the first, then -1, -2
                // and so on.
                if (ViewState["index"] == null)
                {
                    ViewState["index"] = 0;
                }
                else
                {
                    ViewState["index"] = (int)ViewState["index"] - 1;
                }
                int index = (int)ViewState["index"];

                row["BatchItemID"] = index;
                row["CommodityID"] = int.Parse(ddlCommodity.SelectedValue);
                row["CommodityName"] = ddlCommodity.SelectedItem.Text;
                row["BatchID"] = 0;
                row["UnitName"] = labUnitName.Text;
                // The price is rounded to two places. The total uses the unrounded input, for
                // example 2.5 × 4 gives "10.00".
                row["PurchasePrice"] = Convert.ToDecimal(tbxPurchasePrice.Text).ToString("f2");
                row["TotalPrice"] = (Convert.ToDecimal(tbxPurchasePrice.Text) * int.Parse(tbxAmount.Text)).ToString("f2");
                row["Amount"] = int.Parse(tbxAmount.Text);
                row["StoCommodityID"] = StoCommodityID;
                row["StoreroomName"] = StoreroomName;

                data.Rows.Add(row);

                Bind();
            }
        }

        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a commodity loads its purchase price and unit name, resets the amount to 1
            // and refreshes the storerooms that hold it. The code reads Rows[0], so it expects the
            // lookup to find a row.
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));

                tbxPurchasePrice.Text = dt.Rows[0]["PurchasePrice"].ToString();
                tbxAmount.Text = "1";
                labUnitName.Text = dt.Rows[0]["UnitName"].ToString();

                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
            }
        }

        /// <summary>
        /// 仓库名称数量绑定
        /// </summary>
        private void StoreroomShow(int CommodityID)
        {
            // Rebuilds the storeroom list so it holds only the placeholder "0" and storerooms
            // returned for this commodity, filtered by the user's school. Each entry is shown as
            // "Name(Amount)". The previous selection is remembered first and passed back to
            // swq.Web.Selected afterwards.
            if (CommodityID > 0)
            {
                int storeroomID = swq.Tools.GetInt(ddlStoreroom.SelectedValue);

                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                DataRow[] drs = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (drs.Length > 0)
                {
                    for (int i = 0; i < drs.Length; i++)
                    {
                        ListItem item = new ListItem(drs[i]["StoreroomName"].ToString() + "(" + drs[i]["Amount"].ToString() + ")", drs[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(item);
                    }
                }

                swq.Web.Selected(ddlStoreroom, storeroomID);
            }
        }

        /// <summary>
        /// With auto-ID checked, the batch number box is disabled, and btnPost_Click works out a
        /// fresh number when it inserts.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
            {
                tbxBatchID.Enabled = false;
            }
            else
            {
                tbxBatchID.Enabled = true;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();

            DataTable data = (DataTable)ViewState["data"];

            // The "add items" error appears only when the table exists and is empty.
            if (data != null && data.Rows.Count == 0)
            {
                message.Add("请添加商品项。");
            }
            if (ddlProvider.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择供应商);
            }
            if (ddlUser.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择录入员);
            }
            // The batch number must be 14 characters, the same length as the
            // yyyyMMdd-plus-six-digits numbers built elsewhere on this page.
            if (tbxBatchID.Text.Length != 14)
            {
                message.Add("单号位数不正确。");
            }

            if (message.CallValidate())
            {
                if (ViewState["data"] is DataTable)
                {
                    if (string.IsNullOrEmpty(Request.QueryString["BatchID"]))
                    {
                        // The totals come from the text boxes that Account last filled. With
                        // auto-ID, the number is worked out again at submit time instead of taken
                        // from the box.
                        long batchID = db.Batch.InsertBatchTran(
                            true,
                            cbxAutoID.Checked ? db.Batch.GetMaxBatchID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1 : long.Parse(tbxBatchID.Text),
                            GetNowDateTime(tbxDateAndTime.Text),
                            int.Parse(tbxTotalAmount.Text),
                            decimal.Parse(tbxTotalPurchasePrice.Text),
                            int.Parse(ddlProvider.SelectedValue),
                            ddlProvider.SelectedItem.Text,
                            tbxRemark.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            (DataTable)ViewState["data"]
                            );
                        // After an insert, the page goes to InBatch.aspx.
                        swq.Web.Goto("InBatch.aspx");
                    }
                    else
                    {
                        // The update passes the date text as typed and uses the query-string
                        // BatchID as its key.
                        db.Batch.UpdateBatchTran(
                            true,
                            tbxDateAndTime.Text,
                            int.Parse(tbxTotalAmount.Text),
                            swq.Tools.GetDecimal(tbxTotalPurchasePrice.Text),
                            int.Parse(ddlProvider.SelectedValue),
                            ddlProvider.SelectedItem.Text,
                            tbxRemark.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text,
                            long.Parse(Request.QueryString["BatchID"]),
                            (DataTable)ViewState["data"]
                            );
                        swq.Web.Goto();
                    }
                }
            }
        }

    }
}
