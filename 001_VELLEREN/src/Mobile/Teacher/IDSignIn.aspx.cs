/*
 * Runs a teacher's card-swipe attendance page. A card ID entered in tbxSignInID goes through
 * btnPost_Click to stuPost, which calls SignInClass.InsertSignInTran. The numeric result picks a
 * message, a sound and which list to fill. Results 1 and 2 fill repStu through StuBind, using the
 * card ID kept in ViewState["SignInID"]. Results 6 and 7 fill gvStu2 so the teacher picks a
 * course, which gvStu2_RowCommand then signs in. Rows in repStu switch between view and edit
 * panels by comparing a composite key with stu_sign_id, and repStu_ItemCommand inserts, updates or
 * deletes attendance before rebinding through StuBind.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
using System.Collections.Generic;
using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.Web;
using SignItem = VELLEREN.SignInRows.Item;
using SignItemCollection = VELLEREN.SignInRows.ItemCollection;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Teacher
{
    public partial class IDSignIn : m.autoUserInfo
    {
        /// <summary>
        /// Checks access in two steps: users outside the teacher workbench purview group get a
        /// redirect-mode message, then CallPurview checks the permission for taking attendance of
        /// one's own students.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserInfo.PurviewGroupContains((int)PurviewGroup.老师工作台权限))
            {
                Message.Show("非法登录。", MessageMode.Redirect, true);
            }

            CallPurview(Purviews.教师_教师_给自己学员考勤);

            swq.JScript.autoImage("160", "160");
            // Autocomplete is switched off on the card box so the browser offers no stored card
            // numbers when the next card is swiped.
            tbxSignInID.Attributes.Add("autocomplete", "off");
            if (!IsPostBack)
                imgFace.DataBind();

            imgFace.Attributes.Add("onload", "autoImage(this)");

            // The default attendance report ID is given to both print scripts, so the AutoPrint
            // call registered after a sign-in prints with that report.
            int attModel = ReportClass.Attend_DefaultID();
            swq.JScript.Print_Confirm(attModel);
            swq.JScript.Print_Auto(attModel);
        }

        /// <summary>
        /// Binds only after stuPost has stored a card ID, so repStu stays empty until the first
        /// handled swipe; the same -1 argument used in the sign-in call is passed along with the
        /// current time.
        /// </summary>
        private void StuBind()
        {
            if (ViewState["SignInID"] is string)
            {
                repStu.DataSource = VELLEREN.Kernel.SignInClass.GetUnnamedAndAttends(ViewState["SignInID"].ToString(), -1, cDateTime.Now.ToString());
                repStu.DataBind();
            }
        }

        /// <summary>
        /// Resets the message and photo, and calls Clear so lists from the previous swipe do not
        /// stay on screen while the new result is shown.
        /// </summary>
        private void stuPost()
        {
            labMsg.Text = "";
            imgFace.ImageUrl = accTheme("pic.gif");

            Clear();

            if (tbxSignInID.Text.Trim() == "")
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                
                PlaySound(-3);
            }
            else
            {
                try
                {
                    // Signs in or out in one call, passing the school, the user, the trimmed card
                    // ID, -1 and the current time; the returned object carries the result code,
                    // student ID, attendance ID and any course choices.
                    VELLEREN.Kernel.SignInClass.SignInResult res = VELLEREN.Kernel.SignInClass.InsertSignInTran(UserInfo.SchoolID, UserInfo.UserID,tbxSignInID.Text.Trim(), -1, cDateTime.Now.ToString());
                    // Each result code, from -1 to 9, gets its own message and the PlaySound code
                    // of the same number, apart from the fee failure below, which uses -2.
                    int result = (int)res.Result;
                    if (result == -1)
                    {
                        labMsg.Text = Rs.Messages.卡号不存在;
                        PlaySound(-1);
                    }
                    else if (result == 0)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您没课;
                        PlaySound(0);
                    }
                    else if (result == 1 || res.Result == VELLEREN.Kernel.SignInState.NoPay)
                    {
                        if (res.AttendID > 0)
                        {
                            labMsg.Text = Rs.Messages.签到成功;
                            PlaySound(1);

                            // Raises the sign-in event with the source label 刷卡, the student and
                            // the new attendance ID.
                            swq.SystemMsg.Event_SignIn(res.StudentID, res.AttendID, "刷卡", null, UserInfo.SchoolID, UserInfo.UserID);

                            // When automatic printing is on, the client is told to print the new
                            // attendance record through the AutoPrint script set up in Page_Load.
                            if (swq.AutoPrintAttend)
                                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_PrintAttend", string.Format("AutoPrint({0});", res.AttendID), true);
                        }
                        else
                        {
                            labMsg.Text = "签到失败，无法扣费。";
                            PlaySound(-2);
                        }
                    }
                    else if (result == 2)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您已经签到了;
                        PlaySound(2);
                    }
                    else if (result == 3)
                    {
                        labMsg.Text = Rs.Messages.对不起您的课时已上完;
                        PlaySound(3);
                    }
                    else if (result == 4)
                    {
                        labMsg.Text = Rs.Messages.签退成功;
                        PlaySound(4);
                        swq.SystemMsg.Event_SignOut(res.StudentID, res.AttendID, null, null, UserInfo.SchoolID, UserInfo.UserID);
                    }
                    else if (result == 5)
                    {
                        labMsg.Text = "不在刷卡时间内！";
                        PlaySound(5);
                    }
                    else if (result == 6)
                    {
                        labMsg.Text = "发现多门课程，请选择！";
                        PlaySound(6);
                    }
                    else if (result == 7)
                    {
                        labMsg.Text = "发现交叉课程，请选择！";
                        PlaySound(7);
                    }
                    else if (result == 8)
                    {
                        labMsg.Text = "请勿重复签退！";
                        PlaySound(8);
                    }
                    else if (result == 9)
                    {
                        labMsg.Text = "未签到无法签退！";
                        PlaySound(9);
                    }
                    // The card ID is stored for every handled result, including -1, so later
                    // StuBind calls and repStu commands work against this card.
                    ViewState["SignInID"] = tbxSignInID.Text.Trim();
                    // The student's photo is shown only for non-negative codes; for -1 the
                    // placeholder picture set at the start stays.
                    if (result >= 0)
                    {
                        imgFace.ImageUrl = "../../GetStudentPhoto.aspx?StudentID=" + res.StudentID;
                    }
                    litStuInfo.Text = string.Format("{0}", db.GetValue("Student", "StudentName", "StudentID", res.StudentID));

                    // Only codes 1 and 2 list the student's lessons and attendance in repStu for
                    // editing.
                    if (result == 1 || result == 2)
                    {
                        StuBind();
                    }
                    // Code 6 lists the student's one-to-one class choices from res.dtOneClass;
                    // these rows have no LessonTimeID column, so CrossLesson adds nothing to their
                    // command arguments.
                    if (result == 6)
                    {
                        gvStu2.DataSource = res.dtOneClass;
                        gvStu2.DataBind();
                    }
                    // Code 7 collects the LessonTimeID of each clashing lesson into a StringID and
                    // loads only those lessons into gvStu2, so the teacher chooses among the
                    // clashes.
                    if (result == 7)
                    {
                        StringID sids = new StringID();
                        SignItemCollection crossld = res.CrossLD;
                        foreach (SignItem item in crossld)
                        {
                            sids.Items.Add(item.LessonTimeID);
                        }
                        gvStu2.DataSource = VELLEREN.Kernel.SignInClass.GetUnnamedAndAttends(res.StudentID, sids.Ids);
                        gvStu2.DataBind();
                    }
                }
                catch (Exception ex)
                {
                    PlaySound(-2);
                    labMsg.Text = Rs.Messages.出错 + ex.Message;
                    swq.Web.SetLog(UserInfo.TrueName, UserInfo.UserID, Request.UserHostAddress, Request.UrlReferrer.ToString(), ex);
                }
            }
            // The card box is emptied and focus scripts are registered on every path, so the next
            // card can be swiped without clicking.
            tbxSignInID.Text = "";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_FocusState", "FocusState = true;", true);
            ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_Focus", "Focus();", true);
        }

        /// <summary>
        /// Maps a result code to a wav file under ../../tools/Sound; some codes share a file (6 and
        /// 7, 4 and 8, 5 and 9), and a code with no case leaves the path empty.
        /// </summary>
        private void PlaySound(int code)
        {
            string mpFile = "";
            switch (code)
            {
                case -3:
                    mpFile = "Sound/pleaseinput.wav";
                    break;
                case -2:
                    mpFile = "Sound/error.wav";
                    break;
                case -1:
                    mpFile = "Sound/notexist.wav";
                    break;
                case 0:
                    mpFile = "Sound/nought.wav";
                    break;
                case 1:
                    mpFile = "Sound/succeed.wav";
                    break;
                case 11:
                    mpFile = "Sound/ok.wav";
                    break;
                case 2:
                    mpFile = "Sound/already.wav";
                    break;
                case 3:
                    mpFile = "Sound/end.wav";
                    break;
                case 4:
                    mpFile = "Sound/outsucceed.wav";
                    break;
                case 5:
                    mpFile = "Sound/invalid.wav";
                    break;
                case 6:
                    mpFile = "Sound/selectcourse.wav";
                    break;
                case 7:
                    mpFile = "Sound/selectcourse.wav";
                    break;
                case 8:
                    mpFile = "Sound/outsucceed.wav";
                    break;
                case 9:
                    mpFile = "Sound/invalid.wav";
                    break;
            }
            // IE gets the file through the bgsound element's src; other browsers set the src of
            // html5_bgsound and call play() on it.
            if (swq.Web.CurrentBrowserKernel() == BrowserType.IE)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "___js", "document.getElementById('bgsound').src='../../tools/" + mpFile + "';", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "___js", "document.getElementById('html5_bgsound').src='../../tools/" + mpFile + "'; document.getElementById('html5_bgsound').play();", true);
            }
        }

        /// <summary>
        /// An empty card box only prompts, plays the input sound and restores focus; stuPost is not
        /// called.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if (tbxSignInID.Text.Trim() == "")
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                PlaySound(-3);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_FocusState", "FocusState = true;", true);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_Focus", "Focus();", true);
            }
            else
            {
                stuPost();
            }
        }


        /// <summary>
        /// Formats an end time for binding: a DBNull value shows "..." and any other value shows a
        /// 24-hour time, e.g. 14:05.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            return Convert.ToDateTime(d).ToString("HH:mm");
        }

        /// <summary>
        /// Rebinds both lists without setting a data source, which empties them, since data sources
        /// are not kept between postbacks.
        /// </summary>
        private void Clear()
        {
            repStu.DataBind();
            gvStu2.DataBind();
        }

        /// <summary>
        /// The command argument is split on '$'; the first part is always the StudentID. For
        /// example "12$34$56" signs student 12 into lesson 56 through InsertCrossLDAttend, while
        /// "12$34" signs student 12 into class choice 34 through InsertOneClassAttend.
        /// </summary>
        protected void gvStu2_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "SignIn")
            {
                string[] args = e.CommandArgument.ToString().Split(new char[] { '$' });
                int StudentID = int.Parse(args[0]);
                // 交叉课程的行另带排课号，签到该节课；一对一选班的行签到该选班
                int attid = args.Length > 2 ? VELLEREN.Kernel.SignInClass.InsertCrossLDAttend(StudentID, int.Parse(args[2]), cDateTime.Now.ToString())
                    : VELLEREN.Kernel.SignInClass.InsertOneClassAttend(StudentID, int.Parse(args[1]), cDateTime.Now.ToString());
                // On success the choice list is emptied by binding null, and the same sign-in
                // event and optional auto-print as in stuPost follow.
                if (attid > 0)
                {
                    gvStu2.DataSource = null;
                    gvStu2.DataBind();
                    PlaySound(1);

                    swq.SystemMsg.Event_SignIn(StudentID,attid,"刷卡",null,UserInfo.SchoolID,UserInfo.UserID);
                    if (attid > 0)
                    {
                        if (swq.AutoPrintAttend)
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_PrintAttend", string.Format("AutoPrint({0});", attid), true);
                    }
                }
                else
                {
                    PlaySound(-2);
                    labMsg.Text = "签到失败。";
                }
            }
        }

        /// <summary>
        /// 交叉课程的行（有排课号）给选择加上“$排课号”，一对一选班的行不加
        /// </summary>
        public string CrossLesson(object dataItem)
        {
            // Checks whether the row's table has a LessonTimeID column, so the same markup serves
            // both kinds of gvStu2 source tables.
            DataRowView dv = (DataRowView)dataItem;
            return dv.Row.Table.Columns.Contains("LessonTimeID") ? "$" + dv["LessonTimeID"] : "";
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Holds the key of the repStu row being edited, in the form
        /// LessonTimeID$AttendID$StuClassID; "-1" means no row is being edited and never matches a
        /// key, because a key always contains '$'.
        /// </summary>
        public string stu_sign_id
        {
            get { return (ViewState["stu_sign_id"] ?? "-1").ToString(); }
            set { ViewState["stu_sign_id"] = value; }
        }

        /// <summary>
        /// Edit stores the row key and sets FocusState to false while the row is edited; Cancel
        /// clears the key and restores focus to the card box.
        /// </summary>
        protected void repStu_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                stu_sign_id = e.CommandArgument.ToString();
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_FocusState", "FocusState = false;", true);
            }
            else if (e.CommandName == "Cancel")
            {
                stu_sign_id = "-1";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_FocusState", "FocusState = true;", true);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_Focus", "Focus();", true);
            }
            else if (e.CommandName == "Update")
            {
                // Parts follow the key built in repStu_ItemDataBound: lesson, attendance, student
                // class. For example "88$$15" gives lesson 88, attid 0 (no attendance yet) and
                // StuClassID 15.
                string[] args = e.CommandArgument.ToString().Split(new char[] { '$' });
                int id = Convert.ToInt32(args[0]);
                int attid = string.IsNullOrEmpty(args[1]) ? 0 : int.Parse(args[1]);
                int stuClassID = int.Parse(args[2]);

                int lID = id;
                // The edited values are read from the controls of the item that raised the
                // command.
                RepeaterItem it = repStu.Items[e.Item.ItemIndex];
                DropDownList ddlAtStateID = (DropDownList)it.FindControl("ddlAtStateID");
                TextBox tbxLessons = (TextBox)it.FindControl("tbxLessons");
                TextBox tbxPrice = (TextBox)it.FindControl("tbxPrice");
                TextBox tbxRemark = (TextBox)it.FindControl("tbxRemark");
                CheckBox cbxMakeUp = (CheckBox)it.FindControl("cbxMakeUp");

                // With no attendance yet for this student class and lesson, a new record is
                // inserted from the state, lesson count, remark and make-up flag, and the action
                // is logged with the student's name.
                if (!db.Attend.ExistAttend(stuClassID, lID))
                {
                    VELLEREN.Kernel.AttendManager.InsertAttendTran(lID, stuClassID, int.Parse(ddlAtStateID.SelectedValue), swq.Tools.GetDecimal(tbxLessons.Text), null, tbxRemark.Text.Trim(), cbxMakeUp.Checked ? 1 : 0);
                    object DisplayName = pi.db.getValue("Select StudentName from StuClass where StuClassID = " + stuClassID);
                    swq.Web.InsertSysLog(string.Format("{0}老师进行了点名操作。考勤对象：{1}，排课号：{2}。【Web考勤机】", UserInfo.TrueName, DisplayName, lID), false, UserEvent.Add);
                }
                else
                {
                    // Unless TeacherAttendStuCourse is 2, a student class with StuCourseID 0 has
                    // its price recalculated as lessons × UnitPrice, overwriting the typed price;
                    // for example 1.5 lessons at 80 gives "120.00".
                    if (swq.TeacherAttendStuCourse != 2)
                    {
                        List<object> objs = pi.db.getValues(string.Format("Select StuClass.StuCourseID,StuClass.UnitPrice from StuClass,Attend where StuClass.StuClassID = Attend.StuClassID and Attend.AttendID = {0}", attid));
                        int StuCourseID = (int)objs[0];
                        decimal UnitPrice = (decimal)objs[1];
                        if (StuCourseID == 0)
                        {
                            tbxPrice.Text = (swq.Tools.GetDecimal(tbxLessons.Text) * UnitPrice).ToString("f2");
                        }
                    }
                    // Updates the existing record with the edited values, passing -1 and the
                    // current user ID along with the attendance ID.
                    VELLEREN.Kernel.AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedValue), swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), -1, cbxMakeUp.Checked ? 1 : 0, UserInfo.UserID, attid);
                    // The student name, attendance ID and lesson are read back only to write the
                    // update log line.
                    List<object> objs2 = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + attid);
                    swq.Web.InsertSysLog(string.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。【Web考勤机】", UserInfo.TrueName, objs2[1], objs2[2], objs2[3]), false, UserEvent.Update);
                }
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_FocusState", "FocusState = true;", true);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_Focus", "Focus();", true);
                // The edit key is cleared before the rebind at the end, so every row comes back in
                // view mode.
                stu_sign_id = "-1";
            }
            else if (e.CommandName == "Delete")
            {
                // Only rows that already have an attendance ID are deleted; the log details are
                // read before DeleteAttendTran because the query joins on the Attend row.
                string[] args = e.CommandArgument.ToString().Split(new char[] { '$' });
                int attid = string.IsNullOrEmpty(args[1]) ? 0 : int.Parse(args[1]);
                if (attid > 0)
                {
                    List<object> objs = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + attid);
                    VELLEREN.Kernel.AttendManager.DeleteAttendTran(attid);
                    swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, objs[1], objs[2], objs[3]), false, UserEvent.Delete);
                }
                ScriptManager.RegisterStartupScript(this, this.GetType(), "__sw_Focus", "Focus();", true);
            }

            // Every command ends by reloading repStu from the card ID kept in ViewState.
            StuBind();
        }

        /// <summary>
        /// Builds each row's key the same way repStu_ItemCommand splits it; a DBNull AttendID
        /// becomes an empty middle part, so the key matches stu_sign_id and "Update" reads attid as
        /// 0.
        /// </summary>
        protected void repStu_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            bool edit = false;
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView dv = (DataRowView)e.Item.DataItem;
                string val = dv["LessonTimeID"].ToString() + "$" + swq.Data.GetString(dv["AttendID"], "") + "$" + dv["StuClassID"].ToString();
                if (val != stu_sign_id)
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    edit = true;
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView dv = (DataRowView)e.Item.DataItem;
                if (edit)
                {
                    DropDownList ddlAtStateID = (DropDownList)e.Item.FindControl("ddlAtStateID");
                    TextBox tbxLessons = (TextBox)e.Item.FindControl("tbxLessons");
                    TextBox tbxPrice = (TextBox)e.Item.FindControl("tbxPrice");
                    CheckBox cbxMakeUp = (CheckBox)e.Item.FindControl("cbxMakeUp");
                    Control trPrice = e.Item.FindControl("trPrice");
                    // For a row with no attendance yet: a leave record for today fills the remark
                    // and selects state value 5, the default lesson count comes from thisLessons,
                    // and make-up is pre-checked when the class type is 特训班 or the lesson type is
                    // 0.
                    if (Convert.IsDBNull(dv["AttendID"]) || (int)dv["AttendID"] == 0)
                    {
                        DataTable dt = db.Leave.GetLeave(swq.Tools.GetInt(dv["StudentID"].ToString()), cDateTime.Now.ToString("d"));
                        if (dt.Rows.Count > 0)
                        {
                            TextBox tbxRemark = (TextBox)e.Item.FindControl("tbxRemark");
                            tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                            swq.Web.Selected(ddlAtStateID, "5");
                        }
                        tbxLessons.Text = dv["thisLessons"].ToString();
                        int StuType = pi.db.getInt("select StuType from StuClass where StuClassID = " + (int)dv["StuClassID"]);
                        int ltype = pi.db.getInt("select LessonType from LessonTime where LessonTimeID = " + (int)dv["LessonTimeID"]);
                        if (StuType == (int)StuClassType.特训班 || ltype == 0)
                        {
                            cbxMakeUp.Checked = true;
                        }

                    }
                    else
                    {
                        // For an existing record, the stored lessons, price and state are shown,
                        // with "0" selected when the state is DBNull.
                        tbxLessons.Text = dv["CurrentLessons"].ToString();
                        tbxPrice.Text = dv["Price"].ToString();
                        ddlAtStateID.SelectedValue = dv["AtStateID"] == Convert.DBNull ? "0" : dv["AtStateID"].ToString();

                        // Setting 0 hides the price row and locks both boxes; setting 1 locks both
                        // boxes but leaves the price visible; any other value leaves them
                        // editable.
                        switch (swq.TeacherAttendStuCourse)
                        {
                            case 0:
                                trPrice.Visible = false;
                                tbxLessons.Enabled = false;
                                tbxPrice.Enabled = false;
                                break;
                            case 1:
                                tbxLessons.Enabled = false;
                                tbxPrice.Enabled = false;
                                break;
                        }

                        // A MakeUp value of 1 checks the make-up box; any other value leaves it
                        // unchecked.
                        cbxMakeUp.Checked = (int)dv["MakeUp"] == 1 ? true : false;
                    }
                }
            }
        }
    }
}
