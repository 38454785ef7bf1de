/*
 * Lists a consultant's potential students with a filter form, paging and per-row actions. On the
 * first request Page_Load fills the drop-downs from the cache, restores each filter from the query
 * string and the sort order from a cookie, and then calls Bind. Bind reads some filters from the
 * restored controls and the rest straight from the query string, so the URL carries the filter
 * state. The Search button does not rebind; it rebuilds the query string from the controls and
 * hands it to UrlParameters.Go. PotentialMode, inherited from the base page, decides which buttons
 * and grid columns appear and whether ResMax shows the quota bar.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.UserCol;

namespace VELLEREN.Consultant
{
    public partial class PotentialList : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs the permission-group check before any control is prepared or any data is read.
            CallPurviewGroup(PurviewGroup.咨询报名权限);


            // This must run before the !IsPostBack block because the user-list selection below
            // depends on ddlUser.Enabled. Any mode other than 1, 2 or 3 leaves the controls as the
            // markup declares them.
            switch (PotentialMode)
            {
                case 1:
                    //公共状态，不可  
                    btnPublic.Visible = false;
                    //释放，本人，不可
                    ddlUser.Enabled = false;
                    break;
                case 2:
                    //释放，可以选用户
                    btnPublic.Visible = false;
                    ddlUser.Enabled = true;
                    break;
                case 3:
                    //公海，不能选用户
                    ddlUser.Enabled = false;
                    break;
            }

            // Runs on every request, postbacks included, so the calendar picker stays attached to
            // both date boxes.
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            swq.Web.setDictionary(tbxSchool, 8);
            swq.Web.setDictionary(tbxClass, 4);
            //“转移”以跨页回发把勾选的 PotentialID 交给 Move.aspx，每次请求都要登记
            hlkMove.DataBind();

            // The lists are filled and the filters restored only on the first GET. Postbacks keep
            // their selections from view state.
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), " ");
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), " ");
                // The gatherer list reuses the same cached user list as ddlUser.
                ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");

                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlUser.DataBind();
                ddlMedia.DataBind();
                ddlGather.DataBind();

                hlkSMS.DataBind();


                // The current user is preselected when the URL has no UserID or when the list is
                // locked (modes 1 and 3). In those modes a UserID in the query string cannot
                // override the locked selection.
                if (string.IsNullOrEmpty(Request.QueryString["UserID"]) || !ddlUser.Enabled)
                {
                    swq.Web.Selected(ddlUser, UserInfo.UserID);
                }
                else
                {
                    swq.Web.Selected(ddlUser, Request.QueryString["UserID"]);
                }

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
                // ddlStatus is a multi-select ListBox. An explicit StatusID list from the URL
                // wins.
                if (Request.QueryString["StatusID"] != null)
                {
                    swq.Tools.SetSelected(ddlStatus, Request.QueryString["StatusID"]);
                }
                else
                {
                    // With no StatusID in the URL, every status except values 0, 2 and 3 is
                    // selected. The default view therefore leaves out those three statuses.
                    foreach (ListItem each in ddlStatus.Items)
                    { 
                        switch (each.Value)
                        {
                            case "0":
                            case "2":
                            case "3":
                                break;
                            default:
                                each.Selected = true;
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

                // The cookie is applied first and the OrderMode query value second, so an order in
                // the URL overrides the saved cookie.
                if (Request.Cookies["PotentialList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["PotentialList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                // Staff who may work across schools get the school list enabled. When the URL has
                // no SchoolID, entry 0 is selected.
                if (ConsultantAcrossSchool == true)
                {
                    ddlSchool.Enabled = true;
                    if (string.IsNullOrEmpty(Request.QueryString["SchoolID"])) swq.Web.Selected(ddlSchool, 0);
                }

                // This runs whenever the list is enabled, whether the markup or the step above
                // enabled it, and restores the school chosen in the last search.
                if (ddlSchool.Enabled is true)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                // Bind must follow the restore steps above because bind reads the school, user,
                // media, status and order selections from these controls.
                Bind();
                ResMax();
            }
        }

        /// <summary>
        /// 资源控制，显示消耗数量
        /// </summary>
        private void ResMax()
        {
            // The quota bar is shown only in mode 3 with a positive ResMaxCount. MaxNum is the
            // limit and MinNum is how many non-public records the current user holds outside
            // statuses 2 and 3. For example, a limit of 50 with 12 such records shows 12 of 50.
            if (PotentialMode == 3 && ResMaxCount > 0)
            {
                Progress1.Visible = true;
                Progress1.MaxNum = ResMaxCount;
                Progress1.MinNum = db.getInt(
                       "Select Count(*) from Potential where Potential.IsPublic = 0 and Potential.UserID = "
                        + UserInfo.UserID + " and Potential.StatusID not in (2,3)");
            }
            else
            {
                Progress1.Visible = false;
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            // The same record object goes into bind and then into PagerButton, so the pager links
            // are built only after the query has run.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);

            if (!(PotentialMode == 3))
            {
                // Outside mode 3 the third-from-last grid column is hidden, so this depends on the
                // column order in the markup.
                GridView1.Columns[GridView1.Columns.Count - 3].Visible = false;
            }
        }
        private DataTable bind(VirtualRecord record)
        {
            // ddlUser, ddlMedia and ddlOrderMode values go through int.Parse and must be integers.
            // Missing ages become -1, the same value btnSelect_Click leaves out of the URL. The
            // second-to-last argument is 0 in mode 3 and -1 otherwise.
            return db.Potential.GetPotential(record,
                swq.Tools.GetInt(ddlSchool.SelectedValue),
                int.Parse(ddlUser.SelectedValue),
                swq.Tools.GetInt(Request.QueryString["GatherID"]),
                Request.QueryString["PotentialName"],
                swq.Tools.GetInt(Request.QueryString["CourseTypeID"]),
                swq.Tools.GetInt(Request.QueryString["CourseID"]),
                Request.QueryString["Tel"],
                Request.QueryString["QQ"],
                Request.QueryString["StartDate"],
                Request.QueryString["EndDate"],
                int.Parse(Request.QueryString["AgeStart"] ?? "-1"),
                int.Parse(Request.QueryString["AgeEnd"] ?? "-1"),
                Request.QueryString["School"],
                Request.QueryString["Grade"],
                Request.QueryString["Class"],
                swq.Tools.GetInt(Request.QueryString["NextReplyDate"]),
                int.Parse(ddlMedia.SelectedValue),
                swq.Tools.GetSelected(ddlStatus),
                PotentialMode == 3 ? 0 : -1,
                int.Parse(ddlOrderMode.SelectedValue));
        }

        /// <summary>
        /// “查询”按钮
        /// </summary>
        /// <param name="sender">发件者</param>
        /// <param name="e">参数</param>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Every filter that Page_Load restores is written back into the query string. The
            // filters take effect only through that URL, which Page_Load and bind read.
            UrlParameters ups = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                ups.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            ups.Add("PotentialName", tbxPotentialName.Text.Trim());
            ups.Add("Tel", tbxTel.Text.Trim());
            ups.Add("QQ", tbxQQ.Text);
            if (ddlCourse.SelectedItem != null)
            {
                ups.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            ups.Add("UserID", ddlUser.SelectedValue);
            // A gatherer value of "0" is left out, so bind receives no GatherID.
            if (ddlGather.SelectedValue != "0")
            {
                ups.Add("GatherID", ddlGather.SelectedValue);
            }
            ups.Add("StartDate", tbxStartDate.Text);
            ups.Add("EndDate", tbxEndDate.Text);
            // An age of "-1" is left out, and bind then falls back to -1 on its own.
            if (ddlAgeStart.SelectedItem != null && ddlAgeStart.SelectedValue != "-1")
            {
                ups.Add("AgeStart", ddlAgeStart.SelectedItem.Value);
            }
            if (ddlAgeEnd.SelectedItem != null && ddlAgeEnd.SelectedValue != "-1")
            {
                ups.Add("AgeEnd", ddlAgeEnd.SelectedItem.Value);
            }
            ups.Add("MediaID", ddlMedia.SelectedItem);
            ups.Add("School", tbxSchool.Text);
            ups.Add("Grade", ddlGrade.SelectedItem);
            ups.Add("Class", tbxClass.Text);
            if (ddlNextReplyDate.SelectedItem != null)
            {
                ups.Add("NextReplyDate", ddlNextReplyDate.SelectedItem.Value);
            }
            if (ddlStatus.SelectedItem != null)
            {
                // Sends the same multi-select value that bind passes to GetPotential, so Page_Load
                // can select it again.
                ups.Add("StatusID", swq.Tools.GetSelected(ddlStatus));
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                ups.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            ups.Go();
        }

        /// <summary>
        /// 删除时
        /// </summary>
        /// <param name="sender">发件者</param>
        /// <param name="e">参数</param>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            //获得PotentialID
            int PotentialID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // On success the action is logged and the same URL is reloaded, keeping the current
            // filters. On failure the grid is left as it was.
            bool ret = db.Potential.DeletePotentialTran(PotentialID);
            if (ret)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
                Response.Redirect(Request.Url.PathAndQuery);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows are skipped because only data rows carry a
            // DataRowView.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int recordUserID = (int)drv["UserID"];
                int recordSchoolID = 0;
                // The school is checked only for staff limited to one school. Otherwise 0 is
                // passed to the permission checks.
                if (ConsultantAcrossSchool == false)
                {
                    recordSchoolID = (int)drv["SchoolID"];
                }
                DateTime recordTime = (DateTime)drv["InsertTime"];

                // A Reply button turns into "replied" with a warning style when the record was
                // last posted today and has at least one reply.
                if (((DateTime)drv["LastPostTime"]).Date == cDateTime.Now.Date && (int)drv["ReCount"] > 0) //当天发生过回访修改
                {
                    HtmlContainerControl btn = (HtmlContainerControl)e.Row.FindControl("aReply");

                    btn.InnerText = "已回访";
                    btn.Attributes["class"] = "btn btn-warning";
                }

                // Edit and delete rights are judged per row against that record's owner, school
                // and insert time, so the buttons can differ from row to row.
                bool visualEdit = IsPurview(recordUserID, recordSchoolID, recordTime, Purviews.客服_顾问_潜在学员编辑);
                bool visualDel = IsPurview(recordUserID, recordSchoolID, recordTime, Purviews.客服_顾问_潜在学员删除);

                if (!visualEdit)
                {
                    swq.Web.VisualEditButtons(e.Row);
                }
                if (!visualDel)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }

                int StatusID = (int)drv["StatusID"];
                // Status 3 disables the row's hlkOfficial link.
                if (StatusID == 3)
                {
                    HyperLink hlkOfficial = (HyperLink)e.Row.FindControl("hlkOfficial");
                    hlkOfficial.Enabled = false;
                }

                // This local row button hides the page-level btnPublic. It is disabled for
                // statuses 2 and 3, and also for users without the release permission.
                LinkButton btnPublic = (LinkButton)e.Row.FindControl("btnPublic");
                if (StatusID == 2 || StatusID == 3)
                {
                    btnPublic.Enabled = false;
                }
                if (!IsPurview(Purviews.客服_顾问_潜在信息释放))
                {
                    btnPublic.Enabled = false;
                }
            }
        }

        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen order is saved in a cookie that effectively never expires, and the grid
            // is rebound in place. An OrderMode still present in the URL overrides the cookie on
            // the next GET.
            Response.Cookies["PotentialList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["PotentialList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }

        protected void btnPublic_Click(object sender, EventArgs e)
        {
            // The current path and query go along as geturl so the public-pool page can return
            // here.
            Response.Redirect("PublicPotentials.aspx?geturl=" + swq.Web.PathAndQuery());
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "public")
            {
                // Calls UpdatePotential with 1, the current user and the row's PotentialID. It
                // then rebinds and recounts the quota, because the held count may have changed.
                db.Potential.UpdatePotential(1, UserInfo.UserID, int.Parse(e.CommandArgument.ToString()));
                Bind();
                ResMax();
            }
        }

        /// <summary>
        /// 取得链接
        /// </summary>
        /// <param name="PotentialID">潜在学员ID</param>
        /// <param name="morePage">多页面设置</param>
        /// <returns>字符串</returns>
        public string GetUrl(object PotentialID, bool morePage)
        {
            // Returns client-side onclick script for the Reply page, not a URL. With morePage the
            // link goes through onClickLink without geturl; otherwise it goes through
            // onClickOpenLink with the current path as geturl.
            if (morePage)
            {
                string url = string.Format(SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickLink(this, \'{0}\')", url);
            }
            else
            {
                string url = string.Format(SystemVirtualPath + "Consultant/Reply.aspx?PotentialID={0}&geturl={1}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickOpenLink(this, \'{0}\')", url);
            }
        }

    }
}
