/*
 * Builds a one-week timetable of lessons per teacher and shows it in a grid or exports it to
 * Excel. Page_Load sets the filters from the query string and cookie. Bind then works out the
 * seven dates of the week containing the chosen date and asks Rows for the lessons in that span.
 * Each teacher's Row becomes one DataTable line with one cell per weekday, rendered by
 * GetCellHtml. ItemCollection.Add flags lessons that overlap an earlier one on the same weekday,
 * and GetCellHtml colours them red.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Tools
{
	public class LessonTeacherTable : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm form1;
		protected DropDownList ddlSchool;
		protected TextBox tbxDateAndTime;
		protected DropDownList ddlTeacher;
		protected UserCol.SimpleCode SimpleCode1;
		protected Button btnShow;
		protected Button btnUp;
		protected Button btnDown;
		protected Button btnExportExcel;
		protected DropDownList ddlWeekStart;
		protected GridView GridView1;

		/// <summary>
		/// One scheduled lesson copied from a lesson-time row. Cross is set only by
		/// ItemCollection.Add, and LeStateID is true when the source value is nonzero.
		/// </summary>
		public class Item
		{
			public DateTime StartDate = DateTime.MinValue;
			public DateTime EndDate = DateTime.MinValue;
			public int ClassID;
			public string Subject = null;
			public string ClassName = null;
			public int LessonTimeID;
			public bool Cross = false;
			public bool LeStateID = false;
			public string ClassroomName = null;
			public string TeacherName = null;
		}

		public class ItemCollection
		{
			public IEnumerator<Item> GetEnumerator()
			{
				foreach(Item item in items)
					yield return item;
			}

			public Item this[int i]
			{
				get
				{
					return items[i];
				}
				set
				{
					items[i] = value;
				}
			}

			/// <summary>
			/// Compares the new item with each earlier one and sets only the new item's Cross flag
			/// on the first overlap found. Of two clashing lessons, only the later-added one is
			/// marked. Example: existing 09:00–10:00 and new 09:30–11:00 match the first test,
			/// because 09:30 lies in [09:00, 10:00). Ranges that only touch, such as 10:00–11:00
			/// after 09:00–10:00, match none of the tests.
			/// </summary>
			public void Add(Item item)
			{
				foreach(Item oldItem in items)
				{
					if(item.StartDate >= oldItem.StartDate && item.StartDate < oldItem.EndDate)
					{
						item.Cross = true;
						break;
					}
					if(item.EndDate > oldItem.StartDate && item.EndDate <= oldItem.EndDate)
					{
						item.Cross = true;
						break;
					}
					if(item.StartDate <= oldItem.StartDate && item.EndDate >= oldItem.EndDate)
					{
						item.Cross = true;
						break;
					}
					if(item.StartDate >= oldItem.StartDate && item.EndDate <= oldItem.EndDate)
					{
						item.Cross = true;
						break;
					}
				}
				items.Add(item);
			}

			public int Count
			{
				get
				{
					return items.Count;
				}
			}
			List<Item> items = new List<Item>();
		}

		/// <summary>
		/// One teacher's week held as seven separate collections, so overlap checks only compare
		/// lessons filed under the same weekday.
		/// </summary>
		public class Row
		{
			public int TeacherID = 0;
			public string TeacherName = null;

			public ItemCollection SundayItems
			{
				get
				{
					return sundayItems;
				}
			}

			public ItemCollection MondayItems
			{
				get
				{
					return mondayItems;
				}
			}

			public ItemCollection TuesdayItems
			{
				get
				{
					return tuesdayItems;
				}
			}

			public ItemCollection WednesdayItems
			{
				get
				{
					return wednesdayItems;
				}
			}

			public ItemCollection ThursdayItems
			{
				get
				{
					return thursdayItems;
				}
			}

			public ItemCollection FridayItems
			{
				get
				{
					return fridayItems;
				}
			}

			public ItemCollection SaturdayItems
			{
				get
				{
					return saturdayItems;
				}
			}
			ItemCollection sundayItems = new ItemCollection();
			ItemCollection mondayItems = new ItemCollection();
			ItemCollection tuesdayItems = new ItemCollection();
			ItemCollection wednesdayItems = new ItemCollection();
			ItemCollection thursdayItems = new ItemCollection();
			ItemCollection fridayItems = new ItemCollection();
			ItemCollection saturdayItems = new ItemCollection();
		}
		protected void Page_Load(object sender, EventArgs e)
		{
			tbxDateAndTime.Enabled = true;
			swq.JScript.wpCalendar();
			if(!IsPostBack)
			{
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
				ddlSchool.DataBind();
				ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
				ddlTeacher.DataBind();
				tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
				// The school from the query string is applied only while the list is enabled;
				// otherwise the list keeps its bound default.
				if(Request.QueryString["SchoolID"]!=null)
				{
					if(ddlSchool.Enabled)
					{
						ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
					}
				}
				if(Request.QueryString["DateAndTime"]!=null)
				{
					tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
				}
				else
				{
					tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
				}
				if(Request.QueryString["TeacherID"] != null)
				{
					swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
				}
				else
				{
					swq.Web.Selected(ddlTeacher, 0);
				}
				#region 星期一开始
				// A saved Week_Start cookie restores the first-day choice before Bind reads
				// ddlWeekStart.
				if(Request.Cookies["Week_Start"] != null)
				{
					swq.Web.Selected(ddlWeekStart, Request.Cookies["Week_Start"].Value);
				}
				#endregion
				// The grid is bound here only on the first request. DateTime.Parse and int.Parse
				// throw if the date text or a selected value cannot be parsed.
				Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true, int.Parse(ddlTeacher.SelectedValue));
			}
		}

		/// <summary>
		/// Returns the week's table in a DataSet. When bind is true, it also fills GridView1 and
		/// renders cells as HTML; when false, cells are plain text for export.
		/// </summary>
		private DataSet Bind(DateTime d, int SchoolID, bool bind, int TeacherID)
		{
			DateTime temp = new DateTime();
			// DayOfWeek formatted with "d" is its number, 0 for Sunday through 6 for Saturday.
			// This moves temp to the Sunday on or before d. Example: a Wednesday (3) steps back 3
			// days, and a Sunday falls to the default and stays.
			switch(d.DayOfWeek.ToString("d"))
			{
				case "1":
					temp = d.AddDays(-1);
					break;
				case "2":
					temp = d.AddDays(-2);
					break;
				case "3":
					temp = d.AddDays(-3);
					break;
				case "4":
					temp = d.AddDays(-4);
					break;
				case "5":
					temp = d.AddDays(-5);
					break;
				case "6":
					temp = d.AddDays(-6);
					break;
				default:
					temp = d;
					break;
			}
			#region 星期一开始
			int w = int.Parse(ddlWeekStart.SelectedValue);
			// 周一开始时，周日是一周的最后一天
			if(w == 2 && d.DayOfWeek == DayOfWeek.Sunday)
				temp = temp.AddDays(-7);
			// With w == 2, the week starts on Monday. Example: for a Sunday, temp first goes back
			// 7 days and then forward 1, giving the Monday six days earlier, so that Sunday ends
			// its week. Any other day just moves from the preceding Sunday to the next Monday.
			if(w == 2)
				temp = temp.AddDays(1);
			#endregion
			for(int i = 0;i < 7;i++)
			{
				// The dates are stored as short-date strings and parsed back when the columns are
				// built. Indexes 0 and 6 below assume al held nothing before this loop.
				al.Add(temp.AddDays(i).ToString("d"));
			}
			string StartTime = al[0].ToString();
			// The end time is pushed to 23:59:59 so lessons during the last day fall inside the
			// query range.
			string StopTime = al[6].ToString() + " 23:59:59";
			DataTable dtTemp = new DataTable();
			dtTemp.Columns.Add("TeacherID", Type.GetType("System.Int32"));
			dtTemp.Columns.Add("TeacherName", Type.GetType("System.String"));
			// Sunday is the first table column in Sunday-first mode and the last in Monday-first
			// mode, so the exported column order follows the displayed week.
			if(w != 2)
				dtTemp.Columns.Add("Sunday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Monday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Tuesday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Wednesday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Thursday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Friday", Type.GetType("System.String"));
			dtTemp.Columns.Add("Saturday", Type.GetType("System.String"));
			if(w == 2)
				dtTemp.Columns.Add("Sunday", Type.GetType("System.String"));

			List<Row> rows = Rows(StartTime, StopTime, SchoolID, TeacherID);
			foreach(Row row in rows)
			{
				DataRow dr = dtTemp.NewRow();
				dr["TeacherID"] = row.TeacherID;
				dr["TeacherName"] = row.TeacherName;
				foreach(Item item in row.SundayItems)
				{
					// A new cell is DBNull, so the first item gets no separator and later items
					// are joined with <br>. += on the object value concatenates strings, and
					// DBNull's text is empty.
					dr["Sunday"] += (dr["Sunday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.MondayItems)
				{
					dr["Monday"] += (dr["Monday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.TuesdayItems)
				{
					dr["Tuesday"] += (dr["Tuesday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.WednesdayItems)
				{
					dr["Wednesday"] += (dr["Wednesday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.ThursdayItems)
				{
					dr["Thursday"] += (dr["Thursday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.FridayItems)
				{
					dr["Friday"] += (dr["Friday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				foreach(Item item in row.SaturdayItems)
				{
					dr["Saturday"] += (dr["Saturday"] != DBNull.Value ? "<br>" : "") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
				}
				dtTemp.Rows.Add(dr);
			}
			// Columns are rebuilt on every call: a teacher-name column, then seven day columns.
			// HtmlEncode is off on the day columns so the markup from GetCellHtml renders.
			GridView1.Columns.Clear();
			BoundField bf = new BoundField();
			bf.HeaderText = "老师";
			bf.DataField = "TeacherName";
			GridView1.Columns.Add(bf);
			for(int i = 0;i < al.Count;i++)
			{
				BoundField b = new BoundField();
				b.HtmlEncode = false;
				DateTime da = DateTime.Parse(al[i].ToString());
				// The header is the weekday label plus the date as MM-dd in brackets. DataField
				// must name one of the DataTable's day columns.
				b.HeaderText = GetWeekName(i, w) + string.Format("({0})", DateTime.Parse(da.ToString()).ToString("MM-dd"));
				b.DataField = GetWeekEName(i, w);
				// The column for the server's current date gets a blue header.
				if(da.Date == cDateTime.Now.Date)
				{
					b.HeaderText = string.Format("<span style='color:blue'>{0}</span>", b.HeaderText);
				}
				GridView1.Columns.Add(b);
			}
			if(bind)
			{
				GridView1.DataSource = dtTemp;
				GridView1.DataBind();
			}
			DataSet ds = new DataSet();
			ds.Tables.Add(dtTemp);
			return ds;
		}

		/// <summary>
		/// Maps a column index to its Chinese weekday label. weekMode 1 counts from Sunday and any
		/// other mode from Monday. Indexes outside 0–6 give Sunday.
		/// </summary>
		private string GetWeekName(int num, int weekMode)
		{
			if(weekMode == 1)
			{
				switch(num)
				{
					case 0:
						return "周日";
					case 1:
						return "周一";
					case 2:
						return "周二";
					case 3:
						return "周三";
					case 4:
						return "周四";
					case 5:
						return "周五";
					case 6:
						return "周六";
					default:
						return "周日";
				}
			}
			else
			{
				switch(num)
				{
					case 0:
						return "周一";
					case 1:
						return "周二";
					case 2:
						return "周三";
					case 3:
						return "周四";
					case 4:
						return "周五";
					case 5:
						return "周六";
					case 6:
						return "周日";
					default:
						return "周日";
				}
			}
		}

		/// <summary>
		/// Same mapping as GetWeekName, but it returns the English column names that Bind created
		/// in the DataTable, so the two must stay in step.
		/// </summary>
		private string GetWeekEName(int num, int weekMode)
		{
			if(weekMode == 1)
			{
				switch(num)
				{
					case 0:
						return "Sunday";
					case 1:
						return "Monday";
					case 2:
						return "Tuesday";
					case 3:
						return "Wednesday";
					case 4:
						return "Thursday";
					case 5:
						return "Friday";
					case 6:
						return "Saturday";
					default:
						return "Sunday";
				}
			}
			else
			{
				switch(num)
				{
					case 0:
						return "Monday";
					case 1:
						return "Tuesday";
					case 2:
						return "Wednesday";
					case 3:
						return "Thursday";
					case 4:
						return "Friday";
					case 5:
						return "Saturday";
					case 6:
						return "Sunday";
					default:
						return "Sunday";
				}
			}
		}

		/// <summary>
		/// In grid form, class, teacher, classroom and subject are HTML-encoded before they go into
		/// the tooltip, and &amp;#13; breaks the tooltip lines. The state icon is lesson_1.gif or
		/// lesson_0.gif, resolved through accTheme. Overlapping lessons get a red time and a red
		/// name.
		/// </summary>
		private string GetCellHtml(Item item, string getUrl, bool bind)
		{
			if(bind)
			{
				string className = Server.HtmlEncode(item.ClassName);
				string title = string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}", item.ClassID, className, Server.HtmlEncode(item.TeacherName), Server.HtmlEncode(item.ClassroomName), Server.HtmlEncode(item.Subject));
				string imlState = string.Format("<img src='{0}' alt='{1}'>", string.Format(accTheme("lesson_{0}.gif"), item.LeStateID ? "1" : "0"), item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
				string time = string.Format("<b style='{2}'>{0}~{1}</b>", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"), item.Cross ? "color:red" : "");
				string name = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", className, title, item.Cross ? "color:red" : "");
				string url = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}", item.ClassID, item.LessonTimeID, getUrl);
				return string.Format("{0}<a href='{1}' title='{2}'>{3} {4}</a>", imlState, "#", title, time, name);
			}
			else
			{
				string time = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
				// In export form, ● marks a lesson whose state is set and ○ one that is not, with
				// &#10; between fields.
				string name = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;教室:{4}&#10;主题:{5}&#10;", item.LeStateID ? "●" : "○", time, item.ClassID, item.ClassName, item.ClassroomName, item.Subject);
				return string.Format("{0}", name);
			}
		}

		/// <summary>
		/// Picks the Row's collection for a lesson's weekday from its start date, so a lesson
		/// running past midnight is filed under the day it starts.
		/// </summary>
		public ItemCollection GetWeekName(DateTime date, Row row)
		{
			switch(int.Parse(date.DayOfWeek.ToString("d")))
			{
				case 0:
					return row.SundayItems;
				case 1:
					return row.MondayItems;
				case 2:
					return row.TuesdayItems;
				case 3:
					return row.WednesdayItems;
				case 4:
					return row.ThursdayItems;
				case 5:
					return row.FridayItems;
				case 6:
					return row.SaturdayItems;
				default:
					return row.SundayItems;
			}
		}

		/// <summary>
		/// The week's seven dates as short-date strings. Bind fills this field and reads it back
		/// when building the grid columns.
		/// </summary>
		ArrayList al = new ArrayList();

		protected void btnShow_Click(object sender, EventArgs e)
		{
			UrlParameters urlparameters = new UrlParameters();
			urlparameters.Add("SchoolID", ddlSchool.SelectedValue);
			urlparameters.Add("DateAndTime", tbxDateAndTime.Text);
			urlparameters.Add("TeacherID", ddlTeacher.SelectedValue);
			urlparameters.Add("Mode", "");
			urlparameters.Go();
		}

		protected void btnUp_Click(object sender, EventArgs e)
		{
			// Moves the date back exactly seven days. Bind recomputes the week from any date, so
			// the result always lands in the previous week whatever weekday it is.
			tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
			UrlParameters urlparameters = new UrlParameters();
			urlparameters.Add("SchoolID", ddlSchool.SelectedValue);
			urlparameters.Add("DateAndTime", tbxDateAndTime.Text);
			urlparameters.Add("TeacherID", ddlTeacher.SelectedValue);
			urlparameters.Add("Mode", "");
			urlparameters.Go();
		}

		protected void btnDown_Click(object sender, EventArgs e)
		{
			// Moves the date forward seven days, into the following week, by the same reasoning as
			// the back button.
			tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
			UrlParameters urlparameters = new UrlParameters();
			urlparameters.Add("SchoolID", ddlSchool.SelectedValue);
			urlparameters.Add("DateAndTime", tbxDateAndTime.Text);
			urlparameters.Add("TeacherID", ddlTeacher.SelectedValue);
			urlparameters.Add("Mode", "");
			urlparameters.Go();
		}

		/// <summary>
		/// Groups lesson rows into one Row per teacher by watching for a change of TeacherID. The
		/// query result must therefore arrive grouped by teacher, or a teacher appears in more than
		/// one Row. Example: teacher IDs 5, 5, 8 give two Rows, 5 with two lessons and 8 with one.
		/// The current Row is added to the list only when the next teacher starts, or after the
		/// loop.
		/// </summary>
		List<Row> Rows(string StartDate, string EndDate, int SchoolID, int TeacherID)
		{
			//创建该周课程结果对象列表模型类
			List<Row> rows = new List<Row>();
			Row oldRow = null;
			//日程时间表
			DataTable dt = db.LessonTime.GetLessonTime(StartDate, EndDate, SchoolID, TeacherID);
			foreach(DataRow dr in dt.Rows)
			{
				if(oldRow == null)
				{
					Row row = new Row();
					// The (int), (string) and (DateTime) casts throw on DBNull or a different
					// column type, so each column read here must be filled.
					row.TeacherID = (int)dr["TeacherID"];
					row.TeacherName = (string)dr["TeacherName"];
					Item item = new Item();

					item.Subject = (string)dr["Subject"];
					item.ClassID = (int)dr["ClassID"];
					item.ClassName = (string)dr["ClassName"];
					item.StartDate = (DateTime)dr["StartDate"];
					item.EndDate = (DateTime)dr["EndDate"];
					item.LessonTimeID = (int)dr["LessonTimeID"];
					item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
					item.ClassroomName = (string)dr["ClassroomName"];
					item.TeacherName = (string)dr["TeacherName"];
					GetWeekName((DateTime)dr["StartDate"], row).Add(item);
					oldRow = row;
				}
				else
				{
					if(oldRow.TeacherID == (int)dr["TeacherID"])
					{
						Item item = new Item();
						item.Subject = (string)dr["Subject"];
						item.ClassID = (int)dr["ClassID"];
						item.ClassName = (string)dr["ClassName"];
						item.StartDate = (DateTime)dr["StartDate"];
						item.EndDate = (DateTime)dr["EndDate"];
						item.LessonTimeID = (int)dr["LessonTimeID"];
						item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
						item.ClassroomName = (string)dr["ClassroomName"];
						item.TeacherName = (string)dr["TeacherName"];
						GetWeekName((DateTime)dr["StartDate"], oldRow).Add(item);
					}
					else
					{
						// The finished teacher's Row is stored before a new Row starts for the
						// changed TeacherID.
						rows.Add(oldRow);
						Row row = new Row();
						row.TeacherID = (int)dr["TeacherID"];
						row.TeacherName = (string)dr["TeacherName"];
						Item item = new Item();

						item.Subject = (string)dr["Subject"];
						item.ClassID = (int)dr["ClassID"];
						item.ClassName = (string)dr["ClassName"];
						item.StartDate = (DateTime)dr["StartDate"];
						item.EndDate = (DateTime)dr["EndDate"];
						item.LessonTimeID = (int)dr["LessonTimeID"];
						item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
						item.ClassroomName = (string)dr["ClassroomName"];
						item.TeacherName = (string)dr["TeacherName"];
						GetWeekName((DateTime)dr["StartDate"], row).Add(item);
						oldRow = row;
					}
				}
			}
			// Adds the last teacher's Row, which the loop never stores. An empty result yields an
			// empty list.
			if(oldRow != null)
				rows.Add(oldRow);
			return rows;
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType == DataControlRowType.DataRow)
			{
			}
		}

		/// <summary>
		/// Rebuilds the week with bind false, so the grid is untouched and cells hold plain text.
		/// Each day cell is then passed through ExportExcel.GetText, and the columns are renamed to
		/// Chinese headers before the set goes to ExportExcel.CreateExcel.
		/// </summary>
		protected void btnExportExcel_Click(object sender, EventArgs e)
		{
			DataSet ds = Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), false, int.Parse(ddlTeacher.SelectedValue));
			if(ds.Tables[0] != null)
			{
				foreach( DataRow dr in ds.Tables[0].Rows)
				{
					dr["Sunday"] = ExportExcel.GetText(dr["Sunday"].ToString());
					dr["Monday"] = ExportExcel.GetText(dr["Monday"].ToString());
					dr["Tuesday"] = ExportExcel.GetText(dr["Tuesday"].ToString());
					dr["Wednesday"] = ExportExcel.GetText(dr["Wednesday"].ToString());
					dr["Thursday"] = ExportExcel.GetText(dr["Thursday"].ToString());
					dr["Friday"] = ExportExcel.GetText(dr["Friday"].ToString());
					dr["Saturday"] = ExportExcel.GetText(dr["Saturday"].ToString());
				}
			}
			ds.Tables[0].Columns["TeacherID"].ColumnName = "教师工号";
			ds.Tables[0].Columns["TeacherName"].ColumnName = "教师姓名";
			ds.Tables[0].Columns["Sunday"].ColumnName = "周日";
			ds.Tables[0].Columns["Monday"].ColumnName = "周一";
			ds.Tables[0].Columns["Tuesday"].ColumnName = "周二";
			ds.Tables[0].Columns["Wednesday"].ColumnName = "周三";
			ds.Tables[0].Columns["Thursday"].ColumnName = "周四";
			ds.Tables[0].Columns["Friday"].ColumnName = "周五";
			ds.Tables[0].Columns["Saturday"].ColumnName = "周六";
			ExportExcel.CreateExcel(ds, "LessonTeacherTable.xls", (decimal)100, (decimal)60);
		}
		/// <summary>
		/// Saves the choice in a cookie that expires at DateTime.MaxValue so later first loads
		/// restore it. Then it redraws the current week with the new first day.
		/// </summary>
		protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
		{
			Response.Cookies["Week_Start"].Value = ddlWeekStart.SelectedValue;
			Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;
			Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true, int.Parse(ddlTeacher.SelectedValue));
		}
	}
}
