/*
 * Imports prospective-student rows from an uploaded Excel sheet in two passes, holding the
 * application-state lock while it runs. The upload is saved under Temp and its first worksheet is
 * read over OLE DB: one row to match headers against DataStruct, then a query for rows that break
 * the per-column rules. If any rows fail, they are shown in GridView1, where
 * GridView1_RowDataBound marks each bad cell through legit. If none fail, all rows with a name (at
 * most 2000) go to Kernel.ImportManager.ImportPotentialTran. The ID lists loaded by the Get*ID
 * helpers feed both the SQL filter and legit, so they must be filled before either runs.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.IO;
using System.Data.OleDb;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using System.Web.Configuration;
using Rs = VELLEREN.SafeConverter;



namespace VELLEREN.Admin
{
    public partial class ExcelImport2 : autoUserInfo
    {
        /// <summary>
        /// Recognised sheet headers, in sheet order. A new page instance is created for each
        /// request, so this starts empty on every import click. GridView1_RowDataBound reads it by
        /// cell position.
        /// </summary>
        private List<string> columnNames = new List<string>();
        /// <summary>
        /// Comma-joined lists of valid IDs, such as "3,5,8". They are filled in btnImport_Click and
        /// read by legit when the grid binds later in the same request.
        /// </summary>
        string schoolid = "", mediaid = "", courseid = "", statusid="", userid="";        
        /// <summary>
        /// Name the upload is saved under, passed to the import as its source file name.
        /// </summary>
        string sourceFileName = "";
        int sourceFileSize = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_潜在学员数据导入);
            
        }

        //import 
        protected void btnImport_Click(object sender, EventArgs e)
        {
            // Takes the application-state lock. Application.UnLock is called after the sheet-name
            // rejection and at the end of the handler.
            Application.Lock();

            string fpath;
            labMsg.Text = "";
            // With no file chosen, the handler stops and shows no message.
            if (fuExcel.FileName == "") return;

            //获取文件信息
            sourceFileSize = fuExcel.PostedFile.ContentLength;

            DateTime now = cDateTime.Now;

            // The timestamp plus the user ID makes the saved name distinct per user and second.
            // For example, "list.xlsx" from user 12 becomes "list_12_<timestamp>.xls", and the
            // extension is always .xls.
            string newFileName = now.ToString("yyyy-MM-dd(HH.mm,ss)");
            string savefile = System.IO.Path.GetFileNameWithoutExtension(fuExcel.FileName) + "_" + UserInfo.UserID + "_" + newFileName + ".xls";
            fpath = seltevio.SystemPhysicalPath + "Temp/" + savefile;

            //file copy
            fuExcel.SaveAs(fpath);
            fuExcel.Dispose();

            sourceFileName = savefile;

            // Row 0 of the OLE DB schema table gives the first worksheet. Only that sheet is read.
            string tableName = Rs.Data.GetOleDbTableNames(db.defaultProviderName, fpath).Rows[0]["table_name"].ToString();
            // The sheet name is wrapped in [ ] in every query below, so a bracket inside the name
            // would end the quoting early.
            if (!IsValidTableName(tableName))
            {
                labMsg.Text = "工作表名称不正确。";
                Application.UnLock();
                return;
            }
            // Only the first row is fetched. The headers and the column types the provider infers
            // are all the first pass needs.
            DataTable dt = Rs.Data.GetOleDbData(db.defaultProviderName, fpath, "SELECT top 1 * FROM [" + tableName + "]");

            //先判断不在要求范围内的列。
            DataTable columnDt = DataStruct();
            List<string> noInCols = new List<string>();
            List<string> fxCols = new List<string>();

            // Headers are matched by name only. Unknown headers that pass seltevio.Tools.IsFx go
            // to fxCols and are dropped later without a message. Other unknown headers go to
            // noInCols.
            foreach (DataColumn dc in dt.Columns)
            {
                // A null result means the header is not in DataStruct.
                var cl = FoundColumn(columnDt, dc.ColumnName);
                if (cl == null)
                {
                    //非空的异常列。
                    if (!seltevio.Tools.IsFx(dc.ColumnName.Trim()))
                        noInCols.Add(dc.ColumnName);
                    else
                        fxCols.Add(dc.ColumnName);
                    // Unrecognised headers are kept out of columnNames, so they never reach the
                    // grid's column lookup.
                    continue;
                }
                columnNames.Add(dc.ColumnName);
            }
            // 姓名 and 手机 are required headers. The import stops here if either is missing from the
            // sheet.
            if (!columnNames.Contains("姓名"))
            {
                labMsg.Text = "未发现基本列“姓名”。";
                return;
            }
             if (!columnNames.Contains("手机"))
            {
                labMsg.Text = "未发现基本列“手机”。";
                return;
            }

            //发现异常列将退出
            if (cbxVColumn.Checked)
            {
                // With the strict-column box checked, any unknown non-fx header stops the import
                // and is listed in the message.
                if (noInCols.Count > 0)
                {
                    // The joined list starts with "，" so that the first append gives a doubled
                    // "，，". For example, {"X","Y"} builds "，，X，Y", and the Replace turns it into
                    // "X，Y".
                    string va = "，";
                    foreach (var a in noInCols)
                    {
                        va = va + "，" + a;
                    }
                    //去除多余的"，"号
                    va = va.Replace("，，", "");

                    if (noInCols.Count == 1)
                    {
                        // Only argument {1} is used here. The count is fixed at 1 in the message
                        // text.
                        labMsg.Text = string.Format("发现1个不存在的列：{1}。", noInCols.Count, va);
                    }
                    else
                    {
                        labMsg.Text = string.Format("发现不存在的列{0}个，分别是：{1}。", noInCols.Count, va);
                    }
                    return;
                }
            }

            // The ID lists have to be loaded before the filter below, which embeds them in the
            // SQL.
            schoolid = GetSchoolID();
            mediaid = GetMediaID();
            courseid = GetCourseID();
            statusid = GetStatusID();
            userid = db.Users.GetUserID().Ids;

            //非法数据判断
            string where = null;
            if (dt.Columns.Contains("学号"))
            {
                // Each rule is written in two forms, picked by the type the provider inferred for
                // the column. A text column compares against quoted literals, and a numeric one
                // against bare numbers.
                if (dt.Columns["学号"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "len(学号) <> 9";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "len(学号) <> 9";
                }
            }
            if (dt.Columns.Contains("性别"))
            {
                if (dt.Columns["性别"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "性别 not in('0','1','女','男')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "性别 not in(0,1)";
                }
            }
            if (dt.Columns.Contains("来源类型"))
            {
                if (dt.Columns["来源类型"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "来源类型 not in('0','1')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "来源类型 not in(0,1)";
                }
            }
            if (dt.Columns.Contains("手机"))
            {
                // As text, a phone number is rejected when its trimmed length is under 5. As a
                // number, it is rejected when the value is under 99999.
                if (dt.Columns["手机"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "len(TRIM(手机)) < 5";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "手机  < 99999";
                }
            }
            if (dt.Columns.Contains("校区编号"))
            {
                // The comma list is turned into a quoted SQL list. For example, "1,2,3" becomes
                // in('1','2','3') for a text column and in(1,2,3) for a numeric one.
                if (dt.Columns["校区编号"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "校区编号 not in('" + schoolid.Replace(",", "','") + "')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "校区编号 not in(" + schoolid + ")";
                }
            }
            if (dt.Columns.Contains("课程编号"))
            {
                if (dt.Columns["课程编号"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "课程编号 not in('" + courseid.Replace(",", "','") + "')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "课程编号 not in(" + courseid + ")";
                }
            }
            if (dt.Columns.Contains("客户状态"))
            {
                if (dt.Columns["客户状态"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "客户状态 not in('" + statusid.Replace(",", "','") + "')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "客户状态 not in(" + statusid + ")";
                }
            }
            if (dt.Columns.Contains("媒体编号"))
            {
                if (dt.Columns["媒体编号"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "媒体编号 not in('" + mediaid.Replace(",", "','") + "')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "媒体编号 not in(" + mediaid + ")";
                }
            }
            if (dt.Columns.Contains("录入人工号"))
            {
                if (dt.Columns["录入人工号"].DataType.Name == "String")
                {
                    where += seltevio.Data.Or(where) + "录入人工号 not in('" + userid.Replace(",", "','") + "')";
                }
                else
                {
                    where += seltevio.Data.Or(where) + "录入人工号 not in(" + userid + ")";
                }
            }
            where = "SELECT * FROM [" + tableName + "] where  姓名 = '' or 姓名 is null " + (string.IsNullOrEmpty(where) ? "" : " or " + where);
            // The final query selects the rows with an empty name or breaking any rule, so dt now
            // holds only invalid rows.
            dt = Rs.Data.GetOleDbData(db.defaultProviderName, fpath, where);
            // With the box unchecked, unknown columns are dropped so the shown table matches
            // columnNames. With it checked, the code only reaches here when noInCols is empty.
            if (!cbxVColumn.Checked)
            {
                foreach (var name in noInCols)
                {
                    dt.Columns.Remove(name);
                }
                dt.AcceptChanges();
            }

            // Rows are removed when the name is empty and every other cell is also empty, as with
            // blank spreadsheet lines. A row with an empty name but some data stays in the table
            // and is reported as invalid.
            List<DataRow> delRows = new List<DataRow>();
            // Rows to drop are collected first and removed afterwards, because removing from Rows
            // while enumerating it throws.
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["姓名"] == DBNull.Value || dr["姓名"] == null || dr["姓名"].ToString().Trim() == "")
                {
                    object[] obj = dr.ItemArray;
                    bool isNull = true;
                    foreach (var o in obj)
                    {
                        if (o != DBNull.Value && o != null && o.ToString().Trim() != "")
                        {
                            isNull = false;
                            break;
                        }
                    }

                    if (isNull)
                    {
                        delRows.Add(dr);
                    }
                }
            }
            foreach (var dr in delRows)
            {
                dt.Rows.Remove(dr);
            }
            // fx columns are dropped without a message, so the grid columns stay in step with
            // columnNames.
            foreach (var name in fxCols)
            {
                dt.Columns.Remove(name);
            }
            dt.AcceptChanges();

            //非法数据已发现
            if (dt.Rows.Count > 0)
            {
                labMsg.Text = string.Format("发现不合法数据{0}条，请处理后重试。", dt.Rows.Count);
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
            else
            {
                // The sheet is read again, keeping every row that has a name. Blank lines are
                // excluded by the where clause rather than by code.
                dt = Rs.Data.GetOleDbData(db.defaultProviderName, fpath, "SELECT * FROM [" + tableName + "] where 姓名 <> '' and 姓名 is not null");
                if (dt.Rows.Count > 0)
                {
                    // At most 2000 rows can be imported in one upload. Larger sheets are rejected
                    // as a whole.
                    if (dt.Rows.Count <= 2000)
                    {
                        foreach (var name in fxCols)
                        {
                            dt.Columns.Remove(name);
                        }
                        dt.AcceptChanges();

                        // The call returns how many rows it skipped as repeats, with filtering
                        // controlled by cbxFilterRepeat. For example, 150 rows with 12 repeats
                        // reports 138 imported and 12 excluded.
                        int repeatDataCount = Kernel.ImportManager.ImportPotentialTran(dt, sourceFileName, sourceFileSize, UserInfo.UserID, UserInfo.TrueName, cbxFilterRepeat.Checked);
                        labMsg.Text = string.Format("成功导入{0}条潜在学员数据，排除重复数据{1}条。", dt.Rows.Count - repeatDataCount, repeatDataCount);
                        seltevio.Web.InsertSysLog(string.Format("{0}" + labMsg.Text, UserInfo.TrueName), UserEvent.Update, true);

                        // Disabling the button stops the same file from being submitted again from
                        // this page.
                        btnImport.Enabled = false;
                    }
                    else
                    {
                        labMsg.Text = string.Format("一次导入数据不应大于2000条！");
                    }
                }
                else
                {
                    labMsg.Text = string.Format("未找到合适数据！");
                }
            }

            Application.UnLock();
        }

        //工作表名称不能包含方括号
        private static bool IsValidTableName(string name)
        {
            // Rejects an empty name or any name containing [ or ].
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(new[] { '[', ']' }) < 0;
        }

        //获取校区编号。
        private string GetSchoolID()
        {
            // Joins the SchoolID values with commas and trims the trailing comma. For example,
            // rows 3 and 5 give "3,5", and an empty table gives "".
            DataTable dt = seltevio.Cache.GetSchool();
            string sid = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sid += dt.Rows[i]["SchoolID"].ToString() + ",";
                }
            }
            if (sid.Length > 0)
            {
                sid = sid.Substring(0, sid.Length - 1);
            }

            return sid;
        }
        //获取媒体编号
        private string GetMediaID()
        {
            // Works the same way as GetSchoolID, over the MediaID column of the media cache.
            DataTable dt = seltevio.Cache.GetMedia();
            string mid = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    mid += dt.Rows[i]["MediaID"].ToString() + ",";
                }
            }
            if (mid.Length > 0)
            {
                mid = mid.Substring(0, mid.Length - 1);
            }

            return mid;
        }
        //获取课程编号
        private string GetCourseID()
        {
            // Works the same way as GetSchoolID, over the CourseID column of GetPotCourse.
            DataTable dt = seltevio.Cache.GetPotCourse();
            string cid = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    cid += dt.Rows[i]["CourseID"].ToString() + ",";
                }
            }
            if (cid.Length > 0)
            {
                cid = cid.Substring(0, cid.Length - 1);
            }

            return cid;
        }

        //获取客户状态
        private string GetStatusID()
        {
            // Works the same way as GetSchoolID, over the StatusID column of the status cache.
            DataTable dt = seltevio.Cache.GetStatus();
            string sid = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sid += dt.Rows[i]["StatusID"].ToString() + ",";
                }
            }
            if (sid.Length > 0)
            {
                sid = sid.Substring(0, sid.Length - 1);
            }

            return sid;
        }

        //定义学员数据列结构
        public DataTable DataStruct()
        {
            // Lists the headers the import recognises. In this page only the column names are
            // checked, through FoundColumn, and the declared types are not read.
            DataTable dt = new DataTable();
            DataColumn column = new DataColumn("姓名", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("性别", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("称呼", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("出生日期", typeof(DateTime));
            dt.Columns.Add(column);
            column = new DataColumn("校区编号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("咨询日期", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("课程编号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("上课规律", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("来源类型", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("是否老学员", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("原学号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("客户状态", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("电话", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("手机", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("电话1", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("电话2", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("电话3", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("QQ", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("电子邮箱", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("通信地址", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("邮编", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("学校", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("年级", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("班级", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("自定义1", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("自定义2", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("自定义3", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("自定义4", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("自定义5", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("媒体编号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("下次回访日期", typeof(DateTime));
            dt.Columns.Add(column);
            column = new DataColumn("备注", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("数据采集人", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("采集人工号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("录入人工号", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("最后回访人", typeof(String));
            dt.Columns.Add(column);
            column = new DataColumn("最后回访时间", typeof(DateTime));
            dt.Columns.Add(column);
            column = new DataColumn("公共数据", typeof(Int32));
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// Returns the column with that name, or null when the table has none.
        /// </summary>
        public DataColumn FoundColumn(DataTable dt, string columnName)
        {
            if (dt.Columns.Contains(columnName))
            {
                return dt.Columns[columnName];
            }
            return null;
        }

        /// <summary>
        /// Result of legit. Return is true when the value is accepted, and Error holds the message
        /// shown when it is not.
        /// </summary>
        public struct LegitInfo
        {
            public bool Return;
            public string Error;
        }
        /// <summary>
        /// Checks one cell value for the invalid-data grid, using the same rules as the SQL filter
        /// in btnImport_Click. It relies on the ID fields having been filled earlier in the
        /// request.
        /// </summary>
        public LegitInfo legit(string columnName, string value)
        {
            LegitInfo li;
            li.Error = "";
            bool re = false;
            if (string.IsNullOrEmpty(value) && value.Trim() == "")
            {
                // An empty name is an error. Any other empty value is accepted.
                if (columnName == "姓名")
                {
                    li.Error = "姓名不能为空。";
                }
                else
                {
                    re = true;
                }
            }
            else
            {
                switch (columnName)
                {
                    case "性别":
                        {
                            if (value == "0" || value == "1" || value == "男" || value == "女")
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "性别值只能是0，1，男，女。";
                            }
                        }
                        break;
                    case "来源类型":
                        {
                            if (value == "0" || value == "1")
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "来源类型值只能是0，1。";
                            }
                        }
                        break;
                    case "手机":
                        {
                            if (string.IsNullOrEmpty(value))
                            {
                                li.Error = "手机号不能为空。";
                            }
                            else
                            {
                                re = true;
                            }
                        }
                        break;
                    case "校区编号":
                        {
                            // Both the list and the value are wrapped in commas, so only whole
                            // entries match. With schoolid "1,12", "12" matches ",12," but "2"
                            // does not.
                            if (("," + schoolid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "校区编号只能是" + schoolid + "。";
                            }
                        }
                        break;
                    case "顾问工号":
                        {
                            if (("," + userid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "顾问工号只能是" + userid + "。";
                            }
                        }
                        break;
                    case "媒体编号":
                        {
                            if (("," + mediaid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "媒体编号只能是" + mediaid + "。";
                            }
                        }
                        break;
                    case "课程编号":
                        {
                            if (("," + courseid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "课程编号只能是" + courseid + "。";
                            }
                        }
                        break;
                    case "客户状态":
                        {
                            if (("," + statusid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "客户状态只能是" + statusid + "。";
                            }
                        }
                        break;
                    case "录入人工号":
                        {
                            if (("," + userid + ",").Contains("," + value + ","))
                            {
                                re = true;
                            }
                            else
                            {
                                li.Error = "录入人工号只能是" + userid + "。";
                            }
                        }
                        break;
                    case "咨询日期":
                    case "报名日期":
                    case "下次回访日期":
                    case "最后回访时间":
                        {
                            try
                            {
                                // DateTime.Parse follows the server's current culture. Any
                                // exception marks the date as invalid.
                                DateTime.Parse(value);
                                re = true;
                            }
                            catch
                            {
                                re = false;
                                li.Error = "日期格式不正确。";
                            }
                        }
                        break;
                    // Columns without a rule are always accepted.
                    default:
                        re = true;
                        break;
                }
            }
            li.Return = re;
            return li;
        }

        //格式化目标数据
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr = (DataRowView)e.Row.DataItem;
                // Cell i is looked up as columnNames[i]. This relies on the bound table keeping
                // exactly the recognised headers in sheet order, after unknown and fx columns were
                // removed.
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    TableCell current = e.Row.Cells[i];
                    string cname = columnNames[i];
                    // A DBNull cell gives an empty string from ToString, which takes the
                    // empty-value branch in legit.
                    LegitInfo r = legit(cname, dr[cname].ToString());
                    if (r.Return == false)
                    {
                        // A rejected cell is shown in red, with the reason as its tooltip.
                        current.ForeColor = System.Drawing.Color.Red;
                        current.ToolTip = r.Error;
                    }

                    // An empty name or phone cell is shown as "空" so the missing value can be
                    // seen.
                    if (cname == "姓名" && string.IsNullOrEmpty(dr[cname].ToString()))
                    {
                        current.Text = "空";
                    }
                    if (cname == "手机" && string.IsNullOrEmpty(dr[cname].ToString()))
                    {
                        current.Text = "空";
                    }
                }
            }
        }
    }
}
