/*
 * Lists class enrolments either for a bill item or for a student, and can preselect one enrolment
 * row given by StuClassID in the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;

namespace VELLEREN.Consultant
{
    public partial class StuClass : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            JScript.regWin();

            if (!IsPostBack)
            {
                Bind();

                // Only the rows on the current grid page are searched. The grid is rebound after
                // SelectedIndex is set so the selected style is applied.
                if (Request.QueryString["StuClassID"] != null)
                {
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(GridView1.DataKeys[i].Value) == swq.Tools.GetInt(Request.QueryString["StuClassID"]))
                        {
                            GridView1.SelectedIndex = i;
                            GridView1.DataBind();
                            break;
                        }
                    }
                }
            }
        }

        private void Bind()
        {
            // BillItemID takes precedence over StudentID. Without it, StudentID must be an integer
            // in the URL, or int.Parse throws.
            if (!string.IsNullOrEmpty(Request.QueryString["BillItemID"]))
            {
                GridView1.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["BillItemID"]), KeyName.BillItemID);
            }
            else
            {
                GridView1.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StudentID"]), KeyName.StudentID);
            }
            GridView1.DataBind();
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
    }
}
