/*
 * Imports classes from an uploaded Excel sheet in two passes over the same saved file. The first
 * pass compares the sheet's headers against the accepted layout from DataStruct. It then runs a
 * query that pulls every row breaking a rule, for example an unknown course, classroom, campus or
 * teacher. If any such rows remain, they are bound to the grid, and GridView1_RowDataBound calls
 * legit on each cell to mark the bad values in red. Otherwise the second pass reloads the rows
 * that have a course and hands them to ImportManager.ImportClassTran. The id and name lists that
 * btnImport_Click stores in fields are the same ones legit reads back during binding.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Admin
{
    /// <summary>
    /// Admin page for bulk class import; autoUserInfo supplies UserInfo and the permission calls
    /// used below.
    /// </summary>
    public class ImportClass : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.FileUpload fuExcel;
        protected System.Web.UI.WebControls.CheckBox cbxVColumn;
        protected System.Web.UI.WebControls.CheckBox cbxFilterRepeat;
        protected System.Web.UI.WebControls.Button btnImport;
        protected System.Web.UI.WebControls.Label labMsg;
        protected System.Web.UI.WebControls.GridView GridView1;
        
        /// <summary>
        /// Headers from the sheet that match a DataStruct column, in sheet order.
        /// GridView1_RowDataBound maps cell i to columnNames[i], so this list must be filled before
        /// the grid is bound.
        /// </summary>
        private List<string> columnNames = new List<string>();
        /// <summary>
        /// Comma-joined campus ids such as "1,2,3". It is built by GetSchoolID, used in the SQL
        /// filter and matched by legit.
        /// </summary>
        private string schoolid = "";
        private string courseid = "";
        private string classroomid = "";
        private string userid = "";
        /// <summary>
        /// Quoted, comma-joined campus names such as 'A','B'. Single quotes are doubled so the
        /// string can sit in a SQL IN list.
        /// </summary>
        private string schoolnames = "";
        private string coursenames = "";
        private string classroomnames = "";
        private string usernames = "";

        /// <summary>
        /// Original upload name and byte size, passed on to ImportClassTran with the import.
        /// </summary>
        private string sourceFileName = "";
        private int sourceFileSize = 0;


        /// <summary>
        /// Result of legit for one cell: Return is true when the value passes, and Error holds the
        /// message shown as the cell tooltip otherwise.
        /// </summary>
        public struct LegitInfo
        {
            public string Error;
            public bool Return;
        }

        /// <summary>
        /// Runs the base-class permission calls on every request, first for the system-settings
        /// group and then for the data-management permission.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_数据管理);
        }
        /// <summary>
        /// Handles the import button. It validates headers, then values, and only imports when no
        /// invalid row is found; each stage that rejects the sheet sets labMsg and returns early.
        /// </summary>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            // Holds the application lock for the rest of the handler, so imports from different
            // users run one at a time.
            Application.Lock();
            
            labMsg.Text = "";
            // With no file chosen, nothing is saved and labMsg stays cleared.
            if (fuExcel.FileName == "") return;

            sourceFileName = fuExcel.FileName;
            sourceFileSize = fuExcel.PostedFile.ContentLength;
            // The temp path is keyed by the user's ID, so each upload by the same user overwrites
            // the previous file.
            string fileSVR = swq.SystemPhysicalPath+"Temp/" + UserInfo.UserID + ".xls";

            fuExcel.SaveAs(fileSVR);
            fuExcel.Dispose();

            // The first table name in the OLE DB schema of the workbook is taken as the sheet to
            // read; later sheets are ignored.
            string sheetName = Rs.Data.GetOleDbTableNames(VELLEREN.db.defaultProviderName, fileSVR).Rows[0]["table_name"].ToString();
            // Reading only the top row is enough here because this query serves to get the header
            // names and the column types the provider inferred.
            DataTable excelTable = Rs.Data.GetOleDbData(db.defaultProviderName, fileSVR, "SELECT top 1 * FROM [" + sheetName + "]");

            // Empty table whose column names define the accepted headers. Only the names are
            // compared, not the types.
            DataTable formatTable = DataStruct();

            // trueColumn collects unknown headers that swq.Tools.IsFx accepts, and these are
            // dropped before display and import. falseColumn collects the unknown headers it
            // rejects.
            List<string> trueColumn = new List<string>();
            List<string> falseColumn = new List<string>(); //无效的列名

            #region 查找是否存在无效的列头

            foreach (DataColumn dc in excelTable.Columns)
            {
                DataColumn dcFormat = FoundColumn(formatTable, dc.ColumnName);
                if (dcFormat == null)
                {
                    if (!swq.Tools.IsFx(dc.ColumnName.Trim()))
                        falseColumn.Add(dc.ColumnName);
                    else
                        trueColumn.Add(dc.ColumnName);
                }
                else
                {
                    columnNames.Add(dc.ColumnName);
                }
            }
            #endregion

            // A sheet must carry at least one of the course id or course name headers. This also
            // guarantees that the validation and import filters below each get at least one
            // clause.
            if (!columnNames.Contains("课程编号") && !columnNames.Contains("课程名称"))
            {
                labMsg.Text = "未发现基本列“课程编号”或“课程名称”。";
                return;
            }

            #region 不可以有无效的列

            // When the strict-columns box is ticked, any rejected header stops the import here.
            if (cbxVColumn.Checked)
            {
                if (falseColumn.Count > 0)
                {
                    // Builds the list of bad headers. For headers A and B the string grows as "，"
                    // then "，，A" then "，，A，B", and removing the leading "，，" leaves "A，B".
                    string count = "，";
                    foreach (string col in falseColumn)
                    {
                        count = count + "，" + col;
                    }
                    count = count.Replace("，，", "");
                    if (falseColumn.Count == 1)
                    {
                        // Only the {1} placeholder is used, because the count of 1 is written into
                        // the text itself.
                        labMsg.Text = string.Format("发现1个不存在的列：{1}。", falseColumn.Count, count);
                    }
                    else
                    {
                        labMsg.Text = string.Format("发现不存在的列{0}个，分别是：{1}。", falseColumn.Count, count);
                    }
                    return;
                }
            }
            #endregion

            // Loads the reference lists into fields before the validation query is built, since
            // both the query and legit read them.
            schoolid = GetSchoolID();
            courseid = GetCourseID();
            classroomid = GetClassroomID();
            StringID userID = VELLEREN.db.Users.GetUserID() ;
            // Adds 0 to the teacher-id item list before its Ids string is read into userid.
            userID.Items.Add(0);
            userid = userID.Ids;
            schoolnames = GetSchoolNames();
            coursenames = GetCourseNames();
            classroomnames = GetClassroomNames();
            usernames = db.Users.GetUserNames().StringIds;

            #region 有效性列表

            // Collects one condition per recognised column, each true for an invalid value, joined
            // through swq.Data.Or. The resulting query therefore returns the rows that break at
            // least one rule.
            string sqlVColumn = null;
            if (excelTable.Columns.Contains("班级编号"))
            {
                // Both branches build the same length test, so a class id must have exactly 8
                // characters whatever type the provider inferred.
                if (excelTable.Columns["班级编号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "len(班级编号) <> 8";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "len(班级编号) <> 8";
            }

            if (excelTable.Columns.Contains("班级类型"))
            {
                if (excelTable.Columns["班级类型"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "班级类型 not in('一对多','一对一','0','1')";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "班级类型 not in(0,1)";
            }
            if (excelTable.Columns.Contains("课程编号"))
            {
                // For a text column each id is quoted, so "3,7" becomes '3','7'; for a numeric
                // column the list is used as it stands.
                if (excelTable.Columns["课程编号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "课程编号 not in('" + courseid.Replace(",", "','") + "')";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "课程编号 not in(" + courseid + ")";
            }
            if (excelTable.Columns.Contains("课程名称"))
            {
                // Name lists are already quoted and escaped by the Get*Names helpers, so they go
                // into the IN list directly.
                sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "课程名称 not in(" + coursenames + ")";
            }

            if (excelTable.Columns.Contains("教室编号"))
            {
                if (excelTable.Columns["教室编号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "教室编号 not in('" + classroomid.Replace(",", "','") + "')";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "教室编号 not in(" + classroomid + ")";
            }
            if (excelTable.Columns.Contains("教室名称"))
            {
                sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "教室名称 not in(" + classroomnames + ")";
            }

            if (excelTable.Columns.Contains("校区编号"))
            {
                if (excelTable.Columns["校区编号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "校区编号 not in('" + schoolid.Replace(",", "','") + "')";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "校区编号 not in(" + schoolid + ")";
            }
            if (excelTable.Columns.Contains("校区名称"))
            {
                sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "校区名称 not in(" + schoolnames + ")";
            }


            if (excelTable.Columns.Contains("主讲老师工号"))
            {
                if (excelTable.Columns["主讲老师工号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "主讲老师工号 not in('" + userid.Replace(",", "','") + "')";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "主讲老师工号 not in(" + userid + ")";
            }
            if (excelTable.Columns.Contains("主讲老师姓名"))
            {
                sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "主讲老师姓名 not in(" + usernames + ")";
            }
            if (excelTable.Columns.Contains("班主任工号"))
            {
                // The head-teacher id is optional: an empty, zero or null value is not flagged,
                // and only a filled-in value that is not a known user id is flagged.
                if (excelTable.Columns["班主任工号"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "(班主任工号 not in('" + userid.Replace(",", "','") + "')  and 班主任工号 <> '' and 班主任工号 is not null)";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "(班主任工号 not in(" + userid + ") and 班主任工号 <> 0 and 班主任工号 is not null)";
            }
            if (excelTable.Columns.Contains("班主任姓名"))
            {
                // The head-teacher name follows the same rule, so it is only flagged when it is
                // filled in and not among the known user names.
                sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "(班主任姓名 not in(" + usernames + ") and 班主任姓名 <> '' and 班主任姓名 is not null)";
            }
            if (excelTable.Columns.Contains("学员自助购买"))
            {
                if (excelTable.Columns["学员自助购买"].DataType.Name == "String")
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "(学员自助购买 not in('0','1'))";
                else
                    sqlVColumn = sqlVColumn + swq.Data.Or(sqlVColumn) + "(学员自助购买 not in(0,1))";
            }

            // The IsNullOrEmpty guard only matters if no clause was added, and the course-column
            // check above rules that out.
            sqlVColumn = "SELECT * FROM [" + sheetName + "] " + (string.IsNullOrEmpty(sqlVColumn) ? "" : " where " + sqlVColumn);

            // Reloads the sheet; from here excelTable holds only the rows that break a rule.
            excelTable = Rs.Data.GetOleDbData(db.defaultProviderName, fileSVR, sqlVColumn);

            //无效列替换
            if (!cbxVColumn.Checked)
            {
                // In lenient mode the rejected columns are dropped from the invalid-row table
                // rather than blocking the import.
                foreach (string col in falseColumn)
                {
                    excelTable.Columns.Remove(col);
                }
                excelTable.AcceptChanges();
            }
            #endregion

            #region 有效性替换
            // Rows that match the invalid filter only because they are completely blank, such as
            // trailing empty rows in the sheet, are collected here and removed.
            List<DataRow> dr = new List<DataRow>();
            bool isCourseID = excelTable.Columns.Contains("课程编号");
            bool isCourseName = excelTable.Columns.Contains("课程名称");
            bool empty = false;

            //扫描所有列中是否存在空白行
            foreach (DataRow row in excelTable.Rows)
            {
                // When both course columns exist, the name check runs second and its result
                // decides the flag.
                if (isCourseID)
                {
                    if ((row["课程编号"] == System.Convert.DBNull) || (row["课程编号"] == null) || (row["课程编号"].ToString().Trim() == ""))
                        empty = true;
                    else
                        empty = false;

                }
                if (isCourseName)
                {
                    if ((row["课程名称"] == System.Convert.DBNull) || (row["课程名称"] == null) || (row["课程名称"].ToString().Trim() == ""))
                        empty = true;
                    else
                        empty = false;

                }
                // A row with no course value is removed only if every cell is DBNull, null or
                // whitespace. A row holding data in any cell stays and is reported as invalid.
                if (empty)
                {
                    bool isBlank = true;
                    object[] items = row.ItemArray;
                    foreach (object item in items)
                    {
                        if ((item != System.Convert.DBNull) && item != null && item.ToString().Trim() != "")
                        {
                            isBlank = false;
                            break;
                        }
                    }
                    if (isBlank)
                    {
                        dr.Add(row);
                    }
                }
            }
            // Removal happens after the loop so that the Rows collection is not changed while it
            // is being enumerated.
            foreach (DataRow row in dr)
            {
                excelTable.Rows.Remove(row);
            }
            // Dropping the IsFx-accepted extra columns leaves only DataStruct columns, in the same
            // order as columnNames, which the grid binding relies on.
            foreach (string col in trueColumn)
            {
                excelTable.Columns.Remove(col);
            }
            excelTable.AcceptChanges();
            #endregion

            // Any remaining row means invalid data. The grid shows those rows, each cell is
            // checked by GridView1_RowDataBound, and nothing is imported.
            if (excelTable.Rows.Count > 0)
            {
                labMsg.Text = string.Format("发现不合法数据{0}条，请处理后重试。", excelTable.Rows.Count);
                GridView1.DataSource = excelTable;
                GridView1.DataBind();
                Application.UnLock();
                return;
            }
            // Import filter: keeps rows whose course id or course name is filled in. A numeric id
            // of 0 counts as empty.
            string nCourse = null;
            if (isCourseID)
            {
                if (excelTable.Columns["课程编号"].DataType.Name == "String")
                    nCourse = nCourse + swq.Data.Or(nCourse) + "(课程编号 <> '' and 课程编号 is not null)";
                else
                    nCourse = nCourse + swq.Data.Or(nCourse) + "(课程编号 <> 0 and 课程编号 is not null)";
            }
            if (isCourseName)
            {
                nCourse = nCourse + swq.Data.Or(nCourse) + " (课程名称 <> '' and 课程名称 is not null)";
            }

            // Second read of the saved file, this time for the rows that will actually be
            // imported.
            excelTable = Rs.Data.GetOleDbData(db.defaultProviderName, fileSVR, "SELECT * FROM [" + sheetName + "] where " + nCourse);

            if (excelTable.Rows.Count > 0)
            {
                // Sheets with more than 2000 rows are rejected as a whole, and nothing is
                // imported.
                if (excelTable.Rows.Count > 2000)
                {
                    labMsg.Text = string.Format("一次导入数据不应大于2000条！");
                    Application.UnLock();
                    return;
                }

                foreach (string col in trueColumn)
                {
                    excelTable.Columns.Remove(col);
                }
                excelTable.AcceptChanges();

                


                // The current maximum class id for this year is passed as the starting point for
                // the ids ImportClassTran assigns.
                int minClassID = db.Class.GetMaxClassID(DateTime.Now.Year);
                // ImportClassTran returns the number of rows skipped as duplicates, which the
                // filter-repeat box controls, and the success message below subtracts that number
                // from the row count.
                int repeat = ImportManager.ImportClassTran(excelTable, minClassID, sourceFileName, sourceFileSize, UserInfo.UserID, UserInfo.TrueName, cbxFilterRepeat.Checked);

                labMsg.Text = string.Format("成功导入{0}条班级数据，排除重复数据{1}条。", excelTable.Rows.Count - repeat, repeat);
                swq.Web.InsertSysLog(string.Format("{0}" + labMsg.Text, UserInfo.TrueName), UserEvent.Update, true);
                // Disabling the button stops the same sheet from being posted again from this page
                // state.
                btnImport.Enabled = false;
            }
            else
            {
                // Reached when no row has a course id or name.
                labMsg.Text = string.Format("未找到合适数据！");
            }
            

            Application.UnLock();
        }




        /// <summary>
        /// 查询校区列表
        /// </summary>
        /// <returns></returns>
        private string GetSchoolID()
        {
            DataTable school = swq.Cache.GetSchool();
            string SchoolID = "";
            if (school.Rows.Count > 0)
            {
                for (int i = 0; i < school.Rows.Count; i++)
                {
                    SchoolID = SchoolID + school.Rows[i]["SchoolID"].ToString() + ",";
                }

            }
            if (SchoolID.Length > 0)
            {
                SchoolID = SchoolID.Substring(0, SchoolID.Length - 1);
            }
            return SchoolID;
        }
        /// <summary>
        /// Same join for campus names, with each name quoted and inner quotes doubled. For O'Neil
        /// the entry is 'O''Neil', which is valid as a SQL literal and matches the escaped value
        /// legit searches for.
        /// </summary>
        private string GetSchoolNames()
        {
            DataTable school = swq.Cache.GetSchool();
            string SchoolID = "";
            if (school.Rows.Count > 0)
            {
                for (int i = 0; i < school.Rows.Count; i++)
                {
                    SchoolID = SchoolID + "'" + school.Rows[i]["SchoolName"].ToString().Replace("'", "''") + "',";
                }

            }
            if (SchoolID.Length > 0)
            {
                SchoolID = SchoolID.Substring(0, SchoolID.Length - 1);
            }
            return SchoolID;
        }
        /// <summary>
        /// Comma-joined course ids from the cache, built the same way as GetSchoolID.
        /// </summary>
        private string GetCourseID()
        {
            DataTable td = swq.Cache.GetCourse();
            string id = "";
            if (td.Rows.Count > 0)
            {
                for (int i = 0; i < td.Rows.Count; i++)
                {
                    id = id + td.Rows[i]["CourseID"].ToString() + ",";
                }

            }
            if (id.Length > 0)
            {
                id = id.Substring(0, id.Length - 1);
            }
            return id;
        }
        /// <summary>
        /// Quoted, escaped course names, built the same way as GetSchoolNames.
        /// </summary>
        private string GetCourseNames()
        {
            DataTable td = swq.Cache.GetCourse();
            string id = "";
            if (td.Rows.Count > 0)
            {
                for (int i = 0; i < td.Rows.Count; i++)
                {
                    id = id + "'" + td.Rows[i]["CourseName"].ToString().Replace("'", "''") + "',";
                }

            }
            if (id.Length > 0)
            {
                id = id.Substring(0, id.Length - 1);
            }
            return id;
        }
        /// <summary>
        /// Comma-joined classroom ids from the cache.
        /// </summary>
        private string GetClassroomID()
        {
            DataTable td = swq.Cache.GetClassroom();
            string id = "";
            if (td.Rows.Count > 0)
            {
                for (int i = 0; i < td.Rows.Count; i++)
                {
                    id = id + td.Rows[i]["ClassroomID"].ToString() + ",";
                }

            }
            if (id.Length > 0)
            {
                id = id.Substring(0, id.Length - 1);
            }
            return id;
        }
        /// <summary>
        /// Quoted, escaped classroom names from the cache.
        /// </summary>
        private string GetClassroomNames()
        {
            DataTable td = swq.Cache.GetClassroom();
            string id = "";
            if (td.Rows.Count > 0)
            {
                for (int i = 0; i < td.Rows.Count; i++)
                {
                    id = id + "'" + td.Rows[i]["ClassroomName"].ToString().Replace("'", "''") + "',";
                }

            }
            if (id.Length > 0)
            {
                id = id.Substring(0, id.Length - 1);
            }
            return id;
        }

        /// <summary>
        /// 获取班级表格式
        /// </summary>
        /// <returns></returns>
        public DataTable DataStruct()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("班级编号", typeof(int));
            dt.Columns.Add("班级名称", typeof(string));
            dt.Columns.Add("课程编号", typeof(int));
            dt.Columns.Add("课程名称", typeof(string));
            dt.Columns.Add("班级类型", typeof(int));
            dt.Columns.Add("主讲老师工号", typeof(int));
            dt.Columns.Add("主讲老师姓名", typeof(string));
            dt.Columns.Add("班主任工号", typeof(int));
            dt.Columns.Add("班主任姓名", typeof(string));
            dt.Columns.Add("开课日期", typeof(DateTime));
            dt.Columns.Add("结束日期", typeof(DateTime));
            dt.Columns.Add("上课规律", typeof(string));
            dt.Columns.Add("教室编号", typeof(int));
            dt.Columns.Add("教室名称", typeof(string));
            dt.Columns.Add("计划招生数", typeof(string));
            dt.Columns.Add("剩余课时", typeof(string));
            dt.Columns.Add("每课时分钟", typeof(int));
            dt.Columns.Add("主讲课时提成", typeof(decimal));
            dt.Columns.Add("助教课时提成", typeof(decimal));
            dt.Columns.Add("学员自助购买", typeof(int));
            dt.Columns.Add("自定义1", typeof(string));
            dt.Columns.Add("自定义2", typeof(string));
            dt.Columns.Add("自定义3", typeof(string));
            dt.Columns.Add("自定义4", typeof(string));
            dt.Columns.Add("自定义5", typeof(string));
            dt.Columns.Add("校区编号", typeof(int));
            dt.Columns.Add("校区名称", typeof(string));
            dt.Columns.Add("班级介绍", typeof(string));
            return dt;
        }
        /// <summary>
        /// Returns the column with that name, or null when it is absent, which btnImport_Click
        /// treats as an unknown header.
        /// </summary>
        public DataColumn FoundColumn(DataTable dt, string columnName)
        {
            if (dt.Columns.Contains(columnName))
            {
                return dt.Columns[columnName];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Checks one cell value against the rule for its column, using the id and name fields that
        /// btnImport_Click filled earlier. Columns without a case always pass.
        /// </summary>
        public LegitInfo legit(string columnName, string value)
        {
            LegitInfo inf;
            inf.Error = "";
            Boolean isBool = false;
            // An empty value passes for every column except the class name.
            if (string.IsNullOrEmpty(value) && value.Trim() == "")
            {
                if (columnName == "班级名称")
                {
                    inf.Error = "班级名称不能为空。";
                }
                else isBool = true;
            }
            else
            {
                switch (columnName)
                {
                    case "班级编号":
                        if (value.Length == 8)
                            isBool = true;
                        else
                        {
                            inf.Error = "班级编号只能是8位数字。";
                        }
                        break;
                    case "班级类型":
                        if (string.IsNullOrEmpty(value))
                        {
                            isBool = true;
                        }
                        else
                        {
                            if (value == "0" || value == "1" || value == "一对多" || value == "一对一")
                                isBool = true;
                            else
                            {
                                inf.Error = "班级类型0，1，一对多，一对一。";
                            }
                        }
                        break;
                    case "校区编号":
                        // Wrapping both the list and the value in commas makes the match exact.
                        // With courseid "3,7,12", value "7" finds ",7," and passes, while "1"
                        // finds no ",1," and fails, even though "12" contains a 1.
                        if (("," + schoolid + ",").Contains("," + value + ","))
                            isBool = true;
                        else
                        {
                            inf.Error = "校区编号只能是" + schoolid + "。";
                        }
                        break;

                    case "校区名称":
                        // The quotes act as delimiters the same way commas do for ids. The value's
                        // quotes are doubled to match the escaped list.
                        if (("'" + schoolnames + "'").Contains("'" + value.Replace("'", "''") + "'"))
                            isBool = true;
                        else
                        {
                            inf.Error = "校区名称中不存在：" + value + "。";
                        }
                        break;

                    case "课程编号":
                        if (("," + courseid + ",").Contains("," + value + ","))
                            isBool = true;
                        else
                        {
                            inf.Error = "课程编号只能是" + courseid + "。";
                        }
                        break;
                    case "课程名称":
                        if (("'" + coursenames + "'").Contains("'" + value.Replace("'", "''") + "'"))
                            isBool = true;
                        else
                        {
                            inf.Error = "课程名称中不存在：" + value + "。";
                        }
                        break;

                    case "教室编号":
                        if (("," + classroomid + ",").Contains("," + value + ","))
                            isBool = true;
                        else
                        {
                            inf.Error = "教室编号只能是" + classroomid + "。";
                        }
                        break;
                    case "教室名称":
                        if (("'" + classroomnames + "'").Contains("'" + value.Replace("'", "''") + "'"))
                            isBool = true;
                        else
                        {
                            inf.Error = "教室名称中不存在：" + value + "。";
                        }
                        break;

                    case "主讲老师工号":
                        if (("," + userid + ",").Contains("," + value + ","))
                            isBool = true;
                        else
                        {
                            inf.Error = "主讲老师工号只能是" + userid + "。";
                        }
                        break;
                    case "主讲老师姓名":
                        // Teacher names are matched within the usernames string, whose format
                        // comes from GetUserNames().StringIds.
                        if (("'" + usernames + "'").Contains("'" + value + "'"))
                            isBool = true;
                        else
                        {
                            inf.Error = "主讲老师姓名中不存在：" + value + "。";
                        }
                        break;
                    case "班主任工号":
                        if (("," + userid + ",").Contains("," + value + ","))
                            isBool = true;
                        else
                        {
                            inf.Error = "班主任工号只能是" + userid + "。";
                        }
                        break;
                    case "班主任姓名":
                        if (("'" + usernames + "'").Contains("'" + value + "'"))
                            isBool = true;
                        else
                        {
                            inf.Error = "班主任姓名中不存在：" + value + "。";
                        }
                        break;

                    case "开课日期":
                    case "结束日期":
                        // Dates are accepted when DateTime.Parse accepts them under the current
                        // culture; any parse exception marks the cell invalid.
                        try
                        {
                            DateTime.Parse(value);
                            isBool = true;
                        }
                        catch
                        {
                            isBool = false;
                            inf.Error = "日期格式不正确。";
                        }
                        break;
                    default:
                        isBool = true;
                        break;
                }
            }
            inf.Return = isBool;
            return inf;
        }

        /// <summary>
        /// Runs for each grid row during DataBind in btnImport_Click, while columnNames and the id
        /// and name fields still hold this request's values.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowView = (DataRowView)e.Row.DataItem;
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    TableCell cell = e.Row.Cells[i];
                    // Cell index i is used as a position in columnNames. This works because the
                    // bound table holds exactly those columns in that order.
                    string columnName = columnNames[i];
                    LegitInfo inf = legit(columnName, rowView[columnName].ToString());
                    if (!inf.Return)
                    {
                        cell.ForeColor = System.Drawing.Color.Red;
                        // The tooltip carries legit's message, so hovering over a red cell shows
                        // why it was rejected.
                        cell.ToolTip = inf.Error;
                    }
                    // An empty class name is shown as "空" so the blank cell stays visible in the
                    // grid.
                    if (columnName == "班级名称" && string.IsNullOrEmpty(rowView[columnName].ToString()))
                    {
                        cell.Text = "空";
                    }
                }
            }
        }
    }
}
