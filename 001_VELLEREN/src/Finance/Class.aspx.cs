/*
 * Shows one class record, chosen by the ClassID query value, in a read-only form view, and adjusts
 * that view on the first load. After the bind, swq.HeadTeacher decides whether the head-teacher
 * row shows. The Class custom-field definitions then label up to five custom rows and show or hide
 * them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using static VELLEREN.swq;
using static VELLEREN.db;
using System.Data.SqlClient;

namespace VELLEREN.Finance
{
    public partial class Class : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs before any data is read, so the group check applies to every request,
            // postbacks included.
            CallPurviewGroup(PurviewGroup.财务管理权限);

            if (!IsPostBack)
            {
                // ClassID must be present and numeric, because int.Parse throws on anything else.
                DataTable dt = db.Class.GetClass((int.Parse(Request.QueryString["ClassID"])));
                fvClassInfo.DataSource = dt;
                fvClassInfo.DataBind();

                // FindControl only finds template controls after DataBind has created them, so
                // this lookup must stay after the bind.
                HtmlTableRow tr = (HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
                tr.Visible = swq.HeadTeacher;

                DataTable dt2 = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in dt2.Rows)
                {
                    // CustomIndex picks one of the five fixed slots, c1 to c5. Rows with any other
                    // index are ignored, and those slots keep their markup visibility. CustomState
                    // is read through GetBoolean with false passed as the default.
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
