// 替身：本机没有打印机，也没有 CUPS 服务。这是一台只在 127.0.0.1 上应答的“打印机”：
// 以 CUPS 的 IPP 协议应答 Mono 打印时 libcups 发来的请求（列出打印机、默认打印机、PPD、建立作业、送文档），
// 把收到的 PostScript 文档存成 out/job-N.ps，本机有 ps2pdf（ghostscript）时再转成 out/job-N.pdf。
// 启动时把 HKCU\Software\NorvoVio5.0 的 InstallerPath 指向本目录（打印客户端的安装目录），
// 007 的 ClientPrintSet 从那里读 Print.config。用法：mono NorvoPrinter.exe [端口，默认8631] [输出目录]，
// 运行打印的程序要带环境变量 CUPS_SERVER=127.0.0.1:端口。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace NorvoVio.Stubs
{
    /// <summary>
    /// 以 IPP 应答的替身打印机
    /// </summary>
    public class IppPrinter
    {
        public const string PrinterName = "NorvoVioPDF";

        private HttpListener listener;
        private int port;
        private string outDir;
        private int jobId = 0;
        private Dictionary<int, string> jobTitles = new Dictionary<int, string>();

        /// <summary>
        /// 每打完一个作业加上生成的文件（.pdf，没有 ps2pdf 时为 .ps）
        /// </summary>
        public List<string> Files = new List<string>();

        public IppPrinter(int port, string outDir)
        {
            this.port = port;
            this.outDir = outDir;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8631;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string outDir = args.Length > 1 ? args[1] : Path.Combine(dir, "out");
            SetInstallerPath(dir);
            IppPrinter printer = new IppPrinter(port, outDir);
            printer.Start();
            Console.WriteLine("打印机 " + PrinterName + " 在 127.0.0.1:" + port + "，输出到 " + outDir);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 登记打印客户端的安装目录（Print.config 所在目录，以“/”结尾）
        /// </summary>
        public static void SetInstallerPath(string dir)
        {
            if (!dir.EndsWith("/") && !dir.EndsWith("\\"))
                dir += "/";
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\NorvoVio5.0");
            key.SetValue("InstallerPath", dir);
            key.Close();
        }

        public void Start()
        {
            Directory.CreateDirectory(outDir);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Thread t = new Thread(Run);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        #region HTTP
        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            HttpListenerResponse res = context.Response;
            // Any GET whose path ends in .ppd gets this same PPD, whatever printer the path names,
            // whereas CUPS serves a PPD only under an existing printer's path and answers 404
            // otherwise.
            if (req.HttpMethod == "GET" && req.Url.AbsolutePath.EndsWith(".ppd"))
            {
                byte[] ppd = Encoding.ASCII.GetBytes(Ppd);
                res.ContentType = "application/vnd.cups-ppd";
                res.ContentLength64 = ppd.Length;
                res.OutputStream.Write(ppd, 0, ppd.Length);
                res.Close();
                return;
            }
            if (req.HttpMethod != "POST")
            {
                res.StatusCode = 404;
                res.Close();
                return;
            }
            MemoryStream body = new MemoryStream();
            req.InputStream.CopyTo(body);
            byte[] answer = Answer(body.ToArray());
            res.ContentType = "application/ipp";
            res.ContentLength64 = answer.Length;
            res.OutputStream.Write(answer, 0, answer.Length);
            res.Close();
        }
        #endregion

        #region IPP
        private const byte OperationGroup = 0x01, JobGroup = 0x02, EndTag = 0x03, PrinterGroup = 0x04;
        private const byte TagInteger = 0x21, TagBoolean = 0x22, TagEnum = 0x23, TagText = 0x41, TagName = 0x42,
            TagKeyword = 0x44, TagUri = 0x45, TagCharset = 0x47, TagLanguage = 0x48, TagMime = 0x49;

        /// <summary>
        /// 解析 IPP 请求并作答
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            int operation = (request[2] << 8) | request[3];
            int requestId = (request[4] << 24) | (request[5] << 16) | (request[6] << 8) | request[7];
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            int i = 8;
            string lastName = "";
            while (i < request.Length)
            {
                byte tag = request[i++];
                if (tag == EndTag)
                    break;
                if (tag < 0x10)
                    continue;//分组标记
                int nameLength = (request[i] << 8) | request[i + 1];
                i += 2;
                string name = nameLength > 0 ? Encoding.UTF8.GetString(request, i, nameLength) : lastName;
                i += nameLength;
                int valueLength = (request[i] << 8) | request[i + 1];
                i += 2;
                if (nameLength > 0)
                {
                    attributes[name] = tag == TagInteger || tag == TagEnum
                        ? ((request[i] << 24) | (request[i + 1] << 16) | (request[i + 2] << 8) | request[i + 3]).ToString()
                        : Encoding.UTF8.GetString(request, i, valueLength);
                    lastName = name;
                }
                i += valueLength;
            }

            MemoryStream ms = new MemoryStream();
            ms.WriteByte(1); ms.WriteByte(1);//IPP/1.1
            ms.WriteByte(0); ms.WriteByte(0);//successful-ok
            WriteInt(ms, requestId);
            ms.WriteByte(OperationGroup);
            Write(ms, TagCharset, "attributes-charset", "utf-8");
            Write(ms, TagLanguage, "attributes-natural-language", "zh-cn");
            // The status written above is always successful-ok, and an operation not listed below
            // gets only the operation group back, where an IPP server such as CUPS replies to an
            // unsupported operation with an error status.
            switch (operation)
            {
                case 0x0002://Print-Job：属性后面就是文档
                    int printJob = NewJob(attributes);
                    SaveDocument(printJob, request, i);
                    // The job is reported completed as soon as the file is saved, with no pending
                    // or processing state in between as a CUPS job would show.
                    WriteJob(ms, printJob, 9);
                    break;
                case 0x0005://Create-Job
                    WriteJob(ms, NewJob(attributes), 3);
                    break;
                case 0x0006://Send-Document
                    // The job id is not checked: for an id no Create-Job issued, the file is still
                    // written and the title lookup afterwards throws, so the client gets HTTP 500
                    // rather than the not-found IPP status CUPS returns; each further document
                    // sent for a job overwrites job-N.ps instead of being kept beside the first.
                    int sendJob = int.Parse(attributes["job-id"]);
                    SaveDocument(sendJob, request, i);
                    WriteJob(ms, sendJob, 9);
                    break;
                case 0x000B://Get-Printer-Attributes
                case 0x4001://CUPS-Get-Default
                case 0x4002://CUPS-Get-Printers
                    // These three operations all get the same fixed attribute set for one printer,
                    // ignoring requested-attributes and the printer named in the request, which
                    // CUPS uses to filter its reply and to pick the printer.
                    WritePrinter(ms);
                    break;
            }
            ms.WriteByte(EndTag);
            return ms.ToArray();
        }

        private int NewJob(Dictionary<string, string> attributes)
        {
            lock (jobTitles)
            {
                jobId++;
                jobTitles[jobId] = attributes.ContainsKey("job-name") ? attributes["job-name"] : "";
                return jobId;
            }
        }

        /// <summary>
        /// 存下文档；有 ps2pdf 时转成 PDF
        /// </summary>
        private void SaveDocument(int job, byte[] request, int offset)
        {
            string ps = Path.Combine(outDir, "job-" + job + ".ps");
            using (FileStream fs = new FileStream(ps, FileMode.Create))
            {
                fs.Write(request, offset, request.Length - offset);
            }
            string file = ps;
            try
            {
                string pdf = Path.ChangeExtension(ps, ".pdf");
                Process p = Process.Start(new ProcessStartInfo("ps2pdf", "\"" + ps + "\" \"" + pdf + "\"") { UseShellExecute = false });
                p.WaitForExit();
                if (p.ExitCode == 0 && File.Exists(pdf))
                    file = pdf;
            }
            catch (Exception)
            {
                //没有 ps2pdf：留下 PostScript 文件
            }
            lock (Files)
            {
                Files.Add(file);
            }
            Console.WriteLine("作业 " + job + "（" + jobTitles[job] + "）已打印到 " + file);
        }

        private void WriteJob(MemoryStream ms, int job, int state)
        {
            ms.WriteByte(JobGroup);
            Write(ms, TagInteger, "job-id", job);
            Write(ms, TagUri, "job-uri", "ipp://127.0.0.1:" + port + "/jobs/" + job);
            Write(ms, TagEnum, "job-state", state);
        }

        private void WritePrinter(MemoryStream ms)
        {
            ms.WriteByte(PrinterGroup);
            Write(ms, TagName, "printer-name", PrinterName);
            Write(ms, TagUri, "printer-uri-supported", "ipp://127.0.0.1:" + port + "/printers/" + PrinterName);
            Write(ms, TagUri, "device-uri", "file:///dev/null");
            Write(ms, TagText, "printer-info", "NorvoVio PDF 替身打印机");
            Write(ms, TagText, "printer-location", "127.0.0.1");
            Write(ms, TagText, "printer-make-and-model", "NorvoVio PDF");
            Write(ms, TagEnum, "printer-state", 3);
            Write(ms, TagKeyword, "printer-state-reasons", "none");
            Write(ms, TagEnum, "printer-type", 0x1000C);//本地、彩色、双面
            Write(ms, TagBoolean, "printer-is-accepting-jobs", true);
            Write(ms, TagBoolean, "printer-is-shared", false);
            Write(ms, TagMime, "document-format-supported", "application/postscript");
        }

        private static void Write(MemoryStream ms, byte tag, string name, string value)
        {
            ms.WriteByte(tag);
            WriteBytes(ms, Encoding.UTF8.GetBytes(name));
            WriteBytes(ms, Encoding.UTF8.GetBytes(value));
        }

        private static void Write(MemoryStream ms, byte tag, string name, int value)
        {
            ms.WriteByte(tag);
            WriteBytes(ms, Encoding.UTF8.GetBytes(name));
            ms.WriteByte(0); ms.WriteByte(4);
            WriteInt(ms, value);
        }

        private static void Write(MemoryStream ms, byte tag, string name, bool value)
        {
            ms.WriteByte(tag);
            WriteBytes(ms, Encoding.UTF8.GetBytes(name));
            ms.WriteByte(0); ms.WriteByte(1);
            ms.WriteByte(value ? (byte)1 : (byte)0);
        }

        private static void WriteBytes(MemoryStream ms, byte[] bytes)
        {
            ms.WriteByte((byte)(bytes.Length >> 8));
            ms.WriteByte((byte)bytes.Length);
            ms.Write(bytes, 0, bytes.Length);
        }

        private static void WriteInt(MemoryStream ms, int value)
        {
            ms.WriteByte((byte)(value >> 24)); ms.WriteByte((byte)(value >> 16));
            ms.WriteByte((byte)(value >> 8)); ms.WriteByte((byte)value);
        }
        #endregion

        /// <summary>
        /// 打印机的 PPD：A4 与 Letter，整张纸可打印
        /// </summary>
        private const string Ppd =
            "*PPD-Adobe: \"4.3\"\n" +
            "*FormatVersion: \"4.3\"\n" +
            "*FileVersion: \"1.0\"\n" +
            "*LanguageVersion: English\n" +
            "*LanguageEncoding: ISOLatin1\n" +
            "*PCFileName: \"NORVOPDF.PPD\"\n" +
            "*Manufacturer: \"NorvoVio\"\n" +
            "*Product: \"(NorvoVio PDF)\"\n" +
            "*ModelName: \"NorvoVio PDF\"\n" +
            "*ShortNickName: \"NorvoVio PDF\"\n" +
            "*NickName: \"NorvoVio PDF\"\n" +
            "*PSVersion: \"(3010.000) 0\"\n" +
            "*LanguageLevel: \"3\"\n" +
            "*ColorDevice: True\n" +
            "*DefaultColorSpace: RGB\n" +
            "*FileSystem: False\n" +
            "*Throughput: \"1\"\n" +
            "*LandscapeOrientation: Plus90\n" +
            "*TTRasterizer: Type42\n" +
            "*OpenUI *PageSize/Media Size: PickOne\n" +
            "*OrderDependency: 10 AnySetup *PageSize\n" +
            "*DefaultPageSize: A4\n" +
            "*PageSize A4/A4: \"<</PageSize[595 842]/ImagingBBox null>>setpagedevice\"\n" +
            "*PageSize Letter/Letter: \"<</PageSize[612 792]/ImagingBBox null>>setpagedevice\"\n" +
            "*CloseUI: *PageSize\n" +
            "*OpenUI *PageRegion: PickOne\n" +
            "*OrderDependency: 10 AnySetup *PageRegion\n" +
            "*DefaultPageRegion: A4\n" +
            "*PageRegion A4/A4: \"<</PageSize[595 842]/ImagingBBox null>>setpagedevice\"\n" +
            "*PageRegion Letter/Letter: \"<</PageSize[612 792]/ImagingBBox null>>setpagedevice\"\n" +
            "*CloseUI: *PageRegion\n" +
            "*DefaultImageableArea: A4\n" +
            "*ImageableArea A4/A4: \"0 0 595 842\"\n" +
            "*ImageableArea Letter/Letter: \"0 0 612 792\"\n" +
            "*DefaultPaperDimension: A4\n" +
            "*PaperDimension A4/A4: \"595 842\"\n" +
            "*PaperDimension Letter/Letter: \"612 792\"\n" +
            "*DefaultResolution: 300dpi\n";
    }
}
