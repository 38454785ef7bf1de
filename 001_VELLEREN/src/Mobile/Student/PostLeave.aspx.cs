/*
 * Lets a logged-in student ask for leave from one lesson of one of their classes, and lists the
 * leave records already held for that class. On first load the class, staff and lesson lists are
 * bound, and an optional StuClassID query value preselects a class through the change handler.
 * Submitting checks the text, the chosen lesson and the class's leave count against
 * swq.LeaveMaxLessons. It then writes an attendance record with state 5, notifies the student and
 * staff, and rebinds the list that shows state-5 records.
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
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Student
{
    public partial class PostLeave : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            labName.Text = StuInfo.StudentName;
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = swq.SchoolName;
            // Binding only on first load keeps the user's dropdown choices across postbacks.
            if (!IsPostBack)
            {
                ddlStuClass.DataSource = swq.Cache.Fill(db.Student.GetStuClass(0, StuInfo.StudentID), " ");
                ddlStuClass.DataBind();
                ddlUsers.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), null);
                ddlUsers.DataBind();
                int requestedStuClassID;
                // A missing or non-numeric StuClassID is ignored, so the default class selection
                // stays.
                if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]) && int.TryParse(Request.QueryString["StuClassID"], out requestedStuClassID))
                {
                    swq.Web.Selected(ddlStuClass, requestedStuClassID);
                    // Called directly so the staff and lesson lists follow the preselected class
                    // just as they would after a user change.
                    ddlStuClass_SelectedIndexChanged(ddlStuClass, new EventArgs());
                }
                Bind();
            }
        }

        void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.Mobile = true;
            // Uses the same record that Pager.PagerButton reads next, so the query must run before
            // the buttons are built.
            repBlock.DataSource = bind(record, int.Parse(ddlStuClass.SelectedValue));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        DataTable bind(VirtualRecord record,int StuClassID)
        {
            using (OleDbConnection cnn = new OleDbConnection(db.ConnectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                // State 5 is the value btnGoto_Click inserts, so new leave requests appear here
                // newest first.
                cmd.CommandText = @"Select LessonTime.StartDate,Attend.Remark from Attend,LessonTime where LessonTime.LessonTimeID = Attend.LessonTimeID and Attend.StuClassID = @StuClassID and Attend.AtStateID in (5) order by LessonTime.StartDate desc";
                cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                DataTable dataTable = Pager.accRecord(cmd, record);
                return dataTable;
            }
        }

        void BindLT()
        {
            ddlLessonTime.Items.Clear();
            string s, e;
            s = DateTime.Now.ToString();
            // Only lessons from now up to 30 days ahead are offered for leave.
            e = DateTime.Now.AddDays(30).ToString();
            DataTable dt=db.LessonTime.GetLessonTime_ForStuClass(s, e, StuInfo.StudentID, int.Parse(ddlStuClass.SelectedValue));
            bool isSelected = false;
            foreach (DataRow dr in dt.Rows)
            {
                DateTime tempDate = (DateTime)dr["StartDate"];
                ddlLessonTime.Items.Add(new ListItem(dr["StartDate"].ToString(), dr["LessonTimeID"].ToString()));
                // Preselects the first returned lesson whose start is not before cDateTime.Now. If
                // none qualifies, the list keeps its default selection. With no rows at all the
                // list is empty, which btnGoto_Click rejects.
                if (!isSelected)
                {
                    if (tempDate >= cDateTime.Now)
                    {
                        swq.Web.Selected(ddlLessonTime, dr["LessonTimeID"].ToString());
                        isSelected = true;
                    }
                }
            }
        }

        protected void btnGoto_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            if (tbxContent.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入内容);
            }
            if (msg.CallValidate())
            {
                if (string.IsNullOrEmpty(ddlLessonTime.SelectedValue))
                {
                    Message.Show("请选择课次。", true);
                    return;
                }
                // Reads the class's current leave count, which must come back as a decimal to be
                // compared.
                object requestCount= pi.db.getValue("Select QLessons from StuClass where StuClassID = @StuClassID",true ,pi.db.Param("@StuClassID", OleDbType.Integer, ddlStuClass.SelectedValue));
                // A null or non-decimal result ends the handler without any message or insert.
                if (requestCount is decimal)
                {
                    // The limit is strict: with a limit of 3, a count of 2 is accepted and a count
                    // of 3 is refused.
                    if ((decimal)requestCount < swq.LeaveMaxLessons)
                    {
                        StringID sids = new StringID();
                        sids.Items.Add(int.Parse(ddlStuClass.SelectedValue));
                        // Records the leave for this one class only, with state 5 and a fixed
                        // remark.
                        AttendManager.InsertAttendTran(int.Parse(ddlLessonTime.SelectedValue), sids, 5, null, "学员自助请假");
                        // Reloads the lesson row so both notices can show its start time as
                        // yy-MM-dd HH:mm.
                        DataTable dt = pi.db.getDT("select * from LessonTime where LessonTimeID=" + int.Parse(ddlLessonTime.SelectedValue));
                        swq.SystemMsg.WeiXin.Send_MsgToStudent("请假申请通知", "{姓名}同学-请假申请。",
                            string.Format("学员：{0}，班级：{1}，课次：{2}。", StuInfo.StudentName, ddlStuClass.SelectedItem.Text,((DateTime)dt.Rows[0]["StartDate"]).ToString("yy-MM-dd HH:mm")), StuInfo.StudentID, 0, 0);
                        db.LocalMsg.SendSystemMsgToUser("系统提醒，" + StuInfo.StudentName + "提交了请假信息。"+ string.Format("学员：{0}，班级：{1}，课次：{2}。", StuInfo.StudentName, ddlStuClass.SelectedItem.Text, ((DateTime)dt.Rows[0]["StartDate"]).ToString("yy-MM-dd HH:mm")) + "内容：" + tbxContent.Text.Trim(),
                            cDateTime.Now.ToString(), 1);
                        // Clears the text and rebinds so the new request shows at the top of the
                        // list.
                        tbxContent.Text = "";
                        Bind();
                    }
                    else
                    {
                        Message.Show("一门课程最大请假课时数为" + swq.LeaveMaxLessons + "。",true);
                    }
                }
            }
        }

        protected void ddlStuClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A value of "0" falls back to the full cached staff list. Any other class limits the
            // staff list to that class's users. Both branches reload lessons and records for the
            // new class.
            if (ddlStuClass.SelectedValue != "0")
            {
                ddlUsers.DataSource = swq.Cache.Fill(db.Student.GetUser(int.Parse(ddlStuClass.SelectedValue)), null);
                ddlUsers.DataBind();
                BindLT();
                Bind();
            }
            else
            {
                ddlUsers.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), null);
                ddlUsers.DataBind();
                BindLT();
                Bind();
            }
        }

    }

}
