/*
 * Lets a user create or edit one commodity record. Page_Load checks the warehouse permissions and
 * fills the category and unit drop-downs from the cache. On first load it either copies an
 * existing commodity into the form, when the query string has CommodityID, or prepares a blank
 * form. On later postbacks it only rebinds a list when asked to. btnAdd_Click gathers every
 * validation error into one Message. If there are none, it inserts when CommodityID is absent and
 * updates when it is present, and it clears the "caCommodity" cache after either write.
 */
using System;
using System.Data;
using System.Text;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    /// <summary>
    /// 商品管理
    /// </summary>
    public class PostCommodity : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected VELLEREN.UserCol.Ann Ann1;
        protected System.Web.UI.WebControls.TextBox tbxCommodityName;
        protected System.Web.UI.WebControls.DropDownList ddlCommodityType;
        protected System.Web.UI.WebControls.DropDownList ddlUnit;
        protected System.Web.UI.WebControls.TextBox tbxPurchasePrice;
        protected System.Web.UI.WebControls.TextBox tbxUnitPrice;
        protected System.Web.UI.WebControls.TextBox tbxSpecification;
        protected System.Web.UI.WebControls.TextBox tbxWarnAmount;
        protected System.Web.UI.WebControls.DropDownList ddlAllowPoints;
        protected System.Web.UI.WebControls.TextBox tbxPoints;
        protected System.Web.UI.WebControls.DropDownList ddlLockState;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.TextBox tbxBarcode;
        protected System.Web.UI.WebControls.Button btnAdd;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            //权限验证
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_商品管理);

            // The browser calls the page's AllowPoints() script each time the points choice
            // changes.
            ddlAllowPoints.Attributes.Add("onchange", "AllowPoints()");

            // A postback argument of "spfl" or "dwgl" rebinds only the category or only the unit
            // list from the cache. The rest of the form keeps what the user typed.
            string eventarg = Request.Params[postEventArgumentID];
            if (!string.IsNullOrEmpty(eventarg))
            {
                switch (eventarg)
                {
                    case "spfl":
                        ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                        ddlCommodityType.DataBind();
                        break;
                    case "dwgl":
                        ddlUnit.DataSource = swq.Cache.Fill(swq.Cache.GetUnit(), Rs.Strings.请选择);
                        ddlUnit.DataBind();
                        break;
                }
            }
            if (!IsPostBack)
            {
                ddlCommodityType.DataSource = swq.Cache.Fill(swq.Cache.GetCommodityType(), Rs.Strings.请选择);
                ddlCommodityType.DataBind();

                ddlUnit.DataSource = swq.Cache.Fill(swq.Cache.GetUnit(), Rs.Strings.请选择);
                ddlUnit.DataBind();

                // CommodityID in the query string selects edit mode. If no row comes back, the
                // form simply stays blank.
                if (!string.IsNullOrEmpty(Request.QueryString["CommodityID"]))
                {
                    DataTable dt = db.Commodity.GetCommodity(
                        swq.Tools.GetInt(Request.QueryString["CommodityID"])
                        );

                    if (dt.Rows.Count > 0)
                    {
                        tbxCommodityName.Text = dt.Rows[0]["CommodityName"].ToString();
                        swq.Web.Selected(ddlCommodityType, dt.Rows[0]["CommodityTypeID"], HistoryKeys.CommodityTypeID);
                        swq.Web.Selected(ddlUnit, dt.Rows[0]["UnitName"]);
                        tbxPurchasePrice.Text = dt.Rows[0]["PurchasePrice"].ToString();
                        tbxUnitPrice.Text = dt.Rows[0]["UnitPrice"].ToString();
                        tbxSpecification.Text = dt.Rows[0]["Specification"].ToString();
                        tbxWarnAmount.Text = dt.Rows[0]["WarnAmount"].ToString();
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlAllowPoints, dt.Rows[0]["AllowPoints"]);
                        tbxPoints.Text = dt.Rows[0]["Points"].ToString();
                        swq.Web.Selected(ddlLockState, dt.Rows[0]["LockState"]);
                        tbxBarcode.Text = dt.Rows[0]["Barcode"].ToString();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["CommodityName"]))
                    {
                        tbxCommodityName.Text = Request.QueryString["CommodityName"];
                    }
                    // A new commodity starts with the second lock-state entry selected.
                    ddlLockState.SelectedIndex = 1;

                    StringBuilder sb = new StringBuilder();

                    // With no commodity categories cached, the notice shows a link to create one.
                    // Otherwise Ann1 gets an empty string, which clears any notice.
                    if (swq.Cache.GetCommodityType().Rows.Count == 0)
                    {
                        sb.AppendFormat("<a href='{0}'>请先创建商品分类</a>。", "CommodityType.aspx");
                    }

                    Ann1.Text = sb.ToString();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Every check below adds to the same Message, so the user sees all errors at once.
            // Saving happens only when CallValidate returns true.
            Message message = new Message();
            // A category value of "0" counts as no category chosen.
            if (ddlCommodityType.SelectedValue == "0")
            {
                message.Add("请选择产品分类！");
            }

            // The unit is checked by its displayed text, not its value, against the placeholder
            // text.
            if (ddlUnit.SelectedItem.Text == Rs.Strings.请选择)
            {
                message.Add("请选择单位！");
            }
            if (tbxCommodityName.Text.Trim() == "")
            {
                message.Add("请输入名称！");
            }
            // The warning amount is checked for non-empty integer text here. It must be an integer,
            // because int.Parse below throws otherwise.
            int warnAmount;
            if (tbxWarnAmount.Text.Trim() == "" || !int.TryParse(tbxWarnAmount.Text, out warnAmount))
            {
                message.Add("请输入库存警示数！");
            }

            // Only negative prices are rejected, so zero passes for both the purchase and the
            // selling price.
            if (swq.Tools.GetDecimal(tbxPurchasePrice.Text) < 0)
            {
                message.Add("请正确输入进价！");
            }
            if (swq.Tools.GetDecimal(tbxUnitPrice.Text) < 0)
            {
                message.Add("请正确输入售价！");
            }

            if (message.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["CommodityID"]))
                {
                    // The duplicate check counts existing rows whose CommodityName equals the
                    // trimmed input. Any count above zero blocks the insert.
                    int Count = db.GetCount("Commodity", "CommodityName", tbxCommodityName.Text.Trim());
                    if (Count == 0)
                    {
                        db.Commodity.InsertCommodityTran(
                            tbxCommodityName.Text,
                            int.Parse(ddlCommodityType.SelectedValue),
                            ddlCommodityType.SelectedItem.Text,
                            ddlUnit.SelectedItem.Text,
                            swq.Tools.GetDecimal(tbxPurchasePrice.Text),
                            swq.Tools.GetDecimal(tbxUnitPrice.Text),
                            tbxSpecification.Text,
                            int.Parse(tbxWarnAmount.Text),
                            int.Parse(ddlAllowPoints.SelectedValue),
                            swq.Tools.GetInt(tbxPoints.Text),
                            tbxRemark.Text,
                            int.Parse(ddlLockState.SelectedValue),
                            tbxBarcode.Text.Trim()
                            );

                        // The cached commodity list is dropped so the next read reloads it with
                        // the new row.
                        swq.Cache.RemoveCache("caCommodity");
                        // Registers a script under the key "__mt_setid" that calls post() on the
                        // parent window.
                        swq.JScript.AddJs("__mt_setid", "parent.post();");
                    }
                    else
                    {
                        VELLEREN.Message.Show("商品名称已存在。");
                    }
                }
                else
                {
                    // The update uses the query-string CommodityID as its key. This path does no
                    // duplicate-name check.
                    db.Commodity.UpdateCommodityTran(
                        tbxCommodityName.Text,
                        int.Parse(ddlCommodityType.SelectedValue),
                        ddlCommodityType.SelectedItem.Text,
                        ddlUnit.SelectedItem.Text,
                        swq.Tools.GetDecimal(tbxPurchasePrice.Text),
                        swq.Tools.GetDecimal(tbxUnitPrice.Text),
                        tbxSpecification.Text,
                        int.Parse(tbxWarnAmount.Text),
                        int.Parse(ddlAllowPoints.SelectedValue),
                        swq.Tools.GetInt(tbxPoints.Text),
                        tbxRemark.Text,
                        int.Parse(ddlLockState.SelectedValue),
                        tbxBarcode.Text.Trim(),
                        int.Parse(Request.QueryString["CommodityID"])
                        );

                    swq.Cache.RemoveCache("caCommodity");
                    // The update is logged as a user event before the page navigates away.
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }
    }
}
