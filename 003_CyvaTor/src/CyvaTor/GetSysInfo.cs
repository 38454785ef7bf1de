/*
 * Gathers machine and product details in the constructor: the local network adapter, the CPU name
 * and identifier, and the VersionType setting from web.config. They are exposed as properties next
 * to the OS, product name and version, which are read live.
 */
using System;
using System.Windows.Forms;

namespace CyvaTor
{
    /// <summary>
    /// 本机与产品信息：网卡、处理器、操作系统、产品版本
    /// </summary>
    class GetSysInfo
    {
        AdapterInfo.Adapter adapter;
        string cpuID = "";
        string cpuName = "";
        int versionTypeID;

        public GetSysInfo()
        {
            adapter = new AdapterInfo().LocalAdapter;
            // CPUInfo 返回“名称$标识”
            string[] cpu = CPUInfo.GetCpuInfo().Split('$');
            // GetCpuInfo must return text that contains a '$'. Without one, cpu[1] throws and the
            // constructor fails.
            cpuName = cpu[0];
            cpuID = cpu[1];
            try
            {
                WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                // A missing or unreadable web.config, or a non-numeric value, leaves versionTypeID
                // at 0.
                int.TryParse(webConfig.GetAppSettings("VersionType"), out versionTypeID);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 本机网卡
        /// </summary>
        public AdapterInfo.Adapter Adapter { get { return adapter; } }

        /// <summary>
        /// 操作系统
        /// </summary>
        public string SystemName { get { return Environment.OSVersion.VersionString; } }

        /// <summary>
        /// 产品名
        /// </summary>
        public string SoftName { get { return swq.SoftName; } }

        /// <summary>
        /// 产品版本
        /// </summary>
        public string VersionID { get { return swq.Version.ToString(); } }

        /// <summary>
        /// 版本类型（web.config 的 VersionType）
        /// </summary>
        public int VersionTypeID { get { return versionTypeID; } }

        public string CpuID { get { return cpuID; } }

        public string CpuName { get { return cpuName; } }
    }
}
