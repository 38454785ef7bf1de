/*
 * Builds a month-wide lesson timetable for the chosen school and month: Rows groups lesson records
 * into one Row per classroom, teacher or class, depending on the sort dropdown. Bind turns those
 * rows into a DataTable with one column per calendar day and adds matching GridView1 columns,
 * while GetCellHtml renders each lesson in a cell. As it renders, Bind numbers classes in order of
 * first appearance in classColors and dtClass, so the badge numbers and colors match the class
 * list bound to GridView2; dtClass must therefore exist before Bind runs. The buttons pass the
 * school, date and sort choice on as the query keys Page_Load reads, and the export reruns Bind
 * without HTML.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Class
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Collections.Generic;

    public class LessonTable_Month : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlSortType;
        protected TextBox tbxDateAndTime;
        protected Button btnShow;
        protected Button btnUp;
        protected Button btnDown;
        protected Button btnExportExcel;
        protected GridView GridView1;
        protected GridView GridView2;
        /// <summary>
        /// Maps each ClassID to a zero-based number, given in order of first appearance during
        /// Bind. The number picks the badge label and color, and the map starts empty for each
        /// request because a new page instance is created per request.
        /// </summary>
        private Dictionary<int, int> classColors = new Dictionary<int, int>();
        /// <summary>
        /// Class list filled by Bind with one row per distinct class, storing ClassIndex one-based.
        /// It is null until GetClassData assigns it, and Bind writes to it, so every caller of Bind
        /// assigns it first.
        /// </summary>
        private DataTable dtClass = null;
        
        /// <summary>
        /// Palette indexed by class number; both the badges and GetClassColor read from it.
        /// </summary>
        private List<Color> colors = swq.Tools.GetColor();

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.教务管理权限);
            this.CallPurview(Purviews.教务_教务_课程总表);
            this.tbxDateAndTime.Enabled = true;
            swq.JScript.wpCalendar();
            // Only the first request loads the filters and builds the grid. The button handlers
            // pass their choices on through UrlParameters, using the same keys read below.
            if (!this.IsPostBack)
            {
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                this.tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                if (Request.QueryString["SchoolID"] != null)
                {
                    // The SchoolID from the query is applied only when the dropdown is enabled;
                    // otherwise the dropdown keeps its own value.
                    if (ddlSchool.Enabled)
                    {
                        this.ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                    }
                }
                // Without a DateAndTime in the query the current date is used; any value placed
                // here must parse with DateTime.Parse below, or the load throws.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    this.tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    this.tbxDateAndTime.Text = cDateTime.Now.ToString("d");
                }
                // The SortType query value goes to the dropdown helper. Bind and Rows read the
                // dropdown value as 0 for classroom rows, 1 for teacher rows and any other value
                // for class rows.
                swq.Web.Selected(this.ddlSortType, Request.QueryString["SortType"]);
                // Must come before Bind, which adds a row to dtClass for each newly seen class.
                dtClass = GetClassData();                
                this.Bind(DateTime.Parse(this.tbxDateAndTime.Text), int.Parse(this.ddlSchool.SelectedValue), int.Parse(ddlSortType.SelectedValue),true);

                // Bound after Bind, so the list holds every class seen in the month, numbered as
                // on the badges.
                GridView2.DataSource = dtClass;
                GridView2.DataBind();
            }
        }

        /// <summary>
        /// Creates the empty class-list schema; only Bind adds rows to it.
        /// </summary>
        private DataTable GetClassData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClassIndex", typeof(int));
            dt.Columns.Add("ClassID", typeof(int));
            dt.Columns.Add("ClassName", typeof(string));
            dt.Columns.Add("TeacherName", typeof(string));
            return dt;
        }

        /// <summary>
        /// Returns a one-table DataSet with KeyID, KeyName and one d_yyyyMMdd column per day of d's
        /// month; the day part of d is ignored. With bind true, cells hold HTML badges and the
        /// table is bound to GridView1; with bind false, cells hold plain text for export. In both
        /// cases GridView1 columns are added and dtClass and classColors are filled.
        /// </summary>
        private DataSet Bind(DateTime d, int SchoolID, int SortType,bool bind)
        {            
            // The range runs from midnight on the 1st to 23:59:59 on the last day. For a February
            // in a leap year, DaysInMonth gives 29, so the loop below makes 29 day columns.
            DateTime l_start = new DateTime(d.Year, d.Month, 1);
            DateTime l_end = new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));
            // Both bounds are formatted with the current culture and passed as strings to the
            // lesson query.
            string StartDate = l_start.ToString() ;
            string EndDate = l_end.ToString("d") + " 23:59:59";
            DataTable dt = new DataTable();
            dt.Columns.Add("KeyID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("KeyName", System.Type.GetType("System.String"));
            BoundField bfKeyName = new BoundField();
            bfKeyName.DataField = "KeyName";
            // The header follows the same 0 / 1 / other split that Rows uses for classroom,
            // teacher and class keys.
            bfKeyName.HeaderText = SortType == 0 ? "教室名称" : (SortType == 1 ? "老师姓名" : "班级名称");
            bfKeyName.HtmlEncode = false;
            bfKeyName.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
            this.GridView1.Columns.Add(bfKeyName);
            for (int i = 0; i < l_end.Day; i++)
            {
                DateTime l_tmp = l_start.AddDays(i);
                dt.Columns.Add("d_" + l_tmp.ToString("yyyyMMdd"), System.Type.GetType("System.String"));
                BoundField bf = new BoundField();
                bf.DataField = "d_" + l_tmp.ToString("yyyyMMdd");
                bf.HeaderText = l_tmp.Day.ToString();
                bf.HtmlEncode = false;
                bf.HeaderStyle.Width = 25;
                bf.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                // Today's header turns blue, but the weekend check runs second, so a weekend today
                // gets the weekend color instead.
                if (l_tmp.Date == cDateTime.Now.Date)
                {
                    bf.HeaderStyle.ForeColor = System.Drawing.Color.Blue;
                }
                if (l_tmp.DayOfWeek == DayOfWeek.Saturday || l_tmp.DayOfWeek == DayOfWeek.Sunday)
                {
                    bf.HeaderStyle.ForeColor = swq.Tools.GetColor("#ff0000", 50);
                }
                this.GridView1.Columns.Add(bf);
            }
            // Only keys that appear in the returned lesson records get a row, kept in query order.
            List<Row> rows = Rows(StartDate, EndDate, SchoolID, SortType);
            // Next class number to hand out; it counts across all rows, not per row.
            int ClassIndex = 0;
            // One-based position of the row, used as the value of the checkbox in the name cell.
            int rowIndex = 1;
            foreach (Row row in rows)
            {
                DataRow dr = dt.NewRow();
                dr["KeyID"] = row.KeyID;
                // The name is HTML-encoded here because the column is bound with HtmlEncode off;
                // class rows (SortType 2) also show the KeyID in parentheses. The export keeps the
                // raw name without a checkbox.
                if (bind)
                    dr["KeyName"] = SortType == 2 ? "<input id=\"cbxName\" type=\"checkbox\" value=\"" + rowIndex + "\" />" + HttpUtility.HtmlEncode(row.KeyName) + "(" + row.KeyID + ")" : "<input id=\"cbxName\" type=\"checkbox\" value=\"" + rowIndex + "\" />" + HttpUtility.HtmlEncode(row.KeyName);
                else
                    dr["KeyName"] = row.KeyName;
                for (int i = 0; i < l_end.Day; i++)
                {
                    DateTime l_tmp = l_start.AddDays(i);
                    // A fresh ItemCollection per day reruns the overlap check among that day's
                    // lessons only. Cross is only ever set to true, so a flag set when the item
                    // entered row.Items stays set.
                    ItemCollection items = new ItemCollection();
                    foreach (Item item in row.Items)
                    {
                        if (item.StartDate.Date == l_tmp.Date)
                        {
                            items.Add(item);
                        }
                    }
                    StringBuilder sb = new StringBuilder();
                    foreach (Item item in items)
                    {
                        // The first sighting of a class assigns the next number and adds the class
                        // to the class list. The fourth distinct class, for example, gets 3 in
                        // classColors and ClassIndex 4 in dtClass. This must happen before
                        // GetCellHtml, which looks the class up in classColors.
                        if (!classColors.ContainsKey(item.ClassID))
                        {
                            classColors.Add(item.ClassID, ClassIndex);
                            DataRow _dr = dtClass.NewRow();
                            _dr["ClassIndex"] = ClassIndex + 1;
                            _dr["ClassID"] = item.ClassID;
                            _dr["ClassName"] = item.ClassName;
                            _dr["TeacherName"] = item.TeacherName;
                            dtClass.Rows.Add(_dr);
                            ClassIndex++;
                        }
                        // Each lesson is followed by <br>, so a cell with two lessons holds two
                        // entries each ending in a break, and a day without lessons stays an empty
                        // string.
                        sb.Append(GetCellHtml(item, colors, Server.UrlEncode(Request.Url.PathAndQuery), SortType, bind) + "<br>");
                    }
                    dr["d_" + l_start.AddDays(i).ToString("yyyyMMdd")] = sb.ToString();
                }
                dt.Rows.Add(dr);
                rowIndex++;
            }
            // Only the HTML variant is bound; the export works from the returned DataSet.
            if (bind)
            {
                this.GridView1.DataSource = dt;
                this.GridView1.DataBind();
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Renders one lesson. With bind true it returns a numbered badge whose title holds the
        /// details; with bind false it returns a plain text block that leaves out the field naming
        /// the row: teacher on teacher rows, class on class rows, classroom otherwise.
        /// </summary>
        private string GetCellHtml(Item item, List<Color> colors, string getUrl, int SortType,bool bind)
        {
            if (bind)
            {
                // &#13; breaks lines inside the title attribute. LessonType 0 shows the make-up
                // label, split by whether Place converts to 0; other types show the normal label.
                string ToolTip = string.Format("日期：{7}&#13;班号:{0}&#13;班名:{1}&#13;时段：{5}~{6}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{8}", 
                    item.ClassID, 
                    HttpUtility.HtmlEncode(item.ClassName),                     
                    HttpUtility.HtmlEncode(item.TeacherName), 
                    HttpUtility.HtmlEncode(item.ClassroomName), 
                    HttpUtility.HtmlEncode(item.Subject), 
                    item.StartDate.ToString("HH:mm"), 
                    item.EndDate.ToString("HH:mm"), 
                    item.StartDate.ToString("d") + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(item.StartDate.DayOfWeek),
                    item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");
                // The entry always exists here, because Bind registers the class before calling
                // this method.
                int ClassIndex = this.classColors[item.ClassID];
                // The label and CSS class use the one-based number, so class number 0 shows as 1
                // in mt_bg_1. The palette color goes into the mouseover and click handlers,
                // lesson_1.gif is the background when LeStateID is true, and Cross lessons get red
                // text. Placeholders 0 and 1 are filled with empty strings.
                return string.Format("<a title='{2}'>{0}<div class=\"mt_bg_{4}\" onmouseover=\"ClassName('mt_bg_{4}',1,'{3}');\" onmouseout=\"ClassName('mt_bg_{4}',0,'#ffffff'); \" onclick=\"OnClick('{4}','{3}')\" style='background-image:url({5});background-repeat: no-repeat;background-color:#ffffff;width:18px;height:18px; vertical-align:middle; line-height:18px; border: 1px solid #cccccc; text-align: center;margin-left:auto; margin-right:auto; {6}'>{4}</div></a>", "", "", ToolTip, swq.Tools.GetColor(colors, ClassIndex), ClassIndex + 1, item.LeStateID ? "../Images/lesson_1.gif" : "",item.Cross? "color:#DE1D1D":"");
            }
            else
            {
                // Text lines are separated by &#10; and start with ● when LeStateID is true or ○
                // otherwise; the export later passes each cell through ExportExcel.GetText.
                switch (SortType) {
                    case 1:
                        {
                            string ltime = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                            string _ToolTip = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;教室:{4}&#10;主题:{5}&#10;类型:{6}&#10;",
                                item.LeStateID ? "●" : "○",
                                ltime,
                                item.ClassID,
                                item.ClassName,                                
                                item.ClassroomName,
                                item.Subject,
                                item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");
                            return string.Format("{0}", _ToolTip);
                        }                            
                    case 2:
                        {
                            string ltime = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                            string _ToolTip = string.Format("{0}时段：{1}&#10;讲师:{2}&#10;教室:{3}&#10;主题:{4}&#10;类型:{5}&#10;",
                                item.LeStateID ? "●" : "○",
                                ltime,                                
                                item.TeacherName,
                                item.ClassroomName,
                                item.Subject,
                                item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");
                            return string.Format("{0}", _ToolTip);
                        }                            
                    case 0:
                    default:
                        {
                            string ltime = string.Format("{0}~{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                            string _ToolTip = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;讲师:{4}&#10;主题:{5}&#10;类型:{6}&#10;",
                                item.LeStateID ? "●" : "○",
                                ltime,
                                item.ClassID,
                                item.ClassName,                                
                                item.TeacherName,
                                item.Subject,
                                item.LessonType == 0 ? swq.Tools.GetInt(item.Place) == 0 ? "补课(本)" : "补课(他)" : "正常");
                            return string.Format("{0}", _ToolTip);
                        }                        
                }
            }            
        }

        /// <summary>
        /// List of lessons whose Add flags overlaps. The public GetEnumerator lets foreach iterate
        /// it without implementing IEnumerable.
        /// </summary>
        public class ItemCollection
        {
            List<Item> items = new List<Item>();

            public IEnumerator<Item> GetEnumerator()
            {
                foreach (Item item in items)
                    yield return item;
            }

            public Item this[int i]
            {
                get { return (items[i]); }
                set { items[i] = value; }
            }

            /// <summary>
            /// Before appending, compares the new item with each item already held and sets Cross
            /// on the new item only, stopping at the first overlap. Earlier items are never
            /// changed, so of two clashing lessons only the one added later is flagged. Touching
            /// ends do not clash: 9:00–10:00 then 10:00–11:00 fails all four tests, while
            /// 9:00–10:00 then 9:30–10:30 matches the first.
            /// </summary>
            public void Add(Item item)
            {
                foreach (Item itm in items)
                {
                    // The new start lies inside the existing lesson.
                    if (item.StartDate >= itm.StartDate && item.StartDate < itm.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    // The new end lies inside the existing lesson.
                    if (item.EndDate > itm.StartDate && item.EndDate <= itm.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    // The new lesson covers the existing one.
                    if (item.StartDate <= itm.StartDate && item.EndDate >= itm.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    // The new lesson lies within the existing one.
                    if (item.StartDate >= itm.StartDate && item.EndDate <= itm.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                }
                items.Add(item);
            }

            public int Count
            {
                get { return items.Count; }
            }
        }

        /// <summary>
        /// One lesson record as read by Rows; ItemCollection.Add sets Cross, and LeStateID is true
        /// when the record's LeStateID is nonzero.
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
            public string TeacherName;
            public int LessonType;
            /// <summary>
            /// Kept as the raw column object rather than cast, and converted with GetInt only where
            /// the lesson-type label is built.
            /// </summary>
            public object Place;            
        }

        /// <summary>
        /// One grid row: the key (a classroom, teacher or class) and all its lessons in the month.
        /// </summary>
        public class Row
        {
            private ItemCollection items = new ItemCollection();

            public ItemCollection Items
            {
                get { return this.items; }
            }

            public int KeyID = 0;
            public string KeyName = null;            
        }

        /// <summary>
        /// Takes the one-based ClassIndex stored in dtClass and reads palette entry ClassIndex-1,
        /// the same entry GetCellHtml used for that class, returning it as an HTML color string.
        /// </summary>
        public string GetClassColor(int ClassIndex)
        {
            return System.Drawing.ColorTranslator.ToHtml(swq.Tools.GetColor(this.colors,ClassIndex-1));
        }

        /// <summary>
        /// Passes the current school, date and sort type under SchoolID, DateAndTime and SortType,
        /// the keys Page_Load reads on a first load, with Mode left empty.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters Parameters = new UrlParameters();
            Parameters.Add("SchoolID", this.ddlSchool.SelectedValue);
            Parameters.Add("DateAndTime", this.tbxDateAndTime.Text);
            Parameters.Add("SortType", this.ddlSortType.SelectedValue);
            Parameters.Add("Mode", "");
            Parameters.Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths clamps the day, so the 31st moves to the last day of a shorter month. Bind
            // uses only the year and month, so the clamping does not change the grid.
            this.tbxDateAndTime.Text = (Convert.ToDateTime(this.tbxDateAndTime.Text).AddMonths(-1)).ToShortDateString();
            UrlParameters Parameters = new UrlParameters();
            Parameters.Add("SchoolID", this.ddlSchool.SelectedValue);
            Parameters.Add("DateAndTime", this.tbxDateAndTime.Text);
            Parameters.Add("SortType", this.ddlSortType.SelectedValue);
            Parameters.Add("Mode", "");
            Parameters.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same as btnUp_Click, but one month forward.
            this.tbxDateAndTime.Text = (Convert.ToDateTime(this.tbxDateAndTime.Text).AddMonths(1)).ToShortDateString();
            UrlParameters Parameters = new UrlParameters();
            Parameters.Add("SchoolID", this.ddlSchool.SelectedValue);
            Parameters.Add("DateAndTime", this.tbxDateAndTime.Text);
            Parameters.Add("SortType", this.ddlSortType.SelectedValue);
            Parameters.Add("Mode", "");
            Parameters.Go();
        }

        /// <summary>
        /// Groups the query result into Row objects, starting a new Row whenever the key differs
        /// from the previous record's. Records with the same key merge only when they are adjacent,
        /// and an empty result gives an empty list.
        /// </summary>
        private List<Row> Rows(string StartDate, string EndDate, int SchoolID, int sortType)
        {
            string Keytype = "";
            // Chooses the key column pair; sort type 1, for example, reads TeacherID and
            // TeacherName.
            switch (sortType)
            {
                case 0:
                    Keytype = "Classroom";
                    break;
                case 1:
                    Keytype = "Teacher";
                    break;
                case 2:
                    Keytype = "Class";
                    break;
            }
            List<Row> rows = new List<Row>();
            Row row = null;
            DataTable dt = db.LessonTime.GetLessonTimes(StartDate, EndDate, SchoolID, sortType);
            foreach (DataRow dr in dt.Rows)
            {
                if (row == null)
                {
                    Row row1 = new Row();
                    // Direct casts throw if a column holds DBNull; only Place is taken uncast.
                    row1.KeyID = (int)dr[Keytype + "ID"];
                    row1.KeyName = (string)dr[Keytype + "Name"];
                    Item item = new Item();
                    item.Subject = (string)dr["Subject"];
                    item.ClassID = (int)dr["ClassID"];
                    item.ClassName = (string)dr["ClassName"];
                    item.StartDate = (DateTime)dr["StartDate"];
                    item.EndDate = (DateTime)dr["EndDate"];
                    item.LessonTimeID = (int)dr["LessonTimeID"];
                    // Any nonzero LeStateID becomes true.
                    item.LeStateID = ((int)dr["LeStateID"] == 0 ? 0 : 1) == 1 ? true : false;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.TeacherName = (string)dr["TeacherName"];
                    item.LessonType = (int)dr["LessonType"];
                    item.Place = dr["Place"];
                    row1.Items.Add(item);
                    row = row1;
                }
                else
                {
                    // Same key as the current Row, so the lesson joins it.
                    if (row.KeyID == (int)dr[Keytype + "ID"])
                    {
                        Item item = new Item();
                        item.Subject = (string)dr["Subject"];
                        item.ClassID = (int)dr["ClassID"];
                        item.ClassName = (string)dr["ClassName"];
                        item.StartDate = (DateTime)dr["StartDate"];
                        item.EndDate = (DateTime)dr["EndDate"];
                        item.LessonTimeID = (int)dr["LessonTimeID"];
                        item.LeStateID = ((int)dr["LeStateID"] == 0 ? 0 : 1) == 1 ? true : false;
                        item.ClassroomName = (string)dr["ClassroomName"];
                        item.TeacherName = (string)dr["TeacherName"];
                        item.LessonType = (int)dr["LessonType"];
                        item.Place = dr["Place"];                        
                        row.Items.Add(item);
                    }
                    else
                    {
                        // The key changed, so the finished Row is stored and a new one is started
                        // with this record.
                        rows.Add(row);
                        Row row1 = new Row();
                        row1.KeyID = (int)dr[Keytype + "ID"];
                        row1.KeyName = (string)dr[Keytype + "Name"];
                        Item item = new Item();
                        item.Subject = (string)dr["Subject"];
                        item.ClassID = (int)dr["ClassID"];
                        item.ClassName = (string)dr["ClassName"];
                        item.StartDate = (DateTime)dr["StartDate"];
                        item.EndDate = (DateTime)dr["EndDate"];
                        item.LessonTimeID = (int)dr["LessonTimeID"];
                        item.LeStateID = ((int)dr["LeStateID"] == 0 ? 0 : 1) == 1 ? true : false;
                        item.ClassroomName = (string)dr["ClassroomName"];
                        item.TeacherName = (string)dr["TeacherName"];
                        item.LessonType = (int)dr["LessonType"];
                        item.Place = dr["Place"];                        
                        row1.Items.Add(item);
                        row = row1;
                    }
                }
            }
            // The last Row is never stored inside the loop, so it is added here; row stays null
            // when there were no records.
            if (row != null)
            {
                rows.Add(row);
            }
            return rows;
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        /// <summary>
        /// Rebuilds the month table as text and exports it; it cannot reuse the grid, because
        /// Page_Load builds that only when the request is not a postback.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // dtClass is null on this postback request and Bind writes to it, so it is recreated
            // first.
            dtClass = GetClassData();
            // bind false gives plain-text cells and raw key names, and leaves GridView1 unbound.
            DataSet ds = Bind(DateTime.Parse(this.tbxDateAndTime.Text), int.Parse(this.ddlSchool.SelectedValue), int.Parse(ddlSortType.SelectedValue), false);
            if (ds.Tables[0] != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    foreach (DataColumn dc in ds.Tables[0].Columns)
                    {
                        if (dc.ColumnName.StartsWith("d_"))
                        {
                            // Each day cell's text is replaced by the result of
                            // ExportExcel.GetText before the sheet is written.
                            dr[dc.ColumnName] = ExportExcel.GetText(dr[dc.ColumnName].ToString());
                        }
                    }
                }
            }
            // Renames columns for the sheet header: d_yyyyMMdd becomes yyyy-MM-dd, and KeyID and
            // KeyName get labels chosen by the same 0 / 1 / other split as the grid header.
            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (dc.ColumnName.StartsWith("d_"))
                {
                    string _ColumnName = dc.ColumnName.Replace("d_", "");
                    // Slices the eight digits left after removing d_ into year, month and day.
                    dc.ColumnName = string.Format("{0}-{1}-{2}", _ColumnName.Substring(0, 4), _ColumnName.Substring(4, 2), _ColumnName.Substring(6, 2));
                }
                else
                {
                    switch (dc.ColumnName)
                    {
                        case "KeyID":
                            {
                                int _SortType = int.Parse(this.ddlSortType.SelectedValue);
                                switch (_SortType)
                                {
                                    case 0:
                                        dc.ColumnName = "教室编号";
                                        break;
                                    case 1:
                                        dc.ColumnName = "老师工号";
                                        break;
                                    default:
                                        dc.ColumnName = "班号";
                                        break;
                                }
                                break;
                            }
                        case "KeyName":
                            {
                                int _SortType = int.Parse(this.ddlSortType.SelectedValue);
                                switch (_SortType)
                                {
                                    case 0:
                                        dc.ColumnName = "教室名称";
                                        break;
                                    case 1:
                                        dc.ColumnName = "老师姓名";
                                        break;
                                    default:
                                        dc.ColumnName = "班级名称";
                                        break;
                                }
                                break;
                            }
                    }                   
                }
            }
            ExportExcel.CreateExcel(ds, "LessonTable_Month.xls", new decimal(100), new decimal(60));
        }
    }
}
