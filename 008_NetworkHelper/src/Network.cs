/*
 * Reads the IPv4 setup of every active network adapter into simple Network records. GetNetworks
 * skips loopback and tunnel adapters and any adapter that is not up. For each remaining adapter it
 * keeps only InterNetwork unicast addresses, gateways and DNS servers, stored as strings. Network
 * is a plain property bag: Ip and Submask are filled in the same loop, so index i of one matches
 * index i of the other.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkHelper
{
    /// <summary>
    /// 一个网络连接（网卡）的 IPv4 设置
    /// </summary>
    public class Network
    {
        private string _Name;
        /// <summary>
        /// Arrays are stored as given and not copied, so changing an element through one reference
        /// changes the record.
        /// </summary>
        private string[] _Ip;
        private string[] _Submask;
        private string[] _Getway;
        private string[] _Dns;
        private bool _DHCPEnabled;

        /// <summary>
        /// 连接名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// IP 地址
        /// </summary>
        public string[] Ip
        {
            get { return _Ip; }
            set { _Ip = value; }
        }

        /// <summary>
        /// 子网掩码，与 Ip 一一对应
        /// </summary>
        public string[] Submask
        {
            get { return _Submask; }
            set { _Submask = value; }
        }

        /// <summary>
        /// 默认网关
        /// </summary>
        public string[] Getway
        {
            get { return _Getway; }
            set { _Getway = value; }
        }

        /// <summary>
        /// DNS 服务器
        /// </summary>
        public string[] Dns
        {
            get { return _Dns; }
            set { _Dns = value; }
        }

        /// <summary>
        /// 是否自动获得 IP（DHCP）
        /// </summary>
        public bool DHCPEnabled
        {
            get { return _DHCPEnabled; }
            set { _DHCPEnabled = value; }
        }
    }

    /// <summary>
    /// 本机的网络连接
    /// </summary>
    public class Networks
    {
        /// <summary>
        /// 已启用的物理网络连接（不含回环与隧道），只取 IPv4 设置
        /// </summary>
        public static List<Network> GetNetworks()
        {
            List<Network> list = new List<Network>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;
                // Adapters that are disabled or disconnected are left out entirely.
                if (adapter.OperationalStatus != OperationalStatus.Up) continue;

                IPInterfaceProperties properties = adapter.GetIPProperties();
                List<string> ip = new List<string>();
                List<string> submask = new List<string>();
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    ip.Add(address.Address.ToString());
                    // An empty string stands in when no mask is reported, which keeps Submask the
                    // same length as Ip.
                    submask.Add(address.IPv4Mask == null ? "" : address.IPv4Mask.ToString());
                }

                List<string> getway = new List<string>();
                foreach (GatewayIPAddressInformation address in properties.GatewayAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork) getway.Add(address.Address.ToString());
                }

                List<string> dns = new List<string>();
                foreach (IPAddress address in properties.DnsAddresses)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork) dns.Add(address.ToString());
                }

                Network network = new Network();
                // SetNetwork matches this name exactly and passes it to netsh.
                network.Name = adapter.Name;
                network.Ip = ip.ToArray();
                network.Submask = submask.ToArray();
                network.Getway = getway.ToArray();
                network.Dns = dns.ToArray();
                // A null IPv4 properties object gives DHCPEnabled false.
                network.DHCPEnabled = properties.GetIPv4Properties() != null && properties.GetIPv4Properties().IsDhcpEnabled;
                list.Add(network);
            }
            // Every array is non-null but may be empty, and the list is empty when no adapter
            // passes the filters.
            return list;
        }
    }
}
