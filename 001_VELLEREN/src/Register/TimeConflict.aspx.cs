/*
 * Lists a student's lesson time conflicts, using the StudentID, ClassID and Selects query values,
 * and marks neighbouring rows whose dates overlap in red. Bind switches between the no-conflict
 * and conflict panels. RowDataBound compares each row with the one bound just before it, through
 * three fields that carry state between row events.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using VELLEREN;
namespace VELLEREN.Register
{
public class TimeConflict : autoUserInfo
{
    protected HtmlHead Head1;
    protected HtmlLink linkStyle;
    protected HtmlForm form1;
    protected HtmlGenericControl yesc;
    protected HtmlGenericControl noc;
    protected GridView GridView1;
    protected Literal litPagerButton;

    /// <summary>
    /// These fields start at MinValue and null so the first row cannot match.
    /// </summary>
    DateTime laststartdate = DateTime.MinValue;
    DateTime lastenddate = DateTime.MinValue;
    GridViewRow lastrow = null;
    protected void Page_Load(object sender, EventArgs e)
    {
        CallPurviewGroup(PurviewGroup.咨询报名权限);
        if (!IsPostBack)
        {
            Bind();
        }
    }

    /// <summary>
    /// 显示该学员的上课时间冲突明细
    /// </summary>
    private void Bind()
    {
     
     DataTable dt   = db.LessonTime.Conflict(int.Parse(Request.QueryString["StudentID"]),swq.Tools.GetInt(Request.QueryString["ClassID"]),Request.QueryString["Selects"],false);
     if (dt.Rows.Count == 0)
     {
         noc.Visible = true;
         yesc.Visible = false;
     }
     else
     {
         noc.Visible = false;
         yesc.Visible = true; 
         GridView1.DataSource = dt;
         GridView1.DataBind();
     }
     
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView drv=(DataRowView)e.Row.DataItem;
            DateTime startdate = (DateTime)drv["StartDate"];
            DateTime enddate = (DateTime)drv["EndDate"];
            // A row counts as overlapping the previous one when its start falls in [last start,
            // last end) or its end in (last start, last end]. Example: 9:00–10:00 after 9:30–10:30
            // matches on its end.
            if ((startdate >= laststartdate
                && startdate < lastenddate)
                || (enddate > laststartdate
                && enddate <= lastenddate)
                )
            {
                HtmlContainerControl span = (HtmlContainerControl)e.Row.FindControl("spanDate");
                span.Attributes.Add("style", "font-weight:bold;color:red");
                span.Attributes.Add("title", "时间冲突");

                // The earlier row of a matching pair is marked as well; lastrow is null only
                // before the first data row.
                if (lastrow != null)
                {
                    span = (HtmlContainerControl)lastrow.FindControl("spanDate");
                    span.Attributes.Add("style", "font-weight:bold;color:red");
                    span.Attributes.Add("title", "时间冲突");
                }
            }
            // Every data row becomes the reference for the next, whether or not it matched.
            laststartdate = startdate;
            lastenddate = enddate;
            lastrow = e.Row;
        }
    }
}
}
