/*
 * Lets the user pick a place, then a class and a lesson time, and reports the choice through the
 * Selected event. Changing rblPlace to a non-zero value reloads the class list. That reloads
 * lesson times within 60 days either side of NowDate, auto-selects the first one on or after
 * NowDate and raises Selected. Changes to ddlType and ddlClass rejoin that chain, and a direct
 * pick in ddlLessonTime raises Selected alone. SchoolID, CourseID, SelfClassID and NowDate should
 * be set before these postbacks, because the queries read them from ViewState. For editing, set
 * LessonDegreeID and then call SetEditMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    public partial class ExtraLessons : System.Web.UI.UserControl
    {
        public int Place
        {
            get
            {
                // Uses int.Parse on the selected value, so it throws when no item is selected.
                return int.Parse(rblPlace.SelectedValue);
            }
            set
            {
                rblPlace.SelectedValue = value.ToString();
            }
        }

        public int ToLessonTimeID
        {
            get
            {
                // ViewState holds a boxed int; a missing entry reads as 0.
                return ViewState["ToLessonTimeID"] != null ? (int)ViewState["ToLessonTimeID"] : 0;
            }
            set
            {
                ViewState["ToLessonTimeID"] = value;
            }
        }


        public int SelectedLessonTimeID
        {
            get
            {
                // Returns 0 instead of throwing when the list is empty, for example after ShowLD
                // found no class.
                return ddlLessonTime.SelectedItem == null ? 0: int.Parse(ddlLessonTime.SelectedValue);
            }
            set
            {
                ddlLessonTime.SelectedValue = value.ToString();
            }
        }



        public int SchoolID
        {
            get
            {
                return ViewState["SchoolID"] != null ? (int)ViewState["SchoolID"] : 0;
            }
            set
            {
                ViewState["SchoolID"] = value;
            }
        }

        public int CourseID
        {
            get
            {
                return ViewState["CourseID"] != null ? (int)ViewState["CourseID"] : 0;
            }
            set
            {
                ViewState["CourseID"] = value;
            }
        }

        /// <summary>
        ///排除自己选
        /// </summary>
        public int SelfClassID
        {
            get
            {
                return ViewState["SelfClassID"] != null ? (int)ViewState["SelfClassID"] : 0;
            }
            set
            {
                ViewState["SelfClassID"] = value;

            }
        }

        /// <summary>
        /// 当前日期
        /// </summary>
        public string NowDate
        {
            get
            {
                // With no stored value this falls back to the current time as a string. ShowLD
                // parses it back with DateTime.Parse, so any value set here must be parseable in
                // the current culture.
                return ViewState["NowDate"] != null ? (string)ViewState["NowDate"] : cDateTime.Now.ToString();
            }
            set
            {
                ViewState["NowDate"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
          
        }


        void UI()
        {

        }


        public override void DataBind()
        {
            UI();
            base.DataBind();
        }

        /// <summary>
        /// Restores the rows' visibility from Place without reloading the class list, then narrows
        /// ddlClass to the single class that owns ToLessonTimeID. ShowLD(false) fills the lesson
        /// times for that class without auto-selecting or raising Selected. The target lesson is
        /// then added and selected, so it shows even when it falls outside the 60-day window. If no
        /// lesson row is found, the lists are left as they were.
        /// </summary>
        public void SetEditMode()
        {
            if (int.Parse(rblPlace.SelectedValue) == 0)
            {
                trCourse.Visible = false;
                trClass.Visible = false;
                trLD.Visible = false;
            }
            else
            {
                trCourse.Visible = true;
                trClass.Visible = true;
                trLD.Visible = true;
            }

            System.Data.DataTable _dt = db.LessonTime.GetLessonTime(ToLessonTimeID);
            if (_dt.Rows.Count > 0)
            {
                string Cname = (string)db.GetValue("Class", "ClassName", "ClassID", (int)_dt.Rows[0]["ClassID"]);
                ddlClass.Items.Clear();
                ddlClass.Items.Add(new ListItem(Cname, _dt.Rows[0]["ClassID"].ToString()));


                ddlLessonTime.Items.Clear();
                ShowLD(false);
                if (ToLessonTimeID>0)
                {
                    // ListItem equality compares text and value, and both sides use
                    // StartDate.ToString(), so a lesson already inside the window is not added
                    // twice.
                    ListItem li = new ListItem(_dt.Rows[0]["StartDate"].ToString(),ToLessonTimeID.ToString());
                    if (!ddlLessonTime.Items.Contains(li))
                    {
                        ddlLessonTime.Items.Insert(0, li);
                    }
                    swq.Web.Selected(ddlLessonTime, ToLessonTimeID.ToString());
                }
            }

        }


        protected void rblPlace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Place 0 hides the course, class and lesson rows. Any other value shows them and
            // reloads the classes, which also refreshes lesson times and raises Selected.
            if (int.Parse(rblPlace.SelectedValue) == 0)
            {
                trCourse.Visible = false;
                trClass.Visible = false;
                trLD.Visible = false;
            }
            else
            {
                trCourse.Visible = true;
                trClass.Visible = true;
                trLD.Visible = true;
                ShowClass();
            }
        }

        protected void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowClass();
        }

        void ShowClass()
        {
            // Type 0 lists every class of the school; any other type lists only classes of
            // CourseID. Rows.Find needs the returned table to have a primary key. The row matching
            // SelfClassID is removed so the control never offers its own class.
            if (int.Parse(ddlType.SelectedValue) == 0)
            {
                System.Data.DataTable dt = db.Class.GetClass(2, SchoolID, 0, 0, 0, NowDate);
                System.Data.DataRow _dr = dt.Rows.Find(SelfClassID);
                if (_dr != null) dt.Rows.Remove(_dr);

                ddlClass.DataSource = dt;
                ddlClass.DataBind();
            }
            else
            {
                System.Data.DataTable dt = db.Class.GetClass(2, SchoolID, 0, CourseID, 0, NowDate);
                System.Data.DataRow _dr = dt.Rows.Find(SelfClassID);
                if (_dr != null) dt.Rows.Remove(_dr);

                ddlClass.DataSource = dt;
                ddlClass.DataBind();
            }

            // Passing true makes ShowLD auto-select a lesson and raise Selected.
            ShowLD(true);
        }

        /// <summary>
        /// 显示课时选项
        /// </summary>
        void ShowLD(bool _event)
        {
            // Items are cleared first so each call starts from an empty list.
            ddlLessonTime.Items.Clear();

            if (ddlClass.SelectedItem == null)
            {
                // With no class selected, the lesson list stays empty and Selected is not raised,
                // even when _event is true.
                SelectedLessonTimeID = 0;
            }
            else
            {
                DateTime nd = DateTime.Parse(NowDate);

                // The query window runs from 60 days before NowDate to 60 days after it.
                string _start = DateTime.Parse(NowDate).AddDays(-60).ToString();
                string _end = DateTime.Parse(NowDate).AddDays(60).ToString();

                System.Data.DataTable dt = db.LessonTime.GetLessonTime_ForClass(_start, _end, int.Parse(ddlClass.SelectedValue));
                bool selected = false;
                foreach (System.Data.DataRow _dr in dt.Rows)
                {
                    DateTime dr_d = (DateTime)_dr["StartDate"];
                    ddlLessonTime.Items.Add(new ListItem(_dr["StartDate"].ToString(), _dr["LessonTimeID"].ToString()));
                    // The non-short-circuit & still selects only once: the first row, in returned
                    // order, whose StartDate is on or after NowDate. If no row qualifies, the list
                    // keeps its default first item.
                    if(!selected & _event)
                    {
                        if (dr_d >= nd)
                        {
                            swq.Web.Selected(ddlLessonTime, _dr["LessonTimeID"].ToString());
                            selected = true;
                        }
                    }
                }

                if (_event)
                {
                    LessonTimeSelectedEventArgs ee = new LessonTimeSelectedEventArgs();
                    ee.ClassID = swq.Tools.GetInt(ddlClass.SelectedValue);
                    ee.SelectedLessonTimeID = swq.Tools.GetInt(ddlLessonTime.SelectedValue);
                    this.OnTextChanged(ee);
                }
            }
        }

        protected void ddlClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowLD(true);
        }

        protected void ddlLessonTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A direct pick reports the class and lesson without reloading either list.
            LessonTimeSelectedEventArgs ee = new LessonTimeSelectedEventArgs();
            ee.ClassID = swq.Tools.GetInt(ddlClass.SelectedValue);
            ee.SelectedLessonTimeID = swq.Tools.GetInt(ddlLessonTime.SelectedValue);
            this.OnTextChanged(ee);
        }


        public delegate void LessonTimeSelectedEventHandler(object sender, LessonTimeSelectedEventArgs e);

        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("选定课时")]
        public  event LessonTimeSelectedEventHandler Selected;

        protected virtual void OnTextChanged(LessonTimeSelectedEventArgs e)
        {
            // Selected is raised only if a handler is attached.
            if (Selected != null)
                Selected(this, e); //触发 事件 
        }



        public class LessonTimeSelectedEventArgs : System.EventArgs
        {
            public int ClassID;
            public int SelectedLessonTimeID;
        }

        /// <summary>
        /// 目标课次：设置时为编辑模式要还原的课次（随后调用 SetEditMode），读取时为当前所选课次
        /// </summary>
        public int LessonDegreeID
        {
            get
            {
                return SelectedLessonTimeID;
            }
            set
            {
                ToLessonTimeID = value;
            }
        }
    }
}
