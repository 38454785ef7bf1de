/*
 * Shows one teacher's lessons for one month, with the same month navigation as the school-wide
 * list. The month comes from DateAndTime or cDateTime.Now, is expanded to its first and last day,
 * and feeds GetBasicShow, whose rows fill the repeater. The TeacherID query value is required on
 * every request. It names the teacher in the page title and selects the lessons, and every button
 * copies it into the next URL so navigation stays on the same teacher.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Rs = VELLEREN.SafeConverter;

using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Affairs
{
    public class TeacherLessonsShow : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected col_Header col_Header1;
        protected Label labMonth;
        protected TextBox tbxDateAndTime;
        protected Button btnShow;
        protected Button btnUp;
        protected Button btnDown;
        protected Repeater repBlock;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            col_Header1.SelectedModule = Module.jiaowu;

            if (!IsPostBack)
            {
                // Puts the TrueName from the Users row whose UserID equals TeacherID in front of
                // the title. A missing or non-numeric TeacherID makes int.Parse throw before
                // anything is shown.
                this.Title = db.GetValue("Users", "TrueName", "UserID", int.Parse(Request.QueryString["TeacherID"])).ToString() + this.Title;
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月");
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月"); ;
                }

                DateTime dt = DateTime.Parse(tbxDateAndTime.Text);
                // These are the same month bounds as the list page: for a 31-day month the range
                // runs from day 1 to day 31, written as short dates.
                string dtstrfirstday = (new DateTime(dt.Year, dt.Month, 1)).ToString("d");
                string dtstrlastday = (new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month))).ToString("d");
                // The second argument is a fixed 1 and the two -1 values are passed through as
                // given. The school comes from the signed-in user.
                repBlock.DataSource = db.EasyAnalyzer.TeacherLessons.GetBasicShow(int.Parse(Request.QueryString["TeacherID"]), 1, 
                    UserInfo.SchoolID, -1, -1, dtstrfirstday, dtstrlastday);
                repBlock.DataBind();
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters ps = new UrlParameters();
            ps.Add("DateAndTime", cDateTime.Now.ToString());
            ps.Add("Mode", "");
            // TeacherID must be carried over explicitly, because Page_Load parses it on every
            // first load and would throw without it.
            ps.Add("TeacherID", Request.QueryString["TeacherID"]);
            ps.Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Stepping back from the 31st lands on the last day of the previous month. On reload
            // that still gives the bounds of the previous month.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters ps = new UrlParameters();
            ps.Add("DateAndTime", tbxDateAndTime.Text);
            ps.Add("Mode", "");
            ps.Add("TeacherID", Request.QueryString["TeacherID"]);
            ps.Go();
        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();

            UrlParameters ps = new UrlParameters();
            ps.Add("DateAndTime", tbxDateAndTime.Text);
            ps.Add("Mode", "");
            ps.Add("TeacherID", Request.QueryString["TeacherID"]);
            ps.Go();
        }

    }
}
