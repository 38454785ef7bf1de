/*
 * Wraps common string, number and date operations for callers that hold values as strings. Almost
 * every method first checks for null or whitespace-only input and returns it unchanged, so blank
 * values pass through instead of throwing. AddBrackets, Length and PageCount instead return "", 0
 * and "1" for blank input. Parsing goes through Convert with the current culture. The lookup
 * helpers turn a numeric code into a label through Rs.Items or CacheItems, and MTString inherits
 * everything without adding members.
 */
using System;
using System.Web.Security;
using System.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN
{
    public class MTString : SWString
    {
        public MTString() { }
    }
    /// <summary>
    /// SWString 的摘要说明
    /// </summary>
    public class SWString
    {
        //+++++++++++数字类++++++++++++
        public string FormatNumber(string format, string price)
        {
            // Convert.ToDecimal uses the current culture and throws FormatException on non-numeric
            // text. For example, format "{0:N2}" with "1234.5" gives "1,234.50" under an en-US
            // culture.
            if (price != null && price.Trim() != "")
                return string.Format(format, Convert.ToDecimal(price));
            return price;
        }
        //+++++++++++日期类++++++++++++
        public string FormatDate(string format, string time)
        {
            // Unparseable text throws FormatException rather than being returned.
            if (time != null && time.Trim() != "")
                return string.Format(format, Convert.ToDateTime(time));
            return time;
        }
        public string GetDayOfWeek(string time)
        {
            if (time != null && time.Trim() != "")
                return Convert.ToDateTime(time).DayOfWeek.ToString();
            return time;
        }
        public string GetDayOfWeek(string format, string time)
        {
            if (time != null && time.Trim() != "")
            {
                DateTime date = Convert.ToDateTime(time);
                DayOfWeek dayOfWeek = date.DayOfWeek;
                // Enum formats apply here, not date formats. "G" gives the name and "D" the
                // number, with Sunday as 0 and Saturday as 6, and any other format string throws
                // FormatException.
                return dayOfWeek.ToString(format);
            }
            return time;
        }
        //+++++++++++字符类++++++++++++
        public string FormatString(string format, string Str)
        {
            if (Str != null && Str.Trim() != "")
                return string.Format(format, Str);
            return Str;
        }
        public string PadLeft(string Str, int totaWidth, string paddingChar)
        {
            if (Str != null && Str.Trim() != "")
            {
                // Convert.ToChar needs exactly one character: a longer string throws
                // FormatException and null throws ArgumentNullException. A totaWidth not above the
                // current length returns the string unchanged.
                char padding = Convert.ToChar(paddingChar);
                return Str.PadLeft(totaWidth, padding);
            }
            return Str;
        }
        public string PadRight(string Str, int totaWidth, string paddingChar)
        {
            if (Str != null && Str.Trim() != "")
            {
                char padding = Convert.ToChar(paddingChar);
                return Str.PadRight(totaWidth, padding);
            }
            return Str;
        }
        public string Replace(string Str, string oldValue, string newValue)
        {
            if (Str != null && Str.Trim() != "")
                return Str.Replace(oldValue, newValue);
            return Str;
        }
        public string AddBrackets(string text)
        {
            if (text != null && text.Trim() != "")
                return swq.Tools.AddBrackets(text);
            // Unlike the other helpers, blank input becomes "" here rather than being returned as
            // it is.
            return "";
        }
        public string Trim(string Str)
        {
            if (Str != null && Str.Trim() != "")
                return Str.Trim();
            return Str;
        }
        public string TrimStart(string Str)
        {
            if (Str != null && Str.Trim() != "")
                return Str.TrimStart();
            return Str;
        }
        public string TrimEnd(string Str)
        {
            if (Str != null && Str.Trim() != "")
                return Str.TrimEnd();
            return Str;
        }
        public int Length(string Str)
        {
            // A whitespace-only string counts as 0 here, so "   " reports 0 rather than 3.
            if (Str != null && Str.Trim() != "")
                return Str.Length;
            return 0;
        }
        public string ToUpper(string Str)
        {
            if (Str != null && Str.Trim() != "")
                return Str.ToUpper();
            return Str;
        }
        public string ToLower(string Str)
        {
            if (Str != null && Str.Trim() != "")
                return Str.ToLower();
            return Str;
        }
        public string Substring(string Str, int startIndex)
        {
            if (Str != null && Str.Trim() != "")
                return Str.Substring(startIndex);
            return Str;
        }
        public string Substring(string Str, int startIndex, int length)
        {
            if (Str != null && Str.Trim() != "")
                return Str.Substring(startIndex, length);
            return Str;
        }
        public string ToString(object Str)
        {
            // Byte arrays are rendered as decimal byte values joined by "|", so {1, 20, 255} gives
            // "1|20|255". An empty array returns null, and a null argument throws
            // NullReferenceException at the final ToString.
            if (Str is byte[])
            {
                string result = null;
                byte[] bytes = (byte[])Str;
                if (bytes.Length != 0)
                {
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        result = result + bytes[i].ToString() + "|";
                    }
                    // Drops the trailing separator added by the last loop pass.
                    result = result.Substring(0, result.Length - 1);
                }
                return result;
            }
            return Str.ToString();
        }
        public string Split(string Str, int index)
        {
            if (Str == null) return null;
            // The separator is fixed to '-'. For "a-b-c", index 1 gives "b" and index 3 gives
            // null, while a negative index throws.
            string[] parts = Str.Split('-');
            return index < parts.Length ? parts[index] : null;
        }
        public string Split(string Str, string separator, int index)
        {
            if (Str == null) return null;
            // Only the first character of separator is used, so "--" splits like "-", and an empty
            // separator throws IndexOutOfRangeException.
            string[] parts = Str.Split(separator.ToCharArray()[0]);
            return index < parts.Length ? parts[index] : null;
        }
        public string CHSMoney(string Str)
        {
            if (Str != null && Str.Trim() != "")
            {
                ConvertMoney convertMoney = new ConvertMoney();
                // The text goes through swq.Tools.GetDecimal and back to a string before
                // ConvertMoney.ConvertSum receives it.
                return convertMoney.ConvertSum(swq.Tools.GetDecimal(Str).ToString());
            }
            return Str;
        }
        //+++++++++++读取类++++++++++++
        public string GetAge(string date)
        {
            if (date != null && date.Trim() != "")
            {
                DateTime birthday = Convert.ToDateTime(date);
                // The age is the year difference, minus one when this year's birthday has not yet
                // come according to cDateTime.Now.
                DateTime now = cDateTime.Now;
                int age = now.Year - birthday.Year;
                // Born in month 8 with today in month 3 thirty years later gives 30, reduced to
                // 29. The same month with an earlier current day also subtracts one.
                if (now.Month < birthday.Month || (now.Month == birthday.Month && now.Day < birthday.Day))
                    age--;
                return age.ToString();
            }
            return date;
        }
        /// <summary>
        /// Each lookup turns N into an int through swq.Tools.GetInt and maps it to a label via
        /// Rs.Items, which is SafeConverter.Items. GetStudentType alone uses CacheItems.
        /// </summary>
        public string GetSex(string N) { return Rs.Items.GetSex(swq.Tools.GetInt(N)); }
        public string GetYN(string N) { return Rs.Items.GetYN(swq.Tools.GetInt(N)); }
        public string GetLockState(string N) { return Rs.Items.GetLockState(swq.Tools.GetInt(N)); }
        public string GetLeState(string N) { return Rs.Items.GetLeState(swq.Tools.GetInt(N)); }
        public string GetAtState(string N) { return Rs.Items.GetAtState(swq.Tools.GetInt(N)); }
        public string GetScState(string N) { return Rs.Items.GetScState(swq.Tools.GetInt(N)); }
        public string GetSourceType(string N) { return Rs.Items.GetSourceType(swq.Tools.GetInt(N)); }
        public string GetStudentType(string N) { return CacheItems.GetStudentType(swq.Tools.GetInt(N)); }
        public string GetLessonType(string N) { return Rs.Items.GetLessonType(swq.Tools.GetInt(N)); }
        public string GetWise(string N) { return Rs.Items.GetWise(swq.Tools.GetInt(N)); }
        public string GetBatchType(string N) { return Rs.Items.GetBatchType(swq.Tools.GetInt(N)); }
        public string GetLogType(string N) { return Rs.Items.GetLogType(swq.Tools.GetInt(N)); }
        public string GetWeekText(string N) { return Rs.Items.GetWeekText(swq.Tools.GetInt(N)); }
        public string GetPaymentType(string N) { return Rs.Items.GetPaymentType(swq.Tools.GetInt(N)); }
        public string PageCount(string Str, int PageSize)
        {
            if (Str != null && Str.Trim() != "")
            {
                int total = int.Parse(Str);
                // Ceiling division: a total of 25 with PageSize 10 leaves 25 % 10 = 5, so 2 + 1 =
                // 3 pages, while 20 gives exactly 2.
                int pages = total % PageSize == 0 ? total / PageSize : total / PageSize + 1;
                // A total of 0 still reports one page, matching the blank-input result. PageSize 0
                // throws DivideByZeroException, and non-numeric Str makes int.Parse throw.
                return pages.ToString() == "0" ? "1" : pages.ToString();
            }
            return "1";
        }
        public string BindCode(int StudentID)
        {
            string url = "";
            // The 厂商平台 mode points at a fixed external handler and adds swq.smsAccount with the
            // key from db.Student.GetWxKeyCode2. Every other mode uses this site's
            // weixin/oauth_login.ashx under swq.URLAuthority and swq.SystemVirtualPath with
            // db.Student.GetWxKeyCode.
            if (swq.wx == swq.WX模式.厂商平台)
            {
                // UrlEncode stops reserved characters in the key from breaking the query string.
                // HttpContext.Current must be set, so this works only during a request.
                url = "http://service.vendor.example/mtwxy/oauth_login.ashx?action=bind&username=" + swq.smsAccount + "&stukey=" + System.Web.HttpContext.Current.Server.UrlEncode(db.Student.GetWxKeyCode2(StudentID));
            }
            else
            {
                url = swq.URLAuthority + swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=bind&stukey=" + System.Web.HttpContext.Current.Server.UrlEncode(db.Student.GetWxKeyCode(StudentID));
            }
            return url;
        }
    }
}
