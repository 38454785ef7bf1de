/*
 * Shows the lesson-time conflicts for a school and period given in the query string, after
 * checking the user's rights and school. On first load, Bind reads a per-user saved dataset,
 * passes its first table to Kernel.AutoCourseClass.Conflict and either shows a no-conflict block
 * or binds the result to GridView1. While the grid binds, each row is compared with the row bound
 * just before it, and overlapping times in the same classroom are marked red on both rows. The
 * static bind method separately builds a lesson-time query over a student's classes plus one
 * class.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.Class
{
    public partial class TimeConflict : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            // int.Parse throws if SchoolID is missing or not numeric; the same holds for lessons
            // and schoolid in Bind.
            VSchool(KeyName.SchoolID, int.Parse(Request.QueryString["SchoolID"]));
            // Postbacks keep the grid from view state, so the conflict check runs only once per
            // first request.
            if (IsPostBack == false)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // The file name carries the user ID, so each user reads only the parameters saved
            // under their own ID.
            System.Data.DataSet ds = Data2File.Read(this.data_temp_filename);
            System.Data.DataTable dt = Kernel.AutoCourseClass.Conflict(0,
                ds.Tables[0], Request.QueryString["startdate"],
                Request.QueryString["enddate"],
                int.Parse(Request.QueryString["lessons"]),
                int.Parse(Request.QueryString["schoolid"]));

            if (dt.Rows.Count == 0)
            {
                noc.Visible = true;
                yesc.Visible = false;
            }
            else
            {
                noc.Visible = false;
                yesc.Visible = true;
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
        }

        /// <summary>
        /// For example, user 42 gives ds_lesson_pram_42.tmp.
        /// </summary>
        public string data_temp_filename
        {
            get { return string.Format("ds_lesson_pram_{0}.tmp", UserInfo.UserID); }
        }

        /// <summary>
        /// Returns the paged lesson times, joined to class and classroom names and ordered by start
        /// date, for every class of the student plus ClassID, or null when the ID list is empty.
        /// </summary>
        public static System.Data.DataTable bind(VirtualRecord record,
            int StudentID, int ClassID)
        {
            using (System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                myConnection.Open();
                System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand();
                myCommand.Connection = myConnection;

                StringID strID = new StringID();
                myCommand.CommandText = "Select ClassID from StuClass where StudentID=" + StudentID;
                myCommand.Parameters.Clear();
                System.Data.OleDb.OleDbDataReader reader = myCommand.ExecuteReader();
                while (reader.Read())
                {
                    strID.Items.Add((int)reader[0]);
                }
                // The reader is closed before the same command and connection run the second
                // query, since OleDb allows one open reader per connection.
                reader.Close();

                if (strID.Items.Contains(ClassID) == false)
                {
                    // Adding ClassID only when absent keeps the IN list free of a repeat of that
                    // ID.
                    strID.Items.Add(ClassID);
                }

                if (strID.Items.Count > 0)
                {
                    string WHERE = null;
                    if (StudentID > 0 || ClassID > 0)
                    {
                        WHERE += swq.Data.And(WHERE) + "LessonTime.ClassID in (" + strID.Ids + ")";
                    }


                    // The filter built above is read into this expression before the variable is
                    // overwritten with the full query text.
                    WHERE = @"
                        Select 
                        LessonTime.*,
                        Classroom.ClassroomName,
                        Class.ClassName

                        from LessonTime,Class,Classroom
                        where 
                        LessonTime.ClassID = Class.ClassID
                        and LessonTime.ClassroomID = Classroom.ClassroomID " +
                            (string.IsNullOrEmpty(WHERE) ? "" : " and " + WHERE) + " order by LessonTime.StartDate asc";

                    myCommand.CommandText = WHERE;
                    System.Data.DataTable dt = Pager.accRecord(myCommand, record);

                    return dt;
                }

                return null;
            }
        }

        /// <summary>
        /// These fields carry the previously bound row into the next RowDataBound call; a new page
        /// instance starts them fresh on each request.
        /// </summary>
        DateTime laststartdate = DateTime.MinValue;
        DateTime lastenddate = DateTime.MinValue;
        int lastclassroomid = 0;
        GridViewRow lastrow = null;

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                System.Data.DataRowView rowView = (System.Data.DataRowView)e.Row.DataItem;

                DateTime startdate = (DateTime)rowView["StartDate"];
                DateTime enddate = (DateTime)rowView["EndDate"];
                int classroomid = (int)rowView["ClassroomID"];

                if (lastclassroomid == classroomid)
                {
                    // Overlap test against the previous row: with 08:00–09:00 before it,
                    // 08:30–09:30 matches because 08:30 falls in [08:00, 09:00), while 09:00–10:00
                    // does not, since the intervals only touch.
                    if ((startdate >= laststartdate && startdate < lastenddate) ||
                        (enddate > laststartdate && enddate <= lastenddate))
                    {
                        HtmlContainerControl s = (HtmlContainerControl)e.Row.FindControl("spanDate");
                        s.Attributes.Add("style", "font-weight:bold;color:red");
                        s.Attributes.Add("title", "教室冲突");

                        // The earlier row is marked too, so both sides of a conflict show red.
                        if (lastrow != null)
                        {
                            s = (HtmlContainerControl)lastrow.FindControl("spanDate");
                            s.Attributes.Add("style", "font-weight:bold;color:red");
                            s.Attributes.Add("title", "教室冲突");
                        }
                    }
                }

                laststartdate = startdate;
                lastenddate = enddate;
                lastclassroomid = classroomid;
                lastrow = e.Row;
            }
        }
    }
}
