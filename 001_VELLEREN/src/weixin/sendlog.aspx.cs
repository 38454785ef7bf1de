/*
 * Lists rows of the wx_SendLog table, highest LogID first, 20 per page. The rows can be filtered
 * by result, user, message type and an inclusive date range. Page_Load checks an administrator or
 * user permission depending on whether the "type" query value is present. It then wires the date
 * boxes to a calendar script. On the first load only, it fills the drop-downs, restores every
 * filter from the query string and calls Bind. btnSelect_Click writes the current filters back
 * into URL parameters, so each search arrives as a fresh non-postback load.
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
    public class sendlog : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlUser;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected DropDownList ddlMsgType;
        protected DropDownList ddlResult;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected Button btnSelect;
        protected GridView GridView1;
        protected Literal litPagerButton;

        #region 权限判断 根据当前用户角色获取权限
        protected void Page_Load(object sender, EventArgs e)
        {

            // True for the administrator view, where the user drop-down stays selectable.
            bool isMei = false;
            if (string.IsNullOrEmpty(Request.QueryString["type"]))
            {
                isMei = true;
                CallPurviewGroup(PurviewGroup.媒体管理权限);

                bool p_媒体_媒体管理员_查看微信发送日志 = IsPurview(Purviews.媒体_媒体管理员_查看微信发送日志);
                if (!p_媒体_媒体管理员_查看微信发送日志) { Message.Show(ErrorCode.权限不足); }

                Title = "发送微信消息日志-媒体管理员";
            }
            else
            {
                isMei = false;
                CallPurviewGroup(PurviewGroup.媒体管理权限);

                bool p_媒体_媒体用户_查看微信发送日志 = IsPurview(Purviews.媒体_媒体用户_查看微信发送日志);
                if (!p_媒体_媒体用户_查看微信发送日志) { Message.Show(ErrorCode.权限不足); }


                Title = "发送微信消息日志-媒体用户";
            }
            #endregion

            // The calendar script and the onfocus handlers are set on every request, before the
            // IsPostBack check.
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                DataTable tb = swq.Cache.FillSchoolUsers(this.UserInfo, "","系统");
                DataRow dr = tb.NewRow();

                // Column 0 holds the user ID and TrueName the display text. -1 is the value bind
                // treats as "no user filter".
                dr[0] = -1;
                dr["TrueName"] = "全部";
                tb.Rows.InsertAt(dr, 0);
                ddlUser.DataSource = tb;
                ddlUser.DataBind();

                //------微信--------
                DataTable tempDT = swq.Cache.Fill(swq.Cache.GetWXRemind(), "LockState = 1" , " ");
                ddlMsgType.DataSource = tempDT;
                ddlMsgType.DataTextField = "RemindName";
                ddlMsgType.DataValueField = "RemindID";
                ddlMsgType.DataBind();

                if (!isMei)
                {
                    swq.Web.Selected(ddlUser, this.UserInfo.UserID.ToString());
                    ddlUser.Enabled = false;
                }
                else
                {
                    // The administrator view starts on the "全部" row, meaning no user filter.
                    ddlUser.SelectedValue = "-1";
                }
                if (ddlSchool.Enabled) { swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]); }
                if (ddlUser.Enabled) { swq.Web.Selected(ddlUser, Request.QueryString["UserID"]); }
                // Message type and result are restored from the URL whether or not their lists are
                // enabled.
                swq.Web.Selected(ddlMsgType, Request.QueryString["MsgType"]);
                swq.Web.Selected(ddlResult, Request.QueryString["Result"]);
                // A date box is filled only when its parameter is present, so a missing one keeps
                // its current text.
                if (Request.QueryString["StartDate"] != null) { tbxStartDate.Text = Request.QueryString["StartDate"]; }
                if (Request.QueryString["EndDate"] != null) { tbxEndDate.Text = Request.QueryString["EndDate"]; }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20; record.AllShow = false;
            // Each selected value is read with int.Parse, so every item value in these three lists
            // must be an integer string; anything else throws.
            GridView1.DataSource = bind(record, int.Parse(ddlResult.SelectedValue), int.Parse(ddlUser.SelectedValue), int.Parse(ddlMsgType.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int Result, int UserID, int MsgType)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                string sql = null;
                // A Result of 1 adds no condition; any other value becomes an equality filter. For
                // example, 0 adds "wx_SendLog.Result = @Result".
                if (Result != 1)
                {
                    sql += Data.And(sql) + " wx_SendLog.Result = @Result";
                    cmd.Parameters.Add("@Result", OleDbType.Integer).Value = Result;
                }
                if (UserID > -1)
                {
                    sql += Data.And(sql) + " wx_SendLog.UserID = @UserID";
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }
                // A MsgType of 0 or less leaves message types unfiltered.
                if (MsgType > 0)
                {
                    sql += Data.And(sql) + " wx_SendLog.MsgType = @MsgType";
                    cmd.Parameters.Add("@MsgType", OleDbType.Integer).Value = MsgType;
                }

                // The range is applied only when both dates are filled; one date alone filters
                // nothing.
                if (!string.IsNullOrEmpty(tbxStartDate.Text) && !string.IsNullOrEmpty(tbxEndDate.Text))
                {
                    sql += Data.And(sql) + " wx_SendLog.DateAndTime >= @StartDate and wx_SendLog.DateAndTime <= @EndDate";
                    cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = tbxStartDate.Text;
                    // Appending " 23:59:59" makes the end day inclusive, so a log written late on
                    // the end date still matches. Both values are passed as text to DBTimeStamp
                    // parameters.
                    cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = tbxEndDate.Text + " 23:59:59";
                }

                string sort = "LogID desc";
                sql = "Select * from wx_SendLog " + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + " order by " + sort;
                cmd.CommandText = sql;
                // accRecord pages the query using the record's settings while the connection is
                // still open.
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
            // All filters, including the raw date texts, are written to the URL, which Page_Load
            // reads back on the next load.
            param.Add("MsgType",ddlMsgType.SelectedValue);
            param.Add("Result",ddlResult.SelectedValue);
            param.Add("StartDate", tbxStartDate.Text);
            param.Add("EndDate", tbxEndDate.Text);
            param.Add("module", Request.QueryString["module"]);
            param.Add("type", Request.QueryString["type"]);
            param.Go();
        }
    }
}
