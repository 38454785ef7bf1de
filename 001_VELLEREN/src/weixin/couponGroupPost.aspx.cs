/*
 * Edits or creates one coupon group. With a CouponGroupID in the query string, the first load
 * copies that record into the form and the post button updates it. Without one, the post button
 * inserts a new group. Permission checks and the calendar hooks on both date boxes run on every
 * request. HtmlEncode, with checkHtml, returns markup-looking text unchanged and encodes
 * everything else.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using VELLEREN.api;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.weixin
{
    public partial class couponGroupPost : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);

            CallPurview(Purviews.媒体_媒体管理员_微信优惠券管理);

            swq.JScript.wpCalendar();

            // Both date boxes call showCalendar on focus, and these attributes are set on every
            // request, postbacks included.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                if (string.IsNullOrEmpty(Request.QueryString["CouponGroupID"]))
                {
                }
                else
                {
                    // A non-numeric CouponGroupID makes int.Parse throw, and an id with no
                    // matching row makes Rows[0] throw.
                    DataTable dt = db.wx_Coupon.GetCouponGroup(int.Parse(Request.QueryString["CouponGroupID"]));

                    tbxCouponGroupName.Text = dt.Rows[0]["CouponGroupName"].ToString();
                    tbxImage1.Text = dt.Rows[0]["Cover"].ToString();
                    tbxImage2.Text = dt.Rows[0]["Succeed"].ToString();
                    tbxImage3.Text = dt.Rows[0]["Fail"].ToString();
                    tbxAmount.Text = dt.Rows[0]["Amount"].ToString();
                    tbxAmountOfMoney.Text = dt.Rows[0]["AmountOfMoney"].ToString();
                    tbxMaxBuyMoney.Text = dt.Rows[0]["MaxBuyMoney"].ToString();
                    swq.Web.Selected(ddlTakeType, dt.Rows[0]["TakeType"]);
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    // StartDate and EndDate are cast straight to DateTime, so a DBNull in either
                    // throws. The "d" format gives the current culture's short date.
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("d");
                    tbxEndDate.Text = ((DateTime)dt.Rows[0]["EndDate"]).ToString("d");
                    tbxOrders.Text = dt.Rows[0]["Orders"].ToString();
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();

            // Only the name is checked. Amount, money and order fields go through the swq.Tools
            // helpers.
            if (tbxCouponGroupName.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入主题);
            }

            if (msg.CallValidate())
            {
                // Whether CouponGroupID is present picks the path. If it is missing or empty, a
                // new group is inserted and the page returns to the list. Otherwise the existing
                // group is updated, the update is logged, and Goto() is called without a target.
                if (string.IsNullOrEmpty(Request.QueryString["CouponGroupID"]))
                {
                    // The end date goes through swq.Data.GetDayMaxTime, while the start date is
                    // sent as typed. The literal 0 after the amount fills a slot the update call
                    // does not have. ddlTakeType's value must parse as an int or int.Parse throws.
                    db.wx_Coupon.InsertCouponGroupTran(
                        tbxCouponGroupName.Text,
                        tbxStartDate.Text,
                        swq.Data.GetDayMaxTime(tbxEndDate.Text).ToString(),
                        swq.Tools.GetInt(tbxAmount.Text),
                        0,
                        swq.Tools.GetDecimal(tbxAmountOfMoney.Text), swq.Tools.GetDecimal(tbxMaxBuyMoney.Text),
                        tbxImage1.Text, tbxImage2.Text, tbxImage3.Text,
                        int.Parse(ddlTakeType.SelectedValue),
                        tbxRemark.Text,
                        cDateTime.Now.ToString(),
                        UserInfo.UserID,
                        swq.Tools.GetInt(tbxOrders.Text));
                    swq.Web.Goto("couponGroupList.aspx");
                }
                else
                {
                    db.wx_Coupon.UpdateCouponGroupTran(
                        tbxCouponGroupName.Text,
                        tbxStartDate.Text,
                        swq.Data.GetDayMaxTime(tbxEndDate.Text).ToString(),
                        swq.Tools.GetInt(tbxAmount.Text),
                        swq.Tools.GetDecimal(tbxAmountOfMoney.Text),
                        swq.Tools.GetDecimal(tbxMaxBuyMoney.Text),
                        tbxImage1.Text, tbxImage2.Text, tbxImage3.Text,
                        int.Parse(ddlTakeType.SelectedValue),
                        tbxRemark.Text,
                        cDateTime.Now.ToString(),
                        UserInfo.UserID,
                        swq.Tools.GetInt(tbxOrders.Text),
                        int.Parse(Request.QueryString["CouponGroupID"]));

                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }

        #region  
        public bool checkHtml(string htmlStr)
        {
            // The pattern needs some character before '<' and after '>', so "a<b>c" matches while
            // "<b>x" does not. The '.' does not match a newline.
            string regexstr = @".<[^>]+>.";
            return Regex.IsMatch(htmlStr, regexstr);
        }

        public string HtmlEncode(object code)
        {
            if (code == null) { return ""; }
            string str = code.ToString();
            // Text matching checkHtml is returned unencoded. Only other text goes through the
            // custom encoder.
            if (checkHtml(str))
            {
                return str;
            }

            // HttpUtility.HtmlEncode 在编码以下方面存在问题：
            // 它会编码一些可能显示出来的 ASCII 字符，如星号 (*)、句号 (.)、连字符 (-) 和下划线 (_)。
            // 它会对国际化数据(如非拉丁字母)进行编码。此行为依赖于浏览器。

            // 所以这里使用自定义HtmlEncode() 方法。
            return VELLEREN.swq.Tools.HtmlEncode(str);
        }
        #endregion
    }
}
