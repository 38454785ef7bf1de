/*
 * Runs a card-swipe attendance page. A card number typed into tbxSignInID is posted through
 * btnPost_Click, which hands it to userPost when an employee owns that card and to stuPost
 * otherwise. stuPost records a student sign-in or sign-out and lists the attendance rows, or
 * offers course choices in gvStu2 or gvStu3 when several or crossing courses are found. userPost
 * records a staff timecard entry for the current part of the day and shows it in gvUser. Grid
 * edit, update and delete handlers write through the data layer and rebind from ids kept in
 * ViewState, and startup scripts return sound and focus to the browser.
 */
#region 引　用
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Kernel;
using SignItem = VELLEREN.SignInRows.Item;
using Rs = VELLEREN.SafeConverter;
#endregion

namespace VELLEREN.Tools
{
    public partial class IDSignIn : autoUserInfo
    {
        /// <summary>
        /// Both flags start true and decide routing in btnPost_Click: with both true the card is
        /// looked up among employees, with only stu set every card goes to stuPost, otherwise to
        /// userPost.
        /// </summary>
        private bool stu = true;
        private bool user = true;

        /// <summary>
        /// Runs on every request, postbacks included, so the permission checks, column hiding and
        /// print scripts are applied again each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Users outside the 教务 group get the illegal-login message in redirect mode.
            if (!UserInfo.UserGroupContains(HandSet.教务))
            {
                Message.Show("非法登录。", MessageMode.Redirect);
            }
            // Without the staff attendance right, the last two gvUser columns are hidden; this
            // relies on those columns staying last in the grid's column order.
            if (!IsPurview(Purviews.人事_人事_员工考勤))
            {
                gvUser.Columns[gvUser.Columns.Count - 1].Visible = false;
                gvUser.Columns[gvUser.Columns.Count - 2].Visible = false;
            }
            JScript.autoImage("160", "160");

            tbxSignInID.Attributes.Add("autocomplete", "off");
            // The face image is data-bound only on the first request; later requests set ImageUrl
            // directly in stuPost and userPost.
            if (!IsPostBack)
                imgFace.DataBind();
            imgFace.Attributes.Add("onload", "autoImage(this)");
            
