/*
 * Holds one process-wide table of class styles, reached through the static Styles property, which
 * stays null until a caller assigns it. Class names are compared without regard to case, so .Title
 * and .title share one entry. A class that is declared twice keeps both of its style texts, joined
 * by a semicolon.
 */
using System;
using System.Collections.Generic;

namespace NorvoVio
{
    /// <summary>
    /// 文档head中style节点的类样式表（.类名{样式}），类名不分大小写
    /// </summary>
    public class StyleClass
    {
        private static StyleClass styles = null;
        private StyleItems items = new StyleItems();

        /// <summary>
        /// 当前文档的类样式表
        /// </summary>
        public static StyleClass Styles
        {
            get { return styles; }
            set { styles = value; }
        }

        public StyleItems Items
        {
            get { return items; }
        }

        /// <summary>
        /// 类名到样式文本的表
        /// </summary>
        public class StyleItems
        {
            private Dictionary<string, string> list = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// 加入一个类；同名的类再次出现时样式接在后面（后者优先）
            /// </summary>
            public void Add(string key, string value)
            {
                // Example: Add("a", "color:red") and then Add("A", "width:5") leave
                // "color:red;width:5" under a, with the later text at the end.
                if (list.ContainsKey(key))
                    list[key] = list[key] + ";" + value;
                else
                    list.Add(key, value);
            }

            public bool Contains(string key)
            {
                return list.ContainsKey(key);
            }

            public string this[string key]
            {
                // An unknown class throws KeyNotFoundException, so callers check Contains first.
                get { return list[key]; }
            }
        }
    }
}
