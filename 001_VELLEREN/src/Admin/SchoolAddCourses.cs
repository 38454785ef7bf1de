/*
 * Edits which courses a school offers, using two list boxes. On the first request the course-type
 * filter is filled and its change handler is run to fill lbxCourses, then the school's
 * comma-separated Courses field is parsed into lbxSelected. btnAdd copies chosen courses across
 * without duplicates and btnClear removes chosen ones. btnSubmit joins lbxSelected values back
 * into a comma list, saves it and removes the school, course-type and course caches.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Admin
{
    public partial class SchoolAddCourses : autoUserInfo
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_校区管理);
            if (!IsPostBack)
            {
                ddlCourseType.DataSource = swq.Cache.Fill(swq.Cache.GetCourseType(), "全部分类");
                ddlCourseType.DataBind();
                // SelectedIndexChanged does not fire on the first request, so the handler is
                // called directly to fill lbxCourses for the default type.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
                int SchoolID = int.Parse(Request.QueryString["SchoolID"]);

                DataTable dt = db.School.GetSchool(SchoolID);
                this.labSchoolName.Text = dt.Rows[0]["SchoolName"].ToString();

                // A DBNull Courses field yields an empty string, which leaves lbxSelected empty.
                SetSelected(dt.Rows[0]["Courses"].ToString() ?? "");
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message m = new Message();

            if (m.CallValidate())
            {
                int SchoolID = int.Parse(Request.QueryString["SchoolID"]);
                string courses = GetSelected();
                db.School.UpdateSchoolCourses(courses, SchoolID);

                swq.Cache.RemoveCache("caSchool");
                swq.Cache.RemoveCache("caCourseType");
                swq.Cache.RemoveCache("caCourse");

                swq.Web.InsertSysLog(UserEvent.Update);
                swq.Web.Goto();
            }
        }


        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.lbxCourses.Items.Clear();

            DataTable dt = null;
            // A positive type ID filters the cached courses with the expression "CourseTypeID =
            // n", and 0 or less lists every cached course. SelectedValue must be numeric or
            // int.Parse throws.
            if (int.Parse(this.ddlCourseType.SelectedValue) > 0)
            {
                dt = swq.Cache.Fill(swq.Cache.GetCourse(), "CourseTypeID = " + ddlCourseType.SelectedValue, "");
            }
            else
            {
                dt = swq.Cache.GetCourse();
            }

            foreach (DataRow dr in dt.Rows)
            {
                ListItem li = new ListItem(dr["CourseName"].ToString(), dr["CourseID"].ToString());
                // The title attribute gives each item a hover tooltip with the full course name.
                li.Attributes.Add("title", dr["CourseName"].ToString());
                this.lbxCourses.Items.Add(li);
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            foreach (ListItem li in this.lbxCourses.Items)
            {
                if (li.Selected)
                {
                    string val = li.Value;
                    // Values already present are skipped, so adding course 7 twice leaves one
                    // entry.
                    if (this.lbxSelected.Items.FindByValue(val) == null)
                    {
                        ListItem li2 = new ListItem(li.Text, val);
                        li2.Attributes.Add("title", li.Text);
                        this.lbxSelected.Items.Add(li2);
                    }
                }
            }
        }
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Items are gathered first and removed afterwards because changing the collection
            // inside its own foreach throws InvalidOperationException.
            List<ListItem> listRemove = new List<ListItem>();
            foreach (ListItem li in this.lbxSelected.Items)
            {
                if (li.Selected)
                {
                    listRemove.Add(li);
                }
            }

            foreach (var item in listRemove)
            {
                this.lbxSelected.Items.Remove(item);
            }
        }
        /// <summary>
        /// Joins lbxSelected values in list order; for example 3, 7 and 12 give "3,7,12", and an
        /// empty list gives "".
        /// </summary>
        private string GetSelected()
        {
            string strResult = "";
            foreach (ListItem li in this.lbxSelected.Items)
            {
                strResult += li.Value + ",";
            }
            if (strResult.EndsWith(","))
            {
                strResult = strResult.Substring(0, strResult.Length - 1);
            }
            return strResult;
        }
        private void SetSelected(string code)
        {
            this.lbxSelected.Items.Clear();
            StringID ids = new StringID();
            // Empty pieces are skipped, so "" or "3,,7" are accepted, but a non-numeric piece
            // makes int.Parse throw.
            string[] vals = code.Split(',');
            foreach (string val in vals)
            {
                if (!string.IsNullOrEmpty(val))
                {
                    ids.Items.Add(int.Parse(val));
                }
            }
            if (ids.Items.Count > 0)
            {
                // Only IDs with a row in the cached course table produce an item; the others are
                // left out of lbxSelected.
                DataRow[] rows = swq.Cache.GetCourse().Select(string.Format("CourseID in({0})", ids.Ids));
                foreach (DataRow dr in rows)
                {
                    ListItem li = new ListItem((string)dr["CourseName"], dr["CourseID"].ToString());
                    li.Attributes.Add("title", dr["CourseName"].ToString());
                    this.lbxSelected.Items.Add(li);
                }
            }
        }
    }
}
