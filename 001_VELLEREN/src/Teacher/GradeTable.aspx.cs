/*
 * Shows one teacher's weekly lesson timetable for a chosen campus and date, and exports the same
 * week's lessons to Excel. On first load, Page_Load reads the campus, the date and the week-start
 * preference, then calls Bind. Bind works out the seven dates of the week and asks Rows for the
 * lessons in that range. Rows groups them into one Row per teacher, with seven day buckets filled
 * through GetWeekName(DateTime, Row) and ItemCollection.Add. Bind then renders each bucket as HTML
 * cells and rebuilds the grid columns. The navigation buttons do not bind; they pass the new
 * campus and date as query parameters, and Page_Load reads them again.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.SafeConverter;
using System.Security;
using Microsoft.VisualBasic;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Teacher
{
    /// <summary>
    /// Page class behind the timetable grid; it inherits from autoUserInfo, which supplies UserInfo
    /// and the permission calls used in Page_Load.
    /// </summary>
    public class LessonTable : autoUserInfo
    {
        /// <summary>
        /// Controls declared in the page markup; ddlWeekStart decides whether weeks start on Sunday
        /// or Monday.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.Button btnExportExcel;
        protected System.Web.UI.WebControls.DropDownList ddlWeekStart;
        protected System.Web.UI.WebControls.GridView GridView1;

        /// <summary>
        /// Seven short-date strings for the displayed week, filled by Bind; Bind and the grid
        /// headers read index 0 as the first day and index 6 as the last.
        /// </summary>
        ArrayList al = new System.Collections.ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission calls run before anything else on every request, postbacks included.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的课表);

            // The date box is switched on again on every load, and the calendar script is
            // registered before any early return could happen.
            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            // Binding happens only on the first load; on a postback the grid is rebuilt by the
            // handler that caused it.
            if (!IsPostBack)
            {
                // The campus list comes from swq.Cache, with an extra entry named by
                // Rs.Strings.所有校区.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);

                ddlSchool.DataBind();
                //打开编辑框会出现日期框

                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                // A campus passed in the query string is applied only when the dropdown is
                // enabled, so a disabled list keeps its bound selection.
                if (Request.QueryString["SchoolID"] != null)
                {
                    if (ddlSchool.Enabled)
                    {
                        ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                    }
                }
                // The date comes from the query string when present, which is how the Show,
                // previous-week and next-week buttons hand over their date; otherwise today's date
                // from cDateTime.Now is used.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = (cDateTime.Now).ToShortDateString();
                }

                // The Week_Start cookie written by ddlWeekStart_SelectedIndexChanged restores the
                // user's week-start choice before the first Bind.
                if (Request.Cookies["Week_Start"] != null)
                {
                    swq.Web.Selected(ddlWeekStart, Request.Cookies["Week_Start"].Value);
                }
                // DateTime.Parse and int.Parse throw if the query string supplied text they cannot
                // read.
                Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true);
            }


            }

        /// <summary>
        /// Builds the week's grid for date d and campus SchoolID and returns the DataSet that holds
        /// the raw lesson table; when bind is false, only the data is needed, for the export.
        /// </summary>
        private DataSet Bind(DateTime d, int SchoolID, bool bind)
        {
            DateTime dd;
            // ToString("d") on DayOfWeek gives the numeric value, with Sunday as "0", so each case
            // steps back to the Sunday on or before d; for example, a Wednesday ("3") goes back
            // three days.
            switch (d.DayOfWeek.ToString("d"))
            {
                case "1": dd = d.AddDays(-1); break;
                case "2": dd = d.AddDays(-2); break;
                case "3": dd = d.AddDays(-3); break;
                case "4": dd = d.AddDays(-4); break;
                case "5": dd = d.AddDays(-5); break;
                case "6": dd = d.AddDays(-6); break;
                default: dd = d; break;
            }
            int weekMode = int.Parse(ddlWeekStart.SelectedValue);
            // ddlWeekStart value 2 means Monday first, so the Sunday found above is moved forward
            // one day; a Sunday date ends the week, which starts the Monday before it.
            if (weekMode == 2)
            {
                if (d.DayOfWeek == DayOfWeek.Sunday) dd = dd.AddDays(-7);
                dd = dd.AddDays(1);//周一开始
            }

            // al receives seven consecutive dates from dd.
            for (int i = 0; i < 7; i++)
            {
                al.Add(dd.AddDays(i).ToString("d"));
            }

            // The range runs from the first date to 23:59:59 on the last date, so lessons late on
            // the final day are still inside the query range.
            string dd1 = al[0].ToString();
            string dd2 = al[6].ToString() + " 23:59:59";

            // Table behind the grid: a teacher id, a teacher name, and one HTML string per
            // weekday.
            var source = new DataTable();
            source.Columns.Add("TeacherID", System.Type.GetType("System.Int32"));

            source.Columns.Add("TeacherName", System.Type.GetType("System.String"));
            // Sunday is added as the first day column for a Sunday-first week and as the last for
            // a Monday-first week, so the table's column order follows the displayed week.
            if (weekMode != 2)
            {
                source.Columns.Add("Sunday", System.Type.GetType("System.String"));
            }

            source.Columns.Add("Monday", System.Type.GetType("System.String"));
            source.Columns.Add("Tuesday", System.Type.GetType("System.String"));
            source.Columns.Add("Wednesday", System.Type.GetType("System.String"));
            source.Columns.Add("Thursday", System.Type.GetType("System.String"));
            source.Columns.Add("Friday", System.Type.GetType("System.String"));
            source.Columns.Add("Saturday", System.Type.GetType("System.String"));
            if (weekMode == 2)
            {
                source.Columns.Add("Sunday", System.Type.GetType("System.String"));
            }
            DataTable sourceList = null;
            // Lessons are read for the signed-in user's id only, so the grid holds just the
            // current teacher's timetable.
            var list = Rows(dd1, dd2, SchoolID, UserInfo.UserID, out sourceList);
            foreach (var row in list)
            {
                var dr = source.NewRow();
                dr["TeacherID"] = row.TeacherID;
                dr["TeacherName"] = row.TeacherName;
                // A new row's cell starts as DBNull, so the first item is added with no separator
                // and each later one is preceded by <br>; the encoded current URL travels with
                // every link as GetUrl.
                foreach (var item in row.SundayItems)
                {
                    dr["Sunday"] += (dr["Sunday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.MondayItems)
                {
                    dr["Monday"] += (dr["Monday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.TuesdayItems)
                {
                    dr["Tuesday"] += (dr["Tuesday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.WednesdayItems)
                {
                    dr["Wednesday"] += (dr["Wednesday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.ThursdayItems)
                {
                    dr["Thursday"] += (dr["Thursday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.FridayItems)
                {
                    dr["Friday"] += (dr["Friday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                foreach (var item in row.SaturdayItems)
                {
                    dr["Saturday"] += (dr["Saturday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery));
                }
                source.Rows.Add(dr);
            }


            // Columns are cleared and rebuilt on every call because headers carry the week's dates
            // and the day order depends on weekMode.
            GridView1.Columns.Clear();
            BoundField bf = new BoundField();
            bf.HeaderText = "老师";
            bf.DataField = "TeacherName";
            GridView1.Columns.Add(bf);
            // Each day column binds by name through GetWeekEName, so it does not depend on the
            // DataTable's column order; its header reads as the weekday name plus the month and
            // day in MM-dd form.
            for (int i = 0; i < al.Count; i++)
            {
                BoundField bf2 = new BoundField();
                // HtmlEncode is off because the cells already hold markup built by GetCellHtml,
                // with names encoded there.
                bf2.HtmlEncode = false;
                var date = DateTime.Parse(al[i].ToString());
                bf2.HeaderText = GetWeekName(i, weekMode) + string.Format("({0})", DateTime.Parse(date.ToString()).ToString("MM-dd"));
                bf2.DataField = GetWeekEName(i, weekMode);
                // The column for today's date gets its header wrapped in a blue span.
                if (date.Date == cDateTime.Now.Date)
                {
                    bf2.HeaderText = string.Format("<span style='color:blue'>{0}</span>", bf2.HeaderText);
                }
                GridView1.Columns.Add(bf2);
            }
            if (bind)
            {
                GridView1.DataSource = source;
                GridView1.DataBind();
            }

            // The export reads the first table of this DataSet as the raw lesson rows.
            return sourceList.DataSet;
        }

        /// <summary>
        /// Gives the Chinese weekday label for column position num; weekMode 1 puts Sunday first,
        /// and any other value puts Monday first and Sunday last.
        /// </summary>
        string GetWeekName(int num, int weekMode)
        {
            //周日开始
            if (weekMode == 1)
            {
                switch (num)
                {
                    case 0: return "周日";
                    case 1: return "周一";
                    case 2: return "周二";
                    case 3: return "周三";
                    case 4: return "周四";
                    case 5: return "周五";
                    case 6: return "周六";
                    default: return "周日";
                }
            }
            //周一开始
            else
            {
                switch (num)
                {
                    case 0: return "周一";
                    case 1: return "周二";
                    case 2: return "周三";
                    case 3: return "周四";
                    case 4: return "周五";
                    case 5: return "周六";
                    case 6: return "周日";
                    default: return "周日";
                }
            }
        }

        /// <summary>
        /// Same mapping as GetWeekName(int, int), but it returns the DataTable column name that the
        /// grid column binds to.
        /// </summary>
        string GetWeekEName(int num, int weekMode)
        {
            //周日开始
            if (weekMode == 1)
            {
                switch (num)
                {
                    case 0: return "Sunday";
                    case 1: return "Monday";
                    case 2: return "Tuesday";
                    case 3: return "Wednesday";
                    case 4: return "Thursday";
                    case 5: return "Friday";
                    case 6: return "Saturday";
                    default: return "Sunday";
                }
            }
            //周一开始
            else
            {
                switch (num)
                {
                    case 0: return "Monday";
                    case 1: return "Tuesday";
                    case 2: return "Wednesday";
                    case 3: return "Thursday";
                    case 4: return "Friday";
                    case 5: return "Saturday";
                    case 6: return "Sunday";
                    default: return "Sunday";
                }
            }
        }

        /// <summary>
        /// Builds a lesson cell with a theme image for the held or not-held state and a link to
        /// ClassControlPanel.aspx in the same folder; the tooltip separates its fields with the
        /// &amp;#13; entity.
        /// </summary>
        string GetCellHtml2(Item item, string getUrl)
        {
            string className = HttpUtility.HtmlEncode(item.ClassName);
            // When LessonType is 0, the lesson is shown as a make-up, and Place read as 0 picks
            // the first of the two make-up labels; any other LessonType is shown as normal.
            string title = string.Format("班号:{0}&#13;班名:{1}&#13;教室:{2}&#13;主题:{3}&#13;类型:{4}",
                item.ClassID,
                className,
                HttpUtility.HtmlEncode(item.ClassroomName),
                HttpUtility.HtmlEncode(item.Subject),
                item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");

            //课前的状态图标
            var img = string.Format("<img src='{0}' alt='{1}'>", string.Format(accTheme("lesson_{0}.gif"), item.LeStateID ? 1 : 0), item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
            //课前的时间
            var time = string.Format("<b style='{2}'>{0}~{1}</b>", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"), item.Cross ? "color:red" : "");

            //课程名称
            var cn = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", className, title, item.Cross ? "color:red" : "");

            var link = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}",
                                                       item.ClassID,
                                                       item.LessonTimeID,
                                                       getUrl);

            return string.Format(
                 "{0}<a href='{1}' title='{2}'>{3} {4}</a>",
                img,
                link,
                title,
                time,
                cn);
        }

        /// <summary>
        /// Builds the HTML for one lesson in a grid cell: a coloured label for the held state, the
        /// time range, the class name and the classroom, all inside a link to the class control
        /// panel.
        /// </summary>
        string GetCellHtml(Item item, string getUrl)
        {
            string className = HttpUtility.HtmlEncode(item.ClassName);
            string classroomName = HttpUtility.HtmlEncode(item.ClassroomName);
            // Placeholder {2} is skipped, so the tooltip shows class id, class name, classroom,
            // subject and lesson type in that order.
            string title = string.Format("班号:{0} 班名:{1} 教室:{3} 主题:{4} 类型:{5}",
                item.ClassID,
                className,
                "",
                classroomName,
                HttpUtility.HtmlEncode(item.Subject),
                item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");

            //课前的状态
            string style1 = item.LeStateID ? "label label-success" : "label label-default";
            // A green label-success badge marks a lesson already held and a grey label-default
            // badge marks one not yet held; the tooltip text comes from Rs.Items.
            var img = string.Format("<label data-toggle='tooltip' class='{0}' title='{1}'>课</label>", style1, item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
            //课前的时间
            var time = string.Format("<b style='{2}'>{0}~{1}</b>", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"), item.Cross ? "color:red" : "");

            //课程名称
            var cn = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", className, title, item.Cross ? "color:red" : "");

            // The link goes to the class folder with action=attend and module=3, and GetUrl
            // carries the already encoded address of this page.
            var link = string.Format("../class/ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}&module=3",
                                                       item.ClassID,
                                                       item.LessonTimeID,
                                                       getUrl);

            // Only placeholders 0 to 4 and 7 appear in the template, so the two empty strings
            // passed as arguments 5 and 6 are not shown.
            return string.Format(
                 "<div class='kuai'>{0}<a href='{1}' title='{2}' data-toggle='tooltip'>{3} <br />班级：{4} <br />教室：{7}<br /></a></div>",
                 img,
                 link,
                 title,
                 time,
                 cn,
                 "",
                 "",
                 classroomName
                 );
        }

        /// <summary>
        /// 根据日期获取当天的item集
        /// </summary>
        public ItemCollection GetWeekName(DateTime date, Row row)
        {
            // Picks the day bucket of row for date's weekday; Rows uses it to place each lesson by
            // its start time.
            int week = int.Parse(date.DayOfWeek.ToString("d"));
            int weekMode = int.Parse(ddlWeekStart.SelectedValue);
            if (weekMode == 2)
            {
                // For a Monday-first week Sunday becomes 7, and both 0 and 7 return SundayItems,
                // so Sunday lessons land in the same bucket in either mode.
                if (week == 0) week = 7;
            }
            switch (week)
            {
                case 0: { return row.SundayItems; }
                case 1: { return row.MondayItems; }
                case 2: { return row.TuesdayItems; }
                case 3: { return row.WednesdayItems; }
                case 4: { return row.ThursdayItems; }
                case 5: { return row.FridayItems; }
                case 6: { return row.SaturdayItems; }
                case 7: { return row.SundayItems; }
                default: { return row.SundayItems; }
            }
        }

        /// <summary>
        /// Holds one day's lessons for one teacher in the order they were added, and flags an
        /// overlap as each lesson is added.
        /// </summary>
        public class ItemCollection
        {
            List<Item> items = new List<Item>();


            /// <summary>
            /// This method lets foreach run over the collection, as Bind does.
            /// </summary>
            public IEnumerator<Item> GetEnumerator()
            {
                foreach (var item in items)
                {
                    yield return item;
                }
            }
            public Item this[int i]
            {
                get { return items[i]; }
                set
                {
                    items[i] = value;
                }
            }
            /// <summary>
            /// Sets Cross on the incoming item when its time range overlaps any item already held,
            /// then appends it. Only the newcomer is flagged: with 09:00–10:00 stored, an item at
            /// 09:30–10:30 is marked, but the earlier item is not. Touching ranges such as
            /// 10:00–11:00 are not overlaps, because every test uses a strict comparison at one
            /// end.
            /// </summary>
            public void Add(Item item)
            {
                foreach (var sub in items)
                {
                    if (item.StartDate >= sub.StartDate && item.StartDate < sub.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    if (item.EndDate > sub.StartDate && item.EndDate <= sub.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    if (item.StartDate <= sub.StartDate && item.EndDate >= sub.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    if (item.StartDate >= sub.StartDate && item.EndDate <= sub.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                }
                // The item is appended whether or not it overlaps.
                items.Add(item);
            }

            public int Count
            {
                get { return items.Count; }
            }
        }

        /// <summary>
        /// One teacher's week: an id, a name, and a separate ItemCollection for each weekday,
        /// created with the row so no bucket is ever null.
        /// </summary>
        public class Row
        {
            public int TeacherID = 0;
            public string TeacherName = null;
            public ItemCollection SundayItems
            {
                get { return sundayItems; }
            }
            public ItemCollection MondayItems
            {
                get { return mondayItems; }
            }
            public ItemCollection TuesdayItems
            {
                get { return tuesdayItems; }
            }
            public ItemCollection WednesdayItems
            {
                get { return wednesdayItems; }
            }
            public ItemCollection ThursdayItems
            {
                get { return thursdayItems; }
            }
            public ItemCollection FridayItems
            {
                get { return fridayItems; }
            }
            public ItemCollection SaturdayItems
            {
                get { return saturdayItems; }
            }

            ItemCollection sundayItems = new ItemCollection();
            ItemCollection mondayItems = new ItemCollection();
            ItemCollection tuesdayItems = new ItemCollection();
            ItemCollection wednesdayItems = new ItemCollection();
            ItemCollection thursdayItems = new ItemCollection();
            ItemCollection fridayItems = new ItemCollection();
            ItemCollection saturdayItems = new ItemCollection();
        }
        /// <summary>
        /// One lesson as read from the database row; Cross is set only by ItemCollection.Add, and
        /// LeStateID is true when the stored state is non-zero.
        /// </summary>
        public class Item
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public int ClassID;
            public string Subject;
            public string ClassName;
            public int LessonTimeID;
            public bool Cross;
            public bool LeStateID;
            public string ClassroomName;
            public int LessonType;
            /// <summary>
            /// Place is kept as the raw column value, which may be DBNull, and is read through
            /// swq.Tools.GetInt when cells are drawn.
            /// </summary>
            public object Place;
        }

        /// <summary>
        /// Turns the lesson table into one Row per teacher by grouping consecutive rows with the
        /// same TeacherID, so a teacher's lessons form a single row only when the query returns
        /// them next to each other. The raw table is handed back through source for the export.
        /// </summary>
        List<Row> Rows(string StartDate, string EndDate, int SchoolID, int TeacherID, out DataTable source)
        {
            List<Row> rows = new List<Row>();
            Row row = null;
            var dt = db.LessonTime.GetLessonTime(StartDate, EndDate, SchoolID, TeacherID);
            source = dt;
            foreach (DataRow dr in dt.Rows)
            {
                // The first data row opens the first Row; the direct casts throw if any of these
                // columns hold DBNull.
                if (row == null)
                {
                    row = new Row();
                    row.TeacherID = (int)dr["TeacherID"];
                    row.TeacherName = (string)dr["TeacherName"];
                    var item = new Item();
                    item.Subject = (string)dr["Subject"];
                    item.ClassID = (int)dr["ClassID"];
                    item.ClassName = (string)dr["ClassName"];
                    item.StartDate = (DateTime)dr["StartDate"];
                    item.EndDate = (DateTime)dr["EndDate"];
                    item.LessonTimeID = (int)dr["LessonTimeID"];
                    item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], row).Add(item);

                }
                else if (row.TeacherID == (int)dr["TeacherID"])
                {
                    var item = new Item();
                    item.Subject = (string)dr["Subject"];
                    item.ClassID = (int)dr["ClassID"];
                    item.ClassName = (string)dr["ClassName"];
                    item.StartDate = (DateTime)dr["StartDate"];
                    item.EndDate = (DateTime)dr["EndDate"];
                    item.LessonTimeID = (int)dr["LessonTimeID"];
                    item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], row).Add(item);
                }
                else
                {
                    // A new TeacherID closes the current Row and opens another one.
                    rows.Add(row);
                    row = new Row();
                    row.TeacherID = (int)dr["TeacherID"];
                    row.TeacherName = (string)dr["TeacherName"];
                    var item = new Item();
                    item.Subject = (string)dr["Subject"];
                    item.ClassID = (int)dr["ClassID"];
                    item.ClassName = (string)dr["ClassName"];
                    item.StartDate = (DateTime)dr["StartDate"];
                    item.EndDate = (DateTime)dr["EndDate"];
                    item.LessonTimeID = (int)dr["LessonTimeID"];
                    item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], row).Add(item);
                }
            }
            // The last Row is added after the loop; an empty result gives an empty list.
            if (row != null)
            {
                rows.Add(row);
            }
            return rows;

        }

        /// <summary>
        /// Sends the selected campus and date as query parameters whose names match those Page_Load
        /// reads; Mode is passed empty.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlP = new UrlParameters();
            urlP.Add("SchoolID", ddlSchool.SelectedValue);
            urlP.Add("DateAndTime", tbxDateAndTime.Text);
            urlP.Add("Mode", "");
            urlP.Go();
        }

        /// <summary>
        /// Moves the date back seven days, then sends it the same way as Show; Convert.ToDateTime
        /// throws if the box holds text it cannot parse.
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
            UrlParameters urlP = new UrlParameters();
            urlP.Add("SchoolID", ddlSchool.SelectedValue);
            urlP.Add("DateAndTime", tbxDateAndTime.Text);
            urlP.Add("Mode", "");
            urlP.Go();
        }

        /// <summary>
        /// Moves the date forward seven days, then sends it the same way as Show.
        /// </summary>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
            UrlParameters urlP = new UrlParameters();
            urlP.Add("SchoolID", ddlSchool.SelectedValue);
            urlP.Add("DateAndTime", tbxDateAndTime.Text);
            urlP.Add("Mode", "");
            urlP.Go();
        }

        /// <summary>
        /// Calls Bind without binding the grid to get the raw lessons, copies seventeen columns
        /// into a new table, then writes it out as LessonTable.xls.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            var ds = Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), false);
            DataTable dt = ds.Tables[0];
            var ds2 = new DataSet();
            var dt2x = new DataTable();
            dt2x.Columns.Add("LessonTimeID", typeof(int));
            dt2x.Columns.Add("ClassID", typeof(int));
            dt2x.Columns.Add("ClassName", typeof(string));
            dt2x.Columns.Add("Subject", typeof(string));
            dt2x.Columns.Add("StartDate", typeof(DateTime));
            dt2x.Columns.Add("EndDate", typeof(DateTime));
            dt2x.Columns.Add("Lessons", typeof(decimal));
            dt2x.Columns.Add("TeacherName", typeof(string));
            dt2x.Columns.Add("AssistantName", typeof(string));
            dt2x.Columns.Add("FactCount", typeof(int));
            dt2x.Columns.Add("MakeUpCount", typeof(int));
            dt2x.Columns.Add("TruancyCount", typeof(int));
            dt2x.Columns.Add("LeaveCount", typeof(int));
            dt2x.Columns.Add("LessonType", typeof(string));
            dt2x.Columns.Add("LeStateID", typeof(string));
            dt2x.Columns.Add("ClassroomName", typeof(string));
            dt2x.Columns.Add("Remark", typeof(string));

            ds2.Tables.Add(dt2x);
            foreach (DataRow dr in dt.Rows)
            {
                var dr2x = dt2x.NewRow();
                dr2x["LessonTimeID"] = dr["LessonTimeID"];
                dr2x["ClassID"] = dr["ClassID"];
                dr2x["ClassName"] = dr["ClassName"];
                dr2x["Subject"] = dr["Subject"];
                dr2x["StartDate"] = dr["StartDate"];
                dr2x["EndDate"] = dr["EndDate"];
                dr2x["Lessons"] = dr["Lessons"];
                dr2x["TeacherName"] = dr["TeacherName"];
                dr2x["AssistantName"] = dr["AssistantName"];
                dr2x["FactCount"] = dr["FactCount"];
                dr2x["MakeUpCount"] = dr["MakeUpCount"];
                dr2x["TruancyCount"] = dr["TruancyCount"];
                dr2x["LeaveCount"] = dr["LeaveCount"];
                // LessonType is flipped before GetYN, so a LessonType of 0, which the cells show
                // as a make-up, passes 1 into the make-up column.
                dr2x["LessonType"] = Rs.Items.GetYN((int)dr["LessonType"] != 0 ? 0 : 1);
                dr2x["LeStateID"] = Rs.Items.GetYN((int)dr["LeStateID"]);
                dr2x["ClassroomName"] = dr["ClassroomName"];
                dr2x["Remark"] = dr["Remark"];
                dt2x.Rows.Add(dr2x);
            }
            // Columns are renamed to Chinese headings only after every row is filled, because the
            // copy step addresses them by their English names.
            dt2x.Columns["LessonTimeID"].ColumnName = "排课号";
            dt2x.Columns["ClassID"].ColumnName = "班号";
            dt2x.Columns["ClassName"].ColumnName = "班级";
            dt2x.Columns["Subject"].ColumnName = "课题";
            dt2x.Columns["StartDate"].ColumnName = "开课时间";
            dt2x.Columns["EndDate"].ColumnName = "结束时间";
            dt2x.Columns["Lessons"].ColumnName = "本次课时";
            dt2x.Columns["TeacherName"].ColumnName = "老师";
            dt2x.Columns["AssistantName"].ColumnName = "助教";
            dt2x.Columns["FactCount"].ColumnName = "出勤";
            dt2x.Columns["MakeUpCount"].ColumnName = "补课";
            dt2x.Columns["TruancyCount"].ColumnName = "旷课";
            dt2x.Columns["LeaveCount"].ColumnName = "请假";
            dt2x.Columns["LessonType"].ColumnName = "是否补课";
            dt2x.Columns["LeStateID"].ColumnName = "是否上课";
            dt2x.Columns["ClassroomName"].ColumnName = "教室";
            dt2x.Columns["Remark"].ColumnName = "备注";
            ExportExcel.CreateExcel(ds2, "LessonTable.xls", 54, 14.5M);
        }

        /// <summary>
        /// Stores the choice in a cookie that expires at DateTime.MaxValue, so later first loads
        /// restore it. The grid is rebound here because Page_Load skips binding on postbacks.
        /// </summary>
        protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            Response.Cookies["Week_Start"].Value = ddlWeekStart.SelectedValue;
            Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;
            Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true);
        }
    }
}
