/*
 * Imports course records from an uploaded Excel sheet using the same steps as the student import.
 * The sheet's columns are matched by name against DataStruct, and the five core columns are
 * required. A query built from the course type IDs and value rules pulls out bad rows, which are
 * shown in GridView1 with failing cells marked by legit. A second pass flags text 每课时分钟数 values
 * that are not numbers. If nothing is flagged, ImportManager.ImportCourseTran receives the rows
 * and the "caCourse" cache entry is removed.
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
using System.Xml.Linq;
using System.Collections.Generic;
using VELLEREN.Kernel;
using static VELLEREN.SafeConverter;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Admin
{
    public partial class ImportCourse : autoUserInfo
    {
        /// <summary>
        /// Matched sheet columns in sheet order; GridView1_RowDataBound reads the column name for
        /// cell i from this list.
        /// </summary>
        private List<string> columnNames = new List<string>();

        protected void Page_Load(object sender, EventArgs e)
        {
            //校验页面权限
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_课程管理);
        }

        /// <summary>
        /// Comma-joined course type IDs set in btnImport_Click and read by both the query and
        /// legit.
        /// </summary>
        string coursetypeid = "";

        string sourceFileName = "";
        int sourceFileSize = 0;
        protected void btnImport_Click(object sender, EventArgs e)
        {
            // Holds the application-state lock for the import; other requests calling
            // Application.Lock wait until it is released.
            Application.Lock();
            labMsg.Text = "";
            if (fuExcel.FileName == "")
                return;

            sourceFileName = fuExcel.FileName;
            sourceFileSize = fuExcel.PostedFile.ContentLength;

            //将excel文件另存到Temp文件夹下
            string fileName = swq.SystemPhysicalPath + "Temp/" + UserInfo.UserID + ".xls";
            // The temp file is named only by user ID, so each user has a single upload path.
            fuExcel.SaveAs(fileName);
            fuExcel.Dispose();
            //获得工作表
            string sheetName = Rs.Data.GetOleDbTableNames(VELLEREN.db.defaultProviderName,fileName).Rows[0]["table_name"].ToString();

            //获得表
            DataTable dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName,fileName,"SELECT top 1 * FROM [" + sheetName + "]");

            //获得自定义数据结构
            DataTable dt2 = DataStruct();
            //存储不符合规则的列的集合
            List<string> removeColumnNames = new List<string>();
            //存储没用处的列的集合
            List<string> removeoldColumnNames = new List<string>();
            //逐列对比两个表，确认源表列名是否存在于自定义的结构当中
            foreach (DataColumn dc in dt1.Columns)
            {
                DataColumn d = FoundColumn(dt2, dc.ColumnName);
                //如果不存在，则提取列名
                if (d == null)
                {
                    if (!swq.Tools.IsFx(dc.ColumnName.Trim()))
                        removeColumnNames.Add(dc.ColumnName);
                    else
                        removeoldColumnNames.Add(dc.ColumnName);
                }
                else
                {
                    columnNames.Add(dc.ColumnName);
                }
            }
            //最重要的列必须有
            if (!columnNames.Contains("课程名称"))
            {
                labMsg.Text = @"未发现基本列“课程名称”。";
                return;
            }
            else if (!columnNames.Contains("单价"))
            {
                labMsg.Text = @"未发现基本列“单价”。";
                return;
            }
            else if (!columnNames.Contains("单位"))
            {
                labMsg.Text = @"未发现基本列“单位”。";
                return;
            }
            // A non-text 单位 column only sets the message here. The import is actually stopped by
            // the 单位 rule further down.
            if (dt1.Columns["单位"].DataType.Name != "String")
            {
                labMsg.Text = string.Format(@"单位类型不正确。");
            }
            if (!columnNames.Contains("每课时分钟数"))
            {
                labMsg.Text = @"未发现基本列“每课时分钟数”。";
                return;
            }
            else if (!columnNames.Contains("分类编号"))
            {
                labMsg.Text = @"未发现基本列“分类编号”。";
                return;
            }

            //如果选中，则检查不存在的列
            if (cbxVColumn.Checked)
            {
                if (removeColumnNames.Count > 0)
                {
                    string dscString = "，";
                    foreach (string s in removeColumnNames)
                    {
                        dscString += "，" + s;
                    }
                    dscString = dscString.Replace("，，", "");
                    if (removeColumnNames.Count == 1)
                    {
                        labMsg.Text = string.Format(@"发现1个不存在的列：{1}。", removeColumnNames.Count, dscString);
                    }
                    else
                    {
                        labMsg.Text = string.Format(@"发现不存在的列{0}个，分别是：{1}。", removeColumnNames.Count, dscString);
                    }
                    return;
                }
            }

            coursetypeid = GetCourseTypeID();
            

            //检测合法性
            //查询条件不需要进行php、asp、aspx、js严格检查
            string Where = null;
            // Text or numeric type selects quoted or bare ID values, as in the student import.
            if (dt1.Columns.Contains("分类编号"))
            {
                if (dt1.Columns["分类编号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "分类编号 not in('" + coursetypeid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "分类编号 not in(" + coursetypeid + ")";
                }
            }
            // 课程编号 is not in DataStruct, but this rule still applies if the sheet has it. Text
            // values 0, -1 and -2 are flagged, and numeric values at or below 0 are flagged.
            if (dt1.Columns.Contains("课程编号"))
            {
                if (dt1.Columns["课程编号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "课程编号 in('0','-1','-2')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "课程编号 <= 0";
                }
            }
            if (dt1.Columns.Contains("单位"))
            {
                if (dt1.Columns["单位"].DataType.Name == "String")
                {
                    // Any 单位 other than exactly 课时 is treated as invalid.
                    Where += swq.Data.Or(Where) + "单位 not in('课时')";
                }
                else
                {
                    labMsg.Text = string.Format(@"单位类型不正确。");
                    return;
                }

            }
            // A text price is negative when it starts with "-"; a numeric one when it is below 0.
            if (dt1.Columns.Contains("单价"))
            {
                if (dt1.Columns["单价"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "单价 like '-%'";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "单价 < 0";
                }
            }
            // A text 每课时分钟数 column is checked row by row before the import.
            if (dt1.Columns["每课时分钟数"].DataType.Name != "String")
            {
                // A numeric 每课时分钟数 only needs to be present; text values are checked row by row
                // after the query.
                Where += swq.Data.Or(Where) + "每课时分钟数 is null";
            }
            // Selects rows with a blank or null course name, or any row matching the rules above.
            Where = @"SELECT * FROM [" + sheetName + @"] where  课程名称 = '' or 课程名称 is null " +
                (string.IsNullOrEmpty(Where) ? "" : " or " + Where);

            //再选取
            dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName,
                fileName, Where);

            //如果不要验证列，删除
            if (!cbxVColumn.Checked)
            {
                // Columns unknown to DataStruct are dropped only when strict checking is off;
                // otherwise the list is already empty here.
                foreach (string cn in removeColumnNames)
                {
                    dt1.Columns.Remove(cn);
                }
                dt1.AcceptChanges();
            }

            //从dt1中移出存在问题的行
            List<DataRow> drs = new List<DataRow>();
            // Fully empty spreadsheet lines are collected and then removed, so they are not
            // reported as invalid rows.
            foreach (DataRow dr in dt1.Rows)
            {
                if (dr["课程名称"] == DBNull.Value 
                    || dr["课程名称"] == null || dr["课程名称"].ToString().Trim() == "")
                {
                    object[] oms = dr.ItemArray;
                    bool allIsSpace = true;
                    foreach (object o in oms)
                    {
                        if (o != DBNull.Value && o != null && o.ToString().Trim() != "")
                        {
                            allIsSpace = false;
                            break;
                        }
                    }
                    if (allIsSpace)
                    {
                        drs.Add(dr);
                    }
                }
            }
            foreach (DataRow dr in drs)
            {
                dt1.Rows.Remove(dr);
            }

            //从dt1中移出旧列
            foreach (string cn in removeoldColumnNames)
            {
                // Columns accepted by IsFx are dropped so that the grid's columns match
                // columnNames.
                dt1.Columns.Remove(cn);
            }
            dt1.AcceptChanges();

            // Every remaining row broke a rule and is shown with its failing cells marked.
            if (dt1.Rows.Count > 0)
            {
                labMsg.Text = string.Format(@"发现不合法数据{0}条，请处理后重试。", dt1.Rows.Count);
                GridView1.DataSource = dt1;
                GridView1.DataBind();
            }
            else
            {
                //重新再查询
                dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName,
                    fileName, 
                    "SELECT * FROM [" + sheetName + "] where (课程名称 <> '' and 课程名称 is not null)");

                // Only rows with a course name are considered for import.
                if (dt1.Rows.Count > 0)
                {
                    // Uploads with more than 2000 named rows are refused.
                    if (dt1.Rows.Count <= 2000)
                    {
                        //删除旧删除
                        foreach (string cn in removeoldColumnNames)
                        {
                            // Unused columns are stripped again because this table came from a new
                            // query.
                            dt1.Columns.Remove(cn);
                        }
                        foreach (string cn in removeColumnNames)
                        {
                            dt1.Columns.Remove(cn);
                        }
                        dt1.AcceptChanges();

                        // Rows whose text 每课时分钟数 is not a number are shown as invalid, not
                        // imported.
                        DataTable dtBad = dt1.Clone();
                        // Only a text-typed 每课时分钟数 column is checked here, using legit's IsNumber
                        // rule.
                        foreach (DataRow dr in dt1.Rows)
                        {
                            if (dt1.Columns["每课时分钟数"].DataType.Name == "String" && !legit("每课时分钟数", dr["每课时分钟数"].ToString()).Return)
                            {
                                dtBad.ImportRow(dr);
                            }
                        }
                        if (dtBad.Rows.Count > 0)
                        {
                            labMsg.Text = string.Format(@"发现不合法数据{0}条，请处理后重试。", dtBad.Rows.Count);
                            GridView1.DataSource = dtBad;
                            GridView1.DataBind();
                            // This path returns early, so it releases the lock itself.
                            Application.UnLock();
                            return;
                        }

                        // The returned count is the number of rows excluded as duplicates: 100
                        // rows with i = 4 reports 96 imported and 4 excluded.
                        int i = ImportManager.ImportCourseTran(dt1, sourceFileName, sourceFileSize,
                            UserInfo.UserID, UserInfo.TrueName, cbxFilterRepeat.Checked);
                        // Clears the cached course entry after the import.
                        swq.Cache.RemoveCache("caCourse");
                        labMsg.Text = string.Format(@"成功导入{0}条课程数据，排除重复数据{1}条。", dt1.Rows.Count - i, i);
                        swq.Web.InsertSysLog(string.Format(@"{0}" + labMsg.Text, UserInfo.TrueName)
                        , UserEvent.Update, true);
                        // Disabled after a completed import to stop a second submission from the
                        // same page.
                        btnImport.Enabled = false;
                    }
                    else
                    {
                        labMsg.Text = string.Format(@"一次导入数据不应大于2000条！");
                    }
                }
                else
                {
                    labMsg.Text = string.Format(@"未找到合适数据！");
                }
            }
            Application.UnLock();
        }
        /// <summary>
        /// Joins every cached CourseTypeID with commas and trims the trailing one; an empty table
        /// gives "".
        /// </summary>
        private string GetCourseTypeID()
        {
            DataTable schoolTable = swq.Cache.GetCourseType();
            string schoolID = "";
            if (schoolTable.Rows.Count > 0)
            {
                for (int i = 0; i < schoolTable.Rows.Count; i++)
                {
                    schoolID += schoolTable.Rows[i]["CourseTypeID"].ToString() + ",";
                }
            }
            if (schoolID.Length > 0)
            {
                schoolID = schoolID.Substring(0, schoolID.Length - 1);
            }
            return schoolID;
        }

        /// <summary>
        /// The names here define both the known columns and the required set checked in
        /// btnImport_Click; the types are not compared with the sheet.
        /// </summary>
        public DataTable DataStruct()
        {
            DataTable dt1 = new DataTable();
            dt1.Columns.Add("课程名称", typeof(string));
            dt1.Columns.Add("单价", typeof(decimal));
            dt1.Columns.Add("单位", typeof(string));
            dt1.Columns.Add("每课时分钟数", typeof(int));
            dt1.Columns.Add("总课时", typeof(decimal));
            dt1.Columns.Add("分类编号", typeof(int));
            return dt1;
        }
        public DataColumn FoundColumn(DataTable dt, string columnName)
        {
            if (dt.Columns.Contains(columnName))
                return dt.Columns[columnName];
            else
                return null;
        }

        public struct LegitInfo
        {
            public string Error;
            public bool Return;
        }
        /// <summary>
        /// Checks one cell value against its column's rule for grid marking and for the 每课时分钟数
        /// pass. Unlisted columns always pass.
        /// </summary>
        public LegitInfo legit(string columnName, string value)
        {
            LegitInfo li = new LegitInfo();
            bool isL = false;
            li.Error = "";
            switch (columnName)
            {
                case "课程名称":
                    if (!string.IsNullOrEmpty(value)&& value.Trim() != "")
                    {
                        isL = true;
                    }
                    else
                    {
                        li.Error = "课程名称不能为空。";
                    }
                    break;
                case "单价":
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                    {
                        // Passes only when swq.Tools.IsDecimal accepts the text and the converted
                        // value is at least 0, so "-5" fails.
                        if (swq.Tools.IsDecimal(value) && Convert.ToDecimal(value) >= 0)
                            isL = true;
                        else
                        {
                            li.Error = "价格设置不正确。";
                        }
                    }
                    else
                    {
                        li.Error = "价格不能为空。";
                    }
                    break;
                case "单位":
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                    {
                        // Wrapping in bars means only the exact text 课时 matches; a partial value
                        // such as 课 fails.
                        if (("|课时|").Contains("|" + value + "|"))
                            isL = true;
                        else
                        {
                            li.Error = "单位只能设置为“课时”。";
                        }
                    }
                    else
                    {
                        li.Error = "单位不能为空。";
                    }
                    break;
                case "每课时分钟数":
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                    {
                        if (swq.Tools.IsNumber(value))
                            isL = true;
                        else
                        {
                            li.Error = "每课时分钟数设置不正确，格式如：“30/60/120”。";
                        }
                    }
                    else
                    {
                        li.Error = "每课时分钟数不能为空。";
                    }
                    break;
                case "分类编号":
                    if (!string.IsNullOrEmpty(value))
                    {
                        // An empty value passes. Otherwise the comma-wrapped list must contain the
                        // whole value, so "2" does not match within "12".
                        if (("," + coursetypeid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "分类编号只能是" + coursetypeid + "。";
                        }
                    }
                    else
                    {
                        isL = true;
                    }
                    break;
                default:
                    isL = true;
                    break;
            }
            li.Return = isL;
            return li;
        }
        /// <summary>
        /// Runs per grid row during DataBind. It has no Errored switch, so every data row shown is
        /// checked: failing cells turn red with the reason as a tooltip, and a blank course name
        /// shows "空".
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr = ((DataRowView)e.Row.DataItem);
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    TableCell tc = e.Row.Cells[i];
                    string columnName = columnNames[i];
                    LegitInfo t = legit(columnName, dr[columnName].ToString());
                    if (!t.Return)
                    {
                        tc.ForeColor = System.Drawing.Color.Red;
                        tc.ToolTip = t.Error;
                    }
                    if (columnName == "课程名称" && string.IsNullOrEmpty(dr[columnName].ToString()))
                    {
                        tc.Text = "空";
                    }
                }
            }
        }
    }
}
