/*
 * Lists one student's attendance records as a paged grid, each record joined with its lesson time,
 * class row and classroom, filtered by class, attendance state and lesson date range and sorted by
 * lesson start. Page_Load checks the module's permission group, reads the delete and edit rights
 * into fields, restores filters from the query string and the sort order from a cookie, and binds
 * on first load. While rows bind, each one is compared with the row before it to flag overlapping
 * lesson times. The edit and delete handlers re-check rights, call AttendManager, rebind with the
 * current sort and log the change.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;

namespace VELLEREN.Register
{
    public partial class StuLessons : autoUserInfo
    {
        /// <summary>
        /// These hold the start, end and row of the previously bound data row, carried between
        /// RowDataBound calls to detect overlaps. MinValue makes both checks fail for the first
        /// row, so it is not flagged on its own.
        /// </summary>
        DateTime laststartdate = DateTime.MinValue;
        DateTime lastenddate = DateTime.MinValue;
        GridViewRow lastrow = null;
        /// <summary>
        /// The rights are read once in Page_Load and used in RowDataBound to hide buttons. They
        /// stay false in the Teacher module, where both buttons are hidden anyway.
        /// </summary>
        bool delAttend = false;
        bool editAttend = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            swq.JScript.Print_Confirm(ReportClass.Attend_DefaultID());

            // Teacher gets only its permission group. Affairs and all other modules also read the
            // attendance delete and edit rights, which decide button visibility, not access to the
            // page.
            switch (ModuleType)
            {
                case VELLEREN.ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    break;
                case VELLEREN.ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    delAttend = IsPurview(Purviews.教务_考勤专员_删除学员考勤);
                    editAttend = IsPurview(Purviews.教务_考勤专员_编辑学员考勤);
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    delAttend = IsPurview(Purviews.教务_考勤专员_删除学员考勤);
                    editAttend = IsPurview(Purviews.教务_考勤专员_编辑学员考勤);
                    break;
            }
            
            VSchool(KeyName.StudentID, int.Parse(Request.QueryString["StudentID"]));

            if (!IsPostBack)
            {
                // These query values come from btnSearch_Click's parameters; when one is absent,
                // its box keeps whatever the markup set.
                if (Request.QueryString["StartDate"] != null)
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (Request.QueryString["EndDate"] != null)
                {
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }

                // The cookie is applied first and the OrderMode query value after it, so a value
                // in the URL wins.
                if (Request.Cookies["LessonList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["LessonList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                // The " " entry with value 0 stands for all classes, and bind adds no class filter
                // for 0. The selection then comes from the StuClassID query value.
                DataTable StuClassList = db.StuClass.GetStuClass(UserInfo.SchoolID, int.Parse(Request.QueryString["StudentID"]));
                ddlStuClass.Items.Clear();
                ddlStuClass.Items.Add(new ListItem(" ", "0"));
                foreach (DataRow dr in StuClassList.Rows)
                {
                    ddlStuClass.Items.Add(new ListItem((string)dr["ClassName"], dr["StuClassID"].ToString()));
                }
                swq.Web.Selected(ddlStuClass, Request.QueryString["StuClassID"]);
                swq.Web.Selected(ddlShowType, Request.QueryString["ShowType"]);
                Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));
            }
        }
        /// <summary>
        /// Binds one page of 18 rows with next/previous paging. School 0 skips the school filter,
        /// and int.Parse throws if StudentID is missing from the query string.
        /// </summary>
        private void Bind(int OrderMode)
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 18;
            record.AllShow = false;
            record.PagerMode = PagerMode.NextPrev;
            GridView1.DataSource = bind(record, int.Parse(ddlShowType.SelectedValue), 0, int.Parse(Request.QueryString["StudentID"]), int.Parse(ddlStuClass.SelectedValue), tbxStartDate.Text, tbxEndDate.Text, OrderMode);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        /// <summary>
        /// Static, so it uses only its arguments. Conditions collect in sqlword, which the full
        /// select then replaces while embedding them.
        /// </summary>
        public static DataTable bind(VirtualRecord record, int ShowType, int SchoolID, int StudentID, int StuClassID, string StartDate, string EndDate, int OrderMode)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.CommandTimeout = swq.CommandTimeout;
                comm.Connection = conn;

                string odmode = "";
                // OrderMode 1 sorts by lesson start ascending; 2 and every other value, including
                // 0, sort descending.
                switch (OrderMode)
                {
                    case 1:
                        odmode = " asc";
                        break;

                    case 2:
                        odmode = " desc";
                        break;

                    default:
                        odmode = " desc";
                        break;
                }

                #region 条件
                string showtype = "";
                // Only the digit lists from this switch reach the SQL text. ShowType 1 to 5 keeps
                // that single attendance state, and any other value keeps all five. The AtStateID
                // condition is therefore always added, and states outside 1-5 are not listed.
                switch (ShowType)
                {
                    case 1:
                        showtype = "1";
                        break;

                    case 2:
                        showtype = "2";
                        break;

                    case 3:
                        showtype = "3";
                        break;

                    case 4:
                        showtype = "4";
                        break;

                    case 5:
                        showtype = "5";
                        break;

                    default:
                        showtype = "1,2,3,4,5";
                        break;
                }


                string sqlword = null;
                if(!string.IsNullOrEmpty(showtype))
                {
                    sqlword += swq.Data.And(sqlword) + "Attend.AtStateID in (" + showtype + ")";
                }

                // OleDb matches parameters by position, so the Adds follow the placeholder order:
                // school, student, class, start, end.
                if (SchoolID > 0)
                {
                    sqlword += swq.Data.And(sqlword) + "StuClass.SchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (StudentID > 0)
                {
                    sqlword += swq.Data.And(sqlword) + "StuClass.StudentID = @StudentID";
                    comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                

                if (StuClassID > 0)
                {
                    if ((int)swq.DatabaseType == 0 && swq.TopLoop > 0)
                    {
                        sqlword += swq.Data.And(sqlword) + "StuClass.StuClassID = @StuClassID";
                    }
                    else
                    {
                        sqlword += swq.Data.And(sqlword) + "StuClass.StuClassID = @StuClassID";
                    }
                    comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                }

                // The date filter needs both boxes filled; with only one, no date filter applies.
                // Appending " 23:59:59" to EndDate keeps lessons that start any time on the end
                // day. Both values are passed as text in timestamp-typed parameters.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    sqlword += swq.Data.And(sqlword) + " LessonTime.StartDate >= @StartDate and LessonTime.StartDate <= @EndDate";
                    comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                    comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                }
                #endregion

                // The comma joins act as inner joins, so an attendance row appears only when its
                // class row, lesson time and classroom all exist.
                sqlword = @"Select 

                            StuClass.StuClassID,
                            StuClass.ScStateID,
                            StuClass.CourseProgress,
                            StuClass.Lessons,
                            StuClass.ClassID,
                            StuClass.ClassName,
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
                            LessonTime.Remark as LessonRemark,

                
                            Attend.Lessons as CurrentLessons,
                            Attend.AttendID,
                            Attend.AtStateID,
                            Attend.Remark,
                            Attend.Price,
                            Attend.StuCourseID,
                            Attend.MakeUp,
                
                            LessonTime.TeacherName,
                            Classroom.ClassroomName
                
                            from LessonTime,Attend,StuClass,Classroom
                            where 
                            Attend.StuClassID = StuClass.StuClassID
                            and LessonTime.LessonTimeID =  Attend.LessonTimeID
                            and LessonTime.ClassroomID = Classroom.ClassroomID " + (string.IsNullOrEmpty(sqlword) ? "" : " and " + sqlword) + " order by LessonTime.StartDate " + odmode;
                
                comm.CommandText = sqlword;

                // The connection closes when the using block ends, so Pager.accRecord must finish
                // reading first.
                return Pager.accRecord(comm, record);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                DateTime startdate = (DateTime)drv["StartDate"];
                DateTime enddate = (DateTime)drv["EndDate"];
                // A DBNull AttendID leaves no record to delete, so the delete button is hidden for
                // that row.
                int att = drv["AttendID"] == Convert.DBNull ? 0 : (int)drv["AttendID"];
 
                if (att == 0)
                {
                   
                        swq.Web.VisualDelButtons(e.Row);
                }

                // Edit-template controls are looked up only in the row being edited. A price drawn
                // from a package (StuCourseID above 0) is locked. The state dropdown and make-up
                // box are preset from the stored values, with MakeUp 1 meaning checked.
                if (GridView1.EditIndex != -1 && e.Row.RowIndex == GridView1.EditIndex)
                {
                    int StuCourseID = (int)drv["StuCourseID"];
                    if (StuCourseID > 0)
                    {
                        TextBox tbxPrice = (TextBox)e.Row.FindControl("tbxPrice");
                        tbxPrice.Enabled = false;
                    }
                    int atstate = (int)drv["AtStateID"];
                    DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");
                    swq.Web.Selected(ddlAtStateID, atstate);
                    CheckBox cbxMakeUp = (CheckBox)e.Row.FindControl("cbxMakeUp");
                    cbxMakeUp.Checked = ((int)drv["MakeUp"] == 1 ? true : false);
                }
                // Teacher hides edit and delete on every row; other modules hide each button whose
                // right the user lacks.
                switch (this.ModuleType)
                {
                    case VELLEREN.ModuleType.Teacher:
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                        break;
                    default:
                        if (!editAttend) swq.Web.VisualEditButtons(e.Row);
                        if (!delAttend) swq.Web.VisualDelButtons(e.Row);
                        break;
                }

                // Only neighbours in the current sort order are compared. A row is flagged when
                // its start falls in [previous start, previous end) or its end in (previous start,
                // previous end], and the previous row is marked too. Example: a previous lesson at
                // 9:00-10:00 and a current one at 9:30-10:30 puts the start inside, so both turn
                // red.
                if ((startdate >= laststartdate && startdate < lastenddate) || (enddate > laststartdate && enddate <= lastenddate))
                {
                    HtmlContainerControl hc = (HtmlContainerControl)e.Row.FindControl("spanDate");
                    hc.Attributes.Add("style", "font-weight:bold;color:red");
                    hc.Attributes.Add("title", "时间冲突");
                    if (lastrow != null)
                    {
                        hc = (HtmlContainerControl)lastrow.FindControl("spanDate");
                        hc.Attributes.Add("style", "font-weight:bold;color:red");
                        hc.Attributes.Add("title", "时间冲突");
                    }

                }
                // The current row becomes the reference for the next one, whether or not it was
                // flagged.
                laststartdate = startdate;
                lastenddate = enddate;
                lastrow = e.Row;
            }
        }
        /// <summary>
        /// Collects every filter into URL parameters for Go, and Page_Load reads them back on the
        /// next non-postback load. OrderMode is added only when an item is selected.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();
            parameters.Add("StuClassID", ddlStuClass.SelectedValue);
            parameters.Add("StudentID", Request.QueryString["StudentID"]);
            parameters.Add("ShowType", ddlShowType.SelectedValue);
            parameters.Add("StartDate", tbxStartDate.Text);
            parameters.Add("EndDate", tbxEndDate.Text);
            parameters.Add("Module", (int)ModuleType);
            if (ddlOrderMode.SelectedItem != null)
            {
                parameters.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            parameters.Go();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The delete right is required in every module, whatever buttons were shown.
            CallPurview(Purviews.教务_考勤专员_删除学员考勤);
            int AttendID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            // The log details are read before DeleteAttendTran runs, so the text reflects the
            // record as it stood. info[1] to info[3] are StudentName, AttendID and LessonTimeID.
            List<object> info = pi.db.getValues("Select StuClass.StudentID, StuClass.StudentName, Attend.AttendID, Attend.LessonTimeID from Attend, StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttendID);

            AttendManager.DeleteAttendTran(AttendID);
            Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));

            swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, info[1], info[2], info[3]), false, UserEvent.Delete);
        }
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sort choice is stored in a cookie with DateTime.MaxValue expiry so later first
            // loads start with it, and the grid is then rebound in the new order.
            Response.Cookies["LessonList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["LessonList_Order"].Expires = DateTime.MaxValue;
            Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex before rebinding makes that row render its edit template, which
            // RowDataBound then presets.
            this.GridView1.EditIndex = e.NewEditIndex;
            Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Requires the edit right in every module, whatever buttons were shown.
            CallPurview(Purviews.教务_考勤专员_编辑学员考勤);
            System.Web.UI.WebControls.GridViewRow row = this.GridView1.Rows[e.RowIndex];
            int AttendID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            TextBox tbxCurrentLessons = (TextBox)row.FindControl("tbxCurrentLessons");
            TextBox tbxPrice = (TextBox)row.FindControl("tbxPrice");
            DropDownList ddlAtStateID = (DropDownList)row.FindControl("ddlAtStateID");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            TextBox tbxStuCourseID = (TextBox)row.FindControl("tbxStuCourseID");
            // Lessons and package ID are read with fallbacks of 0 passed to swq.Tools, and the
            // make-up box is saved as 1 when checked, otherwise 0.
            decimal cl = swq.Tools.GetDecimal(tbxCurrentLessons.Text, 0);
            CheckBox cbxMakeUp = (CheckBox)row.FindControl("cbxMakeUp");
            AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedItem.Value), cl, swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), swq.Tools.GetInt(tbxStuCourseID.Text, 0), (cbxMakeUp.Checked ? 1 : 0), UserInfo.UserID, AttendID);
            // Edit mode is cleared before rebinding so the saved row shows read-only. The log
            // lookup follows the update, so it reads the saved record.
            this.GridView1.EditIndex = -1;
            Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));

            List<object> info = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttendID);
            swq.Web.InsertSysLog(string.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, info[1], info[2], info[3]), false, UserEvent.Update);
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Cancelling only leaves edit mode and rebinds with the current sort; nothing is
            // written.
            this.GridView1.EditIndex = -1;
            Bind(Convert.ToInt16(ddlOrderMode.SelectedValue));
        }
    }
}
