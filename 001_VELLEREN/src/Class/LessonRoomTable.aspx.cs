/*
 * Builds a weekly classroom timetable: for a chosen school and any date, it finds the week that
 * holds the date, loads that week's lesson times, and shows one grid row per classroom with one
 * column per weekday. Page_Load fills the school list, takes the date from the query string or
 * today, and calls Bind. Bind works out the seven dates, asks Rows for the lessons grouped into
 * Row objects, and renders each lesson through GetCellHtml. ItemCollection flags a lesson as Cross
 * when it overlaps an earlier lesson in the same classroom and day, which colours its time red.
 * The navigation buttons reload the page with new query values, the week-start choice is kept in a
 * cookie, and the export button reuses Bind's raw lesson table to write an Excel file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public partial class LessonRoomTable : autoUserInfo
    {
        /// <summary>
        /// Holds the seven date strings of the displayed week, in display order. Bind appends to
        /// this list and then reads indexes 0 and 6 as the range ends, so it relies on Bind running
        /// once per page instance with the list still empty.
        /// </summary>
        ArrayList al = new ArrayList();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run before any control is touched, on every request including
            // postbacks.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_课程总表);

            this.tbxDateAndTime.Enabled = true;
            // The calendar script is registered on every request, while the textbox's onfocus hook
            // below is only added on the first load and is then kept in view state.
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                this.tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                // 分公司控制
                if (Request.QueryString["SchoolID"] != null) 
                {
                    // A SchoolID from the query string is applied only when the dropdown is
                    // enabled, so a disabled dropdown keeps whatever school it was bound with.
                    if (ddlSchool.Enabled)
                    {
                        ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                    } 
                }

                if (Request.QueryString["DateAndTime"] != null)
                {
                    this.tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    // The date is stored as a short date string in the current culture, and every
                    // later step parses it back with DateTime.Parse under the same culture.
                    this.tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }
                if(Request.Cookies["Week_Start"]!=null)
                {
                    // The saved week-start mode is restored before Bind runs, because Bind reads
                    // ddlWeekStart to lay out the columns.
                    swq.Web.Selected(this.ddlWeekStart, Request.Cookies["Week_Start"].Value);
                }
                
                // The grid is bound only on the first load. Later postbacks rebuild it only
                // through ddlWeekStart_SelectedIndexChanged, because the buttons send the browser
                // to a new URL instead.
                Bind(DateTime.Parse(this.tbxDateAndTime.Text.ToString()), int.Parse(this.ddlSchool.SelectedValue.ToString()),true);
            }
        }

        /// <summary>
        /// Computes the displayed week for date d, builds a table with one row per classroom and
        /// one HTML cell per weekday, and rebuilds GridView1's columns. The grid is data-bound only
        /// when bind is true. Either way it returns the DataSet of the raw lesson table that Rows
        /// loaded, which the Excel export relies on.
        /// </summary>
        private DataSet Bind(DateTime d, int SchoolID,bool bind)
        {
            DateTime StatrDate;
            // ToString("d") on DayOfWeek gives its number as text, with Sunday as "0". Subtracting
            // that many days lands on the Sunday on or before d. For a Wednesday ("3") the start
            // moves back three days.
            switch (d.DayOfWeek.ToString("d"))
            {
        
                case "1": StatrDate = d.AddDays(-1); break;
                case "2": StatrDate = d.AddDays(-2); break;
                case "3": StatrDate = d.AddDays(-3); break;
                case "4": StatrDate = d.AddDays(-4); break;
                case "5": StatrDate = d.AddDays(-5); break;
                case "6": StatrDate = d.AddDays(-6); break;
                default: StatrDate = d; break;
            }

            int weekMode = int.Parse(this.ddlWeekStart.SelectedValue.ToString());
            // Mode 2 starts the week on Monday. For a Wednesday, the Sunday three days earlier
            // becomes the following Monday. For a Sunday, the start first moves back seven days
            // and then forward one, giving the Monday six days earlier, so that Sunday closes its
            // week instead of opening the next one.
            if (weekMode == 2)
            {
                if (d.DayOfWeek == DayOfWeek.Sunday) StatrDate = StatrDate.AddDays(-7);
                StatrDate = StatrDate.AddDays(1);
            }

            for (int i = 0; i < 7; i++)
            {

                al.Add(StatrDate.AddDays(i).ToString("d"));
            }
            string StartDate = al[0].ToString();
            // The end bound takes the time of day up to 23:59:59 so that lessons on the last day
            // are included when the strings are compared as datetimes by the query.
            string EndDate = al[6].ToString() + " 23:59:59";

            DataTable dt = new DataTable();
            dt.Columns.Add("ClassroomID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ClassroomName", System.Type.GetType("System.String"));
           
            // Sunday's column goes first unless the week starts on Monday, where it is added last.
            // Cells and grid fields refer to columns by name, so the order here only affects the
            // table's own layout.
            if (weekMode != 2) dt.Columns.Add("Sunday", System.Type.GetType("System.String"));

            dt.Columns.Add("Monday", System.Type.GetType("System.String"));
            dt.Columns.Add("Tuesday", System.Type.GetType("System.String"));
            dt.Columns.Add("Wednesday", System.Type.GetType("System.String"));
            dt.Columns.Add("Thursday", System.Type.GetType("System.String"));
            dt.Columns.Add("Friday", System.Type.GetType("System.String"));
            dt.Columns.Add("Saturday", System.Type.GetType("System.String"));


            if (weekMode == 2) dt.Columns.Add("Sunday", System.Type.GetType("System.String"));

            DataTable source = null;

            // Rows also hands back, through source, the table it loaded, so the return value can
            // expose that table's DataSet.
            List<Row> rows = Rows(StartDate, EndDate, SchoolID, out source);

            foreach (Row row in rows)
            {
                DataRow dr = dt.NewRow();

                dr["ClassroomID"] = row.ClassroomID;
                dr["ClassroomName"] = row.ClassroomName;

                foreach (Item item in row.SundayItems)
                {
                    // An empty cell is DBNull, which adds an empty string to the concatenation, so
                    // only the second and later lessons of a day get a "<br>" before them.
                    dr["Sunday"] = dr["Sunday"] + (dr["Sunday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery),bind);
                }
                foreach (Item item in row.MondayItems)
                {
                    dr["Monday"] = dr["Monday"] + (dr["Monday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.TuesdayItems)
                {
                    dr["Tuesday"] = dr["Tuesday"] + (dr["Tuesday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.WednesdayItems)
                {
                    dr["Wednesday"] = dr["Wednesday"] + (dr["Wednesday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.ThursdayItems)
                {
                    dr["Thursday"] = dr["Thursday"] + (dr["Thursday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.FridayItems)
                {

                    dr["Friday"] = dr["Friday"] + (dr["Friday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.SaturdayItems)
                {
                    dr["Saturday"] = dr["Saturday"] + (dr["Saturday"] == DBNull.Value ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                dt.Rows.Add(dr);
            }

            // The columns are cleared and rebuilt on every call because the weekday order and the
            // dated headers depend on the week and the mode.
            this.GridView1.Columns.Clear();
            BoundField field = new BoundField();
            field.HeaderText = "教室";
            field.DataField = "ClassroomName";
            this.GridView1.Columns.Add(field);


            for (int i = 0; i < al.Count; i++)
            {
                BoundField field2 = new BoundField();
                // HTML encoding is turned off because the cells already hold the markup built by
                // GetCellHtml.
                field2.HtmlEncode = false;
                DateTime resultDate = DateTime.Parse(al[i].ToString());
                // Header text pairs the weekday name for position i with the date in MM-dd form,
                // so position 0 is Sunday in mode 1 and Monday otherwise, matching the order in
                // the list.
                field2.HeaderText = GetWeekName(i, weekMode) + string.Format("({0})", DateTime.Parse(resultDate.ToString()).ToString("MM-dd"));
                field2.DataField = GetWeekEName(i, weekMode);
                // Today's column header is wrapped in a blue span, which only renders as colour
                // because HtmlEncode is off for this field.
                if (resultDate.Date == cDateTime.Now.Date)
                {
                    field2.HeaderText = String.Format("<span style='color:blue'>{0}</span>", field2.HeaderText);
                }
                this.GridView1.Columns.Add(field2);
            }
            if (bind)
            {
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
            // The export path calls with bind false only to obtain this DataSet. The built table
            // is then discarded.
            return source.DataSet;
        }

        /// <summary>
        /// Maps a column position to its Chinese weekday label. Mode 1 lists Sunday first, and any
        /// other mode lists Monday first. Out-of-range positions fall back to Sunday.
        /// </summary>
        private string GetWeekName(int num, int weekMode)
        {
            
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
        /// Same mapping as the overload above, but it returns the column name used in the
        /// DataTable, so header and data field always agree for the same position and mode.
        /// </summary>
        private string GetWeekEName(int num, int weekMode)
        {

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
        /// With bind true, builds the interactive cell: a state badge, the time range, the class
        /// name, and a link to ClassControlPanel.aspx carrying the current page's encoded URL as
        /// GetUrl. With bind false, it returns plain text lines separated by the &amp;#10;
        /// character reference.
        /// </summary>
        private string GetCellHtml(Item item, string getUrl, bool bind)
        {
            if (bind)
            {
                // LessonType 0 picks one of the two make-up labels, chosen by whether Place
                // converts to 0 through swq.Tools.GetInt. Any other LessonType is shown as the
                // normal label. Free text is HTML-encoded because this string goes into
                // attributes.
                string title = string.Format("班号:{0} 班名:{1} 讲师:{2} 教室:{3} 主题:{4} 类型:{5}",
                    item.ClassID, HttpUtility.HtmlEncode(item.ClassName), HttpUtility.HtmlEncode(item.TeacherName), HttpUtility.HtmlEncode(item.ClassroomName), HttpUtility.HtmlEncode(item.Subject), item.LessonType == 0?(swq.Tools.GetInt(item.Place)==0?"补课(本)":"补课(他)"):"正常");

                // The badge class and its tooltip follow LeStateID: the success style and the
                // Rs.Items.已上课 text when it is true, otherwise the default style and Rs.Items.未上课.
                string state = string.Format("<label data-toggle='tooltip' class='{0}' title='{1}'>课</label>",item.LeStateID ? "label label-success":"label label-default",item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);

                // Overlapping lessons, those with Cross set by ItemCollection.Add, get their time
                // range in red.
                string time = string.Format("<b style='{2}'>{0}~{1}</b>",
                    item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"), item.Cross ? "color:red" : "");

                string classname = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>", HttpUtility.HtmlEncode(item.ClassName), title, item.Cross ? "color:red" : "");

                // getUrl arrives already URL-encoded from Bind, so the whole current path and
                // query fits in a single GetUrl parameter.
                string url = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}", item.ClassID, item.LessonTimeID, getUrl);

                return string.Format("{0}<a href='{1}' title='{2}'>{3} <br />班级：{4}</a>", state, url, title, time, classname);
            }
            else
            {
                string time = string.Format("{0}~{1}",
                    item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                // ● or ○ marks LeStateID at the start of the text. In this branch the fields are
                // inserted without HTML encoding.
                string title = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;讲师:{4}&#10;主题:{5}&#10;类型:{6}&#10;",
                    item.LeStateID ? "●" : "○", time, item.ClassID, item.ClassName, item.TeacherName, item.Subject, item.LessonType == 0 ? (swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)") : "正常");
                return string.Format("{0}", title);
            }
        }


        /// <summary>
        /// Chooses which of the row's seven collections a lesson starting at date belongs to. In
        /// mode 2 Sunday is renumbered 7, and both 0 and 7 map to SundayItems, so the result
        /// depends only on the weekday.
        /// </summary>
        public ItemCollection GetWeekName(DateTime date,Row row)
        {
            int weekName = int.Parse(date.DayOfWeek.ToString("d"));

            int weekMode = int.Parse(this.ddlWeekStart.SelectedValue.ToString());
            if(weekMode==2)
            {
                if(weekName==0) weekName=7;
            }
            switch (weekName)
            {
                case 0:
                case 7: return row.SundayItems;
                case 1: return row.MondayItems;
                case 2: return row.TuesdayItems;
                case 3: return row.WednesdayItems;
                case 4: return row.ThursdayItems;
                case 5: return row.FridayItems;
                case 6: return row.SaturdayItems;
                default: return row.SundayItems;
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Writes the school and date into the query string and hands off to UrlParameters.Go,
            // so the next Page_Load rebuilds the grid from those values.
            new UrlParameters().Add("SchoolID", ddlSchool.SelectedValue).Add("DateAndTime", tbxDateAndTime.Text)
                .Add("Mode", "").Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Moves the date back exactly seven days, which lands in the previous week for either
            // week-start mode before the page is reloaded.
            this.tbxDateAndTime.Text = Convert.ToDateTime(this.tbxDateAndTime.Text.ToString()).AddDays(-7).ToShortDateString();
            new UrlParameters().Add("SchoolID", ddlSchool.SelectedValue).Add("DateAndTime", tbxDateAndTime.Text)
                .Add("Mode", "").Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Moves the date forward seven days, into the next week, before the page is reloaded.
            this.tbxDateAndTime.Text = Convert.ToDateTime(this.tbxDateAndTime.Text.ToString()).AddDays(7).ToShortDateString();
            new UrlParameters().Add("SchoolID", ddlSchool.SelectedValue).Add("DateAndTime", tbxDateAndTime.Text)
                .Add("Mode", "").Go();
        }

        /// <summary>
        /// Loads the lessons for the school between the two date strings and groups them into one
        /// Row per classroom. Grouping only compares each record with the current row, so it
        /// assumes records of the same classroom arrive next to each other. A classroom whose
        /// records are split apart would produce several Rows. An empty result gives an empty list.
        /// </summary>
        private List<Row> Rows(string StartDate,string EndDate,int SchoolID,out DataTable source)
        {
            List<Row> rows = new List<Row>();
            Row currentRow = null;
            DataTable dt = db.LessonTime.GetLessonTime(StartDate, EndDate, SchoolID);
            source = dt;
            foreach (DataRow row in dt.Rows)
            {
                // The first record opens the first Row. A later record either joins the current
                // Row or, when its ClassroomID differs, closes that Row and opens a new one.
                if (currentRow == null)
                {
                    Row item = new Row();
                    item.ClassroomID = (int)row["ClassroomID"];
                    item.ClassroomName = (string)row["ClassroomName"];
                    Item itemA = new Item();
                    itemA.Subject = (string)row["Subject"];
                    itemA.ClassID = (int)row["ClassID"];
                    itemA.ClassName = (string)row["ClassName"];
                    itemA.StartDate = (DateTime)row["StartDate"];
                    itemA.EndDate = (DateTime)row["EndDate"];
                    itemA.LessonTimeID = (int)row["LessonTimeID"];
                    // Any nonzero LeStateID counts as true. The direct casts here need every one
                    // of these columns to be non-null with exactly these types.
                    itemA.LeStateID = (int)row["LeStateID"] == 0 ? false : true;
                    itemA.ClassroomName = (string)row["ClassroomName"];
                    itemA.TeacherName = (string)row["TeacherName"];
                    itemA.LessonType = (int)row["LessonType"];
                    // Place is kept as a raw object, and GetCellHtml converts it only when it
                    // chooses a make-up label.
                    itemA.Place = row["Place"];
                    // Adding through the weekday collection is what runs the overlap check and may
                    // set Cross on itemA.
                    GetWeekName((DateTime)row["StartDate"], item).Add(itemA);
                    currentRow = item;
                }
                else
                {
                    if (currentRow.ClassroomID == (int)row["ClassroomID"])
                    {
                        Item itemA = new Item();
                        itemA.Subject = (string)row["Subject"];
                        itemA.ClassID = (int)row["ClassID"];
                        itemA.ClassName = (string)row["ClassName"];
                        itemA.StartDate = (DateTime)row["StartDate"];
                        itemA.EndDate = (DateTime)row["EndDate"];
                        itemA.LessonTimeID = (int)row["LessonTimeID"];
                        itemA.LeStateID = (int)row["LeStateID"] == 0 ? false : true;
                        itemA.ClassroomName = (string)row["ClassroomName"];
                        itemA.TeacherName = (string)row["TeacherName"];
                        itemA.LessonType = (int)row["LessonType"];
                        itemA.Place = row["Place"];
                        GetWeekName((DateTime)row["StartDate"], currentRow).Add(itemA);
                    }
                    else
                    {
                        // The finished Row is stored only when a new classroom starts, so the last
                        // Row has to be added after the loop ends.
                        rows.Add(currentRow);
                        Row item = new Row();
                        item.ClassroomID = (int)row["ClassroomID"];
                        item.ClassroomName = (string)row["ClassroomName"];
                        Item itemA = new Item();
                        itemA.Subject = (string)row["Subject"];
                        itemA.ClassID = (int)row["ClassID"];
                        itemA.ClassName = (string)row["ClassName"];
                        itemA.StartDate = (DateTime)row["StartDate"];
                        itemA.EndDate = (DateTime)row["EndDate"];
                        itemA.LessonTimeID = (int)row["LessonTimeID"];
                        itemA.LeStateID = (int)row["LeStateID"] == 0 ? false : true;
                        itemA.ClassroomName = (string)row["ClassroomName"];
                        itemA.TeacherName = (string)row["TeacherName"];
                        itemA.LessonType = (int)row["LessonType"];
                        itemA.Place = row["Place"];
                        GetWeekName((DateTime)row["StartDate"], item).Add(itemA);
                        currentRow = item;
                    }
                }
            }
            if (currentRow != null)
            {
                rows.Add(currentRow);
            }
            return rows;
        }

        /// <summary>
        /// One lesson occurrence as read from the lesson table. Cross starts false and is set only
        /// by ItemCollection.Add.
        /// </summary>
        public class Item
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public int ClassID;
            public string Subject;// 课题
            public string ClassName;
            public int LessonTimeID;
            public bool Cross = false;
            public bool LeStateID;
            public string ClassroomName;
            public string TeacherName;
            public int LessonType ;
            public Object Place;
        }

        /// <summary>
        /// Holds one classroom's lessons for a single weekday, in arrival order. GetEnumerator lets
        /// foreach walk it directly, which is how Bind reads it.
        /// </summary>
        public class ItemCollection
        {

            public IEnumerator<Item> GetEnumerator()
            {
                foreach (Item item in items) { yield return item; }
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
            /// Before appending, compares the new item with each stored one and sets Cross on the
            /// new item at the first overlap. Only the newcomer is marked, never the earlier
            /// lesson. Example: a stored 09:00–10:00 and a new 09:30–11:00 overlap by the first
            /// test. A new 10:00–11:00 passes all four tests and stays unmarked, because touching
            /// ends do not count.
            /// </summary>
            public void Add(Item item)
            {
                foreach (Item i in items)
                {
                    if (item.StartDate >= i.StartDate && item.StartDate < i.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    if (item.EndDate > i.StartDate && item.EndDate <= i.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    if (item.StartDate <= i.StartDate && item.EndDate >= i.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    // Whole containment is already caught by the first test, so this check only
                    // runs for cases the earlier three let through.
                    if (item.StartDate >= i.StartDate && item.EndDate <= i.EndDate)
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

            private List<Item> items = new List<Item>();
        }

        /// <summary>
        /// Groups one classroom's week into seven day collections. Each Row creates its own empty
        /// collections, so lessons never leak between classrooms.
        /// </summary>
        public class Row
        {
            public int ClassroomID = 0;
            public string ClassroomName = null;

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
            private ItemCollection sundayItems = new ItemCollection();
            private ItemCollection mondayItems = new ItemCollection();
            private ItemCollection tuesdayItems = new ItemCollection();
            private ItemCollection wednesdayItems = new ItemCollection();
            private ItemCollection thursdayItems = new ItemCollection();
            private ItemCollection fridayItems = new ItemCollection();
            private ItemCollection saturdayItems = new ItemCollection();

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType==DataControlRowType.DataRow)
            {
            }

        }

        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Reuses Bind without data-binding only to get the DataSet of the lesson table it
            // loaded. The first table is taken to be that lesson table.
            DataSet ds = Bind(DateTime.Parse(this.tbxDateAndTime.Text.ToString()), int.Parse(this.ddlSchool.SelectedValue.ToString()),false);
            DataTable dt = ds.Tables[0];

            DataSet dsOut = new DataSet();
            DataTable dtOut = new DataTable();
            dtOut.Columns.Add("LessonTimeID", typeof(int));
            dtOut.Columns.Add("ClassroomName", typeof(string));
            dtOut.Columns.Add("ClassID", typeof(int));
            dtOut.Columns.Add("ClassName", typeof(string));
            dtOut.Columns.Add("Subject", typeof(string));
            dtOut.Columns.Add("StartDate", typeof(DateTime));
            dtOut.Columns.Add("EndDate", typeof(DateTime));
            dtOut.Columns.Add("Lessons", typeof(decimal));
            dtOut.Columns.Add("TeacherName", typeof(string));
            dtOut.Columns.Add("AssistantName", typeof(string));
            dtOut.Columns.Add("FactCount", typeof(int));
            dtOut.Columns.Add("MakeUpCount", typeof(int));
            dtOut.Columns.Add("TruancyCount", typeof(int));
            dtOut.Columns.Add("LeaveCount", typeof(int));
            dtOut.Columns.Add("LessonType", typeof(string));
            dtOut.Columns.Add("LeStateID", typeof(string));
            dtOut.Columns.Add("Remark", typeof(string));
            dsOut.Tables.Add(dtOut);
            foreach (DataRow row in dt.Rows)
            {
                DataRow dr = dtOut.NewRow();
                // These copies need the source table to carry extra columns such as Lessons,
                // AssistantName, the four attendance counts and Remark, beyond those Rows reads.
                dr["LessonTimeID"] = row["LessonTimeID"];                
                dr["ClassID"] = row["ClassID"];
                dr["ClassName"] = row["ClassName"];
                dr["Subject"] = row["Subject"];
                dr["StartDate"] = row["StartDate"];
                dr["EndDate"] = row["EndDate"];
                dr["Lessons"] = row["Lessons"];
                dr["TeacherName"] = row["TeacherName"];
                dr["AssistantName"] = row["AssistantName"];
                dr["FactCount"] = row["FactCount"];
                dr["MakeUpCount"] = row["MakeUpCount"];
                dr["TruancyCount"] = row["TruancyCount"];
                dr["LeaveCount"] = row["LeaveCount"];
                // LessonType is inverted before GetYN, which passes 1 when LessonType is 0 and 0
                // otherwise, while LeStateID is passed through unchanged.
                dr["LessonType"] = Rs.Items.GetYN((int)row["LessonType"] != 0 ? 0 : 1);
                dr["LeStateID"] = Rs.Items.GetYN((int)row["LeStateID"]);
                dr["ClassroomName"] = row["ClassroomName"];
                dr["Remark"] = row["Remark"];
                dtOut.Rows.Add(dr);
            }

            // Columns are renamed to their Chinese headers only after every row is copied, because
            // the copy loop looks columns up by their English names.
            dtOut.Columns["LessonTimeID"].ColumnName = "排课号";
            dtOut.Columns["ClassID"].ColumnName = "班号";
            dtOut.Columns["ClassName"].ColumnName = "班级";
            dtOut.Columns["Subject"].ColumnName = "课题";
            dtOut.Columns["StartDate"].ColumnName = "开课时间";
            dtOut.Columns["EndDate"].ColumnName = "结束时间";
            dtOut.Columns["Lessons"].ColumnName = "本次课时";
            dtOut.Columns["TeacherName"].ColumnName = "老师";
            dtOut.Columns["AssistantName"].ColumnName = "助教";
            dtOut.Columns["FactCount"].ColumnName = "出勤";
            dtOut.Columns["MakeUpCount"].ColumnName = "补课";
            dtOut.Columns["TruancyCount"].ColumnName = "旷课";
            dtOut.Columns["LeaveCount"].ColumnName = "请假";
            dtOut.Columns["LessonType"].ColumnName = "是否补课";
            dtOut.Columns["LeStateID"].ColumnName = "是否上课";
            dtOut.Columns["ClassroomName"].ColumnName = "教室";
            dtOut.Columns["Remark"].ColumnName = "备注";

            // The two decimal arguments come from the constructor's scale parameter: 54 with scale
            // 0, and 145 with scale 1, which is 14.5.
            ExportExcel.CreateExcel(dsOut, "LessonTable.xls", new decimal(54, 0, 0, false, 0), new decimal(145, 0, 0, false, 1));            
        }

        protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen mode is stored in a cookie with the maximum expiry so Page_Load can
            // restore it on later visits.
            Response.Cookies["Week_Start"].Value = this.ddlWeekStart.SelectedValue;
            Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;            
            // The grid is rebuilt in place from the current date and school, without changing the
            // URL, so the new column order shows straight away.
            Bind(DateTime.Parse(this.tbxDateAndTime.Text.ToString()), int.Parse(this.ddlSchool.SelectedValue.ToString()), true);
        }
    }
}
