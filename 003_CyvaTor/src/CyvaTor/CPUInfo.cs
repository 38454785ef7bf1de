/*
 * Returns the first processor that reports a non-blank ProcessorId as "Name$ProcessorId", both
 * parts trimmed, e.g. "X$123". With no such processor, or on any WMI exception, both parts stay
 * empty and the result is "$". A missing name gives "$" followed by the id.
 */
using System;
using Win32; // WMI 的替身（stubs/Win32）：Mono 未实现 System.Management

namespace CyvaTor
{
    class CPUInfo
    {
        public static string GetCpuInfo()
        {
            string CpuID = "";
            string CpuName = "";
            try
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo.Properties["ProcessorId"] != null && mo.Properties["ProcessorId"].Value != null && mo.Properties["ProcessorId"].Value.ToString().Trim() != "")
                    {
                        CpuID = mo.Properties["ProcessorId"].Value.ToString().Trim();
                        if (mo.Properties["Name"] != null && mo.Properties["Name"].Value != null)
                        {
                            CpuName = mo.Properties["Name"].Value.ToString().Trim();
                        }
                        else
                        {
                            // Both branches stop at the first processor that has an id, so later
                            // processors are never read.
                            break;
                        }
                        break;
                    }
                }
            }
            catch { }
            return CpuName + "$" + CpuID;
        }
    }
}
