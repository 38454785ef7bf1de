/*
 * Serves a JSON API from one handler. GET requests choose a read or delete action from the action
 * query value, call the class, lesson time and attendance data layers, copy each DataTable row
 * into a nested response type and write it with JsonTools. POST requests read the whole body as
 * UTF-8; for uploadphoto they decode a base64 image, save it under /weixin/downmedia and return
 * its path. The inherited login check runs first, so none of this runs for a user who is not
 * logged in. Success replies carry errcode 0 and errmsg ok, and failures use negative codes.
 */
using VELLEREN.api;
using static VELLEREN.db;
using VELLEREN.Kernel;
using static VELLEREN.swq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Script.Serialization;

namespace VELLEREN.weixin
{
    /// <summary>
    /// Built with the default base constructor, so the login check is on for every action in this
    /// handler.
    /// </summary>
    public class data:basePage
    {
        #region 定义信息类型
        /// <summary>
        /// One row of the getclasslist reply. Each property is copied from the same-named column of
        /// the GetClass result, except progress, which comes from CourseProgress.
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
            public int stucount { get; set; }
            public string startdate { get; set; }
            public string enddate { get; set; }
        }
        #endregion

        #region 定义列表反馈信息类型
        /// <summary>
        /// Reply for getclasslist. It adds paging data to the class rows, and all of that data is
        /// read from the VirtualRecord after GetClass has used it.
        /// </summary>
        public class ClassList : JsonTools.ResponseInfo
        {
            public List<ClassInfo> classlist { get; set; }

            // 分页所需
            public string prevurl { get; set; }//上一页链接
            public string nexturl { get; set; }//下一页链接
            /// <summary>
            /// Zero-based, because the one-based page query value is reduced by one before the
            /// query runs. For example, page=3 is sent back as 2.
            /// </summary>
            public int currentpageindex { get; set; }
            public int pagecount { get; set; }
            public int pagesize { get; set; }
        }
        #endregion

        #region 课次信息
        /// <summary>
        /// Row shape for getlessontimelist and getlessontime. The a_ properties carry attendance
        /// figures that neither of those cases sets, so they serialize as their defaults.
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
            public string classroomname { get; set; }
            public decimal lessons { get; set; }
            public int factcount { get; set; }
            public string startdate { get; set; }
            public string enddate { get; set; }
            public string videourl { get; set; }
            public string remark { get; set; }
            public int lestateid { get; set; }

