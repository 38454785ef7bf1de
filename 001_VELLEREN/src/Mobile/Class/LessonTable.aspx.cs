/*
 * Draws one month of the user's school lessons as a seven-column HTML calendar on a mobile page,
 * and moves between months by sending a new DateAndTime value in the URL. On a first load,
 * Page_Load reads that date or the current time and widens the month to whole rows of days. It
 * fetches every lesson in that span with one query, then filters the rows in memory for each day
 * to mark, count and link that day. The three button handlers only build a URL with the new date;
 * the text box carries the shown date from the page into those handlers.
 */
namespace VELLEREN.Mobile.Class
{
    using static VELLEREN.db;
    using static VELLEREN.m;
    using VELLEREN.Mobile.User_Col;
    using System;
    using System.Collections;
    using System.Data;
    using System.Text;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using static VELLEREN.swq;

    public class LessonTable : autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected col_Header col_Header1;
        protected System.Web.UI.WebControls.Label labMonth;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.Literal litContent;
        protected HtmlGenericControl __mt_labBack;

        private ArrayList al = new ArrayList();

        protected void Page_Load(object sender, EventArgs e)
        {
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaowu;

            // The grid is built only on a first load; a button postback just turns the date into a
            // URL, and the grid is drawn again from there.
            if (!IsPostBack)
            {
                int iNowMonth = 0;

                // *DateAndTime参数
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月");

                    // Only the month number is kept; it is used later to grey out the leading and
                    // trailing days that belong to the months before and after.
                    iNowMonth = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = (cDateTime.Now).ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月");

                    iNowMonth = cDateTime.Now.Month;
                }

                DateTime dtNow;
                DateTime d1, d2;

                // Both branches meet here through the text box, so the grid always works from the
                // same parsed date.
                dtNow = DateTime.Parse(tbxDateAndTime.Text);
                d1 = new DateTime(dtNow.Year, dtNow.Month, 1);
                d2 = new DateTime(dtNow.Year, dtNow.Month, DateTime.DaysInMonth(dtNow.Year, dtNow.Month));

                DateTime t;

                t = swq.Tools.GetSunday(d1.AddDays(-1));

                // The grid opens on the day after the Sunday before d1, which sits under the 周一
                // column of the header.
                DateTime dtBegin = t.AddDays(1);
                DateTime dtEnd = swq.Tools.GetSunday(d2);
                // When the Sunday found for the last day is not that day itself, the end moves
                // seven days later so the final row still reaches the month's last day.
                if (dtEnd != d2)
                {
                    dtEnd = dtEnd.AddDays(7);
                }

                // The end bound is the date plus 23:59:59 so lessons on the last day of the grid
                // are still matched.
                DataTable dt = db.LessonTime.GetLessonTime_fast_forSchool(dtBegin.ToString(), dtEnd.ToString("d") + " 23:59:59", UserInfo.SchoolID);

                StringBuilder sb = new StringBuilder();

                int i = 0;
                DateTime d = dtBegin;

                sb.AppendLine("<table style=\"width:100%;\" class=\"mt-table-s\"><tr><td>周一</td><td>周二</td><td>周三</td><td>周四</td><td>周五</td><td>周六</td><td>周日</td></tr><tr>");

                // Each pass writes one cell and i counts cells; a new row opens before every
                // seventh cell, but not before the first, so 35 days give five full rows.
                while (d <= dtEnd)
                {
                    if (i > 0)
                    {
                        if (i % 7 == 0)
                        {
                            sb.AppendLine("</tr><tr>");
                        }
                    }

                    // The filter is half-open, from midnight up to but not including the next
                    // midnight, so a lesson starting at midnight is counted on one day only.
                    string s = "StartDate >= '{0}' and StartDate < '{1}'";

                    string strD = string.Format(s, d.Date.ToString(), (d.Date.AddDays(1)).ToString());

                    DataRow[] drs = dt.Select(strD);

                    int iora = drs.Length;


                    string others = "";
                    string classname = "calendar_day";

                    if (iNowMonth != d.Month)
                    {
                        classname = "calendar_day notmonth";
                    }

                    string striking = (iora == 0) ? "" : ("<div class='calendar_day_striking'>" + iora + "</div>");

                    //我的课程列表信息
                    if (iora > 0)
                    {
                        // Days outside the shown month keep their count badge and click link but
                        // not the lesson highlight.
                        if (iNowMonth == d.Month)
                        {
                            classname += " calendar_day_lesson";
                        }

                        others = " onclick=\"window.location='LessonDay.aspx?today={0}&geturl={1}';\" ";
                        // The day is URL-encoded and the current path and query go along as
                        // geturl.
                        others = string.Format(others, HttpUtility.UrlEncode(d.Date.ToString()), swq.Web.PathAndQuery());
                    }

                    if (d.Date == (cDateTime.Now).Date)
                    {
                        classname += " calendar_today";
                    }

                    //根据查询结果为表格定义样式
                    sb.Append("<td class='" + classname + "'" + others + ">" + d.Day + striking + "</td>");

                    d = d.AddDays(1);
                    i++;
                }

                sb.AppendLine("</tr></table>");

                litContent.Text = sb.ToString();
            }
        }

        // **今天点击事件
        protected void btnShow_Click(object sender, EventArgs e)
        {
            // ***构造URL
            UrlParameters up = new UrlParameters();
            // The full current timestamp is sent; Page_Load parses it and shows it unchanged in
            // the text box.
            up.Add("DateAndTime", cDateTime.Now.ToString());
            up.Add("Mode", "");
            up.Go();
        }

        // *上一个月 点击事件
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // **取上一个月
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();

            // ***构造URL
            UrlParameters up = new UrlParameters();
            // AddMonths keeps a valid date, so 31 March becomes the last day of February; only the
            // month then matters to the grid.
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }

        // *下一个月 点击事件
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // **取下一个月
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();

            // ***构造URL
            UrlParameters up = new UrlParameters();
            // Same as the previous-month handler, one month forward, with Mode again sent empty.
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }
    }
}
