/*
 * Renders a one-month HTML table of amounts from db.Cake.GetCakes, with one row for each record
 * whose ToUserID is among the current school's users, followed by a total row. The month comes
 * from the DateAndTime query-string value or, when that is absent, from cDateTime.Now, and the
 * page is built only on a non-postback request. The three buttons hand a new DateAndTime to
 * UrlParameters and call Go, and Page_Load then rebuilds the report from that value.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Web;
using static VELLEREN.db;

namespace VELLEREN.Finance
{
    public partial class MonthCakes : autoUserInfo
    {
        private ArrayList al = new ArrayList();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both checks run on every request, postbacks included, before any data is read.
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);

            if (!IsPostBack)
            {
                int thisMonth = 0;

                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    // DateTime.Parse throws a FormatException if the query value is not a date, so
                    // a hand-edited link can fail here.
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月");
                    thisMonth = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月");
                    thisMonth = cDateTime.Now.Month;
                }
                DateTime dateTime = DateTime.Parse(tbxDateAndTime.Text);
                // Month bounds come from the parsed date. For example, 2024-02-15 gives minDay
                // 2024-02-01 and maxDay 2024-02-29, because DaysInMonth counts the leap day.
                DateTime minDay = new DateTime(dateTime.Year, dateTime.Month, 1);
                DateTime maxDay = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));

                // Both bounds are passed as short-date strings in the current culture's "d"
                // pattern.
                DataTable data = db.Cake.GetCakes(minDay.ToString("d"), maxDay.ToString("d"));

                StringID sUsers = new StringID();

                // Locked users (staff who left) stay in the set, so their shares still count.
                DataTable dt = swq.Cache.Fill(swq.Cache.GetUsers(), UserInfo.SchoolID > 0 ? "SchoolID = " + UserInfo.SchoolID : "", "");
                foreach (DataRow dr in dt.Rows)
                {
                    sUsers.Items.Add((int)dr["UserID"]);
                }

                decimal sum = 0;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<table>");
                foreach (DataRow dr in data.Rows)
                {
                    int userid = (int)dr["ToUserID"];
                    // Records for recipients outside the set are neither shown nor added to sum,
                    // so the total matches the visible rows.
                    if (sUsers.Items.Contains(userid))
                    {
                        decimal money = swq.Tools.GetDecimal(dr["CakeMoney"]);
                        // The name is HTML-encoded before it goes into the raw markup, and "c2"
                        // formats the amount as currency with two decimals.
                        sb.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>",
                            HttpUtility.HtmlEncode(Convert.ToString(dr["ToTrueName"])), money.ToString("c2")));
                        sum += money;
                    }
                }
                sb.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "本月合计：", sum.ToString("c2")));

                sb.AppendLine("</table>");

                litContent.Text = sb.ToString();
            }
        }




        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            // This is the full date-time string, not the short date, and Page_Load parses it back
            // with DateTime.Parse.
            urlp.Add("DateAndTime", cDateTime.Now.ToString());
            urlp.Add("Mode", "");
            urlp.Go();
        }


        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths clamps the day: 2024-03-31 minus one month is 2024-02-29. Only the month
            // matters to Page_Load.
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
