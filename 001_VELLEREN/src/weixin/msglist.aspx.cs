/*
 * Lists rows of the wx_msgs table, newest DateAndTime first, 20 per page, filtered by the campus
 * and user drop-downs. Page_Load picks the permission to check from whether the "type" query value
 * is present. Without it, the page is the administrator view, where any user can be chosen. With
 * it, the page is the user view, with the user list fixed to the current user. Filters travel in
 * the query string: btnSelect_Click packs them into URL parameters, and the first non-postback
 * load restores them before Bind queries through bind.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN;
using static VELLEREN.swq;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.weixin
{
    public class msglist : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlUser;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected Button btnSelect;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        #region 权限判断 根据当前用户角色获取权限
        protected void Page_Load(object sender, EventArgs e)
        {

            // True for the administrator view. It decides later whether the user drop-down stays
            // selectable.
            bool isMei = false;
            // A missing or empty "type" value selects the administrator view; any non-empty value
            // selects the user view.
            if (string.IsNullOrEmpty(Request.QueryString["type"]))
            {
                isMei = true;
                CallPurviewGroup(PurviewGroup.媒体管理权限);

                bool p_媒体_媒体管理员_查看微信发送回馈 = IsPurview(Purviews.媒体_媒体管理员_查看微信发送回馈);
                if (!p_媒体_媒体管理员_查看微信发送回馈) { Message.Show(ErrorCode.权限不足); }

                Title = "微信消息列表-微信管理员";
            }
            else
            {
                isMei = false;
                CallPurviewGroup(PurviewGroup.媒体管理权限);

                bool p_媒体_媒体用户_查看微信发送回馈 = IsPurview(Purviews.媒体_媒体用户_查看微信发送回馈);
                if (!p_媒体_媒体用户_查看微信发送回馈) { Message.Show(ErrorCode.权限不足); }


                Title = "微信消息列表-微信用户";
            }
            #endregion

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                DataTable tb = swq.Cache.FillSchoolUsers(this.UserInfo, "","系统");
                DataRow dr = tb.NewRow();

                // The "all" row gets -1 in column 0. bind adds a user condition only for values
                // above -1, so this row means no user filter.
                dr[0] = -1;
                dr["TrueName"] = "全部";
                // Inserting at index 0 puts "全部" first in the list.
                tb.Rows.InsertAt(dr, 0);
                ddlUser.DataSource = tb;
                ddlUser.DataBind();

                if (!isMei)
                {
                    swq.Web.Selected(ddlUser, this.UserInfo.UserID.ToString());
                    ddlUser.Enabled = false;
                }
                else
                {
                    // An administrator whose SchoolID is 0 gets the "全部" entry selected
                    // explicitly.
                    if (this.UserInfo.SchoolID == 0)
                    {
                        ddlUser.SelectedIndex = 0;
                    }
                }
                // Query-string values are applied only to enabled lists, so a locked selection
                // cannot be replaced from the URL.
                if (ddlSchool.Enabled) { swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]); }
                if (ddlUser.Enabled) { swq.Web.Selected(ddlUser, Request.QueryString["UserID"]); }

                // Data is bound only on the first load. The search button reloads the page with
                // new query values instead of rebinding on postback.
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // The same record object is filled by Pager.accRecord and then read by
            // Pager.PagerButton to draw the page links.
            record.PageSize = 20; record.AllShow = true;
            GridView1.DataSource = bind(record, swq.Tools.GetInt(ddlSchool.SelectedValue), swq.Tools.GetInt(ddlUser.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int SchoolID, int UserID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // String += treats null as empty, so the first condition can be appended to a null
                // sql.
                string sql = null;
                // 0 (所有校区) means all campuses, so only a campus ID filters the list.
                if (SchoolID > 0)
                {
                    sql += Data.And(sql) + " wx_msgs.SchoolID = @SchoolID";
                    // OleDb binds parameters by position, so each Add must follow the same order
                    // as its placeholder in the text.
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                // For example, UserID 15 adds "wx_msgs.UserID = @UserID", while the -1 "all" row
                // adds nothing.
                if (UserID > -1)
                {
                    sql += Data.And(sql) + " wx_msgs.UserID = @UserID";
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }
                string sort = "wx_msgs.DateAndTime desc";
                // "where" is added only if some condition was built. For SchoolID 3 and UserID -1
                // this gives Select * from wx_msgs where wx_msgs.SchoolID = @SchoolID order by
                // wx_msgs.DateAndTime desc.
                sql = "Select * from wx_msgs " + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + " order by " + sort;
                cmd.CommandText = sql;
                // accRecord runs while the connection is open. The connection is disposed when the
                // using block ends, after the DataTable is returned.
                DataTable dt = Pager.accRecord(cmd,record);
                return dt;
            }
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters param = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                param.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            if (ddlUser.SelectedItem != null)
            {
                param.Add("UserID", ddlUser.SelectedItem.Value);
            }
            // "module" and "type" are passed through so the reloaded page keeps the same view and
            // permission path.
            param.Add("module", Request.QueryString["module"]);
            param.Add("type", Request.QueryString["type"]);
            param.Go();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e) { }
    }
}
