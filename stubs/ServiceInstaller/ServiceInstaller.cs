// 替身：Windows 服务控制管理器（SCM）上安装、删除服务的 ServiceInstaller（原为 advapi32 CreateService /
// DeleteService 的包装，Mono 上没有服务管理器）。只有 006 调用的成员：安装即像 SCM 那样在注册表
// HKLM\SYSTEM\CurrentControlSet\Services\<服务名> 下登记程序路径与显示名（InstallerTools.SetService 随后
// 在同一项下写 Type、Start），删除即去掉该项；服务不会真的启动。
using System;
using Microsoft.Win32;

namespace Restore
{
    /// <summary>
    /// 安装与删除 Windows 服务
    /// </summary>
    class ServiceInstaller
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// 安装服务：已有同名服务时失败。
        /// </summary>
        public bool InstallService(string svcPath, string svcName, string svcDispName)
        {
            using (RegistryKey services = Registry.LocalMachine.CreateSubKey(ServicesKey))
            {
                using (RegistryKey existing = services.OpenSubKey(svcName))
                {
                    if (existing != null)
                    {
                        throw new InvalidOperationException("指定的服务已存在：" + svcName);
                    }
                }
                using (RegistryKey service = services.CreateSubKey(svcName))
                {
                    service.SetValue("ImagePath", "\"" + svcPath + "\"");
                    service.SetValue("DisplayName", svcDispName);
                    service.SetValue("ObjectName", "LocalSystem");
                    service.SetValue("Type", 0x10);
                    service.SetValue("Start", 2);
                    service.SetValue("ErrorControl", 1);
                }
            }
            return true;
        }

        /// <summary>
        /// 删除服务：没有该服务时失败。
        /// </summary>
        public bool UnInstallService(string svcName)
        {
            using (RegistryKey services = Registry.LocalMachine.CreateSubKey(ServicesKey))
            {
                if (services.OpenSubKey(svcName) == null)
                {
                    throw new InvalidOperationException("指定的服务未安装：" + svcName);
                }
                services.DeleteSubKeyTree(svcName);
            }
            return true;
        }
    }
}
