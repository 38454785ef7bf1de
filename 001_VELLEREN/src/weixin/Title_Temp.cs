/*
 * Maps reminder IDs to message template IDs, and parses a template's content text into labelled
 * key items. TemplateClass's item constructor hands the content to GetJson, which calls GetName
 * for the label text between placeholders and pairs those labels with the placeholders in order.
 * The label count compared with the placeholder count gives TemplateType, which decides how
 * Key1–Key5 are filled from Keys.
 */
namespace VELLEREN.weixin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using static VELLEREN.weixinAPI;

    /// <summary>
    /// 这个类提供一些提醒模版ID
    /// </summary>
    public class DefTemp
    {
        /// <summary>
        /// Filled once by the static constructor before any use of GetDefTemp; there are no entries
        /// for 10 or 12.
        /// </summary>
        private static Dictionary<int, string> temps;
        static DefTemp()
        {
            temps = new Dictionary<int, string>();
            temps.Add(1, "TEMPLATE_ID_1");
            temps.Add(2, "TEMPLATE_ID_2");
            temps.Add(3, "TEMPLATE_ID_3");
            temps.Add(4, "TEMPLATE_ID_4");
            temps.Add(5, "TEMPLATE_ID_5");
            temps.Add(6, "TEMPLATE_ID_6");
            temps.Add(7, "TEMPLATE_ID_7");
            temps.Add(8, "TEMPLATE_ID_8");
            temps.Add(9, "TEMPLATE_ID_9");
            temps.Add(11, "TEMPLATE_ID_11");
            temps.Add(13, "TEMPLATE_ID_13");
            temps.Add(14, "TEMPLATE_ID_14");
            temps.Add(15, "TEMPLATE_ID_15");
        }
        /// <summary>
        /// An ID with no entry returns an empty string rather than throwing, so callers must check
        /// for "".
        /// </summary>
        public static string GetDefTemp(int RemindID)
        {
            if (temps.ContainsKey(RemindID))
                return temps[RemindID];
            else
                return "";
        }
    }


    [Serializable]
    public class TemplateClass
    {
        public List<TemplateItem> Keys;
        public TemplateItem Key1;
        public TemplateItem Key2;
        public TemplateItem Key3;
        public TemplateItem Key4;
        public TemplateItem Key5;
        public string Title = "";
        public string TemplateID = "";
        public int TemplateType = 0;
        public string Json = "";
        public int Error = 0;
        public string Errmsg = "";
        /// <summary>
        /// Builds an error result with TemplateType -1, so Keys and Key1–Key5 stay null.
        /// </summary>
        public TemplateClass(int  error, string errmsg)
        {
            Error = error;
            this.Errmsg = errmsg;
            this.TemplateType = -1;
        }        
        /// <summary>
        /// Keys always holds every placeholder item, but Key1–Key5 are filled only for type 0 or 1;
        /// for type -1 they stay null.
        /// </summary>
        public TemplateClass(weixinAPI.Template.item item)
        {
            Title = item.title;
            TemplateID = item.template_id;
            string json= item.content;
            int templateType =-1;
            List<TemplateItem> items = GetJson(json, out templateType);
            TemplateType = templateType;
            Json = item.content;
            Keys = items;
            // Type 0 skips items[0], the unlabelled header placeholder, so Key1 is the first
            // labelled item; missing slots get an empty TemplateItem.
            if (templateType == 0)
            {
                Key1 = items.Count > 1 ? items[1] : new TemplateItem();
                Key2 = items.Count > 2 ? items[2] : new TemplateItem();
                Key3 = items.Count > 3 ? items[3] : new TemplateItem();
                Key4 = items.Count > 4 ? items[4] : new TemplateItem();
                Key5 = items.Count > 5 ? items[5] : new TemplateItem();
            }
            if (templateType == 1)
            {
                Key1 = items.Count > 0 ? items[0] : new TemplateItem();
                Key2 = items.Count > 1 ? items[1] : new TemplateItem();
                Key3 = items.Count > 2 ? items[2] : new TemplateItem();
                Key4 = items.Count > 3 ? items[3] : new TemplateItem();
                Key5 = items.Count > 4 ? items[4] : new TemplateItem();
            }  
        }

        /// <summary>
        /// 把{{key.DATA}}变成,
        /// 去掉空格、换行和冒号
        /// 按照,分组,得到key的名称
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string[] GetName(string json)
        {
            // Each placeholder becomes a comma, so any label text is left between commas. Example:
            // "{{first.DATA}}\n课程：{{keyword1.DATA}}\n时间：{{keyword2.DATA}}\n{{remark.DATA}}"
            // becomes ",\n课程：,\n时间：,\n,".
            string s= Regex.Replace(json, @"\{\{ *([a-zA-Z0-9\._]+) *\}\}", ",", RegexOptions.Singleline);
            s = s.Replace(" ", "");
            s = Regex.Replace(s, @"\n", "", RegexOptions.Singleline);
            s = Regex.Replace(s, @" *", "", RegexOptions.Singleline);
            // Adjacent placeholders leave runs of commas, which collapse to one, so "a,,b" gives
            // no empty label.
            s = Regex.Replace(s, @",+", ",", RegexOptions.Singleline);
            // Both ASCII and full-width colons are stripped, so the example is now ",课程,时间,".
            s = Regex.Replace(s, @":|：", "", RegexOptions.Singleline);
            if (s.StartsWith(","))
            {
                s = s.Substring(1);
            }
            if (s.EndsWith(","))
            {
                s = s.Substring(0, s.Length - 1);
            }

            // After the edge commas are trimmed the example gives ["课程","时间"]. Content with no
            // label text gives a single empty string, not an empty array.
            string[] array = s.Split(new char[] { ',' });
            return array;
        }

        /// <summary>
        /// 分解json
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public List<TemplateItem> GetJson(string json, out int templateType)
        {
            templateType = -1;
            string[] keyArray = GetName(json);
            List<TemplateItem> results = new List<TemplateItem>();
            MatchCollection matchs = Regex.Matches(json, @"\{\{ *(?<value>[a-zA-Z0-9\._]+) *\}\}", RegexOptions.Singleline);
            foreach (Match m in matchs)
            {
                string value = m.Groups["value"].Value;
                value = value.Replace(".DATA", "");
                string datatype = value;
                string num = "";
                // Splits a trailing number off the name, so "keyword1" gives datatype "keyword"
                // and num "1". A name with no digits, such as "first", does not match and keeps
                // the whole name as datatype with an empty num.
                MatchCollection s = Regex.Matches(value, @" *(?<datatype>[a-zA-Z_]+)(?<num>[0-9]+) *", RegexOptions.Singleline);
                foreach (Match r in s)
                {
                    datatype = r.Groups["datatype"].Value;
                    num = r.Groups["num"].Value;
                }
                // The name starts empty and is filled below only when the label count fits one of
                // the two layouts.
                TemplateItem ti = new TemplateItem("", datatype, num);
                results.Add(ti);
            }
            //如果等于用第一种方法.
            if (keyArray.Length == results.Count)
            {
                templateType = 1;
                for (int i = 0; i < keyArray.Length; i++)
                {
                    results[i].Name = keyArray[i];
                }
            }
            //如果有1+
            if (keyArray.Length!=0&&keyArray.Length + 2 == results.Count)
            {
                templateType = 0;
                for (int i = 0; i < keyArray.Length ; i++)
                {
                    results[i + 1].Name = keyArray[i];
                }
            }
            // When GetName finds no label text, the type is forced back to -1, even if one bare
            // placeholder matched the type 1 count.
            if (keyArray.Length==0||(keyArray.Length==1&&keyArray[0]=="")) templateType = -1;
            return results;
        }

    }
}
