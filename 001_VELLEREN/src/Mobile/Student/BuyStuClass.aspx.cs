/*
 * Renews an existing enrolment: the student picks how many more lessons to buy for the StuClass
 * row named in the query string. Payment comes from the wallet or goes through a bill and a
 * payment page. The first load reads the enrolment and its class, fills the quantity list and
 * primes ViewState. Quantity changes recompute unit fee, coupon and total, and btnBuy_Click
 * charges with ViewState Fee but takes the quantity from the dropdown itself. Guests are
 * redirected by the base page, so there is no VLogin call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.Web.UI;


namespace VELLEREN.Mobile.Student
{
    public partial class BuyStuClass : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The enrolment is fetched with the student's own ID; if no row matches, Rows[0]
                // throws before anything is shown.
                DataTable dtStuClass = db.StuMobile.GetStuClass(int.Parse(Request.QueryString["StuClassID"]),this.StuInfo.StudentID);
                object ExpiryDate = dtStuClass.Rows[0]["ExpiryDate"];

                DataTable dtClass = db.Class.GetClass((int)dtStuClass.Rows[0]["ClassID"]);
                labClassName.Text = dtClass.Rows[0]["ClassName"].ToString();
                int UnitID = (int)dtClass.Rows[0]["UnitID"];
                string UnitName = (string)dtClass.Rows[0]["UnitName"];
                // Remaining lessons are the class total minus its progress.
                decimal surplusLessons1 = (decimal)dtClass.Rows[0]["Lessons"] - (decimal)dtClass.Rows[0]["CourseProgress"];

                this.ViewState["CourseID"] = (int)dtClass.Rows[0]["CourseID"];
                this.ViewState["SchoolID"] = (int)dtClass.Rows[0]["SchoolID"];
                int ClassType = (int)dtClass.Rows[0]["ClassType"];
                object EndDate = dtClass.Rows[0]["EndDate"];

                decimal Lessons = (decimal)dtClass.Rows[0]["Lessons"];
                decimal ArrangeLessons = (decimal)dtClass.Rows[0]["ArrangeLessons"];

                this.ViewState["Amount"] = decimal.Zero;
                this.ViewState["Fee"] = decimal.Zero;
                this.ViewState["Fav"] = decimal.Zero;

                this.ViewState["SurplusLessons"] = surplusLessons1;


                if (UnitID == 1)            //课时
                {
                    labUnitName.Text = UnitName;
                    ddlAmount.Items.Clear();
                    // Same quantity rule as the class purchase: start is the smaller of the
                    // remainder and MinBuyAmount, then come multiples of ten and the exact
                    // remainder. For example, remainder 14 with MinBuyAmount 5 gives 5, 10 and 14.
                    decimal start = (surplusLessons1 < (decimal)seltevio.MinBuyAmount) ? surplusLessons1 : (decimal)seltevio.MinBuyAmount;
                    for (int i = 1; i <= surplusLessons1; i++)
                    {
                        if (((i % 10 == 0 || i == surplusLessons1) || (decimal)i == start) && (decimal)i >= start)
                        {
                            decimal morePrice = BillManager.GetMorePrice((int)dtClass.Rows[0]["CourseID"], (int)dtClass.Rows[0]["SchoolID"], i);
                            ListItem item = new ListItem();
                            item.Text = i + "×" + morePrice.ToString("c2");
                            item.Value = i.ToString();
                            ddlAmount.Items.Add(item);
                        }
                    }
                    seltevio.Web.Selected(ddlAmount, surplusLessons1);
                }

                // The direct call sets fee and total labels on first render; an empty list leaves
                // them at zero.
                ddlAmount_SelectedIndexChanged(ddlAmount, new EventArgs());
            }
        }


        /// <summary>
        /// Short funds create a bill through BuyStuClassToBill and go to payment; otherwise
        /// BuyStuClass charges the wallet. Both receive the quantity parsed from the current
        /// dropdown value, not ViewState Amount.
        /// </summary>
        protected void btnBuy_Click(object sender, EventArgs e)
        {

            VerifyPost();
            int surplusLessons = Convert.ToInt32(this.ViewState["SurplusLessons"]);

            int _amount = seltevio.Tools.GetInt((ddlAmount.SelectedValue));

            decimal availableMoney = Convert.ToDecimal(db.GetValue("Student", "AvailableMoney", "StudentID", StuInfo.StudentID));

            if (availableMoney < this.AllFee())
            {
                string result = StuBuyManager.BuyStuClassToBill(
                    StuInfo.StudentID
                    , int.Parse(Request.QueryString["StuClassID"])
                    , seltevio.Tools.GetInt((ddlAmount.SelectedValue))
                    , (decimal)this.ViewState["Fee"], 3, "微信扫码");
                VELLEREN.Kernel.AttendManager.FingerFaceLog(StuInfo.StudentID);
                if (result.StartsWith("OK"))
                {
                    // The bill number is the second comma field of an OK result.
                    long billID = long.Parse(result.Split(',')[1]);

                    // The bill ID without its first four digits keys the delayed DeleteBill task,
                    // so 123456789 gives 56789.
                    int count = int.Parse(billID.ToString().Substring(4));
                    if (seltevio.AsynCount)
                    {
                        AsyncUpdate.InsertAsynUpdate(AsyncUpdate.AsynDataType.DeleteBill, count, DateTime.Now.AddMinutes(seltevio.PayMinutes).ToString());   //清除半小时未支付的账单;
                    }
                    //跳转到微信支付页面
                    if (!Request.UserAgent.ToLower().Contains("micromessenger"))
                    {
                        // Outside WeChat, the bill and total go to wxpayment.aspx, and client
                        // script moves the top window there.
                        string geturl = seltevio.URLAuthority + seltevio.SystemVirtualPath + string.Format(@"wxpayment.aspx?studentid={0}&price={1}&billid={2}&geturl={3}", StuInfo.StudentID, AllFee(), billID, seltevio.Web.PathAndQuery());
                        seltevio.JScript.AddJs("__mt_pay", "top.location=\"" + geturl + "\";");
                    }
                    else
                    {
                        // In WeChat, a payment log keyed by a 20-digit time stamp is stored with
                        // the bill ID. That log ID is what weixin/payment.aspx receives.
                        string paymentLogID = cDateTime.Now.ToString("yyyyMMddHHmmssffffff");

                        db.PaymentLog.InsertPaymentLogTran(
                            paymentLogID
                            , seltevio.Tools.GetDecimal(this.AllFee())
                            , StuInfo.StudentID
                            , db.GetValue("Student", "StudentName", "StudentID", StuInfo.StudentID).ToString()
                            , 1
                            , billID);

                        string geturl = seltevio.SystemVirtualPath + "weixin/payment.aspx" +
                            "?price=" + seltevio.Tools.GetDecimal(this.AllFee()) +
                            "&body=" + Server.UrlEncode("网上购课") +
                            "&id=" + paymentLogID +
                            "&geturl=" + seltevio.Web.PathAndQuery();
                        seltevio.JScript.AddJs("__mt_pay", "top.location=\"" + geturl + "\";");
                    }
                }
                else
                {
                    Message.Show(result, true, true);
                }
            }
            else
            {
                string result = StuBuyManager.BuyStuClass(
                StuInfo.StudentID
                , int.Parse(Request.QueryString["StuClassID"])
                , int.Parse(ddlAmount.SelectedValue)
                , (decimal)this.ViewState["Fee"], 2, "钱包");

                if (result.StartsWith("OK"))
                {
                    // Success returns to the address in the caller's geturl query value.
                    Message.Show("续费成功。", Request.QueryString["geturl"], MessageMode.Script, true, true);
                }
                else
                {
                    Message.Show(result, true, true);
                }

            }

        }

        /// <summary>
        /// Shared by the dropdown's postback and the direct call from Page_Load.
        /// </summary>
        protected void ddlAmount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlAmount.SelectedItem != null)
            {
                decimal amount = decimal.Parse(ddlAmount.SelectedValue);
                this.ViewState["Amount"] = amount;
                this.autoPrice();
            }
        }

        /// <summary>
        /// The fee must be recomputed before Fav, because the coupon lookup uses Fee times Amount.
        /// </summary>
        private void autoPrice()
        {
            this.ViewState["Fee"] = VELLEREN.Kernel.BillManager.GetMorePrice(
                (int)this.ViewState["CourseID"],
                (int)this.ViewState["SchoolID"],
                (decimal)this.ViewState["Amount"]
                );

            this.Fav();

            labAllFee.Text = AllFee().ToString("c2");
        }

        #region 计算总额

        /// <summary>
        /// Example: Fee 25, Amount 14 and no coupon give 350.
        /// </summary>
        private decimal AllFee()
        {
            return (decimal)this.ViewState["Fee"] * (decimal)this.ViewState["Amount"] + (decimal)this.ViewState["Fav"];
        }

        #endregion

        #region 优惠券

        /// <summary>
        /// 计算优惠券
        /// </summary>
        private void Fav()
        {
            int couponID = 0;

            // The first matching coupon is taken and stored as a negative Fav. No match resets Fav
            // and clears the label.
            DataTable dt = db.wx_Coupon.GetCoupon((decimal)this.ViewState["Fee"] * (decimal)this.ViewState["Amount"], this.StuInfo.StudentID);
            if (dt.Rows.Count > 0)
            {
                couponID = (int)dt.Rows[0]["CouponID"];
                this.ViewState["Fav"] = -(decimal)dt.Rows[0]["AmountOfMoney"];

                if ((decimal)this.ViewState["Fav"] < 0) labFav.Text = "已享受优惠券" + (-(decimal)this.ViewState["Fav"]).ToString("c2") + "，券号：" + couponID + "。";
            }
            else
            {
                this.ViewState["Fav"] = decimal.Zero;
                labFav.Text = "";
            }
        }

        #endregion
    }
}
