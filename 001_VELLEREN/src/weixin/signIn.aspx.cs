/*
 * Runs a student sign-in page that works only inside the WeChat browser and only for a logged-in,
 * non-staff user who is also logged in as a student. Page_Load sets that up, then emits the
 * wx.config script that BindJS builds. BindJS signs that script with a jsapi ticket from
 * GetCacheTicketInfo, which keeps the ticket in HttpRuntime.Cache and fetches a new one through
 * GetTicketInfo when the access token changes. In the browser, the emitted script gets the device
 * location and fills the page's hidden fields. On the post, stuPost calls InsertSignInTran, turns
 * the result into a message, a sound and, where needed, a repeater of lessons to choose from. The
 * repeater commands then record the chosen attendance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using SignInState = VELLEREN.Kernel.SignInState;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.weixin
{
    public partial class signIn : VELLEREN.Mobile.Student.staticStudentInfo
    {
        /// <summary>
        /// Holds the jsapi ticket response from the WeChat server; every member is a string, so a
        /// numeric errcode of 0 is compared as "0" throughout.
        /// </summary>
        [Serializable]
        public class ticketInfo
        {
            public string errcode { get; set; }
            public string errmsg { get; set; }
            public string ticket { get; set; }
            /// <summary>
            /// After a successful fetch this is overwritten with the access token's expires_in,
            /// which then serves both as the cache check value and as the absolute cache expiry.
            /// </summary>
            public string expires_in { get; set; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Emitted on every request, postback or not, so client script can always read the
            // sign-in mode.
            swq.JScript.AddJs("", string.Format("var __mt_SignInM = {0};", swq.SignInM));

            if (!swq.StuWXSignIn)
                Message.Show("系统未打开此功能。【系统】-【基础参数】-【客户端】");

            // The user agent check is the only gate on the client; any other browser gets a
            // message and the method returns before any script or school data is emitted.
            if (Request.UserAgent.ToLower().Contains("micromessenger"))
            {
                swq.wxUserInfo wu = new swq.wxUserInfo();

                //检测员工登陆
                if (!wu.Login)
                {
                    // geturl carries the current path and query so the OAuth handler can send the
                    // user back here after login.
                    Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=login&geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    // A logged-in staff account is turned away here, even though it passed the
                    // WeChat login check.
                    if (wu.UserType == (int)swq.UserType.员工)
                    {
                        Message.Show("员工帐号不能访问此区域。",MessageMode.Redirect,true,false);
                    }
                }

                //已登陆
                if (!StuInfo.Login)
                {
                    Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=login&geturl=" + swq.Web.PathAndQuery());
                }
                else
                {
                    labStudentName.Text = StuInfo.StudentName + "(" + StuInfo.StudentID + ")";
                }
            }
            else
            {
                Message.Show("请在微信中登录。");
                return;
            }

            // On first load the school is unknown (ID 0), which makes the client script look up
            // the location; on postbacks the handlers emit the chosen school again through
            // SchoolScript under the same "_mt_sc" key.
            if (!IsPostBack)
            {
                swq.JScript.AddJs("_mt_sc", "var __mt_SchoolID = 0;var __mt_SchoolName = '';");
            }
            
            swq.JScript.AddJs("__mt_location", BindJS());
        }

        /// <summary>
        /// Builds one script made of three parts in order: the wx.config call, the _schools array,
        /// and the wx.ready handler that reads both __mt_SchoolID and _schools.
        /// </summary>
        private string BindJS()
        {
            // The epoch is taken in local time, and dt is also local, so their difference is the
            // seconds since 1970.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Round-tripping Now through its default string form drops the fractional seconds.
            DateTime dt = DateTime.Parse(DateTime.Now.ToString());
            TimeSpan toNow = dt.Subtract(startTime);
            string timeStamp = toNow.Ticks.ToString();
            // Ticks are 100 ns units, so cutting the last 7 digits divides by 10^7; for example,
            // ticks of 17000000000000000 give the timestamp "1700000000".
            timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);
            string nonceStr = swq.Tools.Md5(System.DateTime.Now.Ticks.ToString());



            // When the ticket can't be had, a blank ticketInfo stands in so the page still
            // renders; the ticket is then null and is formatted as nothing in the signed string.
            string ticket = (GetCacheTicketInfo() ?? new ticketInfo()).ticket;

            // The parameters go in the fixed key order the JS-SDK signature expects, and the URL
            // has its '#' fragment removed; the same nonceStr and timeStamp must then go into
            // wx.config unchanged.
            string a = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}",
                ticket, nonceStr, timeStamp, Request.Url.AbsoluteUri.Split('#')[0]);

            // HashPasswordForStoringInConfigFile returns uppercase hex, which is lowered here for
            // the signature.
            string sign = FormsAuthentication.HashPasswordForStoringInConfigFile(a, "SHA1").ToLower();
            StringBuilder b = new StringBuilder();
            b.Append("wx.config({");
            b.AppendFormat("debug:{0},", "false");
            //微信公众号身份后台(必填，公众平台的唯一标识)
            b.AppendFormat("appId: '{0}',", swq.wx_appid);
            //生成签名的时间戳(必填)
            b.AppendFormat("timestamp:{0},", timeStamp);
            //生成签名的随机串,    调用者在不同的页面下，nonceStr应该不同(必填)
            b.AppendFormat("nonceStr: '{0}',", nonceStr);
            //签名(必填)
            b.AppendFormat("signature: '{0}',", sign);
            //需要使用的JS接口（必填）
            b.AppendFormat("jsApiList: [{0}]", @"'checkJsApi',
               'onMenuShareTimeline',
               'onMenuShareAppMessage',
               'onMenuShareQQ',
               'onMenuShareWeibo',
               'onMenuShareQZone',
               'hideMenuItems',
               'showMenuItems',
               'hideAllNonBaseMenuItem',
               'showAllNonBaseMenuItem',
               'translateVoice',
               'startRecord',
               'stopRecord',
               'onVoiceRecordEnd',
               'playVoice',
               'onVoicePlayEnd',
               'pauseVoice',
               'stopVoice',
               'uploadVoice',
               'downloadVoice',
               'chooseImage',
               'previewImage',
               'uploadImage',
               'downloadImage',
               'getNetworkType',
               'openLocation',
               'getLocation',
               'hideOptionMenu',
               'showOptionMenu',
               'closeWindow',
               'scanQRCode',
               'chooseWXPay',
               'openProductSpecificView',
               'addCard',
               'chooseCard',
               'openCard'");
            b.Append("});");

            // Client handler: it disables #btnPost, and when no school is chosen yet it asks for
            // gcj02 coordinates, shows them, and passes them to GetSchoolName; otherwise it just
            // shows __mt_SchoolName.
            string __jswx = @" //这段JS代码放到WEB上会失效，并且造成背景音乐无法播放。
            wx.ready(function () {

            $(""#btnPost"").attr(""disabled"", true);
            if (__mt_SchoolID == 0)
            {

                wx.getLocation({
                            type: 'gcj02', // 默认为wgs84的gps坐标，如果要返回直接给openLocation用的火星坐标，可传入'gcj02'
                            success: function (res) {
                                var latitude = res.latitude; // 纬度，浮点数，范围为90 ~ -90
                                var longitude = res.longitude; // 经度，浮点数，范围为180 ~ -180。
                                var speed = res.speed; // 速度，以米/每秒计
                                var accuracy = res.accuracy; // 位置精度
                                $(""#lblLoacation"").text(latitude + "","" + longitude);
                                 GetSchoolName(latitude,longitude);
                            }
                });


                wx.error(function(res){
                    // config信息验证失败会执行error函数，如签名过期导致验证失败，具体错误信息可以打开config的debug模式查看，
                    // 也可以在返回的res参数中查看，对于SPA可以在这里更新签名。
                alert(res);
                });

            }
            else
            {
                document.getElementById(""labHomeName"").textContent = __mt_SchoolName;
            }

    });";

            // Each school becomes one "lat,lng,SchoolID,SchoolName" string, for example
            // "31.2,121.4,3,Main", which the client splits on commas; because the name comes last,
            // a comma inside it stays after the third field.
            b.Append("var _schools = new Array(");

            DataTable dtJW = swq.Cache.GetSchool();

            int i = 0;

            foreach (DataRow dr in dtJW.Rows)
            {
                if (i > 0) { b.Append(","); }

                // Double quotes in the name are backslash-escaped so they don't end the JS string
                // literal.
                b.Append("\"" + dr["Latitude"] + "," + dr["Longitude"] + "," + dr["SchoolID"].ToString() + "," + dr["SchoolName"].ToString().Replace("\"","\\\"") + "\"");
                i++;
            }
            b.Append(");");

            // The ready handler is appended after _schools so the array already exists when it
            // runs.
            b.Append(__jswx);

            return b.ToString();
        }

        /// <summary>
        /// 从缓存获取ticket
        /// </summary>
        /// <returns></returns>
        public static ticketInfo GetCacheTicketInfo()
        {
            // The cache entry is valid only while its expires_in equals the current access token's
            // expires_in; a new token therefore forces a new ticket even if the cache has not
            // expired yet.
            string patch = "caTicketInfo";
            ticketInfo result = null;

            //从缓存中读取
            var key = weixinAPI.GetCacheAccessToken().expires_in;
            // The 'is' test also covers a missing entry, since a null cache value is not a
            // ticketInfo.
            if (HttpRuntime.Cache[patch] is ticketInfo)
            {
                ticketInfo ticket = HttpRuntime.Cache[patch] as ticketInfo;
                if (ticket.expires_in != key)
                {
                    HttpRuntime.Cache.Remove(patch);//缓存失效
                    result = GetTicketInfo();
                    if (result.errcode == "0")
                    {
                        result.expires_in = key;
                        // DateTime.Parse on expires_in means the token's expires_in must be a date
                        // string; a value that can't be parsed throws here.
                        HttpRuntime.Cache.Insert(patch, result, null, DateTime.Parse(result.expires_in), System.Web.Caching.Cache.NoSlidingExpiration);
                        return result;//获取成功
                    }
                    else
                    {
                        // On failure the error is logged and null is returned, and the stale entry
                        // has already been removed, so the next call tries again.
                        swq.Web.SetLog("获取ticket失败：" + result.errcode + "," + result.errmsg);
                        return null;
                    }
                }
                else
                    return ticket;
            }
            else//不存在缓存
            {
                // First fetch: this path stores the ticket the same way, with the current token's
                // expires_in as both the check value and the expiry.
                result = GetTicketInfo();
                if (result.errcode == "0")
                {
                    result.expires_in = weixinAPI.GetCacheAccessToken().expires_in;
                    HttpRuntime.Cache.Insert(patch, result, null, DateTime.Parse(result.expires_in), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                else
                {
                    swq.Web.SetLog("获取ticket失败：" + result.errcode + "," + result.errmsg);
                    return null;

                }
                return result;

            }
        }

        /// <summary>
        /// 从微信服务器获取ticket
        /// </summary>
        /// <returns></returns>
        private static ticketInfo GetTicketInfo()
        {
            ticketInfo info = null;
            try
            {

                string s = string.Format(@"https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token={0}&type=jsapi",
                     weixinAPI.GetCacheAccessToken().access_token);

                string content = weixinAPI.GetData(s, "mt_weixin");//获取信息

                info = GetTicketInfo(content);//解析

                if (info.errcode == "0")
                {
                    return info;
                }
                else
                {
                    //由于access_token过期问题时，在此获取一次
                    weixinAPI.ClearCacheAccessToken();

                    s = string.Format(@"https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token={0}&type=jsapi",
                        weixinAPI.GetCacheAccessToken().access_token);

                    content = weixinAPI.GetData(s, "mt_weixin");//获取信息

                    info = GetTicketInfo(content);//解析
                    // The second answer is returned whatever its errcode, so the caller decides
                    // about the failure.
                    return info;

                }
            }
            catch
            {
                // If an exception occurs before the first parse, info is still null; after that it
                // holds the last parsed response.
                return info;
            }
        }

        /// <summary>
        /// 解析微信服务器ticket
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static ticketInfo GetTicketInfo(string content)
        {
            ticketInfo info = new ticketInfo();
            Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
            StringWriter stringWriter = new StringWriter();
            jsonSerializer.Serialize(new Newtonsoft.Json.JsonTextWriter(stringWriter), info);
            StringReader stringReader = new StringReader(content);
            // Content that is not valid JSON makes Deserialize throw, and the caller's catch
            // handles that.
            ticketInfo obj = (ticketInfo)jsonSerializer.Deserialize(new Newtonsoft.Json.JsonTextReader(stringReader), typeof(ticketInfo));
            return obj;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            stuPost();
        }

        /// <summary>
        /// Rebuilds the school variables from the hidden fields; a non-numeric ID becomes 0, and
        /// the name is JavaScript-string-encoded so quotes in it can't break the script.
        /// </summary>
        private string SchoolScript()
        {
            return "var __mt_SchoolID = " + swq.Tools.GetInt(hfSchoolID.Value, 0) + ";var __mt_SchoolName = '" + HttpUtility.JavaScriptStringEncode(hfSchoolName.Value) + "';";
        }

        /// <summary>
        /// Performs one sign-in for the logged-in student at the chosen school, then shows the
        /// outcome as text and sound and, where a choice is needed, as a list.
        /// </summary>
        private void stuPost()
        {
            // This is emitted first so that every exit path below, including the early returns,
            // keeps the client's chosen school.
            swq.JScript.AddJs("_mt_sc", SchoolScript());

            labMsg.Text = "";

            // Both choice repeaters are cleared up front; only the NoArrange1V1 or Conflict branch
            // below fills one of them again.
            repOne.DataSource = null;
            repOne.DataBind();

            repCross.DataSource = null;
            repCross.DataBind();

            // A "0" in hfdZB stops the sign-in before any database call.
            if (hfdZB.Value == "0")
            {
                labMsg.Text = "不在有效范围内。";
                return;
            }


            if (StuInfo.StudentID == 0)
            {
                labMsg.Text = Rs.Messages.请输入卡号;
                PlaySound((int)SignInState.PleaseInput);
            }
            else
            {
                try
                {
                    // The school ID is parsed with int.Parse, so a non-numeric hidden value throws
                    // and ends up in the catch below; the student ID is passed as a string.
                    VELLEREN.Kernel.SignInClass.SignInResult res = VELLEREN.Kernel.SignInClass.InsertSignInTran(int.Parse(hfSchoolID.Value),-1,-1, StuInfo.StudentID.ToString());
                    if (res.Result == VELLEREN.Kernel.SignInState.No)
                    {
                        labMsg.Text = Rs.Messages.卡号不存在;
                        PlaySound((int)SignInState.No);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.NoLesson)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您没课;
                        PlaySound((int)SignInState.NoLesson);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.OK || res.Result == VELLEREN.Kernel.SignInState.NoPay)
                    {
                        if (res.AttendID > 0)
                        {
                            labMsg.Text = Rs.Messages.签到成功;
                            PlaySound((int)SignInState.OK);
                            swq.SystemMsg.Event_SignIn(res.StudentID, res.AttendID, "刷卡", null, swq.Tools.GetInt(hfSchoolID.Value, 0),0);
                        }
                        else
                        {
                            labMsg.Text = "签到失败，无法扣费。";
                            PlaySound((int)SignInState.Error);
                        }
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.SignIned)
                    {
                        labMsg.Text = Rs.Messages.对不起今天您已经签到了;
                        PlaySound((int)SignInState.SignIned);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.LessonEnd)
                    {
                        labMsg.Text = Rs.Messages.对不起您的课时已上完;
                        PlaySound((int)SignInState.LessonEnd);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.OutOK)
                    {
                        labMsg.Text = Rs.Messages.签退成功;
                        PlaySound((int)SignInState.OutOK);
                        swq.SystemMsg.Event_SignOut(res.StudentID, res.AttendID,null,null, swq.Tools.GetInt(hfSchoolID.Value, 0), 0);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.Invalid)
                    {
                        labMsg.Text = "不在刷卡时间内！";
                        // The literal codes 5, 6 and 7 are the ones PlaySound maps to its invalid
                        // and select-course sounds.
                        PlaySound(5);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.NoArrange1V1)
                    {
                        labMsg.Text = "发现多门一对一课程，请选择！";
                        PlaySound(6);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.Conflict)
                    {
                        labMsg.Text = "课程上课时间冲突，请选择！";
                        PlaySound(7);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.Repeat)
                    {
                        labMsg.Text = "请勿重复签退！";
                        PlaySound((int)SignInState.Repeat);
                    }
                    else if (res.Result == VELLEREN.Kernel.SignInState.NoOut)
                    {
                        labMsg.Text = "未签到无法签退！";
                        PlaySound((int)SignInState.NoOut);
                    }

                    // The class details are bound only for OK and SignIned; a NoPay success is
                    // shown without them.
                    if (res.Result == VELLEREN.Kernel.SignInState.OK || res.Result == VELLEREN.Kernel.SignInState.SignIned)
                    {
                        StuBind(res.AttendID);
                    }

                    if (res.Result == VELLEREN.Kernel.SignInState.NoArrange1V1)
                    {
                        repOne.DataSource = res.dtOneClass;
                        repOne.DataBind();

                        // repOne is bound again with its cleared source, so only the one-to-one
                        // list shows.
                        repCross.DataBind();
                    }

                    if (res.Result == VELLEREN.Kernel.SignInState.Conflict)
                    {
                        // The conflicting lesson times' LessonTimeIDs are gathered into a
                        // StringID, whose Ids then select the lessons and any existing attendance
                        // for the repeater.
                        StringID cl = new StringID();

                        SignInRows.ItemCollection clc = res.CrossLD;
                        foreach (SignInRows.Item clce in clc) { cl.Items.Add(clce.LessonTimeID); }

                        repCross.DataSource = VELLEREN.Kernel.SignInClass.GetUnnamedAndAttends(res.StudentID,cl.Ids);
                        repCross.DataBind();

                        repOne.DataBind();
                    }

                }
                catch (Exception ex)
                {
                    PlaySound((int)SignInState.Error);
                    // Any failure, including a bad school ID, shows the whole exception text after
                    // the error message.
                    labMsg.Text = Rs.Messages.出错 + ex.ToString();
                }
            }
        }

        /// <summary>
        /// 播放音频
        /// </summary>
        /// <param name="code">-3 请输入卡号，-2 失败，-1 未知卡号，0 无课，1 成功, 2 重复，3 超出课时, 4签退成功, 5 无效</param>
        private void PlaySound(int code)
        {
            // A code with no case leaves the path empty, so the player source points at the tools
            // folder itself.
            string sounPatch = "";

            switch (code)
            {
                case (int)SignInState.PleaseInput:
                    sounPatch = "Sound/pleaseinput.wav";
                    break;
                case (int)SignInState.Error:
                    sounPatch = "Sound/error.wav";
                    break;
                case (int)SignInState.No:
                    sounPatch = "Sound/notexist.wav";
                    break;
                case (int)SignInState.NoLesson:
                    sounPatch = "Sound/nought.wav";
                    break;
                case (int)SignInState.OK:
                    sounPatch = "Sound/succeed.wav";
                    break;
                case (int)SignInState.SuccessOne:
                    sounPatch = "Sound/ok.wav";
                    break;
                case (int)SignInState.SignIned:
                    sounPatch = "Sound/already.wav";
                    break;
                case (int)SignInState.LessonEnd:
                    sounPatch = "Sound/end.wav";
                    break;
                case (int)SignInState.OutOK:
                    sounPatch = "Sound/outsucceed.wav";
                    break;
                case 5:
                    sounPatch = "Sound/invalid.wav";
                    break;
                case 6:
                    sounPatch = "Sound/selectcourse.wav";
                    break;
                case 7:
                    sounPatch = "Sound/selectcourse.wav";
                    break;
                case (int)SignInState.Repeat:
                    sounPatch = "Sound/outsucceed.wav";
                    break;
                case (int)SignInState.NoOut:
                    sounPatch = "Sound/invalid.wav";
                    break;

            }

            // IE uses the 'bgsound' element, which plays when its src is set; other browsers use
            // the HTML5 element, which also needs an explicit play().
            if (swq.Web.CurrentBrowserKernel() == BrowserType.IE)
            {
                ScriptManager.RegisterStartupScript(this, typeof(System.String), @"___js",
                          @"document.getElementById('bgsound').src='../tools/" + sounPatch + "';", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, typeof(System.String), @"___js",
                          @"document.getElementById('html5_bgsound').src='../tools/" + sounPatch + "'; document.getElementById('html5_bgsound').play();", true);
            }
        }

        /// <summary>
        /// Fills the detail labels from one attendance; nothing changes when AttendID is 0 or less
        /// or when the query returns no row.
        /// </summary>
        private void StuBind(int AttendID)
        {
            if (AttendID > 0)
            {
                // getItems is read by position, so the column order here decides the indexes used
                // below: 0 ClassID, 1 ClassName, 2 ClassroomName, 3 StartDate, 4 EndDate, 5
                // Lessons.
                List<Object> items = pi.db.getItems(@"Select Class.ClassID,StuClass.ClassName, Class.ClassroomName, LessonTime.StartDate, LessonTime.EndDate, Attend.Lessons
                                                                                from Class,StuClass,Attend,LessonTime 
                                                                                where Class.ClassID = StuClass.ClassID 
                                                                                and StuClass.StuClassID = Attend.StuClassID 
                                                                                and LessonTime.LessonTimeID = Attend.LessonTimeID
                                                                                and Attend.AttendID =" + AttendID + "");

                if (items.Count > 0)
                {
                    labClassID.Text = "(" + items[0].ToString() + ")";
                    labClassName.Text = items[1].ToString();
                    labClassroomName.Text = items[2].ToString();
                    // The start is shown with its date and the end as a time only, in the form
                    // "yyyy-M-d HH:mm~HH:mm".
                    labTime.Text = ((DateTime)items[3]).ToString("yyyy-M-d HH:mm") + "~" + ((DateTime)items[4]).ToString("HH:mm");
                    labLessons.Text = items[5].ToString();
                }
            }
        }


        /// <summary>
        /// Formats a nullable end time for the lists; a DBNull becomes "...", and a value of 9:05
        /// becomes "09:05".
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }

        /// <summary>
        /// In the conflict list, a row that already has attendance (an integer AttendID above 0)
        /// gets a disabled "已签到" button; a DBNull AttendID leaves the button active.
        /// </summary>
        protected void repCross_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // 类型： 数据项
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView Row = e.Item.DataItem as DataRowView;

                if (Row["AttendID"] is int)
                {
                    if ((int)Row["AttendID"] > 0)
                    {
                        LinkButton lbnSelect = (LinkButton)e.Item.FindControl("lbnSelect");

                        lbnSelect.Enabled = false;
                        lbnSelect.CssClass = "btn btn-default";
                        lbnSelect.Text = "已签到";
                    }
                }
            }
        }

        /// <summary>
        /// CommandArgument is "studentID$lessonTimeID"; for example "15$230" records attendance for
        /// student 15 on lesson time 230 at the current time.
        /// </summary>
        protected void repCross_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                string[] arr = e.CommandArgument.ToString().Split('$');
                int sid = int.Parse(arr[0]);
                int lid = int.Parse(arr[1]);

                int AttendID = VELLEREN.Kernel.SignInClass.InsertCrossLDAttend(sid, lid, cDateTime.Now.ToString());
                if (AttendID > 0)
                {
                    // On success the choice list is cleared and the result is shown the same way
                    // as a direct sign-in, including the event and the school variables again.
                    repCross.DataSource = null;
                    repCross.DataBind();

                    StuBind(AttendID);

                    PlaySound((int)SignInState.OK);

                    swq.SystemMsg.Event_SignIn(sid, AttendID, "刷卡", null, swq.Tools.GetInt(hfSchoolID.Value, 0), 0);

                    labMsg.Text = "签到成功。";

                    swq.JScript.AddJs("_mt_sc", SchoolScript());
                }
                else
                {
                    PlaySound((int)SignInState.Error);
                    labMsg.Text = "签到失败。";
                }
            }
        }

        /// <summary>
        /// Same flow as the conflict list, except that the second part of "studentID$classID" is a
        /// class ID and the attendance is inserted as a one-to-one class.
        /// </summary>
        protected void repOne_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                string[] arr = e.CommandArgument.ToString().Split('$');
                int sid = int.Parse(arr[0]);
                int cid = int.Parse(arr[1]);
                int AttendID = VELLEREN.Kernel.SignInClass.InsertOneClassAttend(sid, cid, cDateTime.Now.ToString());
                if (AttendID > 0)
                {
                    repOne.DataSource = null;
                    repOne.DataBind();

                    StuBind(AttendID);

                    PlaySound((int)SignInState.OK);

                    swq.SystemMsg.Event_SignIn(sid, AttendID, "刷卡", null, swq.Tools.GetInt(hfSchoolID.Value, 0), 0);

                    labMsg.Text = "签到成功。";

                    swq.JScript.AddJs("_mt_sc", SchoolScript());
                }
                else
                {
                    PlaySound((int)SignInState.Error);
                    labMsg.Text = "签到失败。";
                }
            }
        }
    }
}
