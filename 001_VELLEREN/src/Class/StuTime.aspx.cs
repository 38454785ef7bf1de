/*
 * Shows one Monday-to-Sunday week of lessons in LessonDay columns, filtered by school and
 * lecturer. All rendering happens on a first load, from query string values. The show and week
 * buttons only rebuild the query string and redirect, so every view can be reached again from its
 * URL. Each lesson gets a caption, a tooltip, a colour, and for some slots a link to
 * SetStuTime.aspx. The field al carries the week's seven dates between the date calculation, the
 * label loop and the lesson query.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using static VELLEREN.swq;
using VELLEREN;
using static VELLEREN.db;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class StuTime : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;

        protected DropDownList ddlSchool;
        protected DropDownList ddlTeacher;
        protected SimpleCode SimpleCode1;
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
        protected LessonDay LessonDay1;
        protected LessonDay LessonDay2;
        protected LessonDay LessonDay3;
        protected LessonDay LessonDay4;
        protected LessonDay LessonDay5;
        protected LessonDay LessonDay6;
        protected LessonDay LessonDay7;
        protected LessonDay LessonDay8;

        protected void Page_Load(object sender, EventArgs e)
        {

          
            // The same rights split as SetStuTime: teachers cannot pick another lecturer.
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    this.CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                case ModuleType.Teacher:
                    this.Title = "一对一约课管理-教师";
                    this.CallPurviewGroup(PurviewGroup.老师工作台权限);
                    ddlTeacher.Enabled = false;
                    break;
            }

            tbxDateAndTime.Enabled = true;
            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {
                //生成校区列表
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();


                //生成老师名单
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo,swq.FilterUsers ?"IsTeacher=1":"", " ");
                ddlTeacher.DataBind();//负责老师

                // Teachers are locked to their own schedule. Because the list is then disabled,
                // the TeacherID query value below is ignored.
                if (ModuleType == ModuleType.Teacher)
                {
                    swq.Web.Selected(ddlTeacher, UserInfo.UserID,HistoryKeys.UserID);
                    ddlTeacher.Enabled = false;
                }

                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                //能否修改校区
                if (Request.QueryString["SchoolID"] != null)
                {
                    // A SchoolID from the query is applied only while the school list is enabled.
                    if (ddlSchool.Enabled)
                    {
                        swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    }
                    
                }

                if (ddlTeacher.Enabled)
                {
                    swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                }

                // With no date in the query, today's date is used.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }

                //日期
                DateTime dateTimeNew;
                // Finds the Monday of the given date's week. The day number (Sunday 0 through
                // Saturday 6) steps back to the preceding Sunday, then one day forward; a
                // Wednesday goes back 3 days to Sunday and then on to Monday. A Sunday first steps
                // back a full week, so it becomes the last day of its own week.
                DateTime dateTime = DateTime.Parse(tbxDateAndTime.Text);
                switch (dateTime.DayOfWeek.ToString("d"))
                {
                    case "1":
                        dateTimeNew = dateTime.AddDays(-1);
                        break;

                    case "2":
                        dateTimeNew = dateTime.AddDays(-2);
                        break;

                    case "3":
                        dateTimeNew = dateTime.AddDays(-3);
                        break;

                    case "4":
                        dateTimeNew = dateTime.AddDays(-4);
                        break;

                    case "5":
                        dateTimeNew = dateTime.AddDays(-5);
                        break;

                    case "6":
                        dateTimeNew = dateTime.AddDays(-6);
                        break;

                    default:
                        dateTimeNew = dateTime;
                        break;
                }
                if (dateTime.DayOfWeek == DayOfWeek.Sunday) dateTimeNew = dateTimeNew.AddDays(-7);
                dateTimeNew = dateTimeNew.AddDays(1);
                
                // al gets the seven dates as short-date strings. The first is the range start, and
                // the last, extended to 23:59:59, is the range end, so lessons on that Sunday are
                // included.
                for (int i = 0; i < 7; i++)
                {
                    al.Add(dateTimeNew.AddDays(i).ToString("d"));
                }
                string startDate = al[0].ToString();
                string endDate = al[6].ToString() + " 23:59:59";

                //设置日期显示值
                for (int i = 0; i < al.Count; i++)
                {
                    DateTime dateTimeWeek = DateTime.Parse(al[i].ToString());
                    // Labels are looked up by the IDs labWeek1 to labWeek7, so those controls must
                    // stay findable from the page. Today's label is shown in bold.
                    Label label1 = (Label)this.Page.FindControl("labWeek" + (i + 1));
                    label1.Text = dateTimeWeek.ToString("(yy-M-d)");
                    if (dateTimeWeek == cDateTime.Now.Date)
                    {
                        label1.Font.Bold = true;
                    }
                    
                }

                // School and lecturer filters come straight from the dropdown values, which
                // int.Parse requires to be numeric.
                DataTable dt = db.LessonTime.GetLessonTime_CreateType(startDate, endDate, int.Parse(ddlSchool.SelectedValue),  int.Parse(ddlTeacher.SelectedValue),-1);
                foreach (DataRow dr in dt.Rows)
                {
                    // The caption shows the start~end time above the class name. The remaining
                    // arguments are not placed in it.
                    string text = string.Format("{2}~{3}<br />{1}", dr["ClassID"], dr["ClassName"], ((DateTime)dr["StartDate"]).ToString("HH:mm"), ((DateTime)dr["EndDate"]).ToString("HH:mm"), dr["LeStateID"], dr["ClassroomName"], dr["TeacherName"], dr["Subject"]);
                    // Duration in whole minutes, e.g. 09:00 to 10:30 gives 90.
                    int h = (int)((DateTime)dr["EndDate"] - (DateTime)dr["StartDate"]).TotalMinutes;
                    // The &#13; entities put each field of the tooltip on its own line. LessonType
                    // 0 is labelled a make-up lesson, shown as 本 when Place is 0 and as 他 for any
                    // other place.
                    string note = string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                        dr["ClassID"], dr["ClassName"], dr["TeacherName"], dr["ClassroomName"], dr["Subject"], (int)dr["LessonType"] == 0 ? (swq.Tools.GetInt(dr["Place"]) ==0 ? "补课(本)":"补课(他)"): "正常");
                    string url = "";
                    int ClassType = (int)dr["ClassType"];
                    int CreateType = (int)dr["CreateType"];
                    int LeStateID = (int)dr["LeStateID"];

                    // Colour rule: green by default, gray for ClassType 0, and red for ClassType 1
                    // with LeStateID 0 and CreateType 2. Only ClassType 1 with LeStateID 0 gets a
                    // link. It opens SetStuTime with CreateType 2 (yes/no panel) or 0 (save row),
                    // plus the encoded current URL as GetUrl.
                    string BgColor = "#2c9f29";

                    if (ClassType == 0)
                    {
                        BgColor = "#c0c0c0";
                    }
                    if (ClassType == 1 && LeStateID == 0)
                    {
                        if (CreateType == 2)
                        {
                            BgColor = "#ff0000";
                            url = string.Format("SetStuTime.aspx?ClassID={0}&StudentID={1}&LessonTimeID={2}&module=" + (int)ModuleType + "&CreateType=2&GetUrl={3}",
                                        dr["ClassID"], dr["StudentID"], dr["LessonTimeID"],
                                        Server.UrlEncode(this.Request.Url.PathAndQuery));
                        }
                        else
                        {
                            url = string.Format("SetStuTime.aspx?ClassID={0}&StudentID={1}&LessonTimeID={2}&module=" + (int)ModuleType + "&CreateType=0&GetUrl={3}",
                        dr["ClassID"], dr["StudentID"], dr["LessonTimeID"],
                        Server.UrlEncode(this.Request.Url.PathAndQuery));
                        }
                        
                    }
                    // Sunday goes to LessonDay8 as the last column of the Monday-first week,
                    // Monday goes to LessonDay2, and so on.
                    switch ((int)((DateTime)dr["StartDate"]).DayOfWeek)
                    {
                        case (int)DayOfWeek.Sunday:
                            this.LessonDay8.Items.Add(text, note, url, h, (DateTime)dr["StartDate"],BgColor);
                            break;
                        case (int)DayOfWeek.Monday:
                            this.LessonDay2.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                        case (int)DayOfWeek.Tuesday:
                            this.LessonDay3.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                        case (int)DayOfWeek.Wednesday:
                            this.LessonDay4.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                        case (int)DayOfWeek.Thursday:
                            this.LessonDay5.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                        case (int)DayOfWeek.Friday:
                            this.LessonDay6.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                        case (int)DayOfWeek.Saturday:
                            this.LessonDay7.Items.Add(text, note, url, h, (DateTime)dr["StartDate"], BgColor);
                            break;
                    }
                }
                // Each column is bound only after all of its items have been added.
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



        /// <summary>
        /// Redirects with the filters in the query string, because Page_Load renders only on a
        /// first load. Mode is sent empty and geturl is passed through.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {

            UrlParameters url = new UrlParameters();

            url.Add("SchoolID", ddlSchool.SelectedValue);
            url.Add("TeacherID", ddlTeacher.SelectedValue);
            url.Add("DateAndTime", tbxDateAndTime.Text);

            url.Add("module", (int)ModuleType);
            url.Add("geturl", Request.QueryString["geturl"]);
            url.Add("Mode", "");

            url.Go();
        }

        /// <summary>
        /// Moves the date back seven days before redirecting, so the next load computes the
        /// previous week. btnDown does the same seven days forward.
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {

            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();

            UrlParameters url = new UrlParameters();
            url.Add("SchoolID", ddlSchool.SelectedValue);
            url.Add("TeacherID", ddlTeacher.SelectedValue);
            url.Add("DateAndTime", tbxDateAndTime.Text);

            url.Add("module", (int)ModuleType);
            url.Add("geturl", Request.QueryString["geturl"]);
            url.Add("Mode", "");

            url.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();

            UrlParameters url = new UrlParameters();
            url.Add("SchoolID", ddlSchool.SelectedValue);
            url.Add("TeacherID", ddlTeacher.SelectedValue);
            url.Add("DateAndTime", tbxDateAndTime.Text);

            url.Add("module", (int)ModuleType);
            url.Add("geturl", Request.QueryString["geturl"]);
            url.Add("Mode", "");

            url.Go();
        }

        /// <summary>
        /// Holds the seven date strings of the shown week. It is filled in Page_Load and starts
        /// empty on each request.
        /// </summary>
        ArrayList al = new ArrayList();
    }
}
