/*
 * Mobile detail page for one class taken from the ClassID query-string value. Every request checks
 * permissions and registers the print report; the first load binds the class row to a FormView and
 * then configures controls inside its template: head-teacher row visibility, an attendance
 * progress bar, the report control and up to five custom fields. The edit button sends the user to
 * PostClass.aspx for the same class.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using static VELLEREN.swq;

namespace VELLEREN.Mobile.Class
{
    public partial class Class : VELLEREN.m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览);
            col_Header1.SelectedModule = User_Col.Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = User_Col.ClassControlPanelButtons.jibeng;

            ReportServer1.PrintType = PrintType;
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                DataTable cls = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                fvClassInfo.DataSource = cls;
                fvClassInfo.DataBind();

                // Template controls exist only after fvClassInfo.DataBind, so every FindControl
                // call here must follow it.
                System.Web.UI.HtmlControls.HtmlTableRow trHeadTeacher = (System.Web.UI.HtmlControls.HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
                trHeadTeacher.Visible = HeadTeacher;

                UserCol.Progress pgss = (UserCol.Progress)fvClassInfo.FindControl("AttendanceProgress");
                DataTable datatable5 = db.MSChartReport.GetAttendance(int.Parse(Request.QueryString["ClassID"]), null, null);
                // With no attendance row the progress bar keeps its default limits; otherwise
                // sAllCount becomes MaxNum and sFactCount MinNum, shown in proportion mode with a
                // percent sign.
                if (datatable5.Rows.Count > 0)
                {
                    pgss.MaxNum = Convert.ToInt32(datatable5.Rows[0]["sAllCount"]);
                    pgss.MinNum = Convert.ToInt32(datatable5.Rows[0]["sFactCount"]);
                }
                pgss.Mode = UserCol.Progress.ProgressMode.Proport;
                pgss.Text = "%";

                UserCol.ReportControl rpc = (UserCol.ReportControl)fvClassInfo.FindControl("ReportControl1");
                rpc.Keyword = Request.QueryString["ClassID"];
                rpc.Location = 2;

                DataTable custom = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in custom.Rows)
                {
                    // CustomIndex 1 to 5 maps to the controls c1 to c5 and the labels labCustom1
                    // to labCustom5; other indexes are ignored, and a CustomState that GetBoolean
                    // cannot read hides the field.
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            fvClassInfo.FindControl("c1").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((System.Web.UI.WebControls.Label)fvClassInfo.FindControl("labCustom1")).Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            fvClassInfo.FindControl("c2").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((System.Web.UI.WebControls.Label)fvClassInfo.FindControl("labCustom2")).Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            fvClassInfo.FindControl("c3").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((System.Web.UI.WebControls.Label)fvClassInfo.FindControl("labCustom3")).Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            fvClassInfo.FindControl("c4").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((System.Web.UI.WebControls.Label)fvClassInfo.FindControl("labCustom4")).Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            fvClassInfo.FindControl("c5").Visible = Data.GetBoolean(dr["CustomState"], false);
                            ((System.Web.UI.WebControls.Label)fvClassInfo.FindControl("labCustom5")).Text = dr["CustomName"].ToString();
                            break;
                    }
                }
            }
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // The ClassID is parsed before it goes into the redirect URL, so a non-numeric value
            // throws here instead of being passed on.
            Response.Redirect("PostClass.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]));
        }
    }
}
