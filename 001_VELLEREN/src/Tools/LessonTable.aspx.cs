/*
 * Builds a month calendar as an HTML table of whole Monday-to-Sunday weeks and marks each day with
 * how many lesson-time rows start on it. The month comes from the DateAndTime query string, or
 * from cDateTime.Now when that is absent. All rows for the grid are fetched in one query and then
 * filtered per day in memory. The buttons shift the date and pass it on through UrlParameters
 * under DateAndTime, which Page_Load reads back.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;

namespace VELLEREN.Tools
{
    public partial class LessonTable : m.autoUserInfo
    {
        private ArrayList al = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The table is built only on the first request; on postbacks only the button handlers
            // act.
            if (!IsPostBack)
            {
                int nowmonth = 0;

                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = System.DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月"); //日历控件月份标题
                    nowmonth = System.DateTime.Parse(Request.QueryString["DateAndTime"]).Month;//用于判断当前显示月是否与考试月一致
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月");
                    nowmonth = cDateTime.Now.Month;//用于判断当前显示月是否与考试月一致
                }

                // Both branches above fill the textbox, so the grid date is always parsed back
                // from its text.
                DateTime dt = System.DateTime.Parse(tbxDateAndTime.Text);
                DateTime beginOfMonth = new DateTime(dt.Year, dt.Month, 1);//该月的第一天
                DateTime endOfMonth = new DateTime(dt.Year, dt.Month, System.DateTime.DaysInMonth(dt.Year, dt.Month));
                // The grid starts on a Monday: the day after the Sunday GetSunday returns for the
                // day before the first of the month, so a header of Monday to Sunday lines up.
                DateTime beginOfWeek = swq.Tools.GetSunday(beginOfMonth.AddDays(-1)).AddDays(1);//该月的第一天开始周
                DateTime endOfWeek = swq.Tools.GetSunday(endOfMonth);//该月的最后一天结束周
                // Unless the month's last day is itself the Sunday returned, one more week is
                // added so the grid ends on a full row.
                if (endOfWeek != endOfMonth)
                {
                    endOfWeek = endOfWeek.AddDays(7);
                }

                //日历[一周]考试日期数据
                DataTable dtLessonTime = db.LessonTime.GetLessonTime_fast(beginOfWeek.ToString(), endOfWeek.ToString("d") + " 23:59:59",UserInfo.SchoolID,0);

                StringBuilder sb = new StringBuilder();
                int at = 0;
                DateTime now = beginOfWeek;

                sb.AppendLine("<table style=\"width:100%;\" class=\"mt-table-s\"><tr><td>周一</td><td>周二</td><td>周三</td><td>周四</td><td>周五</td><td>周六</td><td>周日</td></tr><tr>");
                while (now <= endOfWeek)
                {
                    // Every seventh cell starts a new row, never before the first; since the grid
                    // starts on a Monday, each row is one week.
                    if (at > 0 && at % 7 == 0) { sb.AppendLine("</tr><tr>"); }
                    // The range runs from midnight up to but not including the next midnight, so
                    // each lesson is counted on one day only.
                    string filterString = string.Format("StartDate >= '{0}' and StartDate < '{1}'", now.Date.ToString(), now.Date.AddDays(1).ToString());
                    DataRow[] drs = dtLessonTime.Select(filterString);

                    int examCount = drs.Length;
                    string a = "";
                    string dayTd = "calendar_day";
                    if (!(nowmonth == now.Month))//与当前选择月份比较
                    {
                        dayTd = "calendar_day notmonth";//处理跨月份的日历单元格
                    }
                    string cnt = examCount == 0 ? "" : "<div class='calendar_day_striking'>" + examCount + "</div>";
                    if (examCount > 0)
                    {
                        // Only days of the shown month get the lesson highlight, but days outside
                        // it still show their count and click handler.
                        if (nowmonth == now.Month) dayTd += " calendar_day_lesson";
                        string cmd = " onclick=\"parent.post('{0}');\" ";
                        // The day's short date fills the {0} placeholder, so a click passes that
                        // date to parent.post.
                        a = string.Format(cmd, now.Date.ToString("d"),swq.Web.PathAndQuery());
                    }
                    if (now.Date == cDateTime.Now.Date)
                    {
                        dayTd += " calendar_today";//今天日期高亮处理
                    }
                    sb.Append("<td class='" + dayTd + "'" + a + ">" + now.Day + cnt + "</td>");

                    now = now.AddDays(1);//日历向后推1天
                    at++;
                }
                sb.AppendLine("</tr></table>");
                litContent.Text = sb.ToString();
            }

        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlParameters = new UrlParameters();
            // Jumps back to the month of the current time.
            urlParameters.Add("DateAndTime", cDateTime.Now.ToString());
            urlParameters.Add("Mode", "");
            urlParameters.Go();
        }
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths keeps the day where it can and otherwise clamps it, so 31 March becomes
            // the last day of February.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();

            UrlParameters urlParameters = new UrlParameters();
            urlParameters.Add("DateAndTime", tbxDateAndTime.Text);
            urlParameters.Add("Mode", "");
            urlParameters.Go();
        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same clamping as above: 31 January becomes 28 or 29 February.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();

            UrlParameters urlParameters = new UrlParameters();
            urlParameters.Add("DateAndTime", tbxDateAndTime.Text);
            urlParameters.Add("Mode", "");
            urlParameters.Go();
        }
    }
}
