/*
 * Serves a form that creates a new class record, or edits an existing one when the query string
 * carries ClassID. Page_Load checks permissions and rebuilds a lookup list when a postback
 * argument names one. On the first request it binds the lookup lists, sets up the custom-field
 * rows, and either proposes a new class number or fills every control from the stored class row
 * and its serialized sign-in settings. The selection handlers keep dependent controls in step, and
 * AutoName derives lesson minutes, lessons, unit name and a suggested class name from the chosen
 * course and class type. btnSubmit_Click gathers all validation messages, then inserts or updates
 * the class, stores the time-rule text in the dictionary, removes the cached dictionary and
 * redirects.
 */
using System ;
using System . Xml ;
using System . Text ;
using System . Data ;
using System . IO ;
using System . Drawing ;
using System . Drawing . Imaging ;
using System . Configuration ;
using System . Collections ;
using System . Web ;
using System . Web . Caching ;
using System . Web . Security ;
using System . Web . SessionState ;
using System . Web . Configuration ;
using System . Web . UI ;
using System . Web . UI . WebControls ;
using System . Web . UI . HtmlControls ;
using static VELLEREN.db;
using VELLEREN . Class ;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN . UserCol ;
using VELLEREN . Kernel ;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN . Class
{
    using Web = VELLEREN.swq.Web; using Tools = VELLEREN.swq.Tools; using Unit = System.Web.UI.WebControls.Unit;
    /// <summary>
    /// The protected fields are the server controls of the markup page, and ASP.NET binds each one
    /// by its control ID. Both the add mode and the edit mode are driven by the ClassID
    /// query-string value, which is read again in Page_Load, AutoName and btnSubmit_Click.
    /// </summary>
    public class PostClass : autoUserInfo
    {
        protected HtmlLink linkStyle ;
        protected HtmlForm form1 ;
        protected ScriptManager ScriptManager1 ;
        protected UserCol.Ann Ann1 ;
        /// <summary>
        /// Holds the class number. It is disabled while editing, and also while auto numbering is
        /// checked. In edit mode its text is the key passed to UpdateClassTran.
        /// </summary>
        protected TextBox tbxClassID ;
        /// <summary>
        /// When checked, btnSubmit_Click takes the number from GetMaxClassID for the current year
        /// instead of parsing tbxClassID. Page_Load disables and hides it when CustomID is false.
        /// </summary>
        protected CheckBox cbxAutoID ;
        protected TextBox tbxClassName ;
        protected DropDownList ddlCourseType ;
        protected DropDownList ddlCourse ;
        protected SimpleCode SimpleCode2 ;
        /// <summary>
        /// Shows the UnitName of the chosen course, set on load in edit mode and again by AutoName.
        /// </summary>
        protected Label labPayment ;
        protected DropDownList ddlClassType ;
        protected DropDownList ddlTeacher ;
        protected SimpleCode SimpleCode1 ;
        /// <summary>
        /// Row holding the head-teacher list, shown on the first request only when HeadTeacher is
        /// true.
        /// </summary>
        protected HtmlTableRow trHeadTeacher ;
        protected DropDownList ddlHeadTeacher ;
        protected SimpleCode SimpleCode3 ;
        protected TextBox tbxStartDate ;
        protected TextBox tbxEndDate ;
        protected TextBox tbxTimeRule ;
        protected DropDownList ddlSchool ;
        protected TextBox tbxPlanCount ;
        protected DropDownList ddlClassroom ;
        /// <summary>
        /// Receives the capacity warning from ddlClassroom_SelectedIndexChanged.
        /// </summary>
        protected Label labSeatimgMsg ;
        protected TextBox tbxLessons ;
        protected TextBox tbxLessonMinute ;
        protected TextBox tbxLessonFee ;
        protected TextBox tbxTALessonFee ;
        protected CheckBox cbxOpenDisplay ;
        /// <summary>
        /// Rows c1 to c5 are shown or hidden by the CustomState of the custom field with the
        /// matching CustomIndex.
        /// </summary>
        protected HtmlTableRow c1 ;
        protected Label labCustom1 ;
        protected TextBox tbxCustom1 ;
        protected HtmlTableRow c2 ;
        protected Label labCustom2 ;
        protected TextBox tbxCustom2 ;
        protected HtmlTableRow c3 ;
        protected Label labCustom3 ;
        protected TextBox tbxCustom3 ;
        protected HtmlTableRow c4 ;
        protected Label labCustom4 ;
        protected TextBox tbxCustom4 ;
        protected HtmlTableRow c5 ;
        protected Label labCustom5 ;
        protected TextBox tbxCustom5 ;
        protected TextBox tbxRemark ;
        /// <summary>
        /// Page_Load hides the last row of this table in both add mode and edit mode.
        /// </summary>
        protected HtmlTable tbSet ;
        protected DropDownList ddlAutoAbsent ;
        protected DropDownList ddlAbsentDepleteLesson ;
        protected DropDownList ddlLeaveDepleteLesson ;
        /// <summary>
        /// The three time boxes stand for -1 when empty: load shows -1 as blank, and submit turns
        /// blank back into -1.
        /// </summary>
        protected TextBox tbxUpStart ;
        protected TextBox tbxUpEndAndDownStart ;
        protected TextBox tbxDownEnd ;
        protected DropDownList ddlAutoAttendLD ;
        protected DropDownList ddlAutoAttendLessons ;
        protected DropDownList ddlUser ;
        protected Button btnSubmit ;
        protected HtmlGenericControl __mt_labBack ;
        protected UpdatePanel up ;
        protected UserCol.Dictionary Dictionary1 ;

        protected void Page_Load ( object sender , EventArgs e )
        {
            // The permission group check runs before anything is bound, and ValidatePurview then
            // demands the add or edit permission.
            CallPurviewGroup ( PurviewGroup . 教务管理权限 ) ; 
            ValidatePurview ( ) ;
            JScript . wpCalendar ( ) ;
            // The same category number 1 appears in the "‖1" suffix that btnSubmit_Click writes to
            // the dictionary for this text.
            Web . setDictionary ( this . tbxTimeRule , 1 ) ;
            // Both date boxes open the client-side calendar on focus, which needs the calendar
            // script registered on the line above.
            this . tbxStartDate . Attributes . Add ( "onfocus" , "javascript:return showCalendar(this);" ) ;
            this . tbxEndDate . Attributes . Add ( "onfocus" , "javascript:return showCalendar(this);" ) ;
            if (! CustomID )
            {
                this . cbxAutoID . Enabled = false ;
                this . cbxAutoID . Visible = false ;
            } 
            // The posted event argument can name one list to rebind, even on a postback. Values
            // other than the three cases, and an empty value, leave every list untouched.
            string action = Request . Params . Get ( postEventArgumentID ) ;
            if (!string . IsNullOrEmpty ( action ) )
            {
                switch (action)
                {
                    case "sxkc":
                        this . ddlCourse . DataSource = swq.Cache.FillSchoolCourses ( UserInfo , "" , Rs . Strings . 请选择 ) ;
                        this . ddlCourse . DataBind ( ) ;
                        break ;
                    case "sxfl":
                        this . ddlCourseType . DataSource = swq.Cache.FillSchoolCourseType ( UserInfo , "" , Rs . Strings . 请选择 ) ;
                        this . ddlCourseType . DataBind ( ) ;
                        break ;
                    case "sxjs":
                        // The classroom list is narrowed to the user's own school when
                        // UserInfo.SchoolID is nonzero, and is unfiltered when it is 0.
                        this . ddlClassroom . DataSource = swq.Cache.Fill ( swq.Cache.GetClassroom ( ) , ( UserInfo . SchoolID != 0 ? "SchoolID=" + UserInfo . SchoolID : "" ) , Rs . Strings . 请选择 ) ;
                        this . ddlClassroom . DataBind ( ) ;
                        break ;
                    default:
                        break ;
                }
            } 

            // Emits the client variable __isadd, true in add mode and false in edit mode, so page
            // scripts can tell the two apart.
            if (string . IsNullOrEmpty ( Request . QueryString [ "ClassID" ] ) )
            {
                JScript . AddJs ( "__mt_isaddoredit" , string . Format ( "var __isadd = true;" ) ) ;
            }
            else
             {
                JScript . AddJs ( "__mt_isaddoredit" , string . Format ( "var __isadd = false;" ) ) ;
            } 
            // Lists and field values are filled only on the first request, and postbacks keep the
            // bound values.
            if (! IsPostBack )
            {
                this . trHeadTeacher . Visible = HeadTeacher ;
                this . ddlClassroom . DataSource = swq.Cache.Fill ( swq.Cache.GetClassroom ( ) , Rs . Strings . 请选择 ) ;
                this . ddlSchool . DataSource = swq.Cache.Fill ( swq.Cache.GetSchool ( ) , Rs . Strings . 请选择 ) ;
                // The teacher list is limited to IsTeacher=1 users when FilterUsers is true. The
                // head-teacher list gets the same filter but a single space as its first item, so
                // a class can be saved without a head teacher.
                this . ddlTeacher . DataSource = swq.Cache.FillSchoolUsers ( UserInfo , FilterUsers ? "IsTeacher=1" : "" , Rs . Strings . 请选择 ) ;
                this . ddlHeadTeacher . DataSource = swq.Cache.FillSchoolUsers ( UserInfo , FilterUsers ? "IsTeacher=1" : "" , " " ) ;
                this . SimpleCode1 . DataSource = swq.Cache.FillSchoolUsers ( UserInfo , "" , null ) ;
                this . SimpleCode3 . DataSource = swq.Cache.FillSchoolUsers ( UserInfo , "" , null ) ;
                this . ddlUser . DataSource = swq.Cache.Fill ( swq.Cache.GetUsers ( ) , Rs . Strings . 请选择 ) ;
                this . DataBind ( ) ;
                // Calling the handler directly after DataBind narrows the classroom list to the
                // selected school. The handler only rebinds when the selected school value parses
                // above zero.
                this . ddlSchool_SelectedIndexChanged ( this . ddlSchool , new EventArgs () ) ;
                // Each custom-field row for "Class" configures the row, box width and label for
                // its CustomIndex. Indexes outside 1 to 5 fall through the switch and are ignored.
                DataTable ds = VELLEREN . db . CustomFields . GetCustomFields ( "Class" ) ;
                foreach (DataRow dr in ds. Rows)
                {
                    switch ((int) dr [ "CustomIndex" ] )
                    {
                        case 1:
                            this . c1 . Visible  = Data . GetBoolean ( dr [ "CustomState" ] , false ) ;
                            this . tbxCustom1 . Width = new Unit ( (int)dr [ "CustomWidth" ] ) ;
                            this . labCustom1 . Text = dr [ "CustomName" ] . ToString ( ) ;
                            break;
                        case 2:
                            this . c2 . Visible  = Data . GetBoolean ( dr [ "CustomState" ] , false ) ;
                            this . tbxCustom2 . Width = new Unit ( (int)dr [ "CustomWidth" ] ) ;
                            this . labCustom2 . Text = dr [ "CustomName" ] . ToString ( ) ;
                            break;
                        case 3:
                            this . c3 . Visible  = Data . GetBoolean ( dr [ "CustomState" ] , false ) ;
                            this . tbxCustom3 . Width = new Unit ( (int)dr [ "CustomWidth" ] ) ;
                            this . labCustom3 . Text = dr [ "CustomName" ] . ToString ( ) ;
                            break ;
                        case 4:
                            this . c4 . Visible  = Data . GetBoolean ( dr [ "CustomState" ] , false ) ;
                            this . tbxCustom4 . Width = new Unit ( (int)dr [ "CustomWidth" ] ) ;
                            this . labCustom4 . Text = dr [ "CustomName" ] . ToString ( ) ;
                            break;
                        case 5:
                            this . c5 . Visible  = Data . GetBoolean ( dr [ "CustomState" ] , false ) ;
                            this . tbxCustom5 . Width = new Unit ( (int)dr [ "CustomWidth" ] ) ;
                            this . labCustom5 . Text = dr [ "CustomName" ] . ToString ( ) ;
                            break;
                    }
                } 
                // In add mode the notice links to the course page when no course exists and to the
                // classroom page when no classroom exists. When both exist the notice is empty.
                if (string . IsNullOrEmpty ( Request . QueryString [ "ClassID" ] ) )
                {
                    StringBuilder sb = new StringBuilder () ;
                    if (swq.Cache.GetCourse ( ). Rows. Count == 0 )
                    {
                        sb . AppendFormat ( "<a href='{0}'>请先创建课程</a>。" , "../Admin/Course.aspx" ) ;
                    } 
                    if (swq.Cache.GetClassroom ( ). Rows. Count == 0 )
                    {
                        sb . AppendFormat ( "<a href='{0}'>请先创建教室</a>。" , "Classroom.aspx" ) ;
                    } 
                    this . Ann1 . Text = sb . ToString ( ) ;
                    this . ddlCourseType . DataSource = swq.Cache.FillSchoolCourseType ( UserInfo , "" , Rs . Strings . 请选择 ) ;
                    this . ddlCourseType . DataBind ( ) ;
                    // The proposed number is for display only, because submit calls GetMaxClassID
                    // again when auto numbering is checked.
                    this . tbxClassID . Text = VELLEREN.db.Class.GetMaxClassID(cDateTime.Now.Year).ToString();
                    this . tbSet . Rows [ this . tbSet . Rows. Count - 1 ] . Visible = false ;
                }
                else
                {
                    VSchool ( KeyName.ClassID , int.Parse ( Request.QueryString[ "ClassID" ] ) ) ;
                    DataTable dt = VELLEREN.db.Class.GetClass(int.Parse(Request.QueryString[ "ClassID" ]));
                    // If the class row is missing, the controls keep their defaults and nothing is
                    // locked.
                    if (dt. Rows. Count > 0 )
                    {
                        this . ddlCourseType . DataSource = swq.Cache.FillSchoolCourseType ( UserInfo , "" , Rs . Strings . 请选择 ) ;
                        this . ddlCourseType . DataBind ( ) ;
                        this . ddlCourse . DataSource = swq.Cache.FillSchoolCourses ( UserInfo , "" , Rs . Strings . 请选择 ) ;
                        this . ddlCourse . DataBind ( ) ;
                        // This filter uses the class's own SchoolID rather than the user's, and is
                        // skipped when the user's SchoolID is 0.
                        this . ddlClassroom . DataSource = swq.Cache.Fill ( swq.Cache.GetClassroom ( ) , ( UserInfo . SchoolID == 0 ? "" : "SchoolID=" + dt. Rows[ 0][ "SchoolID"] .ToString ( )) , Rs . Strings . 请选择 ) ;
                        this . ddlClassroom . DataBind ( ) ;
                        int classType = (int) dt. Rows[ 0][ "ClassType"] ;
                        this . tbSet . Rows [ this . tbSet . Rows. Count - 1 ] . Visible = false ;
                        this . tbxClassID . Text = dt. Rows[ 0][ "ClassID" ] .ToString ( ) ;
                        this . tbxClassID . Enabled = false ;
                        this . cbxAutoID . Visible = false ;
                        this . tbxClassName . Text = dt. Rows[ 0][ "ClassName" ] .ToString ( ) ;
                        Web . Selected ( this . ddlCourse , dt. Rows[ 0][ "CourseID" ], HistoryKeys.CourseID );
                        // The course type is read from the Course table through the class's
                        // CourseID, so the type list shows the entry that matches the stored
                        // course.
                        int ctId = (int) VELLEREN .db.GetValue("Course", "CourseTypeID", "CourseID", (int) dt. Rows[ 0][ "CourseID" ] );
                        Web . Selected ( this . ddlCourseType , ctId , HistoryKeys.CourseTypeID );
                        Web . Selected ( this . ddlClassType , classType );
                        Web . Selected ( this . ddlTeacher , dt. Rows[ 0][ "TeacherID" ], HistoryKeys.UserID );
                        Web . Selected ( this . ddlHeadTeacher , dt. Rows[ 0][ "HeadTeacherID" ], HistoryKeys.UserID );
                        this . tbxTimeRule . Text = dt. Rows[ 0][ "TimeRule" ] .ToString ( ) ;
                        Web . Selected ( this . ddlSchool , dt. Rows[ 0][ "SchoolID" ], HistoryKeys.SchoolID );
                        Web . Selected ( this . ddlClassroom , dt. Rows[ 0][ "ClassroomID" ], HistoryKeys.ClassroomID );
                        this . tbxStartDate . Text = swq.Tools.ClearMTTime(dt. Rows[ 0][ "StartDate" ]);
                        this . tbxEndDate . Text = swq.Tools.ClearMTTime(dt. Rows[ 0][ "EndDate" ]);
                        this . tbxPlanCount . Text = dt. Rows[ 0][ "PlanCount" ] .ToString ( ) ;
                        // "0.####" drops trailing zeros and keeps up to four decimals: 12.5000
                        // shows as "12.5" and 20.0000 as "20".
                        this . tbxLessons . Text = ((decimal) dt . Rows[ 0 ] [ "Lessons" ]).ToString("0.####");
                        this . tbxLessonMinute . Text = dt. Rows[ 0][ "LessonMinute" ] .ToString ( ) ;
                        // Fees show two decimals, so 35 becomes "35.00". Any value that is not a
                        // decimal, such as DBNull, shows as "0.00".
                        this . tbxLessonFee . Text = ( dt . Rows[ 0 ] [ "LessonFee" ] is decimal ? ((decimal) dt . Rows[ 0 ] [ "LessonFee" ]).ToString("f2") : "0.00");
                        this . tbxTALessonFee . Text = ( dt . Rows[ 0 ] [ "TALessonFee" ] is decimal ? ((decimal) dt . Rows[ 0 ] [ "TALessonFee" ]).ToString("f2") : "0.00");
                        this . cbxOpenDisplay . Checked = Data.GetBoolean(dt.Rows[0]["OpenDisplay"]);
                        this.tbxCustom1.Text = dt.Rows[0]["Custom1"].ToString();
                        this.tbxCustom2.Text = dt.Rows[0]["Custom2"].ToString();
                        this.tbxCustom3.Text = dt.Rows[0]["Custom3"].ToString();
                        this.tbxCustom4.Text = dt.Rows[0]["Custom4"].ToString();
                        this.tbxCustom5.Text = dt.Rows[0]["Custom5"].ToString();
                        this . tbxRemark . Text = dt. Rows[ 0][ "Remark" ] .ToString ( ) ;
                        // The SetParameters string is parsed into a ClassSignInTimeSet, and its
                        // properties select the sign-in drop-downs below.
                        ClassSignInTimeSet clsSet = new ClassSignInTimeSet(dt.Rows[0]["SetParameters"].ToString());
                        Web . Selected ( this . ddlAutoAbsent , clsSet . AutoAbsent ) ;
                        Web . Selected ( this . ddlAbsentDepleteLesson , clsSet . TruancyDepleteLesson ) ;
                        Web . Selected ( this . ddlLeaveDepleteLesson , clsSet . LeaveDepleteLesson ) ;
                        Web . Selected ( this . ddlAutoAttendLD , clsSet . AutoLT ) ;
                        Web . Selected ( this . ddlAutoAttendLessons , clsSet . AutoAttendLessons ) ;
                        Web . Selected ( this . ddlUser , dt. Rows[ 0][ "UserID" ], HistoryKeys.UserID );
                        // -1 marks an unset time and shows as an empty box, which submit reads
                        // back as -1.
                        this . tbxUpStart . Text = ( clsSet . UpStart == - 1 ? "" : clsSet . UpStart.ToString () );
                        this . tbxUpEndAndDownStart . Text = ( clsSet . UpEndAndDownStart == - 1 ? "" : clsSet . UpEndAndDownStart.ToString () );
                        this . tbxDownEnd . Text = ( clsSet . DownEnd == - 1 ? "" : clsSet . DownEnd.ToString () );
                        // Once StuClass holds any row for this class, course and course type are
                        // locked unless ChangeClassCourse allows the change.
                        if ( VELLEREN . db . GetCount ( "StuClass" , "ClassID" , Request . QueryString [ "ClassID" ] ) > 0 && !ChangeClassCourse)
                        {
                            this . ddlCourse . Enabled = false ;
                            this . ddlCourseType . Enabled = false ;
                        } 
                        DataTable ctDT = VELLEREN . db . Course . GetCourse ( (int) dt. Rows[ 0][ "CourseID" ] );
                        this . labPayment . Text = (string) ctDT . Rows[ 0 ] [ "UnitName" ];
                        // Class type 1 forces a plan count of 1, locks the count and the lessons,
                        // and turns open display off for good. The course is also locked unless
                        // ChangeClassCourse is set, in step with AutoName's edit branch.
                        if (classType ==1)
                        {
                            this.tbxPlanCount.Text = "1";
                            this.tbxPlanCount.Enabled = false;
                            this.tbxLessons.Enabled = false;
                            if (!ChangeClassCourse) this.ddlCourse.Enabled = false;
                            this.cbxOpenDisplay.Checked = false;
                            this.cbxOpenDisplay.Enabled = false;
                        }
                    }
                } 
            } 
        } 

        protected void btnSubmit_Click ( object sender , EventArgs e )
        {
            // Each check adds a message instead of returning, so every problem is collected in one
            // pass. CallValidate then decides whether anything is saved.
            Message msg = new Message () ;
            // A blank number is always rejected. A number that does not parse as an int is
            // rejected only when auto numbering is unchecked, because the typed text is then
            // parsed on insert.
            if (this . tbxClassID . Text . Trim () == "" || ( ! cbxAutoID . Checked && ! int . TryParse ( this . tbxClassID . Text , out _ ) ) )
            {
                msg.Add(Rs.Messages.请输入班号);
            } 
            if (this . tbxClassName . Text . Trim () == "" )
            {
                msg.Add(Rs.Messages.请输入班名);
            } 
            if (this. ddlCourse.SelectedItem == null || this . ddlCourse . SelectedItem. Value == "0" )
            {
                msg.Add(Rs.Messages.请选择课程);
            } 
            if (this . ddlTeacher . SelectedValue == "0" )
            {
                msg.Add(Rs.Messages.请选择主讲老师);
            } 
            if (this. ddlSchool.SelectedItem == null || this . ddlSchool . SelectedItem. Value == "0" )
            {
                msg.Add(Rs.Messages.请选择校区);
            } 
            // Plan count, total lessons and lesson minutes are each rejected when their parse
            // helper reads them as zero.
            if (Tools.GetInt ( this . tbxPlanCount . Text ) == 0 )
            {
                msg.Add(Rs.Messages.请输入计划人数);
            } 
            if (this. ddlClassroom.SelectedItem == null || this . ddlClassroom . SelectedItem. Value == "0" )
            {
                msg.Add(Rs.Messages.请选择教室);
            } 
            if (Tools.GetDecimal ( this . tbxLessons . Text , decimal.Zero ) == decimal.Zero )
            {
                msg.Add(Rs.Messages.请输入总课时);
            } 
            if (Tools.GetInt ( this . tbxLessonMinute . Text ) == 0 )
            {
                msg.Add(Rs.Messages.请输入课时分钟数);
            } 
            if (this . tbxStartDate . Text . Trim () == "" )
            {
                msg.Add(Rs.Messages.请选择开课日期);
            } 
            // The end date is optional and is checked only when both boxes are filled. A start
            // that does not parse gives the start-date message, and an end that does not parse or
            // falls before the start gives the end-date message.
            if (this . tbxStartDate . Text . Trim () != "" && this . tbxEndDate . Text . Trim () != "" )
            {
                DateTime startDate, endDate;
                if (!DateTime.TryParse(this . tbxStartDate . Text . Trim (), out startDate))
                {
                    msg.Add(Rs.Messages.请选择开课日期);
                }
                else if (!DateTime.TryParse(this . tbxEndDate . Text . Trim (), out endDate) || endDate < startDate)
                {
                    msg.Add(Rs.Messages.结束不小于开始日期);
                }
            } 
            if (this . ddlUser . SelectedValue == "0" )
            {
                msg.Add(Rs.Messages.请选择录入员);
            }

            // The class-count limit applies only when VersionType is 0 and a class is being added.
            // With MaxClassCount 50 and 50 Class rows, 50 < 50 is false and the message is added.
            if (swq.VersionType == 0 && string.IsNullOrEmpty(Request.QueryString["ClassID"]) )
            {
                if (!( db.GetCount("Class") < MaxClassCount) )
                {
                    msg.Add(Rs.Messages.班级数超);
                }
            }
            if (msg.CallValidate())
            {
                if ( string.IsNullOrEmpty(Request . QueryString [ "ClassID" ]) )
                {
                    VerifyPost() ;
                    // Empty time boxes become -1 through GetInt's default, matching how Page_Load
                    // shows -1 as blank.
                    ClassSignInTimeSet setSignin = new ClassSignInTimeSet(int.Parse(this.ddlAutoAbsent.SelectedValue), int.Parse(this.ddlAbsentDepleteLesson.SelectedValue), int.Parse(this.ddlLeaveDepleteLesson.SelectedValue), int.Parse(this.ddlAutoAttendLD.SelectedValue), int.Parse(this.ddlAutoAttendLessons.SelectedValue), swq.Tools.GetInt(this.tbxUpStart.Text.Trim(), -1), swq.Tools.GetInt(this.tbxUpEndAndDownStart.Text.Trim(), -1), swq.Tools.GetInt(this.tbxDownEnd.Text.Trim(), -1));
                    // With auto numbering checked, the number is fetched at this moment rather
                    // than taken from the value shown on load.
                    int autoClassID = (cbxAutoID.Checked ? VELLEREN.db.Class.GetMaxClassID(cDateTime.Now.Year) : int.Parse(tbxClassID.Text));

                    // A head-teacher value of 0 stores DBNull for both the ID and the name. The
                    // end date goes through GetDayMaxTime and AllowDBNull, open display becomes 1
                    // or 0, and AutoAbsent and AutoAttendLD are passed both inside setSignin.SID
                    // and as separate values.
                    bool flg = VELLEREN.db.Class.InsertClassTran(autoClassID, tbxClassName.Text.Trim(), int.Parse(this.ddlCourse.SelectedValue), this.ddlCourse.SelectedItem.Text, int.Parse(this.ddlClassType.SelectedValue), int.Parse(this.ddlTeacher.SelectedValue), this.ddlTeacher.SelectedItem.Text, int.Parse(this.ddlHeadTeacher.SelectedValue) == 0 ? DBNull.Value : (object)int.Parse(this.ddlHeadTeacher.SelectedValue), int.Parse(this.ddlHeadTeacher.SelectedValue) == 0 ? DBNull.Value : (object)this.ddlHeadTeacher.SelectedItem.Text, swq.Tools.ToDBC(this.tbxTimeRule.Text), int.Parse(ddlClassroom.SelectedValue), ddlClassroom.SelectedItem.Text,tbxStartDate.Text, swq.Tools.AllowDBNull( swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim() ) ) , swq.Tools.GetInt(tbxPlanCount.Text), swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.GetInt(tbxLessonMinute.Text), swq.Tools.GetDecimal(tbxLessonFee.Text), swq.Tools.GetDecimal(tbxTALessonFee.Text),cbxOpenDisplay.Checked ? 1 : 0, tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(), setSignin .SID , int.Parse(ddlAutoAbsent.SelectedValue) , int.Parse(ddlAutoAttendLD.SelectedValue) ,  tbxRemark.Text , int.Parse(ddlSchool.SelectedValue) , ddlSchool.SelectedItem.Text , int.Parse(ddlUser.SelectedValue) , ddlUser.SelectedItem.Text );
                    // If the insert fails, the notice is shown and the method returns before the
                    // dictionary update and the redirect.
                    if (!flg)
                    {
                        this . Ann1 . Text = "班级开设失败。";
                        return;
                    }
                    // The time rule is stored as "text‖1", and the cache entry is removed so the
                    // next read reloads the dictionary with the new entry.
                    string dictionary = string.Format("{0}‖1",this.tbxTimeRule.Text.Trim());
                        db.Dictionary.setDictionary(dictionary);
                        swq.Cache.RemoveCache("caDictionary");
                 
                    swq.Web.Goto("../Register/ClassList.aspx");
                }
                else
                {
                    ClassSignInTimeSet setSignin = new ClassSignInTimeSet(int.Parse(this.ddlAutoAbsent.SelectedValue), int.Parse(this.ddlAbsentDepleteLesson.SelectedValue), int.Parse(this.ddlLeaveDepleteLesson.SelectedValue), int.Parse(this.ddlAutoAttendLD.SelectedValue), int.Parse(this.ddlAutoAttendLessons.SelectedValue), swq.Tools.GetInt(this.tbxUpStart.Text.Trim(), -1), swq.Tools.GetInt(this.tbxUpEndAndDownStart.Text.Trim(), -1), swq.Tools.GetInt(this.tbxDownEnd.Text.Trim(), -1)) ;
                        bool flg = VELLEREN.db.Class.UpdateClassTran(tbxClassName.Text.Trim(), int.Parse(this.ddlCourse.SelectedValue), this.ddlCourse.SelectedItem.Text, int.Parse(this.ddlClassType.SelectedValue), int.Parse(this.ddlTeacher.SelectedValue), this.ddlTeacher.SelectedItem.Text, (int.Parse(this.ddlHeadTeacher.SelectedValue) == 0 ? DBNull.Value : (object)int.Parse(this.ddlHeadTeacher.SelectedValue)), (int.Parse(this.ddlHeadTeacher.SelectedValue) == 0 ? DBNull.Value : (object)this.ddlHeadTeacher.SelectedItem.Text), swq.Tools.ToDBC(this.tbxTimeRule.Text), int.Parse(ddlClassroom.SelectedValue), ddlClassroom.SelectedItem.Text, tbxStartDate.Text, Tools.AllowDBNull ( swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim() ) ), swq.Tools.GetInt(tbxPlanCount.Text), swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.GetInt(tbxLessonMinute.Text), swq.Tools.GetDecimal(tbxLessonFee.Text), swq.Tools.GetDecimal(tbxTALessonFee.Text),cbxOpenDisplay.Checked ? 1 : 0, tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(), setSignin.SID, int.Parse(ddlAutoAbsent.SelectedValue), int.Parse(ddlAutoAttendLD.SelectedValue) , tbxRemark.Text , int.Parse(ddlSchool.SelectedValue) , ddlSchool.SelectedItem.Text , int.Parse(ddlUser.SelectedValue) , ddlUser.SelectedItem.Text , int.Parse(tbxClassID.Text)) ;
                    // Edit mode writes an update entry to the system log, which the add branch
                    // does not.
                    Web . InsertSysLog(UserEvent.Update) ;
                    string dictionary = string.Format("{0}‖1", this.tbxTimeRule.Text.Trim());
                    db.Dictionary.setDictionary(dictionary);
                    swq.Cache.RemoveCache("caDictionary");
                    // The redirect re-parses ClassID as an int before building the link.
                    Web .Goto ( "Class.aspx?ClassID=" + int.Parse ( Request . QueryString [ "ClassID" ] ) ) ;
                }
            } 
        } 

        protected void ddlCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            AutoName();
        }

        protected void ddlSchool_SelectedIndexChanged ( object sender , EventArgs e )
        {
            // A school value of zero or below leaves the classroom list as it was.
            if (int.Parse ( ddlSchool . SelectedValue ) > 0 )
            {
                this . ddlClassroom . DataSource = swq.Cache.Fill ( swq.Cache.GetClassroom ( ) , "SchoolID=" + this . ddlSchool . SelectedValue , Rs . Strings . 请选择 ) ;
                this . ddlClassroom . DataBind ( ) ;
            } 
        } 

        protected void ddlClassroom_SelectedIndexChanged ( object sender , EventArgs e )
        {
            // The warning needs both a classroom and a positive plan count. Seating is read from
            // the cached classroom table row with the matching ClassroomID, so seating 30 with
            // plan count 35 gives the warning.
            if (int.Parse ( ddlClassroom . SelectedValue ) > 0 && Tools.GetInt ( this . tbxPlanCount . Text ) > 0 )
            {
                int seating = swq.Tools.GetInt(swq.Cache.GetClassroom() .Select("ClassroomID = " + this . ddlClassroom . SelectedValue)[0]["Seating"].ToString());
                if (swq.Tools.GetInt(this.tbxPlanCount.Text) > seating )
                {
                    this . labSeatimgMsg . Text = string.Format("注意：此教室最大容纳人数为{0}人，达不到计划人数的要求！", seating);
                }                
            } 
        } 

        protected void cbxAutoID_CheckedChanged ( object sender , EventArgs e )
        {
            // Auto numbering disables manual entry, and unchecking it enables the box again.
            if (cbxAutoID . Checked )
            {
                tbxClassID . Enabled = false ;
            }
            else
             {
                tbxClassID . Enabled = true ;
            } 
        } 

        /// <summary>
        /// Add mode demands the class-creation permission and edit mode the class-edit permission,
        /// both inside the same permission group.
        /// </summary>
        private void ValidatePurview ( )
        {
            CallPurviewGroup ( PurviewGroup . 教务管理权限 ) ; 
            if (string.IsNullOrEmpty(Request . QueryString [ "ClassID" ]))
            {
                CallPurview(Purviews.教务_教务_班级开设);
            }
            else
            {
                CallPurview(Purviews.教务_教务_班级编辑);
            }
        }

        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A course type other than "0" limits the course list and SimpleCode2 to that type.
            if (this.ddlCourseType.SelectedValue != "0")
            {
                DataTable dt = swq.Cache.FillSchoolCourses(UserInfo, "CourseTypeID = " + this.ddlCourseType.SelectedValue, Rs.Strings.请选择);
                ddlCourse.DataSource = dt;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = dt;
            }
            else
            {
                // Binding a null source empties the course list, while SimpleCode2 gets every
                // school course.
                ddlCourse.DataSource = null;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", null);
            }
        }

        protected void ddlClassType_SelectedIndexChanged(object sender, EventArgs e)
        {
            AutoName();
        }

        /// <summary>
        /// Runs on course and class-type changes. With no selected course it returns before
        /// touching anything, including the class-type handling.
        /// </summary>
        private void AutoName()
        {
            if ( this . ddlCourse . SelectedItem == null ) return ;
            // The course-based fill runs only for a course value above zero.
            if ( int . Parse ( ddlCourse . SelectedValue ) > 0 )
            {
                DataTable ctDT = VELLEREN . db . Course . GetCourse ( int . Parse ( ddlCourse . SelectedValue ) ) ;
                // A course with a positive LessonMinute copies it and locks the box. Otherwise the
                // box is unlocked and keeps its current text.
                if (Tools.GetInt ( ctDT . Rows [ 0 ] [ "LessonMinute" ] ) > 0 )
                {
                    tbxLessonMinute . Text = ctDT . Rows [ 0 ] [ "LessonMinute" ] . ToString ( ) ;
                    tbxLessonMinute . Enabled = false ;
                }
                else
                {
                    tbxLessonMinute . Enabled = true ;
                }
                // Lessons are always overwritten with the course's value, even when the user has
                // edited them.
                tbxLessons.Text = ctDT.Rows[0]["Lessons"].ToString();
                // The name is built only when the ID has at least 8 characters, because
                // Substring(4, 4) needs them, and those four characters parse as an integer.
                if ( tbxClassID . Text . Trim () . Length >= 8 && int . TryParse ( tbxClassID . Text . Trim () . Substring ( 4, 4 ) , out int no ) )
                {
                    // For class number "12340015", Substring(4, 4) gives "0015", which parses to
                    // 15, so the name becomes the course text, the two-digit current year, "-15"
                    // and "班".
                    tbxClassName . Text = ddlCourse . SelectedItem. Text + string . Format ( "{0}-{1}" , cDateTime . Now . ToString ( "yy" ) , no ) + "班" ;
                } 
                labPayment.Text = (string) ctDT . Rows [ 0 ] [ "UnitName" ];
            } 
            // Class type 1 pins the plan count to 1. Lessons stay editable only in add mode,
            // matching the lock Page_Load applies in edit mode.
            if ( int . Parse ( ddlClassType . SelectedValue ) == 1 )
            {
                if (string . IsNullOrEmpty ( Request . QueryString [ "ClassID" ] ) )
                {
                    this . tbxPlanCount . Text = "1" ;
                    this . tbxPlanCount . Enabled = false ;
                    this . tbxLessons . Enabled = true ;
                }
                else
                {
                    this . tbxPlanCount . Text = "1" ;
                    this . tbxPlanCount . Enabled = false ;
                    this . tbxLessons . Enabled = false ;
                }
                if ( tbxClassID . Text . Trim () . Length >= 8 && int . TryParse ( tbxClassID . Text . Trim () . Substring ( 4, 4 ) , out int no ) )
                {
                    // This overwrites the name set above with the same pattern but the "个人班"
                    // suffix, under the same length and parse rule.
                    tbxClassName . Text = ddlCourse . SelectedItem. Text + string . Format ( "{0}-{1}" , cDateTime . Now . ToString ( "yy" ) , no ) + "个人班" ;
                } 
            }
            else
             {
                // Any other class type unlocks plan count and lessons, and AutoName does not
                // restore their previous values.
                this . tbxPlanCount . Enabled = true ;
                this . tbxLessons . Enabled = true ;
            } 
        } 
    } 
}
