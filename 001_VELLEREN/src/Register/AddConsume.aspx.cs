/*
 * Shows one student's open lessons together with their attendance, and lets staff create, edit or
 * delete that attendance one lesson row at a time. A keyword search narrows to one student by
 * redirecting with StudentID in the query string. Every later binding reads StudentID back from
 * the query string. Page_Load checks permissions, then acts on any posted event argument, and on
 * the first request fills the school list, the student header and the grids. Bind calls bind,
 * which joins lessons, student classes and classrooms and then merges in the matching Attend rows.
 * The gdvLessons handlers set EditIndex or save a change, then call Bind again so that
 * RowDataBound can fill the edit controls and hide buttons by permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System.Data.OleDb;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    /// <summary>
    /// Relies on members inherited from autoUserInfo, such as UserInfo, IsPurview, CallPurview,
    /// ModuleType and db.
    /// </summary>
    public class AddConsume : autoUserInfo
    {
        /// <summary>
        /// Server controls matched to the page markup by field name; the handlers below read them
        /// and bind data to them.
        /// </summary>
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxStudentID;
        protected Button btnSearch;
        protected Label labMsg;
        protected Label labStudentName;
        protected GridView gvStudents;
        protected GridView gdvStuService;
        protected GridView gdvStuClass;
        protected GridView gdvLessons;

        /// <summary>
        /// Runs on every request, postbacks included, so the event-argument dispatch below can
        /// rebind or search before the first-load setup is skipped.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission calls run before any data is read or written.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);
            // Exposes the integer value of the simple query parameter to client script as the
            // variable simple, using "0" when the parameter is absent.
            swq.JScript.AddJs("_mt_simple", "var simple=" + swq.Tools.GetInt(Request.QueryString["simple"] ?? "0") + ";");

            // An absent StudentID gives 0, which skips the student-specific binding; a non-numeric
            // one makes int.Parse throw.
            int StudentID = int.Parse(Request.QueryString["StudentID"] ?? "0");

            swq.JScript.Print_Confirm(ReportClass.Attend_DefaultID());

            // Client script can post a command through the standard event-argument field; an empty
            // value means no command was sent.
            string eatget = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(eatget))
            {
                string eatvalue = "";
                // A value such as "pz$1234" splits into the command "pz" and the value "1234";
                // only the first two segments are kept, so "a$b$c" gives command "a" and value
                // "b".
                if (eatget.Contains("$"))
                {
                    eatvalue = eatget.Split('$')[1];
                    eatget = eatget.Split('$')[0];
                }

                // Any text that is not a known command is itself used as the search keyword, so a
                // posted "Smith" searches for Smith.
                switch (eatget)
                {
                    case "sxmt":
                        // With the box emptied, btnSearch_Click stops at its first check and only
                        // shows the empty-keyword message.
                        tbxStudentID.Text = "";
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;
                    case "ct":
                        break;
                    case "pz":
                        tbxStudentID.Text = eatvalue;
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;
                    case "service":
                        // Rebinds the services and lessons of the StudentID from the query string,
                        // leaving the search box untouched.
                        BindStuClass(StudentID);
                        break;
                    default:
                        tbxStudentID.Text = eatget;
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;
                }
            }


            // First-request setup only; on postbacks the dropdown and grids keep their state from
            // ViewState.
            if (!IsPostBack)
            {
                ViewState["classcount"] = 0;
                ViewState["stuclasscount"] = 0;

                // Bind later passes SelectedValue to int.Parse, so every entry here, including the
                // prompt entry, must carry a numeric value.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlSchool.DataBind();

                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    // The header and grids are built only for a positive ID; StudentID=0 leaves
                    // the page as a plain search form.
                    if (StudentID > 0)
                    {
                        // The header reads the first row only, so the ID is expected to match a
                        // student.
                        DataTable StudentDT = db.Student.GetStudent(StudentID);
                        labStudentName.Text = "";

                        // The photo is shown only when the column holds bytes, so DBNull skips it;
                        // the data URI always states jpg, whatever format the bytes are in.
                        if (StudentDT.Rows[0]["Photo"] is byte[])
                        {
                            //得到byte[]
                            byte[] Photo = (byte[])StudentDT.Rows[0]["Photo"];
                            //转为base64字符串
                            string base64 = Convert.ToBase64String(Photo);
                            //拼装img标签
                            string imgSrc = string.Format("data:image/{0};base64,{1}", "jpg", base64);
                            //显示为img
                            labStudentName.Text = string.Format("<img src='{0}' /><br />", imgSrc);
                        }
                        // Name and masked phone are HTML-encoded before being inserted. The
                        // control-panel link passes the current path and query as geturl so that
                        // page can send the user back here.
                        labStudentName.Text += string.Format("姓名：<b>{0}</b> <br /> 电话：{1}<br /><a href='{2}' class='btn btn-default'>控制面板</a>", HttpUtility.HtmlEncode(Convert.ToString(StudentDT.Rows[0]["StudentName"])), HttpUtility.HtmlEncode(Convert.ToString(PrivacyTelNumber(StudentDT.Rows[0]["Phone"], 3)))
                            , HttpUtility.HtmlEncode(string.Format("StuControlPanel.aspx?StudentID={0}&geturl={1}", StudentDT.Rows[0]["StudentID"], swq.Web.PathAndQuery())));


                        // Binds the lesson grid and the service grid for this student.
                        BindStuClass(StudentID);
                    }
                }

                // Runs on every first request that carries both parameters, reloads included, so
                // InsertLockClass can be called more than once for the same pair.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"])
                    && !string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                {
                    int StuID = swq.Tools.GetInt(Request.QueryString["StudentID"]);
                    int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"]);
                    if (StuID > 0 && ClassID > 0)
                        StuBuyManager.InsertLockClass(ClassID, StuID);
                }

            }
        }

        /// <summary>
        /// Bind reads StudentID from the query string itself, so the parameter here only drives the
        /// service grid.
        /// </summary>
        private void BindStuClass(int StudentID)
        {
            Bind();

            gdvStuService.DataSource = db.StuService.GetStuService_Student(StudentID, 1);
            gdvStuService.DataBind();
        }

        /// <summary>
        /// Hides each service row's edit and delete buttons when the current user lacks the right
        /// for that row.
        /// </summary>
        protected void gdvStuService_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            #region 按权限如果有录入权限检测，没有就需要隐藏按钮。
            // The casts assume UserID, PostSchoolID and InsertTime are never DBNull in a data row.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["PostSchoolID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];

                bool flag = false;
                // In the Affairs and Finance modules only the school is checked, with UserID 0 and
                // no time; Register and every other module also pass the row's author and insert
                // time.
                switch (ModuleType)
                {
                    case ModuleType.Affairs:
                        {
                            flag = IsPurview(0, SchoolID, null);
                            break;
                        }
                    case ModuleType.Finance:
                        {
                            flag = IsPurview(0, SchoolID, null);
                            break;
                        }
                    case ModuleType.Register:
                    default:
                        {
                            flag = IsPurview(UserID, SchoolID, InsertTime);
                            break;
                        }
                }
                if (!flag)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
            #endregion
        }

        /// <summary>
        /// Checks the trimmed keyword in order: it must not be empty, it must have at least two
        /// characters, and an all-digit keyword needs at least five. For example, "ab" passes,
        /// "1234" is rejected and "12345" passes.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            labMsg.Text = "";

            if (tbxStudentID.Text.Trim() == "")
            {
                labMsg.Text = "：（关键字不能为空！";
                return;
            }
            else if (tbxStudentID.Text.Trim().Length < 2)
            {
                labMsg.Text = "：（关键字至少两个字符！";
                return;
            }
            else if (swq.Tools.IsNumber(tbxStudentID.Text.Trim()) && tbxStudentID.Text.Trim().Length < 5)
            {
                labMsg.Text = "：（纯数字关键字至少5位以上！";
                return;
            }
            else
            {
                DataTable dt = db.Student.FoundStudent(tbxStudentID.Text.Trim());
                if (dt == null || dt.Rows.Count == 0)
                {
                    //没找到
                    labMsg.Text = "：（没找到学员！";
                }
                else
                {
                    #region 导航

                    // A single match redirects back to this page with that StudentID, carrying
                    // selects, simple and geturl along. Response.Redirect ends the response, so
                    // nothing after it runs.
                    if (dt != null && dt.Rows.Count == 1)
                    {
                        QueryString query = new QueryString(Request.Url.Query);
                        query.Add("StudentID", dt.Rows[0]["StudentID"].ToString());
                        query.Add("selects", Request.QueryString["selects"]);
                        query.Add("simple", Request.QueryString["simple"]);
                        query.Add("geturl", Request.QueryString["geturl"]);

                        string Url = query.ToUrlString();
                        Response.Redirect(Url);
                    }


                    #endregion

                    else
                    {
                        // More than 100 matches shows only the message; 2 to 100 matches are
                        // listed in gvStudents for the user to pick from.
                        if (dt.Rows.Count > 100)
                        {
                            labMsg.Text = "查询到的数据太多，请调整关键字后重试！";
                            return;
                        }
                        gvStudents.DataSource = dt;
                        gvStudents.DataBind();
                    }
                }
            }
        }

        #region 内部组件：（已登录课程列表）
        /// <summary>
        /// Builds, for each listed class, a link that reloads the page with that class taken out of
        /// the current selection, and attaches it to the item's divDel element.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            System.Data.DataRowView drv = (System.Data.DataRowView)e.Item.DataItem;
            int ClassID = (int)drv["ClassID"];

            HtmlContainerControl ctl = (HtmlContainerControl)e.Item.FindControl("divDel");

            /* 增加将来的批量选班功能|--begin--| */
            QueryString query = new QueryString(Request.Url.Query);
            StringID sid = query.GetValues("selects");
            string classid = query.GetValue("ClassID");
            // If the selection holds 3 and 5 and this item is 5, the link keeps only 3. A class
            // that is not in selects is removed only when it equals the single ClassID parameter.
            if (sid.Items.Contains(ClassID))
            {
                sid.Items.Remove(ClassID);
                query.Edit("selects", sid.Ids);
            }
            else
            {
                if (classid != null && swq.Tools.GetInt(classid) == ClassID)
                {
                    query.Remove("ClassID");
                }
            }
            ctl.Attributes.Add("onclick", string.Format("__mt_location('{0}')", query.ToUrlString()));
            /* 增加将来的批量选班功能|--end--| */
        }
        #endregion

        #region 根据搜索出的学员列表添加分校导航
        /// <summary>
        /// A user tied to a school (SchoolID &gt; 0) cannot pick a student from another school
        /// unless swq.CrossSelectStu is set. A user with SchoolID 0 can pick any listed student.
        /// </summary>
        protected void gvStudents_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int SchoolID = (int)drv["SchoolID"];
                if (UserInfo.SchoolID > 0)
                {
                    if (UserInfo.SchoolID != SchoolID && !swq.CrossSelectStu)
                    {
                        HyperLink hlkSelect = (HyperLink)e.Row.FindControl("hlkSelect");
                        hlkSelect.Enabled = false;
                    }
                }
            }
        }
        #endregion


        #region 上课登记
        /// <summary>
        /// Both the school dropdown and StudentID can be 0, which drops that filter. LessonState -1
        /// adds no state condition, because bind applies the state only for values above 0.
        /// </summary>
        private void Bind()
        {
            int StudentID = int.Parse(Request.QueryString["StudentID"] ?? "0");

            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            gdvLessons.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), StudentID, cDateTime.Now.ToString(), -1); ;
            gdvLessons.DataBind();
        }
        /// <summary>
        /// Builds the WHERE clause one filter at a time, adding each parameter together with its
        /// placeholder. OleDb binds parameters by position, so the order of Parameters.Add must
        /// match the order of the placeholders in the text.
        /// </summary>
        private DataTable bind(VirtualRecord record, int SchoolID, int StudentID, string DateAndTime, int LessonState)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;

                #region 计算查询条件
                // Starts as null, so with no filters sqlId stays null and the query gets no WHERE
                // clause; += on null simply yields the first fragment.
                string sqlId = null;
                if (SchoolID > 0)
                {
                    // Each fragment is prefixed by swq.Data.And, which receives the clause built
                    // so far.
                    sqlId += swq.Data.And(sqlId) + "SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    sqlId += swq.Data.And(sqlId) + "StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                if (!string.IsNullOrEmpty(DateAndTime))
                {
                    sqlId += swq.Data.And(sqlId) + swq.Data.CompareDateValue("StartDate", "@DateAndTime");
                    cmd.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;

                    // The state filter is added only inside the date branch. The values 1, 2 and 3
                    // pass the operators "<", "=" and ">" to GetValidStuClass, and any other
                    // positive value adds nothing.
                    if (LessonState > 0)
                    {
                        switch (LessonState)
                        {
                            case 1:
                                sqlId += swq.Data.And(sqlId) + swq.Data.GetValidStuClass("mtb", null, "<");
                                break;
                            case 2:
                                sqlId += swq.Data.And(sqlId) + swq.Data.GetValidStuClass("mtb", null, "=");
                                break;
                            case 3:
                                sqlId += swq.Data.And(sqlId) + swq.Data.GetValidStuClass("mtb", null, ">");
                                break;
                        }
                    }
                }


                #endregion

                // The inner query keeps only StuClass rows whose ScStateID is 1 and whose
                // CourseProgress is below Lessons, and pairs each with its class's lessons and
                // classroom. The lesson's own Lessons column is renamed thisLessons so it does not
                // clash with StuClass.Lessons. The alias mtb lets the outer filters use these
                // columns.
                string sql = @"         Select * from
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
                                            LessonTime.TeacherName,
                                            Classroom.ClassroomName

                                            from LessonTime,StuClass,Classroom
                                            where
                                            LessonTime.ClassroomID = Classroom.ClassroomID
                                            and LessonTime.ClassID = StuClass.ClassID
                                            and StuClass.ScStateID = 1
                                            and StuClass.CourseProgress < StuClass.Lessons) as mtb "
                + (string.IsNullOrEmpty(sqlId) ? "" : " where " + sqlId) + @" order by StartDate asc";


                cmd.CommandText = sql;

                OleDbDataAdapter da = new OleDbDataAdapter();
                da.SelectCommand = cmd;

                DataSet ds = new DataSet();
                da.Fill(ds, "lessons");
                DataTable dt2 = ds.Tables[0];

                // The key makes Rows.Find below possible. Setting it throws if a LessonTimeID
                // appears twice, so the result must hold at most one row per lesson, as when it is
                // filtered to one student.
                dt2.PrimaryKey = new DataColumn[] { dt2.Columns["LessonTimeID"] };
                // These columns are filled from Attend below; they stay DBNull for lessons without
                // attendance, which RowDataBound and RowDeleting test for.
                dt2.Columns.Add("CurrentLessons", typeof(decimal));
                dt2.Columns.Add("AttendID", typeof(int));
                dt2.Columns.Add("AtStateID", typeof(int));
                dt2.Columns.Add("Price", typeof(decimal));
                dt2.Columns.Add("Remark", typeof(string));
                dt2.Columns.Add("MakeUp", typeof(int));
                dt2.AcceptChanges();

                // Collects each distinct lesson ID once, so the Attend query gets an IN list
                // without repeats.
                StringID sIDs = new StringID();
                foreach (DataRow dr in dt2.Rows)
                {
                    int LessonTimeID = (int)dr["LessonTimeID"];
                    if (!sIDs.Items.Contains(LessonTimeID))
                    {
                        sIDs.Items.Add(LessonTimeID);
                    }
                }
                if (sIDs.Items.Count > 0)
                {
                    // Reads attendance for all listed lessons in one query. The copy below reads
                    // by column index, so this column order must be kept.
                    DataTable dt3 = pi.db.getDT(cmd, @"Select 
                    Attend.Lessons,
                    Attend.AttendID,
                    Attend.AtStateID,
                    Attend.Price,
                    Attend.Remark,
                    Attend.MakeUp,
                    Attend.LessonTimeID,
                    Attend.StuClassID
                    from Attend where LessonTimeID in(" + sIDs.Ids + ")");

                    foreach (DataRow drIn in dt3.Rows)
                    {
                        int LessonTimeID = (int)drIn["LessonTimeID"];
                        DataRow dr2 = dt2.Rows.Find(LessonTimeID);
                        // 同一节课别的学员的考勤不填到本学员的行上
                        if ((int)drIn["StuClassID"] != (int)dr2["StuClassID"]) continue;
                        // Indices 0 to 5 follow the SELECT above: Lessons goes to CurrentLessons,
                        // then AttendID, AtStateID, Price, Remark and MakeUp.
                        dr2["CurrentLessons"] = drIn[0];
                        dr2["AttendID"] = drIn[1];
                        dr2["AtStateID"] = drIn[2];
                        dr2["Price"] = drIn[3];
                        dr2["Remark"] = drIn[4];
                        dr2["MakeUp"] = drIn[5];
                    }

                    // Marks the merged values as unchanged, so the table reads as freshly loaded.
                    dt2.AcceptChanges();
                }

                return dt2;
            }
        }

        /// <summary>
        /// Rebinding after setting EditIndex lets gdvLessons_RowDataBound fill the edit controls of
        /// that row.
        /// </summary>
        protected void gdvLessons_RowEditing(object sender, GridViewEditEventArgs e)
        {
            gdvLessons.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void gdvLessons_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            //全局GridView里新添加的行

            GridViewRow gvr = gdvLessons.Rows[e.RowIndex];

            // The DataKeys are read as 0 = AttendID, 1 = StuClassID and 2 = LessonTimeID, so the
            // grid's key names must keep that order.
            int StuClassID = Convert.ToInt32(gdvLessons.DataKeys[e.RowIndex][1].ToString());
            int LessonTimeID = Convert.ToInt32(gdvLessons.DataKeys[e.RowIndex][2].ToString());

            DropDownList ddlAtStateID = (DropDownList)gvr.FindControl("ddlAtStateID");
            TextBox tbxCurrentLessons = (TextBox)gvr.FindControl("tbxCurrentLessons");
            TextBox tbxPrice = (TextBox)gvr.FindControl("tbxPrice");
            TextBox tbxRemark = (TextBox)gvr.FindControl("tbxRemark");
            CheckBox cbxMakeUp = (CheckBox)gvr.FindControl("cbxMakeUp");


            // With no attendance yet, a new record is inserted and the price box is ignored (null
            // is passed). Otherwise the existing record is updated, including the price.
            if (!db.Attend.ExistAttend(StuClassID, LessonTimeID))
            {
                int AttendID = AttendManager.InsertAttendTran(LessonTimeID, StuClassID, int.Parse(ddlAtStateID.SelectedValue), swq.Tools.GetDecimal(tbxCurrentLessons.Text), null, tbxRemark.Text.Trim(), (cbxMakeUp.Checked ? 1 : 0));

                #region 按设置短信提示
                // The sign-in message event is raised for manual attendance only when this setting
                // equals 2.
                if (swq.ManualAttendMessage == 2)
                {
                    int StudentID = pi.db.getInt("select StudentID from StuClass where StuClassID = " + StuClassID);
                    swq.SystemMsg.Event_SignIn(StudentID, AttendID, "手动", null, true, UserInfo.SchoolID, UserInfo.UserID);
                }
                #endregion

                object StudentName = pi.db.getValue("Select StudentName from StuClass where StuClassID = " + StuClassID);
                swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，排课号：{2}。", UserInfo.TrueName, StudentName, LessonTimeID), false, UserEvent.Add);
            }
            else
            {
                // Key 0 is read only here, because for a lesson without attendance it is DBNull
                // and its empty string would not convert.
                int AttID = Convert.ToInt32(gdvLessons.DataKeys[e.RowIndex][0].ToString());
                AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedValue), swq.Tools.GetDecimal(tbxCurrentLessons.Text), swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), -1, (cbxMakeUp.Checked ? 1 : 0), UserInfo.UserID, AttID);
                // The log uses StudentName, AttendID and LessonTimeID at positions 1 to 3;
                // StudentID at position 0 is not used.
                List<object> Logs = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttID);
                swq.Web.InsertSysLog(string.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, Logs[1], Logs[2], Logs[3]), false, UserEvent.Update);
            }

            // Leaving edit mode before rebinding makes the grid show the saved values as plain
            // rows.
            gdvLessons.EditIndex = -1;

            Bind();

        }

        protected void gdvLessons_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gdvLessons.EditIndex = -1;
            Bind();
        }

        protected void gdvLessons_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

        /// <summary>
        /// Rows without attendance have DBNull in key 0, so the type test turns their delete into
        /// no action.
        /// </summary>
        protected void gdvLessons_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            object AttID = gdvLessons.DataKeys[e.RowIndex][0];

            if (AttID is int)
            {
                // The log values are read before deleting, because the join would find nothing
                // once the Attend row is gone.
                List<object> Logs = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + AttID);
                AttendManager.DeleteAttendTran((int)AttID);
                Bind();
                swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, Logs[1], Logs[2], Logs[3]), false, UserEvent.Delete);
            }
        }

        protected void gdvLessons_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                #region 为编辑控件赋值
                // Only the row being edited gets its edit controls filled.
                if (gdvLessons.EditIndex != -1 && e.Row.RowIndex == gdvLessons.EditIndex)
                {
                    DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");
                    TextBox tbxCurrentLessons = (TextBox)e.Row.FindControl("tbxCurrentLessons");
                    TextBox tbxRemark = (TextBox)e.Row.FindControl("tbxRemark");
                    CheckBox cbxMakeUp = (CheckBox)e.Row.FindControl("cbxMakeUp");

                    DataRowView drv = e.Row.DataItem as DataRowView;
                    int StuCourseID = (int)drv["StuCourseID"];
                    // A row tied to a course (StuCourseID > 0) cannot have its price changed here.
                    if (StuCourseID > 0)
                    {
                        TextBox tbxPrice = (TextBox)e.Row.FindControl("tbxPrice");
                        tbxPrice.Enabled = false;
                    }

                    // For a lesson without attendance, the editor is prefilled with defaults;
                    // otherwise it shows the stored values.
                    if (Convert.IsDBNull(drv["AttendID"]) || (int)drv["AttendID"] == 0)
                    {
                        #region 修改编辑区状态为请假状态
                        // If the student has any leave at the current time, its remark is copied
                        // in and the state list is set to the entry with value "5".
                        DataTable dtl = db.Leave.GetLeave((int)drv["StudentID"], cDateTime.Now.ToString());
                        if (dtl.Rows.Count > 0)
                        {
                            tbxRemark.Text = dtl.Rows[0]["Remark"].ToString();
                            swq.Web.Selected(ddlAtStateID, "5");
                        }
                        #endregion

                        // Defaults to the lesson's own hours, formatted so that 1.5000 shows as
                        // "1.5" and 2.0000 as "2".
                        tbxCurrentLessons.Text = ((decimal)drv["thisLessons"]).ToString("0.####");

                        int StuType = pi.db.getInt("select StuType from StuClass where StuClassID = " + (int)drv["StuClassID"]);
                        int LessonType = pi.db.getInt("select LessonType from LessonTime where LessonTimeID = " + (int)drv["LessonTimeID"]);
                        // The make-up box is pre-checked when the student class has StuType 2 or
                        // the lesson has LessonType 0.
                        if (StuType == 2 || LessonType == 0)
                        {
                            cbxMakeUp.Checked = true;
                        }
                    }
                    else
                    {
                        tbxCurrentLessons.Text = ((decimal)drv["CurrentLessons"]).ToString("0.####");
                        // A missing state selects the entry with value "0".
                        swq.Web.Selected(ddlAtStateID, drv["AtStateID"] == Convert.DBNull ? "0" : drv["AtStateID"].ToString());

                        // Once AttendID is set, MakeUp is assumed never to be DBNull.
                        cbxMakeUp.Checked = ((int)drv["MakeUp"] == 1 ? true : false);
                    }
                }
                #endregion

                #region 按权限隐藏按钮
                // These permission checks apply to every data row, hiding the edit or delete
                // buttons grid-wide when the right is missing.
                bool p1 = IsPurview(0, 0, null, Purviews.教务_考勤专员_编辑学员考勤);
                bool p2 = IsPurview(0, 0, null, Purviews.教务_考勤专员_删除学员考勤);

                if (!p1) { swq.Web.VisualEditButtons(e.Row); }
                if (!p2) { swq.Web.VisualDelButtons(e.Row); }

                // The query parameter AtStateID=-1 hides delete buttons whatever the user's
                // rights.
                if (Request.QueryString["AtStateID"] == "-1")
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
                #endregion
            }
        }

        /// <summary>
        /// Formats a lesson end time for display: DBNull gives "...", and 14:05:30 gives "14:05" in
        /// 24-hour form.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }
        #endregion
    }
}
