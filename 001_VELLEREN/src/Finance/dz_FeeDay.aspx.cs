/*
 * Lists total payments per user for one day, given by the required today query value, 10 rows per
 * page. The header label shows the date, a weekday character from GetWeek and the school, and is
 * set on every request. The day-change buttons redirect with a new today value and carry geturl
 * forward. The query sums payments of type 1 or 2 for that day, grouped by user, and also by
 * school when the signed-in user has one.
 */
using System;
using System.Data;
using System.Data.OleDb;

using System.Web.UI.WebControls;

namespace VELLEREN.Finance
{
	public class dz_FeeDay : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labDateAndTime;
        protected System.Web.UI.WebControls.Label labMonth;
        protected System.Web.UI.WebControls.Repeater repBlock;
        protected VELLEREN.Mobile.User_Col.col_LessonDay col_LessonDay1;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        private System.Collections.ArrayList al = new System.Collections.ArrayList();

        protected void Page_Load(object sender, System.EventArgs e)
		{
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);
            // today is parsed on every request, postbacks included, so the header stays filled.
            DateTime today = DateTime.Parse(Request.QueryString["today"]);
            labDateAndTime.Text = (String.Format("{0}   星期{1}", today.ToString("yyyy年M月d日"), GetWeek(today)) + " " + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区"));
            if (!IsPostBack)
            {
                Bind(DateTime.Parse(Request.QueryString["today"]));
            }
        }
        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Each button redirects rather than rebinding, and copies geturl forward so a back
            // link keeps working across day changes.
            new UrlParameters().Add("today", cDateTime.Now.Date.ToString())
.Add("geturl", Request.QueryString["geturl"])
                  .Go();
        }
        protected void btnUp_Click(object sender, EventArgs e)
        {
            DateTime DateAndTime = DateTime.Parse(Request.QueryString["today"]);
            // Previous and next move the date by one day from its midnight, e.g. 1 March goes back
            // to 28 or 29 February.
            new UrlParameters().Add("today", DateAndTime.Date.AddDays(-1).ToString())
.Add("geturl", Request.QueryString["geturl"])
                  .Go();
        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            DateTime DateAndTime = DateTime.Parse(Request.QueryString["today"]);
            new UrlParameters().Add("today", DateAndTime.Date.AddDays(1).ToString())
.Add("geturl", Request.QueryString["geturl"])
                  .Go();
        }
        private void Bind(DateTime date)
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 10;
            record.autoPageSize = false;
            record.Mobile = true;
            repBlock.DataSource = bind(record, UserInfo.SchoolID,date);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int SchoolID,DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = conn;
                string Where = null;

                // The parameters are bound by position, so start, end and then school must match
                // the order of the placeholders.
                myCommand.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                myCommand.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    Where += swq.Data.And(Where) + "Payment.PostSchoolID = @SchoolID";
                    myCommand.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // With a school set, the SchoolID column is PostSchoolID and it is part of the
                // grouping. Otherwise it is the constant 0 and rows are grouped by user only, so a
                // user's totals across schools merge into one row.
                if (SchoolID > 0)
                {
                    Where = @"Select 
                        Payment.UserID, 
                        Payment.TrueName, 
                        Payment.PostSchoolID as SchoolID,
                        Sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where 
                        Payment.PaymentTypeID in (1,2) 
                        and Payment.DateAndTime >= @StartDate 
                        and Payment.DateAndTime < @EndDate 
                        " + (String.IsNullOrEmpty(Where) ? "" : " and " + Where) + " Group by Payment.UserID,Payment.TrueName,Payment.PostSchoolID";
                }
                else
                {
                    Where = @"Select 
                        Payment.UserID, 
                        Payment.TrueName, 
                        0 as SchoolID,
                        Sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where 
                        Payment.PaymentTypeID in (1,2) 
                        and Payment.DateAndTime >= @StartDate 
                        and Payment.DateAndTime < @EndDate 
                        " + (String.IsNullOrEmpty(Where) ? "" : " and " + Where) + " Group by Payment.UserID,Payment.TrueName";
                }
                myCommand.CommandText = Where;
                // The page described by record (10 rows) is returned, and the same record feeds
                // the pager buttons.
                DataTable DT = Pager.accRecord(myCommand, record);
                return DT;
            }
        }
        public string GetWeek(object d)
        {
            // Only a DateTime gives a weekday character, e.g. Monday gives "一", which the header
            // puts after 星期; any other value gives an empty string.
            if (d is DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        return "日";
                    case DayOfWeek.Monday:
                        return "一";
                    case DayOfWeek.Tuesday:
                        return "二";
                    case DayOfWeek.Wednesday:
                        return "三";
                    case DayOfWeek.Thursday:
                        return "四";
                    case DayOfWeek.Friday:
                        return "五";
                    case DayOfWeek.Saturday:
                        return "六";
                    default:
                        return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
