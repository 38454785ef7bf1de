/*
 * Shows a searchable, paged list of potential records when the configured potential mode is 3, and
 * lets the user take a listed record within a quota. Search filters travel in the query string:
 * btnSelect_Click packs the form into URL parameters and reloads, then Page_Load on the first
 * request restores the controls from those parameters and Bind queries. Bind must run after the
 * controls are restored, because the query reads school, media, status and order from the controls
 * and every other filter straight from the query string. The sort order is also kept in a cookie,
 * which a query-string OrderMode overrides. Taking a record reuses the quota count that ResMax
 * shows, then rebinds the grid and the bar.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace VELLEREN.Consultant
{
    public partial class PublicPotentials : autoUserInfo
    {
        private bool supportSMS = swq.SupportSMS;
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            // In any mode other than 3 the page returns here, leaving the lists unbound and no
            // grid.
            if (swq.PotentialMode != 3)
            {
                return;
            }
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            swq.Web.setDictionary(tbxSchool, 8);
            swq.Web.setDictionary(tbxClass, 4);
            // Only on the first request; on postbacks the controls keep their view state, and
            // rebinding here would discard what the user selected.
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), " ");
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "");
                ddlConsult.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), " ");
                ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlConsult.DataBind();
                ddlMedia.DataBind();
                ddlGather.DataBind();

                // Selections are restored only after every list is bound, since a value can only
                // match an item that already exists.
                swq.Web.Selected(ddlConsult, Request.QueryString["UserID"]);
                if (Request.QueryString["GatherID"] != null)
                {
                    swq.Web.Selected(ddlGather, Request.QueryString["GatherID"]);
                }
                if (Request.QueryString["PotentialName"] != null)
                {
                    tbxPotentialName.Text = Request.QueryString["PotentialName"];
                }
                if (Request.QueryString["Tel"] != null)
                {
                    tbxTel.Text = Request.QueryString["Tel"];
                }
                if (Request.QueryString["QQ"] != null)
                {
                    tbxQQ.Text = Request.QueryString["QQ"];
                }
                if (Request.QueryString["StatusID"] != null)
                {
                    swq.Tools.SetSelected(ddlStatus, Request.QueryString["StatusID"]);
                }
                else
                {
                    // With no StatusID in the URL, every status except 0, 2 and 3 is preselected;
                    // if the list held values 0 to 4, only 1 and 4 would start selected.
                    foreach (ListItem item in ddlStatus.Items)
                    {
                        switch (item.Value)
                        {
                            case "0": case "2": case "3":
                                break;
                            default:
                                item.Selected = true;
                                break;
                        }
                    }
                }
                swq.Web.Selected(ddlAgeStart, Request.QueryString["AgeStart"]);
                swq.Web.Selected(ddlAgeEnd, Request.QueryString["AgeEnd"]);
                swq.Web.Selected(ddlMedia, Request.QueryString["MediaID"]);
                if (Request.QueryString["School"] != null)
                {
                    tbxSchool.Text = Request.QueryString["School"];
                }
                if (Request.QueryString["Grade"] != null)
                {
                    swq.Web.Selected(ddlGrade, Request.QueryString["Grade"]);
                }
                if (Request.QueryString["Class"] != null)
                {
                    tbxClass.Text = Request.QueryString["Class"];
                }

                // The cookie is applied first and the query string second, so an OrderMode in the
                // URL wins over the saved preference.
                if (Request.Cookies["PotentialList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["PotentialList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                // When ConsultantAcrossSchool is set the school list is enabled, and with no
                // SchoolID in the URL it is set to 0.
                if (swq.ConsultantAcrossSchool)
                {
                    ddlSchool.Enabled = true;
                    if (string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                        swq.Web.Selected(ddlSchool, 0);
                }
                // Applies the URL SchoolID to any enabled school list, after the default chosen
                // above.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                Bind();

                ResMax();
            }
        }

        private void ResMax()
        {
            // The bar shows only in mode 3 with a positive ResMaxCount; with a quota of 50 and 12
            // records held by this user (IsPublic 0, status not 2 or 3), MaxNum is 50 and MinNum
            // is 12.
            if (swq.PotentialMode == 3 && swq.ResMaxCount > 0)
            {
                Progress1.Visible = true;
                Progress1.MaxNum = swq.ResMaxCount;
                Progress1.MinNum = pi.db.getInt("Select Count(*) from Potential where Potential.IsPublic = 0 and Potential.UserID = "
                    + UserInfo.UserID + " and Potential.StatusID not in (2,3)");
            }
            else
            {
                Progress1.Visible = false;
            }
        }

        private void Bind()
        {
            // The same paging object is handed to the query and then to Pager.PagerButton, so the
            // grid and the pager buttons work from one record.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            // A missing AgeStart or AgeEnd becomes -1, the same value btnSelect_Click treats as no
            // bound and leaves out of the URL.
            return db.Potential.GetPotential(record, swq.Tools.GetInt(ddlSchool.SelectedValue),
                swq.Tools.GetInt(Request.QueryString["UserID"]), swq.Tools.GetInt(Request.QueryString["GatherID"]),
                Request.QueryString["PotentialName"], swq.Tools.GetInt(Request.QueryString["CourseTypeID"]),
                swq.Tools.GetInt(Request.QueryString["CourseID"]), Request.QueryString["Tel"],
                Request.QueryString["QQ"], Request.QueryString["StartDate"], Request.QueryString["EndDate"],
                int.Parse((Request.QueryString["AgeStart"] ?? "-1")), int.Parse((Request.QueryString["AgeEnd"] ?? "-1")),
                Request.QueryString["School"], Request.QueryString["Grade"],
                Request.QueryString["Class"], swq.Tools.GetInt(Request.QueryString["NextReplyDate"]),
                int.Parse(ddlMedia.SelectedValue), swq.Tools.GetSelected(ddlStatus), 1, int.Parse(ddlOrderMode.SelectedValue));
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Every search becomes a GET with URL parameters, which Page_Load reads back to
            // restore the form and run the query.
            UrlParameters up = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                up.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            up.Add("PotentialName", this.tbxPotentialName.Text.Trim());
            up.Add("Tel", this.tbxTel.Text.Trim());
            up.Add("QQ", this.tbxQQ.Text);
            if (ddlCourse.SelectedItem != null)
            {
                up.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            up.Add("UserID", this.ddlConsult.SelectedValue);
            // A gatherer value of "0" is left out, so Page_Load keeps its default gatherer
            // selection.
            if (this.ddlGather.SelectedValue != "0")
            {
                up.Add("GatherID", this.ddlGather.SelectedValue);
            }
            up.Add("StartDate", this.tbxStartDate.Text);
            up.Add("EndDate", this.tbxEndDate.Text);
            // -1 means no age bound; omitting it lets bind fall back to -1.
            if (ddlAgeStart.SelectedItem != null && ddlAgeStart.SelectedValue != "-1")
            {
                up.Add("AgeStart", ddlAgeStart.SelectedItem.Value);
            }
            if (ddlAgeEnd.SelectedItem != null && ddlAgeEnd.SelectedValue != "-1")
            {
                up.Add("AgeEnd", ddlAgeEnd.SelectedItem.Value);
            }
            up.Add("MediaID", ddlMedia.SelectedItem);
            up.Add("School", this.tbxSchool.Text);
            up.Add("Grade", this.ddlGrade.SelectedItem);
            up.Add("Class", this.tbxClass.Text);
            if (ddlNextReplyDate.SelectedItem != null)
            {
                up.Add("NextReplyDate", ddlNextReplyDate.SelectedItem.Value);
            }
            if (ddlStatus.SelectedItem != null)
            {
                // StatusID carries the combined selection of the multi-select list, in the same
                // form bind passes to the query.
                up.Add("StatusID", swq.Tools.GetSelected(ddlStatus));
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                up.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            up.Go();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The row's data key is the potential ID; after a successful delete the event is
            // logged and the same URL is reloaded so the list keeps its filters, while a failed
            // delete leaves the page as it is.
            int potentialID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool res = db.Potential.DeletePotentialTran(potentialID);
            if (res)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
                Response.Redirect(Request.Url.PathAndQuery);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr = (DataRowView)e.Row.DataItem;
                LinkButton btnPrivate = (LinkButton)e.Row.FindControl("btnPrivate");
                // Taking is disabled for rows with status 3 and for every row when the user lacks
                // the take permission; either check alone is enough to disable the button.
                int statusId = (int)dr["StatusID"];
                if (statusId == 3)
                {
                    btnPrivate.Enabled = false;
                }
                if (!IsPurview(Purviews.客服_顾问_潜在信息占有))
                {
                    btnPrivate.Enabled = false;
                }
            }
        }
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cookie expires at DateTime.MaxValue so the chosen order persists across visits;
            // Page_Load reads it back on the next first request.
            Response.Cookies["PotentialList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["PotentialList_Order"].Expires = DateTime.MaxValue;
            // 非公共资源模式时 Page_Load 不填查询条件的列表，也不列出，这里同样不列
            if (swq.PotentialMode == 3) Bind();
        }

        protected void btnPrivate_Click(object sender, EventArgs e)
        {
            Response.Redirect("PotentialList.aspx");
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "private")
            {
                // Uses the same count as ResMax; with a quota of 50 and 50 records already held,
                // the message is shown and nothing changes, while a ResMaxCount of 0 means no
                // limit.
                int currentPublic = pi.db.getInt("Select Count(*) from Potential where Potential.IsPublic = 0 and Potential.UserID = "
                    + UserInfo.UserID + " and Potential.StatusID not in (2,3)");
                if (swq.ResMaxCount > 0 && currentPublic >= swq.ResMaxCount)
                {
                    Message.Show("额度已满。");
                    return;
                }
                // The current user's TrueName and ID are stored on the record whose ID comes from
                // the row's CommandArgument.
                DataRow dr = db.Users.GetUser(UserInfo.UserID).Rows[0];
                db.Potential.UpdatePotential(
                    (string)dr["TrueName"], UserInfo.UserID, int.Parse(e.CommandArgument.ToString()));
                // Rebinding and refreshing the bar show the taken record's effect on both the list
                // and the quota.
                Bind();
                ResMax();
            }
        }

        /// <summary>
        /// Returns a client-side script call for a row link; when morePage is false it uses
        /// onClickOpenLink and also passes the current path and query in geturl.
        /// </summary>
        public string GetUrl(object PotentialID, bool morePage)
        {
            if (morePage)
            {
                string url = string.Format(swq.SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickLink(this, '{0}')", url);
            }
            else
            {
                string url = string.Format(swq.SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}&geturl={1}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickOpenLink(this, '{0}')", url);
            }
        }

        protected void btnMy_Click(object sender, EventArgs e)
        {
            Response.Redirect("PotentialList.aspx");
        }
    }
}
