/*
 * Builds a list of network adapters that have a MAC address and picks one of them as the local
 * adapter, all inside the constructor. It first copies two registry areas into DataTables. Class
 * maps an instance id to a network address. Network maps an instance id to a connection name and
 * PNP id. The two are joined into Cross by instance id. It then queries WMI Win32_NetworkAdapter
 * and fills one Adapter per row. GetLocalAdapter runs last, because it needs the filled
 * collection, and uses Cross to set the chosen adapter's Physical flag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Win32; // WMI 的替身（stubs/Win32）：Mono 未实现 System.Management
using Microsoft.Win32;
using System.Data;
using System.Text.RegularExpressions;

namespace CyvaTor
{
    public class AdapterInfo
    {
        /// <summary>
        /// Holds every adapter that passed the WMI filter, in WMI enumeration order; the fallbacks
        /// in GetLocalAdapter depend on this order.
        /// </summary>
        AdapterCollections adapterCollections;
        /// <summary>
        /// Stays null when no adapter was found.
        /// </summary>
        Adapter localAdapter;
        /// <summary>
        /// Registry snapshots; a table stays null if its own read or an earlier read in the
        /// constructor throws, and regNetwork and regCross are checked for null before use.
        /// </summary>
        DataTable regClass;
        DataTable regNetwork;
        DataTable regCross;
        public AdapterInfo()
        {
            adapterCollections = new AdapterCollections();
            // Any exception from the registry reads is swallowed. Tables read before the failure
            // keep their values, so regClass can be set while regNetwork and regCross stay null.
            // The WMI part below runs either way.
            try
            {
                regClass = GetRegClass();
                regNetwork = GetRegNetwork();
                regCross = GetRegCross(regClass, regNetwork);
            }
            catch { }
            // On NT 5.0 the connection name is looked up in the registry Network table instead of
            // being read from WMI.
            bool isWin2000 = IsWin2k();
            // Keeps only adapters with a MAC, an AdapterTypeID of 0, 1 or 8, and a service other
            // than PSched.
            ManagementObjectSearcher mos = new ManagementObjectSearcher(string.Format("SELECT AdapterType,Index,MacAddress,Name,PNPDeviceID,NetConnectionID FROM Win32_NetworkAdapter where MacAddress <> null and (AdapterTypeID = 0 or AdapterTypeID = 1 or AdapterTypeID = 8) and ServiceName <> 'PSched'"));
            foreach (ManagementObject mo in mos.Get())
            {
                // The MAC is checked again after trimming, so blank values are skipped as well.
                if (mo["MacAddress"] != null && mo["MacAddress"].ToString().Trim() != "")
                {
                    string PNPDeviceID = GetUpperTrim(mo["PNPDeviceID"]);
                    Adapter adapter = new Adapter();
                    adapter.AdapterType = mo["AdapterType"] != null ? mo["AdapterType"].ToString() : null;
                    // A missing Index becomes 0.
                    adapter.Index = mo["Index"] != null ? Convert.ToInt32(mo["Index"]) : 0;
                    adapter.MacAddress = mo["MacAddress"] != null ? mo["MacAddress"].ToString().ToUpper() : null;
                    adapter.Name = GetTrim(mo["Name"]);
                    // The PNP id is trimmed and uppercased the same way GetRegNetwork stores
                    // PnpInstanceID, so the registry lookup and the filter in IsPhysical compare
                    // values in the same form.
                    adapter.PNPDeviceID = GetUpperTrim(mo["PNPDeviceID"]);
                    if (!isWin2000)
                    {
                        // The WMI name is uppercased, which the "LOCAL CONNECTION" comparison in
                        // GetLocalAdapter relies on; the registry name in the other branch is only
                        // trimmed.
                        adapter.NetConnectionID = GetUpperTrim(mo["NetConnectionID"]);
                    }
                    else if (regNetwork != null)
                    {
                        // Single quotes are doubled so the PNP id forms a valid filter literal.
                        // Only the first matching row is used, and with no match NetConnectionID
                        // stays null.
                        DataRow[] drs = regNetwork.Select(string.Format("PnpInstanceID='{0}'", EscapeFilterValue(adapter.PNPDeviceID)));
                        if (drs.Length > 0)
                        {
                            adapter.NetConnectionID = GetTrim(drs[0]["Name"]);
                        }
                    }
                    adapterCollections.Add(adapter);
                }
            }
            localAdapter = GetLocalAdapter();
        }

        public AdapterCollections Items { get { return adapterCollections; } }
        public Adapter LocalAdapter { get { return localAdapter; } }

        /// <summary>
        /// Chooses in this order: the first adapter whose connection name contains "@"; otherwise
        /// the first whose name exactly equals one of three local-connection names; otherwise the
        /// first adapter. A single adapter is taken directly, and none gives null. Example: names
        /// WIRELESS then 本地连接, with no "@", select the second adapter. Only the chosen adapter gets
        /// Physical set.
        /// </summary>
        private Adapter GetLocalAdapter()
        {
            Adapter _localAdapter = null;
            if (adapterCollections != null && adapterCollections.Count > 0)
            {
                if (adapterCollections.Count > 1)
                {
                    bool isFound = false;
                    for (int i = 0; i < adapterCollections.Count; i++)
                    {
                        Adapter a = adapterCollections[i];
                        if (a.NetConnectionID != null && a.NetConnectionID.Contains("@"))
                        {
                            _localAdapter = a;
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        for (int i = 0; i < adapterCollections.Count; i++)
                        {
                            Adapter a = adapterCollections[i];
                            if (a.NetConnectionID != null)
                            {
                                // == is ordinal and case-sensitive, so the name must equal one of
                                // these strings exactly.
                                if (a.NetConnectionID == "本地连接" || a.NetConnectionID == "本地連線" || a.NetConnectionID == "LOCAL CONNECTION")
                                {
                                    _localAdapter = a;
                                    isFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!isFound)
                    {
                        _localAdapter = adapterCollections[0];
                    }
                }
                else if (adapterCollections.Count == 1)
                {
                    _localAdapter = adapterCollections[0];
                }
            }
            if (_localAdapter == null)
            {
                return null;
            }
            // A PNP id on the virtual list forces Physical to false without consulting the
            // registry.
            if (!IsVirtualPNPDeviceID(_localAdapter.PNPDeviceID))
            {
                _localAdapter.Physical = IsPhysical(_localAdapter.NetConnectionID, _localAdapter.PNPDeviceID);
            }
            else
            {
                _localAdapter.Physical = false;
            }
            return _localAdapter;
        }

        /// <summary>
        /// Returns false only when Cross has a row with this connection name and PNP id whose
        /// NetWorkAddress is non-empty. No Cross table, no matching row, or an empty address all
        /// give true. DataTable comparisons are case-insensitive by default, so an uppercased WMI
        /// name still matches the registry's original casing.
        /// </summary>
        private bool IsPhysical(string name, string pnpDeviceID)
        {
            if (regCross != null)
            {
                DataRow[] drs = regCross.Select(string.Format("Name = '{0}' and PnpInstanceID='{1}'", EscapeFilterValue(name), EscapeFilterValue(pnpDeviceID)));
                if (drs.Length > 0)
                {
                    // The DBNull check comes before ToString so that an unset column counts as
                    // empty.
                    if (drs[0]["NetWorkAddress"] != System.Convert.DBNull && !string.IsNullOrEmpty(drs[0]["NetWorkAddress"].ToString()))
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return true;
        }
        public DataTable RegClass { get { return regClass; } }
        public DataTable RegNetwork { get { return regNetwork; } }
        public DataTable RegCross { get { return regCross; } }
        /// <summary>
        /// Reads each adapter subkey under the network class key, keeping only four-digit names
        /// such as "0007". Each row is keyed on the uppercased NetCfgInstanceId. A duplicate id
        /// makes Rows.Add throw, and the outer catch turns that into a skipped subkey.
        /// </summary>
        private DataTable GetRegClass()
        {
            DataTable dt = dtRegClass();
            string subKey = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}";
            RegistryKey hklm = Registry.LocalMachine;
            // OpenSubKey returns null for a missing key, so this line then throws and the catch in
            // the constructor leaves all three tables null.
            string[] rsk = hklm.OpenSubKey(subKey).GetSubKeyNames();
            for (int i = 0; i < rsk.Length; i++)
            {
                if (rsk[i].ToLower() != "properties" && IsMacID(rsk[i]))
                {
                    try
                    {
                        // The key is opened writable because a value may be deleted below. If
                        // opening fails or returns null, the catch skips this subkey.
                        RegistryKey rkey = hklm.OpenSubKey(subKey + @"\" + rsk[i], true);
                        object netCfgInstanceId = rkey.GetValue("NetCfgInstanceId");
                        object networkAddress = rkey.GetValue("networkaddress");
                        if (netCfgInstanceId != null)
                        {
                            DataRow dr = dt.NewRow();
                            dr["NetCfgInstanceId"] = GetUpperTrim(netCfgInstanceId);
                            dr["networkaddress"] = GetUpperTrim(networkAddress);
                            try
                            {
                                // A non-empty networkaddress value is removed from the registry
                                // (false means no error if it is already gone) and cleared in the
                                // row. If the delete throws, the catch leaves the read value in
                                // the row, and IsPhysical can then report that adapter as not
                                // physical. Column lookup by name falls back to a case-insensitive
                                // match, so "networkaddress" reaches the NetWorkAddress column.
                                if (dr["networkaddress"] != System.Convert.DBNull && !string.IsNullOrEmpty(dr["networkaddress"].ToString()))
                                {
                                    //优化硬件锁读取速度,发现有值的虚拟机网卡就删除此值，默认是ＰＣＩ卡read fast
                                    rkey.DeleteValue("networkaddress", false);
                                    dr["networkaddress"] = null;
                                    if (rkey != null)
                                    {
                                        rkey.Close();
                                    }
                                }
                            }
                            catch { }
                            dt.Rows.Add(dr);
                        }
                    }
                    catch { }
                }
            }
            return dt;
        }
        /// <summary>
        /// Each subkey of the network key is named by an adapter instance id, and its Connection
        /// subkey supplies the connection name and PNP id. A row is added only when both values
        /// exist. The subkey name is uppercased to match the Class table key. Unlike GetRegClass
        /// there is no per-subkey catch, so one failure aborts the whole table.
        /// </summary>
        private DataTable GetRegNetwork()
        {
            DataTable dt = dtRegNetwork();
            string subKey = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";
            RegistryKey hklm = Registry.LocalMachine;
            string[] rsk = hklm.OpenSubKey(subKey).GetSubKeyNames();
            for (int i = 0; i < rsk.Length; i++)
            {
                string keyname = rsk[i];
                RegistryKey rk = hklm.OpenSubKey(subKey + @"\" + rsk[i] + @"\Connection");
                if (rk != null)
                {
                    object name = rk.GetValue("Name");
                    object pnpDeviecdID = rk.GetValue("PnpInstanceID");
                    if (name != null && pnpDeviecdID != null)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Name"] = GetTrim(name);
                        dr["NetCfgInstanceId"] = GetUpperTrim(rsk[i]);
                        dr["PnpInstanceID"] = GetUpperTrim(pnpDeviecdID);
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Inner join of Network to Class on NetCfgInstanceId through the Class primary key;
        /// Network rows with no Class row are dropped. Name and PNP id come from Network and the
        /// address comes from Class.
        /// </summary>
        private DataTable GetRegCross(DataTable _class, DataTable network)
        {
            DataTable dt = dtRegCross();
            foreach (DataRow drn in network.Rows)
            {
                DataRow dr = _class.Rows.Find(drn["NetCfgInstanceId"].ToString());
                if (dr != null)
                {
                    DataRow drt = dt.NewRow();
                    drt["Name"] = drn["Name"];
                    drt["PnpInstanceID"] = drn["PnpInstanceID"];
                    drt["NetWorkAddress"] = dr["NetWorkAddress"];
                    dt.Rows.Add(drt);
                }
            }
            return dt;
        }
        /// <summary>
        /// True only on the NT platform with version 5.0; 9x and all other platforms give false.
        /// </summary>
        private bool IsWin2k()
        {
            OperatingSystem os = Environment.OSVersion;
            bool isWin2k = false;
            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    break;
                case PlatformID.Win32NT:
                    if (os.Version.Major == 5 && os.Version.Minor == 0)
                    {
                        isWin2k = true;
                    }
                    break;
                default:
                    break;
            }
            return isWin2k;
        }
        /// <summary>
        /// Exact, case-sensitive match against a one-entry list of PNP ids; null gives false.
        /// </summary>
        public bool IsVirtualPNPDeviceID(string PNPDeviceID)
        {
            ArrayList al = new ArrayList();
            //vpc
            al.Add("PCI\\VEN_1011&DEV_0009&SUBSYS_21140A00&REV_20\\3&267A616A&0&50");
            if (PNPDeviceID != null)
            {
                if (al.Contains(PNPDeviceID))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Null is passed through instead of being turned into an empty string.
        /// </summary>
        string GetTrim(object o)
        {
            if (o == null)
            {
                return null;
            }
            return o.ToString().Trim();
        }
        string GetUpperTrim(object o)
        {
            if (o == null)
            {
                return null;
            }
            return o.ToString().Trim().ToUpper();
        }
        /// <summary>
        /// Doubles single quotes for DataTable filter literals, e.g. a'b becomes a''b; null is
        /// passed through.
        /// </summary>
        string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
        /// <summary>
        /// 判断网卡id
        /// </summary>
        public bool IsMacID(string value)
        {
            // True only when the whole value is exactly four digits: "0003" is true, while
            // "Properties" and "003" are false. The equality check matters because $ also matches
            // before a trailing newline. "0003\n" matches with the value "0003", which differs
            // from the input, so it is rejected.
            bool isMac = false;
            if (value != null && value != null && value.Trim() != "")
            {
                Match m = Regex.Match(value, "^\\d{4}$");
                if (m.Success && value == m.Value)
                {
                    isMac = true;
                }
            }
            return isMac;
        }
        /// <summary>
        /// The primary key lets GetRegCross use Rows.Find, and it rejects duplicate ids.
        /// </summary>
        private DataTable dtRegClass()
        {
            DataTable dt = new DataTable();
            dt.TableName = "Class";
            dt.Columns.Add("NetCfgInstanceId", Type.GetType("System.String"));
            dt.Columns.Add("NetWorkAddress", Type.GetType("System.String"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["NetCfgInstanceId"] };
            return dt;
        }
        private DataTable dtRegNetwork()
        {
            DataTable dt = new DataTable();
            dt.TableName = "Network";
            dt.Columns.Add("Name", Type.GetType("System.String"));
            dt.Columns.Add("NetCfgInstanceId", Type.GetType("System.String"));
            dt.Columns.Add("PnpInstanceID", Type.GetType("System.String"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["NetCfgInstanceId"] };
            return dt;
        }
        /// <summary>
        /// Cross has no primary key, so its rows are reached only through Select filters.
        /// </summary>
        private DataTable dtRegCross()
        {
            DataTable dt = new DataTable()
            {
                TableName = "Cross",
                Columns = 
                    {
                        {"Name",Type.GetType("System.String")},
                        {"PnpInstanceID",Type.GetType("System.String")},
                        {"NetWorkAddress",Type.GetType("System.String")},
                    }
            };
            return dt;
        }
        /// <summary>
        /// 网卡信息类
        /// </summary>
        [Serializable]
        public class Adapter
        {
            /// <summary>
            /// Physical is only set for the adapter picked by GetLocalAdapter; all others keep the
            /// default false.
            /// </summary>
            public string AdapterType;
            public int Index;
            public string Name;
            public string MacAddress;
            public string PNPDeviceID;
            public string NetConnectionID;
            public bool Physical;
        }
        [Serializable]
        public class AdapterCollections
        {
            private List<Adapter> items;
            public AdapterCollections()
            {
                items = new List<Adapter>();
            }
            public Adapter this[int i]
            {
                get { return items[i]; }
            }
            public void Add(Adapter adapter)
            {
                items.Add(adapter);
            }
            public int Count { get { return items.Count; } }
            public void Clear()
            {
                items.Clear();
            }
            /// <summary>
            /// This public GetEnumerator lets foreach walk the collection without an interface;
            /// adapters come back in insertion order.
            /// </summary>
            public IEnumerator<Adapter> GetEnumerator()
            {
                foreach (Adapter a in items)
                {
                    yield return a;
                }
            }
        }
    }
}
