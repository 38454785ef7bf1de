/*
 * Lists the signed-in student's own coupons that are currently valid. Page_Load applies the same
 * WeChat-or-mobile sign-in checks as the coupon group list, titles the page with the student's
 * name and binds on the first request. bind joins each coupon to its group to pick up the cover
 * image. Repeater1_ItemDataBound then shows that cover or a text block for each row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile.Student

{
    public class StuCoupon : staticStudentInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {

            // The WeChat checks run only when the user agent contains "micromessenger" and swq.wx
            // is 2. Every failed check redirects away, and the redirect ends the response.
            if (Request.UserAgent.ToLower().Contains("micromessenger") && swq.wx == 2)
            {
                swq.wxUserInfo user = new swq.wxUserInfo();
                //检查是否微信登录
                if (!user.Login)
                {
                    Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
                }
                //检查是否是学员登录
                else
                {
                    //检查是否学员
                    if (user.UserType == 3)
                    {
                        // A WeChat user of type 3 gets the message that staff accounts cannot use
                        // this area.
                        Message.Show("员工帐号不能访问此区域。", MessageMode.Redirect, true);
                    }
                }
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

            // The title is the student's name followed by the words for their coupons.
            this.Title = StuInfo.StudentName + "的优惠券";
            if (!IsPostBack)
            {
                Bind();
                DataBind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 100;
            record.AllShow = false;
            // The student id comes from the session, so each student sees only their own coupons;
            // at most 100 rows are returned.
            this.Repeater1.DataSource = bind(record, StuInfo.StudentID);
            this.Repeater1.DataBind();
        }
        private System.Data.DataTable bind(VirtualRecord record, int StudentID)
        {

            using (System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                con.Open();
                System.Data.OleDb.OleDbCommand com = new System.Data.OleDb.OleDbCommand();
                com.Connection = con;
                // The join adds wx_CouponGroup.Cover to every wx_Coupon column. Rows are kept only
                // while now falls inside the coupon's own start and end dates and State is 0, with
                // the newest start first.
                com.CommandText = @"Select 
                                                            wx_Coupon.*,
                                                            wx_CouponGroup.Cover 
                                                            from wx_Coupon,wx_CouponGroup 
                                                            where wx_Coupon.CouponGroupID = wx_CouponGroup.CouponGroupID 
                                                            and wx_Coupon.StartDate <= @DateAndTime and wx_Coupon.EndDate >= @DateAndTime
                                                            and wx_Coupon.StudentID = " + StudentID + " and wx_Coupon.State = 0 order by wx_Coupon.StartDate desc";
                // The current time is passed as a timestamp parameter for the date comparisons.
                com.Parameters.Add("@DateAndTime", System.Data.OleDb.OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                System.Data.DataTable dt = Pager.accRecord(com, record);

                return dt;
            }
        }
        public string getType(object value)
        {
            // 0 maps to the content label and 1 to the link label; any other value, or a
            // non-integer such as a database null, gives an empty string.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0:
                        return "内容";
                    case 1:
                        return "链接";
                }
            }
            return "";
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {

        }

        protected void btnClear_Click(object sender, EventArgs e)
        {

        }

        protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Only item and alternating rows carry data. A non-empty cover becomes the image
            // block's background and hides the text block; otherwise only the text block shows.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                System.Data.DataRowView rowv = (System.Data.DataRowView)e.Item.DataItem;
                HtmlGenericControl divImage = (HtmlGenericControl)e.Item.FindControl("divImage");
                HtmlGenericControl divText = (HtmlGenericControl)e.Item.FindControl("divText");
                // The as-cast returns null for a database null, which counts as no cover.
                string url = rowv["Cover"] as string;
                if (!string.IsNullOrEmpty(url))
                {
                    divImage.Visible = true;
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
