/*
 * Builds a month-by-day attendance grid for one campus, with one row per employee and one column
 * per day holding that day's punch times. On first load only, Page_Load fills the campus list and
 * date box from the query string or defaults and then calls Bind with the chosen date. Bind works
 * out the month's first and last day, adds a GridView column per day, gets timecard records
 * grouped by UserID from Rows, and renders each record through GetCellHtml and GetTime. The show
 * and month buttons never rebind; they pass school, date and an empty Mode to UrlParameters.Go,
 * and the grid is built only in the non-postback branch.
 */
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
using VELLEREN;
using static VELLEREN.swq;
using System.Collections.Generic;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Personnel
{
    public class UserSignIn : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.HyperLink hlkManage;
        protected System.Web.UI.WebControls.GridView GridView1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The permission checks run on every request, postbacks included, before any control
            // is filled.
            this.CallPurviewGroup(PurviewGroup.人事管理权限);

            this.CallPurview(Purviews.人事_人事_员工考勤);

            tbxDateAndTime.Enabled = true;

            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

                if (Request.QueryString["SchoolID"] != null)
                {
                    // A SchoolID from the query string is applied only when the list is enabled;
                    // otherwise the bound default selection stays.
                    if (ddlSchool.Enabled)
                    {
                        ddlSchool.SelectedValue = Request.QueryString["SchoolID"];
                    }
                }

                // A date passed in the query string wins; otherwise today's date is written in
                // short date format "d", which DateTime.Parse below reads back under the same
                // culture.
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString("d");
                }

                // A DateAndTime query value that cannot be parsed makes DateTime.Parse throw here.
                Bind(DateTime.Parse(tbxDateAndTime.Text));

            }

        }

        //员工编号  员工姓名 [日期1] [日期2] [日期3]
        private void Bind(DateTime d)
        {

            // Only the year and month of d are used: any day in a 29-day February gives begin on
            // day 1 and end on day 29, so 29 day columns.
            DateTime begin = new DateTime(d.Year, d.Month, 1);
            DateTime end = new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));

            string StartDate = begin.ToString();
            // StartDate is midnight of day 1; EndDate is pushed to 23:59:59 so records stamped any
            // time on the last day still fall in the range.
            string EndDate = end.ToString("d") + " 23:59:59";

            DataTable dt = new DataTable();
            dt.Columns.Add("KeyID", Type.GetType("System.Int32"));
            dt.Columns.Add("KeyName", Type.GetType("System.String"));

            BoundField bf2 = new BoundField();
            bf2.DataField = "KeyName";
            bf2.HeaderText = "姓名";
            // Encoding is off because KeyName carries checkbox markup; the employee name itself is
            // encoded when the row is filled.
            bf2.HtmlEncode = false;
            bf2.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
            GridView1.Columns.Add(bf2);

            // One pass per day of the month; the key "d_" plus yyyyMMdd links the DataTable
            // column, the BoundField and the cell written further down.
            for (int i = 0; i < end.Day; i++)
            {
                DateTime dd = begin.AddDays(i);

                dt.Columns.Add("d_" + dd.ToString("yyyyMMdd"), Type.GetType("System.String"));
                BoundField bf = new BoundField();
                bf.DataField = "d_" + dd.ToString("yyyyMMdd");
                bf.HeaderText = dd.Day.ToString();
                bf.HtmlEncode = false;
                bf.HeaderStyle.Width = 30;
                bf.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;

                if (dd.Date == cDateTime.Now.Date)
                {
                    bf.HeaderStyle.ForeColor = Color.Blue;
                }
                // This test comes after the today test, so when today falls on a weekend the
                // weekend colour replaces the blue.
                if (dd.DayOfWeek == DayOfWeek.Saturday || dd.DayOfWeek == DayOfWeek.Sunday)
                {
                    bf.HeaderStyle.ForeColor = swq.Tools.GetColor("#ff0000", 50);
                }

                GridView1.Columns.Add(bf);

            }

            // Each Row holds one employee's records in the order Rows received them.
            List<Row> rows = Rows(StartDate, EndDate);
            // c numbers the grid rows from 1 and becomes each checkbox's value.
            int c = 1;
            foreach (Row row in rows)
            {
                DataRow t = dt.NewRow();
                t["KeyID"] = row.KeyID;
                // Every checkbox gets the same id, so only the value tells rows apart; the name is
                // HTML-encoded and the UserID is shown in brackets.
                t["KeyName"] = "<input id=\"cbxName\" type=\"checkbox\" value=\"" + c.ToString() + "\" />" + HttpUtility.HtmlEncode(row.KeyName) + "(" + row.KeyID + ")";

                for (int i = 0; i < end.Day; i++)
                {
                    DateTime dd = begin.AddDays(i);
                    ItemCollection ics = new ItemCollection();
                    // Each day scans all of the employee's records, and several records on one
                    // date are each appended, so they stack in one cell.
                    foreach (Item item in row.Items)
                    {
                        //判断单元格是否一致
                        if (item.DateAndTime.Date == dd.Date)
                        {
                            ics.Add(item);
                        }
                    }
                    StringBuilder sb = new StringBuilder();
                    foreach (Item ii in ics)
                    {
                        sb.AppendLine(GetCellHtml(ii, colors, Server.UrlEncode(Request.Url.PathAndQuery)));
                    }


                    t["d_" + begin.AddDays(i).ToString("yyyyMMdd")] = sb.ToString();
                }

                dt.Rows.Add(t);
                c++; // 每行序号
            }


            GridView1.DataSource = dt;

            GridView1.DataBind();

        }

        /// <summary>
        /// 返回每格如下样式：
        /// [上午上班-上班签退][下午上班-下班签退][小夜上班-下班签退]
        /// </summary>
        private string GetCellHtml(Item item, List<Color> colors, string getUrl)
        {
            // Each record becomes three divs, with classes am, pm and night, each showing a start
            // time above an end time.
            return string.Format("<div class='am'>{0}<br />{1}</div><div class='pm'>{2}<br />{3}</div><div class='night'>{4}<br />{5}</div>",
                GetTime(item.AMStart), GetTime(item.AMEnd), GetTime(item.PMStart), GetTime(item.PMEnd), GetTime(item.NightStart), GetTime(item.NightEnd));
        }

        /// <summary>
        /// The punch fields hold raw DataRow values, so a missing punch (DBNull) is not a DateTime
        /// and renders as a single space instead of HH:mm.
        /// </summary>
        private string GetTime(object time)
        {
            if (time is DateTime)
            {
                return ((DateTime)time).ToString("HH:mm");
            }
            return " ";
        }

        /// <summary>
        /// ClassIndex is treated as 1-based and shifted down by one before indexing colors.
        /// </summary>
        public string GetClassColor(int ClassIndex)
        {
            return System.Drawing.ColorTranslator.ToHtml(swq.Tools.GetColor(colors, ClassIndex - 1));
        }

        //多个班的班级 班级和颜色一一对应
        Dictionary<int, int> classColors = new Dictionary<int, int>();
        /// <summary>
        /// Filled once per page instance from swq.Tools.GetColor().
        /// </summary>
        List<Color> colors = swq.Tools.GetColor();

        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("Mode", "");
            p.Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Steps back one month; AddMonths clamps the day (the 31st going into a 30-day month
            // becomes the 30th), which does not matter since Bind uses only year and month.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("Mode", "");
            p.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Steps forward one month with the same clamping before the date is handed on.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("Mode", "");
            p.Go();
        }

        /// <summary>
        /// One timecard record; the six punch fields are object so that DBNull from the database is
        /// kept as is and GetTime can tell it apart.
        /// </summary>
        public class Item
        {
            public int TimecardID;
            public DateTime DateAndTime;
            public object AMStart;
            public object AMEnd;
            public object PMStart;
            public object PMEnd;
            public object NightStart;
            public object NightEnd;
            public int UserID;
            public string TrueName;
        }

        /// <summary>
        /// A thin wrapper over a List; GetEnumerator is what lets foreach walk it.
        /// </summary>
        public class ItemCollection
        {
            private List<Item> items = new List<Item>();
            public System.Collections.Generic.IEnumerator<Item> GetEnumerator()
            {
                foreach (Item item in items)
                {
                    yield return item;
                }
            }

            public Item this[int i]
            {
                get { return this.items[i]; }
                set { this.items[i] = value; }
            }

            public void Add(Item item)
            {
                this.items.Add(item);
            }

            public int Count
            {
                get { return this.items.Count; }
            }
        }

        /// <summary>
        /// One grid row: KeyID is the UserID and KeyName the TrueName of the employee.
        /// </summary>
        public class Row
        {
            private ItemCollection items = new ItemCollection();

            public ItemCollection Items
            {
                get { return items; }
            }

            public int KeyID = 0;
            public string KeyName = null;
        }

        /// <summary>
        /// Groups records by UserID only while they are adjacent in the order GetTimecards returns
        /// them: UserIDs 5, 5, 7, 5 give three rows, 5 with two items, then 7, then 5 again.
        /// </summary>
        private List<Row> Rows(string StartDate, string EndDate)
        {
            List<Row> rows = new List<Row>();
            Row row = null;

            // The selected campus value must parse as an int, or int.Parse throws.
            DataTable dt = db.Timecard.GetTimecards(StartDate, EndDate, int.Parse(ddlSchool.SelectedValue));
            foreach (DataRow dr in dt.Rows)
            {
                if (row == null)
                {
                    row = new Row();
                    row.KeyID = (int)dr["UserID"];
                    row.KeyName = (string)dr["TrueName"];

                    Item item = new Item();
                    item.TimecardID = (int)dr["TimecardID"];
                    item.DateAndTime = (DateTime)dr["DateAndTime"];
                    item.AMStart = dr["AMStart"];
                    item.AMEnd = dr["AMEnd"];
                    item.PMStart = dr["PMStart"];
                    item.PMEnd = dr["PMEnd"];
                    item.NightStart = dr["NightStart"];
                    item.NightEnd = dr["NightEnd"];
                    item.UserID = (int)dr["UserID"];
                    item.TrueName = (string)dr["TrueName"];
                    row.Items.Add(item);
                }
                else
                {
                    // Same user as the open row: the record joins it.
                    if (row.KeyID == (int)dr["UserID"])
                    {
                        Item item = new Item();
                        item.TimecardID = (int)dr["TimecardID"];
                        item.DateAndTime = (DateTime)dr["DateAndTime"];
                        item.AMStart = dr["AMStart"];
                        item.AMEnd = dr["AMEnd"];
                        item.PMStart = dr["PMStart"];
                        item.PMEnd = dr["PMEnd"];
                        item.NightStart = dr["NightStart"];
                        item.NightEnd = dr["NightEnd"];
                        item.UserID = (int)dr["UserID"];
                        item.TrueName = (string)dr["TrueName"];
                        row.Items.Add(item);
                    }
                    else
                    {
                        // The user changed, so the finished row is stored before a new one is
                        // started for this record.
                        rows.Add(row);

                        row = new Row();
                        row.KeyID = (int)dr["UserID"];
                        row.KeyName = (string)dr["TrueName"];

                        Item item = new Item();
                        item.TimecardID = (int)dr["TimecardID"];
                        item.DateAndTime = (DateTime)dr["DateAndTime"];
                        item.AMStart = dr["AMStart"];
                        item.AMEnd = dr["AMEnd"];
                        item.PMStart = dr["PMStart"];
                        item.PMEnd = dr["PMEnd"];
                        item.NightStart = dr["NightStart"];
                        item.NightEnd = dr["NightEnd"];
                        item.UserID = (int)dr["UserID"];
                        item.TrueName = (string)dr["TrueName"];
                        row.Items.Add(item);
                    }
                }
            }

            // The last open row is never stored inside the loop, so it is added here; with no
            // records row stays null and an empty list is returned.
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
    }
}
