/*
 * Draws a month calendar for the month of the DateAndTime query value, or now, as an HTML table in
 * litContent, with each day showing that day's payment total. It runs one payment query for the
 * whole grid range and filters and sums each day in memory. Days that have payments link to
 * FeeDay.aspx for that date. The Today, previous and next buttons reload the page with a new
 * DateAndTime.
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
    using System.Text;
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
    using System.Text;

    /// <summary>
    /// 学员消费总表
    /// </summary>
    public partial class FeeTable : m.autoUserInfo
    {
        System.Collections.ArrayList al = new System.Collections.ArrayList();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            col_Header1.SelectedModule = User_Col.Module.caiwu;
            CallPurviewGroup(PurviewGroup.财务管理权限);

            if (!IsPostBack)
            {
                //默认表格为当前月
                int month = 0;

                // Either the query value or the current date fills the textbox. The textbox is
                // then parsed again to find the month, so the query value must be a parseable
                // date.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月");
                    month = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月");
                    month = cDateTime.Now.Month;
                }






                DateTime SelectDateTime = DateTime.Parse(tbxDateAndTime.Text);

                //当月第一天
                DateTime start = new DateTime(SelectDateTime.Year, SelectDateTime.Month, 1);
                //当月最后一天
                DateTime end = new DateTime(SelectDateTime.Year, SelectDateTime.Month, DateTime.DaysInMonth(SelectDateTime.Year, SelectDateTime.Month));

                //获取第一天之前的周日
                DateTime first = swq.Tools.GetSunday(start.AddDays(-1));


                //从第一天之后开始查询
                DateTime Sundayfirst = first.AddDays(1);

                DateTime Sunday = swq.Tools.GetSunday(end);
                // When end is not itself the Sunday returned, seven days are added, so the grid
                // ends on a later Sunday.
                if (Sunday != end)
                {
                    //获取最后一天的周日，不存在周日获取之后的一天
                    Sunday = Sunday.AddDays(7);
                }


                // A single query covers the whole grid for the user's school. The end is that
                // Sunday's date plus 23:59:59, so the last day is included.
                DataTable dt = db.Payment.GetPayment(Sundayfirst.ToString(), Sunday.ToString("d") + " 23:59:59", UserInfo.SchoolID);



                StringBuilder strb = new StringBuilder();

                int Row = 0;

                //表头
                strb.AppendLine("<table style=\"width:100%;\" class=\"mt-table-s\"><tr><td>周一</td><td>周二</td><td>周三</td><td>周四</td><td>周五</td><td>周六</td><td>周日</td></tr><tr>");

                for (DateTime time = Sundayfirst; time <= Sunday; time = time.AddDays(1))
                {
                    // Row counts the cells written so far, and every seventh cell closes the row.
                    // For example, the eighth cell (Row 7) starts the second row.
                    if (Row > 0 && Row % 7 == 0)
                    {
                        //换行
                        strb.AppendLine("</tr><tr>");
                    }


                    //筛选出当天的记录
                    string filterstr = "DateAndTime >= '{0}' and DateAndTime < '{1}'";

                    // The in-memory filter uses the same window of one day, from midnight up to
                    // the next midnight.
                    filterstr = string.Format(filterstr, time.Date.ToString(), time.Date.AddDays(1).ToString());

                    DataRow[] select = dt.Select(filterstr);


                    int Count = select.Length;

                    decimal PayMoney = 0;

                    object result = dt.Compute("Sum(PayMoney)", filterstr);

                    // Compute gives DBNull when no rows match, and PayMoney then stays 0.
                    if (result != DBNull.Value)
                        PayMoney = Convert.ToDecimal(result);


                    string Measured = "";

                    string Class = "calendar_day";

                    // Only the month number is compared, so leading and trailing days from
                    // neighbouring months get the notmonth style.
                    if (month != time.Month)
                        Class = "calendar_day notmonth";

                    // The total is shown in currency format with two decimals, and only on days
                    // that have at least one record.
                    string num = Count == 0 ? "" : "<div class='calendar_day_striking'>" + PayMoney.ToString("c2") + "</div>";

                    if (Count > 0)
                    {
                        if (month == time.Month)
                            Class += " calendar_day_fee";

                        Measured = @" onclick=""window.location='FeeDay.aspx?today={0}&geturl={1}';"" ";

                        // The link passes the URL-encoded short date as today, which FeeDay
                        // requires, and the current path and query as geturl, which FeeDay's
                        // buttons pass along.
                        Measured = string.Format(Measured, HttpUtility.UrlEncode(time.Date.ToString("d")), swq.Web.PathAndQuery());
                    }

                    if (time.Date == cDateTime.Now.Date)
                        Class += " calendar_today";

                    //显示当天
                    strb.Append("<td class='" + Class + "'" + Measured + ">" + time.Day + num + "</td>");

                    Row++;

                }


                strb.AppendLine("</tr></table>");

                litContent.Text = strb.ToString();


            }

        }


        protected void btnShow_Click(object sender, System.EventArgs e)
        {
            UrlParameters urlParameters = new UrlParameters();
            urlParameters.Add("DateAndTime", cDateTime.Now.ToString());
            urlParameters.Add("Mode", "");

            urlParameters.Go();

        }

        protected void btnUp_Click(object sender, System.EventArgs e)
        {

            // AddMonths keeps the day where it can and clamps it otherwise, so the 31st steps to
            // the last day of a shorter month.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();

            UrlParameters urlParameters = new UrlParameters();
            urlParameters.Add("DateAndTime", tbxDateAndTime.Text);

            urlParameters.Add("Mode", "");

            urlParameters.Go();


        }

        protected void btnDown_Click(object sender, System.EventArgs e)
        {
            // This moves the textbox date one month forward, with the same clamping, before
            // writing it to the URL.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();

            UrlParameters urlParameters = new UrlParameters();
            urlParameters.Add("DateAndTime", tbxDateAndTime.Text);

            urlParameters.Add("Mode", "");

            urlParameters.Go();

        }



    }

}
