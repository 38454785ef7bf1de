/*
 * Shows one Monday-to-Sunday week of the current user's lessons for a chosen school. On a first
 * load, Page_Load reads SchoolID and DateAndTime from the query string, works out the week and
 * labels the seven day headers. It then queries lesson times for that range and hands each lesson
 * to a per-weekday LessonDay control before binding them all. The three buttons redraw nothing
 * themselves: they rebuild those same query keys, shifting the date by a week for previous or
 * next, and pass them to UrlParameters.Go for the next first-time load to read back.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN.UserCol;

using static VELLEREN.swq;
using System.Collections;
using static VELLEREN.db;
using System.Drawing;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Mobile.Teacher
{
    public class StuTime : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        
        /// <summary>
        /// The permission calls sit outside the IsPostBack test, so they run first on every
        /// request, postbacks included; all data loading happens only on a first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
           CallPurviewGroup(PurviewGroup.老师工作台权限);
           CallPurview(Purviews.教师_教师_查看我的课表);  
            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            if (!IsPostBack)
            {


                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                // Focusing the date box calls the client-side showCalendar with the box itself.
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                if (Request.QueryString["SchoolID"] != null)
                {
                    // The query value is applied only while the dropdown is enabled; otherwise the
                    // selection from binding stands.
                    if (ddlSchool.Enabled)
                    {
                        swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    }
                }


                if (Request.QueryString["DateAndTime"] != null)
                {

                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    // Today goes in as a short date in the current culture, the same form
                    // DateTime.Parse reads back just below.
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }

                // A DateAndTime query value that cannot be parsed throws here, and nothing in this
                // method catches it.
                DateTime dtSelect = DateTime.Parse(tbxDateAndTime.Text);

                DateTime dtBegin;
                // This steps back to the preceding Sunday, and the +1 below moves to Monday. For
                // Wednesday 2024-05-15 that gives -3 = Sunday 05-12, then Monday 05-13. A selected
                // Sunday ends its week, so it steps back a whole week to the Sunday before.
                switch (((int)dtSelect.DayOfWeek).ToString("d"))
                {
                    case "1":
                        dtBegin = dtSelect.AddDays(-1);
                        break;
                    case "2":
                        dtBegin = dtSelect.AddDays(-2);
                        break;
                    case "3":
                        dtBegin = dtSelect.AddDays(-3);
                        break;
                    case "4":
                        dtBegin = dtSelect.AddDays(-4);
                        break;
                    case "5":
                        dtBegin = dtSelect.AddDays(-5);
                        break;
                    case "6":
                        dtBegin = dtSelect.AddDays(-6);
                        break;
                    default:
                        dtBegin = dtSelect.AddDays(-7);
                        break;
                }
                dtBegin = dtBegin.AddDays(1);


                // al ends up holding seven short-date strings, with index 0 for Monday through
                // index 6 for Sunday.
                for (int i = 0; i < 7; i++)
                {
                    al.Add(dtBegin.AddDays(i).ToString("d"));
                }


                string date_start = al[0] + "";
                // The start has no time part, so it means midnight Monday; the end appends
                // 23:59:59 so that lessons late on Sunday stay inside the range.
                string date_end = al[6] + " 23:59:59";

                for (int i = 0; i < al.Count; i++)
                {
                    DateTime dt = DateTime.Parse(al[i] + "");

                    // Header labels labWeek1 to labWeek7 match al[0] to al[6], Monday first; if a
                    // label id is missing, FindControl gives null and the next line throws.
                    Label l = (System.Web.UI.WebControls.Label)(object)this.Page.FindControl("labWeek" + (i + 1));
                    l.Text = dt.ToString("M-d");

                    l.Font.Size = new System.Web.UI.WebControls.FontUnit(8);
                    l.ForeColor = System.Drawing.ColorTranslator.FromHtml("#c0c0c0");
                    // Dates parsed from al carry a midnight time, so comparing against today's
                    // Date matches on the calendar day alone; only today's header turns bold red,
                    // and the others stay grey at 8 points.
                    if (dt == cDateTime.Now.Date)
                    {
                        l.Font.Bold = true;
                        l.ForeColor = System.Drawing.ColorTranslator.FromHtml("#ff4040");
                    }

                }

                // int.Parse throws if the selected school value is not numeric; the user id ties
                // the query to the current user, and the last argument goes in as -1.
                var dt1 = db.LessonTime.GetLessonTime_CreateType(date_start, date_end, int.Parse(ddlSchool.SelectedValue), UserInfo.UserID, -1);
                foreach (DataRow dr in dt1.Rows)
                {
                    #region 事件

                    // Only arguments 1 to 3 appear in the text, giving start~end in 24-hour form,
                    // a line break, then the class name, as in 09:00~10:30<br />ClassName.
                    string sLabel = string.Format("{2}~{3}<br />{1}",
                        dr["ClassID"],
                        dr["ClassName"],
                        ((DateTime)dr["StartDate"]).ToString("HH:mm"),
                        ((DateTime)dr["EndDate"]).ToString("HH:mm"),
                        dr["LeStateID"],
                        dr["ClassroomName"],
                        dr["TeacherName"],
                        dr["Subject"]);

                    // The lesson length in minutes becomes the item width; 09:00 to 10:30 gives
                    // 90, and the int cast drops any fractional minute.
                    int width = (int)(((DateTime)dr["EndDate"]) - (DateTime)dr["StartDate"]).TotalMinutes;

                    // &#13; puts each field on its own line in the tooltip. LessonType 0 means a
                    // make-up lesson, split by Place 0 versus any other value. Every other
                    // LessonType reads as normal.
                    string ToolTip = string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                        dr["ClassID"],
                        dr["ClassName"],
                        dr["TeacherName"],
                        dr["ClassroomName"],
                        dr["Subject"],
                        (int)dr["LessonType"] == 0 ? swq.Tools.GetInt(dr["Place"]) == 0 ? "补课(本)" : "补课(他)" : "正常"
                        );
                    // href stays empty, so the item gets no link, for every lesson except
                    // ClassType 1 with LeStateID 0.
                    string href = "";
                    int ClassType = (int)dr["ClassType"];
                    int CreateType = (int)dr["CreateType"];
                    int LeStateID = (int)dr["LeStateID"];
                    // Green is the default colour; ClassType 0 turns grey, and the red case is set
                    // below.
                    string Color = "#2c9f29";
                    if (ClassType == 0)
                    {
                        Color = "#c0c0c0";
                    }
                    // A lesson with ClassType 1 and LeStateID 0 links to SetStuTime.aspx.
                    // CreateType 2 turns it red and passes CreateType=2, while any other
                    // CreateType keeps the current colour and passes CreateType=0.
                    if (ClassType == 1 && LeStateID == 0)
                    {
                        #region 判断是否能修改补课
                        if (CreateType == 2)
                        {
                            Color = "#ff0000";

                            // GetUrl passes this page's path and query, URL-encoded so that its
                            // own & and = characters stay inside one parameter.
                            href = string.Format("SetStuTime.aspx?ClassID={0}&StudentID={1}&LessonTimeID={2}&Module=" + (int)ModuleType + "&CreateType=2&GetUrl={3}", dr["ClassID"], dr["StudentID"], dr["LessonTimeID"], Server.UrlEncode(Request.Url.PathAndQuery));


                        }
                        else
                        {
                            href = string.Format("SetStuTime.aspx?ClassID={0}&StudentID={1}&LessonTimeID={2}&Module=" + (int)ModuleType + "&CreateType=0&GetUrl={3}", dr["ClassID"], dr["StudentID"], dr["LessonTimeID"], Server.UrlEncode(Request.Url.PathAndQuery));
                        }



                        #endregion
                    }

                    // Lessons are placed by the weekday of StartDate, so a lesson crossing
                    // midnight goes under its start day. Monday to Saturday fill LessonDay2 to
                    // LessonDay7, Sunday fills LessonDay8, and LessonDay1 receives no items here.
                    switch (((DateTime)dr["StartDate"]).DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            LessonDay8.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Monday:
                            LessonDay2.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Tuesday:
                            LessonDay3.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Wednesday:
                            LessonDay4.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Thursday:
                            LessonDay5.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Friday:
                            LessonDay6.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        case DayOfWeek.Saturday:
                            LessonDay7.Items.Add(sLabel, ToolTip, href, width, (DateTime)dr["StartDate"], Color);
                            break;
                        default:
                            break;
                    }

                    #endregion
                }
                // All eight controls are bound even when the query returns no rows, LessonDay1
                // included.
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

        protected UserCol.LessonDay LessonDay1;
        protected UserCol.LessonDay LessonDay2;
        protected UserCol.LessonDay LessonDay3;
        protected UserCol.LessonDay LessonDay4;
        protected UserCol.LessonDay LessonDay5;
        protected UserCol.LessonDay LessonDay6;
        protected UserCol.LessonDay LessonDay7;
        protected UserCol.LessonDay LessonDay8;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Filled by Page_Load with the week's dates; since the initializer runs for each page
        /// instance, it starts empty on every request.
        /// </summary>
        private ArrayList al = new ArrayList();

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Uses the same SchoolID and DateAndTime keys that Page_Load reads, carries geturl
            // over from the current query and sets Mode to an empty value before calling Go.
            UrlParameters u = new UrlParameters();
            u.Add("SchoolID", ddlSchool.SelectedValue);
            u.Add("DateAndTime", tbxDateAndTime.Text);
            u.Add("module", (int)ModuleType);
            u.Add("geturl", Request.QueryString["geturl"]);
            u.Add("Mode", "");
            u.Go();

        }
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Moving back seven days lands on the same weekday a week earlier, which Page_Load
            // then widens to that Monday-to-Sunday week; Convert.ToDateTime throws if the box
            // holds text it cannot read.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
            UrlParameters u = new UrlParameters();
            u.Add("SchoolID", ddlSchool.SelectedValue);
            u.Add("DateAndTime", tbxDateAndTime.Text);
            u.Add("module", (int)ModuleType);
            u.Add("geturl", Request.QueryString["geturl"]);
            u.Add("Mode", "");
            u.Go();

        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same as the previous-week handler but seven days forward, so a Wednesday becomes the
            // next Wednesday and the next load shows the following week.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
            UrlParameters u = new UrlParameters();
            u.Add("SchoolID", ddlSchool.SelectedValue);
            u.Add("DateAndTime", tbxDateAndTime.Text);
            u.Add("module", (int)ModuleType);
            u.Add("geturl", Request.QueryString["geturl"]);
            u.Add("Mode", "");
            u.Go();

        }

    }
}
