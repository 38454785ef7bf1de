/*
 * Shows the signed-in user's lessons as a Monday-to-Sunday week. On the first GET, Page_Load takes
 * the school and a date from the query string, or uses today. It finds that week's Monday, labels
 * seven day headers, loads the lessons in that range for UserInfo.UserID and adds each one to the
 * LessonDay control for its weekday. The buttons draw nothing themselves: they put the school and
 * a date, shifted by a week for btnUp and btnDown, into UrlParameters, and the next non-postback
 * load redraws from those query values.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;
 

namespace VELLEREN.Teacher
{
	public class StuTime : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DropDownList ddlSchool;
		protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
		protected System.Web.UI.WebControls.Button btnShow;
		protected System.Web.UI.WebControls.Button btnUp;
		protected System.Web.UI.WebControls.Button btnDown;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label labWeek1;
		protected System.Web.UI.WebControls.Label labWeek2;
		protected System.Web.UI.WebControls.Label labWeek3;
		protected System.Web.UI.WebControls.Label labWeek4;
		protected System.Web.UI.WebControls.Label labWeek5;
		protected System.Web.UI.WebControls.Label labWeek6;
		protected System.Web.UI.WebControls.Label labWeek7;
		protected UserCol.LessonDay LessonDay1;
		protected UserCol.LessonDay LessonDay2;
		protected UserCol.LessonDay LessonDay3;
		protected UserCol.LessonDay LessonDay4;
		protected UserCol.LessonDay LessonDay5;
		protected UserCol.LessonDay LessonDay6;
		protected UserCol.LessonDay LessonDay7;
        protected UserCol.LessonDay LessonDay8;

        /// <summary>
        /// Holds the week's seven dates as short-date strings, Monday first; it starts empty for
        /// each page instance and is filled once in Page_Load.
        /// </summary>
        private ArrayList al = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的课表);

            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            if (!IsPostBack)
            {
                ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                // The calendar opens whenever the date box gets focus.
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                // A SchoolID from the query string is applied only while ddlSchool is enabled;
                // otherwise the list keeps its default selection.
                if (Request.QueryString["SchoolID"] != null)
                {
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
                    // Without a query date, the box starts at today's date from cDateTime.Now.
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }

                DateTime dtStartDate;
                // DateTime.Parse throws if the DateAndTime query value is not a date.
                DateTime dt_DateandTime = DateTime.Parse(tbxDateAndTime.Text);
                // Format "d" turns the weekday into its number, from Sunday 0 to Saturday 6. Days
                // 1 to 6 step back to the Sunday before the date, and a Sunday stays where it is.
                switch (dt_DateandTime.DayOfWeek.ToString("d"))
                {
                    case "1":
                        dtStartDate = dt_DateandTime.AddDays(-1);
                        break;
                    case "2":
                        dtStartDate = dt_DateandTime.AddDays(-2);
                        break;
                    case "3":
                        dtStartDate = dt_DateandTime.AddDays(-3);
                        break;
                    case "4":
                        dtStartDate = dt_DateandTime.AddDays(-4);
                        break;
                    case "5":
                        dtStartDate = dt_DateandTime.AddDays(-5);
                        break;
                    case "6":
                        dtStartDate = dt_DateandTime.AddDays(-6);
                        break;
                    default:
                        dtStartDate = dt_DateandTime;
                        break;
                }
                // Moves from that Sunday to Monday. Example: Wednesday 2 → back 3 to Sunday → +1
                // gives Monday. A Sunday date ends the week, so it goes back to the Monday before it.
                if (dt_DateandTime.DayOfWeek == DayOfWeek.Sunday) dtStartDate = dtStartDate.AddDays(-7);
                dtStartDate = dtStartDate.AddDays(1);
                // Seven consecutive dates starting from that Monday fill al, so al[6] is always
                // the Sunday.
                for (int x = 0; x < 7; x++)
                {
                    al.Add(dtStartDate.AddDays(x).ToString("d"));
                }

                string begin, end;
                DataTable dt;
                // The range runs from Monday's date to the last second of Sunday, so lessons late
                // on Sunday are included.
                begin = al[0].ToString();
                end = al[6].ToString() + " 23:59:59";
                for (int x = 0; x < al.Count; x++)
                {
                    DateTime aldate = DateTime.Parse(al[x].ToString());
                    // labWeek1 to labWeek7 match al[0] to al[6], and the label whose date equals
                    // today is shown in bold.
                    Label lb = (Label) this.Page.FindControl("labWeek" + (x + 1));
                    lb.Text = aldate.ToString("(yy-M-d)");
                    if (aldate == cDateTime.Now.Date)
                    {
                        lb.Font.Bold = true;
                    }

                }
                // Lessons are fetched for the current user and the selected school within the
                // week's range.
                dt = db.LessonTime.GetLessonTime_CreateType(begin, end, Int32.Parse(ddlSchool.SelectedValue), UserInfo.UserID, -1);
                foreach (DataRow dr in dt.Rows)
                {
                    // Only placeholders 1 to 3 are used, so a cell reads start-end and then the
                    // class name, for example 09:00-10:30<br />ClassName.
                    string LessonTime = string.Format("{2}-{3}<br />{1}",
                        dr["ClassID"],
                        dr["ClassName"],
                        ((DateTime)dr["StartDate"]).ToString("HH:mm"),
                        ((DateTime)dr["EndDate"]).ToString("HH:mm"),
                        dr["LeStateID"],
                        dr["ClassroomName"],
                        dr["TeacherName"],
                        dr["Subject"]
                        );
                    // The length is in whole minutes: 09:00 to 10:30 gives 90.
                    int LessonLength = (int)((DateTime)dr["EndDate"] - (DateTime)dr["StartDate"]).TotalMinutes;
                    // &#13; gives line breaks inside the HTML title tooltip. LessonType 0 shows
                    // one of two make-up labels, chosen by whether Place is zero.
                    string LessonTip = string.Format(@"班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                        dr["ClassID"],
                        dr["ClassName"],
                        dr["TeacherName"],
                        dr["ClassroomName"],
                        dr["Subject"],
                        (int)dr["LessonType"] == 0 ? (swq.Tools.GetInt(dr["Place"]) == 0 ? "补课(本)" : "补课(他)") : "正常"
                        );
                    string LessonUrl = "";
                    int CreateType = (int)dr["CreateType"];
                    int LeStateID = (int)dr["LeStateID"];
                    // Lessons default to green with no link. A lesson with CreateType 2 and
                    // LeStateID 0 turns red and links to SetStuTime with its class, student and
                    // lesson ids, passing this page's path and query as GetUrl.
                    string LessonColor = "#52D710";
                    if (CreateType == 2 && LeStateID == 0)
                    {
                        LessonColor = "#ff0000";
                        LessonUrl = string.Format("../Class/SetStuTime.aspx?ClassID={0}&StudentID={1}&LessonTimeID={2}&module=" + (int)ModuleType.Teacher + "&CreateType=2&GetUrl={3}", dr["ClassID"], dr["StudentID"], dr["LessonTimeID"], Server.UrlEncode(Request.Url.PathAndQuery));
                    }
                    // The lesson's own start date picks the column: Monday to Saturday go to
                    // LessonDay2 to LessonDay7 and Sunday goes to LessonDay8, while LessonDay1
                    // gets no items here.
                    switch (((DateTime)(dr["StartDate"])).DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            LessonDay8.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Monday:
                            LessonDay2.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Tuesday:
                            LessonDay3.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Wednesday:
                            LessonDay4.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Thursday:
                            LessonDay5.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Friday:
                            LessonDay6.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                        case DayOfWeek.Saturday:
                            LessonDay7.Items.Add(LessonTime, LessonTip, LessonUrl, LessonLength, (DateTime)dr["StartDate"], LessonColor);
                            break;
                    }
                }
                // Each day control is bound only after all rows have been added.
                LessonDay1.DataBind(); LessonDay2.DataBind(); LessonDay3.DataBind(); LessonDay4.DataBind(); LessonDay5.DataBind(); LessonDay6.DataBind(); LessonDay7.DataBind(); LessonDay8.DataBind();
            }
        }


        /// <summary>
        /// Sends the chosen school and date as query values, with Mode added empty.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
		{
			UrlParameters up = new UrlParameters();
			up.Add("SchoolID", ddlSchool.SelectedValue);
			up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
			up.Go();
		}

		protected void btnUp_Click(object sender, EventArgs e)
		{
			// Moves the typed date back seven days before sending it, so the next load shows the
			// previous week; Convert.ToDateTime throws if the box does not hold a date.
			tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
			UrlParameters up = new UrlParameters();
			up.Add("SchoolID", ddlSchool.SelectedValue);
			up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
			up.Go();
		}

		protected void btnDown_Click(object sender, EventArgs e)
		{
			// Works like btnUp_Click but moves seven days forward.
			tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
			UrlParameters up = new UrlParameters();
			up.Add("SchoolID", ddlSchool.SelectedValue);
			up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
			up.Go();
		}
	}
}
