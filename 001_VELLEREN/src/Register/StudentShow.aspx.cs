/*
 * Shows one student's details in a form view for the module named in the request, after a
 * module-specific purview group check. Binding loads the student, checks the purview for the
 * student's school and decides whether the edit button shows. It then sets up the report control
 * and custom field labels, and finally shows or hides form rows according to the field states of
 * the student's role. The page also redirects to the edit page and reads contact data for the
 * unbind action.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;
using swq = VELLEREN.swq;
using db = VELLEREN.db;

namespace VELLEREN.Register 
{
    public class StudentShow : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView fvStudent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the Advanced version with RewriteStudentForm enabled calls toRewritePage; every
            // other version goes on to the normal display.
            VersionType v = swq.VersionType;
            switch (v)
            {
                case VersionType.Orb:
                    break;
                case VersionType.Standard:
                    break;
                case VersionType.Advanced:
                    if (swq.RewriteStudentForm)
                        toRewritePage();
                    break;
                case VersionType.Extended:
                    break;
                default:
                    break;
            }
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    this.Title = "学员基本信息-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    this.Title = "学员基本信息-财务";
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    this.Title = "学员基本信息-老师";
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    break;
            }

            // PrintType is set before RegListPrint so the registration uses the configured print
            // type.
            ReportServer1.PrintType = swq.PrintType;
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // Rows[0] assumes the student exists: an unknown StudentID leaves the table empty and
            // the index throws. A non-numeric StudentID makes int.Parse throw first.
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            CallPurview(0, (int)dt.Rows[0]["SchoolID"], null);
            fvStudent.DataSource = dt;
            fvStudent.DataBind();
            // Only the Register module decides the edit button per record. Affairs checks its
            // purview group again and leaves the button as bound, and other modules hide it.
            switch (this.ModuleType)
            {
                case ModuleType.Register:
                    fvStudent.FindControl("btnEdit").Visible = IsPurview((int)dt.Rows[0]["UserID"], (int)dt.Rows[0]["SchoolID"], (DateTime)dt.Rows[0]["InsertTime"]);
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                default:
                    fvStudent.FindControl("btnEdit").Visible = false;
                    break;
            }
            // The report control lives inside the form view template, so it can be found only
            // after DataBind.
            ReportControl ReportControl1 = (ReportControl)fvStudent.FindControl("ReportControl1");
            ReportControl1.Keyword = Request.QueryString["StudentID"];
            ReportControl1.Location = 1;
            DataTable customFeilds = db.CustomFields.GetCustomFields("Student");
            // Each custom field row selects slot c1 to c5 by CustomIndex, and other indexes are
            // ignored. The Visible values set here are replaced by the role checks at the end of
            // Bind, so from this loop only the label text remains.
            foreach (DataRow row in customFeilds.Rows)
            {
                switch ((int)row["CustomIndex"])
                {
                    case 1:
                        fvStudent.FindControl("c1").Visible = swq.Data.GetBoolean(row["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom1")).Text = row["CustomName"].ToString();
                        break;
                    case 2:
                        fvStudent.FindControl("c2").Visible = swq.Data.GetBoolean(row["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom2")).Text = row["CustomName"].ToString();
                        break;
                    case 3:
                        fvStudent.FindControl("c3").Visible = swq.Data.GetBoolean(row["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom3")).Text = row["CustomName"].ToString();
                        break;
                    case 4:
                        fvStudent.FindControl("c4").Visible = swq.Data.GetBoolean(row["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom4")).Text = row["CustomName"].ToString();
                        break;
                    case 5:
                        fvStudent.FindControl("c5").Visible = swq.Data.GetBoolean(row["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom5")).Text = row["CustomName"].ToString();
                        break;
                }
            }
            DataTable stuRole = db.StuRole.GetStuRole((int)dt.Rows[0]["StudentType"]);
            // FieldStates lists the IDs of the fields to show; when it is empty, the
            // default-constructed StringID is used instead.
            string fs = stuRole.Rows[0]["FieldStates"].ToString();
            StringID id = new StringID();
            if (!string.IsNullOrEmpty(fs))
            {
                id = new StringID(fs);
            }
            // Rows tr_0 to tr_57 are checked. A missing row control is skipped, and each row that
            // is found shows only if its number is in the list.
            for (int i = 0; i < 58; i++)
            {
                if (!(fvStudent.FindControl("tr_" + i) == null)) fvStudent.FindControl("tr_" + i).Visible = id.Items.Contains(i);
            }
            // IDs 101 to 105 control custom slots c1 to c5, so a role listing 101 and 103 shows
            // only c1 and c3.
            fvStudent.FindControl("c1").Visible = id.Items.Contains(101);
            fvStudent.FindControl("c2").Visible = id.Items.Contains(102);
            fvStudent.FindControl("c3").Visible = id.Items.Contains(103);
            fvStudent.FindControl("c4").Visible = id.Items.Contains(104);
            fvStudent.FindControl("c5").Visible = id.Items.Contains(105);
        }
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // StudentID is parsed before it goes into the URL, so only an integer is passed on,
            // and the module travels as its number.
            Response.Redirect("PostStudent.aspx?StudentID=" + int.Parse(Request.QueryString["StudentID"]) + "&module=" + (int)ModuleType + "&geturl=" + swq.Web.PathAndQuery());
        }
        protected void btnBindWX_Click(object sender, EventArgs e)
        {
        }
        protected void btnUnBindWX_Click(object sender, EventArgs e)
        {
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            string tel = dt.Rows[0]["Phone"].ToString();
            tel = swq.Tools.GetPhone(tel.Trim());
            int stuID = int.Parse(Request.QueryString["StudentID"]);
            string stuName = dt.Rows[0]["StudentName"].ToString();
            if (tel.Length > 0)
            {
            }
        }
    }
}
