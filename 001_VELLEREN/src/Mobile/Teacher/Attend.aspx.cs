/*
 * Lets a class's teachers take and edit attendance for one scheduled lesson, chosen by the classid
 * and LessonTimeID query values. On first load it keeps the class row and the lesson row in
 * ViewState. It disables roll call for future lessons and for lessons past the HandAttendDays
 * window, and checks the user against the head teacher, class teacher, lesson teacher and
 * assistant. It then fills the attendance repeater, the student checklist and the lesson header.
 * The roll-call button inserts attendance for the ticked students, may send sign-in messages,
 * rebinds and writes logs. Repeater commands put one row into edit mode through the
 * ViewState-backed id property, update or delete that row, and always rebind afterwards.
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
using VELLEREN.Kernel;
using System.Reflection;
using VELLEREN;
namespace VELLEREN.Mobile.Teacher
{
    public partial class Attend : m.autoUserInfo
    {
        /// <summary>
        /// Reads the first row of the class table stored in ViewState by the first, non-postback
        /// load; ViewState carries it across postbacks, so it fails if read before that load has
        /// run.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }
        /// <summary>
        /// Same pattern for the lesson row; BindStudents and repBlock_ItemDataBound read StartDate
        /// from it on postbacks without querying the lesson again.
        /// </summary>
        private DataRow LessonInfo
        {
            get { return ((DataTable)ViewState["LessonInfo"]).Rows[0]; }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // The purview calls run on every request, postbacks included, before any control is
            // set up or any query value is parsed.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
            col_ClassControlPanel1.SelectedButton = VELLEREN.Mobile.User_Col.ClassControlPanelButtons.kaoqin;
            JScript.StringLenTips(tbxCourseRemark);
            //按照系统设置修改可编辑的消课课时
            tbxLessons.Enabled = swq.AttendEditLessons == 1;
            // Any non-empty action value hides the header and the class control panel; the value
            // itself is never inspected.
            if (!string.IsNullOrEmpty(Request.QueryString["action"]))
            {
                col_Header1.Visible = false;
                col_ClassControlPanel1.Visible = false;
            }
            // Both values are parsed on every request, so a missing or non-integer classid or
            // LessonTimeID throws here even on postbacks; QueryString lookups ignore case, so
            // classid and ClassID read the same value.
            int jsClassID = int.Parse(Request.QueryString["classid"]);
            int jsLessonTimeID = int.Parse(Request.QueryString["LessonTimeID"]);
            // The only difference between the branches is wxupload: it is 0 when swq.wx is 1 and 1
            // for any other value, and both branches register the script under the same
            // _mt_classid key.
            if (swq.wx == 1)
            {
                JScript.AddJs("_mt_classid", "var ClassID = " + jsClassID + "; var LessonTimeID=" + jsLessonTimeID + "; var wxupload=0;");
            }
            else
            {
                JScript.AddJs("_mt_classid", "var ClassID = " + jsClassID + "; var LessonTimeID=" + jsLessonTimeID + "; var wxupload=1;");
            }
            if (!IsPostBack)
            {
                #region 执行消课操作
                // Whole DataTables go into ViewState so later postbacks can use ClassInfo and
                // LessonInfo without another query.
                ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                ViewState["LessonInfo"] = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));
                // A missing head teacher becomes -1 and a missing assistant becomes 0; the
                // assistant is added to the allowed list only when it is above 0.
                int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                int TeacherID = (int)ClassInfo["TeacherID"];
                int LTeacherID = (int)LessonInfo["TeacherID"];
                int AssistantID = swq.Tools.GetInt(LessonInfo["AssistantID"], 0);
                // The lesson's default count is kept in ViewState so
                // rblAtStateID_SelectedIndexChanged can restore it later; "0.##" shows 2.50 as
                // "2.5" and 2.00 as "2".
                ViewState["Lessons"] = LessonInfo["Lessons"];
                ViewState["ClassType"] = ClassInfo["ClassType"];
                ViewState["SetParameters"] = ClassInfo["SetParameters"];
                tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");
                DateTime StartDate = (DateTime)LessonInfo["StartDate"];
                
                // Only the date parts are compared, so a lesson later today still allows roll
                // call.
                if (StartDate.Date > cDateTime.Now.Date)
                {
                    btnExe.Enabled = false;
                }
                // A HandAttendDays of -1 turns the window off. With 3, a lesson on day D stays
                // open through D+3 and is locked from D+4, because the test is strictly less than
                // today.
                if (swq.HandAttendDays > -1)
                {
                    if (StartDate.Date.AddDays(swq.HandAttendDays) < cDateTime.Now.Date)
                    {
                        btnExe.Enabled = false;
                    }
                }
                StringID allows = new StringID();
                allows.Items.Add(HeadTeacherID);
                allows.Items.Add(TeacherID);
                allows.Items.Add(LTeacherID);
                if (AssistantID > 0)
                    allows.Items.Add(AssistantID);
                
                // Access needs two things: the user must be one of the allowed IDs, and the lesson
                // must belong to the class given in the query. A lesson ID paired with another
                // class's ID is refused even when the user teaches that lesson.
                bool PageAccess = allows.Items.Contains(UserInfo.UserID) && swq.Tools.GetInt(LessonInfo["ClassID"], 0) == jsClassID;
                if (!PageAccess)
                {
                    Message.Show("非法考勤，只能是班级班主任、班级主讲老师、本节课老师、本节课助教可以操作。", MessageMode.Redirect);
                }
                // Bind fills the attendance repeater, BindStudents fills the checklist from the
                // same LessonTimeID, and BindLessonTime fills the header fields.
                Bind();
                BindStudents();
                BindLessonTime();
                hlkWX.DataBind();
                hlkSMS.DataBind();
                #endregion
            }
        }
        /// <summary>
        /// Shows 20 attendance rows per page; Pager.PagerButton renders the paging links from the
        /// same VirtualRecord after the query has filled it.
        /// </summary>
        private void Bind()
        {
            VirtualRecord vRecord = new VirtualRecord();
            vRecord.PageSize = 20;
            vRecord.AllShow = false;//显示分页按钮
            vRecord.Mobile = true;
            repBlock.DataSource = bind(vRecord, int.Parse(Request.QueryString["LessonTimeID"]));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(vRecord);

        }
        /// <summary>
        /// Returns one row per attendance record of the lesson, joined to its enrolment row and
        /// sorted by student name. Attend.Lessons is renamed CurrentLessons because
        /// StuClass.Lessons is selected as well, and repBlock_ItemDataBound reads the renamed
        /// column. OleDb matches parameters by position, so the single placeholder takes the single
        /// added parameter. Pager.accRecord runs the command and returns the requested page.
        /// </summary>
        private DataTable bind(VirtualRecord record, int LessonTimeID)
        {
            using (OleDbConnection Connection = new OleDbConnection(db.ConnectionString))
            {
                Connection.Open();
                OleDbCommand Command = new OleDbCommand();
                Command.Connection = Connection;
                string safeSQL = @"
                                    Select Attend.AttendID,Attend.LessonTimeID,Attend.AtStateID,Attend.Remark,Attend.Lessons as CurrentLessons,Attend.Price,Attend.SignOn,Attend.SignOut,Attend.StuCourseID,Attend.MakeUp,
                                    StuClass.StudentID,StuClass.StudentName,StuClass.StuClassID,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QType,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,
                                    LessonTime.ClassID
                                    from Attend,LessonTime,StuClass
                                    where Attend.LessonTimeID = LessonTime.LessonTimeID 
                                    and Attend.StuClassID = StuClass.StuClassID
                                    and LessonTime.LessonTimeID = @LessonTimeID order by StuClass.StudentName asc";
                Command.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                Command.CommandText = safeSQL;
                DataTable dt = Pager.accRecord(Command, record);
                return dt;
            }
        }
        private void BindStudents()
        {
            // none and flag are always equal: both are true when the show-all box is unchecked and
            // false when it is checked.
            bool none = cbxShowAll.Checked ? false : true;
            bool flag = cbxShowAll.Checked ? false : true;
            cblStudents.Items.Clear();
            DataTable dt = StudentManager.GetStudent(int.Parse(Request.QueryString["LessonTimeID"]), true, none, flag);
            foreach (DataRow dr in dt.Rows)
            {
                string text = dr["StudentName"].ToString();
                int value = (int)dr["StuClassID"];
                decimal lessons = (decimal)dr["Lessons"];
                decimal courseprogress = (decimal)dr["CourseProgress"];
                int qtype = (int)dr["QType"];
                object ExpiryDate = dr["ExpiryDate"];
                DateTime DateAndTime = (DateTime)dr["DateAndTime"];
                DateTime StartDate = (DateTime)LessonInfo["StartDate"];
                // ContinueChange is true when the enrolment time is after the lesson start. It
                // only affects the name suffix, which is added only when showing all students.
                bool ContinueChange = DateAndTime > StartDate;
                if (cbxShowAll.Checked)
                {
                    text += swq.Web.StuNameState(ContinueChange, qtype, lessons, courseprogress, ExpiryDate);
                }
                // Each checkbox value is the StuClassID, which btnExe_Click collects for
                // attendance.
                cblStudents.Items.Add(new ListItem(text, value.ToString()));
            }
        }
        private void BindLessonTime()
        {
            // Reloads the lesson rather than using LessonInfo, so a subject or remark saved by
            // btnSave_Click shows up on the next first load.
            DataTable dt = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));
            tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
            tbxCourseRemark.Text = dt.Rows[0]["Remark"].ToString();
            // Shows start date and time, then the end time after a dash, so a lesson reads like
            // "yyyy-MM-dd HH:mm-HH:mm".
            labDateAndTime.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("yyyy-MM-dd HH:mm") + ((DateTime)dt.Rows[0]["EndDate"]).ToString("-HH:mm");
            int rtype = (int)dt.Rows[0]["LessonType"];
            int ptype = swq.Tools.GetInt(dt.Rows[0]["Place"]);//0(本)1(他)
            // Only LessonType 0 writes a label, choosing the text by whether Place is 0. Other
            // lesson types leave the label as the markup defines it.
            if (rtype == 0)
            {
                if(ptype == 0)
                    labLessonType.Text = "补课(本)";
                else
                    labLessonType.Text = "补课(他)";
            }
        }
        //老师点名
        protected void btnExe_Click(object sender, EventArgs e)
        {
            // Roll call needs a purview of its own beyond the page-view one. When no box is ticked
            // the handler does nothing further, not even a rebind.
            CallPurview(Purviews.教师_教师_给自己学员考勤);
            StringID allows = new StringID();//允许考勤对象
            for (int i = 0; i < cblStudents.Items.Count; i++)
            {
                if (cblStudents.Items[i].Selected)
                {
                    allows.Items.Add(int.Parse(cblStudents.Items[i].Value));
                }
            }
            if (allows.Items.Count > 0)
            {
                int LessonTimeID = int.Parse(Request.QueryString["LessonTimeID"]);
                // An unparsable lesson count is passed on as -1. The returned set holds the
                // StuClassIDs the insert rejected, and only those are reported as failures below.
                StringID fails = AttendManager.InsertAttendTran(LessonTimeID, allows, int.Parse(rblAtStateID.SelectedValue), null, tbxRemark.Text.Trim(), swq.Tools.GetDecimal(tbxLessons.Text, -1));
                //老师手动考勤需要微信统一推送提示
                if (swq.ManualAttendMessage >= 1)
                {
                    // Sign-in messages go only to the selected enrolments whose StuClassID is not
                    // in the failed set, one per attendance row returned for this lesson.
                    DataTable allowlist = VELLEREN.db.Attend.GetAttends(LessonTimeID, allows);
                    foreach (DataRow dr in allowlist.Rows)
                    {
                        int id = (int)dr["StuClassID"];
                        if (!fails.Items.Contains(id))
                        {
                            int StudentID = (int)dr["StudentID"];
                            int AttendID = (int)dr["AttendID"];
                            swq.SystemMsg.Event_SignIn(StudentID, AttendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                        }
                    }
                }
                // Rebinding after the insert makes the repeater show the new rows and reloads the
                // checklist, which clears the ticks.
                Bind();
                BindStudents();
                //记录日志
                StringArr alNames = new StringArr();
                // Inside the outer check this is always true, so the name lookup always runs for a
                // non-empty selection.
                if (allows.Items.Count > 0)
                {
                    DataTable ndt = pi.db.getDT(string.Format("select studentname from stuclass where stuclassid in ({0})", allows.Ids));
                    foreach (DataRow dr in ndt.Rows)
                    {
                        string name = dr[0].ToString();
                        alNames.Items.Add(name);
                    }
                }
                swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，排课号：{2}。", UserInfo.TrueName, alNames.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);
                // Failed names are de-duplicated before logging and display, while the success log
                // keeps every name the query returns.
                if (fails.Items.Count > 0)
                {
                    StringArr faNames = new StringArr();
                    DataTable ndt = pi.db.getDT(string.Format("select StudentName from StuClass where StuClassID in ({0})", fails.Ids));
                    foreach (DataRow dr in ndt.Rows)
                    {
                        string name = dr[0].ToString();
                        if (!faNames.Items.Contains(name))
                            faNames.Items.Add(name);
                    }
                    swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤失败人员对象：{1}，排课号：{2}。", UserInfo.TrueName, faNames.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);
                    Message.Show("以下同学课时已上完或钱包余额不足：" + faNames.Ids + "。", MessageMode.Script);
                }
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The remark is trimmed but the subject is saved as typed.
            db.LessonTime.UpdateLessonTimeTran(tbxSubject.Text, tbxCourseRemark.Text.Trim(), int.Parse(Request.QueryString["LessonTimeID"]));
            Message.Show("保存成功！", MessageMode.Script);
        }

        protected void cbxShowAll_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilding the list also clears every tick, so the show-all box resets the
            // selection.
            BindStudents();
        }
        protected void cbxAll_CheckedChanged(object sender, EventArgs e)
        {
            // Sets every student to the state of the select-all box, whichever way it was toggled.
            for (int i = 0; i < cblStudents.Items.Count; i++)
            {
                cblStudents.Items[i].Selected = cbxAll.Checked;
            }
        }
        /// <summary>
        /// 标识正在编辑的项目
        /// </summary>
        public int id
        {
            get
            {
                // Falls back to -1 when nothing is stored, meaning no repeater row is in edit
                // mode.
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        
        /// <summary>
        /// 编辑||修改||删除
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // The command argument is the AttendID; repBlock_ItemDataBound compares each row's
            // AttendID with id to pick the row shown in edit mode.
            if (e.CommandName == "Edit")
            {
                #region 编辑
                id = int.Parse(e.CommandArgument.ToString());
                #endregion
            }
            else if (e.CommandName == "Cancel")
            {
                #region 取消编辑
                id = -1;
                #endregion
            }

            else if (e.CommandName == "Update")
            {
                #region 修改
                //修改考勤对象
                int i = Convert.ToInt32(e.CommandArgument);
                // FindControl looks only inside the clicked row, and this local tbxLessons hides
                // the page-level box of the same name.
                TextBox tbxLessons = (TextBox)e.Item.FindControl("tbxLessons");
                TextBox tbxPrice = (TextBox)e.Item.FindControl("tbxPrice");
                DropDownList ddlAtStateID = (DropDownList)e.Item.FindControl("ddlAtStateID");
                TextBox tbxRemark = (TextBox)e.Item.FindControl("tbxRemark");
                CheckBox cbxMakeUp = (CheckBox)e.Item.FindControl("cbxMakeUp");
                TextBox tbxStuCourseID = (TextBox)e.Item.FindControl("tbxStuCourseID");
                // Unless TeacherAttendStuCourse is 2, a row with no StuCourseID gets its price
                // recomputed from the lessons times the enrolment unit price, overwriting whatever
                // was typed. For example, 1.5 lessons at 120 gives "180.00".
                if (swq.TeacherAttendStuCourse != 2)
                {
                    if (swq.Tools.GetInt(tbxStuCourseID.Text, 0) == 0)
                    {
                        decimal price = (decimal)pi.db.getValue(string.Format("Select StuClass.UnitPrice from StuClass,Attend where StuClass.StuClassID = Attend.StuClassID and Attend.AttendID = {0}", i));
                        tbxPrice.Text = (swq.Tools.GetDecimal(tbxLessons.Text) * price).ToString("f2");
                    }
                }
                AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedItem.Value), swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), swq.Tools.GetInt(tbxStuCourseID.Text, 0), cbxMakeUp.Checked ? 1 : 0, UserInfo.UserID, i);
                // Resetting id before the final Bind renders every row in view mode again.
                id = -1;
                DataTable dt = VELLEREN.db.Attend.GetAttendInfo(i);
                string className = dt.Rows[0]["ClassName"].ToString();
                string startDate = dt.Rows[0]["StartDate"].ToString();
                string studentName = dt.Rows[0]["StudentName"].ToString();
                string actionLog = string.Format("<员工>于<日期>编辑了{0}号考勤，隶属于学员：{1}，班级：{2}，上课时间：{3}。", i, studentName, className, startDate);
                swq.Web.InsertSysLog(actionLog, false, UserEvent.Update);
                #endregion
            }           
            else if (e.CommandName == "Delete")
            {
                #region 删除
                #region info
                // Details are read before the delete so the log can still name the student, class
                // and lesson time.
                int i = Convert.ToInt32(e.CommandArgument);
                DataTable dt = VELLEREN.db.Attend.GetAttendInfo(i);
                string className = dt.Rows[0]["ClassName"].ToString();
                string startDate = dt.Rows[0]["StartDate"].ToString();
                string studentName = dt.Rows[0]["StudentName"].ToString();
                #endregion
                AttendManager.DeleteAttendTran(i);
                // The checklist is rebuilt after a delete, along with the final Bind.
                BindStudents();
                string actionLog = string.Format("<员工>于<日期>删除了{0}号考勤，隶属于学员：{1}，班级：{2}，上课时间：{3}。", i, studentName, className, startDate);
                swq.Web.InsertSysLog(actionLog, false, UserEvent.Delete);
                #endregion
            }
            // Every command, including Edit and Cancel, ends with a rebind, which is what switches
            // rows between the view and edit panels.
            Bind();
        }
        /// <summary>
        /// alltype is true only for the one data row whose AttendID equals id; only that row's edit
        /// fields are filled and locked below. Header and footer rows skip both blocks.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            bool alltype = false;
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                #region 编辑、查看状态控制
                DataRowView drv = (DataRowView)e.Item.DataItem;
                string RecordID = drv["AttendID"].ToString();
                if (RecordID != id.ToString())
                {
                    #region 查看
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                    #endregion
                }
                else
                {
                    #region 编辑
                    alltype = true;
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                    #endregion
                }
                #endregion

            }
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                #region 权限
                if (alltype)
                {
                    TextBox tbxLessons = (TextBox)e.Item.FindControl("tbxLessons");
                    TextBox tbxPrice = (TextBox)e.Item.FindControl("tbxPrice");
                    TextBox tbxStuCourseID = (TextBox)e.Item.FindControl("tbxStuCourseID");
                    DropDownList ddlAtStateID = (DropDownList)e.Item.FindControl("ddlAtStateID");
                    CheckBox cbxMakeUp = (CheckBox)e.Item.FindControl("cbxMakeUp");
                    Control trPrice = e.Item.FindControl("trPrice");
                    DataRowView dr = e.Item.DataItem as DataRowView;
                    // Fills the edit fields from the bound row, using CurrentLessons, the renamed
                    // Attend.Lessons column from bind.
                    tbxLessons.Text = ((decimal)dr["CurrentLessons"]).ToString("0.##");
                    tbxPrice.Text = ((decimal)dr["Price"]).ToString("0.##");
                    ddlAtStateID.SelectedValue = dr["AtStateID"].ToString();
                    cbxMakeUp.Checked = (int)dr["MakeUp"] == 0 ? false : true;
                    int StuCourseID = (int)dr["StuCourseID"];
                    // A row tied to a StuCourseID always has its price locked, whatever
                    // TeacherAttendStuCourse allows.
                    if (StuCourseID > 0)
                    {
                        tbxPrice.Enabled = false;
                    }
                    bool EditAtt = IsPurview(Purviews.教师_教师_编辑学员考勤);
                    bool ClassStatePurv= IsPurview(Purviews.教师_教师_设置学员课堂表现);
                    // A user with the class-performance purview but without the edit purview keeps
                    // the remark and make-up fields, but state and lessons are locked.
                    if(!EditAtt & ClassStatePurv)
                    {
                        ddlAtStateID.Enabled = false;
                        tbxLessons.Enabled = false;
                    }
                    //老师编辑考勤时是否显示单价
                    switch (swq.TeacherAttendStuCourse)
                    {
                        // A value other than 0 or 1 matches neither case, so price and course
                        // fields keep whatever the lines above set.
                        case 0:  //不显示
                            trPrice.Visible = false;
                            tbxPrice.Enabled = false;
                            tbxStuCourseID.Enabled = false;
                            break;
                        case 1:  //显示不可编辑
                            tbxPrice.Enabled = false;//默认为编辑状态，要判断权限进行非权限修改锁定
                            tbxStuCourseID.Enabled = false;
                            break;
                    }
                }
                // Edit stays enabled for anyone with either the edit purview or the
                // class-performance purview, while delete needs its own purview.
                bool canedit = IsPurview(Purviews.教师_教师_编辑学员考勤);
                bool candel = IsPurview(Purviews.教师_教师_删除学员考勤);
                if (!canedit)//没有编辑权限，但是有可能具有设置学员课堂表现权限
                {
                    canedit = IsPurview(Purviews.教师_教师_设置学员课堂表现);
                }
                DateTime datetime = (DateTime)LessonInfo["StartDate"];
                // The same HandAttendDays window as Page_Load, measured from the lesson start,
                // disables both edit and delete on every row once it has passed.
                if (swq.HandAttendDays > -1)
                {
                    if (datetime.Date.AddDays(swq.HandAttendDays) < cDateTime.Now.Date)
                    {
                        canedit = false;
                        candel = false;
                    }
                }
                if (!canedit)
                {
                    LinkButton idEdit = (LinkButton)e.Item.FindControl("lbnEdit");
                    idEdit.Enabled = false;
                }
                if (!candel)
                {
                    LinkButton idDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    idDelete.Enabled = false;
                    // Clearing OnClientClick drops the confirmation script from the disabled
                    // delete link.
                    idDelete.OnClientClick = "";//非老师点名1章删除按钮  没有不删除客户端提示信息
                }
                #endregion
            }
        }
        protected void rblAtStateID_SelectedIndexChanged(object sender, EventArgs e)
        {
            //考勤方式与课时列表
            string AtStateID = rblAtStateID.SelectedValue;
            // Whichever state is picked, the lesson count goes back to the lesson's default stored
            // in ViewState, undoing any manual edit.
            tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");
        }
    }
}