            public int a_atstateid { get; set; }
            public decimal a_lessons { get; set; }
            public string a_signon { get; set; }
            public string a_signout { get; set; }
            public decimal a_price { get; set; }
            public string a_remark { get; set; }
        }
        #endregion

        #region 多课次反馈信息类型
        /// <summary>
        /// The reply for both lesson time actions uses this list form, so a single lesson time also
        /// arrives as a one-element list, or as an empty list when nothing matches.
        /// </summary>
        public class LessonTimeList : JsonTools.ResponseInfo
        {
            public List<LessonTimeInfo> lessontimelist { get; set; }
        }
        #endregion

        #region 出勤信息
        /// <summary>
        /// Shared by getattend, getattendlist and getattendbook. The book action fills only
        /// studentid and studentname, so its other fields stay 0 or null in the JSON.
        /// </summary>
        public class AttendInfo
        {
            public int attendid { get; set; }
            public int atstateid { get; set; }
            public int studentid { get; set; }
            public string studentname { get; set; }
            public decimal lessons { get; set; }
            public int lessontimeid { get; set; }
            public int stuclassid { get; set; }
            public string signon { get; set; }
            public string signout { get; set; }
            public string remark { get; set; }
            public decimal price { get; set; }
        }
        #endregion

        #region 多学生出勤反馈信息
        public class AttendList : JsonTools.ResponseInfo
        {
            public List<AttendInfo> attendlist { get; set; }
        }
        #endregion

        #region 用户信息
        /// <summary>
        /// Inside data this name means this nested reply type. The inherited userInfo field is the
        /// separate swq.UserInfo type.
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

        #region 多用户信息反馈
        public class UserList : JsonTools.ResponseInfo
        {
            public List<UserInfo> userlist { get; set; }
        }
        #endregion

        #region 校区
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

        #region 多校区反馈
        public class SchoolList : JsonTools.ResponseInfo
        {
            public List<SchoolInfo> schoollist { get; set; }
        }
        #endregion

        #region 教室
        public class ClassroomInfo
        {
            public int classroomid { get; set; }
            public string classroomname { get; set; }
            public int state { get; set; }
            public int seating { get; set; }
            public int schoolid { get; set; }
        }
        #endregion

        #region 多教室反馈
        public class ClassroomList : JsonTools.ResponseInfo
        {
            public List<ClassroomInfo> classroomlist { get; set; }
        }
        #endregion

        #region 课程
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

        #region 多课程反馈
        public class CourseList : JsonTools.ResponseInfo
        {
            public List<CourseInfo> courselist { get; set; }
        }
        #endregion

        #region 基础数据
        /// <summary>
        /// Groups named SelectList objects into one reply. Each SelectList is a title plus
        /// title/value items.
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

        #region 数据条目
        public class ListItem
        {
            public string title { get; set; }
            public string value { get; set; }
        }
        #endregion

        #region 数据列表
        public class SelectList : JsonTools.ResponseInfo
        {
            public string title { get; set; }
            public List<ListItem> items { get; set; }
        }
        #endregion

        #region 提交信息
        /// <summary>
        /// Body shape for an attendance change: the record id, its new state, lessons and remark.
        /// </summary>
        public class PostAttend
        {
            public int attendid { get; set; }
            public int atstateid { get; set; }
            public decimal lessons { get; set; }
            public string remark { get; set; }
        }
        #endregion

        #region ResUploadPhoto
        public class ResUploadPhoto : JsonTools.ResponseInfo
        {
            public string pathandname { get; set; }
            public string filename { get; set; }
        }
        #endregion

        #region 上传照片
        /// <summary>
        /// Body of uploadphoto. Only the text after the first comma in base64 is decoded, so a
        /// prefix such as a data URL header is dropped.
        /// </summary>
        public class PostPhoto
        {
            public string base64 { get; set; }
        }
        # endregion

        /// <summary>
        /// The base call must come first. When the user is not logged in it writes the error and
        /// ends the response, so the dispatch below never runs.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);

            // Replies are JSON text but are sent as text/plain.
            context.Response.ContentType = "text/plain";

            string access_token = context.Request.QueryString["access_token"];
            string action = context.Request.QueryString["action"];
            string type = context.Request.RequestType.ToLower();

            // 检查是否GET提交
            if (context.Request.HttpMethod == "GET")
            {
                // Dispatch on the action query value. A GET action not listed here falls through
                // and writes nothing, leaving the body empty.
                switch (action)
			    {
                    case "getclasslist":
                        {
                            // state defaults to 4 when absent and is converted with GetInt before
                            // it goes to GetClass.
                            string state = context.Request.QueryString["state"] ?? "4";
                            string tid = context.Request.QueryString["teacherid"] ?? "0";
                            string cid = context.Request.QueryString["courseid"] ?? "0";
                            string rid = context.Request.QueryString["regstate"] ?? "0";
                            string sid = context.Request.QueryString["schoolid"] ?? "0";
                            string pid = context.Request.QueryString["opendisplay"] ?? "1";

                            VirtualRecord page = new VirtualRecord();
                            page.PageSize = 10;
                            // The query page is one-based and VirtualRecord is zero-based, so a
                            // missing value gives index 0 and page=2 gives 1. A non-numeric value
                            // makes int.Parse throw FormatException.
                            page.CurrentPageIndex = int.Parse(context.Request.QueryString["page"] ?? "1") - 1;
                            page.AllShow = false;

                            // The filters are read straight from the query string. ClassType alone
                            // gets a default of -1 when absent. The page object is passed in and
                            // read again afterwards for PageCount and the links.
                            DataTable dt = db.Class.GetClass(page, 0,
													swq.Tools.GetInt(context.Request.QueryString["TeacherID"]),
													swq.Tools.GetInt(context.Request.QueryString["ClassID"]),
													context.Request.QueryString["ClassName"], 
													swq.Tools.GetInt(context.Request.QueryString["CourseTypeID"]),
													swq.Tools.GetInt(context.Request.QueryString["CourseID"]),
                                                    swq.Tools.GetInt(context.Request.QueryString["ClassType"] ?? "-1"),
													context.Request.QueryString["StartDate"], 
													context.Request.QueryString["EndDate"],
                                                    swq.Tools.GetInt(state), 
                                                    0);

                            ClassList list = new ClassList();
                            list.errcode = 0;
                            list.errmsg = "ok";
                            // The previous and next links are derived by Pager from the same page
                            // object, after GetClass has run.
                            list.prevurl = Pager.getPrevPage(page);
                            list.nexturl = Pager.getNextPage(page);
                            list.pagecount = page.PageCount;
                            list.currentpageindex = page.CurrentPageIndex;
                            list.pagesize = page.PageSize;

                            List<ClassInfo> classlist = new List<ClassInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                ClassInfo info = new ClassInfo();
                                // Direct casts such as (int) and (decimal) unbox the column value
                                // and throw InvalidCastException on DBNull or on a different
                                // stored type. Only the columns wrapped in ISNull are handled when
                                // empty.
                                info.classid = (int)dr["ClassID"];
                                info.classname = dr["ClassName"].ToString();
                                info.classtype = (int)dr["ClassType"];
                                info.lessons = (decimal)dr["Lessons"];
                                info.progress = (decimal)dr["CourseProgress"];
                                info.arrangelessons = (decimal)dr["ArrangeLessons"];
                                info.timerule = dr["TimeRule"].ToString();
                                info.schoolid = (int)dr["SchoolID"];
                                info.schoolname = dr["SchoolName"].ToString();
                                info.teacherid = (int)dr["TeacherID"];
                                info.teachername = dr["TeacherName"].ToString();
                                // A null HeadTeacherID becomes "0" through ISNull, which
                                // Convert.ToInt32 turns into 0.
                                info.headteacherid = Convert.ToInt32(swq.Tools.ISNull(dr["HeadTeacherID"], "0"));
                                info.headteachername = swq.Tools.ISNull(dr["HeadTeacherName"], "").ToString();
                                info.classroomid = (int)dr["ClassroomID"];
                                info.classroomname = dr["ClassroomName"].ToString();
                                info.startdate = dr["StartDate"].ToString();
                                // EndDate may be null. It is sent as an empty string then, while
                                // StartDate is always converted with ToString.
                                info.enddate = swq.Tools.ISNull(dr["EndDate"], "").ToString();
                                classlist.Add(info);
                            }

                            list.classlist = classlist;

                            // Writing the JSON and calling Response.End finishes the request here,
                            // so nothing after this case runs.
                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    case "getlessontimelist":
                        {
                            string cid = context.Request.QueryString["classid"] ?? "";

                            // All lesson times of the class given by classid are returned in the
                            // order the data layer supplies them.
                            DataTable dt = LessonTime.GetLessonTimes(swq.Tools.GetInt(cid));

                            LessonTimeList list = new LessonTimeList();
                            list.errcode = 0;
                            list.errmsg = "ok";

                            List<LessonTimeInfo> lessontimelist = new List<LessonTimeInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                LessonTimeInfo info = new LessonTimeInfo();
                                info.lessontimeid = (int)dr["LessonTimeID"];
                                info.subject = dr["Subject"].ToString();
                                info.classid = (int)dr["ClassID"];
                                info.classname = dr["ClassName"].ToString();
                                info.lessons = (decimal)dr["Lessons"];
                                info.factcount = (int)dr["FactCount"];
                                info.lessontype = (int)dr["LessonType"];
                                info.teacherid = (int)dr["TeacherID"];
                                // (string) casts throw on DBNull, while ToString on DBNull gives
                                // an empty string. So TeacherName, ClassroomName and Remark must
                                // be non-null in the data, but the columns read with ToString may
                                // be empty.
                                info.teachername = (string)dr["TeacherName"];
                                // AssistantID goes through swq.Data.GetInt32 with 0 as the second
                                // argument instead of a direct cast, the same pattern used for
                                // nullable columns elsewhere.
                                info.assistantid = swq.Data.GetInt32(dr["AssistantID"], 0);
                                info.assistantname = dr["AssistantName"].ToString();
                                info.startdate = dr["StartDate"].ToString();
                                info.enddate = dr["EndDate"].ToString();
                                info.classroomid = (int)dr["ClassroomID"];
                                info.classroomname = (string)dr["ClassroomName"];
                                info.videourl = dr["VideoUrl"].ToString();
                                info.remark = (string)dr["Remark"];
                                // lestateid is set here from LeStateID. The single lesson time
                                // case below does not read that column.
                                info.lestateid = (int)dr["LeStateID"];
                                lessontimelist.Add(info);
                            }

                            list.lessontimelist = lessontimelist;

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    case "getlessontime":
                        {
                            string id = context.Request.QueryString["lessontimeid"] ?? "";
                            
                            // Looks up one lesson time by lessontimeid but returns it in the list
                            // reply. An unknown id gives an empty list with errcode 0, not an
                            // error.
                            DataTable dt = LessonTime.GetLessonTime(swq.Tools.GetInt(id));

                            LessonTimeList list = new LessonTimeList();
                            list.errcode = 0;
                            list.errmsg = "ok";

                            List<LessonTimeInfo> lessontimelist = new List<LessonTimeInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                LessonTimeInfo info = new LessonTimeInfo();
                                info.lessontimeid = (int)dr["LessonTimeID"];
                                info.subject = dr["Subject"].ToString();
                                info.classid = (int)dr["ClassID"];
                                info.classname = dr["ClassName"].ToString();
                                info.lessons = (decimal)dr["Lessons"];
                                info.factcount = (int)dr["FactCount"];
                                info.lessontype = (int)dr["LessonType"];
                                info.teacherid = (int)dr["TeacherID"];
                                info.teachername = (string)dr["TeacherName"];
                                info.assistantid = swq.Data.GetInt32(dr["AssistantID"], 0);
                                info.assistantname = dr["AssistantName"].ToString();
                                info.startdate = dr["StartDate"].ToString();
                                info.enddate = dr["EndDate"].ToString();
                                info.classroomid = (int)dr["ClassroomID"];
                                info.videourl = dr["VideoUrl"].ToString();
                                info.remark = (string)dr["Remark"];
                                lessontimelist.Add(info);
                            }

                            list.lessontimelist = lessontimelist;

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    case "getattend":
                        {
                            string id = context.Request.QueryString["attendid"] ?? "";

                            // Fetches by attendid, while getattendlist fetches by lessontimeid.
                            // Both map rows the same way, so a change to one mapping usually
                            // belongs in the other too.
                            DataTable dt = JsonData.GetAttend(swq.Tools.GetInt(id));

                            AttendList list = new AttendList();
                            list.errcode = 0;
                            list.errmsg = "ok";

                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                AttendInfo info = new AttendInfo();
                                info.studentid = (int)dr["StudentID"];
                                info.studentname = (string)dr["StudentName"];
                                info.attendid = (int)dr["AttendID"];
                                info.atstateid = (int)dr["AtStateID"];
                                info.lessontimeid = (int)dr["LessonTimeID"];
                                info.signon = dr["SignOn"].ToString();
                                info.signout = dr["SignOut"].ToString();
                                info.lessons = (decimal)dr["Lessons"];
                                info.remark = (string)dr["Remark"];
                                // Price goes through GetDecimal instead of the direct (decimal)
                                // cast used for Lessons, so this column is read through the
                                // helper.
                                info.price = swq.Tools.GetDecimal(dr["Price"]);
                                attendlist.Add(info);
                            }

                            list.attendlist = attendlist;

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    case "getattendlist":
                        {
                            string id = context.Request.QueryString["lessontimeid"] ?? "";

                            DataTable dt = JsonData.GetAttendList(swq.Tools.GetInt(id));

                            AttendList list = new AttendList();
                            list.errcode = 0;
                            list.errmsg = "ok";

                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                AttendInfo info = new AttendInfo();
                                info.studentid = (int)dr["StudentID"];
                                info.studentname = (string)dr["StudentName"];
                                info.attendid = (int)dr["AttendID"];
                                info.atstateid = (int)dr["AtStateID"];
                                info.lessontimeid = (int)dr["LessonTimeID"];
                                info.signon = dr["SignOn"].ToString();
                                info.signout = dr["SignOut"].ToString();
                                info.lessons = (decimal)dr["Lessons"];
                                info.remark = (string)dr["Remark"];
                                info.price = swq.Tools.GetDecimal(dr["Price"]);
                                attendlist.Add(info);
                            }

                            list.attendlist = attendlist;

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    // Deletes through a GET request. The reply starts as success and becomes -1008
                    // carrying the exception message only when DeleteAttendTran throws.
                    case "delattend":
                        {
                            string id = context.Request.QueryString["attendid"] ?? "";

                            JsonTools.ResponseInfo list = new JsonTools.ResponseInfo();
                            list.errcode = 0;
                            list.errmsg = "ok";
                            try
                            {
                                AttendManager.DeleteAttendTran(swq.Tools.GetInt(id));
                            }
                            catch (Exception ex)
                            {
                                list.errcode = -1008;
                                list.errmsg = ex.Message;
                            }

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;

                    case "getattendbook":
                        {
                            string lid = context.Request.QueryString["lessontimeid"] ?? "";

                            // Only the student id and name are read from each row of the
                            // attendance book for the lesson time.
                            DataTable dt = JsonData.GetAttendBook(swq.Tools.GetInt(lid));

                            AttendList list = new AttendList();
                            list.errcode = 0;
                            list.errmsg = "ok";

                            List<AttendInfo> attendlist = new List<AttendInfo>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                AttendInfo info = new AttendInfo();
                                info.studentid = (int)dr["StudentID"];
                                info.studentname = (string)dr["StudentName"];
                                attendlist.Add(info);
                            }

                            list.attendlist = attendlist;

                            context.Response.Write(JsonTools.GetJson(list));
                            context.Response.End();
                        }
                        break;
                }
            }
            // 检查是否POST提交的
		    else if (context.Request.HttpMethod == "POST")
		    {
                // Reads exactly ContentLength bytes of the body and always decodes them as UTF-8,
                // whatever charset the request declares.
                byte[] requestData = context.Request.BinaryRead(context.Request.ContentLength);
                string requestContent = System.Text.Encoding.UTF8.GetString(requestData);

                // The POST action also comes from the query string, not from the body.
                switch (action)
                {
                    case "uploadphoto":
                        {
                            // Deserializes the JSON body into a new PostPhoto.
                            PostPhoto r = (PostPhoto)JsonTools.GetResponseValue(requestContent, new PostPhoto());

                            try
                            {
                                // A body without base64 leaves this null. Contains then throws,
                                // and the catch below turns that into a -1 error reply.
                                string basestr = r.base64;

                                if (basestr.Contains(","))
                                {
                                    // Keeps everything after the first comma. For example,
                                    // "head,QUJD" leaves "QUJD".
                                    string base64 = basestr.Substring(basestr.IndexOf(',')+1);

                                    // When the comma is the last character the payload is empty,
                                    // and nothing is written, so the reply body is empty.
                                    if (base64.Length > 0)
                                    {
                                        // The file name is the MD5 of the payload's hash code
                                        // string, so equal payloads get the same name and a repeat
                                        // upload writes over the same file.
                                        string temp = base64.GetHashCode().ToString();
                                        temp = swq.Tools.Md5(temp);
                                            
                                        string filepath = "/weixin/downmedia/" + temp + ".jpg";

                                        // Invalid base64 throws FormatException here, which the
                                        // catch reports as a -1 error with its message.
                                        byte[] receiveData = Convert.FromBase64String(base64);
                                        Image newimg = IO.ByteToImage(receiveData);

                                        String fileName = swq.SystemPhysicalPath + filepath;
                                        String SchoolLogo = swq.SystemPhysicalPath + swq.LoginLogo;

                                        // The reply is built only after SaveImage returns. If the
                                        // save fails, control goes to the catch and no path is
                                        // returned.
                                        ImageUpload.SaveImage(newimg, fileName, 1100, 1100, swq.SchoolName, null);

                                        ResUploadPhoto res = new ResUploadPhoto();
                                        // pathandname is the site-relative path under
                                        // /weixin/downmedia, and filename is just the hash name
                                        // with .jpg.
                                        res.pathandname = filepath;
                                        res.filename = temp + ".jpg";
                                        res.errcode = 0;
                                        res.errmsg = "ok";

                                        context.Response.Write(JsonTools.GetJson(res));
                                    }
                                }
                                else
                                {
                                    // Sent when base64 has no comma at all, since the code needs
                                    // the comma to find the payload.
                                    context.Response.Write(JsonTools.GetErrorJson(-1, "参数不正确。"));
                                }
                            }
                            catch (Exception ex) { swq.Web.SetLog(ex); context.Response.Write(JsonTools.GetErrorJson(-1, ex.Message)); }
                        }
                        break;

                    default:
                        // Any other POST action gets a -1 error. Request methods other than GET
                        // and POST get no reply body.
                        context.Response.Write(JsonTools.GetErrorJson(-1, "无参数。"));
                        break;
                }
		    }
        }
    }
}
