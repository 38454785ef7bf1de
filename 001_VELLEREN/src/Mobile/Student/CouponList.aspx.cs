/*
 * Lists coupon groups whose claim window contains the current time and, when the query string
 * carries action=add, first claims one coupon from a group for the signed-in student. Page_Load
 * enforces sign-in before anything else. WeChat visitors, when swq.wx is 2, go through the OAuth
 * login and all others through the mobile login page. It then handles the claim and binds the list
 * on the first request. Every claim outcome hides Repeater1 and writes either the group's image or
 * a text message into litMsg. Repeater1_ItemDataBound then chooses a cover image or a text block
 * for each row.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Student
{
    public class CouponList : staticStudentInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
        protected global::System.Web.UI.WebControls.Literal litMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack1;
        protected void Page_Load(object sender, EventArgs e)
        {

            // WeChat is detected by "micromessenger" in the lower-cased user agent, and both
            // conditions must hold; otherwise the ordinary login path below is used.
            if (Request.UserAgent.ToLower().Contains("micromessenger") && swq.wx == 2)
            {
                swq.wxUserInfo user = new swq.wxUserInfo();
                //检查是否微信登录
                if (!user.Login)
                {
                    // Response.Redirect with one argument ends the response, so nothing below runs
                    // for a visitor without a WeChat login; geturl carries the current path so the
                    // login can return here.
                    Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
                }
                //检查是否是学员登录
                else
                {
                    //检查是否学员
                    if (user.UserType == 3)
                    {
                        // A WeChat user of type 3 is shown the message that staff accounts cannot
                        // use this area, in redirect mode.
                        Message.Show("员工帐号不能访问此区域。", MessageMode.Redirect, true);
                    }
                }
                // A WeChat login alone is not enough: the student session must also be signed in,
                // or the visitor is sent back through the OAuth login.
                if (!StuInfo.Login)
                {
                    Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
                }
            }
            else
            {
                if (!StuInfo.Login)
                {
                    Response.Redirect(swq.SystemVirtualPath + "mobile/login.aspx?geturl=" + swq.Web.PathAndQuery());
                }
            }

            // The student's name is appended in parentheses to the page title.
            this.Title = "优惠券列表" + "(" + StuInfo.StudentName + ")";

            string action = Request.QueryString["action"] ?? "";

            if (action == "add")
            {
                string id = Request.QueryString["id"] ?? "";
                // Only the first row of the group table is read, and the id must parse as an
                // integer or int.Parse throws.
                System.Data.DataTable dt = db.wx_Coupon.GetCouponGroup(int.Parse(id));
                int Amount = (int)dt.Rows[0]["Amount"];
                int Progress = (int)dt.Rows[0]["Progress"];
                // A group whose Progress has reached Amount is used up, for example Amount 100 and
                // Progress 100. This branch returns at once, so the list is not bound either.
                if (Progress >= Amount)
                {
                    string Fail= dt.Rows[0]["Fail"].ToString();
                    Repeater1.Visible = false;
                    // When the Fail column is filled it is used as an image source instead of the
                    // text message; each outcome below follows the same pattern.
                    if (!string.IsNullOrEmpty(Fail))
                    {
                        this.litMsg.Text = string.Format("<img src='{0}' />", Fail);
                    }
                    else
                    {
                        this.litMsg.Text = string.Format("<div class='msg'>{0}</div>", "活动已结束。");
                    }
                    return;
                }
                // Both bounds are compared against cDateTime.Now. Outside the window the failure
                // output is shown, but unlike the branch above, control falls through to the bind
                // step.
                if ((DateTime)dt.Rows[0]["StartDate"] > cDateTime.Now	//未开始领券
                    || (DateTime)dt.Rows[0]["EndDate"] < cDateTime.Now)	//已结束领券
                {
                    string Fail = dt.Rows[0]["Fail"].ToString();
                    Repeater1.Visible = false;
                    if (!string.IsNullOrEmpty(Fail))
                    {
                        this.litMsg.Text = string.Format("<img src='{0}' />", Fail);
                    }
                    else
                    {
                        this.litMsg.Text = string.Format("<div class='msg'>{0}</div>", "活动已结束。");
                    }
                }
                else
                {
                    swq.wxUserInfo wxUserInfo = new swq.wxUserInfo();
                    // A student holds at most one coupon per group, so an existing row for this
                    // student and group gives the "already received" output instead of a new
                    // insert.
                    bool isExists = pi.db.isExist("Select CouponID from wx_Coupon where StudentID = " + StuInfo.StudentID + " and CouponGroupID = " + int.Parse(id));
                    if (!isExists)
                    {
                        // The coupon copies the group's amount, maximum purchase amount and start
                        // and end dates. It stores the WeChat openid only when a WeChat login is
                        // present, otherwise an empty string.
                        db.wx_Coupon.InsertCouponTran(int.Parse(id), StuInfo.Login ? StuInfo.StudentID : 0, cDateTime.Now.ToString(), (decimal)dt.Rows[0]["AmountOfMoney"], (decimal)dt.Rows[0]["MaxBuyMoney"], dt.Rows[0]["StartDate"].ToString(), dt.Rows[0]["EndDate"].ToString(), 1, 0, wxUserInfo.Login ? wxUserInfo.Openid : "", "", 0);
                        string Succeed = dt.Rows[0]["Succeed"].ToString();
                        Repeater1.Visible = false;
                        if (!string.IsNullOrEmpty(Succeed))
                        {
                            this.litMsg.Text = string.Format("<img src='{0}' />", Succeed);
                        }
                        else
                        {
                            this.litMsg.Text = string.Format("<div class='msg'>{0}</div>", "领券成功！");
                        }
                    }
                    else
                    {
                        string Fail = dt.Rows[0]["Fail"].ToString();
                        Repeater1.Visible = false;
                        if (!string.IsNullOrEmpty(Fail))
                        {
                            this.litMsg.Text = string.Format("<img src='{0}' />", Fail);
                        }
                        else
                        {
                            this.litMsg.Text = string.Format("<div class='msg'>{0}</div>", "已领。");
                        }
                    }
                }
            }
            // Binding happens only on the first request; on postbacks the repeater is restored
            // from view state.
            if (!IsPostBack)
            {
                Bind();
                DataBind();
            }

        }

        /// <summary>
        /// Binds at most 100 rows from one page of results.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 100;
            record.AllShow = false;
            this.Repeater1.DataSource = bind(record);
            this.Repeater1.DataBind();
        }
        private System.Data.DataTable bind(VirtualRecord record)
        {

            using (System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                con.Open();
                System.Data.OleDb.OleDbCommand com = new System.Data.OleDb.OleDbCommand();
                com.Connection = con;
                // Keeps only groups whose StartDate is not after now and whose EndDate is not
                // before now, newest start first.
                com.CommandText = "Select * from wx_CouponGroup where StartDate <= @DateAndTime and EndDate >= @DateAndTime order by StartDate desc";
                com.Parameters.Add("@DateAndTime", System.Data.OleDb.OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                // The table is filled while the connection is open; the using block closes the
                // connection afterwards and leaves the caller a disconnected table.
                System.Data.DataTable dt = Pager.accRecord(com, record);

                return dt;
            }
        }
        protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no data item, so only item and alternating
            // rows are handled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                System.Data.DataRowView rowv = (System.Data.DataRowView)e.Item.DataItem;
                HtmlGenericControl divImage = (HtmlGenericControl)e.Item.FindControl("divImage");
                HtmlGenericControl divText = (HtmlGenericControl)e.Item.FindControl("divText");
                // The as-cast yields null for a database null, which the empty check below treats
                // as no cover.
                string url = rowv["Cover"] as string;
                if (!string.IsNullOrEmpty(url))
                {
                    divImage.Visible = true;
                    // The cover URL goes straight into the background-image style, and the text
                    // block is hidden so that only one of the two shows.
                    divImage.Style.Add(HtmlTextWriterStyle.BackgroundImage, url);
                    divText.Visible = false;
                }
                else
                {
                    divImage.Visible = false;
                    divText.Visible = true;
                }
            }
        }
    }
}
