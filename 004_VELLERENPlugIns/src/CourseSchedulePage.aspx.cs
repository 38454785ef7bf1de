/*
 * Lists the classes that started in a chosen year, with each class's active students, and exports
 * the list to an Excel template. Bind builds one WHERE clause from the school, course and year
 * dropdowns. It applies the clause to the class query and to a second query of enrolments with
 * state 1, then writes the space-joined student names into each class row before binding the grid.
 * The export path matches the attendance page: a stored dataset is copied into a template
 * workbook, saved under Temp and streamed to the browser.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;


namespace VELLEREN.PlugIns
{
    public class CourseSchedulePage : baseSearch
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlNian;
        protected DropDownList ddlKC;
        protected Button btnCX;
        protected Button btnExport1;
        protected GridView gdvData;

        /// <summary>
        /// Runs only on the first load. The year list spans ten years before the current year
        /// through nine after, and Bind then shows the current year.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                ddlSchool.DataBind();

                ddlKC.DataSource = swq.Cache.FillSchoolCourses(this.UserInfo, "", "所有课程");
                ddlKC.DataBind();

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

            // The '' student-name column is a placeholder that the loop below fills for classes
            // with active students.
            string sSql = @"
Select 
Class.StartDate as 开课时间,
 Class.ClassID as 班级编号,
 Class.ClassName as 班级名称,
 Class.CourseName as 所报科目,
 Class.Custom4 as 类型,Class.Custom1 as 年级段,
 Class.Custom2 as 教材,
 Class.Custom3 as 进度,
 Class.StuCount as 人数,
 Class.TimeRule as 上课规律,
'' as 学员姓名,
Class.ClassroomName as 教室,
Class.TeacherName as 教师,
Class.HeadTeacherName as 配班老师
from Class
";

            // getwa joins clauses with " and ". The year clause is always added, so the filter is
            // never empty.
            string sWhere = "";

            int iSchool = Convert.ToInt32(ddlSchool.SelectedValue);

            if (iSchool > 0)
                sWhere += getwa(sWhere) + "class.schoolid=" + iSchool;

            int iKC = Convert.ToInt32(ddlKC.SelectedValue);

            if (iKC > 0)
                sWhere += getwa(sWhere) + "Class.CourseID=" + iKC;

            int iNian;
            int.TryParse(ddlNian.SelectedValue, out iNian);

            // SQL Server compares the numeric year part. Any other database type compares the
            // formatted four-digit year as a string.
            if (swq.DatabaseType == DatabaseType.SqlServer)
                sWhere += getwa(sWhere) + "DatePart(year, Class.StartDate) =" + iNian;
            else
                sWhere += getwa(sWhere) + "Format(Class.StartDate, 'yyyy')='" + iNian + "'";


            // Unlike the attendance page, the base query here has no WHERE of its own, so the
            // filter is introduced with " where ".
            sSql += (string.IsNullOrEmpty(sWhere) ? "" : " where " + sWhere);

            DataTable dt = pi.db.getDT(sSql, null).Copy();

            // Only enrolments with ScStateID 1 are included. The same class filter is applied so
            // the student list covers the same classes as dt.
            DataTable dtStuClass = pi.db.getDT("Select  StuClass.ClassID,StuClass.StudentID as 学员编号,StuClass.StudentName as 学员姓名 from StuClass,Class where StuClass.ClassID=Class.ClassID  and StuClass.ScStateID=1  " + (string.IsNullOrEmpty(sWhere) ? "" : " and " + sWhere), null);
            foreach (DataRow dr in dt.Rows)
            {
                // The cast needs ClassID to come back as Int32.
                int ClassID = (int)dr["班级编号"];
                // Example: two matching rows for students A and B give "A B ", with a trailing
                // space. A class with no matching rows keeps the empty string from the query.
                DataRow[] ChildRow = dtStuClass.Select("ClassID = " + ClassID);
                if (ChildRow.Length > 0)
                {
                    string strStudentName = "";
                    for (int j = 0; j < ChildRow.Length; j++)
                    {
                        strStudentName += (ChildRow[j]["学员姓名"].ToString() + " ");
                    }
                    dr["学员姓名"] = strStudentName;
                }
            }
            DataTable dtSource = dt;


            SetDataSource(dtSource);
            this.gdvData.DataSource = dtSource;
            this.gdvData.DataBind();



        }

        private string getwa(string where)
        {
            if (where == "")
                return "";
            else
                return " and ";
        }
        protected void btnCX_Click(object sender, EventArgs e)
        {
            Bind();
        }

        /// <summary>
        /// Same type mapping as on the attendance page, except DateTime values are passed through
        /// swq.Tools.GetClearTimeZone instead of ToString. Decimal columns still fall to the text
        /// branch.
        /// </summary>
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
                        cell.SetCellValue(swq.Tools.GetClearTimeZone(value));
                        break;
                    default:
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(value.ToString());
                        break;
                }
        }

        /// <summary>
        /// The template is read from PlugIns\Templet and closed once loaded. If opening it fails,
        /// the exception escapes the try and goes to the caller.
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
                // Requires row 0 and cell 0 to exist in the template for the title to be set.
                if (!string.IsNullOrEmpty(title)) sheet.GetRow(0).GetCell(0).SetCellValue(title);

                for (int rowIndex = 0; rowIndex < dt.Rows.Count; rowIndex++)
                {
                    int dtColumnIndex = 0;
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
                // Output is saved under Temp using the per-user name chosen in btnExport1_Click,
                // then sent as an attachment.
                using (System.IO.FileStream filestream = new System.IO.FileStream(swq.SystemPhysicalPath + "Temp\\" + saveFileName, System.IO.FileMode.Create))
                {
                    workbook.Write(filestream);
                    filestream.Close();
                    filestream.Dispose();
                }


                HttpResponse resp = HttpContext.Current.Response;
                resp.ContentType = "application/vnd.ms-excel";
                resp.ContentEncoding = System.Text.Encoding.UTF8;

                resp.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(downtitle + ".xls"));

                resp.WriteFile(swq.SystemPhysicalPath + "Temp\\" + saveFileName);
                // End aborts the thread. The filter below lets that ThreadAbortException through
                // and writes the text of any other exception to the page.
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
            // The data comes from Data2File.Read for data_temp_filename, not from a new query.
            System.Data.DataSet data = Data2File.Read(data_temp_filename);
            if (data != null)
            {
                System.Data.DataTable dt = data.Tables[0];
                if (data != null)
                {
                    // Uses sheet 0 with data from row index 2. The saved file name starts with
                    // "kcb" and ends with the user's ID.
                    CreateExcel(dt, 0, 2, "kechengbiao.xls", "kcb" + this.UserInfo.UserID + ".xls", swq.SystemName + "课程表", "课程表");
                }
            }

        }




    }
}
