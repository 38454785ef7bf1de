/*
 * Renders text as a QR code bitmap of the requested pixel size, using ZXing's BarcodeWriter.
 */
using System.Drawing;
using ZXing;
using ZXing.QrCode;

namespace NorvoVio
{
    /// <summary>
    /// 条码类：生成二维码图片
    /// </summary>
    public class BarCodeClass
    {
        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="width">宽（像素）</param>
        /// <param name="height">高（像素）</param>
        /// <param name="text">内容</param>
        /// <returns></returns>
        public Bitmap CreateQuickMark(int width, int height, string text)
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            QrCodeEncodingOptions options = new QrCodeEncodingOptions();
            options.Width = width;
            options.Height = height;
            // A margin of 1 leaves a narrow quiet zone around the symbol.
            options.Margin = 1;
            // UTF-8 encoding lets non-ASCII text, such as Chinese, be stored in the code.
            options.CharacterSet = "UTF-8";
            writer.Options = options;
            return writer.Write(text);
        }
    }
}
