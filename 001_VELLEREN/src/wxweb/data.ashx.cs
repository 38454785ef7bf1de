/*
 * Serves JSON for classes, lesson times and attendance, chosen by the action query value. Each GET
 * action reads a DataTable from db or Kernel.JsonData, copies every row into one of the nested
 * info classes, wraps the list in a response object with errcode 0 and errmsg "ok", writes it
 * through JsonTools.GetJson and ends the response. The one POST action parses the UTF-8 body into
 * PostAttend and hands its values to Kernel.AttendManager. An unknown action or method matches
 * neither switch, so this handler writes no body of its own after base.ProcessRequest.
 */
using static VELLEREN.swq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.wxweb
{
    public class data : basePage
    {
        public override void ProcessRequest(HttpContext context)
        {
            // The base handler runs before the content type is set and before any action is
            // handled.
            base.ProcessRequest(context);
            // The JSON replies are sent with a text/plain content type.
            context.Response.ContentType = "text/plain";

            string access_token = context.Request.QueryString["access_token"];
            string action = context.Request.QueryString["action"];
            string reg = context.Request.RequestType.ToLower();


            #region GET
            // Every GET case ends with Response.End, which stops the request there, so a GET reply
            // is never followed by further output.
            if (context.Request.HttpMethod == "GET")
            {
                switch (action)
                {
                    case "getclasslist"://读取班级列表
                        {
                            string state = context.Request.QueryString["state"] ?? "4";
                            string teacherid = context.Request.QueryString["teacherid"] ?? "0";
                            string courseid = context.Request.QueryString["courseid"] ?? "0";
                            string regstate = context.Request.QueryString["regstate"] ?? "0";
                            string schoolid = context.Request.QueryString["schoolid"] ?? "0";
                            string opendisplay = context.Request.QueryString["opendisplay"] ?? "1";
                            VirtualRecord vr = new VirtualRecord();
                            vr.PageSize = 10;
                            // The query page is 1-based while CurrentPageIndex is 0-based: page=3
                            // gives index 2, and a missing page becomes "1" and so index 0.
                            // PageSize is fixed at 10.
                            vr.CurrentPageIndex = int.Parse(context.Request.QueryString["page"] ?? "1") - 1;
                            vr.AllShow = false;
                            // ClassType falls back to "-1" when absent, while state falls back to
                            // "4". The list object below reads vr only after this call, so its
                            // paging fields show what vr holds once GetClass returns.
                            DataTable dt = db.Class.GetClass(vr, 0, swq.Tools.GetInt(context.Request.QueryString["TeacherID"]),
                                swq.Tools.GetInt(context.Request.QueryString["ClassID"]), context.Request.QueryString["ClassName"],
                                swq.Tools.GetInt(context.Request.QueryString["CourseTypeID"]), swq.Tools.GetInt(context.Request.QueryString["CourseID"]),
                                swq.Tools.GetInt(context.Request.QueryString["ClassType"] ?? "-1"),
                                context.Request.QueryString["StartDate"], context.Request.QueryString["EndDate"], swq.Tools.GetInt(state), 0);
                            // currentpageindex is copied from vr and so stays 0-based: page=1 is
                            // returned as 0. prevurl and nexturl come from Pager, which reads the
                            // same vr.
                            ClassList list = new ClassList()
                            {
                                errcode = 0,
                                errmsg = "ok",
                                prevurl=Pager.getPrevPage(vr),
                                nexturl=Pager.getNextPage(vr),
                                pagecount=vr.PageCount,
                                currentpageindex=vr.CurrentPageIndex,
                                pagesize=vr.PageSize
                            };                            
                            List<ClassInfo> classlist = new List<ClassInfo>();
                            // Direct casts such as (int)row["ClassID"] need a non-null value of
                            // exactly that type, or they throw InvalidCastException.
                            // HeadTeacherID, HeadTeacherName and EndDate go through ISNull
                            // instead, so a database null becomes 0 or an empty string. courseid,
                            // coursename and stucount are never set here and stay at their
                            // defaults.
                            foreach (DataRow row in dt.Rows)
                            {
                                ClassInfo info = new ClassInfo()
                                {
                                    classid = (int)row["ClassID"],
                                    classname = row["ClassName"].ToString(),
                                    classtype = (int)row["ClassType"],
                                    lessons = (decimal)row["Lessons"],
                                    progress = (decimal)row["CourseProgress"],
                                    arrangelessons = (decimal)row["ArrangeLessons"],
                                    timerule = row["TimeRule"].ToString(),
                                    schoolid = (int)row["SchoolID"],
                                    schoolname = row["SchoolName"].ToString(),
                                    teacherid = (int)row["TeacherID"],
                                    teachername = row["TeacherName"].ToString(),
                                    headteacherid= Convert.ToInt32(swq.Tools.ISNull(row["HeadTeacherID"], "0")),
                                    headteachername=swq.Tools.ISNull(row["HeadTeacherName"],"").ToString(),
                                    classroomid = (int)row["ClassroomID"],
                                    classroomname = row["ClassroomName"].ToString(),
                                    startdate = row["StartDate"].ToString(),
                                    enddate = swq.Tools.ISNull(row["EndDate"], "").ToString()                                    
                                };                                
                                classlist.Add(info);
                            }
                            // The list is attached only after all rows are copied; an empty table
                            // still returns errcode 0 with an empty classlist.
                            list.classlist = classlist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        } break;
                    case "getlessontimelist"://读取班级课次列表
                        {
                            string classid = context.Request.QueryString["classid"] ?? "";
                            // Returns every lesson time for one class; classid falls back to ""
                            // when absent before GetInt converts it.
                            DataTable dt = db.LessonTime.GetLessonTimes(swq.Tools.GetInt(classid));
                            LessonTimeList list = new LessonTimeList()
                            {
                                errcode = 0,
                                errmsg = "ok"
                            };
                            List<LessonTimeInfo> lessontimelist = new List<LessonTimeInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                // AssistantID is read with a fallback of 0. AssistantName,
                                // StartDate, EndDate and VideoUrl use ToString, which turns DBNull
                                // into an empty string. TeacherName, ClassroomName and Remark are
                                // cast to string and throw if the column is null.
                                LessonTimeInfo info = new LessonTimeInfo()
                                {
                                    lessontimeid = (int)row["LessonTimeID"],
                                    subject = row["Subject"].ToString(),
                                    classid = (int)row["ClassID"],
                                    classname = row["ClassName"].ToString(),
                                    lessons = (decimal)row["Lessons"],
                                    factcount = (int)row["FactCount"],
                                    lessontype = (int)row["LessonType"],
                                    teacherid = (int)row["TeacherID"],
                                    teachername = (string)row["TeacherName"],
                                    assistantid = swq.Data.GetInt32(row["AssistantID"], 0),
                                    assistantname = row["AssistantName"].ToString(),
                                    startdate = row["StartDate"].ToString(),
                                    enddate = row["EndDate"].ToString(),
                                    classroomid = (int)row["ClassroomID"],
                                    classroomname = (string)row["ClassroomName"],
                                    videourl = row["VideoUrl"].ToString(),
                                    remark = (string)row["Remark"],
                                    lestateid=(int)row["LeStateID"]
                                };
                                lessontimelist.Add(info);
                            }
                            list.lessontimelist = lessontimelist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break; 
                    // Returns one lesson time in the same list shape as getlessontimelist, so
                    // clients can read both the same way. classroomname and lestateid are not
                    // filled in this case and keep their defaults of null and 0.
                    case "getlessontime":
                        {
                            string lessontimeid = context.Request.QueryString["lessontimeid"] ?? "";
                            DataTable dt = db.LessonTime.GetLessonTime(swq.Tools.GetInt(lessontimeid));
                            LessonTimeList list = new LessonTimeList()
                            {
                                errcode = 0,
                                errmsg = "ok"
                            };
                            List<LessonTimeInfo> lessontimelist = new List<LessonTimeInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                LessonTimeInfo info = new LessonTimeInfo()
                                {
                                    lessontimeid = (int)row["LessonTimeID"],
                                    subject = row["Subject"].ToString(),
                                    classid = (int)row["ClassID"],
                                    classname = row["ClassName"].ToString(),
                                    lessons = (decimal)row["Lessons"],
                                    factcount = (int)row["FactCount"],
                                    lessontype = (int)row["LessonType"],
                                    teacherid = (int)row["TeacherID"],
                                    teachername = (string)row["TeacherName"],
                                    assistantid = swq.Data.GetInt32(row["AssistantID"], 0),
                                    assistantname = row["AssistantName"].ToString(),
                                    startdate = row["StartDate"].ToString(),
                                    enddate = row["EndDate"].ToString(),
                                    classroomid = (int)row["ClassroomID"],                                    
                                    videourl = row["VideoUrl"].ToString(),
                                    remark = (string)row["Remark"],                                    
                                };
                                lessontimelist.Add(info);
                            }
                            list.lessontimelist = lessontimelist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break; 
                    case "getattend"://单个考勤信息
                        {
                            string attendid = context.Request.QueryString["attendid"] ?? "";
                            // Reads one attendance record by attendid; the reply is still a list,
                            // holding one entry per row returned.
                            DataTable dt = Kernel.JsonData.GetAttend(swq.Tools.GetInt(attendid));
                            AttendList list = new AttendList()
                            {
                                errcode = 0,
                                errmsg = "ok"
                            };
                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                // Price is read through GetDecimal rather than a cast, while
                                // Lessons is unboxed directly and must be a non-null decimal.
                                AttendInfo info = new AttendInfo()
                                {
                                    studentid = (int)row["StudentID"],
                                    studentname = (string)row["StudentName"],
                                    attendid = (int)row["AttendID"],
                                    atstateid = (int)row["AtStateID"],
                                    lessontimeid = (int)row["LessonTimeID"],
                                    signon = row["SignOn"].ToString(),                                    
                                    signout = row["SignOut"].ToString(),
                                    lessons = (decimal)row["Lessons"],
                                    remark = (string)row["Remark"],
                                    price=swq.Tools.GetDecimal(row["Price"])
                                };
                                attendlist.Add(info);
                            }
                            list.attendlist = attendlist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;
                    case "getattendlist"://读取指定课次考勤信息
                        {
                            string lessontimeid = context.Request.QueryString["lessontimeid"] ?? "";
                            // Returns every attendance row of one lesson time, mapped the same way
                            // as getattend.
                            DataTable dt = Kernel.JsonData.GetAttendList(swq.Tools.GetInt(lessontimeid));
                            AttendList list = new AttendList()
                            {
                                errcode = 0,
                                errmsg = "ok"
                            };
                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                AttendInfo info = new AttendInfo()
                                {
                                    studentid = (int)row["StudentID"],
                                    studentname = (string)row["StudentName"],
                                    attendid = (int)row["AttendID"],
                                    atstateid = (int)row["AtStateID"],
                                    lessontimeid = (int)row["LessonTimeID"],
                                    signon = row["SignOn"].ToString(),
                                    signout = row["SignOut"].ToString(),
                                    lessons = (decimal)row["Lessons"],
                                    remark = (string)row["Remark"],
                                    price = swq.Tools.GetDecimal(row["Price"])
                                };
                                attendlist.Add(info);
                            }
                            list.attendlist = attendlist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;
                    // Deletion runs on a GET. Any exception from the delete becomes errcode -1008
                    // with the exception message. It is not logged, unlike the POST failure path.
                    case "delattend"://删除考勤记录
                        {
                            string attendid = context.Request.QueryString["attendid"] ?? "";
                            JsonTools.ResponseInfo resp = new JsonTools.ResponseInfo();
                            resp.errcode = 0;
                            resp.errmsg = "ok";
                            try
                            {                                
                                Kernel.AttendManager.DeleteAttendTran(swq.Tools.GetInt(attendid));                                
                            }
                            catch (Exception e)
                            {
                                resp.errcode =-1008;
                                resp.errmsg = e.Message;
                            }
                            // The reply is written after the try block, so success and failure
                            // leave the method by the same path.
                            context.Response.Write(JsonTools.GetJson(resp));
                            context.Response.End();
                        }
                        break;
                    case "getattendbook"://获取点到簿
                        {
                            string lessontimeid = context.Request.QueryString["lessontimeid"] ?? "";
                            // The attend book fills only studentid and studentname; every other
                            // AttendInfo field keeps its default, such as 0 for attendid and null
                            // for remark.
                            DataTable dt = Kernel.JsonData.GetAttendBook(swq.Tools.GetInt(lessontimeid));
                            AttendList list = new AttendList()
                            {
                                errcode = 0,
                                errmsg = "ok"
                            };
                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                AttendInfo info = new AttendInfo()
                                {
                                    studentid = (int)row["StudentID"],
                                    studentname = (string)row["StudentName"]
                                };
                                attendlist.Add(info);
                            }
                            list.attendlist = attendlist;
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;
                    default:
                        break;
                }
            }
            #endregion

            #region POST
            if (context.Request.HttpMethod == "POST")
            {
                // Reads exactly ContentLength bytes of the body and decodes them as UTF-8 before
                // parsing.
                byte[] byteArray = context.Request.BinaryRead(context.Request.ContentLength);
                string data = Encoding.UTF8.GetString(byteArray);
                switch (action)
                {
                    case "updateattend":
                        {
                            // GetResponseValue receives a fresh PostAttend, and its result is cast
                            // back to PostAttend.
                            PostAttend paModel = (PostAttend)JsonTools.GetResponseValue(data, new PostAttend());
                            try
                            {
                                // The four posted values go first in the order atstateid, lessons,
                                // price, remark. The fixed values -1, 1 and 0 follow, and attendid
                                // is passed last.
                                Kernel.AttendManager.UpdateAttendTran(paModel.atstateid,paModel.lessons,paModel.price, paModel.remark, -1, 1, 0, paModel.attendid);
                                // Success writes errcode 0 through GetErrorJson. This case does
                                // not call Response.End, so the method simply returns afterwards.
                                context.Response.Write(JsonTools.GetErrorJson(0, "ok"));
                            }
                            catch (Exception e)
                            {
                                // Unlike delattend, a failed update is logged before errcode -1
                                // and the exception message are written.
                                swq.Web.SetLog(e);
                                context.Response.Write(JsonTools.GetErrorJson(-1, e.Message));
                            }
                        } break;
                    default:
                        break;
                }
            }
            #endregion
        }
        /// <summary>
        /// 班级基本信息
        /// </summary>
        public class ClassInfo
        {
            /// <summary>
            /// Filled by getclasslist from one row of db.Class.GetClass; that action never sets
            /// courseid, coursename or stucount.
            /// </summary>
            public int classid { set; get; }//班级编号
            public string classname { set; get; }//班级名称
            public int courseid { set; get; }//课程编号
            public string coursename { set; get; }//课程名称            
            public int classtype { set; get; }//班级类型
            public int teacherid { set; get; }//老师编号
            public string teachername { set; get; }//老师姓名
            public int headteacherid { set; get; }//班主任编号
            public string headteachername { set; get; }//班主任姓名
            public int classroomid { set; get; }//教室编号
            public string classroomname { set; get; }//教室名称
            public decimal lessons { set; get; }//课时总数
            public decimal progress { set; get; }//班级进度
            public decimal arrangelessons { set; get; }//已排课时数
            public string timerule { set; get; }//上课时间规则
            public int schoolid { set; get; }//学校编号
            public string schoolname { set; get; }//学校名称
            public int stucount { set; get; }//班级人数
            public string startdate { set; get; }//上课日期
            public string enddate { set; get; }//结束日期
        }
        /// <summary>
        /// 班级列表数据
        /// </summary>
        public class ClassList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Inherits errcode and errmsg from ResponseInfo, so one object carries both the status
            /// and the paging fields.
            /// </summary>
            public List<ClassInfo> classlist { set; get; }//班级列表
            public string prevurl { set; get; }//上一页
            public string nexturl { set; get; }//下一页
            /// <summary>
            /// 0-based and copied from VirtualRecord.CurrentPageIndex, one less than the page query
            /// value.
            /// </summary>
            public int currentpageindex { set; get; }//当前页
            public int pagecount { set; get; }//总页数
            public int pagesize { set; get; }//每页显示记录
        }
        /// <summary>
        /// 班级课次基本信息
        /// </summary>
        public class LessonTimeInfo
        {
            public int lessontimeid { set; get; }//课次编号
            public int classid { set; get; }//班级编号
            public string classname { set; get; }//班级名称
            public string subject { set; get; }//课程名称
            public int lessontype { set; get; }//课次类型
            public int teacherid { set; get; }//老师编号
            public string teachername { set; get; }//老师姓名
            public int assistantid { set; get; }//助教编号
            public string assistantname { set; get; }//助教姓名
            public int classroomid { set; get; }//教室编号
            public string classroomname { set; get; }//教室名称
            public decimal lessons { set; get; }//课时
            /// <summary>
            /// Copied from the FactCount column by both lesson-time actions.
            /// </summary>
            public int factcount { set; get; }
            public string startdate { set; get; }//上课时间
            public string enddate { set; get; }//下课时间
            public string videourl { set; get; } //回看地址
            public string remark { set; get; }//备注
            public int lestateid { set; get; }//课次状态
            /// <summary>
            /// The a_-prefixed fields hold attendance values next to the lesson, but neither
            /// lesson-time action in this handler fills them.
            /// </summary>
            public int a_atstateid { set; get; }//考勤状态
            public decimal a_lessons { set; get; }//考勤课时
            public string a_signon { set; get; }//签到时间
            public string a_signout { set; get; }//签退时间
            public decimal a_price { set; get; }//课酬
            public string a_remark { set; get; }//备注
        }
        /// <summary>
        /// 班级课次列表数据
        /// </summary>
        public class LessonTimeList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Holds one entry for getlessontime and all of a class's lesson times for
            /// getlessontimelist.
            /// </summary>
            public List<LessonTimeInfo> lessontimelist { set; get; }
        }
        /// <summary>
        /// 考勤基本信息
        /// </summary>
        public class AttendInfo
        {
            /// <summary>
            /// Shared by getattend, getattendlist and getattendbook. The first two fill every field
            /// except stuclassid, and getattendbook fills only studentid and studentname.
            /// </summary>
            public int attendid { set; get; }
            public int atstateid { set; get; }
            public int studentid { set; get; }
            public string studentname { set; get; }
            public decimal lessons { set; get; }
            public int lessontimeid { set; get; }
            public int stuclassid { set; get; }
            public string signon { set; get; }
            public string signout { set; get; }
            public string remark { set; get; }            
            public decimal price { set; get; }
        }
        /// <summary>
        /// 考勤列表数据
        /// </summary>
        public class AttendList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Like the other list wrappers, this adds only the list to errcode and errmsg.
            /// </summary>
            public List<AttendInfo> attendlist { set; get; }
        }
        /// <summary>
        /// 系统用户基本信息
        /// </summary>
        public class UserInfo : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Inherits from ResponseInfo itself, so a single user can be sent as a complete reply
            /// with its own errcode and errmsg.
            /// </summary>
            public int userid { set; get; }//用户ID
            public string truename { set; get; }//真实姓名
            public int sex { set; get; }//性别
            public string face { set; get; }//用户头像
            public string birthday { set; get; }//出生年月
            public string course { set; get; }//课程简介
            public int schoolid { set; get; }//校区编号
            public string phone { set; get; }//手机号码
            public string finishschool { set; get; }//毕业学校
            public string diploma { set; get; }//学历
            public string resume { set; get; }//简历
            public string headship { set; get; }//职务
            public string idcard { set; get; }//身份证号码
            public string signInid { set; get; }//考勤卡号
            public int state { set; get; }//状态
        }
        /// <summary>
        /// 系统用户列表数据
        /// </summary>
        public class UserList : JsonTools.ResponseInfo
        {
            public List<UserInfo> userlist { set; get; }
        }
        /// <summary>
        /// 学校基本信息
        /// </summary>
        public class SchoolInfo
        {
            /// <summary>
            /// Each field maps to one plain value. Unlike UserInfo, this class carries no status of
            /// its own and is returned only inside SchoolList.
            /// </summary>
            public int schoolid { set; get; }
            public string schoolname { set; get; }
            public string phone { set; get; }
            public string address { set; get; }
            public string hardwarepwd { set; get; }
            public int state { set; get; }
        }
        /// <summary>
        /// 学校列表数据
        /// </summary>
        public class SchoolList : JsonTools.ResponseInfo
        {
            public List<SchoolInfo> schoollist { set; get; }
        }
        /// <summary>
        /// 教室基本信息
        /// </summary>
        public class ClassroomInfo
        {
            /// <summary>
            /// Returned inside ClassroomList; schoolid is the link from a classroom to its school.
            /// </summary>
            public int classroomid { set; get; }//教室编号
            public string classroomname { set; get; }//教室名称
            public int state { set; get; }//状态
            public int seating { set; get; }//座位数
            public int schoolid { set; get; }//校区编号
        }
        /// <summary>
        /// 教室列表数据
        /// </summary>
        public class ClassroomList : JsonTools.ResponseInfo
        {
            public List<ClassroomInfo> classroomlist { set; get; }
        }
        /// <summary>
        /// 课程基本信息
        /// </summary>
        public class CourseInfo
        {
            /// <summary>
            /// unitid and unitname describe the lesson unit that unitprice is charged against;
            /// orders holds the sort position.
            /// </summary>
            public int courseid { set; get; }//课程编号
            public string coursename { set; get; }//课程名称
            public int coursetypeid { set; get; }//课程类别
            public int unitid { set; get; }//课时单位编号
            public string unitname { set; get; }//课时单位名称
            public decimal unitprice { set; get; }//课时单价
            public int orders { set; get; }//排序
            public int state { set; get; }//状态
        }
        /// <summary>
        /// 课程列表数据
        /// </summary>
        public class CourseList : JsonTools.ResponseInfo
        {
            public List<CourseInfo> courselist { set; get; }
        }
        /// <summary>
        /// 类型数据
        /// </summary>
        public class Basic : JsonTools.ResponseInfo
        {
            /// <summary>
            /// Groups several SelectList values under one reply. Each SelectList is itself a
            /// ResponseInfo, so each nested list also carries errcode and errmsg.
            /// </summary>
            public SelectList User { set; get; }
            public SelectList School { set; get; }
            public SelectList Course { set; get; }
            public SelectList Media { set; get; }
            public SelectList CourseType { set; get; }
            public SelectList Classroom { set; get; }
            public SelectList CoursePrice { set; get; }
            public SelectList PeriodTime { set; get; }
            public SelectList PayMethod { set; get; }
        }
        /// <summary>
        /// 类型基本数据
        /// </summary>
        public class ListItem
        {
            /// <summary>
            /// Both title and value are strings, so numeric ids appear as text in the item list.
            /// </summary>
            public string title { set; get; }
            public string value { set; get; }
        }
        /// <summary>
        /// 类型列表数据
        /// </summary>
        public class SelectList : JsonTools.ResponseInfo
        {
            /// <summary>
            /// The title labels the whole list, while items holds its title and value pairs.
            /// </summary>
            public string title { set; get; } //类型标题
            public List<ListItem> items { set; get; }
        }
        /// <summary>
        /// 更新考勤信息
        /// </summary>
        public class PostAttend
        {
            /// <summary>
            /// The updateattend body is parsed into these five fields; each is passed to
            /// Kernel.AttendManager.UpdateAttendTran in the order given above.
            /// </summary>
            public int attendid { set; get; }
            public int atstateid { set; get; }
            public decimal lessons { set; get; }
            public decimal price { set; get; }
            public string remark { set; get; }
        }
    }
}