            //继续打印
            int attendId = ReportClass.Attend_DefaultID();
            // Both print scripts receive the id returned by ReportClass.Attend_DefaultID on every
            // load.
            JScript.Print_Confirm(attendId);
            JScript.Print_Auto(attendId);
        }
        /// <summary>
        /// Rebinds the student attendance grid for the card number saved by stuPost; it does
        /// nothing until ViewState holds a string under SignInID. gvUser is rebound with no source
        /// set in this method, so it shows no rows here.
        /// </summary>
        void StuBind()
        {
            if (ViewState["SignInID"] is string)
            {
                gvStu.DataSource = VELLEREN.Kernel.SignInClass.GetUnnamedAndAttends(ViewState["SignInID"].ToString(), -1, cDateTime.Now.ToString());
                gvStu.DataBind();
                gvUser.DataBind();
            }
        }
        /// <summary>
        /// Rebinds gvUser with today's timecard rows for the user id saved by userPost; it does
        /// nothing until ViewState holds an int under UserID. The three student grids are rebound
        /// without sources and show no rows.
        /// </summary>
        void UserBind()
        {
            if (ViewState["UserID"] is int)
            {
                gvUser.DataSource = db.Timecard.GetTimecard(cDateTime.Now.ToString(), (int)ViewState["UserID"]);
                gvUser.DataBind();
                gvStu.DataBind();
                gvStu2.DataBind();
                gvStu3.DataBind();
            }
        }
        /// <summary>
        /// FocusState is set to false so the client script does not move focus out of the row being
        /// edited; update and cancel set it back to true.
        /// </summary>
        protected void gvStu_RowEditing(object sender, GridViewEditEventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = false;", true);
            gvStu.EditIndex = e.NewEditIndex;
            StuBind();
        }
        protected void gvStu_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Retrieve the row being edited.
            GridViewRow row = gvStu.Rows[e.RowIndex];
            // Data key order matters: index 0 is the attendance id, 1 the lesson id, 2 the student
            // id, so the grid's DataKeyNames must keep that order.
            int lessonsId = Convert.ToInt32(gvStu.DataKeys[e.RowIndex][1].ToString());
            int studentId = Convert.ToInt32(gvStu.DataKeys[e.RowIndex][2].ToString());
            DropDownList ddlAtStateID = (DropDownList)row.FindControl("ddlAtStateID");
            DropDownList ddlLessons = (DropDownList)row.FindControl("ddlLessons");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            // A row can stand for a lesson with no attendance yet, so the first save inserts a
            // record and later saves update it by the attendance id in key 0.
            if (!db.Attend.ExistAttend(lessonsId, studentId))
            {
                AttendManager.InsertAttendTran(studentId, lessonsId, int.Parse(ddlAtStateID.SelectedValue), int.Parse(ddlLessons.SelectedValue), null, tbxRemark.Text.Trim());
            }
            else
            {
                int attendId = Convert.ToInt32(gvStu.DataKeys[e.RowIndex][0].ToString());
                AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedValue), int.Parse(ddlLessons.SelectedValue), tbxRemark.Text.Trim(), attendId);
            }
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            // Clearing EditIndex before StuBind brings the grid back to read-only rows.
            gvStu.EditIndex = -1;
            StuBind();
        }

        /// <summary>
        /// Cancelling discards the edit and restores focus to the card box without writing
        /// anything.
        /// </summary>
        protected void gvStu_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            gvStu.EditIndex = -1;
            StuBind();
        }

        protected void gvStu_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Rows with no attendance have a non-int key (such as DBNull), so deleting them writes
            // nothing and only rebinds.
            object attendId = gvStu.DataKeys[e.RowIndex][0];
            if (attendId is int)
                AttendManager.DeleteAttendTran((int)attendId);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            StuBind();
        }
        /// <summary>
        /// Only the row being edited gets its dropdowns filled; the permission trimming below
        /// applies to every data row.
        /// </summary>
        protected void gvStu_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (gvStu.EditIndex != -1 && e.Row.RowIndex == gvStu.EditIndex)
                {
                    DropDownList ddlAtStateID = (DropDownList)e.Row.FindControl("ddlAtStateID");
                    DropDownList ddlLessons = (DropDownList)e.Row.FindControl("ddlLessons");
                    DataRowView rowDataview = e.Row.DataItem as DataRowView;
                    // The lessons dropdown gets every count from 0 to thisLessons inclusive; with
                    // thisLessons = 2 it holds 0, 1 and 2.
                    for (int i = 0; i <= Convert.ToInt16(rowDataview["thisLessons"]); i++)
                    {
                        ddlLessons.Items.Add(i.ToString());
                    }
                    // With no attendance record yet, the defaults come from today's leave and the
                    // lesson's own count; with one, the stored lesson count and state are shown.
                    if (Convert.IsDBNull(rowDataview["AttendID"]))
                    {
                        // If a leave row exists for this student today, its remark is copied in
                        // and state "5" is selected; only the first leave row is used.
                        System.Data.DataTable dt = db.Leave.GetLeave(seltevio.Tools.GetInt(rowDataview["StudentID"].ToString()), cDateTime.Now.ToString("d"));
                        if (dt.Rows.Count > 0)
                        {
                            TextBox tbxRemark = (TextBox)e.Row.FindControl("tbxRemark");
                            tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                            swq.Web.Selected(ddlAtStateID, "5");
                        }
                        // The chosen value must be one of the items added above, so thisLessons
                        // always matches the last item.
                        ddlLessons.SelectedValue = rowDataview["thisLessons"].ToString();
                    }
                    else
                    {
                        ddlLessons.SelectedValue = rowDataview["CurrentLessons"].ToString();
                        // A null state is shown as "0", so the dropdown must contain an item with
                        // that value.
                        ddlAtStateID.SelectedValue = rowDataview["AtStateID"] == DBNull.Value ? "0" : rowDataview["AtStateID"].ToString();
                    }
                }
                bool edit_enable = IsPurview(0, 0, null, Purviews.教务_考勤专员_编辑学员考勤);
                bool delete_enable = IsPurview(0, 0, null, Purviews.教务_考勤专员_删除学员考勤);
                if (!edit_enable)
                {
                    // The edit command is taken to be the second-to-last column, and its first
                    // control must be a LinkButton, or the cast fails.
                    TableCell c = e.Row.Cells[gvStu.Columns.Count - 2];
                    c.Enabled = edit_enable;
                    // Clearing the text leaves an empty, disabled link in place of the edit
                    // button.
                    LinkButton l = (LinkButton)c.Controls[0];
                    l.Text = "";
                }
                // The delete link is looked up by ID, disabled and its client confirm script
                // removed, so nothing can start the delete.
                if (!delete_enable)
                {
                    LinkButton linkDelete = (LinkButton)e.Row.FindControl("lbnDelete");
                    linkDelete.Enabled = false;
                    linkDelete.Text = "";
                    linkDelete.OnClientClick = "";
                }
            }
        }
        /// <summary>
        /// Signs a student in or out with the posted card number, turns the numeric result into a
        /// message and sound, and picks which grid to fill.
        /// </summary>
        private void stuPost()
        {
            // Message, photo and student grid are reset first so that nothing from the previous
            // swipe is left if the call below throws.
            labMsg.Text = "";
            imgFace.ImageUrl = accTheme("pic.gif");
            gvStu.DataSource = null;
            gvStu.DataBind();
            if (tbxSignInID.Text.Trim() == "")
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                PlaySound(-3);
            }
            else
            {
                try
                {
                    // The class type chosen in rblClassType goes in with the card number; the
                    // result code decides everything that follows.
                    SignInClass.SignInResult si = SignInClass.InsertSignInTran(int.Parse(rblClassType.SelectedValue), tbxSignInID.Text.Trim());
                    int signin_reuslt = (int)si.Result;
                    // Codes run from -1 to 9; any other value leaves the message empty and plays
                    // nothing.
                    if (signin_reuslt == -1)
                    {
                        labMsg.Text = Rs.Messages.卡号不存在;
                        PlaySound(-1);
                    }
                    else if (signin_reuslt == 0)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您没课;
                        PlaySound(0);
                    }
                    else if (signin_reuslt == 1)
                    {
                        labMsg.Text = Rs.Messages.签到成功;
                        PlaySound(1);
                        // Only a successful sign-in or sign-out raises a SystemMsg event; other
                        // codes change nothing beyond the message.
                        SystemMsg.Event_SignIn(si.StudentID, si.AttendID, null);
                        // When auto-print is on, the new attendance id is written into the
                        // AutoPrint call, for example id 57 gives AutoPrint(57);.
                        if (seltevio.AutoPrintAttend)
                            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_PrintAttend", string.Format("AutoPrint({0});", si.AttendID), true);
                    }
                    else if (signin_reuslt == 2)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您已经签到了;
                        PlaySound(2);
                    }
                    else if (signin_reuslt == 3)
                    {
                        labMsg.Text = Rs.Messages.对不起您的课时已上完;
                        PlaySound(3);
                    }
                    else if (signin_reuslt == 4)
                    {
                        labMsg.Text = Rs.Messages.签退成功;
                        PlaySound(4);
                        SystemMsg.Event_SignOut(si.StudentID, si.AttendID, null);
                    }
                    else if (signin_reuslt == 5)
                    {
                        labMsg.Text = "不在刷卡时间内！";
                        PlaySound(5);
                    }
                    else if (signin_reuslt == 6)
                    {
                        labMsg.Text = "发现多门课程，请选择！";
                        PlaySound(6);
                    }
                    else if (signin_reuslt == 7)
                    {
                        labMsg.Text = "发现交叉课程，请选择！";
                        PlaySound(7);
                    }
                    else if (signin_reuslt == 8)
                    {
                        labMsg.Text = "请勿重复签退！";
                        PlaySound(8);
                    }
                    else if (signin_reuslt == 9)
                    {
                        labMsg.Text = "未签到无法签退！";
                        PlaySound(9);
                    }
                    // The card number is saved for StuBind even when the result is an error code,
                    // so later grid edits reload by this card.
                    ViewState["SignInID"] = tbxSignInID.Text.Trim();
                    // The photo is shown for every result except -1 (card not found), and only
                    // when the photo box is ticked.
                    if (cbxPhoto.Checked)
                        if (signin_reuslt >= 0)
                            imgFace.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + si.StudentID;
                    // The attendance list is shown for a new or repeated sign-in only; sign-out
                    // and the other codes leave gvStu empty.
                    if (signin_reuslt == 1 || signin_reuslt == 2)
                    {
                        StuBind();
                    }
                    // For code 6 the candidate courses come from si.dtOneClass, and the other
                    // student grids are rebound so only gvStu2 shows rows.
                    if (signin_reuslt == 6)
                    {
                        gvStu2.DataSource = si.dtOneClass;
                        gvStu2.DataBind();
                        gvStu.DataBind();
                        gvStu3.DataBind();
                    }
                    if (signin_reuslt == 7)
                    {
                        // The lesson-time ids of the crossing courses are collected into a
                        // StringID so one query can return all their attendance rows for gvStu3.
                        StringID ids = new StringID();
                        SignInRows.ItemCollection src = si.CrossLD;
                        foreach (SignItem di in src)
                        {
                            ids.Items.Add(di.LessonTimeID);
                        }
                        gvStu3.DataSource = SignInClass.GetUnnamedAndAttends(si.StudentID, ids.Ids);
                        gvStu3.DataBind();
                        gvStu.DataBind();
                        gvStu2.DataBind();
                    }
                }
                catch (Exception er)
                {
                    // Any exception from the sign-in call or binding plays the error sound, shows
                    // its message and is logged with the user, host address and referrer (empty
                    // when absent).
                    PlaySound(-2);
                    labMsg.Text = Rs.Messages.出错 + er.Message;
                    swq.Web.SetLog(UserInfo.TrueName, UserInfo.UserID, Request.UserHostAddress, Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString(), er);
                }
            }
            // The card box is always cleared and focus restored, so the next swipe can be typed at
            // once.
            tbxSignInID.Text = "";
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
        }

        /// <summary>
        /// Same focus handling as the student grid: focus is held off while a timecard row is
        /// edited.
        /// </summary>
        protected void gvUser_RowEditing(object sender, GridViewEditEventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = false;", true);
            gvUser.EditIndex = e.NewEditIndex;
            UserBind();
        }
        /// <summary>
        /// Saves the edited timecard row: each time box is combined with the row's date, and an
        /// empty box stores DBNull.
        /// </summary>
        protected void gvUser_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Retrieve the row being edited.
            GridViewRow row = gvUser.Rows[e.RowIndex];
            // Key order: 0 timecard id, 1 date, 2 user id.
            int timecardId = Convert.ToInt32(gvUser.DataKeys[e.RowIndex][0].ToString());
            string date = gvUser.DataKeys[e.RowIndex][1].ToString();
            int userId = Convert.ToInt32(gvUser.DataKeys[e.RowIndex][2].ToString());
            // The date is reduced to its short date text in the server culture, so a time typed as
            // 08:30 becomes that date text, a space and 08:30; the combined text is not checked
            // here.
            date = DateTime.Parse(date).ToString("d");
            DropDownList ddlSchool = (DropDownList)row.FindControl("ddlSchool");
            TextBox tbxAMStart = (TextBox)row.FindControl("tbxAMStart");
            TextBox tbxAMEnd = (TextBox)row.FindControl("tbxAMEnd");
            TextBox tbxPMStart = (TextBox)row.FindControl("tbxPMStart");
            TextBox tbxPMEnd = (TextBox)row.FindControl("tbxPMEnd");
            TextBox tbxNightStart = (TextBox)row.FindControl("tbxNightStart");
            TextBox tbxNightEnd = (TextBox)row.FindControl("tbxNightEnd");
            db.Timecard.UpdateTimecardTran(
                int.Parse(ddlSchool.SelectedValue),
                tbxAMStart.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxAMStart.Text.Trim()),
                tbxAMEnd.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxAMEnd.Text.Trim()),
                tbxPMStart.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxPMStart.Text.Trim()),
                tbxPMEnd.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxPMEnd.Text.Trim()),
                tbxNightStart.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxNightStart.Text.Trim()),
                tbxNightEnd.Text.Trim() == ""
                    ? DBNull.Value
                    : (object)(date + " " + tbxNightEnd.Text.Trim()),
                timecardId);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            gvUser.EditIndex = -1;
            UserBind();
        }

        protected void gvUser_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            gvUser.EditIndex = -1;
            UserBind();
        }
        /// <summary>
        /// Deletes by the timecard id in key 0 and reloads the current user's rows.
        /// </summary>
        protected void gvUser_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int timecardId = Convert.ToInt32(gvUser.DataKeys[e.RowIndex][0].ToString());
            db.Timecard.DeleteTimecardTran(timecardId);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            UserBind();
        }
        /// <summary>
        /// Records a staff timecard swipe for the current part of the day and shows the result in
        /// gvUser.
        /// </summary>
        private void userPost()
        {
            labMsg.Text = "";
            imgFace.ImageUrl = accTheme("pic.gif");
            gvUser.DataSource = null;
            gvUser.DataBind();
            if (tbxSignInID.Text.Trim() == "")
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                // The empty-card branch writes the sound script directly under its own key instead
                // of going through PlaySound.
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", "bgsound.src='Sound/pleaseinput.wav';", true);
            }
            else
            {
                try
                {
                    // The part of the day is chosen from the current time: before the MA time it
                    // is AM, from MA up to the AN time it is PM, and from AN on it is Night.
                    Timecard type = Timecard.None;
                    if (type == Timecard.None)
                    {
                        // Each bound is today's date with the MA or AN value added by
                        // Tools.AddTime.
                        if (cDateTime.Now < seltevio.Tools.AddTime(cDateTime.Now.Date, seltevio.MA))
                        {
                            type = Timecard.AM;
                        }
                    }
                    if (type == Timecard.None)
                    {
                        if (cDateTime.Now >= seltevio.Tools.AddTime(cDateTime.Now.Date, seltevio.MA)
                            && cDateTime.Now < seltevio.Tools.AddTime(cDateTime.Now.Date, seltevio.AN))
                        {
                            type = Timecard.PM;
                        }
                    }
                    if (type == Timecard.None)
                    {
                        if (cDateTime.Now >= seltevio.Tools.AddTime(cDateTime.Now.Date, seltevio.AN))
                        {
                            type = Timecard.Night;
                        }
                    }
                    // A SchoolID of 0 is sent as 1, so a user without a school always books
                    // against school 1.
                    db.Timecard.SingnInReturn result
                        = db.Timecard.InsertSignInTran(
                            (UserInfo.SchoolID == 0 ? 1 : UserInfo.SchoolID),
                            cDateTime.Now.ToString(),
                            type,
                            tbxSignInID.Text.Trim());
                    int signin_reuslt = result.ReturnNum;
                    // The user id is stored before the result code is checked, so UserBind may
                    // later run with the id returned for a failed swipe.
                    ViewState["UserID"] = result.UserID;
                    // Only codes -1, 5 and 1 set a message; success plays sound 11, which is
                    // distinct from the student sign-in sound.
                    if (signin_reuslt == -1)
                    {
                        labMsg.Text = Rs.Messages.卡号不存在;
                        PlaySound(-1);
                    }
                    else if (signin_reuslt == 5)
                    {
                        labMsg.Text = Rs.Messages.刷卡无效;
                        PlaySound(5);
                    }
                    else if (signin_reuslt == 1)
                    {
                        labMsg.Text = Rs.Messages.刷卡成功;
                        PlaySound(11);
                    }
                    ViewState["SignInID"] = tbxSignInID.Text.Trim();
                    // For any non-negative code the photo (if ticked) and the user's timecard rows
                    // are shown.
                    if (signin_reuslt > -1)
                    {
                        if (cbxPhoto.Checked)
                            imgFace.ImageUrl = "../GetUserPhoto.aspx?UserID=" + result.UserID;
                        UserBind();
                    }

                }
                catch (Exception er)
                {
                    // Unlike stuPost, an exception here is shown but not written to the log.
                    PlaySound(-2);
                    labMsg.Text = Rs.Messages.出错 + er.Message;
                }
            }
            tbxSignInID.Text = "";
            ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
        }
        /// <summary>
        /// Maps a result code to a sound file and points the page's audio element at it; codes not
        /// listed give an empty source.
        /// </summary>
        void PlaySound(int code)
        {
            string sound = "";
            // Some codes share a file: 6 and 7 use the course-choice sound, 8 the sign-out sound,
            // 9 the invalid sound.
            switch (code)
            {
                case -3: sound = "Sound/pleaseinput.wav"; break;
                case -2: sound = "Sound/error.wav"; break;
                case -1: sound = "Sound/notexist.wav"; break;
                case 0: sound = "Sound/nought.wav"; break;
                case 1: sound = "Sound/succeed.wav"; break;
                case 11: sound = "Sound/ok.wav"; break;
                case 2: sound = "Sound/already.wav"; break;
                case 3: sound = "Sound/end.wav"; break;
                case 4: sound = "Sound/outsucceed.wav"; break;
                case 5: sound = "Sound/invalid.wav"; break;
                case 6: sound = "Sound/selectcourse.wav"; break;
                case 7: sound = "Sound/selectcourse.wav"; break;
                case 8: sound = "Sound/outsucceed.wav"; break;
                case 9: sound = "Sound/invalid.wav"; break;
            }
            // IE browsers get the bgsound element, all others html5_bgsound; both scripts use the
            // key ___js, so only the first sound registered in a request is emitted.
            if (swq.Web.CurrentBrowserKernel() == BrowserType.IE)
            {
                ScriptManager.RegisterStartupScript(this, typeof(string), "___js", "bgsound.src='" + sound + "';", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, typeof(string), "___js", "html5_bgsound.src='" + sound + "';", true);
            }
        }

        /// <summary>
        /// Entry point for a swipe: an empty card is rejected here, before any lookup.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if (tbxSignInID.Text.Trim() == "")
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                PlaySound(-3);
                ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_FocusState", "FocusState = true;", true);
                ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_Focus", "Focus();", true);
            }
            else
            {
                if (stu && user)
                {
                    // A card number found among employees is treated as staff; any other number
                    // goes to the student path.
                    if (db.Employee.ExistSignInID(tbxSignInID.Text.Trim()))
                    {
                        userPost();
                    }
                    else
                    {
                        stuPost();
                    }
                }
                else
                {
                    if (stu)
                        stuPost();
                    else
                        userPost();
                }
            }
        }
        /// <summary>
        /// Formats an end time for display: DBNull gives "...", anything else gives hours and
        /// minutes, so 14:05:30 gives "14:05".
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

        /// <summary>
        /// Confirms one course from the several offered after result code 6.
        /// </summary>
        protected void gvStu2_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                // The command argument holds a student id and a second id separated by '$', for
                // example "12$34" gives 12 and 34; both must parse as ints.
                string[] p = e.CommandArgument.ToString().Split('$');

                int stuId = int.Parse(p[0]);
                int lessonsTimeId = VELLEREN.Kernel.SignInClass.InsertOneClassAttend(stuId, int.Parse(p[1]), cDateTime.Now.ToString());
                // Only a positive return counts as success; the grid is then cleared and the
                // returned id is used for the event and print, as AttendID is in stuPost.
                if (lessonsTimeId > 0)
                {
                    gvStu2.DataSource = null;
                    gvStu2.DataBind();
                    PlaySound(1);
                    SystemMsg.Event_SignIn(stuId, lessonsTimeId, null);
                    if (seltevio.AutoPrintAttend)
                        ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_PrintAttend", string.Format("AutoPrint({0});", lessonsTimeId), true);
                }
            }
        }

        /// <summary>
        /// Rows whose course already has an attendance record get a disabled select link showing
        /// "--".
        /// </summary>
        protected void gvStu3_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowDataview = e.Row.DataItem as DataRowView;
                // AttendID is DBNull for courses not yet attended, so the is-int test skips them
                // and they stay selectable.
                if (rowDataview["AttendID"] is int)
                {
                    if ((int)rowDataview["AttendID"] > 0)
                    {
                        LinkButton linkSelect = (LinkButton)e.Row.FindControl("lbnSelect");
                        linkSelect.Enabled = false;
                        linkSelect.Text = "--";
                    }
                }
            }
        }

        /// <summary>
        /// Records attendance for one chosen course after result code 7; the argument uses the same
        /// "student$lesson-time" form as gvStu2.
        /// </summary>
        protected void gvStu3_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                string[] p = e.CommandArgument.ToString().Split('$');
                int stuId = int.Parse(p[0]);
                int lessonsTimeId = int.Parse(p[1]);

                // A positive return is the new id passed to the sign-in event and auto-print.
                int newLTId = SignInClass.InsertCrossLDAttend(stuId, lessonsTimeId, cDateTime.Now.ToString());
                if (newLTId > 0)
                {
                    gvStu3.DataSource = null;
                    gvStu3.DataBind();
                    PlaySound(1);
                    SystemMsg.Event_SignIn(stuId, newLTId, null);
                    if (seltevio.AutoPrintAttend)
                        ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_PrintAttend", string.Format("AutoPrint({0});", newLTId), true);
                }
            }
        }

        /// <summary>
        /// Empty override, so the base class's load-complete handling does not run for this page.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        protected void gvUser_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowDataview = e.Row.DataItem as DataRowView;
                // RowState is a flag set, so both plain and alternating edit rows are matched; an
                // edit row with other flags such as Selected is not.
                if (e.Row.RowState == DataControlRowState.Edit
                    || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                {
                    DropDownList ddlSchool = (DropDownList)e.Row.FindControl("ddlSchool");
                    // Only users in the 教务 group may change the school of a timecard row.
                    if (!UserInfo.UserGroupContains(HandSet.教务))
                        ddlSchool.Enabled = false;
                }
            }
        }
    }
}
