/*
 * Shows one student in a FormView, loaded by the StudentID query value. For the Advanced version
 * with swq.RewriteStudentForm set, toRewritePage is called before binding.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static VELLEREN.swq;

namespace VELLEREN.Tools
{
public class StudentShow : VELLEREN.autoUserInfo
{
    protected HtmlLink linkStyle;
    protected HtmlForm form1;
    protected FormView fvStudent;
    protected HtmlGenericControl __mt_labBack;

    #region 页面加载事件 Page_Load
    protected void Page_Load(object sender, EventArgs e)
    {
        VersionType vt = swq.VersionType;

        switch (vt)
        {
            case VersionType.Advanced:
                // 　高级版本
                if (swq.RewriteStudentForm)
                {
                    toRewritePage();
                }
                break;
            default:
                break;
        }	//END switch

        // int.Parse throws when StudentID is missing or not numeric.
        fvStudent.DataSource = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
        fvStudent.DataBind();


    }
    #endregion
}
}
