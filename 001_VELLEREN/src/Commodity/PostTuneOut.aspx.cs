/*
 * Creates a transfer of stock from the storeroom-commodity record given by the StoCommodityID
 * query value to another storeroom, or edits an existing transfer given by TuneOutID. Page_Load
 * makes the permission calls on every request and fills the form on first load. In add mode it
 * lists the user's storerooms minus the source one. btnPost_Click inserts or updates according to
 * the same TuneOutID test, then goes to the list page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    public partial class PostTuneOut : autoUserInfo
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.仓库管理权限);
            CallPurview(Purviews.仓库_仓管_调拨管理);

            // Without that permission the date box is disabled, so the value set on first load is
            // what gets posted.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                tbxDateAndTime.Enabled = false;

            if (string.IsNullOrEmpty(Request.QueryString["TuneOutID"]))
            {
                // In add mode the source record's school is checked on every request, postbacks
                // included, before anything is shown or saved.
                CallPurview(StoCommodityInSchool(int.Parse(Request.QueryString["StoCommodityID"])), "您不具备编辑这条信息的权限。");
            }

            if (!IsPostBack)
            {
                ddlUser.DataSource
                    = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["TuneOutID"]))//添加模式
                {

                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    DataTable dt
                        = db.StoCommodity.GetStoCommodity(int.Parse(Request.QueryString["StoCommodityID"]));

                    // The label shows the source storeroom with its stock, for example Main(20),
                    // and the amount defaults to the whole stock, here 20.
                    labStoreroomName.Text = dt.Rows[0]["StoreroomName"].ToString() + "(" + dt.Rows[0]["Amount"].ToString() + ")";
                    tbxAmount.Text = dt.Rows[0]["Amount"].ToString();
                    Int32 stoID = (Int32)dt.Rows[0]["StoreroomID"];

                    DataTable tbStorooms = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);

                    // The source storeroom is removed from the targets. Rows.Find matches on the
                    // table's primary key, so this relies on the filled table keeping one over the
                    // storeroom ID.
                    DataRow drRoom = tbStorooms.Rows.Find(stoID);
                    if (drRoom != null) tbStorooms.Rows.Remove(drRoom);
                    ddlStoreroom.DataSource = tbStorooms;
                    
                    ddlStoreroom.DataBind();
                }
                else//修改模式
                {
                    DataTable dt2 = db.TuneOut.GetTuneOut(int.Parse(Request.QueryString["TuneOutID"])); 
                    if (dt2.Rows.Count > 0)//验证资料是否存在
                    {
                        CallPurview(db.TuneOut.EditTuneOutPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["TuneOutID"])), "您不具备编辑这条信息的权限。");
                        labStoreroomName.Text = dt2.Rows[0]["StoreroomName"].ToString();
                        // In edit mode the target is fixed as a single disabled entry whose value
                        // is ToStoCommodityID; the update does not read this value.
                        ddlStoreroom.Items.Add(new ListItem(dt2.Rows[0]["ToStoreroomName"].ToString(), dt2.Rows[0]["ToStoCommodityID"].ToString()));
                        ddlStoreroom.Enabled = false;
                        tbxDateAndTime.Text = dt2.Rows[0]["DateAndTime"].ToString();
                        tbxAmount.Text = dt2.Rows[0]["Amount"].ToString();
                        tbxRemark.Text = dt2.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlUser, dt2.Rows[0]["UserID"], HistoryKeys.UserID);
                    }
                }
            }
        }

        /// <summary>
        /// Users with a SchoolID of zero or below pass; a missing record fails. Otherwise the
        /// record's storeroom is found in the cached storeroom table and must have the same
        /// SchoolID, so a user of school 3 may use a storeroom of school 3 but not one of school 4.
        /// </summary>
        private bool StoCommodityInSchool(Int32 stoCommodityID)
        {
            if (UserInfo.SchoolID <= 0) return true;
            DataTable dt = db.StoCommodity.GetStoCommodity(stoCommodityID);
            if (dt.Rows.Count == 0) return false;
            DataRow sRow = swq.Cache.GetStoreroom().Rows.Find(dt.Rows[0]["StoreroomID"]);
            return sRow != null && Convert.ToInt32(sRow["SchoolID"]) == UserInfo.SchoolID;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // A zero target storeroom or user ends the click with no message and no redirect.
            if (ddlStoreroom.SelectedValue == "0") return;
            if (ddlUser.SelectedValue == "0") return;

            if (string.IsNullOrEmpty(Request.QueryString["TuneOutID"]))//添加模式
            {
                // The amount goes through swq.Tools.GetInt rather than int.Parse, and the date
                // through GetNowDateTime.
                db.TuneOut.InsertTuneOutTran(int.Parse(Request.QueryString["StoCommodityID"]),
                                                int.Parse(ddlStoreroom.SelectedValue), ddlStoreroom.SelectedItem.Text,
                                                GetNowDateTime(tbxDateAndTime.Text), swq.Tools.GetInt(tbxAmount.Text), tbxRemark.Text,
                                                int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);
            }
            else//修改模式
            {
                // The permission call is repeated here because Page_Load's edit-mode check ran
                // only on the first load.
                CallPurview(db.TuneOut.EditTuneOutPurview(UserInfo.SchoolID, int.Parse(Request.QueryString["TuneOutID"])), "您不具备编辑这条信息的权限。");
                db.TuneOut.UpdateTuneOutTran(tbxDateAndTime.Text, swq.Tools.GetInt(tbxAmount.Text), tbxRemark.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text,
                                                int.Parse(Request.QueryString["TuneOutID"]));
                // Only updates are written to the system log on this page.
                swq.Web.InsertSysLog(UserEvent.Update);
            }

            swq.Web.Goto("TuneOutList.aspx");
        }
    }
}
