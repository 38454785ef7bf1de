/*
 * Shows one student record to consultants and adapts the form to the configured custom fields.
 * After the version check and the permission call, the student row for the StudentID query value
 * is bound to fvStudent. The report control inside the bound template then gets its keyword. Last,
 * each custom field row toggles and labels one of five fixed placeholders.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.UserCol;
using seltevio = VELLEREN.swq;

namespace VELLEREN.Consultant
{
    public partial class StudentShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the Advanced version can switch to the alternate student page, and only when
            // RewriteStudentForm is set; every other version falls through to the normal display.
            switch (seltevio.VersionType)
            {
                case VersionType.Advanced:
                    if (seltevio.RewriteStudentForm) toRewritePage();
                    break;
            }
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            seltevio.Web.CallFromPage("studentlist.aspx");

            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            fvStudent.DataSource = dt;
            fvStudent.DataBind();

            // FindControl can only find ReportControl1 after DataBind has created the template's
            // controls, so this must stay below the bind.
            ReportControl rc = ((ReportControl)fvStudent.FindControl("ReportControl1"));
            rc.Keyword = Request.QueryString["StudentID"];
            rc.Location = 1;


            DataTable dtCustom = db.CustomFields.GetCustomFields("Student");
            foreach (DataRow r in dtCustom.Rows)
            {
                // CustomIndex picks the placeholder: index 3, for example, drives c3 and
                // labCustom3, and indexes outside 1 to 5 are ignored. CustomState is read with
                // false as the fallback, so the field stays hidden unless it reads as true.
                switch ((int)r["CustomIndex"])
                {
                    case 1:
                        fvStudent.FindControl("c1").Visible = seltevio.Data.GetBoolean(r["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom1")).Text = r["CustomName"].ToString();
                        break;
                    case 2:
                        fvStudent.FindControl("c2").Visible = seltevio.Data.GetBoolean(r["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom2")).Text = r["CustomName"].ToString();
                        break;
                    case 3:
                        fvStudent.FindControl("c3").Visible = seltevio.Data.GetBoolean(r["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom3")).Text = r["CustomName"].ToString();
                        break;
                    case 4:
                        fvStudent.FindControl("c4").Visible = seltevio.Data.GetBoolean(r["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom4")).Text = r["CustomName"].ToString();
                        break;
                    case 5:
                        fvStudent.FindControl("c5").Visible = seltevio.Data.GetBoolean(r["CustomState"], false);
                        ((Label)fvStudent.FindControl("labCustom5")).Text = r["CustomName"].ToString();
                        break;
                }
            }


        }
    }
}
