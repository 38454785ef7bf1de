/*
 * Mobile page for taking and editing attendance for one scheduled lesson of one class, identified
 * by the ClassID and LessonTimeID query-string values. On first load it caches the class and
 * lesson rows in ViewState and fills three areas: the paged repeater of existing attendance
 * records (Bind and bind), the check-box list of enrolled students (BindStudents) and the lesson
 * subject and remark fields (BindLessonTime). Roll call posts the checked students to
 * btnExe_Click, which inserts attendance, may send sign-in messages, rebinds and writes system
 * logs. Repeater commands switch a row into edit mode through the id property and update or delete
 * single records. ClassInfo and LessonInfo read ViewState, so they only work after the first-load
 * branch of Page_Load has stored the tables.
 */
using System;
using System.Data;
using static VELLEREN.swq;

namespace VELLEREN.Mobile.Class
{
    public partial class Attend : VELLEREN.m.autoUserInfo
    {
        #region 属性
        /// <summary>
        /// First row of the class table stored in ViewState on first load; reading it before that
        /// fails on the null cast, and an empty table fails on Rows[0].
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }

        /// <summary>
        /// First row of the lesson-time table stored on first load; the first-load code copies its
        /// Lessons into ViewState and BindStudents reads its StartDate on every rebind.
        /// </summary>
        private DataRow LessonInfo
        {
            get { return ((DataTable)ViewState["LessonInfo"]).Rows[0]; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission checks and header settings run on every request, postbacks included,
            // before any data is loaded.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览);
            col_Header1.SelectedModule = User_Col.Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = User_Col.ClassControlPanelButtons.kaoqin;

            JScript.StringLenTips(tbxCourseRemark);
            // The lesson count entered for a roll call can only be changed when AttendEditLessons
            // is 1; otherwise the box keeps the lesson's own count filled in below.
            tbxLessons.Enabled = AttendEditLessons == 1;

            // The script variables are emitted on every request, not only on first load. Both ids
            // pass through int.Parse, so the generated script holds plain integers and a missing
            // or non-numeric query value throws instead.
            if (wx == 1)
            {
                JScript.AddJs("_mt_classid", "var ClassID = " + int.Parse(Request.QueryString["classid"]) + "; var LessonTimeID=" + int.Parse(Request.QueryString["LessonTimeID"]) + "; var wxupload=0;");
            }
            else
            {
                JScript.AddJs("_mt_classid", "var ClassID = " + int.Parse(Request.QueryString["classid"]) + "; var LessonTimeID=" + int.Parse(Request.QueryString["LessonTimeID"]) + "; var wxupload=1;");
            }

            if (!IsPostBack)
            {
                // The class is read with the key "ClassID" while the script above uses "classid";
                // both work because query-string lookup ignores case. The tables and the values
                // copied from them stay in ViewState so later postbacks reuse them without
                // querying again.
                ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                ViewState["LessonInfo"] = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));
                // Lessons must come back as a decimal, since the formatting below and
                // rblAtStateID_SelectedIndexChanged both unbox it with a decimal cast.
                ViewState["Lessons"] = LessonInfo["Lessons"];
                ViewState["ClassType"] = ClassInfo["ClassType"];
                ViewState["SetParameters"] = ClassInfo["SetParameters"];

                // The "0.##" format drops trailing zeros and keeps at most two decimals, e.g. 2.00
                // shows as "2" and 1.50 as "1.5".
                tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");

                // Binding happens only on first load; on postbacks the controls keep their state
                // and are rebound explicitly by the handlers that change data.
                Bind();
                BindStudents();
                BindLessonTime();

                // DataBind on just these two links evaluates their own binding expressions without
                // rebinding the rest of the page.
                hlkWX.DataBind();
                hlkSMS.DataBind();
            }
        }

        /// <summary>
        /// A fresh 20-row page descriptor is built on every call and passed through bind to
        /// Pager.accRecord and then to Pager.PagerButton, so the same object carries the paging
        /// settings into the query and out to the pager markup. Call it after any change to
        /// attendance records so the repeater shows them.
        /// </summary>
        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            vr.AllShow = false;
            vr.Mobile = true;

            repBlock.DataSource = bind(vr, int.Parse(Request.QueryString["LessonTimeID"]));
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(vr);
        }
        /// <summary>
        /// Returns one row per attendance record of the given lesson, joined to the student's
        /// enrolment row in StuClass and to the lesson's ClassID, ordered by student name.
        /// CurrentLessons aliases Attend.Lessons so it stays apart from StuClass.Lessons in the
        /// same row.
        /// </summary>
        private DataTable bind(VirtualRecord record, int LessonTimeID)
        {
            // The connection is disposed when the using block ends, so accRecord has to finish
            // reading into the DataTable before it is returned.
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand();
                comm.Connection = conn;
                string str_sql = @"
                                    Select Attend.AttendID,Attend.LessonTimeID,Attend.AtStateID,Attend.Remark,Attend.Lessons as CurrentLessons,Attend.Price,Attend.SignOn,Attend.SignOut,Attend.StuCourseID,Attend.MakeUp,
                                    StuClass.StudentID,StuClass.StudentName,StuClass.StuClassID,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QType,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,
                                    LessonTime.ClassID
                                    from Attend,LessonTime,StuClass
                                    where Attend.LessonTimeID = LessonTime.LessonTimeID 
                                    and Attend.StuClassID = StuClass.StuClassID
                                    and LessonTime.LessonTimeID = @LessonTimeID order by StuClass.StudentName asc";
                // The lesson id goes in as a typed integer parameter rather than as text inside
                // the SQL.
                comm.Parameters.Add("@LessonTimeID", System.Data.OleDb.OleDbType.Integer).Value = LessonTimeID;
                comm.CommandText = str_sql;

                DataTable dt = Pager.accRecord(comm, record);
                return dt;
            }
        }
        /// <summary>
        /// Refills the roll-call list from scratch, so any checks the user made are lost. Each
        /// item's value is the StuClassID, which btnExe_Click parses back into ids.
        /// </summary>
        private void BindStudents()
        {
            // Both flags are true when Show all is unchecked and false when it is checked; only in
            // the checked case does each name also get a state suffix below.
            bool ShowWithdrawed = !cbxShowAll.Checked;
            bool ShowGraduated = !cbxShowAll.Checked;

            cblStudents.Items.Clear();

            DataTable dt = VELLEREN.Kernel.StudentManager.GetStudent(int.Parse(Request.QueryString["LessonTimeID"]), true, ShowWithdrawed, ShowGraduated);
            foreach (DataRow dr in dt.Rows)
            {
                string StudentName = dr["StudentName"].ToString();
                int StuClassID = (int)dr["StuClassID"];
                decimal Lessons = (decimal)dr["Lessons"];
                decimal CourseProgress = (decimal)dr["CourseProgress"];
                int QType = (int)dr["QType"];
                object ExpiryDate = dr["ExpiryDate"];
                DateTime DateAndTime = (DateTime)dr["DateAndTime"];
                // The lesson start is the same for every row; a student whose enrolment
                // DateAndTime is later than the lesson StartDate counts as New.
                DateTime LessonRTime = (DateTime)LessonInfo["StartDate"];

                bool New = DateAndTime > LessonRTime;

                if (cbxShowAll.Checked)
                {
                    // The suffix changes only the visible text; the item value stays the
                    // StuClassID, so the suffix never reaches btnExe_Click.
                    StudentName += swq.Web.StuNameState(New, QType, Lessons, CourseProgress, ExpiryDate);
                }

                cblStudents.Items.Add(new System.Web.UI.WebControls.ListItem(StudentName, StuClassID.ToString()));
            }
        }
        /// <summary>
        /// Reloads the lesson row from the database instead of using LessonInfo, so subject and
        /// remark show the stored values.
        /// </summary>
        private void BindLessonTime()
        {
            DataTable lt = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["LessonTimeID"]));
            tbxSubject.Text = lt.Rows[0]["Subject"].ToString();
            tbxCourseRemark.Text = lt.Rows[0]["Remark"].ToString();
            // Shows the start date and time followed by the end time only, in the form yyyy-MM-dd
            // HH:mm-HH:mm; the end date itself is not displayed.
            labDateAndTime.Text = ((DateTime)lt.Rows[0]["StartDate"]).ToString("yyyy-MM-dd HH:mm")
                + ((DateTime)lt.Rows[0]["EndDate"]).ToString("-HH:mm");

            int LessonType = (int)lt.Rows[0]["LessonType"];
            int Place = swq.Tools.GetInt(lt.Rows[0]["Place"]);

            // The label is set only for LessonType 0, choosing between two texts by whether Place
            // is 0; other lesson types leave the label as the markup renders it.
            if (LessonType == 0)
            {
                if (Place == 0) labLessonType.Text = "补课(本)";
                else labLessonType.Text = "补课(他)";
            }
        }

        /// <summary>
        /// Roll call: collects the checked StuClassIDs, inserts attendance for all of them in one
        /// InsertAttendTran call with the chosen state, remark and lesson count, and receives back
        /// the ids that failed. Then it may send sign-in messages, rebinds both lists and writes
        /// two log entries, the first naming every selected student, failed ones included.
        /// </summary>
        protected void btnExe_Click(object sender, EventArgs e)
        {
            CallPurview(Purviews.教务_考勤专员_录入学员考勤);

            StringID ids = new StringID();

            for (int i = 0; i < cblStudents.Items.Count; i++)
            {
                if (cblStudents.Items[i].Selected)
                {
                    ids.Items.Add(int.Parse(cblStudents.Items[i].Value));
                }
            }
            // With no student checked the handler does nothing, not even a rebind.
            if (ids.Items.Count > 0)
            {
                int LessonTimeID = int.Parse(Request.QueryString["LessonTimeID"]);

                // If the lesson-count box does not parse, GetDecimal returns its fallback
                // decimal.MinusOne, so InsertAttendTran receives -1 in place of a count.
                StringID failids = VELLEREN.Kernel.AttendManager.InsertAttendTran(int.Parse(Request.QueryString["LessonTimeID"]), ids, int.Parse(rblAtStateID.SelectedValue), null, tbxRemark.Text.Trim(), swq.Tools.GetDecimal(tbxLessons.Text, decimal.MinusOne));

                // Sign-in messages go out only when ManualAttendMessage is 2. GetAttends is asked
                // for all selected ids, and rows whose StuClassID is in failids are skipped, so
                // students whose insert failed get no message.
                if (ManualAttendMessage == 2)
                {
                    DataTable attends = VELLEREN.db.Attend.GetAttends(LessonTimeID, ids);
                    foreach (DataRow dr in attends.Rows)
                    {
                        int StuClassID = (int)dr["StuClassID"];
                        if (failids.Items.Contains(StuClassID)) continue;

                        int StudentID = (int)dr["StudentID"];
                        int AttendID = (int)dr["AttendID"];
                        swq.SystemMsg.Event_SignIn(StudentID, AttendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                    }
                }

                // Both lists are rebound after the insert so the repeater shows the new records;
                // BindStudents also clears the check marks.
                Bind();
                BindStudents();

                StringArr strs = new StringArr();
                if (ids.Items.Count > 0)
                {
                    // Names are fetched with the joined ids as the IN list and no ORDER BY, so
                    // their order need not match the check-box list.
                    DataTable dtt = pi.db.getDT(string.Format("select studentname from stuclass where stuclassid in ({0})", ids.Ids));
                    foreach (DataRow dr in dtt.Rows)
                    {
                        string str = dr[0].ToString();
                        strs.Items.Add(str);
                    }
                }
                //生成系统日志
                swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，排课号：{2}。", UserInfo.TrueName, strs.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);

                // Failed students are looked up by StuClassID. A name is kept only once even if
                // several rows share it, and this de-duplicated list feeds both the log entry and
                // the script message.
                if (failids.Items.Count > 0)
                {
                    StringArr strs_fail = new StringArr();
                    DataTable dtt = pi.db.getDT(string.Format("select StudentName,StuCourseID from StuClass where StuClassID in ({0})", failids.Ids));
                    foreach (DataRow dr in dtt.Rows)
                    {
                        string str = dr[0].ToString();
                        if (!strs_fail.Items.Contains(str)) strs_fail.Items.Add(str);
                    }
                    //生成系统日志
                    swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤失败人员：{1}，排课号：{2}。", UserInfo.TrueName, strs_fail.Ids, Request.QueryString["LessonTimeID"]), false, UserEvent.Add);

                    Message.Show("以下同学课时已上完或钱包余额不足：" + strs_fail.Ids + "。", MessageMode.Script, true);
                }
            }
        }

        /// <summary>
        /// Saves subject and remark for this lesson; the remark is trimmed, the subject is saved as
        /// typed.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            db.LessonTime.UpdateLessonTimeTran(tbxSubject.Text, tbxCourseRemark.Text.Trim(), int.Parse(Request.QueryString["LessonTimeID"]));

            Message.Show("保存成功！", MessageMode.Script, true);
        }

        /// <summary>
        /// Rebinding applies the new show-all filters and name suffixes, and it also clears any
        /// student checks.
        /// </summary>
        protected void cbxShowAll_CheckedChanged(object sender, EventArgs e)
        {
            BindStudents();
        }

        /// <summary>
        /// Copies the select-all state to every item currently in the list without refreshing the
        /// list first.
        /// </summary>
        protected void cbxAll_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < cblStudents.Items.Count; i++)
            {
                cblStudents.Items[i].Selected = cbxAll.Checked;
            }
        }

        #region 绑定列表
        /// <summary>
        /// AttendID of the repeater row in edit mode, kept in ViewState across postbacks. -1, which
        /// is also the value before anything is stored, means no row is being edited;
        /// repBlock_ItemDataBound compares each row's AttendID against it.
        /// </summary>
        public int id
        {
            get { return Convert.ToInt32(ViewState["id"] ?? "-1"); }
            set { ViewState["id"] = value; }
        }
        /// <summary>
        /// Edit and Cancel only change id, and every command ends in Bind, so the repeater is
        /// rebuilt and ItemDataBound shows the edit panel for the chosen row. Update and Delete
        /// each check their own permission first.
        /// </summary>
        protected void repBlock_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                CallPurview(Purviews.教务_考勤专员_编辑学员考勤);
                int AttendID = Convert.ToInt32(e.CommandArgument);
                // These controls are found inside the posted item; within this branch they shadow
                // the page-level tbxLessons and tbxRemark of the same names.
                System.Web.UI.WebControls.TextBox tbxLessons = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxLessons");
                System.Web.UI.WebControls.TextBox tbxPrice = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxPrice");
                System.Web.UI.WebControls.DropDownList ddlAtStateID = (System.Web.UI.WebControls.DropDownList)e.Item.FindControl("ddlAtStateID");
                System.Web.UI.WebControls.TextBox tbxRemark = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxRemark");
                System.Web.UI.WebControls.CheckBox cbxMakeUp = (System.Web.UI.WebControls.CheckBox)e.Item.FindControl("cbxMakeUp");
                System.Web.UI.WebControls.TextBox tbxStuCourseID = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxStuCourseID");

                // Values are read as the user edited them; a StuCourseID that is not an integer
                // becomes 0, and MakeUp is stored as 1 or 0.
                VELLEREN.Kernel.AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedItem.Value), swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), swq.Tools.GetInt(tbxStuCourseID.Text, 0), cbxMakeUp.Checked ? 1 : 0, UserInfo.UserID, AttendID);
                // Clearing id before the Bind at the end makes the row render as a plain item
                // again.
                id = -1;
            }
            else if (e.CommandName == "Delete")
            {
                CallPurview(Purviews.教务_考勤专员_删除学员考勤);
                int AttendID = Convert.ToInt32(e.CommandArgument);

                // Student and lesson details are read before DeleteAttendTran, because the join on
                // Attend finds nothing once the record is gone. The log below uses items 1 to 3 of
                // this list by position: StudentName, AttendID and LessonTimeID.
                System.Collections.Generic.List<object> keyvalues = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttendID);
                VELLEREN.Kernel.AttendManager.DeleteAttendTran(AttendID);

                // BindStudents refreshes the roll-call list; the repeater is rebound by the Bind
                // after the branches.
                BindStudents();

                //生成系统日志
                swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, keyvalues[1], keyvalues[2], keyvalues[3]), false, UserEvent.Delete);
            }
            // Runs for every command, including names not handled above.
            Bind();
        }

        /// <summary>
        /// Decides per row which panel shows: plEdit for the row whose AttendID equals id, plItem
        /// for all others. Only the edited row gets its inputs prefilled, and the edit and delete
        /// links are disabled on every data row when the user lacks the matching permission.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            bool Edit = false;
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                DataRowView drv = (System.Data.DataRowView)e.Item.DataItem;
                object _id = drv["AttendID"].ToString();

                // AttendID and id are compared as text, e.g. AttendID 57 and id 57 both become
                // "57" and match.
                if (_id.ToString() != id.ToString())
                {
                    ((System.Web.UI.WebControls.Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((System.Web.UI.WebControls.Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    Edit = true;
                    ((System.Web.UI.WebControls.Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((System.Web.UI.WebControls.Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
            // The item-type check keeps header and footer items away from the FindControl calls
            // below, which expect the item template's controls.
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                if (Edit)
                {
                    System.Web.UI.WebControls.TextBox tbxLessons = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxLessons");

                    System.Web.UI.WebControls.TextBox tbxPrice = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tbxPrice");
                    System.Web.UI.WebControls.DropDownList ddlAtStateID = (System.Web.UI.WebControls.DropDownList)e.Item.FindControl("ddlAtStateID");
                    System.Web.UI.WebControls.CheckBox cbxMakeUp = (System.Web.UI.WebControls.CheckBox)e.Item.FindControl("cbxMakeUp");

                    DataRowView drv = e.Item.DataItem as DataRowView;
                    // Prefills from the values currently stored; "0.##" shows 3.50 as "3.5".
                    tbxLessons.Text = ((decimal)drv["CurrentLessons"]).ToString("0.##");
                    tbxPrice.Text = ((decimal)drv["Price"]).ToString("0.##");
                    ddlAtStateID.SelectedValue = drv["AtStateID"].ToString();
                    cbxMakeUp.Checked = (int)drv["MakeUp"] == 0 ? false : true;
                    // A positive StuCourseID locks only the price box; the lesson count, state and
                    // remark stay editable.
                    int StuCourseID = (int)drv["StuCourseID"];
                    if (StuCourseID > 0)
                    {
                        //每课均价的课时不能手动修改。
                        tbxPrice.Enabled = false;
                    }
                }
                // Both permissions are looked up again for every data row.
                bool EditRight = IsPurview(0, 0, null, Purviews.教务_考勤专员_编辑学员考勤);
                bool DeleteRight = IsPurview(0, 0, null, Purviews.教务_考勤专员_删除学员考勤);
                if (!EditRight)
                {
                    System.Web.UI.WebControls.LinkButton lbnEdit = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnEdit");
                    lbnEdit.Enabled = false;
                    lbnEdit.CssClass = "enabled_false";
                }
                if (!DeleteRight)
                {
                    System.Web.UI.WebControls.LinkButton lbnDelete = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnDelete");
                    lbnDelete.Enabled = false;
                    // Clearing OnClientClick removes whatever client script the markup attached to
                    // the disabled delete link.
                    lbnDelete.OnClientClick = "";
                }
            }
        }
        #endregion

        /// <summary>
        /// Changing the attendance state resets the roll-call lesson-count box to the lesson's own
        /// count saved in ViewState on first load, discarding any value typed there.
        /// </summary>
        protected void rblAtStateID_SelectedIndexChanged(object sender, EventArgs e)
        {
            string value = rblAtStateID.SelectedValue;
            tbxLessons.Text = ((decimal)ViewState["Lessons"]).ToString("0.##");
        }
    }
}
