/*
 * Serves one JSON endpoint for student data, and every request must carry a valid access_token in
 * the query string. After the token check it branches on the "action" query value. The read
 * actions (getstudent, getstuteacherlist, getlessontimelist, getstuclasslist, getclasslist) call
 * static db helpers that return DataTables and copy the rows into the nested DTO classes. The
 * write actions (updateface, addstudent) parse a POST body, and bind checks login details. Every
 * reply derives from JsonTools.ResponseInfo, so clients always receive errcode and errmsg. An
 * unknown or missing action matches no case, and the response stays empty.
 */
using System;
using System.Web;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Linq;
using static VELLEREN.db;

namespace VELLEREN.api
{
    /// <summary>
    /// 学生接口
    /// </summary>
    public class student : IHttpHandler
    {
        /// <summary>
        /// Reply for addstudent. It carries the student ID that was actually stored, which may have
        /// been generated on the server when the request supplied none.
        /// </summary>
        public class Reg : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Holds the final ID after defaulting, or 0 when the insert threw.
            /// </summary>
            public int studentid { get; set; }
        }

        /// <summary>
        /// JSON body for updateface when the query string has no id. The student is named inside
        /// the body, and the photo travels as text.
        /// </summary>
        public class FaceInfo : JsonTools.ResponseInfo
        {
            public int studentid { get; set; }
            /// <summary>
            /// Must be valid Base64; it is decoded with Convert.FromBase64String, and a malformed
            /// value throws into the action's catch block.
            /// </summary>
            public string data { get; set; }    //图片数据
            public string imagetype { get; set; }
        }

        /// <summary>
        /// Reply for bind: only the identifying fields of the one matched student, without the
        /// fuller profile of StudentInfo.
        /// </summary>
        public class StudentLogin : JsonTools.ResponseInfo
        {
            public string studentname { get; set; }
            public int studentid { get; set; }
            public int sex { get; set; }
            /// <summary>
            /// Stays null unless the student row holds photo bytes; otherwise it is a URL to
            /// GetStudentPhoto.aspx rather than image data.
            /// </summary>
            public string face { get; set; }

        }

        /// <summary>
        /// Reply for getstudent. It is built from the first row of Student.GetStudent plus that
        /// student's enrollment rows.
        /// </summary>
        public class StudentInfo : JsonTools.ResponseInfo
        {
            public string studentname { get; set; }
            public int studentid { get; set; }
            public int sex { get; set; }
            /// <summary>
            /// Set only when the Photo column holds a byte array; it is a link built from swq
            /// settings, never inline image data.
            /// </summary>
            public string face { get; set; }
            public string birthday { get; set; }
            public string regdate { get; set; }
            public int schoolid { get; set; }
            public string phone { get; set; }
            /// <summary>
            /// Declared but never assigned in getstudent, so it always serializes as 0.
            /// </summary>
            public decimal availablemoney { get; set; }
            public string oldschool { get; set; }
            public string oldgrade { get; set; }
            public string oldclass { get; set; }
            /// <summary>
            /// Filled in step with classes from the same rows, so index i of stuclasses and index i
            /// of classes describe the same enrollment.
            /// </summary>
            public List<int> stuclasses { get; set; }
            public List<int> classes { get; set; }
            public string idcard { get; set; }
            public string signinid { get; set; }
        }

        /// <summary>
        /// Request body for addstudent. Numeric fields left at 0 are defaulted or validated before
        /// the insert, and null strings become "" when passed on.
        /// </summary>
        public class PostStudentInfo : JsonTools.ResponseInfo
        {
            /// <summary>
            /// A value of 0 or less asks the server to generate the ID; a supplied value must have
            /// exactly 9 digits.
            /// </summary>
            public int studentid { get; set; }
            public string studentname { get; set; }
            public string byname { get; set; }
            public string appellation { get; set; }
            /// <summary>
            /// Any positive value is stored as 1 and anything else as 0.
            /// </summary>
            public int sex { get; set; }
            /// <summary>
            /// A value of 0 or less is replaced by the role flagged DefaultRole = 1.
            /// </summary>
            public int studenttype { get; set; }
            public string birthday { get; set; }
            /// <summary>
            /// A value of 0 or less becomes school 1, which must then exist in the school cache.
            /// </summary>
            public int schoolid { get; set; }
            /// <summary>
            /// Base64 photo; when empty, the insert receives DBNull instead of bytes.
            /// </summary>
            public string face { get; set; }
            public string password { get; set; }
            public string regdate { get; set; }
            public string tel { get; set; }
            public string phone { get; set; }
            public string tel1 { get; set; }
            public string tel2 { get; set; }
            public string tel3 { get; set; }
            public string email { get; set; }
            public string homeaddress { get; set; }
            public string postcode { get; set; }
            public string oldschool { get; set; }
            public string oldgrade { get; set; }
            public string oldclass { get; set; }
            public string company { get; set; }
            public string headship { get; set; }
            public string idcard { get; set; }
            public string signinid { get; set; }
            public string consultantid { get; set; }
            /// <summary>
            /// Required; 0 is rejected, and any other value must exist in the media cache.
            /// </summary>
            public int mediaid { get; set; }
            public string remark { get; set; }
            public string qq { get; set; }
            public string diploma { get; set; }
            public string fathername { get; set; }
            public string fathermobiletel { get; set; }
            public string fatherunit { get; set; }
            public string fatherheadship { get; set; }
            public string mothername { get; set; }
            public string mothermobiletel { get; set; }
            public string motherunit { get; set; }
            public string motherheadship { get; set; }
            public string custom1 { get; set; }
            public string custom2 { get; set; }
            public string custom3 { get; set; }
            public string custom4 { get; set; }
            public string custom5 { get; set; }
            public string country { get; set; }
            public string nation { get; set; }
            public string province { get; set; }
            public string city { get; set; }
            public string area { get; set; }
            public string street { get; set; }
            public string consignee { get; set; }
            public string consigneephone { get; set; }
            public int height { get; set; }
            public int weight { get; set; }
            public int lockstate { get; set; }
        }

