/*
 * Lists the recorded changes for staff who hold the academic-affairs permission group and the
 * change-handling permission, and lets them delete one. The grid is bound on the first request and
 * bound again after every delete, so it always reflects the table. ChangeTypeName turns the stored
 * type code into a display name for the grid.
 */
using System;
using System.Web.UI.WebControls;

namespace VELLEREN.Affairs
{
    /// <summary>
    /// 异动列表：异动处理（PostChange.aspx）保存后转到这里，可修改、删除
    /// </summary>
    public partial class Change : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_异动处理);
            // Postbacks keep the grid from view state, so only the first request queries the
            // changes.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            GridView1.DataSource = db.Change.GetChanges();
            GridView1.DataBind();
        }

        /// <summary>
        /// 异动类型的名称（与异动处理页的选项相同）
        /// </summary>
        protected string ChangeTypeName(object ChangeType)
        {
            switch (Convert.ToString(ChangeType))
            {
                case "2": return "插班";
                case "3": return "转班";
                case "4": return "休学";
                case "5": return "退班";
                case "6": return "弃学";
                // Codes outside 2–6 are shown as their raw text. For example, "1" displays as "1",
                // and a null value gives an empty string.
                default: return Convert.ToString(ChangeType);
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The record id comes from the grid's data key for the clicked row. The system log is
            // written only when DeleteChangeTran reports success.
            if (db.Change.DeleteChangeTran(Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value)))
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
            // Rebinds whether or not the delete succeeded, so the grid shows the current table.
            Bind();
        }
    }
}
