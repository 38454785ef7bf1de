// 替身：Windows 的 WMI（System.Management）。Mono 未实现 WMI（调用即抛 NotImplementedException），
// 这里按 003 的调用实现 ManagementObjectSearcher、ManagementClass、ManagementObject：
// Win32_NetworkAdapter 取自 /sys/class/net，Win32_Processor 取自 /proc/cpuinfo；
// WQL 的 where 条件交给 DataTable.Select 求值。只有 003 的 AdapterInfo、CPUInfo 使用。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Win32
{
    /// <summary>
    /// WMI 查询（WQL：SELECT 列 FROM 类 [WHERE 条件]）
    /// </summary>
    class ManagementObjectSearcher
    {
        string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query, @"\bFROM\s+(\w+)(?:\s+WHERE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
            {
                throw new ArgumentException("无效的查询：" + query);
            }
            DataTable dt = WmiClasses.GetInstances(m.Groups[1].Value);
            string where = m.Groups[2].Value.Trim();
            if (where != "")
            {
                // WQL 的“<> null”“= null”在 DataTable 表达式中写作 IS NOT NULL / IS NULL
                where = Regex.Replace(where, @"<>\s*null\b", "IS NOT NULL", RegexOptions.IgnoreCase);
                where = Regex.Replace(where, @"=\s*null\b", "IS NULL", RegexOptions.IgnoreCase);
            }
            return new ManagementObjectCollection(dt.Select(where));
        }
    }

    /// <summary>
    /// WMI 类
    /// </summary>
    class ManagementClass
    {
        string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(WmiClasses.GetInstances(path).Select());
        }
    }

    /// <summary>
    /// 查询结果
    /// </summary>
    class ManagementObjectCollection : IEnumerable
    {
        List<ManagementObject> items = new List<ManagementObject>();

        internal ManagementObjectCollection(DataRow[] rows)
        {
            foreach (DataRow dr in rows)
            {
                items.Add(new ManagementObject(dr));
            }
        }

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// 一个 WMI 实例
    /// </summary>
    class ManagementObject
    {
        DataRow row;

        internal ManagementObject(DataRow row)
        {
            this.row = row;
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(row); }
        }
    }

    /// <summary>
    /// 实例的属性
    /// </summary>
    class PropertyDataCollection
    {
        DataRow row;

        internal PropertyDataCollection(DataRow row)
        {
            this.row = row;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!row.Table.Columns.Contains(propertyName))
                {
                    throw new ArgumentException("没有属性：" + propertyName);
                }
                object value = row[propertyName];
                return new PropertyData(propertyName, value == DBNull.Value ? null : value);
            }
        }
    }

    class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// 从 Linux 的系统信息生成 WMI 类的实例
    /// </summary>
    static class WmiClasses
    {
        public static DataTable GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_networkadapter":
                    return NetworkAdapters();
                case "win32_processor":
                    return Processors();
                default:
                    throw new NotSupportedException("替身未提供 WMI 类：" + className);
            }
        }

        #region Win32_NetworkAdapter

        static DataTable NetworkAdapters()
        {
            DataTable dt = new DataTable("Win32_NetworkAdapter");
            dt.Columns.Add("AdapterType", typeof(string));
            dt.Columns.Add("AdapterTypeID", typeof(int));
            dt.Columns.Add("Index", typeof(int));
            dt.Columns.Add("MacAddress", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("PNPDeviceID", typeof(string));
            dt.Columns.Add("NetConnectionID", typeof(string));
            dt.Columns.Add("ServiceName", typeof(string));
            string root = "/sys/class/net";
            if (!Directory.Exists(root))
            {
                return dt;
            }
            foreach (string dir in Directory.GetDirectories(root))
            {
                string name = Path.GetFileName(dir);
                // ARPHRD_ETHER = 1 即以太网 802.3（AdapterTypeID 0）；回环等其他类型不算网卡
                if (ReadLine(Path.Combine(dir, "type")) != "1")
                {
                    continue;
                }
                string mac = ReadLine(Path.Combine(dir, "address"));
                DataRow dr = dt.NewRow();
                dr["AdapterType"] = "以太网 802.3";
                dr["AdapterTypeID"] = 0;
                dr["Index"] = int.Parse(ReadLine(Path.Combine(dir, "ifindex")) ?? "0");
                dr["MacAddress"] = string.IsNullOrEmpty(mac) ? (object)DBNull.Value : mac.ToUpperInvariant();
                dr["Name"] = name;
                dr["NetConnectionID"] = name;
                string device = Path.Combine(dir, "device");
                if (Directory.Exists(device))
                {
                    // 总线\VEN_厂商&DEV_设备\接口名，仿 Windows 的设备实例路径
                    Dictionary<string, string> uevent = ReadPairs(Path.Combine(device, "uevent"), '=');
                    string bus = uevent.ContainsKey("MODALIAS") ? uevent["MODALIAS"].Split(':')[0].ToUpperInvariant() : "DEV";
                    dr["PNPDeviceID"] = string.Format("{0}\\VEN_{1}&DEV_{2}\\{3}", bus, Hex4(ReadLine(Path.Combine(device, "vendor"))), Hex4(ReadLine(Path.Combine(device, "device"))), name.ToUpperInvariant());
                    dr["ServiceName"] = uevent.ContainsKey("DRIVER") ? uevent["DRIVER"] : "";
                }
                else
                {
                    // 没有设备的软件网卡（网桥、隧道等）
                    dr["PNPDeviceID"] = "ROOT\\NET\\" + name.ToUpperInvariant();
                    dr["ServiceName"] = "";
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        static string Hex4(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "0000";
            }
            return value.Replace("0x", "").PadLeft(4, '0').ToUpperInvariant();
        }

        #endregion

        #region Win32_Processor

        static DataTable Processors()
        {
            DataTable dt = new DataTable("Win32_Processor");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("ProcessorId", typeof(string));
            string file = "/proc/cpuinfo";
            if (!File.Exists(file))
            {
                return dt;
            }
            // 只取第一个处理器段
            Dictionary<string, string> info = ReadPairs(file, ':');
            string name;
            if (!info.TryGetValue("model name", out name))
            {
                name = info.ContainsKey("CPU implementer") ? string.Format("ARM implementer {0} part {1}", info["CPU implementer"], info.ContainsKey("CPU part") ? info["CPU part"] : "") : null;
            }
            // 处理器标识：x86 的 family/model/stepping 或 ARM 的 implementer/variant/part/revision，按十六进制拼接
            string id = "";
            foreach (string key in new string[] { "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" })
            {
                string v;
                int n;
                if (info.TryGetValue(key, out v) && (v.StartsWith("0x") ? int.TryParse(v.Substring(2), NumberStyles.HexNumber, null, out n) : int.TryParse(v, out n)))
                {
                    id += n.ToString("X");
                }
            }
            DataRow dr = dt.NewRow();
            dr["Name"] = name;
            dr["ProcessorId"] = id == "" ? (object)DBNull.Value : id.PadLeft(16, '0');
            dt.Rows.Add(dr);
            return dt;
        }

        #endregion

        static string ReadLine(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// 读“键 分隔符 值”的行，到第一个空行为止
        /// </summary>
        static Dictionary<string, string> ReadPairs(string file, char separator)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(file))
            {
                return pairs;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() == "")
                {
                    if (pairs.Count > 0)
                    {
                        break;
                    }
                    continue;
                }
                int i = line.IndexOf(separator);
                if (i > 0 && !pairs.ContainsKey(line.Substring(0, i).Trim()))
                {
                    pairs[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            return pairs;
        }
    }
}
