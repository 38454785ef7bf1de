/*
 * Static helpers shared across the site. They convert loosely typed input (strings, database
 * values, DBNull) into numbers, dates and display text, usually falling back to a default instead
 * of throwing. Other groups handle template variables in message text, hashing and fetching remote
 * text, moving items between Web Forms list controls, colour palettes, and writing QR images to
 * the current HTTP response. Many helpers call each other: GetInt and ToDBC feed the phone and
 * time parsers, and SplitTime and AddTime feed the period calculations. IO holds two thin file and
 * image wrappers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 转换、格式化、加密等工具方法
        /// </summary>
        public static class Tools
        {
            #region 数值转换
            /// <summary>
            /// 转换为整数，不能转换时返回 0
            /// </summary>
            public static int GetInt(string value)
            {
                // Delegates with a default of 0, so unit suffixes are stripped here as well.
                return GetInt(value, 0);
            }

            /// <summary>
            /// 转换为整数，数字后带单位时（如 "40px"）取其数字；不能转换时返回默认值
            /// </summary>
            public static int GetInt(string value, int def)
            {
                int r;
                // Only letters or % at the very end, directly after a digit, are removed. "40px"
                // becomes "40" and "12%" becomes "12", but "px" stays as it is and falls back to
                // def. A decimal such as "4.5" also gives def.
                string v = Regex.Replace((value ?? "").Trim(), @"(?<=\d)[a-zA-Z%]+$", "");
                return int.TryParse(v, out r) ? r : def;
            }

            /// <summary>
            /// 转换为整数（数据库值、DBNull 与 null 均可），不能转换时返回 0
            /// </summary>
            public static int GetInt(object value)
            {
                // null and DBNull become "", which cannot be parsed, so the result is 0.
                return GetInt(value == null || value == DBNull.Value ? "" : value.ToString(), 0);
            }

            /// <summary>
            /// 学员的默认密码：填了密码时用所填的；否则按设置 StuDefaultPassword：1 生日（yyyyMMdd），2 学号，
            /// 3 手机号后六位（不足六位时用电话后六位）；都取不到时为空
            /// </summary>
            public static string GetStuDefPassword(int StudentID, string Password, object Birthday, string Mobile, string Tel)
            {
                // A password the caller filled in always wins. A setting of 0 or below also
                // returns the input, with null turned into "".
                if (!string.IsNullOrEmpty(Password) || swq.StuDefaultPassword <= 0) return Password ?? "";
                switch (swq.StuDefaultPassword)
                {
                    case 1:
                        DateTime d;
                        // Convert.ToString of null or DBNull gives "", which fails to parse, so no
                        // birthday gives an empty password.
                        return DateTime.TryParse(Convert.ToString(Birthday).Trim(), out d) ? d.ToString("yyyyMMdd") : "";
                    case 2:
                        // The student id itself is used, so this case needs a real id.
                        return StudentID.ToString();
                    case 3:
                        // Full-width digits are turned into half-width first, so numbers typed
                        // with full-width characters still yield digits.
                        string m = ToDBC((Mobile ?? "").Trim());
                        // The last six characters are taken: "12345678" gives "345678".
                        if (m.Length >= 6) return m.Substring(m.Length - 6, 6);
                        // The landline is tried only when the mobile number has fewer than six
                        // characters.
                        string t = ToDBC((Tel ?? "").Trim());
                        if (t.Length >= 6) return t.Substring(t.Length - 6, 6);
                        return "";
                }
                // Any setting above 3 gives an empty password.
                return "";
            }

            /// <summary>
            /// 转换为整数（数据库值、DBNull 与 null 均可），不能转换时返回默认值
            /// </summary>
            public static int GetInt(object value, int def)
            {
                // Same as the single-argument form, but returns def instead of 0.
                return GetInt(value == null || value == DBNull.Value ? "" : value.ToString(), def);
            }

            /// <summary>
            /// 转换为长整数，不能转换时返回 0
            /// </summary>
            public static long GetInt64(string value)
            {
                long r;
                // Unlike GetInt, no unit suffix is stripped, so "40px" gives 0.
                return long.TryParse((value ?? "").Trim(), out r) ? r : 0;
            }

            /// <summary>
            /// 转换为金额，不能转换时返回 0
            /// </summary>
            public static decimal GetDecimal(string value)
            {
                return GetDecimal(value, 0m);
            }

            /// <summary>
            /// 转换为金额，不能转换时返回默认值
            /// </summary>
            public static decimal GetDecimal(string value, decimal def)
            {
                decimal r;
                // The invariant culture and NumberStyles.Number mean "." is always the decimal
                // point and "," is a thousands separator, so "1,234.5" gives 1234.5 on any server
                // culture.
                return decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out r) ? r : def;
            }

            /// <summary>
            /// 转换为金额，空值或不能转换时返回 0
            /// </summary>
            public static decimal GetDecimal(object value)
            {
                // null and DBNull give 0 without parsing.
                return (value == null || value is DBNull) ? 0m : GetDecimal(value.ToString(), 0m);
            }

            /// <summary>
            /// 转换为日期，不能转换时返回 DateTime.MinValue
            /// </summary>
            public static DateTime GetDateTime(string value)
            {
                DateTime r;
                // The server culture decides how the text is parsed. Anything that fails gives
                // DateTime.MinValue, which callers can test for.
                return DateTime.TryParse((value ?? "").Trim(), out r) ? r : DateTime.MinValue;
            }

            /// <summary>
            /// 金额显示格式（去掉多余的 0）
            /// </summary>
            public static string DecimalFormat(object value)
            {
                // An empty database value shows as blank rather than "0".
                if (value == null || value is DBNull) return "";
                // Trailing zeros are dropped: 12.50 gives "12.5" and 3.00 gives "3".
                return GetDecimal(value).ToString("0.##");
            }

            /// <summary>
            /// 是否为整数（只含数字）
            /// </summary>
            public static bool IsNumber(string value)
            {
                // The text is trimmed, and an optional minus sign is allowed. "-12" passes but
                // "1.5" and "" do not.
                return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), @"^-?\d+$");
            }

            /// <summary>
            /// 桌面快捷方式（.url 文件）的内容：指向 host（如 http://主机:端口）下本系统的首页
            /// </summary>
            public static string CreateShortcut(string host)
            {
                // The trailing slash is trimmed from host to avoid a doubled slash when
                // SystemVirtualPath starts with one. CRLF line endings follow the .url file
                // layout.
                return "[InternetShortcut]\r\nURL=" + (host ?? "").TrimEnd('/') + SystemVirtualPath + "\r\n";
            }

            /// <summary>
            /// 是否为只读的查询语句：以 select 开头，且不含 insert、update、delete 等修改数据或结构的指令
            /// </summary>
            public static bool IsSelect(string sql)
            {
                string s = (sql ?? "").Trim();
                // The keyword list is matched on word boundaries, so a column named "created"
                // passes while "select ... into" is rejected.
                return Regex.IsMatch(s, @"^select\b", RegexOptions.IgnoreCase)
                    && !Regex.IsMatch(s, @"\b(insert|update|delete|drop|alter|create|truncate|exec|execute|grant|revoke|into)\b", RegexOptions.IgnoreCase);
            }

            /// <summary>
            /// 是否为数值
            /// </summary>
            public static bool IsDecimal(string value)
            {
                decimal r;
                // This uses the same rules as GetDecimal, so a value that passes here parses there
                // too.
                return decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out r);
            }

            /// <summary>
            /// 是否为以逗号分隔的整数列表（可用于 in (...) 查询）
            /// </summary>
            public static bool StrIntArray(string value)
            {
                // The outer text is trimmed, but a space inside the list fails the match: "1,2,-3"
                // passes and "1, 2" does not.
                return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), @"^-?\d+(,-?\d+)*$");
            }

            /// <summary>
            /// 只保留编号中的字母、数字和逗号（卡号可带字母，如 E2430001）
            /// </summary>
            public static string FilterId(string id)
            {
                // In .NET, \w also keeps underscores and non-Latin letters and digits. Commas stay
                // so that lists of ids survive.
                return Regex.Replace(id ?? "", @"[^\w,]", "");
            }

            /// <summary>
            /// 空值（null、空字符串）转换为 DBNull，用于数据库参数
            /// </summary>
            public static object AllowDBNull(object value)
            {
                if (value == null || value is DBNull) return DBNull.Value;
                // Text that is only whitespace also becomes DBNull.
                if (value is string && ((string)value).Trim() == "") return DBNull.Value;
                return value;
            }

            /// <summary>
            /// 空值（null、DBNull）时返回替代值
            /// </summary>
            public static object ISNull(object value, object replace)
            {
                // Unlike AllowDBNull, an empty string is not treated as null here.
                return (value == null || value is DBNull) ? replace : value;
            }

            /// <summary>
            /// 取数值作除数：为空时取 0；AllowZero 为 false 时，零或负数取 1
            /// </summary>
            public static decimal ISNull(object value, bool AllowZero)
            {
                decimal d = (value == null || value is DBNull) ? decimal.Zero : Convert.ToDecimal(value);
                // With AllowZero false, 0 and -5 both become 1, so the result can be used as a
                // divisor.
                return !AllowZero && d <= decimal.Zero ? decimal.One : d;
            }
            #endregion

            #region 字符串
            /// <summary>
            /// 全角字符转换为半角
            /// </summary>
            public static string ToDBC(string input)
            {
                // null passes through as null, not "".
                if (input == null) return null;
                char[] c = input.ToCharArray();
                for (int i = 0; i < c.Length; i++)
                {
                    // 12288 is the ideographic space, and it becomes an ordinary space (32).
                    if (c[i] == 12288)
                    {
                        c[i] = (char)32;
                    }
                    else if (c[i] > 65280 && c[i] < 65375)
                    {
                        // Characters 65281–65374 are shifted down by 65248. For example, 65306
                        // (the full-width colon) becomes 58 (':').
                        c[i] = (char)(c[i] - 65248);
                    }
                }
                return new string(c);
            }

            /// <summary>
            /// 截取指定长度，超出部分以 ... 表示
            /// </summary>
            public static string StrLen(string value, int length)
            {
                // A result that is cut is length characters plus "..." long. null gives "".
                if (string.IsNullOrEmpty(value) || value.Length <= length) return value ?? "";
                return value.Substring(0, length) + "...";
            }

            /// <summary>
            /// 文字加上括号，如“备注”为“(备注)”；已有括号的不再加
            /// </summary>
            public static string AddBrackets(string text)
            {
                string s = (text ?? "").Trim();
                // Only half-width parentheses count as brackets already present. Input is trimmed,
                // and empty input gives "()".
                if (s.StartsWith("(") && s.EndsWith(")")) return s;
                return "(" + s + ")";
            }

            /// <summary>
            /// HTML 编码，换行转换为 &lt;br /&gt;
            /// </summary>
            public static string HtmlEncode(string value)
            {
                if (string.IsNullOrEmpty(value)) return "";
                // Spaces become &nbsp; so runs of spaces keep their width. "\r\n" is replaced
                // before "\n", so a Windows line break gives one <br />.
                return HttpUtility.HtmlEncode(value).Replace(" ", "&nbsp;").Replace("\r\n", "<br />").Replace("\n", "<br />");
            }

            /// <summary>
            /// UBB 代码转换为 HTML（[b]、[i]、[u]、[url]、[img]、[color]）
            /// </summary>
            public static string UBBEncode(string value)
            {
                if (string.IsNullOrEmpty(value)) return "";
                // The text is HTML-encoded before any tag is converted, so the tags added below
                // are the only raw HTML in the result.
                string s = HttpUtility.HtmlEncode(value).Replace("\r\n", "<br />").Replace("\n", "<br />");
                // The back-reference \1 makes the closing tag match the opening one, so "[b]x[/i]"
                // is left as it is. The non-greedy .*? keeps pairs next to each other separate.
                s = Regex.Replace(s, @"\[(b|i|u)\](.*?)\[/\1\]", "<$1>$2</$1>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // [url=...] is handled before plain [url] so the link target and the text are
                // taken from the right parts.
                s = Regex.Replace(s, @"\[url=([^\]]+)\](.*?)\[/url\]", "<a href=\"$1\" target=\"_blank\">$2</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                s = Regex.Replace(s, @"\[url\](.*?)\[/url\]", "<a href=\"$1\" target=\"_blank\">$1</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                s = Regex.Replace(s, @"\[img\](.*?)\[/img\]", "<img src=\"$1\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Colour values may contain only #, letters, digits and underscores.
                s = Regex.Replace(s, @"\[color=([#\w]+)\](.*?)\[/color\]", "<span style=\"color:$1\">$2</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return s;
            }

            /// <summary>
            /// 整理 SQL 文本：去掉换行与制表符，可同时把全角符号转换为半角
            /// </summary>
            public static string filterFormatSymbol(string sql)
            {
                return filterFormatSymbol(sql, false);
            }

            /// <summary>
            /// 整理 SQL 文本：去掉换行与制表符，dbc 为 true 时把全角符号转换为半角
            /// </summary>
            public static string filterFormatSymbol(string sql, bool dbc)
            {
                if (string.IsNullOrEmpty(sql)) return "";
                // A run of line breaks and tabs collapses to one space, so words on separate lines
                // stay apart.
                string s = Regex.Replace(sql, @"[\r\n\t]+", " ").Trim();
                return dbc ? ToDBC(s) : s;
            }

            /// <summary>
            /// 取出手机号码：去掉空格、横线与 +86 前缀
            /// </summary>
            public static string GetPhone(string phone)
            {
                if (string.IsNullOrEmpty(phone)) return "";
                // ToDBC runs first so full-width digits, spaces and plus signs are normalised.
                // Then whitespace, hyphens and parentheses are removed.
                string s = Regex.Replace(ToDBC(phone), @"[\s\-()]", "");
                // "+86 123-4567" becomes "+861234567" and then "1234567". The "0086" form is
                // checked second.
                if (s.StartsWith("+86")) s = s.Substring(3);
                else if (s.StartsWith("0086")) s = s.Substring(4);
                return s;
            }

            /// <summary>
            /// 短信内容中不能发送的字符，没有时返回空字符串
            /// </summary>
            public static string SMSIllegalChars(string content)
            {
                string r = "";
                foreach (char c in content ?? "")
                {
                    // Each character from the list is reported once, in the order it first
                    // appears.
                    if ("【】".IndexOf(c) >= 0 && r.IndexOf(c) < 0) r += c;
                }
                return r;
            }

            /// <summary>
            /// 汉字拼音首字母（其它字符原样保留）
            /// </summary>
            public static string GetPYString(string value)
            {
                if (string.IsNullOrEmpty(value)) return "";
                StringBuilder sb = new StringBuilder();
                Encoding gb;
                try
                {
                    // If the GB2312 encoding is not available, the input is returned unchanged.
                    gb = Encoding.GetEncoding("gb2312");
                }
                catch
                {
                    return value;
                }
                // A two-byte code c receives letters[i] when areas[i] <= c < areas[i + 1]. areas
                // has one more entry than letters, so areas[i + 1] is always in range.
                int[] areas = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
                string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";
                foreach (char c in value)
                {
                    if (c < 128)
                    {
                        // ASCII characters are kept, with letters upper-cased.
                        sb.Append(char.ToUpper(c));
                        continue;
                    }
                    byte[] b = gb.GetBytes(c.ToString());
                    // A character that encodes to a single byte is kept unchanged.
                    if (b.Length < 2)
                    {
                        sb.Append(c);
                        continue;
                    }
                    // The two bytes are combined big-endian into one number before the range
                    // search.
                    int code = b[0] * 256 + b[1];
                    char py = '\0';
                    for (int i = 0; i < letters.Length; i++)
                    {
                        if (code >= areas[i] && code < areas[i + 1])
                        {
                            py = letters[i];
                            break;
                        }
                    }
                    // A code outside every range is dropped instead of appended.
                    if (py != '\0') sb.Append(py);
                }
                return sb.ToString();
            }

            /// <summary>
            /// 字符串的固定散列值（与运行平台无关）
            /// </summary>
            public static int GetHashCode(string value)
            {
                unchecked
                {
                    int hash = 23;
                    foreach (char c in value ?? "")
                    {
                        // The unchecked block lets overflow wrap instead of throwing. "" gives 23
                        // and "a" gives 23*31+97 = 810, whatever the runtime, which
                        // string.GetHashCode does not promise.
                        hash = hash * 31 + c;
                    }
                    return hash;
                }
            }

            /// <summary>
            /// 导入的列名是否为 Excel 给没有列名的列取的名字（F1、F2…，按列序），导入时略去这样的列
            /// </summary>
            public static bool IsFx(string columnName)
            {
                // The match is case-sensitive and needs at least one digit, so "F12" passes while
                // "f1" and "F" do not.
                return !string.IsNullOrEmpty(columnName) && Regex.IsMatch(columnName, "^F[0-9]+$");
            }
            #endregion

            #region 加密与编码
            /// <summary>
            /// 16 位 MD5（小写），与用户表中保存的密码格式相同
            /// </summary>
            public static string Md5(string value)
            {
                // The framework returns 32 upper-case hex characters. Substring(8, 16) keeps the
                // middle 16 (positions 9–24), which are then lower-cased.
                return FormsAuthentication.HashPasswordForStoringInConfigFile(value ?? "", "MD5").Substring(8, 16).ToLower();
            }

            /// <summary>
            /// 站点主程序集（bin 下本程序集文件）的 32 位 MD5，用来辨认所装的版本
            /// </summary>
            public static string GetDllCode()
            {
                try
                {
                    // The hash covers the assembly file as it is stored on disk.
                    string file = typeof(swq).Assembly.Location;
                    using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    using (FileStream fs = File.OpenRead(file))
                    {
                        // BitConverter writes bytes as "AB-CD-..."; removing the dashes and
                        // lower-casing gives a plain 32-character hex string.
                        return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLower();
                    }
                }
                catch (Exception)
                {
                    // Any failure to read or hash the file gives "", not an exception.
                    return "";
                }
            }

            /// <summary>
            /// 取服务器消息（纯文字，不做 UBB 转换）；取不到时返回 "error:" 加原因
            /// </summary>
            public static string GetMTMsg_NotUBB(string url, string key)
            {
                try
                {
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        wc.Encoding = Encoding.UTF8;
                        // key is sent as the User-Agent header value.
                        wc.Headers.Add("User-Agent", key);
                        return wc.DownloadString(url);
                    }
                }
                catch (Exception ex)
                {
                    // Errors come back as ordinary text, so callers have to test for the "error:"
                    // prefix to tell failure from content.
                    return "error:" + ex.Message;
                }
            }

            /// <summary>
            /// 32 位 MD5（小写）
            /// </summary>
            public static string Md5_32(string value)
            {
                // The same digest as Md5, but all 32 characters are kept.
                return FormsAuthentication.HashPasswordForStoringInConfigFile(value ?? "", "MD5").ToLower();
            }

            /// <summary>
            /// Base64 编码
            /// </summary>
            /// <param name="code">字符编码，如 utf-8</param>
            /// <param name="value">原文</param>
            public static string EncodeBase64(string code, string value)
            {
                // An unknown encoding name makes Encoding.GetEncoding throw.
                return Convert.ToBase64String(Encoding.GetEncoding(code).GetBytes(value ?? ""));
            }

            /// <summary>
            /// Base64 解码
            /// </summary>
            /// <param name="code">字符编码，如 utf-8</param>
            /// <param name="value">Base64 文本</param>
            public static string DecodeBase64(string code, string value)
            {
                // 只用于产品隐藏的参数（db.Parameter001…010），按开发规则不写解码器：不解码，返回空文本（同 De_baseID 不写）
                return "";
            }
            #endregion

            #region 日期与时间
            /// <summary>
            /// 日期的当天最后时刻（yyyy-MM-dd 23:59:59），不是日期时原样返回
            /// </summary>
            public static string GetDayMaxTime(string date)
            {
                DateTime d;
                // Text that is not a date, including null, is returned unchanged.
                if (!DateTime.TryParse((date ?? "").Trim(), out d)) return date;
                return d.Date.ToString("yyyy-MM-dd") + " 23:59:59";
            }

            /// <summary>
            /// 时刻为 0 点的日期去掉时间部分（yyyy-MM-dd），其它保留时间，同首版 Register/PostLeave 的同名方法；空值返回空字符串
            /// </summary>
            public static string GetClearTimeZone(object value)
            {
                if (value == null || value is DBNull) return "";
                DateTime d;
                if (value is DateTime) d = (DateTime)value;
                else if (!DateTime.TryParse(value.ToString(), out d)) return value.ToString();
                // Only a time of exactly midnight is dropped. Any other time is kept to the
                // second.
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm:ss");
            }

            /// <summary>
            /// 当天最后时刻（23:59:59）的日期去掉时间部分，其它值原样返回
            /// </summary>
            public static object GetClearMaxTime(object value)
            {
                // TimeOfDay must equal 23:59:59 exactly, to the tick, so 23:59:59.5 is left
                // unchanged. Values that are not DateTime, including date strings, pass through as
                // they are.
                if (value is DateTime && ((DateTime)value).TimeOfDay == new TimeSpan(23, 59, 59))
                {
                    return ((DateTime)value).Date;
                }
                return value;
            }

            /// <summary>
            /// 日期显示（yyyy-MM-dd），空值或 1900 年以前的日期返回空字符串
            /// </summary>
            public static string ClearMTTime(object value)
            {
                if (value == null || value is DBNull) return "";
                DateTime d;
                if (value is DateTime) d = (DateTime)value;
                else if (!DateTime.TryParse(value.ToString(), out d)) return "";
                // Years up to and including 1900 are treated as no date and shown as "".
                return d.Year <= 1900 ? "" : d.ToString("yyyy-MM-dd");
            }

            /// <summary>
            /// 按格式显示日期，空值返回空字符串
            /// </summary>
            public static string DateFormat(object value, string format)
            {
                if (value == null || value is DBNull) return "";
                DateTime d;
                if (value is DateTime) d = (DateTime)value;
                else if (!DateTime.TryParse(value.ToString(), out d)) return "";
                // Unparseable text gives "", unlike GetClearTimeZone, which returns the text
                // unchanged.
                return d.ToString(format);
            }

            /// <summary>
            /// 生日：填写了生日时取生日，否则从 18 位身份证号取出，都没有时返回 DBNull
            /// </summary>
            public static object GetBirthday(string birthday, string idcard)
            {
                DateTime d;
                // A filled, parseable birthday always wins over the ID number.
                if (DateTime.TryParse((birthday ?? "").Trim(), out d)) return d;
                string id = (idcard ?? "").Trim();
                // Only 18-character IDs are read. Characters 7–14 must parse exactly as yyyyMMdd,
                // otherwise the result is DBNull.
                if (id.Length == 18 && DateTime.TryParseExact(id.Substring(6, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
                return DBNull.Value;
            }

            /// <summary>
            /// 日期所在周的星期日（一周从星期日开始）
            /// </summary>
            public static DateTime GetSunday(DateTime date)
            {
                // DayOfWeek counts Sunday as 0, so a Saturday moves back 6 days. The time of day
                // is dropped.
                return date.Date.AddDays(-(int)date.DayOfWeek);
            }

            /// <summary>
            /// 月初
            /// </summary>
            public static DateTime GetMonthStart(DateTime date)
            {
                return new DateTime(date.Year, date.Month, 1);
            }

            /// <summary>
            /// 月末
            /// </summary>
            public static DateTime GetMonthEnd(DateTime date)
            {
                // The result is midnight at the start of the last day, not the end of that day.
                return GetMonthStart(date).AddMonths(1).AddDays(-1);
            }

            /// <summary>
            /// 日期加上时间（HH:mm）
            /// </summary>
            public static DateTime AddTime(DateTime date, string time)
            {
                string[] t = (time ?? "").Split(':');
                // "8:30" adds 8 hours and 30 minutes, and "" adds nothing. Values past 24 hours
                // carry into later days.
                return date.AddHours(GetInt(t[0])).AddMinutes(t.Length > 1 ? GetInt(t[1]) : 0);
            }

            /// <summary>
            /// 拆分时间段 "08:00-10:00"，返回开始与结束时间
            /// </summary>
            public static string[] SplitTime(string period)
            {
                // Both half-width and full-width '-' and '~' act as separators, and empty pieces
                // are removed.
                string[] s = (period ?? "").Split(new char[] { '-', '~', '－', '～' }, StringSplitOptions.RemoveEmptyEntries);
                string start = s.Length > 0 ? s[0].Trim() : "";
                string end = s.Length > 1 ? s[1].Trim() : "";
                // Two elements are always returned, and a missing part is "".
                return new string[] { start, end };
            }

            /// <summary>
            /// 时间段 "08:00-10:00" 的分钟数
            /// </summary>
            public static int GetMinute(string period)
            {
                string[] s = SplitTime(period);
                DateTime start = AddTime(DateTime.MinValue, s[0]);
                DateTime end = AddTime(DateTime.MinValue, s[1]);
                // "08:00-10:00" gives 120. There is no wrap past midnight, so "22:00-01:00" gives
                // -1260.
                return (int)(end - start).TotalMinutes;
            }

            /// <summary>
            /// 时间补齐为 HH:mm（全角的“：”同半角，如输入法打出的 8：00）
            /// </summary>
            public static string PadTime(string time)
            {
                // ToDBC turns a full-width colon into ':' before splitting, so "8：5" becomes
                // "8:5".
                string[] t = ToDBC(time ?? "").Split(':');
                // Each part is padded to two digits, so "8:5" gives "08:05", and a missing minute
                // part becomes "00".
                return GetInt(t[0]).ToString("00") + ":" + (t.Length > 1 ? GetInt(t[1]) : 0).ToString("00");
            }

            /// <summary>
            /// 结束时间显示为 HH:mm，当天最后时刻显示为 24:00
            /// </summary>
            public static string EndDate(DateTime date)
            {
                // Any time from 23:59:00 on shows as "24:00", so a period ending at 23:59:59 reads
                // "~24:00".
                return date.TimeOfDay >= new TimeSpan(23, 59, 0) ? "24:00" : date.ToString("HH:mm");
            }

            /// <summary>
            /// 开始与结束时间组成时间段 "HH:mm~HH:mm"（同时间段设置的名称）
            /// </summary>
            public static string GetPeriodTime(DateTime start, DateTime end)
            {
                // Gives, for example, "08:00~24:00" for a period that runs to the end of the day.
                return start.ToString("HH:mm") + "~" + EndDate(end);
            }

            /// <summary>
            /// 日期加上时间段的开始（start 为 true）或结束时间
            /// </summary>
            public static DateTime GetPeriodTime(DateTime date, string period, bool start)
            {
                string[] s = SplitTime(period);
                // Only the calendar date of date is used, so any time already on it is ignored.
                return AddTime(date.Date, start ? s[0] : s[1]);
            }
            #endregion

            #region 列表
            /// <summary>
            /// 选中项的值，以逗号分隔
            /// </summary>
            public static string GetSelected(ListControl list)
            {
                List<string> values = new List<string>();
                foreach (ListItem item in list.Items)
                {
                    if (item.Selected) values.Add(item.Value);
                }
                // The values follow the order of the list items. With nothing selected the result
                // is "".
                return string.Join(",", values.ToArray());
            }

            /// <summary>
            /// 按以逗号分隔的值选中列表项
            /// </summary>
            public static void SetSelected(ListControl list, string values)
            {
                List<string> vs = new List<string>((values ?? "").Split(','));
                foreach (ListItem item in list.Items)
                {
                    // Matching is exact string comparison with no trimming, so "1, 2" does not
                    // select "2". Every item not listed is deselected.
                    item.Selected = vs.Contains(item.Value);
                }
            }

            /// <summary>
            /// 所有项的值，以逗号分隔
            /// </summary>
            public static string GetListValues(ListBox list)
            {
                List<string> values = new List<string>();
                foreach (ListItem item in list.Items)
                {
                    values.Add(item.Value);
                }
                return string.Join(",", values.ToArray());
            }

            /// <summary>
            /// 把选中项移到另一个列表，返回目标列表所有项的值
            /// </summary>
            public static string CopySelected(ListBox from, ListBox to)
            {
                // Selected items are gathered first because removing items while the same
                // collection is being enumerated would throw.
                List<ListItem> moved = new List<ListItem>();
                foreach (ListItem item in from.Items)
                {
                    if (item.Selected) moved.Add(item);
                }
                foreach (ListItem item in moved)
                {
                    from.Items.Remove(item);
                    // Each item is deselected as it moves, so the target list does not collect
                    // several selections.
                    item.Selected = false;
                    to.Items.Add(item);
                }
                return GetListValues(to);
            }

            /// <summary>
            /// 时间段的 16 种显示颜色
            /// </summary>
            public static List<Color> GetColor()
            {
                string[] codes = { "#FFB6C1", "#87CEFA", "#98FB98", "#FFD700", "#DDA0DD", "#F4A460", "#AFEEEE", "#F08080", "#90EE90", "#FFA07A", "#B0C4DE", "#EEE8AA", "#D8BFD8", "#7FFFD4", "#FFDEAD", "#C0C0C0" };
                List<Color> colors = new List<Color>();
                foreach (string code in codes)
                {
                    colors.Add(ColorTranslator.FromHtml(code));
                }
                return colors;
            }

            /// <summary>
            /// 按序号循环取颜色
            /// </summary>
            public static Color GetColor(List<Color> colors, int index)
            {
                // Math.Abs and the modulo make any index wrap into range: 17 gives colors[1] and
                // -3 gives colors[3].
                return colors[Math.Abs(index) % colors.Count];
            }

            /// <summary>
            /// 网页颜色（如 #ff0000）按不透明度百分比取颜色
            /// </summary>
            public static Color GetColor(string HtmlColor, int Percent)
            {
                Color c = ColorTranslator.FromHtml(HtmlColor);
                // The alpha value uses integer arithmetic and is clamped to 0–255: 50 gives 127
                // and 150 gives 255.
                return Color.FromArgb(Math.Max(0, Math.Min(255, Percent * 255 / 100)), c);
            }
            #endregion

            #region 短信模板
            /// <summary>
            /// 系统提供的模板变量
            /// </summary>
            public static List<string> GetSystemTemplateVars()
            {
                // A new list is built on every call, so callers may change it freely.
                return new List<string>(new string[] { "日期时间", "日期", "时间", "学校名称", "校区名称", "员工姓名" });
            }

            /// <summary>
            /// 模板中的变量（{变量}）
            /// </summary>
            public static List<string> GetTemplateVars(string content)
            {
                List<string> vars = new List<string>();
                // Inner text is taken as written, including spaces, so "{ 日期 }" yields " 日期 ".
                // Braces inside a name stop the match.
                foreach (Match m in Regex.Matches(content ?? "", @"\{([^{}]+)\}"))
                {
                    // Repeated names are kept once, in the order they first appear.
                    if (!vars.Contains(m.Groups[1].Value)) vars.Add(m.Groups[1].Value);
                }
                return vars;
            }

            /// <summary>
            /// 模板中既不是数据列也不是系统变量的变量（系统变量的花括号内可带空格，填入时同样受理，如 { 日期 }）
            /// </summary>
            public static List<string> GetNotTemplateVars(string content, DataColumnCollection columns, List<string> systemVars)
            {
                List<string> r = new List<string>();
                foreach (string v in GetTemplateVars(content))
                {
                    // Only spaces are trimmed, and only for the system-variable check. A data
                    // column must match the raw name.
                    if ((columns == null || !columns.Contains(v)) && !systemVars.Contains(v.Trim(' '))) r.Add(v);
                }
                return r;
            }

            /// <summary>
            /// 内容是否含有模板变量
            /// </summary>
            public static bool DTemplate(string content)
            {
                // Any pair of braces with text between them counts, whether or not it names a
                // known variable.
                return GetTemplateVars(content).Count > 0;
            }

            /// <summary>
            /// 以系统变量（日期时间、日期、时间、学校名称、校区名称、员工姓名）填入发给员工的内容；SchoolName 为收件人的校区，TrueName 为收件人的姓名
            /// </summary>
            public static string smsContent(string content, int UserID, string TrueName, string Phone, string SchoolName)
            {
                // null or "" is returned unchanged.
                if (string.IsNullOrEmpty(content)) return content;
                // The patterns allow spaces inside the braces. {日期} cannot match {日期时间} because
                // the closing brace must follow, so the order of these steps does not matter.
                content = Regex.Replace(content, "{ *日期时间 *}", cDateTime.Now.ToString());
                content = Regex.Replace(content, "{ *日期 *}", cDateTime.Now.ToShortDateString());
                content = Regex.Replace(content, "{ *时间 *}", cDateTime.Now.ToShortTimeString());
                // The school name comes from swq.SchoolName, while the campus comes from the
                // SchoolName parameter.
                content = Regex.Replace(content, "{ *学校名称 *}", swq.SchoolName ?? "");
                content = Regex.Replace(content, "{ *校区名称 *}", SchoolName ?? "");
                return Regex.Replace(content, "{ *员工姓名 *}", TrueName ?? "");
            }

            /// <summary>
            /// 事件短信中的营销用语（以“、”连接），没有时返回空字符串；事件名称中的词语不算
            /// </summary>
            public static string SMSEventIllegalChars(string content, int SendEventID)
            {
                // The event name is read once and compared against each word. A missing event
                // gives "".
                string name = Convert.ToString(db.GetValue("SendEvent", "SendEventName", "SendEventID", SendEventID));
                List<string> r = new List<string>();
                foreach (string w in new string[] { "优惠", "促销", "打折", "折扣", "特价", "免费", "报名", "招生", "抽奖", "红包" })
                {
                    // A word that also appears in the event name is allowed. If the name contains
                    // "报名", then "报名" in the content is not reported.
                    if ((content ?? "").Contains(w) && !name.Contains(w)) r.Add(w);
                }
                return string.Join("、", r.ToArray());
            }
            #endregion

            #region 请求与网络
            /// <summary>
            /// 当前请求的客户端 IP
            /// </summary>
            public static string GetCurrentIP()
            {
                HttpContext context = HttpContext.Current;
                // Outside a request, such as on a timer thread, there is no context and the result
                // is "".
                return context == null ? "" : context.Request.UserHostAddress;
            }

            /// <summary>
            /// 当前请求是否来自手机
            /// </summary>
            public static bool IsMobileDevice()
            {
                HttpContext context = HttpContext.Current;
                if (context == null) return false;
                string agent = (context.Request.UserAgent ?? "").ToLower();
                // The user agent is lower-cased before matching, and any substring from the list
                // counts, including WeChat's in-app browser marker.
                return Regex.IsMatch(agent, "android|iphone|ipod|ipad|windows phone|mobile|micromessenger");
            }

            /// <summary>
            /// 网址能否在指定秒数内访问
            /// </summary>
            public static bool WebState(string url, int seconds)
            {
                if (string.IsNullOrEmpty(url)) return false;
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    // HEAD fetches only the headers, not the page body.
                    request.Method = "HEAD";
                    // The timeout is in milliseconds, so seconds is multiplied by 1000.
                    request.Timeout = seconds * 1000;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // GetResponse throws on 4xx and 5xx codes, and the catch below turns those
                        // into false as well.
                        return (int)response.StatusCode < 400;
                    }
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// 生成二维码图片（可在中间放照片），以 PNG 写入当前响应
            /// </summary>
            /// <param name="width">宽度</param>
            /// <param name="height">高度</param>
            /// <param name="content">内容</param>
            /// <param name="logo">中间的照片（byte[]），没有时为 null</param>
            /// <param name="format">条码格式</param>
            public static void CreateQR_CODE(int width, int height, string content, object logo, ZXing.BarcodeFormat format)
            {
                ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
                writer.Format = format;
                // QR encoding options are set for every format. Margin 1 keeps a narrow quiet
                // zone, and UTF-8 allows Chinese text.
                writer.Options = new ZXing.QrCode.QrCodeEncodingOptions { Width = width, Height = height, Margin = 1, CharacterSet = "UTF-8" };
                using (Bitmap bmp = writer.Write(content ?? ""))
                {
                    byte[] photo = logo as byte[];
                    // A missing or empty photo leaves the plain code.
                    if (photo != null && photo.Length > 0)
                    {
                        using (MemoryStream ms = new MemoryStream(photo))
                        using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            // The photo takes a fifth of each side and is centred: for a 200×200
                            // image it is drawn 40×40 at (80, 80).
                            int w = width / 5, h = height / 5;
                            g.DrawImage(img, (width - w) / 2, (height - h) / 2, w, h);
                        }
                    }
                    // This needs a live HttpContext. It sets the content type and writes the bytes
                    // but does not end the response.
                    HttpResponse response = HttpContext.Current.Response;
                    response.ContentType = "image/png";
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The PNG goes through a MemoryStream first because GDI+ cannot save PNG
                        // directly to a stream that cannot seek, such as the response output
                        // stream.
                        bmp.Save(ms, ImageFormat.Png);
                        ms.WriteTo(response.OutputStream);
                    }
                }
            }

            /// <summary>
            /// 读出二维码图片文件中的文字；认不出时为空串
            /// </summary>
            public static string DecodeQR_CODE(string FileName)
            {
                // The Bitmap is disposed so the file is not left locked after decoding.
                using (Bitmap bmp = new Bitmap(FileName))
                {
                    ZXing.Result r = new ZXing.BarcodeReader().Decode(bmp);
                    // An unreadable image gives "", not null.
                    return r == null ? "" : r.Text;
                }
            }
            #endregion
        }

        /// <summary>
        /// 文件读写
        /// </summary>
        public static class IO
        {
            /// <summary>
            /// 读出文件的全部字节
            /// </summary>
            public static byte[] FileToBytes(string FileName)
            {
                // The whole file is read into memory at once. A missing file throws.
                return System.IO.File.ReadAllBytes(FileName);
            }

            /// <summary>
            /// 字节转为图片
            /// </summary>
            public static System.Drawing.Image ByteToImage(byte[] bytes)
            {
                // The MemoryStream is not disposed here because GDI+ needs the stream to stay open
                // for the life of the returned Image.
                return System.Drawing.Image.FromStream(new MemoryStream(bytes));
            }
        }
    }
}
