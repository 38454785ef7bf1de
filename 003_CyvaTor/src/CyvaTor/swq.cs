/*
 * Product constants and version helpers. The configured service URLs are read once, when the class
 * is first used. Versions are read from file version resources each time they are requested.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CyvaTor
{
    /// <summary>
    /// 产品常量：产品名、主程序集、官方服务地址与版本号
    /// </summary>
    static class swq
    {
        /// <summary>
        /// 版本号按 zh-CN 解析，与机器的区域设置无关
        /// </summary>
        static IFormatProvider iFormatProvider = CultureInfo.CreateSpecificCulture("zh-CN");

        /// <summary>
        /// 产品名
        /// </summary>
        public const string SoftName = "VELLEREN";

        /// <summary>
        /// 站点 bin 目录下的主程序集
        /// </summary>
        public const string DllName = "VELLEREN.dll";

        /// <summary>
        /// 官方更新服务地址（配置项 DefaultUrl，启动时读入）
        /// </summary>
        public static readonly string DefaultUrl = ConfigurationManager.AppSettings["DefaultUrl"];

        /// <summary>
        /// 镜像服务器地址格式，{0} 为主机名（配置项 UrlFormat，启动时读入）
        /// </summary>
        public static readonly string UrlFormat = ConfigurationManager.AppSettings["UrlFormat"];

        /// <summary>
        /// 已安装产品的版本：bin 下主程序集的文件版本
        /// </summary>
        public static decimal Version
        {
            // Read from the file on every access; nothing is cached.
            get { return ToVersion(Application.StartupPath + "\\bin\\" + DllName); }
        }

        /// <summary>
        /// 主版本号
        /// </summary>
        public static int GetMostlyVersion
        {
            // Truncation keeps the whole-number part, so 2.134 gives 2.
            get { return (int)Math.Truncate(Version); }
        }

        /// <summary>
        /// 更新程序自己的版本
        /// </summary>
        public static decimal MyVersion
        {
            get { return ToVersion(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// 文件版本 a.b.c.d 记作 a.bcd
        /// </summary>
        static decimal ToVersion(string file)
        {
            string fileVersion = FileVersionInfo.GetVersionInfo(Path.GetFullPath(file)).FileVersion;
            string[] parts = fileVersion.Split('.');
            return Convert.ToDecimal(parts[0] + "." + parts[1] + parts[2] + parts[3], iFormatProvider);
        }

        /// <summary>
        /// 识别码哈希值：与运行环境无关的字符串哈希（网卡地址不分大小写）
        /// </summary>
        public static int GetHashCode(string s)
        {
            int hash = 0;
            if (s != null)
            {
                // Upper-casing first makes "aa-bb" and "AA-BB" hash to the same value.
                foreach (char c in s.ToUpperInvariant())
                {
                    // Each step multiplies the hash by 31 and adds the character code. unchecked
                    // lets overflow wrap instead of throwing, so long strings still give a value.
                    // A null string yields 0.
                    hash = unchecked(hash * 31 + c);
                }
            }
            return hash;
        }
    }
}
