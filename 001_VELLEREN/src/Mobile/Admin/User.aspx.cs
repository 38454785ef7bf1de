/*
 * Lists users twenty to a page, with optional filters on user name, true name and school.
 * btnFound_Click writes the filters into the URL and reloads, so the name filters used by Bind
 * come from the query string, not from posted text. btnAdd_Click sends the typed values to
 * PostUser.aspx, which uses them to prefill a new user. Deletion protects user 1 and clears that
 * user's caches.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using static VELLEREN.swq;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Admin
{
    public partial class User : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_用户管理);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                // The school from the URL is applied only when the dropdown is enabled.
                if (ddlSchool.Enabled && !string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                Bind();
            }
        }

        //绑定
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;
            // The school comes from the dropdown rather than straight from the URL, so it follows
            // the selection made above. Only a positive result from GetInt filters by school.
            repBlock.DataSource = bind(record, Request.QueryString["UserName"], Request.QueryString["TrueName"], swq.Tools.GetInt(ddlSchool.SelectedValue));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, string userName, string trueName, int SchoolID)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand objCommand = new System.Data.OleDb.OleDbCommand();
                objCommand.Connection = conn;
                // where starts as null. Each condition is appended after whatever swq.Data.And
                // returns for the text so far, and the WHERE keyword is added only when at least
                // one condition was set.
                string where = null;
                if (!string.IsNullOrEmpty(userName))
                {
                    where = where + swq.Data.And(where) + "Users.UserName like @UserName";
                    // OleDb binds parameters by position, so they are added in the same order as
                    // their placeholders. Example: userName "li" binds "%li%", which matches any
                    // name containing it.
                    objCommand.Parameters.Add("@UserName", System.Data.OleDb.OleDbType.VarChar).Value = "%" + userName + "%";
                }
                if (!string.IsNullOrEmpty(trueName))
                {
                    where = where + swq.Data.And(where) + "Users.TrueName like @TrueName";
                    objCommand.Parameters.Add("@TrueName", System.Data.OleDb.OleDbType.VarChar).Value = "%" + trueName + "%";
                }
                if (SchoolID > 0)
                {
                    where = where + swq.Data.And(where) + "Users.SchoolID = @SchoolID";
                    objCommand.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer).Value = SchoolID;
                }
                // Locked users are hidden unless LockedVisible is set; this clause uses no
                // parameter.
                if (!swq.LockedVisible)
                {
                    where = where + swq.Data.And(where) + "Users.LockState = 1";
                }

                objCommand.CommandText = "Select Users.* from Users " + (where == null ? "" : " where " + where) + " order by UserID desc";
                DataTable dt = Pager.accRecord(objCommand, record);
                return dt;
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // User 1 is never deleted; a message is shown instead.
            if (id == 1)
            {
                Message.Show(Rs.Messages.保留禁删, true);
            }
            else
            {
                if (db.Users.DeleteUserTran(id))
                {
                    // After a delete, the user list cache and that user's permission cache are
                    // dropped before the list is rebound and the event is logged.
                    swq.Cache.RemoveCache("caUsers");
                    swq.Cache.RemoveUserPurviewCache(id);
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Values are URL-encoded so names with spaces or symbols reach PostUser intact.
            Response.Redirect(string.Format("PostUser.aspx?UserName={0}&TrueName={1}&SchoolID={2}",
                Server.UrlEncode(tbxUserName.Text),
                Server.UrlEncode(tbxTrueName.Text),
                ddlSchool.SelectedValue));
        }

        protected void btnFound_Click(object sender, EventArgs e)
        {
            UrlParameters p = new UrlParameters();
            p.Add("UserName", tbxUserName.Text);
            p.Add("TrueName", tbxTrueName.Text);
            if (ddlSchool.SelectedItem != null)
            {
                p.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            p.Go();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // On hover the row's current CSS class is kept in a page-wide script variable, and
                // mouse-out puts it back.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
    }
}