        /// <summary>
        /// One enrollment row from StuClass.GetClasses. Fields without a prefix come from the
        /// enrollment itself, and c_ fields are copied from the c_-prefixed columns of the same
        /// row.
        /// </summary>
        public class StuClassInfo
        {
            public int stuclassid { get; set; }
            public int classid { get; set; }
            public string classname { get; set; }
            public string dateandtime { get; set; }
            public decimal lessons { get; set; }
            public decimal progress { get; set; }
            public int qtype { get; set; }
            public int state { get; set; }
            public int postschoolid { get; set; }
            public int billitemid { get; set; }
            public string expirydate { get; set; }
            public int c_teacherid { get; set; }
            public string c_teachername { get; set; }
            /// <summary>
            /// Read with swq.Data.GetInt32 using a default of 0, unlike the other ids, which are
            /// cast directly.
            /// </summary>
            public int c_headteacherid { get; set; }
            public string c_headteachername { get; set; }
            public int c_classtype { get; set; }
            public decimal c_lessons { get; set; }
            public decimal c_progress { get; set; }
            public decimal c_arrange { get; set; }
            public string c_timerule { get; set; }
            public string c_startdate { get; set; }
            public string c_enddate { get; set; }
            public int c_courseid { get; set; }
            public string c_coursename { get; set; }
            public int c_classroomid { get; set; }
            public string c_classroomname { get; set; }
            public int c_schoolid { get; set; }
            public string c_schoolname { get; set; }
        }

        public class StuClassList : JsonTools.ResponseInfo
        {
            public List<StuClassInfo> stuclasslist { get; set; }
        }

        /// <summary>
        /// One class row from Class.GetClasses, as returned by getclasslist.
        /// </summary>
        public class ClassInfo
        {
            public int classid { get; set; }
            public string classname { get; set; }
            public int courseid { get; set; }
            public string coursename { get; set; }
            public int classtype { get; set; }
            public int teacherid { get; set; }
            public string teachername { get; set; }
            /// <summary>
            /// Read through ISNull with a fallback of "0" before Convert.ToInt32, so a missing
            /// value yields 0.
            /// </summary>
            public int headteacherid { get; set; }
            public string headteachername { get; set; }
            public int classroomid { get; set; }
            public string classroomname { get; set; }
            public decimal lessons { get; set; }
            public decimal progress { get; set; }
            public decimal arrangelessons { get; set; }
            public string timerule { get; set; }
            public int schoolid { get; set; }
            public string schoolname { get; set; }
            /// <summary>
            /// Declared but never assigned in getclasslist, so it serializes as 0.
            /// </summary>
            public int stucount { get; set; }
            public string startdate { get; set; }
            public string enddate { get; set; }
        }
        public class ClassList : JsonTools.ResponseInfo
        {
            public List<ClassInfo> classlist { get; set; }
        }
        /// <summary>
        /// One lesson row from LessonTime.GetLessonTime_All. The a_ fields are filled only when the
        /// request asks for type=attend; otherwise they keep their defaults (0 or null).
        /// </summary>
        public class LessonTimeInfo
        {
            public int lessontimeid { get; set; }
            public int classid { get; set; }
            public string classname { get; set; }
            public string subject { get; set; }
            public int lessontype { get; set; }
            public int teacherid { get; set; }
            public string teachername { get; set; }
            public int assistantid { get; set; }
            public string assistantname { get; set; }
            public int classroomid { get; set; }
            public decimal lessons { get; set; }
            public int factcount { get; set; }
            public string startdate { get; set; }
            public string enddate { get; set; }
            public string videourl { get; set; }
            public string remark { get; set; }
            /// <summary>
            /// Per the existing mapping comment: 1 not signed in, 2 normal, 3 late, 4 left early.
            /// </summary>
            public int a_atstateid { get; set; }
            public decimal a_lessons { get; set; }
            public string a_signon { get; set; }
            public string a_signout { get; set; }
            public decimal a_price { get; set; }
            public string a_remark { get; set; }

        }
        public class LessonTimeList : JsonTools.ResponseInfo
        {
            public List<LessonTimeInfo> lessontimelist { get; set; }
        }



