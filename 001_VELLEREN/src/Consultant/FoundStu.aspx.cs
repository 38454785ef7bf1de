/*
 * Looks up a person by school, name and phone among both Potential and Student records, showing
 * each set in its own grid. The search terms come from the query string, not the form. btnSelect
 * only rebuilds the URL, and the first load of that URL runs both searches when a name or phone is
 * present. The potential search is paged through Pager.accRecord and saves the found ids in
 * session, while the student search returns every match. Edit and delete rights on potential rows
 * are checked through IsPurview against each row's owner, school and insert time.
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
    public partial class FoundStu : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                // The school list is filled only on the first load; view state keeps it after
                // that.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                if (Request.QueryString["Tel"] != null)
                {
                    tbxTel.Text = Request.QueryString["Tel"];
                }

                // The school from the query string is applied only while the drop-down is enabled;
                // otherwise its current selection stands.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                // A school alone does not start a search; a name or a phone must be in the query
                // string.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentName"]) || !string.IsNullOrEmpty(Request.QueryString["Tel"]))
                {
                    Bind();
                    Bind2();
                }
            }
        }
        private void Bind()    // 潜在
        {
            VirtualRecord record;
            DataTable dt;
            record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            dt = bind(record);
            GridView1.DataSource = dt;
            GridView1.DataBind();
            // The title label is shown only when at least one row came back.
            if (dt.Rows.Count > 0) labTitle.Visible = true;
            else labTitle.Visible = false;
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record)
        {
            return GetPotential(record, swq.Tools.GetInt(ddlSchool.SelectedValue), Request.QueryString["StudentName"], Request.QueryString["Tel"]);
        }

        internal DataTable GetPotential(VirtualRecord record, int SchoolID, string PotentialName, string Tel)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                string where = null;

                // Each condition adds its placeholder and then its parameter in the same order,
                // which matters because OleDb binds parameters by position. The text from
                // swq.Data.And(where) goes between a new condition and any earlier one. With
                // SchoolID 3, a Tel, and no name, the clause is the school test joined to the
                // five-column phone test.
                if (SchoolID > 0)  // 组合校区条件
                {
                    where = "Potential.SchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (!string.IsNullOrEmpty(PotentialName))  // 组合姓名条件
                {
                    where += swq.Data.And(where) + " Potential.PotentialName = @PotentialName";
                    comm.Parameters.Add("@PotentialName", OleDbType.VarChar, 50).Value = PotentialName;
                }
                if (!string.IsNullOrEmpty(Tel))  // 组合电话条件
                {
                    where += swq.Data.And(where) + "(Potential.Tel = @Tel or Potential.Phone = @Tel or Potential.Tel1 = @Tel or Potential.Tel2 = @Tel or Potential.Tel3 = @Tel)";
                    comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                }
                where = "Select Potential.* from Potential" + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by Potential.DateAndTime desc";
                // With no conditions, the where clause is left out and all records are returned,
                // newest DateAndTime first.
                comm.CommandText = where;
                DataTable dt = Pager.accRecord(comm, record);

                // The PotentialIDs of the returned rows are stored in session under
                // "tempPotentialID" plus swq.Partition, replacing the list from any earlier
                // search. The int cast expects an integer key column.
                StringID ids = new StringID();
                foreach (DataRow dr in dt.Rows)
                {
                    ids.Items.Add((int)dr["PotentialID"]);
                }
                this.Session["tempPotentialID" + swq.Partition] = ids;

                return dt;
            }
        }

        private void Bind2()  // 在读
        {
            VirtualRecord record;
            DataTable dt;

            record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            // The student list has no paging: GetStudent fills the whole result, and nothing is
            // written to litPagerButton.
            dt = bind2();
            GridView2.DataSource = dt;
            GridView2.DataBind();
            if (dt.Rows.Count > 0) labTitle2.Visible = true;
            else labTitle2.Visible = false;
        }

        private DataTable bind2()
        {
            return GetStudent(swq.Tools.GetInt(ddlSchool.SelectedValue), Request.QueryString["StudentName"], Request.QueryString["Tel"]);
        }

        internal DataTable GetStudent(int SchoolID, string StudentName, string Tel)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                string where = null;

                if (SchoolID > 0)  // 组合校区条件
                {
                    where = "Student.SchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (!string.IsNullOrEmpty(StudentName))  // 组合姓名条件
                {
                    where += swq.Data.And(where) + " Student.StudentName = @StudentName";
                    comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                }
                // Besides the five phone columns, the student search also matches FatherPhone and
                // MotherPhone.
                if (!string.IsNullOrEmpty(Tel))  // 组合电话条件
                {
                    where += swq.Data.And(where) + "(Student.Tel = @Tel or Student.Phone = @Tel or Student.Tel1 = @Tel or Student.Tel2 = @Tel or Student.Tel3 = @Tel or Student.FatherPhone = @Tel or Student.MotherPhone = @Tel)";
                    comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                }
                where = "Select Student.* from Student" + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by Student.DateAndTime desc";
                comm.CommandText = where;

                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = comm;
                DataSet ds = new DataSet();
                // The connection is already open, so Fill uses it as is and puts the result in the
                // first table of the set.
                adapter.Fill(ds);

                DataTable dt = ds.Tables[0];
                return dt;
            }
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Builds the query string from the form and hands it to UrlParameters.Go. The names
            // SchoolID, StudentName and Tel match what Page_Load and the searches read.
            UrlParameters up = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                up.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            up.Add("StudentName", tbxStudentName.Text);
            up.Add("Tel", tbxTel.Text);
            up.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                // Loads the stored owner, school and insert time of the row being deleted, so
                // rights are checked against database values rather than grid contents.
                OleDbCommand comm = new OleDbCommand("Select Potential.UserID, Potential.SchoolID, Potential.InsertTime from Potential where Potential.PotentialID = @PotentialID", conn);
                comm.Parameters.Add("@PotentialID", OleDbType.Integer).Value = id;
                using (OleDbDataReader reader = comm.ExecuteReader())
                {
                    // A missing row or a failed delete-permission check cancels the delete. The
                    // reader is closed before the delete runs.
                    if (!reader.Read() || !IsPurview((int)reader["UserID"], (int)reader["SchoolID"], (DateTime)reader["InsertTime"], Purviews.客服_顾问_潜在学员删除))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            bool b = db.Potential.DeletePotentialTran(id);
            if (b)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
                // On success, redirecting to the same URL ends the response, so the Bind below
                // runs only when the delete returned false.
                Response.Redirect(Request.Url.PathAndQuery);
            }
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView row = (DataRowView)e.Row.DataItem;

                int UserID = (int)row["UserID"];
                int SchoolID = (int)row["SchoolID"];
                DateTime InsertTime = (DateTime)row["InsertTime"];

                // Edit and delete rights are worked out per row, so buttons can differ from row to
                // row. The casts need UserID, SchoolID and InsertTime to be non-null.
                bool EditPurview = IsPurview(UserID, SchoolID, InsertTime, Purviews.客服_顾问_潜在学员编辑);
                bool DeletePurview = IsPurview(UserID, SchoolID, InsertTime, Purviews.客服_顾问_潜在学员删除);
                swq.Web.VisualButtons(e.Row, EditPurview, DeletePurview);
            }
        }
    }
}
