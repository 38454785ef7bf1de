/*
 * Turns an uploaded image into size-limited JPEG bytes, or saves it under a site folder. GetBytes
 * decodes the upload and picks the thumbnail or full-size limits from UpMode. GetImage does the
 * actual scaling, draws optional text and image watermarks, and encodes the result as JPEG.
 * UpImage chooses the folder and name from AutoDir, AutoName and NewFileName, then saves either
 * the raw upload or GetBytes' output. SaveImage uses the same GetImage path for an image already
 * in memory.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 上传的图片：按缩略图或原图大小处理后取得字节（照片存入数据库）
    /// </summary>
    public class ImageUpload
    {
        #region 枚举
        /// <summary>
        /// 处理方式
        /// </summary>
        public enum ImageUpMode
        {
            /// <summary>缩成缩略图（ThumbnailImageWidth × ThumbnailImageHeight 以内）</summary>
            ThumbnailImage,
            /// <summary>原图（超过 ImageWidth × ImageHeight 时缩小）</summary>
            Image
        }
        #endregion

        #region 属性
        /// <summary>处理方式</summary>
        public ImageUpMode UpMode = ImageUpMode.ThumbnailImage;
        /// <summary>缩略图最大宽度</summary>
        public int ThumbnailImageWidth = 120;
        /// <summary>缩略图最大高度</summary>
        public int ThumbnailImageHeight = 160;
        /// <summary>原图最大宽度</summary>
        public int ImageWidth = 1440;
        /// <summary>原图最大高度</summary>
        public int ImageHeight = 1440;
        /// <summary>上传的文件</summary>
        public HttpPostedFile PostedFile;
        /// <summary>保存的目录（站点虚拟路径，如 /UploadFiles/）</summary>
        public string SavePath;
        /// <summary>保存的文件名；为空时用上传时的文件名</summary>
        public string NewFileName;
        /// <summary>是否在保存目录下按年月（yyyyMM）再建一级目录</summary>
        public bool AutoDir = true;
        /// <summary>是否自动取文件名（时间加随机数，保留扩展名）</summary>
        public bool AutoName = true;
        /// <summary>是否按处理方式缩小后再保存；否则原样保存</summary>
        public bool Compress = true;
        #endregion

        #region 取得字节
        /// <summary>
        /// 上传文件按处理方式缩放后的 JPEG 字节；没有文件或不是图片时为 null
        /// </summary>
        public byte[] GetBytes()
        {
            // Returns null both when there is no upload and when the upload is empty.
            if (PostedFile == null || PostedFile.ContentLength == 0) return null;
            Bitmap source;
            try
            {
                source = new Bitmap(PostedFile.InputStream);
            }
            catch (ArgumentException)
            {
                // Only a stream that cannot be decoded as an image becomes null; other exceptions
                // still propagate.
                return null;
            }
            using (source)
            {
                if (UpMode == ImageUpMode.ThumbnailImage)
                    return GetImage(source, ThumbnailImageWidth, ThumbnailImageHeight, "", "");
                return GetImage(source, ImageWidth, ImageHeight, "", "");
            }
        }

        /// <summary>
        /// 把图片等比缩到 Width × Height 以内，写上文字水印 Text（空则不写），叠上水印图片 MarkImage（文件路径，空则不叠），取 JPEG 字节
        /// </summary>
        public byte[] GetImage(Image source, int Width, int Height, string Text, string MarkImage)
        {
            // The scale is capped at 1.0, so small images are never enlarged. A 3000×2000 image in
            // a 1440×1440 box gives min(0.48, 0.72) = 0.48, which is 1440×960. A 600×800 image in
            // a 120×160 box gives 0.2, which is 120×160.
            double scale = Math.Min(1.0, Math.Min((double)Width / source.Width, (double)Height / source.Height));
            // The minimum of 1 keeps very thin images at least one pixel wide or high after
            // truncation.
            int w = Math.Max(1, (int)(source.Width * scale));
            int h = Math.Max(1, (int)(source.Height * scale));
            using (Bitmap b = new Bitmap(w, h))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, 0, 0, w, h);
                    if (!string.IsNullOrEmpty(Text))
                    {
                        // The font size follows the output height, with a floor of 8. A height of
                        // 960 gives 32.
                        using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(8, h / 30)))
                        {
                            // Text is drawn in white at the bottom left, 4 pixels in from the
                            // edges.
                            g.DrawString(Text, f, Brushes.White, 4, h - f.Height - 4);
                        }
                    }
                    if (!string.IsNullOrEmpty(MarkImage) && File.Exists(MarkImage))
                    {
                        using (Image mark = Image.FromFile(MarkImage))
                        {
                            // The mark image is drawn at its own size, flush with the bottom-right
                            // corner. It is not scaled to the output.
                            g.DrawImage(mark, w - mark.Width, h - mark.Height, mark.Width, mark.Height);
                        }
                    }
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    // The output is always JPEG whatever the input format, so any transparency is
                    // lost.
                    b.Save(ms, ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 把上传的图片保存到 SavePath 下（按 AutoDir、AutoName、NewFileName 定目录与文件名）；Compress 时按处理方式缩小后保存
        /// </summary>
        public void UpImage()
        {
            if (PostedFile == null || PostedFile.ContentLength == 0) return;
            string dir = HttpContext.Current.Server.MapPath(SavePath);
            // With AutoDir on, files go into a yyyyMM subfolder of the current month.
            if (AutoDir) dir = System.IO.Path.Combine(dir, DateTime.Now.ToString("yyyyMM"));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

            string ext = System.IO.Path.GetExtension(PostedFile.FileName);
            string name = !string.IsNullOrEmpty(NewFileName) ? NewFileName : System.IO.Path.GetFileName(PostedFile.FileName);
            // AutoName overrides NewFileName. It uses a millisecond timestamp plus a random number
            // from 1000 to 9998 and keeps the upload's extension.
            if (AutoName) name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999) + ext;
            string file = System.IO.Path.Combine(dir, name);

            if (!Compress)
            {
                // Without Compress the uploaded bytes are saved unchanged.
                PostedFile.SaveAs(file);
                return;
            }
            byte[] bytes = GetBytes();
            // A non-image upload throws before any file is written.
            if (bytes == null) throw new ArgumentException("上传的文件不是图片。");
            File.WriteAllBytes(file, bytes);
        }

        /// <summary>
        /// 把图片等比缩到 Width × Height 以内，写上文字水印 Text，叠上水印图片 MarkImage，存为 JPEG 文件（物理路径 path）
        /// </summary>
        public static void SaveImage(Image image, string path, int Width, int Height, string Text, string MarkImage)
        {
            string dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // A throwaway instance is enough because GetImage reads none of the instance fields.
            File.WriteAllBytes(path, new ImageUpload().GetImage(image, Width, Height, Text, MarkImage));
        }
        #endregion
    }
}
