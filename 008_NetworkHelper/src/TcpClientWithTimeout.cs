/*
 * Opens a TCP connection that gives up after a set number of milliseconds. The constructor only
 * stores the host, port and timeout. Each Connect call starts an asynchronous connect and waits on
 * its handle, then either returns the connected client or closes it and throws.
 */
using System;
using System.Net.Sockets;

namespace NetworkHelper
{
    /// <summary>
    /// 限定时间的 TCP 连接
    /// </summary>
    public class TcpClientWithTimeout
    {
        private string _Hostname;
        private int _Port;
        private int _Timeout;

        /// <param name="hostname">主机名或 IP</param>
        /// <param name="port">端口</param>
        /// <param name="timeout_milliseconds">超时（毫秒）</param>
        public TcpClientWithTimeout(string hostname, int port, int timeout_milliseconds)
        {
            _Hostname = hostname;
            _Port = port;
            _Timeout = timeout_milliseconds;
        }

        /// <summary>
        /// 连接成功返回已连接的 TcpClient；超时抛出 TimeoutException，被拒绝等抛出 SocketException。
        /// </summary>
        public TcpClient Connect()
        {
            TcpClient client = new TcpClient();
            IAsyncResult ar = client.BeginConnect(_Hostname, _Port, null, null);
            // A timeout of -1 waits without limit, and any other negative value makes WaitOne
            // throw.
            if (!ar.AsyncWaitHandle.WaitOne(_Timeout))
            {
                client.Close();
                throw new TimeoutException(string.Format("连接 {0}:{1} 超时（{2} 毫秒）", _Hostname, _Port, _Timeout));
            }
            try
            {
                // EndConnect raises the connect's own failure, such as a refused port. The client
                // is closed before rethrowing, so the caller is never left holding an unconnected
                // socket.
                client.EndConnect(ar);
            }
            catch
            {
                client.Close();
                throw;
            }
            return client;
        }
    }
}
