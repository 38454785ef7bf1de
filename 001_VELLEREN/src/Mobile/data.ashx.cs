/*
 * Mobile JSON endpoint that picks its work from the action query value: GET actions read classes,
 * lesson times and attendance through database helpers and copy each DataRow into the nested
 * result classes, while the only POST action stores an uploaded photo. Every request first runs
 * the basePage login check, which ends the response before any action runs when the user is not
 * logged in. Each branch builds a JsonTools.ResponseInfo-derived object with errcode 0 and errmsg
 * "ok" and writes it through JsonTools.GetJson. Failures caught during delete and upload are
 * returned as JSON with a nonzero errcode, not as HTTP status codes.
 */
using System;
using System.Data;
using System.Web;
using VELLEREN.Kernel;
using static VELLEREN.swq;
using VELLEREN.api;
using static VELLEREN.db;
using System.Collections.Generic;

namespace VELLEREN.Mobile
{
    /// <summary>
    /// data 的摘要说明
    /// </summary>
    public class data : basePage
    {
        /// <summary>
        /// The base call must come first: its Response.End on a missing login stops the request
        /// before any action reads or writes data.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            //保存当前环境信息
            base.ProcessRequest(context);
            // 指定返回的内容类型为 text/plain
            context.Response.ContentType = "text/plain";

            //获取客户端传过来的访问令牌
            string access_token = context.Request.QueryString["access_token"];

            // The switches below match action case-sensitively against lowercase literals; a
            // missing action is null and matches no case label.
            string action = context.Request.QueryString["action"];

            //请求的方式
            string requestType = context.Request.RequestType.ToLower();

