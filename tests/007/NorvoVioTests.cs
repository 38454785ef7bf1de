/*
 * Exercises the Print report engine end to end under xUnit. Reports come as XML strings or the
 * sample file, loaded either with LoadXML or with the LoadXml property plus LoadDoc. The tests
 * check page counts, per-page nodes read by reflection, computed element styles, pixels of bitmaps
 * from GetPage, and PostScript captured by a stub IPP printer. Every test first calls
 * StartDisplay, because Print needs an X display. The helpers Pixel and DarkPixels turn millimetre
 * positions into pixels at 100 per inch (mm / 25.4 * 100).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using NorvoVio;
using NorvoVio.Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 007：打印引擎载入报表文档、分页、解析样式、画页，并经 PrintDocument 打印到替身打印机。
    /// </summary>
    public class NorvoVioTests
    {
        /// <summary>
        /// Root is three directories above the test binary's base directory; Sample and the printer
        /// stub installer path are resolved from it.
        /// </summary>
        static string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..");
        static string Sample = Path.Combine(Root, "007_NorvoVio", "Test", "sample.xsl");
        /// <summary>
        /// Serialises StartDisplay so that tests running in parallel don't each launch their own
        /// Xvfb.
        /// </summary>
        static object DisplayLock = new object();

        [Fact]
        public void Long_table_is_split_into_pages_of_maxlines_rows()
        {
            StartDisplay();
            // Ten one-cell rows, numbered 1 to 10, so that maxlines='4' must split them 4 + 4 + 2.
            string rows = "";
            for (int i = 1; i <= 10; i++)
            {
                rows += "<tr height='6'><td>" + i + "</td></tr>";
            }
            string xml = "<?xml version='1.0' encoding='utf-8'?><!-- 注释 --><html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape>" +
                "<pageleft>10</pageleft><pageright>10</pageright><pagetop>10</pagetop><pagebottom>10</pagebottom></pagesetting></head><body><text>标题</text><table maxlines='4'>" +
                "<thead><tr><td>序号</td></tr></thead><tbody>" + rows + "</tbody></table></body></html>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // 声明与注释不是根节点
            Assert.Equal("html", XmlHelper.GetRootNode(doc, "html").Name);

            Print print = new Print();
            print.LoadXML(xml);

            // Ten rows at four per page gives ceil(10 / 4) = 3 pages.
            Assert.Equal(3, print.PageCount());
            // The private Reports field holds one XmlNode per page after splitting; it is read by
            // reflection to inspect each page's content.
            List<XmlNode> pages = (List<XmlNode>)typeof(Print).GetField("Reports", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(print);
            // InnerText concatenates the cell texts, so page 3 with rows 9 and 10 reads "910".
            string[] expected = { "1234", "5678", "910" };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(expected[i], pages[i].SelectSingleNode("table/tbody").InnerText);
                // Every page repeats the thead and the text that precedes the table, not only the
                // first page.
                Assert.Equal("序号", pages[i].SelectSingleNode("table/thead").InnerText);
                Assert.Equal("标题", pages[i].SelectSingleNode("text").InnerText);
            }
        }

        [Fact]
        public void Element_styles_come_from_classes_inline_styles_and_the_parent()
        {
            StartDisplay();
            string xml = "<html><head><style>\n .big { font-size:18; font-weight:bold; text-align:center }\n" +
                " .grid { border:0.2mm solid black; padding:1mm 2mm; vertical-align:middle }\n</style></head>" +
                "<body style='font-size:9;color:#555555'>" +
                "<text x='1cm' y='5mm' class='Big' style='width:18cm;height:40px;color:red'>T</text>" +
                "<table class='grid' style='border-style:dashed'><tr><td>1</td></tr></table></body></html>";
            Print print = new Print();
            print.LoadXML(xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode body = doc.SelectSingleNode("//body");
            Element report = new Element(body);
            // The report padding of 15 is what the child offsets below are measured from.
            report.Style.Add("padding-left:15;padding-top:15;");

            Element text = Parser.CreateElement(body.SelectSingleNode("text"), report);
            Assert.IsType<Text>(text);
            // x='1cm' is 10 mm plus the report's padding-left of 15, giving 25; likewise y='5mm'
            // plus padding-top 15 gives 20.
            Assert.Equal(25f, text.CurrentX);
            Assert.Equal(20f, text.CurrentY);
            // class='Big' still picks up the .big rule, so class lookup is expected to ignore
            // case.
            Assert.Equal(18f, text.Style.font_size);
            Assert.Equal(FontStyle.Bold, text.Style.font_style);
            Assert.Equal(StringAlignment.Center, text.Style.text_align);
            Assert.Equal(180f, text.Style.width);
            // 40px at 96 per inch is 40 / 96 * 25.4 ≈ 10.58 mm.
            Assert.Equal(10.58f, text.Style.height, 2);
            Assert.Equal(Color.Red.ToArgb(), text.Style.color.ToArgb());
            // The report's padding is not inherited by the child; its own padding stays 0.
            Assert.Equal(0f, text.Style.padding_left);

            Element table = Parser.CreateElement(body.SelectSingleNode("table"), report);
            Assert.IsType<Table>(table);
            Assert.Equal(0.2f, table.Style.border, 3);
            // The inline border-style:dashed overrides the solid given by the .grid class, while
            // the class's width and colour remain.
            Assert.Equal(DashStyle.Dash, table.Style.border_style);
            Assert.Equal(Color.Black.ToArgb(), table.Style.border_color.ToArgb());
            // Two-value padding '1mm 2mm' maps the first value to top/bottom and the second to
            // left/right.
            Assert.Equal(1f, table.Style.padding_top);
            Assert.Equal(2f, table.Style.padding_left);
            Assert.Equal(StringAlignment.Center, table.Style.text_valign);
            // 未写的项沿用body的样式
            Assert.Equal(9f, table.Style.font_size);
            Assert.Equal(Color.FromArgb(0x55, 0x55, 0x55).ToArgb(), table.Style.color.ToArgb());
        }

        [Fact]
        public void A_page_is_drawn_to_paper_size_with_table_pie_and_page_number()
        {
            StartDisplay();
            Print print = new Print();
            // BaseAddress is set before loading, presumably for resolving relative references in
            // the sample.
            print.BaseAddress = "http://127.0.0.1/";
            print.LoadXML(File.ReadAllText(Sample));
            Assert.Equal(3, print.PageCount());

            Bitmap page = print.GetPage(0);
            // A4 at 100 per inch: 210 mm → 826.77 and 297 mm → 1169.29, truncated to 826 × 1169.
            Assert.Equal(826, page.Width);
            Assert.Equal(1169, page.Height);
            // 表头单元格的底色（表格在页边距15mm内的(0,28mm)处）
            AssertColor(Color.FromArgb(0xDC, 0xE6, 0xF1), Pixel(page, 15 + 2, 15 + 28 + 1.5f));
            // 表格左边框
            Assert.True(DarkPixels(page, 14.5f, 70, 15.5f, 80) > 5);
            // 饼图第一块（圆心(55,175)mm，从180°顺时针画起）
            AssertColor(Tools.GetColor(0), Pixel(page, 55 - 9, 175 - 12));
            AssertColor(Tools.GetColor(1), Pixel(page, 55 + 12, 175));
            // 标题与页码处有字
            Assert.True(DarkPixels(page, 80, 17, 130, 27) > 50);
            Assert.True(DarkPixels(page, 80, 276, 130, 282) > 10);
            // This band between the content and the page number must be completely blank.
            Assert.Equal(0, DarkPixels(page, 15, 256, 195, 272));
        }

        [Fact]
        public void An_embedded_image_with_only_a_height_keeps_its_aspect_ratio()
        {
            StartDisplay();
            // 宽是高两倍的黑色图片，只给高10mm：应画成20mm宽
            Bitmap bmp = new Bitmap(40, 20);
            Graphics.FromImage(bmp).Clear(Color.Black);
            MemoryStream png = new MemoryStream();
            bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            Print print = new Print();
            print.LoadXML("<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>10mm</pageleft><pageright>10mm</pageright><pagetop>10mm</pagetop><pagebottom>10mm</pagebottom></pagesetting></head>" +
                "<body><image x='0' y='0' style='height:10mm' byte='true'>" + Convert.ToBase64String(png.ToArray()) + "</image></body></html>");
            Bitmap page = print.GetPage(0);
            // 页边距内(0,0)起，宽20mm高10mm
            Assert.True(DarkPixels(page, 26, 12, 29, 18) > 100);
            // Starting just past 30 mm nothing is drawn, which rules out an image stretched wider
            // than 20 mm.
            Assert.Equal(0, DarkPixels(page, 31, 10, 40, 20));
        }

        [Fact]
        public void GetPage_draws_a_report_without_page_settings_on_A4_and_one_loaded_by_LoadDoc_on_its_paper()
        {
            StartDisplay();
            Print print = new Print();
            print.LoadXML("<html><head></head><body><text x='0' y='0'>T</text></body></html>");
            Bitmap page = print.GetPage(0);
            // Without pagesetting the page defaults to A4 portrait.
            Assert.Equal(826, page.Width);
            Assert.Equal(1169, page.Height);

            print = new Print();
            print.LoadXml = "<html><head><pagesetting><paperkind>A4</paperkind><landscape>true</landscape></pagesetting></head><body><text x='0' y='0'>T</text></body></html>";
            print.LoadDoc();
            page = print.GetPage(0);
            // Landscape swaps the A4 dimensions to 1169 × 826.
            Assert.Equal(1169, page.Width);
            Assert.Equal(826, page.Height);
        }

        [Fact]
        public void ExecPrint_prints_every_page_to_the_client_printer()
        {
            StartDisplay();
            // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
            // that the stub printer can take that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string outDir = Path.Combine(Path.GetTempPath(), "norvovio-" + port);
            IppPrinter printer = new IppPrinter(port, outDir);
            printer.Start();
            try
            {
                // CUPS_SERVER sends the print job to the stub printer on the chosen port.
                Environment.SetEnvironmentVariable("CUPS_SERVER", "127.0.0.1:" + port);
                IppPrinter.SetInstallerPath(Path.GetFullPath(Path.Combine(Root, "stubs", "Printer")));

                Print print = new Print();
                print.LoadXml = File.ReadAllText(Sample);
                print.ExecPrint(0);

                string ps = Assert.Single(Directory.GetFiles(outDir, "*.ps"));
                string text = File.ReadAllText(ps);
                // Each printed page starts with a '%%Page: ' comment in the PostScript, so 3
                // matches means all three pages of the sample were printed.
                Assert.Equal(3, Regex.Matches(text, @"^%%Page: ", RegexOptions.Multiline).Count);
            }
            finally
            {
                printer.Stop();
                // Recursive delete removes the captured job files along with the directory.
                Directory.Delete(outDir, true);
            }
        }

        [Fact]
        public void ExecPrint_without_a_report_stops_after_asking_for_one()
        {
            StartDisplay();
            // 没有报表内容也没有地址：LoadDoc 提示“请指定报表数据源。”，关掉提示框后不再打印
            int dialogs = 0;
            // A WinForms timer fires on the UI thread, so it still ticks while the modal message
            // box runs its own message loop and can close it.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += delegate
            {
                // OpenForms is copied to an array first because closing a form changes the
                // collection during the loop.
                System.Windows.Forms.Form[] open = new System.Windows.Forms.Form[System.Windows.Forms.Application.OpenForms.Count];
                ((System.Collections.ICollection)System.Windows.Forms.Application.OpenForms).CopyTo(open, 0);
                foreach (System.Windows.Forms.Form f in open)
                {
                    dialogs++;
                    f.Close();
                }
            };
            closer.Start();
            Exception e = Record.Exception(() => new Print().ExecPrint(0));
            closer.Stop();
            Assert.Null(e);
            // Exactly one dialog means LoadDoc asked once and ExecPrint returned without going on
            // to print.
            Assert.Equal(1, dialogs);
        }

        static Color Pixel(Bitmap page, float xmm, float ymm)
        {
            return page.GetPixel((int)(xmm / 25.4f * 100), (int)(ymm / 25.4f * 100));
        }

        static void AssertColor(Color expected, Color actual)
        {
            // Each RGB channel may differ by up to 15, allowing for antialiasing and colour
            // rounding.
            Assert.True(Math.Abs(expected.R - actual.R) < 16 && Math.Abs(expected.G - actual.G) < 16 && Math.Abs(expected.B - actual.B) < 16,
                "expected " + expected + " got " + actual);
        }

        static int DarkPixels(Bitmap page, float x1, float y1, float x2, float y2)
        {
            int n = 0;
            // The rectangle is given in millimetres and converted to pixel bounds; the right and
            // bottom edges are exclusive.
            for (int x = (int)(x1 / 25.4f * 100); x < (int)(x2 / 25.4f * 100); x++)
            {
                for (int y = (int)(y1 / 25.4f * 100); y < (int)(y2 / 25.4f * 100); y++)
                {
                    // Brightness below 0.5 counts as ink (text, lines or fill) rather than white
                    // paper.
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        n++;
                    }
                }
            }
            return n;
        }

        /// <summary>
        /// Print 是 WinForms 控件，需要 X 显示：没有 DISPLAY 时启动一个 Xvfb，它在测试进程结束后退出
        /// </summary>
        static void StartDisplay()
        {
            lock (DisplayLock)
            {
                // An existing DISPLAY, or one set by an earlier call, is reused as-is.
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    return;
                }
                // Takes the first display number from 70 upward with no X lock file, to avoid
                // clashing with a running server.
                int n = 70;
                while (File.Exists("/tmp/.X" + n + "-lock"))
                {
                    n++;
                }
                // Runs Xvfb in the background, checks every second with kill -0 whether the test
                // process is still alive, and kills Xvfb once it is gone.
                string script = string.Format("Xvfb :{0} -nolisten tcp & x=$!; while kill -0 {1} 2>/dev/null; do sleep 1; done; kill $x", n, Process.GetCurrentProcess().Id);
                Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"") { UseShellExecute = false });
                // Waits up to 100 × 100 ms = 10 s for the display's socket to appear before
                // pointing DISPLAY at it.
                for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + n); i++)
                {
                    Thread.Sleep(100);
                }
                Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            }
        }
    }
}
