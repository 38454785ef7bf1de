/*
 * Collects query-string name/value pairs, skipping empty values, and renders them as name=value
 * joined by &. Values are URL-encoded through the current HttpContext unless Encode is off. Query
 * adds the leading "?", and Go redirects the current request path with that query.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 链接参数生成类
    /// Render-XHTML1.0 TS-2012-03-02
    /// Version-6.0.5.25729 
    /// </summary>
    public class UrlParameters : System.Collections.IEnumerable
    {
        protected Dictionary<string, string> ps;
        public UrlParameters()
        {
            ps = new Dictionary<string, string>();
        }
        public int Count
        {
            get
            {
                return ps.Count;
            }
        }
        private bool encode = true;
        /// <summary>
        /// 是否Url编码
        /// </summary>
        public bool Encode
        {
            get
            {
                return encode;
            }
            set
            {
                encode = value;
            }
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public UrlParameters Add(string name, object value)
        {
            // Returns this so calls can be chained. Empty names, null, DBNull and values blank
            // after trimming are skipped, and a ListItem contributes its Value, or its Text when
            // Value is blank. Adding the same name twice throws ArgumentException from the
            // dictionary.
            if (string.IsNullOrEmpty(name)) return this;
            if (value == null || value is DBNull) return this;
            string Value = "";
            if (value is ListItem)
            {
                Value = ((ListItem)value).Value;

                if (Value.Trim() == "")
                {
                    Value = ((ListItem)value).Text;
                }
            }
            else
            {
                Value = value.ToString();
            }
            Value = Value.Trim();
            if (Value.Length > 0)
                ps.Add(name, Value);
            return this;
        }
        public void Clear()
        {
            ps.Clear();
        }
        /// <summary>
        /// 枚举参数（集合初始值设定项 new UrlParameters { { "名", 值 } } 经 Add 添加）
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return ps.GetEnumerator();
        }
        /// <summary>
        /// Render Url
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only values are encoded; names are written as given. For example, a=1 and b="x y"
            // render as "a=1&b=x+y". Encoding needs HttpContext.Current, and pair order follows
            // the dictionary's enumeration.
            if (ps.Count > 0)
            {
                string url = null;
                System.Collections.IDictionaryEnumerator k = (System.Collections.IDictionaryEnumerator)ps.GetEnumerator();
                while (k.MoveNext())
                {
                    if (k.Value != null && k.Value.ToString().Trim() != "")
                    {
                        if (encode)
                            url += "&" + k.Key.ToString() + "=" + HttpContext.Current.Server.UrlEncode(k.Value.ToString());
                        else
                            url += "&" + k.Key.ToString() + "=" + k.Value.ToString();
                    }
                }
                if (url.Length > 0)
                {
                    url = url.Substring(1, url.Length - 1);
                }
                return url;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 跳转
        /// </summary>
        public void Go()
        {
            // The single-argument Response.Redirect ends the current response, so code after Go
            // does not normally run.
            HttpContext.Current.Response.Redirect(HttpContext.Current.Request.FilePath + Query());
        }
        /// <summary>
        /// 取出参数
        /// </summary>
        /// <returns></returns>
        public string Query()
        {
            // An empty parameter set gives an empty string with no "?".
            string url = ToString();
            if (string.IsNullOrEmpty(url))
            {
                return "";
            }
            else
            {
                return "?" + url;
            }
        }
    }
}
