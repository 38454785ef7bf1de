/*
 * Builds the logged-in start page. Page_Load attaches onclick scripts to shortcut cells and hides
 * some of them by group and role. It binds announcements, online users, the user's open tasks and
 * count-based reminders. On the first request it runs housekeeping: auto attendance, hourly data
 * and media cleanup, and grade upgrades. Each job is gated by a timestamp on dbInfo and wrapped in
 * Application.Lock, so concurrent requests run each job one at a time. Last, it fills the notice
 * cell from shared values on swq: cached service info, a prefixed broadcast message and a
 * licence-expiry warning.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.frame
{
    public partial class ReadMe : VELLEREN.autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected HtmlTableCell tdMsg;
        protected Literal litMsg;
        protected HtmlTableCell tdSignln;
        protected HtmlTableCell tdWWZ;
        protected HtmlTableCell tdDYXZ;
        protected HtmlTableCell tdMTWX;
        protected HtmlTableCell tdWX;
        protected HtmlTableCell tdMTS;
        protected HtmlTableCell tdMobile;
        protected HtmlTableCell tdFK;
        protected HtmlTableCell tdGD;
        protected HtmlTableCell tdPX;
        protected HtmlTableCell tdHelp;
        protected Literal litMTMedia;
        protected DataList dalAnns;
        protected Literal litPagerButton2;
        protected Repeater Repeater1;
        protected Repeater repTask;
        protected Literal litPagerButton3;
        protected Label labCount;
        protected DataList DataList1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {

            swq.JScript.regWin();
            swq.JScript.RegIE6();
            tdSignln.Attributes.Add("onclick", swq.JScript.OpenWin("../mobile/tools/IDSignIn.aspx", 800, 500, true));
            tdWWZ.Attributes.Add("onclick", "window.open('" + swq.SiteUrl + "')");
            tdDYXZ.Attributes.Add("onclick", "__mt_open('http://www.softvendor.example/down/MT_IEBHO5.0.rar','_self');");
            tdMTWX.Attributes.Add("onclick", "window.open('ToMTWX.aspx','_blank');");
            tdWX.Attributes.Add("onclick", "window.open('../weixin/readme.aspx','_blank');");
            tdMTS.Attributes.Add("onclick", "window.open('ToMTService.aspx','_blank');");
            tdFK.Attributes.Add("onclick", "onClickLink(this,'../user/PostUseReport.aspx');");
            tdGD.Attributes.Add("onclick", "window.open('ToMTService.aspx?action=gd','_blank');");
            tdPX.Attributes.Add("onclick", "window.open('ToMTService.aspx?action=px','_blank');");
            tdHelp.Attributes.Add("onclick", "__mt_open('../readme.aspx','_blank');");
            // The mobile login link is absolute, built from swq.URLAuthority and
            // swq.SystemVirtualPath, so it does not depend on this page's folder.
            tdMobile.Attributes.Add("onclick", string.Format("__mt_open('{0}','_blank');", swq.URLAuthority+swq.SystemVirtualPath+ "mobile/login.aspx"));
            // A user in group 1 or holding role 8 keeps every cell. Anyone else loses tdMTS,
            // tdMTWX and tdSignln, because inside this block the inner group check is always true.
            if (!UserInfo.UserGroupContains(1) && !UserInfo.PurviewRoleContains(8))
            {

                tdMTS.Visible = false;
                if (!UserInfo.UserGroupContains(1))
                {
                    tdMTWX.Visible = false;
                    tdSignln.Visible = false;

                }

            }

            ClearAndTrack();
            BindAnn();
            // Bind clears stale online entries before listing the Online table, so the count shown
            // excludes them.
            Bind();
            BindTask();
            // GetReminder returns only reminders that apply to this user and have a positive
            // count, plus an error row for any reminder whose query failed.
            DataTable rem = GetReminder();
            if (rem.Rows.Count > 0)
            {
                Repeater1.DataSource = rem;
                Repeater1.DataBind();
                

                // The emitted script always sets ismsg to true, because this branch only runs when
                // at least one reminder row exists.
                ClientScript.RegisterStartupScript(typeof(string), "__swjs_msgbox", string.Format("var ismsg={0};", rem.Rows.Count > 0 ? "true" : "false"), true);
            }

            // Housekeeping runs only on the initial request, not on postbacks.
            if (!IsPostBack)
            {
                // c selects which attendance kinds the job handles. Both settings at 1 gives -1,
                // only AutoAbsent gives 0, and only AutoAbsent1v1 gives 1.
                if (swq.AutoAbsent == 1 || swq.AutoAbsent1v1 == 1)
                {
                    int c = -1;
                    if (swq.AutoAbsent == 1 && swq.AutoAbsent1v1 == 1) c = -1;
                    else if (swq.AutoAbsent == 1) c = 0;
                    else c = 1;

                    // The check and the timestamp update sit inside one lock, so only one request
                    // per interval runs the job. For example, with a 30-minute interval and a last
                    // run 20 minutes ago, the check fails and the job is skipped.
                    Application.Lock();
                    if (dbInfo.LastAutoAttendDate < cDateTime.Now.AddMinutes(-swq.AutoAbsentInterval))
                    {
                        // The range starts AutoAbsentBeforeDaysLater days back, as a short date,
                        // and is cut off AutoAbsentBeforeHours hours before now.
                        VELLEREN.Kernel.AttendManager.ExeAutoAbsent(cDateTime.Now.AddDays(-swq.AutoAbsentBeforeDaysLater).ToString("d"), cDateTime.Now.AddHours(-swq.AutoAbsentBeforeHours).ToString(),c);
                        VELLEREN.db.Sys.UpdateLastAutoAttendDate();
                    }
                    Application.UnLock();
                }
                Application.Lock();
                // Mode 2 derives c the same way but runs at most once a minute over the last seven
                // days. It shares LastAutoAttendDate with mode 1, so a run of either mode resets
                // the timer for both.
                if (swq.AutoAbsent == 2 || swq.AutoAbsent1v1 == 2)
                {
                    int c = -1;
                    if (swq.AutoAbsent == 2 && swq.AutoAbsent1v1 == 2) c = -1;
                    else if (swq.AutoAbsent == 2) c = 0;
                    else c = 1;

                    if (dbInfo.LastAutoAttendDate < cDateTime.Now.AddMinutes(-1))
                    {
                        VELLEREN.Kernel.AttendManager.ExeAutoAttend(cDateTime.Now.AddDays(-7).ToString("d"), cDateTime.Now.ToString(), c);
                        VELLEREN.db.Sys.UpdateLastAutoAttendDate();
                    }
                }
                Application.UnLock();
                // The hourly cleanup block is gated on LastClearDate being more than 60 minutes
                // old.
                if (dbInfo.LastClearDate < cDateTime.Now.AddMinutes(-60))
                {
                    Application.Lock();
                    VELLEREN.db.LocalMsg.delAppMsg(swq.AppCleanupTime);
                    VELLEREN.db.App.delAppMsg(720);
                    VELLEREN.db.App.delAppTopic(720);
                    VELLEREN.Kernel.SignInClass.delSignLog(3);
                    // LastClearDate is updated right after the deletes and before the media
                    // cleanup, so a later failure does not cause a rerun within the hour.
                    VELLEREN.db.Sys.UpdateLastClearDate();
                    Application.UnLock();
                    Application.Lock();
                    try
                    {
                        VELLEREN.db.Potential.ClearPrivate();
                        DataTable dt = VELLEREN.db.wx_Msgs.GetClearMsgs();
                        // Only messages whose DownLoad flag is 1 have local files. For msgID 42
                        // with PicUrls "a,b", the files 42_a.jpg and 42_b.jpg are removed; an
                        // empty PicUrls yields a single "42_.jpg" check.
                        foreach (DataRow dr in dt.Rows)
                        {
                            if ((int)dr["DownLoad"] == 1)
                            {
                                int msgID = (int)dr["msgID"];
                                String PicUrls = swq.Data.GetString(dr["PicUrls"], "");

                                foreach (String mid in PicUrls.Split(','))
                                {
                                    // Each delete has its own try, so one locked or missing file
                                    // is logged without stopping the rest.
                                    try
                                    {
                                        String file = swq.SystemPhysicalPath + "/weixin/downmedia/" + msgID + "_" + mid + ".jpg";
                                        if (System.IO.File.Exists(file))
                                            System.IO.File.Delete(file);
                                    }
                                    catch (Exception ex)
                                    {
                                        swq.Web.SetLog("删除微信媒体失败：" + ex.ToString());
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        swq.Web.SetLog("清理数据失败：" + ex.ToString());
                    }
                    Application.UnLock();

                    Application.Lock();
                    try
                    {
                        // This second sweep deletes any .jpg in downmedia last written more than
                        // 15 days ago, whether or not a message row still refers to it.
                        System.IO.DirectoryInfo thisDir = new System.IO.DirectoryInfo(swq.SystemPhysicalPath + "/weixin/downmedia/");


                        foreach (System.IO.FileSystemInfo myfile in thisDir.GetFiles("*.jpg"))
                        {
                            if (myfile.LastWriteTime < cDateTime.Now.AddDays(-15))
                            {
                                String fileName = myfile.FullName; //文件全名

                                if (System.IO.File.Exists(fileName))
                                    System.IO.File.Delete(fileName);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        swq.Web.SetLog("删除微信媒体失败：" + ex.ToString());
                    }

                    Application.UnLock();


                    // The clock is started only inside the hourly block and only when swq.wx is
                    // positive.
                    if(swq.wx>0){
                        swq.Web.StartWXClock(10);
                    }


                }
                // The grade upgrades use the same LastClearDate but a 30-second threshold, so they
                // can run much more often than the cleanup.
                if (dbInfo.LastClearDate < cDateTime.Now.AddSeconds(-30))
                {
                    Application.Lock();
                    VELLEREN.Kernel.StudentManager.Grade.Upgrade();
                    VELLEREN.Kernel.PotentialManager.Grade.Upgrade();
                    Application.UnLock();
                }



                // 清除下单未支付的记录
                VELLEREN.Kernel.StuBuyManager.ClearNotPayment(swq.PayMinutes);
            }

            // Any error while building the notice area is swallowed, so the rest of the page still
            // renders.
            try
            {

                // Service info is read from disk once and kept in swq.MTAD for all requests. An
                // empty or missing file leaves it empty, so the file is tried again on the next
                // request.
                if (string.IsNullOrEmpty(swq.MTAD))
                {
                    Application.Lock();
                    swq.MTAD = ReadServiceInfo();
                    Application.UnLock();
                }
                litMTMedia.Text = swq.MTAD;



                if (!string.IsNullOrEmpty(swq.CytaniaMsg))
                {
                    // The "ann:" prefix shows the rest of the text as a notice. For "ann:A|B", the
                    // '|' splits it into the items "A" and "B", which are rendered as a scrolling
                    // list by ADGroup.
                    if (swq.CytaniaMsg.StartsWith("ann:"))
                    {
                        litMsg.Text = swq.CytaniaMsg.Substring(4);
                        tdMsg.Visible = true;

                        if (swq.CytaniaMsg.Contains("|"))
                        {
                            var msgx = swq.CytaniaMsg.Substring(4);
                            string[] ss = msgx.Split('|');
                            litMsg.Text = ADGroup(ss);
                            tdMsg.Visible = true;
                        }

                    }
                    else if (swq.CytaniaMsg.StartsWith("sy:"))
                    {
                        // A message with the "sy:" prefix is not shown here. It is stored in
                        // swq.SyMsg with every "sy:" occurrence removed.
                        swq.SyMsg = swq.CytaniaMsg.Replace("sy:", "");
                    }
                }
                // The licence warning overwrites any notice set above. It appears once expiry is
                // seven days away or less, including after expiry has passed.
                if (Chl.AvailableDate is DateTime)
                {
                    DateTime dt = (DateTime)Chl.AvailableDate;
                    if (dt.AddDays(-7) < cDateTime.Now)
                    {
                        litMsg.Text = "您的授权将于" + dt.ToString("d") + "日到期，为了不影响您的正常使用，请及时续费！官方网址：<a href='http://www.softvendor.example' target='_blank'>http://www.softvendor.example</a>";
                        tdMsg.Visible = true;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 读取服务信息。
        /// </summary>
        /// <returns></returns>
        private string ReadServiceInfo()
        {
            // Returns an empty string when serviceinfo.txt does not exist.
            string datas = "";
            string file = swq.SystemTempPath + "serviceinfo.txt";
            if (System.IO.File.Exists(file))
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(file);
                datas = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }
            return datas;
        }

        /// <summary>
        /// 判断当前用户是否有提醒可阅
        /// </summary>
        /// <returns></returns>
        private DataTable GetReminder()
        {
            // The result copies the cached reminder schema and adds NumCount, so rows keep every
            // source column plus the per-user count.
            DataTable dt = swq.Cache.GetReminder();
            DataTable ndt = dt.Clone();
            ndt.Columns.Add("NumCount", typeof(int));
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    bool read = IsRead((int)row["Allow"] != 0 ? true : false, row["GroupAndUsers"].ToString());
                    if (read)
                    {
                        DataRow exrow = ndt.NewRow();
                        foreach (DataColumn column in dt.Columns)
                        {
                            exrow[column.ColumnName] = row[column.ColumnName];
                        }
                        string contentSql = row["CountSql"].ToString();
                        // A CountSql shorter than 10 characters counts as absent. The text from
                        // SearchClass.GetRemind is then split on the separator, and its first
                        // segment is used as the count query; GetNavigateUrl uses the second
                        // segment.
                        if (string.IsNullOrEmpty(contentSql) || contentSql.Length < 10)
                        {
                            contentSql = SearchClass.GetRemind((int)row["ReminderID"]);
                            string[] contentSqls = System.Text.RegularExpressions.Regex.Split(contentSql, "==========");
                            contentSql = contentSqls[0];
                        }
                        if (string.IsNullOrEmpty(contentSql))
                        {
                            continue;
                        }

                        // The count query is built by SqlFunction from the user's SchoolID and
                        // UserID, so each user gets their own count.
                        exrow["NumCount"] = db.Reminder.GetCount(new SqlFunction(contentSql, UserInfo.SchoolID, UserInfo.UserID, 0).OutSql);
                        if ((int)exrow["NumCount"] > 0)
                        {
                            // Message is a format string. With a count of 3, "{0} items" becomes a
                            // red 3 followed by "items". Rows with a count of zero are dropped.
                            exrow["Message"] = string.Format((string)exrow["Message"], "<span style='color:red'>" + exrow["NumCount"] + "</span>");
                            ndt.Rows.Add(exrow);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a bad format string or query, adds a row whose
                    // Message names the ReminderID. NumCount stays unset in that row.
                    DataRow exrow = ndt.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        exrow[column.ColumnName] = row[column.ColumnName];
                    }
                    exrow["Message"] = "<span style='color:red'>ERROR：" + row["ReminderID"] + "号提醒语法有错误。</span>";
                    ndt.Rows.Add(exrow);
                    swq.Web.SetLog(ex);

                }
            }
            return ndt;
        }

        private void Bind()
        {
            swq.Web.ClearOverdueOnline(10);
            VirtualRecord my = new VirtualRecord();
            my.PageSize = 20;
            my.Mobile = true;
            my.autoPageSize = false;
            DataList1.DataSource = bind(my);
            DataList1.DataBind();

            // The pager text and labCount are read after the data call, so they reflect that
            // query's paging state on my.
            litPagerButton.Text = Pager.PagerButton(my);
            this.labCount.Text = my.RecordCount.ToString();
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                comm.CommandText = "Select * from Online order by UserID desc";

                // Pager.accRecord runs inside the using block, so the connection is open during
                // the query and closed when the method returns.
                DataTable dt = Pager.accRecord(comm, record);
                return dt;
            }
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns a javascript: link for a reminder. When contentSql is shorter than 10
        /// characters, the second separated segment of the stored reminder text is used; if there
        /// is no separator, the whole text is kept. A non-empty navigateUrl wins and is prefixed
        /// with SystemVirtualPath. Otherwise, non-empty SQL links to Reminder.aspx for that
        /// ReminderID. If both are empty, the link target is empty.
        /// </summary>
        public string GetNavigateUrl(object contentSql, object navigateUrl, object reminderID)
        {

            string csql = contentSql.ToString();
            if (string.IsNullOrEmpty(csql) || csql.Length < 10)
            {
                csql = SearchClass.GetRemind((int)reminderID);
                string[] csqls = System.Text.RegularExpressions.Regex.Split(csql, "==========");
                if (csqls.Length > 1)
                    csql = csqls[1];
            }
            contentSql = csql;

            string navigateUrls = "";
            if (!string.IsNullOrEmpty(navigateUrl.ToString()))
            {
                navigateUrls = swq.SystemVirtualPath + navigateUrl;
            }
            else if (!string.IsNullOrEmpty(contentSql.ToString()))
            {
                navigateUrls = string.Format("../User/Reminder.aspx?ReminderID={0}", reminderID);
            }
            return string.Format("javascript:onClickLink(this, '{0}')", navigateUrls);
        }

        public string GetStatusUrl(object taskID)
        {
            // The current path and query are passed as GetUrl, so the task reply page receives
            // this page's address.
            String gu = string.Format("../Task/TaskReply.aspx?TaskID={0}&GetUrl={1}", taskID, swq.Web.PathAndQuery());
            return string.Format("javascript:onClickLink(this, '{0}')", gu);
        }




        public string JsOpen(string url, string winname, int width, int height)
        {
            // The window name is winname with "QQ_" prepended, and the last argument to openwindow
            // is always 'no'.
            string value = "javascript:void(openwindow('" + url + "', 'QQ_" + winname + "', "
                   + width + "," + height + ",'no')); ";
            return value;
        }

        #region -----------------通告管理

        /// <summary>
        /// The announcement list has 5 per page and uses the PageName "p"; the task list uses "_p".
        /// </summary>
        private void BindAnn()
        {
            VirtualRecord my = new VirtualRecord();
            my.PageSize = 5;
            my.Mobile = true;
            my.autoPageSize = false;
            my.PageName = "p";
            dalAnns.DataSource = bindAnn(my);
            dalAnns.DataBind();

            litPagerButton2.Text = Pager.PagerButton(my);
        }

        private DataTable bindAnn(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                // Only announcements with Viewer 1 or 2 are listed, newest first.
                comm.CommandText = "Select * From Ann where Viewer in (1,2) order by DateAndTime desc";

                DataTable dt = Pager.accRecord(comm, record);
                return dt;
            }
        }
        #endregion

        /// <summary>
        /// Returns HTML for a one-line ticker: a style block, a ul with the fixed id "list" holding
        /// one li per message, and a script. Every 1 ms the script scrolls the list 2 px. At each
        /// 20 px step it moves the first li to the end, resets the scroll and waits 6000 ms;
        /// hovering pauses it. Because numpergroup is 1, lack always works out to 1, so one empty
        /// li is always appended.
        /// </summary>
        private string ADGroup(string[] msgs)
        {
            StringBuilder sb = new StringBuilder();
            string style = @"
                <style type=""text/css"">
                ul, li {
                    margin:0;
                    padding:0;
                    font-size:12px;

                }

                ul {
                    height:20px;
                    overflow:hidden;
                }

                ul li {
                    line-height:20px;
                    height:20px;
                }
                </style>";
            sb.AppendLine(style);


            sb.AppendLine("<ul id=\"list\">");
            foreach (string m in msgs)
            {
                sb.AppendLine("    <li>" + m + "</li>");
            }
            sb.AppendLine("</ul>");
           
            string ad = @"
            <script type=""text/javascript"">
            function scroll(element, delay, speed, lineHeight) {
            var numpergroup = 1;
            var slideBox = (typeof element == 'string') ? document.getElementById(element) : element;
            var delay = delay || 1000;
            var speed = speed || 20;
            var lineHeight = lineHeight || 20;
            var tid = null, pause = false;
            var liLength = slideBox.getElementsByTagName('li').length;
            var lack = numpergroup - liLength % numpergroup;
            for (i = 0; i < lack; i++)
            {
            slideBox.appendChild(document.createElement(""li""));
            }
            var start = function() {
            tid = setInterval(slide, speed);
            }
            var slide = function() {
            if (pause) return;
            slideBox.scrollTop += 2;
            if (slideBox.scrollTop % lineHeight == 0)
            {
            clearInterval(tid);
            for (i = 0; i < numpergroup; i++)
            {
                slideBox.appendChild(slideBox.getElementsByTagName('li')[0]);
            }
            slideBox.scrollTop = 0;
            setTimeout(start, delay);
            }
            }
            slideBox.onmouseover = function(){ pause = true; }
            slideBox.onmouseout = function(){ pause = false; }
            setTimeout(start, delay);
            }
            scroll('list', 6000, 1, 20);

            </script> ";
            sb.AppendLine(ad);
            return sb.ToString();
        }

        #region -----------------我的任务
        /// <summary>
        /// Shows the current user's tasks with status 0 or 1, 5 per page, without a total page
        /// count.
        /// </summary>
        private void BindTask()
        {
            VirtualRecord my = new VirtualRecord();
            my.PageSize = 5;
            my.PageName = "_p";
            my.AllShow = false;   // 是否显示总页数
            my.autoPageSize = false;



            repTask.DataSource = bindTask(my, "0,1", UserInfo.UserID);
            repTask.DataBind();

            litPagerButton3.Text = Pager.PagerButton(my);
        }

        private DataTable bindTask(VirtualRecord record, string StatusID, int UserID)
        {
            // Returns null when StatusID is empty or is not an integer list according to
            // swq.Tools.StrIntArray, so only a checked list reaches the IN clause.
            if (string.IsNullOrEmpty(StatusID)) return null;
            if (!swq.Tools.StrIntArray(StatusID)) return null;

            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                comm.CommandText = "Select * from Task where ToUserID = " + UserID + " and StatusID in (" + StatusID + ") order by DateAndTime desc";

                DataTable dt = Pager.accRecord(comm, record);
                return dt;
            }
        }

        protected void repTask_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header and footer items are skipped. Status 0, 1 and 2 set the label text and a
            // label CSS class; any other status leaves hlkState unchanged.
            if (e.Item.ItemType == ListItemType.Item | e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int qiao = (int)dr["StatusID"];
                HyperLink hlk = (HyperLink)e.Item.FindControl("hlkState");

                switch (qiao)
                {
                    case 0:
                        hlk.Text = "未处理";
                        hlk.CssClass = "label label-warning";
                        break;
                    case 1:
                        hlk.Text = "办理中";
                        hlk.CssClass = "label label-info";
                        break;
                    case 2:
                        hlk.Text = "已完成";
                        hlk.CssClass = "label label-success";
                        break;
                }

            }

        }
        #endregion

    }
}
