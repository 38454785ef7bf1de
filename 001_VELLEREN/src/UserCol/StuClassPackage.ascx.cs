/*
 * Renders a student class's lesson packages as a row of briefcase icons with tooltips. At
 * PreRender, when Type is 0, it loads the packages from StuClassManager. It then fetches scope,
 * owning class and total lessons for those courses in one query, and emits one list item per
 * package, coloured by sharing scope. A second query adds an icon for each course owned by this
 * StuClassID that the package list lacked. Settings live in ViewState, so the host must set
 * StuClassID and Type before PreRender.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using static VELLEREN.swq;
using VELLEREN.Kernel;

namespace VELLEREN.UserCol
{
    public class StuClassPackage : System.Web.UI.UserControl
    {
        /// <summary>
        /// Receives all of the generated markup; it is reset and rebuilt on every PreRender.
        /// </summary>
        protected Literal litText;

        public string Width
        {
            get { return this.ViewState["Width"] != null ? (string)this.ViewState["Width"] : ""; }
            set { this.ViewState["Width"] = value; }
        }

        public int Type
        {
            // A missing or non-int ViewState entry reads as 0, which is the only type that renders
            // icons.
            get { return this.ViewState["Type"]  is int ? (int)this.ViewState["Type"] : 0; }
            set { this.ViewState["Type"] = value; }
        }

        public int StuClassID
        {
            // Defaults to 0 when unset, in which case both queries run for class 0.
            get { return this.ViewState["StuClassID"] is int ? (int)this.ViewState["StuClassID"] : 0; }
            set { this.ViewState["StuClassID"] = value; }
        }

        public StuClassPackage()
        {
            this.Width = "40px";
            // Wiring the handler here makes rendering happen after the host page has set the
            // properties during its own load and event handling.
            this.PreRender += new EventHandler(Progress_PreRender);
        }

        private void Progress_PreRender(object sender, EventArgs e)
        {
            // Clearing first keeps icons from piling up, because the loops below append with +=.
            this.litText.Text = "";
            switch (this.Type)
            {
                case 0:
                {
                    DataTable dtClassPackage = StuClassManager.GetStuClassPackage(this.StuClassID);

                    // Collects every package ID so the detail query runs once with an IN list
                    // rather than once per row; the same set later filters the backup loop.
                    StringID stuCourseIDs = new StringID();
                    foreach (DataRow dr in dtClassPackage.Rows)
                    {
                        int stuCourseID = (int)dr[0];
                        stuCourseIDs.Items.Add(stuCourseID);
                    }

                    DataTable dtStuCourseOther = null;
                    // With no packages the IN list would be empty, so the query is skipped and
                    // dtStuCourseOther stays null.
                    if (stuCourseIDs.Items.Count > 0)
                    {
                        dtStuCourseOther = pi.db.getDT(string.Format("Select StuCourseID,StuClassID,UseScope,(Lessons +BackLessons) as Lessons from StuCourse where StuCourseID in ({0})", stuCourseIDs.Ids), true, true);
                    }

                    foreach (DataRow dr in dtClassPackage.Rows)
                    {
                        int stuCourseID = (int)dr[0];
                        // Column 1 is the lessons used from this package; a null or unreadable
                        // value falls back to 0.
                        decimal stuCourseLessons = swq.Data.GetDecimal(dr[1],0);
                        decimal stuCourseLessonsOther = 0;//独享课程课时
                        int stuCourse_StuClassID = 0;//课程班级
                        int useScope = -1;//独享 0 同课共享 1 同课同价共享 2 班级共享 3
                        if (dtStuCourseOther != null)
                        {
                            // Rows.Find looks up by primary key, so this depends on the fetched
                            // table being keyed on StuCourseID. A package with no matching row
                            // keeps the defaults, including useScope -1.
                            DataRow drStuCourseOther = dtStuCourseOther.Rows.Find(stuCourseID);
                            if (drStuCourseOther != null)
                            {
                                stuCourse_StuClassID = (int)drStuCourseOther[1];
                                useScope = (int)drStuCourseOther[2];
                                stuCourseLessonsOther = swq.Data.GetDecimal(drStuCourseOther[3],0);
                            }
                        }
                        String strUseScope = "";
                        String strColor = "";
                        switch (useScope)
                        {
                            case 0:
                                {
                                    strUseScope = "独享";
                                    strColor = "#8d8b8b";
                                    break;
                                }
                            case 1:
                                {
                                    strUseScope = "同课享";
                                    strColor = "#9c8055";
                                    break;
                                }
                            case 2:
                                {
                                    strUseScope = "同价享";
                                    strColor = "#9c8055";
                                    break;
                                }
                            case 3:
                                {
                                    strUseScope = "共享";
                                    strColor = "#e5808a";
                                    break;
                                }
                            // Any other scope, including the -1 default, gets no label and the
                            // grey colour.
                            default:
                                strColor = "#8d8b8b";
                                break;
                        }
                        // The course belongs to this very class, so it is labelled as a backup
                        // package. It turns green only while used lessons are below the total: 3
                        // used of 10 gives green, while 10 of 10 keeps the scope colour.
                        if (this.StuClassID == stuCourse_StuClassID)//备份包
                        {
                            strUseScope = "【备用包】" + strUseScope;
                            if (stuCourseLessons < stuCourseLessonsOther)
                            {
                                strColor = "#5cb85c";
                            } 
                        }
                        // ID 0 is the wallet entry; it overrides any label and colour chosen
                        // above.
                        if (stuCourseID == 0)
                        {
                            strUseScope = "钱包";
                            strColor = "#8e5ea4";
                        }
                        string title = string.Format("{0},消耗{1}/{2}课时,编号:{3}。", strUseScope, stuCourseLessons, stuCourseLessonsOther, stuCourseID);
                        // The wallet has no total or number to show, so its tooltip carries only
                        // the lessons used.
                        if(stuCourseID==0)
                        {
                            title = string.Format("{0},消耗{1}课时。", strUseScope, stuCourseLessons);
                        }

                        // Each package becomes a list item whose title attribute holds the
                        // tooltip; data-toggle marks it for the page's tooltip script.
                        this.litText.Text += string.Format("<li style='color:{0};margin-left:2px;' class='glyphicon glyphicon-briefcase' title='{1}' data-toggle='tooltip'></li>", strColor, title);
                    }

                    //备用包处理
                    DataTable dtStuCourseOtherBackUp = pi.db.getDT(string.Format("Select StuCourseID,StuClassID,UseScope,(Lessons +BackLessons) as Lessons from StuCourse where StuClassID in ({0})", this.StuClassID), true, true);
                    // Courses owned by this class that were not in the package list still get an
                    // icon, so backup packages appear even when they have not been used.
                    foreach (DataRow drStuCourseOther in dtStuCourseOtherBackUp.Rows)
                    {
                        int stuCourseID = (int)drStuCourseOther[0];
                        int useScope = (int)drStuCourseOther[2];
                        decimal stuCourseLessonsOther = swq.Data.GetDecimal(drStuCourseOther[3], 0);
                        //stuCourseID在学员课程中则不同提示
                        if (!stuCourseIDs.Items.Contains(stuCourseID))
                        {
                            // An unknown scope leaves the label with only the backup prefix. The
                            // colour here is always green, since there is no usage to compare.
                            String strUseScopeOther = "";
                            String strColorOther = "";
                            switch (useScope)
                            {
                                case 0:
                                    {
                                        strUseScopeOther = "独享";
                                        break;
                                    }
                                case 1:
                                    {
                                        strUseScopeOther = "同课享";
                                        break;
                                    }
                                case 2:
                                    {
                                        strUseScopeOther = "同价享";
                                        break;
                                    }
                                case 3:
                                    {
                                        strUseScopeOther = "共享";
                                        break;
                                    }
                            }
                            strUseScopeOther = "【备用包】" + strUseScopeOther;
                            strColorOther = "#5cb85c";
                            // Unlike the loop above, this tooltip shows only the total lessons and
                            // the number, with no usage figure.
                            string title = string.Format("{0},{1}课时,编号:{2}。", strUseScopeOther, stuCourseLessonsOther, stuCourseID);
                            this.litText.Text += string.Format("<li style='color:{0};margin-left:2px;' class='glyphicon glyphicon-briefcase' title='{1}' data-toggle='tooltip'></li>", strColorOther, title);
                        }
                    }
                }
                    break;
                // Type 1, and any other value besides 0, leaves the literal empty.
                case 1:
                    break;
            }
        }

        /// <summary>
        /// Empty; all output is built in Progress_PreRender.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
