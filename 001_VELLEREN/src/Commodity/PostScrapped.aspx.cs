/*
 * Lets a user create a scrapped record for one commodity in one storeroom, or edit the date,
 * amount, remark and user of an existing record chosen by the ScrappedID query value. Page_Load
 * makes the permission calls on every request. On first load it fills the lookup lists and shows
 * either the commodity-picking panel (add) or a summary panel of labels (edit). In add mode the
 * commodity type list drives the commodity list, which then sets the unit label and, through
 * StoreroomShow, the storeroom list with per-storeroom stock counts. btnPost_Click doubles as a
 * barcode lookup: with text in tbxBarcode it only fills the form, and with an empty barcode it
 * validates and saves.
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
    public partial class PostScrapped : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission calls come before the IsPostBack test, so they run on postbacks as
            // well as on the first load.
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_损溢管理);          

            if (!IsPostBack)
            {
                ddlCommodityType.DataSource
                    = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                ddlCommodityType.DataBind();

                ddlUser.DataSource
                    = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // When the user's SchoolID is above zero, a filter string such as "SchoolID=3"
                // narrows the storerooms; otherwise an empty filter keeps them all.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();

                if (UserInfo.SchoolID > 0)
                {
                    // A school-bound user gets the second entry, index 1, preselected, and only
                    // when the list holds at least two entries; with fewer, the selection is left
                    // as bound.
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }

                // The mode depends only on whether ScrappedID is in the query string;
                // btnPost_Click repeats the same test, so the two must stay in step.
                if (string.IsNullOrEmpty(Request.QueryString["ScrappedID"]))//添加模式
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    // The date text shown here is also handed to SetNowDateTime; on save, the
                    // box's text goes through GetNowDateTime before the insert.
                    SetNowDateTime(tbxDateAndTime.Text);
                    divCommodityPost.Visible = true;
                    divCommodityShow.Visible = false;
                }
                else //修改模式
                {
                    // Edit mode expects GetScrapped to return at least one row for the ScrappedID,
                    // since every field below reads Rows[0].
                    DataTable dt
                        = db.Scrapped.GetScrapped(int.Parse(Request.QueryString["ScrappedID"]));

                    // The per-record permission call runs before any field is filled.
                    // btnPost_Click makes it again because postbacks skip this block.
                    CallPurview(db.Scrapped.EditScrappedPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["ScrappedID"])), "您不具备编辑这条信息的权限。");

                    // Only the date, amount, remark and user are sent back in edit mode, so the
                    // type is shown but disabled, and the commodity, unit and storeroom appear as
                    // labels.
                    swq.Web.Selected(cblScrappedTypeID, dt.Rows[0]["ScrappedTypeID"]);
                    tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                    labCommodityName.Text = (string)dt.Rows[0]["CommodityName"];
                    tbxAmount2.Text = dt.Rows[0]["Amount"].ToString();
                    labUnitName2.Text = (string)dt.Rows[0]["UnitName"];
                    tbxRemark.Text = (string)dt.Rows[0]["Remark"];
                    swq.Web.Selected(ddlUser, (Int32)dt.Rows[0]["UserID"], HistoryKeys.UserID);
                    labStoreroomName.Text = (string)dt.Rows[0]["StoreroomName"];
                    divCommodityShow.Visible = true;
                    divCommodityPost.Visible = false;
                    cblScrappedTypeID.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the commodity list only for a type value above zero; picking the zero entry
        /// leaves the previous commodity list in place. The barcode path also calls it directly
        /// after selecting the type in code.
        /// </summary>
        protected void ddlCommodityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodityType.SelectedValue) > 0)
            {			
				ddlCommodity.DataSource 
					= swq.Cache.Fill(db.Commodity.GetCommoditys(int.Parse(ddlCommodityType.SelectedValue)), Rs.Strings.请选择);
				ddlCommodity.DataBind();			
			}
        }

        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For a chosen commodity, the amount resets to 1 and the unit comes from the commodity
            // record. tbxAmount is the add-mode box, separate from tbxAmount2 used in edit mode.
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {			
				DataTable dc
					= db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));			

				
                tbxAmount.Text = "1";
				labUnitName.Text = dc.Rows[0]["UnitName"].ToString();
			}
            // StoreroomShow makes its own above-zero check, so calling it for the zero entry
            // leaves the storeroom list unchanged.
            StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {

            // Any text in the barcode box turns the click into a lookup that selects the
            // commodity's type and item, refreshes the dependent lists and clears the box, without
            // saving. An unknown barcode returns with the box untouched. A second click with an
            // empty box is needed to save.
            if (!string.IsNullOrEmpty(tbxBarcode.Text))
            {
                DataTable dt = db.Commodity.GetCommodity(tbxBarcode.Text.Trim());
                if (dt.Rows.Count == 0) return;
                Int32 comid = (Int32)dt.Rows[0]["CommodityID"];
                Int32 comtypeid = (Int32)dt.Rows[0]["CommodityTypeID"];

                // Order matters: the type must be selected before its handler rebuilds
                // ddlCommodity, and the commodity can only be selected once that list contains it.
                swq.Web.Selected(ddlCommodityType, comtypeid);
                ddlCommodityType_SelectedIndexChanged(ddlCommodity, new EventArgs());
                swq.Web.Selected(ddlCommodity, comid);
                ddlCommodity_SelectedIndexChanged(ddlCommodity, new EventArgs());
                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));

                tbxBarcode.Text = "";
            }
            else
            {
                Message m = new Message();
                if (string.IsNullOrEmpty(Request.QueryString["ScrappedID"]))
                {
                    if (cblScrappedTypeID.SelectedItem == null)
                    {
                        m.Add("请选择类型！");
                    }
                    if (tbxDateAndTime.Text.Trim() == "")
                    {
                        m.Add("日期不能为空！");
                    }

                    // Zero is the value of the leading choose-item entry, so a SelectedValue of
                    // "0" counts as no choice here, and likewise for the storeroom and user below.
                    if (ddlCommodity.SelectedItem == null || ddlCommodity.SelectedValue == "0")
                    {
                        m.Add("请选择产品！");
                    }
                    // The text must be an integer for int.Parse below.
                    int amount;
                    if (!int.TryParse(tbxAmount.Text, out amount))
                    {
                        m.Add("请输入数量！");
                    }
                    if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedValue == "0")
                    {
                        m.Add("请选择仓库！");
                    }
                    if (ddlUser.SelectedItem == null || ddlUser.SelectedValue == "0")
                    {
                        m.Add("请选择录入员！");
                    }

                    // The record is written and the page redirected only when CallValidate returns
                    // true; otherwise nothing is saved.
                    if (m.CallValidate())
                    {
                        // The storeroom-commodity ID is looked up from the chosen commodity and
                        // storeroom pair. It is passed to the insert together with the commodity's
                        // own ID, list text and unit label.
                        Int32 scomid = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));

                        db.Scrapped.InsertScrappedTran(int.Parse(cblScrappedTypeID.SelectedValue), scomid,
                            GetNowDateTime(tbxDateAndTime.Text), int.Parse(ddlCommodity.SelectedValue), ddlCommodity.SelectedItem.Text,
                            int.Parse(tbxAmount.Text), labUnitName.Text, tbxRemark.Text,
                            int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);
                        swq.Web.Goto("Scrapped.aspx");
                    }
                }
                else
                {
                    if (cblScrappedTypeID.SelectedItem == null)
                    {
                        m.Add("请选择类型！");
                    }
                    if (tbxDateAndTime.Text.Trim() == "")
                    {
                        m.Add("日期不能为空！");
                    }
                    int amount2;
                    // Edit mode validates tbxAmount2, the box filled from the stored record, not
                    // the add-mode tbxAmount.
                    if (!int.TryParse(tbxAmount2.Text, out amount2))
                    {
                        m.Add("请输入数量！");
                    }
                    if (ddlUser.SelectedItem == null || ddlUser.SelectedValue == "0")
                    {
                        m.Add("请选择录入员！");
                    }

                    if (m.CallValidate())
                    {
                        // The record is checked again against the user's school right before the
                        // update, since Page_Load's check ran only on the first load.
                        CallPurview(db.Scrapped.EditScrappedPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["ScrappedID"])), "您不具备编辑这条信息的权限。");
                        // Unlike the insert, the update receives the date box text as typed, not
                        // through GetNowDateTime.
                        db.Scrapped.UpdateScrappedTran(tbxDateAndTime.Text,int.Parse(tbxAmount2.Text), tbxRemark.Text,
                                                        int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text,
                                                        int.Parse(Request.QueryString["ScrappedID"]));
                        swq.Web.Goto();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the storeroom list for one commodity, showing each storeroom that holds it as
        /// Name(Amount), for example A(12), with StoreroomID as the value. The current selection is
        /// read before clearing and reapplied afterwards, so a storeroom that still appears stays
        /// selected. A commodity ID of zero or less leaves the list as it is.
        /// </summary>
        private void StoreroomShow(Int32 CommodityID)
        {
            if (CommodityID > 0)
            {
                Int32 selectStoreroom = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择, "0"));

                // With SchoolID above zero, only rows with a matching SchoolID are kept; an empty
                // Select filter returns every row.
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
    }
}
