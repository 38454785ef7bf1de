/*
 * Lists the rows that db.LessonTime.Conflict returns for the student and the ClassID query value.
 * When there are none it shows noc; otherwise it shows yesc and fills repBlock.
 * GridView1_RowDataBound marks clashing consecutive rows in red, carrying the previous row across
 * calls in three fields. EndDate and GetWeek format values for the markup. The id stored in
 * ViewState is set or cleared by item commands, and every command rebinds the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Xml.Serialization;
using VELLEREN;
using VELLEREN.Mobile;

namespace VELLEREN.Mobile.Student
{
    public partial class TimeConflict : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Bind();
            }
        }
        void Bind()
        {
            DataTable tab = db.LessonTime.Conflict(StuInfo.StudentID, swq.Tools.GetInt(Request.QueryString["ClassID"]), false);
            if (tab.Rows.Count == 0)
            {
                noc.Visible = true;
                yesc.Visible = false;
            }
            else
            {
                noc.Visible = false;
                yesc.Visible = true;
                repBlock.DataSource = tab;
                repBlock.DataBind();
            }
        }
        /// <summary>
        /// Each row is compared only with the row bound just before it, so the marking relies on
        /// rows arriving in start order. When two rows clash, both are marked.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr = (DataRowView)e.Row.DataItem;
                // The direct casts throw if StartDate or EndDate is DBNull for a row.
                DateTime startdt = (DateTime)dr["StartDate"];
                DateTime enddt = (DateTime)dr["EndDate"];

                // A row counts as a clash when its start falls in the previous row's [start, end)
                // or its end falls in the previous row's (start, end]. Example: a previous row of
                // 09:00–10:00 and a current row of 09:30–11:00 clash, because 09:30 lies inside
                // the previous range.
                if ((startdt >= laststartdate && startdt < lastenddate) || (enddt > laststartdate && enddt <= lastenddate))
                {
                    HtmlContainerControl spanDate = (HtmlContainerControl)e.Row.FindControl("spanDate");
                    spanDate.Attributes.Add("style", "font-weight:bold;color:red");
                    spanDate.Attributes.Add("title", "时间冲突");
                    if (lastrow != null)
                    {
                        spanDate = (HtmlContainerControl)lastrow.FindControl("spanDate");
                        spanDate.Attributes.Add("style", "font-weight:bold;color:red");
                        spanDate.Attributes.Add("title", "时间冲突");
                    }
                }

                laststartdate = startdt;
                lastenddate = enddt;
                lastrow = e.Row;
            }
        }

        /// <summary>
        /// These fields start empty on each request, and their MinValue start makes both tests
        /// false, so the first row is never marked.
        /// </summary>
        DateTime laststartdate = DateTime.MinValue;
        DateTime lastenddate = DateTime.MinValue;
        GridViewRow lastrow = null;

        /// <summary>
        /// A DBNull end is shown as "..." and any other end as a 24-hour time.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }

        /// <summary>
        /// Returns the one-character weekday used after 周. Anything that is not a DateTime gives an
        /// empty string.
        /// </summary>
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        return "日";
                    case DayOfWeek.Monday:
                        return "一";
                    case DayOfWeek.Tuesday:
                        return "二";
                    case DayOfWeek.Wednesday:
                        return "三";
                    case DayOfWeek.Thursday:
                        return "四";
                    case DayOfWeek.Friday:
                        return "五";
                    case DayOfWeek.Saturday:
                        return "六";
                    default:
                        return "";
                }
            }
            return "";
        }

        public int id
        {
            get
            {
                // -1 means no item is in edit mode, and it is returned when ViewState holds
                // nothing.
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }

        /// <summary>
        /// Edit stores the item's id and Cancel resets it to -1. Every command then rebinds, so the
        /// repeater redraws with the current id.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                this.id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                this.id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int hfmid = Convert.ToInt32(e.CommandArgument);
                TextBox tbxClassroomName = (TextBox)e.Item.FindControl("tbxClassroomName");
                TextBox tbxSeating = (TextBox)e.Item.FindControl("tbxSeating");
                DropDownList ddlSchool = (DropDownList)e.Item.FindControl("ddlSchool");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
            }
            else if (e.CommandName == "Delete")
            {
            }
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }
    }
}
