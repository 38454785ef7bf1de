/*
 * Renders a month of payments as a Monday-to-Sunday calendar grid. It fetches every payment in a
 * range padded out to whole weeks with a single GetPayment call. It then walks each day of that
 * range, filters the in-memory table to the day, and emits a cell with the day number and, when
 * payments exist, the day's PayMoney total and a click-through to dz_FeeDay.aspx. Month navigation
 * works the same way as in the other report pages: the DateAndTime query value is rewritten and
 * passed to UrlParameters.Go.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Web;

namespace VELLEREN.Finance
{
    public partial class dz_FeeTable : autoUserInfo
    {
        private ArrayList al = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);

            if (!IsPostBack)
            {
                int thisMonth = 0;

                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    // The heading adds the user's school name, or 所有校区 when SchoolID is 0 or
                    // below.
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月") + " " + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区");
                    thisMonth = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月") + " " + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区");
                    thisMonth = cDateTime.Now.Month;
                }
                DateTime dateTime = DateTime.Parse(tbxDateAndTime.Text);
                DateTime minDay = new DateTime(dateTime.Year, dateTime.Month, 1);
                DateTime maxDay = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));

                // Cells go out seven per row under Monday-first headings, so firstDay must fall on
                // a Monday. That holds when GetSunday returns the Sunday on or before the day before
                // minDay.
                DateTime dateBeginCal = swq.Tools.GetSunday(minDay.AddDays(-1));
                DateTime firstDay = dateBeginCal.AddDays(1);
                // Under the same reading of GetSunday, a maxDay that is already a Sunday ends the
                // grid. Otherwise a week is added so the grid covers the whole last week. For
                // example, a month ending Wednesday the 31st gives Sunday the 28th plus 7, which
                // is Sunday the 4th of the next month.
                DateTime lastDay = swq.Tools.GetSunday(maxDay);
                if (lastDay != maxDay) //如果最后一天不是周日
                {
                    lastDay = lastDay.AddDays(7); //加一周补上
                }

                //表示这段日期内的pay
                DataTable dtPayment = db.Payment.GetPayment(firstDay.ToString(), lastDay.ToString("d") + " 23:59:59", UserInfo.SchoolID);

                StringBuilder sb = new StringBuilder();


                // i counts the cells already written. Every seventh cell closes the current row
                // and opens a new one.
                int i = 0;
                DateTime date = firstDay;
                sb.AppendLine("<table style=\"width:100%;\" cellpadding=\"1\" cellspacing=\"1\" class=\"mt-tablecol\">" +

                    "<tr>" +
                    "<th>周一</th><th>周二</th><th>周三</th><th>周四</th><th>周五</th><th>周六</th><th>周日</th>" +
                    "</tr>" +

                    
                    
                    "<tr>");

                // The half-open interval, the day's midnight up to but not including the next
                // midnight, makes each payment count on exactly one day.
                const string sqlFilter = "DateAndTime >= '{0}' and DateAndTime < '{1}'";
                while (date <= lastDay)
                {
                    if (i > 0 && (i % 7) == 0)
                    {
                        sb.AppendLine("</tr><tr>");
                    }

                    string filter = string.Format(sqlFilter, date.Date.ToString(), date.Date.AddDays(1).ToString());
                    DataRow[] rows = dtPayment.Select(filter);
                    int rowLength = rows.Length;
                    decimal sumPaid = 0M;
                    // Compute returns DBNull when no row matches, and in that case sumPaid stays
                    // 0.
                    object oSumPaid = dtPayment.Compute("Sum(PayMoney)", filter);
                    if (oSumPaid != DBNull.Value)
                    {
                        sumPaid = Convert.ToDecimal(oSumPaid);
                    }
                    string strRowClick = "";
                    string strDay = "calendar_day";
                    // Padding days from the neighbouring months get the notmonth class.
                    if (thisMonth != date.Month)
                    {
                        strDay = "calendar_day notmonth"; 
                    }
                    // The amount is shown whenever rows exist, so a day whose payments net to zero
                    // still displays a formatted 0.
                    string strSum = rowLength == 0 ? "" : "<div class='calendar_day_striking'>" + sumPaid.ToString("c2") + "</div>";
                    if (rowLength > 0)
                    {
                        // Only in-month days get the fee highlight. The click-through below is
                        // still added for padding days that have payments.
                        if (thisMonth == date.Month)
                        {
                            strDay+=" calendar_day_fee";
                        }
                        // The link carries the day as a URL-encoded short date, plus the current
                        // path and query in geturl.
                        strRowClick = string.Format(" onclick=\"window.location='dz_FeeDay.aspx?today={0}&geturl={1}';\" ",
                            HttpUtility.UrlEncode(date.Date.ToString("d")), swq.Web.PathAndQuery());
                    }
                    // Today is marked by comparing against cDateTime.Now, the same clock the
                    // default month uses.
                    if (date.Date == cDateTime.Now.Date)
                    {
                        strDay += " calendar_today";
                    }
                    
                    
                    sb.Append("<td class='" + strDay + "'" + strRowClick + ">"
                        + date.Day + strSum + "</td>");

                   
                    

                    date = date.AddDays(1);
                    i++;
                }


                sb.AppendLine("</tr></table>");

                litContent.Text = sb.ToString();
            }
        }




        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", cDateTime.Now.ToString());
            urlp.Add("Mode", "");
            urlp.Go();
        }


        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths clamps the day, so 31 March steps back to the last day of February. The
            // query value then picks the month.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", tbxDateAndTime.Text);
            urlp.Add("Mode", "");
            urlp.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", tbxDateAndTime.Text);
            urlp.Add("Mode", "");
            urlp.Go();
        }
    }
}
