/*
 * Shows a QR code for binding one student's account. The twoCode element's background image is
 * requested from a QR handler, which is given the student id and the URL-encoded BindCode content.
 * litRemark shows the student's name with one of two service remarks, chosen by swq.wx.
 */
namespace VELLEREN.Register
{
    using System;
    using System.Data;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Stu2Code : autoUserInfo
    {
        protected HtmlForm form1;
        protected HtmlGenericControl twoCode;
        protected Literal litRemark;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The ticks value makes every image URL different, so the browser requests a fresh
            // code instead of reusing a cached one.
            this.twoCode.Style["background-image"] = "../mobile/qrcode.ashx?width=350&height=350&studentid=" + int.Parse(this.Request.QueryString["studentid"]) + "&content=" + Server.UrlEncode(new MTString().BindCode(int.Parse(this.Request.QueryString["studentid"]))) + "&s=" + cDateTime.Now.Ticks;
            DataTable student = db.Student.GetStudent(int.Parse(this.Request.QueryString["studentid"]));
            if (swq.wx == 1)
            {
                // The name is HTML-encoded because a Literal writes its Text into the page as raw
                // markup.
                this.litRemark.Text = string.Format("{0}同学微信绑定专用二维码，<br />由禾苗微信公众服务号【禾苗微校园】提供服务。", Server.HtmlEncode(Convert.ToString(student.Rows[0]["StudentName"])));
            }
            else
            {
                this.litRemark.Text = string.Format("{0}同学微信绑定专用二维码，<br />由本校微信公众服务号提供服务。", Server.HtmlEncode(Convert.ToString(student.Rows[0]["StudentName"])));
            }
        }
    }
}
