/*
 * Records a student's evaluation for one class enrollment, taken from StuClassID in the query
 * string. On first load it fills attendance counts, scores, grade, certificate and opinion text
 * from the enrollment row, shows course progress, and lists per-item scores in a repeater. The
 * repeater supports add, inline edit, update and delete. Submit saves the overall evaluation, or
 * sets all of it to null when the opinion date is blank, then logs and leaves. The id property
 * keeps the row being edited in ViewState between postbacks, and each repeater action rebinds
 * through Bind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN.Mobile.User_Col;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Affairs
{
    public partial class PostOpinion : m.autoUserInfo
    {
        /// <summary>
        /// Fields are filled only on the first request, but the score-name suggestions are attached
        /// on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_学员评分管理);
            col_Header1.SelectedModule = Module.jiaowu;
            if (!IsPostBack)
            {
                // If no enrollment row matches, the fields stay empty but the score list is still
                // bound.
                var dtStuClass = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
                if (dtStuClass.Rows.Count != 0)
                {
                    litStudentID.Text = dtStuClass.Rows[0]["StudentID"].ToString();
                    litStudentName.Text = dtStuClass.Rows[0]["StudentName"].ToString();

                    tbxFactCount.Text = dtStuClass.Rows[0]["FactCount"].ToString();
                    tbxLateCount.Text = dtStuClass.Rows[0]["LateCount"].ToString();
                    tbxAdvanceCount.Text = dtStuClass.Rows[0]["AdvanceCount"].ToString();
                    tbxTruancyCount.Text = dtStuClass.Rows[0]["TruancyCount"].ToString();
                    tbxLeaveCount.Text = dtStuClass.Rows[0]["LeaveCount"].ToString();
                    tbxFillCount.Text = dtStuClass.Rows[0]["FillCount"].ToString();

                    // OpinionDate defaults to the current time when the stored value is not a
                    // DateTime, such as DBNull.
                    tbxOpinionDate.Text = dtStuClass.Rows[0]["OpinionDate"] is DateTime ? dtStuClass.Rows[0]["OpinionDate"].ToString() : cDateTime.Now.ToString();
                    // {0:f2} shows two decimals, e.g. 85.5 shows as 85.50, and a DBNull score
                    // shows as an empty box.
                    tbxScore.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score"]);
                    swq.Web.Selected(ddlGrade, dtStuClass.Rows[0]["Grade"]);

                    tbxScore1.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score1"]);
                    tbxScore2.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score2"]);
                    tbxScore3.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score3"]);
                    tbxScore4.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score4"]);
                    tbxScore5.Text = string.Format("{0:f2}", dtStuClass.Rows[0]["Score5"]);

                    tbxCertName.Text = dtStuClass.Rows[0]["CertName"].ToString();
                    tbxCertNumber.Text = dtStuClass.Rows[0]["CertNumber"].ToString();
                    tbxOpinion.Text = dtStuClass.Rows[0]["Opinion"].ToString();

                    // CourseProgress and Lessons must convert to decimal; they become the progress
                    // bar's current and maximum values.
                    decimal minNum = Convert.ToDecimal(dtStuClass.Rows[0]["CourseProgress"]);
                    decimal maxNum = Convert.ToDecimal(dtStuClass.Rows[0]["Lessons"]);

                    Progress1.MinNum = minNum;
                    Progress1.MaxNum = maxNum;
                }

                Bind();
            }

            swq.Web.setDictionary(tbxScoreName, DictionaryItems.班级学员评分项目记忆);
        }

        /// <summary>
        /// Reloads the score items for this enrollment; called after each change so the list
        /// matches the database.
        /// </summary>
        private void Bind()
        {
            repBlock.DataSource = VELLEREN.db.Score.GetScore(int.Parse(Request.QueryString["StuClassID"]));
            repBlock.DataBind();
        }

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // A blank item name adds nothing.
            if (tbxScoreName.Text.Trim() == "") return;

            // Each item gets the current time and the sub-score parsed with GetDecimal.
            VELLEREN.db.Score.InsertScoreTran(tbxScoreName.Text.Trim(), cDateTime.Now.ToString(), swq.Tools.GetDecimal(tbxSubScore.Text),
                                            tbxRemark.Text, int.Parse(Request.QueryString["StuClassID"]));

            //记忆评分项目
            var strSetDict = string.Format("{0}‖9", tbxScoreName.Text.Trim());
            // The item name is stored with "‖9" and the dictionary cache removed, so the name
            // shows up in later suggestions.
            db.Dictionary.setDictionary(strSetDict);
            swq.Cache.RemoveCache(swq.Cache.KeyName.caDictionary);

            tbxSubScore.Text = "";
            tbxScoreName.Text = "";
            Bind();
        }

        /// <summary>
        /// Opinions over 4000 characters are rejected with the number of extra characters, e.g.
        /// 4012 characters reports 12.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            var m = new VELLEREN.Message(true);

            if (tbxOpinion.Text.Length > 4000) m.Add("评价内容不应大于4000字符，已超出" + (tbxOpinion.Text.Length - 4000) + "字。");

            if (m.CallValidate())
            {
                if (tbxOpinionDate.Text.Trim() != "")
                {
                    // A blank grade is saved as DBNull rather than an empty string.
                    VELLEREN.db.StuClass.UpdateStuClassTran(swq.Tools.GetDecimal(tbxScore.Text),
                                    swq.Tools.GetDecimal(tbxScore1.Text),
                                    swq.Tools.GetDecimal(tbxScore2.Text),
                                    swq.Tools.GetDecimal(tbxScore3.Text),
                                    swq.Tools.GetDecimal(tbxScore4.Text),
                                    swq.Tools.GetDecimal(tbxScore5.Text),
                                    tbxOpinionDate.Text,
                                    tbxCertName.Text,
                                    tbxCertNumber.Text,
                                    tbxOpinion.Text,
                                    ddlGrade.SelectedValue.Trim() == "" ? DBNull.Value : (object)ddlGrade.SelectedValue,
                                int.Parse(Request.QueryString["StuClassID"])
                        );
                }
                else
                {
                    // With no opinion date, all eleven evaluation fields are written as DBNull,
                    // which clears the evaluation.
                    VELLEREN.db.StuClass.UpdateStuClassTran(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                        DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                            int.Parse(Request.QueryString["StuClassID"])
                        );
                }


                swq.Web.InsertSysLog(UserEvent.Update);
                swq.Web.Goto();
            }
        }

        /// <summary>
        /// -1 means no score row is in edit mode; ViewState keeps the value across postbacks.
        /// </summary>
        public int id
        {
            get { return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"].ToString()); }
            set { ViewState["id"] = value; }
        }

        /// <summary>
        /// Edit and Cancel only change which row is in edit mode. Update and Delete write to the
        /// database, and the final Bind redraws the rows through repBlock_ItemDataBound.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit") id = int.Parse(e.CommandArgument.ToString());
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                // This local id hides the property, so the property is reset through this.id.
                var id = Convert.ToInt32(e.CommandArgument);
                var tbxScoreName = (TextBox)e.Item.FindControl("tbxScoreName");
                var tbxDateAndTime = (TextBox)e.Item.FindControl("tbxDateAndTime");
                var tbxScore = (TextBox)e.Item.FindControl("tbxScore");
                var tbxRemark = (TextBox)e.Item.FindControl("tbxRemark");
                VELLEREN.db.Score.UpdateScoreTran(tbxScoreName.Text, tbxDateAndTime.Text, swq.Tools.GetDecimal(tbxScore.Text), tbxRemark.Text, id);

                //记忆评分项目
                var strSetDict = string.Format("{0}‖9", tbxScoreName.Text.Trim());
                db.Dictionary.setDictionary(strSetDict);
                swq.Cache.RemoveCache(swq.Cache.KeyName.caDictionary);

                this.id = -1;
            }
            else if (e.CommandName == "Delete")
            {
                var id = Convert.ToInt32(e.CommandArgument);
                // Editing is reset and the delete is logged only when DeleteScoreTran reports
                // success.
                if (VELLEREN.db.Score.DeleteScoreTran(id))
                {
                    this.id = -1;
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }

        /// <summary>
        /// Only data rows are handled. The edit panel shows for the row whose ScoreID, compared as
        /// text, equals id, and every other row shows its read-only panel.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
            {
                var drv = (DataRowView)e.Item.DataItem;
                var scoreID = drv["ScoreID"].ToString();
                var pl1 = (Panel)e.Item.FindControl("plItem");
                var pl2 = (Panel)e.Item.FindControl("plEdit");
                if (scoreID != this.id.ToString())
                {
                    pl1.Visible = true;
                    pl2.Visible = false;
                }
                else
                {
                    pl1.Visible = false;
                    pl2.Visible = true;
                }
            }
        }
    }
}
