/*
 * Shows the services recorded for the student given by the StudentID query value in GridView1 and
 * lets staff delete them. Page_Load checks the current module's permission group, registers a
 * window script and binds on the first request only. RowDataBound applies
 * swq.Web.VisualEditButtons and VisualDelButtons to each row for which IsPurview returns false,
 * and RowDeleting removes a service, rebinds and writes a log entry. Q turns a row's quantity or
 * date range into display text.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN;
using cDateTime = System.DateTime;

namespace VELLEREN.Register
{
    // 学员享有的服务，也就是BillItem中产生的服务
    public class StuService : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected GridView GridView1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {

            switch (ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    Title = "学员其它服务-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    Title = "学员其它服务-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    Title = "学员其它服务-财务";
                    break;
            }

            seltevio.JScript.regWin();

            if (!IsPostBack)
            {
                Bind();
            }
        }

        void Bind()
        {
            // StudentID is parsed with int.Parse, so a missing or non-numeric value throws; -1 is
            // passed as the second argument to GetStuService_Student.
            GridView1.DataSource = db.StuService.GetStuService_Student(int.Parse(Request.QueryString["StudentID"]), -1);
            GridView1.DataBind();
        }

        /// <summary>
        /// For QType 1, Amount must be a boxed decimal and is shown without trailing zeros (3.5000
        /// gives "3.5"); for any other QType both dates must be boxed DateTimes. If End is 10 days
        /// and 20 hours after Start, TimeSpan.Days truncates to 10 and the text is 剩余10天: followed
        /// by End as yy/M/d; if End is not later, the text is 过期: plus End.
        /// </summary>
        public string Q(int QType, object Amount, object StartDate, object EndDate)
        {
            if (QType == 1)
            {
                return ((decimal)Amount).ToString("0.####");
            }
            else
            {
                DateTime Start = (DateTime)StartDate;
                DateTime End = (DateTime)EndDate;
                if (Start < End)
                {
                    int day = (End - Start).Days;
                    return string.Format("剩余{0}天:{1}", day, End.ToString("yy/M/d"));
                }
                else
                    return "过期:" + End.ToString("yy/M/d");
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuServiceID = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The student name is read while the service record still exists, before the delete
            // call, so it can appear in the log.
            string StudentName = db.GetValue("StuService", "StudentName", "StuServiceID", StuServiceID).ToString();
            bool b = db.StuService.DeleteStuServiceTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), StuServiceID);
            if (b)
            {
                Bind();
                string Loginfo = string.Format("<员工>于<日期>删除了{0}号服务，隶属于学员{1}。", StuServiceID, StudentName);
                swq.Web.InsertSysLog(Loginfo, true, UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                int PostSchoolID = (int)drv["PostSchoolID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];

                bool b = false;
                // Register mode passes the row's creator, school and insert time to IsPurview;
                // Affairs and Finance pass 0 and null in place of creator and time.
                switch (ModuleType)
                {
                    case ModuleType.Register:
                        b = IsPurview(UserID, PostSchoolID, InsertTime);
                        break;
                    case ModuleType.Affairs:
                        b = IsPurview(0, PostSchoolID, null);
                        break;
                    case ModuleType.Finance:
                        b = IsPurview(0, PostSchoolID, null);
                        break;
                }
                if (!b)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }

        }


    }
}
