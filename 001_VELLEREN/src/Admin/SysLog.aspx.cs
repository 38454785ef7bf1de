/*
 * Shows the system log, filtered by log type, user, a date range and a keyword in SourceURL.
 * Filter values travel in the query string. Changing the type or user, or pressing search, hands
 * all five values to UrlParameters.Go, and the first request copies the same five keys back into
 * the controls before Bind runs. Bind builds the where clause from the controls and pages the
 * result 20 rows at a time, highest SysLogID first.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN.Admin
{
    public class SysLog : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected DropDownList ddlType;
        protected DropDownList ddlUser;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected TextBox tbxKey;
        protected Button btnSearch;
        protected Button btnException;
        protected Button btnDelete;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统清理);

            // The calendar script and the onfocus attributes are added on every request, postbacks
            // included, so the date boxes keep their picker.
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            
            if (!IsPostBack)
            {
                swq.Web.Selected(ddlType, Request.QueryString["type"]);
                ddlUser.Enabled = true;
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlUser.DataBind();
                ddlUser.SelectedIndex = -1; // 下面特殊处理
                swq.Web.Selected(ddlUser, Request.QueryString["userid"]);
                tbxStartDate.Text = Request.QueryString["startdate"];
                tbxEndDate.Text = Request.QueryString["enddate"];
                tbxKey.Text = Request.QueryString["key"];

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // innerSql starts null, and each active filter appends swq.Data.And(innerSql)
                // followed by its clause; if no filter applies, it stays null and the query gets
                // no where clause.
                string innerSql = null;
                // Type and user values must parse as int, or int.Parse throws; 0 or less means no
                // filter. With type 2 and user 5, the clauses are SysLogType=2 and then UserID=5.
                if (int.Parse(ddlType.SelectedValue) > 0)
                {
                    innerSql += swq.Data.And(innerSql) + string.Format("SysLogType={0}",
                        int.Parse(ddlType.SelectedValue));
                }
                if (int.Parse(ddlUser.SelectedValue) > 0)
                {
                    innerSql += swq.Data.And(innerSql) + string.Format("UserID={0}",
                        int.Parse(ddlUser.SelectedValue));
                }
                string startDate = tbxStartDate.Text.Trim();
                string endDate = tbxEndDate.Text.Trim();
                // The range applies only when both boxes are filled; the end value gets "
                // 23:59:59" appended so rows from the whole last day match.
                if (!string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate))
                {
                    innerSql += swq.Data.And(innerSql) + " DateAndTime >= @StartDate and DateAndTime <= @EndDate";
                    cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = startDate;
                    cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = endDate + " 23:59:59";
                }
                // The keyword is wrapped in % so any SourceURL containing it matches. OleDb binds
                // parameters by position, so these Add calls must keep the order their names have
                // in the text: dates first, then the keyword.
                if (tbxKey.Text.Trim() != "")
                {
                    innerSql += swq.Data.And(innerSql) + string.Format(@"SourceURL like @SourceURL");
                    cmd.Parameters.Add("@SourceURL", OleDbType.VarChar).Value = "%" + tbxKey.Text.Trim() + "%";
                }

                cmd.CommandText = "Select * from SysLog " + (string.IsNullOrEmpty(innerSql) ? "" : " where " + innerSql) + " order by SysLogID desc";
                DataTable myTable = Pager.accRecord(cmd, record);
                return myTable;
            }
        }

        /// <summary>
        /// Sends the user to the exception log page.
        /// </summary>
        protected void Button3_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("ExceptionLog.aspx");
        }

        protected void Type_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // All five filter values are passed, so changing one filter keeps the others;
            // Page_Load reads the same five keys back.
            UrlParameters up = new UrlParameters();
            up.Add("type", ddlType.SelectedValue);
            up.Add("userid", ddlUser.SelectedValue);
            up.Add("startdate", tbxStartDate.Text);
            up.Add("enddate", tbxEndDate.Text);
            up.Add("key", tbxKey.Text);
            up.Go();
        }


        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // AttendLogID holds the SysLog row key from the grid's DataKeys.
            int AttendLogID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool Bool = db.Sys.DeleteSysLog(AttendLogID);
            if (Bool)
            {
                Bind();
            }
        }

        protected void btnDelete_Click(object sender, System.EventArgs e)
        {
            // Calls the overload without an ID; the grid is rebound only when it returns true.
            bool Bool = db.Sys.DeleteSysLog();
            if (Bool)
            {
                Bind();
            }
        }

        /// <summary>
        /// Identical to Type_SelectedIndexChanged; all three handlers must pass the same keys that
        /// Page_Load reads.
        /// </summary>
        protected void ddlUser_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("type", ddlType.SelectedValue);
            up.Add("userid", ddlUser.SelectedValue);
            up.Add("startdate", tbxStartDate.Text);
            up.Add("enddate", tbxEndDate.Text);
            up.Add("key", tbxKey.Text);
            up.Go();
        }
        /// <summary>
        /// Same five keys again, so the search button and both dropdowns produce the same query
        /// string.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("type", ddlType.SelectedValue);
            up.Add("userid", ddlUser.SelectedValue);
            up.Add("startdate", tbxStartDate.Text);
            up.Add("enddate", tbxEndDate.Text);
            up.Add("key", tbxKey.Text);
            up.Go();
        }
    }
}
