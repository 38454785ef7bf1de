/*
 * Records a student's class selection, or edits an existing one, on an ASP.NET Web Forms page; the
 * presence of StuClassID in the query string switches between adding and editing. Page_Load checks
 * permissions for the current module, then on the first request fills the school and user lists
 * and either loads the student's usable course accounts for the product (add) or loads the stored
 * record into the controls (edit). SetTotalLessons and SetEnabled run after that first load and
 * again whenever the course account or selection type changes; they fill lessons, price and expiry
 * from the chosen package and decide which boxes can be typed in. btnSave_Click validates the
 * choices, calls the insert or update transaction, syncs the attendance log and redirects. The
 * query string (StuClassID, StudentID, ProductID, BillItemID, ClassID, GetUrl) is the state shared
 * by all these steps.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    /// <summary>
    /// 选班办理-客服
    /// </summary>
    public class PostStuClass :autoUserInfo
    {
        #region 编辑模式, TRUE:编辑, FLASE:添加
        /// <summary>
        /// Set anew in every Page_Load; it stays false until then, and the change handlers and
        /// SetTotalLessons read it afterwards to decide whether a StuClassID is passed on.
        /// </summary>
        public bool editMode = false;
        #endregion
        protected HtmlLink linkStyle;
        #region 页面组件
        protected HtmlForm Form1;
        protected VELLEREN.UserCol.Ann Ann1;
        protected DropDownList ddlStuType;
        protected DropDownList ddlStuCourse;
        protected DropDownList ddlLessonClip;
        protected Label labCourseProgress;
        protected VELLEREN.UserCol.StuClassPackage StuClassPackage1;
        protected TextBox tbxLessons;
        protected TextBox tbxUnitPrice;
        protected TextBox tbxExpiryDate;
        protected DropDownList ddlScState;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxRemark;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected CheckBox cbxSMS;
        protected Button btnSave;
        protected HtmlGenericControl __mt_labBack;
        #endregion

        #region 页面载入事件
        protected void Page_Load(object sender, EventArgs e)
        {
            // This must run before the first-load block and any change handler, because
            // SetTotalLessons uses it to choose between the record's StuClassID and 0.
            editMode = !string.IsNullOrEmpty(Request.QueryString["StuClassID"]);

            swq.JScript.wpCalendar();
            // Focusing the expiry box calls showCalendar, the client-side calendar the previous
            // line registers for this page.
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // The module type picks the permission group and purview the user must hold, and the
            // page title; Register and any value not listed fall into the customer-service branch.
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员选班登记);
                    Title = "选班办理-客服";
                    break;

                case VELLEREN.ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员选班处理);
                    Title = "选班办理-教务";
                    break;

            }

            // Without this purview the entry time box is disabled, so it keeps the value filled in
            // on the first load and the save uses that value.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                //客服不可更改时间
                tbxDateAndTime.Enabled = false;
            }

            //判断是否带报名点
            if ( !string.IsNullOrEmpty(Request.QueryString["reg"]) )
            {
                Ann1.Text = "请选择课时包或者设置总课时与课时单价。";
            }
            #region 首次载入数据
            //首次载入数据
            if (! IsPostBack)
            {
                // The save handler treats a selected value of "0" in this list, and in the user
                // list below, as no choice made.
                ddlPostSchool.DataSource =  swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);   //绑定报名点
                ddlPostSchool.DataBind();

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                // New selections default to sending the notice; edit mode later unchecks and locks
                // this box.
                cbxSMS.Checked = true;  //默认允许提示
                if (!editMode)
                {
                    // Add mode needs numeric StudentID and ProductID; int.Parse throws if either
                    // is missing or not a number.
                    int _stuid = int.Parse( Request.QueryString["StudentID"] );
                    int _productid = int.Parse(Request.QueryString["ProductID"]); ;

                    //添加模式
                    DataTable _dt = StuCourseManager.GetUsableStuCourse(_stuid, _productid, 0);
                    // The value "0" stands for paying from the wallet rather than from a course
                    // account; SetEnabled and the save handlers read it that way.
                    ddlStuCourse.Items.Add(new ListItem(
                        "无-(从钱包扣款)"
                            , "0"));

                    foreach (DataRow dr in _dt.Rows)
                    {
                        // Each account becomes one item, e.g. Title "English" with Remainder 10
                        // shows as "English(余课10)-" followed by the scope text, with StuCourseID
                        // as its value.
                        ddlStuCourse.Items.Add(new ListItem(
                        string.Format("{0}(余课{1})-{2}"
                            , dr["Title"].ToString()
                            , dr["Remainder"].ToString()
                            , swq.Web.UseScopeText( (int)dr["UseScope"])
                        )
                            , dr["StuCourseID"].ToString()));
                    }

                    //绑定类型
                    DataRow _drcourse = db.Course.GetCourse_ProductID(_productid);
                    // The cast needs the course row to exist and UnitID to be non-null, or it
                    // throws.
                    ViewState["UnitID"] = (int)_drcourse["UnitID"];


                    // BillItemID must be numeric and must return at least one row, since Rows[0]
                    // is read directly.
                    DataTable _dtbillItem = db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    ViewState["Amount"] = (decimal)_dtbillItem.Rows[0]["Amount"];
                    ViewState["ServiceEnd"] = _dtbillItem.Rows[0]["ServiceEnd"];

                    // The current time fills the entry box, and GetNowDateTime reads the box again
                    // when the record is saved.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                }
                else
                {
                    //编辑模式
                    DataTable dt = db.StuClass.GetStuClass(int.Parse( Request.QueryString["StuClassID"]) );
                    // Lists and fields are filled only when the record exists.
                    if (dt.Rows.Count > 0)
                    {
                        if (ModuleType == VELLEREN.ModuleType.Register)
                        {
                        }

                        // Unlike add mode, which passes 0, this passes the record's own
                        // StuClassID.
                        DataTable _dt = StuCourseManager.GetUsableStuCourse((int)dt.Rows[0]["StudentID"],
                            (int)dt.Rows[0]["CourseID"], int.Parse(Request.QueryString["StuClassID"]));
                        ddlStuCourse.Items.Add(new ListItem(
                            "无-(从钱包扣款)"
                                ,"0"));

                        foreach (DataRow dr in _dt.Rows)
                        {
                            ddlStuCourse.Items.Add(new ListItem(string.Format("{0}(余课{1})-{2}"
                                        , dr["Title"].ToString()
                                        , dr["Remainder"].ToString()
                                        ,  swq.Web.UseScopeText( (int)dr["UseScope"] )
                                        )
                                        , dr["StuCourseID"].ToString()));
                        }
                        // The package control is given the record ID so that it can show this
                        // selection's package.
                        StuClassPackage1.StuClassID =int.Parse( Request.QueryString["StuClassID"]);

                        tbxLessons.Text = dt.Rows[0]["Lessons"].ToString();

                        tbxExpiryDate.Text = dt.Rows[0]["ExpiryDate"].ToString();
                        labCourseProgress.Text = dt.Rows[0]["CourseProgress"].ToString();

                        // The stored account is selected in the list; the lesson, type and state
                        // lists below are positioned the same way.
                        swq.Web.Selected(ddlStuCourse, dt.Rows[0]["StuCourseID"], HistoryKeys.StuCourseID );          //选择定位

                        swq.Web.Selected(ddlLessonClip, dt.Rows[0]["LessonClip"]);
                        swq.Web.Selected(ddlStuType, dt.Rows[0]["StuType"]);
                        swq.Web.Selected(ddlScState, dt.Rows[0]["ScStateID"]);
                        // The format "0.####" keeps up to four decimals and drops trailing zeros,
                        // so 12.5000 shows as "12.5" and 12.0000 as "12".
                        tbxUnitPrice.Text = swq.Data.GetDecimal( dt.Rows[0]["UnitPrice"]).ToString("0.####");
                        tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);         //定位报名点

                        swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"]);           //定位用户
                        // Notices are only offered when adding, so the box is cleared and locked
                        // in edit mode.
                        cbxSMS.Checked = false;
                        cbxSMS.Enabled = false;
                    }
                }
                // SetTotalLessons fills values from the chosen package first, then SetEnabled
                // locks or unlocks the boxes; both need the lists bound above.
                SetTotalLessons();
                SetEnabled();
            }
            #endregion
        }
        #endregion

        private void SimpleCode1_TextChanged(object sender, UserCol.SimpleCode.TextChangedEventArgs e)
        {
        }

        protected void ddlSchool_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (Request.QueryString["StuClassID"] == null)
            {
            }
        }

        #region 保存数据按钮
        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            Message ms = new Message();
            // Message gathers every error; nothing is saved unless CallValidate passes.
            if (ddlUser.SelectedValue == "0") ms.Add(Rs.Messages.请选择录入员);
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") ms.Add(Rs.Messages.请选择报名点);
            if (Request.QueryString["StuClassID"] == null)
            {
                //添加模式
                if (ms.Validate)
                {
                }
            }else
            {
                //编辑模式
            }

            if (ms.CallValidate())
            {
                //添加和编辑验证通过
                if (Request.QueryString["StuClassID"] == null)
                {
                    // VerifyPost runs only before an insert, not before an update.
                    VerifyPost();
                    //填写新记录
                    StuClassManager.InsertStuClassTran(
                        int.Parse(ddlStuCourse.SelectedValue)                  //账户列表ID个人
                , int.Parse(ddlLessonClip.SelectedValue)                        //课时包(线上选择) StuCourseID(线下)
                , swq.Tools.GetInt(Request.QueryString["StudentID"])   //学生ID
                , ""                                                            //备注  ?
                , int.Parse(ddlStuType.SelectedValue)                           //编辑选班类型
                , swq.Tools.GetDecimal(tbxUnitPrice.Text)                      //单价
                , swq.Tools.GetInt(Request.QueryString["ClassID"])             //已选择的班级ID
                , ""                                                            //圣课
                , GetNowDateTime(tbxDateAndTime.Text)       //  工作录入时间
                , swq.Data.GetDayMaxTime( tbxExpiryDate.Text)                  //有效日期
                , 1                                                             //学习进程
                , swq.Tools.GetDecimal(tbxLessons.Text)                        //课时数   //新增0.5课时 20130916
                , short.Parse(ddlScState.SelectedValue)                         //课时状态
                , tbxRemark.Text.Trim()                                      //备注
                , int.Parse(ddlPostSchool.SelectedValue)                        //PostSchoolID //选择报名点
                , ddlPostSchool.SelectedItem.Text                               //PostSchoolID 报名点
                , int.Parse(ddlUser.SelectedValue)                              //销售人员
                , ddlUser.SelectedItem.Text                                     //销售人员
                        );

                    // The student's attendance log is synced after the insert, so it includes the
                    // new selection.
                    AttendManager.FingerFaceLog(swq.Tools.GetInt(Request.QueryString["StudentID"]));    //同步到面部识别数据库 2014-7-11

                    if (cbxSMS.Checked)
                    {
                    }
                    // The browser is sent to the page given in the GetUrl query value.
                    swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
                }
                else
                {
                    //编辑模式
                    bool _result =
                        StuClassManager.UpdateStuClassTran(
                        int.Parse(ddlStuCourse.SelectedValue)                  //账户列表ID个人
            , int.Parse(ddlLessonClip.SelectedValue)                        //课时包(线上选择) StuCourseID(线下)
            , swq.Tools.GetInt(Request.QueryString["StudentID"])         //学生ID
            , ""                                                            //备注  ?
            , int.Parse(ddlStuType.SelectedValue)                           //选班类型
            , swq.Tools.GetDecimal(tbxUnitPrice.Text)                       //单价
            , swq.Tools.GetInt(Request.QueryString["ClassID"])              //已选择的班级ID
            , ""                                                            //圣课
            , GetNowDateTime(tbxDateAndTime.Text)       //  工作录入时间
            , swq.Data.GetDayMaxTime(tbxExpiryDate.Text)                                //有效日期
            , 1                                                             //学习进程"0无," 初始
            , swq.Tools.GetDecimal(tbxLessons.Text)                       //课时数   //新增0.5课时 20130916
            , short.Parse(ddlScState.SelectedValue)                         //课时状态
            , tbxRemark.Text.Trim()                                          //备注
            , int.Parse( ddlPostSchool.SelectedValue)                       //PostSchoolID //选择报名点
            , ddlPostSchool.SelectedItem.Text                               //PostSchoolID 报名点
            , int.Parse(ddlUser.SelectedValue) //销售人员                   //销售人员
            , ddlUser.SelectedItem.Text                                     //销售人员
            , Convert.ToInt32(Request.QueryString["StuClassID"])            //课包ID
                            );

                    // Progress is recounted after the update so that it reflects the new lesson
                    // count and state.
                    ProgressManager.Recount_StuClassProgress(Convert.ToInt32(Request.QueryString["StuClassID"]));     //更新选班进度
                    AttendManager.FingerFaceLog(swq.Tools.GetInt(Request.QueryString["StudentID"]));    //同步到面部识别数据库 2014-7-11

                    //记录系统日志 
                    string studentname = db.GetValue("StuClass", "StudentName", "StuClassID",
                        Convert.ToInt32(Request.QueryString["StuClassID"]) ).ToString();
                    string str =
                        string.Format("<员工>于<日期>编辑了选班号{0}，隶属于学员{1}。"
                        , Convert.ToInt32(Request.QueryString["StuClassID"])
                        , studentname);
                    swq.Web.InsertSysLog(str , false, UserEvent.Update);
                    // The browser returns to the student's selection list with the module type as
                    // a number, so the same module opens again.
                    swq.Web.Goto("StuClass.aspx?StudentID=" + Request.QueryString["StudentID"] + "&module=" + (int)ModuleType);
                }
            }
        }
        #endregion


        #region 课时包序列选择之后触发事件
        /// <summary>
        /// Choosing another account can change the package values and which boxes are editable, so
        /// both steps run again.
        /// </summary>
        protected void ddlStuCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTotalLessons();
            SetEnabled();
        }
        #endregion

        #region 计算课时
        /// <summary>
        /// The selection type affects both the package values and the editable boxes, so the same
        /// pair runs.
        /// </summary>
        protected void ddlStuType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTotalLessons();
            SetEnabled();
        }

        private void SetTotalLessons()
        {
            // The parameters come from the chosen type and account, plus the current StuClassID in
            // edit mode or 0 when adding.
            StuCourseManager.VirtualStuClassParameter _p = StuCourseManager.CreateVirtualStuClass(
                    int.Parse( ddlStuType.SelectedValue)
                    , int.Parse(ddlStuCourse.SelectedValue)
                    , editMode ? int.Parse(Request.QueryString["StuClassID"]) : 0);

            //只有使用课时包的时候才有用
            if (_p.Custom)
            {
                // Lessons are overwritten only when the package state is 1; the price and expiry
                // below are set for any custom package.
                if (_p.ScStateID == 1)
                {
                    // "0.##" keeps at most two decimals, so 7.5 shows as "7.5" and 8 as "8".
                    tbxLessons.Text = _p.Lessons.ToString("0.##");   //设置文本框显示课时包赠送课时
                }
                // This shows fewer decimals than loading the record does, e.g. 3.3333 here shows
                // as "3.33".
                tbxUnitPrice.Text = _p.UnitPrice.ToString("0.##");      //设置课时单价
                tbxExpiryDate.Text = _p.EndDate.ToString();
            }
        }
        
        #endregion

        /// <summary>
        /// 设置文本框可用
        /// </summary>
        private void SetEnabled()
        {
            // All three boxes are locked first, and each branch then unlocks only what it allows.
            tbxLessons.Enabled = false;
            tbxUnitPrice.Enabled = false;
            tbxExpiryDate.Enabled = false;

            int _typeid = int.Parse(ddlStuType.SelectedValue);

            int _stucourseid = int.Parse(ddlStuCourse.SelectedValue);
            // Wallet payment (account 0) leaves lessons, price and expiry all for the user to
            // enter.
            if (_stucourseid == 0)
            {
                //从钱包扣款
                tbxLessons.Enabled = true;
                tbxUnitPrice.Enabled = true;
                tbxExpiryDate.Enabled = true;
            }else
            {
                //从课包扣款
                tbxExpiryDate.Enabled = true;

                // With a course account the unit price stays locked; types 0 and 1, and any other
                // value, allow only the expiry date, while type 2 also unlocks lessons.
                switch (_typeid)
                {
                    case 0:
                        //0体验 
                        break;
                    case 1:
                        break;
                    case 2:
                        //2补课时
                        tbxLessons.Enabled = true;
                        tbxExpiryDate.Enabled = true;
                        break;
                }
            }
        }
    }
}
