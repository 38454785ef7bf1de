using System;
using System.IO;
using System.Text;

namespace VELLEREN
{
    /// <summary>
    /// 查询与提醒的默认语句，以文本文件存放在站点 App_Data/Search、App_Data/Remind 下（编号.txt），
    /// 格式为“主语句==========显示语句”
    /// </summary>
    public class SearchClass
    {
        /// <summary>
        /// 查询类型（Search.SearchType）：0 为以 SQL 定义、由 Search.aspx 打开的查询，1 为链接到 PlugIns 下页面的插件
        /// </summary>
        public enum SearchType
        {
            /// <summary>
            /// SQL 查询
            /// </summary>
            Sql = 0,
            /// <summary>
            /// 链接（插件页）
            /// </summary>
            Url = 1,
            /// <summary>
            /// 系统查询（即 SQL 查询）
            /// </summary>
            System = 0
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        private static string FileName(string folder, int id)
        {
            return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), Path.Combine(folder, id + ".txt"));
        }

        private static string Read(string folder, int id)
        {
            string f = FileName(folder, id);
            return File.Exists(f) ? File.ReadAllText(f, Encoding.UTF8) : "";
        }

        private static void Save(string folder, int id, string text)
        {
            string f = FileName(folder, id);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, text ?? "", Encoding.UTF8);
        }

        /// <summary>
        /// 查询的默认语句，没有时为空串
        /// </summary>
        public static string GetSearch(int SearchID)
        {
            return Read("Search", SearchID);
        }

        /// <summary>
        /// 保存查询的默认语句
        /// </summary>
        public static void SaveSearch(int SearchID, string text)
        {
            Save("Search", SearchID, text);
        }

        /// <summary>
        /// 提醒的默认语句，没有时为空串
        /// </summary>
        public static string GetRemind(int ReminderID)
        {
            return Read("Remind", ReminderID);
        }

        /// <summary>
        /// 保存提醒的默认语句
        /// </summary>
        public static void SaveRemind(int ReminderID, string text)
        {
            Save("Remind", ReminderID, text);
        }
    }
}
