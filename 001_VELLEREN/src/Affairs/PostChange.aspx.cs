/*
 * Records a student's class change, or edits one: with no ChangeID query value the page adds a
 * change, and with one it loads that change for editing. In add mode the class comes from a
 * student's class list (StudentID), from one fixed class (StuClassID), or is not chosen yet.
 * Choosing a class runs ddlStuClass_SelectedIndexChanged, which shows the class, fills the
 * new-class list, sets up QuantifiedCol1 and stores UnitID in ViewState. It then asks
 * ChangeManager for the refund, which also stores QType and backinfo. btnSubmit_Click checks the
 * input against those ViewState values and the class's money and lessons, then inserts or updates
 * through ChangeManager.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Affairs
{
    public class PostChange : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox tbxStudentID;
        protected System.Web.UI.WebControls.FormView fvClass;
        protected System.Web.UI.WebControls.TextBox tbxStudentName;
        protected System.Web.UI.WebControls.DropDownList ddlStuClass;
        protected System.Web.UI.WebControls.RadioButtonList ddlChangeType;
        protected QuantifiedCol QuantifiedCol1;
        protected System.Web.UI.WebControls.TextBox tbxIntoAccount;
        protected System.Web.UI.WebControls.Label labMsg;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.HtmlControls.HtmlTableRow trGetDate;
        protected System.Web.UI.WebControls.TextBox tbxGetDateTime;
        protected System.Web.UI.HtmlControls.HtmlTableRow trNewClass;
        protected System.Web.UI.WebControls.DropDownList ddlNewStuClass;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected Remark imgBig;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_异动处理);

            // The lesson box posts back when it changes, and its handler recomputes the refund.
            // The handler is attached on every request because event wiring made in code does not
            // carry over between requests.
            QuantifiedCol1.colLessons.AutoPostBack = true;
            QuantifiedCol1.colLessons.TextChanged += new EventHandler(colLessons_TextChanged);
            // Without the permission to change entry dates the date box is read-only, so the time
            // filled in on first load is the one saved.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }

            // The client can post an event argument of the form "sid$<id>". For "sid$123" the page
            // redirects to itself with ?studentid=123, which switches to the by-student mode.
            // Other prefixes, or "sid" with no id, are ignored.
            string __eventArgument = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(__eventArgument))
            {
                string[] eventArgument = __eventArgument.Split(new char[] { '$' });
                switch (eventArgument[0])
                {
                    case "sid":
                        if (eventArgument.Length > 1) Response.Redirect(Request.Url.LocalPath + "?studentid=" + eventArgument[1]);
                        break;
                }
            }

            if (!IsPostBack)
            {
                // The user list starts with a please-select entry, whose value "0" btnSubmit_Click
                // rejects.
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["ChangeID"]))//增加
                {
                    // Add mode: the entry time is prefilled with the current time and also handed
                    // to SetNowDateTime. The insert later passes the box text through
                    // GetNowDateTime.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    this.SetNowDateTime(tbxDateAndTime.Text);

                    if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))//按学号查询
                    {
                        QuantifiedCol1.QType = QType.Number;
                        QuantifiedCol1.DataBind();

                        // GetStuClass returns a set with a Student table and a StuClass table. The
                        // first Student row is read without a count check, so an unknown StudentID
                        // throws.
                        DataSet acc = db.Change.GetStuClass(int.Parse(Request.QueryString["StudentID"]));
                        DataRow stu = acc.Tables["Student"].Rows[0];
                        tbxStudentID.Text = stu["StudentID"].ToString();
                        tbxStudentName.Text = stu["StudentName"].ToString();

                        DataTable classes = acc.Tables["StuClass"];
                        ddlStuClass.Items.Clear();
                        // The placeholder value "0" marks "no class chosen" for the selection
                        // handler and the submit checks. Each item shows the class name, the class
                        // ID and the start date as MM-dd, with StuClassID as its value.
                        ddlStuClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                        foreach (DataRow dr in classes.Rows)
                        {
                            string text = dr["ClassName"].ToString() + " " + dr["ClassID"].ToString() + "\0 [" + ((DateTime)dr["StartDate"]).ToString("MM-dd") + "]";
                            ddlStuClass.Items.Add(new ListItem(text, dr["StuClassID"].ToString()));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                        {
                            // Fixed-class mode: there is only one class, so the class list and the
                            // student boxes are locked.
                            this.VSchool(KeyName.StuClassID, int.Parse(Request.QueryString["StuClassID"]));

                            DataTable classes = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);

                            // A row whose QType differs from its UnitID is treated as
                            // inconsistent. The two update calls rewrite it, and the exception
                            // stops this request with a message asking the user to retry.
                            if ((int)classes.Rows[0]["QType"] != (int)classes.Rows[0]["UnitID"])
                            {
                                db.StuClass.UpdateLastBillItemID(int.Parse(Request.QueryString["StuClassID"]));
                                db.StuClass.UpdateStuClassQType(int.Parse(Request.QueryString["StuClassID"]));
                                throw new Exception("发现异常数据，系统已自动修复，请重试操作。");
                            }
                            tbxStudentID.Text = classes.Rows[0]["StudentID"].ToString();
                            tbxStudentName.Text = classes.Rows[0]["StudentName"].ToString();
                            string text = classes.Rows[0]["ClassName"].ToString() + " " + classes.Rows[0]["ClassID"].ToString();
                            ddlStuClass.Items.Add(new ListItem(text, classes.Rows[0]["StuClassID"].ToString()));
                            ddlStuClass.Enabled = false;
                            tbxStudentID.Enabled = false;
                            tbxStudentName.Enabled = false;

                            // A disabled list cannot raise its own change event, so the handler is
                            // called directly to load the class details, the quantity control and
                            // the refund.
                            ddlStuClass_SelectedIndexChanged(ddlStuClass, new EventArgs());
                        }
                        else//按班级查询
                        {
                            // With neither StudentID nor StuClassID there is no class yet, so the
                            // quantity control stays hidden until a student is entered.
                            QuantifiedCol1.Visible = false;
                        }
                    }
                }
                else//修改
                {
                    // Edit mode. If the change is not found, the form is left empty.
                    this.VSchool(KeyName.ChangeID, int.Parse(Request.QueryString["ChangeID"]));

                    DataTable change = db.Change.GetChange(int.Parse(Request.QueryString["ChangeID"]));
                    if (change.Rows.Count != 0)
                    {
                        tbxStudentID.Text = change.Rows[0]["StudentID"].ToString();
                        tbxStudentName.Text = change.Rows[0]["StudentName"].ToString();
                        swq.Web.Selected(ddlChangeType, change.Rows[0]["ChangeType"]);
                        tbxDateAndTime.Text = Convert.ToDateTime(change.Rows[0]["DateAndTime"]).ToString();

                        tbxGetDateTime.Text = swq.Tools.ClearMTTime(change.Rows[0]["GetDateTime"]);
                        string text = change.Rows[0]["ClassName"].ToString() + " " + change.Rows[0]["ClassID"].ToString();
                        ddlStuClass.Items.Add(new ListItem(text, change.Rows[0]["StuClassID"].ToString()));
                        ddlStuClass.SelectedValue = change.Rows[0]["StuClassID"].ToString();
                        ddlStuClass.Enabled = false;

                        // The handler runs first to set up the class and UnitID, then the saved
                        // QType, lessons and expiry date replace its defaults. Because the list is
                        // now disabled and ChangeID is set, the handler skips the refund
                        // calculation here.
                        ddlStuClass_SelectedIndexChanged(ddlStuClass, new EventArgs());
                        QuantifiedCol1.QType = (QType)change.Rows[0]["QType"];
                        QuantifiedCol1.LessonValue = (decimal)change.Rows[0]["Lessons"];
                        QuantifiedCol1.DateValue = swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(change.Rows[0]["ExpiryDate"]));

                        tbxIntoAccount.Text = Convert.ToDecimal(change.Rows[0]["IntoAccount"]).ToString();

                        swq.Web.Selected(ddlNewStuClass, change.Rows[0]["NewStuClassID"]);

                        tbxRemark.Text = change.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlUser, change.Rows[0]["UserID"], HistoryKeys.UserID);
                        tbxStudentID.Enabled = false;
                        tbxStudentName.Enabled = false;
                        // With a number-of-lessons class the refund box is read-only.
                        if (QuantifiedCol1.QType == QType.Number)
                        {
                            tbxIntoAccount.Enabled = false;
                        }
                        QuantifiedCol1.DataBind();
                    }
                }

                // Runs after both modes, so a ChangeType query value is applied last, just before
                // TableView sets row visibility from the selected type.
                swq.Web.Selected(ddlChangeType, Request.QueryString["ChangeType"]);

                TableView();
            }
        }

        protected void ChangeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableView();
        }

        /// <summary>
        /// Add mode shows the get-date row for type 4 and never shows the new-class row. Edit mode
        /// shows the new-class row for 3, both rows for 4, and neither for other types.
        /// </summary>
        private void TableView()
        {
            if (string.IsNullOrEmpty(Request.QueryString["ChangeID"]))//增加
            {
                if (ddlChangeType.SelectedValue == "4")
                {
                    trGetDate.Visible = true;
                    trNewClass.Visible = false;
                }
                else
                {
                    trGetDate.Visible = false;
                    trNewClass.Visible = false;
                }
            }
            else//修改
            {
                if (ddlChangeType.SelectedValue == "3")
                {
                    trGetDate.Visible = false;
                    trNewClass.Visible = true;
                }
                else if (ddlChangeType.SelectedValue == "4")
                {
                    trGetDate.Visible = true;
                    trNewClass.Visible = true;
                }
                else
                {
                    trGetDate.Visible = false;
                    trNewClass.Visible = false;
                }
            }
        }

        private void ClassView()
        {
            // Binds the chosen class's details. Only when a row is found does it check the change
            // permission against that class's school and show the photo, which needs a numeric
            // student ID in tbxStudentID.
            DataTable dt = db.Change.GetClass(swq.Tools.GetInt(ddlStuClass.SelectedItem.Value));

            fvClass.DataSource = dt;
            fvClass.DataBind();
            if (dt.Rows.Count > 0)
            {
                CallPurview(0, (int)dt.Rows[0]["SchoolID"], Purviews.教务_教务_异动处理);
                accStuPhoto(int.Parse(tbxStudentID.Text));
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Lessons and refund are read first, together with the chosen class's money and
            // remaining lessons. Every rule below is then checked and reported together through
            // one Message.
            decimal Lessons = swq.Tools.GetDecimal(QuantifiedCol1.LessonValue);
            decimal IntoAccount = swq.Tools.GetDecimal(tbxIntoAccount.Text);

            decimal StuClassMondy = db.Change.GetStuClassMoney(swq.Tools.GetInt(ddlStuClass.SelectedValue, 0));
            decimal StuClassLessons = db.Change.GetStuClassLessons(swq.Tools.GetInt(ddlStuClass.SelectedValue, 0));

            Message msg = new Message();

            if (ddlUser.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择录入员);
            }

            if (ddlStuClass.SelectedItem == null || ddlStuClass.SelectedValue == "0")
            {
                msg.Add("请选择班级！");
            }

            if (ddlChangeType.SelectedItem == null)
            {
                msg.Add("请选择类型！");
            }

            if (tbxRemark.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入内容);
            }

            if (tbxDateAndTime.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入日期);
            }

            // Lesson rules apply only after accIntoAccountAndLessons has stored QType in ViewState
            // and that QType is the number type. For that type, a refund with zero or fewer
            // lessons is refused while the refund box is editable, and negative lessons are
            // refused.
            if (this.ViewState["QType"] != null && (int)this.ViewState["QType"] == (int)QType.Number)
            {
                if (tbxIntoAccount.Enabled)
                {
                    if (Lessons <= 0m && IntoAccount > 0m)
                    {
                        msg.Add("0课时，不能退费！");
                    }
                }
                if (Lessons < 0m)
                {
                    msg.Add("课时不能为负数！");
                }
            }
            if (IntoAccount < 0m)
            {
                msg.Add("退费金额不能为负数！");
            }

            if (string.IsNullOrEmpty(Request.QueryString["ChangeID"]))//增加
            {
                // Add mode only: a refund above the class money is an error. With autoChangeMoney,
                // an excess of up to 0.1 is instead cut to the class money: with money 100.00,
                // entering 100.05 becomes 100.00, while 100.20 is refused.
                if (IntoAccount > StuClassMondy)
                {
                    if (autoChangeMoney)
                    {
                        if ((IntoAccount - StuClassMondy) > 0.1M)
                        {
                            msg.Add("退费金额过大！");
                        }
                        else
                        {
                            IntoAccount = StuClassMondy;
                        }
                    }
                    else
                    {
                        msg.Add("退费金额过大！");
                    }
                }
                // Also add mode only: number-type classes cannot refund more lessons than remain,
                // so 28 remaining and 30 entered gives "at most 28".
                if (this.ViewState["QType"] != null && (int)this.ViewState["QType"] == (int)QType.Number)
                {
                    if (Lessons > StuClassLessons)
                    {
                        msg.Add(string.Format("最多只能退{0}课时！", StuClassLessons));
                    }
                }
            }

            // Nothing is saved unless every rule passed.
            if (msg.CallValidate())
            {
                object GetDateTime = DBNull.Value;
                object NewStuClassID = DBNull.Value;

                // The new class is stored only when one is chosen, and types above 4 never keep
                // one. Only type 4 stores the get date, and only when it was entered. Otherwise
                // both go to the database as DBNull.
                if (ddlNewStuClass.SelectedItem == null || ddlNewStuClass.SelectedValue == "0")
                {
                    NewStuClassID = DBNull.Value;
                }
                else
                {
                    NewStuClassID = ddlNewStuClass.SelectedValue;
                }

                if (int.Parse(ddlChangeType.SelectedValue) > 4)
                {
                    NewStuClassID = DBNull.Value;
                }
                if (int.Parse(ddlChangeType.SelectedValue) == 4)
                {
                    if (tbxGetDateTime.Text.Trim() != "")
                    {
                        GetDateTime = tbxGetDateTime.Text;
                    }
                }

                if (Request.QueryString["ChangeID"] == null)//增加
                {
                    this.VerifyPost();
                    // The second-to-last argument is true unless the refunded lessons equal all
                    // remaining lessons. The expiry date is moved to the day's latest time, or
                    // becomes DBNull through AllowDBNull.
                    ChangeManager.InsertChangeTran(int.Parse(ddlStuClass.SelectedValue), int.Parse(ddlChangeType.SelectedValue), GetNowDateTime(tbxDateAndTime.Text), QuantifiedCol1.LessonValue, IntoAccount, GetDateTime, NewStuClassID, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, tbxRemark.Text, Lessons == StuClassLessons ? false : true, swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DateValue)));
                    swq.Web.Goto("Change.aspx");
                }
                else//修改
                {
                    // The update relies on the UnitID stored by ddlStuClass_SelectedIndexChanged
                    // during the edit-mode load, and passes the entry time as the box text.
                    // Logging and the redirect happen only when the update returns true.
                    bool ret = ChangeManager.UpdateChangeTran(int.Parse(ddlChangeType.SelectedValue), tbxDateAndTime.Text, QuantifiedCol1.LessonValue, IntoAccount, GetDateTime, NewStuClassID, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, tbxRemark.Text, (int)this.ViewState["UnitID"], swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DateValue)), Convert.ToInt32(Request.QueryString["ChangeID"]));
                    if (ret)
                    {
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("Change.aspx");
                    }
                }
            }
        }

        protected void ddlStuClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing the placeholder "0" only clears the class view.
            if (ddlStuClass.SelectedValue != "0")
            {
                ClassView();
                // The new-class list is rebuilt from scratch with its own "0" placeholder, so
                // changing the class drops any earlier new-class choice.
                DataRow[] newClasses = db.Change.GetNewStuClass(int.Parse(ddlStuClass.SelectedValue)).Select();
                ddlNewStuClass.Items.Clear();
                ddlNewStuClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                foreach (DataRow dr in newClasses)
                {
                    ddlNewStuClass.Items.Add(new ListItem(dr["ClassName"].ToString(), dr["StuClassID"].ToString()));
                }

                DataTable cz = db.StuClass.GetStuClass(int.Parse(ddlStuClass.SelectedValue), KeyName.StuClassID);
                int UnitID = (int)cz.Rows[0]["UnitID"];
                // UnitID is kept in ViewState because the update in btnSubmit_Click needs it on a
                // later postback.
                this.ViewState["UnitID"] = UnitID;

                QuantifiedCol1.IsEdit = true;
                QuantifiedCol1.IsChange = true;
                QuantifiedCol1.QType = (QType)(int)cz.Rows[0]["QType"];
                QuantifiedCol1.ClassType = (int)cz.Rows[0]["ClassType"];
                QuantifiedCol1.UnitID = UnitID;
                QuantifiedCol1.UnitName = cz.Rows[0]["UnitName"].ToString();
                // The progress field is bounded below by the lessons already taken and above by
                // the class total.
                QuantifiedCol1.colProgress.MinNum = Convert.ToDecimal(cz.Rows[0]["CourseProgress"]);
                QuantifiedCol1.colProgress.MaxNum = Convert.ToDecimal(cz.Rows[0]["Lessons"]);

                // For number-type classes the default lessons to refund are those remaining: a
                // total of 40 with progress 12 gives 28. Other types default to the total lessons.
                // In both cases the expiry date is shown only when the column holds a DateTime.
                if (QuantifiedCol1.QType == QType.Number)
                {
                    if (cz.Rows[0]["ExpiryDate"] is DateTime) QuantifiedCol1.DateValue = ((DateTime)cz.Rows[0]["ExpiryDate"]).ToString("d");
                    decimal lastProgress = (decimal)cz.Rows[0]["Lessons"] - (decimal)cz.Rows[0]["CourseProgress"];
                    QuantifiedCol1.LessonValue = lastProgress;
                }
                else
                {
                    if (cz.Rows[0]["ExpiryDate"] is DateTime) QuantifiedCol1.DateValue = ((DateTime)cz.Rows[0]["ExpiryDate"]).ToString("d");
                    QuantifiedCol1.LessonValue = (decimal)cz.Rows[0]["Lessons"];
                }
                QuantifiedCol1.DataBind();
                // The number type locks the refund box because the refund is computed from
                // lessons. Type 2 unlocks it, and other types leave it as it was.
                switch (QuantifiedCol1.QType)
                {
                    case QType.Number:
                        tbxIntoAccount.Enabled = false;
                        break;
                    case (QType)2: // 期（课程单位 2）
                        tbxIntoAccount.Enabled = true;
                        break;
                }

                // The refund is computed in add mode and whenever the list is enabled. Here -1 is
                // passed as the lessons, while colLessons_TextChanged passes the entered value
                // instead.
                if (ddlStuClass.Enabled || string.IsNullOrEmpty(Request.QueryString["ChangeID"]))
                {
                    accIntoAccountAndLessons(-1);
                }
            }
            else
            {
                fvClass.DataSource = null;
                fvClass.DataBind();
            }
        }

        private void accIntoAccountAndLessons(decimal backLessons)
        {
            // Both branches ask ChangeManager for the refund; the edit branch also passes the
            // entry time and ChangeID. The result fills the refund box with up to four decimals,
            // so 12.5000 shows as 12.5. QType and backinfo are stored in ViewState for the submit
            // and refund checks.
            if (!string.IsNullOrEmpty(Request.QueryString["ChangeID"]))
            {
                Kernel.ChangeFeeAndLessons d = ChangeManager.accIntoAccountAndLessons(backLessons, swq.Tools.GetInt(ddlStuClass.SelectedValue, 0), tbxDateAndTime.Text, int.Parse(Request.QueryString["ChangeID"]));
                tbxIntoAccount.Text = d.OptimizeValue.ToString("0.####");
                this.ViewState["QType"] = d.QType;
                this.ViewState["backinfo"] = d.backInfo;
                labMsg.Text = d.Msg;
            }
            else
            {
                Kernel.ChangeFeeAndLessons d = ChangeManager.accIntoAccountAndLessons(backLessons, swq.Tools.GetInt(ddlStuClass.SelectedValue, 0));
                tbxIntoAccount.Text = d.OptimizeValue.ToString("0.####");
                this.ViewState["QType"] = d.QType;
                this.ViewState["backinfo"] = d.backInfo;
                labMsg.Text = d.Msg;
            }
        }

        /// <summary>
        /// 显示学员照片。
        /// </summary>
        /// <param name="StudentID">学号。</param>
        private void accStuPhoto(int StudentID)
        {
            // The large preview and the thumbnail in the form view use the same photo URL.
            // Hovering calls the preview's client-side _Show and _Close functions, named after its
            // ClientID; string.Format with no placeholders returns its text unchanged.
            imgBig.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + StudentID;
            imgBig.Text = "学员相片";
            imgBig.DataBind();

            Image img = (Image)fvClass.FindControl("imgPhoto");
            img.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + StudentID;
            img.Attributes.Add("onmouseover", imgBig.ClientID + string.Format("_Show(this,2)", ""));
            img.Attributes.Add("onmouseout", imgBig.ClientID + string.Format("_Close(this)", ""));
            img.ToolTip = "学员相片";
            // The thumbnail is shown, 50 pixels high, only when the student has a stored photo.
            if (db.Student.ExistPhoto(StudentID))
            {
                img.Height = 50;
                img.Visible = true;
            }
            else
            {
                img.Visible = false;
            }
        }

        protected void tbxStudentID_TextChanged(object sender, EventArgs e)
        {
            // A known student ID reloads the page in the by-student mode. An unknown one stays on
            // the page and puts a not-found text in the name box.
            DataTable dt = db.Student.GetStudent(swq.Tools.GetInt(tbxStudentID.Text));

            if (dt.Rows.Count > 0)
            {
                Response.Redirect(Request.Path + "?StudentID=" + tbxStudentID.Text.Trim());
            }
            else
            {
                tbxStudentName.Text = "不存在";
            }
        }

        protected void colLessons_TextChanged(object sender, EventArgs e)
        {
            // Recomputes the refund from the lessons just entered.
            accIntoAccountAndLessons(QuantifiedCol1.LessonValue);
        }

        protected void tbxIntoAccount_TextChanged(object sender, EventArgs e)
        {
            // Checks the refund as soon as it is typed and reports through a script message.
            // Unlike btnSubmit_Click, it applies the money limit in both modes and without the
            // autoChangeMoney tolerance.
            decimal Lessons = QuantifiedCol1.LessonValue;
            decimal IntoAccount = swq.Tools.GetDecimal(tbxIntoAccount.Text);

            decimal StuClassMondy = db.Change.GetStuClassMoney(int.Parse(ddlStuClass.SelectedValue));

            VELLEREN.Message msg = new VELLEREN.Message();
            msg.Mode = MessageMode.Script;

            if (this.ViewState["QType"] != null && (int)this.ViewState["QType"] == (int)QType.Number)
            {
                if (tbxIntoAccount.Enabled)
                {
                    if (Lessons <= 0m && IntoAccount > 0m)
                    {
                        msg.Add("0课时，不能退费！");
                    }
                }
            }
            if (IntoAccount < 0m)
            {
                msg.Add("退费金额不能为负数！");
            }
            if (IntoAccount > StuClassMondy)
            {
                msg.Add("退费金额过大！");
            }

            msg.CallValidate();
        }
    }
}
