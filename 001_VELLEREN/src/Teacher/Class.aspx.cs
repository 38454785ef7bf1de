/*
 * Shows the details page of one class, given by the ClassID query value, to its teacher or head
 * teacher only. On first load it binds the class row into fvClassInfo and then sets up controls
 * inside that form view: the head-teacher row, the attendance progress bar, the report control and
 * up to five custom field slots. These controls live in the form view's template, so FindControl
 * can only reach them after DataBind.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using static VELLEREN.swq.Web;
using VELLEREN.UserCol;

namespace VELLEREN.Teacher
{
    public partial class Class : autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            // Runs on every request, before the first-load check.
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                DataTable dtClass = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));

                int TeacherID = (int)dtClass.Rows[0]["TeacherID"];
                int HeadTeacherID = swq.Data.GetInt32(dtClass.Rows[0]["HeadTeacherID"], -1);

                // Any other user gets an early return, which leaves the form view unbound and
                // empty.
                if (UserInfo.UserID != TeacherID
                    && UserInfo.UserID != HeadTeacherID)
                {
                    //访问非法班级。
                    return;
                }

                fvClassInfo.DataSource = dtClass;
                fvClassInfo.DataBind();

                HtmlTableRow trHeadTeacher = (HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
                trHeadTeacher.Visible = swq.HeadTeacher;

                // MaxNum takes the total attendance count and MinNum the actual count. With no
                // attendance rows, both keep the control's defaults.
                Progress Process = (Progress)fvClassInfo.FindControl("AttendanceProgress");

                DataTable dtAttendance = db.MSChartReport.GetAttendance(int.Parse(Request.QueryString["ClassID"]), null, null);
                if (dtAttendance.Rows.Count > 0)
                {
                    Process.MaxNum = Convert.ToInt32(dtAttendance.Rows[0]["sAllCount"]);
                    Process.MinNum = Convert.ToInt32(dtAttendance.Rows[0]["sFactCount"]);
                }

                Process.Mode = Progress.ProgressMode.Proport;
                Process.Text = "%";

                ReportControl ReportControl1 = (ReportControl)fvClassInfo.FindControl("ReportControl1");
                ReportControl1.Keyword = Request.QueryString["ClassID"];
                ReportControl1.Location = 2;

                DataTable dtCustom = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in dtCustom.Rows)
                {
                    // CustomIndex 1 to 5 maps to the c1–c5 containers and the labCustom1–5 labels,
                    // and any other index is ignored. Visibility comes from CustomState, with
                    // false passed to GetBoolean as the fallback.
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            fvClassInfo.FindControl("c1").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom1")).Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            fvClassInfo.FindControl("c2").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom2")).Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            fvClassInfo.FindControl("c3").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom3")).Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            fvClassInfo.FindControl("c4").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom4")).Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            fvClassInfo.FindControl("c5").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom5")).Text = dr["CustomName"].ToString();
                            break;
                    }
                }
            }
        }

    }
}
