/*
 * Moves a set of potential records to another user, optionally together with that user's school.
 * The ids arrive as a posted PotentialID form field and are kept in view state for the confirming
 * postback. btnPost checks both inputs, calls db.Potential.Potential_Move, and shows and logs how
 * many rows moved.
 */
using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Consultant
{
    public partial class Move : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问_潜在信息赠与);
            // Only a request that carries the field overwrites the stored ids; other postbacks
            // keep the earlier value.
            if (Request.Form["PotentialID"] != null) this.ViewState["pid"] = Request.Form["PotentialID"];
            ddlSchoolChange.Enabled = false;

            if (!IsPostBack)
            {
                // The current user is filtered out of the target list, and the first remaining
                // user is preselected.
                DataTable dt = swq.Cache.Fill(swq.Cache.FillSchoolUsers(UserInfo, "", null), "UserID <> " + UserInfo.UserID, "");
                ddlUser.DataSource = dt;
                ddlUser.Enabled = true;
                if (dt.Rows.Count > 0)
                {
                    ddlUser.SelectedValue = dt.Rows[0]["UserID"].ToString();
                }
                ddlUser.DataBind();
            }
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if (!(int.Parse(this.ddlUser.SelectedValue) > 0))
                return;

            if (this.ViewState["pid"] == null || string.IsNullOrEmpty(this.ViewState["pid"].ToString()))
                return;

            DataRow drUser = db.Users.GetUser(int.Parse(ddlUser.SelectedValue)).Rows[0];
            int num = 0;

            // A value of "0" moves ownership only. Any other value also passes the target user's
            // school name and id, plus the current user's id.
            if (this.ddlSchoolChange.SelectedValue == "0")
                num = db.Potential.Potential_Move(this.ViewState["pid"].ToString(), ddlUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue));
            else
                num = db.Potential.Potential_Move(this.ViewState["pid"].ToString(), ddlUser.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), (string)drUser["SchoolName"], (int)drUser["SchoolID"], UserInfo.UserID);

            this.labMsg.Text = string.Format("成功转移{0}条数据！", num);
            swq.Web.InsertSysLog(string.Format("{0}将{1}条潜在学员信息转移给了{2}。", UserInfo.TrueName, num, ddlUser.SelectedItem.Text), UserEvent.Update);

        }
    }
}
