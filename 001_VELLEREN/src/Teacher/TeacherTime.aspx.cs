/*
 * Draws a one-week timetable, Monday to Sunday, for the signed-in teacher around a date taken from
 * the query string or from today. All work happens on first load. The school list is filled, the
 * week's dates go into al and seven labels, and each lesson from GetLessonTime is added to the
 * LessonDay control for its weekday. Each lesson carries a header, a tooltip, a link, its length
 * in minutes and a colour. The buttons do not redraw on postback: they put SchoolID, DateAndTime
 * and an empty Mode into URL parameters and call Go, and the next first load reads SchoolID and
 * DateAndTime back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Teacher
{
    public class TeacherTime : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxDateAndTime;
        protected Button btnShow;
        protected Button btnUp;
        protected Button btnDown;
        protected Button Button1;
        protected Label labWeek1;
        protected Label labWeek2;
        protected Label labWeek3;
        protected Label labWeek4;
        protected Label labWeek5;
        protected Label labWeek6;
        protected Label labWeek7;
        protected VELLEREN.UserCol.LessonDay LessonDay1;
        protected VELLEREN.UserCol.LessonDay LessonDay2;
        protected VELLEREN.UserCol.LessonDay LessonDay3;
        protected VELLEREN.UserCol.LessonDay LessonDay4;
        protected VELLEREN.UserCol.LessonDay LessonDay5;
        protected VELLEREN.UserCol.LessonDay LessonDay6;
        protected VELLEREN.UserCol.LessonDay LessonDay7;
        protected VELLEREN.UserCol.LessonDay LessonDay8;

        /// <summary>
        /// Holds the seven dates of the shown week as short-date strings, Monday first, filled on
        /// each first load.
        /// </summary>
        ArrayList al = new ArrayList();

       protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的课表);

            tbxDateAndTime.Enabled = true;
            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {
                 // The first entry uses the Rs.Strings.所有校区 text; SelectedValue goes through
                 // int.Parse below, so each item value must be numeric.
                 ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                 ddlSchool.DataBind();

                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                if (Request.QueryString["SchoolID"] != null)
                    if (ddlSchool.Enabled)
                        swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                // Without DateAndTime, the week is built around the current date from
                // cDateTime.Now.
                if (Request.QueryString["DateAndTime"] != null)
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                else
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();

                DateTime dt = DateTime.Parse(tbxDateAndTime.Text);
                DateTime firstDay;

                // Moves back to the Monday of dt's week. "d" gives 0 for Sunday to 6 for Saturday,
                // so subtracting it reaches the Sunday before, and the +1 below gives Monday. A
                // Wednesday (3) goes back 3 days and then forward 1. A Sunday first goes back 7,
                // so it lands on the Monday six days earlier and ends its week rather than
                // starting the next.
                switch (dt.DayOfWeek.ToString("d"))
                {
                    case "1": firstDay = dt.AddDays(-1); break;
                    case "2": firstDay = dt.AddDays(-2); break;
                    case "3": firstDay = dt.AddDays(-3); break;
                    case "4": firstDay = dt.AddDays(-4); break;
                    case "5": firstDay = dt.AddDays(-5); break;
                    case "6": firstDay = dt.AddDays(-6); break;
                    default: firstDay = dt; break;
                }
                if (dt.DayOfWeek == DayOfWeek.Sunday) firstDay = firstDay.AddDays(-7);
                firstDay = firstDay.AddDays(1);

                for (int i = 0; i < 7; i++)
                {
                    al.Add(firstDay.AddDays(i).ToString("d"));
                }

                string Start = al[0].ToString();
                // Adding the last second of the day to the Sunday date makes End cover all of
                // Sunday.
                string End = al[6].ToString() + " 23:59:59";

                for (int i = 0; i < al.Count; i++)
                {
                    DateTime dt1 = DateTime.Parse(al[i].ToString());
                    // Labels are found by name, labWeek1 to labWeek7 for Monday to Sunday, so the
                    // page must hold all seven.
                    Label lb = (Label)this.Page.FindControl("labWeek" + (i + 1));
                    lb.Text = dt1.ToString("(yy-M-d)");

                    // Today's date label is shown in bold.
                    if (dt1 == cDateTime.Now.Date)
                    {
                        lb.Font.Bold = true;
                    }
                }

                 DataTable dtLessonTime = VELLEREN.db.LessonTime.GetLessonTime(Start, End, int.Parse(ddlSchool.SelectedValue), UserInfo.UserID);
                foreach (DataRow dr in dtLessonTime.Rows)
                {
                    // The format uses only arguments 1, 2 and 3: the start and end times, a line
                    // break, then the class name.
                    string headerText = string.Format("{2}~{3}<br />{1}",
                        dr["ClassID"],
                        dr["ClassName"],
                        ((DateTime)dr["StartDate"]).ToString("HH:mm"),
                        ((DateTime)dr["EndDate"]).ToString("HH:mm"),
                        dr["LeStateID"],
                        dr["ClassroomName"],
                        dr["TeacherName"],
                        dr["Subject"]);

                    // Length in minutes, truncated to an int; 08:00 to 09:30 gives 90.
                    int during = (int)((DateTime)dr["EndDate"] - (DateTime)dr["StartDate"]).TotalMinutes;

                    // &#13; puts each field on its own line in the tooltip. LessonType 0 gets one
                    // of two make-up labels, chosen by whether Place is 0. Any other type is shown
                    // as normal.
                    string toolTips = string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                        dr["ClassID"],
                        dr["ClassName"],
                        dr["TeacherName"],
                        dr["ClassroomName"],
                        dr["Subject"],
                        (int)dr["LessonType"] == 0 ? (swq.Tools.GetInt(dr["Place"]) == 0 ? "补课(本)" : "补课(他)") : "正常");

                    // Links the block to the attendance view of ClassControlPanel for this lesson,
                    // with the current page passed as GetUrl.
                    string target = string.Format("../class/ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}&module=3",
                         dr["ClassID"],
                        dr["LessonTimeID"],
                        Server.UrlEncode(Request.Url.PathAndQuery));

                    // GetColor picks the block's colour from the list li by ClassID.
                    List<Color> li = swq.Tools.GetColor();
                    // Weekdays 1 to 6 go to LessonDay2 to LessonDay7 and Sunday (0) goes to
                    // LessonDay8, matching the Monday-first labels; LessonDay1 gets no items from
                    // this loop.
                    switch ((int)((DateTime)dr["StartDate"]).DayOfWeek)
                    {
                        case 0: LessonDay8.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 1: LessonDay2.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 2: LessonDay3.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 3: LessonDay4.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 4: LessonDay5.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 5: LessonDay6.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        case 6: LessonDay7.Items.Add(headerText, toolTips, target, during, ((DateTime)dr["StartDate"]), swq.Tools.GetColor(li, (int)dr["ClassID"])); break;
                        default: break;
                    }
                }


                // The eight day controls are bound only after every row has been added.
                LessonDay1.DataBind();
                LessonDay2.DataBind();
                LessonDay3.DataBind();
                LessonDay4.DataBind();
                LessonDay5.DataBind();
                LessonDay6.DataBind();
                LessonDay7.DataBind();
                LessonDay8.DataBind();
            }
        }

       protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters uparam = new UrlParameters();

            uparam.Add("SchoolID",ddlSchool.SelectedValue );
            uparam.Add("DateAndTime", tbxDateAndTime.Text);
            uparam.Add("Mode", "");
            uparam.Go();
        }


       protected void btnUp_Click(object sender, EventArgs e)
       {
           // Steps the date back one week before writing it into the URL, so the shown week is
           // rebuilt around the new date. Convert.ToDateTime throws if the box does not hold a
           // date.
           tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString()  ;

           UrlParameters uparam = new UrlParameters();

           uparam.Add("SchoolID",ddlSchool.SelectedValue );
           uparam.Add("DateAndTime", tbxDateAndTime.Text);
           uparam.Add("Mode", "");
           uparam.Go();
       }
       protected void btnDown_Click(object sender, EventArgs e)
       {
           // Same as btnUp_Click, but seven days forward.
           tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();

           UrlParameters uparam = new UrlParameters();

           uparam.Add("SchoolID", ddlSchool.SelectedValue);
           uparam.Add("DateAndTime", tbxDateAndTime.Text);
           uparam.Add("Mode", "");
           uparam.Go();
       }
    }
}
