/*
 * Shows one consultation record in an edit form, checks the entered contacts for duplicates, and
 * saves the edits back. Page_Load first checks access rights and sets up the controls. On the
 * first request it labels up to five custom-field rows and fills the dropdowns from the cache.
 * When the query string carries a PotentialID, it then copies that row into the controls.
 * btnDetect_Click searches both potential and student records for matches and decides whether
 * btnPost may be used. btnPost_Click validates the form, re-checks the rights against the stored
 * school, updates the record in one call, and on success records dictionary entries, logs and
 * returns to PotentialList.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;
using VELLEREN.Kernel;
using static VELLEREN.Kernel.PotentialManager;
using t = System.Type;
using static VELLEREN.Kernel.StudentManager;

namespace VELLEREN.ConsultManage
{
    /// <summary>
    /// Code-behind for the edit form; each protected field is a page control that the markup
    /// declares under the same ID.
    /// </summary>
    public class PostPotential :autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;
        protected TextBox tbxPotentialName;
        protected RadioButtonList rblSex;
        protected TextBox tbxAppellation;
        protected TextBox tbxFreeTimes;
        protected TextBox tbxBirthday;
        protected DropDownList ddlOldStudent;
        protected TextBox tbxStudentID;
        protected DropDownList ddlSchool;
        protected TextBox tbxDateAndTime;
        protected DropDownList ddlCourse;
        protected TextBox tbxTimeRule;
        protected TextBox tbxTel;
        protected TextBox tbxPhone;
        protected TextBox tbxTel1;
        protected TextBox tbxTel2;
        protected TextBox tbxTel3;
        protected TextBox tbxQQ;
        protected TextBox tbxWeiXin;
        protected TextBox tbxEmail;
        protected TextBox tbxHomeAddress;
        protected TextBox tbxPostCode;
        protected TextBox tbxSchool;
        protected DropDownList ddlGrade;
        protected TextBox tbxClass;
        protected HtmlTableRow c1;
        protected Label labCustom1;
        protected TextBox tbxCustom1;
        protected HtmlTableRow c2;
        protected Label labCustom2;
        protected TextBox tbxCustom2;
        protected HtmlTableRow c3;
        protected Label labCustom3;
        protected TextBox tbxCustom3;
        protected HtmlTableRow c4;
        protected Label labCustom4;
        protected TextBox tbxCustom4;
        protected HtmlTableRow c5;
        protected Label labCustom5;
        protected TextBox tbxCustom5;
        protected DropDownList ddlMedia;
        protected DropDownList ddlStatus;
        protected TextBox tbxRemark;
        protected TextBox tbxNextReplyDate;
        protected DropDownList ddlGather;
        protected TextBox tbxGatherers;
        protected DropDownList ddlUser;
        protected ListBox lbxVMsg;
        protected Button btnDetect;
        protected Label labDetectMsg;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // In the advanced version with the rewrite setting on, control goes to toRewritePage
            // before any of the permission checks below run.
            if (swq.VersionType == VersionType.Advanced)
            {
                if (swq.RewritePotentialForm)
                {
                    toRewritePage();
                }
            }

            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // The entry date box stays editable only for users holding this right; every other
            // user sees it disabled.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
            swq.JScript.swCalendar();
            swq.JScript.wpCalendar();
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // The same dictionary ids, 8 for school and 4 for class, are written back by
            // btnPost_Click when it stores the entered values.
            swq.Web.setDictionary(tbxClass, 4);
            swq.Web.setDictionary(tbxSchool, 8);

            //执行事件
            string postEventArgument = Request.Params.Get(postEventArgumentID);
            // These refresh commands arrive through the posted event argument, so they run on
            // postbacks too, ahead of the first-request block. Each one rebinds only its own
            // dropdown from the cache, with the please-select entry on top.
            if (!string.IsNullOrEmpty(postEventArgument))
            {
                switch (postEventArgument)
                {
                    case "sxmt":
                        ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
                        ddlMedia.DataBind();
                        break;
                    case "sxkc":
                        ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Rs.Strings.请选择);
                        ddlCourse.DataBind();
                        break;
                    case "sxzt":
                        ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                        ddlStatus.DataBind();
                        break;
                }
            }

            // Users without role 3 cannot change the name or the mobile number, but the values
            // loaded below are still shown.
            if (!this.UserInfo.PurviewRoleContains(3))
            {
                tbxPotentialName.Enabled = false;
                tbxPhone.Enabled = false;
            }
            // Everything below runs on the first request only; after that the controls keep their
            // contents across postbacks through view state.
            if (!IsPostBack)
            {
                DataTable dt = db.CustomFields.GetCustomFields("Potential");
                foreach (DataRow row in dt.Rows)
                {
                    // CustomIndex values 1 to 5 map to rows c1 to c5, and any other index is
                    // ignored. A CustomState that GetBoolean cannot read falls back to false,
                    // which hides the row. CustomWidth becomes a pixel width.
                    int index = (int)row["CustomIndex"];
                    switch (index)
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)row["CustomWidth"]);
                            labCustom1.Text = row["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)row["CustomWidth"]);
                            labCustom2.Text = row["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)row["CustomWidth"]);
                            labCustom3.Text = row["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)row["CustomWidth"]);
                            labCustom4.Text = row["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)row["CustomWidth"]);
                            labCustom5.Text = row["CustomName"].ToString();
                            break;
                    }

                }

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Rs.Strings.请选择);
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                // When MediaDef is set the media list gets an empty first entry instead of the
                // please-select text.
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // The gatherer list uses a single space as its first entry, so leaving it unchosen
                // is allowed here.
                ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");

                // The lists must be bound before the Selected calls further down, or there would
                // be no items to select.
                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlMedia.DataBind();
                ddlUser.DataBind();
                ddlGather.DataBind();

                //加载潜在学员显示数据
                if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
                {

                    // If no row comes back, the form is left empty but stays usable.
                    DataTable dtPotential = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));

                    if (dtPotential.Rows.Count != 0)
                    {
                        // Access is checked against the school stored on the record, before any of
                        // its data is copied into the form.
                        CallPurview(0, (int)dtPotential.Rows[0]["SchoolID"], Purviews.客服_顾问管理者_咨询信息编辑);

                        swq.Web.Selected(ddlCourse, dtPotential.Rows[0]["CourseID"]);
                        tbxPotentialName.Text = dtPotential.Rows[0]["PotentialName"].ToString();
                        swq.Web.Selected(rblSex, dtPotential.Rows[0]["Sex"]);
                        swq.Web.Selected(ddlOldStudent, dtPotential.Rows[0]["OldStudent"]);
                        tbxAppellation.Text = dtPotential.Rows[0]["Appellation"].ToString();
                        tbxFreeTimes.Text = dtPotential.Rows[0]["FreeTimes"].ToString();
                        tbxBirthday.Text = swq.Tools.DateFormat(dtPotential.Rows[0]["Birthday"], "d");

                        tbxTimeRule.Text = dtPotential.Rows[0]["TimeRule"].ToString();
                        tbxStudentID.Text = dtPotential.Rows[0]["StudentID"].ToString();
                        tbxTel.Text = dtPotential.Rows[0]["Tel"].ToString();
                        tbxPhone.Text = dtPotential.Rows[0]["Phone"].ToString();
                        tbxTel1.Text = dtPotential.Rows[0]["Tel1"].ToString();
                        tbxTel2.Text = dtPotential.Rows[0]["Tel2"].ToString();
                        tbxTel3.Text = dtPotential.Rows[0]["Tel3"].ToString();
                        tbxQQ.Text = dtPotential.Rows[0]["QQ"].ToString();
                        tbxWeiXin.Text = dtPotential.Rows[0]["WeiXin"].ToString();
                        tbxEmail.Text = dtPotential.Rows[0]["Email"].ToString();
                        tbxHomeAddress.Text = dtPotential.Rows[0]["HomeAddress"].ToString();
                        tbxPostCode.Text = dtPotential.Rows[0]["PostCode"].ToString();
                        tbxSchool.Text = dtPotential.Rows[0]["School"].ToString();
                        swq.Web.Selected(ddlGrade, dtPotential.Rows[0]["Grade"], dtPotential.Rows[0]["Grade"], true);
                        tbxClass.Text = dtPotential.Rows[0]["Class"].ToString();
                        tbxCustom1.Text = dtPotential.Rows[0]["Custom1"].ToString();
                        tbxCustom2.Text = dtPotential.Rows[0]["Custom2"].ToString();
                        tbxCustom3.Text = dtPotential.Rows[0]["Custom3"].ToString();
                        tbxCustom4.Text = dtPotential.Rows[0]["Custom4"].ToString();
                        tbxCustom5.Text = dtPotential.Rows[0]["Custom5"].ToString();

                        tbxRemark.Text = dtPotential.Rows[0]["Remark"].ToString();

                        // A DBNull next-reply date shows as an empty box; a date shows in short
                        // date form.
                        tbxNextReplyDate.Text = dtPotential.Rows[0]["NextReplyDate"] is DateTime ? ((DateTime)dtPotential.Rows[0]["NextReplyDate"]).ToString("d") : "";
                        tbxDateAndTime.Text = Convert.ToDateTime(dtPotential.Rows[0]["DateAndTime"]).ToString();
                        tbxGatherers.Text = dtPotential.Rows[0]["Gatherers"].ToString();

                        swq.Web.Selected(ddlMedia, dtPotential.Rows[0]["MediaID"], HistoryKeys.MediaID);
                        swq.Web.Selected(ddlStatus, dtPotential.Rows[0]["StatusID"], HistoryKeys.StatusID);
                        swq.Web.Selected(ddlSchool, dtPotential.Rows[0]["SchoolID"], HistoryKeys.SchoolID);
                        swq.Web.Selected(ddlGather, dtPotential.Rows[0]["GatherID"], HistoryKeys.UserID);
                        swq.Web.Selected(ddlUser, dtPotential.Rows[0]["UserID"], HistoryKeys.UserID);
                    }


                }
            }
        }

        protected void btnPost_Click(object sender, System.EventArgs e)
        {
            // Every failed check adds its message, so the user sees all the problems at once. A
            // selected value of "0" counts as nothing chosen.
            Message message = new Message();
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
            {
                message.Add(Rs.Messages.请选择校区);
            }
            if (tbxDateAndTime.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入日期);
            }
            if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0")
            {
                message.Add(Rs.Messages.请选择获知广告的方式);
            }
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0")
            {
                message.Add(Rs.Messages.请选择课程);
            }
            if (ddlUser.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择录入员);
            }
            // Either the phone or the mobile number is enough; the check fails only when both are
            // blank after trimming.
            if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "")
            {
                message.Add(Rs.Messages.电话或手机至少填写一个);
            }
            if (ddlStatus.SelectedValue == "0")
            {
                message.Add("请选择客户状态！");
            }

            // Saving happens only when CallValidate reports that no problem was collected.
            if (message.CallValidate())
            {
                // Saving is done only when the query string names a PotentialID, and it updates
                // that record.
                if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
                {
                    DataTable dtCheck = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
                    if (dtCheck.Rows.Count != 0)
                    {
                        // The right is checked against the school already stored, not the school
                        // now picked in ddlSchool.
                        CallPurview(0, (int)dtCheck.Rows[0]["SchoolID"], Purviews.客服_顾问管理者_咨询信息编辑);
                    }
                    // Contact fields are trimmed and passed through ToDBC. An empty student ID is
                    // sent as DBNull. Dropdown values are parsed with int.Parse, and the selected
                    // text is sent next to each id.
                    bool isTrue = db.Potential.UpdatePotentialTran(
                        tbxPotentialName.Text.Trim(),
                        int.Parse(ddlCourse.SelectedItem.Value),
                        ddlCourse.SelectedItem.Text,
                        tbxDateAndTime.Text,
                        int.Parse(rblSex.SelectedItem.Value),
                        tbxAppellation.Text.Trim(),
                        tbxFreeTimes.Text.Trim(),
                        swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), ""),
                        int.Parse(ddlOldStudent.SelectedValue),
                        tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)tbxStudentID.Text,
                        swq.Tools.ToDBC(tbxTel.Text.Trim()),
                        swq.Tools.ToDBC(tbxPhone.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel1.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel2.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel3.Text.Trim()),
                        swq.Tools.ToDBC(tbxQQ.Text.Trim()),
                        swq.Tools.ToDBC(tbxWeiXin.Text.Trim()),
                        swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                        tbxHomeAddress.Text.Trim(),
                        swq.Tools.ToDBC(tbxPostCode.Text),
                        tbxSchool.Text.Trim(),
                        ddlGrade.SelectedItem.Text.Trim(),
                        tbxClass.Text.Trim(),
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        tbxTimeRule.Text.Trim(),
                        int.Parse(ddlMedia.SelectedItem.Value),
                        ddlMedia.SelectedItem.Text,
                        int.Parse(ddlStatus.SelectedItem.Value),
                        ddlStatus.SelectedItem.Text,
                        tbxRemark.Text,
                        swq.Tools.AllowDBNull(tbxNextReplyDate.Text),
                        tbxGatherers.Text.Trim(),
                        int.Parse(ddlGather.SelectedValue),
                        ddlGather.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        Convert.ToInt32(ddlSchool.SelectedItem.Value),
                        ddlSchool.SelectedItem.Text,
                        int.Parse(Request.QueryString["PotentialID"]));
                    if (isTrue)  //如果执行成功，则跳转到列表页
                    {
                        // Builds value‖id pairs joined by ";". For school "North" and class "2B"
                        // the text is "North‖8;‖3;2B‖4", with an empty value paired with id 3.
                        string newDic = string.Format("{0}‖{1};{2}‖{3};{4}‖{5}", tbxSchool.Text.Trim(), 8, "", 3, tbxClass.Text.Trim(), 4);
                        db.Dictionary.setDictionary(newDic);
                        // Dropping the cached dictionary makes the next read pick up the entries
                        // just written.
                        swq.Cache.RemoveCache("caDictionary");
                        swq.Web.InsertSysLog(UserEvent.Update);
                        // The list page is opened only after a successful update; if the update
                        // fails, the user stays on this form.
                        swq.Web.Goto("PotentialList.aspx");
                    }

                }
            }
        }

        protected void btnDetect_Click(object sender, System.EventArgs e)
        {
            // Clearing first keeps the results of an earlier check from mixing with this one.
            lbxVMsg.Items.Clear();

            // The consultation search also passes PreDays and the entry date from the form. The
            // student search passes an empty string as its last argument.
            DataTable dtPotential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(tbxPotentialName.Text.Trim(), tbxTel.Text.Trim(), tbxPhone.Text.Trim(), tbxTel1.Text.Trim(), tbxTel2.Text.Trim(), tbxTel3.Text.Trim(), tbxEmail.Text.Trim(), tbxQQ.Text.Trim(), swq.PreDays, DateTime.Parse(GetNowDateTime(tbxDateAndTime.Text)));
            DataTable dtStudent = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(tbxPotentialName.Text.Trim(), tbxTel.Text.Trim(), tbxPhone.Text.Trim(), tbxTel1.Text.Trim(), tbxTel2.Text.Trim(), tbxTel3.Text.Trim(), tbxEmail.Text.Trim(), tbxQQ.Text.Trim(), "");


            if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
            {
                int potID = int.Parse(Request.QueryString["PotentialID"]);
                // Rows.Find looks up the table's primary key. Removing the record being edited
                // keeps it from being counted as its own duplicate.
                DataRow rowDel = dtPotential.Rows.Find(potID);
                if (rowDel != null)
                    dtPotential.Rows.Remove(rowDel);
            }
            // With no matches btnPost is enabled. With matches and RepeatConsult off, it is
            // enabled only if the matches are all students. For example, 0 consultation and 2
            // student matches still enable it. With RepeatConsult on it is always enabled.
            if (dtPotential.Rows.Count + dtStudent.Rows.Count == 0)
            {
                labDetectMsg.Text = "未发现重复信息。";
                btnPost.Enabled = true;
            }
            else
            {
                labDetectMsg.Text = string.Format("发现重复信息，咨询{0}条，正式{1}条。", dtPotential.Rows.Count, dtStudent.Rows.Count);
                if (!swq.RepeatConsult)
                {
                    if (dtPotential.Rows.Count == 0)
                    {
                        btnPost.Enabled = true;
                    }
                }
                else
                {
                    btnPost.Enabled = true;
                }
            }
            foreach (DataRow row in dtPotential.Rows)
            {
                // Each consultation match gets one line with its name and the consultant's
                // TrueName; student matches follow below with their student number.
                lbxVMsg.Items.Add(string.Format("潜在学员：{0} 顾问：{1}", row["PotentialName"], (string)row["TrueName"]));
            }
            foreach (DataRow row in dtStudent.Rows)
            {
                lbxVMsg.Items.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", row["StudentName"], row["StudentID"], row["ConsultantName"].ToString()));
            }

        }
    }
}
