/*
 * Builds a yearly attendance report of student class enrolments and lets the user download it as
 * an Excel sheet. Bind reads the school, course and year filters from the dropdowns and runs one
 * query for enrolments and a second for attendance records under the same filter. It then fills
 * each enrolment row's state text, first and last lesson dates and twelve monthly lesson totals
 * from the attendance table before binding the grid. Export reads a stored dataset through
 * Data2File and copies it into a template workbook that is streamed back to the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace VELLEREN.PlugIns
{
    public class AttendancePage : baseSearch
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlSJ;
        protected DropDownList ddlKC;
        protected Button btnCX;
        protected Button btnExport1;
        protected GridView gdvData;

        /// <summary>
        /// Dropdowns are filled and the first query runs only on the initial GET. Postbacks keep
        /// the user's selections and rebind through btnCX_Click.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                ddlSchool.DataBind();

                ddlKC.DataSource = swq.Cache.FillSchoolCourses(this.UserInfo, "", "所有课程");
                ddlKC.DataBind();

                // With current year Y, the list holds Y-10 through Y+9, which is twenty entries.
                for (int i = DateTime.Now.Year - 10; i < DateTime.Now.Year + 10; i++)
                {
                    ddlSJ.Items.Add(i.ToString());
                }

                ddlSJ.SelectedValue = DateTime.Now.Year.ToString();

                Bind();
            }
        }

        /// <summary>
        /// Codes not listed here, including 2, give an empty string, so the state column stays
        /// blank for them.
        /// </summary>
        private string GetScState(int ScState)
        {
            switch (ScState)
            {
                case 1: return "正常";
                case 6: return "弃学";
                case 3: return "转班";
                case 4: return "休学";
                case 5: return "退学";
                default: return "";
            }
        }

        /// <summary>
        /// Returns the Chinese numeral that, with "月" appended, matches one of the twelve month
        /// column aliases in Bind's query. Values outside 1 to 12 return an empty string.
        /// </summary>
        private string GetYue(int yue)
        {
            string GetYmonth = "";
            switch (yue)
            {
                case 1: GetYmonth = "一"; break;
                case 2: GetYmonth = "二"; break;
                case 3: GetYmonth = "三"; break;
                case 4: GetYmonth = "四"; break;
                case 5: GetYmonth = "五"; break;
                case 6: GetYmonth = "六"; break;
                case 7: GetYmonth = "七"; break;
                case 8: GetYmonth = "八"; break;
                case 9: GetYmonth = "九"; break;
                case 10: GetYmonth = "十"; break;
                case 11: GetYmonth = "十一"; break;
                case 12: GetYmonth = "十二"; break;
            }
            return GetYmonth;
        }

        /// <summary>
        /// The month columns start as 0 in the SQL and the state and date columns start as '', so
        /// the DataTable has columns to write into. The loop below overwrites them from the
        /// attendance table.
        /// </summary>
        private void Bind()
        {

            string sSql = @"

Select 
StuClass.StuClassID,
StuClass.DateAndTime as 选班日期,
 StuClass.StudentName as 学员姓名,
Class.CourseName as 课程名称,
 StuClass.ClassID as 班级编号,
 StuClass.ClassName as 班级名称,
'' as 选班状态, 
StuClass.ScStateID,
 StuClass.Lessons as 已购总课时,
'' as 课程开始日期,
'' as 课程结束日期,
0 as 一月,
0 as 二月,
0 as 三月,
0 as 四月,
0 as 五月,
0 as 六月,
0 as 七月,
0 as 八月,
0 as 九月,
0 as 十月,
0 as 十一月,
0 as 十二月,
(StuClass.Lessons-StuClass.CourseProgress) as 剩余课时
 from Class,StuClass
where StuClass.ClassID = Class.ClassID 

";

            // getwa puts " and " before each clause except the first. Because the year clause is
            // always appended, sWhere is never empty when the query runs.
            string sWhere = "";

            int iSchool = Convert.ToInt32(ddlSchool.SelectedValue);

            if (iSchool > 0)
                sWhere += getwa(sWhere) + "class.schoolid=" + iSchool;

            int iKC = Convert.ToInt32(ddlKC.SelectedValue);

            if (iKC > 0)
                sWhere += getwa(sWhere) + "Class.CourseID=" + iKC;

            int iSJ;
            // If parsing fails, iSJ stays 0, and DateTime.DaysInMonth and new DateTime below then
            // throw for year 0.
            int.TryParse(ddlSJ.SelectedValue, out iSJ);

            // SQL Server compares the numeric year part. Any other database type formats StartDate
            // as a four-digit string and compares it to the quoted year.
            if (swq.DatabaseType == DatabaseType.SqlServer)
                sWhere += getwa(sWhere) + "DatePart(year, Class.StartDate) =" + iSJ;
            else
                sWhere += getwa(sWhere) + "Format(Class.StartDate, 'yyyy')='" + iSJ + "'";


            // The base query already has a WHERE for the join, so the filter is added with " and
            // ".
            sSql += (string.IsNullOrEmpty(sWhere) ? "" : " and " + sWhere);

            DataTable dt = pi.db.getDT(sSql, null).Copy();

            // The same sWhere is reused here, so it only sees lessons of classes that pass the
            // school, course and start-year filters. Rows come back sorted by lesson start date.
            DataTable dtAttend = pi.db.getDT(@"Select 
    Attend.StuClassID ,Attend.Lessons , LessonTime.StartDate
    from Attend,LessonTime, Class
 where LessonTime.LessonTimeID = Attend.LessonTimeID and  Class.ClassID= LessonTime.ClassID " + (string.IsNullOrEmpty(sWhere) ? "" : " and " + sWhere) + " order by LessonTime.StartDate asc ", null);
            foreach (DataRow dr in dt.Rows)
            {
                // The direct (int) casts need both columns to come back as Int32. Any other column
                // type throws InvalidCastException.
                int ScState = (int)dr["ScStateID"];

                int StuClassID = (int)dr["StuClassID"];
                dr["选班状态"] = GetScState(ScState);
                // Compute returns DBNull when this enrolment has no attendance rows, so the start
                // and end date cells are left empty.
                dr["课程开始日期"] = dtAttend.Compute("Min(StartDate)", "StuClassID = " + StuClassID);

                dr["课程结束日期"] = dtAttend.Compute("Max(StartDate)", "StuClassID = " + StuClassID);

                // The months are those of the year chosen in ddlSJ.
                for (int i = 0; i < 12; i++)
                {
                    // Example for month 2 of a non-leap year: DaysInMonth is 28, and the filter
                    // covers StartDate from 1 Feb up to, but not including, 1 Mar. A Sum over no
                    // matching rows gives DBNull rather than 0.
                    int Ymonth = i + 1;
                    int DaysInMonth = DateTime.DaysInMonth(iSJ, Ymonth);
                    DateTime nowDateStart = new DateTime(iSJ, Ymonth, 1);
                    DateTime nowDate = new DateTime(iSJ, Ymonth, DaysInMonth);
                    string GetYmonth = GetYue(Ymonth);
                    dr[GetYmonth + "月"] = dtAttend.Compute("Sum(Lessons)", "StuClassID = " + StuClassID + " and StartDate >='" + nowDateStart.ToString() + "' and StartDate <'" + nowDate.AddDays(1).ToString() + "'");

                }

            }
            // The two ID columns serve as lookup keys during the loop and are dropped before
            // display and export.
            dt.Columns.Remove("StuClassID");
            dt.Columns.Remove("ScStateID");
            DataTable dtSource = dt;

            SetDataSource(dtSource);
            this.gdvData.DataSource = dtSource;
            this.gdvData.DataBind();



        }
        private static void SetValue(string typename, NPOI.SS.UserModel.ICell cell, object value)
        {
            if (value == Convert.DBNull)
            {
                cell.SetCellType(NPOI.SS.UserModel.CellType.Blank);
                cell.SetCellValue("");
                return;
            }
            else
                switch (typename)
                {
                    case "System.String"://字符串类型
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(value.ToString());
                        break;
                    case "System.Int32":
                    case "System.Int16":
                    case "System.Int64":
                    case "System.UInt16":
                    case "System.UInt32":
                    case "System.UInt64":
                    case "System.Single":
                    case "System.Double":
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Numeric);
                        cell.SetCellValue(Convert.ToDouble(value));
                        break;
                    case "System.Boolean": //布尔型
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Boolean);
                        cell.SetCellValue(Convert.ToBoolean(value));
                        break;
                    case "System.DateTime":
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(value.ToString());
                        break;
                    default:
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(value.ToString());
                        break;
                }
        }

        private string getwa(string where)
        {
            if (where == "")
                return "";
            else
                return " and ";
        }
        /// <summary>
        /// The template stream is closed as soon as HSSFWorkbook has loaded it. Because the open
        /// happens before the try, a missing template throws to the caller instead of being written
        /// to the response.
        /// </summary>
        public static void CreateExcel(System.Data.DataTable dt, int SheetID, int StartRow, string mbFileName, string saveFileName, string title, string downtitle)
        {

            string FilePath = swq.SystemPhysicalPath + "PlugIns\\Templet\\" + mbFileName;
            System.IO.FileStream file = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            NPOI.SS.UserModel.IWorkbook workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(file);
            file.Close();
            try
            {

                NPOI.SS.UserModel.ISheet sheet = workbook.GetSheetAt(SheetID);
                // The title goes into cell A1, so the template must already have row 0 with cell
                // 0.
                if (!string.IsNullOrEmpty(title)) sheet.GetRow(0).GetCell(0).SetCellValue(title);

                for (int rowIndex = 0; rowIndex < dt.Rows.Count; rowIndex++)
                {
                    int dtColumnIndex = 0;
                    // Data begins at row StartRow, and DataTable columns map to sheet columns in
                    // order. Each row is created fresh, so template content on those rows is
                    // replaced.
                    NPOI.SS.UserModel.IRow dataRow = sheet.CreateRow(StartRow + rowIndex);
                    foreach (DataColumn dc in dt.Columns)
                    {
                        NPOI.SS.UserModel.ICell dataCell = dataRow.CreateCell(dtColumnIndex);

                        Object value = dt.Rows[rowIndex][dtColumnIndex];

                        string typename = dc.DataType.FullName;

                        SetValue(typename, dataCell, value);

                        dtColumnIndex++;
                    }
                }
                // The workbook is written to a per-user file under Temp, using the name passed by
                // the caller, before being sent.
                using (System.IO.FileStream filestream = new System.IO.FileStream(swq.SystemPhysicalPath + "Temp\\" + saveFileName, System.IO.FileMode.Create))
                {
                    workbook.Write(filestream);
                    filestream.Close();
                    filestream.Dispose();
                }


                HttpResponse resp = HttpContext.Current.Response;
                resp.ContentType = "application/vnd.ms-excel";
                resp.ContentEncoding = System.Text.Encoding.UTF8;
                // The download name is URL-encoded so the Chinese title survives the header.
                resp.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(downtitle + ".xls"));

                resp.WriteFile(swq.SystemPhysicalPath + "Temp\\" + saveFileName);
                // Response.End raises ThreadAbortException. The catch filter lets it pass so the
                // request ends normally, and every other exception text is written into the
                // response.
                resp.End();

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                string s = ex.ToString();
                HttpContext.Current.Response.Write(s);
            }
        }

        protected void btnExport1_Click(object sender, EventArgs e)
        {
            // Export uses the dataset returned by Data2File.Read for data_temp_filename. It does
            // not run Bind again, so the file reflects whatever was saved there.
            System.Data.DataSet data = Data2File.Read(data_temp_filename);
            if (data != null)
            {
                System.Data.DataTable dt = data.Tables[0];
                if (data != null)
                {
                    // Sheet 0 of the template is used, and data starts at row index 2, leaving
                    // rows 0 and 1 for the title and headers.
                    CreateExcel(dt, 0, 2, "chuqinbiao.xls", "chuqinbiao" + this.UserInfo.UserID + ".xls", swq.SystemName + "出勤表", "出勤表");
                }
            }

        }

        protected void btnCX_Click(object sender, EventArgs e)
        {
            Bind();
        }
    }
}
