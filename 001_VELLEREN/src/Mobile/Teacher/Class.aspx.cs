/*
 * Shows one class's details on the mobile teacher pages. On first load it loads the class by
 * ClassID and stops unless the user is its teacher or head teacher. It then binds the FormView
 * and, inside it, fills the attendance progress bar, the report control and up to five
 * custom-field rows. The edit button forwards to PostClass.aspx with the same ClassID.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN;
using static VELLEREN.swq;
using System.Data.OleDb;

namespace VELLEREN.Mobile.Teacher
{
    public partial class Class : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
            col_ClassControlPanel1.SelectedButton = VELLEREN.Mobile.User_Col.ClassControlPanelButtons.jibeng;
            // RegListPrint is called on every request, postbacks included, and before the
            // ownership check.
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                int TeacherID = (int)dt.Rows[0]["TeacherID"];
                int HeadTeacherID = swq.Data.GetInt32(dt.Rows[0]["HeadTeacherID"], -1);
                // Returning here leaves the FormView unbound, so other users get no class details;
                // the head-teacher ID falls back to -1 when missing.
                if (UserInfo.UserID != TeacherID && UserInfo.UserID != HeadTeacherID)
                {
                    return;
                }
                fvClassInfo.DataSource = dt;
                fvClassInfo.DataBind();
                HtmlTableRow trHeadTeacher = (HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
                // The head-teacher row is shown only when swq.HeadTeacher is true.
                trHeadTeacher.Visible = swq.HeadTeacher;
                #region 出勤度
                VELLEREN.UserCol.Progress AttendanceProgress = (VELLEREN.UserCol.Progress)fvClassInfo.FindControl("AttendanceProgress");
                DataTable dtAll = db.MSChartReport.GetAttendance(int.Parse(Request.QueryString["ClassID"]), null, null);
                // When the attendance query returns no rows, MaxNum and MinNum keep their
                // defaults, but the mode and "%" text are still set.
                if (dtAll.Rows.Count > 0)
                {
                    AttendanceProgress.MaxNum = Convert.ToInt32(dtAll.Rows[0]["sAllCount"]);
                    AttendanceProgress.MinNum = Convert.ToInt32(dtAll.Rows[0]["sFactCount"]);
                }
                AttendanceProgress.Mode = VELLEREN.UserCol.Progress.ProgressMode.Proport;
                AttendanceProgress.Text = "%";
                #endregion
                #region 绩效考核
                VELLEREN.UserCol.ReportControl ReportControl1 = (VELLEREN.UserCol.ReportControl)fvClassInfo.FindControl("ReportControl1");
                ReportControl1.Keyword = Request.QueryString["ClassID"];
                ReportControl1.Location = 2;
                #endregion
                // Only CustomIndex values 1 to 5 match a case; each maps to control cN and label
                // labCustomN. A missing CustomState hides the row.
                DataTable dTable = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in dTable.Rows)
                {
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            fvClassInfo.FindControl("c1").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom1")).Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            fvClassInfo.FindControl("c2").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom2")).Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            fvClassInfo.FindControl("c3").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom3")).Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            fvClassInfo.FindControl("c4").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom4")).Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            fvClassInfo.FindControl("c5").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((Label)fvClassInfo.FindControl("labCustom5")).Text = dr["CustomName"].ToString();
                            break;
                    }
                }
            }
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // Parsing ClassID as an integer before building the URL means only a number is passed
            // on, and a non-numeric value throws here.
            Response.Redirect("PostClass.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]));
        }
    }
}
