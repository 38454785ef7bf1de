using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.smsInterface;
using System.Data.OleDb;

namespace VELLEREN.SMS
{
    /// <summary>
    /// Edits event message templates. The template mode comes from web.config key "smsEventMB" and
    /// decides whether the message text is saved.
    /// </summary>
    public class sys_SendEvent : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlMBType;
        protected System.Web.UI.WebControls.GridView GridView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.短信_短信管理员_短信事件设置);
            if (!IsPostBack)
            {
                Bind();
                swq.Web.Selected(ddlMBType, swq.smsEventMB);
                // The column third from the end is hidden in mode "1". The same rule is repeated
                // in ddlMBType_SelectedIndexChanged, and both depend on the column order of the
                // grid.
                if (ddlMBType.SelectedValue == "1")
                {
                    GridView1.Columns[GridView1.Columns.Count - 3].Visible = false;
                }
                else
                {
                    GridView1.Columns[GridView1.Columns.Count - 3].Visible = true;
                }
            }
        }

        private void Bind()
        {
            GridView1.DataSource = db.SendEvent.GetSendEvent();
            GridView1.DataBind();
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            // Bind must run before Rows is read so the row in edit mode has its TextBox to attach
            // the length check to.
            Bind();
            GridViewRow gvr = GridView1.Rows[GridView1.EditIndex];
            swq.JScript.CheckLen((TextBox)gvr.Cells[3].Controls[1], "msg2");
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockState = (DropDownList)gvr.FindControl("ddlLockState");
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // Cell positions are fixed: cell 3 holds the message box as its second control, while
            // cells 1 and 4 use their first control.
            string msg = (((TextBox)gvr.Cells[3].Controls[1]).Text).Trim();
            Message ms = new Message();
            string illegalCharacters = swq.Tools.SMSIllegalChars(msg);
            if (!string.IsNullOrEmpty(illegalCharacters))
            {
                ms.Add("内容中有禁用词语：" + illegalCharacters);
            }
            if (ms.CallValidate())
            {
                bool res = false;
                // In mode 1 the overload without msg is called, so changes to the message text are
                // not saved in that mode.
                if (swq.smsEventMB == 1)
                {
                    res = db.SendEvent.UpdateSendEventTran(((TextBox)gvr.Cells[1].Controls[0]).Text, int.Parse(ddlLockState.SelectedItem.Value), swq.Tools.GetInt((((TextBox)gvr.Cells[4].Controls[0]).Text)), ID);
                }
                else
                {
                    res = db.SendEvent.UpdateSendEventTran(((TextBox)gvr.Cells[1].Controls[0]).Text, msg, int.Parse(ddlLockState.SelectedItem.Value), swq.Tools.GetInt((((TextBox)gvr.Cells[4].Controls[0]).Text)), ID);
                }
                if (res)
                {
                    GridView1.EditIndex = -1;
                    // The cache is cleared only when the update succeeds, so readers of
                    // "caSendEvent" then reload the edited row.
                    swq.Cache.RemoveCache("caSendEvent");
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
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        protected void ddlMBType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (ddlMBType.SelectedValue == "1")
            {
                GridView1.Columns[GridView1.Columns.Count - 3].Visible = false;
            }
            else
            {
                GridView1.Columns[GridView1.Columns.Count - 3].Visible = true;

            }
            // The new mode is written to web.config at once, with no save button.
            Save();
        }

        private void Save()
        {
            WebConfig w = new WebConfig(swq.GetRootConfigPath());
            w.SetAppSettingsNode("smsEventMB", ddlMBType.SelectedValue, "0");
            w.Save();
        }
    }
}
