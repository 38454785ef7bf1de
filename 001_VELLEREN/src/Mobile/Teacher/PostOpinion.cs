/*
 * Mobile teacher page for one StuClass record, chosen by the StuClassID query value. It shows
 * attendance counts and saves scores, grade, certificate data and an opinion, and it manages a
 * list of score items that can be added, edited and deleted. Page_Load fills the form once from
 * db.StuClass and sets Progress1. Bind reloads repBlock from db.Score and runs after each change.
 * The id property holds the ScoreID being edited, with -1 meaning none, and repBlock_ItemDataBound
 * uses it to pick each item's panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile.Teacher
{
    public class PostOpinion : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected Literal litStudentID;
        protected Literal litStudentName;
        protected VELLEREN.UserCol.Progress Progress1;
        protected TextBox tbxFactCount;
        protected TextBox tbxLateCount;
        protected TextBox tbxAdvanceCount;
        protected TextBox tbxTruancyCount;
        protected TextBox tbxLeaveCount;
        protected TextBox tbxFillCount;
        protected TextBox tbxOpinionDate;
        protected TextBox tbxScore;
        protected TextBox tbxScore1;
        protected Literal Literal1;
        protected TextBox tbxScore2;
        protected Literal Literal2;
        protected TextBox tbxScore3;
        protected Literal Literal3;
        protected TextBox tbxScore4;
        protected Literal Literal4;
        protected TextBox tbxScore5;
        protected Literal Literal5;
        protected TextBox tbxScoreName;
        protected TextBox tbxSubScore;
        protected TextBox tbxRemark;
        protected Button btnAddItem;
        protected Repeater repBlock;
        protected DropDownList ddlGrade;
        protected TextBox tbxCertName;
        protected TextBox tbxCertNumber;
        protected TextBox tbxOpinion;
        protected Button btnSubmit;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_给学员评分);

            col_Header1.SelectedModule = User_Col.Module.laoshi;

            if (!IsPostBack)
            {
                // If no row matches, the form stays empty, but the score list is still bound
                // below.
                DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
                if (dt.Rows.Count != 0)
                {
                    litStudentID.Text = dt.Rows[0]["StudentID"].ToString();
                    litStudentName.Text = dt.Rows[0]["StudentName"].ToString();
                    tbxFactCount.Text = dt.Rows[0]["FactCount"].ToString();
                    tbxLateCount.Text = dt.Rows[0]["LateCount"].ToString();
                    tbxAdvanceCount.Text = dt.Rows[0]["AdvanceCount"].ToString();
                    tbxTruancyCount.Text = dt.Rows[0]["TruancyCount"].ToString();
                    tbxLeaveCount.Text = dt.Rows[0]["LeaveCount"].ToString();
                    tbxFillCount.Text = dt.Rows[0]["FillCount"].ToString();
                    // Falls back to the current time when OpinionDate is not a DateTime, for
                    // example when it is DBNull.
                    tbxOpinionDate.Text = dt.Rows[0]["OpinionDate"] is DateTime ? dt.Rows[0]["OpinionDate"].ToString() : cDateTime.Now.ToString();
                    // The f2 format gives two decimals, so 85 is shown as 85.00.
                    tbxScore.Text = String.Format("{0:f2}", dt.Rows[0]["Score"]);
                    swq.Web.Selected(ddlGrade, dt.Rows[0]["Grade"]);
                    tbxScore1.Text = String.Format("{0:f2}", dt.Rows[0]["Score1"]);
                    tbxScore2.Text = String.Format("{0:f2}", dt.Rows[0]["Score2"]);
                    tbxScore3.Text = String.Format("{0:f2}", dt.Rows[0]["Score3"]);
                    tbxScore4.Text = String.Format("{0:f2}", dt.Rows[0]["Score4"]);
                    tbxScore5.Text = String.Format("{0:f2}", dt.Rows[0]["Score5"]);
                    tbxCertName.Text = dt.Rows[0]["CertName"].ToString();
                    tbxCertNumber.Text = dt.Rows[0]["CertNumber"].ToString();
                    tbxOpinion.Text = dt.Rows[0]["Opinion"].ToString();

                    // Progress1 gets CourseProgress as MinNum and Lessons as MaxNum;
                    // Convert.ToDecimal needs both columns to hold numeric values.
                    decimal MinNum = Convert.ToDecimal(dt.Rows[0]["CourseProgress"]);
                    decimal MaxNum = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
                    Progress1.MinNum = MinNum;
                    Progress1.MaxNum = MaxNum;
                }
                Bind();
            }
            // Runs on every request, outside the IsPostBack check, with type 9, the same type
            // under which new score names are saved below.
            swq.Web.setDictionary(tbxScoreName, 9);
        }
        void Bind()
        {
            repBlock.DataSource = db.Score.GetScore(int.Parse(Request.QueryString["StuClassID"]));
            repBlock.DataBind();
        }
        /// <summary>
        /// An empty score name does nothing. Otherwise the item is saved with the current time, its
        /// name is stored as a dictionary entry, the inputs are cleared and the list is rebound.
        /// </summary>
        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            if (tbxScoreName.Text.Trim() == "") return;

            db.Score.InsertScoreTran(tbxScoreName.Text.Trim(), cDateTime.Now.ToString(), swq.Tools.GetDecimal(tbxSubScore.Text), tbxRemark.Text, int.Parse(Request.QueryString["StuClassID"]));

            //增加评分事由新词条
            string s = String.Format("{0}‖9", tbxScoreName.Text.Trim());
            // The name is stored as "name‖9"; for example, Homework becomes "Homework‖9". The
            // "caDictionary" cache entry is then removed after the write.
            db.Dictionary.setDictionary(s);
            swq.Cache.RemoveCache("caDictionary");
            //增加评分事由新词条

            tbxSubScore.Text = "";
            tbxScoreName.Text = "";
            Bind();
        }
        /// <summary>
        /// Only the opinion length is validated; for example, 4,010 characters produce a message
        /// saying the text is 10 characters over.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            
            if (tbxOpinion.Text.Length > 4000)
            {
                msg.Add("评价内容不应大于4000字符，已超出" + (tbxOpinion.Text.Length - 4000) + "字。");
            }
            if (msg.CallValidate())
            {
                // A blank opinion date saves DBNull for all eleven fields, clearing scores, date,
                // certificate, opinion and grade instead of storing what was entered. With a date,
                // an empty grade selection is saved as DBNull.
                if (tbxOpinionDate.Text.Trim() != "")
                {
                    db.StuClass.UpdateStuClassTran(swq.Tools.GetDecimal(tbxScore.Text), swq.Tools.GetDecimal(tbxScore1.Text), swq.Tools.GetDecimal(tbxScore2.Text), swq.Tools.GetDecimal(tbxScore3.Text), swq.Tools.GetDecimal(tbxScore4.Text), swq.Tools.GetDecimal(tbxScore5.Text), tbxOpinionDate.Text, tbxCertName.Text, tbxCertNumber.Text, tbxOpinion.Text, ddlGrade.SelectedValue.Trim() == "" ? DBNull.Value : (object)ddlGrade.SelectedValue,
                        int.Parse(Request.QueryString["StuClassID"]));
                }
                else
                {
                    db.StuClass.UpdateStuClassTran(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, int.Parse(Request.QueryString["StuClassID"]));
                }
                //插入日志
                swq.Web.InsertSysLog(UserEvent.Update);

                //跳转
                swq.Web.Goto();
            }
        }
        /// <summary>
        /// ScoreID of the repeater item in edit mode; reads -1 when ViewState has no value.
        /// </summary>
        public int id
        {
            get { return Convert.ToInt32(ViewState["id"] ?? "-1"); }
            set { ViewState["id"] = value; }
        }
        /// <summary>
        /// Edit and Cancel only change id. Update reads the item's own controls, saves them,
        /// records the name in the dictionary as btnAddItem_Click does, and leaves edit mode.
        /// Delete leaves edit mode and logs only when DeleteScoreTran returns true. Every command
        /// ends in Bind so the panels are redrawn for the new id.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int ScoreID = Convert.ToInt32(e.CommandArgument);
                TextBox tbxScoreName = (TextBox)e.Item.FindControl("tbxScoreName");
                TextBox tbxDateAndTime = (TextBox)e.Item.FindControl("tbxDateAndTime");
                TextBox tbxScore = (TextBox)e.Item.FindControl("tbxScore");
                TextBox tbxRemark = (TextBox)e.Item.FindControl("tbxRemark");

                db.Score.UpdateScoreTran(tbxScoreName.Text, tbxDateAndTime.Text, swq.Tools.GetDecimal(tbxScore.Text), tbxRemark.Text, ScoreID);

                //增加评分事由新词条
                string s = String.Format("{0}‖9", tbxScoreName.Text.Trim());
                db.Dictionary.setDictionary(s);
                swq.Cache.RemoveCache("caDictionary");
                //增加评分事由新词条

                id = -1;
            }
            else if (e.CommandName == "Delete")
            {
                int ScoreID = Convert.ToInt32(e.CommandArgument);
                if (db.Score.DeleteScoreTran(ScoreID))
                {
                    id = -1;
                    //插入日志
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();//绑定数据
        }
        /// <summary>
        /// ScoreID is compared as text with id, so only the row being edited shows plEdit and every
        /// other data row shows plItem; header and footer items are skipped.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                System.Data.DataRowView drv = (System.Data.DataRowView)e.Item.DataItem;
                string IsEdited = drv["ScoreID"].ToString();
                if (IsEdited != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }
    }
}
