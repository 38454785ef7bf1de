/*
 * Shows a class's purchase options to a signed-in student and completes the sale. The sale is paid
 * from the wallet balance or by creating a bill and sending the browser to a payment page.
 * Page_Load authenticates, turns away time conflicts, builds the quantity list, primes ViewState
 * and locks the class. Changing the quantity recomputes unit fee, coupon and total into ViewState,
 * and btnBuy_Click charges from those same ViewState values. CourseID and SchoolID must be stored
 * on the first load, because every later repricing reads them from ViewState.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Data.OleDb;
using VELLEREN.Kernel;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;


namespace VELLEREN.Mobile.Student
{
    public partial class BuyClass : staticStudentInfo
    {
        /// <summary>
        /// The base page for this class is built with automatic redirect off, so the VLogin calls
        /// here are what send guests to the login page. They rely on StuInfo, which the base
        /// class's own Load handler assigns.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request.QueryString["goto"]))
            {
                this.VLogin();     //验证登录
            }
            else
            {
                // A goto request from inside the WeChat browser goes through oauth_login.ashx
                // first. The return address is this page with goto removed, so coming back does
                // not trigger the redirect again.
                if (Request.UserAgent.ToLower().Contains("micromessenger"))
                {
                    QueryString qs = new QueryString(Request.Url.Query);
                    qs.Remove("goto");
                    string geturl = "../mobile/student/buyclass.aspx" + qs.PingQuery();
                    Response.Redirect(seltevio.SystemVirtualPath + "weixin/oauth_login.ashx?geturl=" + HttpContext.Current.Server.UrlEncode(geturl));
                }
                else
                {
                    this.VLogin();     //不是微信，验证登录
                }
            }

            if (!IsPostBack)
            {
                //清除半小时未支付的账单;
                StuBuyManager.ClearLockClass(seltevio.PayMinutes);

                // Response.Redirect ends the request here, so a class that overlaps the student's
                // timetable is neither priced nor locked.
                if (db.LessonTime.IsConflict(this.StuInfo.StudentID, int.Parse(Request.QueryString["ClassID"]), false))
                {
                    Response.Redirect(string.Format("TimeConflict.aspx?classid={0}&geturl={1}", Request.QueryString["ClassID"], seltevio.Web.PathAndQuery()));
                }

                // An unknown ClassID gives an empty table, and Rows[0] throws.
                DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                labClassName.Text = dt.Rows[0]["ClassName"].ToString();
                int UnitID = (int)dt.Rows[0]["UnitID"];
                string UnitName = (string)dt.Rows[0]["UnitName"];

                // These entries survive postbacks and are the only inputs autoPrice, AllFee and
                // btnBuy_Click use. The money values start at zero so AllFee is defined even when
                // no quantity is ever selected.
                this.ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];
                this.ViewState["CourseID"] = (int)dt.Rows[0]["CourseID"];
                this.ViewState["Amount"] = decimal.Zero;
                this.ViewState["Fav"] = decimal.Zero;

                this.ViewState["Fee"] = decimal.Zero;

                if (UnitID == 1)            //课时
                {
                    decimal Lessons1 = (decimal)dt.Rows[0]["Lessons"] - (decimal)dt.Rows[0]["CourseProgress"];
                    ddlAmount.Items.Clear();
                    // start is the smaller of the remaining lessons and MinBuyAmount. Items are
                    // added for start, each multiple of ten above it and the exact remainder.
                    // Example: remainder 25 with MinBuyAmount 5 gives 5, 10, 20, 25, and remainder
                    // 3 gives only 3. A fractional remainder such as 12.5 never equals i, so its
                    // list ends at 10.
                    decimal start = (Lessons1 < (decimal)seltevio.MinBuyAmount) ? Lessons1 : (decimal)seltevio.MinBuyAmount;
                    for (int i = 1; i <= Lessons1; i++)
                    {
                        if (((i % 10 == 0 || i == Lessons1) || (decimal)i == start) && (decimal)i >= start)
                        {
                            // The quantity is passed in, so each item shows the unit price for
                            // that package size.
                            decimal morePrice = BillManager.GetMorePrice((int)dt.Rows[0]["CourseID"], (int)dt.Rows[0]["SchoolID"], i);
                            ListItem item = new ListItem();
                            item.Text = i + "×" + morePrice.ToString("c2");
                            item.Value = i.ToString();
                            ddlAmount.Items.Add(item);
                        }
                    }
                    seltevio.Web.Selected(ddlAmount, Lessons1);
                }

                // Calling the handler directly fills Fee, Fav and the total on first render, since
                // SelectedIndexChanged does not fire on a plain GET. With an empty list,
                // SelectedItem is null and everything stays zero.
                ddlAmount_SelectedIndexChanged(ddlAmount, new EventArgs());

                //锁定课
                //检查是否以购买此课
                bool existStuClaso = db.IsExist("StuClass", "ClassID", dt.Rows[0]["ClassID"].ToString(), "StudentID=" + this.StuInfo.StudentID);

                // A lock is inserted only when the student has no StuClass row for this class, so
                // an already enrolled student never gets one.
                if (!existStuClaso)
                {
                    StuBuyManager.InsertLockClass(int.Parse(Request.QueryString["ClassID"]), StuInfo.StudentID);
                }
            }
        }


        /// <summary>
        /// If the wallet cannot cover AllFee, a bill is created and the browser is sent to pay it;
        /// otherwise BuyToClass charges the wallet. Both calls return text starting with OK on
        /// success, and any other text is shown as the error.
        /// </summary>
        protected void btnBuy_Click(object sender, EventArgs e)
        {
            VerifyPost();

            decimal availableMoney = Convert.ToDecimal(db.GetValue("Student", "AvailableMoney", "StudentID", StuInfo.StudentID));

            if (availableMoney < this.AllFee())
            {
                string result = StuBuyManager.BuyToBill(StuInfo.StudentID, int.Parse(Request.QueryString["ClassID"]), (decimal)this.ViewState["Amount"], (decimal)this.ViewState["Fee"], 3,"微信扫码");
                VELLEREN.Kernel.AttendManager.FingerFaceLog(StuInfo.StudentID);
                if (result.StartsWith("OK"))
                {
                    // A successful bill result reads OK,<billID>.
                    long billID = long.Parse(result.Split(',')[1]);

                    // The delayed cleanup is keyed by the bill ID without its first four digits,
                    // so 123456789 becomes 56789. The ID needs at least five digits, or the parse
                    // throws.
                    int count = int.Parse(billID.ToString().Substring(4));
                    // When AsynCount is on, a DeleteBill task is queued to run PayMinutes from
                    // now.
                    if (seltevio.AsynCount)
                    {
                        AsyncUpdate.InsertAsynUpdate(AsyncUpdate.AsynDataType.DeleteBill, count, DateTime.Now.AddMinutes(seltevio.PayMinutes).ToString());   //清除半小时未支付的账单;
                    }

                    //跳转到微信支付页面
                    if (!Request.UserAgent.ToLower().Contains("micromessenger"))
                    {
                        // Outside WeChat, wxpayment.aspx receives the student, total and bill in
                        // its query. Setting top.location navigates the whole window, not just
                        // this frame.
                        string geturl = seltevio.URLAuthority + seltevio.SystemVirtualPath + string.Format(@"wxpayment.aspx?studentid={0}&price={1}&billid={2}&geturl={3}", StuInfo.StudentID, AllFee(), billID, seltevio.Web.PathAndQuery());
                        seltevio.JScript.AddJs("", "top.location=\"" + geturl + "\";");
                    }
                    else
                    {
                        // Inside WeChat, a payment log is written first under a 20-digit
                        // time-stamp ID and stores the bill ID. That log ID, not the bill ID, is
                        // what weixin/payment.aspx receives as id.
                        string paymentLogID = cDateTime.Now.ToString("yyyyMMddHHmmssffffff");

                        db.PaymentLog.InsertPaymentLogTran(
                            paymentLogID
                            , seltevio.Tools.GetDecimal(this.AllFee())
                            , StuInfo.StudentID
                            , db.GetValue("Student", "StudentName", "StudentID", StuInfo.StudentID).ToString()
                            ,1
                            , billID);

                        string geturl = seltevio.SystemVirtualPath+"weixin/payment.aspx" +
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
                // On success, the enrolment event is raised before the message sends the user to
                // StuClass.aspx.
                string result = StuBuyManager.BuyToClass(StuInfo.StudentID, int.Parse(Request.QueryString["ClassID"]), (decimal)this.ViewState["Amount"], (decimal)this.ViewState["Fee"], 2,"钱包");

                if (result.StartsWith("OK"))
                {
                    seltevio.SystemMsg.Event_StuClass(int.Parse(Request.QueryString["ClassID"]), StuInfo.StudentID, 0, 0);
                    Message.Show("购班成功。", "StuClass.aspx", MessageMode.Script, true, true);
                }
                else
                {
                    Message.Show(result, true, true);
                }

            }

        }

        #region 手动计算金额

        /// <summary>
        /// Order matters here: Fav looks up coupons by Fee times Amount, and AllFee adds the
        /// resulting Fav.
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

        #endregion

        #region 计算总额

        /// <summary>
        /// Fav is zero or negative. Example: Fee 30, Amount 10 and a 50 coupon give 30 × 10 − 50 =
        /// 250.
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

            // Coupons are matched against the pre-discount subtotal, and the first row wins. When
            // no row comes back, Fav resets to zero and the label is cleared.
            DataTable dt = db.wx_Coupon.GetCoupon((decimal)this.ViewState["Fee"] * (decimal)this.ViewState["Amount"], this.StuInfo.StudentID);
            if (dt.Rows.Count > 0)
            {
                couponID = (int)dt.Rows[0]["CouponID"];
                this.ViewState["Fav"] = -(decimal)dt.Rows[0]["AmountOfMoney"];

                if ((decimal)this.ViewState["Fav"] < 0) labFav.Text = "已享受优惠券" + (-(decimal)this.ViewState["Fav"]).ToString("c2") + "，券号："+couponID + "。";
            }
            else
            {
                this.ViewState["Fav"] = decimal.Zero;
                labFav.Text = "";
            }
        }

        #endregion

        /// <summary>
        /// Also called directly from Page_Load; an empty list leaves the stored values untouched.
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
    }

}
