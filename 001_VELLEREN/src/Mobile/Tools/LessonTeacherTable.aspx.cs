/*
 * Builds a weekly timetable of lessons per teacher for one school and week, shown in a grid or
 * exported to Excel. Rows reads lesson records for the date range and groups them into one Row per
 * teacher. Each lesson goes into an ItemCollection for the weekday it starts on.
 * ItemCollection.Add flags a lesson as overlapping when it clashes with an earlier one on that
 * day. Bind works out the seven dates, flattens each Row into a DataTable with one text column per
 * weekday, and builds the grid columns in the chosen week order. The week order comes from
 * ddlWeekStart and is kept in a cookie.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Tools
{
    /// <summary>
    /// 课程教师
    /// </summary>
    public class LessonTeacherTable : m.autoUserInfo
    {
        // 控件声明
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxDateAndTime;
        protected DropDownList ddlTeacher;
        protected SimpleCode SimpleCode1;
        protected Button btnShow;
        protected Button btnUp;
        protected Button btnDown;
        protected Button btnExportExcel;
        protected DropDownList ddlWeekStart;
        protected GridView GridView1;

        /// <summary>
        /// 创建项数据集合
        /// </summary>
        public class Item
        {
            /// <summary>
            /// 开始时间
            /// </summary>
            public DateTime StartDate;
            /// <summary>
            /// 结束时间
            /// </summary>
            public DateTime EndDate;
            /// <summary>
            /// 班级ID
            /// </summary>
            public int ClassID;
            /// <summary>
            /// 课程主题
            /// </summary>
            public string Subject;
            /// <summary>
            /// 班级名
            /// </summary>
            public string ClassName;
            /// <summary>
            /// 班级课时ID
            /// </summary>
            public int LessonDegreeID;
            /// <summary>
            /// 是否冲突
            /// </summary>
            public bool Cross;
            /// <summary>
            /// 是否上课
            /// </summary>
            public bool LeStateID;
            /// <summary>
            /// 教室名
            /// </summary>
            public string ClassroomName;
            /// <summary>
            /// 教师名
            /// </summary>
            public string TeacherName;
        }

        /// <summary>
        /// 项的集合
        /// </summary>
        public class ItemCollection
        {
            /// <summary>
            /// 获取枚举器
            /// </summary>
            /// <returns></returns>
            public IEnumerator<Item> GetEnumerator()
            {
                // Enumerates in insertion order, which is the order Rows received the records from
                // the query.
                foreach (Item item in items)
                {
                    yield return item;
                }
            }

            /// <summary>
            /// 添加一项
            /// </summary>
            /// <param name="item"></param>
            public void Add(Item item)
            {
                // Checks the new item against every item already stored. Only the new item is
                // flagged; an earlier item it clashes with keeps Cross false. Example: 09:00-10:00
                // is added, then 09:30-11:00 is added; 09:30 is at or after 09:00 and before
                // 10:00, so the second item is marked. Back-to-back lessons such as 09:00-10:00
                // and 10:00-11:00 match none of the tests, because the bounds are exclusive at the
                // touching edge.
                foreach (Item tmpItem in items)
                {
                    // The new lesson starts inside an existing one.
                    if (item.StartDate >= tmpItem.StartDate && item.StartDate < tmpItem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.EndDate > tmpItem.StartDate && item.EndDate <= tmpItem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.StartDate <= tmpItem.StartDate && item.EndDate >= tmpItem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                    else if (item.StartDate >= tmpItem.StartDate && item.EndDate <= tmpItem.EndDate)
                    {
                        item.Cross = true;
                        break;
                    }
                }

                // The item is stored whether or not it clashes, so overlapping lessons are still
                // displayed.
                items.Add(item);
            }

            /// <summary>
            ///  记录数
            /// </summary>
            public int Count
            {
                get { return items.Count; }
            }

            /// <summary>
            /// 创建项数据集合
            /// </summary>
            private List<Item> items = new List<Item>();

            /// <summary>
            /// 索引器
            /// </summary>
            /// <param name="i"></param>
            /// <returns></returns>
            public Item this[int i]
            {
                get { return items[i]; }
                set { items[i] = value; }
            }
        }

        /// <summary>
        /// 创建行数据集合的数据集合
        /// </summary>
        public class Row
        {
            /// <summary>
            /// 教师ID
            /// </summary>
            public int TeacherID = 0;
            /// <summary>
            /// 教师名
            /// </summary>
            public string TeacherName = null;
            /// <summary>
            /// 周日课程集合
            /// </summary>
            public ItemCollection SundayItems
            {
                // Each weekday collection is created once with the Row and only exposed read-only,
                // so callers add to it but never replace it.
                get { return this.sundayItems; }
            }
            /// <summary>
            /// 创建周日课程集合数据集合
            /// </summary>
            private ItemCollection sundayItems = new ItemCollection();
            /// <summary>
            /// 周一课程集合
            /// </summary>
            public ItemCollection MondayItems
            {
                get { return this.mondayItems; }
            }
            /// <summary>
            /// 创建周一课程集合数据集合
            /// </summary>
            private ItemCollection mondayItems = new ItemCollection();
            /// <summary>
            /// 周二课程集合
            /// </summary>
            public ItemCollection TuesdayItems
            {
                get { return this.tuesdayItems; }
            }
            /// <summary>
            /// 创建周二课程集合数据集合
            /// </summary>
            private ItemCollection tuesdayItems = new ItemCollection();
            /// <summary>
            /// 周三课程集合
            /// </summary>
            public ItemCollection WednesdayItems
            {
                get { return this.wednesdayItems; }
            }
            /// <summary>
            /// 创建周三课程集合数据集合
            /// </summary>
            private ItemCollection wednesdayItems = new ItemCollection();
            /// <summary>
            /// 周四课程集合
            /// </summary>
            public ItemCollection ThursdayItems
            {
                get { return this.thursdayItems; }
            }
            /// <summary>
            /// 创建周四课程集合数据集合
            /// </summary>
            private ItemCollection thursdayItems = new ItemCollection();
            /// <summary>
            /// 周五课程集合
            /// </summary>
            public ItemCollection FridayItems
            {
                get { return this.fridayItems; }
            }
            /// <summary>
            /// 创建周五课程集合数据集合
            /// </summary>
            private ItemCollection fridayItems = new ItemCollection();
            /// <summary>
            /// 周六课程集合
            /// </summary>
            public ItemCollection SaturdayItems
            {
                get { return this.saturdayItems; }
            }
            /// <summary>
            /// 创建周六课程集合数据集合
            /// </summary>
            private ItemCollection saturdayItems = new ItemCollection();
        }

        /// <summary>
        /// 日期集合
        /// </summary>
        ArrayList al = new ArrayList();

        #region  Page_Load 页面加载
        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission checks run before anything else on every request, postbacks included.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_课程总表);

            // The date box is enabled on each request. The onfocus handler attached below opens
            // the calendar script registered by wpCalendar.
            tbxDateAndTime.Enabled = true;
            swq.JScript.wpCalendar();

            // Lists, selections and the first binding happen only on the initial GET. The week
            // buttons redirect back here with query values, so they also land in this branch.
            if (!IsPostBack)
            {
                #region 绑定列表
                // Both lists go through swq.Cache.Fill. The school list is given an "all schools"
                // entry and the teacher list a blank entry.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlTeacher.DataBind();
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                #endregion

                #region 设置选项
                if ((Request.QueryString["SchoolID"] != null))
                {
                    if (ddlSchool.Enabled)
                    {
                        // URL传过来的校区优先于cookie
                        ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                    }
                }
                // Without a DateAndTime parameter the week containing today is shown.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }
                if (Request.QueryString["TeacherID"] != null)
                {
                    swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                }
                else
                {
                    // Without a TeacherID parameter the list item with value 0 is selected.
                    swq.Web.Selected(ddlTeacher, 0);
                }
                // The saved week-start choice must be restored before Bind, because Bind reads
                // ddlWeekStart to lay out the week.
                if (Request.Cookies["Week_Start"] != null)
                {
                    //星期开始
                    swq.Web.Selected(ddlWeekStart, Request.Cookies["Week_Start"].Value);
                }
                #endregion

                //绑定课程表
                Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true, int.Parse(ddlTeacher.SelectedValue));
            }
        }
        #endregion

        #region  Bind 执行数据绑定
        /// <summary>
        /// Returns the built table inside a DataSet. When bind is true, the table is also bound to
        /// GridView1 and cells hold HTML. When bind is false, nothing is bound and cells hold plain
        /// text for export.
        /// </summary>
        private DataSet Bind(DateTime d, int SchoolID, bool bind, int TeacherID)
        {
            DateTime monday;

            //转换日期
            switch (d.DayOfWeek.ToString("d"))
            {
                case "1": monday = d.AddDays(-1); break;
                case "2": monday = d.AddDays(-2); break;
                case "3": monday = d.AddDays(-3); break;
                case "4": monday = d.AddDays(-4); break;
                case "5": monday = d.AddDays(-5); break;
                case "6": monday = d.AddDays(-6); break;
                default: monday = d; break;
            }

            //从星期一开始（周日是它所结束的那一周的最后一天）
            int WeekStart = int.Parse(ddlWeekStart.SelectedValue);
            // In Monday-first mode the week runs from Monday to Sunday. For a Sunday date, the
            // week is moved back 7 days and then forward 1 day. Example: for Sunday the 10th, the
            // 10th becomes the 3rd and then Monday the 4th, so the range is the 4th to the 10th.
            // For a Wednesday the 13th, the Sunday the 10th becomes Monday the 11th.
            if (WeekStart == 2)
            {
                if (d.DayOfWeek == DayOfWeek.Sunday) monday = monday.AddDays(-7);
                monday = monday.AddDays(1);
            }

            //得到一周从星期日开始的7天时间
            for (int i = 0; i < 7; i++)
            {
                al.Add(monday.AddDays(i).ToString("d"));
            }
            string StartDate = al[0].ToString();
            // The time is appended so that lessons on the last day up to 23:59:59 fall inside the
            // range.
            string EndDate = al[6].ToString() + " 23:59:59";
            
            //创建临时数据行
            DataTable dtt = new DataTable();
            dtt.Columns.Add("TeacherID", System.Type.GetType("System.Int32"));
            dtt.Columns.Add("TeacherName", System.Type.GetType("System.String"));

            // The Sunday column is placed first or last so that the table's column order matches
            // the order of the week. The exported file keeps that order.
            if (WeekStart != 2)
            {
                dtt.Columns.Add("Sunday", System.Type.GetType("System.String"));
            }

            dtt.Columns.Add("Monday", System.Type.GetType("System.String"));
            dtt.Columns.Add("Tuesday", System.Type.GetType("System.String"));
            dtt.Columns.Add("Wednesday", System.Type.GetType("System.String"));
            dtt.Columns.Add("Thursday", System.Type.GetType("System.String"));
            dtt.Columns.Add("Friday", System.Type.GetType("System.String"));
            dtt.Columns.Add("Saturday", System.Type.GetType("System.String"));

            if (WeekStart == 2)
            {
                dtt.Columns.Add("Sunday", System.Type.GetType("System.String"));
            }

            // Each Row becomes one table row. Every lesson in a weekday collection is appended to
            // that day's cell.
            List<Row> rows = Rows(StartDate, EndDate, SchoolID, TeacherID);
            //把课程表数据显示到网页上
            foreach (Row row in rows)
            {
                DataRow dr = dtt.NewRow();
                dr["TeacherID"] = row.TeacherID;
                dr["TeacherName"] = row.TeacherName;
                foreach (Item item in row.SundayItems)
                {
                    // A new cell starts as DBNull. The first lesson is written without a
                    // separator, and each later lesson is preceded by "<br>". Concatenating DBNull
                    // adds an empty string.
                    dr["Sunday"] = dr["Sunday"] + (dr["Sunday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.MondayItems)
                {
                    dr["Monday"] = dr["Monday"] + (dr["Monday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.TuesdayItems)
                {
                    dr["Tuesday"] = dr["Tuesday"] + (dr["Tuesday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.WednesdayItems)
                {
                    dr["Wednesday"] = dr["Wednesday"] + (dr["Wednesday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.ThursdayItems)
                {
                    dr["Thursday"] = dr["Thursday"] + (dr["Thursday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.FridayItems)
                {
                    dr["Friday"] = dr["Friday"] + (dr["Friday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                foreach (Item item in row.SaturdayItems)
                {
                    dr["Saturday"] = dr["Saturday"] + (dr["Saturday"] == System.Convert.DBNull ? "" : "<br>")
                            + GetCellHtml(item, Server.UrlEncode(Request.Url.PathAndQuery), bind);
                }
                dtt.Rows.Add(dr);

            }

            // The columns are rebuilt in code on every call, so the markup does not define the day
            // columns.
            GridView1.Columns.Clear();
            BoundField bf = new BoundField();
            bf.HeaderText = "老师";
            bf.DataField = "TeacherName";
            GridView1.Columns.Add(bf);
            for (int i = 0; i < al.Count; i++)
            {
                BoundField bf2 = new BoundField();
                // HTML encoding is turned off because both the cell text from GetCellHtml and the
                // highlighted header contain markup.
                bf2.HtmlEncode = false;
                DateTime day = DateTime.Parse(al[i].ToString());
                bf2.HeaderText = GetWeekName(i, WeekStart)+string.Format("({0})",DateTime.Parse(day.ToString()).ToString("MM-dd"));
                // GetWeekName and GetWeekEName get the same index and mode, so each header matches
                // its data column. Those two methods treat mode 1 as Sunday-first and any other
                // value as Monday-first, while Bind itself tests for 2.
                bf2.DataField = GetWeekEName(i, WeekStart);
                // The column for today's date gets a blue header.
                if (day.Date == cDateTime.Now.Date)
                {
                    //当前日期
                    bf2.HeaderText = string.Format("<span style='color:blue'>{0}</span>", bf2.HeaderText);
                }
                GridView1.Columns.Add(bf2);
            }

            if (bind)
            {
                GridView1.DataSource = dtt;
                GridView1.DataBind();
            }

            // The table is wrapped in a new DataSet so that the export can rename columns and pass
            // it to ExportExcel.CreateExcel.
            DataSet ds = new DataSet();
            ds.Tables.Add(dtt);
            return ds;
        }
        #endregion

        #region  获得星期
        /// <summary>
        /// 获得星期
        /// </summary>
        /// <param name="num">该数值以0开始到7</param>
        /// <param name="weekMode">2表示星期从周一到周日,其他表示星期从周日开始到周六</param>
        /// <returns>指定参数的星期中文字符。如2,返回 星期二</returns>
        private string GetWeekName(int num,int weekMode)
        {
            // Maps a 0-based column index to a short Chinese day name in the order of the chosen
            // mode. Any index outside 0-6 gives Sunday.
            if (weekMode==1)
            {
                switch (num)
                {
                    case 0:
                        { return "周日"; }
                    case 1:
                        { return "周一"; }
                    case 2:
                        { return "周二"; }
                    case 3:
                        { return "周三"; }
                    case 4:
                        { return "周四"; }
                    case 5:
                        { return "周五"; }
                    case 6:
                        { return "周六"; }
                    default:
                        { return "周日"; }
                }
            }
            else
            {
                switch (num)
                {
                    case 0:
                        { return "周一"; }
                    case 1:
                        { return "周二"; }
                    case 2:
                        { return "周三"; }
                    case 3:
                        { return "周四"; }
                    case 4:
                        { return "周五"; }
                    case 5:
                        { return "周六"; }
                    case 6:
                        { return "周日"; }
                    default:
                        { return "周日"; }
                }
            }

        }
        #endregion

        #region  获得字段名
        /// <summary>
        /// 获得字段名
        /// </summary>
        /// <param name="num">该数值以0开始到7</param>
        /// <param name="weekMode">2表示开始从周一到周日,其他表示开始于周日到周六</param>
        /// <returns>对应上面效果的英文字符</returns>
        private string GetWeekEName(int num, int weekMode)
        {
            // Gives the DataTable column name for the same index and mode as GetWeekName. Bind
            // relies on the two methods staying in step.
            if (weekMode == 1)
            {

                switch (num)
                {
                    case 0:
                        { return "Sunday"; }
                    case 1:
                        { return "Monday"; }
                    case 2:
                        { return "Tuesday"; }
                    case 3:
                        { return "Wednesday"; }
                    case 4:
                        { return "Thursday"; }
                    case 5:
                        { return "Friday"; }
                    case 6:
                        { return "Saturday"; }
                    default:
                        { return "Sunday"; }
                }
            }
            else
            {
                switch (num)
                {
                    case 0:
                        { return "Monday"; }
                    case 1:
                        { return "Tuesday"; }
                    case 2:
                        { return "Wednesday"; }
                    case 3:
                        { return "Thursday"; }
                    case 4:
                        { return "Friday"; }
                    case 5:
                        { return "Saturday"; }
                    case 6:
                        { return "Sunday"; }
                    default:
                        { return "Sunday"; }
                }
            }
        }
        #endregion

        #region  获取正文html
        /// <summary>
        /// getUrl is the current path and query, URL-encoded by the caller.
        /// </summary>
        private string GetCellHtml(Item item, string getUrl, bool bind)
        {
            // In grid mode the cell shows a status icon, then a bold time range, then the class
            // name. A tooltip lists the class number, class name, teacher, classroom and subject,
            // separated by &#13; line breaks.
            if (bind)
            {
                string tooltip = string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}",
                                                item.ClassID, Server.HtmlEncode(item.ClassName), Server.HtmlEncode(item.TeacherName), Server.HtmlEncode(item.ClassroomName), Server.HtmlEncode(item.Subject));
                // The icon file is lesson_1.gif for a held lesson and lesson_0.gif otherwise,
                // resolved through accTheme. The alt text says which state it is.
                string icon = string.Format("<img src='{0}' alt='{1}'>",
                                                string.Format(this.accTheme("lesson_{0}.gif"), item.LeStateID ? "1" : "0"),
                                                item.LeStateID ? Rs.Items.已上课 : Rs.Items.未上课);
                // A lesson flagged as overlapping by ItemCollection.Add has its time and class
                // name shown in red.
                string time = string.Format("<b style='{2}'>{0}-{1}</b>",
                                                item.StartDate.ToString("HH:mm"),
                                                item.EndDate.ToString("HH:mm"),
                                                 item.Cross ? "color:red" : "");
                string className = string.Format("<span style='font-size:12px;{2}' title='{1}'>{0}</span>",
                                                Server.HtmlEncode(item.ClassName), tooltip, item.Cross ? "color:red" : "");
                string url = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonDegreeID={1}&pageindex=2&action=attend&GetUrl={2}",
                                item.ClassID, item.LessonDegreeID, getUrl);
                string cell = string.Format("{0}<a href='{1}' title='{2}'>{3} {4}</a>", icon, "#", tooltip, time, className);

                return cell;
            }
            else
            {
                // In export mode the cell is plain text. It starts with ● for a held lesson or ○
                // otherwise, and each field ends with &#10;. Bind joins lessons with "<br>", and
                // the export later passes each cell through ExportExcel.GetText.
                string time = string.Format("{0}-{1}", item.StartDate.ToString("HH:mm"), item.EndDate.ToString("HH:mm"));
                string cell = string.Format("{0}时段：{1}&#10;班级:{2},{3}&#10;教室:{4}&#10;主题:{5}&#10;",
                        item.LeStateID ? "●" : "○",
                        time,
                        item.ClassID,
                        item.ClassName,
                        item.ClassroomName,
                        item.Subject);
                return string.Format("{0}", cell);
            }
        }
        #endregion

        #region  GetWeekName 获取该星期的课程对象
        /// <summary>
        /// Picks the weekday collection by the lesson's start date. A lesson running past midnight
        /// is therefore listed only on the day it starts.
        /// </summary>
        public ItemCollection GetWeekName(DateTime date, Row row)
        {
            int WeekIndex = int.Parse(date.DayOfWeek.ToString("d"));
            switch (WeekIndex)
            {
                case 0: return row.SundayItems;
                case 1: return row.MondayItems;
                case 2: return row.TuesdayItems;
                case 3: return row.WednesdayItems;
                case 4: return row.ThursdayItems;
                case 5: return row.FridayItems;
                case 6: return row.SaturdayItems;
                default: return row.SundayItems;
            }
        }
        #endregion

        #region  btnShow_Click 显示按钮声明
        /// <summary>
        /// None of the buttons bind directly; they redirect with SchoolID, DateAndTime and
        /// TeacherID in the query string. Page_Load then rebuilds the page from those values on a
        /// fresh request.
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
        #endregion

        #region  btnUp_Click 上周按钮声明
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Moves the date back one week before the redirect. The date box must hold a parsable
            // date, or Convert.ToDateTime throws.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(-7).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("TeacherID", ddlTeacher.SelectedValue);
            p.Add("Mode", "");
            p.Go();
        }
        #endregion

        #region  btnDown_Click 下周按钮声明
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Moves the date forward one week before the redirect.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddDays(7).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("TeacherID", ddlTeacher.SelectedValue);
            p.Add("Mode", "");
            p.Go();
        }
        #endregion

        #region  Rows 获得行的集合
        /// <summary>
        /// Groups consecutive records with the same TeacherID into one Row. Records for one teacher
        /// must be contiguous in the query result; otherwise that teacher appears in more than one
        /// row. An empty result gives an empty list.
        /// </summary>
        private List<Row> Rows(string StartDate, string EndDate, int SchoolID, int TeacherID)
        {
            List<Row> rows = new List<Row>();
            Row tmpRow = null;
            // The query gets the date range as strings, plus the school and teacher filters.
            DataTable dt = db.LessonTime.GetLessonTime(StartDate, EndDate, SchoolID, TeacherID);
            foreach (DataRow dr in dt.Rows)
            {
                // The first record starts the first Row. A DBNull in any column cast below makes
                // the cast throw.
                if (tmpRow == null)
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
                    item.LessonDegreeID = (int)dr["LessonTimeID"];
                    // LeStateID becomes true for any non-zero value.
                    item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                    item.ClassroomName = (string)dr["ClassroomName"];
                    item.TeacherName = (string)dr["TeacherName"];
                    ItemCollection wdnItems = GetWeekName((DateTime)dr["StartDate"], row);
                    wdnItems.Add(item);
                    tmpRow = row;
                }
                else
                {
                    // Same teacher as the current Row: the lesson is added to that Row's weekday
                    // collection.
                    if (tmpRow.TeacherID == (int)dr["TeacherID"])
                    {
                        Item item = new Item();
                        item.Subject = (string)dr["Subject"];
                        item.ClassID = (int)dr["ClassID"];
                        item.ClassName = (string)dr["ClassName"];
                        item.StartDate = (DateTime)dr["StartDate"];
                        item.EndDate = (DateTime)dr["EndDate"];
                        item.LessonDegreeID = (int)dr["LessonTimeID"];
                        item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                        item.ClassroomName = (string)dr["ClassroomName"];
                        item.TeacherName = (string)dr["TeacherName"];
                        ItemCollection wdnItems = GetWeekName((DateTime)dr["StartDate"], tmpRow);
                        wdnItems.Add(item);
                    }
                    else
                    {
                        // A new teacher ID closes the current Row and starts a new one with this
                        // record.
                        rows.Add(tmpRow);
                        Row row = new Row();
                        row.TeacherID = (int)dr["TeacherID"];
                        row.TeacherName = (string)dr["TeacherName"];
                        Item item = new Item();
                        item.Subject = (string)dr["Subject"];
                        item.ClassID = (int)dr["ClassID"];
                        item.ClassName = (string)dr["ClassName"];
                        item.StartDate = (DateTime)dr["StartDate"];
                        item.EndDate = (DateTime)dr["EndDate"];
                        item.LessonDegreeID = (int)dr["LessonTimeID"];
                        item.LeStateID = (int)dr["LeStateID"] == 0 ? false : true;
                        item.ClassroomName = (string)dr["ClassroomName"];
                        item.TeacherName = (string)dr["TeacherName"];
                        ItemCollection wdnItems = GetWeekName((DateTime)dr["StartDate"], row);
                        wdnItems.Add(item);
                        tmpRow = row;
                    }
                }
            }
            // The last open Row is added after the loop, because only a change of teacher adds a
            // row inside it.
            if (tmpRow != null)
            {
                rows.Add(tmpRow);
            }
            return rows;
        }
        #endregion

        #region  GridView1_RowDataBound 数据绑定
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the hover script. The row's class is saved in a page-wide script
            // variable on mouseover and restored on mouseout.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //表格样式2
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
        #endregion

        #region  btnExportExcel_Click 导出Excel
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Rebuilds the same week with bind false, so the grid is not rebound and the cells
            // hold export text.
            DataSet ds = Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), false, int.Parse(ddlTeacher.SelectedValue));
            if (ds.Tables[0] != null)
            {
                //清除所有HTML
                foreach (DataRow dr in ds.Tables[0].Rows)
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
            // Columns are looked up by their English names, so renaming works in either week
            // order. Only the headers change, not the column order.
            ds.Tables[0].Columns["TeacherID"].ColumnName = "教师工号";
            ds.Tables[0].Columns["TeacherName"].ColumnName = "教师姓名";
            ds.Tables[0].Columns["Sunday"].ColumnName = "周日";
            ds.Tables[0].Columns["Monday"].ColumnName = "周一";
            ds.Tables[0].Columns["Tuesday"].ColumnName = "周二";
            ds.Tables[0].Columns["Wednesday"].ColumnName = "周三";
            ds.Tables[0].Columns["Thursday"].ColumnName = "周四";
            ds.Tables[0].Columns["Friday"].ColumnName = "周五";
            ds.Tables[0].Columns["Saturday"].ColumnName = "周六";
            ExportExcel.CreateExcel(ds, "LessonTeacherTable.xls", 100, 60);
        }
        #endregion

        #region  ddlWeekStart_SelectedIndexChanged
        protected void ddlWeekStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cookie expires at DateTime.MaxValue, so the choice is kept across sessions and
            // restored by Page_Load.
            Response.Cookies["Week_Start"].Value = ddlWeekStart.SelectedValue;
            Response.Cookies["Week_Start"].Expires = DateTime.MaxValue;
            // Page_Load does not bind on postback, so the grid is rebuilt here with the current
            // controls.
            Bind(DateTime.Parse(tbxDateAndTime.Text), int.Parse(ddlSchool.SelectedValue), true,int.Parse(ddlTeacher.SelectedValue));
        }
        #endregion
    }
}
