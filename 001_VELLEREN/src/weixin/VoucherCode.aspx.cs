/*
 * Serves a voucher's code to a WeChat user. On first load it checks that the requested VoucherID
 * is among the current user's vouchers. It then either writes the code as a 300x120 CODE_128
 * barcode image when a "code" query value is present, or shows the code text in a label.
 * PhotoImageInsert turns the bitmap into the BMP bytes that are written out.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZXing;
using ZXing.Common;

namespace VELLEREN.WeiXin
{
    public partial class VoucherCode : m.staticUserInfo
    {
        private int _VoucherID = 0;
        public int VoucherID { get { return _VoucherID; } }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                swq.wxUserInfo wx = new swq.wxUserInfo();
                DataTable mine = db.Voucher.GetVoucher(wx.CID, wx.Openid, wx.Unionid);
                // Stops with no output when the user has no vouchers or the requested ID is not
                // among them; a missing or non-numeric VoucherID makes int.Parse throw.
                if (mine == null || mine.Select("VoucherID = " + int.Parse(Request.QueryString["VoucherID"])).Length == 0) return;
                if (!string.IsNullOrEmpty(Request.QueryString["code"]))
                {
                    // Looks up by ID alone, passing zero and empty strings for the user fields,
                    // and reads the Code column of the first row.
                    DataTable dt = db.Voucher.GetVoucher(0, "", "", int.Parse(Request.QueryString["VoucherID"]));
                    string code = dt.Rows[0]["Code"].ToString();
                    EncodingOptions options = new EncodingOptions();
                    options.Height = 120;
                    options.Width = 300;
                    BarcodeWriter barcodeWriter = new BarcodeWriter();
                    barcodeWriter.Options = options;
                    barcodeWriter.Format = BarcodeFormat.CODE_128;
                    System.Drawing.Bitmap bit = barcodeWriter.Write(code);
                    // Clears any buffered output before the image bytes are written.
                    Response.Clear();
                    Response.BinaryWrite(PhotoImageInsert(bit));
                }
                else
                {
                    DataTable dt = db.Voucher.GetVoucher(0, "", "", int.Parse(Request.QueryString["VoucherID"]));
                    string code = dt.Rows[0]["Code"].ToString();
                    labCode.Text = code;
                }
            }
        }
        public byte[] PhotoImageInsert(System.Drawing.Image imgPhoto)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            imgPhoto.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            // The array is sized from the full stream length, and the position is reset to 0
            // because Save leaves the stream at its end.
            byte[] byteData = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(byteData, 0, byteData.Length);
            ms.Close();

            return byteData;
        }
    }
}
