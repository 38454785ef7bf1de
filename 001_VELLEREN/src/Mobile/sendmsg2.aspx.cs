/*
 * Queues a reminder message to a chosen set of students from a mobile page. On first load the
 * recipient table comes from the query string (attendance lesson, student IDs or class) or else
 * from a search filter held in session. It is written to a temp file whose name carries a fresh
 * key kept in ViewState, and the repeater is bound to it. Postbacks rebind the repeater from that
 * file. The post button reads the file again, records a wx_Msgs row when the reminder has a
 * template, then hands every row to Send_PublicAnn.
 */
using VELLEREN.Mobile;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using static VELLEREN.weixinAPI;

namespace VELLEREN.Mobile
{
    public partial class sendmsg2 : m.autoUserInfo
    {
        /// <summary>
        /// The name joins the user ID with the per-load SendKey, so two pages open for one user
        /// keep separate files, for example user 12 gives "ds_wx_send_12_&lt;key&gt;.tmp"; it is
        /// only read or written once SendKey is set.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("ds_wx_send_{0}_{1}.tmp", UserInfo.UserID, ViewState["SendKey"]);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            JScript.regRemindJS();
            // Only the first load builds the recipient table; postbacks reuse the saved file.
            if (!IsPostBack)
            {//是第一打开页面
                DataTable dt = swq.Cache.GetWXRemind();
                if (Request.QueryString["action"] != null)
                {
                    // The action sets which locked reminder types are offered: "attend" adds ann,
                    // stuclass and attend; "stuclass" adds ann and stuclass; any other value, or
                    // no action, offers ann only.
                    switch (Request.QueryString["action"])
                    {
                        case "attend":
                            dt.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann','stuclass','attend')";
                            break;
                        case "stuclass":
                            dt.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann','stuclass')";
                            break;
                        default:
                            dt.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann')";
                            break;
                    }
                }
                else
                {
                    dt.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann')";
                }

                rblMsgType.DataSource = dt.DefaultView;
                rblMsgType.DataTextField = "RemindName";
                rblMsgType.DataValueField = "RemindID";
                rblMsgType.DataBind();

                ddlArticle.DataSource = swq.Cache.Fill(db.wx_Article.GetArticle(0, UserInfo.UserID), "请选择图文");
                ddlArticle.DataTextField = "ArticleName";
                ddlArticle.DataValueField = "ArticleID";
                ddlArticle.DataBind();

                DataTable dtStudent = null;
                //如果是考勤
                if (Request.QueryString["action"] != null && Request.QueryString["action"] == "attend")
                {
                    // Attendance needs LessonTimeID; int.Parse throws if it is missing or not a
                    // number.
                    dtStudent = db.Student.GetClassStudents(Request["StuClassID"], int.Parse(Request.QueryString["LessonTimeID"]));
                }
                else
                {
                    if (!string.IsNullOrEmpty(Request["StudentID"]))
                    {
                        dtStudent = db.SMSDataSet.GetStudents(Request["StudentID"]);
                    }
                    // When both StudentID and StuClassID are given, the class list replaces the
                    // student list.
                    if (!string.IsNullOrEmpty(Request["StuClassID"]))
                    {
                        dtStudent = db.Student.GetClassStudents(Request["StuClassID"]);
                    }
                }

                if (dtStudent == null)
                {
                    // The session value is a file name whose content is the filter; it is cleared
                    // after one use, so a later first load with no parameters shows the
                    // missing-parameter message.
                    if (Session["Search" + swq.Partition] != null)
                    {
                        var filter = Session["Search" + swq.Partition] as string;
                        var filter2 = Data2File.ReadFile(filter);
                        dtStudent = db.SMSDataSet.GetStudents(filter2);
                        Session["Search" + swq.Partition] = null;
                    }
                    else
                    {
                        Message.Show("缺少参数！");
                    }
                }
                if (dtStudent != null)
                {
                    //保存 datatable
                    ViewState["SendKey"] = Guid.NewGuid().ToString("N");
                    // The whole DataSet is saved and later read back as Tables[0], so the student
                    // table must be its first table.
                    Data2File.Write(dtStudent.DataSet, data_temp_filename);
                    repStudents.DataSource = dtStudent;
                    repStudents.DataBind();
                }
            }
            else if (ViewState["SendKey"] != null)
            {
                // If no table was found on first load, SendKey stays null and postbacks bind
                // nothing.
                repStudents.DataSource = Data2File.Read(data_temp_filename).Tables[0];
                repStudents.DataBind();
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            var msg = new Message();
            if (rblMsgType.SelectedItem == null) msg.Add("请选择消息类型。");
            if (ViewState["SendKey"] == null) msg.Add("缺少参数！");
            if (msg.CallValidate())
            {
                var ds = Data2File.Read(data_temp_filename);
                var dt = ds.Tables[0];
                var remindid = int.Parse(rblMsgType.SelectedValue);

                int msgid = 0;
                //维护wx_Msgs
                var TemplateID = pi.db.getInt("select Details from wx_Remind where remindid=" + remindid);
                // Only reminders with a template get a wx_Msgs record; otherwise msgid stays 0
                // when passed on below.
                if (TemplateID > 0)
                {
                    var msg_text = Template.GetMsgText(remindid, true, tbxKeyword1Coder.Text, tbxKeyword2Coder.Text, tbxKeyword3Coder.Text, tbxKeyword4Coder.Text, tbxKeyword5Coder.Text);
                    var stuIDs = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The cast needs an int StudentID column in the saved table.
                        stuIDs.Items.Add((int)dr["StudentID"]);
                    }
                    var classid = 0;
                    var classname = "";
                    // Without classid the message is stored with class 0 and an empty class name.
                    if (!string.IsNullOrEmpty(Request.QueryString["classid"]))
                    {
                        classid = swq.Tools.GetInt(Request.QueryString["classid"]);
                        classname = db.GetValue("Class", "ClassName", "ClassID", classid).ToString();
                    }
                    msgid = db.wx_Msgs.InsertMsgsTran(rblMsgType.SelectedItem.Text, msg_text, classid, classname, cDateTime.Now.ToString(), stuIDs.Ids,
                        1, remindid, swq.Tools.GetInt(Request.QueryString["LessonTimeID"]), swq.Tools.GetInt(hfdArticleType.Value),
                        tbxArticleContent.Text.Trim(), new StringArr(hfdArticleImages.Value).Ids, hfdVoiceID.Value, swq.Tools.GetInt(ddlArticle.SelectedValue), "", 0,
                        UserInfo.SchoolID, UserInfo.UserID);
                }

                    // Runs whether or not a template exists, with every recipient row and the
                    // msgid from above.
                    swq.SystemMsg.Send_PublicAnn(dt, remindid, 
                       tbxKeyword1Coder.Text.Trim(), 
                       tbxKeyword2Coder.Text.Trim(), 
                       tbxKeyword3Coder.Text.Trim(), 
                       tbxKeyword4Coder.Text.Trim(), 
                       tbxKeyword5Coder.Text.Trim(), 
                       tbxArticleContent.Text.Trim(), swq.Tools.GetInt(Request.QueryString["classid"]), UserInfo.SchoolID, UserInfo.UserID, msgid, false);

                // The count reported is the number of rows in the saved table, not the number
                // actually delivered.
                Message.Show("成功提交" + dt.Rows.Count + "条消息进入队列。",
                    Request.QueryString["geturl"], MessageMode.Script, true, false);
            }
        }
    }
}
