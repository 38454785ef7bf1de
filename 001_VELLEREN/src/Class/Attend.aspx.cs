/*
 * Runs roll call for one scheduled lesson, identified by the ClassID and LessonTimeID query
 * values. Page_Load checks permissions for the Affairs module (also the default) or the Teacher
 * module, and wires the client navigation buttons. On the first request it caches the class and
 * lesson rows in ViewState, then fills the attendance grid, the student list box and the lesson
 * header. btnExe_Click inserts attendance for the selected students, may send sign-in messages and
 * logs both the attended and the failed students. The grid row events edit or delete single
 * attendance records, and RowDataBound decides per row which fields and buttons the current user
 * gets. ClassInfo, LessonInfo and ViewState["Lessons"] are filled only on the first load, so every
 * later handler depends on that first request having run.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Collections.Generic;
using VELLEREN.Kernel;

namespace VELLEREN.Class
{
    public class Attend : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected ListBox lbxStudents;
        protected CheckBox cbxShowAll;
        protected Button btnSelectAll;
        protected Button btnCancel;
        protected Label labDateAndTime;
        protected Label labLessonType;
        protected Label labLessons;
        protected TextBox tbxSubject;
        protected TextBox tbxVideoUrl;
        protected TextBox tbxCourseRemark;
        protected Button btnSave;
        protected HtmlTableCell tdSendWx;
        protected HyperLink hlkWX;
        protected HyperLink hlkSMS;
        protected DropDownList ddlAtStateID;
        protected TextBox tbxLessons;
        protected TextBox tbxRemark;
        protected Button btnExe;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;
        protected HtmlInputButton btnTop;
        protected HtmlInputButton btnChange;

        /// <summary>
        /// First row of the class table cached on the first load; an empty ViewState entry or a
        /// table with no rows makes this getter throw.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }
        /// <summary>
        /// First row of the lesson table cached on the first load; read by the teacher checks,
        /// BindStudents and RowDataBound on later postbacks.
        /// </summary>
        private DataRow LessonInfo
        {
            get { return ((DataTable)ViewState["LessonInfo"]).Rows[0]; }
        }

        /// <summary>
        /// Permission checks run on every request, postbacks included; any module value other than
        /// Teacher takes the Affairs branch through the default label.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (ModuleType)
            { 
                case ModuleType.Affairs:
                default:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_班级浏览);
                    break;
                case ModuleType.Teacher:
                    Title = "上课点名-教师";
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_查看我的班级);
                    break;
            };

            // The WeChat cell is hidden only when the wx setting is 0; any other value shows it.
            tdSendWx.Visible = swq.wx == 0 ? false : true;

            //系统
            VSchool(KeyName.LessonTimeID, int.Parse(Request.QueryString["LessonTimeID"]));
            // The lesson count on the roll-call form can be typed only when AttendEditLessons is
            // exactly 1; otherwise the lesson default from BindLessonTime is used.
            tbxLessons.Enabled = swq.AttendEditLessons == 1 ? true : false;

            //js
            swq.JScript.StringLenTips(tbxCourseRemark);//备注长度限制
            swq.JScript.Print_Confirm(ReportClass.Attend_DefaultID());
            int QueryClassID = int.Parse(Request.QueryString["ClassID"]);
            int QueryLessonTimeID = int.Parse(Request.QueryString["LessonTimeID"]);
            // The current path and query are JavaScript-encoded so they can sit inside the
            // single-quoted onclick strings below as the GetUrl return address.
            string BackUrl = HttpUtility.JavaScriptStringEncode(swq.Web.PathAndQuery());
            // Both IDs went through int.Parse, so only numbers reach the inline script.
            swq.JScript.AddJs("_mt_classid", "var ClassID = " + QueryClassID + "; LessonTimeID=" + QueryLessonTimeID + ";");
            // Teacher pages link to the LessonTime page in the teacher folder; all other modules
            // use the LessonTime page beside this one. The module travels as its integer value.
            if (ModuleType == VELLEREN.ModuleType.Teacher)
            {
                btnTop.Attributes.Add("onclick", string.Format("window.location='../teacher/LessonTime.aspx?module=" + (int)ModuleType + "&ClassID={0}&GetUrl={1}'", QueryClassID, BackUrl));
            }
            else
            {
                btnTop.Attributes.Add("onclick", string.Format("window.location='LessonTime.aspx?module=" + (int)ModuleType + "&ClassID={0}&GetUrl={1}'", QueryClassID, BackUrl));
            }

            // Opens the lesson edit page for the same lesson and class, with the same return
            // address.
            btnChange.Attributes.Add("onclick", string.Format("window.location='PostLessonTime.aspx?module=" + (int)ModuleType + "&LessonTimeID={0}&ClassID={1}&GetUrl={2}'", QueryLessonTimeID, QueryClassID, BackUrl));

            // Data loads only on the first request; on postbacks the event handlers rebind the
            // grid and list themselves, and ViewState keeps the cached rows.
            if (!IsPostBack)
            {
                ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                ViewState["LessonInfo"] = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));

                // Only the Teacher module gets the date window and ownership checks; Affairs users
                // rely on the purview calls above.
                switch (ModuleType)
                { 
                    case ModuleType.Teacher:
                        // A missing head teacher becomes -1.
                        int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                        int TeacherID = (int)ClassInfo["TeacherID"];
                        int TeacherID1 = (int)LessonInfo["TeacherID"];
                        // A missing assistant becomes 0 and is left out of the allowed set below.
                        int AssistantID = swq.Tools.GetInt(LessonInfo["AssistantID"], 0);
                        DateTime StartDate = (DateTime)LessonInfo["StartDate"];

                        // Roll call is blocked for lessons on a later day than today.
                        if (StartDate.Date > cDateTime.Now.Date)
                        {
                            btnExe.Enabled = false;
                        }

                        //负数为无限制
                        if (swq.HandAttendDays > -1)
                        {
                            // With HandAttendDays 3 and a lesson on day 10, the window closes
                            // after day 13: on day 14, 10 + 3 < 14 and the button is disabled. A
                            // negative setting skips this check.
                            if (StartDate.Date.AddDays(swq.HandAttendDays) < cDateTime.Now.Date)
                            {
                                btnExe.Enabled = false;
                            }
                        }
                        // The allowed users are the class head teacher, the class teacher, this
                        // lesson's teacher and, if set, this lesson's assistant.
                        StringID ids = new StringID();
                        ids.Items.Add(HeadTeacherID);
                        ids.Items.Add(TeacherID);
                        ids.Items.Add(TeacherID1);
                        if (AssistantID > 0) ids.Items.Add(AssistantID);

                        // The lesson must also belong to the ClassID in the query string, so a
                        // LessonTimeID from another class fails even when the teacher matches.
                        bool IsContains = ids.Items.Contains(UserInfo.UserID) && swq.Tools.GetInt(LessonInfo["ClassID"], 0) == QueryClassID;
                        if (!IsContains)
                        {
                            // Users outside the allowed set get the illegal-attendance message in
                            // Redirect mode.
                            Message.Show("非法考勤，只能是班级班主任、班级主讲老师、本节课老师、本节课助教可以操作。", MessageMode.Redirect);
                        }

                        //是否列显示：消耗金额
                        switch (swq.TeacherAttendStuCourse)
                        {
                            // Setting 0 hides the consumed-amount column from teachers; values 1
                            // and 2 keep it.
                            case 0:
                                swq.Web.ColumnVisible(GridView1, "消耗金额", false);
                                break;
                        }
                        break;
                }

                // BindStudents reads LessonInfo, so it must run after the ViewState cache is
                // filled. BindLessonTime stores ViewState["Lessons"], which
                // ddlAtStateID_SelectedIndexChanged reads later.
                Bind();
                BindStudents();
                BindLessonTime();

                hlkWX.DataBind();
                hlkSMS.DataBind();
            }
        }

        #region 方法
        /// <summary>
        /// Rebinds the grid with every attendance row of the lesson and builds the pager from the
        /// same record object. It is called again after each edit, cancel, delete and roll call so
        /// the grid matches the database.
        /// </summary>
        void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // Page size and AllShow travel in the record to Pager.accRecord, which applies them to
            // the query.
            record.PageSize = 20;//设置分页每页显示20条
            record.AllShow = true;
            GridView1.DataSource = bind(record, int.Parse(Request.QueryString["LessonTimeID"]));
            GridView1.DataBind();

            //分页
            litPagerButton.Text = Pager.PagerButton(record);
        }

        #region bind
        /// <summary>
        /// Joins Attend, LessonTime and StuClass for one lesson, sorted by student name.
        /// Attend.Lessons is aliased to CurrentLessons so the count for this attendance stays apart
        /// from StuClass.Lessons in the same row.
        /// </summary>
        DataTable bind(VirtualRecord record, int LessonTimeID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                string strSql = @"
                                    Select Attend.AttendID,Attend.LessonTimeID,Attend.AtStateID,Attend.Remark,Attend.Lessons as CurrentLessons,Attend.SignOn,Attend.SignOut,Attend.Price,Attend.StuCourseID,Attend.MakeUp,
                                    StuClass.StudentID,StuClass.StudentName,StuClass.StuClassID,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QType,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,
                                    LessonTime.ClassID
                                    from Attend,LessonTime,StuClass
                                    where Attend.LessonTimeID = LessonTime.LessonTimeID 
                                    and Attend.StuClassID = StuClass.StuClassID
                                    and LessonTime.LessonTimeID = @LessonTimeID order by StuClass.StudentName asc";

                // The lesson ID is passed as a typed integer parameter rather than built into the
                // SQL text.
                comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;

                comm.CommandText = strSql;
                // Pager.accRecord runs the command while the connection is still open inside the
                // using block.
                DataTable table = Pager.accRecord(comm, record);
                return table;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the roll-call list from StudentManager.GetStudent; each item shows the student
        /// name and carries the StuClassID as its value, which btnExe_Click sends to
        /// InsertAttendTran.
        /// </summary>
        void BindStudents()
        {
            // Both filters are true only while Show all is unchecked; GetStudent decides what they
            // filter.
            bool AS = !cbxShowAll.Checked;
            bool AC = !cbxShowAll.Checked;
            lbxStudents.Items.Clear();
            DataTable table = Kernel.StudentManager.GetStudent(int.Parse(Request.QueryString["LessonTimeID"]), true, AS, AC);
            foreach (DataRow row in table.Rows)
            {
                string StudentName = row["StudentName"].ToString();
                int StuClassID = (int)row["StuClassID"];

                decimal Lessons = (decimal)row["Lessons"];
                decimal CourseProgress = (decimal)row["CourseProgress"];
                int QType = (int)row["QType"];
                object ExpiryDate = row["ExpiryDate"];

                DateTime DateAndTime = (DateTime)row["DateAndTime"];
                DateTime LessonStartDate = (DateTime)LessonInfo["StartDate"];
                // True when the student enrolled after this lesson started; it feeds the status
                // suffix below.
                bool IsFitLesson = DateAndTime > LessonStartDate;

                // The status suffix is added only in Show all mode.
                if (cbxShowAll.Checked)
                {
                    //状态
                    StudentName += swq.Web.StuNameState(IsFitLesson, QType, Lessons, CourseProgress, ExpiryDate);
                }
                lbxStudents.Items.Add(new ListItem(StudentName, StuClassID.ToString()));
            }
        }

        /// <summary>
        /// Re-reads the lesson from the database, not from ViewState, to fill the header labels and
        /// the editable subject, video and remark boxes.
        /// </summary>
        void BindLessonTime()
        {
            DataTable table = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));
            tbxSubject.Text = table.Rows[0]["Subject"].ToString();
            // With Lessons 1.5 and LessonMinute 40 this gives "<b>1.5</b>  (60分钟)"; the "0.##"
            // format drops trailing zeros, so 2.00 shows as "2".
            labLessons.Text = "<b>" + ((decimal)(table.Rows[0]["Lessons"])).ToString("0.##") + "</b>  (" + (((decimal)table.Rows[0]["Lessons"]) * (int)(table.Rows[0]["LessonMinute"])).ToString("0.##") + "分钟)";

            // The lesson default is cached so the state drop-down handler can reset tbxLessons
            // without a database call.
            ViewState["Lessons"] = table.Rows[0]["Lessons"];
            ViewState["ClassType"] = table.Rows[0]["ClassType"];
            ViewState["SetParameters"] = table.Rows[0]["SetParameters"];

            tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");
            tbxVideoUrl.Text = table.Rows[0]["VideoUrl"].ToString();
            tbxCourseRemark.Text = table.Rows[0]["Remark"].ToString();

            // Produces "yyyy-MM-dd HH:mm-HH:mm": the full start date and time, then only the end
            // time.
            labDateAndTime.Text = ((DateTime)table.Rows[0]["StartDate"]).ToString("yyyy-MM-dd HH:mm") + ((DateTime)table.Rows[0]["EndDate"]).ToString("-HH:mm");
            int LessonType = (int)table.Rows[0]["LessonType"];
            int Place = swq.Tools.GetInt(table.Rows[0]["Place"]);

            // Only LessonType 0 (make-up) sets the label: Place 0 gives the "own" variant, any
            // other place the "other" variant. Other types keep the label's markup text.
            if (LessonType == 0)
            {
                if (Place == 0)
                    labLessonType.Text = "补课(本)";
                else
                    labLessonType.Text = "补课(他)";
            }
        }
        #endregion

        #region 事件
        #region GridView
        /// <summary>
        /// Enters edit mode for the clicked row; the rebind lets RowDataBound set up that row's
        /// edit controls.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        /// <summary>
        /// Reads the edit row's controls, recalculates the teacher-entered price when required,
        /// saves through UpdateAttendTran, leaves edit mode and writes a log entry.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int AttendID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            TextBox tbxCurrentLessons = (TextBox)row.FindControl("tbxCurrentLessons");

            TextBox tbxPrice = (TextBox)row.FindControl("tbxPrice");
            DropDownList ddlAtStateID = (DropDownList)row.FindControl("ddlAtStateID");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            TextBox tbxStuCourseID = (TextBox)row.FindControl("tbxStuCourseID");
            // Unparseable lesson text becomes 0, and that 0 is also used in the price calculation
            // below.
            decimal CurrentLessons = swq.Tools.GetDecimal(tbxCurrentLessons.Text, 0);
            CheckBox cbxMakeUp = (CheckBox)row.FindControl("cbxMakeUp");

            //思路：k中终端，只需考勤状态对应的Lessons、StuCourseID；
            //      老师端：可以设置本次考勤扣费金额（StuCourseID=0默认人工录入数）、可手动设置当前考勤Lessons、强制选择设置是否：补课
            if (swq.TeacherAttendStuCourse != 2 && ModuleType == ModuleType.Teacher)
            {
                // For teachers, a StuCourseID of 0 means a manually entered fee. The posted price
                // is then replaced by the row's lesson count times the unit price: 2 × 75.5
                // gives "151.00". The decimal cast throws if no row or a NULL price comes back.
                if (swq.Tools.GetInt(tbxStuCourseID.Text, 0) == 0)
                {
                    //Update。StuCourseID=0视为：手工录入考勤费用。
                    //服务器端重新计算，防止Bug被Cheat。(仅老师端有效，教务有特权)
                    decimal UnitPrice = (decimal)pi.db.getValue("Select StuClass.UnitPrice from StuClass,Attend where StuClass.StuClassID = Attend.StuClassID and Attend.AttendID = " + AttendID);
                    // The recalculated value replaces the text box value, so it reaches the update
                    // call through the same GetDecimal read as an Affairs-entered price.
                    tbxPrice.Text = (CurrentLessons * UnitPrice).ToString("f2");
                }
            }

            // Arguments in order: state, lessons, price, trimmed remark, StuCourseID (0 when the
            // text is not a number), make-up flag as 1 or 0, operator ID and the attendance ID.
            AttendManager.UpdateAttendTran(
                int.Parse(ddlAtStateID.SelectedItem.Value),
                CurrentLessons,
                swq.Tools.GetDecimal(tbxPrice.Text),
                tbxRemark.Text.Trim(),
                swq.Tools.GetInt(tbxStuCourseID.Text, 0),
                cbxMakeUp.Checked ? 1 : 0,
                UserInfo.UserID,
                AttendID
            );
            // -1 leaves edit mode before the rebind.
            GridView1.EditIndex = -1;
            Bind();

            // The log uses index 1 (student name), 2 (attendance ID) and 3 (lesson ID) of the
            // returned values.
            List<object> Infos = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttendID);
            swq.Web.InsertSysLog(string.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, Infos[1], Infos[2], Infos[3]), false, UserEvent.Update);
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }
        /// <summary>
        /// The student details are read before the delete because the join through Attend would
        /// find nothing afterwards.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int AttendID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            List<object> Infos = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttendID);
            AttendManager.DeleteAttendTran(AttendID);
            Bind();
            // The list box is rebuilt with the grid so its status text is read again from the
            // database.
            BindStudents();

            swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, Infos[1], Infos[2], Infos[3]), false, UserEvent.Delete);
        }
        /// <summary>
        /// Runs in two passes per data row: first it prepares the controls of the row in edit mode,
        /// then it hides edit and delete buttons the user may not use.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only the row being edited has the edit-template controls; DataItem is available
                // here because this runs during DataBind.
                if (GridView1.EditIndex != -1 && e.Row.RowIndex == GridView1.EditIndex)
                {
                    DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");

                    DataRowView row = e.Row.DataItem as DataRowView;
                    TextBox tbxPrice = (TextBox)e.Row.FindControl("tbxPrice");
                    TextBox tbxStuCourseID = (TextBox)e.Row.FindControl("tbxStuCourseID");
                    ddlAtStateID.SelectedValue = row["AtStateID"].ToString();

                    // A positive StuCourseID means the fee comes from the scheduled course, so the
                    // price box is locked for every module.
                    int StuCourseID = (int)row["StuCourseID"];

                    if (StuCourseID > 0)
                    {
                        //规定：排课考勤费，只读
                        tbxPrice.Enabled = false;
                    }

                    //老师考勤学员,选择补课
                    CheckBox cbxMakeUp = (CheckBox)e.Row.FindControl("cbxMakeUp");
                    cbxMakeUp.Checked = (int)row["MakeUp"] == 1 ? true : false;

                    if (ModuleType == ModuleType.Teacher)
                    {
                        // Teacher fee settings: 0 masks and locks the price and the fee source, 1
                        // locks both but shows the price, and 2 leaves both editable.
                        switch (swq.TeacherAttendStuCourse)
                        {
                            case 0:
                                tbxPrice.TextMode = TextBoxMode.Password;
                                tbxPrice.Enabled = false;
                                tbxStuCourseID.Enabled = false;
                                break;
                            case 1:
                                tbxPrice.Enabled = false;//只读
                                tbxStuCourseID.Enabled = false;//费用计算方式
                                break;
                            case 2:
                                //不变
                                break;
                        }
                    }
                }
            }

            //便利控制权限
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                #region 编辑删除
                // Both start false, so an unknown case shows no edit or delete buttons.
                bool CanEdit = false;
                bool CanDel = false;
                switch (ModuleType)
                {
                    #region 教务
                    case ModuleType.Affairs:
                    default:
                        CanEdit = IsPurview(Purviews.教务_考勤专员_编辑学员考勤);
                        CanDel = IsPurview(Purviews.教务_考勤专员_删除学员考勤);
                        break;
                    #endregion
                    #region 老师端
                    case ModuleType.Teacher:
                        CanEdit = IsPurview(Purviews.教师_教师_编辑学员考勤);
                        // Alternate rows in edit mode carry Alternate | Edit, so both states are
                        // tested.
                        if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                        {
                            bool IsCanEditLessonTimeRow = IsPurview(Purviews.教师_教师_编辑学员考勤);
                            bool IsSetAttendStates = IsPurview(Purviews.教师_教师_设置学员课堂表现);
                            // A user who may only set classroom performance keeps the edit button
                            // but cannot change the attendance state or the lesson count.
                            if (!IsCanEditLessonTimeRow && IsSetAttendStates)
                            {
                                ((DropDownList)e.Row.FindControl("ddlAtStateID")).Enabled = false;
                                ((TextBox)e.Row.FindControl("tbxCurrentLessons")).Enabled = false;
                            }
                        }
                        CanDel = IsPurview(Purviews.教师_教师_删除学员考勤);

                        if (!CanEdit)
                        {
                            // The classroom-performance permission alone is enough to show the
                            // edit button.
                            CanEdit = IsPurview(Purviews.教师_教师_设置学员课堂表现);
                        }

                        #region 考勤日期
                        DateTime StartDate = (DateTime)LessonInfo["StartDate"];
                        //负数为无限制
                        if (swq.HandAttendDays > -1)
                        {
                            // The same day window as in Page_Load; once it has passed, teachers
                            // can neither edit nor delete.
                            if (StartDate.Date.AddDays(swq.HandAttendDays) < cDateTime.Now.Date)
                            {
                                CanEdit = false;//不可编辑
                                CanDel = false;//不可删除
                            }
                        }
                        #endregion
                        break;
                    #endregion
                }

                if (!CanEdit)
                {
                    // Hides the buttons rather than only disabling them.
                    swq.Web.VisualEditButtons(e.Row);
                }

                if (!CanDel)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
                #endregion
            }
        }
        #endregion
        #region 教务点名
        /// <summary>
        /// Inserts attendance for every selected student, sends sign-in messages by module setting,
        /// then refreshes the page and logs who attended and who failed.
        /// </summary>
        protected void btnExe_Click(object sender, EventArgs e)
        {
            //权限
            switch (ModuleType)
            { 
                //教务
                case ModuleType.Affairs:
                default:
                    CallPurview(Purviews.教务_考勤专员_录入学员考勤);
                    break;
                //老师端
                case ModuleType.Teacher:
                    CallPurview(Purviews.教师_教师_给自己学员考勤);
                    break;
            }

            // Collects the StuClassIDs of the selected list items.
            StringID stdids = new StringID();
            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                if (lbxStudents.Items[i].Selected)
                {
                    stdids.Items.Add(int.Parse(lbxStudents.Items[i].Value));
                }
            }

            if (stdids.Items.Count > 0)
            {
                int LessonTimeID = int.Parse(Request.QueryString["LessonTimeID"]);

                // The returned set holds StuClassIDs whose insert failed; they are skipped for
                // messages and reported below. Unparseable lesson text is passed as -1.
                StringID ci = AttendManager.InsertAttendTran(
                    LessonTimeID, 
                    stdids, 
                    int.Parse(ddlAtStateID.SelectedValue), 
                    null, 
                    tbxRemark.Text.Trim(), 
                    swq.Tools.GetDecimal(tbxLessons.Text, -1),
                    UserInfo.UserID,
                    UserInfo.TrueName);

                // Affairs sends messages only when ManualAttendMessage is 2; teachers send them
                // when it is 1 or 2. With 1, only teacher roll calls notify students.
                switch (ModuleType)
                {
                    //教务端考勤。
                    case ModuleType.Affairs:
                    default:
                        //学员消息通知。
                        if (swq.ManualAttendMessage == 2)
                        {
                            DataTable dt = VELLEREN.db.Attend.GetAttends(LessonTimeID, stdids);
                            foreach (DataRow r in dt.Rows)
                            {
                                int StuClassID = (int)r["StuClassID"];
                                // Students whose insert failed get no sign-in message.
                                if (!ci.Items.Contains(StuClassID))
                                {
                                    //成功
                                    int StudentID = (int)r["StudentID"];
                                    int AttendID = (int)r["AttendID"];
                                    swq.SystemMsg.Event_SignIn(StudentID, AttendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                                }
                            }
                        }
                        break;
                    //老师端点名
                    case ModuleType.Teacher:
                        //学员消息通知。
                        if (swq.ManualAttendMessage >= 1)
                        {
                            DataTable dt = VELLEREN.db.Attend.GetAttends(LessonTimeID, stdids);
                            foreach (DataRow r in dt.Rows)
                            {
                                int StuClassID = (int)r["StuClassID"];
                                if (!ci.Items.Contains(StuClassID))
                                {
                                    //成功
                                    int StudentID = (int)r["StudentID"];
                                    int AttendID = (int)r["AttendID"];
                                    swq.SystemMsg.Event_SignIn(StudentID, AttendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                                }
                            }
                        }
                        break;
                }

                Bind();
                BindStudents();//重新显示学员信息，因为点名后学员课时数会减少。


                // Looks up the names of all selected students for the log entry.
                StringArr stuname = new StringArr();
                if (stdids.Items.Count > 0)
                {
                    // The IDs are parsed integers, placed into the IN list through stdids.Ids.
                    DataTable dt = pi.db.getDT(string.Format("select studentname from stuclass where stuclassid in ({0})", stdids.Ids));
                    foreach (DataRow r in dt.Rows)
                    {
                        string StudentName = r[0].ToString();
                        stuname.Items.Add(StudentName);
                    }
                }
                swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，排课号：{2}。", UserInfo.TrueName, stuname.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);


                // Reports the failed students by name in the log and on screen.
                if (ci.Items.Count > 0)
                {
                    StringArr stunames = new StringArr();
                    DataTable dt = pi.db.getDT(string.Format("select StudentName,StuCourseID from StuClass where StuClassID in ({0})", ci.Ids));

                    int zeroCourse = 0;
                    foreach (DataRow r in dt.Rows)
                    {
                        string StudentName = r[0].ToString();
                        // Each name is added once, even if a student has several StuClass rows.
                        if (!stunames.Items.Contains(StudentName))
                        {
                            int StuCourseID = (int)r[1];
                            if (StuCourseID == 0)
                            {
                                stunames.Items.Add(StudentName);
                                zeroCourse++;
                            }
                            else
                            {
                                stunames.Items.Add(StudentName);
                            }
                        }
                    }
                    swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤失败人员：{1}，排课号：{2}。", UserInfo.TrueName, stunames.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);

                    // zeroCourse counts failed students with StuCourseID 0; when there are none,
                    // the message mentions only used-up lessons, otherwise it adds insufficient
                    // wallet balance.
                    if (zeroCourse == 0)
                    {
                        Message.Show("以下同学课时已上完：" + stunames.Ids + "。", MessageMode.Script);
                    }
                    else
                    {
                        Message.Show("以下同学课时已上完或钱包余额不足：" + stunames.Ids + "。", MessageMode.Script);
                    }
                }
            }
            else
            {
                // Nothing was selected, so nothing is inserted and only the hint is shown.
                Message.Show("未选中学员，请从学员名单簿中选择学员，按住鼠标、Shift或Ctrl可多选。", MessageMode.SelfClick);
            }
        }
        #endregion

        /// <summary>
        /// Selects every student in the roll-call list on the server.
        /// </summary>
        protected void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                lbxStudents.Items[i].Selected = true;
            }
        }
        /// <summary>
        /// Clears the selection of every student in the list.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < lbxStudents.Items.Count; i++)
            {
                lbxStudents.Items[i].Selected = false;
            }
        }
        /// <summary>
        /// Saves the lesson subject (untrimmed), the trimmed remark and the video URL for the
        /// lesson in the query string.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            VELLEREN.db.LessonTime.UpdateLessonTimeTran(tbxSubject.Text, tbxCourseRemark.Text.Trim(), tbxVideoUrl.Text.Trim(), int.Parse(Request.QueryString["LessonTimeID"]));

            Message.Show("保存成功！", MessageMode.Script);
        }
        /// <summary>
        /// Toggling Show all rebuilds the list with the other filter values and status suffixes.
        /// </summary>
        protected void cbxAll_CheckedChanged(object sender, EventArgs e)
        {
            BindStudents();
        }

        /// <summary>
        /// Whatever state is chosen, the lesson count box is reset to the lesson's default count
        /// cached by BindLessonTime.
        /// </summary>
        protected void ddlAtStateID_SelectedIndexChanged(object sender, EventArgs e)
        {
            string AtStateID = ddlAtStateID.SelectedValue;
            tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");
        }
        #endregion
    }
}
