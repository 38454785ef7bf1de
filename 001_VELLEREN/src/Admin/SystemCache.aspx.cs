/*
 * Lists application cache entries whose keys start with "ca" and end with swq.Partition, measuring
 * each value's size by serializing it and adding an approximate total. The clear link removes
 * every "ca" entry in HttpRuntime.Cache, redraws the table, updates two stored dates through
 * db.Sys and empties the login failure list.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Admin
{
    public class SystemCache : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected HtmlGenericControl SysInfo;
        protected Literal litMsg;
        protected HtmlTable tbCache;
        protected LinkButton lbnCear;
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统清理);

            if (!IsPostBack)
            {
                ShowCache();
            }
        }

        protected void lbnCear_Click(object sender, System.EventArgs e)
        {
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            IDictionaryEnumerator CacheEnum = objCache.GetEnumerator();

            while (CacheEnum.MoveNext())
            {
                string key = CacheEnum.Key.ToString();
                
                // Any key starting with "ca" is removed whatever its ending, unlike ShowCache,
                // which also requires the swq.Partition suffix.
                if (key.Substring(0, 2) == "ca")
                {
                    objCache.Remove(key);
                }
            }
            ShowCache();
            db.Sys.UpdateLastAutoAttendDate();
            db.Sys.UpdateLastClearDate();

            //清除登录失败记录
            VELLEREN.Kernel.ErrorManger.Login.ErrorUsers.Clear();
        }

        protected void ShowCache()
        {
            #region 遍歷
            int count = 0;
            litMsg.Text = "";
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            IDictionaryEnumerator CacheEnum = objCache.GetEnumerator();
            // The header row sits inside a cell created with the tag name thead, which is itself
            // wrapped in headRow and added as the table's first row.
            HtmlTableCell cell = new HtmlTableCell("thead");

            HtmlTableRow row = new HtmlTableRow();

            HtmlTableCell thCell = new HtmlTableCell("th");
            thCell.InnerText = "缓存名称";
            row.Cells.Add(thCell);

            thCell = new HtmlTableCell("th");
            thCell.InnerText = "大小";
            row.Cells.Add(thCell);

            cell.Controls.Add(row);
            HtmlTableRow headRow = new HtmlTableRow();
            headRow.Cells.Add(cell);
            tbCache.Rows.Add(headRow);

            while (CacheEnum.MoveNext())
            {
                string key = CacheEnum.Key.ToString();
                if (key.StartsWith("ca") && key.EndsWith(swq.Partition))
                {
                    // Each value is serialized with BinaryFormatter only to measure it; a value
                    // whose type is not serializable makes Serialize throw.
                    MemoryStream ms = new MemoryStream();
                    ms.Position = 0;
                    BinaryFormatter bsl = new BinaryFormatter();

                    bsl.Serialize(ms, Cache[key]);
                    byte[] bArray = ms.ToArray();
                    // count sums the byte lengths of all listed entries. A size above 1024 bytes
                    // shows as kilobytes with two decimals: 2560 bytes gives 2.50kb, while exactly
                    // 1024 bytes shows as 1024b because 1.0 is not greater than 1.
                    count += bArray.Length;
                    // 换算得大小
                    string size = bArray.Length / 1024.0 > 1 ? (bArray.Length / 1024.0).ToString("f2") + "kb" : bArray.Length + "b";
                    // UserPurview entries show their purview IDs instead of a size, though their
                    // bytes still count toward the total.
                    if (Cache[key] is UserPurview) size = ((UserPurview)Cache[key]).Purview.Ids.ToString();
                    row = new HtmlTableRow();

                    HtmlTableCell keyCell = new HtmlTableCell();
                    keyCell.InnerText = key;
                    row.Cells.Add(keyCell);

                    HtmlTableCell valCell = new HtmlTableCell();
                    valCell.InnerText = size;
                    row.Cells.Add(valCell);

                    tbCache.Rows.Add(row);
                }
            }
            #endregion
            // The total uses the same byte and kilobyte rule, prefixed with the Rs.Messages text,
            // in one cell spanning both columns.
            string msg = Rs.Messages.缓存总计约 +
                (count / 1024.0 > 1 ? (count / 1024.0).ToString("f2") + "kb" : count + "b");
            row = new HtmlTableRow();
            HtmlTableCell td = new HtmlTableCell();
            td.InnerText = msg;
            td.ColSpan = 2;
            row.Cells.Add(td);
            tbCache.Rows.Add(row);
        }
    }
}
