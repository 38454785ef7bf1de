/*
 * Shows one leave record: after the permission-group check, it binds fvLeave on every request,
 * postbacks included, to the record whose LeaveID is in the query string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using static VELLEREN.swq.Web;

namespace VELLEREN.Teacher
{
    public partial class LeaveShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.老师工作台权限);

            this.fvLeave.DataSource = db.Leave.GetLeave(int.Parse(Request.QueryString["LeaveID"]));
            this.fvLeave.DataBind();
        }
    }
}
