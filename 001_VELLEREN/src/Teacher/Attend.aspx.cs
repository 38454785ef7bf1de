/*
 * Drives the attendance page for one scheduled lesson, identified by the LessonDegreeID and
 * ClassID query values. On first load it caches the class row and the lesson row in ViewState. It
 * then turns away users who are not the class's teacher, its head teacher or the lesson's teacher,
 * and fills the attendance grid, the list of students that can still be added, and the lesson's
 * subject, remark and time. Grid edits, deletions and additions each write through db.Attend and
 * then rebind, and edits and deletions also write a system log entry. Row buttons and edit fields
 * are enabled according to the user's permissions.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using static VELLEREN.swq.Web;

namespace VELLEREN.Teacher
{
    public partial class Attend : autoUserInfo
    {
        /// <summary>
        /// Reads the first row of the class table stored in ViewState by the first Page_Load.
        /// ViewState carries that table across postbacks, so later handlers can use it without a
        /// new query. An empty table makes Rows[0] throw.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }

        /// <summary>
        /// Same pattern for the lesson row. RowDataBound uses its Lessons value to size the
        /// lesson-count list, so the table must be stored before any grid binding.
        /// </summary>
        private DataRow LessonInfo
        {
            get
            {
                return ((DataTable)ViewState["LessonInfo"]).Rows[0];
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before any data is
            // read.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);

            swq.JScript.StringLenTips(tbxCourseRemark);

            // The client-side navigation is wired on every request. btnChange also passes the
            // current path and query as GetUrl.
            btnTop.Attributes.Add("onclick", string.Format("window.location='LessonDegree.aspx?ClassID={0}'", Request.QueryString["ClassID"]));
            btnChange.Attributes.Add("onclick", string.Format("window.location='PostLessonDegree.aspx?LessonDegreeID={0}&ClassID={1}&GetUrl={2}'",
                                                    Request.QueryString["LessonDegreeID"], Request.QueryString["ClassID"], swq.Web.PathAndQuery()));
            if (!IsPostBack)
            {
                // These tables are cached only on the first request, and ClassInfo and LessonInfo
                // read them back. A missing or non-numeric ClassID or LessonDegreeID makes
                // int.Parse throw.
                this.ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                this.ViewState["LessonInfo"] = db.LessonDegree.GetLessonDegree(int.Parse(Request.QueryString["LessonDegreeID"]));

                // A missing head teacher falls back to -1, while both TeacherID columns are cast
                // directly. The user passes when they match any one of the three IDs.
                int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                int TeacherID = (int)ClassInfo["TeacherID"];
                int TeacherID2 = (int)LessonInfo["TeacherID"];
                if (HeadTeacherID != UserInfo.UserID
                        && TeacherID != UserInfo.UserID
                        && TeacherID2 != UserInfo.UserID)
                {
                    Message.Show("非法排课。", MessageMode.Redirect);
                }

                // Bind fills the attendance grid, BindStudents fills the selectable students and
                // BindLessonDegree fills the lesson details. hlkSMS.DataBind then resolves that
                // link's binding expressions.
                Bind();
                BindStudents();
                BindLessonDegree();

                hlkSMS.DataBind();

            }
        }

        #region Grid
        private void Bind()
        {
            // The page index is zero-based and comes from the page query value: page=3 gives index
            // 2, and no value gives index 0.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;

            GridView1.DataSource = bind(record, int.Parse(Request.QueryString["LessonDegreeID"]));
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }


        private DataTable bind(VirtualRecord record, int LessonDegreeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;
                // Attend.Lessons is aliased CurrentLessons because StuClass.Lessons is also
                // selected, and RowDataBound reads CurrentLessons to preselect the edit list. Rows
                // are ordered by student name.
                string Select = @"
                                    Select Attend.AttendID,Attend.LessonDegreeID,Attend.AtStateID,Attend.Remark,Attend.Lessons as CurrentLessons,Attend.Price,
                                    StuClass.StudentID,StuClass.StudentName,StuClass.StuClassID,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QuantifiedType,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,
                                    LessonDegree.ClassID
                                    from Attend,LessonDegree,StuClass
                                    where Attend.LessonDegreeID = LessonDegree.LessonDegreeID 
                                    and Attend.StuClassID = StuClass.StuClassID
                                    and LessonDegree.LessonDegreeID = @LessonDegreeID order by StuClass.StudentName asc";

                // OleDb binds parameters by position, not by name; this query has a single
                // placeholder.
                Cmd.Parameters.Add("@LessonDegreeID", OleDbType.Integer).Value = LessonDegreeID;
                Cmd.CommandText = Select;
                // The table is produced while the connection is still open inside the using block,
                // which closes the connection on return.
                DataTable Table = Pager.accRecord(Cmd, record);
                return Table;
            }
        }
        #endregion

        #region Grid 修改
        protected void GridView1_RowEditing(Object sender,
                           GridViewEditEventArgs
                               e)
        {
            // Setting EditIndex alone does not re-render the row. The rebind makes the grid render
            // that row with its edit template, and RowDataBound then fills its lists.
            GridView1.EditIndex =
                        e.NewEditIndex;
            this.Bind();
        }

        protected void GridView1_RowUpdating(Object
                             sender,
                       GridViewUpdateEventArgs e)
        {
            GridViewRow row =
                    GridView1.Rows[e.RowIndex];
            // The data key holds the AttendID of the row being saved.
            int AttendID =
                Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            DropDownList ddlLessons =
                (DropDownList)row.FindControl("ddlLessons");
            DropDownList ddlAtStateID =
                   (DropDownList)row.FindControl("ddlAtStateID");
            TextBox tbxRemark =
               (TextBox)row.FindControl("tbxRemark");
           
            // The update runs before the rebind so the grid shows the saved values. Resetting
            // EditIndex to -1 returns all rows to read mode.
            db.Attend.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedItem.Value), int.Parse(ddlLessons.SelectedValue), tbxRemark.Text.Trim(), AttendID);

            GridView1.EditIndex = -1;
            this.Bind();

            // The log text is built from a fresh read of the edited record, giving its student,
            // class and start time.
            DataTable dtAttend = db.Attend.GetAttendInfo(AttendID);
            string ClassName = dtAttend.Rows[0]["ClassName"].ToString();
            string StartDate = dtAttend.Rows[0]["StartDate"].ToString();
            string StudentName = dtAttend.Rows[0]["StudentName"].ToString();
            string SysLogContent = string.Format("<员工>于<日期>编辑了{0}号考勤，隶属于学员：{1}，班级：{2}，上课时间：{3}。",
                                                            AttendID, StudentName, ClassName, StartDate);
            swq.Web.InsertSysLog(SysLogContent, true, UserEvent.Update);
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Discards the edit by leaving edit mode and rebinding from the database.
            GridView1.EditIndex = -1;
            Bind();
        }
        #endregion

        protected void GridView1_RowCommand(Object sender, GridViewCommandEventArgs e)
        {
        }

        protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {

            int AttendID =
                Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // Student, class and start time are read before the delete, because the log entry
            // still needs them after the record is removed.
            DataTable dtAttend = db.Attend.GetAttendInfo(AttendID);
            string ClassName = dtAttend.Rows[0]["ClassName"].ToString();
            string StartDate = dtAttend.Rows[0]["StartDate"].ToString();
            string StudentName = dtAttend.Rows[0]["StudentName"].ToString();

            db.Attend.DeleteAttendTran(AttendID);
            // Both lists are rebound so that the grid and the selectable student list reflect the
            // removed attendance.
            Bind();
            BindStudents();

            string SysLogContent = string.Format("<员工>于<日期>删除了{0}号考勤，隶属于学员：{1}，班级：{2}，上课时间：{3}。",
                                                            AttendID, StudentName, ClassName, StartDate);
            swq.Web.InsertSysLog(SysLogContent, true, UserEvent.Delete);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only the row in edit mode has the lesson and state lists to fill.
                if (GridView1.EditIndex != -1)
                    if (e.Row.RowIndex == GridView1.EditIndex)
                    {
                        DropDownList ddlLessons = (DropDownList)e.Row.FindControl("ddlLessons");
                        DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");
                        // Offers every count from 0 up to the lesson's Lessons, inclusive; a
                        // lesson with Lessons 2 gives the items 0, 1 and 2. Setting SelectedValue
                        // to a value that is not among the items throws, so CurrentLessons must
                        // lie in this range.
                        for (int i = 0; i <= Convert.ToInt16(LessonInfo["Lessons"]); i++)
                            ddlLessons.Items.Add(i.ToString());

                        DataRowView dr = e.Row.DataItem as DataRowView;
                        ddlLessons.SelectedValue = dr["CurrentLessons"].ToString();
                        ddlAtStateID.SelectedValue = dr["AtStateID"].ToString();
                    }

                // An edited alternating row carries Edit combined with Alternate, so both states
                // are tested.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Edit | DataControlRowState.Alternate))
                {
                    bool EditAllPurview = IsPurview(0, 0, null, Purviews.教师_教师_编辑学员考勤);
                    bool EditQuickPurview = IsPurview(0, 0, null, Purviews.教师_教师_设置学员课堂表现);

                    // A user with only Purviews.教师_教师_设置学员课堂表现 can still change the remark, but
                    // not the attendance state or the lesson count.
                    if (!EditAllPurview && EditQuickPurview)
                    {
                        ((DropDownList)e.Row.FindControl("ddlAtStateID")).Enabled = false;
                        ((DropDownList)e.Row.FindControl("ddlLessons")).Enabled = false;
                    }

                }
            }

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                // Either edit permission keeps the edit button enabled, while the delete button
                // needs its own permission.
                bool EditAllPurview = IsPurview(0, 0, null, Purviews.教师_教师_编辑学员考勤);
                bool DeleteAllPurview = IsPurview(0, 0, null, Purviews.教师_教师_删除学员考勤);

                if (!EditAllPurview)
                    EditAllPurview = IsPurview(0, 0, null, Purviews.教师_教师_设置学员课堂表现);

                if (!EditAllPurview)
                {
                    LinkButton lbnEdit = (LinkButton)e.Row.FindControl("lbnEdit");
                    HtmlContainerControl divEdit = (HtmlContainerControl)e.Row.FindControl("divEdit");

                    lbnEdit.Enabled = false;
                    lbnEdit.CssClass = "enabled_false";

                    divEdit.Attributes["class"] = "lab_button_sub disabled";
                }

                if (!DeleteAllPurview)
                {
                    LinkButton lbnDelete = (LinkButton)e.Row.FindControl("lbnDelete");
                    HtmlContainerControl divDelete = (HtmlContainerControl)e.Row.FindControl("divDelete");

                    lbnDelete.Enabled = false;
                    lbnDelete.CssClass = "enabled_false";
                    // Clearing OnClientClick removes the button's client-side click script in
                    // addition to disabling it.
                    lbnDelete.OnClientClick = "";

                    divDelete.Attributes["class"] = "lab_button_sub disabled";
                }

            }
        }
        #region 添加学员
        protected void btnExe_Click(object sender, EventArgs e)
        {
            // Adding attendance needs its own permission, which is checked on the click rather
            // than at page load.
            CallPurview(Purviews.教师_教师_给学员考勤);
            StringID StudentIDs = new StringID();
            // The list item values are the StuClassID values set in BindStudents, even though they
            // are collected into StudentIDs.
            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                if (lbxStudents.Items[i].Selected)
                    StudentIDs.Items.Add(Int32.Parse(lbxStudents.Items[i].Value));

            }

            // Nothing is written when no student is selected. Otherwise all selected students
            // share the chosen state and the trimmed remark, and both lists are rebound.
            if (StudentIDs.Items.Count > 0)
            {
                db.Attend.InsertAttendTran(int.Parse(Request.QueryString["LessonDegreeID"]), StudentIDs, int.Parse(rblAtStateID.SelectedValue), tbxRemark.Text.Trim());
                Bind();
                BindStudents();
            }
        }

        protected void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                lbxStudents.Items[i].Selected = true;
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                lbxStudents.Items[i].Selected = false;
            }
        }
        #endregion

        #region 复述

        private void BindLessonDegree()
        {
            DataTable dtLessonDegree = db.LessonDegree.GetLessonDegree(int.Parse(Request.QueryString["LessonDegreeID"]));
            tbxSubject.Text = dtLessonDegree.Rows[0]["Subject"].ToString();
            tbxCourseRemark.Text = dtLessonDegree.Rows[0]["Remark"].ToString();


            // Shows the start as date and time and appends only the end's time, so a lesson from
            // 09:00 to 10:30 ends with 09:00-10:30.
            labDateAndTime.Text = ((DateTime)dtLessonDegree.Rows[0]["StartDate"]).ToString("yyyy-MM-dd HH:mm") + ((DateTime)dtLessonDegree.Rows[0]["EndDate"]).ToString("-HH:mm");
            int LessonType = (int)dtLessonDegree.Rows[0]["LessonType"];
            int Place = swq.Tools.GetInt(dtLessonDegree.Rows[0]["Place"]);

            // Only LessonType 0 sets this label, choosing between the two texts by whether Place
            // is 0. Any other type leaves the label as the markup renders it.
            if (LessonType == 0)
            {
                if (Place == 0)
                    labLessonType.Text = "补课(本)";
                else
                    labLessonType.Text = "补课(他)";
            }
        }
        #endregion

        private void BindStudents()
        {
            bool IsDouble = true;
            bool IsFinish = true;

            // Both flags are the inverse of cbxAll, so checking it passes false for both to
            // GetStudent. The second argument is always true.
            IsFinish = !cbxAll.Checked;
            IsDouble = !cbxAll.Checked;

            // The list is cleared first so that repeated calls after adds, deletes or cbxAll
            // changes do not duplicate entries.
            lbxStudents.Items.Clear();
            DataTable dt = db.Attend.GetStudent(int.Parse(Request.QueryString["LessonDegreeID"]), true, IsFinish, IsDouble);
            foreach (DataRow dr in dt.Rows)
            {
                string Name = dr["StudentName"].ToString();
                int StuClassID = (int)dr["StuClassID"];
                int Lessons = Convert.ToInt32(dr["Lessons"]);
                int CourseProgress = Convert.ToInt32(dr["CourseProgress"]);
                int QuantifiedType = (int)dr["QuantifiedType"];

                // With cbxAll checked, names get a lesson-count suffix. QuantifiedType 1 always
                // shows it, so Lessons 0 gives Name(0); other types show it only when Lessons is
                // above 0.
                if (cbxAll.Checked)
                {
                    if (QuantifiedType == 1)
                        Name += "(" + Lessons + ")";
                    else
                    {
                        if (Lessons > 0)
                            Name += "(" + Lessons + ")";
                    }
                }
                // The item value is the StuClassID, which btnExe_Click passes on when adding
                // attendance.
                lbxStudents.Items.Add(new ListItem(Name, StuClassID.ToString()));
            }
        }

        protected void cbxAll_CheckedChanged(object sender, EventArgs e)
        {
            BindStudents();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Saves the subject as typed and the remark trimmed, for the lesson named in the query
            // string.
            db.LessonDegree.UpdateLessonDegreeTran(tbxSubject.Text, tbxCourseRemark.Text.Trim(), int.Parse(Request.QueryString["LessonDegreeID"]));
            Message.Show("保存成功！", MessageMode.Script);
        }
    }
}
