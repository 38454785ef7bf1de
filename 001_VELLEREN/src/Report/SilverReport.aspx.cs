/*
 * Builds a chart page for a named report. Page_Load reads the report name and its filters from the
 * query string. It calls one private builder method, which fetches rows through db.Report and
 * reshapes them into Name/Value tables. Those tables are collected into a DataSet, and their names
 * t1, t2 … become chart series. Builders for per-day or per-month series put raw timestamped rows
 * into fixed slots, so every series shares the same x-axis labels, while ranked reports are cut by
 * autoRows into a top-N plus one 其它 remainder row. The page then renders either a Silverlight
 * object tag that carries the DataSet XML in base64, or the server-side Chart1 through
 * ChartReport, which replaces the $count placeholder in each title segment with the sum of all
 * plotted values.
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
using System.Web.UI.DataVisualization.Charting;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;


namespace VELLEREN.Report
{
    public partial class SilverReport : autoUserInfo
    {
        /// <summary>
        /// The numeric values matter. The "Chart" query value is cast straight to this enum, and
        /// the Silverlight branch sends (int)renderAs in initParams, so renumbering a member
        /// changes which chart both output paths draw.
        /// </summary>
        public enum RenderAs
        {
            Column = 0,
            Line = 1,
            Pie = 2,
            Bar = 3,
            Area = 4,
            Doughnut = 5,
            StackedColumn = 6,
            StackedColumn100 = 7,
            StackedBar = 8,
            StackedBar100 = 9,
            StackedArea = 10,
            StackedArea100 = 11,
            Bubble = 12,
            Point = 13,
            StreamLineFunnel = 14,
            SectionFunnel = 15,
            Stock = 16,
            CandleStick = 17
        }
        /// <summary>
        /// Maps RenderAs to the charting library's SeriesChartType by switching on the integer
        /// value and overwriting it with the library's own value. StreamLineFunnel (14) and
        /// SectionFunnel (15) have no case, so their raw integers are cast to SeriesChartType
        /// unchanged, as is any value outside the listed cases.
        /// </summary>
        public SeriesChartType GetSeriesChartType(RenderAs renderAs)
        {
            int enumInt = (int)renderAs;
            switch (enumInt)
            {
                case 0:
                    enumInt = (int)SeriesChartType.Column;
                    break;
                case 1:
                    enumInt = (int)SeriesChartType.Line;
                    break;
                case 2:
                    enumInt = (int)SeriesChartType.Pie;
                    break;
                case 3:
                    enumInt = (int)SeriesChartType.Bar;
                    break;
                case 4:
                    enumInt = (int)SeriesChartType.Area;
                    break;
                case 5:
                    enumInt = (int)SeriesChartType.Doughnut;
                    break;
                case 6:
                    enumInt = (int)SeriesChartType.StackedColumn;
                    break;
                case 7:
                    enumInt = (int)SeriesChartType.StackedColumn100;
                    break;
                case 8:
                    enumInt = (int)SeriesChartType.StackedBar;
                    break;
                case 9:
                    enumInt = (int)SeriesChartType.StackedBar100;
                    break;
                case 10:
                    enumInt = (int)SeriesChartType.StackedArea;
                    break;
                case 11:
                    enumInt = (int)SeriesChartType.StackedArea100;
                    break;

                case 12:
                    enumInt = (int)SeriesChartType.Bubble;
                    break;
                case 13:
                    enumInt = (int)SeriesChartType.Point;
                    break;

                case 16:
                    enumInt = (int)SeriesChartType.Stock;
                    break;
                case 17:
                    enumInt = (int)SeriesChartType.Candlestick;
                    break;
            }
            return (SeriesChartType)enumInt;
        }

        /// <summary>
        /// Filled by ChartReport from the ';'-joined lists built in Page_Load. The two arrays are
        /// index-aligned, so entry i of dtseries is the label for the table named in entry i of
        /// dtnames.
        /// </summary>
        string[] dtnames = null;
        string[] dtseries = null;
        /// <summary>
        /// Runs on every request. It picks the report from "reportDb", fills ds with one or more
        /// Name/Value tables, and then hands the result to exactly one of the two renderers. It
        /// returns without binding anything when the request checks below fail.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!swq.Web.WithinRequest()) return;
            // Without a referrer there is no file name for the pattern check, so the page is left
            // empty.
            if (HttpContext.Current.Request.UrlReferrer == null) return;
            string refUrl = HttpContext.Current.Request.UrlReferrer.AbsolutePath;

            // Keeps only the last path segment, lowercased. For example, a referrer path ending in
            // /Report/Market_Media.aspx leaves market_media.aspx for the pattern test.
            int startIndex = refUrl.LastIndexOf('/') + 1;
            refUrl = refUrl.Substring(startIndex, refUrl.Length - startIndex).ToLower();
            // Matching is case-insensitive, so the lowercasing above has no effect on the result.
            // A failed match ends the request before any data query runs.
            bool isMatch = Regex.IsMatch(refUrl, @"[Finance|Market|Affairs]_[a-zA-Z0-9_]+\.aspx", RegexOptions.IgnoreCase);
            if (!isMatch) return;/*不允许直接浏览*/

            DataSet ds = new DataSet();
            // The DataSet name becomes the root element of the XML from GetXml, which the
            // Silverlight branch sends to the client.
            ds.DataSetName = "ds";
            // Selects the case of the switch below. A missing value is null, which falls to the
            // default case and throws.
            string queryName = Request.QueryString["reportDb"];
            string heading = "";
            string reportTitle = "";

            // Default chart size. Some cases override it, and the width/height query values
            // applied after the switch override everything.
            int width = 650;
            int height = 350;

            // Year used by the yearly reports. When it is missing it becomes 0, and building
            // DateTime(0, 1, 1) in the yearly builders then throws ArgumentOutOfRangeException.
            int currentYear = string.IsNullOrEmpty(Request.QueryString["Year"]) ? 0 : (Int32.Parse(Request.QueryString["Year"]));
            // Receives the month, not a day, through the out parameters of Finance_Month and
            // Finance_Month_School.
            int currentDay = 0;

            RenderAs renderAs = RenderAs.Column;

            string StartDate = Request.QueryString["StartDate"];
            // Sets how many years the yearly reports overlay: 1 = selected year only, 2 = adds the
            // previous year, 3 = adds the two previous years. A missing value means 0, which adds
            // no yearly table at all.
            int showMode = int.Parse(Request.QueryString["ShowMode"] ?? "0");
            // Day-of-month label to highlight. It is set only when the requested month is the
            // current month according to cDateTime.Now, and ChartReport colours the point whose
            // Name equals it.
            string toolTipValue = "";

            // Top-N limit from "items". A value of 0 or a missing value means autoRows does no
            // trimming and the per-school loops add every school.
            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            // Each case adds at least one table to ds and sets reportTitle and renderAs. The table
            // names and the optional ChineseName extended property later become series identifiers
            // and legend labels.
            switch (queryName)
            {

                case "媒体效果":
                    {
                        DataTable dt = Media(out reportTitle);

                        // Keeps the rowsCount media with the highest Value and folds the rest into
                        // one 其它 row whose MediaID is 0.
                        dt = autoRows(dt, rowsCount, "MediaID");

                        dt.TableName = "t1";

                        ds.Tables.Add(dt);
                        // The chart type comes from the query. A missing Chart value makes
                        // int.Parse throw, and an unmapped number passes through
                        // GetSeriesChartType unchanged.
                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                    }
                    break;
                case "咨询课程热度":
                    {
                        DataTable dt = Course(out reportTitle);

                        dt = autoRows(dt, rowsCount, "CourseID");

                        dt.TableName = "t1";

                        ds.Tables.Add(dt);
                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                    }
                    break;
                case "今日各校区报名":
                    {
                        // TodaySchoolReg also sets the heading, size and chart type through out
                        // parameters, replacing the defaults set above.
                        DataTable dt = TodaySchoolReg(out heading, out reportTitle, out width, out height, out renderAs);
                        dt = autoRows(dt, rowsCount, "SchoolID");

                        dt.TableName = "t1";
                        ds.Tables.Add(dt);
                        break;
                    }

                case "本月报名":
                    {
                        DataTable dt = null;
                        // Types 0, 1 and 2 chart one measure per day as columns. Type 3 or above
                        // overlays all three measures as lines.
                        int type = Int32.Parse(Request.QueryString["type"]);

                        if (type < 3)
                        {
                            dt = MonthReg(out reportTitle, type);

                            dt.TableName = "t1";
                            ds.Tables.Add(dt);
                            renderAs = SilverReport.RenderAs.Column;
                            string yearAndMonth = Request.QueryString["YearAndMonth"];
                            int year = int.Parse(yearAndMonth.Split('-')[0]);
                            int month = int.Parse(yearAndMonth.Split('-')[1]);

                            // Highlights today only when the chart shows the current month. For
                            // example, viewing the current month on its 15th sets toolTipValue to
                            // "15", which matches the Name of the 15th row built by MonthReg.
                            if (cDateTime.Now.Year == year && cDateTime.Now.Month == month)
                                toolTipValue = cDateTime.Now.Day.ToString();
                        }
                        else
                        {
                            renderAs = RenderAs.Line;

                            // Each MonthReg call overwrites reportTitle, so the combined title for
                            // the three series is built after the last call.
                            dt = MonthReg(out reportTitle, 0);//咨询
                            dt.TableName = "t1";
                            dt.ExtendedProperties.Add("ChineseName", "咨询数");
                            ds.Tables.Add(dt);


                            dt = MonthReg(out reportTitle, 1);//新生
                            dt.TableName = "t2";
                            dt.ExtendedProperties.Add("ChineseName", "新生数");
                            ds.Tables.Add(dt);


                            dt = MonthReg(out reportTitle, 2);//选班
                            dt.TableName = "t3";
                            dt.ExtendedProperties.Add("ChineseName", "选班数");
                            ds.Tables.Add(dt);

                            string yearAndMonth = Request.QueryString["YearAndMonth"];
                            int year = int.Parse(yearAndMonth.Split('-')[0]);
                            int month = int.Parse(yearAndMonth.Split('-')[1]);

                            // The segment after ';' becomes a second title line. ChartReport fills
                            // its $count with the sum across all three series.
                            reportTitle = Request.QueryString["SchoolName"] + "，" + year + "年" + month + "月综合招生人数表;总人数：$count人"; ;
                        }

                        break;
                    }


                case "全年报名":
                    {
                        DataTable dt = null;
                        int type = Int32.Parse(Request.QueryString["type"]);

                        if (type < 3)
                        {

                            // Tables are added oldest first: t1 is two years back and t3 is the
                            // selected year, each a 12-row month series. With showMode 2 only t2
                            // and t3 exist. reportTitle is overwritten on each call, so the title
                            // names the last year built.
                            if (showMode == 3)
                            {
                                dt = YearReg(out reportTitle, currentYear - 2, type);
                                dt.TableName = "t1";
                                dt.ExtendedProperties.Add("ChineseName", (currentYear - 2) + "年");
                                ds.Tables.Add(dt);
                            }

                            if (showMode == 2 || showMode == 3)
                            {
                                dt = YearReg(out reportTitle, currentYear - 1, type);
                                dt.TableName = "t2";
                                dt.ExtendedProperties.Add("ChineseName", (currentYear - 1) + "年");
                                ds.Tables.Add(dt);
                            }

                            if (showMode == 1 || showMode == 2 || showMode == 3)
                            {
                                dt = YearReg(out reportTitle, currentYear, type);
                                dt.TableName = "t3";
                                dt.ExtendedProperties.Add("ChineseName", (currentYear) + "年");
                                ds.Tables.Add(dt);
                            }
                        }
                        else
                        {
                            // With type 3 or above, all three measures are charted for the
                            // selected year only, and showMode is ignored.
                            dt = YearReg(out reportTitle, currentYear, 0);//咨询
                            dt.TableName = "t1";
                            dt.ExtendedProperties.Add("ChineseName", "咨询数");
                            ds.Tables.Add(dt);

                            dt = YearReg(out reportTitle, currentYear, 1);//新生
                            dt.TableName = "t2";
                            dt.ExtendedProperties.Add("ChineseName", "新生数");
                            ds.Tables.Add(dt);


                            dt = YearReg(out reportTitle, currentYear, 2);//选班
                            dt.TableName = "t3";
                            dt.ExtendedProperties.Add("ChineseName", "选班数");
                            ds.Tables.Add(dt);

                            reportTitle = Request.QueryString["SchoolName"] + "，" + currentYear + "年" + "综合招生人数表;总人数：$count人";
                        }

                        // Set after both branches, so every yearly registration chart is drawn as
                        // lines.
                        renderAs = SilverReport.RenderAs.Line;

                        break;
                    }
                case "今日各校区收入":
                    {
                        DataTable dt = Finance_Today(out reportTitle);
                        // Schools are matched on PostSchoolID here, because Finance_Today keys its
                        // table on that column.
                        dt = autoRows(dt, rowsCount, "PostSchoolID");

                        dt.TableName = "t1";
                        ds.Tables.Add(dt);
                        renderAs = SilverReport.RenderAs.Column;
                        break;
                    }
                case "本月收入":
                    {
                        // The out parameters replace currentYear with the requested year and
                        // currentDay with the requested month.
                        DataTable dt = Finance_Month(out reportTitle, out currentYear, out currentDay);
                        dt.TableName = "t1";
                        ds.Tables.Add(dt);


                        renderAs = SilverReport.RenderAs.Column;

                        string yearAndMonth = Request.QueryString["YearAndMonth"];
                        int year = int.Parse(yearAndMonth.Split('-')[0]);
                        int month = int.Parse(yearAndMonth.Split('-')[1]);

                        if (cDateTime.Now.Year == year && cDateTime.Now.Month == month)
                            toolTipValue = cDateTime.Now.Day.ToString();

                        break;
                    }
                case "本月校区收入":
                    {
                        // Builds one daily series per cached school and records each school's
                        // month total. The highest-earning schools are then added first, and
                        // rowsCount caps how many series are drawn.
                        Dictionary<int, DataTable> dataSheets = new Dictionary<int, DataTable>();
                        Dictionary<int, double> tot = new Dictionary<int, double>();

                        DataTable schools = swq.Cache.GetSchool();
                        foreach (DataRow dw in schools.Rows)
                        {
                            int SchoolID = (int)dw["SchoolID"];
                            string SchoolName = (string)dw["SchoolName"];

                            DataTable dt1 = Finance_Month_School(out reportTitle, SchoolID, out currentYear, out currentDay);
                            // SUM over a table with no rows yields DBNull, which is stored as 0,
                            // so a school without income still takes part in the ranking, at the
                            // bottom.
                            object total = dt1.Compute("SUM(Value)", "");
                            // Naming tables after the school ID, for example t7, keeps every
                            // school's table name unique within ds.
                            dt1.TableName = "t" + SchoolID;
                            dt1.ExtendedProperties.Add("ChineseName", SchoolName);
                            // dataSheets holds all built tables, but only the ones reached by the
                            // loop below go into ds.
                            dataSheets.Add(SchoolID, dt1);
                            tot.Add(SchoolID, total == System.Convert.DBNull ? 0 : (double)total);
                        }

                        // 循环列出图表所需的报表
                        int currentItem = 1;
                        // Sorted by total, highest first, and the loop adds tables in that order.
                        // currentItem starts at 1 and rises after each add, so with rowsCount 3
                        // the third add raises it to 4 and ends the loop, leaving exactly three
                        // schools. With rowsCount 0 every school is added.
                        tot = DictionarySort(tot);
                        foreach (int schoolid in tot.Keys)
                        {
                            DataTable dt1 = dataSheets[schoolid];
                            ds.Tables.Add(dt1);
                            currentItem++;
                            if (rowsCount > 0 && currentItem > rowsCount)
                            {
                                break;
                            }
                        }

                        string yearAndMonth = Request.QueryString["YearAndMonth"];
                        int year = int.Parse(yearAndMonth.Split('-')[0]);
                        int month = int.Parse(yearAndMonth.Split('-')[1]);

                        // Same current-month check as the monthly registration chart, so today's
                        // day number is drawn in red on every school's line.
                        if (cDateTime.Now.Year == year && cDateTime.Now.Month == month)
                            toolTipValue = cDateTime.Now.Day.ToString();

                        renderAs = SilverReport.RenderAs.Line;
                        break;
                    }
                case "全年收入":
                    {
                        DataTable dt = null;

                        // Same oldest-first layout as the yearly registration case. Finance_Year
                        // reads SchoolID and Type from the query itself, so only the year changes
                        // between calls.
                        if (showMode == 3)
                        {
                            dt = Finance_Year(out reportTitle, currentYear - 2);
                            dt.TableName = "t1";
                            dt.ExtendedProperties.Add("ChineseName", (currentYear - 2) + "年");
                            ds.Tables.Add(dt);
                        }

                        if (showMode == 2 || showMode == 3)
                        {
                            dt = Finance_Year(out reportTitle, currentYear - 1);
                            dt.TableName = "t2";
                            dt.ExtendedProperties.Add("ChineseName", (currentYear - 1) + "年");
                            ds.Tables.Add(dt);
                        }

                        if (showMode == 1 || showMode == 2 || showMode == 3)
                        {
                            dt = Finance_Year(out reportTitle, currentYear);
                            dt.TableName = "t3";
                            dt.ExtendedProperties.Add("ChineseName", (currentYear) + "年");
                            ds.Tables.Add(dt);
                        }

                        renderAs = SilverReport.RenderAs.Line;
                        break;
                    }

                case "全年校区收入":
                    {
                        Dictionary<int, DataTable> dataSheets = new Dictionary<int, DataTable>();
                        Dictionary<int, double> tot = new Dictionary<int, double>();
                        // Mirrors the monthly per-school case, using 12 monthly sums per school
                        // for currentYear instead of daily sums.
                        DataTable schools = swq.Cache.GetSchool();
                        foreach (DataRow dw in schools.Rows)
                        {
                            int SchoolID = (int)dw["SchoolID"];
                            string SchoolName = (string)dw["SchoolName"];

                            DataTable dt1 = Finance_Year_School(out reportTitle, SchoolID, currentYear);
                            object total = dt1.Compute("SUM(Value)", "");
                            dt1.TableName = "t" + SchoolID;
                            dt1.ExtendedProperties.Add("ChineseName", SchoolName);
                            dataSheets.Add(SchoolID, dt1);
                            // A school with no income in the year is recorded as 0 and ranks last.
                            tot.Add(SchoolID, total == System.Convert.DBNull ? 0 : (double)total);
                        }

                        // 循环列出图表所需的报表
                        int currentItem = 1;
                        // Descending order of yearly totals decides which schools survive the
                        // rowsCount cap below.
                        tot = DictionarySort(tot);
                        foreach (int schoolid in tot.Keys)
                        {
                            DataTable dt1 = dataSheets[schoolid];
                            ds.Tables.Add(dt1);
                            currentItem++;
                            if (rowsCount > 0 && currentItem > rowsCount)
                            {
                                break;
                            }
                        }

                        renderAs = SilverReport.RenderAs.Line;
                        break;
                    }

                case "课程收入分布":
                    {
                        DataTable dt = Finance_Course(out reportTitle);
                        dt = autoRows(dt, rowsCount, "CourseID");

                        dt.TableName = "t1";
                        ds.Tables.Add(dt);
                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                        // Taller canvas for the ranked course chart. The width/height query values
                        // can still override it.
                        height = 550;
                        break;
                    }
                case "全年异动分析":
                    {
                        // Change types 3 to 6 use the same codes that Affairs_Class_ScState labels
                        // 转班, 休学, 退班 and 弃学. Each becomes one line of monthly counts over the
                        // selected year.
                        DataTable dt = Affairs_Change(out reportTitle, currentYear, 3);
                        dt.TableName = "t1";
                        dt.ExtendedProperties.Add("ChineseName", "转班");
                        ds.Tables.Add(dt);

                        dt = Affairs_Change(out reportTitle, currentYear, 4);
                        dt.TableName = "t2";
                        dt.ExtendedProperties.Add("ChineseName", "休学");
                        ds.Tables.Add(dt);

                        dt = Affairs_Change(out reportTitle, currentYear, 5);
                        dt.TableName = "t3";
                        dt.ExtendedProperties.Add("ChineseName", "退班");
                        ds.Tables.Add(dt);


                        dt = Affairs_Change(out reportTitle, currentYear, 6);
                        dt.TableName = "t4";
                        dt.ExtendedProperties.Add("ChineseName", "弃学");
                        ds.Tables.Add(dt);

                        renderAs = SilverReport.RenderAs.Line;
                        break;
                    }

                case "老师排课密度分析":
                    {
                        DataTable dt = Affairs_TeacherCourse(out reportTitle);
                        // The top rowsCount teachers by Value are kept and the rest are summed
                        // into a 其它 row with TeacherID 0.
                        dt = autoRows(dt, rowsCount, "TeacherID");

                        dt.TableName = "t1";
                        ds.Tables.Add(dt);
                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                        height = 550;
                        break;
                    }

                case "班级续报率":
                    {
                        // Class-level chart driven by "classid" rather than a school or date
                        // range. It uses a smaller canvas below, which the query size values can
                        // still override.
                        DataTable dt = Affairs_Class_ContinueReg(out reportTitle);
                        dt.TableName = "t1";
                        ds.Tables.Add(dt);

                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                        height = 370;
                        width = 500;
                        break;
                    }
                case "班级出勤趋势":
                    {
                        DataTable dt = Affairs_Class_LessonTime(out reportTitle);
                        dt.TableName = "t1";
                        ds.Tables.Add(dt);

                        renderAs = SilverReport.RenderAs.Line;
                        height = 370;
                        width = 500;
                        break;
                    }
                case "班级流失率":
                    {
                        DataTable dt = Affairs_Class_ScState(out reportTitle);
                        dt.TableName = "t1";
                        ds.Tables.Add(dt);
                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                        height = 370;
                        width = 500;
                        break;
                    }
                case "全局班级续报率":
                    {
                        DataTable dt = Affairs_Class_ContinueReg2(out reportTitle);
                        dt.TableName = "t1";
                        ds.Tables.Add(dt);

                        renderAs = (SilverReport.RenderAs)int.Parse(Request.QueryString["Chart"]);
                        break;
                    }

                default:
                    // An unknown report name aborts the request with an exception that includes
                    // the requested name.
                    throw new Exception("不存在的表名：" + queryName);
            }

            // Serialized after all tables are added. Only the Silverlight branch uses this XML.
            string xml = ds.GetXml();

            // Applied after the switch, so an explicit width or height in the query wins over any
            // size a case chose.
            if (!string.IsNullOrEmpty(Request.QueryString["width"]))
            {
                width = int.Parse(Request.QueryString["width"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["height"]))
            {
                height = int.Parse(Request.QueryString["height"]);
            }
            // Builds two ';'-joined lists that line up by position. A table without ChineseName
            // adds an empty label. For a single table t1 without ChineseName, the loop yields
            // ";t1" and ";".
            string dataTableNames = "";
            string dataSeries = "";
            foreach (DataTable childDt in ds.Tables)
            {
                dataTableNames += ";" + childDt.TableName;
                if (childDt.ExtendedProperties.Contains("ChineseName"))
                    dataSeries += ";" + childDt.ExtendedProperties["ChineseName"];
                else
                    dataSeries += ";";
            }

            // Drops the leading ';', so the example above becomes "t1" and "". This needs at least
            // one table: with none, Substring(1, -1) throws, which happens for a yearly report
            // whose ShowMode is outside 1 to 3.
            dataTableNames = dataTableNames.Substring(1, dataTableNames.Length - 1);
            dataSeries = dataSeries.Substring(1, dataSeries.Length - 1);

            // Only silver=true, in any letter case, selects the Silverlight object tag. Anything
            // else renders the server-side chart.
            if (Request.QueryString["silver"] != null && Request.QueryString["silver"].ToLower() == "true")
            {
                string code = @"
		  <object data=""data:application/x-silverlight-2,"" type=""application/x-silverlight-2"" width=""{0}px"" height=""{1}px"">
			  <param name=""source"" value=""../ClientBin/SilverReport.{2}""/>
			  <param name=""onerror"" value=""onSilverlightError"" />
			  <param name=""background"" value=""white"" />
			  <param name=""minRuntimeVersion"" value=""3.0.40624.0"" />
			  <param name=""autoUpgrade"" value=""true"" />";

                // {0} and {1} are the pixel size, and {2} is the package extension from
                // swq.SilverExtension appended to the SilverReport source path.
                code = string.Format(code, width, height, swq.SilverExtension);


                // The DataSet XML is sent base64-encoded, and base64 output contains no ',', so
                // the XML cannot add entries to the comma-separated initParams list.
                string strBase64 = swq.Tools.EncodeBase64("UTF-8", xml);

                // Key=value pairs separated by commas. EyeValue carries the highlighted day,
                // RenderAs carries the enum's integer, and Line is fixed at 4, the same last
                // argument the server-side branch passes to ChartReport.
                string initParams = string.Format(@"DataTableNames={0},DataSeries={1},Title={2},Xml={3},EyeValue={4},Width={5},Height={6},RenderAs={7},Line={8}",
                                            dataTableNames,
                                            dataSeries,
                                            reportTitle,

                                            strBase64,
                                            toolTipValue
                                            ,
                                            width,
                                            height,
                                            (int)renderAs, 4
                                          );
                // Attribute-encoding keeps quotes and ampersands in titles or labels inside the
                // value attribute.
                code += string.Format(@"<param name=""initParams"" value=""{0}"" />", HttpUtility.HtmlAttributeEncode(initParams));

                code += @"<a href=""http://go.microsoft.com/fwlink/?LinkID=149156&v=3.0.40624.0"" style=""text-decoration: none;"">
     			  <img src=""http://go.microsoft.com/fwlink/?LinkId=108181"" alt=""获取 Microsoft Silverlight"" style=""border-style: none""/>
			  </a>";


                code += "</object>";
                litCode.Text = code;
                // Only one output is shown: here the server chart is hidden, and in the else
                // branch the literal is hidden.
                Chart1.Visible = false;
            }
            else
            {
                litCode.Visible = false;
                // Renders the same tables, title and highlight server-side through Chart1.
                ChartReport(dataTableNames, dataSeries, reportTitle, ds, toolTipValue, width, height, renderAs, 4);
            }
        }
        /// <summary>
        /// Returns a new dictionary with the same pairs, added in descending order of value by a
        /// list sort with a reversed comparison. For example, {3:10, 5:40, 8:25} is added as 5, 8,
        /// 3. A non-empty input is cleared, so callers must use the returned dictionary. An empty
        /// input gives a new empty dictionary. List.Sort is unstable, so equal totals have no fixed
        /// relative order.
        /// </summary>
        private Dictionary<int, double> DictionarySort(Dictionary<int, double> dic)
        {
            Dictionary<int, double> ndic = new Dictionary<int, double>();
            if (dic.Count > 0)
            {
                List<KeyValuePair<int, double>> lst = new List<KeyValuePair<int, double>>(dic);
                lst.Sort(delegate(KeyValuePair<int, double> s1, KeyValuePair<int, double> s2)
                {
                    return s2.Value.CompareTo(s1.Value);
                });
                dic.Clear();
                foreach (KeyValuePair<int, double> item in lst) ndic.Add(item.Key, item.Value);
            }
            return ndic;
        }


        /// <summary>
        /// Fetches per-media counts for consultations (type 0) or for enrolled students (any other
        /// type) over the date range. It then adds a zero row for every cached media missing from
        /// the result, so every media appears on the chart. rowsCount is passed to the query, and
        /// Page_Load applies it again through autoRows.
        /// </summary>
        private DataTable Media(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int schoolID = System.Int32.Parse(Request.QueryString["SchoolID"]);
            string schoolName = Request.QueryString["SchoolName"];
            int type = System.Int32.Parse(Request.QueryString["type"]);

            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            DataTable dt = null;

            if (type == 0)
            {
                dt = db.Report.Media_Potential(schoolID, startDate, endDate, rowsCount);
                // The first ';' segment is the heading and the second is the total line. $count is
                // left for ChartReport to replace with the sum of plotted values.
                reportTitle = string.Format("{0}，{1}咨询信息媒体效果表;统计总数：$count"
                    , Request.QueryString["SchoolName"]
                    , GetDateText(startDate, endDate));
            }
            else
            {
                dt = db.Report.Media_Student(schoolID, startDate, endDate, rowsCount);
                reportTitle = string.Format("{0}，{1}报名学员媒体效果表;统计总数：$count"
                    , Request.QueryString["SchoolName"]
                    , GetDateText(startDate, endDate));
            }

            // 对齐所有媒体
            dt.PrimaryKey = new DataColumn[] { dt.Columns["MediaID"] };
            // Rows.Find needs the primary key on MediaID set just above, and it is looked up with
            // each cached media's ID cast to int.
            DataTable dt1 = swq.Cache.GetMedia();
            foreach (DataRow dr in dt1.Rows)
            {
                DataRow r = dt.Rows.Find((int)dr["MediaID"]);
                if (r == null)
                {
                    DataRow r1 = dt.NewRow();
                    // Padding rows copy the cached media name into Name and set Value to 0, so
                    // they rank last in autoRows.
                    r1["Name"] = dr["MediaName"];
                    r1["Value"] = 0;
                    r1["MediaID"] = dr["MediaID"];
                    dt.Rows.Add(r1);
                }
            }

            // Returns a separate copy of the padded table rather than the table the query
            // returned.
            return dt.Copy();
        }
        /// <summary>
        /// Same query choice as Media, applied to courses: consultations for type 0, enrolled
        /// students otherwise. Missing courses are not padded, so only courses present in the
        /// result are charted.
        /// </summary>
        private DataTable Course(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int schoolID = System.Int32.Parse(Request.QueryString["SchoolID"]);
            string schoolName = Request.QueryString["SchoolName"];
            int type = System.Int32.Parse(Request.QueryString["type"]);

            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            DataTable dt = null;

            if (type == 0)
            {
                dt = db.Report.Course_Potential(schoolID, startDate, endDate, rowsCount);
                reportTitle = string.Format("{0}，{1}咨询课程分析;统计总数：$count"
                    , Request.QueryString["SchoolName"]
                    , GetDateText(startDate, endDate));
            }
            else
            {
                dt = db.Report.Course_Student(schoolID, startDate, endDate, rowsCount);
                reportTitle = string.Format("{0}，{1}正式学员选课分析;统计总数：$count"
                    , Request.QueryString["SchoolName"]
                    , GetDateText(startDate, endDate));
            }
            dt.PrimaryKey = new DataColumn[] { dt.Columns["CourseID"] };
            return dt.Copy();
        }

        /// <summary>
        /// Per-school counts over the requested date range: type 0 new students, 1 class
        /// enrolments, 2 consultations. Any other type falls back to new students with an empty
        /// title. The out parameters fix the heading to "ColumnReport1", the size to 650×350 and
        /// the chart type to Column.
        /// </summary>
        private DataTable TodaySchoolReg(out string reportName , out string reportTitle , out int width , out int height, out RenderAs renderAs)
        {

            DataTable dt = null;
            reportName = "ColumnReport1";
            renderAs = RenderAs.Column;

            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int type = Int32.Parse(Request.QueryString["Type"]);

            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            switch (type)
            {
                case 0:
                    reportTitle = string.Format("{0}新生人数表;总人数：$count人", GetDateText(startDate, endDate));
                    dt = db.Report.GetStudentDate(startDate, endDate, rowsCount);
                    break;
                case 1:
                    reportTitle = string.Format("{0}选班人数表;总人数：$count人", GetDateText(startDate, endDate));
                    dt = db.Report.GetStuClassDate(startDate, endDate, rowsCount);
                    break;
                case 2:
                    reportTitle = string.Format("{0}咨询人数表;总人数：$count人", GetDateText(startDate, endDate));
                    dt = db.Report.GetPotentialDate(startDate, endDate, rowsCount);
                    break;
                default:
                    reportTitle = "";
                    dt = db.Report.GetStudentDate(startDate, endDate, rowsCount);
                    break;
            }

            // 对齐所有校区
            dt.PrimaryKey = new DataColumn[] { dt.Columns["SchoolID"] };
            DataTable dt1 = swq.Cache.GetSchool();
            foreach (DataRow dr in dt1.Rows)
            {
                DataRow r = dt.Rows.Find((int)dr["SchoolID"]);
                if (r == null)
                {
                    DataRow r1 = dt.NewRow();
                    r1["Name"] = dr["SchoolName"];
                    r1["Value"] = 0;
                    r1["SchoolID"] = dr["SchoolID"];
                    dt.Rows.Add(r1);
                }
            }


            // These fixed values replace the page defaults. The width/height query values applied
            // later in Page_Load can still change them.
            width = 650;
            height = 350;
            return dt.Copy();
        }
        /// <summary>
        /// Turns one school's timestamped rows into one row per day of the month given by
        /// YearAndMonth, split on '-' into year and month. A leap-year February gives 29 rows named
        /// "1" to "29". The query covers the first day up to 23:59:59 on the last day.
        /// </summary>
        private DataTable MonthReg(out string reportTitle, int type)
        {
            DataTable dt = null;

            string yearAndMonth = Request.QueryString["YearAndMonth"];
            int year = int.Parse(yearAndMonth.Split('-')[0]);
            int month = int.Parse(yearAndMonth.Split('-')[1]);

            int schoolID = Int32.Parse(Request.QueryString["SchoolID"]);
            // The start is the first day as a short-date string and the end is a full timestamp
            // string. Both use the current culture's format.
            string standardStartDate = new DateTime(year, month, 1).ToString("d");
            string standardEndDate = new DateTime(year, month, DateTime.DaysInMonth(year, month), 23, 59, 59).ToString();

            switch (type)
            {
                case 0:
                    dt = db.Report.GetPotentialDate(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetStudentDate(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetStuClassDate(schoolID, standardStartDate, standardEndDate);
                    break;
                case 3:
                    break;

            }


            // Column 0 must hold a DateTime. A type outside 0 to 2 leaves dt null, and this loop
            // then throws NullReferenceException.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                // Truncating each timestamp to midnight lets the per-day filter below match every
                // row of that day by equality.
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", System.Type.GetType("System.Int32"));
            int days = DateTime.DaysInMonth(year, month);
            for (int i = 0; i < days; i++)
            {
                DataRow dr = details.NewRow();
                // The format "{1}" uses only the day number and ignores month, so the names are
                // "1", "2" and so on.
                dr[0] = string.Format("{1}", month, i + 1);
                // Counts the rows whose truncated timestamp equals that day's midnight. A day
                // without rows gets 0, so every day keeps its slot in the series.
                dr[1] = dt.Compute("Count(DateAndTime)", string.Format("DateAndTime='{0}'", new DateTime(year, month, i + 1).ToString()));
                details.Rows.Add(dr);
            }

            switch (type)
            {
                case 0:
                    reportTitle = string.Format("{0}，{1}年{2}月份咨询人数表;总人数：$count人", Request.QueryString["SchoolName"], year, month);
                    break;
                case 1:
                    reportTitle = string.Format("{0}，{1}年{2}月份新生人数表;总人数：$count人", Request.QueryString["SchoolName"], year, month);
                    break;
                case 2:
                    reportTitle = string.Format("{0}，{1}年{2}月份选班人数表;总人数：$count人", Request.QueryString["SchoolName"], year, month);
                    break;
                default:
                    reportTitle = "";
                    break;
            }
            return details;
        }
        /// <summary>
        /// Same bucketing as MonthReg, but into 12 monthly rows for the given year. Page_Load calls
        /// it once per overlaid year or once per measure.
        /// </summary>
        private DataTable YearReg(out string reportTitle, int year, int type)
        {
            DataTable dt = null;


            int schoolID = Int32.Parse(Request.QueryString["SchoolID"]);

            string standardStartDate = new DateTime(year, 1, 1).ToString("d");
            string standardEndDate = new DateTime(year, 12, 31, 23, 59, 59).ToString();

            switch (type)
            {
                case 0:
                    dt = db.Report.GetPotentialDate(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetStudentDate(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetStuClassDate(schoolID, standardStartDate, standardEndDate);
                    break;
            }


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                // Collapsing each timestamp to the first of its month lets one equality filter per
                // month count that whole month.
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, 1);
            }

            DataTable details = new DataTable();
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", System.Type.GetType("System.Int32"));
            for (int i = 0; i < 12; i++)
            {
                DataRow dr = details.NewRow();
                // Names are the month numbers "1" to "12", so overlaid years share identical
                // x-axis labels.
                dr[0] = string.Format("{0}", i + 1);
                dr[1] = dt.Compute("Count(DateAndTime)", string.Format("DateAndTime='{0}'", new DateTime(year, i + 1, 1).ToString()));
                details.Rows.Add(dr);
            }

            switch (type)
            {
                case 0:
                    reportTitle = string.Format("{0}，{1}年咨询人数表;总人数：$count人", Request.QueryString["SchoolName"], year);
                    break;
                case 1:
                    reportTitle = string.Format("{0}，{1}年新生人数表;总人数：$count人", Request.QueryString["SchoolName"], year);
                    break;
                case 2:
                    reportTitle = string.Format("{0}，{1}年选班人数表;总人数：$count人", Request.QueryString["SchoolName"], year);
                    break;
                default:
                    reportTitle = "";
                    break;
            }
            return details;
        }

        /// <summary>
        /// Per-school money totals over the date range: type 0 payments, 1 bills, 2 income. Every
        /// cached school missing from the result gets a zero row keyed by PostSchoolID. The total
        /// line puts the currency symbol before $count.
        /// </summary>
        private DataTable Finance_Today(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int type = Int32.Parse(Request.QueryString["Type"]);

            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            reportTitle = string.Format("{0}收入统计表;总收入：{1}$count"
                , GetDateText(startDate, endDate)
                , swq.CurrentCurrencySymbol);

            DataTable dt = null;

            switch (type)
            {
                case 0:
                    dt = db.Report.GetPayment(startDate, endDate, rowsCount);
                    break;
                case 1:
                    dt = db.Report.GetBill(startDate, endDate, rowsCount);
                    break;
                case 2:
                    dt = db.Report.GetIncome(startDate, endDate, rowsCount);
                    break;
            }

            // A type outside 0 to 2 leaves dt null, so this line throws.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["PostSchoolID"] };
            DataTable dt1 = swq.Cache.GetSchool();
            foreach (DataRow dr in dt1.Rows)
            {
                DataRow r = dt.Rows.Find((int)dr["SchoolID"]);
                if (r == null)
                {
                    DataRow r1 = dt.NewRow();
                    r1["Name"] = dr["SchoolName"];
                    r1["Value"] = 0;
                    r1["PostSchoolID"] = dr["SchoolID"];
                    dt.Rows.Add(r1);
                }
            }


            return dt.Copy();
        }
        /// <summary>
        /// Works like MonthReg, but sums PayMoney per day into a double Value instead of counting
        /// rows. The requested year and month are also returned through out parameters.
        /// </summary>
        private DataTable Finance_Month(out string reportTitle, out int year, out int month)
        {

            DataTable dt = null;

            string yearAndMonth = Request.QueryString["YearAndMonth"];
            year = int.Parse(yearAndMonth.Split('-')[0]);
            month = int.Parse(yearAndMonth.Split('-')[1]);

            int schoolID = Int32.Parse(Request.QueryString["SchoolID"]);
            string standardStartDate = new DateTime(year, month, 1).ToString("d");
            string standardEndDate = new DateTime(year, month, DateTime.DaysInMonth(year, month), 23, 59, 59).ToString();


            switch (int.Parse(Request.QueryString["Type"]))
            {
                case 0:
                    dt = db.Report.GetPayment(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetBill(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetIncome(schoolID, standardStartDate, standardEndDate);
                    break;
            }


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            // The Value column is a double, which lets Page_Load cast SUM results to double when
            // ranking schools.
            details.Columns.Add("Value", typeof(double));
            int days = DateTime.DaysInMonth(year, month);
            for (int i = 0; i < days; i++)
            {
                DataRow dr = details.NewRow();
                dr[0] = string.Format("{1}", month, i + 1);
                object v = dt.Compute("SUM(PayMoney)", string.Format("DateAndTime='{0}'", new DateTime(year, month, i + 1).ToString()));
                dr[1] = System.Convert.IsDBNull(v) ? 0 : v;
                details.Rows.Add(dr);
            }

            reportTitle = string.Format("{0}，{1}年{2}月份收入统计表;总收入：{3}$count", Request.QueryString["SchoolName"], year, month, swq.CurrentCurrencySymbol);
            return details;
        }
        /// <summary>
        /// Same as Finance_Month, but for a school passed in by Page_Load, which calls it once per
        /// cached school. The title leaves out the school name because one chart shows several
        /// schools.
        /// </summary>
        private DataTable Finance_Month_School(out string reportTitle, int SchoolID, out int year, out int month)
        {

            DataTable dt = null;

            string yearAndMonth = Request.QueryString["YearAndMonth"];
            year = int.Parse(yearAndMonth.Split('-')[0]);
            month = int.Parse(yearAndMonth.Split('-')[1]);

            int schoolID = SchoolID;
            string standardStartDate = new DateTime(year, month, 1).ToString("d");
            string standardEndDate = new DateTime(year, month, DateTime.DaysInMonth(year, month), 23, 59, 59).ToString();


            switch (int.Parse(Request.QueryString["Type"]))
            {
                case 0:
                    dt = db.Report.GetPayment(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetBill(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetIncome(schoolID, standardStartDate, standardEndDate);
                    break;
            }


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", typeof(double));
            int days = DateTime.DaysInMonth(year, month);
            for (int i = 0; i < days; i++)
            {
                DataRow dr = details.NewRow();
                dr[0] = string.Format("{1}", month, i + 1);
                object v = dt.Compute("SUM(PayMoney)", string.Format("DateAndTime='{0}'", new DateTime(year, month, i + 1).ToString()));
                dr[1] = System.Convert.IsDBNull(v) ? 0 : v;
                details.Rows.Add(dr);
            }

            // Every per-school call writes the same title, so the chart heading does not depend on
            // which school was built last.
            reportTitle = string.Format("{0}年{1}月份各校区收入统计表;总收入：{2}$count",  year, month, swq.CurrentCurrencySymbol);
            return details;
        }

        /// <summary>
        /// Sums PayMoney per month for the query's school and payment type over one year, giving 12
        /// rows with 0 for months without rows. Page_Load calls it up to three times for
        /// consecutive years.
        /// </summary>
        private DataTable Finance_Year(out string reportTitle, int year)
        {
            DataTable dt = null;

            int schoolID = Int32.Parse(Request.QueryString["SchoolID"]);
            int type = Int32.Parse(Request.QueryString["Type"]);
            string standardStartDate = new DateTime(year, 1, 1).ToString("d");
            string standardEndDate = new DateTime(year, 12, 31, 23, 59, 59).ToString();

            switch (type)
            {
                case 0:
                    dt = db.Report.GetPayment(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetBill(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetIncome(schoolID, standardStartDate, standardEndDate);
                    break;
            }


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                // Collapsing each timestamp to the first of its month makes the equality filter
                // below cover the whole month.
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, 1);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", typeof(double));
            for (int i = 0; i < 12; i++)
            {
                DataRow dr = details.NewRow();
                dr[0] = string.Format("{0}", i + 1);
                object v = dt.Compute("SUM(PayMoney)", string.Format("DateAndTime='{0}'", new DateTime(year, i + 1, 1).ToString()));
                dr[1] = System.Convert.IsDBNull(v) ? 0 : v;
                details.Rows.Add(dr);
            }

            reportTitle = string.Format("{0}，{1}年收入统计表;总收入：{2}$count", Request.QueryString["SchoolName"], year, swq.CurrentCurrencySymbol);
            return details;
        }
        /// <summary>
        /// Yearly counterpart of Finance_Month_School. It builds the 12 monthly sums for one
        /// school, and Page_Load calls it for each cached school in currentYear.
        /// </summary>
        private DataTable Finance_Year_School(out string reportTitle, int SchoolID, int year)
        {
            DataTable dt = null;

            int schoolID = SchoolID;
            int type = Int32.Parse(Request.QueryString["Type"]);
            string standardStartDate = new DateTime(year, 1, 1).ToString("d");
            string standardEndDate = new DateTime(year, 12, 31, 23, 59, 59).ToString();

            switch (type)
            {
                case 0:
                    dt = db.Report.GetPayment(schoolID, standardStartDate, standardEndDate);
                    break;
                case 1:
                    dt = db.Report.GetBill(schoolID, standardStartDate, standardEndDate);
                    break;
                case 2:
                    dt = db.Report.GetIncome(schoolID, standardStartDate, standardEndDate);
                    break;
            }


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, 1);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", typeof(double));
            for (int i = 0; i < 12; i++)
            {
                DataRow dr = details.NewRow();
                dr[0] = string.Format("{0}", i + 1);
                object v = dt.Compute("SUM(PayMoney)", string.Format("DateAndTime='{0}'", new DateTime(year, i + 1, 1).ToString()));
                dr[1] = System.Convert.IsDBNull(v) ? 0 : v;
                details.Rows.Add(dr);
            }

            reportTitle = string.Format("{0}年各校区收入统计表;总收入：{1}$count", year, swq.CurrentCurrencySymbol);
            return details;
        }

        /// <summary>
        /// A single query that returns course income already shaped as Name/Value rows. Page_Load
        /// trims it with autoRows on CourseID.
        /// </summary>
        private DataTable Finance_Course(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int schoolID = System.Int32.Parse(Request.QueryString["SchoolID"]);
            string schoolName = Request.QueryString["SchoolName"];
            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            DataTable dt = null;

            dt = db.Report.Finance_Course(schoolID, startDate, endDate, rowsCount);

            reportTitle = string.Format("{0}，{1}课程收入分析;总收入：{2}$count"
                , Request.QueryString["SchoolName"]
                , GetDateText(startDate, endDate)
                , swq.CurrentCurrencySymbol);

            return dt.Copy();
        }

        /// <summary>
        /// Counts one change type per month for the query's school over a year, giving 12 rows.
        /// Page_Load calls it once for each of the change types 3 to 6, producing four aligned
        /// series.
        /// </summary>
        private DataTable Affairs_Change(out string reportTitle, int year, int changeType)
        {
            DataTable dt = null;


            int schoolID = Int32.Parse(Request.QueryString["SchoolID"]);

            string standardStartDate = new DateTime(year, 1, 1).ToString("d");
            string standardEndDate = new DateTime(year, 12, 31, 23, 59, 59).ToString();

            dt = db.Report.GetChange(schoolID, changeType, standardStartDate, standardEndDate);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtTime = (System.DateTime)dt.Rows[i][0];
                dt.Rows[i][0] = new DateTime(dtTime.Year, dtTime.Month, 1);
            }

            DataTable details = new DataTable("tab");
            details.Columns.Add("Name", System.Type.GetType("System.String"));
            details.Columns.Add("Value", typeof(double));
            for (int i = 0; i < 12; i++)
            {
                DataRow dr = details.NewRow();
                dr[0] = string.Format("{0}", i + 1);
                // Count returns 0 for months without rows. The DBNull check is harmless here and
                // keeps the same pattern as the SUM builders.
                object v = dt.Compute("Count(DateAndTime)", string.Format("DateAndTime='{0}'", new DateTime(year, i + 1, 1).ToString()));
                dr[1] = System.Convert.IsDBNull(v) ? 0 : v;
                details.Rows.Add(dr);
            }


            reportTitle = string.Format("{0}，{1}年学员异动信息表;总人次：$count"
                , Request.QueryString["SchoolName"], year);

            return details;
        }
        /// <summary>
        /// Teacher workload over the date range. The query's type and rowsCount go straight to the
        /// database call, and autoRows in Page_Load trims again by TeacherID.
        /// </summary>
        private DataTable Affairs_TeacherCourse(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int schoolID = System.Int32.Parse(Request.QueryString["SchoolID"]);
            string schoolName = Request.QueryString["SchoolName"];
            int type = System.Int32.Parse(Request.QueryString["type"]);
            int rowsCount = int.Parse(Request.QueryString["items"] ?? "0");

            DataTable dt = null;

            dt = db.Report.Affairs_TeacherCourse(schoolID, startDate, endDate, type, rowsCount);

            reportTitle = string.Format("{0}，{1}老师代课分析;总小时：$count"
                , Request.QueryString["SchoolName"]
                , GetDateText(startDate, endDate), swq.CurrentCurrencySymbol);

            return dt.Copy();
        }

        /// <summary>
        /// Replaces column 0 of each row with a label chosen by the row's ID: 0, 1 and 2 map to 试听,
        /// 新增 and 续报, and any other ID gets an empty label. The direct (int) cast needs ID to be
        /// stored as an Int32.
        /// </summary>
        private DataTable Affairs_Class_ContinueReg(out string reportTitle)
        {
            int type = System.Int32.Parse(Request.QueryString["type"]);

            DataTable dt = null;
            dt = db.Report.Affairs_Class_ContinueReg(Int32.Parse(Request.QueryString["classid"]), type);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = "";
                switch ((int)dt.Rows[i]["ID"])
                {
                    case 0:
                        str = "试听";
                        break;
                    case 1:
                        str = "新增";
                        break;
                    case 2:
                        str = "续报";
                        break;
                }

                // Column 0 becomes the Name used for the point label, so it must accept a string.
                dt.Rows[i][0] = str;
            }

            reportTitle = "班级试听、新增、续报分析表";
            return dt.Copy();
        }

        /// <summary>
        /// Replaces column 0 with StartDate formatted as a two-digit year, month and day without
        /// padding. These become the x-axis labels of the attendance line chart.
        /// </summary>
        private DataTable Affairs_Class_LessonTime(out string reportTitle)
        {
            DataTable dt = null;
            dt = db.Report.Affairs_Class_LessonTime(Int32.Parse(Request.QueryString["classid"]));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = ((DateTime)(dt.Rows[i]["StartDate"])).ToString("yy-M-d");
                dt.Rows[i][0] = str;
            }
            reportTitle = "班级学员出勤趋势分析";

            return dt.Copy();
        }

        /// <summary>
        /// Labels each row by its status ID from 1 to 6. These are the same codes that
        /// Affairs_Change charts as change types 3 to 6 for 转班, 休学, 退班 and 弃学. Other IDs get an
        /// empty label.
        /// </summary>
        private DataTable Affairs_Class_ScState(out string reportTitle)
        {
            int type = System.Int32.Parse(Request.QueryString["type"]);

            DataTable dt = null;
            dt = db.Report.Affairs_Class_ScState(Int32.Parse(Request.QueryString["classid"]));

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = "";

                switch ((int)dt.Rows[i]["ID"])
                {
                    case 1:
                        str = "在读";
                        break;
                    case 2:
                        str = "插班在读";
                        break;
                    case 3:
                        str = "转班";
                        break;
                    case 4:
                        str = "休学";
                        break;
                    case 5:
                        str = "退班";
                        break;
                    case 6:
                        str = "弃学";
                        break;
                }

                dt.Rows[i][0] = str;
            }

            reportTitle = "班级学员流失比例";
            return dt.Copy();
        }


        /// <summary>
        /// School-wide version of the class continuation chart over a date range. type 0 labels ID
        /// 2 as 续报 and type 1 labels it as 续费, and ID -1 is labelled 未知.
        /// </summary>
        private DataTable Affairs_Class_ContinueReg2(out string reportTitle)
        {
            string startDate = Request.QueryString["StartDate"];
            string endDate = Request.QueryString["EndDate"];
            int schoolID = System.Int32.Parse(Request.QueryString["SchoolID"]);
            int type = Int32.Parse(Request.QueryString["type"]);//0.续报 1.续费

            DataTable dt = null;
            dt = db.Report.Affairs_Class_ContinueReg(type, schoolID, startDate, endDate);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = "";
                // Convert.ToInt32 accepts any numeric type for ID, unlike the direct cast in
                // Affairs_Class_ContinueReg.
                switch (Convert.ToInt32(dt.Rows[i]["ID"]))
                {
                    case -1:
                        str = "未知";
                        break;
                    case 0:
                        str = "试听";
                        break;
                    case 1:
                        str = "新增";
                        break;
                    case 2:
                        if (type == 0)
                            str = "续报";
                        else
                            str = "续费";
                        break;
                }

                dt.Rows[i][0] = str;
            }

            // The total line is not included here, so the chart shows a single title line.
            reportTitle = string.Format("{0}，{1}新增、{2}分析表"
                , Request.QueryString["SchoolName"], GetDateText(startDate, endDate), type == 0 ? "续报" : "续费");
            return dt.Copy();
        }






        /// <summary>
        /// Keeps the rowsCount rows with the highest Value, sorts them by Name, and appends one 其它
        /// row holding the sum of all remaining rows, with idname set to 0. For example, values 50,
        /// 30, 20, 10 with rowsCount 2 keep 50 and 30 and add 其它 = 30. When the input has no more
        /// than rowsCount rows, no 其它 row is added.
        /// </summary>
        public static DataTable autoRows(DataTable dt, int rowsCount, string idname)
        {
            // With rowsCount 0 the same table is returned untouched: no sort and no 其它 row.
            if (rowsCount == 0)
            {
                return dt;
            }

            if (string.IsNullOrEmpty(idname))
            {
                idname = "CourseID";
            }

            DataTable ndt = new DataTable();

            // Clone copies only the column layout, so ndt starts empty with the same columns as
            // dt.
            ndt = dt.Clone();

            int i = 0;
            // -1 marks that no row went past the limit. The first overflow row resets it to 0
            // before adding.
            decimal yi = decimal.MinusOne;
            // An empty filter selects every row, ordered by Value with the highest first.
            DataRow[] drs = dt.Select("", "Value desc");

            foreach (DataRow dr in drs)
            {
                if (i < rowsCount)
                {
                    DataRow ndr = ndt.NewRow();
                    // Copies only the first three columns by position, so the source table's first
                    // three columns must include Name, Value and the id column.
                    ndr[0] = dr[0];
                    ndr[1] = dr[1];
                    ndr[2] = dr[2];
                    ndt.Rows.Add(ndr);
                }
                else
                {
                    // A negative rowsCount sends every row into the remainder, leaving only the 其它
                    // row.
                    decimal str = Convert.ToDecimal(dr["Value"]);
                    if (yi == decimal.MinusOne)
                    {
                        yi = 0;
                    }
                    yi += str;
                }

                i++;
            }



            DataView dv = ndt.DefaultView;
            // Kept rows are re-sorted by Name as text, so the value ranking is not kept in the
            // output order. ToTable makes that order permanent.
            dv.Sort = "Name asc";
            DataTable dt3 = dv.ToTable();

            if (yi != decimal.MinusOne)
            {

                // Added after the sort, so 其它 is always the last point on the chart.
                DataRow dr0 = dt3.NewRow();
                dr0["Name"] = "其它";
                dr0["Value"] = yi;
                dr0[idname] = 0;
                dt3.Rows.Add(dr0);
            }




            return dt3;
        }

        /// <summary>
        /// Builds the date phrase used in titles. Equal dates give that single date. A range
        /// running from the first to the last day of one month gives the month number followed by
        /// 月份. Anything else gives the raw start and end strings joined by 至. Both inputs must
        /// parse with DateTime.Parse, or the call throws.
        /// </summary>
        private string GetDateText(string startDate, string endDate)
        {
            string str = "";
            DateTime date1 = DateTime.Parse(startDate);
            DateTime date2 = DateTime.Parse(endDate);

            if (date1 == date2)
            {
                // A single date uses the current culture's short-date format followed by one
                // space.
                str = string.Format("{0} ", date1.ToString("d"));
            }
            else
            {
                if (date1.Year == date2.Year && date1.Month == date2.Month)
                {
                    int days = DateTime.DaysInMonth(date1.Year, date1.Month);
                    if (date1.Day == 1 && date2.Day == days)
                    {
                        // For example, a start on day 1 and an end on day 30 of a 30-day month
                        // gives that month's number followed by 月份. An end on day 29 falls through
                        // to the range text.
                        str = string.Format("{0}月份", date1.Month);
                    }
                }
            }

            if (str == "")
            {
                // The query strings are used as given, not reformatted, so the title shows the
                // dates exactly as the caller passed them.
                str = string.Format("{0}至{1}", startDate, endDate);
            }
            return str;
        }




        /// <summary>
        /// Draws the tables on Chart1: one series per table name, one point per row, and one title
        /// per ';' segment with $count replaced by the sum of every row's Value across all series.
        /// The line argument is not read here.
        /// </summary>
        private void ChartReport(string dataTableNames, string dataSeries, string reportTitle, DataSet ds, string eyeValue, int width, int height, RenderAs renderAs, int line)
        {
            List<Color> color = swq.Tools.GetColor();
            // Splitting the lists from Page_Load gives index-aligned names and labels. An empty
            // dataSeries still gives one empty label for the single table.
            dtnames = dataTableNames.Trim().Split(';');
            dtseries = dataSeries.Trim().Split(';');

            decimal total = 0;

            Chart1.Width = width;
            Chart1.Height = height;
            Chart1.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = false;
            // Interval 1 asks for an x label on every point. Crowded labels shrink their font
            // instead of being skipped.
            Chart1.ChartAreas["ChartArea1"].AxisX.Interval = 1;
            Chart1.ChartAreas["ChartArea1"].AxisX.IntervalAutoMode = System.Web.UI.DataVisualization.Charting.IntervalAutoMode.VariableCount;
            Chart1.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle = System.Web.UI.DataVisualization.Charting.LabelAutoFitStyles.DecreaseFont;


            // Pie charts always get a free-standing legend. Other types get a legend docked to
            // ChartArea1 only when the label list is non-empty, so a single unnamed table is
            // charted without a legend.
            if (renderAs == RenderAs.Pie)
            {
                System.Web.UI.DataVisualization.Charting.Legend legend = new System.Web.UI.DataVisualization.Charting.Legend();
                legend.Name = "Default";
                Chart1.Legends.Add(legend);
            }
            else
                if (dataSeries.Length > 0)
                {
                    System.Web.UI.DataVisualization.Charting.Legend legend = new System.Web.UI.DataVisualization.Charting.Legend();
                    legend.Name = "Default";
                    legend.DockedToChartArea = "ChartArea1";

                    Chart1.Legends.Add(legend);
                }



            for (int i = 0; i < dtnames.Length; i++)
            {
                // Tables are looked up by the names Page_Load joined from ds.Tables, so every name
                // is present.
                DataTable dt = ds.Tables[dtnames[i]];
                System.Web.UI.DataVisualization.Charting.Series series = new System.Web.UI.DataVisualization.Charting.Series();
                // Unnamed tables get an empty series name and legend text.
                series.Name = dtseries[i];
                series.AxisLabel = dtseries[i];


                series.ChartType = GetSeriesChartType(renderAs);
                series.XValueType = System.Web.UI.DataVisualization.Charting.ChartValueType.Auto;

                int n = 0;
                System.Web.UI.DataVisualization.Charting.DataPoint point;

                foreach (DataRow dr in dt.Rows)
                {
                    // Rounded to two decimals for display only. The total below adds the unrounded
                    // Value.
                    double y = Math.Round(Convert.ToDouble(dr["Value"]), 2);
                    point = new System.Web.UI.DataVisualization.Charting.DataPoint();
                    point.AxisLabel = dr["Name"].ToString();
                    point.YValues.SetValue(y, 0);
                    point.BorderWidth = 2;
                    point.IsValueShownAsLabel = true;
                    point.LabelToolTip = dr["Name"].ToString() + " , " + y;

                    // Column and bar charts give each point its own palette colour by index n.
                    // Other chart types keep one colour per series.
                    if (series.ChartType == System.Web.UI.DataVisualization.Charting.SeriesChartType.Column ||
                        series.ChartType == System.Web.UI.DataVisualization.Charting.SeriesChartType.Bar)
                    {
                        point.Color = swq.Tools.GetColor(color, n);
                    }

                    if (!string.IsNullOrEmpty(eyeValue))
                    {
                        if (dr["Name"].ToString() == eyeValue)
                        {
                            // The highlight is applied after the palette colour, so the day
                            // matching eyeValue is always drawn in red.
                            point.Color = Color.FromArgb(255, 255, 0, 0);
                        }
                    }

                    series.Points.Add(point);

                    // The total runs across all series, so a three-series chart shows the combined
                    // sum in its title.
                    total += Convert.ToDecimal(dr["Value"]);

                    n++;
                }

                Chart1.Series.Add(series);
            }


            // Each ';' segment becomes its own title line, in order, for example a heading and
            // then a total line.
            string[] strs = reportTitle.Split(';');

            foreach (string str in strs)
            {
                // f2 is used only when the default string contains '.', so a total of 1234 shows
                // as "1234" and 1234.5 as "1234.50".
                string rtitle = str.Replace("$count", total.ToString().Contains(".") ? total.ToString("f2") : total.ToString());
                Chart1.Titles.Add(rtitle);
            }
        }
    }
}
