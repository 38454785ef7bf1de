/*
 * Shows one teacher's lessons for one calendar month as a two-row table: a header row of day
 * numbers and a row of LessonDay controls, with a leading title column. All of the work runs only
 * on the first request, driven by the SchoolID, DateAndTime and TeacherID query values. It fills
 * the school and teacher lists and builds the table, then loads the month's lessons and adds each
 * lesson as an item to the LessonDay for its start day before data-binding every day. The buttons
 * put the chosen school, date and teacher into URL parameters and navigate, shifting the date by a
 * month for previous or next, so the page rebuilds itself from the query string.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using VELLEREN.UserCol;
using System.Data;
using System.Resources;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Class
{
	public class TeacherTimeMonth : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DropDownList ddlSchool;

		protected System.Web.UI.WebControls.DropDownList ddlTeacher;
		protected VELLEREN.UserCol.SimpleCode SimpleCode1;
		protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
		protected System.Web.UI.WebControls.Button btnShow;
		protected System.Web.UI.WebControls.Button btnUp;
		protected System.Web.UI.WebControls.Button btnDown;
		protected HtmlTable tab;
		ArrayList al = new ArrayList();
		protected void Page_Load(object sender, EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			CallPurviewGroup(PurviewGroup.教务管理权限);
			CallPurview(Purviews.教务_教务_课程总表);

			tbxDateAndTime.Enabled = true;

			swq.JScript.wpCalendar();

			if (!IsPostBack)
			{
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
				ddlSchool.DataBind();
				tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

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
					// Without a DateAndTime value, the current month is shown.
					tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
				}


				ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo,
					swq.FilterUsers ? "IsTeacher=1" : "", " ");
				ddlTeacher.DataBind();

				swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);

				DateTime dt = DateTime.Parse(tbxDateAndTime.Text);
				// In a 30-day month, startdt is the 1st and enddt the 30th, and end adds 23:59:59
				// so lessons on the last day are still included.
				DateTime startdt = new
					DateTime(dt.Year, dt.Month, 1);
				DateTime enddt = new DateTime(dt.Year, dt.Month,
					DateTime.DaysInMonth(dt.Year, dt.Month));
				string start = startdt.ToString();
				string end = enddt.ToString("d") + " 23:59:59";
				HtmlTableRow tr = new HtmlTableRow();
				HtmlTableRow tr1 = new HtmlTableRow();
				int TotalDays =
					System.DateTime.DaysInMonth(dt.Year, dt.Month);
				List<LessonDay> dds = new List<LessonDay>();
				// The loop runs TotalDays + 1 times because column 0 is the title column, so the
				// cell index for a day equals its day of the month.
				for (int i = 0; i < TotalDays + 1; i++)
				{
					HtmlTableCell tc = new HtmlTableCell();
					HtmlTableCell tc1 = new HtmlTableCell();
					if (i == 0)
					{
						tc.InnerHtml = "时\\日";
						tc.Width = "40px";
					}
					else
					{
						tc.InnerHtml = i < 10 ? "0" + i : i.ToString();
					}
					tr.Cells.Add(tc);
					LessonDay ld = (LessonDay)Page.LoadControl(
						"../UserCol/LessonDay.ascx");
					ld.ID = "ld_" + i;
					// Only the column-0 control shows its title; the day columns are drawn at half
					// size.
					ld.TitleVisible = i == 0 ? true : false;
					ld.Zoom = 0.5M;
					tc1.Controls.Add(ld);
					tr1.Cells.Add(tc1);
					dds.Add(ld);
				}
				tab.Rows.Add(tr);
				tab.Rows.Add(tr1);

				// With no teacher selected, the empty table is kept and no day control is
				// data-bound.
				if (ddlTeacher.SelectedItem == null) return;
				List<Color> colors = swq.Tools.GetColor();
				DataTable dt1 = db.LessonTime.GetLessonTime(start, end,
					int.Parse(ddlSchool.SelectedValue),
				int.Parse(ddlTeacher.SelectedValue));
				// Each lesson goes into the row-1 cell indexed by StartDate.Day, which depends on
				// the column layout built above.
				foreach (DataRow dr in dt1.Rows)
				{
					// Only placeholders {2} and {3} are used, so des holds just the time span,
					// such as "09:00~10:30"; the other arguments are ignored.
					string des = string.Format("{2}~{3}", dr["ClassID"],
						dr["ClassName"],
						((DateTime)dr["StartDate"]).ToString("HH:mm"),
						((DateTime)dr["EndDate"]).ToString("HH:mm"),
						dr["LeStateID"],
						 dr["ClassroomName"],
						 dr["TeacherName"],
						 dr["Subject"]);
					// A lesson from 09:00 to 10:30 gives 90 minutes.
					int minutes = (int)(((DateTime)dr["EndDate"])
						- ((DateTime)dr["StartDate"])).TotalMinutes;
					// "&#13;" breaks the tooltip into lines. LessonType 0 is a make-up lesson,
					// labelled 本 when Place is 0 and 他 otherwise; any other type shows as 正常.
					string tip = "时间:" + des + "&#13;" + string.Format(
						"班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
						dr["ClassID"], dr["ClassName"],
						dr["TeacherName"], dr["ClassroomName"], dr["Subject"],
						((int)dr["LessonType"]) == 0
						? swq.Tools.GetInt(dr["Place"]) == 0
						? "补课(本)" : "补课(他)" : "正常");
					// The link opens the class panel for this lesson and passes the current path
					// and query, URL-encoded, as GetUrl.
					string url = string.Format(
					"ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}",
						dr["ClassID"],
						dr["LessonTimeID"],
						Server.UrlEncode(Request.Url.PathAndQuery));
					((LessonDay)tab.Rows[1].Cells[((DateTime)dr["StartDate"]).Day].Controls[0]).Items.Add(
						"&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;",
						 tip, url, minutes, (DateTime)dr["StartDate"],
						 swq.Tools.GetColor(colors, (int)(dr["ClassID"])));
				}

				// Binding happens only after every lesson has been added to its day.
				foreach (LessonDay no in dds)
				{
					no.DataBind();
				}
			}
		}

		/// <summary>
		/// The table is not rebuilt here; the navigation reloads the page and Page_Load rebuilds it
		/// from these values.
		/// </summary>
		protected void btnShow_Click(object sender, EventArgs e)
		{
			UrlParameters p = new UrlParameters();
			p.Add("SchoolID", ddlSchool.SelectedValue);
			p.Add("DateAndTime", tbxDateAndTime.Text);
			p.Add("TeacherID", ddlTeacher.SelectedValue);
			p.Add("Mode", "");
			p.Go();
		}
		/// <summary>
		/// AddMonths keeps the day where possible and otherwise clamps it to the month's last day,
		/// so the 31st moves back to the 30th of a 30-day month; only the year and month matter for
		/// the display.
		/// </summary>
		protected void btnUp_Click(object sender, EventArgs e)
		{
			tbxDateAndTime.Text =
				Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
			UrlParameters p = new UrlParameters();
			p.Add("SchoolID", ddlSchool.SelectedValue);
			p.Add("DateAndTime", tbxDateAndTime.Text);
			p.Add("TeacherID", ddlTeacher.SelectedValue);
			p.Add("Mode", "");
			p.Go();
		}
		/// <summary>
		/// Moves the date forward one month in the same way as the previous-month button moves it
		/// back.
		/// </summary>
		protected void btnDown_Click(object sender, EventArgs e)
		{
			tbxDateAndTime.Text =
				Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
			UrlParameters p = new UrlParameters();
			p.Add("SchoolID", ddlSchool.SelectedValue);
			p.Add("DateAndTime", tbxDateAndTime.Text);
			p.Add("TeacherID", ddlTeacher.SelectedValue);
			p.Add("Mode", "");
			p.Go();
		}
	}
}
