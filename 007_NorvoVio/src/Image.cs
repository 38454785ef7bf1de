/*
 * Draws a picture element whose size and position come from its style. It can draw a generated
 * code image from the node's text, a picture decoded from base64 in the node's text, or a picture
 * downloaded from the src attribute. The constructor sets zero border, width and height and null
 * padding, then applies the node's own style, so an image is only sized explicitly when the node
 * says so. Every branch fills in a missing width or height from the picture's aspect ratio. When
 * nothing can be loaded, the branches draw the alt text instead. Any exception inside Draw is
 * swallowed, leaving whatever was already drawn.
 */
using System;
using System.Xml;
using System.IO;
using System.Net;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace NorvoVio
{
    /// <summary>
    /// 图片类，继承于Element类的子元素
    /// </summary>
    public class Image : Element
    {
        private string _BaseAddress;
        private XmlNode imageNode = null;
        public Image(XmlNode node, Element parent)
            : base(node, parent)
        {
            // These defaults are added before accSelf, so any width, height, border or padding on
            // the node is added after them.
            Style.Add("border:0;width:0;height:0;padding:null");
            accSelf();
            // Used as the WebClient base address, so a relative src is resolved against it. It
            // starts empty until a caller sets BaseAddress.
            _BaseAddress = "";
            imageNode = node;
        }
        public string BaseAddress
        {
            get { return _BaseAddress; }
            set { _BaseAddress = value; }
        }
        public override bool Draw(System.Drawing.Graphics g)
        {
            try
            {
                #region 画二维码
                // Draws a 500×500 bitmap made by BarCodeClass.CreateQuickMark from the node's
                // trimmed text. The byte/src checks below still run after this branch.
                if (XmlHelper.HasAttribute(imageNode, "twocode"))
                {
                    BarCodeClass b1 = new BarCodeClass();
                    String content1 = imageNode.InnerText.Trim();
                    Bitmap ibmp1 = b1.CreateQuickMark(500, 500, content1);
                    int ww1 = ibmp1.Width;
                    int hh1 = ibmp1.Height;
                    // bil is height over width. With no style size, the fallback is 0.3 of the
                    // pixel size, so 500 pixels gives 150 × 150 world units.
                    float bil1 = (float)hh1 / (float)ww1;
                    float w1 = Style.width;
                    float h1 = Style.height;
                    if (w1 <= 0 && h1 > 0)
                    {
                        w1 = h1 * bil1;
                    }
                    if (w1 > 0 && h1 <= 0)
                    {
                        h1 = w1 * bil1;
                    }
                    if (w1 <= 0 && h1 <= 0)
                    {
                        w1 = ww1 * 0.3f;
                        h1 = hh1 * 0.3f;
                    }
                    g.InterpolationMode = InterpolationMode.High;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.DrawImage(ibmp1, CurrentX, CurrentY, w1, h1);
                }

                #endregion
                // GetAttText lowercases the value, so byte="TRUE" also selects this branch. A node
                // without src always takes it.
                if (XmlHelper.GetAttText(imageNode, "byte") == "true" || XmlHelper.HasAttribute(imageNode, "src") == false)
                {
                    string base64 = imageNode.InnerText.Trim();
                    if (base64 != "")
                    {
                        // FromBase64String throws on malformed text. The outer catch stops the
                        // drawing in that case.
                        byte[] bytes = System.Convert.FromBase64String(base64);
                        if (bytes != null)
                        {
                            Stream stream = new MemoryStream();
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Position = 0;
                            System.Drawing.Image img = System.Drawing.Image.FromStream(stream, true);
                            int ww = img.Width;
                            int hh = img.Height;
                            stream.Close();
                            // Aspect fill example: a 400×200 picture gives bil 0.5. A style height
                            // of 20 with no width gives width 40. A style width of 60 with no
                            // height gives height 30. No size at all gives 120 × 60.
                            float bil = (float)hh / (float)ww;
                            float w = Style.width;
                            float h = Style.height;
                            if (w <= 0 && h > 0)
                            {
                                w = h / bil;
                            }
                            if (w > 0 && h <= 0)
                            {
                                h = w * bil;
                            }
                            if (w <= 0 && h <= 0)
                            {
                                w = ww * 0.3f;
                                h = hh * 0.3f;
                            }
                            g.InterpolationMode = InterpolationMode.High;
                            g.SmoothingMode = SmoothingMode.HighQuality;
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            g.DrawImage(img, CurrentX, CurrentY, w, h);
                        }
                    }
                    else
                    {
                        // With empty text there is no picture, so a non-empty alt is drawn
                        // instead. It is centred in the style box when both width and height are
                        // set, and otherwise drawn from the element's top-left corner.
                        string alt = XmlHelper.GetAttText(imageNode, "alt");
                        if (!string.IsNullOrEmpty(alt))
                        {
                            Font f1 = new Font(Style.font_family,
                            Style.font_size * 25.4f / 72f, Style.font_style, GraphicsUnit.World);
                            Brush b1 = new SolidBrush(Style.color);
                            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                            sf.Alignment = System.Drawing.StringAlignment.Center;
                            sf.LineAlignment = System.Drawing.StringAlignment.Center;
                            if (Style.Contains(StyleType.width) && Style.Contains(StyleType.height))
                            {
                                System.Drawing.RectangleF pr = new RectangleF(CurrentX, CurrentY, Style.width, Style.height);
                                g.DrawString(alt, f1, b1, pr, sf);
                            }
                            else
                            {
                                g.DrawString(alt, f1, b1, CurrentX, CurrentY);
                            }
                        }
                    }
                }
                else
                {
                    Stream Imgstream = new MemoryStream();
                    // GetAttText returns the src trimmed and lowercased. An empty or missing value
                    // falls through to the alt text branch.
                    String Path = XmlHelper.GetAttText(imageNode, "src");
                    if (Path != null && Path != "")
                    {
                        WebClient wc = new WebClient();
                        try
                        {
                            wc.BaseAddress = _BaseAddress;
                            // The request sends the process's default credentials. The WebClient
                            // is disposed in every case, and the opened response stream remains in
                            // Imgstream.
                            wc.Credentials = CredentialCache.DefaultCredentials;
                            Imgstream = wc.OpenRead(Path);
                        }
                        catch
                        {
                            // On a failed download only the placeholder stream is closed.
                            // Imgstream is still not null, so the decode below runs, and any
                            // exception it raises is swallowed by the outer catch.
                            Imgstream.Close();
                            Imgstream.Dispose();
                        }
                        finally
                        {
                            wc.Dispose();
                        }
                        if (Imgstream != null)
                        {
                            System.Drawing.Image img = System.Drawing.Image.FromStream(Imgstream, true);
                            int ww = img.Width;
                            int hh = img.Height;
                            Imgstream.Close();
                            float bil = (float)hh / (float)ww;
                            float w = Style.width;
                            float h = Style.height;
                            if (w <= 0 && h > 0)
                            {
                                w = h / bil;
                            }
                            if (w > 0 && h <= 0)
                            {
                                h = w * bil;
                            }
                            if (w <= 0 && h <= 0)
                            {
                                w = ww * 0.3f;
                                h = hh * 0.3f;
                            }
                            g.InterpolationMode = InterpolationMode.High;
                            g.SmoothingMode = SmoothingMode.HighQuality;
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            g.DrawImage(img, CurrentX, CurrentY, w, h);
                        }
                    }
                    else
                    {
                        string alt = XmlHelper.GetAttText(imageNode, "alt");
                        if (!string.IsNullOrEmpty(alt))
                        {
                            Font f1 = new Font(Style.font_family,
                            Style.font_size * 25.4f / 72f, Style.font_style, GraphicsUnit.World);
                            Brush b1 = new SolidBrush(Style.color);
                            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                            sf.Alignment = System.Drawing.StringAlignment.Center;
                            sf.LineAlignment = System.Drawing.StringAlignment.Center;
                            if (Style.Contains(StyleType.width) && Style.Contains(StyleType.height))
                            {
                                System.Drawing.RectangleF pr = new RectangleF(CurrentX, CurrentY, Style.width, Style.height);
                                g.DrawString(alt, f1, b1, pr, sf);
                            }
                            else
                            {
                                g.DrawString(alt, f1, b1, CurrentX, CurrentY);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

    }
}
