/*
 * Builds a one-week lesson timetable for a school. Bind takes the week containing a chosen date.
 * Rows loads that week's lessons and files each into one of seven per-day ItemCollections of a
 * single Row, and Bind renders each day into one HTML cell of a one-row GridView.
 * ItemCollection.Add flags a lesson that overlaps an earlier lesson of that day in the same
 * classroom or with the same teacher, and GetCellHtml shows flagged lessons in red. Date, school
 * and week start travel between requests through query values and a Week_Start cookie. The export
 * calls Bind without binding and writes the raw lessons to Excel.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Class
{
    using VELLEREN;
    using VELLEREN.UserCol;
    using seltevio = VELLEREN.swq; using static VELLEREN.swq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class LessonTable : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected Button btnDown;
        protected Button btnExportExcel;
        protected Button btnShow;
        protected Button btnUp;
        protected DropDownList ddlSchool;
        protected DropDownList ddlWeekStart;
        protected HtmlForm form1;
        protected GridView GridView1;
        /// <summary>
        /// Day strings in short date format for the displayed week, appended by Bind. Bind reads
        /// the first and seventh entries as the query range and walks the list to build the column
        /// headers.
        /// </summary>
        private ArrayList al = new ArrayList();
        protected TextBox tbxDateAndTime;

        /// <summary>
        /// Returns the DataSet that holds the raw lesson table for the week. With bind false, as
        /// the Excel export uses it, the grid's data source is left alone, but GridView columns are
        /// cleared and rebuilt either way.
        /// </summary>
        private DataSet Bind(DateTime d, int SchoolID, bool bind)
        {
            DateTime now;
            // DayOfWeek.ToString("d") yields the numeric value, Sunday "0" through Saturday "6",
            // so each case steps back that many days to the Sunday on or before d. A Thursday
            // ("4") goes back four days, and a Sunday falls to default unchanged.
            switch (d.DayOfWeek.ToString("d"))
            {
                case "1":
                    now = d.AddDays(-1.0);
                    break;

                case "2":
                    now = d.AddDays(-2.0);
                    break;

                case "3":
                    now = d.AddDays(-3.0);
                    break;

                case "4":
                    now = d.AddDays(-4.0);
                    break;

                case "5":
                    now = d.AddDays(-5.0);
                    break;

                case "6":
                    now = d.AddDays(-6.0);
                    break;

                default:
                    now = d;
                    break;
            }
            int num = int.Parse(this.ddlWeekStart.SelectedValue);
            // Week start value 2 moves the first day to the Monday after that Sunday (a Sunday
            // date closes the week from the Monday before it); any other value keeps Sunday
            // first. GetWeekName and GetWeekEName treat every value except 1 as Monday-first, so
            // headers and data columns line up only for values 1 and 2.
            if (num == 2)
            {
                if (d.DayOfWeek == DayOfWeek.Sunday) now = now.AddDays(-7.0);
                now = now.AddDays(1.0);
            }
            for (int i = 0; i < 7; i++)
            {
                al.Add(now.AddDays((double) i).ToString("d"));
            }
            string StartDate = al[0].ToString();
            // Appending 23:59:59 keeps lessons that start at any time on the seventh day inside
            // the range. Both bounds go to the query as strings in the current culture's short
            // date format.
            string EndDate = al[6].ToString() + " 23:59:59";
            DataTable table = new DataTable();
            // Column order here must follow the day order of the headers built below: Sunday first
            // normally, Sunday last when the week starts on Monday.
            if (num != 2)
            {
                table.Columns.Add("Sunday", Type.GetType("System.String"));
            }
            table.Columns.Add("Monday", Type.GetType("System.String"));
            table.Columns.Add("Tuesday", Type.GetType("System.String"));
            table.Columns.Add("Wednesday", Type.GetType("System.String"));
            table.Columns.Add("Thursday", Type.GetType("System.String"));
            table.Columns.Add("Friday", Type.GetType("System.String"));
            table.Columns.Add("Saturday", Type.GetType("System.String"));
            if (num == 2)
            {
                table.Columns.Add("Sunday", Type.GetType("System.String"));
            }
            DataTable source = null;
            List<Row> list = this.Rows(StartDate, EndDate, SchoolID, out source);
            // A single DataRow holds the whole week: Rows returns one Row, and its lessons are
            // folded into seven cells.
            DataRow row = table.NewRow();
            foreach (Row row2 in list)
            {
                // Each cell starts as DBNull, whose string form is empty, so the first lesson of a
                // day goes in with no separator and each later one is preceded by <br>.
                foreach (Item item2 in row2.SundayItems)
                {
                    row["Sunday"] = row["Sunday"] + ((row["Sunday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item2, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row2.MondayItems)
                {
                    row["Monday"] = row["Monday"] + ((row["Monday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item3 in row2.TuesdayItems)
                {
                    row["Tuesday"] = row["Tuesday"] + ((row["Tuesday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item3, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item4 in row2.WednesdayItems)
                {
                    row["Wednesday"] = row["Wednesday"] + ((row["Wednesday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item4, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item5 in row2.ThursdayItems)
                {
                    row["Thursday"] = row["Thursday"] + ((row["Thursday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item5, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item6 in row2.FridayItems)
                {
                    row["Friday"] = row["Friday"] + ((row["Friday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item6, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
                foreach (Item item7 in row2.SaturdayItems)
                {
                    row["Saturday"] = row["Saturday"] + ((row["Saturday"] == Convert.DBNull) ? "" : "<br>") + this.GetCellHtml(item7, this.Server.UrlEncode(base.Request.Url.PathAndQuery), bind);
                }
            }
            table.Rows.Add(row);
            this.GridView1.Columns.Clear();
            for (int j = 0; j < al.Count; j++)
            {
                BoundField field = new BoundField();
                // Encoding is off so that the markup from GetCellHtml renders as HTML; in bound
                // mode GetCellHtml encodes the text fields itself.
                field.HtmlEncode = false;
                DateTime time2 = DateTime.Parse(al[j].ToString());
                // The header is the weekday name plus the month and day in parentheses. For
                // example, week mode 1 with j = 0 gives 周日 followed by that Sunday's date as
                // MM-dd. DataField must name a column of table for the cell to show.
                field.HeaderText = this.GetWeekName(j, num) + string.Format("({0})", DateTime.Parse(time2.ToString()).ToString("MM-dd"));
                field.DataField = this.GetWeekEName(j, num);
                // The column whose date equals cDateTime.Now's date gets a blue header.
                if (time2.Date == cDateTime.Now.Date)
                {
                    field.HeaderText = string.Format("<span style='color:blue'>{0}</span>", field.HeaderText);
                }
                this.GridView1.Columns.Add(field);
            }
            if (bind)
            {
                this.GridView1.DataSource = table;
                this.GridView1.DataBind();
            }
            // source is the table from GetLessonTime_time; its DataSet property is the set that
            // table belongs to, and the export reads the first table of that set.
            return source.DataSet;
        }

        /// <summary>
        /// With bind true, builds a block for the grid: a held or not-held label, the time range,
        /// the class name, and a link to ClassControlPanel.aspx carrying ClassID, LessonTimeID and
        /// the encoded current URL as GetUrl. With bind false, builds plain text separated by
        /// &amp;#10; line breaks, with a filled circle for a held lesson and a hollow one
        /// otherwise.
        /// </summary>
        private string GetCellHtml(Item item, string getUrl, bool bind)
        {
            if (bind)
            {
                string className = HttpUtility.HtmlEncode(item.ClassName);
                string teacherName = HttpUtility.HtmlEncode(item.TeacherName);
                string classroomName = HttpUtility.HtmlEncode(item.ClassroomName);
                string subject = HttpUtility.HtmlEncode(item.Subject);
                string assistantName = HttpUtility.HtmlEncode(item.AssistantName);
                // Type text: LessonType 0 is a make-up, shown as 补课(本) when Place converts to 0
                // and as 补课(他) otherwise; any other LessonType shows 正常.
                string arg = string.Format("班号:{0} 班名:{1} 讲师:{2} 教室:{3} 主题:{4} 类型:{5}", new object[] { item.ClassID, className, teacherName, classroomName, subject, (item.LessonType == 0) ? ((seltevio.Tools.GetInt(item.Place) == 0) ? "补课(本)" : "补课(他)") : "正常" });
                string str2 = string.Format("<label data-toggle='tooltip' class='{0}' title='{1}'>课</label>", item.LeStateID ? "label label-success" : "label label-default", item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
                // Lessons flagged Cross get a red time range and a red class name, so clashes
                // stand out in the grid.
                string str3 = string.Format("<b style='{2}'>{0}~{1}</b>", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"), item.Cross ? "color:red" : "");
                string str4 = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", className, arg, item.Cross ? "color:red" : "");
                string str5 = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}", item.ClassID, item.LessonTimeID, getUrl);
                return string.Format("<div class='kuai'>{0}<a href='{1}' title='{2}' data-toggle='tooltip'>{3} <br />班级：{4} <br /> 主讲：{5} 助教：{6}<br />教室：{7}<br /></a></div>", new object[] { str2, str5, arg, str3, str4, teacherName, assistantName, classroomName });
            }
            // This branch puts names in as they are, without HTML encoding.
            string str6 = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
            string str7 = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;讲师:{4}&#10;主题:{5}&#10;类型:{6}&#10;", new object[] { item.LeStateID ? "●" : "○", str6, item.ClassID, item.ClassName, item.TeacherName, item.Subject, (item.LessonType == 0) ? ((seltevio.Tools.GetInt(item.Place) == 0) ? "补课(本)" : "补课(他)") : "正常" });
            return string.Format("{0}", str7);
        }

        /// <summary>
        /// Returns the Row's collection for a date's weekday. In week mode 2 Sunday becomes 7, but
        /// 0 and 7 both return SundayItems, so both modes file lessons the same way; the day's
        /// display position comes from the column setup in Bind.
        /// </summary>
        public ItemCollection GetWeekName(DateTime date, Row row)
        {
            int num = int.Parse(date.DayOfWeek.ToString("d"));
            int weekMode = int.Parse(this.ddlWeekStart.SelectedValue);
            if (weekMode == 2)
            {
                if (num == 0)
                {
                    num = 7;
                }
            }
            switch (num)
            {
                case 0:
                case 7:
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
            }
            return row.SundayItems;
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Moves the date text one week later; Convert.ToDateTime throws on text that isn't a
            // date. The new date, the school and an empty Mode go to UrlParameters.Go, and
            // Page_Load reads SchoolID and DateAndTime from the query string on a non-postback
            // request.
            this.tbxDateAndTime.Text = Convert.ToDateTime(this.tbxDateAndTime.Text).AddDays(7.0).ToShortDateString();
            new UrlParameters { { "SchoolID", this.ddlSchool.SelectedValue }, { "DateAndTime", this.tbxDateAndTime.Text }, { "Mode", "" } }.Go();
        }

        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Calling Bind with bind false yields the raw lesson table for the displayed week
            // without rebinding the grid's data.
            DataTable table = this.Bind(DateTime.Parse(this.tbxDateAndTime.Text), int.Parse(this.ddlSchool.SelectedValue), false).Tables[0];
            DataSet set = new DataSet();
            DataTable table2 = new DataTable();
            // Only these columns are copied. LessonType and LeStateID are typed as string here
            // because they receive GetYN output rather than the source integers.
            table2.Columns.Add("LessonTimeID", typeof(int));
            table2.Columns.Add("ClassroomName", typeof(string));
            table2.Columns.Add("ClassID", typeof(int));
            table2.Columns.Add("ClassName", typeof(string));
            table2.Columns.Add("Subject", typeof(string));
            table2.Columns.Add("StartDate", typeof(DateTime));
            table2.Columns.Add("EndDate", typeof(DateTime));
            table2.Columns.Add("Lessons", typeof(decimal));
            table2.Columns.Add("TeacherName", typeof(string));
            table2.Columns.Add("AssistantName", typeof(string));
            table2.Columns.Add("FactCount", typeof(int));
            table2.Columns.Add("MakeUpCount", typeof(int));
            table2.Columns.Add("TruancyCount", typeof(int));
            table2.Columns.Add("LeaveCount", typeof(int));
            table2.Columns.Add("LessonType", typeof(string));
            table2.Columns.Add("LeStateID", typeof(string));
            table2.Columns.Add("Remark", typeof(string));
            set.Tables.Add(table2);
            foreach (DataRow row2 in table.Rows)
            {
                DataRow row = table2.NewRow();
                row["LessonTimeID"] = row2["LessonTimeID"];
                row["ClassID"] = row2["ClassID"];
                row["ClassName"] = row2["ClassName"];
                row["Subject"] = row2["Subject"];
                row["StartDate"] = row2["StartDate"];
                row["EndDate"] = row2["EndDate"];
                row["Lessons"] = row2["Lessons"];
                row["TeacherName"] = row2["TeacherName"];
                row["AssistantName"] = row2["AssistantName"];
                row["FactCount"] = row2["FactCount"];
                row["MakeUpCount"] = row2["MakeUpCount"];
                row["TruancyCount"] = row2["TruancyCount"];
                row["LeaveCount"] = row2["LeaveCount"];
                // The value is inverted: LessonType 0 (a make-up) passes 1 to GetYN and any other
                // value passes 0, matching the 是否补课 heading. LeStateID below is passed through as
                // is.
                row["LessonType"] = Rs.Items.GetYN((((int) row2["LessonType"]) == 0) ? 1 : 0);
                row["LeStateID"] = Rs.Items.GetYN((int) row2["LeStateID"]);
                row["ClassroomName"] = row2["ClassroomName"];
                row["Remark"] = row2["Remark"];
                table2.Rows.Add(row);
            }
            // Columns are renamed only after every row is copied, because the copy loop addresses
            // them by their English names.
            table2.Columns["LessonTimeID"].ColumnName = "排课号";
            table2.Columns["ClassID"].ColumnName = "班号";
            table2.Columns["ClassName"].ColumnName = "班级";
            table2.Columns["Subject"].ColumnName = "课题";
            table2.Columns["StartDate"].ColumnName = "开课时间";
            table2.Columns["EndDate"].ColumnName = "结束时间";
            table2.Columns["Lessons"].ColumnName = "本次课时";
            table2.Columns["TeacherName"].ColumnName = "老师";
            table2.Columns["AssistantName"].ColumnName = "助教";
            table2.Columns["FactCount"].ColumnName = "出勤";
            table2.Columns["MakeUpCount"].ColumnName = "补课";
            table2.Columns["TruancyCount"].ColumnName = "旷课";
            table2.Columns["LeaveCount"].ColumnName = "请假";
            table2.Columns["LessonType"].ColumnName = "是否补课";
            table2.Columns["LeStateID"].ColumnName = "是否上课";
            table2.Columns["ClassroomName"].ColumnName = "教室";
            table2.Columns["Remark"].ColumnName = "备注";
            ExportExcel.CreateExcel(set, "LessonTable.xls", 54M, 14.5M);
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Passes the chosen school and date on the same way the week buttons do, without
            // moving the date.
            new UrlParameters { { "SchoolID", this.ddlSchool.SelectedValue }, { "DateAndTime", this.tbxDateAndTime.Text }, { "Mode", "" } }.Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // One week earlier, using the same flow as btnDown_Click.
            this.tbxDateAndTime.Text = Convert.ToDateTime(this.tbxDateAndTime.Text).AddDays(-7.0).ToShortDateString();
            new UrlParameters { { "SchoolID", this.ddlSchool.SelectedValue }, { "DateAndTime", this.tbxDateAndTime.Text }, { "Mode", "" } }.Go();
        }

        protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The week-start choice is kept in a Week_Start cookie that expires at
            // DateTime.MaxValue, and Page_Load applies it on first load. Bind runs here because
            // Page_Load binds only on requests that are not postbacks.
            base.Response.Cookies["Week_Start"].Value = this.ddlWeekStart.SelectedValue;
            base.Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;
            this.Bind(DateTime.Parse(this.tbxDateAndTime.Text), int.Parse(this.ddlSchool.SelectedValue), true);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        /// <summary>
        /// Maps a column position to a DataTable column name. Mode 2 with num 6 returns Sunday, the
        /// column Bind adds last for that mode; mode 1 with num 0 returns Sunday, the column Bind
        /// adds first.
        /// </summary>
        private string GetWeekEName(int num, int weekMode)
        {
            if (weekMode == 1)
            {
                switch (num)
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
                }
                return "Sunday";
            }
            switch (num)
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
            }
            return "Sunday";
        }

        /// <summary>
        /// Chinese header counterpart of GetWeekEName with the same position mapping, so a header
        /// and its DataField name the same day.
        /// </summary>
        private string GetWeekName(int num, int weekMode)
        {
            if (weekMode == 1)
            {
                switch (num)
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
                }
                return "周日";
            }
            switch (num)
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
            }
            return "周日";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The academic-affairs group and the course-timetable permission are checked on every
            // request, postbacks included.
            base.CallPurviewGroup(PurviewGroup.教务管理权限);
            base.CallPurview(Purviews.教务_教务_课程总表);
            this.tbxDateAndTime.Enabled = true;
            seltevio.JScript.wpCalendar();
            if (!base.IsPostBack)
            {
                this.ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                this.tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                // The SchoolID query value is applied only while the dropdown is enabled. A value
                // that is not in the bound list makes the SelectedValue assignment throw
                // ArgumentOutOfRangeException.
                if (base.Request.QueryString["SchoolID"] != null)
                {
                    if (this.ddlSchool.Enabled)
                    {
                        this.ddlSchool.SelectedValue = base.Request.QueryString["SchoolID"];
                    }
                }
                // A DateAndTime query value takes precedence over today's short date. Bind parses
                // this text with DateTime.Parse, so a malformed value throws there.
                if (base.Request.QueryString["DateAndTime"] != null)
                {
                    this.tbxDateAndTime.Text = base.Request.QueryString["DateAndTime"];
                }
                else
                {
                    this.tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }
                // The cookie is applied before Bind so that the first render already uses the
                // saved week start.
                if (base.Request.Cookies["Week_Start"] != null)
                {
                    seltevio.Web.Selected(this.ddlWeekStart, base.Request.Cookies["Week_Start"].Value);
                }
                // int.Parse on SelectedValue needs every value in the school list, including the
                // entry built from 所有校区, to be numeric.
                this.Bind(DateTime.Parse(this.tbxDateAndTime.Text), int.Parse(this.ddlSchool.SelectedValue), true);
            }
        }

        /// <summary>
        /// Loads the lessons in the range and files each into the Row by the weekday of its
        /// StartDate; the raw table goes out through source for the export. The returned list holds
        /// exactly one Row.
        /// </summary>
        private List<Row> Rows(string StartDate, string EndDate, int SchoolID, out DataTable source)
        {
            List<Row> list = new List<Row>();
            DataTable lessonTime_time = db.LessonTime.GetLessonTime_time(StartDate, EndDate, SchoolID);
            source = lessonTime_time;
            Row row = new Row();
            foreach (DataRow row2 in lessonTime_time.Rows)
            {
                Item item = new Item();
                // The casts are direct, so DBNull in Subject, ClassName, TeacherName,
                // ClassroomName or any integer column throws InvalidCastException. AssistantName
                // goes through ToString, which turns DBNull into an empty string, and Place stays
                // an object for Tools.GetInt.
                item.Subject = (string) row2["Subject"];
                item.ClassID = (int) row2["ClassID"];
                item.ClassName = (string) row2["ClassName"];
                item.StartDate = (DateTime) row2["StartDate"];
                item.EndDate = (DateTime) row2["EndDate"];
                item.LessonTimeID = (int) row2["LessonTimeID"];
                item.LeStateID = (((int) row2["LeStateID"]) == 0) ? false : true;
                item.ClassroomID = (int) row2["ClassroomID"];
                item.ClassroomName = (string) row2["ClassroomName"];
                item.TeacherName = (string) row2["TeacherName"];
                item.AssistantName = row2["AssistantName"].ToString();
                item.LessonType = (int) row2["LessonType"];
                item.Place = row2["Place"];
                // The order of the source rows matters, because ItemCollection.Add compares a new
                // lesson only with lessons already filed for that day.
                this.GetWeekName((DateTime) row2["StartDate"], row).Add(item);
            }
            list.Add(row);
            return list;
        }

        /// <summary>
        /// One scheduled lesson. Cross is set by ItemCollection.Add rather than read from data, and
        /// LeStateID is true for any nonzero source value.
        /// </summary>
        public class Item
        {
            public int ClassID;
            public string ClassName;
            public int ClassroomID;
            public string ClassroomName;
            public bool Cross;
            public DateTime EndDate;
            public bool LeStateID;
            public int LessonTimeID;
            public int LessonType;
            public object Place;
            public DateTime StartDate;
            public string Subject;
            public string TeacherName;
            public string AssistantName;
        }

        /// <summary>
        /// Per-day list of lessons that marks clashes as lessons are inserted. foreach works on it
        /// through the GetEnumerator pattern, without an interface.
        /// </summary>
        public class ItemCollection
        {
            private List<LessonTable.Item> items = new List<LessonTable.Item>();

            /// <summary>
            /// Tests the incoming lesson against each stored lesson that shares its classroom ID or
            /// teacher name. A clash sets Cross on the incoming lesson only and ends the scan, and
            /// the lesson is stored either way. Example: a stored 09:00–10:30 lesson in classroom 5
            /// and a new 10:00–11:00 lesson there meet the first test. A new 10:30–11:30 lesson
            /// meets none, since a start equal to an end is not an overlap.
            /// </summary>
            public void Add(LessonTable.Item item)
            {
                foreach (LessonTable.Item item2 in this.items)
                {
                    // The four tests are: new start inside the stored span, new end inside it, new
                    // span covering it, and new span inside it.
                    if (((item.StartDate >= item2.StartDate) && (item.StartDate < item2.EndDate)) && ((item2.ClassroomID == item.ClassroomID) || (item2.TeacherName == item.TeacherName)))
                    {
                        item.Cross = true;
                        break;
                    }
                    if (((item.EndDate > item2.StartDate) && (item.EndDate <= item2.EndDate)) && ((item2.ClassroomID == item.ClassroomID) || (item2.TeacherName == item.TeacherName)))
                    {
                        item.Cross = true;
                        break;
                    }
                    if (((item.StartDate <= item2.StartDate) && (item.EndDate >= item2.EndDate)) && ((item2.ClassroomID == item.ClassroomID) || (item2.TeacherName == item.TeacherName)))
                    {
                        item.Cross = true;
                        break;
                    }
                    if (((item.StartDate >= item2.StartDate) && (item.EndDate <= item2.EndDate)) && ((item2.ClassroomID == item.ClassroomID) || (item2.TeacherName == item.TeacherName)))
                    {
                        item.Cross = true;
                        break;
                    }
                }
                this.items.Add(item);
            }

            public IEnumerator<LessonTable.Item> GetEnumerator()
            {
                // Yields straight from the internal list, so changing the collection during a
                // foreach throws InvalidOperationException, as List<T> enumeration does.
                foreach (LessonTable.Item iteratorVariable0 in this.items)
                {
                    yield return iteratorVariable0;
                }
            }

            public int Count
            {
                get
                {
                    return this.items.Count;
                }
            }

            public LessonTable.Item this[int i]
            {
                get
                {
                    return this.items[i];
                }
                set
                {
                    // The setter replaces an entry without any clash check, so Cross values are
                    // not recomputed.
                    this.items[i] = value;
                }
            }
        }

        /// <summary>
        /// A week as seven per-day collections; clash checks happen within one day only, because
        /// each day has its own ItemCollection.
        /// </summary>
        public class Row
        {
            private LessonTable.ItemCollection fridayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection mondayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection saturdayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection sundayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection thursdayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection tuesdayItems = new LessonTable.ItemCollection();
            private LessonTable.ItemCollection wednesdayItems = new LessonTable.ItemCollection();

            public LessonTable.ItemCollection FridayItems
            {
                get
                {
                    return this.fridayItems;
                }
            }

            public LessonTable.ItemCollection MondayItems
            {
                get
                {
                    return this.mondayItems;
                }
            }

            public LessonTable.ItemCollection SaturdayItems
            {
                get
                {
                    return this.saturdayItems;
                }
            }

            public LessonTable.ItemCollection SundayItems
            {
                get
                {
                    return this.sundayItems;
                }
            }

            public LessonTable.ItemCollection ThursdayItems
            {
                get
                {
                    return this.thursdayItems;
                }
            }

            public LessonTable.ItemCollection TuesdayItems
            {
                get
                {
                    return this.tuesdayItems;
                }
            }

            public LessonTable.ItemCollection WednesdayItems
            {
                get
                {
                    return this.wednesdayItems;
                }
            }
        }
    }
}
