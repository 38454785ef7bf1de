/*
 * Renders one month as an HTML calendar of daily income and expense totals and writes it into a
 * literal. The month comes from the DateAndTime query value or the current date. The grid is
 * widened to whole Monday-to-Sunday weeks, and one query loads every record in that range for the
 * user's school. Each day is then totalled in memory with DataTable.Select and Compute, and each
 * cell links to PostIncome.aspx for that day. The show, previous and next buttons redirect with a
 * new DateAndTime, so the calendar is built only on a non-postback load.
 */
using System;
using System.Data;
using System.Data.OleDb;
using VELLEREN;
using System.Web.UI.WebControls;
using System.Collections;
using System.Text;
using System.Web.UI;

namespace VELLEREN.Finance
{
    /// <summary>
    /// 月度收支日历
    /// </summary>
    public class IncomeTable : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labMonth;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.Literal litContent;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        private ArrayList al = new ArrayList();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_收支列表);
            if (!IsPostBack)
            {
                // month holds the displayed month's number; cells whose date falls in another
                // month get the "notmonth" class.
                int month = 0;
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"])
                        .ToString("yyyy年M月") + " " + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区");
                    month = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月") + " " + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区");
                    month = cDateTime.Now.Month;
                }
                // Both branches put a date into the text box, so parsing it here gives one start
                // point for the grid maths.
                DateTime today1 = DateTime.Parse(tbxDateAndTime.Text);

                DateTime MonthFistDate = new DateTime(today1.Year, today1.Month, 1);
                DateTime MonthLastDate = new DateTime(today1.Year, today1.Month,
                    DateTime.DaysInMonth(today1.Year, today1.Month));
                // The header starts on Monday, so the grid starts on the day after the Sunday that
                // GetSunday returns for the day before the 1st.
                DateTime FirstTime = swq.Tools.GetSunday(MonthFistDate.AddDays(-1)).AddDays(1);
                DateTime LastTime = swq.Tools.GetSunday(MonthLastDate);

                // When the Sunday found for the last day is not that day, a further week is added
                // so the grid reaches the end of the month.
                if (LastTime != MonthLastDate)
                {
                    LastTime = LastTime.AddDays(7);
                }
                // The upper bound is the last grid day's date plus 23:59:59, so records on that
                // whole day are loaded.
                DataTable DT = db.Income.GetIncome(FirstTime.ToString(), LastTime.ToString("d") + " 23:59:59",UserInfo.SchoolID);
                StringBuilder sbMsg = new StringBuilder();
                int i = 0;
                DateTime date = FirstTime;
                sbMsg.AppendLine("<table style=\"width:100%;\" cellpadding=\"1\" cellspacing=\"1\"" +
                          " class=\"mt-tablecol\"><tr><th>周一</th><th>周二</th><th>周三</th><th>周四</th><th>周五</th><th>周六</th><th>周日</th></tr><tr>");
                while (date <= LastTime)
                {
                    // i counts cells written; after every 7th cell a new table row is started.
                    if (i > 0 && i % 7 == 0)
                    {
                        sbMsg.AppendLine("</tr><tr>");
                    }
                    string where = "AccountDate >= '{0}' and AccountDate < '{1}'";
                    // Each day is the half-open range from midnight to the next midnight, so no
                    // record is counted on two days.
                    string Where=string.Format(where, date.Date.ToString(), date.Date.AddDays(1).ToString());
                    DataRow[] rows = DT.Select(Where);
                    int count = rows.Length;
                    decimal price = Convert.ToDecimal("0.00");
                    object pr = DT.Compute("Sum(Price)", Where);
                    // Compute returns DBNull when no row matches, so an empty day keeps the price
                    // of 0.
                    if (pr != DBNull.Value)
                    {
                        price = Convert.ToDecimal(pr);
                    }
                    // Records are split on the Income flag (0 or 1) into the two totals shown as 支
                    // and 收; the pair is only drawn when either total is non-zero.
                    object pr_o = DT.Compute("Sum(Price)", Where + " and Income = 0");
                    object pr_i = DT.Compute("Sum(Price)", Where + " and Income = 1");
                    decimal price_o = swq.Data.GetDecimal(pr_o,decimal.Zero);
                    decimal price_i = swq.Data.GetDecimal(pr_i,decimal.Zero);
                    string calendarday = "calendar_day";
                    if (month != date.Month)
                    {
                        calendarday = "calendar_day notmonth";
                    }
                    string DateButton1 = String.Empty;
                    if(price_o !=decimal.Zero || price_i != decimal.Zero) DateButton1 = string.Format("<div class='calendar_day_sz'><div class='calendar_day_z'>支:{0}</div><div class='calendar_day_s'>收:{1}</div></div>",price_o,price_i);

                    // "c2" formats the day's total with the current culture's currency symbol and
                    // two decimals; days with no rows show nothing.
                    string DateButton2 = count == 0 ? "" : "<div class='calendar_day_striking'>" + price.ToString("c2") + "</div>";
                    if (count > 0)
                    {
                        // The highlight class is added only to days inside the displayed month
                        // that have records.
                        if (month == date.Month)
                        {
                            calendarday += " calendar_day_fee";
                        }
                    }
                    string DateDetails = " onclick=\"window.location='PostIncome.aspx?today={0}&geturl={1}';\" ";
                    // The day is URL-encoded in short date form, and the current path is passed as
                    // geturl so the detail page can return here.
                    DateDetails = string.Format(DateDetails, System.Web.HttpUtility.UrlEncode(date.Date.ToString("d")),swq.Web.PathAndQuery());
                    if (date.Date == cDateTime.Now.Date)
                    {
                        calendarday += " calendar_today";
                    }
                    sbMsg.Append("<td class='" + calendarday + "'" + DateDetails + ">" + DateButton1 + date.Day + DateButton2 + "</td>");


                    date = date.AddDays(1);
                    i++;
                }
                sbMsg.AppendLine("</tr></table>");
                litContent.Text = sbMsg.ToString();
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            new UrlParameters().Add("DateAndTime", cDateTime.Now.ToString())
     .Add("Mode", "").Go();
        }
        protected void btnUp_Click(object sender, System.EventArgs e)
        {
            // AddMonths keeps the day where it can and clamps it otherwise: 31 March minus one
            // month becomes 28 or 29 February.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            new UrlParameters().Add("DateAndTime", tbxDateAndTime.Text)
     .Add("Mode", "").Go();
        }
        protected void btnDown_Click(object sender, System.EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(+1).ToShortDateString();
            new UrlParameters().Add("DateAndTime", tbxDateAndTime.Text)
     .Add("Mode", "").Go();
        }
    }
}
