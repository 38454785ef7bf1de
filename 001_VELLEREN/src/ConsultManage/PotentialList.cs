/*
 * Lists consultation records, 50 per page, with filters, per-row rights, deleting and a saved sort
 * order. On the first request Page_Load fills the filter controls from the cache and then copies
 * in any values from the query string. Bind runs the query and draws the pager. btnSelect_Click
 * collects the filters into a UrlParameters object and calls Go. Page_Load and bind read the same
 * keys back from the query string. Row binding hides the edit and delete buttons by the user's
 * rights for each row's school. Deleting a row, like changing the sort order, reloads the list
 * with the same filters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;
using t = System.Type;
using VELLEREN.Kernel;
using static VELLEREN.Kernel.StudentManager;
using static VELLEREN.Kernel.PotentialManager;

namespace VELLEREN.ConsultManage
{
    /// <summary>
    /// Code-behind for the list page; the protected fields are the page controls declared under the
    /// same IDs in the markup.
    /// </summary>
    public class PotentialList :autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlCourse;
        protected TextBox tbxPotentialName;
        protected TextBox tbxTel;
        protected TextBox tbxQQ;
        protected TextBox tbxStartDate;
        protected TextBox tbxEndDate;
        protected DropDownList ddlAgeStart;
        protected DropDownList ddlAgeEnd;
        protected TextBox tbxSchool;
        protected DropDownList ddlGrade;
        protected TextBox tbxClass;
        protected DropDownList ddlMedia;
        protected ListBox ddlStatus;
        protected DropDownList ddlUser;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected DropDownList ddlGather;
        protected VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected DropDownList ddlIsPublic;
        protected DropDownList ddlNextReplyDate;
        protected Button btnSelect;
        protected HyperLink hlkSMS;
        protected HyperLink hlkMove;
        protected DropDownList ddlOrderMode;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // Besides the group check, listing needs the query right; the edit and delete rights
            // are checked per row later.
            CallPurview(Purviews.客服_顾问管理者_咨询信息查询);
            ddlUser.Enabled = true;
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Same dictionary ids as the edit form: 8 for school, 4 for class.
            swq.Web.setDictionary(tbxSchool, 8);
            swq.Web.setDictionary(tbxClass, 4);
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), " ");
                // The status list box gets an empty first entry; the other lists get a single
                // space.
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), " ");
                ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlUser.DataBind();
                ddlMedia.DataBind();
                ddlGather.DataBind();

                hlkSMS.DataBind();
                hlkMove.DataBind();

                // The first user entry is selected before the query string can override it.
                ddlUser.SelectedIndex = 0;

                if (Request.QueryString["UserID"] != null)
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
                // A StatusID in the query string restores the chosen statuses. Without one, every
                // status except those valued "0", "2" and "3" is preselected, so statuses 1, 2, 3,
                // 4 start with 1 and 4 selected.
                if (Request.QueryString["StatusID"] != null)
                {
                    swq.Tools.SetSelected(ddlStatus, Request.QueryString["StatusID"]);
                }
                else
                {
                    foreach (ListItem item in ddlStatus.Items)
                    {
                        switch (item.Value)
                        {
                            case "0":
                            case "2":
                            case "3":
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
                // The saved cookie is applied first and the query string after it, so an OrderMode
                // in the URL wins over the remembered one.
                if (Request.Cookies["PotentialList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["PotentialList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                if (Request.QueryString["IsPublic"] != null)
                {
                    swq.Web.Selected(ddlIsPublic, Request.QueryString["IsPublic"]);
                }
                // The school from the query string is applied only when the school list is
                // enabled.
                if (ddlSchool.Enabled)
                {
                     swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                // Bind has to come last because bind reads the selections made above.
                Bind();
            }
        }
        private void Bind()
        {
            // A new VirtualRecord with page size 50 is passed to the query and then to
            // PagerButton, so the pager is drawn from the same record the query used.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 50;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// School, media, status, public flag and order come from the controls; every other filter
        /// comes straight from the query string. A missing AgeStart or AgeEnd becomes "-1" before
        /// int.Parse, so an absent bound is sent as -1.
        /// </summary>
        private System.Data.DataTable bind(VirtualRecord record)
        {
            return db.Potential.GetPotential
                (
                    record,
                    swq.Tools.GetInt(ddlSchool.SelectedValue),
                    swq.Tools.GetInt(Request.QueryString["UserID"]),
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
                    int.Parse(ddlIsPublic.SelectedValue),
                    int.Parse(ddlOrderMode.SelectedValue)
                );
        }

        /// <summary>
        /// The local name up hides the UpdatePanel field of the same name inside this method. User
        /// and gatherer are added only when not "0", and the ages only when not "-1". This keeps
        /// those keys out of the URL, so bind falls back to its defaults.
        /// </summary>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                up.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            up.Add("PotentialName", tbxPotentialName.Text);
            up.Add("Tel", tbxTel.Text);
            up.Add("QQ", tbxQQ.Text);
            if (ddlCourse.SelectedItem != null)
            {
                up.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            if (ddlUser.SelectedValue != "0")
            {
                up.Add("UserID", ddlUser.SelectedValue);
            }
            if (ddlGather.SelectedValue != "0")
            {
                up.Add("GatherID", ddlGather.SelectedValue);
            }
            up.Add("StartDate", tbxStartDate.Text);
            up.Add("EndDate", tbxEndDate.Text);
            if (ddlAgeStart.SelectedItem != null && ddlAgeStart.SelectedValue != "-1")
            {
                up.Add("AgeStart", ddlAgeStart.SelectedItem.Value);
            }
            if (ddlAgeEnd.SelectedItem != null && ddlAgeEnd.SelectedValue != "-1")
            {
                up.Add("AgeEnd", ddlAgeEnd.SelectedItem.Value);
            }
            up.Add("MediaID", ddlMedia.SelectedItem);
            up.Add("School", tbxSchool.Text);
            up.Add("Grade", ddlGrade.SelectedItem);
            up.Add("Class", tbxClass.Text);
            if (ddlNextReplyDate.SelectedItem != null)
            {
                up.Add("NextReplyDate", ddlNextReplyDate.SelectedItem.Value);
            }
            if (ddlStatus.SelectedItem != null)
            {
                up.Add("StatusID", swq.Tools.GetSelected(ddlStatus));
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                up.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            if(ddlIsPublic.SelectedItem !=null )
            {
                up.Add("IsPublic", ddlIsPublic.SelectedItem.Value);
            }

            up.Go();

        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The row's data key supplies the record id. The delete right is checked against the
            // school stored on that record, and without it the method returns without a message.
            int potentialID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            DataTable dtPotential = db.Potential.GetPotential(potentialID);
            if (dtPotential.Rows.Count != 0)
            {
                int oriSchoolID = (int)dtPotential.Rows[0]["SchoolID"];
                if (!IsPurview(0, oriSchoolID, null, Purviews.客服_顾问管理者_咨询信息删除))
                {
                    return;
                }
            }
            bool isTrue = db.Potential.DeletePotentialTran(potentialID);
            if (isTrue)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
                // Redirecting to the same path and query reloads the list with the current filters
                // and drops the posted delete.
                Response.Redirect(Request.Url.PathAndQuery);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows carry a record; header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int oriUserID = (int)drv["UserID"];
                int oriSchoolID = (int)drv["SchoolID"];
                
                DateTime lastPostTime = (DateTime)drv["InsertTime"];
                // A record whose LastPostTime falls on today's date and whose ReCount is above 0
                // gets its reply button relabelled and restyled.
                if(((DateTime)drv["LastPostTime"]).Date == cDateTime.Now.Date && (int)drv["ReCount"] > 0)
                {
                    HtmlContainerControl aReply = (HtmlContainerControl)e.Row.FindControl("aReply");
                    aReply.InnerText = "已回访";
                    aReply.Attributes["class"] = "btn btn-warning";
                }
                
                // Edit and delete rights are checked separately against each row's own school, so
                // one page can mix rows with and without these buttons.
                bool admin = IsPurview(0,oriSchoolID,null, Purviews.客服_顾问管理者_咨询信息编辑);
                bool del = IsPurview(0,oriSchoolID,null, Purviews.客服_顾问管理者_咨询信息删除);

                if (!admin)
                {
                    swq.Web.VisualEditButtons(e.Row);
                }
                if (!del)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }

                int statusID = (int)drv["StatusID"];
                // For rows with status 3 the hlkOfficial link is disabled but still shown.
                if (statusID == 3)
                {
                    HyperLink hlkOfficial = (HyperLink)e.Row.FindControl("hlkOfficial");
                    hlkOfficial.Enabled = false;
                }
            }
        }
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen order is kept in a cookie that expires at DateTime.MaxValue, which
            // Page_Load reads on later first requests.
            Response.Cookies["PotentialList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["PotentialList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }

        /// <summary>
        /// Returns the text of a client-side call to the reply page. For PotentialID 15 and
        /// morePage true, it calls onClickLink with SystemVirtualPath plus
        /// "ConsultManage/Reply.aspx?PotentialID=15". For false, the URL also carries the current
        /// path and query as geturl and goes to onClickOpenLink.
        /// </summary>
        public string GetUrl(object PotentialID, bool morePage)
        {
            if(morePage)
            {
                string Url = string.Format(swq.SystemVirtualPath + "ConsultManage/Reply.aspx?PotentialID={0}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickLink(this, '{0}')", Url);
            }
            else
            {
                string Url = string.Format(swq.SystemVirtualPath + "ConsultManage/Reply.aspx?PotentialID={0}&geturl={1}", PotentialID, swq.Web.PathAndQuery());
                return string.Format("onClickOpenLink(this, '{0}')", Url);
            }
        }
    }
}
