/*
 * Lists payment log rows joined to their students, newest first, optionally limited to one school.
 * The school filter lives in the query string: Search redirects with SchoolID, and first load
 * reads it back before binding. Each row's PayState sets a status label, and paid rows are passed
 * to VisualDelButtons.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data;
using System.Web.Configuration;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class StuPaymentLog : autoUserInfo
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_学员充值管理);
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                // The SchoolID from the URL is applied only when the school list is enabled;
                // otherwise the list keeps its bound selection.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            vr.AllShow = true;

            GridView1.DataSource = bind(vr, int.Parse(ddlSchool.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record, int SchoolID)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                // strWhere stays null when SchoolID is 0 or below, and then no extra condition is
                // added to the join. The school ID is sent as a parameter, not as text in the SQL.
                string strWhere = null;
                if (SchoolID > 0)
                {
                    strWhere += swq.Data.And(strWhere) + "Student.SchoolID = @SchoolID";
                    // OleDb binds parameters by position, not by name. Any further conditions must
                    // add their parameters in the same order as their placeholders appear.
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                String strSql =
                     "Select PaymentLog.* From PaymentLog,Student where PaymentLog.StudentID = Student.StudentID "
                    + (string.IsNullOrEmpty(strWhere) ? "" : " and " + strWhere) + " order by PaymentLog.PaymentLogID desc";
                cmd.CommandText = strSql;
                DataTable accRecord = Pager.accRecord(cmd, record);
                return accRecord;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                // The direct cast needs PayState to be a boxed Int32, and any other type throws.
                // Values other than 0 and 1 leave hlkState as the markup set it.
                int PayState = (int)drv["PayState"];

                HyperLink hlkState = ((HyperLink)e.Row.FindControl("hlkState"));
                LinkButton lbnDelete = ((LinkButton)e.Row.FindControl("lbnDelete"));

                switch (PayState)
                {
                    case 1:
                        hlkState.Text = "已支付";
                        hlkState.CssClass = "label label-success";
                        swq.Web.VisualDelButtons(e.Row);
                        break;

                    case 0:
                        hlkState.Text = "未支付";
                        hlkState.CssClass = "label label-warning";
                        break;
                }
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // The redirect carries the school choice in the URL, so a reload or a shared link
            // keeps the same filter.
            UrlParameters Parameters = new UrlParameters();
            Parameters.Add("SchoolID", ddlSchool.SelectedValue);
            Parameters.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key is passed on as text. The grid is rebound and the delete logged without
            // checking the result of the delete.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            db.PaymentLog.DeletePaymentLogTran(ID);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }

    }
}
