/*
 * Runs a mobile consultation sign-up form that records a new prospective student. Page_Load first
 * stops when online consultation is unsupported or switched off, and sends the Advanced version to
 * toRewritePage when RewritePotentialForm is set. On the first request it shapes five optional
 * custom-field rows and fills the school, course, status and media lists, preselecting and locking
 * them from query string values. btnPost_Click gathers every validation failure and every
 * duplicate match into one Message. Only when CallValidate passes and no PotentialID is given does
 * it choose a consultant and insert the record through db.Potential.InsertPotentialTran.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile
{
    public partial class Consult : m.staticUserInfo
    {
        /// <summary>
        /// Sets the inherited autoMobile flag in the constructor, so it is already in place before
        /// any page event of the base class runs.
        /// </summary>
        public Consult()
        {
            autoMobile = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            #region 定点拒绝
            // Both gates run on every request, postbacks included, before any control is set up.
            if(!swq.SupportNetConsult)
                Message.Show("软件不支持网上咨询！", true);
            if(!swq.NetConsult)
                Message.Show("您没有开启网上咨询登记服务，请在系统参数里设置！", true);
            // Only the Advanced version looks at RewritePotentialForm; every other version falls
            // through to the form built below.
            switch(swq.VersionType){
                case VersionType.Advanced:
                    if(swq.RewritePotentialForm){
                        toRewritePage();
                    }
                break;
             }
            #endregion

            // These calls sit outside the IsPostBack block, so the calendar script and the
            // OldStudent() change handler on ddlOldStudent are emitted on postbacks too.
            swq.JScript.wpCalendar();
            ddlOldStudent.Attributes.Add("onchange", "OldStudent();");
			
            // Lists and custom rows are set up once; on postback their items and selections come
            // back from view state, so rebinding here would wipe the visitor's choices.
            if (!IsPostBack)
            {
                DataTable dt = db.CustomFields.GetCustomFields("Potential");
                foreach (DataRow row in dt.Rows)
                {
                    // CustomIndex 1 to 5 maps to rows c1 to c5 with their label and text box, and
                    // any other index is ignored. A CustomState that GetBoolean cannot read falls
                    // back to false and hides the row. The Int32 casts throw if CustomIndex or
                    // CustomWidth is null or not an integer, and the width becomes a pixel Unit.
                    switch ((Int32)row["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom1.Width = (Int32)row["CustomWidth"];
                            labCustom1.Text = row["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom2.Width = (Int32)row["CustomWidth"];
                            labCustom2.Text = row["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom3.Width = (Int32)row["CustomWidth"];
                            labCustom3.Text = row["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom4.Width = (Int32)row["CustomWidth"];
                            labCustom4.Text = row["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom5.Width = (Int32)row["CustomWidth"];
                            labCustom5.Text = row["CustomName"].ToString();
                            break;
                    }
                }

                // Each list gets a 请选择 entry through Fill; btnPost_Click treats a missing
                // selection or the value "0" as nothing chosen.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Rs.Strings.请选择);
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlMedia.DataBind();

                // The query values SchoolID, CourseID and MediaID preselect their lists, e.g.
                // ?SchoolID=3 selects school 3.
                swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlMedia, Request.QueryString["MediaID"]);

                // A state parameter of "0" locks its list, and an absent parameter counts as "1",
                // so ?s_state=0 locks only the school list.
                if ((Request.QueryString["s_state"] ?? "1") == "0") ddlSchool.Enabled = false;
                if ((Request.QueryString["c_state"] ?? "1") == "0") ddlCourse.Enabled = false;
                if ((Request.QueryString["m_state"] ?? "1") == "0") ddlMedia.Enabled = false;
                // For a new entry the sex list must hold an item with value "0", or FindByValue
                // returns null and setting Selected throws; status is forced to "1" and disabled.
                if (Request.QueryString["PotentialID"] == null)
                {
                    rblSex.Items.FindByValue("0").Selected = true;
                    ddlStatus.SelectedValue = "1";
                    ddlStatus.Enabled = false;
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Every check below adds to m instead of returning early, so the visitor sees all
            // problems in one message.
            Message m = new Message(true);
            if ((ddlSchool.SelectedItem == null) || (ddlSchool.SelectedItem.Value == "0")) m.Add(Rs.Messages.请选择校区);
            if ((ddlMedia.SelectedItem == null) || (ddlMedia.SelectedItem.Value == "0")) m.Add(Rs.Messages.请选择获知广告的方式);
            if ((ddlCourse.SelectedItem == null) || (ddlCourse.SelectedItem.Value == "0")) m.Add(Rs.Messages.请选择课程);
            // Either number is enough; both empty adds a single message.
            if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "") m.Add(Rs.Messages.电话或手机至少填写一个);

            // Duplicates are looked up among prospective students (with swq.PreDays and the
            // current time) and among enrolled students by name, phone numbers, email and QQ; the
            // name is trimmed while the other fields are passed as typed.
            DataTable potential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(tbxPotentialName.Text.Trim(),
                                                tbxTel.Text, tbxPhone.Text, "", "", "", tbxEmail.Text, tbxQQ.Text, swq.PreDays, DateTime.Now);
            DataTable student = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(tbxPotentialName.Text.Trim(),
                                                tbxTel.Text, tbxPhone.Text, "", "", "", tbxEmail.Text, tbxQQ.Text, "");

            // Any match blocks the insert through m. For example, 2 prospective and 1 enrolled
            // match give the summary "咨询2条，正式1条" plus three detail lines, with names and student
            // numbers masked by PrivacyName.
            if (potential.Rows.Count + student.Rows.Count > 0)
                m.Add(string.Format("发现重复信息，咨询{0}条，正式{1}条。", potential.Rows.Count, student.Rows.Count));
            foreach (DataRow row in potential.Rows)
            {
                m.Add(string.Format("潜在学员：{0} 顾问：{1}", PrivacyName(row["PotentialName"], PrivacyMode.潜在), (string)row["TrueName"]));
            }
            foreach (DataRow row in student.Rows)
            {
                m.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", PrivacyName(row["StudentName"].ToString(), PrivacyMode.潜在), PrivacyName(row["StudentID"], PrivacyMode.学号), row["ConsultantName"].ToString()));
            }

            if (m.CallValidate())
            {
                // With a PotentialID in the query string the handler validates but inserts
                // nothing.
                if (Request.QueryString["PotentialID"] == null)
                {
                    // The consultant defaults to user 1 unless UserID names another. The account
                    // must resolve to a true name; otherwise the thrown exception carries
                    // Data["Send"]=false, which Error.aspx reads to hide its bug-report button.
                    int uid = 1;
                    if (!string.IsNullOrEmpty(Request.QueryString["UserID"])) uid = swq.Tools.GetInt(Request.QueryString["UserID"]);
                    string uTrueName = db.Users.GetNormalTrueName(uid);
                    if (string.IsNullOrEmpty(uTrueName))
                    {
                        Exception e1 = new Exception("此帐号不存在或被禁用。");
                        e1.Data.Add("Send", false);
                        throw e1;
                    }

                    // Auto allocation applies only when no UserID was given, so an explicit
                    // consultant always wins.
                    if (string.IsNullOrEmpty(Request.QueryString["UserID"]))
                    {
                        if (swq.AutoAllocation)
                        {
                            // The date is 15 days back, in the current culture's short date
                            // format.
                            string todate = cDateTime.Now.AddDays(-15).ToString("d");
                            DataTable table = db.Users.GetRoleUsers(todate, 2, 0);
                            // An empty filter keeps all rows and sorts them by ServiceNum
                            // ascending, so rows[0] is the least-served user: counts 4, 1 and 7
                            // pick the user with 1. With no rows the default consultant stays.
                            DataRow[] rows = table.Select("", "ServiceNum asc");

                            if (rows.Length > 0)
                            {
                                rows[0]["ServiceNum"] = (int)rows[0]["ServiceNum"] + 1;
                                uid = (int)rows[0]["UserID"];
                                uTrueName = (string)rows[0]["TrueName"];

                            }
                        }
                    }

                    // Phone, mobile, QQ and email are trimmed and passed through ToDBC, and an
                    // empty student number becomes DBNull. The int.Parse calls throw on
                    // non-numeric list values.
                    bool ret = db.Potential.InsertPotentialTran(tbxPotentialName.Text.Trim(), int.Parse(ddlCourse.SelectedItem.Value),
                        ddlCourse.SelectedItem.Text,
                        1, cDateTime.Now.ToString(), int.Parse(rblSex.SelectedItem.Value), tbxAppellation.Text.Trim(),
                        "", DBNull.Value, int.Parse(ddlOldStudent.SelectedValue),
                        (tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)tbxStudentID.Text),
                        swq.Tools.ToDBC(tbxTel.Text.Trim()), swq.Tools.ToDBC(tbxPhone.Text.Trim()), "", "", "",
                        swq.Tools.ToDBC(tbxQQ.Text.Trim()), "", swq.Tools.ToDBC(tbxEmail.Text.Trim()), "", "",
                        tbxSchool.Text.Trim(), ddlGrade.SelectedItem.Text.Trim(), tbxClass.Text.Trim(),
                        tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(),
                        tbxTimeRule.Text.Trim(), int.Parse(ddlMedia.SelectedItem.Value), ddlMedia.SelectedItem.Text, int.Parse(ddlStatus.SelectedItem.Value),
                        ddlStatus.SelectedItem.Text,
                        tbxRemark.Text, System.DBNull.Value, "", 0, "", uid, uTrueName,
                        Convert.ToInt32(ddlSchool.SelectedItem.Value), ddlSchool.SelectedItem.Text, 1
                        );

                    // Nothing is shown when the insert returns false; on success the geturl query
                    // value goes along with the message in Script mode.
                    if (ret) Message.Show("信息登记成功，稍候客服人员会联系您！", Request.QueryString["geturl"], MessageMode.Script, true);
                }
            }
        }
    }
}
