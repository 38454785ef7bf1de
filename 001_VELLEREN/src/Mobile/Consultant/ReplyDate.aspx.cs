/*
 * Lists the signed-in user's prospects whose next reply date falls before tomorrow, latest reply
 * date first, twenty to a mobile page. bind builds the parameterised query and hands it to
 * Pager.accRecord for paging. repBlock_ItemDataBound disables edit and delete for each row
 * according to permission, and repBlock_ItemCommand deletes a row after checking the delete
 * permission again.
 */
namespace VELLEREN.Mobile.Consultant
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.OleDb;
    using VELLEREN.Kernel;
    using static VELLEREN.db;
    using VELLEREN.UserCol;
    using VELLEREN.Mobile.User_Col;

    public partial class ReplyDate : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected Repeater repBlock;
        protected HyperLink hlkSMS;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;
        bool supportSMS = swq.SupportSMS;
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.kefu;

            if (!IsPostBack)
            {
                hlkSMS.DataBind();
                Bind();
            }
        }

        /// <summary>
        /// Bind runs on the first request and after a delete that did not redirect. One
        /// VirtualRecord drives both the paged query and the pager buttons.
        /// </summary>
        void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            //--绑定默认操作信息
            record.PageSize = 20;
            record.Mobile = true;
            repBlock.DataSource = bind(record, UserInfo.UserID, UserInfo.SchoolID);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        DataTable bind(VirtualRecord record, int UserID, int SchoolID)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                string w = null;


                cm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                // NowDate is midnight at the start of tomorrow, so the strict less-than keeps
                // every reply date up to the end of today. For example, at 15:00 a reply date of
                // 23:00 the same day is listed, while one at 00:00 the next day is not.
                cm.Parameters.Add("@NowDate", OleDbType.DBTimeStamp).Value = cDateTime.Now.Date.AddDays(1).ToString();
                // A SchoolID of 0 or less adds no school filter and no parameter.
                if (SchoolID > 0)
                {
                    w += swq.Data.And(w) + "Potential.SchoolID = @SchoolID";
                    cm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }




                // The IsPublic condition adds no parameter, so the positional order of the
                // parameters stays valid.
                if (swq.PotentialMode == 3) { w += swq.Data.And(w) + "IsPublic = 0"; }

                // w starts as null and holds only the extra conditions; they are joined to the
                // fixed clause with " and " only when something was added.
                w = @"
                        Select * 
                        from Potential 
                        where Potential.UserID = @UserID 
                        and Potential.NextReplyDate < @NowDate
                        " + (string.IsNullOrEmpty(w) ? "" : " and " + w) + " order by Potential.NextReplyDate desc";
                cm.CommandText = w;
                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }

        #region 细节事件列
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data row, so only Item and
            // AlternatingItem rows are handled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView rowv = (DataRowView)e.Item.DataItem;


                int UserID = (int)rowv["UserID"];
                int SchoolID = (int)rowv["SchoolID"];
                DateTime ItemTime = (DateTime)rowv["InsertTime"];
                //该Item权限ce有cd无
                bool ce = IsPurview(UserID, SchoolID, ItemTime, Purviews.客服_顾问_潜在学员编辑);
                bool cd = IsPurview(UserID, SchoolID, ItemTime, Purviews.客服_顾问_潜在学员删除);





                if (ce == false)
                {
                    System.Web.UI.WebControls.HyperLink hlkEdit =
                        (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("hlkEdit");
                    hlkEdit.Enabled = false;   //ce无
                }
                if (cd == false)
                {
                    System.Web.UI.WebControls.LinkButton lbnDelete =
                           (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnDelete");
                    // Without delete permission the button is disabled, its client click script is
                    // cleared and the wrapping div is restyled. The template must contain hlkEdit,
                    // lbnDelete and divDelete, or the casts and property sets fail.
                    HtmlContainerControl div = (HtmlContainerControl)e.Item.FindControl("divDelete");
                    lbnDelete.Enabled = false;  //cd无
                    lbnDelete.OnClientClick = "";
                    div.Attributes["class"] = "lab_button disabled";
                }



            }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // The delete permission is checked again against the stored row, so the command does
            // not depend on the button having been disabled in the page.
            if (e.CommandName == "Delete")
            {
                int id = Convert.ToInt32(e.CommandArgument);
                bool b = false;
                DataTable dtPotential = VELLEREN.db.Potential.GetPotential(id);
                if (dtPotential.Rows.Count > 0)
                {
                    DataRow dr = dtPotential.Rows[0];
                    if (IsPurview((int)dr["UserID"], (int)dr["SchoolID"], (DateTime)dr["InsertTime"], Purviews.客服_顾问_潜在学员删除))
                    {
                        b = VELLEREN.db.Potential.DeletePotentialTran(id);
                    }
                }

                if (b)
                {
                    swq.Web.InsertSysLog(UserEvent.Delete);
                    // Response.Redirect ends the response, so after a successful delete the page
                    // reloads by URL; the Bind below runs only when nothing was deleted.
                    Response.Redirect(Request.Url.PathAndQuery);
                }

                Bind();

            }
        }
        #endregion
    }
}
