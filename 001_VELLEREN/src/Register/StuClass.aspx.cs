/*
 * Lists a student's class selections in a grid and lets staff edit a row's ContinueReg value or
 * delete the selection, with each change checked against purviews and written to the system log.
 * Every handler that changes data ends by calling Bind, which reloads the rows for the StudentID
 * in the query string, so the grid shows the database state after the change. A posted "onevone"
 * argument also triggers a rebind. On the first load, the row whose key matches the StuClassID
 * query value is preselected.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;
using swq = VELLEREN.swq;
using pi = VELLEREN.pi;
using db = VELLEREN.db;

namespace VELLEREN.Register
{
    public class StuClass : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::VELLEREN.UserCol.ReportControl ReportControl1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAddBill;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOne;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The posted argument may carry a suffix after '$'. For "onevone$7" the code below
            // leaves post as "onevone" and v1 as "7", and only the part before '$' chooses the
            // action.
            string post = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(post))
            {
                string v1 = "";
                if (post.Contains("$"))
                {
                    v1 = post.Split('$')[1];
                    post = post.Split('$')[0];
                }
                switch (post)
                {
                    case "onevone":
                        Bind();
                        break;
                }
            }

            // These registrations run on every request, postbacks included, before the first-load
            // binding.
            swq.JScript.regWin();
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                Bind();
                this.ReportControl1.Location = 3;
                divOne.DataBind();
                // This runs after Bind, so the grid rows exist. The loop compares each row's data
                // key with the StuClassID query value and stops at the first match; when none
                // matches, no row is selected.
                if (Request.QueryString["StuClassID"] != null)
                {
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(GridView1.DataKeys[i].Value) == swq.Tools.GetInt(Request.QueryString["StuClassID"]))
                        {
                            GridView1.SelectedIndex = i;
                            GridView1.DataBind();
                            break;
                        }
                    }
                }
            }
        }

        protected void btnAddClass_Click(object sender, EventArgs e)
        {
            // GetURL carries the current path and query. It is URL-encoded so its own '&' and '='
            // stay inside one parameter, which lets the target page return here.
            Response.Redirect("PostStuClass.aspx?StudentID=" + Request.QueryString["StudentID"] + "&GetURL=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }

        private void Bind()
        {
            // int.Parse throws when StudentID is absent or not a number, so every request that
            // binds needs that query value.
            GridView1.DataSource = db.StuClass.GetStuClass(0, int.Parse(Request.QueryString["StudentID"]));
            if (!swq.LessonStock)
            {
            }
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The key comes from DataKeys rather than the row's cells, so it is the StuClassID the
            // row was bound with.
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The purview check uses the record's own user, school and insert time. The Affairs
            // module passes 0 for the user, while other modules pass the record's owner. Both
            // checks come before the name lookup and the delete.
            db.PurviewKeyClass data = db.PurviewKey.GetPurviewKeyData(id, KeyName.StuClassID);
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                    CallPurview(0, data.SchoolID, data.InsertTime, Purviews.教务_教务_学员选班处理);
                    break;
                default:
                    CallPurview(data.UserID, data.SchoolID, data.InsertTime, Purviews.客服_前台文员_学员选班登记);
                    break;
            }
            // The student name is read before the delete, because afterwards the row can no longer
            // be looked up for the log text.
            string stuName = db.GetValue("StuClass", "StudentName", "StuClassID", id).ToString();
            bool flag = VELLEREN.Kernel.StuClassManager.DeleteStuClassTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), id);
            // Only a successful delete refreshes the grid and writes a log entry.
            if (flag)
            {
                Bind();
                string strLog = string.Format("<员工>于<日期>删除了选班号{0}，隶属于学员{1}。",id,stuName);
                swq.Web.InsertSysLog(strLog, true, UserEvent.Delete);
            }
        }
        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // Direct casts expect non-null values; a DBNull in any of these columns makes the
                // cast throw.
                int userid = (int)drv["UserID"];
                int schoolid = (int)drv["SchoolID"];
                int stuclassid = (int)drv["StuClassID"];
                int stuid = (int)drv["StudentID"];
                DateTime insertTime = (DateTime)drv["InsertTime"];
                bool editPurview=false;
                // RowState is a flag set, so an alternating row in edit mode reports
                // Alternate|Edit. Both forms must be tested to preset ddlContinueReg with the
                // stored value.
                if (e.Row.RowState == System.Web.UI.WebControls.DataControlRowState.Edit || e.Row.RowState == (System.Web.UI.WebControls.DataControlRowState.Alternate |
                                System.Web.UI.WebControls.DataControlRowState.Edit))
                {
                    DropDownList FieldStates = (DropDownList)e.Row.FindControl("ddlContinueReg");
                    swq.Web.Selected(FieldStates, drv["ContinueReg"]);
                }

                switch (ModuleType)
                {
                    case ModuleType.Affairs:
                        editPurview = IsPurview(0, schoolid, insertTime, Purviews.教务_教务_学员选班处理);
                        break;
                    default:
                        editPurview = IsPurview(userid, schoolid, insertTime);
                        break;
                }

                // Buttons are adjusted only when the check fails; rows the user may edit keep the
                // grid's default buttons.
                if (!editPurview)
                {
                    swq.Web.VisualButtons(e.Row, true, editPurview);
                }
            }
        }
        protected void GridView1_RowEditing(object sender, System.Web.UI.WebControls.GridViewEditEventArgs e)
        {
            // Setting EditIndex alone does not redraw the row; rebinding renders it with its edit
            // template.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, System.Web.UI.WebControls.GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];

            DropDownList ddlCType = (DropDownList)row.FindControl("ddlContinueReg");
            int stuClassId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // int.Parse throws if the selected value is not numeric.
            int continueReg = int.Parse(ddlCType.SelectedValue);

            // The old name, class and ContinueReg are fetched before the update so the log can
            // show both old and new values. Indexes 0, 1 and 2 follow the column order in the
            // select list.
            var vlist = pi.db.getValues(string.Format("Select StudentName,ClassName,ContinueReg from StuClass where StuClassID={0}", stuClassId));
            string sname = (string)vlist[0];
            string cname = (string)vlist[1];
            int oldctype = swq.Data.GetInt32(vlist[2], 1);

            bool flag = db.StuClass.UpdateContinueReg(continueReg, stuClassId);
            if (flag)
            {
                // EditIndex is reset before Bind so the rebound grid leaves edit mode.
                GridView1.EditIndex = -1;
                Bind();
                // A log entry is written only when the value really changed. For example, changing
                // row 12 from 1 to 2 logs the type names for 1 and 2, while saving 1 again logs
                // nothing.
                if (continueReg != oldctype)
                {
                    string ctypeName = Rs.Items.GetStuClassType(continueReg);
                    string oldctypeName = Rs.Items.GetStuClassType(oldctype);

                    // The placeholders map as {0} StuClassID, {1} student name, {2} old type name,
                    // {3} new type name and {4} class name, which is why they appear out of order
                    // in the text.
                    string strLog = string.Format("<员工>于<日期>将学员{1}的{4}属性（新增/续报），从【{2}】修改为【{3}】，选班号为{0}。", stuClassId, sname, oldctypeName, ctypeName, cname);

                    swq.Web.InsertSysLog(strLog, true, UserEvent.Update);
                }
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Cancelling leaves edit mode and rebinds, discarding the unsaved dropdown choice.
            GridView1.EditIndex = -1;
            Bind();
        }
    }
}
