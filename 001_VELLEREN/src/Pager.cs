/*
 * Pages the rows of an OLE DB query for an ASP.NET page and renders the matching pager HTML.
 * accRecord reads the page index, the page size and the allshow switch from the current request.
 * It counts the rows and stores the page count, first-row offset and row count of the current page
 * on the VirtualRecord. It then fetches only that page, either through a ROW_NUMBER window on SQL
 * Server newer than 2000 or by letting the data adapter skip rows. The PagerButton overloads, the
 * _mobile_PagerButton variants and getPrevPage/getNextPage only read those VirtualRecord fields
 * back, so accRecord must run on the same record first. Page numbers in URLs are 1-based,
 * CurrentPageIndex is 0-based, and every link comes from a format string whose {0} receives the
 * page number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace VELLEREN
{

    /// <summary>
    /// 通用分页类
    ///</summary> 
    public class Pager
    {
        /// <summary>
        /// 每页 20 条
        /// </summary>
        public const int PageSize20 = 20;

        /// <summary>
        /// 按 VirtualRecord 的分页设置查询当前页的记录
        /// </summary>
        /// <param name="Comm">执行查询的命令, CommandText 为原始查询语句</param>
        /// <param name="record">分页设置, 同时返回统计信息</param>
        /// <returns>当前页的记录集合</returns>
        public static DataTable accRecord(OleDbCommand Comm, VirtualRecord record)
        {

            // A page parameter in the query string overrides whatever index the record already
            // holds. Its value is 1-based, so "?p=3" with PageName "p" gives CurrentPageIndex 2. A
            // value int.Parse cannot read makes it throw a FormatException.
            if (!string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString[record.PageName]))
            {

                record.CurrentPageIndex = int.Parse(System.Web.HttpContext.Current.Request.QueryString[record.PageName] ?? "1") - 1;
            }


            // pageSize is the working size for the rest of the method; the record's PageSize
            // itself is never changed here.
            int pageSize = record.PageSize;

            if (record.autoPageSize)
            {
                // With autoPageSize the visitor's choice from the query string or the stored
                // cookie replaces the configured size (see getPageSize).
                pageSize = getPageSize(record);
            }

            // -1 marks that no TodayTopCount remainder has been computed yet.
            int lastPageRecordCount = -1;

            // The TodayTopCount layout only applies in the paged view, so it is skipped when
            // allshow is present in the query.
            if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {
                if (record.TodayTopCount > 0)
                {
                    // The TodayTopCount rows are laid out so that they end exactly on a page
                    // boundary, and the remainder becomes a short first page. Example:
                    // TodayTopCount 45 and pageSize 20 give a remainder of 5. Page 0 then holds 5
                    // rows and pages 1 and 2 hold 20 each, ending at row 45. Without a page
                    // parameter, the default index is 45/20+1 = 3, the page right after those
                    // rows.
                    lastPageRecordCount = record.TodayTopCount % pageSize;

                    if (lastPageRecordCount == -1 || lastPageRecordCount == 0)
                    {
                        // A multiple of pageSize needs no short first page. The default index is
                        // then TodayTopCount/pageSize, e.g. 40/20 = 2, which is the page starting
                        // at row 40.
                        if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString[record.PageName])) record.CurrentPageIndex = (record.TodayTopCount / pageSize);
                    }
                    else
                    {
                        // A positive StartPageRecordCount is what later switches the page count
                        // and row offsets to the short-first-page layout.
                        record.StartPageRecordCount = lastPageRecordCount;

                        if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString[record.PageName])) record.CurrentPageIndex = (record.TodayTopCount / pageSize) + 1;

                    }

                }
            }


            // AllShow only enables the show-everything mode; it takes effect together with allshow
            // in the query string.
            bool AllShow = record.AllShow;



            // orginalSql keeps the full text, including ORDER BY, for the final fetch. selectSql
            // loses its ORDER BY so that it can be nested inside count and window queries.
            string orginalSql = Comm.CommandText;

            string selectSql = Comm.CommandText;

            // "(select 0)" is the ordering given to ROW_NUMBER when the query has none, because
            // the OVER clause requires an ORDER BY.
            string orderbySql = "(select 0)";



            // Only the first "order by" in the text is found, in any letter case. For "select a
            // from t order by a desc", everything after it (" a desc") becomes the ordering.
            int orderbyIndex = selectSql.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase);


            if (orderbyIndex > -1)
            {
                // 8 is the length of "order by", so the ordering text starts right after the
                // keyword.
                orderbySql = selectSql.Substring(orderbyIndex + 8);
                selectSql = selectSql.Substring(0, orderbyIndex);
            }

            // The count wraps the query without its ORDER BY, because SQL Server rejects ORDER BY
            // in a derived table unless TOP is also given.
            Comm.CommandText = "select count(*) from (" + selectSql + ") as mtb";

            // maxrecord starts as the full row count and may be lowered by the topLoop cap below.
            int maxrecord = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);//所有记录条数

            // allRecordCount always keeps the uncapped total, which the statistics show next to
            // the capped count.
            record.allRecordCount = maxrecord;

            // A result shorter than one page drops the short-first-page layout, so it shows as one
            // ordinary page. Any index set from TodayTopCount is pulled back by the range clamp
            // further down.
            if (record.allRecordCount < pageSize)
            {
                record.TodayTopCount = 0;
                record.StartPageRecordCount = 0;
            }

            // The row cap runs for SQL Server databases, and for any database whose SqlVersion is
            // 2000 or lower. It only applies when the total exceeds a positive topLoop.
            if (swq.DatabaseType == DatabaseType.SqlServer || swq.SqlVersion <= 2000)
            {
                if (record.allRecordCount > record.topLoop)
                {
                    if (record.topLoop > 0)
                    {
                        // The TOP clause has to follow DISTINCT when the query has one, so it goes
                        // 8 characters past "distinct", otherwise 6 characters past the first
                        // "select". The position is found in selectSql but applied to orginalSql;
                        // this works because selectSql is a prefix of orginalSql.
                        int distinctindex = selectSql.IndexOf("distinct", StringComparison.CurrentCultureIgnoreCase);

                        if (distinctindex >= 0)
                        {
                            // TOP 99.999999 PERCENT lets the query keep its ORDER BY inside the
                            // derived table that the next statement wraps it in, which SQL Server
                            // would otherwise refuse.
                            orginalSql = orginalSql.Insert(distinctindex + 8, " top 99.999999 PERCENT ");
                        }
                        else
                        {
                            distinctindex = selectSql.IndexOf("select", StringComparison.CurrentCultureIgnoreCase) + 6;
                            orginalSql = orginalSql.Insert(distinctindex, " top 99.999999 PERCENT ");
                        }
                        // 取前 record.topLoop 条记录进行统计.
                        orginalSql = "select top " + record.topLoop + " * from (" + orginalSql + ") as temptable";



                        // Counts the rows of the capped query, so the result is never more than
                        // topLoop.
                        Comm.CommandText = "select count(*) from (" + orginalSql + ") as mtb";

                        int toprecord = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);//所有记录条数

                        record.topRecordCount = toprecord;

                        // Example: 12000 rows with topLoop 10000 give toprecord 10000. RecordCount
                        // then becomes 10000 and IsTop is set, while allRecordCount keeps 12000
                        // for the "仅显示" statistics. On the ROW_NUMBER path orginalSql is rebuilt
                        // later, so only this capped count carries over there.
                        if (maxrecord > record.topRecordCount && record.topRecordCount > 0)
                        {
                            maxrecord = record.topRecordCount;
                            record.IsTop = true;
                        }
                    }

                }
            }


            // RecordCount is the count the page layout is computed from, so it is the capped count
            // when IsTop is set.
            record.RecordCount = maxrecord;//所有记录条数

            if (AllShow && !string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {
                // With AllShow enabled and allshow in the query, the whole result becomes a single
                // page of maxrecord rows.
                pageSize = maxrecord;
            }

            //计算末页记录数
            if (record.StartPageRecordCount <= 0)
            {
                // Ordinary layout. Example: 45 rows at 20 per page leave a remainder of 5, so
                // PageCount is 45/20+1 = 3 and the last page has 5 rows. 40 rows leave a remainder
                // of 0, so PageCount is 2 and the last page is a full 20. Zero rows give zero
                // pages and skip the division.
                record.LastPageRecordCount = record.RecordCount == 0 ? 0 : record.RecordCount % pageSize;
                if (record.LastPageRecordCount == 0)
                {
                    record.PageCount = record.RecordCount == 0 ? 0 : record.RecordCount / pageSize;
                    record.LastPageRecordCount = pageSize;
                }
                else
                {
                    record.PageCount = (record.RecordCount / pageSize) + 1;
                }
            }
            else
            {
                // Short-first-page layout. Example: 100 rows, StartPageRecordCount 5 and pageSize
                // 20 give a last page of (100-5)%20 = 15 rows. There are (100-5)/20 = 4 full
                // pages, so PageCount is 1+4+1 = 6, covering 5+80+15 = 100 rows.
                record.LastPageRecordCount = record.RecordCount == 0 ? 0 : (record.RecordCount - record.StartPageRecordCount) % pageSize;

                // The full-page count is taken from allRecordCount, the uncapped total, while the
                // remainder above uses RecordCount.
                int tempPageCount = (record.allRecordCount - record.StartPageRecordCount) / pageSize;

                record.PageCount = 1 + tempPageCount + (record.LastPageRecordCount > 0 ? 1 : 0);

                // A remainder of 0 means the last page is a full page.
                if (record.LastPageRecordCount == 0) record.LastPageRecordCount = pageSize;


            }


            if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString[record.PageName]))
            {
                // Without a page parameter, CurrentPageDefalut chooses the starting page: the
                // first, the last, or for Today the index already set from TodayTopCount, which is
                // left as it is.
                switch (record.CurrentPageDefalut)
                {
                    case CurrentPageDefalut.Start:
                        record.CurrentPageIndex = 0;
                        break;
                    case CurrentPageDefalut.Last:
                        // On an empty result the last-page choice falls back to index 0 instead of
                        // -1.
                        record.CurrentPageIndex = record.PageCount > 0 ? record.PageCount - 1 : 0;
                        break;
                    case CurrentPageDefalut.Today:

                        break;
                    default:
                        record.CurrentPageIndex = 0;
                        break;
                }
            }



            //跳转处理修改至最后一页
            if (record.CurrentPageIndex < 0) record.CurrentPageIndex = 0;
            // The clamp keeps the index within 0 to PageCount-1. For example, a link to page 9 on
            // a 6-page result lands on index 5, and with no pages at all the index is 0.
            if (!(record.CurrentPageIndex < record.PageCount))
            {
                record.CurrentPageIndex = record.PageCount > 0 ? record.PageCount - 1 : 0;
            }

            //计算当前页的起始记录号和结束记录号

            int startrid = pageSize * record.CurrentPageIndex;
            // By default each page holds pageSize rows and starts at pageSize times the index.
            int MaxRecords = pageSize;

            //计算全局起始记录号

            if (record.StartPageRecordCount > 0)
            {

                // In the short-first-page layout, page 0 takes only the StartPageRecordCount rows
                // and every later page is shifted by that amount. With 5 and 20, index 3 starts at
                // 5+20*2 = 45.
                if (record.CurrentPageIndex == 0)
                {
                    startrid = 0;
                    MaxRecords = record.StartPageRecordCount;
                }
                else
                {
                    startrid = record.StartPageRecordCount + pageSize * (record.CurrentPageIndex - 1);
                }
            }

            // StartRecord is the 0-based offset of the first row on this page.
            record.StartRecord = startrid;


            if (record.CurrentPageIndex == record.PageCount - 1)
            {
                // The last page is trimmed to LastPageRecordCount, e.g. 15 rows on index 5 in the
                // 100-row example. This runs after the first-page case, so a single page that is
                // both first and last takes the last-page count.
                MaxRecords = record.LastPageRecordCount;
            }

            if (record.RecordCount == 0)
            {
                // An empty result asks for no rows on every path.
                MaxRecords = 0;
            }

            record.MaxRecords = MaxRecords;

            // Beyond 9 pages on desktop, or 4 on mobile, the pager switches to first, previous,
            // next and last links with a jump box. Otherwise the PagerMode on the record stays as
            // it was given.
            if (!record.Mobile)
            {
                if (record.PageCount > 9)
                {
                    record.PagerMode = PagerMode.NextPrev;
                }
            }
            else
            {
                if (record.PageCount > 4)
                {
                    record.PagerMode = PagerMode.NextPrev;
                }
            }


            // SQL Server newer than 2000 numbers the rows on the server and returns only the
            // current page.
            if (swq.DatabaseType == DatabaseType.SqlServer && swq.SqlVersion > 2000)
            {
                // toppoint is a select-list column that numbers each row as ROWNUM in the
                // extracted order.
                string toppoint = " ROW_NUMBER() over(order by " + orderbySql + ") AS ROWNUM, ";

                // Any "top N" in the query is tagged with "@Top" (see Top) so that ROWNUM goes
                // after it and not between TOP and N. For example, "select top 10 a from t"
                // becomes "select top 10 @Top a from t". That in turn becomes "select top 10
                // ROW_NUMBER() over(order by ...) AS ROWNUM,  a from t".
                selectSql = System.Text.RegularExpressions.Regex.Replace(
                    selectSql,
                    "top +[0-9]+",
                    new MatchEvaluator(Top),
                    RegexOptions.Singleline
                    );

                if (selectSql.Contains("@Top"))
                {
                    selectSql = selectSql.Replace("@Top", toppoint);
                }
                else
                {
                    int distinctindex = selectSql.IndexOf("distinct", StringComparison.CurrentCultureIgnoreCase);

                    if (distinctindex >= 0)
                    {
                        //ROW_NUMBER 在 distinct 之前逐行编号，重复行因编号不同去不掉：先去重，再在外层编号
                        selectSql = "select ROW_NUMBER() over(order by " + Regex.Replace(orderbySql, @"\b\w+\.", "") + ") AS ROWNUM, dq.* from (" + selectSql + ") as dq";
                    }
                    else
                    {
                        // With neither TOP nor DISTINCT, the numbering column goes right after the
                        // first "select".
                        distinctindex = selectSql.IndexOf("select", StringComparison.CurrentCultureIgnoreCase) + 6;
                        selectSql = selectSql.Insert(distinctindex, toppoint);
                    }
                }

                orginalSql = selectSql;


                orginalSql = "with query as (" + orginalSql + ") ";
                // ROWNUM counts from 1 while startrid is a 0-based offset. A page at offset 40
                // with 5 rows therefore asks for ROWNUM BETWEEN 41 AND 45.
                orginalSql += "select * from query where ROWNUM BETWEEN " + (startrid + 1) + " AND " + (startrid + record.MaxRecords);


            }


            // The command now holds either the windowed query or the original, possibly capped,
            // text.
            Comm.CommandText = orginalSql;


            OleDbDataAdapter Adapter = new OleDbDataAdapter();

            Adapter.SelectCommand = Comm;


            DataSet ds = new DataSet();

            if (swq.DatabaseType == DatabaseType.SqlServer && swq.SqlVersion > 2000)
            {
                // The windowed SQL already returns only the page, so the adapter keeps every row
                // it gets.
                Adapter.Fill(ds, "tab");
            }
            else
            {
                // Otherwise the adapter reads from the start, discards the first startrid rows and
                // keeps up to MaxRecords rows in the table "tab".
                Adapter.Fill(ds, startrid, MaxRecords, "tab");
            }



            // The table name "tab" matches the name both Fill calls use.
            DataTable records = ds.Tables["tab"];

            return records;
        }

        /// <summary>
        /// 优化sql server 分页处理，取top，替换其他字段
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        static string Top(Match m)
        {
            // The " @Top" marker that follows the matched "top N" is later replaced by the
            // ROW_NUMBER column in accRecord.
            string TopString = m.Value + " @Top";
            return TopString;
        }


        static string setSelected(int baseValue, int Value)
        {
            // Only an exact match marks an option, so a page size that is not in the dropdown list
            // leaves no option marked.
            if (baseValue == Value)
            {
                return " selected=\"selected\" ";
            }

            return "";
        }



        public static int getPageSize(VirtualRecord record)
        {
            // The cookie key combines the hash of the request's file path with PageSizeParams.
            // Each page, and each PageSizeParams variant of it, therefore keeps its own size.
            int FilePath = HttpContext.Current.Request.FilePath.GetHashCode();

            string keyName = "PageSize_" + FilePath + record.PageSizeParams;

            if (!string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["PageSize"]))
            {

                // A PageSize given in the query is written to a cookie with the latest possible
                // expiry, so later requests without it reuse the choice.
                System.Web.HttpContext.Current.Response.Cookies[keyName].Value = System.Web.HttpContext.Current.Request.QueryString["PageSize"];

                System.Web.HttpContext.Current.Response.Cookies[keyName].Expires = DateTime.MaxValue;

            }

            // The order of precedence is the query string, then the cookie, then the record's
            // PageSize.
            int valu = record.PageSize;

            if (System.Web.HttpContext.Current.Request.Cookies[keyName] != null)
            {
                valu = swq.Tools.GetInt(System.Web.HttpContext.Current.Request.Cookies[keyName].Value);
            }

            if (!string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["PageSize"]))
            {
                valu = swq.Tools.GetInt(System.Web.HttpContext.Current.Request.QueryString["PageSize"]);
            }

            return valu;
        }


        public static string PagerButton(VirtualRecord record)
        {
            // Mobile records get the compact pager. A null urlFormat makes the links be built from
            // the current request's URL.
            if (record.Mobile) return _mobile_PagerButton(record, null); else
                return PagerButton(record, null);
        }

        public static string PagerButton(VirtualRecord record, string urlFormat)
        {
            // Builds the desktop pager from the fields accRecord left on the record. Every link
            // calls __mt_location with urlFormat filled with the target 1-based page.
            if (record.Mobile) return _mobile_PagerButton(record, urlFormat); else
            {
                swq.JScript.RegFunction();

                bool AllShow = record.AllShow;

                //链接
                if (string.IsNullOrEmpty(urlFormat))
                {
                    // Without a query string, the format is just "?p={0}". With one, an existing
                    // page parameter is replaced by {0}, so "/list.aspx?type=2&p=3" becomes
                    // "/list.aspx?type=2&p={0}". If nothing was replaced, "&p={0}" is appended
                    // instead. The pattern "=+" also accepts repeated equals signs.
                    urlFormat = "?" + record.PageName + "={0}";
                    if (System.Web.HttpContext.Current.Request.Url.Query.Trim() != "")
                    {
                        string url = System.Web.HttpContext.Current.Request.Url.PathAndQuery;

                        url = System.Text.RegularExpressions.Regex.Replace(url, "&" + record.PageName + "=+([\\d]+)", "&" + record.PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        url = System.Text.RegularExpressions.Regex.Replace(url, "\\?" + record.PageName + "=+([\\d]+)", "?" + record.PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        if (url != System.Web.HttpContext.Current.Request.Url.PathAndQuery)
                            urlFormat = url;
                        else
                            urlFormat = url + "&" + record.PageName + "={0}";



                    }
                }

                int RecordCount = record.RecordCount;
                int PageCount = record.PageCount;
                // From here on, CurrentPageIndex is 1-based for display and for links.
                int CurrentPageIndex = record.CurrentPageIndex + 1;

                string firstPage = "";   //首页链接地址
                string prebar = "";//数字标签
                string prevPage = ""; //上页
                string nextPage = "";//下页链
                string endPage = "";  //尾页
                string statistics = ""; //统计信息
                string setPageCount = "";
                string gotoPage = "";//跳转页

                // Page links are left out only when AllShow is on and allshow is in the query,
                // which means everything is shown on one page.
                if (!AllShow || string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    if (record.PagerMode == PagerMode.NumericPages)
                    {
                        // 如果当前页大于1 则显示上一页的链接.
                        if (CurrentPageIndex > 1)
                        {

                            // scriptAttr runs before string.Format. The {0} placeholder passes
                            // both encoders unchanged and then receives the page number.
                            prevPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                        }

                        //计算出如何显示数字标签如: [当前页 -1][当前页][当前页+1], 同时避免出现单独的 "<" 或 ">" 符号
                        for (int i = CurrentPageIndex - 1; i > (CurrentPageIndex - 1) - 4; i--)
                        {
                            // The backward loop walks up to four pages before the current one,
                            // stopping at page 1. It prepends each one, so they come out in
                            // ascending order. For page 6 of 20 it yields 2, 3, 4 and 5; the
                            // forward loop then adds 6 as the active item without a link, followed
                            // by 7 to 10.
                            if (i <= 0)
                            {
                                break;
                            }

                            prebar = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">{0}</a></li>", (i)) + prebar;
                        }

                        for (int i = CurrentPageIndex; i < CurrentPageIndex + 5; i++)
                        {
                            // The forward loop covers the current page and up to four after it,
                            // stopping past PageCount. For page 2 of 3 this gives 2 as active and
                            // 3 as a link.
                            if (i > PageCount)
                            {
                                break;
                            }
                            if (i == CurrentPageIndex)
                            {
                                prebar += string.Format("<li class=\"active\"><a href=\"#\">{0}</a></li>", (i));
                            }
                            else
                            {
                                prebar += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">{0}</a></li>", (i));
                            }
                        }

                        // 如果当前页小于总页数, 则显示下一页的链接
                        if (CurrentPageIndex < PageCount)
                        {
                            // The next link only appears while there is a later page, so the last
                            // page shows none.
                            nextPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);

                        }


                    }
                    else
                    {
                        // 如果当前页大于1, 则显示首页和上页链接
                        if (CurrentPageIndex > 1)
                        {
                            // In NextPrev mode, first and previous appear from page 2 on, and next
                            // and last appear until the final page.
                            firstPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">首页</a></li>", 1);
                            prevPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                        }

                        // 如果当前页小于总页数, 则显示下页和尾页链接
                        if (CurrentPageIndex < PageCount)
                        {
                            string next = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);


                            nextPage = next;
                            endPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">尾页</a></li>", PageCount);
                        }
                    }
                }

                //统计信息
                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    if (record.Mobile)
                    {
                        if (record.IsTop)
                        {
                            // With IsTop set, the statistics show both the full total and the
                            // capped count. MaxRecords is the number of rows on this page.
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1}</a></li>", record.allRecordCount, record.topRecordCount);
                        }
                        else
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}</a></li>", record.RecordCount);
                        }

                    }
                    else
                    {
                        if (record.IsTop)
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1} 当前：{2}</a></li>", record.allRecordCount, record.topRecordCount, record.MaxRecords);
                        }
                        else
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0} 当前：{1}</a></li>", record.RecordCount, record.MaxRecords);
                        }
                    }

                }
                else
                {
                    // In the show-all view only the totals are shown, because every row is on the
                    // page.
                    if (record.IsTop)
                    {
                        statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1}</a></li>", record.allRecordCount, record.topRecordCount);
                    }
                    else
                    {
                        statistics += string.Format("<li><a href=\"#\">总记录：{0}</li></a>", record.RecordCount);
                    }
                }


                // AllShow adds a toggle. In the paged view it links to page 1 with allshow=true;
                // in the show-all view it links to the same URL with allshow removed, which
                // returns to paging.
                if (AllShow)
                {
                    if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                    {
                        endPage += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "&allshow=true')\"><a href=\"#\">全部显示</a></li>", 1);
                    }
                    else
                    {
                        urlFormat = urlFormat.Replace("&allshow=true", "");
                        urlFormat = urlFormat.Replace("allshow=true", "");

                        endPage += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">分页显示</a></li>", 1);
                    }
                }


                if (!record.Mobile)
                {

                    // The page-size dropdown only appears in the paged view when autoPageSize is
                    // on, and it reads the size back through getPageSize.
                    if (record.autoPageSize && string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                    {
                        int pageSize = getPageSize(record);

                        StringBuilder spageSize = new StringBuilder();

                        // The "&PageSize=n" form is removed first and the bare "PageSize=n"
                        // second, so the new size is never added next to an old one.
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "&PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        // AppendFormat fills {0} with the current page, so changing the size keeps
                        // the page number. For "?p={0}" on page 3, the handler is
                        // __mt_location('?p=3&PageSize='+this.value).
                        spageSize.AppendFormat("<select name=\"ddlPageSize\" id=\"ddlPageSize\" onchange=\"__mt_location('" + scriptAttr(urlFormat) + "&PageSize='+this.value)\">\r\n", CurrentPageIndex);
                        spageSize.AppendLine("<option value=\"5\" " + setSelected(5, pageSize) + ">5</option>");
                        spageSize.AppendLine("<option value=\"10\" " + setSelected(10, pageSize) + ">10</option>");
                        spageSize.AppendLine("<option value=\"15\" " + setSelected(15, pageSize) + ">15</option>");
                        spageSize.AppendLine("<option value=\"18\" " + setSelected(18, pageSize) + ">18</option>");
                        spageSize.AppendLine("<option value=\"20\" " + setSelected(20, pageSize) + ">20</option>");
                        spageSize.AppendLine("<option value=\"25\" " + setSelected(25, pageSize) + ">25</option>");
                        spageSize.AppendLine("<option value=\"30\" " + setSelected(30, pageSize) + ">30</option>");
                        spageSize.AppendLine("<option value=\"50\" " + setSelected(50, pageSize) + ">50</option>");
                        spageSize.AppendLine("<option value=\"100\" " + setSelected(100, pageSize) + ">100</option>");
                        spageSize.AppendLine("<option value=\"200\" " + setSelected(200, pageSize) + ">200</option>");
                        spageSize.AppendLine("<option value=\"300\" " + setSelected(300, pageSize) + ">300</option>");
                        spageSize.AppendLine("<option value=\"400\" " + setSelected(400, pageSize) + ">400</option>");
                        spageSize.AppendLine("<option value=\"500\" " + setSelected(500, pageSize) + ">500</option>");
                        spageSize.AppendLine("</select>");
                        setPageCount = string.Format("<td><div class=\"input-group\" style=\"width: 120px;margin-right:2px\"><span class=\"input-group-addon\">每页：</span>{0}</div></td>", spageSize.ToString());
                    }
                }


                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {

                    if (record.PagerMode == PagerMode.NextPrev)
                    {
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "&PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        // In this template, the {0} that sits inside the encoded urlFormat
                        // receives "'+this.value", which closes the script string and appends the
                        // typed page. {1} is the current page shown in the box. For "?p={0}" the
                        // result is onchange="__mt_location('?p='+this.value)".
                        string gotoText = "<input type=\"text\" data-toggle=\"tooltip\" title=\"点击任意空白处跳转\" value=\"{1}\" onchange=\"__mt_location('" + scriptAttr(urlFormat) + ")\" />";

                        gotoText = string.Format(gotoText, "'+this.value", CurrentPageIndex);
                        // The jump box is followed by "/N页", where N is the total page count.
                        gotoPage += string.Format("<div class=\"input-group\" style='width:120px;margin-left:2px'>{0}<span class=\"input-group-addon\">/{1}页</span></div>", gotoText, record.PageCount);
                    }
                }



                // The parts are joined as the page-size cell, then a list of statistics, first,
                // previous, the numbers, next and last with the show-all toggle, then the jump-box
                // cell.
                return "<table class=\"pager_table\"><tr>" + setPageCount + "<td><ul class=\"pagination\" style='padding:0px; margin:0px;'>" + statistics + firstPage + prevPage + prebar + nextPage + endPage + "</li></ul></td><td>" + gotoPage + "</td></tr></table>";
            }
        }


        public static string PagerButton(VirtualRecord record, string urlFormat, string PathAndQuery)
        {
            // Behaves like the overload above, except that the base URL comes from PathAndQuery
            // instead of the request. The check for an empty query still reads the current
            // request, so an empty request query gives "?p={0}" whatever PathAndQuery holds.
            if (record.Mobile) return _mobile_PagerButton(record, urlFormat, PathAndQuery); else
            {
                swq.JScript.RegFunction();

                bool AllShow = record.AllShow;

                //链接
                if (string.IsNullOrEmpty(urlFormat))
                {
                    urlFormat = "?" + record.PageName + "={0}";
                    if (System.Web.HttpContext.Current.Request.Url.Query.Trim() != "")
                    {
                        string url = PathAndQuery;

                        url = System.Text.RegularExpressions.Regex.Replace(url, "&" + record.PageName + "=+([\\d]+)", "&" + record.PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        url = System.Text.RegularExpressions.Regex.Replace(url, "\\?" + record.PageName + "=+([\\d]+)", "?" + record.PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        // The same rule as in the other overload: if no page parameter was
                        // replaced, "&p={0}" is appended to the supplied path.
                        if (url != PathAndQuery)
                            urlFormat = url;
                        else
                            urlFormat = url + "&" + record.PageName + "={0}";



                    }
                }

                int RecordCount = record.RecordCount;
                int PageCount = record.PageCount;
                // From here on, CurrentPageIndex is 1-based for display and for links.
                int CurrentPageIndex = record.CurrentPageIndex + 1;

                string firstPage = "";   //首页链接地址
                string prebar = "";//数字标签
                string prevPage = ""; //上页
                string nextPage = "";//下页链
                string endPage = "";  //尾页
                string statistics = ""; //统计信息
                string setPageCount = "";
                string gotoPage = "";//跳转页

                if (!AllShow || string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    if (record.PagerMode == PagerMode.NumericPages)
                    {
                        // 如果当前页大于1 则显示上一页的链接.
                        if (CurrentPageIndex > 1)
                        {

                            prevPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                        }

                        //计算出如何显示数字标签如: [当前页 -1][当前页][当前页+1], 同时避免出现单独的 "<" 或 ">" 符号
                        for (int i = CurrentPageIndex - 1; i > (CurrentPageIndex - 1) - 4; i--)
                        {
                            // The same window of up to four pages on each side of the current one,
                            // listed in ascending order.
                            if (i <= 0)
                            {
                                break;
                            }

                            prebar = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">{0}</a></li>", (i)) + prebar;
                        }

                        for (int i = CurrentPageIndex; i < CurrentPageIndex + 5; i++)
                        {
                            if (i > PageCount)
                            {
                                break;
                            }
                            if (i == CurrentPageIndex)
                            {
                                prebar += string.Format("<li class=\"active\"><a href=\"#\">{0}</a></li>", (i));
                            }
                            else
                            {
                                prebar += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">{0}</a></li>", (i));
                            }
                        }

                        // 如果当前页小于总页数, 则显示下一页的链接
                        if (CurrentPageIndex < PageCount)
                        {
                            nextPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);

                        }


                    }
                    else
                    {
                        // 如果当前页大于1, 则显示首页和上页链接
                        if (CurrentPageIndex > 1)
                        {
                            // In NextPrev mode, first and previous appear from page 2 on, and next
                            // and last appear until the final page.
                            firstPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">首页</a></li>", 1);
                            prevPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                        }

                        // 如果当前页小于总页数, 则显示下页和尾页链接
                        if (CurrentPageIndex < PageCount)
                        {
                            string next = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);


                            nextPage = next;
                            endPage = string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">尾页</a></li>", PageCount);
                        }
                    }
                }

                //统计信息
                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    if (record.Mobile)
                    {
                        if (record.IsTop)
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1}</a></li>", record.allRecordCount, record.topRecordCount);
                        }
                        else
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}</a></li>", record.RecordCount);
                        }

                    }
                    else
                    {
                        if (record.IsTop)
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1} 当前：{2}</a></li>", record.allRecordCount, record.topRecordCount, record.MaxRecords);
                        }
                        else
                        {
                            statistics += string.Format("<li><a href=\"#\">总记录：{0} 当前：{1}</a></li>", record.RecordCount, record.MaxRecords);
                        }
                    }

                }
                else
                {
                    if (record.IsTop)
                    {
                        statistics += string.Format("<li><a href=\"#\">总记录：{0}，仅显示：{1}</a></li>", record.allRecordCount, record.topRecordCount);
                    }
                    else
                    {
                        statistics += string.Format("<li><a href=\"#\">总记录：{0}</li></a>", record.RecordCount);
                    }
                }


                if (AllShow)
                {
                    if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                    {
                        // The show-all toggle links to page 1 with allshow=true. In the show-all
                        // view it removes allshow instead, which returns to paging.
                        endPage += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "&allshow=true')\"><a href=\"#\">全部显示</a></li>", 1);
                    }
                    else
                    {
                        urlFormat = urlFormat.Replace("&allshow=true", "");
                        urlFormat = urlFormat.Replace("allshow=true", "");

                        endPage += string.Format("<li onmouseup=\"__mt_location('" + scriptAttr(urlFormat) + "')\"><a href=\"#\">分页显示</a></li>", 1);
                    }
                }


                if (!record.Mobile)
                {

                    if (record.autoPageSize && string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                    {
                        int pageSize = getPageSize(record);

                        StringBuilder spageSize = new StringBuilder();

                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "&PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        // The current page fills {0}, so picking a new size keeps the visitor on
                        // the same page number.
                        spageSize.AppendFormat("<select name=\"ddlPageSize\" id=\"ddlPageSize\" onchange=\"__mt_location('" + scriptAttr(urlFormat) + "&PageSize='+this.value)\">\r\n", CurrentPageIndex);
                        spageSize.AppendLine("<option value=\"5\" " + setSelected(5, pageSize) + ">5</option>");
                        spageSize.AppendLine("<option value=\"10\" " + setSelected(10, pageSize) + ">10</option>");
                        spageSize.AppendLine("<option value=\"15\" " + setSelected(15, pageSize) + ">15</option>");
                        spageSize.AppendLine("<option value=\"18\" " + setSelected(18, pageSize) + ">18</option>");
                        spageSize.AppendLine("<option value=\"20\" " + setSelected(20, pageSize) + ">20</option>");
                        spageSize.AppendLine("<option value=\"25\" " + setSelected(25, pageSize) + ">25</option>");
                        spageSize.AppendLine("<option value=\"30\" " + setSelected(30, pageSize) + ">30</option>");
                        spageSize.AppendLine("<option value=\"50\" " + setSelected(50, pageSize) + ">50</option>");
                        spageSize.AppendLine("<option value=\"100\" " + setSelected(100, pageSize) + ">100</option>");
                        spageSize.AppendLine("<option value=\"200\" " + setSelected(200, pageSize) + ">200</option>");
                        spageSize.AppendLine("<option value=\"300\" " + setSelected(300, pageSize) + ">300</option>");
                        spageSize.AppendLine("<option value=\"400\" " + setSelected(400, pageSize) + ">400</option>");
                        spageSize.AppendLine("<option value=\"500\" " + setSelected(500, pageSize) + ">500</option>");
                        spageSize.AppendLine("</select>");
                        setPageCount = string.Format("<td><div class=\"input-group\" style=\"width: 120px;margin-right:2px\"><span class=\"input-group-addon\">每页：</span>{0}</div></td>", spageSize.ToString());
                    }
                }


                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {

                    if (record.PagerMode == PagerMode.NextPrev)
                    {
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "&PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        urlFormat = System.Text.RegularExpressions.Regex.Replace(urlFormat, "PageSize=\\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        string gotoText = "<input type=\"text\" data-toggle=\"tooltip\" title=\"点击任意空白处跳转\" value=\"{1}\" onchange=\"__mt_location('" + scriptAttr(urlFormat) + ")\" />";

                        // "'+this.value" closes the script string and appends the typed page
                        // number, as in the other overload.
                        gotoText = string.Format(gotoText, "'+this.value", CurrentPageIndex);
                        gotoPage += string.Format("<div class=\"input-group\" style='width:120px;margin-left:2px'>{0}<span class=\"input-group-addon\">/{1}页</span></div>", gotoText, record.PageCount);
                    }
                }

                return "<table class=\"pager_table\"><tr>" + setPageCount + "<td><ul class=\"pagination\" style='padding:0px; margin:0px;'>" + statistics + firstPage + prevPage + prebar + nextPage + endPage + "</li></ul></td><td>" + gotoPage + "</td></tr></table>";
            }
        }


        static string get_goto(string urlFormat, int size, int currentPage)
        {
            // The page is filled in before encoding here, and the size is appended after it. For
            // example, get_goto("?p={0}", 20, 3) gives
            // javascript:__mt_location('?p=3&PageSize=20').
            return "javascript:__mt_location('" + scriptAttr(string.Format(urlFormat, currentPage)) + "&PageSize=" + size + "')";
        }

        /// <summary>
        /// 将链接编码为可放入 HTML 属性中 JavaScript 单引号字符串的形式
        /// </summary>
        static string scriptAttr(string value)
        {
            // Script-string escaping comes first and HTML attribute encoding second. This matches
            // the order in which a browser undoes them: it decodes the attribute first and then
            // parses the script.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        public static string _mobile_PagerButton(VirtualRecord record, string urlFormat)
        {
            // A compact pager with previous, a page counter and next. The buttons at either end
            // are shown without a handler, and links navigate through window.location.href.
            bool AllShow = record.AllShow;
            string PageName = record.PageName;

            //链接
            if (string.IsNullOrEmpty(urlFormat))
            {
                // The link format is derived the same way as in PagerButton: {0} replaces an
                // existing page parameter, or "&p={0}" is appended.
                urlFormat = "?" + PageName + "={0}";
                if (System.Web.HttpContext.Current.Request.Url.Query.Trim() != "")
                {
                    string url = System.Web.HttpContext.Current.Request.Url.PathAndQuery;


                    url = System.Text.RegularExpressions.Regex.Replace(url, "&" + PageName + "=+([\\d]+)", "&" + PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    url = System.Text.RegularExpressions.Regex.Replace(url, "\\?" + PageName + "=+([\\d]+)", "?" + PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    if (url != System.Web.HttpContext.Current.Request.Url.PathAndQuery)
                        urlFormat = url;
                    else
                    {
                        urlFormat = url + "&" + PageName + "={0}";

                    }



                }
            }

            int RecordCount = record.RecordCount;
            int PageCount = record.PageCount;
            int CurrentPageIndex = record.CurrentPageIndex + 1;

            string firstPage = "";   //首页链接地址
            string prebar = "";//数字标签
            string prevPage = ""; //上页
            string nextPage = "";//下页链
            string endPage = "";  //尾页
            string statistics = ""; //统计信息

            if (!AllShow || string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {

                if (CurrentPageIndex > 1)
                {
                    // A link back to page 1 removes "_p{0}" from the format, so a format that
                    // embeds the page that way points to its base address. Formats without that
                    // segment are unchanged and receive 1.
                    if ((CurrentPageIndex - 1) == 1)
                        prevPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat.Replace("_p{0}", "")) + "'\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                    else
                        prevPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);

                }
                else
                {
                    // On the first page, previous is a plain item with no handler; next does the
                    // same on the last page.
                    prevPage = "<li><a href=\"#\">上页</a></li>";
                }

                if (CurrentPageIndex < PageCount)
                {
                    nextPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);
                }
                else
                {
                    nextPage = "<li><a href=\"#\">下页</a></li>";
                }
            }



            //统计信息
            if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {
                // A non-mobile record only gets here when this method is called directly, and it
                // then also shows the total.
                if (!record.Mobile)
                {
                    statistics += string.Format("<li><a href=\"#\">总：{0}</a></li>", record.RecordCount, record.MaxRecords);
                }

                if (record.PagerMode == PagerMode.NextPrev)
                {
                    if (record.Mobile)
                    {
                        // A mobile record in NextPrev mode shows a "current/total" counter such as
                        // "3/12".
                        statistics += string.Format("<li><a href=\"#\">{0}/{1}</a></li>", CurrentPageIndex, record.PageCount);
                    }
                    else
                    {
                        // The jump box uses the same "'+this.value" substitution, but navigates
                        // through window.location.href.
                        string gotoText = "<input type=\"text\" style=\"width:40px !important;\" value=\"{1}\" onchange=\"window.location.href = '" + scriptAttr(urlFormat) + "\" />";

                        gotoText = string.Format(gotoText, "'+this.value", CurrentPageIndex);
                        statistics += string.Format("<li> <a href=\"#\">{0}/{1}页</a></li>", gotoText, record.PageCount);
                    }
                }
            }
            else
            {
                statistics += string.Format("<li>总记录：<a href=\"#\">{0}</a></li>", record.RecordCount);
            }


            if (AllShow)
            {

                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    // The show-all toggle works as on desktop: it adds allshow=true, or removes it
                    // to return to paging.
                    endPage += string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "&allshow=true'\"><a href=\"#\">全部显示</a></li>", 1);
                }
                else
                {
                    urlFormat = urlFormat.Replace("&allshow=true", "");
                    urlFormat = urlFormat.Replace("allshow=true", "");

                    endPage += string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">分页显示</a></li>", 1);

                }


            }


            // prebar and firstPage stay empty here, so the output reads previous, the statistics,
            // next and the toggle.
            return "<div class=\"mt-m-pager\"><ul class=\"pagination\" style='padding:0px; margin:0px;'>" + prebar + prevPage + statistics + firstPage + nextPage + endPage + "</ul></div>";
        }


        public static string _mobile_PagerButton(VirtualRecord record, string urlFormat, string PathAndQuery)
        {
            // The same as the mobile overload above, except that the base URL comes from
            // PathAndQuery while the check for an empty query still reads the current request.
            bool AllShow = record.AllShow;
            string PageName = record.PageName;

            //链接
            if (string.IsNullOrEmpty(urlFormat))
            {
                urlFormat = "?" + PageName + "={0}";
                if (System.Web.HttpContext.Current.Request.Url.Query.Trim() != "")
                {
                    string url = PathAndQuery;


                    url = System.Text.RegularExpressions.Regex.Replace(url, "&" + PageName + "=+([\\d]+)", "&" + PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    url = System.Text.RegularExpressions.Regex.Replace(url, "\\?" + PageName + "=+([\\d]+)", "?" + PageName + "={0}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    // If no page parameter was replaced, "&p={0}" is appended to the supplied
                    // path.
                    if (url != PathAndQuery)
                        urlFormat = url;
                    else
                    {
                        urlFormat = url + "&" + PageName + "={0}";

                    }



                }
            }

            int RecordCount = record.RecordCount;
            int PageCount = record.PageCount;
            int CurrentPageIndex = record.CurrentPageIndex + 1;

            string firstPage = "";   //首页链接地址
            string prebar = "";//数字标签
            string prevPage = ""; //上页
            string nextPage = "";//下页链
            string endPage = "";  //尾页
            string statistics = ""; //统计信息

            if (!AllShow || string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {

                if (CurrentPageIndex > 1)
                {
                    // Page 1 loses the "_p{0}" segment here too.
                    if ((CurrentPageIndex - 1) == 1)
                        prevPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat.Replace("_p{0}", "")) + "'\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);
                    else
                        prevPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">上页</a></li>", CurrentPageIndex - 1);

                }
                else
                {
                    prevPage = "<li><a href=\"#\">上页</a></li>";
                }

                if (CurrentPageIndex < PageCount)
                {
                    nextPage = string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">下页</a></li>", CurrentPageIndex + 1);
                }
                else
                {
                    nextPage = "<li><a href=\"#\">下页</a></li>";
                }
            }



            //统计信息
            if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
            {
                if (!record.Mobile)
                {
                    statistics += string.Format("<li><a href=\"#\">总：{0}</a></li>", record.RecordCount, record.MaxRecords);
                }

                if (record.PagerMode == PagerMode.NextPrev)
                {
                    if (record.Mobile)
                    {
                        // The counter shows the 1-based current page out of PageCount.
                        statistics += string.Format("<li><a href=\"#\">{0}/{1}</a></li>", CurrentPageIndex, record.PageCount);
                    }
                    else
                    {
                        string gotoText = "<input type=\"text\" style=\"width:40px !important;\" value=\"{1}\" onchange=\"window.location.href = '" + scriptAttr(urlFormat) + "\" />";

                        gotoText = string.Format(gotoText, "'+this.value", CurrentPageIndex);
                        statistics += string.Format("<li> <a href=\"#\">{0}/{1}页</a></li>", gotoText, record.PageCount);
                    }
                }
            }
            else
            {
                statistics += string.Format("<li>总记录：<a href=\"#\">{0}</a></li>", record.RecordCount);
            }


            if (AllShow)
            {

                if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["allshow"]))
                {
                    endPage += string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "&allshow=true'\"><a href=\"#\">全部显示</a></li>", 1);
                }
                else
                {
                    urlFormat = urlFormat.Replace("&allshow=true", "");
                    urlFormat = urlFormat.Replace("allshow=true", "");

                    endPage += string.Format("<li onmouseup=\"window.location.href = '" + scriptAttr(urlFormat) + "'\"><a href=\"#\">分页显示</a></li>", 1);

                }


            }


            // The output has the same layout as the other mobile overload.
            return "<div class=\"mt-m-pager\"><ul class=\"pagination\" style='padding:0px; margin:0px;'>" + prebar + prevPage + statistics + firstPage + nextPage + endPage + "</ul></div>";
        }



        public static string getPrevPage(VirtualRecord record)
        {
            string Page = "";
            // Returns the current query string changed to point at the previous page, or an empty
            // string on the first page.
            QueryString qs = new QueryString(HttpContext.Current.Request.Url.Query);

            qs.Remove("s");
            // "s" is replaced with the current tick count, so each generated link carries a fresh
            // s value.
            qs.Add("s", DateTime.Now.Ticks.ToString());


            if (qs.Contains(record.PageName))
            {
                string qselvalue = qs.GetValue(record.PageName);

                // An existing page value is read with 1 as its fallback, and 0 also counts as 1,
                // so "p=3" becomes "p=2".
                int valueToInt = swq.Tools.GetInt(qselvalue, 1);
                if (valueToInt == 0) valueToInt = 1;

                qs.Edit(record.PageName, (valueToInt - 1).ToString());
            }
            else
            {

                // With no page parameter, the 0-based CurrentPageIndex is the same number as the
                // 1-based previous page. For example, index 2 (page 3) gives "2".
                qs.Add(record.PageName, record.CurrentPageIndex.ToString());

            }

            Page = qs.ToUrlString();



            int RecordCount = record.RecordCount;
            int PageCount = record.PageCount;
            int CurrentPageIndex = record.CurrentPageIndex + 1;
            // The URL is always built, then cleared when the current page is the first.
            if (!(CurrentPageIndex > 1))
            {
                Page = "";

            }

            return Page;
        }


        public static string getNextPage(VirtualRecord record)
        {
            string Page = "";
            // Returns the current query string changed to point at the next page, or an empty
            // string on the last page.
            QueryString qs = new QueryString(HttpContext.Current.Request.Url.Query);

            qs.Remove("s");
            qs.Add("s", DateTime.Now.Ticks.ToString());


            if (qs.Contains(record.PageName))
            {
                string qselvalue = qs.GetValue(record.PageName);

                int valueToInt = swq.Tools.GetInt(qselvalue, 1);
                if (valueToInt == 0) valueToInt = 1;

                // An existing page value is read with 1 as its fallback, and 0 also counts as 1,
                // so "p=3" becomes "p=4".
                qs.Edit(record.PageName, (valueToInt + 1).ToString());
            }
            else
            {

                // With no page parameter, the next page is CurrentPageIndex plus 2. For example,
                // index 2 (page 3) gives "4".
                qs.Add(record.PageName, (record.CurrentPageIndex + 2).ToString());

            }

            Page = qs.ToUrlString();



            int RecordCount = record.RecordCount;
            int PageCount = record.PageCount;
            int CurrentPageIndex = record.CurrentPageIndex + 1;
            // The link is cleared when the current page is the last one, and also when there are
            // no pages.
            if (!(CurrentPageIndex < PageCount))
            {
                Page = "";
            }

            return Page;
        }

    }
}
