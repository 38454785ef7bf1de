/*
 * Holds the paging settings a page sets and the counts Pager.accRecord fills in, and provides
 * QueryString, which parses a query string into a case-insensitive dictionary held in ps.
 * QueryString lets callers add, replace, remove and read parameters, then rebuilds an address from
 * the current page path plus the base class's Query(). Add always removes the name first, so each
 * name maps to at most one value, and the last occurrence in a parsed query wins.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 分页设置与分页结果：页面设置每页条数等，Pager.accRecord 填入记录数、页数等统计信息
    /// </summary>
    public class VirtualRecord
    {
        #region 分页设置
        /// <summary>每页记录数</summary>
        public int PageSize = 20;
        /// <summary>是否可全部显示</summary>
        public bool AllShow = false;
        /// <summary>当前页（从 0 开始）</summary>
        public int CurrentPageIndex = 0;
        /// <summary>是否为手机版分页</summary>
        public bool Mobile = false;
        /// <summary>页码参数名</summary>
        public string PageName = "page";
        /// <summary>分页按钮模式</summary>
        public PagerMode PagerMode = PagerMode.NumericPages;
        /// <summary>未指定页码时的默认页</summary>
        public CurrentPageDefalut CurrentPageDefalut = CurrentPageDefalut.Start;
        /// <summary>今天之前的记录数（默认显示今天所在页时使用）</summary>
        public int TodayTopCount = 0;
        /// <summary>是否显示今天所在页：设为 true 时未指定页码即显示今天所在页（CurrentPageDefalut.Today）</summary>
        public bool ShowTodayPage { get { return CurrentPageDefalut == CurrentPageDefalut.Today; } set { if (value) CurrentPageDefalut = CurrentPageDefalut.Today; } }
        /// <summary>是否可由用户选择每页条数</summary>
        public bool autoPageSize = false;
        /// <summary>每页条数 Cookie 名的附加部分（同一页面多个分页时区分）</summary>
        public string PageSizeParams = "";
        /// <summary>参与统计的最大记录数，0 为不限</summary>
        public int topLoop = swq.TopLoop;
        #endregion

        #region 分页结果
        /// <summary>记录数（超过 topLoop 时为 topRecordCount）</summary>
        public int RecordCount = 0;
        /// <summary>全部记录数</summary>
        public int allRecordCount = 0;
        /// <summary>前 topLoop 条中的记录数</summary>
        public int topRecordCount = 0;
        /// <summary>是否只统计了前 topLoop 条</summary>
        public bool IsTop = false;
        /// <summary>页数</summary>
        public int PageCount = 0;
        /// <summary>首页记录数（今天所在页之前不足一页时）</summary>
        public int StartPageRecordCount = 0;
        /// <summary>末页记录数</summary>
        public int LastPageRecordCount = 0;
        /// <summary>当前页第一条记录的序号（从 0 开始）</summary>
        public int StartRecord = 0;
        /// <summary>当前页记录数</summary>
        public int MaxRecords = 0;
        #endregion
    }

    /// <summary>
    /// 地址参数：从当前地址的查询字符串载入，可增删改后生成新地址
    /// </summary>
    public partial class QueryString : UrlParameters
    {
        /// <summary>
        /// 载入查询字符串（如 Request.Url.Query）
        /// </summary>
        public QueryString(string query)
        {
            // Case-insensitive keys make "Page" and "page" the same parameter; with Add removing
            // first, "?a=1&A=2" ends with a = "2".
            ps = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // TrimStart accepts Request.Url.Query with its leading '?', and a null query gives no
            // parameters.
            foreach (string pair in (query ?? "").TrimStart('?').Split('&'))
            {
                // Skips the empty pieces produced by "&&", a trailing "&" or an empty query, since
                // "".Split gives one empty string.
                if (pair.Length == 0) continue;
                // Splitting at the first '=' keeps later ones in the value ("a=b=c" gives a =
                // "b=c"), and a pair without '=' becomes a name with an empty value ("?debug"
                // gives debug = ""). Decoding after splitting keeps encoded %26 or %3D inside
                // values from being read as separators.
                int i = pair.IndexOf('=');
                string name = HttpUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                string value = i < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(i + 1));
                Add(name, value);
            }
        }

        /// <summary>
        /// 设置参数（已有同名参数时替换），空值不加入
        /// </summary>
        public new void Add(string name, object value)
        {
            // Removing before base.Add makes the name map only to the new value rather than adding
            // a second entry.
            Remove(name);
            base.Add(name, value);
        }

        /// <summary>
        /// 删除参数
        /// </summary>
        public void Remove(string name)
        {
            // The empty check matters because Dictionary.Remove throws on a null key.
            if (!string.IsNullOrEmpty(name)) ps.Remove(name);
        }

        /// <summary>
        /// 修改参数值
        /// </summary>
        public void Edit(string name, string value)
        {
            // Same as Add, so editing a name that is not present adds it.
            Add(name, value);
        }

        /// <summary>
        /// 是否有此参数
        /// </summary>
        public bool Contains(string name)
        {
            return !string.IsNullOrEmpty(name) && ps.ContainsKey(name);
        }

        /// <summary>
        /// 参数值，没有时返回空字符串
        /// </summary>
        public string GetValue(string name)
        {
            string value;
            // A null or empty name returns "" without touching the dictionary, which would throw
            // on null.
            return !string.IsNullOrEmpty(name) && ps.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// 当前页面地址加参数
        /// </summary>
        public string ToUrlString()
        {
            return ToUrlString(false);
        }

        /// <summary>
        /// onlyQuery 为 true 时只返回 ?参数，否则返回当前页面地址加参数
        /// </summary>
        public string ToUrlString(bool onlyQuery)
        {
            // FilePath is the page path without the query, so any old parameters are replaced by
            // the current set: "/admin/list.aspx" plus "?page=2".
            return onlyQuery ? Query() : HttpContext.Current.Request.FilePath + Query();
        }

        /// <summary>
        /// ?参数（没有参数时为空字符串），接在其它页面地址之后
        /// </summary>
        public string PingQuery()
        {
            // Same result as ToUrlString(true).
            return Query();
        }

        /// <summary>
        /// 当前页面地址加参数
        /// </summary>
        public string UrlAndQuery()
        {
            // Same result as ToUrlString().
            return ToUrlString(false);
        }
    }
}
