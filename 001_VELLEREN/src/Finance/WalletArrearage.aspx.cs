/*
 * Lists students whose wallet balance is below zero, with the amount owed, filtered by campus and
 * a search key. Page_Load checks finance permissions. On the first request it fills the campus
 * list, restores the filters from the query string and calls Bind, which runs the query through
 * bind and fills the grid and pager. The search button runs no query itself; it passes SchoolID
 * and key to UrlParameters, and Page_Load reads those same names back from the query string.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Finance
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class WalletArrearage : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxStudentID;
        protected Button btnSearch;
        protected GridView GridView1;
        protected Literal litPagerButton;

        /// <summary>
        /// Adds each condition to strWhere and its value to cmd in the same step. A SchoolID of
        /// zero or less, or a null or empty key, adds no condition, and with neither the query
        /// keeps only the balance test.
        /// </summary>
        private DataTable bind(VirtualRecord record, int SchoolID, string key)
        {
            DataTable table;
            using (OleDbConnection connection = new OleDbConnection(db.ConnectionString))
            {
                connection.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = connection;
                string strWhere = null;
                if (SchoolID > 0)
                {
                    strWhere = strWhere + swq.Data.And(strWhere) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (!string.IsNullOrEmpty(key))
                {
                    // The key is matched exactly against sign-in ID, phone, ID card and the
                    // student ID cast to varchar, and as a substring against name and PYSimple, so
                    // key "li" gives the like value "%li%".
                    strWhere = strWhere + swq.Data.And(strWhere) + "(Student.SignInID = @Key or Student.StudentName like @Key2 or Student.PYSimple like @Key2 or Student.Phone = @Key or Student.IDcard = @Key or " + swq.Data.CAST("varchar", "Student.StudentID") + " = @Key)";
                    cmd.Parameters.Add("@key", OleDbType.VarChar).Value = key;
                    cmd.Parameters.Add("@key2", OleDbType.VarChar).Value = "%" + key + "%";
                }
                // Arrearage negates the balance, so a balance of -150 shows as 150 owed; students
                // with the newest DateAndTime come first.
                cmd.CommandText = "Select Student.StudentID,Student.StudentName,Student.Phone,Student.Tel,Student.SchoolID,Student.SchoolName,Student.AvailableMoney,(-Student.AvailableMoney) as Arrearage from Student where Student.AvailableMoney < 0" + (string.IsNullOrEmpty(strWhere) ? "" : " and " + strWhere) + " order by Student.DateAndTime desc";
                table = Pager.accRecord(cmd, record);
            }
            return table;
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord {
                PageSize = 20,
                AllShow = true
            };
            // int.Parse throws if the selected campus value is not an integer. The same record
            // goes to bind and then to PagerButton, so the pager markup uses the page settings set
            // here.
            this.GridView1.DataSource = this.bind(record, int.Parse(this.ddlSchool.SelectedValue), this.tbxStudentID.Text.Trim());
            this.GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();
            parameters.Add("SchoolID", this.ddlSchool.SelectedValue);
            parameters.Add("key", this.tbxStudentID.Text.Trim());
            parameters.Go();
        }

        protected void GridView1_DataBinding(object sender, EventArgs e)
        {
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dataItem = (DataRowView) e.Row.DataItem;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            base.CallPurviewGroup(PurviewGroup.财务管理权限);
            base.CallPurview(Purviews.财务_财务_欠费查看);
            swq.JScript.wpCalendar();
            if (!this.IsPostBack)
            {
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                if (this.ddlSchool.Enabled)
                {
                    swq.Web.Selected(this.ddlSchool, base.Request.QueryString["SchoolID"]);
                }
                this.tbxStudentID.Text = base.Request.QueryString["key"];
                this.Bind();
            }
        }
    }
}
