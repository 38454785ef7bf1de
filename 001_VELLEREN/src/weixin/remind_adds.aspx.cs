/*
 * Stores WeChat template-message ids against reminder types and shapes the reminder grid's edit
 * row. btnF_Click splits free pasted text into tokens, pairs a known template title from MB() with
 * a long id-like token, and rewrites the text box as one "name,id" line per pair. btnAdd_Click
 * parses those lines again, updates each reminder through db.wx_Remind.UpdateRemind, removes the
 * "caWXRemind" cache entry and queues the parent.post() script. GridView1_RowDataBound uses
 * RemindID to choose the edit row's template tooltip, its time values and which setting panels
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace VELLEREN.weixin
{
    public partial class remind_adds : autoUserInfo
    {
        /// <summary>
        /// A page object is created for each request, so this list starts empty on every postback
        /// and holds only the pairs found by the current click handler.
        /// </summary>
        List<MBInfo> mbs = new List<MBInfo>();
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限); CallPurview(Purviews.系统_系统管理员_系统提醒);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        void Bind()
        {

        }

        /// <summary>
        /// Returns the template layout text for RemindID 1 to 15, which is shown as the template-id
        /// box's tooltip; any other id falls through to "".
        /// </summary>
        private String GetTip(int rid)
        {
            switch (rid)
            {
                case 1: return @"
学员考勤通知
编号：OPENTM406792304
{ { first.DATA} }
状态：{ { keyword1.DATA} }
上课时间：{ { keyword2.DATA} }
上课班级：{ { keyword3.DATA} }
上课老师：{ { keyword4.DATA} }
{ { remark.DATA} }
"; 
                case 2: return @"
签退成功通知
编号：OPENTM409817962
{ { first.DATA} }
签退时间：{ { keyword1.DATA} }
签退类型：{ { keyword2.DATA} }
签退课程：{ { keyword3.DATA} }
{ { remark.DATA} }
";
                case 3: return @"
注册成功通知
编号：OPENTM408742674
{ { first.DATA} }
登录账号：{ { keyword1.DATA} }
密码：{ { keyword2.DATA} }
{ { remark.DATA} }
";
                case 4: return @"
选班成功通知
编号：OPENTM416729611
{{first.DATA}}
班级名称：{{keyword1.DATA}}
主讲老师：{{keyword2.DATA}}
开班日期：{{keyword3.DATA}}
上课规律：{{keyword4.DATA}}
上课教室：{{keyword5.DATA}}
{{remark.DATA}}
";
                case 5: return @"
充值成功通知
编号：OPENTM401498850
{ { first.DATA} }
充值类型：{{keyword1.DATA}}
充值订单号：{{keyword2.DATA}}
充值金额：{{keyword3.DATA}}
充值时间：{{keyword4.DATA}}
{ { remark.DATA} }
";
                case 6: return @"
消费成功通知
编号：OPENTM407136723
{ { first.DATA} }
消费时间：{ { keyword1.DATA} }
消费单号：{ { keyword2.DATA} }
消费金额：{ { keyword3.DATA} }
{ { remark.DATA} }
";
                case 7: return @"
作业布置通知
编号：OPENTM406772653
{{first.DATA}}
截止时间：{{keyword1.DATA}}
作业内容：{{keyword2.DATA}}
作业要求：{{keyword3.DATA}}
{{remark.DATA}}
";
                case 8: return @"
放假通知
编号：OPENTM204323012
{{first.DATA}}
学校：{{keyword1.DATA}}
发布时间：{{keyword2.DATA}}
发布人：{{keyword3.DATA}}
放假详情：{{keyword4.DATA}}
{{remark.DATA}}
";
                case 9: return @"
上课时间调整通知
编号：OPENTM205990150
{{first.DATA}}
所在班级：{{keyword1.DATA}}
调课原因：{{keyword2.DATA}}
上课时间调整到：{{keyword3.DATA}}
{{remark.DATA}}

";
                case 10: return @"
生日学员通知
编号：-------
{ { first.DATA} }
学员：{{keyword1.DATA}}
生日：{{keyword2.DATA}}
祝贺语：{{keyword3.DATA}}
祝贺人：{{keyword4.DATA}}
{ { remark.DATA} }
";
                case 11: return @"
上课提醒通知
编号：OPENTM206931431
{{first.DATA}}
课程名称：{{keyword1.DATA}}
上课时间：{{keyword2.DATA}}
上课地点：{{keyword3.DATA}}
{{remark.DATA}}

";
                case 12: return @"
考勤异常通知
编号：OPENTM414374360
{{first.DATA}}
异常时间：{{keyword1.DATA}}
异常情况：{{keyword2.DATA}}
{{remark.DATA}}
";
                case 13: return @"
学习报告提醒
编号：OPENTM415124923
{{first.DATA}}
姓名：{{keyword1.DATA}}
学习表现：{{keyword2.DATA}}
{{remark.DATA}}
";
                case 14: return @"
作品完成通知
编号：OPENTM408235817
{{first.DATA}}
学员姓名：{{keyword1.DATA}}
作品名称：{{keyword2.DATA}}
时间：{{keyword3.DATA}}
{{remark.DATA}}

";

                case 15: return @"
校园文化活动通知
编号：-------
{ { first.DATA} }
活动介绍：{{keyword1.DATA}}
发布人：{{keyword2.DATA}}
学校名称：{{keyword3.DATA}}
{ { remark.DATA} }
";
            }
            return "";
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {

        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
            // Only a row in edit mode has these controls; they are cast and used without null
            // checks, so the edit template must contain every one of them.
            if (swq.Web.IsEdit(e.Row))
            {
                Panel panStartDays = (Panel)e.Row.FindControl("panStartDays");
                Panel panHours = (Panel)e.Row.FindControl("panHours");
                Panel panTimes = (Panel)e.Row.FindControl("panTimes");
                Panel panMaxCount = (Panel)e.Row.FindControl("panMaxCount");
                Panel panSMS = (Panel)e.Row.FindControl("panSMS");

                DropDownList ddlStartDays = (DropDownList)e.Row.FindControl("ddlStartDays");
                DropDownList ddlLockState = (DropDownList)e.Row.FindControl("ddlLockState");
                DropDownList ddlHS = (DropDownList)e.Row.FindControl("ddlHS");
                DropDownList ddlHE = (DropDownList)e.Row.FindControl("ddlHE");
                DropDownList ddlHour = (DropDownList)e.Row.FindControl("ddlHour");
                DropDownList ddlMin = (DropDownList)e.Row.FindControl("ddlMin");
                DropDownList ddlMaxCount = (DropDownList)e.Row.FindControl("ddlMaxCount");

                CheckBox cbxSMS = (CheckBox)e.Row.FindControl("cbxSMS");
                TextBox tbxTemplate_id = (TextBox)e.Row.FindControl("tbxTemplate_id");

                // DataItem is cast to DataRowView, so the grid must be bound to a DataTable or
                // DataView. RemindID, StartDays and sms are unboxed to int, so those columns must
                // hold non-null ints.
                DataRowView drv = (DataRowView)e.Row.DataItem ;
                int rid = (int)drv["RemindID"];
                int StartDays = (int)drv["StartDays"];

                tbxTemplate_id.Attributes.Add("title", GetTip( rid));

                // RemindTime may be "H:M" or "A-B", and '-' wins if both appear because it is
                // checked second. For example, "8:30" gives {"8","30"} and "9-18" gives
                // {"9","18"}. An empty value, or one with neither separator, keeps {"0","0"}.
                string RemindTime = drv["RemindTime"].ToString();
                string[] Times = new string[] { "0", "0" };
                if (!string.IsNullOrEmpty(RemindTime))
                {
                    if (RemindTime.Contains(":")) { Times = RemindTime.Split(':'); }
                    if (RemindTime.Contains("-")) { Times = RemindTime.Split('-'); }
                }

                swq.Web.Selected(ddlMaxCount, drv["MaxRemindCount"]);
                // Any non-zero sms value checks the box.
                cbxSMS.Checked = (int)drv["sms"] == 0 ? false : true;

                // Reminders 7, 8, 9, 13 and 14 get lock state "1" fixed and every setting panel
                // hidden, so only the template id stays editable. Reminder 10 shows the hour and
                // minute time, 11 shows the start days plus the time, and 12 reads Times as a
                // start and end hour. The default case hides the panels like the first group but
                // leaves lock state editable.
                switch ((int)drv["RemindID"])
                {
                    case 7:
                    case 8:
                    case 9:
                    case 13:
                    case 14:
                        ddlLockState.SelectedValue = "1";
                        ddlLockState.Enabled = false;
                        panStartDays.Visible = false;
                        panHours.Visible = false;
                        panTimes.Visible = false;
                        panMaxCount.Visible = false;

                        cbxSMS.Checked = false;
                        panSMS.Visible = false;

                        break;
                    case 10:
                        swq.Web.Selected(ddlHour, Times[0]);
                        swq.Web.Selected(ddlMin, Times[1]);

                        panStartDays.Visible = false;
                        panHours.Visible = false;
                        panMaxCount.Visible = false;
                        break;
                    case 11:
                        swq.Web.Selected(ddlStartDays, StartDays);
                        swq.Web.Selected(ddlHour, Times[0]);
                        swq.Web.Selected(ddlMin, Times[1]);

                        panHours.Visible = false;
                        panMaxCount.Visible = false;
                        break;
                    case 12:
                        swq.Web.Selected(ddlHS, Times[0]);
                        swq.Web.Selected(ddlHE, Times[1]);

                        panStartDays.Visible = false;
                        panTimes.Visible = false;
                        panMaxCount.Visible = false;
                        break;
                    default:
                        panStartDays.Visible = false;
                        panHours.Visible = false;
                        panTimes.Visible = false;
                        panMaxCount.Visible = false;

                        cbxSMS.Checked = false;
                        panSMS.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns client-side onclick script text that points at mbread.aspx; morePage chooses
        /// onClickLink over onClickOpenLink.
        /// </summary>
        public string GetUrl(bool morePage)
        {
            if (morePage)
            {
                string home = string.Format("{0}weixin/mbread.aspx", swq.SystemVirtualPath);
                return string.Format("onClickLink(this, '{0}')", home);
            }
            else
            {
                string home = string.Format("{0}weixin/mbread.aspx", swq.SystemVirtualPath);
                return string.Format("onClickOpenLink(this, '{0}')", home);
            }
        }

        /// <summary>
        /// Maps a template title to its RemindID, and titles must match exactly after trimming. Ids
        /// 10, 12 and 15 have no entry, so pasting cannot set them.
        /// </summary>
        public Dictionary<string,int> MB()
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            dic.Add("学员考勤通知", 1);
            dic.Add("签退成功通知", 2);
            dic.Add("注册成功通知", 3);
            dic.Add("选班成功通知", 4);
            dic.Add("充值成功通知", 5);
            dic.Add("消费成功通知", 6);
            dic.Add("作业布置通知", 7);
            dic.Add("放假通知", 8);
            dic.Add("上课时间调整通知", 9);
            dic.Add("上课提醒通知", 11);
            dic.Add("学习报告提醒", 13);
            dic.Add("作品完成通知", 14);

            return dic;
        }

        /// <summary>
        /// The pattern is not anchored, so any input that contains at least one character from the
        /// class matches. The length check in btnF_Click is what tells real ids apart from other
        /// tokens.
        /// </summary>
        public bool IsMBID(string input)
        {
            string exp = @"[a-zA-Z0-9-_]+";

            return Regex.IsMatch(input, exp);
        }

        public class MBInfo
        {
            public string Name = "";
            public string MBID = "";

            /// <summary>
            /// A pair is complete only when both the title and the id are non-empty.
            /// </summary>
            public bool OK()
            {
                if (!string.IsNullOrEmpty(this.Name) && !string.IsNullOrEmpty(this.MBID))
                {
                    return true;
                }
                return false;
            }
        }


        protected void btnF_Click(object sender, EventArgs e)
        {
            Dictionary<string, int> dic = MB();

            string input = tbxAdds.Text;
            // Runs of spaces become tabs, and the split then breaks on CR, LF or tab, so each
            // title and id becomes its own token. For example, "作业布置通知   " followed by a
            // 22-character id gives those two tokens. Splitting "\r\n" also yields empty tokens,
            // which fail both tests below.
            input = Regex.Replace(input, " +", "\t", RegexOptions.Multiline);
            
            string[] arr = Regex.Split(input, "[\r\n]|\t", RegexOptions.Compiled);

            // Title and id can arrive in either order; once both are set, the pair is stored and a
            // fresh one started. If two ids come before a title, the later id replaces the earlier
            // one.
            MBInfo info = new MBInfo();
            foreach (string a in arr)
            {
                // Id tokens must be longer than 20 characters. Title tokens must equal an MB() key
                // after trimming.
                if (a.Length > 20 && IsMBID(a.Trim()))
                {
                    info.MBID = a;

                    if (info.OK())
                    { mbs.Add(info); info = new MBInfo(); }
                }
                if (dic.ContainsKey(a.Trim()))
                {
                    info.Name = a;
                    if (info.OK())
                    {
                        mbs.Add(info);

                        info = new MBInfo();
                    }
                }
            }
            // The box is rewritten only when at least one pair was found; otherwise the pasted
            // text is left as it was and the message is blank. Each pair becomes "name,id"
            // followed by CRLF, the format btnAdd_Click parses.
            labMsg.Text = "";
            if (mbs.Count > 0)
            {
                tbxAdds.Text = ""; labMsg.Text = "成功识别到" + mbs.Count + "个模板ID。";
            } 
            foreach (MBInfo b in mbs)
            {
                tbxAdds.Text += b.Name + "," + b.MBID + "\r\n";
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Dictionary<string, int> dic = MB();

            string input = tbxAdds.Text;

 
            // Lines are split on CRLF exactly. A line counts only if it has exactly one comma, a
            // known title and an id that passes IsMBID.
            string[] arr = Regex.Split(input, "\r\n", RegexOptions.Compiled);


            foreach (string a in arr)
            {
                string[] arrb = a.Split(',');
                if (arrb.Length == 2)
                {
                    if(dic.ContainsKey(arrb[0].Trim()) && IsMBID(arrb[1].Trim()))
                    {
                        MBInfo info = new MBInfo();
                        info.Name = arrb[0].Trim();
                        info.MBID = arrb[1].Trim();
                        mbs.Add(info);
                    }
                }
            }

            // Updates run in line order, one call per accepted line, so a title listed twice is
            // updated twice and the later id is written last.
            foreach (MBInfo b in mbs)
            {
                if (dic.ContainsKey(b.Name.Trim()))
                {
                    int remindid = dic[b.Name.Trim()];
                    db.wx_Remind.UpdateRemind( b.MBID.Trim(), remindid);
                }
            }
            
            // The cache entry is removed only after all updates, then the parent.post() script is
            // registered for the response.
            swq.Cache.RemoveCache("caWXRemind");
            swq.JScript.AddJs("__mt_setid", "parent.post();");

        }

    }
}
