/*
 * Holds an ordered list of strings that can be built by splitting a delimited string or from the
 * checked items of a CheckBoxList, and joined back through Ids or StringIds. SplitChar controls
 * both splitting and joining, and Quote controls only StringIds. ItemCollection is a thin wrapper
 * over List<string> that exposes add, insert, index, count, clear and contains, plus a
 * GetEnumerator that foreach can use.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;

namespace VELLEREN
{
    ///<summary>
    /// 字符串数组
    ///</summary>
    [Serializable()]
    public class StringArr
    {
        /// <summary>
        /// Stays null only when the CheckBoxList constructor gets a null list; Ids and StringIds
        /// then return "".
        /// </summary>
        private ItemCollection items = null;

        ///<summary>
        /// 分割字符
        ///</summary>
        public char SplitChar = ',';
        ///<summary>
        /// 加引号
        ///</summary>
        public bool Quote = true;


        ///<summary>
        /// 字符串数组
        ///</summary>
        public StringArr()
        {
            this.items = new ItemCollection();
        }

        ///<summary>
        /// 字符串数组
        ///</summary>
        public StringArr(string Ids)
        {

            items = new ItemCollection();

            // One leading and one trailing separator are removed before splitting, so ",1,2,"
            // becomes "1,2" and then the items "1" and "2". Inner empty entries survive: "1,,2"
            // gives "1", "" and "2".
            if (!string.IsNullOrEmpty(Ids))
            {
                if (Ids.StartsWith(SplitChar.ToString()))
                {
                    Ids = Ids.Substring(1, Ids.Length - 1);
                }
                if (Ids.EndsWith(SplitChar.ToString()))
                {
                    Ids = Ids.Substring(0, Ids.Length - 1);
                }
                string[] varId = Ids.Split(SplitChar);
                foreach (string id in varId)
                {
                    items.Add(id);
                }
            }
        }

        ///<summary>
        /// 字符串数组
        ///</summary>
        public StringArr(char splitChar, string Ids)
        {
            // SplitChar is set before parsing so that the leading and trailing trim and the split
            // use the given character. The one-argument constructor instead relies on the field
            // initializer's ','.
            SplitChar = splitChar;

            items = new ItemCollection();

            if (!string.IsNullOrEmpty(Ids))
            {
                if (Ids.StartsWith(SplitChar.ToString()))
                {
                    Ids = Ids.Substring(1, Ids.Length - 1);
                }
                if (Ids.EndsWith(SplitChar.ToString()))
                {
                    Ids = Ids.Substring(0, Ids.Length - 1);
                }
                string[] varId = Ids.Split(SplitChar);
                foreach (string id in varId)
                {
                    items.Add(id);
                }
            }
        }

        ///<summary>
        /// 字符串数组
        ///</summary>
        public StringArr(System.Web.UI.WebControls.CheckBoxList cbl)
        {
            // Only checked items are kept, in list order. A null list leaves items null.
            if (cbl != null)
            {
                items = new ItemCollection();
                foreach (ListItem li in cbl.Items)
                {
                    if (li.Selected) items.Add(li.Value);
                }
            }
        }

        ///<summary>
        ///项目集合
        ///</summary>
        public ItemCollection Items
        {
            get { return items; }
        }

        ///<summary>
        ///ID数组
        ///</summary>
        public string Ids
        {
            // Joins the items with SplitChar and cuts the final separator: items "1" and "2" give
            // "1,2"; no items gives "".
            get
            {
                string stArr = "";
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        stArr += items[i].ToString() + SplitChar.ToString();
                    }
                    if (!string.IsNullOrEmpty(stArr))
                    {
                        stArr = stArr.Substring(0, stArr.Length - 1);
                    }

                }
                return stArr;
            }
        }


        ///<summary>
        ///ID数组,添加单引号，适用于SQL语句 如在编辑器中加载课程就用到
        ///</summary>
        public string StringIds
        {
            // Like Ids, but with Quote true each item is wrapped in single quotes: items "a" and
            // "b" give "'a','b'". With Quote false the output is the same as Ids.
            get
            {
                string stArr = "";
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (Quote) stArr += "'" + items[i].ToString() + "'" + SplitChar.ToString(); else stArr += items[i].ToString() + SplitChar.ToString();
                    }
                    if (!string.IsNullOrEmpty(stArr))
                    {
                        stArr = stArr.Substring(0, stArr.Length - 1);
                    }

                }
                return stArr;
            }
        }

        ///<summary>
        /// 项目集合类
        ///</summary>
        [Serializable()]
        public class ItemCollection
        {
            /// <summary>
            /// Also marked Serializable, because StringArr holds an ItemCollection and serializing
            /// the outer object needs the inner type to be serializable.
            /// </summary>
            private List<string> items = new List<string>();
            ///<summary>
            ///项目
            ///</summary>
            public System.Collections.Generic.IEnumerator<string> GetEnumerator()
            {


                foreach (string item in items)
                    yield return item;
            }


            ///<summary>
            ///得到或设置集合指定下标的子项目
            ///</summary>
            public string this[int i]
            {
                // Indexes pass straight to List<string>, so an out-of-range index throws
                // ArgumentOutOfRangeException.
                get
                {
                    return items[i];
                }
                set
                {
                    this.items[i] = value;
                }
            }

            ///<summary>
            ///添加项目
            ///</summary>
            public void Add(string id)
            {
                items.Add(id);
            }
            ///<summary>
            ///插入项目
            ///</summary>
            public void Insert(int index, string id)
            {
                items.Insert(index, id);
            }

            ///<summary>
            ///项目数
            ///</summary>
            public int Count
            {
                get
                {
                    return items.Count;
                }
            }

            ///<summary>
            ///清空项目
            ///</summary>
            public void Clear()
            {
                items.Clear();
            }

            ///<summary>
            ///检查项目是否在集合之中
            ///</summary>
            public bool Contains(string id)
            {
                // Uses List<string>.Contains, which compares strings exactly and case-sensitively.
                return items.Contains(id);
            }
        }
    }
}
