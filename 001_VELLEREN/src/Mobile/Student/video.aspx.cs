/*
 * Opens a lesson's live broadcast or its recorded video, depending on whether the type query value
 * is present, and records the student's attendance before letting them watch. Page_Load reads the
 * lesson time row for the id query value. The live path asks IsPlaying whether the lesson's window
 * is open. The replay path either keeps the student on this page with VideoUrl set or redirects to
 * that URL.
 */
using System;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Student
{
    public class Video : autoStudentInfo
    {
        /// <summary>
        /// Filled from the lesson's VideoUrl column in Page_Load.
        /// </summary>
        public string VideoUrl = "";
        public Video() : base(false, true) { }
        protected void Page_Load(object sender, EventArgs e)
        {
            //是直播还是点播
            System.Data.DataRow dr = db.LessonTime.GetLessonTime(int.Parse(Request.QueryString["id"])).Rows[0];
            // Only the first row of the lesson time table for the id query value is used, and the
            // dates are cast directly, so they must be non-null.
            DateTime StartDate = (DateTime)dr["StartDate"];
            DateTime EndDate = (DateTime)dr["EndDate"];
            string SetParameters = swq.Data.GetString(dr["SetParameters"]);
            string LiveBroadcast = swq.Data.GetString(dr["LiveBroadcast"]);
            VideoUrl = swq.Data.GetString(dr["VideoUrl"]);
            //直播
            if (!string.IsNullOrEmpty(Request.QueryString["type"]))
            {
                //判断地址是否为空
                if (!string.IsNullOrEmpty(LiveBroadcast))
                {
                    // Any non-empty type value selects live mode. The broadcast needs an address
                    // and an open window before attendance is recorded with the stuclassid query
                    // value and the student is sent to it.
                    if (IsPlaying(StartDate, EndDate, SetParameters))
                    {
                        //添加学生签到继续播放
                        VELLEREN.Kernel.AttendManager.InsertAttendTran(int.Parse(Request.QueryString["id"]), new StringID(Request.QueryString["stuclassid"]), 1, cDateTime.Now.ToString(), "直播签到");
                        // The redirect ends the response, so the attendance row has to be written
                        // before it.
                        Response.Redirect(LiveBroadcast);
                    }
                    else
                    {
                        Message.Show("直播已结束。");
                    }
                }
                else Message.Show("直播地址不存在。");
            }
            else
            {
                //点播
                if (!string.IsNullOrEmpty(VideoUrl))
                {
                    string VideoUrls = VideoUrl;
                    this.Title = dr["Subject"].ToString();
                    // The extensions are matched with EndsWith, which is case-sensitive.
                    // "lesson.mp4" matches and stays on this page, while "lesson.MP4", or a URL
                    // with a query string after the extension, does not and is redirected.
                    StringArr Arr = new StringArr();
                    Arr.Items.Add(".avi");
                    Arr.Items.Add(".swf");
                    Arr.Items.Add(".rm");
                    Arr.Items.Add(".rmvb");
                    Arr.Items.Add(".mpeg");
                    Arr.Items.Add(".mp4");
                    Arr.Items.Add(".wmv");
                    bool IdIs = false;
                    foreach (string item in Arr.Items)
                    {
                        if (VideoUrls.EndsWith(item))
                        {
                            //添加学生签到继续播放
                            VELLEREN.Kernel.AttendManager.InsertAttendTran(int.Parse(Request.QueryString["id"]), new StringID(Request.QueryString["stuclassid"]), 1, cDateTime.Now.ToString(), "回放签到");
                            IdIs = true;
                            break;
                        }
                    }
                    // Both outcomes record a replay attendance entry; only a URL without a listed
                    // extension leads to the redirect.
                    if (!IdIs)
                    {
                        //添加学生签到继续播放
                        VELLEREN.Kernel.AttendManager.InsertAttendTran(int.Parse(Request.QueryString["id"]), new StringID(Request.QueryString["stuclassid"]), 1, cDateTime.Now.ToString(), "回放签到");
                        Response.Redirect(VideoUrl);
                    }
                }
                else
                {
                    Message.Show("回放地址不存在。");
                }
            }
        }
        public bool IsPlaying(object StartDate, object EndDate, object SetParameters)
        {
            // After GetString the value is compared with both null and DBNull, and per-class
            // settings are parsed only when it is neither.
            SetParameters = swq.Data.GetString(SetParameters);
            DateTime StartTime = (DateTime)StartDate;
            DateTime EndTime = (DateTime)EndDate;
            int UpStart = swq.UpStart;
            int UpEndAndDownStart = swq.UpEndAndDownStart;
            int DownEnd = swq.DownEnd;

            if (SetParameters != null && SetParameters != DBNull.Value)
            {
                // A value of -1 in the per-class settings keeps the matching default from swq.
                ClassSignInTimeSet classSignInTimeSet = new ClassSignInTimeSet(SetParameters.ToString());
                UpStart = classSignInTimeSet.UpStart == -1 ? swq.UpStart : classSignInTimeSet.UpStart;
                UpEndAndDownStart = classSignInTimeSet.UpEndAndDownStart == -1 ? swq.UpEndAndDownStart : classSignInTimeSet.UpEndAndDownStart;
                DownEnd = classSignInTimeSet.DownEnd == -1 ? swq.DownEnd : classSignInTimeSet.DownEnd;
            }

            // UpStart minutes are subtracted, so the window opens before the scheduled start.
            DateTime StartTimeU = StartTime.AddMinutes(-UpStart);
            DateTime EndTimeU = EndTime.AddMinutes(-UpEndAndDownStart);
            DateTime EndTimeD = EndTime.AddMinutes(DownEnd);



            // Live viewing is open from UpStart minutes before the start up to the end time, which
            // is excluded. Example: start 9:00, end 10:00 and UpStart 15 give a window from 8:45
            // up to but not including 10:00.
            if (cDateTime.Now >= StartTimeU && cDateTime.Now < EndTime)
            {
                return true;//在上课时间内
            }
            else
            {
                return false;//已结束
            }
        }
    }
}
