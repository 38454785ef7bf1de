/*
 * Builds the student cover page. It sets the face background, the school name and two feature
 * tiles that depend on settings and link out with a return URL. On first load it fixes the slide
 * ID and lists the newest announcements, paged five at a time on the "p" query parameter.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Mobile.Student
{
    /// <summary>
    /// 手机封面
    /// </summary>
    public partial class Cover : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = swq.SchoolName;
            div_attends.Visible = swq.StuLessonShow;
            // Each tile passes the current path and query as geturl in its target URL.
            div_attends.Attributes.Add("onclick", "window.location = 'LessonList.aspx?geturl=" + swq.Web.PathAndQuery() + "'");
            div_addclass.Visible = swq.StuWXPay;
            div_addclass.Attributes.Add("onclick", "window.location = 'FoundClass.aspx?geturl=" + swq.Web.PathAndQuery() + "'");
            if (!IsPostBack)
            {
                // Set only on first load; later postbacks keep whatever state the slide control
                // holds.
                col_Slide1.SlideID = 1;
                BindAnn();
            }
        }

        /// <summary>
        /// A fixed page size of 5 is used, since autoPageSize is off.
        /// </summary>
        private void BindAnn()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 5;
            record.autoPageSize = false;
            record.PageName = "p";
            record.Mobile = true;
            dalAnns.DataSource = bindAnn(record);
            dalAnns.DataBind();
        }

        private DataTable bindAnn(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                // Takes at most 100 announcements whose Viewer is 1 or 3, newest first, before
                // paging.
                cmd.CommandText = "Select top 100 * From Ann where Viewer in (1,3) order by DateAndTime desc";

                // Paging runs while the connection is open; the returned DataTable stays usable
                // after the using block closes the connection.
                DataTable bs = Pager.accRecord(cmd, record);

                return bs;
            }
        }

    }
}
