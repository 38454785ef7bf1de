/*
 * Shows one class's details in a FormView for the PurviewGroup.咨询报名权限 group, and only on the first
 * load. It binds the row for the ClassID query value and sets the head-teacher row from
 * swq.HeadTeacher. It then applies the "Class" custom field definitions: each one shows or hides
 * its row c1 to c5 and names its label labCustom1 to labCustom5.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN.Mobile;

namespace VELLEREN.Mobile.Register
{
    public partial class Class : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            if (!IsPostBack)
            {
                // int.Parse throws if ClassID is missing or not a number, so the page needs a
                // numeric ClassID in the query string.
                DataTable tab = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                fvClassInfo.DataSource = tab;
                fvClassInfo.DataBind();

                // FindControl can only reach template controls after DataBind has created them,
                // which is why these lookups come after the bind.
                HtmlTableRow trHeadTeacher = (HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
                trHeadTeacher.Visible = swq.HeadTeacher;

                DataTable tabCustomFields = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in tabCustomFields.Rows)
                {
                    // A CustomIndex outside 1 to 5 matches no case and is ignored. The visibility
                    // call passes false as the fallback, so a field without a usable CustomState
                    // stays hidden.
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
