/*
 * Serves read-only reference data as JSON over HTTP. A caller passes access_token and action in
 * the query string, and the token is checked through JsonTools.VAccessToken. The action then picks
 * one branch, which loads a DataTable, copies each row into one of the nested reply classes and
 * writes the serialised object. Every branch ends with Response.End, so exactly one JSON body is
 * written per request. The reply classes inherit errcode and errmsg from JsonTools.ResponseInfo,
 * so success and error replies share those two fields, and an empty table gives errcode -1 with
 * 数据不存在 instead of an empty list.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace VELLEREN.api
{
    /// <summary>
    /// 基础数据
    /// </summary>
    public class _basic : IHttpHandler
    {
        /// <summary>
        /// Every input is read from the query string, so a POST body is never consulted for token,
        /// action or filters.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {            
            string access_token = context.Request.QueryString["access_token"];
            string action = context.Request.QueryString["action"];
            string reqinfo = context.Request.RequestType.ToLower();
            //验证AccessToken
            JsonTools.ResponseInfo rinfo = JsonTools.VAccessToken(access_token);
            // A non-zero errcode from the token check is written back unchanged, and Response.End
            // aborts the rest of the request, so no action runs without a token that passes
            // VAccessToken.
            if (rinfo.errcode != 0)
            {
                context.Response.Write(JsonTools.GetJson(rinfo));
                context.Response.End();
            }                                    

            // Actions match as exact, case-sensitive strings. A missing or unknown action matches
            // no case, so the request ends with an empty body.
            switch (action)
            {
                case "getuser"://获取用户信息
                    {
                        string id = context.Request.QueryString["id"] ?? "";
                        // A missing id becomes the empty string before conversion through
                        // swq.Tools.GetInt. Only the first returned row is used, and no rows give
                        // the -1 error reply.
                        System.Data.DataTable dt = db.Users.GetUser(swq.Tools.GetInt(id));
                        if (dt.Rows.Count > 0)
                        {
                            System.Data.DataRow dr = dt.Rows[0];                            
                            UserInfo uinfo = new UserInfo();
                            uinfo.errcode = 0;
                            uinfo.errmsg = "ok";
                            uinfo.userid = (int)dr["UserID"];
                            uinfo.truename = dr["TrueName"].ToString();
                            // face is set only when the Photo column holds a byte array, so a user
                            // without a stored photo gets null. The link points at
                            // GetUserPhoto.aspx with the user id and an MD5 of swq.myappid as sin;
                            // userid 12 gives a URL ending in GetUserPhoto.aspx?userid=12&sin=
                            // followed by that hash.
                            if (dr["Photo"] is byte[])
                                uinfo.face = swq.URLAuthority + swq.SystemVirtualPath + "GetUserPhoto.aspx?userid=" + uinfo.userid + "&sin=" + swq.Tools.Md5(swq.myappid);
                            // Direct (int) casts need the column to hold a non-null Int32. A
                            // DBNull or another numeric type throws InvalidCastException, which
                            // nothing here catches.
                            uinfo.sex = (int)dr["Sex"];
                            uinfo.course = dr["Course"].ToString();
                            uinfo.phone = dr["Phone"].ToString();
                            uinfo.resume = dr["Resume"].ToString();                            
                            uinfo.birthday = dr["Birthday"].ToString();
                            uinfo.diploma = dr["Diploma"].ToString();
                            uinfo.finishschool = dr["FinishSchool"].ToString();
                            uinfo.headship = dr["HeadShip"].ToString();
                            // IDCard and SignInID are read through dt.Rows[0], which is the same
                            // row as dr.
                            uinfo.idcard = dt.Rows[0]["IDCard"].ToString();                            
                            uinfo.signInid = dt.Rows[0]["SignInID"].ToString();
                            uinfo.schoolid = (int)dr["SchoolID"];
                            // The LockState column is exposed as state, where the CourseInfo
                            // comment marks 0 as normal.
                            uinfo.state = (int)dr["LockState"];
                            context.Response.Write(JsonTools.GetJson(uinfo));
                            context.Response.End();
                        }
                        else
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                            context.Response.End();
                        }                        
                    }
                    break;
                case "getschoollist"://获取校区列表
                    {
                        string id = context.Request.QueryString["id"] ?? "";
                        // The school, classroom and course lists all come from swq.Cache rather
                        // than a filtered query. Every returned row is copied into the list in
                        // table order.
                        System.Data.DataTable dt = swq.Cache.GetSchool();
                        if (dt.Rows.Count > 0)
                        {
                            SchoolList info = new SchoolList();
                            info.errcode = 0;
                            info.errmsg = "ok";
                            List<SchoolInfo> list = new List<SchoolInfo>();
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                SchoolInfo sinfo = new SchoolInfo();
                                sinfo.schoolid =(int) dr["SchoolID"];
                                sinfo.schoolname = dr["SchoolName"].ToString();
                                // The Tel column is renamed to phone in the JSON.
                                sinfo.phone = dr["Tel"].ToString();                                
                                sinfo.address = dr["Address"].ToString();
                                sinfo.hardwarepwd = dr["HardwarePwd"].ToString();
                                sinfo.state = (int)dr["LockState"];
                                list.Add(sinfo);
                            }
                            info.schoollist = list;
                            context.Response.Write(JsonTools.GetJson(info));
                            context.Response.End();
                        }
                        else
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                            context.Response.End();
                        }                        
                    }
                    break;
                case "getclassroomlist"://获取教室列表
                    {
                        string id = context.Request.QueryString["id"] ?? "";
                        // Classroom rows keep their SchoolID, so a client can group them by the
                        // school list above.
                        System.Data.DataTable dt = swq.Cache.GetClassroom();
                        if (dt.Rows.Count > 0)
                        {
                            ClassroomList info = new ClassroomList();
                            info.errcode = 0;
                            info.errmsg = "ok";
                            List<ClassroomInfo> list = new List<ClassroomInfo>();
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                ClassroomInfo cinfo = new ClassroomInfo();
                                cinfo.classroomid = (int)dr["ClassroomID"];
                                cinfo.classroomname = dr["ClassroomName"].ToString();
                                cinfo.state = (int)dr["LockState"];
                                cinfo.seating = (int)dr["Seating"];
                                cinfo.schoolid = (int)dr["SchoolID"];
                                list.Add(cinfo);
                            }
                            info.classroomlist = list;
                            context.Response.Write(JsonTools.GetJson(info));
                            context.Response.End();
                        }
                        else
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                            context.Response.End();
                        }
                    }
                    break;
                case "getcourselist"://获取课程列表
                    {
                        string id = context.Request.QueryString["id"] ?? "";
                        // Course rows are copied in the order the table returns them. The orders
                        // field is carried along but not used to sort here.
                        System.Data.DataTable dt = swq.Cache.GetCourse();
                        if (dt.Rows.Count > 0)
                        {
                            CourseList info = new CourseList();
                            info.errcode = 0;
                            info.errmsg = "ok";
                            List<CourseInfo> list = new List<CourseInfo>();
                            foreach(System.Data.DataRow dr in dt.Rows)
                            {
                                CourseInfo cinfo = new CourseInfo();
                                cinfo.courseid = (int)dr["CourseID"];
                                cinfo.coursename =dr["CourseName"].ToString();
                                cinfo.coursetypeid =(int)dr["CourseTypeID"];
                                cinfo.unitid = (int)dr["UnitID"];
                                cinfo.unitname = dr["UnitName"].ToString();
                                // UnitPrice is unboxed as decimal, so the column must hold exactly
                                // that type.
                                cinfo.unitprice =(decimal)dr["UnitPrice"];
                                cinfo.orders =(int)dr["Orders"];
                                cinfo.state =(int)dr["LockState"];
                                list.Add(cinfo);
                            }
                            info.courselist = list;
                            context.Response.Write(JsonTools.GetJson(info));
                            context.Response.End();
                        }
                        else
                        {
                            // Builds the -1 / 数据不存在 reply by hand as a ResponseInfo and serialises
                            // it with GetJson.
                            JsonTools.ResponseInfo info = new JsonTools.ResponseInfo();
                            info.errcode = -1;
                            info.errmsg = "数据不存在。";
                            context.Response.Write(JsonTools.GetJson(info));
                            context.Response.End();
                        }
                    }
                    break;
                case "getclasslist":
                    {
                        // Missing filters default to state 4 and opendisplay 1, and to 0 for
                        // teacherid, courseid, regstate and schoolid. Each value goes through
                        // int.Parse, so a non-numeric value throws FormatException, which this
                        // handler does not catch.
                        string state = context.Request.QueryString["state"] ?? "4";
                        string teacherid = context.Request.QueryString["teacherid"] ?? "0";
                        string courseid = context.Request.QueryString["courseid"] ?? "0";
                        string regstate = context.Request.QueryString["regstate"] ?? "0";
                        string schoolid = context.Request.QueryString["schoolid"] ?? "0";
                        string opendisplay = context.Request.QueryString["opendisplay"] ?? "1";
                        // state is forced into 1..5 after the default is applied. For example,
                        // state=3 stays 3, while state=0 or state=7 becomes 4.
                        if (int.Parse(state) < 1 || int.Parse(state) > 5) { state = "4"; }
                        // Arguments are positional: the fixed 500, state, schoolid, teacherid,
                        // courseid, a fixed 0, regstate, opendisplay. This order differs from the
                        // order the query string is read in, so keep schoolid third when editing.
                        System.Data.DataTable dt = db.Class.GetClass(500, int.Parse(state), int.Parse(schoolid), int.Parse(teacherid), int.Parse(courseid), 0, int.Parse(regstate), int.Parse(opendisplay));

                        if (dt.Rows.Count > 0)
                        {
                            ClassList info = new ClassList();
                            info.errcode = 0;
                            info.errmsg = "ok";
                            List<ClassInfo> list = new List<ClassInfo>();
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                ClassInfo cinfo = new ClassInfo();
                                cinfo.classid = (int)dr["ClassID"];
                                cinfo.classname = dr["ClassName"].ToString();
                                cinfo.courseid = (int)dr["CourseID"];
                                cinfo.coursename = dr["CourseName"].ToString();
                                cinfo.classtype = (int)dr["ClassType"];
                                // Lessons, CourseProgress and ArrangeLessons are unboxed as
                                // decimal, so fractional lesson counts pass through unchanged.
                                cinfo.lessons = (decimal)dr["Lessons"];
                                cinfo.progress = (decimal)dr["CourseProgress"];
                                cinfo.arrange = (decimal)dr["ArrangeLessons"];
                                cinfo.timerule = dr["TimeRule"].ToString();
                                cinfo.schoolid = (int)dr["SchoolID"];
                                cinfo.schoolname = dr["SchoolName"].ToString();
                                cinfo.teacherid = (int)dr["TeacherID"];
                                cinfo.teachername = dr["TeacherName"].ToString();
                                // HeadTeacherID, HeadTeacherName and EndDate are the only columns
                                // passed through swq.Tools.ISNull with a fallback of "0" or "".
                                // That is how a class without a head teacher or end date can still
                                // be copied, where a plain cast would fail.
                                cinfo.headteacherid = Convert.ToInt32(swq.Tools.ISNull(dr["HeadTeacherID"], "0"));
                                cinfo.headteachername = swq.Tools.ISNull(dr["HeadTeacherName"], "").ToString();
                                cinfo.classroomid = (int)dr["ClassroomID"];
                                cinfo.classroomname = dr["ClassroomName"].ToString();
                                cinfo.startdate = dr["StartDate"].ToString();
                                cinfo.enddate = swq.Tools.ISNull(dr["EndDate"], "").ToString();
                                // StuCount, PlanCount and ProspectStuCount must be non-null
                                // integers in the result for these casts to succeed.
                                cinfo.stucount = (int)dr["StuCount"];
                                cinfo.plancount = (int)dr["PlanCount"];
                                cinfo.prospectstucount = (int)dr["ProspectStuCount"];
                                list.Add(cinfo);
                            }
                            info.classlist = list;
                            context.Response.Write(JsonTools.GetJson(info));
                            context.Response.End();
                        }
                        else
                        {
                            context.Response.Write(JsonTools.GetErrorJson(-1, "数据不存在。"));
                            context.Response.End();
                        }
                    }
                    break;
            }
        }
                
        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for every request, so
        /// nothing on this object carries over between calls.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        public class UserInfo : JsonTools.ResponseInfo
        {
            /// <summary>
            /// UserInfo extends ResponseInfo, so the user fields sit beside errcode and errmsg in
            /// one flat JSON object.
            /// </summary>
            public int userid { get; set; }
            public string truename { get; set; }
            public int sex { get; set; }
            /// <summary>
            /// face stays null when the Photo column does not hold a byte array.
            /// </summary>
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
            /// <summary>
            /// Holds the LockState column.
            /// </summary>
            public int state { get; set; }
        }

        /// <summary>
        /// 校区信息
        /// </summary>
        public class SchoolInfo
        {
            /// <summary>
            /// Row item with no errcode of its own; it reaches the client only inside
            /// SchoolList.schoollist.
            /// </summary>
            public int schoolid { get; set; }
            public string schoolname { get; set; }
            public string phone { get; set; }
            public string address { get; set; }
            public string hardwarepwd { get; set; }
            public int state { get; set; }
        }

        /// <summary>
        /// 校区列表
        /// </summary>
        public class SchoolList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Assigned only when at least one row exists. The empty case sends the -1 reply, so
            /// clients never see an empty list here.
            /// </summary>
            public List<SchoolInfo> schoollist { get; set; }
        }

        /// <summary>
        /// 教室信息
        /// </summary>
        public class ClassroomInfo
        {
            public int classroomid { get; set; }
            public string classroomname { get; set; }
            /// <summary>
            /// Holds the LockState column.
            /// </summary>
            public int state { get; set; }
            //座位数
            public int seating { get; set; }
            public int schoolid { get; set; }
        }

        /// <summary>
        /// 教室列表
        /// </summary>
        public class ClassroomList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Filled only when swq.Cache.GetClassroom returns rows.
            /// </summary>
            public List<ClassroomInfo> classroomlist { get; set; }
        }

        /// <summary>
        /// 课程信息
        /// </summary>
        public class CourseInfo
        {
            //ID
            public int courseid { get; set; }
            //课程名
            public string coursename { get; set; }
            //类型
            public int coursetypeid { get; set; }
            //单元ID
            public int unitid { get; set; }
            //单元名
            public string unitname { get; set; }
            //价格
            public decimal unitprice { get; set; }
            //课次
            public int orders { get; set; }
            //状态 0正常
            public int state { get; set; }
        }

        /// <summary>
        /// 课程列表
        /// </summary>
        public class CourseList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Filled only when swq.Cache.GetCourse returns rows. The empty case replies with a
            /// bare ResponseInfo instead.
            /// </summary>
            public List<CourseInfo> courselist { get; set; }
        }

        /// <summary>
        /// 班级信息
        /// </summary>
        public class ClassInfo
        {
            //班级ID            
            public int classid { get; set; }
            //班级名称
            public string classname { get; set; }
            //课程ID            
            public int courseid { get; set; }
            //课程名
            public string coursename { get; set; }
            //班级类型一对一/小班课
            public int classtype { get; set; }
            //班主任ID
            public int teacherid { get; set; }
            //班主任姓名
            public string teachername { get; set; }
            //主讲老师ID
            public int headteacherid { get; set; }
            //主讲老师姓名
            public string headteachername { get; set; }
            //教室ID            
            public int classroomid { get; set; }
            //教室名
            public string classroomname { get; set; }
            //总课时
            public decimal lessons { get; set; }
            //已开课时
            public decimal progress { get; set; }
            //排课课时
            public decimal arrange { get; set; }
            /// <summary>
            /// 上课时间(循环模式) 2,4:15:00-18:00|16:00-18:00
            /// 规则用|分开,每条规则[星期天=0……星期六=6],[上课开始小时分钟:上课结束小时分钟],[上课开始小时分钟:上课结束小时分钟]
            /// </summary>
            public string timerule { get; set; }
            //校区ID
            public int schoolid { get; set; }
            //校区名
            public string schoolname { get; set; }
            //报名人数
            public int stucount { get; set; }
            //开课日期            
            public string startdate { get; set; }
            //结班日期
            public string enddate { get; set; }
            //未排课班级（或未生成课表）
            public int plancount { get; set; }
            //新生试听人数
            public int prospectstucount { get; set; }
        }

        /// <summary>
        /// 班级列表
        /// </summary>
        public class ClassList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Holds every row GetClass returned for the parsed filters, in the table's order.
            /// </summary>
            public List<ClassInfo> classlist { get; set; }
        }
    }

    
}
