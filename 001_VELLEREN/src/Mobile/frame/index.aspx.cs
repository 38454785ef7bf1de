/*
 * Builds the mobile home page from five parts: a school selector limited to the schools the user
 * may read, a role selector built from the user's purview groups, that role's entry panel and
 * header module, a reminder count, and the latest announcements. Both selectors are filled only on
 * first load. The reminder script and the announcement list are rebuilt on every request. The
 * chosen role is kept in the DefaultPGID cookie (suffixed by swq.Partition), which the search list
 * reads. Changing school drops the cached purview before the role list is rebuilt.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.OleDb;
using VELLEREN.Kernel;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.frame
{
    public partial class Index : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                UserPurview up = UserInfo.PurviewInfo;
                litName.Text = "<a href='../user/Password.aspx'>" + HttpUtility.HtmlEncode(UserInfo.TrueName) + "</a>";
                // "全局管理" is passed to Fill only when ReadSchools contains 0; otherwise null is
                // passed.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), up.ReadSchools.Items.Contains(0) ? "全局管理" : null);
                DataBind();
                ddlSchool.Enabled = true;
                StringID.ItemCollection schoolids = up.ReadSchools.Items;
                // A user whose ReadSchools holds 0 keeps every school enabled. Otherwise only
                // listed schools stay enabled, and entries valued 0 or less are never disabled.
                if (!up.ReadSchools.Items.Contains(0))
                {
                    foreach (ListItem li in ddlSchool.Items)
                    {
                        int schoolid = int.Parse(li.Value);
                        if (schoolid > 0)
                        {
                            //如果school id在权限组中能找到，就启用它，否则禁用它
                            if (schoolids.Contains(schoolid))
                            {
                                li.Enabled = true;
                            }
                            else li.Enabled = false;
                        }
                    }
                }
                if (UserInfo.SchoolID > -1)
                {
                    swq.Web.Selected(ddlSchool, UserInfo.SchoolID);
                }
                BindPD();
            }
            col_Slide1.SlideID = 2;

            // The "|"-separated Ids become a JavaScript array literal, e.g. "1|0|1" gives "var
            // purviewGroup = [1,0,1];".
            if (UserInfo != null && UserInfo.Login)
                ClientScript.RegisterClientScriptBlock(typeof(string), "__swjs_js", "var purviewGroup = [" + UserInfo.PurviewInfo.PurviewGroup.Ids.Replace("|", ",") + "];", true);

            //设置提醒数
            int iReminds = GetRemindCount();
            // GetRemindCount reads ddlPurviewGroup, so it must run after BindPD has filled and
            // selected it.
            swq.JScript.AddJs("__mt_remind", "var remindCount = " + iReminds + ";");

            BindAnn();
        }

        private void BindPD()
        {
            PurviewData pData = new PurviewData();
            if (pData == null) return;
            StringID currentSID = UserInfo.PurviewInfo.PurviewGroup;
            if (currentSID == null) return;
            StringID cloaSID = new StringID();
            int index = 0;
            // Items are read as flags by position: each item equal to 1 adds its 1-based position
            // as a group ID, e.g. items 1,0,1,1 give IDs 1,3,4.
            foreach (int i in currentSID.Items)
            {
                if (i == 1)
                {
                    cloaSID.Items.Add(index + 1);
                }
                index++;
            }
            //下拉框中应只显示客服、教师、教务、财务、校长权限组
            if (cloaSID.Items.Count > 0)
            {
                // Only groups 1, 2, 3, 4 and 7 are offered. These match the pg panels that
                // FindControl and Clear rely on.
                DataTable dt = swq.Cache.Fill(pData.GetPurviewGroup(), "PurviewGroupID in (" + cloaSID.Ids + ") and PurviewGroupID in (1,2,3,4,7)", "");
                ddlPurviewGroup.DataSource = dt;
                ddlPurviewGroup.DataBind();
            }

            // A saved cookie picks the role. Without one, the first listed role is selected and
            // saved as the default.
            if (Request.Cookies["DefaultPGID" + swq.Partition] != null)
                swq.Web.Selected(ddlPurviewGroup, Request.Cookies["DefaultPGID" + swq.Partition].Value);
            else
            {
                if (ddlPurviewGroup.SelectedItem != null) Response.Cookies["DefaultPGID" + swq.Partition].Value = ddlPurviewGroup.SelectedValue;
            }
            //没有客服、教师、教务、财务、校长的身份时没有入口与提醒可显示
            if (ddlPurviewGroup.SelectedItem == null)
            {
                // With no role to choose, the reminders stay hidden and no panel or header module
                // is set.
                divRemind.Visible = false;
                return;
            }
            ((HtmlContainerControl)Page.FindControl("pg" + ddlPurviewGroup.SelectedValue)).Style[HtmlTextWriterStyle.Display] = "inline-block";
            // 校长, 财务管理 and 教师 hide the reminders; 客服 and 教务管理 keep them visible.
            switch (int.Parse(ddlPurviewGroup.SelectedValue))
            {
                case (int)PurviewGroup.校长:
                case (int)PurviewGroup.财务管理:
                case (int)PurviewGroup.教师:
                    divRemind.Visible = false;
                    break;
            }

            switch (int.Parse(ddlPurviewGroup.SelectedValue))
            {
                case (int)PurviewGroup.客服:
                    col_Header1.SelectedModule = Module.kefu;
                    break;
                case (int)PurviewGroup.教师:
                    col_Header1.SelectedModule = Module.laoshi;
                    break;
                case (int)PurviewGroup.教务管理:
                    col_Header1.SelectedModule = Module.jiaowu;
                    break;
                case (int)PurviewGroup.财务管理:
                    col_Header1.SelectedModule = Module.caiwu;
                    break;
                case (int)PurviewGroup.校长:
                    col_Header1.SelectedModule = Module.xiaozhang;
                    break;
                default:
                    break;
            }
            col_Header1.DataBind();
        }
        private void BindAnn()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 5;
            vr.autoPageSize = false;
            vr.Mobile = true;
            vr.PageName = "p";
            repAnns.DataSource = bindAnn(vr);
            repAnns.DataBind();
        }
        private DataTable bindAnn(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // Only the 100 newest announcements with Viewer 1 or 2 are paged, five per page.
                cmd.CommandText = "Select top 100 * From Ann where Viewer in (1,2) order by DateAndTime desc";
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        private int GetRemindCount()
        {
            decimal iReminds = 0;
            //没有身份可选时（SelectedValue 为空）不计提醒
            switch (swq.Tools.GetInt(ddlPurviewGroup.SelectedValue))
            {
                // Only 客服 and 教务管理 add up reminder values. The int cast drops fractions, e.g. 2 +
                // 3.5 gives 5.
                case (int)PurviewGroup.客服:
                    List<decimal> serviceReminders = db.Mobile.GetServiceReminder(UserInfo.SchoolID, UserInfo.UserID);
                    foreach (decimal d in serviceReminders)
                    {
                        iReminds += d;
                    }
                    break;
                case (int)PurviewGroup.教师:
                    break;
                case (int)PurviewGroup.教务管理:
                    List<decimal> adminReminders = db.Mobile.GetAffairsReminder(UserInfo.SchoolID);
                    foreach (decimal d in adminReminders)
                    {
                        iReminds += d;
                    }
                    break;
                case (int)PurviewGroup.财务管理:
                    break;
                default:
                    break;
            }
            return (int)iReminds;
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves the new school in UserInfo and in a one-year cookie, where GetInt32 turns a
        /// non-numeric value into 0. The user's cached purview is removed before BindPD rebuilds
        /// the role list.
        /// </summary>
        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlSchool.SelectedItem != null)
            {
                UserInfo.SchoolID = int.Parse(ddlSchool.SelectedValue);
                UserInfo.SchoolName = ddlSchool.SelectedItem.Text;
                Response.Cookies["DefaultSchoolID" + swq.Partition].Value = swq.Data.GetInt32(ddlSchool.SelectedValue, 0).ToString();
                Response.Cookies["DefaultSchoolID" + swq.Partition].Expires = DateTime.Now.AddYears(1);
                swq.Cache.RemoveUserPurviewCache(UserInfo.UserID);
                BindPD();
            }
        }

        /// <summary>
        /// Clear resets all panels and the reminders first. The handler then repeats BindPD's show,
        /// hide and header steps for the new role and saves it in the cookie.
        /// </summary>
        protected void ddlPurviewGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            Clear();
            ((HtmlContainerControl)Page.FindControl("pg" + ddlPurviewGroup.SelectedValue)).Style[HtmlTextWriterStyle.Display] = "inline-block";           
            Response.Cookies["DefaultPGID" + swq.Partition].Value = ddlPurviewGroup.SelectedValue;
            switch (int.Parse(ddlPurviewGroup.SelectedValue))
            {
                case (int)PurviewGroup.校长:
                case (int)PurviewGroup.财务管理:
                case (int)PurviewGroup.教师:
                    divRemind.Visible = false;
                    break;
            }

            switch (int.Parse(ddlPurviewGroup.SelectedValue))
            {
                case (int)PurviewGroup.客服:
                    col_Header1.SelectedModule = Module.kefu;
                    break;
                case (int)PurviewGroup.教师:
                    col_Header1.SelectedModule = Module.laoshi;
                    break;
                case (int)PurviewGroup.教务管理:
                    col_Header1.SelectedModule = Module.jiaowu;
                    break;
                case (int)PurviewGroup.财务管理:
                    col_Header1.SelectedModule = Module.caiwu;
                    break;
                case (int)PurviewGroup.校长:
                    col_Header1.SelectedModule = Module.xiaozhang;
                    break;
                default:
                    break;
            }
            col_Header1.DataBind();
        }

        private void Clear()
        {
            divRemind.Visible = true;
            List<int> l = new List<int>();
            l.Add(1);
            l.Add(2);
            l.Add(3);
            l.Add(4);
            l.Add(7);
            
            // Each listed ID needs a matching pg control on the page, or the cast of a null
            // FindControl result throws.
            foreach (int i in l)
            {
                ((HtmlContainerControl)Page.FindControl("pg" + i)).Style[HtmlTextWriterStyle.Display] = "none";
            }
        }
    }
}
