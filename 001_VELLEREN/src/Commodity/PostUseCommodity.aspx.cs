/*
 * Four code-behind page classes for warehouse work: a form that records or edits the use of a
 * commodity from a storeroom, and three listing pages for scrapped records, storerooms, and stock
 * held in storerooms. Each Page_Load checks a permission group and then one specific permission,
 * fills its dropdowns only on the first request, and restores filter choices from the query
 * string. The listing pages build a new VirtualRecord with a page size of 20 on every Bind and
 * write the pager buttons it yields into a literal. Search buttons put the filters into URL
 * parameters and redirect, so the next Page_Load restores them and binds again. Storeroom changes
 * remove the "caStoreroom" cache entry after each successful write.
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
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    /// <summary>
    /// One page serves two modes, chosen by the UseCommodityID query parameter. Without it,
    /// divCommodityPost takes a new usage. With it, the existing record loads into
    /// divCommodityShow, where commodity and storeroom appear only as labels.
    /// </summary>
    public class PostUseCommodity : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected TextBox tbxDateAndTime;
        protected HtmlGenericControl divCommodityPost;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected TextBox tbxAmount;
        protected Label labUnitName;
        protected DropDownList ddlStoreroom;
        protected HtmlGenericControl divCommodityShow;
        protected Label labCommodityName;
        protected TextBox tbxAmount2;
        protected Label labUnitName2;
        protected Label labStoreroomName;
        protected TextBox tbxRemark;
        protected DropDownList ddlToUser;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected CheckBox cbxIsReturn;
        protected HtmlTableRow tr1;
        protected TextBox tbxReturnDate;
        protected HtmlTableRow tr2;
        protected DropDownList ddlReturnState;
        protected DropDownList ddlUser;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission calls run on every request, postbacks included, before any list is
            // filled or record is read.
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_领用管理);
            // The calendar script is registered on every request, so the return-date box's onfocus
            // handler can always find showCalendar.
            swq.JScript.wpCalendar();
            tbxReturnDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Lists are filled only on the first request. Postbacks rely on view state to keep
            // their items and selections.
            if (!IsPostBack)
            {
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                ddlCommodityType.DataBind();

                ddlToUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlToUser.DataBind();

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // For a user with SchoolID greater than 0, the filter text is built as, for
                // example, "SchoolID=3" for school 3. Otherwise an empty filter is passed.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();
                if (UserInfo.SchoolID > 0)
                {
                    // Index 0 holds the placeholder passed to Fill, so index 1 is the first real
                    // storeroom. It is preselected only for school-scoped users who have at least
                    // one storeroom.
                    if (ddlStoreroom.Items.Count >= 2)
                        ddlStoreroom.SelectedIndex = 1;
                }

                if (string.IsNullOrEmpty(Request.QueryString["UseCommodityID"]))
                {
                    // The current time is shown and handed to SetNowDateTime. On save, the insert
                    // reads it back through GetNowDateTime with the same box text.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);

                    divCommodityPost.Visible = true;
                    divCommodityShow.Visible = false;
                }
                else
                {
                    // int.Parse requires a numeric ID. The code below reads row 0 directly, so the
                    // record must exist.
                    DataTable dt = db.UseCommodity.GetUseCommodity(int.Parse(Request.QueryString["UseCommodityID"]));

                    // Checks the edit right for this school and record. btnPost_Click repeats the
                    // check before updating.
                    CallPurview(db.UseCommodity.EditUseCommodityPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["UseCommodityID"])), "您不具备编辑这条信息的权限。");

                    tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                    labCommodityName.Text = (string)dt.Rows[0]["CommodityName"];
                    tbxAmount2.Text = dt.Rows[0]["Amount"].ToString();
                    labUnitName2.Text = (string)dt.Rows[0]["UnitName"];
                    tbxRemark.Text = (string)dt.Rows[0]["Remark"];
                    // Any nonzero UseCommodityTypeID ticks the return box, but the return rows and
                    // return state are shown only when the value is exactly 1.
                    cbxIsReturn.Checked = ((int)dt.Rows[0]["UseCommodityTypeID"] == 0 ? false : true);

                    if ((int)dt.Rows[0]["UseCommodityTypeID"] == 1)
                    {
                        tbxReturnDate.Text = swq.Tools.GetClearTimeZone(dt.Rows[0]["ReturnDate"]);
                        swq.Web.Selected(ddlReturnState, (int)dt.Rows[0]["ReturnState"]);
                        tr1.Visible = true;
                        tr2.Visible = true;
                        ddlReturnState.Enabled = true;
                    }
                    // Reselects the recipient and the entry clerk by their stored user IDs.
                    swq.Web.Selected(ddlToUser, (int)dt.Rows[0]["ToUserID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlUser, (int)dt.Rows[0]["UserID"], HistoryKeys.UserID);
                    labStoreroomName.Text = (string)dt.Rows[0]["StoreroomName"];

                    divCommodityShow.Visible = true;
                    divCommodityPost.Visible = false;
                    // The usage type cannot change in edit mode, and the update call takes no type
                    // argument.
                    cbxIsReturn.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Reloads the commodity list for the chosen type. When the selected value is not above 0,
        /// ddlCommodity keeps whatever items it already had.
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), Rs.Strings.请选择);
                ddlCommodity.DataBind();
            }
        }

        /// <summary>
        /// A chosen commodity gets a default amount of 1 and its unit label from the commodity row.
        /// The storeroom list is then rebuilt from that commodity's stock, and StoreroomShow
        /// ignores IDs of 0 or less.
        /// </summary>
        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {   
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
                tbxAmount.Text = "1";
                labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
            }
            StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
        }                

        /// <summary>
        /// The button does two jobs. A non-empty barcode only looks up and selects the commodity,
        /// and nothing is saved. An empty barcode validates and saves the form.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                DataTable dt = db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
                // An unknown barcode returns without a message and leaves the form unchanged.
                if (dt.Rows.Count == 0) return;
                int CommodityID = (int)dt.Rows[0]["CommodityID"];
                int CommodityTypeID = (int)dt.Rows[0]["CommodityTypeID"];
                // The order matters. The type must be selected and its commodity list loaded
                // before ddlCommodity can select the scanned commodity. The handlers are called
                // directly and do not use their sender.
                swq.Web.Selected(ddlCommodityType, CommodityTypeID);
                this.ddlCommodityType_SelectedIndexChanged(ddlCommodity, new EventArgs());
                swq.Web.Selected(ddlCommodity, CommodityID);
                this.ddlCommodity_SelectedIndexChanged(ddlCommodity, new EventArgs());
                // Leaves the storeroom list showing only storerooms that hold the scanned
                // commodity, with the prior storeroom still selected if it appears there.
                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
                // Clearing the barcode means the next click goes to the save branch.
                tbxBarcode.Text = "";
            }
            else
            {
                // Message gathers every validation text, and CallValidate decides whether the save
                // runs.
                Message m = new Message();
                if (string.IsNullOrEmpty(Request.QueryString["UseCommodityID"]))
                {
                    if (tbxDateAndTime.Text.Trim() == "")
                    {
                        m.Add("日期不能为空！");
                    }
                    // A value of "0" marks the placeholder item, so it counts as no selection.
                    if (ddlCommodity.SelectedItem == null || ddlCommodity.SelectedValue == "0")
                    {
                        m.Add("请选择产品！");
                    }
                    int amount;
                    // TryParse only checks that the text is an integer, so 0 and negative numbers
                    // pass.
                    if (!int.TryParse(tbxAmount.Text.Trim(), out amount))
                    {
                        m.Add("请输入数量！");
                    }
                    if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedValue == "0")
                    {
                        m.Add("请选择仓库！");
                    }
                    if (ddlToUser.SelectedItem == null || ddlToUser.SelectedValue == "0")
                    {
                        m.Add("请选择领用人！");
                    }
                    if (ddlUser.SelectedItem == null || ddlUser.SelectedValue == "0")
                    {
                        m.Add("请选择录入员！");
                    }
                    if (m.CallValidate())
                    {
                        // Looks up the stock row that links this commodity to this storeroom. Its
                        // ID is passed into the insert.
                        int StoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                        // The usage type is 1 when the return box is ticked and 0 otherwise, which
                        // matches the check on load. The return state is parsed and saved even
                        // when the box is not ticked. An empty return date passes through
                        // AllowDBNull.
                        db.UseCommodity.InsertUseCommodityTran((cbxIsReturn.Checked ? 1 : 0), StoCommodityID, GetNowDateTime(tbxDateAndTime.Text), int.Parse(ddlCommodity.SelectedValue), ddlCommodity.SelectedItem.Text, int.Parse(tbxAmount.Text), labUnitName.Text, tbxRemark.Text, swq.Tools.AllowDBNull(tbxReturnDate.Text), int.Parse(ddlReturnState.SelectedValue), int.Parse(ddlToUser.SelectedValue), ddlToUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);
                        // After a new record is saved, the user is sent to the usage list page.
                        swq.Web.Goto("UseCommodity.aspx");
                    }
                }
                else
                {
                    // Edit validation skips the commodity and storeroom checks, because those
                    // values are fixed once a record exists.
                    if (tbxDateAndTime.Text.Trim() == "")
                    {
                        m.Add("日期不能为空！");
                    }
                    int amount2;
                    if (!int.TryParse(tbxAmount2.Text.Trim(), out amount2))
                    {
                        m.Add("请输入数量！");
                    }
                    if (ddlToUser.SelectedItem == null || ddlToUser.SelectedValue == "0")
                    {
                        m.Add("请选择领用人！");
                    }
                    if (ddlUser.SelectedItem == null || ddlUser.SelectedValue == "0")
                    {
                        m.Add("请选择录入员！");
                    }
                    if (m.CallValidate())
                    {
                        // The right is checked again at save time, because the record ID comes
                        // from the query string on every postback.
                        CallPurview(db.UseCommodity.EditUseCommodityPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["UseCommodityID"])), "您不具备编辑这条信息的权限。");
                        // The date is passed as the raw box text here, while the insert passes it
                        // through GetNowDateTime.
                        db.UseCommodity.UpdateUseCommodityTran(tbxDateAndTime.Text, int.Parse(tbxAmount2.Text), tbxRemark.Text, swq.Tools.AllowDBNull(tbxReturnDate.Text), int.Parse(ddlReturnState.SelectedValue), int.Parse(ddlToUser.SelectedValue), ddlToUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, int.Parse(Request.QueryString["UseCommodityID"]));
                        swq.Web.Goto();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the storeroom dropdown so it holds only storerooms that stock the commodity.
        /// Each item reads as name plus amount, for example "Main(12)", with StoreroomID as its
        /// value. The current selection is read before Items.Clear, because clearing loses it.
        /// Selected then tries to restore it, for example storeroom 4 if it still appears.
        /// </summary>
        private void StoreroomShow(int CommodityID)
        {
            if (CommodityID > 0)
            {
                int SelectedStoreroomID = swq.Tools.GetInt(ddlStoreroom.SelectedValue);

                ddlStoreroom.Items.Clear();
                // The placeholder gets value "0", which the save validation treats as no storeroom
                // chosen.
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                // DataTable.Select with an empty filter returns all rows. A school-scoped user
                // sees only rows matching "SchoolID=n".
                DataRow[] rows = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (rows.Length > 0)
                {
                    for (int i = 0; i < rows.Length; i++)
                    {
                        ListItem lt = new ListItem(rows[i]["StoreroomName"].ToString() + "(" + rows[i]["Amount"].ToString() + ")", rows[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(lt);
                    }
                }

                swq.Web.Selected(ddlStoreroom, SelectedStoreroomID);

            }
        }

        /// <summary>
        /// Shows the return date and return state rows only while the return box is ticked.
        /// </summary>
        protected void cbxIsReturn_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxIsReturn.Checked)
            {
                tr1.Visible = true;
                tr2.Visible = true;
            }
            else
            {
                tr1.Visible = false;
                tr2.Visible = false;
            }
        }
    }
    /// <summary>
    /// Lists scrapped (loss and overflow) records, filtered by barcode, type, commodity, storeroom,
    /// school and date range. Filters travel through the URL, and rows can be deleted in the grid.
    /// </summary>
    public class Scrapped : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected VELLEREN.UserCol.ReportServer ReportServer1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected DropDownList ddlStoreroom;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnSearch;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_损溢管理);
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // The report confirmation is registered on every request, postbacks included.
            ReportServer1.RegConfirm(ReportClass.Scrapped_DefaultID(), "损溢单");
            if (!IsPostBack)
            {
                // On this page the lists use " " and "全部" as first items, not the placeholder used
                // on the form page.
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                ddlCommodityType.DataBind();

                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", "全部");
                ddlStoreroom.DataBind();

                // The type is selected first so the commodity list is loaded before the commodity
                // in the query string is selected.
                swq.Web.Selected(ddlCommodityType, Request.QueryString["CommodityTypeID"]);
                this.ddlCommodityType_SelectedIndexChanged(ddlCommodityType, new EventArgs());
                swq.Web.Selected(ddlCommodity, Request.QueryString["CommodityID"]);
                swq.Web.Selected(ddlStoreroom, Request.QueryString["StoreroomID"]);
                if (Request.QueryString["StartDate"] != null)
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (Request.QueryString["EndDate"] != null)
                {
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }
                this.Bind();

            }
        }

        /// <summary>
        /// The barcode filter comes from the query string and not from tbxBarcode, so it applies
        /// only after btnSearch redirects. Dates are passed as raw text, and UserInfo.SchoolID
        /// limits the rows to the user's school.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            GridView1.DataSource = db.Scrapped.GetScrapped(record, Request.QueryString["Barcode"], int.Parse(ddlCommodityType.SelectedValue), int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue), UserInfo.SchoolID, tbxStartDate.Text, tbxEndDate.Text);
            GridView1.DataBind();
            // Pager buttons are built from the record after the query has run with it.
            this.litPagerButton.Text = Pager.PagerButton(record);

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        /// <summary>
        /// Unlike the form page, any type value not above 0 loads the commodity list from
        /// GetCommoditys(false).
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), " ");
                ddlCommodity.DataBind();
            }
            else
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(false), " ");
                ddlCommodity.DataBind();
            }
        }

        /// <summary>
        /// Reads the record ID from the grid's data keys at the clicked row. The grid is rebound
        /// and a delete log is written only when DeleteScrappedTran returns true.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ScrappedID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            if (db.Scrapped.DeleteScrappedTran(UserInfo.SchoolID, ScrappedID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        /// <summary>
        /// Dropdown filters whose value is "0" are left out of the URL. Both dates are always
        /// added, even when blank. up.Go redirects, and Page_Load then restores every filter from
        /// the URL.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                up.Add("Barcode", tbxBarcode.Text);
            }
            if (ddlCommodityType.SelectedValue != "0")
            {
                up.Add("CommodityTypeID", ddlCommodityType.SelectedItem.Value);
            }
            if (ddlCommodity.SelectedValue != "0")
            {
                up.Add("CommodityID", ddlCommodity.SelectedItem.Value);
            }
            if (ddlStoreroom.SelectedValue != "0")
            {
                up.Add("StoreroomID", ddlStoreroom.SelectedItem.Value);
            }
            up.Add("StartDate", tbxStartDate.Text);
            up.Add("EndDate", tbxEndDate.Text);
            up.Go();
        }
    }
    /// <summary>
    /// Manages storerooms in a grid that supports inline editing, moving rows up or down, adding
    /// and deleting. Every successful write clears the storeroom cache.
    /// </summary>
    public class Storeroom : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxStoreroomName;
        protected DropDownList ddlSchool;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_仓库设置);
            if (!IsPostBack)
            {
                // The page-wide DataBind evaluates the markup's binding expressions before the
                // grid is bound. ddlSchool is set from the query string only afterwards, so the
                // binding does not overwrite it.
                DataBind();
                Bind();
                if (Request.QueryString["SchoolID"] != null)
                {
                    ddlSchool.SelectedValue = swq.Tools.GetInt(Request.QueryString["SchoolID"]).ToString();
                }
            }
        }

        /// <summary>
        /// The grid keeps no data source across postbacks, so it must be rebound to switch the row
        /// into edit mode.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// Edited values are read by position: the second control in cells 1, 2 and 3. Changing the
        /// column layout changes which text is read. The cell 2 text passes through ToDBC. The
        /// three dropdowns are found by their IDs, and the storeroom ID comes from the data keys.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddl1 = (DropDownList)row.FindControl("ddlSchool");
            DropDownList ddl2 = (DropDownList)row.FindControl("ddlSell");
            DropDownList ddl3 = (DropDownList)row.FindControl("ddlLockState");
            int StoreroomID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            bool success = db.Storeroom.UpdateStoreroomTran(((TextBox)row.Cells[1].Controls[1]).Text.Trim(), swq.Tools.ToDBC(((TextBox)row.Cells[2].Controls[1]).Text.Trim()), ((TextBox)row.Cells[3].Controls[1]).Text.Trim(), int.Parse(ddl2.SelectedItem.Value), int.Parse(ddl3.SelectedItem.Value), int.Parse(ddl1.SelectedItem.Value), StoreroomID);
            if (success)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caStoreroom");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// Commands "Up" and "Do" reorder rows through SetOrders on the Storeroom table, keyed by
        /// StoreroomID. The grid is rebound only when SetOrders returns true.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("Storeroom", "StoreroomID", this.GridView1, e))
                {
                    Bind();
                }
            }
        }

        /// <summary>
        /// RowCreated also runs when rows are rebuilt from view state on postback. Setting the row
        /// index here means both buttons always carry the index that RowCommand passes to
        /// SetOrders.
        /// </summary>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        /// <summary>
        /// The row's data key is passed to DeleteStoreroomTran. The cache and the grid are
        /// refreshed only on success.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int CommodityID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            if (db.Storeroom.DeleteStoreroomTran(CommodityID))
            {
                swq.Cache.RemoveCache("caStoreroom");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        /// <summary>
        /// AllShow is true here, unlike the two filtered listings.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// The comma join with the SchoolID condition drops any storeroom without a matching School
        /// row. When swq.LockedVisible is false, only rows with LockState 1 are listed. Rows are
        /// sorted by Orders, the column that SetOrders changes. The connection is disposed as soon
        /// as accRecord returns its table.
        /// </summary>
        private DataTable bind(VirtualRecord record)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = "Select Storeroom.*,School.SchoolName from Storeroom,School where Storeroom.SchoolID = School.SchoolID " + (!swq.LockedVisible ? " and Storeroom.LockState = 1 " : "") + " order by Storeroom.Orders asc";
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// A blank name shows a message and inserts nothing. A new storeroom belongs to the school
        /// selected in ddlSchool.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (tbxStoreroomName.Text.Trim() != "")
            {
                bool success = db.Storeroom.InsertStoreroomTran(tbxStoreroomName.Text.Trim(), int.Parse(ddlSchool.SelectedValue));
                if (success)
                {
                    swq.Cache.RemoveCache("caStoreroom");
                    Bind();
                    tbxStoreroomName.Text = "";
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }

    /// <summary>
    /// Lists stock rows for the transfer page. Filters come from the URL, and only rows with a
    /// positive amount appear.
    /// </summary>
    public class TuneOut : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected TextBox tbxBarcode;
        protected DropDownList ddlCommodityType;
        protected DropDownList ddlCommodity;
        protected DropDownList ddlStoreroom;
        protected Button btnGoto;
        protected GridView GridView1;
        protected Literal litPagerButton;

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            // As on the scrapped page, the barcode is taken from the query string, which btnGoto
            // fills.
            GridView1.DataSource = bind(record, Request.QueryString["Barcode"], int.Parse(ddlCommodityType.SelectedValue), int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue), UserInfo.SchoolID);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// Builds the WHERE text one condition at a time, joined through swq.Data.And. OleDb binds
        /// parameters by position and ignores their names, so each Add must follow the order in
        /// which its placeholder appears. For example, type 2 with storeroom 5 adds the
        /// CommodityTypeID condition and then the StoreroomID condition, with the two parameters in
        /// that same order.
        /// </summary>
        private DataTable bind(VirtualRecord record, string Barcode, int CommodityTypeID, int CommodityID, int StoreroomID, int SchoolID)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.Connection = conn;

                string Where = null;
                if (!swq.LockedVisible)
                {
                    Where += swq.Data.And(Where) + "Storeroom.LockState = 1 and Commodity.LockState = 1";
                }
                if (CommodityTypeID > 0)
                {
                    Where += swq.Data.And(Where) + "Commodity.CommodityTypeID = @CommodityTypeID";
                    cmd.Parameters.Add("@CommodityTypeID", System.Data.OleDb.OleDbType.Integer).Value = CommodityTypeID;
                }
                if (CommodityID > 0)
                {
                    Where += swq.Data.And(Where) + "Commodity.CommodityID = @CommodityID";
                    cmd.Parameters.Add("@CommodityID", System.Data.OleDb.OleDbType.Integer).Value = CommodityID;
                }
                if (StoreroomID > 0)
                {
                    Where += swq.Data.And(Where) + "Storeroom.StoreroomID = @StoreroomID";
                    cmd.Parameters.Add("@StoreroomID", System.Data.OleDb.OleDbType.Integer).Value = StoreroomID;
                }
                if (SchoolID > 0)
                {
                    Where += swq.Data.And(Where) + "Storeroom.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer).Value = SchoolID;
                }
                if (!string.IsNullOrEmpty(Barcode))
                {
                    Where += swq.Data.And(Where) + "Commodity.Barcode = @Barcode";
                    cmd.Parameters.Add("@Barcode", System.Data.OleDb.OleDbType.VarChar, 50).Value = Barcode;
                }

                // The variable Where is reused to hold the full statement. Stock rows are joined
                // to Commodity and Storeroom, and any row whose amount is not above 0 is dropped.
                // The filters are appended only when at least one was added.
                Where = "Select StoCommodity.*,Commodity.PurchasePrice from StoCommodity,Commodity,Storeroom where StoCommodity.CommodityID = Commodity.CommodityID and StoCommodity.StoreroomID = Storeroom.StoreroomID and StoCommodity.Amount > 0 " + (string.IsNullOrEmpty(Where) ? "" : " and " + Where);

                cmd.CommandText = Where;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        /// <summary>
        /// Restores the filters from the query string in dependency order: type, then commodities
        /// for that type, then the selected commodity and storeroom. It then binds.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_调拨管理);
            if (!IsPostBack)
            {
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), " ");
                ddlCommodityType.DataBind();

                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", "全部");
                ddlStoreroom.DataBind();

                swq.Web.Selected(ddlCommodityType, Request.QueryString["CommodityTypeID"]);
                this.ddlCommodityType_SelectedIndexChanged(ddlCommodityType, new EventArgs());
                swq.Web.Selected(ddlCommodity, Request.QueryString["CommodityID"]);
                swq.Web.Selected(ddlStoreroom, Request.QueryString["StoreroomID"]);
                this.Bind();
            }
        }
        /// <summary>
        /// Unlike the scrapped search, no dates are sent. Dropdown filters with value "0" are left
        /// out, and up.Go redirects to reload with the new parameters.
        /// </summary>
        protected void btnGoto_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                up.Add("Barcode", tbxBarcode.Text);
            }
            if (ddlCommodityType.SelectedValue != "0")
            {
                up.Add("CommodityTypeID", ddlCommodityType.SelectedItem.Value);
            }
            if (ddlCommodity.SelectedValue != "0")
            {
                up.Add("CommodityID", ddlCommodity.SelectedItem.Value);
            }
            if (ddlStoreroom.SelectedValue != "0")
            {
                up.Add("StoreroomID", ddlStoreroom.SelectedItem.Value);
            }
            up.Go();
        }

        /// <summary>
        /// Shares the rule of the scrapped page: any type value not above 0 loads the list from
        /// GetCommoditys(false), so the commodity list is never left stale.
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), " ");
                ddlCommodity.DataBind();
            }
            else
            {
                ddlCommodity.DataSource = swq.Cache.Fill(db.Commodity.GetCommoditys(false), " ");
                ddlCommodity.DataBind();
            }
        }
    }
}
