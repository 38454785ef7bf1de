/*
 * Lists the lessons and attendance for one StuClassID, one page at a time. On the first load it
 * restores ShowType from the query string and binds the grid through bind, then requires the
 * current user to be the class's head teacher or teacher. bind and bind2 add optional parameter
 * filters and choose the SQL by ShowType, database type and, in bind, TopLoop. Both are paged by
 * Pager.accRecord. While rows are bound, three fields carry the previous row forward so that
 * overlapping lesson times can be flagged. Search and delete reload or rebind the same list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

using System.Linq;

using Rs = VELLEREN.SafeConverter;
using static VELLEREN.swq;
using System.Web.UI;

namespace VELLEREN.Teacher
{
    /// <summary>
    /// lessons 的摘要说明。
    /// </summary>
    public class StuLessons : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlShowType;
        protected System.Web.UI.WebControls.Button btnSearch;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        /// <summary>
        /// The three fields hold the row bound just before. They start at MinValue, so the first
        /// row can never match. The test startdate &lt; MinValue and the test enddate &lt;=
        /// MinValue are both false for it.
        /// </summary>
        DateTime laststartdate = DateTime.MinValue;
        DateTime lastenddate = DateTime.MinValue;
        GridViewRow lastrow = null;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // This group check runs on every request, postbacks included, before the grid events
            // fire.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            if (!IsPostBack)
            {
                // The dropdown is set before Bind because Bind reads ShowType from
                // ddlShowType.SelectedValue.
                swq.Web.Selected(ddlShowType, Request.QueryString["ShowType"]);
                Bind();

                // StuClassID must be an integer, and the lookup must return at least one row
                // before Rows[0] is read. This check comes after Bind, so the grid is already
                // bound when it runs.
                DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
                // A missing HeadTeacherID falls back to -1, so it cannot equal a real user ID.
                // TeacherID is cast directly and must be a non-null int.
                if (Data.GetInt32(dt.Rows[0]["HeadTeacherID"], -1) != UserInfo.UserID
                    && (int)dt.Rows[0]["TeacherID"] != UserInfo.UserID)
                {
                    Message.Show("非法访问。", MessageMode.Redirect);
                }
            }
        }

        /// <summary>
        /// Reads the 1-based page number from the query string and turns it into a 0-based index,
        /// so page=3 gives index 2 and a missing page gives 0. It then binds 18 rows per page with
        /// prev/next pager buttons. Only the StuClassID filter is applied, because SchoolID and
        /// StudentID are passed as 0.
        /// </summary>
        private void Bind()
        {
            VirtualRecord _record = new VirtualRecord();
            _record.PageSize = 18;

            _record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;

            _record.AllShow = false;
            _record.PagerMode = PagerMode.NextPrev;

            // ddlShowType values must be integers for int.Parse.
            GridView1.DataSource = bind(_record, 0, 0, int.Parse(Request.QueryString["StuClassID"]), int.Parse(ddlShowType.SelectedValue));
            GridView1.DataBind();

            // The pager is rendered after the query so it works from the record that bind just
            // used.
            litPagerButton.Text = Pager.PagerButton(_record);
        }

        /// <summary>
        /// 绑定学管员工录入的考勤
        /// </summary>
        public static DataTable bind2(VirtualRecord record, int SchoolID, int StudentID, int StuClassID, int ShowType)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // strWhere gathers only the filter text at first and is later replaced by the
                // whole SQL statement. Each condition is added together with its parameter. OleDb
                // binds parameters by position, so the conditions must stay in the same order as
                // the Parameters.Add calls.
                string strWhere = null;

                if (SchoolID > 0)
                {
                    strWhere += Data.And(strWhere) + "SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    strWhere += Data.And(strWhere) + "StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                if (StuClassID > 0)
                {
                    // This filter is qualified because the SQL Server query joins Attend outside
                    // tb. Both tb and Attend have a StuClassID there, so an unqualified name would
                    // be ambiguous.
                    strWhere += Data.And(strWhere) + "tb.StuClassID = @StuClassID";
                    cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                }
                if (ShowType == 0)
                {
                    // This branch is for databases other than SQL Server. Attended lessons and
                    // lessons with no Attend row for this enrolment are combined with a union. The
                    // second half fills AttendID with 0 and the other attendance columns with
                    // null. Both halves keep only lessons that start after StuClass.DateAndTime,
                    // and the filters and ordering are applied to the outer tb.
                    if (DatabaseType.SqlServer != swq.DatabaseType)//如果是access首开，就分2次数据库连接做出来。
                    {
                        strWhere = @"Select * from
                                       (Select 
                                        StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                                        LessonDegree.LessonDegreeID,
                                        LessonDegree.LeStateID,
                                        LessonDegree.Subject,
                                        LessonDegree.StartDate,
                                        LessonDegree.EndDate,
                                        LessonDegree.LessonType,
                                        LessonDegree.ClassroomID,
                                        LessonDegree.Lessons as thisLessons,
                                        LessonDegree.TeacherID,
                                        LessonDegree.Remark as LessonRemark,
                                        
                
                                        Attend.Lessons as CurrentLessons,
                                        Attend.AttendID,
                                        Attend.AtStateID,
                                        Attend.Remark,
                
                                        Users.TrueName as TeacherName,
                                        Classroom.ClassroomName
                
                                        from LessonDegree,Attend,StuClass,Users,Classroom
                                        where 
                                        LessonDegree.LessonDegreeID =  Attend.LessonDegreeID
                                        and Attend.StuClassID = StuClass.StuClassID
                                        and LessonDegree.TeacherID = Users.UserID
                                        and LessonDegree.ClassroomID = Classroom.ClassroomID
                                        and LessonDegree.ClassID = StuClass.ClassID
                                        and StuClass.DateAndTime < LessonDegree.StartDate
                
                                        union
                
                                        Select 
                                        StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                                        LessonDegree.LessonDegreeID,
                                        LessonDegree.LeStateID,
                                        LessonDegree.Subject,
                                        LessonDegree.StartDate,
                                        LessonDegree.EndDate,
                                        LessonDegree.LessonType,
                                        LessonDegree.ClassroomID,
                                        LessonDegree.Lessons as thisLessons,
                                        LessonDegree.TeacherID,
                                        LessonDegree.Remark as LessonRemark,
                
                                        null as CurrentLessons,
                                        0 as AttendID,
                                        null as AtStateID,
                                        null as Remark,
                
                                        Users.TrueName as TeacherName,
                                        Classroom.ClassroomName
                
                                        from LessonDegree,StuClass,Users,Classroom
                                        where 
                                        LessonDegree.TeacherID = Users.UserID
                                        and LessonDegree.ClassroomID = Classroom.ClassroomID
                                        and LessonDegree.ClassID = StuClass.ClassID
                                        and (Select Count(*) from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) = 0
                                        and StuClass.DateAndTime < LessonDegree.StartDate) as tb " + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";

                    }
                    else
                    {
                        // On SQL Server every lesson of the class is left-joined to Attend, so
                        // lessons with no attendance have a null AttendID. RowDataBound treats
                        // that as 0. This query has no StuClass.DateAndTime condition, so lessons
                        // before the enrolment time are listed too.
                        strWhere = @"        Select 

                                        tb.*, 
                                        Attend.Lessons as CurrentLessons, 
                                        Attend.AttendID, 
                                        Attend.AtStateID, 
                                        Attend.Remark 

                                        from (
                                        Select 
                                        StuClass.StuClassID, 
                                        StuClass.ScStateID, 
                                        StuClass.CourseProgress, 
                                        StuClass.Lessons, 
                                        StuClass.ClassID, 
                                        StuClass.ClassName, 
                                        StuClass.StudentID, 
                                        StuClass.StudentName, 
                                        StuClass.SchoolID, 

                                        LessonDegree.LessonDegreeID, 
                                        LessonDegree.LeStateID, 
                                        LessonDegree.Subject, 
                                        LessonDegree.StartDate, 
                                        LessonDegree.EndDate, 
                                        LessonDegree.LessonType, 
                                        LessonDegree.ClassroomID, 
                                        LessonDegree.Lessons as thisLessons, 
                                        LessonDegree.TeacherID, 
                                        LessonDegree.Remark as LessonRemark,

                                        Users.TrueName as TeacherName, 
                                        Classroom.ClassroomName 


                                        from (((LessonDegree inner join Class on LessonDegree.ClassID = Class.ClassID) 
                                         inner join StuClass on StuClass.ClassID = Class.ClassID) 
                                        inner join Users on LessonDegree.TeacherID = Users.UserID) 
                                        inner join Classroom on LessonDegree.ClassroomID = Classroom.ClassroomID) as tb 
                                        left join Attend on (Attend.LessonDegreeID = tb.LessonDegreeID and Attend.StuClassID = tb.StuClassID)" + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";
                    }
                }
                else
                {
                    // A ShowType other than 0 lists only lessons that have an Attend row for the
                    // enrolment, with no enrolment-time condition.
                    strWhere = @"Select * from (Select 
                            StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                            LessonDegree.LessonDegreeID,
                            LessonDegree.LeStateID,
                            LessonDegree.Subject,
                            LessonDegree.StartDate,
                            LessonDegree.EndDate,
                            LessonDegree.LessonType,
                            LessonDegree.ClassroomID,
                            LessonDegree.Lessons as thisLessons,
                            LessonDegree.TeacherID,
                            LessonDegree.Remark as LessonRemark,

                
                            Attend.Lessons as CurrentLessons,
                            Attend.AttendID,
                            Attend.AtStateID,
                            Attend.Remark,
                
                            Users.TrueName as TeacherName,
                            Classroom.ClassroomName
                
                            from LessonDegree,Attend,StuClass,Users,Classroom
                            where 
                            LessonDegree.LessonDegreeID =  Attend.LessonDegreeID
                            and Attend.StuClassID = StuClass.StuClassID
                            and LessonDegree.TeacherID = Users.UserID
                            and LessonDegree.ClassroomID = Classroom.ClassroomID
                            and LessonDegree.ClassID = StuClass.ClassID) as tb " + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";
                }
                cmd.CommandText = strWhere;

                // Pager.accRecord runs the command with the paging in record. The connection is
                // disposed when the using block ends, so the rows must already be in the returned
                // DataTable.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }




        }

        /// <summary>
        /// 绑定老师录入的考勤
        /// </summary>
        public static DataTable bind(VirtualRecord record, int SchoolID, int StudentID, int StuClassID, int ShowType)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.CommandTimeout = swq.CommandTimeout;
                cmd.Connection = conn;
                string strWhere = null;

                if (SchoolID > 0)
                {
                    strWhere += Data.And(strWhere) + "SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    strWhere += Data.And(strWhere) + "StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                // The way StuClassID is written follows the query chosen below. Only the SQL
                // Server query with TopLoop above 0 joins Attend outside tb and needs
                // "tb.StuClassID". Every other query wraps all columns in tb, so with TopLoop 0
                // the filter is "StuClassID = @StuClassID".
                if (StuClassID > 0)
                {
                    //SQL
                    if (swq.DatabaseType == DatabaseType.SqlServer && TopLoop > 0)//常规的
                    {
                        strWhere += Data.And(strWhere) + "tb.StuClassID = @StuClassID";
                    }
                    else//只显示上课记录的。
                    {
                        strWhere += Data.And(strWhere) + "StuClassID = @StuClassID";
                    }
                    cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                }
                if (ShowType == 0)
                {
                    // Same union query as in bind2: attended and unattended lessons after the
                    // enrolment time, with AttendID 0 for lessons not yet recorded.
                    if (swq.DatabaseType != DatabaseType.SqlServer)//如果是access首开，就分2次数据库连接做出来。
                    {
                        strWhere = @"Select * from
                                       (Select 
                                        StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                                        LessonDegree.LessonDegreeID,
                                        LessonDegree.LeStateID,
                                        LessonDegree.Subject,
                                        LessonDegree.StartDate,
                                        LessonDegree.EndDate,
                                        LessonDegree.LessonType,
                                        LessonDegree.ClassroomID,
                                        LessonDegree.Lessons as thisLessons,
                                        LessonDegree.TeacherID,
                                        LessonDegree.Remark as LessonRemark,
                
                                        Attend.Lessons as CurrentLessons,
                                        Attend.AttendID,
                                        Attend.AtStateID,
                                        Attend.Remark,
                
                                        Users.TrueName as TeacherName,
                                        Classroom.ClassroomName
                
                                        from LessonDegree,Attend,StuClass,Users,Classroom
                                        where 
                                        LessonDegree.LessonDegreeID =  Attend.LessonDegreeID
                                        and Attend.StuClassID = StuClass.StuClassID
                                        and LessonDegree.TeacherID = Users.UserID
                                        and LessonDegree.ClassroomID = Classroom.ClassroomID
                                        and LessonDegree.ClassID = StuClass.ClassID
                                        and StuClass.DateAndTime < LessonDegree.StartDate
                
                                        union
                
                                        Select 
                                        StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                                        LessonDegree.LessonDegreeID,
                                        LessonDegree.LeStateID,
                                        LessonDegree.Subject,
                                        LessonDegree.StartDate,
                                        LessonDegree.EndDate,
                                        LessonDegree.LessonType,
                                        LessonDegree.ClassroomID,
                                        LessonDegree.Lessons as thisLessons,
                                        LessonDegree.TeacherID,
                                        LessonDegree.Remark as LessonRemark,
                
                                        null as CurrentLessons,
                                        0 as AttendID,
                                        null as AtStateID,
                                        null as Remark,
                
                                        Users.TrueName as TeacherName,
                                        Classroom.ClassroomName
                
                                        from LessonDegree,StuClass,Users,Classroom
                                        where 
                                        LessonDegree.TeacherID = Users.UserID
                                        and LessonDegree.ClassroomID = Classroom.ClassroomID
                                        and LessonDegree.ClassID = StuClass.ClassID
                                        and (Select Count(*) from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) = 0
                                        and StuClass.DateAndTime < LessonDegree.StartDate) as tb " + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";

                    }
                    else//SqlServer
                    {
                        // With TopLoop 0 each attendance column comes from its own correlated
                        // subquery. SQL Server raises an error if a subquery returns more than one
                        // row, so there must be at most one Attend row per lesson and enrolment.
                        // Lessons are limited to those after StuClass.DateAndTime.
                        if (TopLoop == 0)//只取上课考勤的班级
                        {
                            strWhere = @"        Select * from (Select 
                                        StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,

                                        LessonDegree.LessonDegreeID,
                                        LessonDegree.LeStateID,
                                        LessonDegree.Subject,
                                        LessonDegree.StartDate,
                                        LessonDegree.EndDate,
                                        LessonDegree.LessonType,
                                        LessonDegree.ClassroomID,
                                        LessonDegree.Lessons as thisLessons,
                                        LessonDegree.TeacherID,
                                        LessonDegree.Remark as LessonRemark,
                                        (Select Attend.Lessons from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) as CurrentLessons,
                                        (Select Attend.AttendID from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) as AttendID,
                                        (Select Attend.AtStateID from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) as AtStateID,
                                        (Select Attend.Remark from Attend where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = StuClass.StuClassID) as Remark,
                                        Users.TrueName as TeacherName,
                                        Classroom.ClassroomName

                                        from LessonDegree,StuClass,Users,Classroom
                                        where 
                                        LessonDegree.TeacherID = Users.UserID
                                        and LessonDegree.ClassroomID = Classroom.ClassroomID
                                        and LessonDegree.ClassID = StuClass.ClassID
                                        and StuClass.DateAndTime < LessonDegree.StartDate) as tb " + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";


                        }
                        else//绑定劣你的考勤表。
                        {
                            // With TopLoop above 0 the left-join query is used. It has no
                            // enrolment-time condition, and a lesson with several Attend rows for
                            // one enrolment appears once per row.
                            strWhere = @"    Select 
                                        tb.*, 
                                        Attend.Lessons as CurrentLessons, 
                                        Attend.AttendID, 
                                        Attend.AtStateID, 
                                        Attend.Remark 

                                        from (
                                        Select 
                                        StuClass.StuClassID, 
                                        StuClass.ScStateID, 
                                        StuClass.CourseProgress, 
                                        StuClass.Lessons, 
                                        StuClass.ClassID, 
                                        StuClass.ClassName, 
                                        StuClass.StudentID, 
                                        StuClass.StudentName, 
                                        StuClass.SchoolID, 

                                        LessonDegree.LessonDegreeID, 
                                        LessonDegree.LeStateID, 
                                        LessonDegree.Subject, 
                                        LessonDegree.StartDate, 
                                        LessonDegree.EndDate, 
                                        LessonDegree.LessonType, 
                                        LessonDegree.ClassroomID, 
                                        LessonDegree.Lessons as thisLessons, 
                                        LessonDegree.TeacherID, 
                                        LessonDegree.Remark as LessonRemark,

                                        Users.TrueName as TeacherName, 
                                        Classroom.ClassroomName 


                                        from (((LessonDegree inner join Class on LessonDegree.ClassID = Class.ClassID) 
                                         inner join StuClass on StuClass.ClassID = Class.ClassID) 
                                        inner join Users on LessonDegree.TeacherID = Users.UserID) 
                                        inner join Classroom on LessonDegree.ClassroomID = Classroom.ClassroomID) as tb 
                                        left join Attend on (Attend.LessonDegreeID = tb.LessonDegreeID and Attend.StuClassID = tb.StuClassID)" + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";

                        }
                    }

                }
                else
                {
                    // A ShowType other than 0 uses the same attended-only query as bind2.
                    strWhere = @"Select * from (Select 
                            StuClass.StuClassID,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,StuClass.ClassID,StuClass.ClassName,StuClass.StudentID,StuClass.StudentName,StuClass.SchoolID,
                
                            LessonDegree.LessonDegreeID,
                            LessonDegree.LeStateID,
                            LessonDegree.Subject,
                            LessonDegree.StartDate,
                            LessonDegree.EndDate,
                            LessonDegree.LessonType,
                            LessonDegree.ClassroomID,
                            LessonDegree.Lessons as thisLessons,
                            LessonDegree.TeacherID,
                            LessonDegree.Remark as LessonRemark,

                
                            Attend.Lessons as CurrentLessons,
                            Attend.AttendID,
                            Attend.AtStateID,
                            Attend.Remark,
                
                            Users.TrueName as TeacherName,
                            Classroom.ClassroomName
                
                            from LessonDegree,Attend,StuClass,Users,Classroom
                            where 
                            LessonDegree.LessonDegreeID =  Attend.LessonDegreeID
                            and Attend.StuClassID = StuClass.StuClassID
                            and LessonDegree.TeacherID = Users.UserID
                            and LessonDegree.ClassroomID = Classroom.ClassroomID
                            and LessonDegree.ClassID = StuClass.ClassID) as tb " + (String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere) + " order by StartDate asc";
                }
                // strWhere now holds the complete statement, with its parameters in the order
                // their placeholders appear.
                cmd.CommandText = strWhere;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;


            }
        }


        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The mouse handlers save the row's class in the page-level script variable
                // currentClass and restore it on mouse out.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView rv = (DataRowView)e.Row.DataItem;

                DateTime startdate = (DateTime)rv["StartDate"];
                DateTime enddate = (DateTime)rv["EndDate"];

                // A null AttendID from the left join and the 0 from the union both mean there is
                // no attendance to delete, so the delete buttons are hidden.
                int AttendID = (rv["AttendID"] == DBNull.Value ? 0 : (int)rv["AttendID"]);
                if (AttendID == 0)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }


                // Rows come sorted by StartDate, so each row is compared only with the one before
                // it. If the previous lesson runs 9:00–10:00 and this one runs 9:30–10:30, the
                // start falls inside the earlier slot and both rows are marked. A lesson starting
                // at exactly 10:00 is not marked. An overlap with an earlier row that is not
                // adjacent is not detected, and each page starts again from MinValue.
                if (((startdate >= laststartdate && startdate < lastenddate) || (enddate > laststartdate && enddate <= lastenddate)))
                {
                    // The row template must contain a server-side element with ID spanDate that is
                    // an HtmlContainerControl. Otherwise the cast or the attribute call fails.
                    HtmlContainerControl spanDate = (HtmlContainerControl)e.Row.FindControl("spanDate");
                    spanDate.Attributes.Add("style", "font-weight:bold;color:red");
                    spanDate.Attributes.Add("title", "时间冲突");
                    if (lastrow != null)
                    {
                        spanDate = (HtmlContainerControl)lastrow.FindControl("spanDate");
                        spanDate.Attributes.Add("style", "font-weight:bold;color:red");
                        spanDate.Attributes.Add("title", "时间冲突");
                    }

                }
                // The previous-row state is updated only after the comparison, so the next row is
                // tested against this one.
                laststartdate = startdate;
                lastenddate = enddate;
                lastrow = e.Row;
                // The delete purview is checked for every row. Rows without it lose their delete
                // buttons even if they have an AttendID.
                bool flag = IsPurview(0, 0, null,Purviews.教师_教师_删除学员考勤);
                if (!flag)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }


            }
        }

        /// <summary>
        /// Reloads the page with the chosen ShowType in the query string, and Page_Load restores it
        /// into the dropdown on the new request.
        /// </summary>
        protected void btnSearch_Click(object sender, System.EventArgs e)
        {
            UrlParameters para = new UrlParameters();
            para.Add("StuClassID", Request.QueryString["StuClassID"]);
            para.Add("StudentID", Request.QueryString["StudentID"]);
            para.Add("ShowType", ddlShowType.SelectedValue);
            para.Go();
        }

        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The purview is checked again on the server, because hiding the button in
            // RowDataBound does not stop a posted delete.
            CallPurview(Purviews.教师_教师_删除学员考勤);
            // GridView1's data key for the row must hold the AttendID. The attendance is deleted,
            // the grid is rebound so the row disappears, and then a delete is logged.
            int AttendID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Attend.DeleteAttendTran(AttendID);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
    }
}
