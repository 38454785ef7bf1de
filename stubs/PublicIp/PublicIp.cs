// 替身：厂商的公网 IP 服务在本机不可得。在 127.0.0.1:3367（或第一个参数给的地址前缀）上回答
// /webapi/myip.aspx：返回发出请求的一方的 IP 地址，即该服务从外面看到的地址。
using System;
using System.Net;
using System.Text;

namespace PublicIp
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:3367/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("公网 IP 服务替身：" + prefix + "webapi/myip.aspx");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                byte[] body;
                if (context.Request.Url.AbsolutePath.Equals("/webapi/myip.aspx", StringComparison.OrdinalIgnoreCase))
                {
                    body = Encoding.UTF8.GetBytes(context.Request.RemoteEndPoint.Address.ToString());
                }
                else
                {
                    response.StatusCode = 404;
                    body = new byte[0];
                }
                response.ContentType = "text/plain; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
        }
    }
}
