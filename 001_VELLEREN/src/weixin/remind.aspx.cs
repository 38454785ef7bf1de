/*
 * Administers reminder settings. After the system-permission checks it lists rows from
 * db.wx_Remind in a grid with inline edit, update and delete. Each successful update or delete
 * writes the database, removes the "caWXRemind" cache entry, rebinds the grid and logs the event,
 * in that order. GetTip maps a reminder id to its template text, and GetUrl builds a client-side
 * click handler for the template page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.api;

namespace VELLEREN.weixin
{
    public partial class remind : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);

            CallPurview(Purviews.系统_系统管理员_系统提醒);

            if (!IsPostBack)
            {
                Bind();
            }

            // The argument may carry a value after '$'. For example, "disbind$3" sets p to "3" and
            // the action to "disbind". With several '$' characters, only the second segment goes
            // into p.
            string postEventArgument = Request.Params.Get(postEventArgumentID);

            if (!string.IsNullOrEmpty(postEventArgument))
            {
                string p = "";
                if (postEventArgument.Contains("$")) { p = postEventArgument.Split('$')[1]; postEventArgument = postEventArgument.Split('$')[0]; }
                switch (postEventArgument)
                {
                    case "disbind":
                        Bind();
                        break;
                }
            }

            // These three hides run after binding and event handling on every request, so column
            // 4, the remark block and the span stay hidden whatever happened above.
            divRemark.Visible = false;

            GridView1.Columns[4].Visible = false;

            spanSetMBID.Visible = false;
        }

        void Bind()
        {
            // The grid reads the full reminder list from db.wx_Remind.GetRemind, with no paging
            // record involved.
            GridView1.DataSource = db.wx_Remind.GetRemind();
            GridView1.DataBind();
        }

        /// <summary>
        /// 获取提示。
        /// </summary>
        string GetTip(int rid)
        {
            // Ids 1 to 15 each map to a multi-line template description. Any other id returns an
            // empty string.
            switch (rid)
            {
                case 1:
                    return @"
学员考勤通知
编号：OPENTM406792304
{ { first.DATA} }
状态：{ { keyword1.DATA} }
上课时间：{ { keyword2.DATA} }
上课班级：{ { keyword3.DATA} }
上课老师：{ { keyword4.DATA} }
{ { remark.DATA} }
";
                case 2:
                    return @"
签退成功通知
编号：OPENTM409817962
{ { first.DATA} }
签退时间：{ { keyword1.DATA} }
签退类型：{ { keyword2.DATA} }
签退课程：{ { keyword3.DATA} }
{ { remark.DATA} }
";
                case 3:
                    return @"
注册成功通知
编号：OPENTM408742674
{ { first.DATA} }
登录账号：{ { keyword1.DATA} }
密码：{ { keyword2.DATA} }
{ { remark.DATA} }
";
                case 4:
                    return @"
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
                case 5:
                    return @"
充值成功通知
编号：OPENTM401498850
{ { first.DATA} }
充值类型：{{keyword1.DATA}}
充值订单号：{{keyword2.DATA}}
充值金额：{{keyword3.DATA}}
充值时间：{{keyword4.DATA}}
{ { remark.DATA} }
";
                case 6:
                    return @"
消费成功通知
编号：OPENTM407136723
{ { first.DATA} }
消费时间：{ { keyword1.DATA} }
消费单号：{ { keyword2.DATA} }
消费金额：{ { keyword3.DATA} }
{ { remark.DATA} }
";
                case 7:
                    return @"
作业布置通知
编号：OPENTM406772653
{{first.DATA}}
截止时间：{{keyword1.DATA}}
作业内容：{{keyword2.DATA}}
作业要求：{{keyword3.DATA}}
{{remark.DATA}}
";
                case 8:
                    return @"
放假通知
编号：OPENTM204323012
{{first.DATA}}
学校：{{keyword1.DATA}}
发布时间：{{keyword2.DATA}}
发布人：{{keyword3.DATA}}
放假详情：{{keyword4.DATA}}
{{remark.DATA}}
";
                case 9:
                    return @"
上课时间调整通知
编号：OPENTM205990150
{{first.DATA}}
所在班级：{{keyword1.DATA}}
调课原因：{{keyword2.DATA}}
上课时间调整到：{{keyword3.DATA}}
{{remark.DATA}}

";
                case 10:
                    return @"
----通知
编号：-------
{ { first.DATA} }
学员：{{keyword1.DATA}}
生日：{{keyword2.DATA}}
祝贺语：{{keyword3.DATA}}
祝贺人：{{keyword4.DATA}}
{ { remark.DATA} }
";
                case 11:
                    return @"
上课提醒通知
编号：OPENTM206931431
{{first.DATA}}
课程名称：{{keyword1.DATA}}
上课时间：{{keyword2.DATA}}
上课地点：{{keyword3.DATA}}
{{remark.DATA}}

";
                case 12:
                    return @"
考勤异常通知
编号：OPENTM414374360
{{first.DATA}}
异常时间：{{keyword1.DATA}}
异常情况：{{keyword2.DATA}}
{{remark.DATA}}
";
                case 13:
                    return @"
学习报告提醒
编号：OPENTM415124923
{{first.DATA}}
姓名：{{keyword1.DATA}}
学习表现：{{keyword2.DATA}}
{{remark.DATA}}
";
                case 14:
                    return @"
作品完成通知
编号：OPENTM408235817
{{first.DATA}}
学员姓名：{{keyword1.DATA}}
作品名称：{{keyword2.DATA}}
时间：{{keyword3.DATA}}
{{remark.DATA}}

";
                case 15:
                    return @"
----通知
编号：-------
{ { first.DATA} }
活动介绍：{{keyword1.DATA}}
发布人：{{keyword2.DATA}}
学校名称：{{keyword3.DATA}}
{ { remark.DATA} }
";
                default:
                    return "";
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex needs a rebind so the chosen row renders with its edit controls.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gr = GridView1.Rows[e.RowIndex];

            DropDownList ddl_sd = (DropDownList)gr.FindControl("ddlStartDays");

            DropDownList ddl_lockState = (DropDownList)gr.FindControl("ddlLockState");

            DropDownList ddl_HS = (DropDownList)gr.FindControl("ddlHS");
            DropDownList ddl_HE = (DropDownList)gr.FindControl("ddlHE");

            DropDownList ddl_Hour = (DropDownList)gr.FindControl("ddlHour");
            DropDownList ddl_Min = (DropDownList)gr.FindControl("ddlMin");

            DropDownList ddl_MaxCount = (DropDownList)gr.FindControl("ddlMaxCount");

            CheckBox cbx_SMS = (CheckBox)gr.FindControl("cbxSMS");
            TextBox tbxTemplate_id = (TextBox)gr.FindControl("tbxTemplate_id");

            // rowIndex is the row's data key, the reminder id. It decides the time format and is
            // the last argument to UpdateRemindTran.
            int rowIndex = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            string tpl_id = tbxTemplate_id.Text.Trim();

            Message msg = new Message();

            if (msg.CallValidate())
            {
                string time = "";

                int MaxCount = int.Parse(ddl_MaxCount.SelectedValue);

                // Reminder 12 stores an hour range from ddlHS and ddlHE, such as "8-22". Every
                // other reminder stores a clock time from ddlHour and ddlMin, such as "9:30".
                if (rowIndex == 12)
                {
                    time = ddl_HS.SelectedValue + "-" + ddl_HE.SelectedValue;
                }
                else
                {
                    time = ddl_Hour.SelectedValue + ":" + ddl_Min.SelectedValue;
                }

                // The zeros and the empty string fill positional slots this page does not edit.
                // The SMS checkbox becomes 1 or 0. Start days and lock state are parsed from their
                // lists, so a non-numeric value throws.
                bool flag = db.wx_Remind.UpdateRemindTran(0, time, 0
                    , tpl_id, int.Parse(ddl_sd.SelectedValue), 0, "", MaxCount,
                    (cbx_SMS.Checked ? 1 : 0),
                    int.Parse(ddl_lockState.SelectedItem.Value), rowIndex);
                if (flag)
                {
                    // EditIndex -1 leaves edit mode. The cache entry is removed only when the
                    // update reports true, so a failed write leaves both grid state and cache
                    // untouched.
                    GridView1.EditIndex = -1;

                    swq.Cache.RemoveCache("caWXRemind");

                    Bind();

                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }

        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)//当绑定行时
            {
                DataRowView dr = (DataRowView)e.Row.DataItem;
                // Rows with an id up to 100 pass true and false to swq.Web.VisualButtons. Rows
                // above 100 keep their buttons as bound.
                if (((int)dr["RemindID"]) <= 100)
                {
                    swq.Web.VisualButtons(e.Row, true, false);
                }
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int rowIndex = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // Cache removal, rebind and logging happen only when DeleteRemindTran returns true.
            if (db.wx_Remind.DeleteRemindTran(rowIndex))
            {
                swq.Cache.RemoveCache("caWXRemind");

                Bind();

                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        public string GetUrl(bool morePage)
        {
            // Both branches point at weixin/mbread.aspx under the virtual path, and morePage only
            // picks onClickLink or onClickOpenLink. With path "/app/", for example, the result is
            // "onClickLink(this, '/app/weixin/mbread.aspx')".
            if (morePage)
            {
                string url = string.Format(VELLEREN.swq.SystemVirtualPath + "weixin/mbread.aspx", new object[0]);
                return string.Format("onClickLink(this, '{0}')", url);
            }
            else
            {
                string url = string.Format(VELLEREN.swq.SystemVirtualPath + "weixin/mbread.aspx", new object[0]);
                return string.Format("onClickOpenLink(this, '{0}')", url);
            }
        }
    }
}