        /// <summary>
        /// One teacher row from Student.GetStuTeacher. Each row also carries the enrollment
        /// (stuclassid, classid, classname) it was returned with, so the list is keyed by row
        /// rather than by distinct teacher.
        /// </summary>
        public class TeacherInfo
        {
            public int userid { get; set; }
            public string truename { get; set; }
            public int sex { get; set; }
            public string face { get; set; }
            public string birthday { get; set; }
            public string course { get; set; }
            public int schoolid { get; set; }
            public string phone { get; set; }
            public string finishschool { get; set; }
            public string diploma { get; set; }
            public string resume { get; set; }
            public string headship { get; set; }
            public string idcard { get; set; }
            public string signInid { get; set; }

            public int stuclassid { get; set; }
            public int classid { get; set; }
            public string classname { get; set; }
        }

        public class TeacherList : JsonTools.ResponseInfo
        {
            public List<TeacherInfo> teacherlist { get; set; }
        }



        /// <summary>
        /// Handles every action in one pass. It validates the token first, then runs one switch
        /// case, which writes exactly one JSON body or, for an unmatched action or a non-POST write
        /// action, nothing.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string accesstoken = context.Request.QueryString["access_token"];
            string act = context.Request.QueryString["action"];
            string rt = context.Request.RequestType.ToLower();

            // Every action, including the writes, depends on this token check passing.
            var ri = JsonTools.VAccessToken(accesstoken);
            if (ri.errcode != 0)
            {
                context.Response.Write(JsonTools.GetJson(ri));
                // Response.End stops the request here, so on a token failure control never reaches
                // the switch and no data is read.
                context.Response.End();
            }

