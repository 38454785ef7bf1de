// 替身：Windows 防火墙的 COM 接口（NetFwTypeLib，hnetcfg.dll）在本机没有。只含 008 的 OpenPort
// 用到的成员；“全局打开的端口”记在 Mono 注册表中 Windows 防火墙保存它们的键下，一条规则一个值。
using System;
using Microsoft.Win32;

namespace NetFwTypeLib
{
    /// <summary>
    /// 允许访问的范围
    /// </summary>
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0,
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        NET_FW_SCOPE_CUSTOM = 2,
        NET_FW_SCOPE_MAX = 3
    }

    /// <summary>
    /// 协议
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    /// <summary>
    /// IP 版本
    /// </summary>
    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_V4 = 0,
        NET_FW_IP_VERSION_V6 = 1,
        NET_FW_IP_VERSION_ANY = 2,
        NET_FW_IP_VERSION_MAX = 3
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        NET_FW_IP_VERSION_ IpVersion { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwOpenPorts
    {
        void Add(INetFwOpenPort port);
    }

    public interface INetFwProfile
    {
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    /// <summary>
    /// 一条端口规则
    /// </summary>
    public class NetFwOpenPort : INetFwOpenPort
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        public NET_FW_IP_VERSION_ IpVersion { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// 防火墙管理器：本地策略的当前配置
    /// </summary>
    public class NetFwMgr : INetFwMgr, INetFwPolicy, INetFwProfile, INetFwOpenPorts
    {
        /// <summary>
        /// 规则保存处（HKEY_LOCAL_MACHINE 下）
        /// </summary>
        public const string ListKey = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\StandardProfile\GloballyOpenPorts\List";

        public INetFwPolicy LocalPolicy { get { return this; } }
        public INetFwProfile CurrentProfile { get { return this; } }
        public INetFwOpenPorts GloballyOpenPorts { get { return this; } }

        /// <summary>
        /// 值名 "端口:协议"，值 "端口:协议:范围:Enabled|Disabled:名称"
        /// </summary>
        public void Add(INetFwOpenPort port)
        {
            if (port.Port < 1 || port.Port > 65535) throw new ArgumentOutOfRangeException("Port");
            string protocol = port.Protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP ? "UDP" : "TCP";
            // Only LocalSubnet is kept as a scope. A custom scope is written as * here, which
            // opens the port to every address. The Windows firewall would limit a custom-scope
            // port to its RemoteAddresses.
            string scope = port.Scope == NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET ? "LocalSubNet" : "*";
            RegistryKey key = Registry.LocalMachine.CreateSubKey(ListKey);
            key.SetValue(port.Port + ":" + protocol, string.Format("{0}:{1}:{2}:{3}:{4}", port.Port, protocol, scope, port.Enabled ? "Enabled" : "Disabled", port.Name));
            key.Close();
        }
    }
}
