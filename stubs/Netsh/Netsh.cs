// 替身：Windows 的 netsh.exe 在本机没有。只做 008 调用的
//   interface ip set address name="连接" source=static addr=IP mask=掩码 gateway=网关 gwmetric=1
//   interface ip set dns name="连接" source=static addr=DNS register=primary
// 检查连接存在、地址合法，再把要设的静态地址打印出来（不改动本机的网络设置）。
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Netsh
{
    static class Program
    {
        /// <summary>
        /// 成功返回 0；命令不认识、连接不存在或地址不合法时打印原因并返回 1。
        /// </summary>
        static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> words = new List<string>();
            foreach (string arg in args)
            {
                int i = arg.IndexOf('=');
                if (i > 0) options[arg.Substring(0, i)] = arg.Substring(i + 1).Trim('"');
                else words.Add(arg.ToLowerInvariant());
            }

            string command = string.Join(" ", words.ToArray());
            string[] addresses;
            // Commands must be spelled out in full in this stub. netsh.exe also accepts
            // abbreviations such as int ip set addr.
            if (command == "interface ip set address") addresses = new string[] { "addr", "mask", "gateway" };
            else if (command == "interface ip set dns") addresses = new string[] { "addr" };
            else
            {
                Console.WriteLine("找不到下列命令: " + command);
                return 1;
            }

            string name;
            if (!options.TryGetValue("name", out name) || !Exists(name))
            {
                Console.WriteLine("找不到连接: " + name);
                return 1;
            }
            string source;
            if (!options.TryGetValue("source", out source) || !source.Equals("static", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("此替身只支持 source=static");
                return 1;
            }
            IPAddress ip;
            // Every listed option must parse as an address here, so gateway=none or addr=none
            // fails. netsh.exe accepts both.
            foreach (string option in addresses)
            {
                string value;
                if (!options.TryGetValue(option, out value) || !IPAddress.TryParse(value, out ip))
                {
                    Console.WriteLine("参数不正确: " + option);
                    return 1;
                }
            }

            foreach (string option in addresses) Console.WriteLine(name + " " + option + " = " + options[option]);
            Console.WriteLine("确定。");
            return 0;
        }

        /// <summary>
        /// 本机是否有此名称的网络连接
        /// </summary>
        private static bool Exists(string name)
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.Name == name) return true;
            }
            return false;
        }
    }
}
