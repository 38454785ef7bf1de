// 替身：厂商的更新服务器（见 Server.cs）。用法：mono UpdateServer.exe [端口] [补丁目录]
using System;
using System.Threading;

namespace UpdateServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3366;
            string dir = args.Length > 1 ? args[1] : "packs";
            Server server = new Server(port, dir);
            server.Start();
            Console.WriteLine("更新服务器（替身）：{0}，补丁目录 {1}", server.Url, dir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
