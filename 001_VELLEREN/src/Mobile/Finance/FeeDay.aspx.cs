/*
 * Shows, for the day in the required today query value, how much each operator took in type 1 and
 * 2 payments, ten rows per mobile page. Page_Load sets the date heading on every request and binds
 * only on the first. The Today, previous and next buttons build a new today value and carry geturl
 * along unchanged. With a positive user SchoolID the totals are grouped per operator and school.
 * Otherwise they are merged across schools and SchoolID is reported as 0.
 */
namespace VELLEREN.Mobile.Finance
{
    using VELLEREN.Kernel;
    using VELLEREN.Mobile.User_Col;
    using Newtonsoft.Json.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System;
    using System.Data;
    using System.Reflection;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using static VELLEREN.swq;
    using VELLEREN.Mobile.User_Col;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using static VELLEREN.swq;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    public partial class FeeDay : m.autoUserInfo
    {
        System.Collections.ArrayList al = new System.Collections.ArrayList();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            col_Header1.SelectedModule = User_Col.Module.caiwu;
            CallPurviewGroup(PurviewGroup.财务管理权限);

            // today must be present and parseable, or DateTime.Parse throws; this runs on
            // postbacks too.
            DateTime date = DateTime.Parse(Request.QueryString["today"]);

            // The heading is the date followed by 星期 and the day character from GetWeek, so a
            // Wednesday ends in 星期三.
            labDateAndTime.Text = string.Format("{0}   星期{1}", date.ToString("yyyy年M月d日"), GetWeek(date));

            if (!IsPostBack)
            {
                Bind(DateTime.Parse(Request.QueryString["today"]));
            }
        }


        protected void btnShow_Click(object sender, System.EventArgs e)
        {
            UrlParameters urlParameters = new UrlParameters();

            // Today jumps to the current date at midnight and keeps the caller's geturl.
            urlParameters.Add("today", cDateTime.Now.Date.ToString());

            urlParameters.Add("geturl", Request.QueryString["geturl"]);

            urlParameters.Go();

        }

        protected void btnUp_Click(object sender, System.EventArgs e)
        {

            DateTime date = DateTime.Parse(Request.QueryString["today"]);

            UrlParameters urlParameters = new UrlParameters();

            // Only the date part is stepped, so from any time of day this lands on midnight of the
            // previous day.
            urlParameters.Add("today", date.Date.AddDays(-1).ToString());

            urlParameters.Add("geturl", Request.QueryString["geturl"]);

            urlParameters.Go();

        }

        protected void btnDown_Click(object sender, System.EventArgs e)
        {
            DateTime date = DateTime.Parse(Request.QueryString["today"]);

            UrlParameters urlParameters = new UrlParameters();

            urlParameters.Add("today", date.Date.AddDays(1).ToString());

            urlParameters.Add("geturl", Request.QueryString["geturl"]);

            urlParameters.Go();
        }





        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind(DateTime date)
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 10;
            record.autoPageSize = false;
            record.Mobile = true;

            repBlock.DataSource = bind(record, UserInfo.SchoolID, date);
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }


        /// <summary>
        /// 筛选
        /// </summary>
        private DataTable bind(VirtualRecord record, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                string condition = null;

                // OleDb binds by position, so StartDate, EndDate and then the optional SchoolID
                // are added in the order their placeholders appear. The window runs from midnight
                // to the next midnight, with the end excluded.
                comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    condition += Data.And(condition) + "Payment.PostSchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // Both statements return UserID, TrueName, SchoolID and PayMoney, so the repeater
                // sees the same columns. Without a school, SchoolID is the constant 0 and each
                // operator's totals span every school.
                if (SchoolID > 0)
                {
                    condition = @"Select 
                        Payment.UserID, 
                        Payment.TrueName, 
                        Payment.PostSchoolID as SchoolID,
                        Sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where 
                        Payment.PaymentTypeID in (1,2) 
                        and Payment.DateAndTime >= @StartDate 
                        and Payment.DateAndTime < @EndDate 
                        " + (String.IsNullOrEmpty(condition) ? "" : " and " + condition) + " Group by Payment.UserID,Payment.TrueName,Payment.PostSchoolID";
                }
                else
                {
                    condition = @"Select 
                        Payment.UserID, 
                        Payment.TrueName, 
                        0 as SchoolID,
                        Sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where 
                        Payment.PaymentTypeID in (1,2) 
                        and Payment.DateAndTime >= @StartDate 
                        and Payment.DateAndTime < @EndDate 
                        " + (String.IsNullOrEmpty(condition) ? "" : " and " + condition) + " Group by Payment.UserID,Payment.TrueName";
                }

                comm.CommandText = condition;

                // This call has to stay inside the using block, because the connection is closed
                // when the block ends.
                DataTable dt = Pager.accRecord(comm, record);

                return dt;
            }
        }
        public string GetWeek(object d)
        {
            // Maps a DateTime to the day character used after 星期, with Sunday as 日. Any
            // non-DateTime argument gives an empty string.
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
                return "";
        }
    }

}
