/*
 * Shows a student record to a teacher. The StudentID and the current user's ID go to
 * db.Student.GetStudent together, and a null or empty result shows a message and redirects instead
 * of binding the form.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.UserCol;
using seltevio = VELLEREN.swq;

namespace VELLEREN.Teacher
{
    public partial class StudentShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (seltevio.VersionType)
            {
                case VersionType.Advanced:
                    if (seltevio.RewriteStudentForm) toRewritePage();
                    break;
            }

            CallPurviewGroup(PurviewGroup.老师工作台权限);

            var dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]), UserInfo.UserID);
            if (dt != null && dt.Rows.Count > 0)
            {
                fvStudent.DataSource = dt;
                fvStudent.DataBind();
                // The report control exists only after the form view binds, so it is set up inside
                // the success branch.
                ReportControl rc = ((ReportControl)fvStudent.FindControl("ReportControl1"));
                rc.Keyword = Request.QueryString["StudentID"];
                rc.Location = 1;
            }
            else
            {
                Message.Show("只有班主任或主讲老师才可以查看这名学员基本信息。", MessageMode.Redirect);
            }

        }
    }
}
