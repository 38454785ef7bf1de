/*
 * Lists students whose CreditMoney is above zero, optionally limited to one school and ordered by
 * CreditExpiration from latest to earliest, paged 20 at a time through VirtualRecord and Pager.
 * The school choice travels in the query string: the search button writes it, and the non-postback
 * Page_Load reads it back and binds.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class loan : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_欠费查看);
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                if (ddlSchool.Enabled)
                {
                    // The query's SchoolID is applied only when the list is enabled. Otherwise the
                    // list keeps its bound default.
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();

            record.PageSize = 20;
            record.AllShow = true;

            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int SchoolID)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;

                string filter = null;

                // A SchoolID of 0 or below adds no condition, so every school's students with
                // credit are listed.
                if (SchoolID > 0)
                {
                    filter += swq.Data.And(filter) + "SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // The filter is appended with " and " only when it is non-empty, after the fixed
                // CreditMoney condition.
                cmd.CommandText = "Select * from Student where CreditMoney > 0 " + (string.IsNullOrEmpty(filter) ? "" : " and " + filter) +
                    " order by CreditExpiration desc";
                // The connection is closed when the using block ends, after Pager.accRecord has
                // filled the table.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            urlp.Add("SchoolID", ddlSchool.SelectedValue);
            urlp.Go();
        }
    }
}
