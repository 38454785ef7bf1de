/*
 * Registers a student into a class, or shows an existing class registration, on a mobile page.
 * Page_Load has two modes, chosen by whether the StuClassID query value is present. Without it,
 * Page_Load loads the course, bill item and class named by ProductID, BillItemID and ClassID for a
 * new registration. With it, Page_Load fills the form from the stored registration. Both modes
 * store keys in ViewState and call ClassInfo, which sets the QuantifiedCol1 lesson values and the
 * class counts that btnSave_Click later reads; btnSave_Click validates, inserts a new registration
 * and redirects to a return address filtered by IsLocalUrl.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Register
{
    public partial class PostStuClass : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission checks run on every request, postbacks included, before any data is
            // loaded.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);
            this.col_Header1.SelectedModule = User_Col.Module.kefu;
            this.col_StuControlPanel1.SelectedButton = User_Col.ControlPanelButtons.xuanban;

            // Without this permission the entry time box keeps the value set on first load: the
            // current time for a new registration, or the stored DateAndTime when editing.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                this.tbxDateAndTime.Enabled = false;
            }

            if (!IsPostBack)
            {
                // Fill gives both lists a leading 请选择 item, and btnSave_Click treats a selected
                // value of "0" in these lists as no choice.
                this.ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(),Rs.Strings.请选择);

                this.ddlPostSchool.DataBind();
                this.ddlUser.DataBind();

                // The SMS notice defaults to on here; the edit branch turns it off and disables
                // it.
                this.cbxSMS.Checked = true;
                if(Request.QueryString[ "StuClassID"] == null)
                {
                    CallPurview(Purviews.客服_前台文员_学员选班登记);

                    // For a new registration, ProductID, BillItemID and ClassID must be numeric
                    // query values or int.Parse throws. UnitID, Amount and ClassID must reach
                    // ViewState before ClassInfo runs, because ClassInfo reads them.
                    DataRow drCourse = db.Course.GetCourse_ProductID( int.Parse(Request.QueryString[ "ProductID"]));
                    this.ViewState["UnitID"] = (int)drCourse["UnitID"];
                    
                    DataTable dtBillItem = db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    this.ViewState["Amount"] = (decimal) dtBillItem.Rows[0]["Amount"];

                    this.ViewState["ServiceEnd"] = dtBillItem.Rows[0]["ServiceEnd"];
                    this.ViewState["ClassID"] = int.Parse(Request.QueryString["ClassID"]); 
                    
                    DataTable dtClass = db.Class.GetClass((int)this.ViewState["ClassID"]);
                    this.ViewState["ClassName"] = dtClass.Rows[0]["ClassName"].ToString();
                    this.ViewState["SchoolID"] =  (int)dtClass.Rows[0]["SchoolID"];
                    this.ViewState["SchoolName"] = dtClass.Rows[0]["SchoolName"].ToString();

                    // The entry time starts at the current time, and on save the text goes back
                    // through GetNowDateTime.
                    this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    
                    // Besides LessonValue, ClassInfo stores StuCount and PlanCount for the
                    // capacity check in btnSave_Click. The next line hides the quantity control
                    // again after ClassInfo may have made it visible.
                    ClassInfo();
                    QuantifiedCol1.Visible = false;
                    QuantifiedCol1.IsEdit = false;
                    QuantifiedCol1.colProgress.Visible = false;

                    QuantifiedCol1.UnitID = (int)drCourse["UnitID"];
                    QuantifiedCol1.UnitName = dtBillItem.Rows[0]["UnitName"].ToString();
                    QuantifiedCol1.Amount = (decimal) dtBillItem.Rows[0]["Amount"];

                    // The cast relies on UnitID values matching QType members; the edit branch
                    // treats a mismatch between the two as bad data.
                    QuantifiedCol1.QType = (QType)drCourse["UnitID"];

                    // The expiry date is prefilled only when ServiceEnd holds a DateTime. The
                    // inner test, read by De Morgan, also requires that the unit is QType.时段 or
                    // swq.MaxDateMaxLesson is 最大日期, unless the mode is 所有. Example: a unit other
                    // than 时段 under mode 所有 still gets the date.
                    if( dtBillItem.Rows[0]["ServiceEnd"] is DateTime)
                        if (!(QuantifiedCol1.UnitID != (int)QType.时段 && swq.MaxDateMaxLesson != (int)MaxDateMaxLesson.最大日期) || swq.MaxDateMaxLesson == (int)MaxDateMaxLesson.所有)
                            QuantifiedCol1.DateValue = swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(dtBillItem.Rows[0]["ServiceEnd"]));
                    QuantifiedCol1.DataBind();
                }
                else
                {
                    // Edit mode loads the registration by StuClassID. When no row matches, the
                    // form keeps only the lists bound above and the ticked SMS box.
                    DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString[ "StuClassID"]), KeyName.StuClassID);
                    if (dt.Rows.Count > 0)
                    {
                        // A stored QType that differs from UnitID is corrected through the two
                        // update calls. The exception then stops the request, so the user retries
                        // against the corrected row.
                        if ((int)dt.Rows[0]["QType"] != (int)dt.Rows[0]["UnitID"])
                        {
                            db.StuClass.UpdateLastBillItemID(int.Parse(Request.QueryString["StuClassID"]));
                            db.StuClass.UpdateStuClassQType(int.Parse(Request.QueryString["StuClassID"]));

                            throw new Exception("发现异常数据，系统已自动修复，请重试操作。");
                        }

                        // This permission check uses the row's UserID, PostSchoolID and
                        // InsertTime, so access depends on the record being edited.
                        CallPurview((int)dt.Rows[0]["UserID"], (int)dt.Rows[0]["PostSchoolID"],(DateTime) dt.Rows[0]["InsertTime"]);

                        int nUnitID = (int)dt.Rows[0]["UnitID"];
                        string strUnitName = (string)dt.Rows[0]["UnitName"];
                        int nClassType = (int)dt.Rows[0]["ClassType"];
                        
                        this.ViewState["CourseID"] = (int)dt.Rows[0]["CourseID"];
                        this.ViewState["StudentID"] = (int)dt.Rows[0]["StudentID"];
                        this.ViewState["UnitID"] = nUnitID;
                        this.ViewState["ClassType"] = nClassType;
                        // In edit mode Amount holds the stored Lessons rather than the bill
                        // amount, so ClassInfo works from the registration's own lesson count.
                        this.ViewState["Amount"] = (decimal)dt.Rows[0]["Lessons"];
                        this.ViewState["ClassID"] = (int)dt.Rows[0]["ClassID"];
                        this.ViewState["CourseProgress"] = (decimal) dt.Rows[0]["CourseProgress"]; //原始实际上课量

                        swq.Web.Selected(this.ddlPostSchool, dt.Rows[0]["PostSchoolID"],HistoryKeys.SchoolID);
                        swq.Web.Selected(this.ddlContinueReg, dt.Rows[0]["ContinueReg"]);

                        // ClassInfo also refreshes StuCount, PlanCount, ClassName and the school
                        // values from the class. The LessonValue it sets is replaced below by the
                        // stored Lessons for every unit.
                        ClassInfo();

                        this.tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                        this.tbxRemark.Text = dt.Rows[0]["Remark"].ToString();

                        decimal nMaxLessons;
                        if ( System.Convert.ToDecimal(dt.Rows[0]["Class_Lessons"]) >= System.Convert.ToDecimal(dt.Rows[0]["Lessons"]))
                        {
                            //班级课时大于等于课程时长
                            nMaxLessons = System.Convert.ToDecimal(dt.Rows[0]["Class_Lessons"]);
                        }
                        else
                        {
                            nMaxLessons = System.Convert.ToDecimal(dt.Rows[0]["Lessons"]);
                        }
                        
                            {
                                QuantifiedCol1.Visible = true;
                                QuantifiedCol1.IsEdit = true;

                                QuantifiedCol1.QType = (QType)dt.Rows[0]["QType"];
                                QuantifiedCol1.UnitID = nUnitID;
                                QuantifiedCol1.UnitName = strUnitName;
                                QuantifiedCol1.ClassType = nClassType;
                                QuantifiedCol1.DateValue = swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(dt.Rows[0]["ExpiryDate"]));

                                QuantifiedCol1.colSyncClassLessons.Checked = ((int)dt.Rows[0]["SyncClassLessons"] == 0 ? false : true);
                                QuantifiedCol1.colSyncClassTime.Checked = ((int)dt.Rows[0]["SyncClassTime"] == 0 ? false : true);

                                // Progress input ranges from the lessons already recorded up to
                                // the stored lesson total; for example, CourseProgress 12 and
                                // Lessons 40 allow 12 to 40.
                                this.QuantifiedCol1.colProgress.MinNum = System.Convert.ToDecimal(dt.Rows[0]["CourseProgress"]);
                                
                                this.QuantifiedCol1.colProgress.MaxNum = System.Convert.ToDecimal(dt.Rows[0]["Lessons"]);
                                this.QuantifiedCol1.LessonValue = (decimal) dt.Rows[0]["Lessons"];
                                // The 0.#### format drops trailing zeros, so 20.5000 shows as
                                // 20.5.
                                QuantifiedCol1.colLessons.Text = ((decimal) dt.Rows[0]["Lessons"]).ToString("0.####");

                                this.QuantifiedCol1.DataBind();
                            }
                        
                        swq.Web.Selected(this.ddlScState, dt.Rows[0]["ScStateID"]);
                        swq.Web.Selected(this.ddlUser, dt.Rows[0]["UserID"]);
                        // The notice option applies only to new registrations, so it is unticked
                        // and locked when editing.
                        this.cbxSMS.Checked = false;
                        this.cbxSMS.Enabled = false;

                        ddlScState.Enabled = swq.ChangeMode;
                    }
                }
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // m collects validation messages, and m.CallValidate below decides whether saving goes
            // ahead.
            Message m = new Message (true);
            m.Mobile = true;

            if (this.ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }

            // SelectedItem is tested for null first, so an empty list also counts as no enrolment
            // point.
            if (this.ddlPostSchool.SelectedItem == null || this.ddlPostSchool.SelectedItem.Value == "0")
            {
                m.Add(Rs.Messages.请选择报名点);
            }

            // A new registration is checked twice: first that this student is not already in the
            // ViewState ClassID, then that the class still has room.
            if (Request.QueryString[ "StuClassID"] == null)    //关于打开方式
            {//新登记
                //操作检测:
                bool isStu = VELLEREN.db.IsExist(
                    "StuClass", 
                    "ClassID", 
                    this.ViewState["ClassID"].ToString(),
                    "StudentID=" +  int.Parse(Request.QueryString[ "StudentID"])
                    );

                if (isStu)
                {
                    m.Add(Rs.Messages.班级已存在);
                }

                if (m.Validate)
                {
                    // Capacity uses the counts ClassInfo stored on first load. With PlanCount 30,
                    // a StuCount of 29 passes and 30 fails. This check runs only when m.Validate
                    // holds after the earlier checks.
                    if (!((int)this.ViewState["StuCount"] < (int)this.ViewState["PlanCount"]))
                    {
                        m.Add(Rs.Messages.班级已招满);
                    }
                }
            }//end 新登记
            else
            {//变更班级
                if (m.Validate)
                {
                    // accNewClass returns a code for moving the stored registration to ClassID.
                    // Codes 1 and 2 add the messages below; any other value lets the change pass.
                    switch (db.StuClass.accNewClass( int.Parse(Request.QueryString["StuClassID"]),(int)this.ViewState["ClassID"]))
                    {
                        case 1:
                            m.Add("学员已经上课，不可更改班级。只能使用转班、退学等手续换班。");
                            break;
                        case 2:
                            m.Add("目标班级已存在，不能重复加入。");
                            break;
                    }
                }
            }

            //结束 操作检测:

            if (m.CallValidate())
            {
                if (Request.QueryString["StuClassID"] == null)
                {//新登记
                    // VerifyPost runs before the insert. ClassID, ClassName and the school values
                    // come from ViewState, and the rest comes from QuantifiedCol1 and the form.
                    this.VerifyPost();

                    QType qType = QuantifiedCol1.QType;
                    object lessonsValue = QuantifiedCol1.LessonValue;
                    object expiryDate = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DateValue));
                    
                    object progress = DBNull.Value;   //不录入实际上课量

                    // Arguments are positional and must match InsertStuClassTran's parameter
                    // order. The dropdown values are parsed as numbers, so the placeholder checks
                    // above must have passed.
                    int nStuClassID = db.StuClass.InsertStuClassTran(
                        int.Parse(Request.QueryString["BillItemID"]),   //缴费单子项
                        swq.Tools.GetInt(Request.QueryString["StudentID"]),  //学员ID
                        (int)this.ViewState["ClassID"], //班级
                        this.ViewState["ClassName"].ToString(), //班级
                        this.GetNowDateTime(this.tbxDateAndTime.Text),  //录入时间
                        (int)qType, //单位
                        (decimal)lessonsValue, //时长
                        expiryDate, //有效期
                        QuantifiedCol1.colSyncClassLessons.Checked ? 1 : 0,  //关联班级课时
                        QuantifiedCol1.colSyncClassTime.Checked ? 1 : 0,    //关联班级有效期
                        short.Parse(ddlScState.SelectedValue),  //学习状态
                        progress,  //实际上课量
                        int.Parse(ddlContinueReg.SelectedValue),
                        tbxRemark.Text.Trim(),
                        (int)this.ViewState["SchoolID"],
                        this.ViewState["SchoolName"].ToString(),
                        int.Parse(ddlPostSchool.SelectedValue), //报名点
                        ddlPostSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),   //录入员
                        ddlUser.SelectedItem.Text
                        );

                    // The class notice is sent only after the insert call has returned, and only
                    // when the SMS box is ticked.
                    if (this.cbxSMS.Checked)
                    {
                        swq.SystemMsg.Event_StuClass((int)this.ViewState["ClassID"], swq.Tools.GetInt(Request.QueryString["StudentID"]));
                    }

                    // The redirect target starts as GetUrl from the query, if it passes
                    // IsLocalUrl. The __stuclass_topurl cookie, which SelectClassMode writes
                    // URL-encoded, replaces it when its decoded value also passes. Example: GetUrl
                    // "/a.aspx" with cookie "%2Fb.aspx" goes to /b.aspx, while a cookie holding
                    // "//host/b" is ignored.
                    string getUrl = Request.QueryString["GetUrl"];
                    if (!IsLocalUrl(getUrl)) getUrl = null;

                    var cookieStuClassTOP = Page.Request.Cookies["__stuclass_topurl"];
                    if (cookieStuClassTOP != null)
                    {
                        string topUrl = HttpUtility.UrlDecode(cookieStuClassTOP.Value);
                        if (IsLocalUrl(topUrl)) getUrl = topUrl;
                    }

                    swq.Web.GotoUrl(getUrl);
                }
                else
                {//修改
                    QType qType = QuantifiedCol1.QType;
                    object lessonsValue = QuantifiedCol1.LessonValue;
                    object expiryDate = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DateValue));
                    
                }


            }
        }

        //返回地址只允许站内相对地址
        private static bool IsLocalUrl(string url)
        {
            // A null or empty value counts as local and is passed on unchanged to swq.Web.GotoUrl.
            if (string.IsNullOrEmpty(url)) return true;
            foreach (char c in url)
            {
                // Control characters such as tabs or newlines reject the value here, on the
                // untrimmed string, before Trim could remove them from the ends.
                if (char.IsControl(c)) return false;
            }
            string u = url.Trim();
            // Browsers can read these prefixes as the start of another host or network path, so
            // they are rejected before the relative-URI test.
            if (u.StartsWith("//") || u.StartsWith("/\\") || u.StartsWith("\\")) return false;
            Uri uri;
            return Uri.TryCreate(u, UriKind.Relative, out uri);
        }

        //绑定班级信息
        private void ClassInfo()
        {
            // ClassInfo reads ClassID, UnitID and Amount from ViewState, so callers must set them
            // first. A ClassID of 0 or less hides the quantity control.
            int nClassID = (int)this.ViewState["ClassID"];

            if (nClassID>0)
            {
                this.QuantifiedCol1.Visible = true;
                DataTable dtClass = db.Class.GetClass( nClassID);

                decimal nClassLessons = System.Convert.ToDecimal(dtClass.Rows[0]["Lessons"]);
                decimal nClassProgress = System.Convert.ToDecimal(dtClass.Rows[0]["CourseProgress"]);
                decimal nSurpLessons = 0;
                // With progress 0 all class lessons remain, and with progress below the total the
                // difference remains; otherwise the result stays 0. Example: 40 lessons with 15
                // taken leaves 25, and 45 taken leaves 0.
                if (nClassProgress == 0)
                {
                    nSurpLessons = nClassLessons;
                }
                else
                {
                    if (nClassProgress < nClassLessons) nSurpLessons = nClassLessons - nClassProgress;
                }

                // A 期 unit (course unit 2) shows the class's remaining lessons. Other units show
                // the purchased Amount and cap progress at it.
                if ((int)this.ViewState["UnitID"] == 2)
                {
                    this.QuantifiedCol1.LessonValue = nSurpLessons; // 班级课时减实际上课量 得到剩余
                    
                }
                else
                {
                    this.QuantifiedCol1.LessonValue = (decimal)this.ViewState["Amount"];  //课时以实际购买为准
                    this.QuantifiedCol1.colProgress.MaxNum = (decimal)this.ViewState["Amount"];                    
                }
            }
            else
            {
                this.QuantifiedCol1.Visible = false;
            }



            // The class is read a second time to bind the form view, even when ClassID is 0. When
            // no row comes back, the ViewState keys below are not written, and btnSave_Click's
            // capacity check depends on StuCount and PlanCount.
            DataTable dt = db.Class.GetClass((int)this.ViewState["ClassID"]);
            this.fvClass.DataSource = dt;
            fvClass.DataBind();

            if (dt.Rows.Count > 0)
            {
                this.ViewState["StuCount"] = (int)dt.Rows[0]["StuCount"];
                this.ViewState["PlanCount"] = (int)dt.Rows[0]["PlanCount"];
                this.ViewState["ClassName"] = dt.Rows[0]["ClassName"].ToString();
                this.ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];
                this.ViewState["SchoolName"] = dt.Rows[0]["SchoolName"].ToString();
            }
        }
    }
}
