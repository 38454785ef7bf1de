/*
 * Builds a one-month fee table in two sections, teacher lesson fees and assistant lesson fees.
 * Each section is fetched for the user's SchoolID and the month's first and last days. Rows are
 * kept only when their person is among the school's cached users, and every kept amount feeds one
 * shared total. The month comes from the DateAndTime query value or the current date, and the
 * buttons rewrite that value through UrlParameters.Go.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Web;
using static VELLEREN.db;

namespace VELLEREN.Finance
{
    public partial class MonthLesson : autoUserInfo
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
                    // DateTime.Parse throws on a query value that is not a date. The heading also
                    // names the school, or 所有校区 when SchoolID is 0 or below.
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
                // minDay and maxDay span the whole calendar month. For example, 2023-04-10 gives
                // 2023-04-01 to 2023-04-30.
                DateTime minDay = new DateTime(dateTime.Year, dateTime.Month, 1);
                DateTime maxDay = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));

                StringID sUsers = new StringID();

                // Locked users (staff who left) stay in the set, so the lessons they taught still count.
                DataTable dt = swq.Cache.Fill(swq.Cache.GetUsers(), UserInfo.SchoolID > 0 ? "SchoolID = " + UserInfo.SchoolID : "", "");
                foreach (DataRow dr in dt.Rows)
                {
                    sUsers.Items.Add((int)dr["UserID"]);
                }

                decimal sum = 0;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<table>");

                // Section headers are single-cell rows, while data rows have two cells.
                sb.AppendLine(string.Format("<tr><th>{0}</th></tr>", "主讲课时费"));

                DataTable data = LessonFee.GetLessonFee(UserInfo.SchoolID, minDay.ToString("d"), maxDay.ToString("d"));
                // A null result leaves its section with just a header, and the other section still
                // renders.
                if (data != null)
                {
                    foreach (DataRow dr in data.Rows)
                    {
                        int userid = (int)dr["TeacherID"];
                        if (sUsers.Items.Contains(userid))
                        {
                            decimal lessonfee = swq.Tools.GetDecimal(dr["LessonFee"]);
                            sb.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", HttpUtility.HtmlEncode(Convert.ToString(dr["TeacherName"])), lessonfee.ToString("c2")));
                            sum += lessonfee;
                        }
                    }
                }

                sb.AppendLine(string.Format("<tr><th>{0}</th></tr>", "助教课时费"));

                data = LessonFee.GetTALessonFee(UserInfo.SchoolID, minDay.ToString("d"), maxDay.ToString("d"));
                if (data != null)
                {
                    foreach (DataRow dr in data.Rows)
                    {
                        // GetInt32 maps a missing AssistantID to 0, so such a row counts only if
                        // user 0 is in the set.
                        int userid = swq.Data.GetInt32(dr["AssistantID"], 0);
                        if (sUsers.Items.Contains(userid))
                        {
                            decimal lessonfee = swq.Tools.GetDecimal(dr["TALessonFee"]);
                            sb.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>",
                                HttpUtility.HtmlEncode(Convert.ToString(dr["AssistantName"])), lessonfee.ToString("c2")));
                            sum += lessonfee;
                        }
                    }
                }

                // One total covers both sections, so it is teacher fees plus assistant fees for
                // the visible rows.
                sb.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "本月合计：", sum.ToString("c2")));

                sb.AppendLine("</table>");

                litContent.Text = sb.ToString();
            }
        }




        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            // The full date-time string goes to the query, and Page_Load parses only its year and
            // month.
            urlp.Add("DateAndTime", cDateTime.Now.ToString());
            urlp.Add("Mode", "");
            urlp.Go();
        }


        protected void btnUp_Click(object sender, EventArgs e)
        {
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
