// 替身（stubs/OleDb）：SQL Server 连接字符串 → SQLite 数据库文件的对应规则。
// 这里没有 SQL Server：连接字符串所指的数据库（Database / Initial Catalog）即数据文件夹中的“<库名>.db”。
// 数据文件夹：appSettings 或环境变量 SqliteDataPath（相对路径按站点根目录/程序目录解析）；
// 未设置时，网站为站点的 App_Data，其他程序为程序所在目录。
// OleDb 替身与 SqlClient 替身共用本文件（以源码编入各部分）。
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;

namespace Stubs
{
    /// <summary>
    /// 连接字符串与 SQLite 数据文件的对应
    /// </summary>
    internal static class DatabaseFiles
    {
        /// <summary>
        /// 指定数据文件夹的设置名（appSettings 键或环境变量名）
        /// </summary>
        internal const string SettingName = "SqliteDataPath";

        /// <summary>
        /// 连接字符串所指数据库的 SQLite 文件的完整路径：数据文件夹\库名.db
        /// </summary>
        internal static string GetDatabaseFile(string connectionString)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString ?? "";
            // Server and Data Source are ignored whenever a database name is given. Connection
            // strings to different servers with the same database name therefore share one file.
            string name = Get(b, "Database") ?? Get(b, "Initial Catalog");
            if (string.IsNullOrEmpty(name))
            {
                // Access 式连接：Data Source 为文件，取其文件名
                string source = Get(b, "Data Source");
                if (!string.IsNullOrEmpty(source) && Path.HasExtension(source))
                {
                    name = Path.GetFileNameWithoutExtension(source.Replace('\\', '/'));
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                // SQL Server would fall back to the login's default database when no name is
                // given; this stub throws instead.
                throw new ArgumentException("连接字符串中没有数据库名（Database / Initial Catalog）：" + connectionString);
            }
            return Path.Combine(GetDataFolder(), name + ".db");
        }

        /// <summary>
        /// 数据文件夹：设置 SqliteDataPath，否则网站的 App_Data，否则程序所在目录
        /// </summary>
        internal static string GetDataFolder()
        {
            // .appPath 即 HttpRuntime.AppDomainAppPath（仅在 ASP.NET 中运行时才有）
            string appPath = AppDomain.CurrentDomain.GetData(".appPath") as string;
            string basePath = appPath ?? AppDomain.CurrentDomain.BaseDirectory;
            string setting = null;
            try
            {
                setting = ConfigurationManager.AppSettings[SettingName];
            }
            catch (Exception)
            {
                // 读不到配置（如测试中伪造的 HttpContext）时改看环境变量
            }
            if (string.IsNullOrEmpty(setting))
            {
                setting = Environment.GetEnvironmentVariable(SettingName);
            }
            if (!string.IsNullOrEmpty(setting))
            {
                return Path.GetFullPath(Path.Combine(basePath, setting));
            }
            return appPath != null ? Path.Combine(appPath, "App_Data") : basePath;
        }

        private static string Get(DbConnectionStringBuilder b, string key)
        {
            object v;
            return b.TryGetValue(key, out v) && v != null && v.ToString().Trim().Length > 0 ? v.ToString().Trim() : null;
        }
    }
}
