/*
 * Serves class listings as JSON. The access token from the query string is checked through
 * JsonTools.VAccessToken, and only the getclasslist action is handled. That action reads filters
 * from the query string, loads rows with db.Class.GetClass and copies each row into the nested
 * ClassInfo inside a ClassList reply. Every path ends with Response.End, and an empty result gives
 * errcode -1 with 数据不存在.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace VELLEREN.api
{
    /// <summary>
    /// 班级API详细
    /// </summary>
    public class _class : IHttpHandler
    {
        /// <summary>
        /// All parameters come from the query string whatever the request method.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {            
            string access_token = context.Request.QueryString["access_token"];
            string action = context.Request.QueryString["action"];
            string reqinfo = context.Request.RequestType.ToLower();
            //验证AccessToken
            JsonTools.ResponseInfo rinfo = JsonTools.VAccessToken(access_token);
            // A failed token check is written back as returned, and Response.End stops the request
            // before the switch.
            if (rinfo.errcode != 0)
            {
                context.Response.Write(JsonTools.GetJson(rinfo));
                context.Response.End();
            }
            
            // Only getclasslist is matched, exactly and case-sensitively. Any other action leaves
            // the response body empty.
            switch (action)
            {
                case "getclasslist":
                    {
                        // Missing filters default to state 4, opendisplay 1 and 0 for the rest.
                        // Every value goes through int.Parse, so non-numeric input throws
                        // FormatException, which is not caught here.
                        string state = context.Request.QueryString["state"] ?? "4";
                        string teacherid = context.Request.QueryString["teacherid"] ?? "0";
                        string courseid = context.Request.QueryString["courseid"] ?? "0";
                        string regstate = context.Request.QueryString["regstate"] ?? "0";
                        string schoolid = context.Request.QueryString["schoolid"] ?? "0";
                        string opendisplay = context.Request.QueryString["opendisplay"] ?? "1";
                        
                        // state is passed to GetClass as parsed, with no range check. The argument
                        // order is the fixed 500, state, schoolid, teacherid, courseid, a fixed 0,
                        // regstate, opendisplay.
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
                                // Direct casts need non-null values of exactly the cast type, or
                                // InvalidCastException is thrown.
                                cinfo.classid = (int)dr["ClassID"];
                                cinfo.classname = dr["ClassName"].ToString();
                                cinfo.courseid = (int)dr["CourseID"];
                                cinfo.coursename = dr["CourseName"].ToString();
                                cinfo.classtype = (int)dr["ClassType"];
                                cinfo.lessons = (decimal)dr["Lessons"];
                                cinfo.progress = (decimal)dr["CourseProgress"];
                                // The ArrangeLessons column is exposed here under the name
                                // arrangelessons.
                                cinfo.arrangelessons = (decimal)dr["ArrangeLessons"];
                                cinfo.timerule = dr["TimeRule"].ToString();
                                cinfo.schoolid = (int)dr["SchoolID"];
                                cinfo.schoolname = dr["SchoolName"].ToString();
                                cinfo.teacherid = (int)dr["TeacherID"];
                                cinfo.teachername = dr["TeacherName"].ToString();
                                // Only HeadTeacherID, HeadTeacherName and EndDate go through
                                // swq.Tools.ISNull. A NULL in those columns yields 0 or an empty
                                // string instead of a failed conversion.
                                cinfo.headteacherid = Convert.ToInt32(swq.Tools.ISNull(dr["HeadTeacherID"], "0"));
                                cinfo.headteachername = swq.Tools.ISNull(dr["HeadTeacherName"], "").ToString();
                                cinfo.classroomid = (int)dr["ClassroomID"];
                                cinfo.classroomname = dr["ClassroomName"].ToString();
                                cinfo.startdate = dr["StartDate"].ToString();
                                cinfo.enddate = swq.Tools.ISNull(dr["EndDate"], "").ToString();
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
        /// Returning false means a new handler object is created for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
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
            public decimal arrangelessons { get; set; }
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
        }

        /// <summary>
        /// 班级列表
        /// </summary>
        public class ClassList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Set only when GetClass returns at least one row. Otherwise the -1 error reply is
            /// written instead.
            /// </summary>
            public List<ClassInfo> classlist { get; set; }
        }        
    }
}
