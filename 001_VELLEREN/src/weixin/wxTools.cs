/*
 * Shared WeChat helpers: a Unix-seconds clock and parsers that split a "$"-separated keyword value
 * into a Keyword record.
 */
using System;

namespace VELLEREN.weixin
{
    public class wxTools
    {
        /// <summary>
        /// Same calculation as the payment page: local ticks since the local epoch, with the last
        /// seven digits cut to give whole seconds. int.Parse throws once the value passes int
        /// range.
        /// </summary>
        public  static int TimeStamp()
        {
            DateTime date1 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime date2 = DateTime.Parse(DateTime.Now.ToString());
            TimeSpan ts1 = new TimeSpan(date2.Ticks);
            TimeSpan ts2 = new TimeSpan(date1.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();

            string timestamp = ts.Ticks.ToString();
            timestamp = timestamp.Substring(0, timestamp.Length - 7);
            return int.Parse(timestamp);
        }


        public class Keyword
        {
            public string Coder = "";
            public string Color = "";
            public string Word = "";
            public string DataType = "";
            public string Num = "";
        }

        /// <summary>
        /// Accepts exactly three "$" parts: "A$$hi" gives Coder "A", Color "#000000" and Word "hi".
        /// Any other part count puts the whole text in Coder. Null, DBNull or text without "$"
        /// returns all fields empty.
        /// </summary>
        public static Keyword GetKeyword2(object value)
        {
            Keyword kword = new Keyword();
            if (value != System.Convert.DBNull && value != null && value.ToString().Contains("$"))
            {
                string[] v = value.ToString().Split('$');
                if (v.Length == 3)
                {
                    kword.Coder = v[0].Trim();
                    if (string.IsNullOrEmpty(v[1].Trim()))
                    {
                        kword.Color = "#000000";
                    }
                    else { kword.Color = v[1].Trim(); }
                    kword.Word = v[2].Trim();
                }
                else
                {
                    kword.Coder = value.ToString();
                }
            }
            return kword;
        }
        /// <summary>
        /// Like GetKeyword2, but takes three or more parts and reads DataType and Num when at least
        /// five exist. "A$red$hi$int$3" yields DataType "int" and Num "3". Four parts leave both
        /// empty, and two parts put the whole text in Coder.
        /// </summary>
        public static Keyword GetKeyword(object value)
        {
            Keyword kword = new Keyword();
            if (value != System.Convert.DBNull && value != null && value.ToString().Contains("$"))
            {
                string[] v = value.ToString().Split('$');

                if (v.Length >= 3)
                {

                    kword.Coder = v[0].Trim();
                    if (string.IsNullOrEmpty(v[1].Trim()))
                    {
                        kword.Color = "#000000";
                    }
                    else { kword.Color = v[1].Trim(); }
                    kword.Word = v[2].Trim();
                    if (v.Length >= 5)
                    {
                        kword.DataType = v[3].Trim();
                        kword.Num = v[4].Trim();
                    }
                }
                else
                {
                    kword.Coder = value.ToString();
                }
            }
            return kword;
        }
    }
}