            #region GET操作
            // GET and POST use separate switches. The GET switch has no default, so an unknown or
            // missing GET action writes an empty body, and any other HTTP method gets no output at
            // all.
            if (context.Request.HttpMethod == "GET")
            {
                switch (action)
                {
                    case "getclasslist":
                        #region 取某个班级的明细列表
                        // A missing state becomes "4" and is converted with GetInt before it
                        // reaches GetClass as the state filter.
                        string xm_state = context.Request.QueryString["state"] ?? "4";
                        string xm_teacherid = context.Request.QueryString["teacherid"] ?? "0";
                        string xm_courseid = context.Request.QueryString["courseid"] ?? "0";
                        string xm_regstate = context.Request.QueryString["regstate"] ?? "0";
                        string xm_schoolid = context.Request.QueryString["schoolid"] ?? "0";
                        string xm_opendisplay = context.Request.QueryString["opendisplay"] ?? "1";

                        // record carries paging into GetClass and is read again afterwards for the
                        // pager links and counts.
                        VirtualRecord record = new VirtualRecord();
                        record.PageSize = 10;
                        // The query page is 1-based and CurrentPageIndex is 0-based: page=3 gives
                        // index 2, and a missing page gives 0. A non-numeric page makes int.Parse
                        // throw FormatException, which nothing in this handler catches.
                        record.CurrentPageIndex = int.Parse(context.Request.QueryString["page"] ?? "1") - 1;
                        record.AllShow = false;
                        // These filters come from their own query keys (TeacherID, ClassID,
                        // ClassName, CourseTypeID, CourseID, ClassType, StartDate, EndDate) plus
                        // the state above. A missing ClassType is replaced by "-1" before GetInt
                        // converts it, and the dates are passed through as raw strings.
                        DataTable dt = VELLEREN.db.Class.GetClass(record,
                            0,
                            swq.Tools.GetInt(context.Request.QueryString["TeacherID"]),
                            swq.Tools.GetInt(context.Request.QueryString["ClassID"]),
                            context.Request.QueryString["ClassName"],
                            swq.Tools.GetInt(context.Request.QueryString["CourseTypeID"]),
                            swq.Tools.GetInt(context.Request.QueryString["CourseID"]),
                            swq.Tools.GetInt(context.Request.QueryString["ClassType"] ?? "-1"),
                            context.Request.QueryString["StartDate"],
                            context.Request.QueryString["EndDate"],
                            swq.Tools.GetInt(xm_state), 0);

                        ClassList classList = new ClassList();
                        classList.errcode = 0;
                        classList.errmsg = "ok";
                        // Pager links and pagecount are read from record only after GetClass has
                        // run with it.
                        classList.prevurl = Pager.getPrevPage(record);
                        classList.nexturl = Pager.getNextPage(record);
                        classList.pagecount = record.PageCount;

                        classList.currentpageindex = record.CurrentPageIndex;
                        // The value sent back is the fixed 10 set on record above.
                        classList.pagesize = record.PageSize;//设置每页显示数量，不要超过50条

                        List<ClassInfo> classinfoList = new List<ClassInfo>();
                        // Direct casts such as (int) and (decimal) need a non-null value of
                        // exactly that type in the column; DBNull or any other type throws
                        // InvalidCastException. Only HeadTeacherID, HeadTeacherName and EndDate
                        // pass through ISNull with a fallback.
                        foreach (DataRow dr in dt.Rows)
                        {
                            ClassInfo classinfo = new ClassInfo();
                            classinfo.classid = (int)dr["ClassID"];
                            classinfo.classname = dr["ClassName"].ToString();
                            classinfo.classtype = (int)dr["ClassType"];
                            classinfo.lessons = (decimal)dr["Lessons"];
                            classinfo.progress = (decimal)dr["CourseProgress"];
                            classinfo.arrangelessons = (decimal)dr["ArrangeLessons"];
                            classinfo.timerule = dr["TimeRule"].ToString();
                            classinfo.schoolid = (int)dr["SchoolID"];
                            classinfo.schoolname = dr["SchoolName"].ToString();
                            classinfo.teacherid = (int)dr["TeacherID"];
                            classinfo.teachername = dr["TeacherName"].ToString();
                            // ISNull is given "0" here so that Convert.ToInt32 always has a number
                            // to convert; a class without a head teacher row value comes out as
                            // headteacherid 0.
                            classinfo.headteacherid = Convert.ToInt32(swq.Tools.ISNull(dr["HeadTeacherID"], "0"));
                            classinfo.headteachername = swq.Tools.ISNull(dr["HeadTeacherName"], "").ToString();
                            classinfo.classroomid = (int)dr["ClassroomID"];
                            classinfo.classroomname = dr["ClassroomName"].ToString();
                            // DataRow ToString is used for the dates, so if the column holds a
                            // DateTime its text follows the server's current culture.
                            classinfo.startdate = dr["StartDate"].ToString();
                            classinfo.enddate = swq.Tools.ISNull(dr["EndDate"], "").ToString();
                            classinfoList.Add(classinfo);
                        }
                        // courseid, coursename and stucount are not assigned above, so they keep
                        // their default 0 or null.
                        classList.classlist = classinfoList;

                        context.Response.Write(JsonTools.GetJson(classList));
                        // Response.End stops the request here, so the break below is not reached
                        // in practice.
                        context.Response.End();
                        #endregion
                        break;
                    case "getlessontimelist":
                        #region 取某个班级的课时列表
                        // A missing classid is turned into an empty string first, and the same
                        // GetInt conversion as the other numeric query values then decides the id.
                        string xm_classid = context.Request.QueryString["classid"] ?? "";
                        DataTable dtlessontime = VELLEREN.db.LessonTime.GetLessonTimes(swq.Tools.GetInt(xm_classid));

                        LessonTimeList lessontimeList = new LessonTimeList();
                        lessontimeList.errcode = 0;
                        lessontimeList.errmsg = "ok";

                        List<LessonTimeInfo> lessontimeinfoList = new List<LessonTimeInfo>();
                        // Unlike getclasslist there are no paging fields, so every row
                        // GetLessonTimes returns is sent in one response.
                        foreach (DataRow dr in dtlessontime.Rows)
                        {
                            LessonTimeInfo lessontimeinfo = new LessonTimeInfo();
                            lessontimeinfo.lessontimeid = (int)dr["LessonTimeID"];
                            lessontimeinfo.subject = dr["Subject"].ToString();
                            lessontimeinfo.classid = (int)dr["ClassID"];
                            lessontimeinfo.classname = dr["ClassName"].ToString();
                            lessontimeinfo.lessons = (decimal)dr["Lessons"];
                            lessontimeinfo.factcount = (int)dr["FactCount"];
                            lessontimeinfo.lessontype = (int)dr["LessonType"];
                            lessontimeinfo.teacherid = (int)dr["TeacherID"];
                            lessontimeinfo.teachername = (string)dr["TeacherName"];
                            // AssistantID goes through Data.GetInt32 with 0 as its fallback, while
                            // TeacherName, ClassroomName and Remark are cast with (string) and
                            // throw on DBNull.
                            lessontimeinfo.assistantid = swq.Data.GetInt32(dr["AssistantID"], 0);
                            lessontimeinfo.assistantname = dr["AssistantName"].ToString();
                            lessontimeinfo.startdate = dr["StartDate"].ToString();
                            lessontimeinfo.enddate = dr["EndDate"].ToString();
                            lessontimeinfo.classroomid = (int)dr["ClassroomID"];
                            lessontimeinfo.classroomname = (string)dr["ClassroomName"];
                            lessontimeinfo.videourl = dr["VideoUrl"].ToString();
                            lessontimeinfo.remark = (string)dr["Remark"];
                            lessontimeinfo.lestateid = (int)dr["LeStateID"];
                            lessontimeinfoList.Add(lessontimeinfo);
                        }
                        lessontimeList.lessontimelist = lessontimeinfoList;
                        context.Response.Write(JsonTools.GetJson(lessontimeList));
                        context.Response.End();
                        #endregion
                        break;
                    case "getlessontime":
                        #region 取某个课时的明细
                        string xm_lessontimeid = context.Request.QueryString["lessontimeid"] ?? "";
                        // This action returns the same LessonTimeList shape as getlessontimelist,
                        // so a single lesson time arrives as a one-item list, or as an empty list
                        // when no row matches.
                        DataTable lessontimedr = VELLEREN.db.LessonTime.GetLessonTime(swq.Tools.GetInt(xm_lessontimeid));

                        LessonTimeList lessontimeList1 = new LessonTimeList();
                        lessontimeList1.errcode = 0;
                        lessontimeList1.errmsg = "ok";

                        List<LessonTimeInfo> lessontimeinfoList1 = new List<LessonTimeInfo>();
                        // This mapping differs from the list above: classroomname and lestateid
                        // are not read here, so they stay null and 0.
                        foreach (DataRow dr in lessontimedr.Rows)
                        {
                            LessonTimeInfo lessontimeinfo = new LessonTimeInfo();
                            lessontimeinfo.lessontimeid = (int)dr["LessonTimeID"];
                            lessontimeinfo.subject = dr["Subject"].ToString();
                            lessontimeinfo.classid = (int)dr["ClassID"];
                            lessontimeinfo.classname = dr["ClassName"].ToString();
                            lessontimeinfo.lessons = (decimal)dr["Lessons"];
                            lessontimeinfo.factcount = (int)dr["FactCount"];
                            lessontimeinfo.lessontype = (int)dr["LessonType"];
                            lessontimeinfo.teacherid = (int)dr["TeacherID"];
                            lessontimeinfo.teachername = (string)dr["TeacherName"];
                            lessontimeinfo.assistantid = swq.Data.GetInt32(dr["AssistantID"], 0);
                            lessontimeinfo.assistantname = dr["AssistantName"].ToString();
                            lessontimeinfo.startdate = dr["StartDate"].ToString();
                            lessontimeinfo.enddate = dr["EndDate"].ToString();
                            lessontimeinfo.classroomid = (int)dr["ClassroomID"];
                            lessontimeinfo.videourl = dr["VideoUrl"].ToString();
                            lessontimeinfo.remark = (string)dr["Remark"];
                            lessontimeinfoList1.Add(lessontimeinfo);
                        }
                        lessontimeList1.lessontimelist = lessontimeinfoList1;
                        context.Response.Write(JsonTools.GetJson(lessontimeList1));
                        context.Response.End();
                        #endregion
                        break;
                    case "getattend":
                        #region 取某个考勤的明细
                        string xm_attendid = context.Request.QueryString["attendid"] ?? "";
                        // GetAttend is keyed by an attendance id, while getattendlist below is
                        // keyed by a lesson time id; both then fill AttendList with the same
                        // mapping for each row.
                        DataTable attenddr = JsonData.GetAttend(swq.Tools.GetInt(xm_attendid));

                        AttendList attendList = new AttendList();
                        attendList.errcode = 0;
                        attendList.errmsg = "ok";

                        List<AttendInfo> attendInfoList = new List<AttendInfo>();
                        foreach (DataRow dr in attenddr.Rows)
                        {
                            AttendInfo attendInfo = new AttendInfo();
                            attendInfo.studentid = (int)dr["StudentID"];
                            attendInfo.studentname = (string)dr["StudentName"];
                            attendInfo.attendid = (int)dr["AttendID"];
                            attendInfo.atstateid = (int)dr["AtStateID"];
                            attendInfo.lessontimeid = (int)dr["LessonTimeID"];
                            attendInfo.signon = dr["SignOn"].ToString();
                            attendInfo.signout = dr["SignOut"].ToString();
                            attendInfo.lessons = (decimal)dr["Lessons"];
                            attendInfo.remark = (string)dr["Remark"];
                            // Price is read through the GetDecimal extension rather than a direct
                            // cast, unlike lessons just above it.
                            attendInfo.price = dr["Price"].GetDecimal();
                            attendInfoList.Add(attendInfo);
                        }
                        attendList.attendlist = attendInfoList;
                        context.Response.Write(JsonTools.GetJson(attendList));
                        context.Response.End();
                        #endregion
                        break;
                    case "getattendlist":
                        #region 取某个课时的考勤列表
                        string xm_lessontimeid1 = context.Request.QueryString["lessontimeid"] ?? "";
                        // The lesson time id comes from the lessontimeid key, the same key that
                        // getlessontime and getattendbook use.
                        DataTable attendlistdr = JsonData.GetAttendList(swq.Tools.GetInt(xm_lessontimeid1));

                        AttendList attendlistList = new AttendList();
                        attendlistList.errcode = 0;
                        attendlistList.errmsg = "ok";

                        List<AttendInfo> attendlistInfoList = new List<AttendInfo>();
                        foreach (DataRow dr in attendlistdr.Rows)
                        {
                            AttendInfo attendlistInfo = new AttendInfo();
                            attendlistInfo.studentid = (int)dr["StudentID"];
                            attendlistInfo.studentname = (string)dr["StudentName"];
                            attendlistInfo.attendid = (int)dr["AttendID"];
                            attendlistInfo.atstateid = (int)dr["AtStateID"];
                            attendlistInfo.lessontimeid = (int)dr["LessonTimeID"];
                            attendlistInfo.signon = dr["SignOn"].ToString();
                            attendlistInfo.signout = dr["SignOut"].ToString();
                            attendlistInfo.lessons = (decimal)dr["Lessons"];
                            attendlistInfo.remark = (string)dr["Remark"];
                            attendlistInfo.price = dr["Price"].GetDecimal();
                            attendlistInfoList.Add(attendlistInfo);
                        }
                        attendlistList.attendlist = attendlistInfoList;
                        context.Response.Write(JsonTools.GetJson(attendlistList));
                        context.Response.End();
                        #endregion
                        break;
                    case "delattend":
                        #region 清除某个的考勤
                        string xm_attendid1 = context.Request.QueryString["attendid"] ?? "";
                        // The result starts as success and is overwritten only if DeleteAttendTran
                        // throws.
                        JsonTools.ResponseInfo delattend = new JsonTools.ResponseInfo();
                        delattend.errcode = 0;
                        delattend.errmsg = "ok";
                        try
                        {
                            AttendManager.DeleteAttendTran(swq.Tools.GetInt(xm_attendid1));
                        }
                        catch (Exception ex)
                        {
                            // A failed delete is reported as errcode -1008 with the exception
                            // message, and the response is still written and ended normally.
                            delattend.errcode = -1008;
                            delattend.errmsg = ex.Message;
                        }
                        context.Response.Write(JsonTools.GetJson(delattend));
                        context.Response.End();
                        #endregion
                        break;
                    case "getattendbook":
                        #region 取某个课时的点名册
                        string xm_lessontimeid2 = context.Request.QueryString["lessontimeid"] ?? "";
                        // The roll book carries only student id and name; the other AttendInfo
                        // fields stay at their defaults, for example attendid 0 and lessons 0.
                        DataTable attendbookdr = JsonData.GetAttendBook(swq.Tools.GetInt(xm_lessontimeid2));

                        AttendList attendbookList = new AttendList();
                        attendbookList.errcode = 0;
                        attendbookList.errmsg = "ok";

                        List<AttendInfo> attendbookInfoList = new List<AttendInfo>();
                        foreach (DataRow dr in attendbookdr.Rows)
                        {
                            AttendInfo attendbookInfo = new AttendInfo();
                            attendbookInfo.studentid = (int)dr["StudentID"];
                            attendbookInfo.studentname = (string)dr["StudentName"];
                            attendbookInfoList.Add(attendbookInfo);
                        }
                        attendbookList.attendlist = attendbookInfoList;
                        context.Response.Write(JsonTools.GetJson(attendbookList));
                        context.Response.End();
                        #endregion
                        break;
                }
                
            }
            #endregion
            #region POST操作
            if (context.Request.HttpMethod == "POST")
            {
                // The whole body is read as ContentLength bytes and decoded as UTF-8 before the
                // action switch, so every POST action receives the same JSON text.
                byte[] binary_data = context.Request.BinaryRead(context.Request.ContentLength);
                string post_data = System.Text.Encoding.UTF8.GetString(binary_data);
                switch (action)
                {
                    //上传照片
                    case "uploadphoto":
                        // GetResponseValue fills a new PostPhoto from the JSON body. If base64 is
                        // null, Contains throws and control goes to the catch below.
                        PostPhoto postphpto = (PostPhoto)JsonTools.GetResponseValue(post_data, new PostPhoto());
                        try
                        {
                            string base64 = postphpto.base64;

                            // base64 is expected in data URL form, with a header before the first
                            // comma: "data:image/png;base64,AAAA" keeps "AAAA". Text with no comma
                            // is rejected as 参数不正确.
                            if (base64.Contains(","))
                            {
                                string base64_ = base64.Substring(base64.IndexOf(',') + 1);
                                // An empty payload after the comma writes nothing at all, because
                                // this if has no else.
                                if (base64_.Length > 0)
                                {
                                    // The file name is the Md5 of the payload's GetHashCode text,
                                    // so within one process the same payload always maps to the
                                    // same .jpg name.
                                    string filename = swq.Tools.Md5(base64_.GetHashCode().ToString());
                                    string pathandname = "/weixin/downmedia/" + filename + ".jpg";
                                    // Text that is not valid base64 throws FormatException here;
                                    // the catch logs it and returns it as error JSON.
                                    byte[] img = Convert.FromBase64String(base64_);
                                    System.Drawing.Image image = IO.ByteToImage(img);

                                    // pathandname is site-relative under /weixin/downmedia/.
                                    // SystemPhysicalPath turns it into the disk path passed to
                                    // SaveImage, and the response returns the relative form.
                                    string path = swq.SystemPhysicalPath + pathandname;
                                    string logo = swq.SystemPhysicalPath + swq.LoginLogo;
                                    // SaveImage receives the decoded image, the disk path, 1100
                                    // and 1100, and swq.SchoolName.
                                    ImageUpload.SaveImage(image, path, 1100, 1100, swq.SchoolName, null);

                                    ResUploadPhoto photoRes = new ResUploadPhoto();
                                    photoRes.pathandname = pathandname;
                                    photoRes.filename = filename + ".jpg";
                                    photoRes.errcode = 0;
                                    photoRes.errmsg = "ok";
                                    context.Response.Write(JsonTools.GetJson(photoRes));
                                }

                            }
                            else
                            {
                                context.Response.Write(JsonTools.GetErrorJson(-1, "参数不正确。"));
                            }

                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged through SetLog before their message is sent to
                            // the client as errcode -1.
                            swq.Web.SetLog(ex);
                            context.Response.Write(JsonTools.GetErrorJson(-1, ex.Message));
                        }
                        // Unlike the GET branches, the POST responses are not ended explicitly.
                        break;
                    #region 无对应参数提示
                    // Reached for any POST action other than uploadphoto, including a missing
                    // action.
                    default:
                        context.Response.Write(JsonTools.GetErrorJson(-1, "无参数。"));
                        break;
                    #endregion

                }
            }
            #endregion
        }
        #region classinfo
        /// <summary>
        /// A class row sent by getclasslist; lessons, progress and arrangelessons are decimals
        /// copied from the Lessons, CourseProgress and ArrangeLessons columns.
        /// </summary>
        public class ClassInfo
        {
            public int classid { get; set; }//1001,
            public string classname { get; set; }//"历史课程001班",
            public int courseid { get; set; }//"123",
            public string coursename { get; set; }
            public int classtype { get; set; }//100个性化，200小班制
            public int teacherid { get; set; }//授课教师编号
            public string teachername { get; set; }//授课教师姓名
            public int headteacherid { get; set; }//班主任编号（类似队长)
            public string headteachername { get; set; }//班主任姓名
            public int classroomid { get; set; }//123
            public string classroomname { get; set; }
            public decimal lessons { get; set; }
            public decimal progress { get; set; }
            public decimal arrangelessons { get; set; }
            public string timerule { get; set; }//周一,12:00-13:00,周二,12:00-13:00",
            public int schoolid { get; set; }
            public string schoolname { get; set; }
            public int stucount { get; set; }//在读学生数量
            public string startdate { get; set; }
            public string enddate { get; set; }
        }
        #endregion
        #region classlist
        /// <summary>
        /// Paged wrapper: errcode and errmsg come from ResponseInfo, currentpageindex is the
        /// 0-based index taken from record, and prevurl and nexturl are built by Pager.
        /// </summary>
        public class ClassList : JsonTools.ResponseInfo
        {
            public List<ClassInfo> classlist { get; set; }
            public string prevurl { get; set; }
            public string nexturl { get; set; }
            public int currentpageindex { get; set; }
            public int pagecount { get; set; }
            public int pagesize { get; set; }
        }
        #endregion
        #region lessontimeinfo
        /// <summary>
        /// Shared by getlessontimelist and getlessontime, which fill different subsets of these
        /// fields; the a_ group holds attendance results next to the lesson time.
        /// </summary>
        public class LessonTimeInfo
        {
            public int lessontimeid { get; set; }//课时编号
            public int classid { get; set; }//班级编号
            public string classname { get; set; }//班级名称
            public string subject { get; set; }//课时名称
            public int lessontype { get; set; }//类型
            public int teacherid { get; set; }//教师ID       
            public string teachername { get; set; }//授课教师姓名
            public int assistantid { get; set; }//助教ID       
            public string assistantname { get; set; }//助教姓名
            public int classroomid { get; set; }//1234
            public string classroomname { get; set; }
            public decimal lessons { get; set; }//课时数
            public int factcount { get; set; }//实际开课数
            public string startdate { get; set; }
            public string enddate { get; set; }
            public string videourl { get; set; }//视频地址
            public string remark { get; set; }
            public int lestateid { get; set; }//'状态ID

