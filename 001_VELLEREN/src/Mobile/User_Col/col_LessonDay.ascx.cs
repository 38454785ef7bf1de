/*
 * Renders a Monday-to-Sunday strip for the week that contains the "today" query value, or the
 * current date when that value is missing or cannot be parsed. Each day links back to the same
 * page with only "today" changed.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.User_Col
{
    /// <summary>
    /// 日期条：列出所在一周的七天（地址参数 today），点击换日，其它参数照留
    /// </summary>
    public partial class col_LessonDay : System.Web.UI.UserControl
    {
        protected Literal litDays;

        protected void Page_Load(object sender, EventArgs e)
        {
            DateTime today;
            if (!DateTime.TryParse(Request.QueryString["today"], out today)) today = cDateTime.Now.Date;
            // Steps back to Monday: Sunday (0) gives (0 + 6) % 7 = 6 days back, and Wednesday (3)
            // gives 2.
            DateTime monday = today.Date.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            string[] week = { "一", "二", "三", "四", "五", "六", "日" };
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 7; i++)
            {
                DateTime d = monday.AddDays(i);
                // The query is parsed again for every day, so each link starts from the original
                // parameters.
                NameValueCollection q = HttpUtility.ParseQueryString(Request.Url.Query);
                q["today"] = d.ToString("yyyy-MM-dd");
                // Comparing with today.Date marks the right day even when the parsed value carries
                // a time.
                sb.AppendFormat("<a href=\"?{0}\"{1}>{2}<br />{3}</a> ", HttpUtility.HtmlAttributeEncode(q.ToString()),
                    d == today.Date ? " class=\"selected\"" : "", week[i], d.ToString("M-d"));
            }
            litDays.Text = sb.ToString();
        }
    }
}
