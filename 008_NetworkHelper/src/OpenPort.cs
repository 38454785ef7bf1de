/*
 * Adds an enabled port entry to the current Windows Firewall profile through the COM firewall
 * manager. Every property is set on the new entry before Add is called.
 */
using System;
using NetFwTypeLib;

namespace NetworkHelper
{
    /// <summary>
    /// Windows 防火墙：为所有网络打开端口
    /// </summary>
    public class OpenPort
    {
        /// <summary>
        /// 在当前防火墙配置的“全局打开的端口”中加入一条启用的规则；同一端口和协议再次加入时替换原规则。
        /// </summary>
        /// <param name="name">规则名称</param>
        /// <param name="port">端口</param>
        /// <param name="scope">允许访问的范围</param>
        /// <param name="protocol">协议</param>
        /// <param name="ipVersion">IP 版本</param>
        public static void GloballyOpenPort(string name, int port, NET_FW_SCOPE_ scope, NET_FW_IP_PROTOCOL_ protocol, NET_FW_IP_VERSION_ ipVersion)
        {
            INetFwMgr manager = new NetFwMgr();
            INetFwOpenPort openPort = new NetFwOpenPort();
            openPort.Name = name;
            openPort.Port = port;
            openPort.Scope = scope;
            openPort.Protocol = protocol;
            openPort.IpVersion = ipVersion;
            openPort.Enabled = true;

            // Only the profile that is current at call time is changed; other firewall profiles
            // keep their own lists.
            manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
        }
    }
}
