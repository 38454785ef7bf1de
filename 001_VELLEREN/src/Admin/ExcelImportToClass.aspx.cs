/*
 * Imports formal student records from an uploaded Excel sheet. btnImport_Click saves the upload to
 * a temp file and reads its first sheet through OLE DB. It sorts the sheet's columns against the
 * names in DataStruct, then runs one query built from the allowed ID lists to pull out rows that
 * break the rules. If any such rows exist they are bound to GridView1, where
 * GridView1_RowDataBound calls legit to mark each failing cell; otherwise the named rows go to
 * ImportManager.ImportStudentTran in one call. Rejected rows from that call are saved under
 * data_temp_filename so btnExportExcel_Click can read them back as a spreadsheet.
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
    public partial class ExcelImportToClass : autoUserInfo
    {
        /// <summary>
        /// Sheet columns whose names appear in DataStruct, in sheet order. GridView1_RowDataBound
        /// maps cell index i to columnNames[i], so the bound table's columns must keep this order.
        /// The list is only filled inside btnImport_Click, so it is populated during that
        /// postback's DataBind.
        /// </summary>
        private List<string> columnNames = new List<string>();
        /// <summary>
        /// Stored in ViewState so it survives postbacks; it reads false until set. It is true only
        /// after an import returned rejected rows, and then GridView1_RowDataBound skips its
        /// per-cell checks for those rows.
        /// </summary>
        public bool Errored
        {
            get { return ViewState["Errored"] != null ? (bool)ViewState["Errored"] : false; }
            set { ViewState["Errored"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            //校验页面权限
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_正式学员数据导入);
            // Runs before any button handler, so the hidden duplicate filter is always checked
            // when ImportStudentTran receives it.
            cbxFilterRepeat.Visible = false;
            cbxFilterRepeat.Checked = true;
        }

        /// <summary>
        /// Comma-joined ID lists filled in btnImport_Click. Both the validation query and legit
        /// read them, so they are empty strings before that point in the request.
        /// </summary>
        string schoolid = "";
        string mediaid = "";
        string userid = "";
        string sturoleid = "";

        /// <summary>
        /// Name and byte length of the uploaded file, passed through to ImportStudentTran with the
        /// rows.
        /// </summary>
        string sourceFileName = "";
        int sourceFileSize = 0;
        protected void btnImport_Click(object sender, EventArgs e)
        {
            // Takes the application-state lock for the import, so other requests that call
            // Application.Lock wait until UnLock at the end.
            Application.Lock();
            GridView1.DataSource = null;
            labMsg.Text = "";
            // No file chosen: nothing is saved or checked.
            if (fuExcel.FileName == "")
                return;

            sourceFileName = fuExcel.FileName;
            sourceFileSize = fuExcel.PostedFile.ContentLength;

            //将excel文件另存到Temp文件夹下
            string fileName = swq.SystemPhysicalPath + "Temp/"
                + UserInfo.UserID + "_" + VELLEREN.cDateTime.Now.ToString("yyyy-MM-dd(HH.mm,ss)") + ".xls";
            // The temp name joins the user ID with a timestamp down to seconds, following the
            // pattern "{UserID}_yyyy-MM-dd(HH.mm,ss).xls".
            fuExcel.SaveAs(fileName);
            fuExcel.Dispose();
            //获得工作表
            string sheetName = Rs.Data.GetOleDbTableNames(VELLEREN.db.defaultProviderName, fileName).Rows[0]["table_name"].ToString();

            
            //获得表
            DataTable dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName, fileName, "SELECT top 1 * FROM [" + sheetName + "]");

            //获得自定义数据结构
            DataTable dt2 = DataStruct();
            //存储不符合规则的列的集合
            List<string> removeColumnNames = new List<string>();
            //存储没用处的列的集合
            List<string> removeoldColumnNames = new List<string>();
            //逐列对比两个表，确认源表列名是否存在于自定义的结构当中
            foreach (DataColumn dc in dt1.Columns)
            {
                // FoundColumn returns null when the sheet column's name is not one of the
                // DataStruct names.
                DataColumn d = FoundColumn(dt2, dc.ColumnName);
                //如果不存在，则提取列名
                if (d == null)
                {
                    // Unknown columns are split by swq.Tools.IsFx on the trimmed name. When it
                    // returns false, the name goes to removeColumnNames, which is reported when
                    // cbxVColumn is checked. When it returns true, the name goes to
                    // removeoldColumnNames, and those columns are always dropped without a
                    // message.
                    if (!swq.Tools.IsFx(dc.ColumnName.Trim()))
                        removeColumnNames.Add(dc.ColumnName);
                    else
                        removeoldColumnNames.Add(dc.ColumnName);
                }
                else
                {
                    // Only names matched against DataStruct are kept here, and this list later
                    // drives the per-cell checks.
                    columnNames.Add(dc.ColumnName);
                }
            }
            //最重要的列必须有
            if (!columnNames.Contains("姓名"))
            {
                // 姓名 is the one required column; without it the handler stops before any
                // validation query runs.
                labMsg.Text = @"未发现基本列“姓名”。";
                return;
            }

            //如果选中，则检查不存在的列
            if (cbxVColumn.Checked)
            {
                // With strict column checking on, any unknown column that IsFx did not accept
                // stops the import and is listed in the message.
                if (removeColumnNames.Count > 0)
                {
                    // The list text starts with "，" and each name adds "，name", so ["A","B"] gives
                    // "，，A，B". The Replace then removes the leading pair to leave "A，B".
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

            // Each list is built from a cached table; see GetSchoolID for how the string is
            // formed.
            schoolid = GetSchoolID();
            mediaid = GetMediaID();
            // Used below as a comma-separated list of IDs.
            userid = VELLEREN.db.Users.GetUserID().Ids;
            sturoleid = GetStuRoleID();

            //检测合法性
            //查询条件不需要进行php、asp、aspx、js严格检查
            string Where = null;
            // Each rule adds one condition that matches a breaking row, with swq.Data.Or given the
            // text so far ahead of it. The column's OLE DB type picks quoted or bare values.
            if (dt1.Columns.Contains("学号"))
            {
                if (dt1.Columns["学号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "len(学号) <> 9";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "len(学号) <> 9";
                }
            }
            if (dt1.Columns.Contains("性别"))
            {
                if (dt1.Columns["性别"].DataType.Name == "String")
                {
                    // A text column accepts 0, 1, 女 and 男; a numeric one accepts only 0 and 1.
                    Where += swq.Data.Or(Where) + "性别 not in('0','1','女','男')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "性别 not in(0,1)";
                }
            }
            if (dt1.Columns.Contains("类型"))
            {
                if (dt1.Columns["类型"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "类型 not in('" + sturoleid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "类型 not in(" + sturoleid + ")";
                }
            }
            // Quoting example: schoolid "1,2,3" becomes not in('1','2','3') for a text column and
            // not in(1,2,3) for a numeric one.
            if (dt1.Columns.Contains("校区编号"))
            {
                if (dt1.Columns["校区编号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "校区编号 not in('" + schoolid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "校区编号 not in(" + schoolid + ")";
                }
            }
            if (dt1.Columns.Contains("顾问工号"))
            {
                if (dt1.Columns["顾问工号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "顾问工号 not in('" + userid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "顾问工号 not in(" + userid + ")";
                }
            }
            if (dt1.Columns.Contains("媒体编号"))
            {
                if (dt1.Columns["媒体编号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "媒体编号 not in('" + mediaid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "媒体编号 not in(" + mediaid + ")";
                }
            }
            if (dt1.Columns.Contains("录入人工号"))
            {
                if (dt1.Columns["录入人工号"].DataType.Name == "String")
                {
                    Where += swq.Data.Or(Where) + "录入人工号 not in('" + userid.Replace(",", "','") + "')";
                }
                else
                {
                    Where += swq.Data.Or(Where) + "录入人工号 not in(" + userid + ")";
                }
            }

            // The final query returns rows whose 姓名 is blank or null, or that match any rule
            // above. With no rule columns in the sheet, only the name test is applied.
            Where = @"SELECT * FROM [" + sheetName + @"] where  姓名 = '' or 姓名 is null " +
                (string.IsNullOrEmpty(Where) ? "" : " or " + Where);

            //再选取
            dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName,
                fileName, Where);

            //如果不要验证列，删除
            if (!cbxVColumn.Checked)
            {
                // When strict checking is on and execution reaches here, removeColumnNames is
                // already empty, so only the unchecked case has columns to drop.
                foreach (string cn in removeColumnNames)
                {
                    dt1.Columns.Remove(cn);
                }
                dt1.AcceptChanges();
            }
            //从dt1中移出存在问题的行
            List<DataRow> drs = new List<DataRow>();
            // A row with a blank name whose every cell is also blank is an empty spreadsheet line,
            // not bad data. Such rows are gathered first and removed afterwards, because removing
            // them inside the foreach would change Rows while it is being enumerated. A blank-name
            // row that has other data stays as an error.
            foreach (DataRow dr in dt1.Rows)
            {
                if (dr["姓名"] == DBNull.Value || dr["姓名"] == null || dr["姓名"].ToString().Trim() == "")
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
                // The IsFx-accepted columns are hidden from the error grid so that its columns
                // line up with columnNames.
                dt1.Columns.Remove(cn);
            }
            dt1.AcceptChanges();

            // Every row left at this point broke a rule. Errored is false so that RowDataBound
            // colours the failing cells.
            if (dt1.Rows.Count > 0)
            {
                Errored = false;
                labMsg.Text = string.Format(@"发现不合法数据{0}条，请处理后重试。", dt1.Rows.Count);
                GridView1.DataSource = dt1;
                GridView1.DataBind();
            }
            else
            {
                //重新再查询
                dt1 = Rs.Data.GetOleDbData(VELLEREN.db.defaultProviderName,
                    fileName, @"SELECT * FROM [" + sheetName + @"] where 姓名 <> '' and 姓名 is not null");

                // Re-reads only the rows that have a name. Rows with a blank name were either
                // reported above or were fully empty lines.
                if (dt1.Rows.Count > 0)
                {
                    // At most 2000 rows are imported per upload; larger sheets import nothing.
                    if (dt1.Rows.Count <= 2000)
                    {
                        // The highest student ID for the current year is handed to the import
                        // call.
                        int maxStuId = VELLEREN.db.Student.GetMaxStudentID(VELLEREN.cDateTime.Now.Year);

                        //删除旧删除
                        foreach (string cn in removeoldColumnNames)
                        {
                            // The same unknown columns are stripped again, because this table came
                            // from a fresh query.
                            dt1.Columns.Remove(cn);
                        }
                        foreach (string cn in removeColumnNames)
                        {
                            dt1.Columns.Remove(cn);
                        }
                        dt1.AcceptChanges();

                        //开始事务模式的导入
                        DataSet ds_error = ImportManager.ImportStudentTran(
                        dt1
                        , maxStuId
                        , sourceFileName
                        , sourceFileSize
                        , UserInfo.UserID
                        , UserInfo.TrueName
                        , cbxFilterRepeat.Checked
                        , true);
                        // Table 1 of the returned set holds the rows the import rejected.
                        DataTable dtError = ds_error.Tables[1];
                        //输出结果
                        labMsg.Text = string.Format(@"成功导入{0}条正式学员数据，排除错误数据{1}条。{2}", dt1.Rows.Count - dtError.Rows.Count,
                            dtError.Rows.Count, dtError.Rows.Count == 0 ? "" : "请点击【导出错误数据】，整理后再导入。");
                        // The success count is total minus rejected: 500 rows with 3 rejected
                        // reports 497 imported and 3 excluded.
                        if (dtError.Rows.Count > 0)
                        {
                            // Errored is set because the grid now shows the import's rejected
                            // rows, which the sheet rules do not check.
                            Errored = true;
                            GridView1.DataSource = dtError;
                            GridView1.DataBind();

                            //存储导入失败的数据，以便可以导出
                            Data2File.Write(ds_error, data_temp_filename);
                            // Export is offered only when there are rejected rows to download.
                            btnExportExcel.Visible = true;
                        }
                        // The log entry is the user's real name followed by the result message.
                        swq.Web.InsertSysLog(string.Format(@"{0}" + labMsg.Text, UserInfo.TrueName)
                        , UserEvent.Update, true);
                        // Disabled after a completed import so the same page cannot submit the
                        // import again.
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
        /// A per-user name that links the write after an import to the read in
        /// btnExportExcel_Click.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("ds_toclass_{0}.tmp", UserInfo.UserID);
            }
        }
        /// <summary>
        /// Joins the SchoolID of every cached row with commas and trims the trailing one. Rows 1, 2
        /// and 3 give "1,2,3"; an empty table gives "".
        /// </summary>
        private string GetSchoolID()
        {
            DataTable schoolTable = swq.Cache.GetSchool();
            string schoolID = "";
            if (schoolTable.Rows.Count > 0)
            {
                for (int i = 0; i < schoolTable.Rows.Count; i++)
                {
                    schoolID += schoolTable.Rows[i]["SchoolID"].ToString() + ",";
                }
            }
            if (schoolID.Length > 0)
            {
                schoolID = schoolID.Substring(0, schoolID.Length - 1);
            }
            return schoolID;
        }
        /// <summary>
        /// Same joining rule as GetSchoolID, applied to MediaID.
        /// </summary>
        private string GetMediaID()
        {
            DataTable schoolTable = swq.Cache.GetMedia();
            string schoolID = "";
            if (schoolTable.Rows.Count > 0)
            {
                for (int i = 0; i < schoolTable.Rows.Count; i++)
                {
                    schoolID += schoolTable.Rows[i]["MediaID"].ToString() + ",";
                }
            }
            if (schoolID.Length > 0)
            {
                schoolID = schoolID.Substring(0, schoolID.Length - 1);
            }
            return schoolID;
        }
        /// <summary>
        /// Same joining rule as GetSchoolID, applied to StuRoleID.
        /// </summary>
        private string GetStuRoleID()
        {
            DataTable schoolTable = swq.Cache.GetStuRole();
            string schoolID = "";
            if (schoolTable.Rows.Count > 0)
            {
                for (int i = 0; i < schoolTable.Rows.Count; i++)
                {
                    schoolID += schoolTable.Rows[i]["StuRoleID"].ToString() + ",";
                }
            }
            if (schoolID.Length > 0)
            {
                schoolID = schoolID.Substring(0, schoolID.Length - 1);
            }
            return schoolID;
        }

        /// <summary>
        /// Only the column names matter to the import, because FoundColumn matches by name. The
        /// types declared here are never compared with the sheet's types.
        /// </summary>
        public DataTable DataStruct()
        {
            DataTable dt1 = new DataTable();

            dt1.Columns.Add("学号", typeof(int));
            dt1.Columns.Add("姓名", typeof(string));
            dt1.Columns.Add("性别", typeof(int));
            dt1.Columns.Add("别名", typeof(string));
            dt1.Columns.Add("称呼", typeof(string));
            dt1.Columns.Add("类型", typeof(int)); //int
            dt1.Columns.Add("出生日期", typeof(string));
            dt1.Columns.Add("校区编号", typeof(int)); //int
            dt1.Columns.Add("密码", typeof(string));
            dt1.Columns.Add("积分", typeof(int)); //int
            dt1.Columns.Add("报名日期", typeof(string)); //转换
            dt1.Columns.Add("电话", typeof(string));
            dt1.Columns.Add("手机", typeof(string));
            dt1.Columns.Add("电话1", typeof(string));
            dt1.Columns.Add("电话2", typeof(string));
            dt1.Columns.Add("电话3", typeof(string));
            dt1.Columns.Add("QQ", typeof(string));
            dt1.Columns.Add("电子邮箱", typeof(string));
            dt1.Columns.Add("通信地址", typeof(string));
            dt1.Columns.Add("邮编", typeof(string));
            dt1.Columns.Add("学校", typeof(string));
            dt1.Columns.Add("年级", typeof(string));
            dt1.Columns.Add("班级", typeof(string));
            dt1.Columns.Add("工作单位", typeof(string));
            dt1.Columns.Add("职务", typeof(string));
            dt1.Columns.Add("学历", typeof(string));
            dt1.Columns.Add("VIP到期日期", typeof(DateTime)); //日期
            dt1.Columns.Add("父亲姓名", typeof(string));
            dt1.Columns.Add("父亲电话", typeof(string));
            dt1.Columns.Add("父亲工作单位", typeof(string));
            dt1.Columns.Add("父亲职务", typeof(string));
            dt1.Columns.Add("母亲姓名", typeof(string));
            dt1.Columns.Add("母亲电话", typeof(string));
            dt1.Columns.Add("母亲工作单位", typeof(string));
            dt1.Columns.Add("母亲职务", typeof(string));
            dt1.Columns.Add("身份证号", typeof(string));
            dt1.Columns.Add("自定义1", typeof(string));
            dt1.Columns.Add("自定义2", typeof(string));
            dt1.Columns.Add("自定义3", typeof(string));
            dt1.Columns.Add("自定义4", typeof(string));
            dt1.Columns.Add("自定义5", typeof(string));
            dt1.Columns.Add("ID卡号", typeof(string));
            dt1.Columns.Add("顾问工号", typeof(int)); //int
            dt1.Columns.Add("媒体编号", typeof(int)); //int
            dt1.Columns.Add("下次回访日期", typeof(DateTime)); //日期类型转换
            dt1.Columns.Add("备注", typeof(string));
            dt1.Columns.Add("录入人工号", typeof(int)); //int
            dt1.Columns.Add("班号", typeof(int)); //新增
            dt1.Columns.Add("课时", typeof(decimal)); //新增
            dt1.Columns.Add("单价", typeof(decimal)); //新增
            dt1.Columns.Add("总价", typeof(decimal)); //新增
            dt1.Columns.Add("有效期", typeof(DateTime)); //新增
            dt1.Columns.Add("欠费", typeof(int)); //新增
            return dt1;
        }
        /// <summary>
        /// Returns the schema column with this name, or null when it is absent.
        /// </summary>
        public DataColumn FoundColumn(DataTable dt, string columnName)
        {
            if (dt.Columns.Contains(columnName))
                return dt.Columns[columnName];
            else
                return null;
        }

        /// <summary>
        /// Return is true when the value passes. Error holds the message when it fails and is empty
        /// otherwise.
        /// </summary>
        public struct LegitInfo
        {
            public string Error;
            public bool Return;
        }

        /// <summary>
        /// Checks one cell value against the rule for its column, mirroring the query rules so the
        /// grid can show why a row was rejected. Column names not listed always pass. The ID lists
        /// are read from fields set earlier in btnImport_Click.
        /// </summary>
        public LegitInfo legit(string columnName, string value)
        {
            LegitInfo li = new LegitInfo();
            bool isL = false;
            li.Error = "";
            switch (columnName)
            {
                case "学号":
                    // Passes only when the trimmed value is 9 characters long: "123456789" passes,
                    // "12345" fails.
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "" && value.Trim().Length == 9)
                    {
                        isL = true;
                    }
                    else
                    {
                        li.Error = "学号不正确（必须9位纯数字）。";
                    }
                    break;
                case "姓名":
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                    {
                        isL = true;
                    }
                    else
                    {
                        li.Error = "姓名不能为空。";
                    }
                    break;
                case "班号":
                    if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                    {
                        isL = true;
                    }
                    else
                    {
                        li.Error = "班号不能为空。";
                    }
                    break;
                case "性别":
                    //0,1,女,男,空
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        if (value == "0" || value == "1" || value == "男" || value == "女")
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "性别值只能是0，1，男，女。";
                        }
                    }
                    break;
                case "类型":
                    //sturoleid,空
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        // Wrapping both the list and the value in commas makes only whole entries
                        // match. List "12" becomes ",12,", which does not contain ",2,", so "2"
                        // fails.
                        if (("," + sturoleid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "类型只能是" + sturoleid + "。";
                        }
                    }
                    break;
                case "校区编号":
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        if (("," + schoolid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "校区编号只能是" + schoolid + "。";
                        }
                    }
                    break;
                case "顾问工号":
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        if (("," + userid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "顾问工号只能是" + userid + "。";
                        }
                    }
                    break;
                case "媒体编号":
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        if (("," + mediaid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "媒体编号只能是" + mediaid + "。";
                        }
                    }
                    break;
                case "录入人工号":
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        if (("," + userid + ",").Contains("," + value + ","))
                        {
                            isL = true;
                        }
                        else
                        {
                            li.Error = "录入人工号只能是" + userid + "。";
                        }
                    }
                    break;
                case "出生日期":
                case "报名日期":
                case "VIP到期日期":
                case "下次回访日期":
                    if (string.IsNullOrEmpty(value))
                    {
                        isL = true;
                    }
                    else
                    {
                        try
                        {
                            // DateTime.Parse uses the current culture; any parse failure is caught
                            // and reported as a bad date.
                            DateTime dt = DateTime.Parse(value);
                            isL = true;
                        }
                        catch
                        {
                            isL = false;
                            li.Error = "日期格式不正确。";
                        }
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
        /// Runs once per grid row during DataBind. For data rows while Errored is false, it checks
        /// each cell with legit under the column name at the same index, turns failing cells red
        /// with the reason as a tooltip, and shows a blank 姓名 as "空".
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (!Errored)
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    DataRowView dr = ((DataRowView)  e.Row.DataItem);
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
                        if (columnName == "姓名" && string.IsNullOrEmpty(dr[columnName].ToString()))
                        {
                            tc.Text = "空";
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the DataSet saved after the last import for this user and sends it as toclass.xls.
        /// Nothing happens when Read returns null.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (ds != null)
                {
                    ExportExcel.CreateExcel(ds, string.Format("toclass.xls", ""));
                }
            }
        }
    }
}