            // Action names match exactly and are case-sensitive, because this is a plain string
            // switch.
            switch (act)
            {
                case "getstudent":    //获取学员信息
                    // A missing id becomes "" before swq.Tools.GetInt, so the lookup always
                    // receives an int.
                    string _id = context.Request.QueryString["id"] ?? "";
                    DataTable st = Student.GetStudent(swq.Tools.GetInt(_id));
                    // Only row 0 is used; an empty table produces the "数据不存在。" error with errcode
                    // -1.
                    if (st.Rows.Count > 0)
                    {
                        var ss = new StudentInfo();
                        ss.errcode = 0;
                        ss.errmsg = "ok";
                        // Direct casts require StudentID, Sex and StudentName to be non-null and
                        // of those exact types, or the cast throws. Columns read with ToString
                        // instead turn DBNull into "".
                        ss.studentid = (int)st.Rows[0]["StudentID"];
                        ss.sex = (int)st.Rows[0]["Sex"];
                        ss.studentname = (string)st.Rows[0]["StudentName"];
                        // A null photo arrives as DBNull rather than byte[], so face stays null.
                        // The URL carries the student ID and an Md5 of swq.myappid as the sin
                        // parameter.
                        if (st.Rows[0]["Photo"] is byte[])  //判断是否有照片内容
                            ss.face = swq.URLAuthority + swq.SystemVirtualPath + "GetStudentPhoto.aspx?studentid=" + ss.studentid + "&sin=" + swq.Tools.Md5(swq.myappid);
                        ss.schoolid = (int)st.Rows[0]["SchoolID"];
                        ss.phone = st.Rows[0]["MobileTel"].ToString();
                        ss.regdate = st.Rows[0]["DateAndTime"].ToString();
                        ss.birthday = st.Rows[0]["Birthday"].ToString();
                        ss.oldclass = st.Rows[0]["Class"].ToString();
                        ss.oldgrade = st.Rows[0]["Grade"].ToString();
                        ss.oldschool = st.Rows[0]["School"].ToString();
                        ss.idcard = st.Rows[0]["IDCard"].ToString();
                        ss.signinid = st.Rows[0]["SignInID"].ToString();

                        var stuclassesList = new List<int>();
                        var classesList = new List<int>();
                        // Loads the enrollments by student ID. An empty result still returns the
                        // student, with two empty lists.
                        var sc = StuClass.GetStuClass(ss.studentid, KeyName.StudentID);
                        foreach (DataRow dr in sc.Rows)
                        {
                            stuclassesList.Add((int)dr["StuClassID"]);
                            classesList.Add((int)dr["ClassID"]);
                        }
                        ss.stuclasses = stuclassesList;
                        ss.classes = classesList;

                        context.Response.Write(JsonTools.GetJson(ss));
                        // Response.End ends the request, so the break after this if/else is not
                        // reached on either branch.
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
                case "getstuteacherlist":    //获取学员老师信息
                    string _id2 = context.Request.QueryString["id"] ?? "";
                    // Returns one row per teacher–enrollment pair, and each row becomes one
                    // TeacherInfo in the same order.
                    DataTable st2 = Student.GetStuTeacher(swq.Tools.GetInt(_id2));
                    if (st2.Rows.Count > 0)
                    {
                        var ts = new TeacherList();
                        ts.errcode = 0;
                        ts.errmsg = "ok";
                        var tslist = new List<TeacherInfo>();
                        foreach (DataRow dr in st2.Rows)
                        {
                            var info = new TeacherInfo();
                            info.userid = (int)dr["UserID"];
                            info.truename = dr["TrueName"].ToString();
                            // The same photo test as for students, but it links to
                            // GetUserPhoto.aspx keyed by userid.
                            if (dr["Photo"] is byte[])  //判断是否有照片内容
                                info.face = swq.URLAuthority + swq.SystemVirtualPath + "GetUserPhoto.aspx?userid=" + info.userid + "&sin=" + swq.Tools.Md5(swq.myappid);
                            info.sex = (int)dr["Sex"];
                            info.course = dr["Course"].ToString();
                            info.phone = dr["MobileTel"].ToString();
                            info.resume = dr["Resume"].ToString();
                            info.birthday = dr["Birthday"].ToString();
                            info.diploma = dr["Diploma"].ToString();
                            info.finishschool = dr["FinishSchool"].ToString();
                            info.headship = dr["HeadShip"].ToString();
                            info.idcard = dr["IDCard"].ToString();
                            info.signInid = dr["SignInID"].ToString();

                            // SchoolID, StuClassID and ClassID are cast directly, so they must be
                            // non-null in every row.
                            info.schoolid = (int)dr["SchoolID"];
                            info.stuclassid = (int)dr["StuClassID"];
                            info.classid = (int)dr["ClassID"];
                            info.classname = dr["ClassName"].ToString();

                            tslist.Add(info);
                        }
                        ts.teacherlist = tslist;
                        context.Response.Write(JsonTools.GetJson(ts));
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
                case "getlessontimelist":    //获取学员上课信息
                    string _id3 = context.Request.QueryString["id"] ?? "";
                    // Only the exact value "attend" matters; any other value, or none, is treated
                    // as a plain lesson list.
                    string _type = context.Request.QueryString["type"] ?? "";  // attend：出勤
                    string _sdate = context.Request.QueryString["sdate"] ?? "";
                    string _edate = context.Request.QueryString["edate"] ?? "";
                    // The sdate and edate strings pass through unparsed, with "" when absent. The
                    // boolean both shapes the query and decides below whether the a_ columns are
                    // read.
                    DataTable st3 = LessonTime.GetLessonTime_All(swq.Tools.GetInt(_id3), _sdate, _edate, _type == "attend");
                    if (st3.Rows.Count > 0)
                    {
                        var ts = new LessonTimeList();
                        ts.errcode = 0;
                        ts.errmsg = "ok";
                        var tslist = new List<LessonTimeInfo>();
                        foreach (DataRow dr in st3.Rows)
                        {
                            var info = new LessonTimeInfo();
                            info.lessontimeid = (int)dr["LessonTimeID"];              //主键ID
                            info.subject = dr["Subject"].ToString();                  //课程名称
                            info.classid = (int)dr["ClassID"];                        //班级ID
                            info.classname = dr["ClassName"].ToString();              //课程名称
                            info.lessons = (decimal)dr["Lessons"];                    //课时数
                            // Lessons and FactCount are cast directly, so the query must return
                            // them as decimal and int and never null.
                            info.factcount = (int)dr["FactCount"];                    //上课人数
                            info.lessontype = (int)dr["LessonType"];                  //上课方式
                            info.teacherid = (int)dr["TeacherID"];                    //班主任ID
                            info.teachername = (string)dr["TeacherName"];             //班主任
                            info.assistantid = (int)dr["AssistantID"];                //助教ID
                            info.assistantname = (string)dr["AssistantName"];         //助教
                            info.startdate = dr["StartDate"].ToString();              //开始时间
                            info.enddate = dr["EndDate"].ToString();                  //结束时间
                            info.classroomid = (int)dr["ClassroomID"];                //教室ID
                            info.videourl = dr["VideoUrl"].ToString();                //在线视频
                            // Remark is cast to string, unlike VideoUrl, so it must not be DBNull.
                            info.remark = (string)dr["Remark"];                       //备注

                            // The a_ columns are read only under the same flag that was passed to
                            // GetLessonTime_All.
                            if (_type == "attend")
                            {
                                // Convert.ToInt32 and Convert.ToDecimal throw on DBNull, so
                                // a_AtStateID and a_Lessons must be present. The remaining a_
                                // fields go through ISNull with "" or "0" as the fallback.
                                info.a_atstateid       = Convert.ToInt32(dr["a_AtStateID"]);            //考勤情况   1未签到  2正常  3迟到  4早退
                                info.a_lessons         = Convert.ToDecimal(dr["a_Lessons"]);            //考勤课时数
                                info.a_signon          = swq.Tools.ISNull(dr["a_SignOn"]    , "").ToString();   //签到时间
                                info.a_signout         = swq.Tools.ISNull(dr["a_SignOut"]   , "").ToString();   //签退时间
                                // The "0" fallback is then parsed by Convert.ToDecimal, so a
                                // missing price becomes 0m.
                                info.a_price           = Convert.ToDecimal(swq.Tools.ISNull(dr["a_Price"]    , "0"));   //单价
                                info.a_remark          = swq.Tools.ISNull(dr["a_Remark"]    , "").ToString();   //备注
                            }
                            tslist.Add(info);
                        }
                        ts.lessontimelist = tslist;
                        context.Response.Write(JsonTools.GetJson(ts));
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
                case "getstuclasslist":    //获取学员班级信息
                    string _id4 = context.Request.QueryString["id"] ?? "";
                    // Looked up by the student's id, so the rows are that student's enrollments
                    // joined with class data.
                    DataTable st4 = StuClass.GetClasses(swq.Tools.GetInt(_id4));
                    if (st4.Rows.Count > 0)
                    {
                        var ts = new StuClassList();
                        ts.errcode = 0;
                        ts.errmsg = "ok";
                        var tslist = new List<StuClassInfo>();
                        foreach (DataRow dr in st4.Rows)
                        {
                            var info = new StuClassInfo();
                            info.stuclassid     = (int)dr["StuClassID"];                    //关系ID
                            info.classid        = (int)dr["ClassID"];                       //班级ID
                            info.classname      = dr["ClassName"].ToString();               //班级名称
                            info.qtype          = (int)dr["QType"];                         //课程类型
                            info.lessons        = (decimal)dr["Lessons"];                   //课时数
                            // Lessons and CourseProgress are cast to decimal, so the column type
                            // must be decimal exactly; a double column would throw.
                            info.progress       = (decimal)dr["CourseProgress"];            //课程进度
                            info.dateandtime    = dr["DateAndTime"].ToString();             //分班日期
                            info.billitemid     = (int)dr["LastBillItemID"];                //开单ID
                            info.state          = (int)dr["ScStateID"];                     //状态ID
                            info.expirydate     = dr["ExpiryDate"].ToString();              //有效日期
                            info.postschoolid   = (int)dr["PostSchoolID"];                  //校区ID
                            info.c_teacherid    = (int)dr["c_TeacherID"];                   //班主ID
                            info.c_teachername  = dr["c_TeacherName"].ToString();           //班主
                            // This is the only nullable id in the row mapping; a missing head
                            // teacher becomes 0 and an empty name.
                            info.c_headteacherid    = swq.Data.GetInt32(dr["c_HeadTeacherID"], 0);             //指导老师ID
                            info.c_headteachername  = swq.Tools.ISNull(dr["c_HeadTeacherName"], "").ToString();            //指导老师
                            info.c_classtype    = (int)dr["c_ClassType"];                   //课程性质
                            info.c_lessons      = (decimal)dr["c_Lessons"];                 //计划课时数
                            info.c_progress     = (decimal)dr["c_Progress"];                //课耗进度
                            info.c_arrange      = (decimal)dr["c_Arrange"];                 //排课课时数
                            info.c_timerule     = dr["c_TimeRule"].ToString();              //授课周期
                            info.c_startdate    = dr["c_StartDate"].ToString();             //开课日期
                            info.c_enddate      = dr["c_EndDate"].ToString();               //结课日期
                            info.c_courseid     = (int)dr["c_CourseID"];                    //课程编号
                            info.c_coursename   = dr["c_CourseName"].ToString();            //课程名称
                            info.c_classroomid  = (int)dr["c_ClassroomID"];                 //教室ID
                            info.c_classroomname = dr["c_ClassroomName"].ToString();        //教室名称
                            info.c_schoolid     = (int)dr["c_SchoolID"];                    //校区ID
                            info.c_schoolname   = dr["c_SchoolName"].ToString();            //校区名称
                            tslist.Add(info);
                        }
                        ts.stuclasslist = tslist;
                        context.Response.Write(JsonTools.GetJson(ts));
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
                case "getclasslist":    //获取班级信息
                    string _id5 = context.Request.QueryString["id"] ?? "";
                    // The type is named with its full namespace; id here is passed to
                    // Class.GetClasses just as in getstuclasslist.
                    DataTable st5 = VELLEREN.db.Class.GetClasses(swq.Tools.GetInt(_id5));
                    if (st5.Rows.Count > 0)
                    {
                        var ts = new ClassList();
                        ts.errcode = 0;
                        ts.errmsg = "ok";
                        var tslist = new List<ClassInfo>();
                        foreach (DataRow dr in st5.Rows)
                        {
                            var info = new ClassInfo();
                            info.classid = (int)dr["ClassID"];                          //班级ID
                            info.classname = dr["ClassName"].ToString();                //班级名称
                            info.classtype = (int)dr["ClassType"];                      //班级类型
                            info.lessons = (decimal)dr["Lessons"];                      //课时数
                            info.progress = (decimal)dr["CourseProgress"];              //课耗进度
                            info.arrangelessons = (decimal)dr["ArrangeLessons"];        //排课课时数
                            info.timerule = dr["TimeRule"].ToString();                  //授课周期
                            info.schoolid = (int)dr["SchoolID"];                        //校区id
                            info.schoolname = dr["SchoolName"].ToString();              //校区名称
                            info.teacherid = (int)dr["TeacherID"];                      //班主ID
                            info.teachername = dr["TeacherName"].ToString();            //班主 
                            // HeadTeacherID and EndDate may be null; all other columns in this
                            // mapping are read as non-null.
                            info.headteacherid = Convert.ToInt32(swq.Tools.ISNull(dr["HeadTeacherID"], "0"));          //指导老师ID
                            info.headteachername = swq.Tools.ISNull(dr["HeadTeacherName"],"").ToString();              //指导老师 
                            info.classroomid = (int)dr["ClassroomID"];                  //教室ID
                            info.classroomname = dr["ClassroomName"].ToString();        //教室
                            info.startdate = dr["StartDate"].ToString();                //开课日期
                            info.enddate = swq.Tools.ISNull(dr["EndDate"], "").ToString();  //结课日期

                            tslist.Add(info);
                        }
                        ts.classlist = tslist;
                        context.Response.Write(JsonTools.GetJson(ts));
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
                case "updateface":    //上传，修改学员图像（供报名机使用）
                    // Any other method writes nothing, and the case falls through to break.
                    if (context.Request.HttpMethod == "POST")
                    {
                        try
                        {
                            // Reads the whole body in one call, sized by the Content-Length
                            // header.
                            byte[] docBytes = context.Request.BinaryRead(context.Request.ContentLength);

                            // The body is read in one of two formats: without an id, it is JSON
                            // carrying a Base64 photo and the studentid; with an id, the body is
                            // the raw image bytes.
                            if (string.IsNullOrEmpty(context.Request.QueryString["id"]))
                            {
                                //照片为 Base64 编码格式
                                string ss = Encoding.UTF8.GetString(docBytes);
                                var sic = (FaceInfo)JsonTools.GetResponseValue(ss, new FaceInfo());
                                // The decode happens before any database call, so malformed Base64
                                // fails without touching stored data.
                                var docbyte = Convert.FromBase64String(sic.data);

                                //更新原图
                                Student.UpdateFaceTran(docbyte, sic.studentid);
                            }
                            else
                            {
                                //Byte 数组格式
                                //照片二进制格式

                                string _id6 = context.Request.QueryString["id"] ?? "";

                                //更新原图
                                Student.UpdateFaceTran(docBytes, int.Parse(_id6));
                            }

                            // Reached only when UpdateFaceTran returned without throwing. No
                            // Response.End is called, so the response finishes when the handler
                            // returns.
                            var ri2 = new JsonTools.ResponseInfo();
                            ri2.errcode = 0;
                            ri2.errmsg = "ok";
                            context.Response.Write(JsonTools.GetJson(ri2));
                        }
                        catch (Exception ex)
                        {
                            // Any failure, including an int.Parse failure on a non-numeric id or a
                            // bad JSON body, becomes errcode -1 with the exception text as errmsg.
                            var ri3 = new JsonTools.ResponseInfo();
                            ri3.errcode = -1;
                            ri3.errmsg = ex.Message;

                            context.Response.Write(JsonTools.GetJson(ri3));
                        }
                    }
                    break;
                case "addstudent":   //新增学员
                    // As with updateface, a non-POST request gets an empty response.
                    if (context.Request.HttpMethod == "POST")
                    {
                        try
                        {
                            byte[] docBytes = context.Request.BinaryRead(context.Request.ContentLength);

                            //学员信息 json 格式
                            string ss = Encoding.UTF8.GetString(docBytes);
                            // A null or empty face leaves bobj null, and the insert then receives
                            // DBNull.
                            var student = (PostStudentInfo)JsonTools.GetResponseValue(ss, new PostStudentInfo());
                            byte[] bobj = null;
                            if (!string.IsNullOrEmpty(student.face))
                                bobj = Convert.FromBase64String(student.face);  //图片文档
                            
                            // Generated from the current year of cDateTime.Now. The generated
                            // value still has to pass the 9-digit check below.
                            if (student.studentid <= 0)
                                student.studentid = Student.GetMaxStudentID(cDateTime.Now.Year);

                            // Takes row 0 of the DefaultRole = 1 selection; if no role is flagged,
                            // indexing throws and the catch returns errcode -1.
                            if (student.studenttype <= 0)
                                student.studenttype = (int)swq.Cache.GetStuRole().Select("DefaultRole = 1")[0]["StuRoleID"];

                            // Collapses any input to 0 or 1, for example 2 → 1 and −1 → 0.
                            if (student.sex <= 0) student.sex = 0;
                            else student.sex = 1;

                            if (student.schoolid <= 0) student.schoolid = 1;

                            //输入检验
                            if (string.IsNullOrEmpty(student.studentname))
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "姓名不能为空。"));
                                break;
                            }

                            // Counts the digits of the decimal form; for example 202400123 has 9
                            // and passes, while 12345 is rejected.
                            if (student.studentid > 0 && student.studentid.ToString().Length != 9)
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "学号必需为9位。"));
                                break;
                            }

                            // Only exactly 0 is rejected here; other unknown media values are
                            // caught by the cache lookup below.
                            if (student.mediaid == 0)
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "缺少媒体参数。"));
                                break;
                            }

                            // Rows.Find searches the cached table's primary key, so these three
                            // checks need keyed caches, and each existence check reads the cache
                            // again.
                            if (swq.Cache.GetSchool().Rows.Find(student.schoolid) == null)
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "校区编号不存在。"));
                                break;
                            }
                            if (swq.Cache.GetMedia().Rows.Find(student.mediaid) == null)
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "媒体编号不存在。"));
                                break;
                            }
                            if (swq.Cache.GetStuRole().Rows.Find(student.studenttype) == null)
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1003, "学员身份编号不存在。"));
                                break;
                            }

                            //处理特别值
                            string pystr = swq.Tools.GetPYString(student.studentname);
                            // Safe to index without a null check, because schoolid and mediaid
                            // were confirmed to exist just above.
                            string school = swq.Cache.GetSchool().Rows.Find(student.schoolid)["SchoolName"].ToString();
                            string media = swq.Cache.GetMedia().Rows.Find(student.mediaid)["MediaName"].ToString();
                            // The staff name always comes from user 1; if that user is missing
                            // from the cache, the indexer throws and the catch reports it.
                            string staffname = swq.Cache.GetUsers().Rows.Find(1)["TrueName"].ToString();

                            // Declared as a variable only so it can be passed by position in the
                            // argument list below.
                            int gid = 0;  //设置initgradeid 为 0
                            // Arguments are positional and must stay in the exact order
                            // InsertStudentTran declares. Every optional string is coalesced to ""
                            // so no null string reaches it; phone-like fields, idcard and signinid
                            // pass through swq.Tools.ToDBC. The birthday is computed by
                            // swq.Tools.GetBirthday from birthday and idcard, and regdate defaults
                            // to the current time as a string.
                            Student.InsertStudentTran(student.studentid, 
                                student.studentname ?? "",
                                pystr, 
                                student.byname ?? "", 
                                student.appellation ?? "", 
                                student.sex, 
                                student.studenttype,
                                swq.Tools.GetBirthday(student.birthday??"", student.idcard??""), 
                                student.schoolid, 
                                school, 
                                bobj == null?Convert.DBNull:bobj, 
                                student.password??"", 
                                gid, 
                                student.regdate ?? cDateTime.Now.ToString(), 
                                swq.Tools.ToDBC(student.tel??""),
                                swq.Tools.ToDBC(student.phone ?? ""), 
                                swq.Tools.ToDBC(student.tel1 ?? ""), 
                                swq.Tools.ToDBC(student.tel2 ?? ""), 
                                swq.Tools.ToDBC(student.tel3 ?? ""), 
                                swq.Tools.ToDBC(student.qq ?? ""), 
                                swq.Tools.ToDBC(student.email ?? ""),
                                student.homeaddress ?? "", 
                                student.postcode ?? "", 
                                student.oldschool ?? "", 
                                student.oldgrade ?? "", 
                                student.oldclass ?? "", 
                                student.company ?? "", 
                                student.headship ?? "", 
                                student.diploma ?? "", 
                                Convert.DBNull, //param_userid 
                                1, 
                                student.fathername ?? "", 
                                student.fathermobiletel ?? "", 
                                student.fatherunit ?? "", 
                                student.fatherheadship ?? "",
                                student.mothername ?? "", 
                                student.mothermobiletel ?? "", 
                                student.motherunit ?? "", 
                                student.motherheadship ?? "",
                                swq.Tools.ToDBC(student.idcard??""), 
                                student.custom1 ?? "", 
                                student.custom2 ?? "", 
                                student.custom3 ?? "", 
                                student.custom4 ?? "", 
                                student.custom5 ?? "", 
                                swq.Tools.ToDBC(student.signinid??""), 
                                Convert.DBNull,  //param_pkiupdate
                                Convert.DBNull,  //param_mmupdate
                                student.mediaid,
                                media, 
                                student.remark ?? "", 
                                Convert.DBNull,  //param_amount 
                                0,
                                "", //param_emoneypassword 
                                1, 
                                staffname, 
                                student.country ?? "", 
                                student.nation ?? "", 
                                student.province ?? "", 
                                student.city ?? "",
                                student.area ?? "",
                                student.street ?? "",
                                student.consignee ?? "",
                                student.consigneephone ?? "",
                                "",  //param_classes
                                student.height,
                                student.weight,
                                student.lockstate,
                                0,
                                0);

                            // Echoes the final studentid, so a caller that sent 0 learns the
                            // generated number.
                            var reg = new Reg();
                            reg.studentid = student.studentid;
                            reg.errcode = 0;
                            reg.errmsg = "ok";

                            context.Response.Write(JsonTools.GetJson(reg));

                        }
                        catch (Exception ex)
                        {
                            // On any exception, including the default-role lookup or the insert
                            // itself, the reply carries studentid 0 and errcode -1.
                            var reg = new Reg();
                            reg.studentid = 0;
                            reg.errcode = -1;
                            reg.errmsg = ex.Message;

                            context.Response.Write(JsonTools.GetJson(reg));
                        }
                    }
                    break;
                case "bind":    //登录验证
                    // A missing id defaults to "0", which selects the name-and-phone path below.
                    string _id7 = context.Request.QueryString["id"] ?? "0";  //学号

                    // int.Parse throws on a non-numeric id, and this case has no try/catch around
                    // it.
                    int sid = int.Parse(_id7);
                    DataTable st7 = null;
                    // A positive id means login by student number and pwd; otherwise the student
                    // is matched by name and mobile phone.
                    if (sid > 0)
                    {
                        string _pwd = context.Request.QueryString["pwd"] ?? "";                    
                        if (_pwd == "")
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1003, "学号或密码不能为空。"));
                            // Response.End stops the request, so GetStudent is never called with
                            // an empty password and st7 is never left null.
                            context.Response.End();
                        }
                        st7 = Student.GetStudent(sid, _pwd);
                    }
                    else
                    {
                        string _name = context.Request.QueryString["name"] ?? "";                    //姓名
                        // The phone value acts as the password for the name-based match.
                        string _phone = context.Request.QueryString["phone"] ?? "";                  //手机号作为密码
                        if (_name == "" || _phone == "")
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1003, "姓名或手机号不能为空。"));
                            context.Response.End();
                        }
                        // A name with several matching students still answers with only the first
                        // row.
                        st7 = Student.GetStudent(_name, _phone);
                    }
                    
                    // Reached only after one of the two lookups ran, since each empty-input path
                    // ends the request first.
                    if (st7.Rows.Count > 0)
                    {
                        var sl = new StudentLogin();
                        sl.errcode = 0;
                        sl.errmsg = "ok";
                        sl.studentid = (int)st7.Rows[0]["StudentID"];
                        sl.sex = (int)st7.Rows[0]["Sex"];
                        sl.studentname = (string)st7.Rows[0]["StudentName"];
                        // The same photo-URL rule as in getstudent, so face is null when no photo
                        // is stored.
                        if (st7.Rows[0]["Photo"] is byte[])  //判断是否有照片内容
                            sl.face = swq.URLAuthority + swq.SystemVirtualPath + "GetStudentPhoto.aspx?studentid=" + sl.studentid + "&sin=" + swq.Tools.Md5(swq.myappid);
                        context.Response.Write(JsonTools.GetJson(sl));
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                        context.Response.End();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request rather than
        /// pooling one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
