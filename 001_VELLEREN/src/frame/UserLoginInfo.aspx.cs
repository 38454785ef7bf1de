namespace VELLEREN.Frame
{
    using System;
    using System.Data;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Side-menu frame page. It builds the menu from the user's permission tree, shows the
    /// unread-message count and switches the active campus.
    /// </summary>
    public class UserLoginInfo : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Literal litSY;
        protected DropDownList ddlSchool;
        protected Literal litcontent;

        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((this.UserInfo != null) && this.UserInfo.Login)
            {
                int result = int.Parse(this.ddlSchool.SelectedValue);
                // A value of 0 is accepted, and so is any campus whose cached row has LockState 1.
                // Any other value leaves the user's campus and cookie unchanged.
                if ((result == 0) || this.Contains(result))
                {
                    this.UserInfo.SchoolID = result;
                    this.UserInfo.SchoolName = this.ddlSchool.SelectedItem.Text;
                    // The cookie name includes swq.Partition, so each partition keeps its own
                    // default campus. The cookie lasts one year.
                    this.Response.Cookies["DefaultSchoolID" + swq.Partition].Value = result.ToString();
                    this.Response.Cookies["DefaultSchoolID" + swq.Partition].Expires = cDateTime.Now.AddYears(1);
                    swq.Cache.RemoveUserPurviewCache(this.UserInfo.UserID);
                    // Reloads Index.aspx in the top window so the whole frame set, not just this
                    // frame, picks up the new campus.
                    this.Response.Write("<script> window.open('Index.aspx','_top');</script>");
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Go301();
            this.Title = swq.SystemName;
            swq.JScript.regWin();
            swq.JScript.RegFunction();
            int newMsgCount = db.App.GetNewMsgCount(this.UserInfo.UserID, 3);
            ScriptManager.RegisterStartupScript(this, typeof(string), "__mt_setMsgCount", "parent.setMsgCount(" + newMsgCount + ",false);", true);
            if ((this.UserInfo != null) && this.UserInfo.Login)
            {
                if (!this.IsPostBack)
                {
                    // If ReadSchools contains 0, the user may read every campus. Only then is the
                    // "全局管理" text passed to Fill, and no entries are disabled below.
                    bool isQX = this.UserInfo.PurviewInfo.ReadSchools.Items.Contains(0);
                    this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "LockState = 1", isQX ? "全局管理" : null);
                    // Binds the whole page, which fills ddlSchool from the DataSource set just
                    // above.
                    base.DataBind();
                    swq.Web.Selected(this.ddlSchool, this.UserInfo.SchoolID);
                    this.ddlSchool.Enabled = true;
                    StringID.ItemCollection items = this.UserInfo.PurviewInfo.ReadSchools.Items;
                    if (!this.UserInfo.PurviewInfo.ReadSchools.Items.Contains(0))
                    {
                        // Entries with value 0 or less stay enabled. A positive id is enabled only
                        // if it is listed in ReadSchools.
                        foreach (ListItem li in this.ddlSchool.Items)
                        {
                            int intID = int.Parse(li.Value);
                            if (intID > 0)
                            {
                                if (items.Contains(intID))
                                {
                                    li.Enabled = true;
                                }
                                else
                                {
                                    li.Enabled = false;
                                }
                            }
                        }
                    }
                }
                // The menu is rebuilt on every request, postbacks included, after the hidden
                // purview groups are removed from the tree.
                DataTable treeView = PurviewData.GetTreeView(this.UserInfo);
                StringID purviewGroup = this.UserInfo.PurviewInfo.PurviewGroup;
                PurviewData.HidePurviewGroup(treeView, purviewGroup);
                this.litcontent.Text = this.getmenu(treeView);
            }
        }

        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        private bool Contains(int sid)
        {
            DataRow row = swq.Cache.GetSchool().Rows.Find(sid);
            return (((row != null) && (((int) row["LockState"]) == 1)) ? true : false);
        }

        public string getmenu(DataTable dtTv)
        {
            // num gives each top-level group a distinct element id, group_0, group_1 and so on, in
            // row order.
            int num = 0;
            StringBuilder builder = new StringBuilder();
            // Top-level groups are the rows with parentid 0. Their children come from the
            // two-argument overload.
            DataRow[] rowArray = dtTv.Select("parentid=0");
            foreach (DataRow row in rowArray)
            {
                string format = "<li>\r\n            <a href = \"#\" class=\"mt-menu_btn mt-menu_green\" onclick=\"openmenu(this,'')\">{0}</a>\r\n            <ul class=\"mt-menu_two\" style=\"display:none\" id=\"group_" + num + "\">\r\n            {1}\r\n            </ul></li>";
                int iD = (int) row["ID"];
                string str4 = (string) row["Name"];
                builder.Append(string.Format(format, str4, this.getmenu(dtTv, iD)));
                num++;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Recursive. Rows with SelectAction 0 become links. Other rows become a collapsed
        /// sub-list, filled by calling this again with their ID, so a cycle in parentid would
        /// recurse without end.
        /// </summary>
        public string getmenu(DataTable dtTv, int parentid)
        {
            StringBuilder builder = new StringBuilder();
            DataRow[] rowArray = dtTv.Select("parentid=" + parentid);
            foreach (DataRow row in rowArray)
            {
                int iD = (int) row["ID"];
                if (((int) row["SelectAction"]) == 0)
                {
                    // When swq.wx is 1, item 80106 opens its Url in a new window instead of going
                    // through openmenu.
                    if (swq.wx == 1)
                    {
                        if (iD == 80106)
                        {
                            builder.AppendFormat("<li><a  id=\"id_" + iD + "\" href=\"../{0}\" class=\"mt-menu_btn mt-menu_selected\" target=\"_blank\">{1}</a>", row["Url"], row["Name"]);
                        }
                        else
                        {
                            builder.AppendFormat("<li><a class=\"mt-menu_btn mt-menu_selected\" id=\"id_" + iD + "\" href=\"javascript:openmenu(this, '../{0}')\" target=\"{1}\">{2}</a></li>", row["Url"], "", row["Name"]);
                        }
                    }
                    else
                    {
                        builder.AppendFormat("<li><a class=\"mt-menu_btn mt-menu_selected\" id=\"id_" + iD + "\" href=\"javascript:openmenu(this, '../{0}')\" target=\"{1}\">{2}</a></li>", row["Url"], "", row["Name"]);
                    }
                }
                else
                {
                    builder.AppendFormat("<li><a  id=\"id_" + iD + "\" href=\"#\" class=\"mt-menu_btn mt-menu_green2\"  onclick=\"openmenu(this,'')\">{2}</a>", row["Url"], row["Target"], row["Name"]);
                    builder.AppendFormat("<ul class=\"mt-menu_sub\" style=\"display:none\">", new object[0]);
                    builder.AppendFormat(this.getmenu(dtTv, iD), new object[0]);
                    builder.AppendFormat("</ul>", new object[0]);
                    builder.AppendFormat("</li>", new object[0]);
                }
            }
            return builder.ToString();
        }
    }
}
