/*
 * Two ASP.NET report pages built on baseSearch query attendance data with SQL assembled from
 * school, teacher and date filters, and show the result in a GridView. AttendanceFeeReport sums
 * Attend.Price per course, reads grade, subject and class type out of each course name, and pivots
 * the sums into a grade-by-subject table with row and column totals. ClassFeeReport lists the fee
 * for each lesson, folds in makeup lessons held by other classes, raises each fee to a per-lesson
 * minimum and shows the grand total in a label. Both pages rebuild on first load and on btnCX, and
 * their export handlers fill an .xls template through NPOI and stream it as a download.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.Model;
using NPOI.XSSF.UserModel;
using NPOI.SS.Formula.Functions;
using NPOI.SS.Formula;
using NPOI.SS.Formula.UDF;
using NPOI.SS.Formula.Atp;
using NPOI.HSSF.Model;
namespace VELLEREN.PlugIns
{
    public class AttendanceFeeReport : baseSearch
    {
        /// <summary>
        /// Grades 00 to 12 in order, so the index of each entry equals its grade number; Bind
        /// relies on this to map a grade to its pivot row, and getNJ matches these as course-name
        /// prefixes.
        /// </summary>
        string[] njs = new string[] { "00年级", "01年级", "02年级", "03年级", "04年级", "05年级", "06年级", "07年级", "08年级", "09年级", "10年级", "11年级", "12年级" };
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlTeacher;
        protected DropDownList ddlClassType;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnCX;
        protected Button btnExport;
        protected GridView gdvData;

        /// <summary>
        /// Class-type suffixes that getClassType matches at the end of a course name; a name ending
        /// in none of them gets an empty class type.
        /// </summary>
        string[] classtype = new string[] { "一对一", "一对二", "三人班", "小班课" };
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registers the calendar script that the onfocus handlers on the two date boxes call.
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Defaults apply only on the first request, so dates and selections the user typed
            // survive postbacks; the range is the first to the last day of the current month, for
            // example day 1 to day 30 in a 30-day month.
            if (!IsPostBack)
            {
                DateTime nowtime = DateTime.Now;
                tbxStartDate.Text = new DateTime(nowtime.Year, nowtime.Month, 1).ToString("d");
                tbxEndDate.Text = new DateTime(nowtime.Year, nowtime.Month, DateTime.DaysInMonth(nowtime.Year, nowtime.Month)).ToString("d");

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                ddlSchool.DataBind();
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlTeacher.DataBind();
                // The report is built once on first load so the grid is not empty before the user
                // presses the query button.
                Bind();
            }
        }

        private void Bind()
        {
            // The joins are already in the WHERE clause, so any filter built below is appended
            // with a leading " and ".
            string sql = @"
                                    Select 
                                    Class.CourseID,
                                    Class.CourseName,
                                    sum(Attend.Price) as Price
                                    from  Attend,LessonTime,Class,Users 
                                    where LessonTime.LessonTimeID = Attend.LessonTimeID 
                                    and LessonTime.ClassID = Class.ClassID 
                                    and Users.UserID=LessonTime.TeacherID ";
            string wherestr = "";

            // Only a positive id adds a filter; any other selected value leaves the report across
            // all schools.
            int SchoolID = Convert.ToInt32(ddlSchool.SelectedValue);
            if (SchoolID > 0)
            {
                // swq.Data.And returns the joiner only when wherestr already has text, so
                // the first condition gets no leading "and".
                wherestr += swq.Data.And(wherestr) + "Class.SchoolID=" + SchoolID;
            }
            int TeacherID = Convert.ToInt32(ddlTeacher.SelectedValue);
            if (TeacherID > 0)
            {
                wherestr += swq.Data.And(wherestr) + "LessonTime.TeacherID=" + TeacherID;
            }
            // The start bound is inclusive at midnight of the chosen day; SQL Server takes the
            // date in quotes, the other database type in # delimiters.
            if (!string.IsNullOrEmpty(tbxStartDate.Text.Trim()))
            {
                DateTime dtstart = DateTime.Parse(tbxStartDate.Text);
                if (swq.DatabaseType == DatabaseType.SqlServer)
                {
                    wherestr += swq.Data.And(wherestr) + "LessonTime.StartDate>='" + dtstart.Date + "'";
                }
                else
                {
                    wherestr += swq.Data.And(wherestr) + "LessonTime.StartDate>=#" + dtstart.Date + "#";
                }
            }
            // The end bound is "before midnight of the next day", so lessons on the last chosen
            // day are included; an end date of the 30th gives EndDate < the 31st at 00:00.
            if (!string.IsNullOrEmpty(tbxEndDate.Text.Trim()))
            {
                DateTime dtend = DateTime.Parse(tbxEndDate.Text);
                if (swq.DatabaseType == DatabaseType.SqlServer)
                {
                    wherestr += swq.Data.And(wherestr) + "LessonTime.EndDate<'" + dtend.AddDays(1).Date + "'";
                }
                else
                {
                    wherestr += swq.Data.And(wherestr) + "LessonTime.EndDate<#" + dtend.AddDays(1).Date + "#";
                }
            }

            // An empty filter string leaves the base query unchanged.
            sql += string.IsNullOrEmpty(wherestr) ? "" : " and " + wherestr;
            sql += " group by Class.CourseName,Class.CourseID";
            // The fetched table is copied before three text columns are added for the parsed parts
            // of each course name.
            DataTable dt = pi.db.getDT(sql).Copy();
            dt.Columns.Add("年级", typeof(string));
            dt.Columns.Add("科目", typeof(string));
            dt.Columns.Add("班型", typeof(string));

            // An empty class-type selection means all class types are included.
            string selectclasstype = ddlClassType.SelectedItem.Text.Trim();

            List<string> coures = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string courseName = dr["CourseName"].ToString();
                string realCourseName = courseName.Trim();
                // Drops the four-character grade prefix and keeps the next two characters as the
                // subject, so "05年级数学一对一" yields "数学"; a trimmed name shorter than six characters
                // makes Substring throw.
                realCourseName = realCourseName.Substring(4);
                realCourseName = realCourseName.Substring(0, 2);
                // getNJ and getClassType get the untrimmed name, while the subject is read from
                // the trimmed one.
                dr["年级"] = getNJ(courseName);
                dr["科目"] = realCourseName;
                dr["班型"] = getClassType(courseName);
                // Only courses of the chosen class type contribute a subject column; each subject
                // is added once, in the order first met.
                if (selectclasstype.Length == 0 || selectclasstype==( dr["班型"].ToString()))
                {
                    if (!coures.Contains(realCourseName))
                        coures.Add(realCourseName);
                }
            }

            // Pivot layout: column 0 holds the grade, then one decimal column per subject, then
            // the 小计 column last.
            DataTable npt = new DataTable();
            npt.Columns.Add("年级", typeof(string));
            foreach (string c in coures)
            {
                npt.Columns.Add(c, typeof(decimal));
            }
            npt.Columns.Add("小计", typeof(decimal));

            // Thirteen grade rows, indices 0 to 12, all zeroed; the 年级 cell is then overwritten
            // with the grade text.
            foreach (string nj in njs)
            {
                DataRow dr = npt.NewRow();
                foreach (DataColumn dc in npt.Columns)
                {
                    dr[dc.ColumnName] = 0;
                }
                dr[0] = nj;
                npt.Rows.Add(dr);
            }
            // The totals row is added after the grade rows, so it sits at index 13.
            DataRow sumdr = npt.NewRow();
            foreach (DataColumn dc in npt.Columns)
            {
                sumdr[dc.ColumnName] = 0;
            }
            sumdr[0] = "小计";
            npt.Rows.Add(sumdr);

            foreach (DataRow dr in dt.Rows)
            {
                // Repeats the class-type filter so prices are only summed into subject columns
                // that the first pass created.
                string classtype = dr["班型"].ToString();
                if (selectclasstype.Length == 0 || selectclasstype == ( classtype))
                {
                    string nj = dr["年级"].ToString();
                    string kc = dr["科目"].ToString();
                    decimal price = (decimal)dr["Price"];
                    // The grade row index comes from the first two digits of the grade, so "05年级"
                    // lands in row 5. This relies on njs listing grades 00 to 12 in order, which
                    // makes row n hold grade n. A course whose name matches no grade gets "" from
                    // getNJ and is left out of the grade rows.
                    if (nj.Length == 0) continue;
                    int rowindex = int.Parse(nj.Substring(0,2));
                    // Adds to the running value because several courses can share a grade and
                    // subject, for example two class types of the same subject.
                    npt.Rows[rowindex][kc] = swq.Data.GetDecimal(npt.Rows[rowindex][kc], 0) + price;
                }
            }
            foreach (string kc in coures)
            {
                // Sums the column over all fourteen rows; the totals row still holds 0 at this
                // point, so the result is the sum of the grade rows.
                object hj  = npt.Compute("sum(" + kc + ")","");
                npt.Rows[13][kc] = hj;
            }
            foreach (DataRow dr in npt.Rows)
            {
                decimal hj;
                hj = 0;
                // Starts at 1 to skip the grade-name column and still visits 小计, which holds 0
                // until this loop sets it, so a row with 数学 100 and 英语 50 gets 小计 150; on the
                // totals row this yields the grand total.
                for (int i=1;i <npt.Columns.Count;i++)
                {
                    hj += swq.Data.GetDecimal(dr[npt.Columns[i]], 0);
                }
                dr[npt.Columns.Count - 1] = hj;
            }

            
            // The pivot table, not the raw query result, is handed to SetDataSource and bound to
            // the grid.
            SetDataSource(npt);
            gdvData.DataSource = npt;
            gdvData.DataBind();
        }
        /// <summary>
        /// Returns the first njs entry the name starts with, or "" when none match.
        /// </summary>
        string getNJ(string courseName)
        {
            foreach (string nj in njs)
            {
                if (courseName.StartsWith(nj))
                    return nj;
            }
            return "";
        }
        /// <summary>
        /// Returns the first classtype entry the name ends with, or "" when none match.
        /// </summary>
        string getClassType(string courseName)
        {
            foreach (string ct in classtype)
            {
                if (courseName.EndsWith(ct))
                    return ct;
            }
            return "";
        }
        /// <summary>
        /// Copies copyName from the single row that matches the filter; with zero or several
        /// matches it writes defaultValue, unless that is negative, in which case the cell is left
        /// as it was.
        /// </summary>
        private void writeValue(DataRow dr, DataTable selectDT, string where, string copyName, int defaultValue)
        {
            DataRow[] findDR = selectDT.Select(where);
            if (findDR != null && findDR.Length == 1)
            {
                dr[copyName] = findDR[0][copyName];
            }
            else
            {
                if (defaultValue > -1)
                    dr[copyName] = defaultValue;
            }
        }

        /// <summary>
        /// Rebuilds the report with the current filter values.
        /// </summary>
        protected void btnCX_Click(object sender, EventArgs e)
        {
            Bind();
        }
        
        /// <summary>
        /// Maps a DataTable column type name to an NPOI cell type; types not listed here,
        /// System.Decimal among them, fall to the default branch and are written as their ToString
        /// text.
        /// </summary>
        private static void SetValue(string typename, ICell cell, object value)
        {
            // A database null becomes a blank cell and stops before the type switch.
            if (value == Convert.DBNull)
            {
                cell.SetCellType(CellType.Blank);
                cell.SetCellValue("");
                return;
            }
            switch (typename)
            {
                case "System.String":
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(value.ToString());
                    break;
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                case "System.UInt16":
                case "System.UInt32":
                case "System.UInt64":
                case "System.Single":
                case "System.Double":
                    cell.SetCellType(CellType.Numeric);
                    cell.SetCellValue(Convert.ToDouble(value));
                    break;
                case "System.Boolean":
                    cell.SetCellType(CellType.Boolean);
                    cell.SetCellValue(Convert.ToBoolean(value));
                    break;
                // Dates are written as strings produced by swq.Tools.GetClearTimeZone, not as
                // numeric date cells.
                case "System.DateTime":
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(swq.Tools.GetClearTimeZone(value));
                    break;
                default:
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(value.ToString());
                    break;
            }

        }

        /// <summary>
        /// Opens an .xls template, writes the rows from StartRow down, saves a copy under Temp and
        /// streams it as a download. response.End raises ThreadAbortException, which the catch
        /// below lets pass.
        /// </summary>
        public static void CreateExcel(System.Data.DataTable dt, int SheetID, int StartRow, string mbFileName, string saveFileName, string title, string downtitle)
        {

            FileStream stream = new FileStream(swq.SystemPhysicalPath + @"PlugIns\Templet\" + mbFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            IWorkbook wk = new HSSFWorkbook(stream);
            // The stream can be closed here because the workbook has already been built from it.
            stream.Close();
            try
            {
                ISheet sheet = wk.GetSheetAt(SheetID);
                // Needs the template to have a cell at row 0, column 0; otherwise the exception is
                // caught below and its text written to the response.
                if (!string.IsNullOrEmpty(title)) sheet.GetRow(0).GetCell(0).SetCellValue(title);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int j = 0;
                    // CreateRow replaces any template row at that index, so template rows from
                    // StartRow down are overwritten by data.
                    IRow row = sheet.CreateRow(StartRow + i);

                    foreach (DataColumn column in dt.Columns)
                    {
                        ICell cell = row.CreateCell(j);
                        // Cells are read by column position, matching the order of dt.Columns.
                        object value = dt.Rows[i][j];
                        SetValue(column.DataType.FullName, cell, value);
                        j++;
                    }

                }
                // The workbook is saved to disk first, and that file is what response.WriteFile
                // sends.
                using (FileStream stm = new FileStream(swq.SystemPhysicalPath + @"Temp\" + saveFileName, FileMode.Create))
                {
                    wk.Write(stm);
                    stm.Close();
                    stm.Dispose();
                }
                HttpResponse response = HttpContext.Current.Response;
                response.ContentType = "application/vnd.ms-excel";
                response.ContentEncoding = Encoding.UTF8;
                // The download name is URL-encoded so non-ASCII titles survive in the header.
                response.AppendHeader("Content-Disposition", "attachment;filename="
                    + HttpUtility.UrlEncode(downtitle + ".xls"));
                response.WriteFile(swq.SystemPhysicalPath + @"Temp\" + saveFileName);
                response.End();


            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                string error = ex.ToString();
                HttpContext.Current.Response.Write(error);
            }
        }
        protected void btnExport1_Click(object sender, EventArgs e)
        {
            // Exports whatever Data2File.Read returns for data_temp_filename, taking its first
            // table; a null DataSet does nothing.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (ds != null)
                {
                    // Template row 0 receives the title and data starts at row 2; the saved file
                    // name carries the user id, so each user writes a separate file under Temp.
                    CreateExcel(dt, 0, 2, @"mt20201354_01.xls", "mt20201354_01_" + UserInfo.UserID + ".xls", swq.SystemName + "学员考勤消费表", "学员考勤消费表");
                }
            }
        }
    }
    public class ClassFeeReport : baseSearch
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlTeacher;
        protected DropDownList ddlNian;
        protected DropDownList ddlKC;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnCX;
        protected Button btnExport;
        protected GridView gdvData;
        protected Label labHJ;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The year list is filled below but hidden on every request, and Bind does not read
            // it.
            ddlNian.Visible = false;
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                DateTime nowtime = DateTime.Now;
                tbxStartDate.Text = new DateTime(nowtime.Year, nowtime.Month, 1).ToString("d");
                tbxEndDate.Text = new DateTime(nowtime.Year, nowtime.Month, DateTime.DaysInMonth(nowtime.Year, nowtime.Month)).ToString("d");

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                ddlSchool.DataBind();
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlTeacher.DataBind();

                // Twenty years, from ten before the current year up to nine after it, with the
                // current year selected.
                for (int i = DateTime.Now.Year - 10; i < DateTime.Now.Year + 10; i++)
                {
                    ddlNian.Items.Add(i.ToString());
                }
                ddlNian.SelectedValue = DateTime.Now.Year.ToString();
                Bind();
            }
        }

        private void Bind()
        {
            // One row per lesson: only lessons with LeStateID 1, of LessonType 1 or of LessonType
            // 0 held at Place 0, counting attendance with Lessons > 0 and AtStateID 1 or 2. The
            // 他班补课出勤课时数量 column starts at 0 and is filled from the makeup query later.
            string allSql = @"
Select 
Class.SchoolName as 校区名称, 
Class.ClassID as 班级编号, 
Class.ClassName as 班级名称, 
Users.TrueName as 老师姓名, 
LessonTime.LessonTimeID as 排课号,
LessonTime.StartDate as 上课时间, 
LessonTime.EndDate as 下课时间,
LessonTime.Lessons as 本节课课时, 
LessonTime.FactCount as 总出勤人数,
sum(Attend.Lessons) as 正常出勤课时数量,
0 as 他班补课出勤课时数量,
sum(Attend.Lessons) as 总出勤课时数量, 
Class.LessonFee as 班级每课时提成金额, 
Class.Custom1 as 保底金额, 

sum(Attend.Lessons*Class.LessonFee) as 课时费 

from Attend,LessonTime,Class,Users 
where LessonTime.LessonTimeID = Attend.LessonTimeID 
and LessonTime.ClassID = Class.ClassID 
and LessonTime.TeacherID= Users.UserID 
and LessonTime.LeStateID = 1 
and ( LessonTime.LessonType=1 or (LessonTime.LessonType=0 and LessonTime.Place =0))
and Attend.Lessons>0 
and Attend.AtStateID in (1,2) 


";
            string where = "";

            // The filters are built as in AttendanceFeeReport, with getwa adding the joiner only
            // after the first condition.
            int SchoolID = Convert.ToInt32(ddlSchool.SelectedValue);
            if (SchoolID > 0)
            {
                where += getwa(where) + "class.schoolid=" + SchoolID;
            }
            int TeacherID = Convert.ToInt32(ddlTeacher.SelectedValue);
            if (TeacherID > 0)
            {
                where += getwa(where) + "LessonTime.TeacherID=" + TeacherID;
            }
            if (!string.IsNullOrEmpty(tbxStartDate.Text.Trim()))
            {
                DateTime dtstart = DateTime.Parse(tbxStartDate.Text);
                if (swq.DatabaseType == DatabaseType.SqlServer)
                {
                    where += getwa(where) + "LessonTime.StartDate>='" + dtstart.Date + "'";
                }
                else
                {
                    where += getwa(where) + "LessonTime.StartDate>=#" + dtstart.Date + "#";
                }
            }
            if (!string.IsNullOrEmpty(tbxEndDate.Text.Trim()))
            {
                DateTime dtend = DateTime.Parse(tbxEndDate.Text);
                if (swq.DatabaseType == DatabaseType.SqlServer)
                {
                    where += getwa(where) + "LessonTime.EndDate<'" + dtend.AddDays(1).Date + "'";
                }
                else
                {
                    where += getwa(where) + "LessonTime.EndDate<#" + dtend.AddDays(1).Date + "#";
                }
            }

            // The filters go before the GROUP BY, and the ordering lists each teacher's lessons by
            // start time.
            allSql += string.IsNullOrEmpty(where) ? "" : " and " + where;
            allSql += @"
group by LessonTime.LessonTimeID,Class.SchoolName,Class.ClassID,Class.ClassName,LessonTime.TeacherID,Users.TrueName,LessonTime.StartDate,Class.LessonFee, 
Class.Custom1,LessonTime.EndDate,LessonTime.FactCount,LessonTime.Lessons 
order by LessonTime.TeacherID,LessonTime.StartDate asc 
";
            DataTable dt = pi.db.getDT(allSql).Copy();

            // Sums attended hours of LessonType 0 lessons per ToLessonTimeID, the lesson a makeup
            // points to, under the same filters, so each result row can be matched to a lesson in
            // the main table.
            string buKeSql = @"
                                                            Select
                                                            LessonTime.ToLessonTimeID as 补课号,
                                                            sum(Attend.Lessons) as 出勤课时数量,
                                                            LessonTime.FactCount as 补课人数
                                                            

                                                            from Attend, LessonTime, Class, Users
                                                            where LessonTime.LessonTimeID = Attend.LessonTimeID
                                                            and LessonTime.ClassID = Class.ClassID
                                                            and LessonTime.TeacherID = Users.UserID
                                                            and LessonTime.LeStateID = 1
                                                            and LessonTime.LessonType = 0
                                                            and Attend.Lessons > 0
                                                            and Attend.AtStateID in (1, 2) " + (string.IsNullOrEmpty(where) ? "" : " and " + where);
            buKeSql += @"group by LessonTime.ToLessonTimeID, LessonTime.FactCount";

            DataTable bukeLesson = pi.db.getDT(buKeSql);

            // Running total of the per-lesson fees after the minimum rule, shown in labHJ.
            decimal totalKSF = 0;


            foreach (DataRow dr in dt.Rows)
            {
                decimal baodi = swq.Tools.GetDecimal(dr["保底金额"]);
                decimal lessons = swq.Tools.GetDecimal(dr["本节课课时"]);
                // Custom1 is a per-hour minimum, turned here into the minimum for the whole
                // lesson: 50 with a 2-hour lesson gives 100.
                dr["保底金额"] = baodi * lessons;

                // Finds makeup rows whose 补课号 equals this lesson's 排课号; several rows can match
                // when grouping by FactCount splits them.
                DataRow[] bukearr = bukeLesson.Select("补课号 = " + dr["排课号"]);
                if (bukearr.Length > 0)
                {
                    for (int i = 0; i < bukearr.Length; i++)
                    {
                        decimal lesson = swq.Tools.GetDecimal(bukearr[i]["出勤课时数量"]);
                        int facount = swq.Tools.GetInt(bukearr[i]["补课人数"]);
                        decimal fee = swq.Tools.GetDecimal(dr["班级每课时提成金额"]);

                        // Each makeup adds its attendees, its hours to both the other-class and
                        // total hour columns, and its hours times this class's rate to the fee, so
                        // 3 hours at 20 adds 60.
                        dr["总出勤人数"] = swq.Tools.GetInt(dr["总出勤人数"]) + facount;
                        dr["他班补课出勤课时数量"] = swq.Tools.GetInt(dr["他班补课出勤课时数量"]) + lesson;
                        dr["总出勤课时数量"] = swq.Tools.GetDecimal(dr["总出勤课时数量"]) + lesson;
                        dr["课时费"] = swq.Tools.GetDecimal(dr["课时费"]) + lesson * fee;
                    }
                }

                // A missing fee counts as 0, and an empty minimum string as "0".
                decimal ksf = swq.Data.GetDecimal(dr["课时费"], 0);
                string baodiStrs = dr["保底金额"].ToString() ?? "";
                if (baodiStrs.Trim() == "")
                {
                    baodiStrs = "0";
                }

                decimal baodiToF = swq.Tools.GetDecimal(baodiStrs);
                // Minimum rule: a fee below the lesson minimum is raised to it, so a fee of 60
                // with a minimum of 100 becomes 100, and the raised value is what enters the
                // total.
                if (ksf < baodiToF)
                {
                    ksf = baodiToF;
                    dr["课时费"] = ksf;
                }
                totalKSF += ksf;
            }

            // Only rows returned by the main query count, so makeup hours with no matching lesson
            // in that query are not in the total.
            labHJ.Text = totalKSF.ToString();

            DataTable selectDT = dt;
            SetDataSource(selectDT);
            gdvData.DataSource = selectDT;
            gdvData.DataBind();
        }

        /// <summary>
        /// Returns the joiner only once a condition exists, the same as swq.Data.And.
        /// </summary>
        private string getwa(string where)
        {
            if (where == "")
            {
                return "";
            }
            return " and ";
        }

        /// <summary>
        /// Takes the single matching row's value; with zero or several matches it writes
        /// defaultValue only when that is 0 or more.
        /// </summary>
        private void writeValue(DataRow dr, DataTable selectDT, string where, string copyName, int defaultValue)
        {
            DataRow[] findDR = selectDT.Select(where);
            if (findDR != null && findDR.Length == 1)
            {
                dr[copyName] = findDR[0][copyName];
            }
            else
            {
                if (defaultValue > -1)
                    dr[copyName] = defaultValue;
            }
        }
        /// <summary>
        /// Rebuilds the lesson fee report with the current filters.
        /// </summary>
        protected void btnCX_Click(object sender, EventArgs e)
        {
            Bind();
        }
        /// <summary>
        /// Same type mapping as in AttendanceFeeReport: a database null gives a blank cell, and
        /// unlisted types such as decimal are written as text.
        /// </summary>
        private static void SetValue(string typename, ICell cell, object value)
        {
            if (value == Convert.DBNull)
            {
                cell.SetCellType(CellType.Blank);
                cell.SetCellValue("");
                return;
            }
            switch (typename)
            {
                case "System.String":
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(value.ToString());
                    break;
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                case "System.UInt16":
                case "System.UInt32":
                case "System.UInt64":
                case "System.Single":
                case "System.Double":
                    cell.SetCellType(CellType.Numeric);
                    cell.SetCellValue(Convert.ToDouble(value));
                    break;
                case "System.Boolean":
                    cell.SetCellType(CellType.Boolean);
                    cell.SetCellValue(Convert.ToBoolean(value));
                    break;
                case "System.DateTime":
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(swq.Tools.GetClearTimeZone(value));
                    break;
                default:
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(value.ToString());
                    break;
            }

        }
        /// <summary>
        /// Same template export as AttendanceFeeReport.CreateExcel: the title goes to cell A1, data
        /// rows overwrite the sheet from StartRow down, and the file is saved under Temp and then
        /// sent.
        /// </summary>
        public static void CreateExcel(System.Data.DataTable dt, int SheetID, int StartRow, string mbFileName, string saveFileName, string title, string downtitle)
        {

            FileStream stream = new FileStream(swq.SystemPhysicalPath + @"PlugIns\Templet\" + mbFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            IWorkbook wk = new HSSFWorkbook(stream);
            stream.Close();
            try
            {
                ISheet sheet = wk.GetSheetAt(SheetID);
                // Needs row 0, column 0 in the template whenever a title is passed.
                if (!string.IsNullOrEmpty(title)) sheet.GetRow(0).GetCell(0).SetCellValue(title);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int j = 0;
                    IRow row = sheet.CreateRow(StartRow + i);

                    foreach (DataColumn column in dt.Columns)
                    {
                        ICell cell = row.CreateCell(j);
                        object value = dt.Rows[i][j];
                        SetValue(column.DataType.FullName, cell, value);
                        j++;
                    }

                }
                // The per-user file is overwritten on each export because of FileMode.Create.
                using (FileStream stm = new FileStream(swq.SystemPhysicalPath + @"Temp\" + saveFileName, FileMode.Create))
                {
                    wk.Write(stm);
                    stm.Close();
                    stm.Dispose();
                }
                HttpResponse response = HttpContext.Current.Response;
                response.ContentType = "application/vnd.ms-excel";
                response.ContentEncoding = Encoding.UTF8;
                response.AppendHeader("Content-Disposition", "attachment;filename="
                    + HttpUtility.UrlEncode(downtitle + ".xls"));
                response.WriteFile(swq.SystemPhysicalPath + @"Temp\" + saveFileName);
                response.End();


            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                string error = ex.ToString();
                HttpContext.Current.Response.Write(error);
            }
        }
        protected void btnExport1_Click(object sender, EventArgs e)
        {
            // Exports the first table of the DataSet that Data2File.Read returns for
            // data_temp_filename; a null DataSet does nothing.
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (ds != null)
                {
                    // Uses the kechengbiao.xls template with data from row 2 and a per-user file
                    // name.
                    CreateExcel(dt, 0, 2, @"kechengbiao.xls", "kcb" + UserInfo.UserID + ".xls", swq.SystemName + "课程表", "课程表");
                }
            }
        }
    }
}
