/*
 * Drives the attendance roll-call page, which lists one row per student class and lesson for a
 * chosen date. The list can be narrowed by school, sign-in ID, student ID or name, attendance
 * state and lesson state. The filter button writes the filters into the query string and reloads.
 * On first load they are read back into the controls, and Bind passes them, together with the
 * paging record, to bind. That method builds a parameterised OleDb query over one of two derived
 * tables: one for students with no attendance row, used only when AtStateID is -1, and one joined
 * to existing attendance rows. Grid editing either inserts or updates an attendance record through
 * AttendManager, deletion removes one, and each change is written to the system log. Edit and
 * delete buttons are hidden per row according to the user's permissions.
 */
using VELLEREN.Kernel;
using static VELLEREN.swq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;

namespace VELLEREN.Attend
{
    /// <summary>
    /// 学员点名
    /// </summary>
    public partial class StuSignIn : autoUserInfo
    {
        /// <summary>
        /// A postback argument of the form "date$&lt;text&gt;" replaces the date and rebinds at
        /// once, without going through the query string.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            JScript.Print_Confirm(ReportClass.Attend_DefaultID());
            string eventArgument = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(eventArgument))
            {
                string[] arEvents = eventArgument.Split('$');
                switch (arEvents[0])
                {
                    case "date":
                        tbxDateAndTime.Text = arEvents[1];
                        Bind();
                        break;

                    default:
                        break;
                }
            }
            if (!IsPostBack)
            {
                // On first load the controls are filled from the query string. The date defaults
                // to today's short date and the lesson state defaults to "1", and the list is then
                // bound once.
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["DateAndTime"]))
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString("d");
                }
                else
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                if (this.ddlSchool.Enabled)
                {
                    swq.Web.Selected(this.ddlSchool, Request.QueryString["SchoolID"]);
                }
                if (string.IsNullOrEmpty(Request.QueryString["LessonState"]))
                {
                    ddlLessonState.SelectedValue = "1";
                }
                else
                {
                    swq.Web.Selected(this.ddlLessonState, Request.QueryString["LessonState"]);
                }
                swq.Web.Selected(this.ddlAtStateID, Request.QueryString["AtStateID"]);
                Bind();
            }
        }

        /// <summary>
        /// The page size is 20, and the pager buttons are built from the same record after the
        /// query has filled in its counts.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            // The school, date and state filters come from the controls, while sign-in ID, student
            // ID and student name come straight from the query string.
            GridView1.DataSource = bind(record, Request.QueryString["SignInID"],
                int.Parse(ddlSchool.SelectedValue), swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["StudentName"],
                tbxDateAndTime.Text, int.Parse(ddlAtStateID.SelectedValue), int.Parse(ddlLessonState.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// The OleDb provider binds parameters by position, so each cmd.Parameters.Add must run in
        /// the same order as its placeholder is appended to the where clause. Data.And is given the
        /// clause built so far before every append, so that the conditions are joined.
        /// </summary>
        private DataTable bind(VirtualRecord record, string SignInID, int SchoolID, int StudentID, string StudentName, string DateAndTime,
            int AtStateID, int LessonState)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                string whereclause = null;
                if (!string.IsNullOrEmpty(SignInID))
                {
                    whereclause += Data.And(whereclause) + "StudentID in (Select StudentID From Student where SignInID = @SignInID)";
                    cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                // The name filter is an exact match and applies only when the trimmed name is
                // longer than one character.
                if (!string.IsNullOrEmpty(StudentName) && StudentName.Trim().Length > 1)
                {
                    whereclause += Data.And(whereclause) + "StudentName = @StudentName";
                    cmd.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                }
                if (SchoolID > 0)
                {
                    whereclause += Data.And(whereclause) + "SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    whereclause += Data.And(whereclause) + "StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }

                // AtStateID -2 or below adds no filter. A value of 10 filters on MakeUp = 1, -1 on
                // AtStateID being null, 0 on AtStateID > 0, and any other value on equality with
                // that state.
                if (AtStateID > -2)
                {
                    if (AtStateID == 10)
                    {
                        whereclause += Data.And(whereclause) + "MakeUp = 1";
                    }
                    else if (AtStateID == -1)
                    {
                        whereclause += Data.And(whereclause) + "AtStateID is null";
                    }
                    else if (AtStateID == 0)
                    {
                        whereclause += Data.And(whereclause) + "AtStateID > 0";
                    }
                    else
                    {
                        whereclause += Data.And(whereclause) + "AtStateID = @AtStateID";
                        cmd.Parameters.Add("@AtStateID", OleDbType.Integer).Value = AtStateID;
                    }
                }
                // The lesson-state filter is applied only when a date is given. Values 1, 2 and 3
                // pass "<", "=" and ">" to Data.GetValidStuClass on the "mtb" alias, and other
                // values add nothing.
                if (!string.IsNullOrEmpty(DateAndTime))
                {
                    whereclause += Data.And(whereclause) + Data.CompareDateValue("StartDate", "@DateAndTime");
                    // The date text is assigned directly to a timestamp parameter, so the provider
                    // does the conversion from the text.
                    cmd.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                    if (LessonState > 0)
                    {
                        switch (LessonState)
                        {
                            case 1:
                                whereclause += Data.And(whereclause) + Data.GetValidStuClass("mtb", null, "<");
                                break;

                            case 2:
                                whereclause += Data.And(whereclause) + Data.GetValidStuClass("mtb", null, "=");
                                break;

                            case 3:
                                whereclause += Data.And(whereclause) + Data.GetValidStuClass("mtb", null, ">");
                                break;
                        }
                    }
                }
                // AtStateID -1 switches to the query of student-class and lesson pairs that have
                // no Attend row. That query fills the attendance columns with null and MakeUp with
                // 0, so its earlier "AtStateID is null" condition holds for every row. Both
                // queries keep only students who joined before the lesson start and whose change
                // date is later than the start, who have no change date, or whose ScStateID is 1.
                if (AtStateID == -1)
                {
                    whereclause =
                         @"         Select * from
                                           (Select
                                            StuClass.StuClassID,
                                            StuClass.StuCourseID,
                                            StuClass.ScStateID,
                                            StuClass.CourseProgress,
                                            StuClass.Lessons,
                                            StuClass.DateAndTime,
                                            StuClass.ExpiryDate,
                                            StuClass.QType,
                                            StuClass.ClassID,
                                            StuClass.ClassName,
                                            StuClass.StudentID,
                                            StuClass.StudentName,
                                            StuClass.SchoolID,

                                            LessonTime.LessonTimeID,
                                            LessonTime.LeStateID,
                                            LessonTime.Subject,
                                            LessonTime.StartDate,
                                            LessonTime.EndDate,
                                            LessonTime.LessonType,
                                            LessonTime.ClassroomID,
                                            LessonTime.Lessons as thisLessons,
                                            LessonTime.TeacherID,


                                            null as CurrentLessons,
                                            null as AttendID,
                                            null as AtStateID,
                                            null as Price,
                                            null as Remark,
                                            0 as MakeUp,

                                            LessonTime.TeacherName,
                                            Classroom.ClassroomName

                                            from LessonTime,StuClass,Classroom
                                            where
                                            LessonTime.ClassroomID = Classroom.ClassroomID
                                            and LessonTime.ClassID = StuClass.ClassID
                                            and(Select Count(*) from Attend where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID) = 0
                                            and((StuClass.ChangeDate is not null and StuClass.ChangeDate > LessonTime.StartDate) or(StuClass.ChangeDate is null)  or(StuClass.ScStateID = 1))
                                            and StuClass.DateAndTime < LessonTime.StartDate) as mtb "
                        + (string.IsNullOrEmpty(whereclause) ? "" : " where " + whereclause) + " order by StartDate asc";
                }
                else
                {
                    // This query inner-joins Attend, so every other state, including the
                    // unfiltered setting, lists only pairs that already have an attendance record.
                    whereclause =
                         @"         Select * from
                                           (Select 
                                            StuClass.StuClassID,
                                            StuClass.StuCourseID,
                                            StuClass.ScStateID,
                                            StuClass.CourseProgress,
                                            StuClass.Lessons,
                                            StuClass.DateAndTime,
                                            StuClass.ExpiryDate,
                                            StuClass.QType,
                                            StuClass.ClassID,
                                            StuClass.ClassName,
                                            StuClass.StudentID,
                                            StuClass.StudentName,
                                            StuClass.SchoolID,

                                            LessonTime.LessonTimeID,
                                            LessonTime.LeStateID,
                                            LessonTime.Subject,
                                            LessonTime.StartDate,
                                            LessonTime.EndDate,
                                            LessonTime.LessonType,
                                            LessonTime.ClassroomID,
                                            LessonTime.Lessons as thisLessons,
                                            LessonTime.TeacherID,


                                            Attend.Lessons as CurrentLessons,
                                            Attend.AttendID,
                                            Attend.AtStateID,
                                            Attend.Price,
                                            Attend.Remark,
                                            Attend.MakeUp,

                                            LessonTime.TeacherName,
                                            Classroom.ClassroomName

                                            from LessonTime,Attend,StuClass,Classroom
                                            where 
                                            LessonTime.LessonTimeID =  Attend.LessonTimeID
                                            and Attend.StuClassID = StuClass.StuClassID
                                            and LessonTime.ClassroomID = Classroom.ClassroomID
                                            and LessonTime.ClassID = StuClass.ClassID
                                            and ((StuClass.ChangeDate is not null and StuClass.ChangeDate > LessonTime.StartDate) or (StuClass.ChangeDate is null)  or (StuClass.ScStateID = 1))
                                            and StuClass.DateAndTime < LessonTime.StartDate
                                            and StuClass.DateAndTime < LessonTime.StartDate) as mtb "
                        + (string.IsNullOrEmpty(whereclause) ? "" : " where " + whereclause) + " order by StartDate asc";
                }
                // The same variable now holds the full SQL text. Pager.accRecord runs it and
                // returns only the page described by record.
                cmd.CommandText = whereclause;
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// The filters travel through the query string, so the filtered list can be reloaded from
        /// its address and the first-load branch of Page_Load restores the controls.
        /// </summary>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters u = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                u.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            u.Add("DateAndTime", tbxDateAndTime.Text.Trim());
            u.Add("SignInID", tbxSignInID.Text.Trim());
            u.Add("StudentID", tbxStudentID.Text.Trim());
            u.Add("StudentName", tbxStudentName.Text.Trim());
            u.Add("AtStateID", this.ddlAtStateID.SelectedValue);
            u.Add("LessonState", ddlLessonState.SelectedValue);
            u.Go();
        }

        /// <summary>
        /// Setting the edit index before rebinding lets GridView1_RowDataBound pre-fill the editor
        /// controls of that row.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// Updates are refused without the edit-attendance permission. Data key 1 is the StuClassID
        /// and key 2 the LessonTimeID. Whether an Attend row already exists for that pair decides
        /// between inserting and updating, not the row's AttendID.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            if (!IsPurview(0, 0, null, Purviews.教务_考勤专员_编辑学员考勤))
            {
                e.Cancel = true;
                return;
            }
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int stuClassID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex][1].ToString());
            int lessonTimeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex][2].ToString());
            DropDownList ddlAtStateID = (DropDownList)row.FindControl("ddlAtStateID");
            TextBox tbxCurrentLessons = (TextBox)row.FindControl("tbxCurrentLessons");
            TextBox tbxPrice = (TextBox)row.FindControl("tbxPrice");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            CheckBox cbxMakeUp = (CheckBox)row.FindControl("cbxMakeUp");
            if (!db.Attend.ExistAttend(stuClassID, lessonTimeID))
            {
                //新建
                int attendID = AttendManager.InsertAttendTran(lessonTimeID, stuClassID, int.Parse(ddlAtStateID.SelectedValue),
                    swq.Tools.GetDecimal(tbxCurrentLessons.Text), null, tbxRemark.Text.Trim(), cbxMakeUp.Checked ? 1 : 0);
                // A sign-in message is sent only when swq.ManualAttendMessage is 2. It is marked
                // as manual and carries the new attendance ID.
                if (swq.ManualAttendMessage == 2)
                {
                    int studentID = db.getInt("select StudentID from StuClass where StuClassID = " + stuClassID);
                    swq.SystemMsg.Event_SignIn(studentID, attendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                }
                // The log text uses element 1 (student name), element 2 (attendance ID) and
                // element 3 (lesson ID) of the joined row that was just inserted.
                List<object> li = db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + attendID);
                swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, li[1], li[2], li[3]), false, UserEvent.Add);
            }
            else
            {
                //编辑
                int attendID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex][0].ToString());
                AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedValue),
                    swq.Tools.GetDecimal(tbxCurrentLessons.Text),
                    swq.Tools.GetDecimal(tbxPrice.Text),
                    tbxRemark.Text.Trim(), -1, cbxMakeUp.Checked ? 1 : 0, UserInfo.UserID, attendID);
                List<object> li = db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + attendID);
                swq.Web.InsertSysLog(String.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, li[1], li[2], li[3]), false, UserEvent.Update);
            }
            // Clearing the edit index before rebinding returns the grid to read-only rows that
            // show the saved values.
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            if (!IsPurview(0, 0, null, Purviews.教务_考勤专员_删除学员考勤))
            {
                e.Cancel = true;
                return;
            }
            // Data key 0 is an int only for rows backed by an attendance record. Rows from the
            // no-attendance query carry null, so nothing is deleted for them.
            object attendID = GridView1.DataKeys[e.RowIndex][0];
            if (attendID is int)
            {
                // The log details are read before the delete, because the join needs the Attend
                // row to still exist.
                List<object> li = db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + attendID);
                AttendManager.DeleteAttendTran((int)attendID);
                Bind();
                swq.Web.InsertSysLog(String.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, li[1], li[2], li[3]), false, UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                #region 编辑状态

                // Pre-fills only the row being edited. For a row tied to a student course
                // (StuCourseID > 0), the price box is locked.
                if (GridView1.EditIndex != -1 && e.Row.RowIndex == GridView1.EditIndex)
                {
                    DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");
                    TextBox tbxCurrentLessons = (TextBox)e.Row.FindControl("tbxCurrentLessons");
                    TextBox tbxRemark = (TextBox)e.Row.FindControl("tbxRemark");
                    CheckBox cbxMakeUp = (CheckBox)e.Row.FindControl("cbxMakeUp");
                    DataRowView v = e.Row.DataItem as DataRowView;
                    int stuCourseID = (int)v["StuCourseID"];
                    if (stuCourseID > 0)
                    {
                        TextBox tbxPrice = (TextBox)e.Row.FindControl("tbxPrice");
                        tbxPrice.Enabled = false;
                    }
                    // A row with no attendance yet gets defaults. If the student has a leave
                    // record for the shown date, its remark is copied and state "5" is selected.
                    // Lessons default to the lesson's hours, and make-up is ticked when StuType is
                    // 2 or LessonType is 0.
                    if (Convert.IsDBNull(v["AttendID"]) || (int)v["AttendID"] == 0)
                    {
                        DataTable dtLeave = db.Leave.GetLeave((int)v["StudentID"], this.tbxDateAndTime.Text);
                        if (dtLeave.Rows.Count > 0)
                        {
                            tbxRemark.Text = dtLeave.Rows[0]["Remark"].ToString();
                            swq.Web.Selected(ddlAtStateID, "5");
                        }
                        tbxCurrentLessons.Text = ((decimal)v["thisLessons"]).ToString("0.####");
                        int stuType = db.getInt("select StuType from StuClass where StuClassID = " + (int)v["StuClassID"]);
                        int lessonType = db.getInt("select LessonType from LessonTime where LessonTimeID = " + (int)v["LessonTimeID"]);
                        if (stuType == 2 || lessonType == 0)
                        {
                            cbxMakeUp.Checked = true;
                        }
                    }
                    else
                    {
                        // An existing record fills the editor from its saved values, and a null
                        // state selects "0".
                        tbxCurrentLessons.Text = ((decimal)v["CurrentLessons"]).ToString("0.####");
                        swq.Web.Selected(ddlAtStateID, v["AtStateID"] == DBNull.Value ? "0" : v["AtStateID"].ToString());
                        cbxMakeUp.Checked = (int)v["MakeUp"] == 1 ? true : false;
                    }
                }

                #endregion 编辑状态

                // The edit and delete permissions are checked for every data row. In the AtStateID
                // -1 view, delete buttons are always hidden, because those rows have no attendance
                // record.
                bool hadEdit = IsPurview(0, 0, null, Purviews.教务_考勤专员_编辑学员考勤);
                bool hadDele = IsPurview(0, 0, null, Purviews.教务_考勤专员_删除学员考勤);
                if (!hadEdit)
                {
                    swq.Web.VisualEditButtons(e.Row);
                }
                if (!hadDele)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
                if (Request.QueryString["AtStateID"] == "-1")
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }

        /// <summary>
        /// Returns "..." for a database null; otherwise returns the hour and minute, so 14:05:30
        /// gives "14:05".
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            return Convert.ToDateTime(d).ToString("HH:mm");
        }
    }
}
