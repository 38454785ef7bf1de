/*
 * Finds installed products by matching subkeys of HKCU\Software against a semicolon-separated list
 * of name prefixes. For each match it reads the log file named in UnXmlPath as a DataSet and
 * reports the product name plus version and the service port. Each subkey yields at most one row.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;

namespace NetworkHelper
{
    /// <summary>
    /// 读取安装程序写入的软件信息：HKEY_CURRENT_USER\Software\软件名+版本号 键的 UnXmlPath
    /// 指向安装目录中的 Install_Log.config，其 Base 行记有 Web 端口 ServicePort。
    /// </summary>
    public class RegistryInfo
    {
        /// <summary>
        /// 已安装软件及其 Web 端口
        /// </summary>
        /// <param name="names">以分号分隔的软件名，如 "SWSchool;SWTraining;VELLEREN"</param>
        /// <returns>列 Name（软件名+版本号，即注册表键名）、Port；没有安装日志的键不列出</returns>
        public static DataTable GetSoftInfo(string names)
        {
            DataTable dt = new DataTable("SoftInfo");
            dt.Columns.Add("Name", System.Type.GetType("System.String"));
            dt.Columns.Add("Port", System.Type.GetType("System.Int32"));

            RegistryKey software = Registry.CurrentUser.OpenSubKey("Software");
            if (software == null) return dt;

            foreach (string keyName in software.GetSubKeyNames())
            {
                // Empty pieces from doubled or trailing semicolons are dropped.
                foreach (string name in names.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // This is a case-insensitive prefix match, so SWSchool matches any key name
                    // that begins with it.
                    if (!keyName.StartsWith(name, StringComparison.OrdinalIgnoreCase)) continue;

                    RegistryKey key = software.OpenSubKey(keyName);
                    object logFile = key.GetValue("UnXmlPath", null);
                    key.Close();
                    // Once a key matches a name, the inner loop ends whether or not a row is
                    // added, so the remaining names are never tried for that key.
                    if (logFile == null || !File.Exists(logFile.ToString())) break;

                    DataSet ds = new DataSet();
                    ds.ReadXml(logFile.ToString());
                    DataTable baseTable = ds.Tables["Base"];
                    // The log must have a Base table with at least one row and with ServicePort
                    // and SoftName columns; only its first row is used.
                    if (baseTable == null || baseTable.Rows.Count == 0 || !baseTable.Columns.Contains("ServicePort") || !baseTable.Columns.Contains("SoftName")) break;

                    DataRow dr = dt.NewRow();
                    // 键名由日志中的软件名与版本号组成（Mono 的注册表把键名变为小写）
                    dr["Name"] = baseTable.Rows[0]["SoftName"].ToString() + baseTable.Rows[0]["VersionID"].ToString();
                    // Convert.ToInt32 throws if ServicePort is not numeric.
                    dr["Port"] = Convert.ToInt32(baseTable.Rows[0]["ServicePort"]);
                    dt.Rows.Add(dr);
                    break;
                }
            }
            software.Close();
            return dt;
        }
    }
}
