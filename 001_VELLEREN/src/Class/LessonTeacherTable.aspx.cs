/*
 * Shows a week of lessons for each teacher as a grid, and can export the same week's raw lesson
 * rows to Excel. Page_Load checks permissions, restores the school, date and week-start choice
 * from the query string and a cookie, then calls Bind. Bind works out the seven dates, has Rows
 * group the lesson table by teacher into Row objects, renders each weekday's Items as cell HTML
 * through GetCellHtml, and rebuilds the GridView columns. The previous/next/show buttons hand the
 * chosen school and date to UrlParameters under the same query keys that Page_Load reads. The
 * week-start dropdown saves its value in a persistent cookie and rebinds at once.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections;
using System.Data;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using System.Collections.Generic;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class LessonTeacherTable : VELLEREN.autoUserInfo
    {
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
        /// Holds the seven short-date strings of the displayed week. Bind appends to it and reads
        /// entries 0 and 6, so it assumes the list is empty when Bind starts. Each request gets a
        /// new page instance and so an empty list.
        /// </summary>
        private ArrayList al = new ArrayList();
        /// <summary>
        /// Both permission calls run on every request, postbacks included, before any control is
        /// filled or bound.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.教务管理权限);
            this.CallPurview(Purviews.教务_教务_课程总表);
            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            if (!IsPostBack)
            {
                // Fills the school list from the cached school table, with an extra all-schools
                // entry.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                // A SchoolID in the query string is applied only while the dropdown is enabled, so
                // a disabled list keeps the value it was given.
                if (Request.QueryString["SchoolID"] != null)
                {
                    if(ddlSchool.Enabled)
                        ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                }
                // Any day of the week is accepted here, because Bind moves the date back to the
                // start of its week.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }
                // Restores the week-start choice saved by ddlWeekStart_SelectedIndexChanged before
                // Bind reads it.
                if (Request.Cookies["Week_Start"] != null)
                {
                    swq.Web.Selected(ddlWeekStart, Request.Cookies["Week_Start"].Value);
                }
                // Binding happens only on first load. Postbacks rebind only from the week-start
                // handler, and the export does its own unbound Bind.
                Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true);
            }
        }

        /// <summary>
        /// Builds the grid table and columns for the week containing d, and binds them when bind is
        /// true. It returns the DataSet holding the raw lesson table that Rows loaded, which is
        /// what the export reads. With bind false the cells are built in plain-text form and the
        /// grid is left unbound.
        /// </summary>
        private DataSet  Bind(DateTime d,int SchoolID,bool bind)
        {
            DateTime dFirst;
            // The "d" format gives the numeric weekday with Sunday as 0, so each case steps back
            // to that week's Sunday. For a Wednesday, "3" gives dFirst three days earlier, and a
            // Sunday falls to the default and keeps its own date.
            switch (d.DayOfWeek.ToString("d"))
            {
                case "1":
                    dFirst = d.AddDays(-1);
                    break;
                case "2":
                    dFirst = d.AddDays(-2);
                    break;
                case "3":
                    dFirst = d.AddDays(-3);
                    break;
                case "4":
                    dFirst = d.AddDays(-4);
                    break;
                case "5":
                    dFirst = d.AddDays(-5);
                    break;
                case "6":
                    dFirst = d.AddDays(-6);
                    break;
                default:
                    dFirst = d;
                    break;
            }
            // The dropdown value picks the layout: 2 means a Monday-first week, any other value
            // keeps the Sunday-first week.
            int weekMode = int.Parse(ddlWeekStart.SelectedValue);
            // Mode 2 moves the start from Sunday to the following Monday, so that week runs Monday
            // to Sunday; a Sunday date ends the week, which starts the Monday before it.
            if (weekMode == 2 && d.DayOfWeek == DayOfWeek.Sunday) dFirst = dFirst.AddDays(-7);
            if (weekMode == 2)dFirst = dFirst.AddDays(1);
            // The seven dates from dFirst are stored as short-date strings. They are passed to the
            // query as strings and parsed back when the column headers are built.
            for (int i = 0; i < 7; i++)
            {
                al.Add(dFirst.AddDays(i).ToString("d"));
            }
            string StartDate = al[0].ToString();
            // The end bound gets the last second of the seventh day so that lessons later on that
            // day still fall in the range.
            string EndDate = al[6].ToString() + " 23:59:59";
            DataTable dt = new DataTable();
            dt.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherName", Type.GetType("System.String"));
            // Sunday goes first or last depending on the mode. The grid binds columns by name in
            // the header loop below, so this order only affects the table's own layout.
            if(weekMode!=2)dt.Columns.Add("Sunday", Type.GetType("System.String"));
            dt.Columns.Add("Monday", Type.GetType("System.String"));
            dt.Columns.Add("Tuesday", Type.GetType("System.String"));
            dt.Columns.Add("Wednesday", Type.GetType("System.String"));
            dt.Columns.Add("Thursday", Type.GetType("System.String"));
            dt.Columns.Add("Friday", Type.GetType("System.String"));
            dt.Columns.Add("Saturday", Type.GetType("System.String"));
            if (weekMode == 2) dt.Columns.Add("Sunday", Type.GetType("System.String"));
            DataTable source = null;
            // Rows returns one Row per teacher group and hands back the raw lesson table through
            // source.
            List<Row> rows = Rows(StartDate, EndDate, SchoolID,UserInfo.UserID, out source);
            foreach (Row row in rows)
            {                
                DataRow dr = dt.NewRow();
                dr["TeacherID"] = row.TeacherID;
                dr["TeacherName"] = row.TeacherName;
                
                foreach (Item item in row.SundayItems)
                {
                    // When a day has several lessons, the first one sees DBNull and gets no
                    // separator, and every later one is joined with "<br>". All seven weekday
                    // loops below follow the same pattern.
                    dr["Sunday"] = dr["Sunday"] + (dr["Sunday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.MondayItems)
                {
                    dr["Monday"] = dr["Monday"] + (dr["Monday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.TuesdayItems)
                {
                    dr["Tuesday"] = dr["Tuesday"] + (dr["Tuesday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.WednesdayItems)
                {
                    dr["Wednesday"] = dr["Wednesday"] + (dr["Wednesday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.ThursdayItems)
                {
                    dr["Thursday"] = dr["Thursday"] + (dr["Thursday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.FridayItems)
                {
                    dr["Friday"] = dr["Friday"] + (dr["Friday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.SaturdayItems)
                {
                    dr["Saturday"] = dr["Saturday"] + (dr["Saturday"] == DBNull.Value ? "" : "<br>") + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                dt.Rows.Add(dr);
            }
            // The grid columns are cleared and rebuilt on each call, one teacher-name column
            // followed by one column per entry in al.
            GridView1.Columns.Clear();
            BoundField bf = new BoundField();
            bf.HeaderText = "老师";
            bf.DataField = "TeacherName";
            GridView1.Columns.Add(bf);
            for(int i =0;i<al.Count;i++)
            {
                BoundField bfWeek = new BoundField();
                // Day cells hold the markup from GetCellHtml, so encoding is turned off or the
                // tags would show as text.
                bfWeek.HtmlEncode = false;
                DateTime d0 =DateTime.Parse(al[i].ToString());
                // A header reads as the weekday name plus the month and day, for example Monday
                // followed by "(03-04)".
                bfWeek.HeaderText = GetWeekName(i, weekMode) + string.Format("({0})", d0.ToString("MM-dd"));
                // Index i is mapped to a table column name using the same mode rule as the header,
                // so header and data stay on the same weekday.
                bfWeek.DataField = GetWeekEName(i, weekMode);
                // The column for today's date gets its header wrapped in a blue span.
                if (d0.Date == cDateTime.Now.Date)
                {
                    bfWeek.HeaderText = string.Format("<span style='color:blue'>{0}</span>", bfWeek.HeaderText);
                }
                GridView1.Columns.Add(bfWeek);
            }
            if (bind)
            {
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
            // This returns the lesson table's DataSet, not the grid table dt, so callers get one
            // row per lesson and not one per teacher.
            return source.DataSet;
        }
        /// <summary>
        /// Maps a column index from 0 to 6 to a Chinese weekday header. Mode 1 starts at Sunday and
        /// every other mode starts at Monday. Indexes outside the range fall back to Sunday.
        /// </summary>
        private string GetWeekName(int num,int weekMode)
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
                    default:
                        return "周日";
                }
            }
            else
            {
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
                    default:
                        return "周日";
                }
            }
        }
        /// <summary>
        /// Gives the table column name for a column index using the same layout rule as the header
        /// method, so header index i and the data field always name the same day.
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
                    default:
                        return "Sunday";
                }
            }
            else 
            {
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
                    default:
                        return "Sunday";
                }
            }
        }
        /// <summary>
        /// Renders one lesson as cell content. With bind true it builds a status label, a time
        /// range, the class name with a tooltip, and a link to the class control panel. Otherwise
        /// it builds a plain-text line.
        /// </summary>
        private string GetCellHtml(Item item,string getUrl,bool bind)
        {
            if (bind)
            {
                // The lesson type text picks between two make-up labels when LessonType is 0,
                // choosing by whether Place converts to 0. Any other type gets the normal label.
                // The whole tooltip is HTML-encoded before it is placed in title attributes.
                string tip = System.Web.HttpUtility.HtmlEncode(string.Format("班号:{0} 班名:{1} 讲师:{2} 教室:{3} 主题:{4} 类型:{5}", item.ClassID,item.ClassName,item.TeacherName,item.ClassroomName,item.Subject,item.LessonType==0?seltevio.Tools.GetInt(item.Place)==0?"补课(本)":"补课(他)":"正常"));
                // LeStateID chooses between the success and default label styles and between the
                // held and not-held captions.
                string label = string.Format("<label data-toggle='tooltip' class='{0}' title='{1}'>课</label>",item.LeStateID?"label label-success":"label label-default",item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
                // A lesson that ItemCollection.Add marked as overlapping has its time and class
                // name shown in red.
                string time = string.Format("<b style='{2}'>{0}~{1}</b>", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"),item.Cross?"color:red":"");
                string className = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", System.Web.HttpUtility.HtmlEncode(item.ClassName), tip,item.Cross?"color:red":"");
                // getUrl is the current path and query, already URL-encoded by Bind, and it is
                // passed as GetUrl so the target page can link back to this view.
                string href = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}", item.ClassID, item.LessonTimeID,getUrl);
                return string.Format("{0}<a href='{1}' title='{2}'>{3} <br />班级：{4}</a>", label, href,tip,time,className);
            }
            else
            {
                string time = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                // The plain-text form separates fields with the &#10; line-break entity, and ● or
                // ○ shows whether the lesson has been held.
                string tip = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;教室:{4}&#10;主题:{5}&#10;类型:{6}&#10;", item.LeStateID?"●":"○",time, item.ClassID, item.ClassName, item.ClassroomName, item.Subject, item.LessonType == 0 ? seltevio.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");
                return string.Format("{0}", tip);
            }
        }
        /// <summary>
        /// Picks the weekday collection of row that matches the date's weekday, using the same
        /// numeric weekday string as Bind. Rows uses this to file each lesson under the day it
        /// starts.
        /// </summary>
        public ItemCollection GetWeekName(DateTime date,Row row)
        {
            switch (int.Parse(date.DayOfWeek.ToString("d")))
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
        /// Sends the selected school and typed date to UrlParameters under the SchoolID and
        /// DateAndTime keys that Page_Load reads on first load, with an empty Mode.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode","");
            up.Go();
        }
        protected void btnUp_Click(object sender, EventArgs e)
        {

            // Moves the date back seven days, which always lands in the previous week because Bind
            // snaps any date to its week start. Text that cannot be parsed as a date throws here.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same as btnUp_Click, but seven days forward.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }

       

        /// <summary>
        /// Groups the lesson rows for the date range and school into one Row per teacher. Rows are
        /// merged only while consecutive records share a TeacherID, so a teacher whose lessons are
        /// not contiguous in the result gets more than one Row. An empty result gives an empty
        /// list.
        /// </summary>
        private List<Row> Rows(string StartDate, string EndDate,int SchoolID,int TeacherID,out DataTable source)
        {
            List<Row> items = new List<Row>();
            Row tempRow = null;
            // The query is run with the given range and school and a final argument of 0. The
            // TeacherID parameter is not passed to it.
            DataTable dt = db.LessonTime.GetLessonTime(StartDate, EndDate, SchoolID, 0);
            source = dt;
            foreach (DataRow dr in dt.Rows)
            {
                // The first record starts the first teacher group. The casts assume each column is
                // non-null and of the cast type, and a DBNull throws InvalidCastException.
                if (tempRow == null)
                {                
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
                    item.LeStateID = (int)dr["LeStateID"]==0?false:true;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.TeacherName =(string) dr["TeacherName"];
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], row).Add(item);
                    tempRow = row;
                }
                else if (tempRow.TeacherID == (int)dr["TeacherID"])
                {
                    // Another lesson for the current teacher is added to that teacher's weekday
                    // collection. The collection flags it if it overlaps an earlier lesson that
                    // day.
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
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], tempRow).Add(item);
                }
                else
                {
                    // A new TeacherID closes the current group before a new Row is started for
                    // this record.
                    items.Add(tempRow);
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
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    GetWeekName((DateTime)dr["StartDate"], row).Add(item);
                    tempRow = row;
                }
            }
            // The last group is still pending when the loop ends, so it is added here unless the
            // table had no rows.
            if (tempRow != null)
            {
                items.Add(tempRow);
            }
            return items;
        }
                    
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
        /// <summary>
        /// One teacher's lessons for the week, split into seven weekday collections. The
        /// collections are created with the Row and are exposed only through read-only properties,
        /// so callers add to them in place.
        /// </summary>
        public class Row
        {
            public int TeacherID=0;
            public string TeacherName = null;
            private ItemCollection sundayItems = new ItemCollection();
            private ItemCollection mondayItems = new ItemCollection();
            private ItemCollection tuesdayItems = new ItemCollection();
            private ItemCollection wednesdayItems = new ItemCollection();
            private ItemCollection thursdayItems = new ItemCollection();
            private ItemCollection fridayItems = new ItemCollection();
            private ItemCollection saturdayItems = new ItemCollection();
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


        }
        /// <summary>
        /// One lesson, copied from a lesson-table record by Rows.
        /// </summary>
        public class Item
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public int ClassID;
            public string Subject;
            public string ClassName;
            public int LessonTimeID;
            /// <summary>
            /// Set by ItemCollection.Add when this lesson overlaps one added before it in the same
            /// collection. The earlier lesson is not changed.
            /// </summary>
            public bool Cross=false;
            /// <summary>
            /// True when the source LeStateID is non-zero. GetCellHtml treats it as whether the
            /// lesson has been held.
            /// </summary>
            public bool LeStateID;
            public string ClassroomName;
            public string TeacherName;
            public int LessonType;
            /// <summary>
            /// Kept as the raw column value. GetCellHtml converts it with Tools.GetInt only for
            /// make-up lessons.
            /// </summary>
            public object Place;
        }
        /// <summary>
        /// An append-only list of a day's lessons that checks each new lesson for overlap with the
        /// earlier ones.
        /// </summary>
        public class ItemCollection
        {
            private List<Item> items = new List<Item>();

            /// <summary>
            /// A public GetEnumerator is enough for foreach, which is how Bind walks each day's
            /// items.
            /// </summary>
            public IEnumerator<Item> GetEnumerator()
            {
                foreach (Item item in this.items)
                {
                    yield return item;
                }
            }
            public Item this[int i]
            {
                get
                {
                    return this.items[i];
                }
                set
                {
                    this.items[i] = value;
                }
            }
            /// <summary>
            /// The new item is compared with every earlier item in turn, and the loop stops at the
            /// first overlap. A later item that overlaps nothing earlier stays unflagged even if
            /// items added after it overlap it.
            /// </summary>
            public void Add(Item item)
            {
                foreach (Item vitem in this.items)
                {
                    // Four cases are checked: start inside the earlier lesson, end inside it,
                    // covering it, or lying within it. With 09:00~10:00 already present,
                    // 09:30~11:00 matches the first case. A lesson of 10:00~11:00 matches none,
                    // because intervals that only touch are not treated as overlapping.
                    if (item.StartDate >= vitem.StartDate && item.StartDate < vitem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.EndDate > vitem.StartDate && item.EndDate <= vitem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.StartDate <= vitem.StartDate && item.EndDate >= vitem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.StartDate >= vitem.StartDate && item.EndDate <= vitem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                }
                // The item is stored whether or not it was flagged.
                this.items.Add(item);
            }
            public int Count
            {
                get
                {
                    return this.items.Count;
                }
            }
        }

        /// <summary>
        /// Exports one spreadsheet row per lesson for the displayed week. The rows come from the
        /// raw table returned by an unbound Bind, not from the grouped grid.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // bind false keeps the grid untouched and only the lesson DataSet is used. Its first
            // table is the one Rows loaded.
            DataSet GridViewDataSet = Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue),false);

            DataTable dt = GridViewDataSet.Tables[0];
            DataSet ExcelDataSet = new DataSet();

            DataTable dtTarget = new DataTable();
            dtTarget.Columns.Add("LessonTimeID", typeof(int));
            dtTarget.Columns.Add("TeacherName", typeof(string));
            dtTarget.Columns.Add("AssistantName", typeof(string));
            dtTarget.Columns.Add("ClassID", typeof(int));
            dtTarget.Columns.Add("ClassName", typeof(string));
            dtTarget.Columns.Add("Subject", typeof(string));
            dtTarget.Columns.Add("StartDate", typeof(DateTime));
            dtTarget.Columns.Add("EndDate", typeof(DateTime));
            dtTarget.Columns.Add("Lessons", typeof(decimal));
            dtTarget.Columns.Add("FactCount", typeof(int));
            dtTarget.Columns.Add("MakeUpCount", typeof(int));
            dtTarget.Columns.Add("TruancyCount", typeof(int));
            dtTarget.Columns.Add("LeaveCount", typeof(int));
            dtTarget.Columns.Add("LessonType", typeof(string));
            dtTarget.Columns.Add("LeStateID", typeof(string));
            dtTarget.Columns.Add("ClassroomName", typeof(string));
            dtTarget.Columns.Add("Remark", typeof(string));
            ExcelDataSet.Tables.Add(dtTarget);
            // Columns are copied by name, so the lesson table must supply every listed column,
            // including assistant, attendance counts and remark, or the lookup throws.
            foreach (DataRow dr in dt.Rows)
            {
                DataRow d = dtTarget.NewRow();
                d["LessonTimeID"] = dr["LessonTimeID"];
                d["ClassID"] = dr["ClassID"];
                d["ClassName"] = dr["ClassName"];
                d["Subject"] = dr["Subject"];
                d["StartDate"] = dr["StartDate"];
                d["EndDate"] = dr["EndDate"];
                d["Lessons"] = dr["Lessons"];
                d["TeacherName"] = dr["TeacherName"];
                d["AssistantName"] = dr["AssistantName"];
                d["FactCount"] = dr["FactCount"];
                d["MakeUpCount"] = dr["MakeUpCount"];
                d["TruancyCount"] = dr["TruancyCount"];
                d["LeaveCount"] = dr["LeaveCount"];
                // GetYN gets 1 when LessonType is 0 and 0 otherwise, so the make-up column agrees
                // with GetCellHtml, which treats type 0 as a make-up lesson.
                d["LessonType"] = Rs.Items.GetYN(((int)dr["LessonType"])==0?1:0);
                d["LeStateID"] = Rs.Items.GetYN((int)dr["LeStateID"]);
                d["ClassroomName"] = dr["ClassroomName"];
                d["Remark"] = dr["Remark"];
                dtTarget.Rows.Add(d);
            }
            // The columns are renamed to Chinese headings only after all rows are filled, because
            // the copy above addresses them by their English names.
            dtTarget.Columns["LessonTimeID"].ColumnName = "排课号";
            dtTarget.Columns["ClassID"].ColumnName = "班号";
            dtTarget.Columns["ClassName"].ColumnName = "班级";
            dtTarget.Columns["Subject"].ColumnName = "课题";
            dtTarget.Columns["StartDate"].ColumnName = "开课时间";
            dtTarget.Columns["EndDate"].ColumnName = "结束时间";
            dtTarget.Columns["Lessons"].ColumnName = "本次课时";
            dtTarget.Columns["TeacherName"].ColumnName = "老师";
            dtTarget.Columns["AssistantName"].ColumnName = "助教";
            dtTarget.Columns["FactCount"].ColumnName = "出勤";
            dtTarget.Columns["MakeUpCount"].ColumnName = "补课";
            dtTarget.Columns["TruancyCount"].ColumnName = "旷课";
            dtTarget.Columns["LeaveCount"].ColumnName = "请假";
            dtTarget.Columns["LessonType"].ColumnName = "是否补课";
            dtTarget.Columns["LeStateID"].ColumnName = "是否上课";
            dtTarget.Columns["ClassroomName"].ColumnName = "教室";
            dtTarget.Columns["Remark"].ColumnName = "备注";
            // Writes the single-table DataSet as an .xls file. The two numeric arguments are
            // passed to CreateExcel as given.
            ExportExcel.CreateExcel(ExcelDataSet, "LessonTeacherTable.xls", 54, (decimal)14.5);
        }
       
        /// <summary>
        /// Saves the week-start choice and redraws at once, since Page_Load does not bind on
        /// postback.
        /// </summary>
        protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            Response.Cookies["Week_Start"].Value = ddlWeekStart.SelectedValue;
            // MaxValue gives the cookie the latest possible expiry, so the choice is restored on
            // later first loads.
            Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;
            // The school and date come from the controls' current values, so any unsubmitted date
            // edit in the text box is used as well.
            Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true);
        }
    }
}
