/*
 * Shows the details of one class. Page_Load checks permissions for the module. On first load it
 * binds the class row named by the ClassID query value into fvClassInfo, then adjusts the controls
 * inside that FormView: the head-teacher row, the edit button, the attendance progress bar, the
 * report control and five custom-field rows. The edit button posts back to btnEdit_Click, which
 * sends the user to PostClass.aspx for the same ClassID. Every step reads ClassID with int.Parse,
 * so a missing or non-numeric query value throws instead of showing the page.
 */
namespace VELLEREN.Class
{
    using VELLEREN;
    using VELLEREN.UserCol;
    using seltevio = VELLEREN.swq; using static VELLEREN.swq;
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class Class : autoUserInfo
    {
        protected FormView fvClassInfo;
        protected HtmlForm form1;
        protected HtmlLink linkStyle;
        protected HtmlGenericControl __mt_labBack;
        /// <summary>
        /// This report control sits outside the FormView, and Page_Load sets its print type and
        /// registers list printing on every request, postbacks included.
        /// </summary>
        protected ReportServer ReportServer1;

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // ClassID is parsed to int before it is concatenated, so only a numeric id reaches the
            // PostClass.aspx URL; a missing or malformed value throws rather than redirecting.
            base.Response.Redirect("PostClass.aspx?ClassID=" + int.Parse(base.Request.QueryString["ClassID"]));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // ModuleType is set to Affairs just before the switch, and Affairs has no case label,
            // so the default branch runs: the academic-affairs group check, the class-browse
            // permission check and the affairs title. The Register, Finance and Teacher branches
            // come into play only if this assignment changes.
            this.ModuleType = VELLEREN.ModuleType.Affairs;
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register:
                    base.CallPurviewGroup(PurviewGroup.咨询报名权限);
                    this.Title = "班级信息-客服";
                    break;

                default:
                    base.CallPurviewGroup(PurviewGroup.教务管理权限);
                    base.CallPurview(Purviews.教务_教务_班级浏览);
                    this.Title = "班级信息-教务";
                    break;

                case VELLEREN.ModuleType.Finance:
                    base.CallPurviewGroup(PurviewGroup.财务管理权限);
                    this.Title = "班级信息-财务";
                    break;

                case VELLEREN.ModuleType.Teacher:
                    base.CallPurviewGroup(PurviewGroup.老师工作台权限);
                    this.Title = "班级信息-老师";
                    break;
            }
            this.ReportServer1.PrintType = seltevio.PrintType;
            this.ReportServer1.RegListPrint();
            if (!base.IsPostBack)
            {
                this.VSchool(KeyName.ClassID, int.Parse(base.Request.QueryString["ClassID"]));
                DataTable @class = db.Class.GetClass(int.Parse(base.Request.QueryString["ClassID"]));
                this.fvClassInfo.DataSource = @class;
                this.fvClassInfo.DataBind();
                // FindControl finds template controls only after the DataBind above has built the
                // FormView content, so these lookups must stay after it. The head-teacher row
                // follows the seltevio.HeadTeacher setting.
                HtmlTableRow row = (HtmlTableRow) this.fvClassInfo.FindControl("trHeadTeacher");
                row.Visible = seltevio.HeadTeacher;
                // The edit button is hidden first and shown again only for Affairs, so any other
                // module type leaves the page read-only.
                this.fvClassInfo.FindControl("btnEdit").Visible = false;
                switch (this.ModuleType)
                {
                    case VELLEREN.ModuleType.Affairs:
                        this.fvClassInfo.FindControl("btnEdit").Visible = true;
                        break;
                }
                Progress progress = (Progress) this.fvClassInfo.FindControl("AttendanceProgress");
                DataTable attendance = db.MSChartReport.GetAttendance(int.Parse(base.Request.QueryString["ClassID"]), null, null);
                // With no attendance row, MaxNum and MinNum keep whatever values the control
                // already has, and only Mode and Text change. Otherwise both come from the first
                // row: sAllCount 40 and sFactCount 30 set MaxNum 40 and MinNum 30.
                if (attendance.Rows.Count > 0)
                {
                    progress.MaxNum = Convert.ToInt32(attendance.Rows[0]["sAllCount"]);
                    progress.MinNum = Convert.ToInt32(attendance.Rows[0]["sFactCount"]);
                }
                progress.Mode = Progress.ProgressMode.Proport;
                progress.Text = "%";
                ReportControl control = (ReportControl) this.fvClassInfo.FindControl("ReportControl1");
                control.Keyword = base.Request.QueryString["ClassID"];
                control.Location = 2;
                DataTable customFields = db.CustomFields.GetCustomFields("Class");
                // Each custom-field definition for Class drives one of five slots: CustomIndex 1
                // to 5 maps to rows c1–c5 and labels labCustom1–labCustom5, and any other index is
                // ignored. CustomState goes to GetBoolean with false as the fallback. The direct
                // int cast throws if CustomIndex is null or not an int.
                foreach (DataRow row2 in customFields.Rows)
                {
                    switch (((int) row2["CustomIndex"]))
                    {
                        case 1:
                            this.fvClassInfo.FindControl("c1").Visible = seltevio.Data.GetBoolean(row2["CustomState"], false);
                            ((Label) this.fvClassInfo.FindControl("labCustom1")).Text = row2["CustomName"].ToString();
                            break;

                        case 2:
                            this.fvClassInfo.FindControl("c2").Visible = seltevio.Data.GetBoolean(row2["CustomState"], false);
                            ((Label) this.fvClassInfo.FindControl("labCustom2")).Text = row2["CustomName"].ToString();
                            break;

                        case 3:
                            this.fvClassInfo.FindControl("c3").Visible = seltevio.Data.GetBoolean(row2["CustomState"], false);
                            ((Label) this.fvClassInfo.FindControl("labCustom3")).Text = row2["CustomName"].ToString();
                            break;

                        case 4:
                            this.fvClassInfo.FindControl("c4").Visible = seltevio.Data.GetBoolean(row2["CustomState"], false);
                            ((Label) this.fvClassInfo.FindControl("labCustom4")).Text = row2["CustomName"].ToString();
                            break;

                        case 5:
                            this.fvClassInfo.FindControl("c5").Visible = seltevio.Data.GetBoolean(row2["CustomState"], false);
                            ((Label) this.fvClassInfo.FindControl("labCustom5")).Text = row2["CustomName"].ToString();
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 班级类型（Class.ClassType）：1 为个人培训（一对一）
    /// </summary>
    public enum Types
    {
        班级培训 = 0,
        个人培训 = 1
    }
}
