/*
 * Lists shared (public) potential students for the mobile consultant pages, and lets the user
 * claim one into their own list or delete it. Page_Load does nothing unless swq.PotentialMode is
 * 3. On the first load it fills the filter controls from cache, the query string and a cookie,
 * then Bind fetches one page and ResMax shows the claim quota. btnSelect_Click writes the filters
 * into URL parameters instead of querying, because bind reads most filters back from the query
 * string. Only school, consultant, status and order come from the controls.
 */
namespace VELLEREN.Mobile.Consultant {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public partial class PublicPotentials : m.autoUserInfo {
        private bool supportSMS = swq.SupportSMS;
        protected void Page_Load(object sender, EventArgs e) {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            col_Header1.SelectedModule = User_Col.Module.kefu;
            // In any other mode the method returns before any control is filled, so the page shows
            // no filter values and no list.
            if (swq.PotentialMode != 3) return;
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            swq.Web.setDictionary(tbxSchool, 8);
            swq.Web.setDictionary(tbxClass, 4);
            // On postbacks the controls keep their posted state, so rebinding here would reset the
            // user's choices.
            if (!IsPostBack) {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), " ");
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "");
                ddlConsult.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlConsult.DataBind();
                if (!String.IsNullOrEmpty(Request.QueryString["UserID"])) swq.Web.Selected(ddlConsult, Request.QueryString["UserID"]);
                if (Request.QueryString["PotentialName"] != null) tbxPotentialName.Text = Request.QueryString["PotentialName"];
                if (Request.QueryString["Tel"] != null) tbxTel.Text = Request.QueryString["Tel"];
                if (Request.QueryString["QQ"] != null) tbxQQ.Text = Request.QueryString["QQ"];
                // With no StatusID in the URL, every status is checked except values 0, 2 and 3.
                // For items 0 to 4, only 1 and 4 end up checked.
                if (Request.QueryString["StatusID"] != null) swq.Tools.SetSelected(ddlStatus, Request.QueryString["StatusID"]);
                else foreach (ListItem item in ddlStatus.Items)
                        switch (item.Value) {
                            case "0":
                            case "2":
                            case "3":
                                break;
                            default:
                                item.Selected = true;
                                break;
                        }
                swq.Web.Selected(ddlAgeStart, Request.QueryString["AgeStart"]);
                swq.Web.Selected(ddlAgeEnd, Request.QueryString["AgeEnd"]);
                if (Request.QueryString["School"] != null) tbxSchool.Text = Request.QueryString["School"];
                if (Request.QueryString["Grade"] != null) swq.Web.Selected(ddlGrade, Request.QueryString["Grade"]);
                if (Request.QueryString["Class"] != null) tbxClass.Text = Request.QueryString["Class"];
                if (Request.Cookies["PotentialList_Order"] != null) swq.Web.Selected(ddlOrderMode, Request.Cookies["PotentialList_Order"].Value);
                // The cookie is applied first, so an OrderMode in the URL overrides the saved
                // order.
                if (Request.QueryString["OrderMode"] != null) swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                if (swq.ConsultantAcrossSchool) {
                    ddlSchool.Enabled = true;
                    // With no SchoolID in the URL, a cross-school consultant starts on the item
                    // with value 0. The next line then applies a SchoolID from the URL if one is
                    // present.
                    if (String.IsNullOrEmpty(Request.QueryString["SchoolID"])) swq.Web.Selected(ddlSchool, 0);
                }
                if (ddlSchool.Enabled) swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                // This must run after all the selections above, because bind reads ddlSchool,
                // ddlConsult, ddlStatus and ddlOrderMode.
                Bind();
                ResMax();
            }
        }

        private void ResMax() {
            // A ResMaxCount of 0 or less means no quota, so the bar is hidden. The same rule
            // applies to the check in repBlock_ItemCommand.
            if (swq.PotentialMode == 3 && swq.ResMaxCount > 0) {
                Progress1.Visible = true;
                Progress1.MaxNum = swq.ResMaxCount;
                // The query counts this user's private potentials whose StatusID is not 2 or 3. It
                // must match the count in the "private" command, or the bar and the quota check
                // will disagree.
                Progress1.MinNum = pi.db.getInt("Select Count(*) from Potential where Potential.IsPublic = 0 and Potential.UserID = " + UserInfo.UserID + " and Potential.StatusID not in (2,3)");
            } else Progress1.Visible = false;
        }

        #region 方法

        private void Bind() {
            // Each page holds 20 rows, and the same record is passed to the pager after the query
            // has run.
            VirtualRecord record = new VirtualRecord {PageSize = 20, Mobile = true};
            repBlock.DataSource = bind(record);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record) {
            // A missing AgeStart or AgeEnd becomes -1, which is the same value btnSelect_Click
            // leaves out of the URL. Both cases therefore mean no bound. Int32.Parse throws if
            // ddlConsult or ddlOrderMode holds a non-numeric value.
            return db.Potential.GetPotential(record, swq.Tools.GetInt(ddlSchool.SelectedValue)
                , Int32.Parse(ddlConsult.SelectedValue), 0, Request.QueryString["PotentialName"]
                , swq.Tools.GetInt(Request.QueryString["CourseTypeID"])
                , swq.Tools.GetInt(Request.QueryString["CourseID"]), Request.QueryString["Tel"]
                , Request.QueryString["QQ"], Request.QueryString["StartDate"]
                , Request.QueryString["EndDate"]
                , Int32.Parse(Request.QueryString["AgeStart"] ?? "-1")
                , Int32.Parse(Request.QueryString["AgeEnd"] ?? "-1"), Request.QueryString["School"]
                , Request.QueryString["Grade"], Request.QueryString["Class"]
                , swq.Tools.GetInt(Request.QueryString["NextReplyDate"]), 0, swq.Tools.GetSelected(ddlStatus)
                , 1, Int32.Parse(ddlOrderMode.SelectedValue));
        }

        #endregion

        #region 事件

        protected void btnSelect_Click(object sender, EventArgs e) {
            // The filters go into the URL, where bind reads them from the query string once the
            // page loads with that URL.
            UrlParameters urlp = new UrlParameters();
            if (ddlSchool.SelectedItem != null) urlp.Add("SchoolID", ddlSchool.SelectedItem.Value);
            urlp.Add("PotentialName", tbxPotentialName.Text.Trim());
            urlp.Add("Tel", tbxTel.Text.Trim());
            urlp.Add("QQ", tbxQQ.Text);
            if (ddlCourse.SelectedItem != null) urlp.Add("CourseID", ddlCourse.SelectedItem.Value);
            urlp.Add("UserID", ddlConsult.SelectedValue);
            urlp.Add("StartDate", tbxStartDate.Text);
            urlp.Add("EndDate", tbxEndDate.Text);
            // An age of -1 is left out of the URL, so bind falls back to its own -1 default.
            if (ddlAgeStart.SelectedItem != null && ddlAgeStart.SelectedValue != "-1")
                urlp.Add("AgeStart", ddlAgeStart.SelectedItem.Value);
            if (ddlAgeEnd.SelectedItem != null && ddlAgeEnd.SelectedValue != "-1")
                urlp.Add("AgeEnd", ddlAgeEnd.SelectedItem.Value);
            urlp.Add("School", tbxSchool.Text);
            urlp.Add("Grade", ddlGrade.SelectedItem);
            urlp.Add("Class", tbxClass.Text);
            if (ddlNextReplyDate.SelectedItem != null) urlp.Add("NextReplyDate", ddlNextReplyDate.SelectedItem.Value);
            // This is the same value bind passes for status, and Page_Load restores it with
            // SetSelected.
            if (ddlStatus.SelectedItem != null) urlp.Add("StatusID", swq.Tools.GetSelected(ddlStatus));
            if (ddlOrderMode.SelectedItem != null) urlp.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            urlp.Go();
        }

        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e) {
            // With DateTime.MaxValue as expiry, the order choice outlives the session. Page_Load
            // applies it on later first loads.
            Response.Cookies["PotentialList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["PotentialList_Order"].Expires = DateTime.MaxValue;
            // 非公共资源模式时 Page_Load 不填查询条件的列表，也不列出，这里同样不列
            if (swq.PotentialMode == 3) Bind();
        }
        #endregion


        protected void btnPrivate_Click(object sender, EventArgs e) {
            Response.Redirect("PotentialList.aspx");
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e) {
            // Only data rows have a DataItem; header, footer and separator items are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
                DataRowView item = (DataRowView)e.Item.DataItem;
                // These casts throw InvalidCastException if a column is DBNull or has another
                // type.
                int UserID = (int)item["UserID"];
                int SchoolID = (int)item["SchoolID"];
                DateTime InsertTime = (DateTime)item["InsertTime"];
                bool purviewEdit = IsPurview(UserID, SchoolID, InsertTime, Purviews.客服_顾问_潜在学员编辑);
                bool purviewDelete = IsPurview(UserID, SchoolID, InsertTime, Purviews.客服_顾问_潜在学员删除);
                if (!purviewEdit) {
                    HyperLink hlkEdit = (HyperLink)e.Item.FindControl("hlkEdit");
                    hlkEdit.Enabled = false;
                }
                if (!purviewDelete) {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    // Clearing OnClientClick removes any client script from a delete link the user
                    // may not use.
                    lbnDelete.OnClientClick = "";
                    lbnDelete.Enabled = false;
                }
            }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e) {
            if (e.CommandName == "Delete") {
                LinkButton lbnDelete = e.CommandSource as LinkButton;
                // Deletion is refused when the link was disabled in repBlock_ItemDataBound.
                if (lbnDelete == null || !lbnDelete.Enabled) return;
                int id = Convert.ToInt32(e.CommandArgument);
                bool IsSuccess = db.Potential.DeletePotentialTran(id);
                if (IsSuccess)
                {
                    swq.Web.InsertSysLog(UserEvent.Delete);
                    // After a successful delete, Response.Redirect ends the response and reloads
                    // the page with the same filters. Bind and ResMax below therefore run only
                    // when the delete fails.
                    Response.Redirect(Request.Url.PathAndQuery);
                }
                Bind();
                ResMax();
            }
            if (e.CommandName == "private") {
                int minc = pi.db.getInt("Select Count(*) from Potential where Potential.IsPublic = 0 and Potential.UserID = " + UserInfo.UserID + " and Potential.StatusID not in (2,3)");
                // The quota check is a plain greater-or-equal. With a quota of 10, a count of 9
                // allows one more claim and a count of 10 shows the "quota full" message.
                if (swq.ResMaxCount > 0 && minc >= swq.ResMaxCount) {
                    Message.Show("额度已满。");
                    return;
                }
                // Rows[0] assumes the current user's row exists. Its TrueName is passed along with
                // the user's ID and the potential's ID.
                DataRow userinfo = db.Users.GetUser(UserInfo.UserID).Rows[0];
                db.Potential.UpdatePotential((string)userinfo["TrueName"], UserInfo.UserID, int.Parse(e.CommandArgument.ToString()));
                // Rebinding and ResMax refresh both the list and the quota bar after the claim.
                Bind();
                ResMax();
            }
        }
    }
}
