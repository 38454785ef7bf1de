/*
 * Three student-facing mobile pages share this file. AnnShow counts a view of one announcement and
 * binds it to a FormView. SearchShow turns a stored query text into an OleDb command whose
 * parameters come from the query string, checks the row count, builds grid columns from the result
 * and caches the DataSet in a per-student temp file; sorting, Excel export, SMS and WeChat
 * handlers all read that file back, so Page_Load must have filled it first. BookLessonDay keeps
 * one candidate lesson slot (`li`) in ViewState across postbacks. Each handler redraws the
 * teacher's existing lessons with BindBG, re-adds the adjusted slot and rebinds. btnSave checks
 * the student's class and the teacher's calendar before inserting a lesson and sending
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.db;
using System.Text.RegularExpressions;
using static VELLEREN.SafeConverter;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Student
{
    /// <summary>
    /// Shows one announcement, chosen by the AnnID query value.
    /// </summary>
    public class AnnShow : Student.autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected FormView fvAnnInfo;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Runs on the first request only, so postbacks don't count another view. A missing or
        /// non-numeric AnnID makes int.Parse throw, and an ID with no row makes Rows[0] throw.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                db.Ann.accBrowseNum(int.Parse(Request.QueryString["AnnID"]));

                System.Data.DataTable dt = db.Ann.GetAnn(int.Parse(Request.QueryString["AnnID"]));

                Title = dt.Rows[0]["Subject"].ToString();

                fvAnnInfo.DataSource = dt;
                fvAnnInfo.DataBind();
            }
        }
        /// <summary>
        /// True when the text holds anything shaped like a tag: '&lt;', then one or more characters
        /// other than '&gt;', then '&gt;'. For example, "a&lt;b&gt;c" matches and "a &lt; b"
        /// doesn't. "1&lt;2 and 3&gt;2" also matches, because "&lt;2 and 3&gt;" fits the pattern.
        /// </summary>
        public bool checkHtml(string htmlStr)
        {
            string str = "<[^>]+>";
            return Regex.IsMatch(htmlStr, str);
        }
        /// <summary>
        /// A null value gives an empty string. Text that checkHtml judges to contain a tag is
        /// returned unchanged, so it renders as markup. Any other text goes through
        /// swq.Tools.HtmlEncode.
        /// </summary>
        public string HtmlEncode(object code)
        {
            if (code == null) return "";
            else
            {
                string str = code.ToString();
                if (checkHtml(str))
                {
                    return str;
                }
                else return swq.Tools.HtmlEncode(str);
            }
        }
    }

    // 查询结果
    public class SearchShow : Mobile.Student.autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected GridView GridView1;

        /// <summary>
        /// Does all querying on the first request. Later postbacks (sorting, export, messaging)
        /// work from the cached temp file and don't query again.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                DataTable dt = db.Search.GetSearch(int.Parse(Request.QueryString["SearchID"]));

                string showContent = dt.Rows[0]["ShowContent"].ToString();

                // A stored ShowContent shorter than 10 characters counts as absent, and the query
                // text is fetched through SearchClass.GetSearch instead.
                if (string.IsNullOrEmpty(showContent) || showContent.Length < 10)
                {

                    showContent = SearchClass.GetSearch(int.Parse(Request.QueryString["SearchID"]));


                    //分页录入
                    string[] a = System.Text.RegularExpressions.Regex.Split(showContent, "==========");
                    // The fetched text may hold sections separated by ten '=' characters. When
                    // there is more than one section, only the second is used:
                    // "A==========B==========C" yields "B". Text with no separator is kept whole.
                    if (a.Length > 1)
                        showContent = a[1];
                }

                if (!string.IsNullOrEmpty(showContent))
                {
                    // accParams returns the SQL with {@name} tokens rewritten to @name, plus the
                    // distinct lowercased names that need values.
                    SWQSqlParam sp = accParams(showContent);

                    System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand();


                    // Adds one parameter for each distinct placeholder name. The value is read
                    // from the query string key of that lowercased name.
                    foreach (string mykey in sp.Params.Keys)
                    {
                        switch (mykey)
                        {
                            //特例
                            case "startdate":
                                // startdate is passed through as given. enddate gets " 23:59:59"
                                // appended, so a range ending on a day covers that whole day: an
                                // enddate of X becomes "X 23:59:59".
                                myCommand.Parameters.Add("@startdate", System.Data.OleDb.OleDbType.DBTimeStamp).Value = Request.QueryString["startdate"];
                                break;
                            case "enddate":
                                myCommand.Parameters.Add("@enddate", System.Data.OleDb.OleDbType.DBTimeStamp).Value = Request.QueryString["enddate"] + " 23:59:59";
                                break;
                            default:

                                string myval = Request.QueryString[mykey];

                                // Only names that start with "key" or "showkey" get a VarChar
                                // parameter, and no name can satisfy both checks. Other names in
                                // the default branch add no parameter.
                                if (mykey.StartsWith("key"))
                                {
                                    myCommand.Parameters.Add("@" + mykey, System.Data.OleDb.OleDbType.VarChar).Value = myval;
                                }

                                if (mykey.StartsWith("showkey"))
                                {
                                    myCommand.Parameters.Add("@" + mykey, System.Data.OleDb.OleDbType.VarChar).Value = myval;
                                }
                                break;

                        }
                    }


                    SqlFunction my = new SqlFunction(sp.Sql, swq.Tools.GetInt(Request.QueryString["SchoolID"]), 0, StuInfo.StudentID);

                    // Counts the rows before fetching them. Above swq.SearchMaxCount the error
                    // manager is called and nothing is bound or cached.
                    if (my.GetRecordCount(myCommand) > swq.SearchMaxCount)
                    {
                        Kernel.ErrorManger.Throw("查询数据量过大。", false);
                    }
                    else
                    {
                        DataSet ds = my.GetNewSourse(myCommand);

                        DataTable tb = ds.Tables[0];

                        // Builds one BoundField per result column, so the header, data field and
                        // sort expression are all the column name. Decimal columns show two
                        // decimals, so 3.14159 appears as 3.14.
                        for (int i = 0; i < tb.Columns.Count; i++)
                        {
                            BoundField mf = new BoundField();

                            mf.HeaderText = tb.Columns[i].ColumnName;

                            mf.DataField = tb.Columns[i].ColumnName;

                            mf.SortExpression = tb.Columns[i].ColumnName;

                            if (tb.Columns[i].DataType.Name == "Decimal")
                            {
                                mf.DataFormatString = "{0:f2}";
                            }
                            GridView1.Columns.Add(mf);
                        }

                        // Writes the full result to the temp file. The sort, export, SMS and
                        // WeChat handlers read it back instead of running the query again.
                        Data2File.Write(ds, data_temp_filename);

                        GridView1.DataSource = tb;

                        GridView1.DataBind();
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilds the grid from the cached table, sorts it by the clicked column and writes the
        /// sorted table back to the cache.
        /// </summary>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clears the columns first, so rebuilding them from the cached table doesn't add a
            // second set.
            GridView1.Columns.Clear();

            DataSet ds = Data2File.Read(data_temp_filename);

            DataTable tb = ds.Tables[0];

            for (int i = 0; i < tb.Columns.Count; i++)
            {
                BoundField mf = new BoundField();

                mf.HeaderText = tb.Columns[i].ColumnName;

                mf.DataField = tb.Columns[i].ColumnName;

                mf.SortExpression = tb.Columns[i].ColumnName;

                if (tb.Columns[i].DataType.Name == "Decimal")
                {
                    mf.DataFormatString = "{0:f2}";
                }
                GridView1.Columns.Add(mf);
            }



            if (tb != null)
            {
                DataView dv = tb.DefaultView;   //这里以DataView为例

                // The direction toggles on every sort event, whichever column is clicked. With no
                // earlier value it starts at DESC. Clicking column A gives DESC, then clicking
                // column B gives ASC.
                if (ViewState["by"] is string)
                {
                    if (ViewState["by"].ToString() == "DESC")
                        ViewState["by"] ="ASC";
                    else ViewState["by"] = "DESC";                    
                }
                else
                {
                    ViewState["by"] = "DESC";
                }

                // An empty sort expression leaves the view unsorted, but the stored direction has
                // already been toggled.
                if (!string.IsNullOrEmpty(e.SortExpression))
                    dv.Sort = e.SortExpression + " " + ViewState["by"]; //定义排序

                GridView1.DataSource = dv;
                GridView1.DataBind();

                //重新记录
                System.Data.DataSet ds2 = new DataSet();
                ds2.Tables.Add(dv.ToTable());

                Data2File.Write(ds2, data_temp_filename);
            }
        }

        /// <summary>
        /// Only argument {0}, the student ID, appears in the name: student 42 gets
        /// "ds_show_s_42.tmp". The SearchID argument has no placeholder in the format.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("ds_show_s_{0}.tmp", StuInfo.StudentID, Request.QueryString["SearchID"]);
            }
        }

        /// <summary>
        /// Holds the distinct student ID list that the SMS and WeChat handlers pass on through
        /// Session.
        /// </summary>
        public string text_temp_filename
        {
            get
            {
                return string.Format("text_show_s_{0}.tmp", StuInfo.StudentID, Request.QueryString["SearchID"]);
            }
        }

        /// <summary>
        /// Exports the cached result. When Data2File.Read yields null, nothing is sent.
        /// </summary>
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            System.Data.DataSet ds = Data2File.Read(data_temp_filename);

            if (ds != null)
            {
                System.Data.DataTable dt = ds.Tables[0];

                if (dt != null)
                {

                    // CreateExcel ends the response, so no code after this call runs for the
                    // request.
                    CreateExcel(dt,
                        string.Format("SearchShow.xls"));
                    //异常原因： Response.End() has been called

                }
            }
        }

        /// <summary>
        /// Builds an XML Spreadsheet 2003 workbook from a fixed one-sheet template: a header row of
        /// column captions, then one row per data row. It writes the workbook as a download and
        /// ends the response.
        /// </summary>
        private void CreateExcel(System.Data.DataTable dt, string FileName)
        {
            string xmlStr =
            @"<?xml version=""1.0""?>
            <?mso-application progid=""Excel.Sheet""?>
            <Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
             xmlns:o=""urn:schemas-microsoft-com:office:office""
             xmlns:x=""urn:schemas-microsoft-com:office:excel""
             xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""
             xmlns:html=""http://www.w3.org/TR/REC-html40"">
              <Worksheet ss:Name=""Sheet1"">
                <Table x:FullColumns=""1""
                 x:FullRows=""1"" ss:DefaultColumnWidth=""54"" ss:DefaultRowHeight=""14.25"">
                </Table>
              </Worksheet>
            </Workbook>
            ";

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(xmlStr);


            // Maps the empty prefix to the spreadsheet namespace. CreateRow and CreateCell look it
            // up, so Row, Cell and Data land in the template's default namespace, the same one as
            // Workbook and Table.
            System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
            ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            ns.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            ns.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
            ns.AddNamespace("", "urn:schemas-microsoft-com:office:spreadsheet");



            // Walks from Workbook to Worksheet to Table by element name, reaching the empty Table
            // element of the template.
            System.Xml.XmlNode table = xmlDoc["Workbook"]["Worksheet"]["Table"];
            System.Xml.XmlNode row = CreateRow(xmlDoc, ns);

            foreach (DataColumn dc in dt.Columns)
            {
                System.Xml.XmlNode cell = CreateCell(xmlDoc, ns, "String", dc.Caption);
                row.AppendChild(cell);
            }
            table.AppendChild(row);

            foreach (DataRow dr in dt.Rows)
            {
                row = CreateRow(xmlDoc, ns);
                foreach (DataColumn dc in dt.Columns)
                {
                    string colValue = dr[dc.ColumnName].ToString();
                    string dataType = "String";
                    // Integer, Decimal and Double columns get ss:Type "Number". Every other type,
                    // dates and booleans included, is written as "String".
                    switch (dc.DataType.Name)
                    {
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Decimal":
                        case "Double":
                            dataType = "Number";
                            break;
                    }
                    System.Xml.XmlNode cell = CreateCell(xmlDoc, ns, dataType, colValue);
                    row.AppendChild(cell);
                }
                table.AppendChild(row);

            }



            System.Web.HttpResponse response = this.Page.Response;
            response.ContentType = "application/vnd.ms-excel";
            response.ContentEncoding = Encoding.UTF8;
            // URL-encodes the file name for the Content-Disposition header. "SearchShow.xls"
            // passes through unchanged.
            response.AppendHeader("Content-Disposition", "attachment;filename=\"" + System.Web.HttpUtility.UrlEncode(FileName) + "\"");

            response.Write(xmlDoc.OuterXml);


            // Response.End flushes the output and stops the request by throwing
            // ThreadAbortException.
            response.End();
        }

        /// <summary>
        /// Creates a Row element with ss:AutoFitHeight="0". The caller appends it to Table.
        /// </summary>
        private System.Xml.XmlNode CreateRow(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNamespaceManager nm)
        {
            System.Xml.XmlNode node = xmlDoc.CreateElement("Row", nm.LookupNamespace(""));

            System.Xml.XmlAttribute att = xmlDoc.CreateAttribute("ss", "AutoFitHeight", nm.LookupNamespace("ss"));
            att.Value = "0";
            node.Attributes.Append(att);

            return node;
        }

        /// <summary>
        /// Creates Cell &gt; Data with the given ss:Type. The value is set through InnerXml, which
        /// parses markup, so it must be escaped first.
        /// </summary>
        private System.Xml.XmlNode CreateCell(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNamespaceManager nm, string dataType, string dataValue)
        {
            System.Xml.XmlNode node = xmlDoc.CreateElement("Cell", nm.LookupNamespace(""));

            System.Xml.XmlNode data = xmlDoc.CreateElement("Data", nm.LookupNamespace(""));

            System.Xml.XmlAttribute att = xmlDoc.CreateAttribute("ss", "Type", nm.LookupNamespace("ss"));
            att.Value = dataType;
            data.Attributes.Append(att);

            data.InnerXml = EscapeValue(dataValue);
            node.AppendChild(data);
            return node;
        }

        /// <summary>
        /// Replaces '&amp;' first, so the entities made by later replacements aren't escaped again:
        /// "a&lt;b" becomes "a&amp;lt;b", not "a&amp;amp;lt;b". Null or empty input comes back
        /// unchanged.
        /// </summary>
        private string EscapeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("&", "&amp;");
                value = value.Replace("<", "&lt;");
                value = value.Replace(">", "&gt;");
                value = value.Replace("'", "&apos;");
                value = value.Replace("\"", "&quot;");
            }
            return value;
        }

        public SWQSqlParam accParams(string sql)
        {
            SWQSqlParam sp = new SWQSqlParam();

            string sbSql = "";
            Dictionary<string, string> ht = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(sql))
            {
                // The range [A-z] also covers '[', '\', ']', '^', '_' and '`', so underscores are
                // allowed in names. The separator class accepts ':', '|' or a full-width colon.
                string pattern_param1 = @"\{\@(?<name>[A-z0-9]+)[\:|：](?<remark>[^\}]+)\}";    //参数
                string pattern_param2 = @"\{\@(?<name>[A-z0-9]+)\}";    //参数
                // "{0}" is replaced textually with each name to make the pattern for that name,
                // for example \{\@key1\}.
                string pattern_param3 = @"\{\@{0}\}";                    //参数，含替换 
                //把{@参数:实数}格式转成{@参数}
                sql = System.Text.RegularExpressions.Regex.Replace(sql, pattern_param1, "{@$1}",
                                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                sbSql = sql;

                MatchCollection ms = System.Text.RegularExpressions.Regex.Matches(sql, pattern_param2);
                foreach (Match m in ms)
                {
                    string name = m.Groups["name"].Value.ToLower().Trim();
                    // These three names stay as {@...} tokens in the SQL and get no entry in
                    // Params.
                    if (name != "userid"
                        && name != "schoolid"
                        && name != "studentid")
                    {
                        // A repeated name is recorded once. The replace is case-insensitive and
                        // rewrites every occurrence, so a later match of the same name changes
                        // nothing.
                        if (!ht.ContainsKey(name))
                        {
                            ht.Add(name, "");
                        }

                        //下一步再替换
                        sbSql = System.Text.RegularExpressions.Regex.Replace(sbSql, pattern_param3.Replace("{0}", name), "@" + name,
                                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
            }

            sp.Params = ht;
            sp.Sql = sbSql;

            return sp;
        }


        /// <summary>
        /// Holds the rewritten SQL and its parameter names. It is marked Serializable, so it can be
        /// serialized.
        /// </summary>
        [Serializable]
        public class SWQSqlParam
        {
            public Dictionary<string, string> Params;
            public string Sql;
        }

        /// <summary>
        /// Reads the cached result and drops the ShowKey through ShowKey5 columns. It collects the
        /// distinct student IDs and writes them to the text temp file, stores that file name in
        /// Session, then redirects to the SMS page with the current URL as geturl.
        /// </summary>
        protected void ibnSMS_Click(object sender, ImageClickEventArgs e)
        {

            DataSet ds = Data2File.Read(data_temp_filename);

            if (ds != null)
            {
                System.Data.DataTable dt = ds.Tables[0];

                //去掉
                if (dt.Columns.Contains("ShowKey")) dt.Columns.Remove("ShowKey");
                if (dt.Columns.Contains("ShowKey1")) dt.Columns.Remove("ShowKey1");
                if (dt.Columns.Contains("ShowKey2")) dt.Columns.Remove("ShowKey2");
                if (dt.Columns.Contains("ShowKey3")) dt.Columns.Remove("ShowKey3");
                if (dt.Columns.Contains("ShowKey4")) dt.Columns.Remove("ShowKey4");
                if (dt.Columns.Contains("ShowKey5")) dt.Columns.Remove("ShowKey5");

                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID si = new StringID();

                    foreach (DataRow dr in dt.Rows)
                    {
                        // The Contains check keeps each ID once, in first-seen order. The (int)
                        // cast needs the student ID column to hold Int32 values.
                        if (!si.Items.Contains((int)dr[Rs.Strings.学号]))
                            si.Items.Add((int)dr[Rs.Strings.学号]);
                    }


                    // The Session key is "Search" plus swq.Partition. The WeChat handler uses the
                    // same key and the same text file, so whichever ran last decides what the
                    // target page reads.
                    Session["Search" + swq.Partition] = text_temp_filename;

                    VELLEREN.Data2File.WriteFile(si.Ids, text_temp_filename);

                    // Response.Redirect ends the current request by default.
                    Response.Redirect("../media/sms/SendToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    // Without a student ID column there is nothing to send, so only a message is
                    // shown.
                    Message.Show(Messages.未找到合适的数据);
                }
            }
        }

        /// <summary>
        /// Passes the whole cached data file name rather than an ID list, so the target page gets
        /// every column, the ShowKey columns included.
        /// </summary>
        protected void ibnHighSMS_Click(object sender, ImageClickEventArgs e)
        {
            Session["Search" + swq.Partition] = data_temp_filename;

            Response.Redirect("../media/sms/SendHighToStudent.aspx?geturl=" + swq.Web.PathAndQuery());
        }


        /// <summary>
        /// Builds the same distinct ID list as ibnSMS_Click but redirects to the WeChat sending
        /// page.
        /// </summary>
        protected void btnWX_Click(object sender, EventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);

            if (ds != null)
            {
                System.Data.DataTable dt = ds.Tables[0];

                //去掉
                if (dt.Columns.Contains("ShowKey")) dt.Columns.Remove("ShowKey");
                if (dt.Columns.Contains("ShowKey1")) dt.Columns.Remove("ShowKey1");
                if (dt.Columns.Contains("ShowKey2")) dt.Columns.Remove("ShowKey2");
                if (dt.Columns.Contains("ShowKey3")) dt.Columns.Remove("ShowKey3");
                if (dt.Columns.Contains("ShowKey4")) dt.Columns.Remove("ShowKey4");
                if (dt.Columns.Contains("ShowKey5")) dt.Columns.Remove("ShowKey5");

                if (dt != null && dt.Columns.Contains(Rs.Strings.学号))
                {
                    StringID si = new StringID();

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!si.Items.Contains((int)dr[Rs.Strings.学号]))
                            si.Items.Add((int)dr[Rs.Strings.学号]);
                    }


                    Session["Search" + swq.Partition] = text_temp_filename;

                    VELLEREN.Data2File.WriteFile(si.Ids, text_temp_filename);

                    Response.Redirect("../weixin/wxsend.aspx?geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    Message.Show(Messages.未找到合适的数据);
                }
            }
        }
    }

    public class BookLessonDay : autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label labTeacherAndTime;
        protected DropDownList ddlLessons;
        protected Label labLessonMinute;
        protected DropDownList ddlTeacher;
        protected Button Button2;
        protected Button Button4;
        protected Button Button3;
        protected Button Button1;
        protected Button btnJia;
        protected Button btnJian;
        protected VELLEREN.UserCol.BookLessonDay BookLessonDay1;
        protected Button btnSave;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Parsed from the "today" query value on every request, postbacks included, because plain
        /// fields don't survive between requests.
        /// </summary>
        private DateTime cdate = DateTime.MinValue;
        /// <summary>
        /// Recomputed on each Page_Load. True only when cdate falls inside the booking window.
        /// </summary>
        private bool IsYK = false;
        /// <summary>
        /// The candidate slot the student is placing, stored in ViewState so it survives postbacks.
        /// Handlers change its start and length, then add it to BookLessonDay1.Items next to the
        /// background lessons.
        /// </summary>
        public VELLEREN.UserCol.BookLessonDay.Item li
        {
            get
            {
                return this.ViewState["li"] != null ? (VELLEREN.UserCol.BookLessonDay.Item)this.ViewState["li"] : null;
            }
            set
            {
                this.ViewState["li"] = value;
            }
        }
        /// <summary>
        /// The window runs from tomorrow up to swq.AppointDay days ahead. With AppointDay 7 and
        /// today D, days D+1 through D+7 are bookable and D itself isn't. Outside the window, Save
        /// is disabled, a message is shown and the client flag __mt_yue is false.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //上课日期
            cdate = DateTime.Parse(Request.QueryString["today"]);


            /////////有效约课时间
            if (cdate.Date > cDateTime.Now.Date
                && cdate.Date <= cDateTime.Now.Date.AddDays(swq.AppointDay))
            {
                IsYK = true;
                swq.JScript.AddJs("_mt_yk", "var __mt_yue = true;");
            }
            else
            {
                swq.JScript.AddJs("_mt_yk", "var __mt_yue = false;");
                btnSave.Enabled = false;
                Message.Show("非法参数。", true);
            }

            ddlTeacher.Enabled = swq.StuYKSelectTeacher;

            if (!IsPostBack)
            {

                // Resolves the class from StuClassID and keeps its details in ViewState, because
                // later postback handlers read them without querying again. HeadTeacherID falls
                // back to -1, so the "> 0" checks later skip it.
                int ci = (int)db.GetValue("StuClass", "ClassID", "StuClassID", int.Parse(Request.QueryString["StuClassID"]));
                DataTable dt_class = db.Class.GetClass(ci);

                //课程信息
                this.ViewState["ClassID"] = ci;
                this.ViewState["CourseName"] = dt_class.Rows[0]["CourseName"];
                this.ViewState["HeadTeacherName"] = dt_class.Rows[0]["HeadTeacherName"];
                this.ViewState["TeacherName"] = dt_class.Rows[0]["TeacherName"];
                this.ViewState["HeadTeacherID"] = swq.Data.GetInt32(dt_class.Rows[0]["HeadTeacherID"], -1);
                this.ViewState["TeacherID"] = dt_class.Rows[0]["TeacherID"];
                this.ViewState["LessonMinute"] = dt_class.Rows[0]["LessonMinute"];
                this.ViewState["ClassroomID"] = dt_class.Rows[0]["ClassroomID"];

                labLessonMinute.Text = this.ViewState["LessonMinute"].ToString();
                // The format arguments are listed teacher, date, course, but the format places
                // them as course, teacher, date.
                labTeacherAndTime.Text = string.Format("{2}，{0}，{1} ",
                                                           this.ViewState["TeacherName"],
                                                            DateTime.Parse(Request.QueryString["today"]).ToString("M月d日"),
                                                            this.ViewState["CourseName"]);

                Title = string.Format("{0}老师 {1}课表", this.ViewState["TeacherName"], DateTime.Parse(Request.QueryString["today"]).ToString("yyyy年M月d日"));

                // Fills the teacher list with the school's users, limited to teachers when
                // swq.FilterUsers is on, then selects the class's own teacher.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers((int)dt_class.Rows[0]["SchoolID"], swq.FilterUsers ? "IsTeacher=1" : "", "");
                ddlTeacher.DataBind();
                swq.Web.Selected(ddlTeacher, dt_class.Rows[0]["TeacherID"], HistoryKeys.UserID);

                // BindBG reads ddlTeacher.SelectedValue, so it must run after the teacher is
                // selected. InitTimes then adds the candidate on top, and DataBind comes last.
                BindBG();

                InitTimes();


                BookLessonDay1.DataBind();
            }

        }

        /// <summary>
        /// Loads every lesson of the selected teacher on cdate, from 00:00:00 to 23:59:59, and adds
        /// each one as a background item. Lessons of this class get a highlight colour, with a
        /// separate colour when ClassType is 1 and CreateType is 2. All other lessons keep the
        /// default colour.
        /// </summary>
        private void BindBG()
        {
            
                //时间轴背景
                System.Data.DataTable dtBG = VELLEREN.db.LessonTime.GetLessonTime_CreateType(
                        cdate.Date.ToString(),
                        cdate.Date.AddDays(1).AddSeconds(-1).ToString(),
                        0,
                        int.Parse(ddlTeacher.SelectedValue),
                        -1);
                foreach (System.Data.DataRow dr in dtBG.Rows)
                {
                    string color = "#c0c0c0";

                    int classtype = (int)dr["ClassType"];
                    int createType = (int)dr["CreateType"];

                    bool issel = (int)dr["ClassID"] == (int)this.ViewState["ClassID"];

                    if (issel)
                    {
                        color = "#83D662";
                        if (classtype == 1 && createType == 2)
                        {
                            color = "#EECA00";
                        }
                    }


                    // The format uses only slots 2 and 3, giving text such as "09:00~10:30".
                    string time = "{2}~{3}";
                    string[] myArgs = new string[8];
                    myArgs[0] = dr["ClassID"].ToString();
                    myArgs[1] = dr["ClassName"].ToString();
                    myArgs[2] = ((DateTime)dr["StartDate"]).ToString("HH:mm");
                    myArgs[3] = ((DateTime)dr["EndDate"]).ToString("HH:mm");
                    myArgs[4] = dr["LeStateID"].ToString();
                    myArgs[5] = dr["ClassroomName"].ToString();
                    myArgs[6] = dr["TeacherName"].ToString();
                    myArgs[7] = dr["Subject"].ToString();
                    //format
                    string timeName = string.Format(time, myArgs);

                    // Fractional minutes are cut off: a length of 90.5 minutes becomes 90.
                    int minute = (int)(((DateTime)dr["EndDate"]) - ((DateTime)dr["StartDate"])).TotalMinutes;

                    // The &#13; entities put each field on its own line of the tooltip. LessonType
                    // 0 shows a make-up label that depends on Place, and any other type shows the
                    // normal label.
                    string tip = "时间:" + timeName + "&#13;" +
                                  string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                                  dr["ClassID"],
                                  dr["ClassName"],
                                  dr["TeacherName"],
                                  dr["ClassroomName"],
                                  dr["Subject"],
                                  (int)dr["LessonType"] == 0 ?  (swq.Tools.GetInt(dr["Place"]) == 0 ? "补课(本)" : "补课(他)") : "正常");


                    UserCol.BookLessonDay.Item li = new UserCol.BookLessonDay.Item("","");
                    li.Minute = minute;
                    li.StartDate = (DateTime)dr["StartDate"];
                    li.ColorF = color;
                    li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");
                    li.Tip = tip;
                    BookLessonDay1.Items.Add(li);
                }

        }

        /// <summary>
        /// Sets the display zoom to 0.5. When the date is bookable, the candidate starts on cdate
        /// at the current clock time, rounded up to the next multiple of five minutes, and lasts
        /// LessonMinute times the chosen lesson count. At 14:02:30 with 45 × 2 minutes, the slot
        /// runs from 14:05:30 to 15:35:30.
        /// </summary>
        private void InitTimes()
        {
            //时间颗粒度
            BookLessonDay1.Zoom = (decimal)0.5;

            if (IsYK)
            {
                li = new UserCol.BookLessonDay.Item("","");
                
                li.Minute = (int)this.ViewState["LessonMinute"] * int.Parse(ddlLessons.SelectedValue);
                
                DateTime t = new DateTime(cdate.Year, cdate.Month, cdate.Day, cDateTime.Now.Hour, cDateTime.Now.Minute, cDateTime.Now.Second);

                li.StartDate = t.Minute % 5 == 0 ? t : t.AddMinutes(5 - t.Minute % 5);
                li.ColorF = "#FF9696";
                li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");

                // A slot that fails IsTimes is moved to 07:00 by initTimes(false). That call
                // doesn't add the slot to Items, so the first render shows only the background
                // lessons.
                if (IsTimes())
                {
                    BookLessonDay1.Items.Add(li);
                }
                else
                {
                    initTimes(false);
                }
            }
        }

        /// <summary>
        /// The slot must start and end on cdate, start at 07:00 or later, and end before 23:00 or
        /// exactly at 23:00. Seconds are ignored, so 23:00:30 also passes. 21:30 plus 90 minutes
        /// (23:00) is accepted, and 21:35 plus 90 minutes (23:05) is rejected.
        /// </summary>
        private bool IsTimes()
        {
            DateTime s = li.StartDate;
            DateTime e = li.StartDate.AddMinutes(li.Minute);

            if (s.Date != e.Date) { return false; }
            if (s.Date != cdate.Date) { return false; }
            if (e.Date != cdate.Date) { return false; }
            if (s.Hour < 7) { return false; }
            if (e.Hour == 23 && e.Minute == 0) { return true; }
            if (e.Hour > 22) { return false; }

            return true;
        }

        /// <summary>
        /// Resets the start to 07:00 and recomputes the length. If the lesson would run past
        /// midnight, more than 1020 minutes from 07:00, the length is forced to 45 minutes.
        /// </summary>
        private void initTimes(bool bind)
        {
            li.StartDate = new DateTime(cdate.Year, cdate.Month, cdate.Day, 7, 0, 0);
            li.Minute = (int)this.ViewState["LessonMinute"] * int.Parse(ddlLessons.SelectedValue);
            if (li.StartDate.AddMinutes(li.Minute).Date != li.StartDate.Date)
            {
                li.Minute = 45;
            }
            li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");

            if (bind)
            {
                BookLessonDay1.Items.Add(li);
                BookLessonDay1.DataBind();
            }
        }

        /// <summary>
        /// Shifts the start by the given minutes and recomputes the length from the current lesson
        /// count. It doesn't validate; callers check the result with IsTimes.
        /// </summary>
        private void AddMinute(int minutes, bool bind)
        {
            li.StartDate = li.StartDate.AddMinutes(minutes);
            li.Minute = (int)this.ViewState["LessonMinute"] * int.Parse(ddlLessons.SelectedValue);
            li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");

            if (bind)
            {
                BookLessonDay1.Items.Add(li);
                BookLessonDay1.DataBind();
            }
        }

        /// <summary>
        /// Redraws the background first, then shifts the slot by the number in the button's
        /// ToolTip, so the ToolTip's sign sets the direction. A shift that fails IsTimes snaps the
        /// slot back to 07:00.
        /// </summary>
        protected void btnJia_Click(object sender, EventArgs e)
        {
            BindBG();

            int zoom = int.Parse(((Button)sender).ToolTip);

            AddMinute(zoom, false);

            if (IsTimes())
            {
                BookLessonDay1.Items.Add(li);
                BookLessonDay1.DataBind();
            }
            else
            {
                initTimes(true);
            }
        }

        /// <summary>
        /// Same flow as btnJia_Click. The direction and size of the shift come only from this
        /// button's ToolTip.
        /// </summary>
        protected void btnJian_Click(object sender, EventArgs e)
        {
            BindBG();

            int zoom = int.Parse(((Button)sender).ToolTip);

            AddMinute(zoom, false);

            if (IsTimes())
            {
                BookLessonDay1.Items.Add(li);
                BookLessonDay1.DataBind();
            }
            else
            {
                initTimes(true);
            }
        }

        /// <summary>
        /// Only the length changes with the new lesson count; the start stays where it was.
        /// </summary>
        protected void ddlLessons_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindBG();

            li.Minute = (int)this.ViewState["LessonMinute"] * int.Parse(ddlLessons.SelectedValue);
            li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");
            BookLessonDay1.Items.Add(li);

            BookLessonDay1.DataBind();
        }

        /// <summary>
        /// Redraws the background for the newly selected teacher and leaves the candidate slot
        /// unchanged.
        /// </summary>
        protected void ddlTeacher_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindBG();
            BookLessonDay1.Items.Add(li);
            BookLessonDay1.DataBind();
        }

        /// <summary>
        /// Booking is refused when the student isn't on the class or the class has ClassType 0.
        /// With QType 1, the booking is refused when progress plus the chosen lessons exceeds the
        /// total: progress 18, total 20, chosen 3 gives 21, which is refused. With QType 2, it is
        /// refused when the expiry date comes before the slot start. Other QType values get no
        /// extra check.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            string start = null;
            string end = null;

            start = li.StartDate.ToString();
            end = li.StartDate.AddMinutes(li.Minute).ToString();

            Message Call = new Message();

            int stuClassID = int.Parse(Request.QueryString["StuClassID"]);

            //判断对学生班级是否已授权
            bool q = db.Student.ExistStuClass(StuInfo.StudentID, stuClassID);
            if (!q)
            {
                Call.Add("非法提交。");
            }
            else
            {
                DataTable dt = VELLEREN.db.StuClass.GetStuClass(stuClassID, KeyName.StuClassID);
                DataRow dr = dt.Rows[0];

                int type = (int)dr["ClassType"];
                int qType = (int)dr["QType"];
                decimal lessons = (decimal)dr["Lessons"];
                decimal progress = (decimal)dr["CourseProgress"];
                object expiryDate = dr["ExpiryDate"];

                if (type == 0)
                {
                    Call.Add("仅一对一班级可以提前约课。");
                }
                else
                {
                    switch (qType)
                    {
                        case 1:
                            if (progress + int.Parse(ddlLessons.SelectedValue) > lessons)
                            {
                                Call.Add("剩余课时不足。");
                            }
                            break;
                        case 2:
                            if (expiryDate is DateTime && (DateTime)expiryDate < li.StartDate)
                            {
                                Call.Add("课程已到期。");
                            }
                            break;
                    }
                }
            }

            // Continues only when Call.CallValidate() passes.
            if (Call.CallValidate())
            {
                // 仅新建
                if (Request.QueryString["LessonTimeID"] == null)
                {
                    this.VerifyPost();

                    // Looks for lessons of the selected teacher that overlap start to end. The
                    // swq.StuYKConflict setting allows the booking even when overlaps exist.
                    DataTable dt_lt = db.LessonTime.Conflict(int.Parse(ddlTeacher.SelectedValue), start, end);

                    if (dt_lt.Rows.Count == 0 || swq.StuYKConflict)
                    {

                        bool isok = Kernel.LesssonTimeManager.InsertLessonTimeTran((int)this.ViewState["ClassID"],
                           "",
                           start,
                           end,
                           Convert.ToInt32(ddlLessons.SelectedValue),
                           1,    //正常讲课
                           int.Parse(ddlTeacher.SelectedValue),
                           ddlTeacher.SelectedItem.Text.Trim(),
                           this.ViewState["HeadTeacherID"] is int && (int)this.ViewState["HeadTeacherID"] > 0 ? (int)this.ViewState["HeadTeacherID"] : Convert.DBNull,
                           this.ViewState["HeadTeacherName"] is string ? (string)this.ViewState["HeadTeacherName"] : Convert.DBNull,
                           (int)this.ViewState["ClassroomID"],
                            "学员约课",
                           1,                             //已确认.
                           Convert.DBNull,
                           1,                             //正常
                           2,                             //本地
                           StuInfo.StudentID
                               );

                        if (isok)
                        {
                            //通知相关人，预约了课时。
                            string msg = "学生" + StuInfo.StudentName
                                + string.Format("，于{0}预约了{1}【{4}-{5}】{2}课程，请给予确认。",
                                    cDateTime.Now.ToString("M月d日HH:mm分"),
                                    li.StartDate.Date.ToString("M月d日"),
                                    this.ViewState["CourseName"],
                                    ddlLessons.SelectedValue,
                                    li.StartDate.ToString("HH:mm"),
                                    li.StartDate.AddMinutes(li.Minute).ToString("HH:mm"));

                            // Notifies the selected teacher, and the head teacher when one exists.
                            // The message holds the booking time, the lesson date, the course and
                            // the slot's start and end times.
                            swq.SystemMsg.WeiXin.Send_MsgToUser("约课申请", "{姓名}老师-约课申请。", msg, int.Parse(ddlTeacher.SelectedValue), 0, 0);

                            if (this.ViewState["HeadTeacherID"] is int && (int)this.ViewState["HeadTeacherID"] > 0)
                            {
                                swq.SystemMsg.WeiXin.Send_MsgToUser("约课申请", "{姓名}老师-约课申请。", msg, (int)this.ViewState["HeadTeacherID"], 0, 0);
                            }

                            // Leaves the page only after a successful insert. When isok is false,
                            // nothing is shown here.
                            swq.Web.Goto();
                        }
                    }
                    else
                    {
                        // On a conflict the student is told the teacher is busy. The candidate
                        // slot is then added again so it stays visible for another try.
                        Message.Show("主讲老师此时段已被占用，请另外选择合适时间。", MessageMode.Script, true, true);

                        li.Minute = (int)this.ViewState["LessonMinute"] * int.Parse(ddlLessons.SelectedValue);
                        li.Text = li.StartDate.ToString("HH:mm") + " -- " + li.StartDate.AddMinutes(li.Minute).ToString("HH:mm");
                        BookLessonDay1.Items.Add(li);
                        BookLessonDay1.DataBind();
                    }
                }
            }
        }
    }
}
