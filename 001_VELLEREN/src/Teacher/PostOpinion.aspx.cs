/*
 * Edits one student's result for a class enrollment: attendance counts, an overall score and five
 * partial scores, grade, certificate and written opinion, plus a grid of individual score items.
 * On first load, Page_Load fills the fields and the grid from the StuClass row. The grid handlers
 * rebind after each change. Adding or updating an item also records its name and removes the
 * "caDictionary" cache entry. btnSubmit saves the main fields in one call and then leaves the
 * page.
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
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Teacher
{
    public partial class PostOpinion : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_给学员评分);
            if (!IsPostBack)
            {
                DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
                if (dt.Rows.Count != 0)
                {
                    tbxStudentID.Text = dt.Rows[0]["StudentID"].ToString();
                    litStudentName.Text = dt.Rows[0]["StudentName"].ToString() + "(" + dt.Rows[0]["Byname"].ToString() + ")";
                    tbxLateCount.Text = dt.Rows[0]["LateCount"].ToString();
                    tbxAdvanceCount.Text = dt.Rows[0]["AdvanceCount"].ToString();
                    tbxTruancyCount.Text = dt.Rows[0]["TruancyCount"].ToString();
                    tbxLeaveCount.Text = dt.Rows[0]["LeaveCount"].ToString();
                    tbxFillCount.Text = dt.Rows[0]["FillCount"].ToString();
                    // An opinion date that is not a DateTime, such as DBNull, defaults to the
                    // current time.
                    tbxOpinionDate.Text = dt.Rows[0]["OpinionDate"] is DateTime ? dt.Rows[0]["OpinionDate"].ToString() : cDateTime.Now.ToString();
                    // The f2 format shows two decimals, for example 87.5 as 87.50, and a DBNull
                    // score gives an empty box.
                    tbxScore.Text = string.Format("{0:f2}", dt.Rows[0]["Score"]);
                    swq.Web.Selected(ddlGrade, dt.Rows[0]["Grade"]);
                    tbxScore1.Text = string.Format("{0:f2}", dt.Rows[0]["Score1"]);
                    tbxScore2.Text = string.Format("{0:f2}", dt.Rows[0]["Score2"]);
                    tbxScore3.Text = string.Format("{0:f2}", dt.Rows[0]["Score3"]);
                    tbxScore4.Text = string.Format("{0:f2}", dt.Rows[0]["Score4"]);
                    tbxScore5.Text = string.Format("{0:f2}", dt.Rows[0]["Score5"]);

                    tbxCertName.Text = dt.Rows[0]["CertName"].ToString();
                    tbxCertNumber.Text = dt.Rows[0]["CertNumber"].ToString();
                    tbxOpinion.Text = dt.Rows[0]["Opinion"].ToString();

                    decimal progress = Convert.ToDecimal(dt.Rows[0]["CourseProgress"]);
                    decimal Lessons = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
                    Progress1.MinNum = progress;
                    Progress1.MaxNum = Lessons;

                    // Attendance is progress over lessons as a percentage: 12 of 40 gives 30.00.
                    // With zero or fewer lessons the divisor becomes 1, which avoids dividing by
                    // zero.
                    tbxAttendance.Text = (progress / (Lessons > 0 ? Lessons : 1) * 100).ToString("f2");

                }
                Bind();
            }
            // Runs on every request, postbacks included.
            seltevio.Web.setDictionary(tbxScoreName, 9);

        }

        private void Bind()
        {
            GridView1.DataSource = db.Score.GetScore(int.Parse(Request.QueryString["StuClassID"]));
            GridView1.DataBind();
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            TextBox tb0 = (TextBox)row.FindControl("tbxScoreName");
            TextBox tb1 = (TextBox)row.FindControl("tbxDateAndTime");
            TextBox tb2 = (TextBox)row.FindControl("tbxScore");
            TextBox tb3 = (TextBox)row.FindControl("tbxRemark");
            int scoreid = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Score.UpdateScoreTran(tb0.Text, tb1.Text, swq.Tools.GetDecimal(tb2.Text), tb3.Text, scoreid);

            // The 9 matches the value passed to seltevio.Web.setDictionary in Page_Load. The cache
            // entry is removed right after the write.
            string a = string.Format("{0}‖9", tb0.Text.Trim());
            db.Dictionary.setDictionary(a);
            seltevio.Cache.RemoveCache("caDictionary");
            // Setting EditIndex to -1 leaves edit mode before the grid is rebound.
            GridView1.EditIndex = -1;
            Bind();


        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int scoreid = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The grid is rebound and the deletion logged only when the delete reports success.
            if (db.Score.DeleteScoreTran(scoreid))
            {
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // A blank name adds nothing. The new item is stamped with the current time and tied to
            // the StuClassID from the query.
            if (tbxScoreName.Text.Trim() == "") return;
            db.Score.InsertScoreTran(tbxScoreName.Text.Trim(), cDateTime.Now.ToString(), swq.Tools.GetDecimal(tbxSubScore.Text), tbxRemark.Text, int.Parse(Request.QueryString["StuClassID"]));

            string a = string.Format("{0}‖9", tbxScoreName.Text.Trim());
            db.Dictionary.setDictionary(a);
            seltevio.Cache.RemoveCache("caDictionary");

            tbxSubScore.Text = "";
            tbxScoreName.Text = "";
            Bind();
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            // Opinions over 4000 characters are rejected, and the message gives the excess: 4150
            // characters reports 150.
            if (tbxOpinion.Text.Length > 4000)
            {
                m.Add("评价内容不应大于4000字符，已超出" + (tbxOpinion.Text.Length - 4000) + "字。");
            }
            if (m.CallValidate())
            {
                // A blank opinion date sets all eleven saved fields to DBNull instead of saving
                // the form. An empty grade is likewise stored as DBNull.
                if (tbxOpinionDate.Text.Trim() != "")
                {
                    db.StuClass.UpdateStuClassTran(swq.Tools.GetDecimal(tbxScore.Text), swq.Tools.GetDecimal(tbxScore1.Text)
                      , swq.Tools.GetDecimal(tbxScore2.Text), swq.Tools.GetDecimal(tbxScore3.Text), swq.Tools.GetDecimal(tbxScore4.Text)
                      , swq.Tools.GetDecimal(tbxScore5.Text),
                        tbxOpinionDate.Text, tbxCertName.Text, tbxCertNumber.Text, tbxOpinion.Text, ddlGrade.SelectedValue.Trim() == "" ? Convert.DBNull : ddlGrade.SelectedValue, int.Parse(Request.QueryString["StuClassID"]));
                }
                else
                {
                    db.StuClass.UpdateStuClassTran(Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull, Convert.DBNull,
                        Convert.DBNull, int.Parse(Request.QueryString["StuClassID"]));
                }
                // The log entry and the redirect run after either branch.
                swq.Web.InsertSysLog(UserEvent.Update);
                swq.Web.Goto();
            }
        }
    }
}