            /*对应考勤结果*/
            public int a_atstateid { get; set; }//考勤状态
            public decimal a_lessons { get; set; }//课时数量
            public string a_signon { get; set; }//签到时间
            public string a_signout { get; set; }//签退时间
            public decimal a_price { get; set; }//课酬
            public string a_remark { get; set; }//备注
        }
        #endregion
        #region lessontimelist
        /// <summary>
        /// A single lesson time is also wrapped in this list type rather than sent on its own.
        /// </summary>
        public class LessonTimeList : JsonTools.ResponseInfo
        {
            public List<LessonTimeInfo> lessontimelist { get; set; }
        }
        #endregion
        #region attendinfo
        /// <summary>
        /// One attendance row for getattend and getattendlist; getattendbook fills only studentid
        /// and studentname.
        /// </summary>
        public class AttendInfo
        {
            public int attendid { get; set; }
            public int atstateid { get; set; }//考勤状态
            public int studentid { get; set; }
            public string studentname { get; set; }
            public decimal lessons { get; set; }//课时数量
            public int lessontimeid { get; set; }//课时编号
            public int stuclassid { get; set; }//学员班级ID
            public string signon { get; set; }//签到时间
            public string signout { get; set; }//签退时间
            public string remark { get; set; }//备注
            public decimal price { get; set; }//课酬
        }
        #endregion
        #region attendlist
        /// <summary>
        /// Wrapper used by all three attendance actions, whatever subset of AttendInfo fields each
        /// one fills.
        /// </summary>
        public class AttendList : JsonTools.ResponseInfo
        {
            public List<AttendInfo> attendlist { get; set; }
        }
        #endregion
        #region userinfo
        /// <summary>
        /// Inside data, this nested UserInfo is a different type from the swq.UserInfo held in
        /// basePage.userInfo.
        /// </summary>
        public class UserInfo : JsonTools.ResponseInfo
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
            public int state { get; set; }
        }
        #endregion
        #region userlist
        /// <summary>
        /// Carries the ResponseInfo error fields next to the list, like the other list wrappers
        /// here.
        /// </summary>
        public class UserList : JsonTools.ResponseInfo
        {
            public List<UserInfo> userlist { get; set; }
        }
        #endregion
        #region SchoolInfo
        /// <summary>
        /// A per-school record; SchoolList below wraps a list of them with the ResponseInfo error
        /// fields.
        /// </summary>
        public class SchoolInfo
        {
            public int schoolid { get; set; }
            public string schoolname { get; set; }
            public string phone { get; set; }
            public string address { get; set; }
            public string hardwarepwd { get; set; }
            public int state { get; set; }

        }
        #endregion
        #region SchoolList
        public class SchoolList : JsonTools.ResponseInfo
        {
            public List<SchoolInfo> schoollist { get; set; }
        }
        #endregion
        #region ClassroomInfo
        /// <summary>
        /// A per-classroom record tied to a school through schoolid; ClassroomList wraps a list of
        /// them.
        /// </summary>
        public class ClassroomInfo
        {
            public int classroomid { get; set; }
            public string classroomname { get; set; }
            public int state { get; set; }
            public int seating { get; set; }
            public int schoolid { get; set; }
        }
        #endregion
        #region ClassroomList
        public class ClassroomList : JsonTools.ResponseInfo
        {
            public List<ClassroomInfo> classroomlist { get; set; }
        }
        #endregion
        #region CourseInfo
        /// <summary>
        /// A per-course record with its unit and unitprice; CourseList wraps a list of them.
        /// </summary>
        public class CourseInfo
        {
            public int courseid { get; set; }
            public string coursename { get; set; }
            public int coursetypeid { get; set; }
            public int unitid { get; set; }
            public string unitname { get; set; }
            public decimal unitprice { get; set; }
            public int orders { get; set; }
            public int state { get; set; }

        }
        #endregion
        #region CourseList
        public class CourseList : JsonTools.ResponseInfo
        {
            public List<CourseInfo> courselist { get; set; }
        }
        #endregion
        #region SelectList
        /// <summary>
        /// Basic bundles one SelectList per lookup category, so a single response can carry User,
        /// School, Course and the other option sets together.
        /// </summary>
        public class Basic : JsonTools.ResponseInfo
        {
            public SelectList User { get; set; }
            public SelectList School { get; set; }
            public SelectList Course { get; set; }
            public SelectList Media { get; set; }
            public SelectList CourseType { get; set; }
            public SelectList Classroom { get; set; }
            public SelectList CoursePrice { get; set; }
            public SelectList PeriodTime { get; set; }
            public SelectList PayMethod { get; set; }
        }
        #endregion
        #region ListItem
        /// <summary>
        /// Both title and value are strings, so numeric ids travel as text.
        /// </summary>
        public class ListItem
        {
            public string title { get; set; }
            public string value { get; set; }
        }
        #endregion
        #region SelectList
        /// <summary>
        /// SelectList is itself a ResponseInfo, so each list inside Basic also carries its own
        /// errcode and errmsg.
        /// </summary>
        public class SelectList : JsonTools.ResponseInfo
        {
            public string title { get; set; }
            public List<ListItem> items { get; set; }
        }
        #endregion
        #region PostAttend
        /// <summary>
        /// Body shape that pairs attendid with the atstateid, lessons and remark values carried for
        /// that attendance record.
        /// </summary>
        public class PostAttend
        {
            public int attendid { get; set; }
            public int atstateid { get; set; }
            public decimal lessons { get; set; }
            public string remark { get; set; }
        }
        #endregion
        #region 结果集
        #region UploadPhoto
        /// <summary>
        /// 图片上传返回结果
        /// </summary>
        public class ResUploadPhoto : JsonTools.ResponseInfo
        {
            /// <summary>
            /// A site-relative path such as /weixin/downmedia/&lt;md5&gt;.jpg, built in
            /// uploadphoto.
            /// </summary>
            public string pathandname { get; set; }//上传后存放的地址和文件名
            public string filename { get; set; }//文件名
        }
        #endregion
        #endregion
        #region 参数集
        /// <summary>
        /// 图片上传提交参数
        /// </summary>
        public class PostPhoto
        {
            /// <summary>
            /// Data URL text; only the part after the first comma is decoded.
            /// </summary>
            public string base64 { get; set; }//字符串数据
        }
        #endregion
    }
}
